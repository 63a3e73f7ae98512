// Stand-in for UnityEngine.Animation (Unity engine).
namespace UnityEngine
{
    public class Animation : Behaviour
    {
    }
}
