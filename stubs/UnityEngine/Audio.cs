// Part of the engine stand-in: stands in for the engine's audio (AudioSource, AudioClip, the echo/low-pass/reverb
// filters, AudioRolloffMode and UnityEngine.Audio.AudioMixerGroup). Nothing is heard: settings are stored and read
// back, and a source counts as playing for its clip's length (forever when looping).
namespace UnityEngine.Audio
{
    /// <summary>A mixer group asset; only a name here.</summary>
    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine
{
    using UnityEngine.Audio;

    /// <summary>A sound asset. No samples here: its length in seconds is 0 unless set.</summary>
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public enum AudioRolloffMode { Logarithmic }

    public class AudioSource : Behaviour
    {
        bool mPlaying;
        int mStartFrame;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        /// <summary>True from Play until Stop, or (not looping) until the clip's length has passed; always true in the frame it started.</summary>
        public bool isPlaying
        {
            get
            {
                if (!mPlaying) return false;
                int frames = Time.frameCount - mStartFrame;
                return loop || frames == 0 || frames * Time.deltaTime < (clip != null ? clip.length : 0f);
            }
        }

        public void Play()
        {
            mPlaying = true;
            mStartFrame = Time.frameCount;
        }

        public void Stop() { mPlaying = false; }
    }

    public class AudioEchoFilter : Behaviour
    {
        public float decayRatio { get; set; } = 0.5f;
        public float delay { get; set; } = 500f;
        public float dryMix { get; set; } = 1f;
        public float wetMix { get; set; } = 1f;
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
        public float lowpassResonanceQ { get; set; } = 1f;
    }

    public class AudioReverbFilter : Behaviour
    {
        public float decayHFRatio { get; set; } = 0.83f;
        public float decayTime { get; set; } = 1.49f;
        public float density { get; set; } = 100f;
        public float diffusion { get; set; } = 100f;
        public float dryLevel { get; set; }
        public float hfReference { get; set; } = 5000f;
        public float lfReference { get; set; } = 250f;
        public float reflectionsDelay { get; set; }
        public float reflectionsLevel { get; set; } = -10000f;
        public float reverbDelay { get; set; } = 0.04f;
        public float reverbLevel { get; set; }
        public float roomHF { get; set; }
        public float roomLF { get; set; }
        public float roomRolloff { get; set; }
    }
}
