// TEMPORARY stand-ins for engine types (Unity engine) that the NGUI stand-in needs and that the
// engine helper is writing in stubs/UnityEngine: the lead drops this file on merge.
namespace UnityEngine
{
    public struct Bounds
    {
        Vector3 mCenter, mExtents;
        public Bounds(Vector3 center, Vector3 size) { mCenter = center; mExtents = size * 0.5f; }
        public Vector3 center { get { return mCenter; } set { mCenter = value; } }
        public Vector3 extents { get { return mExtents; } set { mExtents = value; } }
        public Vector3 size { get { return mExtents * 2f; } set { mExtents = value * 0.5f; } }
        public Vector3 min { get { return mCenter - mExtents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return mCenter + mExtents; } set { SetMinMax(min, value); } }
        public void SetMinMax(Vector3 mn, Vector3 mx) { mExtents = (mx - mn) * 0.5f; mCenter = mn + mExtents; }
        public void Encapsulate(Vector3 p) { SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p)); }
        public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
    }
    public class Texture : Object { public virtual int width { get; set; } public virtual int height { get; set; } }
    public class Material : Object { public Texture mainTexture { get; set; } }
    public class Shader : Object { }
    public class Font : Object { }
    public class Sprite : Object { }
}
namespace UnityEngine
{
    public static class Screen { public static int width { get; set; } = 1280; public static int height { get; set; } = 720; }
}
