/*
 * Holds the game speed as an index into three time scales plus a separate pause flag, and notifies
 * characters, construction, disasters and particle effects whenever either one changes.
 */
using UnityEngine;

namespace Planetbase
{
    public class TimeManager : Singleton<TimeManager>
    {
        private const int NormalTimescaleIndex = 0;

        bool mPaused;
        int mScaleIndex;
        /// <summary>
        /// Index 0 is normal speed (1); the last index gives four times speed.
        /// </summary>
        private readonly float[] TimeScales = new float[] { 1f, 2f, 4f };

        public TimeManager() {}

        public void increaseSpeed()
        {
            // Stops at the last entry, so calling this at top speed does nothing and sends no
            // notification.
            if (mScaleIndex < TimeScales.Length - 1)
            {
                mScaleIndex++;
                onTimeScaleChanged();
            }
        }

        public void decreaseSpeed()
        {
            if (mScaleIndex > 0)
            {
                mScaleIndex--;
                onTimeScaleChanged();
            }
        }

        public void setNormalSpeed()
        {
            mScaleIndex = NormalTimescaleIndex;
            onTimeScaleChanged();
        }

        public void pause()
        {
            // The scale index is kept while paused, so unpausing returns to the earlier speed.
            mPaused = true;
            onTimeScaleChanged();
        }

        public void unpause()
        {
            mPaused = false;
            onTimeScaleChanged();
        }

        public float getTimeScale()
        {
            if (mPaused) {
                return 0f;
            }

            return TimeScales[mScaleIndex];
        }

        public float getReducedTimeScale()
        {
            // Square root of the scale: 4 gives 2, 2 gives about 1.41, and paused gives 0.
            return Mathf.Sqrt(getTimeScale());
        }

        public bool isPaused() { return mPaused; }

        private void onTimeScaleChanged()
        {
            float timeScale = getTimeScale();
            Character.onTimeScaleChanged(timeScale, mPaused);
            Construction.onTimeScaleChanged(timeScale, mPaused);
            ConstructionComponent.onTimeScaleChanged(timeScale, mPaused);
            Singleton<DisasterManager>.getInstance().onTimeScaleChanged(timeScale, mPaused);
            Singleton<ParticleManager>.getInstance().onTimeScaleChanged(timeScale, mPaused);
        }
    }
}
