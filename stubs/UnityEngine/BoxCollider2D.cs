// Stand-in for UnityEngine.BoxCollider2D (Unity engine): a box of size about center.
namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public Vector2 center { get { return offset; } set { offset = value; } }

        internal override Vector2[] Shape(out Vector2 c, out float radius)
        {
            var t = transform;
            c = t.TransformPoint(offset); radius = 0f;
            float x = size.x / 2, y = size.y / 2;
            return new Vector2[] {
                t.TransformPoint(offset + new Vector2(-x, -y)), t.TransformPoint(offset + new Vector2(x, -y)),
                t.TransformPoint(offset + new Vector2(x, y)), t.TransformPoint(offset + new Vector2(-x, y)) };
        }
    }
}
