// Stand-in for UnityEngine.ParticleSystem (Unity engine).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
    }
}
