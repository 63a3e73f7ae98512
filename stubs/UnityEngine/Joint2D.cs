// Stand-in for UnityEngine.Joint2D, AnchoredJoint2D, JointMotor2D and JointAngleLimits2D (Unity
// engine): a joint ties its object's Rigidbody2D to connectedBody (or to a point in the world when
// there is none); Physics2D holds it each fixed step.
namespace UnityEngine
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
        public bool collideConnected { get; set; }

        public Joint2D() { Physics2D.Register(this); }

        /// <summary>Acts on the bodies after they moved this step (velocities only before).</summary>
        internal virtual void Hold(Rigidbody2D body, float dt) { }
        internal virtual void Pull(Rigidbody2D body, float dt) { }
    }

    public class AnchoredJoint2D : Joint2D
    {
        /// <summary>In the body's local space.</summary>
        public Vector2 anchor { get; set; }
        /// <summary>In connectedBody's local space, or the world's without one.</summary>
        internal Vector2 connectedAnchor;

        internal Vector2 WorldAnchor() { return transform.TransformPoint(anchor); }
        internal Vector2 WorldConnectedAnchor() { return connectedBody != null ? (Vector2)connectedBody.transform.TransformPoint(connectedAnchor) : connectedAnchor; }

        /// <summary>Moves the two bodies (by their inverse masses) so that their anchors come
        /// distance apart (or no further when only the most is held), and takes the part of their
        /// relative velocity that would widen the error.</summary>
        internal void HoldDistance(Rigidbody2D body, float distance, bool maxOnly)
        {
            Vector2 a = WorldAnchor(), b = WorldConnectedAnchor(), d = b - a;
            float len = d.magnitude, err = len - distance;
            if (len < 1e-6f || (maxOnly && err <= 0f)) return;
            Vector2 n = d / len;
            float ia = body.inverseMass, ib = connectedBody != null ? connectedBody.inverseMass : 0f, sum = ia + ib;
            if (sum <= 0f) return;
            body.transform.position += (Vector3)(n * (err * ia / sum));
            if (ib > 0f) connectedBody.transform.position -= (Vector3)(n * (err * ib / sum));
            float vrel = Vector2.Dot((connectedBody != null ? connectedBody.velocity : Vector2.zero) - body.velocity, n);
            if (vrel * err <= 0f) return;
            body.velocity += n * (vrel * ia / sum);
            if (ib > 0f) connectedBody.velocity -= n * (vrel * ib / sum);
        }
    }

    public struct JointMotor2D
    {
        /// <summary>Degrees per second.</summary>
        public float motorSpeed { get; set; }
        public float maxMotorTorque { get; set; }
    }

    public struct JointAngleLimits2D
    {
        /// <summary>Degrees.</summary>
        public float min { get; set; }
        public float max { get; set; }
    }
}
