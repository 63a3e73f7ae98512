// Stand-in for UnityEngine.Collider2D (Unity engine).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }
}
