// Stand-in for NGUI's UIPanel, UIRoot and UIViewport (NGUI plugin): the panel keeps alpha, depth
// and its clip region (moved by scroll views); the root scales the UI to its height.
using UnityEngine;

public class UIPanel : UIRect
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;
    [SerializeField] int mSortingOrder;
    [SerializeField] Clipping mClipping = Clipping.None;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
    [SerializeField] Vector2 mClipOffset = Vector2.zero;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Clipping clipping { get { return mClipping; } set { mClipping = value; } }
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
    public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
    public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }
    /// <summary>The clip region (center x, y, width, height) with the offset added.</summary>
    public Vector4 finalClipRegion { get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); } }

    public float width { get { return GetViewSize().x; } }

    public Vector2 GetViewSize()
    {
        if (mClipping != Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
        var root = GetComponentInParent<UIRoot>();
        float h = root != null ? root.activeHeight : Screen.height;
        return new Vector2(h * Screen.width / Mathf.Max(1f, Screen.height), h);
    }

    public override Vector3[] localCorners
    {
        get
        {
            var r = finalClipRegion;
            var size = mClipping != Clipping.None ? new Vector2(r.z, r.w) : GetViewSize();
            float x0 = r.x - size.x * 0.5f, y0 = r.y - size.y * 0.5f, x1 = x0 + size.x, y1 = y0 + size.y;
            return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }

    /// <summary>Whether any part of the rect given by world corners lies inside the clip region.</summary>
    public bool IsVisible(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
    {
        if (mClipping == Clipping.None || mClipping == Clipping.ConstrainButDontClip) return true;
        var lc = localCorners;
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        foreach (var w in new[] { a, b, c, d })
        {
            var p = transform.InverseTransformPoint(w);
            minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
            minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
        }
        return maxX >= lc[0].x && minX <= lc[2].x && maxY >= lc[0].y && minY <= lc[2].y;
    }

    public void SetDirty() { }
}

public class UIRoot : MonoBehaviour
{
    public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualWidth = 1280;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;
    public bool fitWidth;
    public bool fitHeight = true;

    /// <summary>The height in virtual pixels that the screen shows.</summary>
    public int activeHeight
    {
        get
        {
            if (scalingStyle == Scaling.Flexible) return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
            if (fitWidth && !fitHeight) return Mathf.RoundToInt(manualWidth * (float)Screen.height / Mathf.Max(1, Screen.width));
            return manualHeight;
        }
    }
    public float pixelSizeAdjustment { get { return activeHeight / (float)Mathf.Max(1, Screen.height); } }

    void Start() { UpdateScale(); }
    void Update() { UpdateScale(); }

    /// <summary>Scales the root so that its active height spans two world units, as an orthographic UI camera of size 1 sees.</summary>
    public void UpdateScale()
    {
        float s = 2f / Mathf.Max(1, activeHeight);
        if (transform.localScale.x != s) transform.localScale = new Vector3(s, s, s);
    }
}

[RequireComponent(typeof(Camera))]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
}
