// Stand-in for NGUI's widgets (NGUI plugin): UIRect, UIWidget, UIBasicSprite, UISprite, UI2DSprite,
// UITexture and UILabel keep what the code sets (color, alpha, size, depth, pivot, sprite, text...)
// and give their corners for layout; nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [System.Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }
    }

    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public abstract float alpha { get; set; }
    public abstract Vector3[] localCorners { get; }
    public Vector3[] worldCorners
    {
        get
        {
            var c = localCorners;
            for (int i = 0; i < 4; i++) c[i] = transform.TransformPoint(c[i]);
            return c;
        }
    }
    public Transform cachedTransform { get { return transform; } }

    /// <summary>The alpha with the parents' alphas multiplied in.</summary>
    public float finalAlpha
    {
        get
        {
            var p = transform.parent != null ? transform.parent.GetComponentInParent<UIRect>() : null;
            return alpha * (p != null ? p.finalAlpha : 1f);
        }
    }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;
    public bool hideIfOffScreen;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public int width { get { return mWidth; } set { mWidth = Mathf.Max(2, value); } }
    public int height { get { return mHeight; } set { mHeight = Mathf.Max(2, value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
    public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }
    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
    /// <summary>The panel above; as in NGUI, a widget with none gets one at the top of its hierarchy.</summary>
    public UIPanel panel { get { return GetComponentInParent<UIPanel>() ?? transform.root.gameObject.AddComponent<UIPanel>(); } }

    public virtual Texture mainTexture { get { return null; } set { } }
    public virtual Material material { get; set; }
    public virtual Shader shader { get; set; }

    public override Vector3[] localCorners
    {
        get
        {
            var po = pivotOffset;
            float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }

    public void SetDimensions(int w, int h) { width = w; height = h; }
    /// <summary>
    /// Does nothing here. NGUI's UIWidget.MakePixelPerfect rounds the widget's local position to
    /// whole pixels.
    /// </summary>
    public virtual void MakePixelPerfect() { }
    /// <summary>
    /// This stub leaves any collider as it is. NGUI's ResizeCollider fits the widget's box collider
    /// to the widget's size.
    /// </summary>
    public void ResizeCollider() { }
}

public abstract class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    [SerializeField] protected Type mType = Type.Simple;
    [SerializeField] protected float mFillAmount = 1f;
    [SerializeField] protected Flip mFlip = Flip.Nothing;

    public Type type { get { return mType; } set { mType = value; } }
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
    public Flip flip { get { return mFlip; } set { mFlip = value; } }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] string mSpriteName = "";
    [SerializeField] UIAtlas mAtlas;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }
    public UISpriteData GetAtlasSprite() { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; }
    public override Material material { get { return mAtlas != null ? mAtlas.spriteMaterial : null; } set { } }

    /// <summary>Takes the size of the sprite in the atlas, when the atlas knows it.</summary>
    public override void MakePixelPerfect()
    {
        var sp = GetAtlasSprite();
        // This uses only the atlas entry's width and height. NGUI also adds the sprite's padding
        // to its size.
        if (sp != null && sp.width > 0 && sp.height > 0 && (mType == Type.Simple || mType == Type.Filled)) SetDimensions(sp.width, sp.height);
    }
}

public class UI2DSprite : UIBasicSprite
{
}

public class UITexture : UIBasicSprite
{
    Texture mTexture;
    Shader mShader;
    public override Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
    public override Shader shader { get { return mShader; } set { mShader = value; } }

    /// <summary>Takes the size of the texture.</summary>
    public override void MakePixelPerfect()
    {
        if (mTexture != null && mTexture.width > 0 && mTexture.height > 0) SetDimensions(mTexture.width, mTexture.height);
    }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    UIFont mFont;

    public string text { get { return mText; } set { mText = value ?? ""; } }
    public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Clamp(value, 0, 256); } }
    static UIFont blankFont_;
    /// <summary>A label of a placeholder has a blank font, as the prefab's label would have its font.</summary>
    public UIFont bitmapFont
    {
        get
        {
            if (mFont == null && gameObject.placeholder) mFont = blankFont_ ?? (blankFont_ = GameObject.NewAsset("font").AddComponent<UIFont>());
            return mFont;
        }
        set { mFont = value; }
    }
    public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
    public Effect effectStyle = Effect.None;
    public Color effectColor = Color.black;
    public bool applyGradient;
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
}
