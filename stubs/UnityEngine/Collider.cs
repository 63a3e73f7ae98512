// Stand-in for UnityEngine.Collider (Unity engine): a 3D collider, kept as state (NGUI's touch
// areas); nothing here tests it.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
}
