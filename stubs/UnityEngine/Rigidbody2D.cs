// Stand-in for UnityEngine.Rigidbody2D (Unity engine).
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
    }
}
