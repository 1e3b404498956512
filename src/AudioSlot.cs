/*
 * Wraps one Unity AudioSource on its own child object and tracks what it plays: the sound
 * definition, the owning selectable and an id that changes on every play. Callers keep the id, not
 * the slot, so a reused slot no longer answers to an earlier sound's id. Fading lowers the volume
 * on each update until the slot stops itself.
 */
using UnityEngine;

namespace Planetbase
{
	public class AudioSlot
	{
		public const int InvalidId = -1;

		/// <summary>
		/// The counter is shared by all slots, so ids are unique across the whole pool.
		/// </summary>
		private static int mNextId = 0;

		private string mName;
		private int mId;
		private bool mFading;

		private GameObject mAudioSourceObject;
		private AudioSource mAudioSource;
		private SoundDefinition mSoundDefinition;
		private Selectable mSelectable;

		public AudioSlot(GameObject parent, string name)
		{
			mAudioSourceObject = new GameObject();
			mAudioSource = mAudioSourceObject.AddComponent<AudioSource>();
			mAudioSource.transform.parent = parent.transform;
			mAudioSourceObject.name = name;
			mName = name;
		}

		/// <summary>
		/// Plays a sound. Returns id.
		/// </summary>
		public int play(SoundDefinition soundDefinition, Selectable selectable, Vector3 position, float volume, bool loop, int trackIndex = -1)
		{
			mAudioSourceObject.transform.position = position;
			mSelectable = selectable;
			mSoundDefinition = soundDefinition;
			mAudioSource.play(soundDefinition, loop, volume, trackIndex);

			mId = mNextId++;
			mFading = false;

			if (loop)
			{
				// The scene object's name shows which sound is looping, so long-running loops can
				// be spotted in the hierarchy; one-shot sounds restore the base name.
				mAudioSourceObject.name = mName + " (looping: " + soundDefinition.getName() + ")";
			}
			else
			{
				mAudioSourceObject.name = mName;
			}

			return mId;
		}

		public int play(SoundDefinition soundDefinition, float volume, bool loop, int presetTrack = -1)
		{
			return play(soundDefinition, null, Vector3.zero, volume, loop, presetTrack);
		}

		public void stop()
		{
			// Clearing the definition makes getSoundDefinition return null after an explicit stop.
			// A sound that ends on its own keeps its definition.
			mSoundDefinition = null;
			mAudioSource.Stop();
			mAudioSource.clip = null;
			mFading = false;

			mAudioSourceObject.name = mName;
		}

		public SoundDefinition getSoundDefinition()
		{
			return mSoundDefinition;
		}

		public bool isPlaying()
		{
			return mAudioSource.isPlaying;
		}

		public bool isLooping()
		{
			return isPlaying() && mAudioSource.loop;
		}

		public void setVolume(float volume)
		{
			mAudioSource.volume = volume;
		}

		public int getPriority()
		{
			// Needs a definition, so this is only valid for a slot that has played and not been
			// stopped since.
			return mSoundDefinition.getPriority();
		}

		public int getId()
		{
			return mId;
		}

		public void update(float timeStep)
		{
			if (mFading)
			{
				// The volume drops by timeStep on each update, so a fade from 1.0 takes about one
				// second. Once the remaining volume is no larger than one step, the slot stops.
				if (mAudioSource.volume > timeStep)
				{
					mAudioSource.volume -= timeStep;
				}
				else
				{
					stop();
				}
			}
		}

		public void fade()
		{
			mFading = true;
		}

		public Selectable getSelectable()
		{
			return mSelectable;
		}
	}
}
