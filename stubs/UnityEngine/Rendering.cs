// Part of the engine stand-in: stands in for the engine's rendering side (renderers, line renderers, materials,
// property blocks, shader property ids and globals, render settings, lights, particle systems, text meshes and
// animation). Nothing is drawn or played back: values are stored and read back; Renderer.bounds comes from the mesh.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public static class Shader
    {
        static readonly Dictionary<string, int> sIds = new Dictionary<string, int>();
        static readonly Dictionary<int, object> sGlobals = new Dictionary<int, object>();

        /// <summary>The same id for the same name for the whole run.</summary>
        public static int PropertyToID(string name)
        {
            if (!sIds.TryGetValue(name, out int id))
            {
                id = sIds.Count + 1;
                sIds[name] = id;
            }
            return id;
        }

        public static int globalMaximumLOD { get; set; } = int.MaxValue;

        public static void SetGlobalColor(int nameID, Color value) { sGlobals[nameID] = value; }
        public static void SetGlobalTexture(int nameID, Texture value) { sGlobals[nameID] = value; }
    }

    /// <summary>Shader property values by id, texture scales and offsets by property name (the shader itself is not modelled).</summary>
    public class Material : Object
    {
        static readonly int sMainTex = Shader.PropertyToID("_MainTex"), sColor = Shader.PropertyToID("_Color");
        readonly Dictionary<int, object> mValues = new Dictionary<int, object>();
        readonly Dictionary<string, Vector2> mScales = new Dictionary<string, Vector2>(), mOffsets = new Dictionary<string, Vector2>();

        public Material() { }

        /// <summary>A copy with its own property values.</summary>
        public Material(Material source)
        {
            name = source.name;
            mValues = new Dictionary<int, object>(source.mValues);
            mScales = new Dictionary<string, Vector2>(source.mScales);
            mOffsets = new Dictionary<string, Vector2>(source.mOffsets);
        }

        internal override Object cloneInternal() => new Material(this);

        /// <summary>True for any id: the stand-in's shaders are taken to have every property asked about.</summary>
        public bool HasProperty(int nameID) => true;

        /// <summary>The value set for the id; clear black when never set.</summary>
        public Color GetColor(int nameID) => mValues.TryGetValue(nameID, out object v) ? (Color)v : default(Color);
        public Texture GetTexture(int nameID) => mValues.TryGetValue(nameID, out object v) ? (Texture)v : null;
        public void SetColor(int nameID, Color value) { mValues[nameID] = value; }
        public void SetFloat(int nameID, float value) { mValues[nameID] = value; }
        public void SetTexture(int nameID, Texture value) { mValues[nameID] = value; }
        public void SetVector(int nameID, Vector4 value) { mValues[nameID] = value; }
        public void SetTextureScale(string propertyName, Vector2 scale) { mScales[propertyName] = scale; }

        public Color color { get => GetColor(sColor); set => SetColor(sColor, value); }
        public Texture mainTexture { get => GetTexture(sMainTex); set => SetTexture(sMainTex, value); }
        public Vector2 mainTextureScale { get => mScales.TryGetValue("_MainTex", out Vector2 s) ? s : Vector2.one; set => mScales["_MainTex"] = value; }
        public Vector2 mainTextureOffset { get => mOffsets.TryGetValue("_MainTex", out Vector2 o) ? o : Vector2.zero; set => mOffsets["_MainTex"] = value; }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> mValues = new Dictionary<int, object>();

        public void SetColor(int nameID, Color value) { mValues[nameID] = value; }
        public void SetFloat(int nameID, float value) { mValues[nameID] = value; }
        public void SetTexture(int nameID, Texture value) { mValues[nameID] = value; }
        public void SetVector(int nameID, Vector4 value) { mValues[nameID] = value; }
    }

    public class Renderer : Component
    {
        Material mSharedMaterial;
        bool mOwnsMaterial;
        MaterialPropertyBlock mBlock = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        /// <summary>Nothing is culled here: every renderer counts as seen by a camera.</summary>
        public bool isVisible => true;

        public Material sharedMaterial
        {
            get => mSharedMaterial;
            set { mSharedMaterial = value; mOwnsMaterial = false; }
        }

        /// <summary>The first read gives this renderer its own copy of the shared material, as the engine does.</summary>
        public Material material
        {
            get
            {
                if (!mOwnsMaterial && mSharedMaterial != null)
                {
                    mSharedMaterial = new Material(mSharedMaterial) { name = mSharedMaterial.name + " (Instance)" };
                    mOwnsMaterial = true;
                }
                return mSharedMaterial;
            }
            set => sharedMaterial = value;
        }

        /// <summary>Copies the block's values into the renderer.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            mBlock = new MaterialPropertyBlock();
            foreach (var pair in properties.mValues) mBlock.mValues[pair.Key] = pair.Value;
        }

        /// <summary>Replaces the block's values with the renderer's.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.mValues.Clear();
            foreach (var pair in mBlock.mValues) dest.mValues[pair.Key] = pair.Value;
        }

        internal override Object cloneInternal()
        {
            var copy = (Renderer)base.cloneInternal();
            copy.SetPropertyBlock(mBlock);
            return copy;
        }

        internal virtual Mesh meshInternal => GetComponent<MeshFilter>()?.sharedMesh;

        /// <summary>World-space box around the mesh's bounds (a point at the position when there is no mesh).</summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = meshInternal;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = mesh.bounds;
                Bounds world = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z);
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        internal override Mesh meshInternal => sharedMesh;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] mPositions = new Vector3[0];
        Color mStartColor = Color.white, mEndColor = Color.white;
        float mStartWidth = 1f, mEndWidth = 1f;

        public bool useWorldSpace { get; set; } = true;

        public void SetVertexCount(int count) { System.Array.Resize(ref mPositions, count); }
        public void SetPosition(int index, Vector3 position) { mPositions[index] = position; }
        public void SetColors(Color start, Color end) { mStartColor = start; mEndColor = end; }
        public void SetWidth(float start, float end) { mStartWidth = start; mEndWidth = end; }

        internal override Object cloneInternal()
        {
            var copy = (LineRenderer)base.cloneInternal();
            copy.mPositions = (Vector3[])mPositions.Clone();
            return copy;
        }
    }

    public enum FogMode { ExponentialSquared = 3 }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
    }

    public enum LightType { Point = 2 }
    public enum LightShadows { Hard = 1, Soft }
    public enum LightRenderMode { ForceVertex = 2 }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightRenderMode renderMode { get; set; }
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
        public LightType type { get; set; } = LightType.Point;
    }

    /// <summary>No particles are simulated: particleCount stays 0; Play/Pause only switch isPlaying.</summary>
    public class ParticleSystem : Component
    {
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public bool isPlaying { get; private set; }
        public int particleCount => 0;
        public float playbackSpeed { get; set; } = 1f;
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;

        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
    }

    public class TextMesh : Component
    {
        public int fontSize { get; set; }
        public string text { get; set; } = "";
    }

    public enum WrapMode { Once = 1, Loop = 2, ClampForever = 8 }
    public enum AnimationCullingType { BasedOnRenderers = 1 }

    /// <summary>An animation clip asset. No keys here: its length is 0 unless set.</summary>
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    /// <summary>Reference to an engine-side object; compared by reference.</summary>
    public class TrackedReference
    {
        public static bool operator ==(TrackedReference a, TrackedReference b) => ReferenceEquals(a, b);
        public static bool operator !=(TrackedReference a, TrackedReference b) => !ReferenceEquals(a, b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
    }

    public class AnimationState : TrackedReference
    {
        internal AnimationClip clip;
        internal bool playing;

        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
    }

    /// <summary>
    /// Clips by name. Playback time never advances here: a clip plays from Play/CrossFade until Stop (or until another
    /// clip is played), and a queued clip starts only when nothing is playing.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> mStates = new List<AnimationState>();
        AnimationClip mClip;

        public bool playAutomatically { get; set; } = true;
        public AnimationCullingType cullingType { get; set; }
        public WrapMode wrapMode { get; set; }

        /// <summary>The default clip; setting it adds it to the clips under its name.</summary>
        public AnimationClip clip
        {
            get => mClip;
            set
            {
                mClip = value;
                if (value != null && this[value.name] == null) AddClip(value, value.name);
            }
        }

        public bool isPlaying => mStates.Exists(s => s.playing);

        public AnimationState this[string name] => mStates.Find(s => s.name == name);

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState state = this[newName];
            if (state == null)
            {
                state = new AnimationState { name = newName, wrapMode = wrapMode };
                mStates.Add(state);
            }
            state.clip = clip;
        }

        public int GetClipCount() => mStates.Count;

        public IEnumerator GetEnumerator() => mStates.GetEnumerator();

        public bool Play() => mClip != null && Play(mClip.name);

        /// <summary>Stops the other clips and plays this one; false when there is no clip of that name.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            Stop();
            state.playing = true;
            return true;
        }

        public void CrossFade(string animation) { Play(animation); }

        public AnimationState PlayQueued(string animation)
        {
            AnimationState state = this[animation];
            if (state != null && !isPlaying) Play(animation);
            return state;
        }

        public void Stop()
        {
            foreach (AnimationState state in mStates) state.playing = false;
        }

        internal override Object cloneInternal()
        {
            var copy = (Animation)base.cloneInternal();
            copy.mStates = mStates.ConvertAll(s => new AnimationState { name = s.name, clip = s.clip, playing = s.playing, speed = s.speed, wrapMode = s.wrapMode });
            return copy;
        }
    }
}
