// Stand-in for UnityEngine.Collider2D (Unity engine): the shape Physics2D tests for overlaps, in
// world space (the transform's position, rotation and lossyScale applied).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal Vector2 offset;
        public bool isTrigger { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }

        public Collider2D() { Physics2D.Register(this); }

        internal Rigidbody2D attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody2D>(); } }

        /// <summary>The world box around the shape.</summary>
        public Bounds bounds
        {
            get
            {
                var corners = Shape(out var c, out var r);
                var b = new Bounds(c, new Vector3(r * 2f, r * 2f, 0f));
                if (corners != null) { b = new Bounds(corners[0], Vector3.zero); foreach (var p in corners) b.Encapsulate(p); }
                return b;
            }
        }

        /// <summary>The world shape: a polygon's corners, or (corners null) a circle's centre and radius.</summary>
        internal virtual Vector2[] Shape(out Vector2 center, out float radius)
        {
            center = transform.TransformPoint(offset); radius = 0f;
            return null;
        }
    }
}
