// TEMPORARY (dropped on merge): the few Texture2D members that TextureScale needs, until the
// engine stand-in's own Texture2D is merged.
namespace UnityEngine
{
    public class Texture2D : Object
    {
        Color[] pixels = new Color[0];
        public int width { get; private set; }
        public int height { get; private set; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        public bool Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; return true; }
        public void Apply() { }
    }
}
