// Stand-in for UnityEngine.Physics, Collider, BoxCollider, SphereCollider, Rigidbody, Ray, RaycastHit and
// LayerMask (Unity 4): plain geometry over the enabled colliders of active scene objects (boxes as world
// axis-aligned boxes around their rotated volume, spheres), raycasts, sphere overlaps and trigger contacts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin { get; }
        public Vector3 direction { get; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider ? collider.transform : null; } }
    }

    // A set of layers: bit n is layer n (GameObject.layer).
    public struct LayerMask
    {
        int mask;
        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
    }

    /// <summary>
    /// Rigidbody is an empty component in this stub, with no mass, velocity, gravity or forces,
    /// unlike Unity's, which the physics engine moves; nothing here reads it.
    /// </summary>
    public class Rigidbody : Component { }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal abstract Vector3 ClosestPoint(Vector3 p);
        // Distance along the (normalized) ray to where it enters the volume; false if it misses or starts inside.
        internal abstract bool Intersect(Ray ray, out float t);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // World centre and half extents of the box that holds the rotated, scaled box.
        internal void WorldBox(out Vector3 c, out Vector3 e)
        {
            Transform t = transform;
            Quaternion q = t.rotation;
            Vector3 s = t.lossyScale;
            c = t.position + q * Vector3.Scale(center, s);
            Vector3 h = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
            Vector3 r = q * Vector3.right, u = q * Vector3.up, f = q * Vector3.forward;
            e = new Vector3(Mathf.Abs(r.x) * h.x + Mathf.Abs(u.x) * h.y + Mathf.Abs(f.x) * h.z,
                            Mathf.Abs(r.y) * h.x + Mathf.Abs(u.y) * h.y + Mathf.Abs(f.y) * h.z,
                            Mathf.Abs(r.z) * h.x + Mathf.Abs(u.z) * h.y + Mathf.Abs(f.z) * h.z);
        }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            WorldBox(out Vector3 c, out Vector3 e);
            return new Vector3(Mathf.Clamp(p.x, c.x - e.x, c.x + e.x), Mathf.Clamp(p.y, c.y - e.y, c.y + e.y), Mathf.Clamp(p.z, c.z - e.z, c.z + e.z));
        }

        internal override bool Intersect(Ray ray, out float t)
        {
            WorldBox(out Vector3 c, out Vector3 e);
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { c.x - e.x, c.y - e.y, c.z - e.z }, hi = { c.x + e.x, c.y + e.y, c.z + e.z };
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            t = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(d[i]) < 1e-8f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                enter = MathF.Max(enter, MathF.Min(t1, t2));
                exit = MathF.Min(exit, MathF.Max(t1, t2));
            }
            t = enter;
            return enter <= exit && enter >= 0f;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal Vector3 WorldCenter { get { return transform.position + transform.rotation * Vector3.Scale(center, transform.lossyScale); } }
        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * MathF.Max(MathF.Abs(s.x), MathF.Max(MathF.Abs(s.y), MathF.Abs(s.z))); }
        }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = WorldCenter, d = p - c;
            float r = WorldRadius;
            return d.magnitude <= r ? p : c + d.normalized * r;
        }

        internal override bool Intersect(Ray ray, out float t)
        {
            Vector3 oc = ray.origin - WorldCenter;
            float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), cc = oc.sqrMagnitude - r * r, disc = b * b - cc;
            t = -b - MathF.Sqrt(MathF.Max(disc, 0f));
            return cc > 0f && disc >= 0f && t >= 0f;
        }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static Collider[] Live() { return Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray(); }

        // Nearest collider the ray enters within distance whose object's layer is in layerMask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (Collider c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.Intersect(ray, out float t) || t > distance || t >= best) continue;
                best = t;
                hitInfo = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = c };
            }
            return hitInfo.collider is not null;
        }

        // Colliders whose volume touches the sphere.
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Live().Where(c => (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa) { Vector3 p = sa.WorldCenter; float r = sa.WorldRadius; return (b.ClosestPoint(p) - p).sqrMagnitude < r * r; }
            if (b is SphereCollider) return Overlap(b, a);
            ((BoxCollider)a).WorldBox(out Vector3 ca, out Vector3 ea);
            ((BoxCollider)b).WorldBox(out Vector3 cb, out Vector3 eb);
            return MathF.Abs(ca.x - cb.x) < ea.x + eb.x && MathF.Abs(ca.y - cb.y) < ea.y + eb.y && MathF.Abs(ca.z - cb.z) < ea.z + eb.z;
        }

        // Called by the frame after the coroutines: OnTriggerEnter(other) to both objects of every pair (one a
        // trigger) that starts to overlap; pairs that no longer overlap (or are gone) are forgotten.
        internal static void UpdateTriggers()
        {
            Collider[] all = Live();
            var now = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    // A pair counts with no Rigidbody on either object, unlike Unity, which sends
                    // trigger messages only when one of the two has a Rigidbody.
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)) && !touching.Contains((b, a))) entered.Add((a, b));
                }
            // A pair that stops overlapping is dropped with no OnTriggerExit, and a pair that
            // stays gets no OnTriggerStay, unlike Unity, which sends both.
            touching = now;
            foreach (var (a, b) in entered)
            {
                a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
