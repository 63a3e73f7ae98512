// Stand-in for UnityEngine.HingeJoint2D (Unity engine): pins its body's anchor at the connected
// anchor; the body turns freely about it, driven by the motor when useMotor is on and kept within
// the limits once they are set.
namespace UnityEngine
{
    public class HingeJoint2D : AnchoredJoint2D
    {
        bool configured, limited;
        float referenceAngle;
        JointAngleLimits2D limits_;
        public JointMotor2D motor { get; set; }
        public bool useMotor { get; set; }
        public JointAngleLimits2D limits { get { return limits_; } set { limits_ = value; limited = true; } }

        float Angle(Rigidbody2D body) { return body.rotation - (connectedBody != null ? connectedBody.rotation : 0f); }

        internal override void Pull(Rigidbody2D body, float dt)
        {
            // A hinge that was never placed holds the point where it starts, as a saved one would.
            if (!configured)
            {
                configured = true;
                referenceAngle = Angle(body);
                var a = WorldAnchor();
                connectedAnchor = connectedBody != null ? (Vector2)connectedBody.transform.InverseTransformPoint(a) : a;
            }
            if (useMotor && !body.isKinematic)
                body.angularVelocity = motor.motorSpeed + (connectedBody != null ? connectedBody.angularVelocity : 0f);
        }

        internal override void Hold(Rigidbody2D body, float dt)
        {
            if (limited && !body.isKinematic)
            {
                float angle = Mathf.DeltaAngle(0f, Angle(body) - referenceAngle);
                float clamped = Mathf.Clamp(angle, limits_.min, limits_.max);
                if (clamped != angle)
                {
                    body.transform.rotation = Quaternion.AngleAxis(clamped - angle, Vector3.forward) * body.transform.rotation;
                    body.angularVelocity = connectedBody != null ? connectedBody.angularVelocity : 0f;
                }
            }
            Vector2 d = WorldConnectedAnchor() - WorldAnchor();
            if (!body.isKinematic)
            {
                body.transform.position += (Vector3)d;
                body.velocity = connectedBody != null ? connectedBody.velocity : Vector2.zero;
            }
            else if (connectedBody != null && !connectedBody.isKinematic)
            {
                connectedBody.transform.position -= (Vector3)d;
                connectedBody.velocity = body.velocity;
            }
        }
    }
}
