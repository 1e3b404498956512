using System.Xml;

namespace Planetbase
{
    /// <summary>
    /// Disaster manager singleton used for disaster control.
    /// </summary>
    public class DisasterManager : Singleton<DisasterManager>
    {
        private Sandstorm mSandstorm;
        private Blizzard mBlizzard;
        private SolarFlare mSolarFlare;

        /// <summary>
        /// The disasters.
        /// </summary>
        private Disaster[] mDisasters = new Disaster[3];

        /// <summary>
        /// Constructor.
        /// </summary>
        public DisasterManager()
        {
            mSandstorm = new Sandstorm();
            mBlizzard = new Blizzard();
            mSolarFlare = new SolarFlare();

            mDisasters[0] = mSandstorm;
            mDisasters[1] = mBlizzard;
            mDisasters[2] = mSolarFlare;
        }

        /// <summary>
        /// Update game logic for the disasters.
        /// </summary>
        /// <param name="timeStep">The time step.</param>
        public void update(float timeStep)
        {
            for (int i = 0; i < mDisasters.Length; ++i)
            {
                // Solar flare comes last, so anyInProgress already sees a storm that started
                // during this same step.
                mDisasters[i].update(timeStep);
            }
        }

        /// <summary>
        /// Class destructor. Always call it (through Singleton.destroyInstance())!
        /// </summary>
        public override void destroy()
        {
            base.destroy();

            for (int i = 0; i < mDisasters.Length; ++i)
            {
                mDisasters[i].destroy();
            }
        }

        /// <summary>
        /// Get the sandstorm disaster.
        /// </summary>
        public Sandstorm getSandstorm()
        {
            return mSandstorm;
        }

        /// <summary>
        /// Get the blizzard disaster.
        /// </summary>
        public Blizzard getBlizzard()
        {
            return mBlizzard;
        }

        /// <summary>
        /// Get the solar flare disaster.
        /// </summary>
        public SolarFlare getSolarFlare()
        {
            return mSolarFlare;
        }

        /// <summary>
        /// Check whether any disaster is currently in progress.
        /// </summary>
        public bool anyInProgress()
        {
            for (int i = 0; i < mDisasters.Length; ++i)
            {
                if(mDisasters[i].isInProgress())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Check whether any storm is in progress (currently either a sandstorm or a blizzard).
        /// </summary>
        /// <returns>The storm currently in progress or null.</returns>
        public Disaster getStormInProgress()
        {
            // When both storms are running, the sandstorm is the one reported.
            if (mSandstorm.isInProgress())
            {
                return mSandstorm;
            }

            if (mBlizzard.isInProgress())
            {
                return mBlizzard;
            }

            return null;
        }

        /// <summary>
        /// Deserialize from an XML node.
        /// </summary>
        /// <param name="rootNode">The XML node.</param>
        public void deserialize(XmlNode rootNode)
        {
            // A missing child node comes back as null, which each deserialize treats as nothing to
            // load.
            mSandstorm.deserialize(rootNode["sandstorm"]);
            mBlizzard.deserialize(rootNode["blizzard"]);
            mSolarFlare.deserialize(rootNode["solar-flare"]);
        }

        /// <summary>
        /// Serialize to an XML node.
        /// </summary>
        /// <param name="rootNode">The parent XML node.</param>
        public void serialize(XmlNode rootNode)
        {
            // These node names must match those read in deserialize.
            mSandstorm.serialize(rootNode, "sandstorm");
            mBlizzard.serialize(rootNode, "blizzard");
            mSolarFlare.serialize(rootNode, "solar-flare");
        }

        /// <summary>
        /// To be called when the game time scale changes.
        /// </summary>
        /// <param name="timeScale">The time scale.</param>
        /// <param name="paused">Whether the game is paused.</param>
        public void onTimeScaleChanged(float timeScale, bool paused)
        {
            for (int i = 0; i < mDisasters.Length; ++i)
            {
                mDisasters[i].onTimeScaleChanged(timeScale, paused);
            }
        }
    }
}
