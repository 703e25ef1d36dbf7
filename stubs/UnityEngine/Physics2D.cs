// Stand-in for Unity's 2D physics: the same plain model as Physics.cs on the XY plane (shapes, queries against the
// colliders in the scene, velocity moves bodies, trigger/collision messages from overlapping bounds).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal Vector2 WorldCenter => transform.TransformPoint(offset);
        internal virtual Vector2 WorldHalfSize => Vector2.zero;
        public Bounds bounds { get { var h = WorldHalfSize; var c = WorldCenter; return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(h.x * 2f, h.y * 2f, 0f)); } }
        public virtual bool OverlapPoint(Vector2 point) { var c = WorldCenter; var h = WorldHalfSize; return Math.Abs(point.x - c.x) <= h.x && Math.Abs(point.y - c.y) <= h.y; }
        public virtual Vector2 ClosestPoint(Vector2 position) { var c = WorldCenter; var h = WorldHalfSize; return new Vector2(Mathf.Clamp(position.x, c.x - h.x, c.x + h.x), Mathf.Clamp(position.y, c.y - h.y, c.y + h.y)); }
        internal virtual bool RayHit(Vector2 origin, Vector2 dir, float max, out float dist, out Vector2 normal)
        {
            var b = bounds;
            normal = -dir;
            bool hit = new Bounds(b.center, new Vector3(b.size.x, b.size.y, 1f)).IntersectRay(new Ray(new Vector3(origin.x, origin.y, b.center.z), new Vector3(dir.x, dir.y, 0f)), out dist);
            return hit && dist <= max;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 WorldHalfSize { get { var s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) * 0.5f; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal override Vector2 WorldHalfSize => new Vector2(WorldRadius, WorldRadius);
        public override bool OverlapPoint(Vector2 point) => (point - WorldCenter).sqrMagnitude <= WorldRadius * WorldRadius;
        public override Vector2 ClosestPoint(Vector2 position) { var d = position - WorldCenter; return d.magnitude <= WorldRadius ? position : WorldCenter + d.normalized * WorldRadius; }
        internal override bool RayHit(Vector2 origin, Vector2 dir, float max, out float dist, out Vector2 normal)
        {
            var oc = origin - WorldCenter; float r = WorldRadius;
            float b = Vector2.Dot(oc, dir), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            dist = 0f; normal = -dir;
            if (disc < 0f) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f) t = q <= 0f ? 0f : -b + (float)Math.Sqrt(disc);
            if (t < 0f || t > max) return false;
            dist = t; normal = (origin + dir * t - WorldCenter).normalized;
            return true;
        }
    }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public bool simulated { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float rotation { get => transform.eulerAngles.z; set => transform.rotation = Quaternion.Euler(0f, 0f, value); }
        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
        }
    }

    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Collider2D collider => m_Collider;
        public Rigidbody2D rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.m_Collider != null;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
    }

    public class Collision2D
    {
        internal Collider2D m_Collider, m_OtherCollider;
        public Collider2D collider => m_Collider;
        public Collider2D otherCollider => m_OtherCollider;
        public Rigidbody2D rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public GameObject gameObject => m_Collider != null ? m_Collider.gameObject : null;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Vector2 relativeVelocity { get; internal set; }
        public bool enabled => true;
        public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = ~0;
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;
        static readonly HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();
        static readonly HashSet<(Collider2D, Collider2D)> s_Ignored = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<Collider2D> Colliders(int layerMask, float minDepth, float maxDepth)
            => FrameLoop.FindObjects(typeof(Collider2D), false).Cast<Collider2D>()
                .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger)
                            && c.transform.position.z >= minDepth && c.transform.position.z <= maxDepth);

        internal static bool Overlaps(Collider2D a, Collider2D b)
        {
            var ab = a.bounds; var bb = b.bounds;
            return Math.Abs(ab.center.x - bb.center.x) <= ab.extents.x + bb.extents.x && Math.Abs(ab.center.y - bb.center.y) <= ab.extents.y + bb.extents.y;
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            var dir = direction.normalized;
            var list = new List<RaycastHit2D>();
            foreach (var c in Colliders(layerMask, minDepth, maxDepth))
            {
                if (!queriesStartInColliders && c.OverlapPoint(origin)) continue;
                if (c.RayHit(origin, dir, distance, out var d, out var n))
                    list.Add(new RaycastHit2D { m_Collider = c, point = origin + dir * d, normal = n, distance = d, centroid = origin + dir * d, fraction = float.IsInfinity(distance) ? 0f : d / distance });
            }
            return list.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => RaycastAll(origin, direction, distance, layerMask, minDepth, maxDepth).FirstOrDefault();
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => Colliders(layerMask, minDepth, maxDepth).Where(c => (c.ClosestPoint(point) - point).sqrMagnitude <= radius * radius).ToArray();
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => OverlapCircleAll(point, radius, layerMask, minDepth, maxDepth).FirstOrDefault();

        internal static void Step(float dt)
        {
            foreach (var rb in FrameLoop.FindObjects(typeof(Rigidbody2D), false).Cast<Rigidbody2D>())
            {
                if (!rb.simulated || rb.bodyType == RigidbodyType2D.Static || rb.velocity == Vector2.zero) continue;
                var v = rb.velocity;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
                rb.transform.position += (Vector3)(v * dt);
                if (rb.drag > 0f) rb.velocity *= Math.Max(0f, 1f - rb.drag * dt);
            }
            var all = FrameLoop.FindObjects(typeof(Collider2D), false).Cast<Collider2D>().Where(c => c.enabled).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    var a = all[i]; var b = all[j];
                    var ra = a.attachedRigidbody; var rb = b.attachedRigidbody;
                    if ((ra == null || !ra.simulated) && (rb == null || !rb.simulated)) continue;
                    if (ra != null && ra == rb) continue;
                    if (s_Ignored.Contains((a, b))) continue;
                    if (Overlaps(a, b)) now.Add((a, b));
                }
            foreach (var p in now) if (!s_Touching.Contains(p)) Send(p, "Enter");
            foreach (var p in now) if (s_Touching.Contains(p)) Send(p, "Stay");
            foreach (var p in s_Touching.ToArray()) if (!now.Contains(p) && p.Item1 != null && p.Item2 != null) Send(p, "Exit");
            s_Touching.Clear();
            foreach (var p in now) s_Touching.Add(p);
        }

        static void Send((Collider2D a, Collider2D b) p, string phase)
        {
            if (p.a.isTrigger || p.b.isTrigger)
            {
                p.a.gameObject.SendMessage("OnTrigger" + phase + "2D", p.b, SendMessageOptions.DontRequireReceiver);
                if (p.b != null && p.b.gameObject != null) p.b.gameObject.SendMessage("OnTrigger" + phase + "2D", p.a, SendMessageOptions.DontRequireReceiver);
                return;
            }
            var va = p.a.attachedRigidbody?.velocity ?? Vector2.zero; var vb = p.b.attachedRigidbody?.velocity ?? Vector2.zero;
            Vector2 contact = (p.a.ClosestPoint(p.b.WorldCenter) + p.b.ClosestPoint(p.a.WorldCenter)) * 0.5f;
            p.a.gameObject.SendMessage("OnCollision" + phase + "2D", new Collision2D { m_Collider = p.b, m_OtherCollider = p.a, relativeVelocity = vb - va, contacts = new[] { new ContactPoint2D { point = contact, normal = (p.a.WorldCenter - p.b.WorldCenter).normalized, collider = p.b, otherCollider = p.a } } }, SendMessageOptions.DontRequireReceiver);
            if (p.b != null && p.b.gameObject != null)
                p.b.gameObject.SendMessage("OnCollision" + phase + "2D", new Collision2D { m_Collider = p.a, m_OtherCollider = p.b, relativeVelocity = va - vb, contacts = new[] { new ContactPoint2D { point = contact, normal = (p.b.WorldCenter - p.a.WorldCenter).normalized, collider = p.a, otherCollider = p.b } } }, SendMessageOptions.DontRequireReceiver);
        }
    }
}
