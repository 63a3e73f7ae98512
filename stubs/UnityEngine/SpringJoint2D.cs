// Stand-in for UnityEngine.SpringJoint2D (Unity engine): a spring of frequency (Hz) pulling the
// anchors toward distance apart; frequency 0 holds them rigidly.
using System;

namespace UnityEngine
{
    public class SpringJoint2D : AnchoredJoint2D
    {
        public float distance { get; set; } = 1f;
        public float frequency { get; set; } = 10f;

        /// <summary>Changes the bodies' velocities along the spring, implicitly (stable at any step).</summary>
        internal override void Pull(Rigidbody2D body, float dt)
        {
            if (frequency <= 0f) return;
            Vector2 d = WorldConnectedAnchor() - WorldAnchor();
            float len = d.magnitude;
            if (len < 1e-6f) return;
            Vector2 n = d / len;
            float ia = body.inverseMass, ib = connectedBody != null ? connectedBody.inverseMass : 0f, sum = ia + ib;
            if (sum <= 0f) return;
            float w = 2f * (float)Math.PI * frequency;
            float vrel = Vector2.Dot((connectedBody != null ? connectedBody.velocity : Vector2.zero) - body.velocity, n);
            float dv = -(w * w * (len - distance) * dt) / (1f + w * w * dt * dt) - vrel * (w * w * dt * dt) / (1f + w * w * dt * dt);
            body.velocity -= n * (dv * ia / sum);
            if (ib > 0f) connectedBody.velocity += n * (dv * ib / sum);
        }

        internal override void Hold(Rigidbody2D body, float dt) { if (frequency <= 0f) HoldDistance(body, distance, false); }
    }
}
