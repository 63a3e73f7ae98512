// Stand-in for UnityEngine.Camera (Unity engine).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }
}
