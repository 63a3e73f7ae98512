// Stand-in for UnityEngine.Collision2D (Unity engine): the other side of a collision message.
namespace UnityEngine
{
    public class Collision2D
    {
        internal Rigidbody2D rigidbody;
        public Collider2D collider { get; internal set; }
        /// <summary>The other body's object, or the other collider's when it has no body.</summary>
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
    }
}
