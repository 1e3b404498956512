/*
 * Drives the echo, low-pass and reverb filters on a positional sound by copying settings from two
 * template prefabs, one for a sound heard close up and one for far away. A subclass names the two
 * templates and calls init to add an AudioSource and filters matching the near template. It then
 * calls applyFilterParameters whenever it starts a sound. That call picks near, far or blended
 * settings from the camera's distance at that moment only, and nothing here refreshes them later
 * as the camera moves.
 */
using UnityEngine;

namespace Planetbase
{
    // Base class for all environment objects that apply the sound filters
    public abstract class EnvironmentBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Created by init and used by subclasses to play their sounds; applyFilterParameters reads
        /// filters through it, so init has to run before that call.
        /// </summary>
        protected AudioSource mAudioSource;
        /// <summary>
        /// Template whose filter components hold the settings used when the camera is inside the
        /// sound's NearDistance; init also uses it to decide which filter types the source gets.
        /// </summary>
        public abstract GameObject getNearEffects();
        /// <summary>
        /// Template for distances beyond FarDistance, and the far end of the blend between the two
        /// distances.
        /// </summary>
        public abstract GameObject getFarEffects();

        /// <summary>
        /// The null check means the source and filters are added only on the first call, so calling
        /// this again on the same object adds nothing.
        /// </summary>
        protected void init()
        {
            if (mAudioSource == null)
            {
                mAudioSource = gameObject.AddComponent<AudioSource>();
                // A blend of 1 makes the source fully 3D, so Unity attenuates and pans it by its
                // position in the scene.
                mAudioSource.spatialBlend = 1.0f;

                // Only the filter types are mirrored here; the new components start with Unity
                // defaults and get their real values from applyFilterParameters. They sit on the
                // same game object as the AudioSource, so Unity applies them to its output.
                var targetPrefab = getNearEffects();
                // Copy the echo filter if defined
                if (targetPrefab.GetComponent<AudioEchoFilter>() != null)
                {
                    gameObject.AddComponent<AudioEchoFilter>();
                }

                // Copy the low pass filter if defined
                if (targetPrefab.GetComponent<AudioLowPassFilter>() != null)
                {
                    gameObject.AddComponent<AudioLowPassFilter>();
                }

                // Copy the reverb filter if defined
                if (targetPrefab.GetComponent<AudioReverbFilter>() != null)
                {
                    gameObject.AddComponent<AudioReverbFilter>();
                }
            }
        }

        /// <summary>
        /// Each branch copies from the near or far template for every filter the source has. Both
        /// templates are therefore expected to carry each filter type that the near template had
        /// when init ran. The sound definition supplies only the two distance thresholds.
        /// </summary>
        protected void applyFilterParameters(MeteorSoundDefinition sound)
        {
            // Find distance from camera to this event
            var distance = (CameraManager.getInstance().getPosition() - transform.position).magnitude;

            var nearPrefab = getNearEffects();
            var farPrefab = getFarEffects();

            var nearEcho = nearPrefab.GetComponent<AudioEchoFilter>();
            var nearLowPass = nearPrefab.GetComponent<AudioLowPassFilter>();
            var nearReverb = nearPrefab.GetComponent<AudioReverbFilter>();

            var farEcho = farPrefab.GetComponent<AudioEchoFilter>();
            var farLowPass = farPrefab.GetComponent<AudioLowPassFilter>();
            var farReverb = farPrefab.GetComponent<AudioReverbFilter>();

            // Retrieve filters of the game object we are using for source sound
            var soundEcho = mAudioSource.GetComponent<AudioEchoFilter>();
            var soundLowPass = mAudioSource.GetComponent<AudioLowPassFilter>();
            var soundReverb = mAudioSource.GetComponent<AudioReverbFilter>();

            // Close
            if (distance < sound.NearDistance)
            {
                // Strictly closer than NearDistance copies the near template as is. A distance
                // exactly equal to NearDistance falls through to the blend with t = 0, which gives
                // the same values.
                if (soundEcho != null)
                {
                    soundEcho.decayRatio = nearEcho.decayRatio;
                    soundEcho.dryMix = nearEcho.dryMix;
                    soundEcho.wetMix = nearEcho.wetMix;
                    soundEcho.delay = nearEcho.delay;
                }
                if (soundLowPass != null)
                {
                    soundLowPass.cutoffFrequency = nearLowPass.cutoffFrequency;
                    soundLowPass.lowpassResonanceQ = nearLowPass.lowpassResonanceQ;
                }
                if (soundReverb != null)
                {
                    soundReverb.dryLevel = nearReverb.dryLevel;
                    soundReverb.roomHF = nearReverb.roomHF;
                    soundReverb.roomLF = nearReverb.roomLF;
                    soundReverb.roomRolloff = nearReverb.roomRolloff;
                    soundReverb.decayTime = nearReverb.decayTime;
                    soundReverb.decayHFRatio = nearReverb.decayHFRatio;
                    soundReverb.reflectionsDelay = nearReverb.reflectionsDelay;
                    soundReverb.reflectionsLevel = nearReverb.reflectionsLevel;
                    soundReverb.reverbDelay = nearReverb.reverbDelay;
                    soundReverb.reverbLevel = nearReverb.reverbLevel;
                    soundReverb.hfReference = nearReverb.hfReference;
                    soundReverb.lfReference = nearReverb.lfReference;
                    soundReverb.density = nearReverb.density;
                    soundReverb.diffusion = nearReverb.diffusion;
                }
            }

            // Far
            else if (distance > sound.FarDistance)
            {
                // Strictly beyond FarDistance copies the far template as is; a distance exactly
                // equal to FarDistance blends with t = 1, which again gives the same values.
                if (soundEcho != null)
                {
                    soundEcho.decayRatio = farEcho.decayRatio;
                    soundEcho.dryMix = farEcho.dryMix;
                    soundEcho.wetMix = farEcho.wetMix;
                    soundEcho.delay = farEcho.delay;
                }
                if (soundLowPass != null)
                {
                    soundLowPass.cutoffFrequency = farLowPass.cutoffFrequency;
                    soundLowPass.lowpassResonanceQ = farLowPass.lowpassResonanceQ;
                }
                if (soundReverb != null)
                {
                    soundReverb.dryLevel = farReverb.dryLevel;
                    soundReverb.roomHF = farReverb.roomHF;
                    soundReverb.roomLF = farReverb.roomLF;
                    soundReverb.roomRolloff = farReverb.roomRolloff;
                    soundReverb.decayTime = farReverb.decayTime;
                    soundReverb.decayHFRatio = farReverb.decayHFRatio;
                    soundReverb.reflectionsDelay = farReverb.reflectionsDelay;
                    soundReverb.reflectionsLevel = farReverb.reflectionsLevel;
                    soundReverb.reverbDelay = farReverb.reverbDelay;
                    soundReverb.reverbLevel = farReverb.reverbLevel;
                    soundReverb.hfReference = farReverb.hfReference;
                    soundReverb.lfReference = farReverb.lfReference;
                    soundReverb.density = farReverb.density;
                    soundReverb.diffusion = farReverb.diffusion;
                }
            }
            else
            {
                // Interpolated
                var t = (distance - sound.NearDistance) / (sound.FarDistance - sound.NearDistance);

                // t is the fraction of the way from NearDistance to FarDistance. With NearDistance
                // 10, FarDistance 50 and the camera 30 away, t = 20 / 40 = 0.5, so a near cutoff
                // of 22000 Hz and a far cutoff of 2000 Hz give 12000 Hz.
                if (soundEcho != null)
                {
                    soundEcho.decayRatio = Mathf.Lerp(nearEcho.decayRatio, farEcho.decayRatio, t);
                    soundEcho.dryMix = Mathf.Lerp(nearEcho.dryMix, farEcho.dryMix, t);
                    soundEcho.wetMix = Mathf.Lerp(nearEcho.wetMix, farEcho.wetMix, t);
                    soundEcho.delay = Mathf.Lerp(nearEcho.delay, farEcho.delay, t);
                }
                if (soundLowPass != null)
                {
                    soundLowPass.cutoffFrequency = Mathf.Lerp(nearLowPass.cutoffFrequency, farLowPass.cutoffFrequency, t);
                    soundLowPass.lowpassResonanceQ = Mathf.Lerp(nearLowPass.lowpassResonanceQ, farLowPass.lowpassResonanceQ, t);
                }
                if (soundReverb != null)
                {
                    // Every reverb property is blended with the same t, so the blend is linear in
                    // each property's own units, such as millibels or hertz, and not in perceived
                    // loudness.
                    soundReverb.dryLevel = Mathf.Lerp(nearReverb.dryLevel, farReverb.dryLevel, t);
                    soundReverb.roomHF = Mathf.Lerp(nearReverb.roomHF, farReverb.roomHF, t);
                    soundReverb.roomLF = Mathf.Lerp(nearReverb.roomLF, farReverb.roomLF, t);
                    soundReverb.roomRolloff = Mathf.Lerp(nearReverb.roomRolloff, farReverb.roomRolloff, t);
                    soundReverb.decayTime = Mathf.Lerp(nearReverb.decayTime, farReverb.decayTime, t);
                    soundReverb.decayHFRatio = Mathf.Lerp(nearReverb.decayHFRatio, farReverb.decayHFRatio, t);
                    soundReverb.reflectionsDelay = Mathf.Lerp(nearReverb.reflectionsDelay, farReverb.reflectionsDelay, t);
                    soundReverb.reflectionsLevel = Mathf.Lerp(nearReverb.reflectionsLevel, farReverb.reflectionsLevel, t);
                    soundReverb.reverbDelay = Mathf.Lerp(nearReverb.reverbDelay, farReverb.reverbDelay, t);
                    soundReverb.reverbLevel = Mathf.Lerp(nearReverb.reverbLevel, farReverb.reverbLevel, t);
                    soundReverb.hfReference = Mathf.Lerp(nearReverb.hfReference, farReverb.hfReference, t);
                    soundReverb.lfReference = Mathf.Lerp(nearReverb.lfReference, farReverb.lfReference, t);
                    soundReverb.density = Mathf.Lerp(nearReverb.density, farReverb.density, t);
                    soundReverb.diffusion = Mathf.Lerp(nearReverb.diffusion, farReverb.diffusion, t);
                }
            }
        }
    }
}
