/*
 * Turns a time of day between 0 and 1 into lighting state by choosing or blending the day,
 * twilight and night TimeParameters of an EnvironmentParameters. update first picks a plain phase
 * or a blend between two phases, each blend 0.05 wide. It then sets the light's vertical angle and
 * whether construction lights are on. The has…Changed methods compare this state with another
 * RenderParameters, so callers can reapply only the parts that differ; a null argument always
 * counts as changed.
 */
using UnityEngine;

namespace Planetbase
{
    public class RenderParameters
    {
        private TimeParameters mTimeParameters = new TimeParameters();
        private Cubemap mReflectionCubemap;
        private bool mConstructionLightsEnabled;
        private float mMaxVerticalAngle;

        public RenderParameters()
        {
        }

        /// <summary>
        /// Ranges: twilight below 0.05, blend to day until 0.1, day until 0.4, blend to twilight
        /// until 0.45, twilight until 0.5, blend to night until 0.55, night until 0.95, and blend
        /// back to twilight from 0.95.
        /// </summary>
        public void update(EnvironmentParameters envParams, float timeOfDay)
        {
            TimeParameters day      = envParams.DayParameters;
            TimeParameters night    = envParams.NightParameters;
            TimeParameters twilight = envParams.TwilightParameters; // Dusk

            // Only the plain phases are handled here; the blend ranges match none of these
            // conditions and are handled by the chain below.
            if (timeOfDay >= 0.1f && timeOfDay < 0.4f)
            {
                mTimeParameters.copyFrom(day);
                mReflectionCubemap = day.ReflectionCubemap;
                mConstructionLightsEnabled = false;
            }
            else if (timeOfDay >= 0.55f && timeOfDay < 0.95f)
            {
                mTimeParameters.copyFrom(night);
                mReflectionCubemap = night.ReflectionCubemap;
                mConstructionLightsEnabled = true;
            }
            else if (timeOfDay < 0.05f || (timeOfDay >= 0.45f && timeOfDay < 0.5f))
            {
                mTimeParameters.copyFrom(envParams.TwilightParameters);
                mReflectionCubemap = twilight.ReflectionCubemap;
                mConstructionLightsEnabled = true;
            }

            // Transition from twilight to daylight
            if (timeOfDay >= 0.05f && timeOfDay < 0.1f)
            {
                mReflectionCubemap = twilight.ReflectionCubemap;
                mConstructionLightsEnabled = false;
                // Multiplying by 20 maps the 0.05-wide range onto 0..1; at 0.07 this gives 0.4,
                // which is 40% of the way from twilight to day.
                float interpolator = Mathf.Clamp01((timeOfDay - 0.05f) * 20f);
                mTimeParameters.interpolate(twilight, day, interpolator);
            }
            // Transition from daylight to twilight
            else if (timeOfDay >= 0.4f && timeOfDay < 0.45f)
            {
                mReflectionCubemap = twilight.ReflectionCubemap;
                mConstructionLightsEnabled = false;
                float interpolator = Mathf.Clamp01((timeOfDay - 0.4f) * 20f);
                mTimeParameters.interpolate(day, twilight, interpolator);
            }
            // Transition from twilight to nightfall
            else if (timeOfDay >= 0.5f && timeOfDay < 0.55f)
            {
                mReflectionCubemap = twilight.ReflectionCubemap;
                mConstructionLightsEnabled = true;
                float interpolator = Mathf.Clamp01((timeOfDay - 0.5f) * 20f);
                mTimeParameters.interpolate(twilight, night, interpolator);
            }
            // Transition from darkness to dawn
            else if (timeOfDay >= 0.95f)
            {
                // At 1.0 the interpolator reaches 1, which matches the twilight copied below 0.05,
                // so the cycle wraps without a jump.
                mReflectionCubemap = twilight.ReflectionCubemap;
                mConstructionLightsEnabled = true;
                float interpolator = Mathf.Clamp01((timeOfDay - 0.95f) * 20f);
                mTimeParameters.interpolate(night, twilight, interpolator);
            }

            // This choice overrides every construction-light value set above: the lights are on
            // only for times above 0.5.
            if (timeOfDay > 0.5f)
            {
                mConstructionLightsEnabled = true;
                // The interpolator is 0 at 0.75 and 1 at 0.5 and 1.0, so the angle equals the
                // night angle in mid-night and the twilight angle at both ends; at 0.875 it is
                // 0.5, halfway. This replaces the angle produced by the phase blend above.
                float lightInterpolator = Mathf.Abs(4f * (timeOfDay - 0.75f));
                mTimeParameters.LightVerticalAngle = Mathf.Lerp(night.LightVerticalAngle, twilight.LightVerticalAngle, lightInterpolator);
                // Peak angle of the current half, compared by haveSkySettingsChanged.
                mMaxVerticalAngle = night.LightVerticalAngle;
            }
            else
            {
                mConstructionLightsEnabled = false;
                // Same shape for the daylight half: the day angle at 0.25 and the twilight angle
                // at 0 and 0.5.
                float lightInterpolator = Mathf.Abs(4f * (timeOfDay - 0.25f));
                mTimeParameters.LightVerticalAngle = Mathf.Lerp(day.LightVerticalAngle, twilight.LightVerticalAngle, lightInterpolator);
                mMaxVerticalAngle = day.LightVerticalAngle;
            }
        }

        // Get the interpolated values
        public static float getLightInterpolator(float timeofDay)
        {
            // Returns 0 from 0.05 to 0.5 and 1 from 0.55 on. It falls from 1 to 0 over the first
            // 0.05 and rises from 0 to 1 between 0.5 and 0.55; for example 0.02 gives 0.6 and 0.52
            // gives 0.4.
            if (timeofDay >= 0.05f && timeofDay <= 0.5f) {
                return 0.0f;
            }
            if (timeofDay >= 0.55f) {
                return 1f;
            }
            if (timeofDay < 0.05f) {
                return Mathf.Clamp01(1f - timeofDay * 20f);
            }
            return Mathf.Clamp01((timeofDay - 0.5f) * 20f);
        }

        public bool hasReflectionSkyboxChanged(RenderParameters parameters)
        {
            return parameters == null || mReflectionCubemap != parameters.mReflectionCubemap;
        }
        public bool haveConstructionLightsChanged(RenderParameters parameters)
        {
            return parameters == null || mConstructionLightsEnabled != parameters.mConstructionLightsEnabled;
        }
        public bool hasReflectionCubemapChanged(RenderParameters parameters)
        {
            return parameters == null || mReflectionCubemap != parameters.mReflectionCubemap;
        }
        public bool hasLightChanged(RenderParameters parameters)
        {
            // Only light colour and intensity are compared; a change of vertical angle alone does
            // not count.
            return parameters == null || mTimeParameters.LightColor != parameters.mTimeParameters.LightColor || mTimeParameters.LightIntensity != parameters.mTimeParameters.LightIntensity;
        }
        public bool haveRenderSettingsChanged(RenderParameters parameters)
        {
            return parameters == null || mTimeParameters.AmbientLight != parameters.mTimeParameters.AmbientLight;
        }
        public bool haveSkySettingsChanged(RenderParameters parameters)
        {
            // The current vertical angle is not compared here; only the stored peak angle and the
            // sky and scattering values are.
            return parameters == null || 
                    mMaxVerticalAngle != parameters.mMaxVerticalAngle || 
                    mTimeParameters.HorizonColor != parameters.mTimeParameters.HorizonColor|| 
                    mTimeParameters.SkyColor != parameters.mTimeParameters.SkyColor || 
                    mTimeParameters.ScatteringIntensity != parameters.mTimeParameters.ScatteringIntensity || 
                    mTimeParameters.ScatteringHeightFalloff != parameters.mTimeParameters.ScatteringHeightFalloff || 
                    mTimeParameters.GradientFactor != parameters.mTimeParameters.GradientFactor;
        }

        public Cubemap getReflectionCubemap()
        {
            return mReflectionCubemap;
        }

        public TimeParameters getTimeParameters()
        {
            return mTimeParameters;
        }

        public bool areConstructionLightsEnabled()
        {
            return mConstructionLightsEnabled;
        }

        public float getMaxVerticalAngle()
        {
            return mMaxVerticalAngle;
        }
    }
}
