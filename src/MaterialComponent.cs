/*
 * Stores one Material on a game object so that code can attach it with setMaterial and read it
 * back with getMaterial.
 */
using UnityEngine;

namespace Planetbase
{
    public class MaterialComponent : MonoBehaviour
    {
        private Material mMaterial;

        public void setMaterial(Material material)
        {
            mMaterial = material;
        }

        public Material getMaterial()
        {
            return mMaterial;
        }
    }
}
