/*
 * Creates camera-facing textured quads under a parent object and keeps them in a static dictionary
 * keyed by the quad, which every SpriteManager instance shares. remove and destroyAll use it to
 * release each quad together with its material.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
    public class SpriteManager
    {
        private static Dictionary<GameObject, SpriteData> mSprites = new Dictionary<GameObject, SpriteData>();

        public SpriteManager()
        {
        }

        public static GameObject add(Texture2D texture, float size, float yOffset, Color color, GameObject parentObject)
        {
            GameObject sprite = GameObject.CreatePrimitive(PrimitiveType.Quad);
            // Without its collider, the quad takes no part in physics or raycasts.
            UnityEngine.Object.Destroy(sprite.GetComponent<Collider>());
            sprite.name = "Sprite";
            sprite.tag = "Sprite";
            sprite.transform.forward = CameraManager.getInstance().getDirection();
            // Because worldPositionStays is false, the rotation just set becomes the local
            // rotation under the parent.
            sprite.transform.SetParent(parentObject.transform, false);

            Renderer renderer = sprite.GetComponent<Renderer>();
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            renderer.receiveShadows = false;
            // Reading renderer.material after assigning the shared sprite material gives this
            // renderer its own copy. The settings below therefore affect only this sprite, and
            // SpriteData later destroys that copy.
            renderer.material = ResourceList.getInstance().Materials.Sprite;
            renderer.material.SetColor(ShaderProperty.MainColor, color);
            renderer.material.SetTexture(ShaderProperty.MainTex, texture);
            renderer.material.SetFloat(ShaderProperty.Scale, size);
            renderer.material.SetFloat(ShaderProperty.YOffset, yOffset);
            mSprites.Add(sprite, new SpriteData(sprite, renderer.material));
            return sprite;
        }

        public static void remove(GameObject sprite)
        {
            SpriteData spriteData;
            // Objects not created by add are ignored.
            if (mSprites.TryGetValue(sprite, out spriteData))
            {
                mSprites.Remove(sprite);
                spriteData.destroy();
            }
        }

        // Destroy the sprites
        public static void destroyAll()
        {
            foreach (SpriteData spriteData in mSprites.Values)
            {
                spriteData.destroy();
            }

            mSprites.Clear();
        }
    }
}
