// Stand-in for UnityEngine.PhysicsMaterial2D (Unity engine): a material that colliders hold;
// there is no contact solving, so nothing reads it.
namespace UnityEngine
{
    public class PhysicsMaterial2D : Object
    {
    }
}
