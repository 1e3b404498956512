// Part of the engine stand-in: stands in for the engine's object model (Object, GameObject, Component,
// Transform, Behaviour, MonoBehaviour and coroutines, WaitForEndOfFrame, the inspector attributes).
// Destroyed objects compare equal to null; Instantiate deep-copies a hierarchy; Destroy happens at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Only Cube and Quad are defined in this stub; Unity's PrimitiveType also has Sphere, Capsule,
    /// Cylinder and Plane.
    /// </summary>
    public enum PrimitiveType { Cube = 3, Quad = 5 }
    public enum Space { World = 0, Self = 1 }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// The header, tooltip and range arguments are discarded in this stub, whereas Unity keeps them
    /// in the attributes' header, tooltip, min and max fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    /// <summary>
    /// A plain class in this stub; Unity's WaitForEndOfFrame derives from YieldInstruction.
    /// </summary>
    public sealed class WaitForEndOfFrame { }

    public class Object
    {
        string mName = "";
        internal bool mDestroyed;

        public virtual string name { get => mName; set => mName = value; }

        internal static bool isNull(Object o) => ReferenceEquals(o, null) || o.mDestroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = isNull(a), bn = isNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o == null ? mDestroyed : o is Object ob && this == ob;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Copy used by Instantiate for non-scene objects (materials, textures...); types holding mutable data override it.</summary>
        internal virtual Object cloneInternal() => (Object)MemberwiseClone();

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object o)
        {
            // Destruction has no delay argument here; Unity's Destroy also takes an optional delay
            // in seconds.
            if (!isNull(o)) PlayerLoop.queueDestroy(o);
        }

        /// <summary>Active scene game objects, or components of type T on them.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (GameObject go in GameObject.sScene)
            {
                if (!go.activeInHierarchy) continue;
                if (go is T t) result.Add(t);
                foreach (Component c in go.mComponents) if (c is T tc) result.Add(tc);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Only the one-argument overload exists in this stub; Unity also has overloads that take a
        /// position and rotation or a parent.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)instantiate(original);

        static Object instantiate(Object original)
        {
            if (isNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return GameObject.cloneHierarchy(go, out _);
            if (original is Component c)
            {
                GameObject.cloneHierarchy(c.gameObject, out var map);
                return map[c];
            }
            Object o = original.cloneInternal();
            o.mName = original.name + "(Clone)";
            return o;
        }
    }

    public class GameObject : Object
    {
        /// <summary>Every live game object of the scene (prefab templates are not in it).</summary>
        internal static readonly HashSet<GameObject> sScene = new HashSet<GameObject>();

        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mInScene;
        /// <summary>Blank stand-in for art that is not in the project (see Resources).</summary>
        internal bool mPlaceholder;
        string mTag = "Untagged";
        int mLayer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            var t = new Transform { mGameObject = this };
            mComponents.Add(t);
            if (inScene) { mInScene = true; sScene.Add(this); }
        }

        public Transform transform => (Transform)mComponents[0];
        /// <summary>
        /// Any string is accepted as a tag in this stub; Unity throws when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get => mTag; set => mTag = value; }
        public bool CompareTag(string tag) => mTag == tag;
        /// <summary>
        /// Any int is stored as the layer in this stub; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get => mLayer; set => mLayer = value; }
        public bool isStatic { get; set; }
        public bool activeSelf => mActiveSelf;

        /// <summary>Active itself and all its parents.</summary>
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.mParent) if (!t.mGameObject.mActiveSelf) return false;
                return true;
            }
        }

        /// <summary>Active, in hierarchy and part of the scene: takes part in messages, physics and Find.</summary>
        internal bool liveInScene => mInScene && !mDestroyed && activeInHierarchy;

        public void SetActive(bool value)
        {
            // Deactivating only clears the flag in this stub; Unity also calls OnDisable on the
            // behaviours that become inactive.
            mActiveSelf = value;
            if (value && liveInScene) PlayerLoop.awakeTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;
            mComponents.Add(c);
            c.onAdded();
            if (c is MonoBehaviour mb && liveInScene) PlayerLoop.awake(mb);
            return c;
        }

        /// <summary>First component of type T. A placeholder answers a missing concrete component type (not colliders)
        /// with a blank one: game behaviours get their serialized art fields filled, engine components blank assets.</summary>
        public T GetComponent<T>()
        {
            foreach (Component c in mComponents) if (c is T t && !c.mDestroyed) return t;
            return mPlaceholder ? (T)(object)placeholderComponent(typeof(T)) : default;
        }

        internal Component placeholderComponent(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform) || typeof(Collider).IsAssignableFrom(type)) return null;
            Component c = AddComponent(type);
            if (type.Assembly != typeof(Object).Assembly) Resources.fillPlaceholderFields(c, 0);
            else
                // engine components get blank assets (shared material, mesh, clip...); not the instancing accessors
                foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                    if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.Name != "material" && p.Name != "mesh"
                        && typeof(Object).IsAssignableFrom(p.PropertyType) && !typeof(GameObject).IsAssignableFrom(p.PropertyType)
                        && !typeof(Component).IsAssignableFrom(p.PropertyType) && p.GetValue(c) == null)
                        p.SetValue(c, Resources.placeholder(p.PropertyType, name));
            return c;
        }

        public T GetComponentInChildren<T>()
        {
            T found = findInChildren<T>();
            return found == null && mPlaceholder && activeInHierarchy ? (T)(object)placeholderComponent(typeof(T)) : found;
        }

        T findInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            foreach (Component c in mComponents) if (c is T t && !c.mDestroyed) return t;
            foreach (Transform child in transform.mChildren)
            {
                T t = child.mGameObject.findInChildren<T>();
                if (t != null) return t;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) collect(list, includeInactive);
            if (list.Count == 0 && mPlaceholder && placeholderComponent(typeof(T)) is T blank) list.Add(blank);
            return list.ToArray();
        }

        void collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !mActiveSelf) return;
            foreach (Component c in mComponents) if (c is T t && !c.mDestroyed) list.Add(t);
            foreach (Transform child in transform.mChildren) child.mGameObject.collect(list, includeInactive);
        }

        /// <summary>Active scene object by name, or by path "a/b/c" ("/a/..." anchors at a root).</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            bool rooted = name.StartsWith("/");
            foreach (GameObject go in sScene)
            {
                if (!go.liveInScene || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.mParent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok && (!rooted || t.mParent == null)) return go;
            }
            return null;
        }

        /// <summary>Cube (box collider) or quad (mesh collider, facing -z), 1 unit across, with a mesh renderer.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            Mesh mesh = type == PrimitiveType.Quad ? Mesh.createQuad() : Mesh.createCube();
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Quad) go.AddComponent<MeshCollider>().sharedMesh = mesh;
            else go.AddComponent<BoxCollider>();
            return go;
        }

        /// <summary>Deep copy of the hierarchy: components copied, references into the copied hierarchy remapped.</summary>
        internal static GameObject cloneHierarchy(GameObject src, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            var copies = new List<Component>();
            GameObject root = cloneTree(src, map, copies);
            root.name = src.name + "(Clone)";
            Transform rt = root.transform, st = src.transform;
            rt.mLocalPosition = st.position;
            rt.mLocalRotation = st.rotation;
            foreach (Component c in copies) remapFields(c, map);
            register(root);
            if (root.liveInScene) PlayerLoop.awakeTree(root);
            return root;
        }

        static void register(GameObject go)
        {
            go.mInScene = true;
            sScene.Add(go);
            foreach (Transform child in go.transform.mChildren) register(child.mGameObject);
        }

        static GameObject cloneTree(GameObject src, Dictionary<Object, Object> map, List<Component> copies)
        {
            var go = new GameObject(src.name, false)
            {
                mTag = src.mTag, mLayer = src.mLayer, isStatic = src.isStatic, mActiveSelf = src.mActiveSelf, mPlaceholder = src.mPlaceholder
            };
            map[src] = go;
            Transform t = go.transform, st = src.transform;
            t.mLocalPosition = st.mLocalPosition;
            t.mLocalRotation = st.mLocalRotation;
            t.mLocalScale = st.mLocalScale;
            map[st] = t;
            for (int i = 1; i < src.mComponents.Count; i++)
            {
                Component c = src.mComponents[i];
                if (c.mDestroyed) continue;
                Component copy = cloneComponent(c);
                copy.mGameObject = go;
                go.mComponents.Add(copy);
                map[c] = copy;
                copies.Add(copy);
            }
            foreach (Transform child in st.mChildren)
            {
                if (child.mGameObject.mDestroyed) continue;
                GameObject cc = cloneTree(child.mGameObject, map, copies);
                cc.transform.mParent = t;
                t.mChildren.Add(cc.transform);
            }
            return go;
        }

        // Engine components are copied whole; game behaviours as the engine serializes them: a fresh
        // instance (field initializers run) receiving the public and [SerializeField] fields.
        static Component cloneComponent(Component c)
        {
            Type type = c.GetType();
            if (type.Assembly == typeof(Object).Assembly)
            {
                var copy = (Component)c.cloneInternal();
                if (copy is MonoBehaviour mb) mb.resetRuntimeState();
                return copy;
            }
            var fresh = (Component)Activator.CreateInstance(type, true);
            foreach (FieldInfo f in instanceFields(type))
                if (f.DeclaringType.Assembly != typeof(Object).Assembly && isSerialized(f)) f.SetValue(fresh, f.GetValue(c));
            return fresh;
        }

        static bool isSerialized(FieldInfo f) =>
            !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && isSerializableType(f.FieldType);

        static bool isSerializableType(Type t)
        {
            if (t.IsArray) return isSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return isSerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !t.IsGenericType;
        }

        internal static IEnumerable<FieldInfo> instanceFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        // fields pointing into the copied hierarchy now point at the copy; arrays and lists become the copy's own
        static void remapFields(Component c, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in instanceFields(c.GetType()))
            {
                object v = f.GetValue(c);
                if (v is Object o) { if (map.TryGetValue(o, out Object m)) f.SetValue(c, m); }
                else if (v is Array arr)
                {
                    var a = (Array)arr.Clone();
                    if (typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
                        for (int i = 0; i < a.Length; i++)
                            if (a.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) a.SetValue(m, i);
                    f.SetValue(c, a);
                }
                else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                {
                    var l = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in list) l.Add(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e);
                    f.SetValue(c, l);
                }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;
        public GameObject gameObject => mGameObject;
        public Transform transform => mGameObject.transform;
        public override string name { get => mGameObject.name; set => mGameObject.name = value; }
        public T GetComponent<T>() => mGameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => mGameObject.GetComponentInChildren<T>();

        /// <summary>Called by AddComponent once the component is attached.</summary>
        internal virtual void onAdded() { }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag in this stub; in Unity, changing it on an active object also calls OnEnable
        /// or OnDisable on the behaviour.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken, mStarted;

        internal void resetRuntimeState() { mAwoken = false; mStarted = false; }

        /// <summary>Runs the routine up to its first yield; it resumes next frame, or after the frame for WaitForEndOfFrame.</summary>
        public void StartCoroutine(IEnumerator routine) => PlayerLoop.step(new PlayerLoop.Routine { owner = this, body = routine });
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        internal Vector3 mLocalPosition;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Vector3 mLocalScale = Vector3.one;

        internal Transform() { }

        public Transform parent { get => mParent; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.mParent != null) t = t.mParent; return t; } }
        public int childCount => mChildren.Count;
        /// <summary>Child by index (a placeholder answers a missing index with blank children).</summary>
        public Transform GetChild(int index)
        {
            while (mGameObject.mPlaceholder && mChildren.Count <= index) addPlaceholderChild("Child" + mChildren.Count);
            // On an object that is not a placeholder, an out-of-range index throws the list's
            // ArgumentOutOfRangeException here; Unity throws a UnityException for a child index
            // out of bounds.
            return mChildren[index];
        }

        Transform addPlaceholderChild(string name)
        {
            var go = new GameObject(name, mGameObject.mInScene) { mPlaceholder = true };
            go.transform.SetParent(this, false);
            return go.transform;
        }
        public IEnumerator GetEnumerator() => mChildren.ToArray().GetEnumerator();

        public Vector3 localPosition { get => mLocalPosition; set => mLocalPosition = value; }
        public Quaternion localRotation { get => mLocalRotation; set => mLocalRotation = value.normalizedInternal; }
        public Vector3 localScale { get => mLocalScale; set => mLocalScale = value; }

        public Vector3 position
        {
            get => mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition);
            set => mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation;
            set => mLocalRotation = (mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value).normalizedInternal;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        /// <summary>
        /// Internal in this stub, while Unity exposes lossyScale, localToWorldMatrix and
        /// TransformPoint as public members of Transform.
        /// </summary>
        internal Vector3 lossyScale => mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale);

        /// <summary>Local to world matrix (parent chain of translation * rotation * scale).</summary>
        internal Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(mLocalPosition, mLocalRotation, mLocalScale);
                return mParent == null ? m : mParent.localToWorldMatrix * m;
            }
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = mLocalRotation * Vector3.Scale(mLocalScale, p) + mLocalPosition;
            return mParent == null ? v : mParent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (mParent != null) p = mParent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(mLocalRotation) * (p - mLocalPosition);
            return new Vector3(div(v.x, mLocalScale.x), div(v.y, mLocalScale.y), div(v.z, mLocalScale.z));
        }

        static float div(float a, float b) => b == 0f ? 0f : a / b;

        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == mParent) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            mParent?.mChildren.Remove(this);
            mParent = newParent;
            newParent?.mChildren.Add(this);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
            mLocalScale = new Vector3(div(scale.x, ps.x), div(scale.y, ps.y), div(scale.z, ps.z));
        }

        /// <summary>Direct child by name or path "a/b" (a placeholder answers a missing name with a blank child).</summary>
        public Transform FindChild(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.mChildren) if (c.name == part && !c.mDestroyed) { found = c; break; }
                if (found == null && t.mGameObject.mPlaceholder) found = t.addPlaceholderChild(part);
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        public void LookAt(Vector3 target)
        {
            Vector3 d = target - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d);
        }

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);

        public void Rotate(Vector3 euler, Space space)
        {
            Quaternion q = Quaternion.Euler(euler);
            if (space == Space.Self) localRotation = mLocalRotation * q;
            else rotation = q * rotation;
        }
    }
}
