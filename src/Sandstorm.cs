using System;
using UnityEngine;

namespace Planetbase
{
    /// <summary>
    /// Sandstorm disaster logic class.
    /// </summary>
    public class Sandstorm : Disaster
    {
        private const float SandstormTime = 120.0f;

        /// <summary>
        /// Created on start and destroyed on end; null between storms and right after loading.
        /// </summary>
        private GameObject mParticles;
        private ParticleSystem mParticleSystem;
        private float mOriginalEmissionRate;

        private float mIntensity;

        private bool mSandstormInProgress;
        private float mTimeToNextSandstorm;
        private float mTime;
        private float mSandstormTime;
        /// <summary>
        /// True only during the first update, which lets a storm restored from a save rebuild its
        /// particles.
        /// </summary>
        private bool mFirstUpdate = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Sandstorm()
        {
            decideNextSandstorm();
        }

        /// <summary>
        /// Destructor. Call it!
        /// </summary>
        public override void destroy()
        {
            destroyParticles();
        }

        /// <summary>
        /// Decide how long until the next sandstorm will occur.
        /// </summary>
        private void decideNextSandstorm()
        {
            // 2400 to 4800 seconds before the next sandstorm; Low risk doubles this.
            mTimeToNextSandstorm = UnityEngine.Random.Range(40.0f * 60.0f, 80.0f * 60.0f);

            Planet planet = PlanetManager.getCurrentPlanet();

            if (planet.getSandstormRisk() == Planet.Quantity.Low)
            {
                mTimeToNextSandstorm *= 2;
            }

            GameplayModifier disasterFrequency = Singleton<ChallengeManager>.getInstance().getGameplayModifier(GameplayModifierType.DisasterFrequency);
            if(disasterFrequency != null)
            {
                // The clamp keeps the divisor from 0.1 to 100. A factor of 0.5 stretches a 3000
                // second wait to 6000 seconds.
                mTimeToNextSandstorm *= 1.0f / Mathf.Clamp(disasterFrequency.getFloat(), 0.1f, 100.0f);
            }
        }

        /// <summary>
        /// To be called when the game time scale changes.
        /// </summary>
        /// <param name="timeScale">The time scale.</param>
        /// <param name="paused">Whether the game is paused.</param>
        public override void onTimeScaleChanged(float timeScale, bool paused)
        {
            if (mSandstormInProgress && mParticleSystem != null)
            {
                // Particle playback follows the reduced game time scale instead of the raw
                // timeScale argument.
                mParticleSystem.playbackSpeed = Singleton<TimeManager>.getInstance().getReducedTimeScale();
            }
        }

        /// <summary>
        /// Update the sandstorm.
        /// </summary>
        /// <param name="timeStep">The time step.</param>
        public override void update(float timeStep)
        {
            Planet planet = PlanetManager.getCurrentPlanet();

            // Zero risk freezes all timers, including one for a storm already in progress.
            if (planet.getSandstormRisk() != Planet.Quantity.None)
            {
                if (mSandstormInProgress)
                {
                    Singleton<MusicManager>.getInstance().onTension();

                    // A storm restored from a save has no particle system yet, so onStart must run
                    // before it is used.
                    if (mFirstUpdate)
                    {
                        onStart();
                    }

                    updatePositon();
                    
                    mTime += timeStep;
                    // Ramps linearly up over the first 25%, holds at full strength, and ramps down
                    // over the last 25%. At 90% progress the intensity is 0.4.
                    float sandstormProgress = mTime / mSandstormTime;
                    if (sandstormProgress < 0.25f)
                    {
                        mIntensity = Mathf.Clamp01(4.0f * sandstormProgress);
                    }
                    else if (sandstormProgress > 0.75f)
                    {
                        mIntensity = Mathf.Clamp01(4.0f * (1.0f - sandstormProgress));
                    }
                    else
                    {
                        mIntensity = 1.0f;
                    }

                    mParticleSystem.emissionRate = mOriginalEmissionRate * mIntensity;

                    if (mTime > mSandstormTime)
                    {
                        mSandstormInProgress = false;

                        onEnd();
                    }
                }
                else
                {
                    updateDetection(mTimeToNextSandstorm, timeStep);

                    // The time left before the subtraction is passed on so each threshold is
                    // crossed on one step only.
                    mTimeToNextSandstorm -= timeStep;
                    if (mTimeToNextSandstorm < 0.0f)
                    {
                        // Sandstorm time
                        trigger();

                        // The next gap is drawn at the start of a storm; its countdown only
                        // resumes once the storm ends.
                        decideNextSandstorm();
                    }
                }
            }

            mFirstUpdate = false;
        }

        private void updateDetection(float timeLeft, float timeStep)
        {
            // Early warning at 300 seconds, shown only if the roll is within the interception
            // chance.
            if(timeLeft > 5.0f * 60.0f && timeLeft - timeStep <= 5.0f * 60.0f &&
                UnityEngine.Random.value <= Singleton<Colony>.getInstance().getDisasterInterceptionChance())
            {
                // Sandstorm caught in 5 minutes
                Singleton<MessageLog>.getInstance().addMessage(new Message(StringList.get("message_sandstorm_detected"), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeTelescope>().getIcon(), Message.FlagImportant));
            }

            // This threshold reuses SandstormTime, 120 seconds, so changing the storm length also
            // moves the warning.
            if (timeLeft > SandstormTime && timeLeft - timeStep <= SandstormTime &&
                UnityEngine.Random.value <= Singleton<Colony>.getInstance().getDisasterInterceptionChance()) // 2 minutes
            {
                // Bad weather, sandstorm in two minutes
                Singleton<MessageLog>.getInstance().addMessage(new Message(StringList.get("message_sandstorm_soon"), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeTelescope>().getIcon(), Message.FlagImportant));
            }
        }

        /// <summary>
        /// Check whether a sandstorm is in progress.
        /// </summary>
        /// <returns>True, if it is.</returns>
        public override bool isInProgress()
        {
            return mSandstormInProgress;
        }

        /// <summary>
        /// Get the intensity of the sandstorm.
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
            // Force time to normal speed at the start of the sandstorm
            Singleton<TimeManager>.getInstance().setNormalSpeed();

            mParticles = UnityEngine.Object.Instantiate(ResourceList.getInstance().Particles.Sandstorm);
            // Only the root's ParticleSystem is driven, unlike the blizzard which drives all of
            // its children.
            mParticleSystem = mParticles.GetComponent<ParticleSystem>();
            mParticleSystem.playbackSpeed = Singleton<TimeManager>.getInstance().getReducedTimeScale();
            mOriginalEmissionRate = mParticleSystem.emissionRate;

            updatePositon();

            Singleton<MessageLog>.getInstance().addMessage(new Message(StringList.get("message_sandstorm_now"), ResourceList.StaticIcons.MessageSandstorm, Message.FlagWarning));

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
            if(mParticles != null)
            {
                UnityEngine.Object.Destroy(mParticles);
                mParticles = null;
                mParticleSystem = null;
            }
        }

        /// <summary>
        /// Update the sandstorm position.
        /// </summary>
        private void updatePositon()
        {
            Transform cameraTransform = CameraManager.getInstance().getTransform();
            Vector3 position = cameraTransform.position + cameraTransform.forward * 30.0f;
            position.y = 10.0f;
            mParticles.transform.position = position;
            // Moves back 100 units along the particle object's own forward axis.
            mParticles.transform.position -= mParticles.transform.forward * 100.0f;
        }

        /// <summary>
        /// Trigger a new sandstorm event.
        /// </summary>
        public override void trigger()
        {
            mTime = 0.0f;
            // Duration is drawn from 90 to 180 seconds.
            mSandstormTime = UnityEngine.Random.Range(0.75f * SandstormTime, 1.5f * SandstormTime);

            mSandstormInProgress = true;

            // Calling trigger again before the end leaves the earlier particle object alive.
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

            Serialization.serializeBool(node, "sandstorm-in-progress", mSandstormInProgress);
            Serialization.serializeFloat(node, "time-to-next-sandstorm", mTimeToNextSandstorm);
            Serialization.serializeFloat(node, "time", mTime);
            Serialization.serializeFloat(node, "sandstorm-time", mSandstormTime);
        }

        /// <summary>
        /// Deserialize this from an XML node.
        /// </summary>
        public void deserialize(System.Xml.XmlNode node)
        {
            // Try to solve the disaster/planet mismatch, happens when previous planet had a disaster but the new one doesn't
            if(PlanetManager.getCurrentPlanet().getSandstormRisk() != Planet.Quantity.None && node != null)
            {
                mSandstormInProgress = Serialization.deserializeBool(node["sandstorm-in-progress"]);
                mTimeToNextSandstorm = Serialization.deserializeFloat(node["time-to-next-sandstorm"]);
                mTime = Serialization.deserializeFloat(node["time"]);
                mSandstormTime = Serialization.deserializeFloat(node["sandstorm-time"]);
            }
        }
    }
}
