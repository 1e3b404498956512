using UnityEngine;

namespace Planetbase
{
	public static class AudioSourceExtensions
	{
		/// <summary>
		/// Sets up the source from the sound definition and plays it. A definition with
		/// alternative clips plays the one at trackIndex (wrapped) or, with -1, a random one other
		/// than the last played when it can; the choice is stored on the definition. Game sounds
		/// vary their volume and pitch by their random ranges.
		/// </summary>
		public static void play (this AudioSource audioSource, SoundDefinition soundDefinition, bool loop, float volume, int trackIndex = -1)
		{
			AudioClip clip = soundDefinition.Clip;
			AudioClip[] alternativeClips = soundDefinition.AlternativeClips;
			if (alternativeClips != null && alternativeClips.Length > 0)
			{
				int clipIndex = trackIndex % alternativeClips.Length;
				if (trackIndex < 0)
				{
					clipIndex = Random.Range (0, alternativeClips.Length);
					if (clipIndex == soundDefinition.getLastPlayedClip () && alternativeClips.Length > 1)
						clipIndex = (clipIndex + 1) % alternativeClips.Length;
				}
				soundDefinition.setLastPlayedClip (clipIndex);
				clip = alternativeClips [clipIndex];
			}

			float volumeFactor = soundDefinition.Volume;
			float pitch = 1f;
			GameSoundDefinition gameSoundDefinition = soundDefinition as GameSoundDefinition;
			if (gameSoundDefinition != null)
			{
				volumeFactor += Random.Range (-gameSoundDefinition.RandomVolume, gameSoundDefinition.RandomVolume);
				pitch += Random.Range (-gameSoundDefinition.RandomPitch, gameSoundDefinition.RandomPitch);
			}

			audioSource.clip = clip;
			audioSource.loop = loop;
			audioSource.volume = volume * volumeFactor;
			audioSource.pitch = pitch;
			audioSource.priority = soundDefinition.getPriority ();
			audioSource.outputAudioMixerGroup = soundDefinition.getMixerGroup ();
			audioSource.spatialBlend = soundDefinition.is3D () ? 1f : 0f;
			audioSource.rolloffMode = soundDefinition.getRolloffMode ();
			audioSource.minDistance = soundDefinition.getMinDistance ();
			audioSource.maxDistance = soundDefinition.getMaxDistance ();
			audioSource.Play ();
		}
	}
}
