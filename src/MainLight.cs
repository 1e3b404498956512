/*
 * Creates the scene's main light from a prefab when the singleton is constructed and renames it.
 * It then hands out the new object and its Light component.
 */
using UnityEngine;

namespace Planetbase
{
    public class MainLight : Singleton<MainLight>
    {
        GameObject mGameObject;
        Light mComponent;

        public MainLight()
        {
            mGameObject = Object.Instantiate(ResourceUtil.loadPrefab("Prefabs/Misc/PrefabMainLight"));
            mGameObject.name = "Main Light";
            // This is null when the prefab has no Light component.
            mComponent = mGameObject.GetComponent<Light>();
        }

        void Start()
        {
        }

        void Update()
        {
        }

        public Light getLightComponent()
        {
            return mComponent;
        }
        public GameObject getGameObject()
        {
            return mGameObject;
        }
    }
}
