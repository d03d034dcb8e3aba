// Stand-in for the Unity engine: 2D colliders, tested by their shape in the object's plane (no 2D physics world, no 2D triggers).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        /// <summary>The collider's rectangle in its own space (z is the object's plane).</summary>
        internal virtual Rect LocalRect { get { return new Rect(0f, 0f, 0f, 0f); } }

        /// <summary>The world-space box around the collider.</summary>
        public Bounds bounds
        {
            get
            {
                var r = LocalRect;
                var m = transform.localToWorldMatrix;
                var result = new Bounds(m.MultiplyPoint3x4(r.center), Vector3.zero);
                result.Encapsulate(m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0f)));
                result.Encapsulate(m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin, 0f)));
                result.Encapsulate(m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax, 0f)));
                result.Encapsulate(m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0f)));
                return result;
            }
        }

        /// <summary>Whether the world point (x, y) falls inside the shape of an enabled collider on an active object.</summary>
        public bool OverlapPoint(Vector2 point)
        {
            if (!enabled || !gameObject.activeInHierarchy) return false;
            var local = transform.worldToLocalMatrix.MultiplyPoint3x4(new Vector3(point.x, point.y, transform.position.z));
            return LocalRect.Contains(new Vector2(local.x, local.y));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public Vector2 offset { get; set; }

        internal override Rect LocalRect { get { return new Rect(offset - size * 0.5f, size); } }
    }
}
