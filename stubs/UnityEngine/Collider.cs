// Stand-in for UnityEngine.Collider (Unity engine).
namespace UnityEngine
{
    public class Collider : Component
    {
    }
}
