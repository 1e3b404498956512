// Part of the engine stand-in: stands in for the engine's camera: perspective projection between the world and
// the screen (pixels, origin bottom-left, y up, as the engine's screen space), Camera.main; Render draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }
    public enum RenderingPath { DeferredLighting = 2 }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> sCameras = new List<Camera>();

        internal Camera() { sCameras.Add(this); }

        internal override Object cloneInternal()
        {
            var c = (Camera)base.cloneInternal();
            sCameras.Add(c);
            return c;
        }

        /// <summary>The first enabled, active camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                sCameras.RemoveAll(c => c.mDestroyed);
                foreach (Camera c in sCameras) if (c.enabled && c.gameObject.CompareTag("MainCamera") && c.gameObject.liveInScene) return c;
                return null;
            }
        }

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView { get; set; } = 60f;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        /// <summary>Per-layer draw distances (0 = far plane); stored only.</summary>
        public float[] layerCullDistances { get; set; } = new float[32];

        public void Render() { }

        float pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        float pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        internal float aspect => pixelWidth / pixelHeight;
        float tanHalfFov => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // camera-space direction (z = 1) through a screen point
        Vector3 viewDirection(Vector3 p) =>
            new Vector3((2f * p.x / pixelWidth - 1f) * tanHalfFov * aspect, (2f * p.y / pixelHeight - 1f) * tanHalfFov, 1f);

        /// <summary>Ray from the near plane through the screen point (pixels, bottom-left origin).</summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 v = viewDirection(p);
            Quaternion q = transform.rotation;
            return new Ray(transform.position + q * (v * nearClipPlane), q * v);
        }

        /// <summary>Screen pixels of a world point; z is its depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((v.x / (v.z * tanHalfFov * aspect) + 1f) * 0.5f * pixelWidth, (v.y / (v.z * tanHalfFov) + 1f) * 0.5f * pixelHeight, v.z);
        }

        /// <summary>World point at depth p.z in front of the camera under the screen point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position + transform.rotation * (viewDirection(p) * p.z);
    }
}
