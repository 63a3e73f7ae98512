// Stand-in for UnityEngine.Renderer (Unity engine).
namespace UnityEngine
{
    public class Renderer : Component
    {
    }
}
