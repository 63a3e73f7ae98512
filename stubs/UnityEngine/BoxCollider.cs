// Stand-in for UnityEngine.BoxCollider (Unity engine): a 3D box collider kept as state.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }
}
