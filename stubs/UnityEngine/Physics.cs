// Stand-in for the Unity engine: 3D physics. Bodies move by their velocity each frame; colliders are tested by their world bounds for overlaps, raycasts and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>Enabled colliders on active objects.</summary>
        static List<Collider> LiveColliders()
        {
            var result = new List<Collider>();
            foreach (var go in PlayerLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (c is Collider col && col.enabled) result.Add(col);
            }
            return result;
        }

        /// <summary>Colliders whose bounds reach into the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return LiveColliders().Where(c => (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
        }

        /// <summary>Every collider whose bounds the ray crosses, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in LiveColliders())
            {
                float distance;
                if (IntersectRay(c.bounds, ray, out distance))
                    hits.Add(new RaycastHit(c, ray.GetPoint(distance), distance));
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            var hits = RaycastAll(ray);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        /// <summary>The slab test: where the ray enters the box, or 0 when it starts inside.</summary>
        static bool IntersectRay(Bounds b, Ray ray, out float distance)
        {
            float tMin = 0f, tMax = float.MaxValue;
            var min = b.min;
            var max = b.max;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < min[i] || o > max[i]) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) { distance = 0f; return false; }
            }
            distance = tMin;
            return true;
        }

        /// <summary>One physics step, run by the player loop after FixedUpdate: bodies move, then triggers are sent.</summary>
        internal static void Simulate(float deltaTime)
        {
            foreach (var go in PlayerLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (c is Rigidbody body && body.velocity != Vector3.zero)
                        body.transform.position += body.velocity * deltaTime;
            }
            SendTriggers();
        }

        /// <summary>OnTriggerEnter/Stay/Exit for pairs whose bounds overlap, where one is a trigger and one has a Rigidbody.</summary>
        static void SendTriggers()
        {
            var colliders = LiveColliders();
            var boxes = colliders.Select(c => c.bounds).ToArray();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (!(colliders[i].isTrigger || colliders[j].isTrigger)) continue;
                    if (bodies[i] == null && bodies[j] == null) continue;
                    if (bodies[i] != null && bodies[i] == bodies[j]) continue;
                    if (boxes[i].Intersects(boxes[j])) now.Add((colliders[i], colliders[j]));
                }
            var before = touching;
            touching = now;
            foreach (var pair in now)
                Send(pair, before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in before)
                if (!now.Contains(pair)) Send(pair, "OnTriggerExit");
        }

        static void Send((Collider, Collider) pair, string message)
        {
            var (a, b) = pair;
            if (!a || !b) return;
            Messages.Send(a.gameObject, message, b);
            if (a && b) Messages.Send(b.gameObject, message, a);
        }
    }

    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.distance = distance;
        }

        public Collider collider { get; }
        public Vector3 point { get; }
        internal float distance { get; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or the nearest one above it.</summary>
        internal Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }

        /// <summary>The collider's box in its own space.</summary>
        internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

        /// <summary>The world-space box around the collider.</summary>
        public Bounds bounds
        {
            get
            {
                var local = LocalBounds;
                var m = transform.localToWorldMatrix;
                var result = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
                var e = local.extents;
                for (int i = 0; i < 8; i++)
                    result.Encapsulate(m.MultiplyPoint3x4(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return result;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds LocalBounds { get { return new Bounds(Vector3.zero, size); } }
    }

    /// <summary>Upright along the local y axis.</summary>
    public class CapsuleCollider : Collider
    {
        public float radius { get; } = 0.5f;
        public float height { get; } = 2f;

        internal override Bounds LocalBounds
        {
            get { return new Bounds(Vector3.zero, new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f)); }
        }
    }

    /// <summary>Holds its anchor; nothing is simulated between the bodies.</summary>
    public class Joint : Component
    {
        public Vector3 connectedAnchor { get; set; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        /// <summary>A body at rest counts as asleep; there is nothing else to wake.</summary>
        public bool IsSleeping() { return velocity == Vector3.zero; }

        public void WakeUp() { }

        public void MovePosition(Vector3 position) { transform.position = position; }

        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
    }
}
