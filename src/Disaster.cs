namespace Planetbase
{
    /// <summary>
    /// Abstract base class for disaster logic.
    /// </summary>
    public abstract class Disaster
    {
        public abstract void update(float timeStep);
        public abstract void destroy();

        /// <summary>
        /// Must reflect the current state; DisasterManager uses it to hold back solar flares and to
        /// report the current storm.
        /// </summary>
        public abstract bool isInProgress();
        /// <summary>
        /// Ranges from 0 to 1 and follows the ramp up, hold and ramp down of the disaster.
        /// </summary>
        public abstract float getIntensity();
        public abstract void trigger();

        /// <summary>
        /// To be called when the game time scale changes.
        /// </summary>
        /// <param name="timeScale">The time scale.</param>
        /// <param name="paused">Whether the game is paused.</param>
        public virtual void onTimeScaleChanged(float timeScale, bool paused)
        {
            // No default implementation
        }
    }
}
