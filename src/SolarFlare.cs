using System;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
    /// <summary>
    /// Solar flare disaster logic class.
    /// </summary>
    public class SolarFlare : Disaster
    {
        private const float FlareTime = 120.0f;

        private float mIntensity;

        private bool mSolarFlareInProgress;
        private float mTimeToNextSolarFlare;
        private float mTime;
        private float mSolarFlareTime;
        private bool mFirstUpdate = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SolarFlare()
        {
            decideNextSolarFlare();
        }

        /// <summary>
        /// Destructor. Call it!
        /// </summary>
        public override void destroy()
        {
        }

        /// <summary>
        /// Decide how long until the next solar flare will occur.
        /// </summary>
        private void decideNextSolarFlare()
        {
            // 3600 to 7200 seconds; Low risk doubles this and High risk multiplies it by 0.75,
            // giving 2700 to 5400.
            mTimeToNextSolarFlare = UnityEngine.Random.Range(60.0f * 60.0f, 120.0f * 60.0f);

            Planet planet = PlanetManager.getCurrentPlanet();

            if (planet.getSolarFlareRisk() == Planet.Quantity.Low)
            {
                mTimeToNextSolarFlare *= 2;
            }
            else if (planet.getSolarFlareRisk() == Planet.Quantity.High)
            {
                mTimeToNextSolarFlare *= 3.0f / 4.0f;
            }

            GameplayModifier disasterFrequency = Singleton<ChallengeManager>.getInstance().getGameplayModifier(GameplayModifierType.DisasterFrequency);
            if(disasterFrequency != null)
            {
                // The clamp keeps the divisor from 0.1 to 100.
                mTimeToNextSolarFlare *= 1.0f / Mathf.Clamp(disasterFrequency.getFloat(), 0.1f, 100.0f);
            }
        }

        /// <summary>
        /// Update the solar flare.
        /// </summary>
        /// <param name="timeStep">The time step.</param>
        public override void update(float timeStep)
        {
            Planet planet = PlanetManager.getCurrentPlanet();

            if (planet.getSolarFlareRisk() != Planet.Quantity.None)
            {
                if (mSolarFlareInProgress)
                {
                    Singleton<MusicManager>.getInstance().onTension();

                    // There are no particles here, so a flare loaded from a save replays only the
                    // message, the normal speed and the ambient refresh.
                    if (mFirstUpdate)
                    {
                        onStart();
                    }

                    mTime += timeStep;
                    float solarFlareProgress = mTime / mSolarFlareTime;
                    if (solarFlareProgress < 0.25f)
                    {
                        mIntensity = Mathf.Clamp01(4.0f * solarFlareProgress);
                    }
                    else if (solarFlareProgress > 0.75f)
                    {
                        mIntensity = Mathf.Clamp01(4.0f * (1.0f - solarFlareProgress));
                    }
                    else
                    {
                        mIntensity = 1.0f;
                    }

                    if (mTime > mSolarFlareTime)
                    {
                        mSolarFlareInProgress = false;

                        onEnd();
                    }
                }
                else
                {
                    updateDetection(mTimeToNextSolarFlare, timeStep);

                    mTimeToNextSolarFlare -= timeStep;
                    // After the countdown runs out the flare waits for a time of day under 0.25
                    // and for no other disaster, so the countdown keeps going further negative.
                    if (mTimeToNextSolarFlare < 0.0f && Singleton<EnvironmentManager>.getInstance().getTimeOfDay() < 0.25f && !Singleton<DisasterManager>.getInstance().anyInProgress())
                    {
                        // Solar flare time
                        trigger();

                        decideNextSolarFlare();
                    }
                }
            }

            mFirstUpdate = false;
        }

        private void updateDetection(float timeLeft, float timeStep)
        {
            if (timeLeft > 5.0f * 60.0f && timeLeft - timeStep <= 5.0f * 60.0f &&
                UnityEngine.Random.value <= Singleton<Colony>.getInstance().getDisasterInterceptionChance())
            {
                // Solar flare caught in 5 minutes
                Singleton<MessageLog>.getInstance().addMessage(new Message(StringList.get("message_solar_flare_detected"), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeTelescope>().getIcon(), Message.FlagImportant));
            }

            // This threshold reuses FlareTime, 120 seconds. Once the countdown is negative neither
            // warning can fire again while the flare is held back.
            if (timeLeft > FlareTime && timeLeft - timeStep <= FlareTime &&
                UnityEngine.Random.value <= Singleton<Colony>.getInstance().getDisasterInterceptionChance()) // 2 minutes
            {
                // Bad weather, solar flare in two minutes
                Singleton<MessageLog>.getInstance().addMessage(new Message(StringList.get("message_solar_flare_soon"), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeTelescope>().getIcon(), Message.FlagImportant));
            }
        }

        /// <summary>
        /// Check whether a solar flare is in progress.
        /// </summary>
        /// <returns>True, if it is.</returns>
        public override bool isInProgress()
        {
            return mSolarFlareInProgress;
        }

        /// <summary>
        /// Get the intensity of the solar flare.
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
            // Force time to normal speed at the start of the solar flare
            Singleton<TimeManager>.getInstance().setNormalSpeed();

            Singleton<MessageLog>.getInstance().addMessage(new Message(StringList.get("message_solar_flare_now"), ResourceList.StaticIcons.MessageSolarFlare, Message.FlagWarning));

            Singleton<EnvironmentManager>.getInstance().refreshAmbientSound();
        }

        /// <summary>
        /// To be called when the disaster ends.
        /// </summary>
        private void onEnd()
        {
            Singleton<EnvironmentManager>.getInstance().refreshAmbientSound();
        }

        /// <summary>
        /// Trigger a new solar flare event.
        /// </summary>
        public override void trigger()
        {
            mTime = 0.0f;
            // Duration is drawn from 90 to 180 seconds.
            mSolarFlareTime = UnityEngine.Random.Range(0.75f * FlareTime, 1.5f * FlareTime);

            mSolarFlareInProgress = true;

            onStart();
        }

        /// <summary>
        /// Serialize this to an XML node.
        /// </summary>
        /// <param name="rootNode">The root XML node.</param>
        /// <param name="name">The XML node name.</param>
        public void serialize(System.Xml.XmlNode rootNode, string name)
        {
            XmlNode node = Serialization.createNode(rootNode, name);

            Serialization.serializeBool(node, "solar-flare-in-progress", mSolarFlareInProgress);
            Serialization.serializeFloat(node, "time-to-next-solar-flare", mTimeToNextSolarFlare);
            Serialization.serializeFloat(node, "time", mTime);
            Serialization.serializeFloat(node, "solar-flare-time", mSolarFlareTime);
        }

        /// <summary>
        /// Deserialize this from an XML node.
        /// </summary>
        public void deserialize(System.Xml.XmlNode node)
        {
            // Try to solve the disaster/planet mismatch, happens when previous planet had a disaster but the new one doesn't
            if(PlanetManager.getCurrentPlanet().getSolarFlareRisk() != Planet.Quantity.None && node != null)
            {
                mSolarFlareInProgress = Serialization.deserializeBool(node["solar-flare-in-progress"]);
                mTimeToNextSolarFlare = Serialization.deserializeFloat(node["time-to-next-solar-flare"]);
                mTime = Serialization.deserializeFloat(node["time"]);
                mSolarFlareTime = Serialization.deserializeFloat(node["solar-flare-time"]);
            }
        }
    }
}
