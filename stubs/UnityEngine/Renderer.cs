// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer and SpriteRenderer (Unity
// engine): nothing is drawn; each keeps its material, sorting, sprite and color. Reading material
// makes the renderer its own copy of the shared one, as Unity does.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material sharedMaterial_;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material sharedMaterial { get { return sharedMaterial_; } set { sharedMaterial_ = value; } }
        public Material material
        {
            get
            {
                if (sharedMaterial_ != null && sharedMaterial_.owner != this)
                    sharedMaterial_ = new Material(sharedMaterial_) { owner = this, name = sharedMaterial_.name + " (Instance)" };
                return sharedMaterial_;
            }
            set { sharedMaterial_ = value; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite sprite_;
        public Sprite sprite { get { return sprite_; } set { sprite_ = value; } }
        public Color color { get; set; } = Color.white;
    }
}
