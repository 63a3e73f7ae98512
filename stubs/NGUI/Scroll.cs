// Stand-in for NGUI's dragging and springs (NGUI plugin): UIScrollView moves its content against
// its panel's clip region (drag amount, reset, restrict, momentum); UIDragScrollView, UIDragObject,
// UIDragCamera and UIDraggableCamera pass drags on; SpringPanel and SpringPosition glide in game time.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public enum DragEffect { None, Momentum, MomentumAndSpring }
    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    public bool disableDragIfFits;
    public float momentumAmount = 35f;
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public Vector2 customMovement = new Vector2(1f, 0f);
    /// <summary>
    /// The scroll bars are properties here, not public fields as in NGUI, so Unity does not
    /// serialize them and they can only be assigned from code.
    /// </summary>
    public UIProgressBar horizontalScrollBar { get; set; }
    public UIProgressBar verticalScrollBar { get; set; }
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;
    public OnDragNotification onStoppedMoving;

    bool mPressed, mDragStarted, mIgnoreCallbacks, mCalculatedBounds, mMoving;
    Vector3 mMomentum;
    Bounds mBounds;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }
    public bool isDragging { get { return mPressed && mDragStarted; } }
    public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); } }
    public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); } }

    /// <summary>The content's widgets' bounds in this object's space.</summary>
    public Bounds bounds
    {
        get
        {
            if (!mCalculatedBounds) { mCalculatedBounds = true; mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
            return mBounds;
        }
    }
    public void InvalidateBounds() { mCalculatedBounds = false; }

    void Start()
    {
        if (horizontalScrollBar != null) EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
        if (verticalScrollBar != null) EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
        UpdateScrollbars(true);
    }

    /// <summary>The view (clip region) in this object's space: min and max corners.</summary>
    void View(out Vector2 min, out Vector2 max)
    {
        var p = panel;
        var r = p.finalClipRegion;
        Vector2 half = new Vector2(r.z, r.w) * 0.5f;
        if (p.clipping == UIPanel.Clipping.SoftClip) half -= p.clipSoftness;
        min = new Vector2(r.x, r.y) - half;
        max = new Vector2(r.x, r.y) + half;
    }

    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        var p = panel;
        p.clipOffset -= new Vector2(relative.x, relative.y);
        UpdateScrollbars(false);
    }

    /// <summary>Moves the view over the content: x 0 shows its left edge, 1 its right; y 0 its top, 1 its bottom.</summary>
    public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        InvalidateBounds();
        var b = bounds;
        if (b.min.x == b.max.x || b.min.y == b.max.y) return;
        View(out var vmin, out var vmax);
        Vector2 half = (vmax - vmin) * 0.5f, center = (vmin + vmax) * 0.5f;
        float cx = Mathf.Lerp(b.min.x + half.x, b.max.x - half.x, x);
        float cy = Mathf.Lerp(b.max.y - half.y, b.min.y + half.y, y);
        if (!canMoveHorizontally) cx = center.x;
        if (!canMoveVertically) cy = center.y;
        mIgnoreCallbacks = !updateScrollbars;
        MoveRelative(new Vector3(center.x - cx, center.y - cy, 0f));
        mIgnoreCallbacks = false;
    }

    [ContextMenu("Reset Clipping Position")]
    public void ResetPosition()
    {
        if (!NGUITools.GetActive(this)) return;
        mCalculatedBounds = false;
        var pv = NGUIMath.GetPivotOffset(contentPivot);
        SetDragAmount(pv.x, 1f - pv.y, false);
        UpdateScrollbars(true);
    }

    public bool RestrictWithinBounds(bool instant) { return RestrictWithinBounds(instant, true, true); }
    public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
    {
        var b = bounds;
        View(out var vmin, out var vmax);
        Vector3 offset = NGUIMath.ConstrainRect(b.min, b.max, vmin, vmax);
        if (!horizontal || !canMoveHorizontally) offset.x = 0f;
        if (!vertical || !canMoveVertically) offset.y = 0f;
        if (offset.sqrMagnitude <= 0.1f) return false;
        if (instant) MoveRelative(offset);
        else SpringPanel.Begin(gameObject, transform.localPosition + offset, 13f);
        mMomentum = Vector3.zero;
        return true;
    }

    public void DisableSpring()
    {
        var sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }

    public void UpdateScrollbars() { UpdateScrollbars(true); }
    /// <summary>Shows the view's place over the content on the scroll bars.</summary>
    public virtual void UpdateScrollbars(bool recalculateBounds)
    {
        if (recalculateBounds) InvalidateBounds();
        if (horizontalScrollBar == null && verticalScrollBar == null) return;
        var b = bounds;
        View(out var vmin, out var vmax);
        mIgnoreCallbacks = true;
        SetBar(horizontalScrollBar, vmin.x - b.min.x, b.max.x - vmax.x, b.size.x, vmax.x - vmin.x);
        SetBar(verticalScrollBar, b.max.y - vmax.y, vmin.y - b.min.y, b.size.y, vmax.y - vmin.y);
        mIgnoreCallbacks = false;
    }
    static void SetBar(UIProgressBar bar, float hiddenBefore, float hiddenAfter, float contentSize, float viewSize)
    {
        if (bar == null) return;
        hiddenBefore = Mathf.Max(0f, hiddenBefore);
        hiddenAfter = Mathf.Max(0f, hiddenAfter);
        float hidden = hiddenBefore + hiddenAfter;
        bar.value = hidden > 0.001f ? hiddenBefore / hidden : 0f;
        var sb = bar as UIScrollBar;
        if (sb != null) sb.barSize = contentSize > 0f ? Mathf.Clamp01(viewSize / contentSize) : 1f;
    }

    public void OnScrollBar()
    {
        if (mIgnoreCallbacks) return;
        mIgnoreCallbacks = true;
        float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
        float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
        SetDragAmount(x, y, false);
        mIgnoreCallbacks = false;
    }

    bool Fits()
    {
        var b = bounds;
        View(out var vmin, out var vmax);
        bool fitsX = b.size.x <= vmax.x - vmin.x + 0.01f, fitsY = b.size.y <= vmax.y - vmin.y + 0.01f;
        return (!canMoveHorizontally || fitsX) && (!canMoveVertically || fitsY);
    }

    public void Press(bool pressed)
    {
        if (!enabled || !gameObject.activeInHierarchy) return;
        if (pressed)
        {
            if (disableDragIfFits && Fits()) return;
            mPressed = true;
            mDragStarted = false;
            mMomentum = Vector3.zero;
            InvalidateBounds();
            DisableSpring();
        }
        else
        {
            bool wasDragging = mPressed && mDragStarted;
            mPressed = false;
            if (restrictWithinPanel && dragEffect == DragEffect.MomentumAndSpring) RestrictWithinBounds(false);
            if (wasDragging && onDragFinished != null) onDragFinished();
        }
    }

    /// <summary>Moves the content by a drag given in screen pixels.</summary>
    public void Drag(Vector2 delta)
    {
        // Unlike NGUI's UIScrollView.Drag, which takes no argument and projects the current touch
        // onto the panel's plane, this stub moves by the given pixel delta scaled by the root's
        // pixelSizeAdjustment.
        if (!mPressed || !enabled) return;
        if (!mDragStarted) { mDragStarted = true; if (onDragStarted != null) onDragStarted(); }
        var root = GetComponentInParent<UIRoot>();
        Vector3 offset = delta * (root != null ? root.pixelSizeAdjustment : 1f);
        if (movement == Movement.Custom) offset = new Vector3(offset.x * customMovement.x, offset.y * customMovement.y, 0f);
        if (!canMoveHorizontally) offset.x = 0f;
        if (!canMoveVertically) offset.y = 0f;
        MoveRelative(offset);
        mMomentum = Vector3.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);
        if (restrictWithinPanel && dragEffect != DragEffect.MomentumAndSpring) RestrictWithinBounds(true);
    }

    void LateUpdate()
    {
        if (mPressed || dragEffect == DragEffect.None) { if (!mPressed) mMomentum = Vector3.zero; return; }
        if (mMomentum.sqrMagnitude > 0.0001f)
        {
            mMoving = true;
            MoveRelative(NGUIMath.SpringDampen(ref mMomentum, 9f, RealTime.deltaTime));
            if (restrictWithinPanel && RestrictWithinBounds(dragEffect != DragEffect.MomentumAndSpring)) mMomentum = Vector3.zero;
        }
        else if (mMoving)
        {
            mMoving = false;
            if (onStoppedMoving != null) onStoppedMoving();
        }
    }
}

public class UIDragScrollView : MonoBehaviour
{
    UIScrollView mScroll;
    public UIScrollView scrollView
    {
        get { if (mScroll == null) mScroll = NGUITools.FindInParents<UIScrollView>(gameObject); return mScroll; }
        set { mScroll = value; }
    }
    void OnPress(bool pressed) { if (enabled && scrollView != null) scrollView.Press(pressed); }
    void OnDrag(Vector2 delta) { if (enabled && scrollView != null) scrollView.Drag(delta); }
}

public class UIDragObject : MonoBehaviour
{
    public enum DragEffect { None, Momentum, MomentumAndSpring }

    /// <summary>
    /// The target is a property here rather than a serialized field as in NGUI, so it can only be
    /// set from code.
    /// </summary>
    public Transform target { get; set; }
    public Vector3 dragMovement = Vector3.one;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;

    /// <summary>
    /// The dragEffect field is never read in this stub, and there is no OnPress, momentum or spring
    /// after release, unlike NGUI's UIDragObject. Each drag only shifts the target by the delta
    /// scaled by dragMovement.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        if (!enabled) return;
        var t = target != null ? target : transform;
        var root = GetComponentInParent<UIRoot>();
        t.localPosition += Vector3.Scale((Vector3)delta * (root != null ? root.pixelSizeAdjustment : 1f), dragMovement);
    }
}

public class UIDragCamera : MonoBehaviour
{
    UIDraggableCamera mCam;
    public UIDraggableCamera draggableCamera
    {
        get { if (mCam == null) mCam = NGUITools.FindInParents<UIDraggableCamera>(gameObject); return mCam; }
        set { mCam = value; }
    }
    void OnPress(bool isPressed)
    {
        if (enabled && gameObject.activeInHierarchy && draggableCamera != null && draggableCamera.enabled) draggableCamera.Press(isPressed);
    }
    void OnDrag(Vector2 delta)
    {
        if (enabled && gameObject.activeInHierarchy && draggableCamera != null && draggableCamera.enabled) draggableCamera.Drag(delta);
    }
}

/// <summary>A camera dragged over the content under rootForBounds, kept over it by a spring.</summary>
[RequireComponent(typeof(Camera))]
public class UIDraggableCamera : MonoBehaviour
{
    public Transform rootForBounds;
    public Vector2 scale = Vector2.one;
    public UIDragObject.DragEffect dragEffect = UIDragObject.DragEffect.MomentumAndSpring;
    public bool smoothDragStart = true;
    public float momentumAmount = 35f;

    protected Camera mCam;
    protected Transform mTrans;
    protected bool mPressed;
    protected Vector2 mMomentum = Vector2.zero;
    protected Bounds mBounds;
    protected float mScroll;
    protected UIRoot mRoot;
    protected bool mDragStarted;

    void Start()
    {
        mCam = GetComponent<Camera>();
        mTrans = transform;
        mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
        if (rootForBounds == null) enabled = false;
    }

    /// <summary>The move that brings the content over the view (the UIViewport's corners, when there is one).</summary>
    protected virtual Vector3 CalculateConstrainOffset()
    {
        if (rootForBounds == null || rootForBounds.childCount == 0) return Vector3.zero;
        var vp = GetComponent<UIViewport>();
        if (vp == null || vp.topLeft == null || vp.bottomRight == null) return Vector3.zero;
        Vector3 tl = vp.topLeft.position, br = vp.bottomRight.position;
        Vector2 min = new Vector2(mBounds.min.x * scale.x, mBounds.min.y * scale.y), max = new Vector2(mBounds.max.x * scale.x, mBounds.max.y * scale.y);
        return NGUIMath.ConstrainRect(min, max, new Vector2(tl.x * scale.x, br.y * scale.y), new Vector2(br.x * scale.x, tl.y * scale.y));
    }

    public bool ConstrainToBounds(bool immediate)
    {
        if (mTrans == null || rootForBounds == null) return false;
        mBounds = NGUIMath.CalculateAbsoluteWidgetBounds(rootForBounds);
        Vector3 offset = CalculateConstrainOffset();
        if (offset.sqrMagnitude <= 0f) return false;
        if (immediate) mTrans.position -= offset;
        else SpringPosition.Begin(gameObject, mTrans.position - offset, 13f).worldSpace = true;
        return true;
    }

    public virtual void Press(bool isPressed)
    {
        if (isPressed) mDragStarted = false;
        if (rootForBounds == null) return;
        mPressed = isPressed;
        if (isPressed)
        {
            mBounds = NGUIMath.CalculateAbsoluteWidgetBounds(rootForBounds);
            mMomentum = Vector2.zero;
            mScroll = 0f;
            var sp = GetComponent<SpringPosition>();
            if (sp != null) sp.enabled = false;
        }
        else if (dragEffect == UIDragObject.DragEffect.MomentumAndSpring) ConstrainToBounds(false);
    }

    /// <summary>Moves the camera against a drag given in screen pixels; the first drag of a press only starts it.</summary>
    public virtual void Drag(Vector2 delta)
    {
        if (smoothDragStart && !mDragStarted) { mDragStarted = true; return; }
        if (mRoot != null) delta *= mRoot.pixelSizeAdjustment;
        Vector2 offset = Vector2.Scale(delta, -scale);
        mTrans.localPosition += (Vector3)offset;
        mMomentum = Vector2.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);
        if (dragEffect != UIDragObject.DragEffect.MomentumAndSpring && ConstrainToBounds(true)) { mMomentum = Vector2.zero; mScroll = 0f; }
    }

    void Update()
    {
        if (mPressed || mTrans == null) return;
        if (mMomentum.magnitude > 0.01f)
        {
            mTrans.localPosition += (Vector3)NGUIMath.SpringDampen(ref mMomentum, 9f, RealTime.deltaTime);
            if (!ConstrainToBounds(dragEffect == UIDragObject.DragEffect.None))
            {
                var sp = GetComponent<SpringPosition>();
                if (sp != null) sp.enabled = false;
            }
        }
    }
}

/// <summary>Springs a panel's object to a target, moving its clip region the other way, as scrolling does.</summary>
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();
    public static SpringPanel current;

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    void Update()
    {
        var t = transform;
        Vector3 before = t.localPosition;
        Vector3 after = NGUIMath.SpringLerp(before, target, strength, RealTime.deltaTime);
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done) after = target;
        t.localPosition = after;
        var panel = GetComponent<UIPanel>();
        if (panel != null) panel.clipOffset -= new Vector2(after.x - before.x, after.y - before.y);
        var sv = GetComponent<UIScrollView>();
        if (sv != null) sv.UpdateScrollbars(false);
        if (!done) return;
        enabled = false;
        if (onFinished == null) return;
        current = this;
        try { onFinished(); }
        finally { current = null; }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        var sp = go.GetComponent<SpringPanel>() ?? go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

/// <summary>Springs an object to a target position in game time.</summary>
public class SpringPosition : MonoBehaviour
{
    public delegate void OnFinished();
    public static SpringPosition current;

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public bool worldSpace;
    public bool ignoreTimeScale;
    public OnFinished onFinished;

    void Update()
    {
        float dt = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
        var t = transform;
        Vector3 now = worldSpace ? t.position : t.localPosition;
        Vector3 next = NGUIMath.SpringLerp(now, target, strength, dt);
        bool done = (next - target).sqrMagnitude < 0.01f;
        if (done) next = target;
        if (worldSpace) t.position = next; else t.localPosition = next;
        if (!done) return;
        enabled = false;
        if (onFinished == null) return;
        current = this;
        try { onFinished(); }
        finally { current = null; }
    }

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        var sp = go.GetComponent<SpringPosition>() ?? go.AddComponent<SpringPosition>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        if (!sp.enabled) sp.enabled = true;
        return sp;
    }
}
