// Stand-in for UnityEngine.Rigidbody2D and ForceMode2D (Unity engine): a body that Physics2D moves
// each fixed step by its velocity, gravity and the forces added to it.
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        internal Vector2 force;
        float angle;
        public Vector2 velocity { get; set; }
        /// <summary>Degrees per second about z.</summary>
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool fixedAngle { get; set; }
        /// <summary>Degrees about z, not wrapped (it runs on past 360 as the body turns).</summary>
        public float rotation { get { angle += Mathf.DeltaAngle(angle, transform.eulerAngles.z); return angle; } }

        public Rigidbody2D() { Physics2D.Register(this); }

        internal float inverseMass { get { return isKinematic ? 0f : 1f / Mathf.Max(mass, 0.0001f); } }

        public void AddForce(Vector2 f) { AddForce(f, ForceMode2D.Force); }
        public void AddForce(Vector2 f, ForceMode2D mode)
        {
            if (mode == ForceMode2D.Impulse) velocity += f * inverseMass;
            else force += f;
        }
        /// <summary>Bodies here never sleep, so there is nothing to wake.</summary>
        public void WakeUp() { }
    }

    public enum ForceMode2D { Force, Impulse }
}
