// Stand-in for UnityEngine.Rigidbody (Unity engine).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
    }
}
