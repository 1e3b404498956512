/*
 * Pairs a sprite object with its material so that destroy releases both; if the object is already
 * gone it logs a warning and still destroys the material.
 */
using System;
using UnityEngine;

namespace Planetbase
{
    public class SpriteData
    {
        private GameObject mSpriteObject;
        private Material mMaterial;

        public SpriteData(GameObject spriteObject, Material material)
        {
            mSpriteObject = spriteObject;
            mMaterial = material;
        }

        public void destroy()
        {
            if (mSpriteObject != null) {
                UnityEngine.Object.Destroy(mSpriteObject);
            }
            else {
                Debug.LogWarning("Object is null in trying to destroy sprite: " + mMaterial.name);
            }

            UnityEngine.Object.Destroy(mMaterial);
        }
    }
}
