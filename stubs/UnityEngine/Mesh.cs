// Part of the engine stand-in: stands in for the engine's meshes (Mesh with vertices, triangles and bounds,
// CombineMeshes, MeshFilter, CombineInstance). The data is kept for bounds and mesh colliders; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        internal Vector3[] mVertices = new Vector3[0];
        internal int[] mTriangles = new int[0];
        Vector3[] mNormals = new Vector3[0];

        public Mesh() { }

        public Vector3[] vertices { get => (Vector3[])mVertices.Clone(); set => mVertices = (Vector3[])value.Clone(); }

        /// <summary>Setting the triangles recalculates the bounds, as in the engine; setting vertices does not.</summary>
        public int[] triangles { get => (int[])mTriangles.Clone(); set { mTriangles = (int[])value.Clone(); RecalculateBounds(); } }

        /// <summary>One normal per vertex, or none.</summary>
        public Vector3[] normals { get => (Vector3[])mNormals.Clone(); set => mNormals = (Vector3[])value.Clone(); }

        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (mVertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(mVertices[0], Vector3.zero);
            foreach (Vector3 v in mVertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>Replaces this mesh with the given meshes (transformed by their matrices when useMatrices), as one submesh.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var triangles = new List<int>();
            bool allNormals = true;
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                int offset = vertices.Count;
                foreach (Vector3 v in ci.mesh.mVertices) vertices.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
                foreach (Vector3 n in ci.mesh.mNormals) normals.Add(useMatrices ? ci.transform.MultiplyVector(n).normalized : n);
                allNormals &= ci.mesh.mNormals.Length == ci.mesh.mVertices.Length;
                foreach (int i in ci.mesh.mTriangles) triangles.Add(i + offset);
            }
            mVertices = vertices.ToArray();
            mNormals = allNormals ? normals.ToArray() : new Vector3[0];
            this.triangles = triangles.ToArray();
        }

        internal override Object cloneInternal()
        {
            var copy = (Mesh)base.cloneInternal();
            copy.mVertices = (Vector3[])mVertices.Clone();
            copy.mTriangles = (int[])mTriangles.Clone();
            copy.mNormals = (Vector3[])mNormals.Clone();
            return copy;
        }

        /// <summary>Unit cube centred on the origin, outward faces.</summary>
        internal static Mesh createCube()
        {
            var v = new List<Vector3>();
            var t = new List<int>();
            for (int axis = 0; axis < 3; axis++)
                for (int sign = -1; sign <= 1; sign += 2)
                {
                    Vector3 n = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
                    n *= sign;
                    Vector3 u = axis == 0 ? Vector3.up : axis == 1 ? Vector3.forward : Vector3.right;
                    Vector3 w = Vector3.Cross(n, u);
                    int b = v.Count;
                    v.Add((n - u - w) * 0.5f); v.Add((n + u - w) * 0.5f); v.Add((n + u + w) * 0.5f); v.Add((n - u + w) * 0.5f);
                    // clockwise seen from outside: normal = Cross(b - a, c - a) points along n
                    if (Vector3.Dot(Vector3.Cross(v[b + 1] - v[b], v[b + 2] - v[b]), n) > 0f) t.AddRange(new[] { b, b + 1, b + 2, b, b + 2, b + 3 });
                    else t.AddRange(new[] { b, b + 2, b + 1, b, b + 3, b + 2 });
                }
            var mesh = new Mesh { name = "Cube", mVertices = v.ToArray() };
            mesh.triangles = t.ToArray();
            return mesh;
        }

        /// <summary>Unit quad in the xy plane facing -z.</summary>
        internal static Mesh createQuad()
        {
            var mesh = new Mesh
            {
                name = "Quad",
                mVertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) }
            };
            mesh.triangles = new[] { 0, 3, 1, 3, 0, 2 };
            return mesh;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh mShared;
        bool mOwned;

        public Mesh sharedMesh { get => mShared; set { mShared = value; mOwned = false; } }

        /// <summary>This filter's own mesh: the shared mesh is copied on first access (an empty one is made when none is set).</summary>
        public Mesh mesh
        {
            get
            {
                if (!mOwned)
                {
                    mShared = mShared == null ? new Mesh() : Instantiate(mShared);
                    mOwned = true;
                }
                return mShared;
            }
            set { mShared = value; mOwned = true; }
        }

        internal override Object cloneInternal()
        {
            var copy = (MeshFilter)base.cloneInternal();
            copy.mOwned = false;
            return copy;
        }
    }
}
