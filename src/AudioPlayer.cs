/*
 * Plays music and sound effects through a pool of Unity audio sources: one slot kept for music
 * plus a fixed array of effect slots, all placed under one scene object. An effect takes the first
 * idle slot. When no slot is idle, it replaces the playing sound with the largest priority number,
 * but only if its own number is smaller. Each play returns the slot's id, which callers use later
 * to stop, fade or change the volume of that sound. A music change fades the current track over
 * one second and then starts any queued track. update must run every frame for music fades and
 * slot fades to progress.
 */
using UnityEngine;

namespace Planetbase
{
	public class AudioPlayer : Singleton<AudioPlayer>
	{
		/// <summary>
		/// Size of the effect pool; any sound beyond this many at once can only play by replacing
		/// one of them.
		/// </summary>
		private const int MaxSources = 32;

		private GameObject mParentSourceObject;
		private AudioSlot mMusicSlot;
		private AudioSlot[] mAudioSlots;
		private float mMusicVolume = 1.0f;
		private float mSfxVolume = 1.0f;

		/// <summary>
		/// Track waiting to start once the current fade ends; null when nothing is queued.
		/// </summary>
		private MusicDefinition mNextMusic;
		/// <summary>
		/// Seconds left in the music fade; a value at or below zero means no fade is running, and
		/// stopMusic starts it at 1.
		/// </summary>
		private float mFadeOutTime = -1.0f;

		public AudioPlayer()
		{
			mParentSourceObject = new GameObject();
			mParentSourceObject.name = "Audio Sources";
			mMusicSlot = new AudioSlot(mParentSourceObject, "Music Source");
			mAudioSlots = new AudioSlot[MaxSources];

			for (int i = 0; i < MaxSources; ++i)
			{
				mAudioSlots[i] = new AudioSlot(mParentSourceObject, "Source " + i);
			}

			// Volumes are read from the saved profile, so the first sounds already match the
			// user's settings.
			mMusicVolume = Singleton<Profile>.getInstance().getMusicVolumeNormalized();
			mSfxVolume = Singleton<Profile>.getInstance().getSfxVolumeNormalized();
		}

		public void playMusic(MusicDefinition definition, int trackIndex = -1)
		{
			if (definition != null)
			{
				// No track is loaded or nothing is playing, so the new track starts at once and
				// any pending fade is cancelled.
				if (mMusicSlot.getSoundDefinition() == null || !mMusicSlot.isPlaying())
				{
					mMusicSlot.play(definition, mMusicVolume, false, trackIndex);
					mFadeOutTime = -1.0f;
				}
				else if (definition != mMusicSlot.getSoundDefinition())
				{
					// A different track is playing, so it fades out first and this one is queued;
					// asking for the track already playing does nothing.
					stopMusic();
					mNextMusic = definition;
				}
			}
		}

		private int play(SoundDefinition definition, Selectable selectable, bool loop)
		{
			Vector3 position = selectable != null ? selectable.getPosition() : Vector3.zero;

			for (int i = 0; i < MaxSources; ++i)
			{
				if (!mAudioSlots[i].isPlaying())
				{
					return mAudioSlots[i].play(definition, selectable, position, mSfxVolume, loop);
				}
			}

			// No free sources, so find the least important sound.
			int maxPriority = findLeastImportantSound();

			// Lower numbers mean more important. If the worst playing sound has priority 5, a new
			// sound at 3 replaces it, while one at 5 or higher is dropped and InvalidId is
			// returned.
			if (definition.getPriority() < mAudioSlots[maxPriority].getPriority())
			{
				return mAudioSlots[maxPriority].play(definition, selectable, position, mSfxVolume, loop);
			}

			return AudioSlot.InvalidId;
		}

		public int play(SoundDefinition definition, Selectable selectable = null)
		{
			return play(definition, selectable, false);
		}

		public int playLoop(SoundDefinition definition, Selectable selectable = null)
		{
			return play(definition, selectable, true);
		}

		public int findLeastImportantSound()
		{
			// The strict comparison keeps the first slot among equals, so priorities 2, 7, 7 give
			// index 1.
			int maxPriority = -1;
			int maxIndex = -1;
			for (int i = 0; i < MaxSources; ++i)
			{
				int priority = mAudioSlots[i].getPriority();
				if (priority > maxPriority)
				{
					maxIndex = i;
					maxPriority = priority;
				}
			}

			return maxIndex;
		}

		public void stopSound(int id)
		{
			if (id == AudioSlot.InvalidId)
			{
				Debug.Log("Trying to stop invalid sound: " + id);
			}

			// Ids are unique per play, so an id from a sound whose slot has since been reused
			// matches nothing and the call has no effect.
			for (int i = 0; i < MaxSources; ++i)
			{
				if (mAudioSlots[i].getId() == id)
				{
					mAudioSlots[i].stop();
					break;
				}
			}
		}

		public void fadeSound(int id)
		{
			if (id == AudioSlot.InvalidId)
			{
				Debug.Log("Trying to fade invalid sound: " + id);
			}

			for (int i = 0; i < MaxSources; ++i)
			{
				if (mAudioSlots[i].getId() == id)
				{
					mAudioSlots[i].fade();
					break;
				}
			}
		}

		public void stopMusic()
		{
			mFadeOutTime = 1.0f;
			mNextMusic = null;
		}

		public void stopLoopingSounds()
		{
			for (int i = 0; i < MaxSources; ++i)
			{
				if (mAudioSlots[i].isLooping())
				{
					mAudioSlots[i].stop();
				}
			}
		}

		public void stopSelectableLoopingSounds(Selectable selectable)
		{
			if (selectable != null)
			{
				for (int i = 0; i < mAudioSlots.Length; ++i)
				{
					if (mAudioSlots[i].getSelectable() == selectable && mAudioSlots[i].isLooping())
					{
						mAudioSlots[i].stop();
					}
				}
			}
		}

		public void update(float timeStep)
		{
			// The volume scales linearly with the seconds left, starting from 1. Halfway through,
			// a track with definition volume 0.8 and music volume 0.5 plays at 0.2.
			if (mFadeOutTime > 0.0f)
			{
				// Fade out music.
				mFadeOutTime -= timeStep;
				SoundDefinition musicDefinition = mMusicSlot.getSoundDefinition();

				if (musicDefinition != null)
				{
					mMusicSlot.setVolume(musicDefinition.Volume * mMusicVolume * mFadeOutTime);

					if (mFadeOutTime < 0.0f)
					{
						// Once the fade passes zero the slot stops, and the queued track, if any,
						// starts with the default track index.
						mMusicSlot.stop();

						if (mNextMusic != null)
						{
							playMusic(mNextMusic);
							mNextMusic = null;
						}
					}
				}
			}

			// Every effect slot is updated each frame, so fades started by fadeSound advance.
			for (int i = 0; i < MaxSources; ++i)
			{
				mAudioSlots[i].update(timeStep);
			}
		}

		public void setVolume(int id, float volume)
		{
			if (id != AudioSlot.InvalidId)
			{
				for (int i = 0; i < MaxSources; ++i)
				{
					if (mAudioSlots[i].getId() == id)
					{
						SoundDefinition definition = mAudioSlots[i].getSoundDefinition();

						if (definition != null)
						{
							// The final volume is the product of three factors; for example sfx
							// 0.8, requested 0.5 and definition 1.0 give 0.4.
							mAudioSlots[i].setVolume(mSfxVolume * volume * definition.Volume);
						}
						break;
					}
				}
			}
			else
			{
				Debug.LogWarning("Setting the volume for invalid ID");
			}
		}

		public void setMusicVolume(float musicVolume)
		{
			mMusicVolume = musicVolume;

			if (mMusicSlot.isPlaying())
			{
				mMusicSlot.setVolume(mMusicVolume * mMusicSlot.getSoundDefinition().Volume);
			}
		}

		public bool isMusicPlaying()
		{
			return mMusicSlot.isPlaying();
		}

		public void setSfxVolume(float sfxVolume)
		{
			// The value is only stored here. Playing effects keep their volume until setVolume is
			// called for them; new sounds pick it up in play.
			mSfxVolume = sfxVolume;
		}

		public float getMusicVolume()
		{
			return mMusicVolume;
		}

		public float getSfxVolume()
		{
			return mSfxVolume;
		}
	}
}
