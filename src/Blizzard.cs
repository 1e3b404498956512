using System;
using UnityEngine;

namespace Planetbase
{
    /// <summary>
    /// Blizzard disaster logic class.
    /// </summary>
    public class Blizzard : Disaster
    {
        /// <summary>
        /// Base duration in seconds; the real length is drawn between 135 and 270 seconds.
        /// </summary>
        private const float BlizzardTime = 180.0f;

        private GameObject mParticles;
        private ParticleSystem[] mParticleSystems;
        /// <summary>
        /// Holds each child system's authored rate so intensity can scale it without drift; the
        /// array lines up index for index with mParticleSystems.
        /// </summary>
        private float[] mOriginalEmissionRates;

        private float mIntensity;

        private bool mBlizzardInProgress;
        private float mTimeToNextBlizzard;
        private float mTime;
        private float mBlizzardTime;
        /// <summary>
        /// True only during the first update after construction, which lets a blizzard restored
        /// from a save rebuild its particles.
        /// </summary>
        private bool mFirstUpdate = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Blizzard()
        {
            // Needs PlanetManager and ChallengeManager ready when this is constructed, because the
            // schedule reads them.
            decideNextBlizzard();
        }

        /// <summary>
        /// Destructor. Call it!
        /// </summary>
        public override void destroy()
        {
            destroyParticles();
        }

        /// <summary>
        /// Decide how long until the next blizzard will occur.
        /// </summary>
        private void decideNextBlizzard()
        {
            // 2400 to 4800 seconds; Low risk doubles this to 4800 to 9600.
            mTimeToNextBlizzard = UnityEngine.Random.Range(40.0f * 60.0f, 80.0f * 60.0f);

            Planet planet = PlanetManager.getCurrentPlanet();

            if (planet.getBlizzardRisk() == Planet.Quantity.Low)
            {
                mTimeToNextBlizzard *= 2;
            }

            GameplayModifier disasterFrequency = Singleton<ChallengeManager>.getInstance().getGameplayModifier(GameplayModifierType.DisasterFrequency);
            if(disasterFrequency != null)
            {
                // The divisor is clamped to 0.1 to 100, so the wait can grow by at most 10 times
                // or shrink by at most 100 times. A factor of 2 halves a 3000 second wait to 1500
                // seconds.
                mTimeToNextBlizzard *= 1.0f / Mathf.Clamp(disasterFrequency.getFloat(), 0.1f, 100.0f);
            }
        }

        /// <summary>
        /// To be called when the game time scale changes.
        /// </summary>
        /// <param name="timeScale">The time scale.</param>
        /// <param name="paused">Whether the game is paused.</param>
        public override void onTimeScaleChanged(float timeScale, bool paused)
        {
            if (mBlizzardInProgress && mParticleSystems != null)
            {
                for (int i = 0; i < mParticleSystems.Length; ++i)
                {
                    // Uses the reduced time scale for every child system, not the timeScale
                    // argument.
                    mParticleSystems[i].playbackSpeed = Singleton<TimeManager>.getInstance().getReducedTimeScale();
                }
            }
        }

        /// <summary>
        /// Update the blizzard.
        /// </summary>
        /// <param name="timeStep">The time step.</param>
        public override void update(float timeStep)
        {
            Planet planet = PlanetManager.getCurrentPlanet();

            // With zero risk the timers are frozen rather than reset.
            if (planet.getBlizzardRisk() != Planet.Quantity.None)
            {
                if (mBlizzardInProgress)
                {
                    Singleton<MusicManager>.getInstance().onTension();

                    // A blizzard loaded from a save has no particles yet; onStart creates them
                    // before updatePositon and the emission loop touch them.
                    if (mFirstUpdate)
                    {
                        onStart();
                    }

                    updatePositon();

                    mTime += timeStep;
                    // Intensity ramps 0 to 1 over the first quarter, holds at 1, and falls back
                    // over the last quarter. At 10% of the way through it is 0.4.
                    float blizzardProgress = mTime / mBlizzardTime;
                    if (blizzardProgress < 0.25f)
                    {
                        mIntensity = Mathf.Clamp01(4.0f * blizzardProgress);
                    }
                    else if (blizzardProgress > 0.75f)
                    {
                        mIntensity = Mathf.Clamp01(4.0f * (1.0f - blizzardProgress));
                    }
                    else
                    {
                        mIntensity = 1.0f;
                    }

                    for (int i = 0; i < mParticleSystems.Length; ++i)
                    {
                        mParticleSystems[i].emissionRate = mOriginalEmissionRates[i] * mIntensity;
                    }

                    // onEnd runs in the same update that passes the duration, after the emission
                    // has already been set for that frame.
                    if (mTime > mBlizzardTime)
                    {
                        mBlizzardInProgress = false;

                        onEnd();
                    }
                }
                else
                {
                    // Receives the time left before this step is subtracted, so each threshold
                    // crossing is seen exactly once.
                    updateDetection(mTimeToNextBlizzard, timeStep);

                    mTimeToNextBlizzard -= timeStep;
                    if (mTimeToNextBlizzard < 0.0f)
                    {
                        // Blizzard time
                        trigger();

                        // The next wait is drawn as soon as a blizzard starts, but the countdown
                        // only runs again once it ends.
                        decideNextBlizzard();
                    }
                }
            }

            mFirstUpdate = false;
        }

        private void updateDetection(float timeLeft, float timeStep)
        {
            // The warning fires only on the step that crosses 300 seconds, and only with the
            // colony's interception chance, so it may never appear.
            if (timeLeft > 5.0f * 60.0f && timeLeft - timeStep <= 5.0f * 60.0f &&
                UnityEngine.Random.value <= Singleton<Colony>.getInstance().getDisasterInterceptionChance())
            {
                // blizzard caught in 5 minutes
                Singleton<MessageLog>.getInstance().addMessage(new Message(StringList.get("message_blizzard_detected"), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeTelescope>().getIcon(), Message.FlagImportant));
            }

            if (timeLeft > 2.0f * 60.0f && timeLeft - timeStep <= 2.0f * 60.0f &&
                UnityEngine.Random.value <= Singleton<Colony>.getInstance().getDisasterInterceptionChance()) // 2 minutes
            {
                // Bad weather, blizzard in two minutes
                Singleton<MessageLog>.getInstance().addMessage(new Message(StringList.get("message_blizzard_soon"), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeTelescope>().getIcon(), Message.FlagImportant));
            }
        }

        /// <summary>
        /// Check whether a blizzard is in progress.
        /// </summary>
        /// <returns>True, if it is.</returns>
        public override bool isInProgress()
        {
            return mBlizzardInProgress;
        }

        /// <summary>
        /// Get the intensity of the blizzard.
        /// </summary>
        public override float getIntensity()
        {
            return mIntensity;
        }

        /// <summary>
        /// To be called when the disaster starts.
        /// </summary>
        private void onStart()
        {
            // Force time to normal speed at the start of the blizzard
            Singleton<TimeManager>.getInstance().setNormalSpeed();

            mParticles = UnityEngine.Object.Instantiate(ResourceList.getInstance().Particles.Blizzard);
            mParticleSystems = mParticles.GetComponentsInChildren<ParticleSystem>();
            mOriginalEmissionRates = new float[mParticleSystems.Length];

            for (int i = 0; i < mParticleSystems.Length; ++i)
            {
                mParticleSystems[i].playbackSpeed = Singleton<TimeManager>.getInstance().getReducedTimeScale();
                mOriginalEmissionRates[i] = mParticleSystems[i].emissionRate;
            }

            updatePositon();

            Singleton<MessageLog>.getInstance().addMessage(new Message(StringList.get("message_blizzard_now"), ResourceList.StaticIcons.MessageBlizzard, Message.FlagWarning));

            Singleton<EnvironmentManager>.getInstance().refreshAmbientSound();
        }

        /// <summary>
        /// To be called when the disaster ends.
        /// </summary>
        private void onEnd()
        {
            Singleton<EnvironmentManager>.getInstance().refreshAmbientSound();
            destroyParticles();
        }

        /// <summary>
        /// Destroy the particle system.
        /// </summary>
        private void destroyParticles()
        {
            if (mParticles != null)
            {
                UnityEngine.Object.Destroy(mParticles);
                mParticles = null;
                mParticleSystems = null;
            }
        }

        /// <summary>
        /// Update the blizzard position.
        /// </summary>
        private void updatePositon()
        {
            Transform cameraTransform = CameraManager.getInstance().getTransform();
            Vector3 position = cameraTransform.position + cameraTransform.forward * 30.0f;
            position.y = 10.0f;
            mParticles.transform.position = position;
            // Moves back along the particle object's own forward axis, so the emitter sits upwind
            // of the area around the camera.
            mParticles.transform.position -= mParticles.transform.forward * 100.0f;
        }

        /// <summary>
        /// Trigger a new blizzard event.
        /// </summary>
        public override void trigger()
        {
            mTime = 0.0f;
            // Duration is drawn from 135 to 270 seconds.
            mBlizzardTime = UnityEngine.Random.Range(0.75f * BlizzardTime, 1.5f * BlizzardTime);

            mBlizzardInProgress = true;

            // onStart instantiates new particles, so calling trigger while a blizzard is running
            // leaves the earlier particle object alive.
            onStart();
        }

        /// <summary>
        /// Serialize this to an XML node.
        /// </summary>
        /// <param name="rootNode">The root XML node.</param>
        /// <param name="name">The XML node name.</param>
        public void serialize(System.Xml.XmlNode rootNode, string name)
        {
            System.Xml.XmlNode node = Serialization.createNode(rootNode, name);

            Serialization.serializeBool(node, "blizzard-in-progress", mBlizzardInProgress);
            Serialization.serializeFloat(node, "time-to-next-blizzard", mTimeToNextBlizzard);
            Serialization.serializeFloat(node, "time", mTime);
            Serialization.serializeFloat(node, "blizzard-time", mBlizzardTime);
        }

        /// <summary>
        /// Deserialize this from an XML node.
        /// </summary>
        public void deserialize(System.Xml.XmlNode node)
        {
            // Try to solve the disaster/planet mismatch, happens when previous planet had a disaster but the new one doesn't
            if(PlanetManager.getCurrentPlanet().getBlizzardRisk() != Planet.Quantity.None && node != null)
            {
                mBlizzardInProgress = Serialization.deserializeBool(node["blizzard-in-progress"]);
                mTimeToNextBlizzard = Serialization.deserializeFloat(node["time-to-next-blizzard"]);
                mTime = Serialization.deserializeFloat(node["time"]);
                mBlizzardTime = Serialization.deserializeFloat(node["blizzard-time"]);
            }
        }
    }
}
