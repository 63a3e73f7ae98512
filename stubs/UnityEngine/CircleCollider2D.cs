// Stand-in for UnityEngine.CircleCollider2D (Unity engine): a circle of radius, scaled by the
// larger of the transform's lossyScale x and y.
using System;

namespace UnityEngine
{
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Vector2[] Shape(out Vector2 c, out float r)
        {
            var s = transform.lossyScale;
            c = transform.TransformPoint(offset);
            r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return null;
        }
    }
}
