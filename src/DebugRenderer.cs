/*
 * Keeps a static map from group name to a parent GameObject and creates cube and line primitives
 * under those parents, so a whole set of debug geometry is destroyed with one clearGroup call.
 * addGroup creates a parent on first use of a name. A separate pair of methods lays out small text
 * labels in a row along the bottom edge of the screen during GUI drawing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Planetbase
{
    class DebugRenderer
    {
        static Rect mInfoRect;
        static GUIContent mContent = new GUIContent();
        /// <summary>
        /// One parent object per group name; children are not tracked individually and go away with
        /// their parent.
        /// </summary>
        static Dictionary<string, GameObject> mDebugObjects = new Dictionary<string, GameObject>();

        public static void addLine(string group, Vector3 startPoint, Vector3 endPoint, Color color, float size)
        {
            GameObject groupObject = addGroup(group);

            // Create line renderer
            GameObject lineObject = new GameObject();
            // Constants.LayerIgnoreRaycasts is Unity's built-in Ignore Raycast layer, so debug geometry does not
            // intercept picking rays.
            lineObject.layer = Constants.LayerIgnoreRaycasts;
            LineRenderer lineRenderer = lineObject.AddComponent<LineRenderer>();
            lineRenderer.SetVertexCount(2);
            lineRenderer.SetPosition(0, startPoint);
            lineRenderer.SetPosition(1, endPoint);
            lineRenderer.SetWidth(size, size);
            lineRenderer.name = "Line";
            lineRenderer.GetComponent<Renderer>().material = ResourceList.getInstance().Materials.PlainColor;

            // A property block sets this renderer's colour without creating a per-object copy of
            // the shared plain-colour material.
            MaterialPropertyBlock properties = new MaterialPropertyBlock();
            properties.SetColor(ShaderProperty.MainColor, color);
            lineRenderer.SetPropertyBlock(properties);
            lineRenderer.SetColors(color, color);

            // Also apply some object configs
            lineRenderer.transform.parent = groupObject.transform;
            // Shadows are off so the debug geometry does not alter the scene's lighting.
            lineRenderer.shadowCastingMode = ShadowCastingMode.Off;
            lineRenderer.receiveShadows = false;
        }

        public static void addCube(string group, Vector3 position, Color color, float size)
        {
            GameObject groupObject = addGroup(group);

            // Create cube
            GameObject cubeObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cubeObject.layer = Constants.LayerIgnoreRaycasts;
            cubeObject.name = "Cube";
            cubeObject.transform.position = position;
            cubeObject.transform.parent = mDebugObjects[group].transform;
            cubeObject.transform.localScale = new Vector3(size, size, size);

            // apply configs
            cubeObject.transform.parent = groupObject.transform;
            Renderer renderer = cubeObject.GetComponent<Renderer>();
            renderer.material = ResourceList.getInstance().Materials.PlainColor;

            MaterialPropertyBlock properties = new MaterialPropertyBlock();
            properties.SetColor(ShaderProperty.MainColor, color);
            renderer.SetPropertyBlock(properties);

            renderer.shadowCastingMode = ShadowCastingMode.Off;
            renderer.receiveShadows = false;
        }

        public static void clearGroup(string group)
        {
            if (mDebugObjects.ContainsKey(group))
            {
                // Destroying the parent removes all cubes and lines in the group; names with no
                // group are ignored.
                Object.Destroy(mDebugObjects[group]);
                mDebugObjects.Remove(group);
            }
        }

        static GameObject addGroup(string group)
        {
            if (!mDebugObjects.ContainsKey(group))
            {
                GameObject gameObject = new GameObject();
                gameObject.name = group;
                mDebugObjects.Add(group, gameObject);
                return gameObject;
            }

            return mDebugObjects[group];
        }

        /// <summary>
        /// Resets the row to the left edge; call it before each frame's run of addBuildInfo calls,
        /// otherwise labels keep moving right.
        /// </summary>
        public static void clearBuildInfo()
        {
            mInfoRect.x = 0f;
        }

        public static void addBuildInfo(string text)
        {
            mContent.text = text;
            Vector2 size = GUI.skin.label.CalcSize(mContent);
            // Label width is the text width plus 12, at least 30: a 50-pixel text takes 62 pixels
            // and the next label starts 67 pixels further right.
            size.x = Mathf.Max(size.x + 12f, 30f);
            // Bottom-aligned to the screen using the measured text height.
            mInfoRect.y = Screen.height - size.y;
            mInfoRect.width = size.x;
            mInfoRect.height = size.y;

            GUI.Label(mInfoRect, text);

            mInfoRect.x += size.x + 5f;
        }
    }
}
