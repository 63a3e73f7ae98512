/*
 * Lists four gizmo shapes, wire or solid spheres and cubes, implicitly numbered 0 through 3.
 */
namespace ExitGames.Client.GUI
{
    public enum GizmoType
    {
        WireSphere,
        Sphere,
        WireCube,
        Cube
    }
}
