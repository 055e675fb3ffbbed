// Stand-in for the engine's physics queries: Collider and BoxCollider (a box of center and size in its object's
// transform, so a rotated object gives a rotated box), Bounds, Ray, RaycastHit, LayerMask, Physics.Raycast /
// RaycastAll, and in 2D Collider2D, BoxCollider2D, RaycastHit2D and Physics2D.RaycastAll. A ray is tested against
// every enabled collider on an active object whose layer is in the mask; the nearest hit wins. As in the engine, a ray that starts inside a collider does not hit it. No bodies, no simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary> An axis-aligned box in world space. </summary>
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

        public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public bool Contains(Vector3 point) =>
            point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y && point.z >= min.z && point.z <= max.z;

        public void Encapsulate(Vector3 point)
        {
            Vector3 a = min, b = max;
            Vector3 lo = new Vector3(Mathf.Min(a.x, point.x), Mathf.Min(a.y, point.y), Mathf.Min(a.z, point.z));
            Vector3 hi = new Vector3(Mathf.Max(b.x, point.x), Mathf.Max(b.y, point.y), Mathf.Max(b.z, point.z));
            center = (lo + hi) * 0.5f;
            extents = (hi - lo) * 0.5f;
        }

        public override string ToString() => $"Center: {center}, Extents: {extents}";
    }

    public struct Ray
    {
        Vector3 directionValue;
        public Vector3 origin { get; set; }
        public Vector3 direction { get => directionValue; set => directionValue = value.normalized; }

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; directionValue = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
        public override string ToString() => $"Origin: {origin}, Dir: {direction}";
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
    }

    public struct LayerMask
    {
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public abstract Bounds bounds { get; }

        /// <summary> Distance along the ray (direction of length one) to the first surface it enters, and that surface's normal. </summary>
        internal abstract bool raycast(Ray ray, float maxDistance, out float distance, out Vector3 normal);
    }

    public class BoxCollider : Collider
    {
        // Serialized, as the engine keeps them: a prefab's values reach its copies.
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 h = size * 0.5f;
                Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
                return b;
            }
        }

        /// <summary> Slab test in the box's own space; the transform is affine, so the ray parameter there is the world distance. </summary>
        internal override bool raycast(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            normal = Vector3.zero;
            Vector3 lo = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 ld = transform.InverseTransformPoint(ray.origin + ray.direction) - center - lo;
            if (!Do_SlabTest(new[] { lo.x, lo.y, lo.z }, new[] { ld.x, ld.y, ld.z }, new[] { size.x * 0.5f, size.y * 0.5f, size.z * 0.5f }, maxDistance, out distance, out int axis, out float side))
                return false;
            Vector3 scale = transform.lossyScale;
            Vector3 local = new Vector3(axis == 0 ? side / nonzero(scale.x) : 0f, axis == 1 ? side / nonzero(scale.y) : 0f, axis == 2 ? side / nonzero(scale.z) : 0f);
            normal = (transform.rotation * local).normalized;
            return true;
        }

        /// <summary> Ray (origin o, direction d) against the box of half sizes h around zero: the entry distance, axis and side (-1 or 1) of the face. </summary>
        internal static bool Do_SlabTest(float[] o, float[] d, float[] h, float maxDistance, out float enter, out int enterAxis, out float side)
        {
            enter = float.NegativeInfinity;
            enterAxis = -1;
            side = 0f;
            float exit = float.PositiveInfinity;
            for (int axis = 0; axis < o.Length; axis++)
            {
                float oa = o[axis], da = d[axis], ha = Mathf.Abs(h[axis]);
                if (Mathf.Abs(da) < 1e-9f)
                {
                    if (oa < -ha || oa > ha) return false;
                    continue;
                }
                float t0 = (-ha - oa) / da, t1 = (ha - oa) / da;
                if (t0 > t1) (t0, t1) = (t1, t0);
                if (t0 > enter) { enter = t0; enterAxis = axis; }
                exit = Mathf.Min(exit, t1);
                if (enter > exit) return false;
            }
            if (enterAxis < 0 || enter < 0f || enter > maxDistance) return false;
            side = d[enterAxis] > 0f ? -1f : 1f;
            return true;
        }

        static float nonzero(float f) => f == 0f ? 1f : f;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int AllLayers = ~0;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => RaycastAll(new Ray(origin, direction), maxDistance, layerMask);

        /// <summary> Every hit along the ray, nearest first. </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (ray.direction == Vector3.zero) return hits.ToArray();
            foreach (Collider c in Object.FindObjectsByType<Collider>(FindObjectsSortMode.InstanceID))
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.raycast(ray, maxDistance, out float distance, out Vector3 normal))
                    hits.Add(new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, collider = c });
            }
            // Hits are sorted nearest first here, while the engine's Physics.RaycastAll returns
            // its hits in no set order, so code that takes the first element as the nearest works
            // in this stub but not in the engine.
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }

    // 2D physics (Boid): box colliders in the x-y plane of their transform, and RaycastAll against them.
    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Collider2D collider { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
    }

    public abstract class Collider2D : Component
    {
        public bool enabled { get; set; } = true;
        public Vector2 offset { get; set; } = Vector2.zero;
        internal abstract bool raycast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal);
        internal abstract void get_worldBox(out Vector2 min, out Vector2 max);

        /// <summary> Whether the two colliders' world boxes (axis-aligned) overlap. </summary>
        public bool IsTouching(Collider2D other)
        {
            // The answer here is the overlap of the two world boxes as they stand at the call,
            // with no rigidbody needed. In the engine, IsTouching reports the contacts found by
            // the last physics step.
            if (other == null || !enabled || !other.enabled) return false;
            get_worldBox(out Vector2 a0, out Vector2 a1);
            other.get_worldBox(out Vector2 b0, out Vector2 b1);
            return a0.x <= b1.x && b0.x <= a1.x && a0.y <= b1.y && b0.y <= a1.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override bool raycast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal)
        {
            normal = Vector2.zero;
            Vector3 lo = transform.InverseTransformPoint(origin) - (Vector3)offset;
            Vector3 ld = transform.InverseTransformPoint(origin + direction) - (Vector3)offset - lo;
            // Do_SlabTest rejects a hit that starts inside the box, so a 2D ray that starts inside
            // a BoxCollider2D misses it in this stub. In the engine, 2D queries start in colliders
            // by default, so that box is hit at the ray's origin.
            if (!BoxCollider.Do_SlabTest(new[] { lo.x, lo.y }, new[] { ld.x, ld.y }, new[] { size.x * 0.5f, size.y * 0.5f }, maxDistance, out distance, out int axis, out float side))
                return false;
            normal = ((Vector2)(transform.rotation * (axis == 0 ? new Vector3(side, 0f, 0f) : new Vector3(0f, side, 0f)))).normalized;
            return true;
        }

        internal override void get_worldBox(out Vector2 min, out Vector2 max)
        {
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            for (int i = 0; i < 4; i++)
            {
                Vector3 c = transform.TransformPoint(offset + new Vector2((i & 1) == 0 ? -size.x : size.x, (i & 2) == 0 ? -size.y : size.y) * 0.5f);
                min = new Vector2(Mathf.Min(min.x, c.x), Mathf.Min(min.y, c.y));
                max = new Vector2(Mathf.Max(max.x, c.x), Mathf.Max(max.y, c.y));
            }
        }
    }

    public static class Physics2D
    {
        /// <summary> Every hit along the ray, nearest first. </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = Physics.DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            if (direction == Vector2.zero) return hits.ToArray();
            direction = direction.normalized;
            foreach (Collider2D c in Object.FindObjectsByType<Collider2D>(FindObjectsSortMode.InstanceID))
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.raycast(origin, direction, distance, out float d, out Vector2 normal))
                    hits.Add(new RaycastHit2D { point = origin + direction * d, normal = normal, distance = d, collider = c });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}
