/*
 * Holds a module together with a game object, both set once in the constructor and read back
 * through getters.
 */
using UnityEngine;

namespace Planetbase
{
    public class VideoScreenData
    {
        private Module mModule;
        private GameObject mGameObject;

        public VideoScreenData(Module module, GameObject gameObject)
        {
            mModule = module;
            mGameObject = gameObject;
        }

        public Module getModule()
        {
            return mModule;
        }

        public GameObject getGameObject()
        {
            return mGameObject;
        }
    }
}
