/*
 * Extends NGUI's draggable camera so that it scrolls its content only vertically, optionally
 * inside a smaller band given by a range widget, and keeps a vertical scroll bar in step. Init
 * caches the root, viewport, content bounds and child widgets, and later methods read those cached
 * values. CalculateScrollSize turns the viewport and range-widget edges into root-local heights
 * and insets. Drag, momentum, constraint and scroll-bar math all use those values. Update runs the
 * momentum every frame and turns off widgets whose stored corners the scroll panel reports as not
 * visible. The scroll bar and the camera position feed each other, so a shared flag stops that
 * loop.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attach this script to a camera that should be used to drag the window around. Feel free to modify it to suit your needs.
/// </summary>
/// 
[RequireComponent(typeof(Camera))]
[RequireComponent(typeof(UIViewport))]
[AddComponentMenu("NGUI/Interaction/Draggable Camera Custom")]
public class UIDraggableCameraExtend : UIDraggableCamera {

    /// <summary>
    /// When true and both the range widget and a camera are present, the view is narrowed by insets
    /// taken from the range widget's corners.
    /// </summary>
    public bool enableMovingRange = false;
    public UIWidget scrollMovingRange;
    public Camera movingRangeSourceCamera;
    /// <summary>
    /// World corners of the range widget, stored once by InitMovingRangeCorner; until they are set,
    /// CalculateScrollSize leaves the insets alone.
    /// </summary>
    Vector3[] movingRangeWorldCorners_;

    public bool cancelDragIfFits = false;                       // Whether hide scrollbar if content fits inside the viewpoirt

    public UIProgressBar verticalScrollBar;                     // Optional vertical scroll bar

    /// <summary>
    /// Root transform; its y scale turns world heights into root-local heights.
    /// </summary>
    Transform uiRootTrans_;
    UIViewport uiViewPort_;
    /// <summary>
    /// Content bounds relative to rootForBounds, refreshed on press and on UpdateContentSize.
    /// </summary>
    Bounds contentBounds_;
    /// <summary>
    /// Only the y components of these four vectors are ever written.
    /// </summary>
    Vector2 viewPosLocalTopLeft_ = Vector3.zero;
    Vector2 viewPosLocalBottomRight_ = Vector3.zero;
    /// <summary>
    /// Insets, never negative, from the viewport's top and bottom edges to the range widget's top
    /// and bottom edges.
    /// </summary>
    Vector2 movingRangeDiffTopLeft_ = Vector3.zero;
    Vector2 movingRangeDiffBottomRight_ = Vector3.zero;

    /// <summary>
    /// Set while this class writes the slider value, so the slider's change event does not move the
    /// camera back.
    /// </summary>
    bool mIgnoreCallbacks_ = false;
    UIWidget[] widgets_;
    /// <summary>
    /// Index-aligned with widgets_ and scrollObjRoots_; an entry is null where the widget was null.
    /// </summary>
    List<Vector3[]> widgetsWorldCorner_;
    UIPanelCameraScroll rootForBoundsPanel_;

    /// <summary>
    /// Set true only in the pressed path. After release the coasting path returns early, so it
    /// stays true until momentum falls to 0.01 or less.
    /// </summary>
    private bool isDragging_ = false;
    public bool isDragging { get { return isDragging_; } }

    /// <summary>
    /// Gives true when the content is taller than the visible band. Example: view 600 with insets
    /// 50 and 50 leaves 500, so content of 480 returns false and dragging is blocked. Always true
    /// when cancelDragIfFits is off.
    /// </summary>
    public bool ShouldMoveVertical()
    {
        if (!cancelDragIfFits)
            return true;
        if (!isInitilized_)
            Init();
        Bounds b = contentBounds_;
        float halfViewImageDelta = viewPosLocalTopLeft_.y - viewPosLocalBottomRight_.y;
        float movingRangeDiff = movingRangeDiffTopLeft_.y + movingRangeDiffBottomRight_.y;
        float overallHeight = b.size.y;
        return (halfViewImageDelta - movingRangeDiff < overallHeight);
    }

    string UI_VIEWPORT_SOURCE_CAMERA_TAG_NAME = "Camera_FrontUI";

    void Awake()
    {
    }
    
    // Use this for initialization
    void Start()
    {
        Init();
    }

    bool isInitilized_ = false;
    /// <summary>
    /// Runs only once, guarded by isInitilized_, and is called lazily by any public method that
    /// needs the cached state. The flag is set last, after the scroll sizes are worked out.
    /// </summary>
    public void Init()
    {
        if (isInitilized_)
            return;
            
        mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
        uiRootTrans_ = mRoot.transform;
        uiViewPort_ = GetComponent<UIViewport>();
        // A source camera that is missing or has another tag is replaced by the object tagged with
        // the name above.
        if (uiViewPort_.sourceCamera == null || uiViewPort_.sourceCamera.tag != UI_VIEWPORT_SOURCE_CAMERA_TAG_NAME)
        {
            uiViewPort_.sourceCamera = GameObject.FindWithTag(UI_VIEWPORT_SOURCE_CAMERA_TAG_NAME).GetComponent<Camera>();
        }
        if (movingRangeSourceCamera == null)
        {
            movingRangeSourceCamera = uiViewPort_.sourceCamera;
        }
            
        mCam = camera;
        mTrans = transform;

        // With no root the component disables itself, but the rest of Init still runs.
        if (rootForBounds == null)
        {
            Debug.LogError(NGUITools.GetHierarchy(gameObject) + " needs the 'Root For Bounds' parameter to be set", this);
            enabled = false;
        }
        else
        {
            contentBounds_ = NGUIMath.CalculateRelativeWidgetBounds2(rootForBounds);
            rootForBoundsPanel_ = rootForBounds.GetComponent<UIPanelCameraScroll >();
        }

        if (widgetsWorldCorner_ == null)
        {
            widgetsWorldCorner_ = new List<Vector3[]>();
        }
        
        // Registered only once because Init is guarded, so OnScrollBar is not added twice.
        if (verticalScrollBar != null)
        {
            EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
        }
        
        // The widgets must be gathered before any bounds call that reads widgets_.
        UpdateWidgets();
        CalculateScrollSize();
        isInitilized_ = true;
    }

    /// <summary>
    /// A press measures the content again and stops all motion. Release lets ConstrainToBounds pull
    /// the content back, but only under MomentumAndSpring.
    /// </summary>
    public override void Press(bool isPressed)
    {
        if (isPressed)
			mDragStarted = false;
        
        if (rootForBounds != null)
        {
            mPressed = isPressed;

            if (isPressed)
            {
                contentBounds_ = NGUIMath.CalculateRelativeWidgetBoundsWidget(rootForBounds, widgets_);
                mMomentum = Vector2.zero;
                mScroll = 0f;

                // Disable the spring movement
                SpringPosition sp = GetComponent<SpringPosition>();
                if (sp != null) sp.enabled = false;
            }
            else if (dragEffect == UIDragObject.DragEffect.MomentumAndSpring)
            {
                ConstrainToBounds(false);
            }
        }
    }
    
    /// <summary>
    /// Drags are dropped while the content fits, so the scroll bar is left alone too.
    /// </summary>
    public override void Drag(Vector2 delta)
    {
        if (ShouldMoveVertical())
        {
            base.Drag(delta);
            UpdateScrollbars();
        }
    }

    /// <summary>
    /// Works out the offset that moves the content back inside the allowed screen band. With no
    /// moving range that band is the camera's rect. With one, the top and bottom come from the
    /// range corners, projected by the source camera into viewport y.
    /// </summary>
    protected override Vector3 CalculateConstrainOffset() 
    {
        // An empty root gives no offset, so nothing is constrained.
        if (rootForBounds == null || rootForBounds.childCount == 0) return Vector3.zero;

        Vector3 vMinLocalPos = Vector3.zero;
        Vector3 vMaxLocalPos = Vector3.zero;

        if (!enableMovingRange || scrollMovingRange == null || movingRangeSourceCamera == null)
        {
            vMinLocalPos = new Vector3(mCam.rect.xMin * Screen.width, mCam.rect.yMin * Screen.height, 0f);
            vMaxLocalPos = new Vector3(mCam.rect.xMax * Screen.width, mCam.rect.yMax * Screen.height, 0f);
        }
        else if (enableMovingRange && scrollMovingRange != null && movingRangeSourceCamera != null)
        {
            // Only y is filled in here; both x components stay zero. An inset below 0.001 counts
            // as none, and the camera rect edge is used instead.
            Vector3 clampedMinVp = Vector3.zero;
            Vector3 clampedMaxVp = Vector3.zero;
            // clamp to y-axiz
            if (movingRangeDiffTopLeft_.y < 0.001f)
            {
                clampedMaxVp.y = mCam.rect.yMax;
            }
            else
            {
                // convert source camera's viewport to converted camera's viewport
                clampedMaxVp.y = movingRangeSourceCamera.WorldToViewportPoint(movingRangeWorldCorners_[2]).y;
            }
            if (movingRangeDiffBottomRight_.y < 0.001f)
            {
                clampedMinVp.y = mCam.rect.yMin;
            }
            else
            {
                clampedMinVp.y = movingRangeSourceCamera.WorldToViewportPoint(movingRangeWorldCorners_[0]).y;
            }
            // Viewport fractions become screen pixels, and the line after the comment then turns
            // them into world space.
            vMinLocalPos = new Vector3(clampedMinVp.x * Screen.width, clampedMinVp.y * Screen.height, 0f);
            vMaxLocalPos = new Vector3(clampedMaxVp.x * Screen.width, clampedMaxVp.y * Screen.height, 0f);
        }

        #region fix if scroll port parent gets sclaed.

        // if you don't use this early part, you won't get a valid mMin/max value.

        vMinLocalPos = mCam.ScreenToWorldPoint(vMinLocalPos);
        vMaxLocalPos = mCam.ScreenToWorldPoint(vMaxLocalPos);

        #endregion

        // mBounds is the absolute widget box set in Update and UpdateContentSize.
        Vector2 minV2 = new Vector2(mBounds.min.x, mBounds.min.y);
        Vector2 maxV2 = new Vector2(mBounds.max.x, mBounds.max.y);

        #region fix if root does not have scale 1,1,1

        // The scroll bar is refreshed on each constraint pass, as a side effect of this method.
        UpdateScrollbars();
        vMinLocalPos.x *= scale.x;
        vMinLocalPos.y *= scale.y;
        vMaxLocalPos.x *= scale.x;
        vMaxLocalPos.y *= scale.y;

        minV2.x *= scale.x;
        minV2.y *= scale.y;
        maxV2.x *= scale.x;
        maxV2.y *= scale.y;

        #endregion

        // Constrain the UI to the visible bounds
        return NGUIMath.ConstrainRect(minV2, 
                                      maxV2, 
                                      vMinLocalPos, 
                                      vMaxLocalPos
                                      );
    }
    
    /// <summary>
    /// The pressed path keeps the spring off. After release, scroll input turns into momentum and
    /// the camera coasts, constraining each frame, until momentum reaches 0.01 or less.
    /// </summary>
    void Update()
    {
        float delta = RealTime.deltaTime;

        #region detect size changes

        // Runs every frame so that a resized viewport updates the view heights and insets.
        CalculateScrollSize();

        #endregion

        if (mPressed)
        {
            SpringPosition sp = GetComponent<SpringPosition>();
            if (sp != null) sp.enabled = false;
            mScroll = 0f;
        }
        else
        {
            // mScroll adds to momentum and then eases toward zero at spring strength 20.
            mMomentum += scale * (mScroll * 20f);
            mScroll = NGUIMath.SpringLerp(mScroll, 0f, 20f, delta);
            
            if (mMomentum.magnitude > 0.01f)
            {
                mTrans.localPosition += (Vector3)NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
                mBounds = NGUIMath.CalculateAbsoluteWidgetBoundsWidget(widgets_);
                
                // dragEffect None asks for an immediate constraint. A false result switches off
                // any spring.
                if (!ConstrainToBounds(dragEffect == UIDragObject.DragEffect.None))
                {
                    SpringPosition sp = GetComponent<SpringPosition>();
					if (sp != null) sp.enabled = false;
                }

                UpdatePanelInsideScrollObject();
                
                // The early return skips the isDragging_ update below.
                return;
            }
            mScroll = 0f;
        }

        if (mMomentum.magnitude > 0.01f)
        {
            isDragging_ = true;
        }
        else
        {
            isDragging_ = false;
        }
        NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
        UpdatePanelInsideScrollObject();
    }

    /// <summary>
    /// Works out how much content lies beyond each edge of the visible band. Example: content
    /// -1000..0, view 600, no insets, camera y -300 gives visible -600..0, so minY 400 and maxY 0.
    /// The overload then gives value 0, the top, and bar size 0.6.
    /// </summary>
    public virtual void UpdateScrollbars()
    {
        if (!isInitilized_)
            Init();

        Vector2 start = (Vector2)contentBounds_.min;
        Vector2 end = (Vector2)contentBounds_.max;
        if (verticalScrollBar != null)
        {
            // Zero-height content is skipped, which also avoids dividing by zero.
            if (end.y > start.y)
            {
                float halfViewSize = CalculateHalfViewSize(viewPosLocalTopLeft_.y - viewPosLocalBottomRight_.y);
                float overallHeight = end.y - start.y;
                float viewImageHeight = halfViewSize * 2f;
                float minY = start.y;
                float maxY = end.y;
                // The bottom and top of the visible band in root-local y, pulled in by the insets.
                float realLocalBottomRight = mCam.transform.localPosition.y + movingRangeDiffBottomRight_.y - halfViewSize;
                float realLocalTopLeft = mCam.transform.localPosition.y - movingRangeDiffTopLeft_.y + halfViewSize;
                minY = realLocalBottomRight - minY;
                maxY -= realLocalTopLeft;
                viewImageHeight -= movingRangeDiffTopLeft_.y + movingRangeDiffBottomRight_.y;
                UpdateScrollbars(verticalScrollBar, minY, maxY, overallHeight, viewImageHeight, true);
            }
        }
    }
    
    /// <summary>
    /// contentMin and contentMax are the amounts of content hidden below and above. They become
    /// fractions of contentSize, their sum becomes the hidden share, and value is the hidden-above
    /// share for an inverted bar. When the content fits, the overflow is negative, so signs are
    /// flipped and then scaled again.
    /// </summary>
    protected void UpdateScrollbars(UIProgressBar slider, float contentMin, float contentMax, float contentSize, float viewSize, bool inverted)
    {
        if (slider == null) return;
        // This must be cleared at the end or OnScrollBar would ignore every later bar input.
        mIgnoreCallbacks_ = true;

        float barSize;
        if (viewSize < contentSize)
        {
            contentMin = Mathf.Clamp01(contentMin / contentSize);
            contentMax = Mathf.Clamp01(contentMax / contentSize);
            barSize = contentMin + contentMax;
            slider.value = inverted ? (barSize > 0.001f ? 1f - contentMin / barSize : 0f) : (barSize > 0.001f ? contentMin / barSize : 1f);
        }
        else
        {
            contentMin = Mathf.Clamp01(-contentMin / contentSize);
            contentMax = Mathf.Clamp01(-contentMax / contentSize);
            barSize = contentMin + contentMax;
            slider.value = inverted ? (barSize > 0.001f ? 1f - contentMin / barSize : 0f) : (barSize > 0.001f ? contentMin / barSize : 1f);

            if (contentSize > 0f)
            {
                contentMin = Mathf.Clamp01(contentMin / contentSize);
                contentMax = Mathf.Clamp01(contentMax / contentSize);
                barSize = contentMin + contentMax;
            }
        }

        // Only a UIScrollBar has a thumb size, set to the visible share 1 - barSize.
        UIScrollBar sb = slider as UIScrollBar;
        if (sb != null)
        {
            sb.barSize = 1f - barSize;
        }
        mIgnoreCallbacks_ = false;
    }
    
    /// <summary>
    /// Turns viewport edge positions into root-local y by dividing by the root's y scale, then gets
    /// the insets. Example: view top 300 and range top 250 give a top inset of 50. A range edge
    /// outside the view gives a negative value, which is clamped to 0.
    /// </summary>
    void CalculateScrollSize()
    {
        if (uiViewPort_ == null)
        {
            return;
        }
        // While the moving range is on, the insets and view edges are left untouched until the
        // corners are set. Only InitMovingRangeCorner sets them.
        if (enableMovingRange && scrollMovingRange != null && movingRangeWorldCorners_ == null)
            return;

        // With no viewport cached, before Init, the method returns above and nothing changes.
        viewPosLocalTopLeft_.y = uiViewPort_.topLeft.position.y / uiRootTrans_.localScale.y;
        viewPosLocalBottomRight_.y = uiViewPort_.bottomRight.position.y / uiRootTrans_.localScale.y;
        if (enableMovingRange && scrollMovingRange != null)
        {
            movingRangeDiffTopLeft_.y = viewPosLocalTopLeft_.y - movingRangeWorldCorners_[1].y / uiRootTrans_.localScale.y;
            movingRangeDiffBottomRight_.y = movingRangeWorldCorners_[3].y / uiRootTrans_.localScale.y - viewPosLocalBottomRight_.y;
            movingRangeDiffTopLeft_.y = movingRangeDiffTopLeft_.y < 0f ? 0f : movingRangeDiffTopLeft_.y;
            movingRangeDiffBottomRight_.y = movingRangeDiffBottomRight_.y < 0f ? 0f : movingRangeDiffBottomRight_.y;
        }
        else
        {
            movingRangeDiffTopLeft_.y = 0f;
            movingRangeDiffBottomRight_.y = 0f;
        }
    }
    
    [ContextMenu("Reset Clipping Position")]
    public void ResetPosition()
    {
        ResetPosition(false);
    }

    /// <summary>
    /// Does nothing on an inactive object. It places the camera so the top of the content lines up
    /// with the top of the visible band.
    /// </summary>
    public void ResetPosition(bool updateContentSize)
    {
        if (NGUITools.GetActive(this))
        {
            if (!isInitilized_)
                Init();

            // movingRange must be inited before content bounds.
            InitMovingRangeCorner();
            if (updateContentSize)
                UpdateContentSize(false);
            // Example: half view 300, top inset 50, content max 0 gives an offset of 250. The
            // camera y is then -250, so the view top at 50 minus the inset lands on 0.
            CalculateScrollSize();
            // Respect to the top point
            // half actual imageheight
            float actualYPosOffset = CalculateHalfViewSize(viewPosLocalTopLeft_.y - viewPosLocalBottomRight_.y) - movingRangeDiffTopLeft_.y;
            // contentBound is respect to the transform's y-axis
            mTrans.localPosition = new Vector3(mTrans.localPosition.x, -(actualYPosOffset - contentBounds_.max.y), mTrans.localPosition.z);
            // Hides the bar when the content fits, otherwise shows it and updates it.
            ShouldDrawScrollBar();
        }
    }

    // after updating content size, you must reset the position
    public void UpdateContentSize(bool enableUpdateScrollBar = true)
    {
        // Recomputes both relative and absolute bounds from the cached widgets; the camera is not
        // moved here.
        if (NGUITools.GetActive(this))
        {
            if (!isInitilized_)
                Init();

            // movingRange must be inited before content bounds.
            InitMovingRangeCorner();
            CalculateScrollSize();
            
            contentBounds_ = NGUIMath.CalculateRelativeWidgetBoundsWidget(rootForBounds, widgets_);
            mBounds = NGUIMath.CalculateAbsoluteWidgetBoundsWidget(widgets_);
            if (enableUpdateScrollBar)
                ShouldDrawScrollBar();
        }
    }

    /// <summary>
    /// Rounds to an even integer and halves it. Example: 601.4 rounds to 601, drops to 600, gives
    /// 300. The final Round leaves a whole number unchanged.
    /// </summary>
    float CalculateHalfViewSize(float fullViewSize)
    {
        int tmp = Mathf.RoundToInt(fullViewSize);
        // if viewsize is odd number, it loses one pexel.
        tmp = tmp >> 1;
        tmp = tmp << 1;
        float result = tmp * 0.5f;
        result = Mathf.Round(result);
        return result;
    }

    /// <summary>
    /// A hidden bar, alpha near 0, comes back at 1; any other alpha is kept.
    /// </summary>
    void ShouldDrawScrollBar()
    {
        if (ShouldMoveVertical())
        {
            if (verticalScrollBar != null)
            {
                verticalScrollBar.alpha = verticalScrollBar.alpha < 0.0001f ? 1f : verticalScrollBar.alpha;
                UpdateScrollbars();
            }
        }
        else
        {
            if (verticalScrollBar != null)
                verticalScrollBar.alpha = 0f;
        }
    }

    /// <summary>
    /// Shows or hides each widget and its root object by whether the scroll panel reports its
    /// stored corners as visible. Each state is changed only when it differs. scrollObjRoots_ must
    /// have at least as many entries as widgets_.
    /// </summary>
    void UpdatePanelInsideScrollObject()
    {
        if (widgets_ != null)
        {
            for (int i = 0; i < widgets_.Length; ++i)
            {
                if (widgets_[i] != null && widgetsWorldCorner_[i] != null)
                {
                    if (!rootForBoundsPanel_.IsVisible(
                        widgetsWorldCorner_[i][0],
                        widgetsWorldCorner_[i][1],
                        widgetsWorldCorner_[i][2],
                        widgetsWorldCorner_[i][3]))
                    {
                        if (widgets_[i].enabled)
                        {
                            widgets_[i].enabled = false;
                        }
                        if (scrollObjRoots_[i].activeSelf)
                        {
                            scrollObjRoots_[i].SetActive(false);
                        }
                    }
                    else
                    {
                        if (!widgets_[i].enabled)
                        {
                            widgets_[i].enabled = true;
                        }
                        if (!scrollObjRoots_[i].activeSelf)
                        {
                            scrollObjRoots_[i].SetActive(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Root objects, index-aligned with widgets_.
    /// </summary>
    GameObject[] scrollObjRoots_ = null;
    void UpdateWidgets()
    {
        if (rootForBounds != null)
        {
            // Every widget under the root, each taking its own GameObject as its root object.
            UIWidget[] w = rootForBounds.GetComponentsInChildren<UIWidget>();
            if (w != null)
            {
                scrollObjRoots_ = new GameObject[w.Length];
                for (int i = 0; i < w.Length; ++i)
                {
                    scrollObjRoots_[i] = w[i].gameObject;
                }
                UpdateWidgets(w);
            }
        }
    }

    /// <summary>
    /// Replaces the widget set and rebuilds the corner list in the same order. Null widgets keep
    /// their place with a null entry, so indices still match scrollObjRoots_.
    /// </summary>
    void UpdateWidgets(UIWidget[] w)
    {
        if (w == null)
        {
            return;
        }
        widgets_ = w;
        if (widgets_ != null)
        {
            if (widgetsWorldCorner_ == null)
            {
                widgetsWorldCorner_ = new List<Vector3[]>();
            }
            else
            {
                widgetsWorldCorner_.Clear();
            }
            for (int i = 0; i < widgets_.Length; ++i)
            {
                if (widgets_[i] == null)
                {
                    widgetsWorldCorner_.Add(null);
                    continue;
                }
                // Each tracked widget is flagged to hide when off screen.
                widgets_[i].hideIfOffScreen = true;
                widgetsWorldCorner_.Add(widgets_[i].worldCorners);
            }
        }
    }

    /// <summary>
    /// After this, UpdatePanelInsideScrollObject skips its loop until new widgets are given.
    /// </summary>
    public void ResetWidgets()
    {
        scrollObjRoots_ = null;
        widgets_ = null;
    }

    /// <summary>
    /// A null or empty array leaves the current set as it was. Each object's own UIWidget is
    /// tracked, and visibility is applied at once.
    /// </summary>
    public void UpdateScrollObj(GameObject[] obj)
    {
        if (obj == null || obj.Length == 0)
            return;

        scrollObjRoots_ = obj;
        UIWidget[] w = new UIWidget[scrollObjRoots_.Length];
        for (int i = 0; i < scrollObjRoots_.Length; ++i)
        {
            w[i] = scrollObjRoots_[i].GetComponent<UIWidget>();
        }
        UpdateWidgets(w);
        UpdatePanelInsideScrollObject();
    }

    /// <summary>
    /// Only the first call stores the corners; later calls keep them.
    /// </summary>
    void InitMovingRangeCorner()
    {
        if (enableMovingRange && scrollMovingRange != null && movingRangeWorldCorners_ == null)
        {
            movingRangeWorldCorners_ = scrollMovingRange.worldCorners;
        }
    }

    /// <summary>
    /// Monitor the scroll bar and adjust the position of the panel when it changes.
    /// </summary>
    
    public void OnScrollBar() 
    {
        // The flag stops re-entry while the bar is being moved here, and also skips events caused
        // by UpdateScrollbars.
        if (!mIgnoreCallbacks_)
        {
            mIgnoreCallbacks_ = true;

            float y = (verticalScrollBar != null) ? verticalScrollBar.value : 0f;

            SetDragAmount(0f, y, false);            
            mIgnoreCallbacks_ = false;
        }
    }
    
    /// <summary>
    /// Move the panel to the specified indicator position. (0-1) range. X = middle.
    /// </summary>
    
    public virtual void SetDragAmount (float x, float y, bool updateScrollbars)
    {
        // x is ignored. y of 0 puts the top of the content in view and 1 the bottom.
        if (!ShouldMoveVertical())
            return;

        Bounds b = contentBounds_;
        // A flat box would make the lerp below meaningless, so it leaves the camera where it is.
        if (b.min.x == b.max.x || b.min.y == b.max.y) return;

        // realContentMax and realContentMin are the camera centres at the top and bottom extremes.
        // Example: bounds -1000..0, view 600, no insets gives half 300, range -300..-700, and y
        // 0.5 gives -500.
        float halfViewSize = CalculateHalfViewSize(viewPosLocalTopLeft_.y - viewPosLocalBottomRight_.y - (movingRangeDiffTopLeft_.y + movingRangeDiffBottomRight_.y));
        float realContentMin = b.min.y + halfViewSize;
        float realContentMax = b.max.y - halfViewSize;
        float localPosY = Mathf.Lerp(realContentMax, realContentMin, y);
        // Shifts the result so the middle of the visible band, not of the camera, follows the
        // lerp. Unequal insets make this shift non-zero.
        localPosY -= (movingRangeDiffBottomRight_.y - movingRangeDiffTopLeft_.y) * 0.5f; 
        mTrans.localPosition = new Vector3(mTrans.localPosition.x, localPosY, mTrans.localPosition.z);

        if (updateScrollbars) UpdateScrollbars();
    }
}
