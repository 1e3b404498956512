using UnityEngine;

namespace Planetbase
{
    /** Blinking light prefab instantiated manually
     */
    public class BlinkingLight
    {
        private float mTime;
        private GameObject mObject;
        private Light mLightComponent;

        /**
         * Constructor
         * @param localPosition Position relative to parent
         * @param color Light color
         * @param parent Parent object
         */
        public BlinkingLight(Vector3 localPosition, Color color, GameObject parent)
        {
            mObject = Object.Instantiate(ResourceList.getInstance().PrefabBlinkingLight);
            mObject.transform.parent = parent.transform;
            mObject.transform.localPosition = localPosition;
            mObject.name = "BlinkingLight";
            mLightComponent = mObject.GetComponent<Light>();
            mLightComponent.color = color;
        }

        /**
         * Update this frame
         * @param timeStep Frame time
         */
        public void update(float timeStep)
        {
            const float Speed = 2.0f;
            // Phase advances at 2 radians per second and wraps at 2π, so one pulse lasts about
            // 3.14 seconds.
            mTime = (mTime + timeStep * Speed) % (2.0f * Mathf.PI);
            const float IntensityScale = 8.0f;
            // Sine scaled by 8 and clamped to 0 to 2 keeps the light at full brightness for most
            // of each positive half and dark for the whole negative half.
            mLightComponent.intensity = Mathf.Clamp(Mathf.Sin(mTime) * IntensityScale, 0.0f, 2.0f);
        }

        /**
         * Destroy the light
         */
        public void destroy()
        {
            // The GameObject is destroyed but the cached Light stays referenced, so update must
            // not be called after this.
            Object.Destroy(mObject);
        }
    }
}
