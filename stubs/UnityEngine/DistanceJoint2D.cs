// Stand-in for UnityEngine.DistanceJoint2D (Unity engine): keeps the anchors distance apart (no
// further than distance when maxDistanceOnly).
namespace UnityEngine
{
    public class DistanceJoint2D : AnchoredJoint2D
    {
        public float distance { get; set; } = 1f;
        public bool maxDistanceOnly { get; set; }

        internal override void Hold(Rigidbody2D body, float dt) { HoldDistance(body, distance, maxDistanceOnly); }
    }
}
