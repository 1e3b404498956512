/*
 * Keeps per-quality-level rendering options that Unity's QualitySettings does not hold. The
 * options are loaded from a prefab the first time they are requested and looked up by the active
 * quality level.
 */
using UnityEngine;

namespace Planetbase
{
    [System.Serializable]
    public class ExtraQualityLevelSettings
    {
        public bool PointLightShadows;
        public bool SunSoftShadows;
        public bool VSync;
        public float LayerDistanceFactor = 1.0f;
        public float TerrainPixelError = 5.0f;
        public int ShaderMaximumLod = 1000;
    }

    public class ExtraQualitySettings : MonoBehaviour
    {
        public ExtraQualityLevelSettings[] QualityLevels = new ExtraQualityLevelSettings[4];

        private static ExtraQualitySettings mInstance = null;

        /// <summary>
        /// Whichever instance was constructed last becomes the shared one.
        /// </summary>
        public ExtraQualitySettings()
        {
            mInstance = this;
        }

        public static ExtraQualitySettings getInstance()
        {
            if (mInstance == null)
            {
                mInstance = Object.Instantiate(ResourceUtil.loadPrefab("Prefabs/Misc/PrefabExtraQualitySettings")).GetComponent<ExtraQualitySettings>();
            }

            return mInstance;
        }

        /// <summary>
        /// Indexes by QualitySettings.GetQualityLevel(), so QualityLevels needs an entry for every
        /// quality level the project defines; a level past the end of the array throws.
        /// </summary>
        public static ExtraQualityLevelSettings getQualityLevelSettings()
        {
            return getInstance().QualityLevels[QualitySettings.GetQualityLevel()];
        }
    }
}
