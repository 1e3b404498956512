// Part of the engine stand-in: stands in for the engine's physics queries (Raycast, SphereCast, SphereCastAll,
// CheckSphere) over the colliders of active scene objects (box, mesh, terrain heightfield) with
// layer masks, and for Rigidbody (moved by its velocity and, unless turned off, gravity each fixed step; no collision response).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);
        /// <summary>
        /// Gravity here is a fixed vector that cannot be changed, unlike the engine's settable
        /// Physics.gravity.
        /// </summary>
        static readonly Vector3 sGravity = new Vector3(0f, -9.81f, 0f);
        internal static readonly List<Collider> sColliders = new List<Collider>();
        internal static readonly List<Rigidbody> sBodies = new List<Rigidbody>();

        public static bool Raycast(Ray ray, float maxDistance) => Raycast(ray, out _, maxDistance, DefaultRaycastLayers);

        /// <summary>Closest collider entered by the ray within maxDistance (rays starting inside a collider ignore it).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) => closest(ray, 0f, maxDistance, layerMask, out hit);

        /// <summary>Closest collider touched by a sphere swept along the ray (colliders it starts in are ignored).</summary>
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float maxDistance, int layerMask) => closest(ray, radius, maxDistance, layerMask, out hit);

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask) =>
            SphereCastAll(new Ray(origin, direction), radius, maxDistance, layerMask);

        /// <summary>Every collider the swept sphere touches; those it starts in have distance 0, point zero and normal -direction.</summary>
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in active(layerMask))
            {
                if (c.overlaps(ray.origin, radius)) hits.Add(new RaycastHit { point = Vector3.zero, normal = -ray.direction, distance = 0f, collider = c });
                else if (c.cast(ray, radius, maxDistance, out RaycastHit hit)) hits.Add(hit);
            }
            return hits.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            foreach (Collider c in active(layerMask)) if (c.overlaps(position, radius)) return true;
            return false;
        }

        static bool closest(Ray ray, float radius, float maxDistance, int layerMask, out RaycastHit best)
        {
            best = default;
            bool found = false;
            foreach (Collider c in active(layerMask))
            {
                if (radius > 0f && c.overlaps(ray.origin, radius)) continue;
                if (c.cast(ray, radius, found ? best.distance : maxDistance, out RaycastHit hit) && (!found || hit.distance < best.distance))
                {
                    best = hit;
                    found = true;
                }
            }
            return found;
        }

        static List<Collider> active(int layerMask)
        {
            sColliders.RemoveAll(c => c.mDestroyed);
            var list = new List<Collider>();
            foreach (Collider c in sColliders)
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.gameObject.liveInScene) list.Add(c);
            return list;
        }

        /// <summary>One fixed step for the rigidbodies: gravity, then velocity and angular velocity.</summary>
        internal static void step(float dt)
        {
            sBodies.RemoveAll(b => b.mDestroyed);
            foreach (Rigidbody b in sBodies.ToArray())
            {
                if (!b.gameObject.liveInScene) continue;
                if (b.useGravity) b.velocity += sGravity * dt;
                Transform t = b.transform;
                t.position += b.velocity * dt;
                float w = b.angularVelocity.magnitude;
                // The angular velocity is applied as given, with no drag, angular drag or
                // maxAngularVelocity cap. The engine's Rigidbody applies all three.
                if (w > 0f) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, b.angularVelocity) * t.rotation;
            }
        }

        // ---- geometry helpers (world space, unit ray directions); each returns the entry distance or false ----

        internal static bool raySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - r * r, h = b * b - cc;
            t = -b - (float)Math.Sqrt(Math.Max(h, 0f));
            return cc > 0f && h >= 0f && t >= 0f;
        }

        internal static bool rayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t)
        {
            bool hit = raySphere(o, d, a, r, out t);
            if (raySphere(o, d, b, r, out float tb) && (!hit || tb < t)) { t = tb; hit = true; }
            Vector3 ba = b - a, oa = o - a;
            float baba = ba.sqrMagnitude, bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa), rdoa = Vector3.Dot(d, oa);
            float k2 = baba - bard * bard, k1 = baba * rdoa - baoa * bard, k0 = baba * oa.sqrMagnitude - baoa * baoa - r * r * baba;
            if (k2 > 1e-9f && k0 > 0f)
            {
                float h = k1 * k1 - k2 * k0;
                if (h >= 0f)
                {
                    float tc = (-k1 - (float)Math.Sqrt(h)) / k2, y = baoa + tc * bard;
                    if (tc >= 0f && y > 0f && y < baba && (!hit || tc < t)) { t = tc; hit = true; }
                }
            }
            return hit;
        }

        /// <summary>Front face only (clockwise winding seen from the front, as the engine's meshes).</summary>
        internal static bool rayTriangle(Vector3 o, Vector3 d, Vector3 a, Vector3 b, Vector3 c, out float t)
        {
            Vector3 n = Vector3.Cross(b - a, c - a);
            float den = Vector3.Dot(n, d);
            t = 0f;
            if (den >= 0f) return false;
            t = Vector3.Dot(n, a - o) / den;
            if (t < 0f) return false;
            Vector3 p = o + d * t;
            return Vector3.Dot(Vector3.Cross(b - a, p - a), n) >= 0f && Vector3.Dot(Vector3.Cross(c - b, p - b), n) >= 0f && Vector3.Dot(Vector3.Cross(a - c, p - c), n) >= 0f;
        }

        internal static Vector3 closestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float l = ab.sqrMagnitude;
            return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
        }

        internal static Vector3 closestOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 n = Vector3.Cross(b - a, c - a);
            if (n.sqrMagnitude > 1e-12f)
            {
                Vector3 q = p - n * (Vector3.Dot(p - a, n) / n.sqrMagnitude);
                if (Vector3.Dot(Vector3.Cross(b - a, q - a), n) >= 0f && Vector3.Dot(Vector3.Cross(c - b, q - b), n) >= 0f && Vector3.Dot(Vector3.Cross(a - c, q - c), n) >= 0f)
                    return q;
            }
            Vector3 best = closestOnSegment(p, a, b), e = closestOnSegment(p, b, c), f = closestOnSegment(p, c, a);
            if ((e - p).sqrMagnitude < (best - p).sqrMagnitude) best = e;
            if ((f - p).sqrMagnitude < (best - p).sqrMagnitude) best = f;
            return best;
        }

        /// <summary>Sweeps a sphere of radius r (0 = ray) against triangles; hit point/normal from the touched triangle.</summary>
        internal static bool castTriangles(List<Vector3> tris, Ray ray, float r, float maxDistance, Collider collider, out RaycastHit hit)
        {
            Vector3 o = ray.origin, d = ray.direction;
            float best = maxDistance;
            int bestTri = -1;
            for (int i = 0; i + 2 < tris.Count; i += 3)
            {
                Vector3 a = tris[i], b = tris[i + 1], c = tris[i + 2];
                Vector3 off = Vector3.zero;
                if (r > 0f) off = Vector3.Cross(b - a, c - a).normalized * r;
                if (rayTriangle(o, d, a + off, b + off, c + off, out float t) && t <= best) { best = t; bestTri = i; }
                if (r <= 0f) continue;
                if (rayCapsule(o, d, a, b, r, out t) && t <= best) { best = t; bestTri = i; }
                if (rayCapsule(o, d, b, c, r, out t) && t <= best) { best = t; bestTri = i; }
                if (rayCapsule(o, d, c, a, r, out t) && t <= best) { best = t; bestTri = i; }
            }
            hit = default;
            if (bestTri < 0) return false;
            Vector3 ta = tris[bestTri], tb = tris[bestTri + 1], tc = tris[bestTri + 2];
            Vector3 center = o + d * best, contact = r > 0f ? closestOnTriangle(center, ta, tb, tc) : center;
            Vector3 normal = r > 0f && (center - contact).sqrMagnitude > 1e-12f ? (center - contact).normalized : Vector3.Cross(tb - ta, tc - ta).normalized;
            hit = new RaycastHit { point = contact, normal = normal, distance = best, collider = collider };
            return true;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        internal Collider() { Physics.sColliders.Add(this); }

        internal override Object cloneInternal()
        {
            var c = (Collider)base.cloneInternal();
            Physics.sColliders.Add(c);
            return c;
        }

        /// <summary>Sweep of a sphere of radius r (0 = ray) starting outside the collider.</summary>
        internal virtual bool cast(Ray ray, float r, float maxDistance, out RaycastHit hit) { hit = default; return false; }
        /// <summary>Whether the sphere touches or lies inside the collider.</summary>
        internal virtual bool overlaps(Vector3 p, float r) => false;

        internal bool makeHit(float t, Vector3 contact, Vector3 normal, out RaycastHit hit)
        {
            hit = new RaycastHit { point = contact, normal = normal, distance = t, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>A box added to an object with a mesh fits the mesh's bounds, as in the engine.</summary>
        internal override void onAdded()
        {
            MeshFilter f = gameObject.GetComponent<MeshFilter>();
            if (f != null && f.sharedMesh != null) { center = f.sharedMesh.bounds.center; size = f.sharedMesh.bounds.size; }
        }

        // box frame: world centre, rotation and half extents (scale folded into the extents)
        void frame(out Vector3 c, out Quaternion q, out Vector3 e)
        {
            c = transform.TransformPoint(center);
            q = transform.rotation;
            Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            e = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }

        static Vector3 clampBox(Vector3 p, Vector3 e) =>
            new Vector3(Mathf.Clamp(p.x, -e.x, e.x), Mathf.Clamp(p.y, -e.y, e.y), Mathf.Clamp(p.z, -e.z, e.z));

        internal override bool cast(Ray ray, float r, float maxDistance, out RaycastHit hit)
        {
            frame(out Vector3 c, out Quaternion q, out Vector3 e);
            Quaternion inv = Quaternion.Inverse(q);
            Vector3 o = inv * (ray.origin - c), d = inv * ray.direction;
            var local = new Ray(o, d);
            hit = default;
            // the box grown by r: three slabs-grown boxes plus the twelve edges as capsules
            float best = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                Vector3 grow = axis == 0 ? new Vector3(r, 0f, 0f) : axis == 1 ? new Vector3(0f, r, 0f) : new Vector3(0f, 0f, r);
                if (r <= 0f && axis > 0) break;
                if (new Bounds(Vector3.zero, (e + grow) * 2f).IntersectRay(local, out float t) && t > 0f) best = Math.Min(best, t);
            }
            if (r > 0f)
                for (int i = 0; i < 12; i++)
                {
                    // edge i runs along axis i / 4 at the signs given by the two low bits
                    int axis = i / 4;
                    float s1 = (i & 1) == 0 ? -1f : 1f, s2 = (i & 2) == 0 ? -1f : 1f;
                    Vector3 a, b;
                    if (axis == 0) { a = new Vector3(-e.x, s1 * e.y, s2 * e.z); b = new Vector3(e.x, s1 * e.y, s2 * e.z); }
                    else if (axis == 1) { a = new Vector3(s1 * e.x, -e.y, s2 * e.z); b = new Vector3(s1 * e.x, e.y, s2 * e.z); }
                    else { a = new Vector3(s1 * e.x, s2 * e.y, -e.z); b = new Vector3(s1 * e.x, s2 * e.y, e.z); }
                    if (Physics.rayCapsule(o, d, a, b, r, out float t)) best = Math.Min(best, t);
                }
            if (float.IsPositiveInfinity(best) || best > maxDistance) return false;
            Vector3 centerAt = local.GetPoint(best), contact = clampBox(centerAt, e), n;
            if (r > 0f && (centerAt - contact).sqrMagnitude > 1e-12f) n = (centerAt - contact).normalized;
            else
            {
                // face normal: the axis where the point lies furthest out relative to the extents
                float fx = Math.Abs(contact.x) / Math.Max(e.x, 1e-6f), fy = Math.Abs(contact.y) / Math.Max(e.y, 1e-6f), fz = Math.Abs(contact.z) / Math.Max(e.z, 1e-6f);
                n = fx >= fy && fx >= fz ? new Vector3(Math.Sign(contact.x), 0f, 0f) : fy >= fz ? new Vector3(0f, Math.Sign(contact.y), 0f) : new Vector3(0f, 0f, Math.Sign(contact.z));
            }
            return makeHit(best, c + q * contact, q * n, out hit);
        }

        internal override bool overlaps(Vector3 p, float r)
        {
            frame(out Vector3 c, out Quaternion q, out Vector3 e);
            Vector3 local = Quaternion.Inverse(q) * (p - c);
            return (local - clampBox(local, e)).sqrMagnitude <= r * r;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override void onAdded() => sharedMesh = gameObject.GetComponent<MeshFilter>()?.sharedMesh;

        List<Vector3> worldTriangles()
        {
            var tris = new List<Vector3>();
            if (sharedMesh == null) return tris;
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3[] v = sharedMesh.mVertices;
            foreach (int i in sharedMesh.mTriangles) tris.Add(m.MultiplyPoint3x4(v[i]));
            return tris;
        }

        internal override bool cast(Ray ray, float r, float maxDistance, out RaycastHit hit) =>
            Physics.castTriangles(worldTriangles(), ray, r, maxDistance, this, out hit);

        /// <summary>The mesh's surface only (no inside), as for the engine's non-convex mesh colliders.</summary>
        internal override bool overlaps(Vector3 p, float r)
        {
            List<Vector3> tris = worldTriangles();
            for (int i = 0; i + 2 < tris.Count; i += 3)
                if ((Physics.closestOnTriangle(p, tris[i], tris[i + 1], tris[i + 2]) - p).sqrMagnitude <= r * r) return true;
            return false;
        }
    }

    public class TerrainCollider : Collider
    {
        public TerrainData terrainData { get; set; }

        /// <summary>Triangles of the heightfield cells between the given world x/z limits.</summary>
        List<Vector3> cells(float x0, float z0, float x1, float z1)
        {
            var tris = new List<Vector3>();
            TerrainData td = terrainData;
            int res = td.heightmapResolution;
            Vector3 pos = transform.position, size = td.size;
            float cx = size.x / (res - 1), cz = size.z / (res - 1);
            int i0 = Math.Max(0, (int)Math.Floor((x0 - pos.x) / cx)), i1 = Math.Min(res - 2, (int)Math.Floor((x1 - pos.x) / cx));
            int j0 = Math.Max(0, (int)Math.Floor((z0 - pos.z) / cz)), j1 = Math.Min(res - 2, (int)Math.Floor((z1 - pos.z) / cz));
            for (int j = j0; j <= j1; j++)
                for (int i = i0; i <= i1; i++)
                {
                    Vector3 p00 = td.vertex(i, j, pos), p10 = td.vertex(i + 1, j, pos), p01 = td.vertex(i, j + 1, pos), p11 = td.vertex(i + 1, j + 1, pos);
                    tris.Add(p00); tris.Add(p01); tris.Add(p11);
                    tris.Add(p00); tris.Add(p11); tris.Add(p10);
                }
            return tris;
        }

        /// <summary>Walks the ray over the heightfield in steps of half a cell, testing the cells around each step.</summary>
        internal override bool cast(Ray ray, float r, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            TerrainData td = terrainData;
            Vector3 pos = transform.position, size = td.size;
            var box = new Bounds(pos + size * 0.5f, size + Vector3.one * (2f * r + 0.01f));
            if (!box.IntersectRay(ray, out float enter) || enter > maxDistance) return false;
            float exit = Math.Min(maxDistance, exitDistance(box, ray));
            float cell = Math.Min(size.x, size.z) / (td.heightmapResolution - 1);
            Vector3 d = ray.direction;
            float horizontal = (float)Math.Sqrt(d.x * d.x + d.z * d.z);
            float step = horizontal < 1e-6f ? exit - enter + 1f : cell * 0.5f / horizontal;
            float pad = r + cell;
            for (float t = enter; t <= exit + step; t += step)
            {
                Vector3 a = ray.GetPoint(Math.Max(0f, t - step)), b = ray.GetPoint(Math.Min(t + step, exit));
                List<Vector3> tris = cells(Math.Min(a.x, b.x) - pad, Math.Min(a.z, b.z) - pad, Math.Max(a.x, b.x) + pad, Math.Max(a.z, b.z) + pad);
                if (Physics.castTriangles(tris, ray, r, maxDistance, this, out hit)) return true;
            }
            return false;
        }

        static float exitDistance(Bounds b, Ray ray)
        {
            float t = float.PositiveInfinity;
            Vector3 o = ray.origin, d = ray.direction, lo = b.min, hi = b.max;
            if (d.x != 0f) t = Math.Min(t, ((d.x > 0f ? hi.x : lo.x) - o.x) / d.x);
            if (d.y != 0f) t = Math.Min(t, ((d.y > 0f ? hi.y : lo.y) - o.y) / d.y);
            if (d.z != 0f) t = Math.Min(t, ((d.z > 0f ? hi.z : lo.z) - o.z) / d.z);
            return t;
        }

        /// <summary>Under the surface counts as inside the terrain.</summary>
        internal override bool overlaps(Vector3 p, float r)
        {
            TerrainData td = terrainData;
            Vector3 pos = transform.position, size = td.size;
            if (p.x >= pos.x && p.x <= pos.x + size.x && p.z >= pos.z && p.z <= pos.z + size.z && p.y <= pos.y + td.interpolatedHeight(p.x - pos.x, p.z - pos.z))
                return true;
            List<Vector3> tris = cells(p.x - r, p.z - r, p.x + r, p.z + r);
            for (int i = 0; i + 2 < tris.Count; i += 3)
                if ((Physics.closestOnTriangle(p, tris[i], tris[i + 1], tris[i + 2]) - p).sqrMagnitude <= r * r) return true;
            return false;
        }
    }

    public class Rigidbody : Component
    {
        internal Rigidbody() { Physics.sBodies.Add(this); }

        internal override Object cloneInternal()
        {
            var b = (Rigidbody)base.cloneInternal();
            Physics.sBodies.Add(b);
            return b;
        }

        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        /// <summary>Radians per second around the vector's direction.</summary>
        public Vector3 angularVelocity { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
    }
}
