// Stand-in for NGUI's layout (NGUI plugin): UIGrid and UITable place their children on Reposition,
// UIWrapContent keeps a looping row of items around the view, UICenterOnChild springs the scroll
// view to its nearest child.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive;
    public bool repositionNow;
    public System.Comparison<Transform> onCustomSort;
    public System.Action onReposition;

    bool mStarted;

    void Start() { mStarted = true; Reposition(); }
    void Update() { if (repositionNow) Reposition(); }

    public List<Transform> GetChildList() { return UITable.ChildList(transform, hideInactive, (UITable.Sorting)sorting, onCustomSort); }

    /// <summary>Places the children in cells, line by line (maxPerLine to a line, 0 for one line), then shifts them to the pivot.</summary>
    public void Reposition()
    {
        repositionNow = false;
        var list = GetChildList();
        int maxX = 0, maxY = 0;
        for (int i = 0; i < list.Count; i++)
        {
            int a = maxPerLine > 0 ? i % maxPerLine : i, b = maxPerLine > 0 ? i / maxPerLine : 0;
            int x = arrangement == Arrangement.Horizontal ? a : b, y = arrangement == Arrangement.Horizontal ? b : a;
            maxX = Mathf.Max(maxX, x); maxY = Mathf.Max(maxY, y);
            list[i].localPosition = new Vector3(cellWidth * x, -cellHeight * y, list[i].localPosition.z);
        }
        if (pivot != UIWidget.Pivot.TopLeft)
        {
            var po = NGUIMath.GetPivotOffset(pivot);
            float fx = Mathf.Lerp(0f, maxX * cellWidth, po.x), fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
            foreach (var t in list) t.localPosition -= new Vector3(fx, fy, 0f);
        }
        if (onReposition != null) onReposition();
    }
}

public class UITable : MonoBehaviour
{
    public enum Direction { Down, Up }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public int columns;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public bool hideInactive = true;
    public Vector2 padding = Vector2.zero;
    public bool repositionNow;
    public System.Comparison<Transform> onCustomSort;
    public System.Action onReposition;

    void Start() { Reposition(); }
    void LateUpdate() { if (repositionNow) Reposition(); }

    public List<Transform> GetChildList() { return ChildList(transform, hideInactive, sorting, onCustomSort); }

    /// <summary>The children to place (the active ones with hideInactive), in the order sorting asks.</summary>
    internal static List<Transform> ChildList(Transform parent, bool hideInactive, Sorting sorting, System.Comparison<Transform> custom)
    {
        var list = new List<Transform>();
        foreach (Transform t in parent)
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        switch (sorting)
        {
            case Sorting.Alphabetic: list.Sort((a, b) => string.CompareOrdinal(a.name, b.name)); break;
            case Sorting.Horizontal: list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x)); break;
            case Sorting.Vertical: list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y)); break;
            case Sorting.Custom: if (custom != null) list.Sort(custom); break;
        }
        return list;
    }

    /// <summary>Places the children in rows of `columns` (0: one row), each cell as wide as its
    /// column's widest child and as high as its row's highest, with padding around each.</summary>
    public void Reposition()
    {
        repositionNow = false;
        var list = GetChildList();
        int cols = columns > 0 ? columns : Mathf.Max(1, list.Count);
        int rows = list.Count == 0 ? 0 : (list.Count + cols - 1) / cols;
        var bounds = new Bounds[list.Count];
        var colW = new float[cols];
        var rowH = new float[rows];
        for (int i = 0; i < list.Count; i++)
        {
            var b = NGUIMath.CalculateRelativeWidgetBounds(list[i]);
            var s = list[i].localScale;
            b.SetMinMax(Vector3.Scale(b.min, s), Vector3.Scale(b.max, s));
            bounds[i] = b;
            colW[i % cols] = Mathf.Max(colW[i % cols], b.size.x);
            rowH[i / cols] = Mathf.Max(rowH[i / cols], b.size.y);
        }
        float totalW = 0f, totalH = 0f;
        foreach (var w in colW) totalW += w + padding.x * 2f;
        foreach (var h in rowH) totalH += h + padding.y * 2f;
        float y = 0f;
        for (int r = 0; r < rows; r++)
        {
            float x = 0f;
            for (int c = 0; c < cols && r * cols + c < list.Count; c++)
            {
                int i = r * cols + c;
                var b = bounds[i];
                var pos = list[i].localPosition;
                pos.x = x + padding.x - b.min.x;
                pos.y = direction == Direction.Down ? -(y + padding.y) - b.max.y : y + padding.y - b.min.y;
                list[i].localPosition = pos;
                x += colW[c] + padding.x * 2f;
            }
            y += rowH[r] + padding.y * 2f;
        }
        if (pivot != UIWidget.Pivot.TopLeft)
        {
            var po = NGUIMath.GetPivotOffset(pivot);
            float fx = Mathf.Lerp(0f, totalW, po.x);
            float fy = direction == Direction.Down ? Mathf.Lerp(-totalH, 0f, po.y) : Mathf.Lerp(0f, totalH, po.y);
            foreach (var t in list) t.localPosition -= new Vector3(fx, fy, 0f);
        }
        if (onReposition != null) onReposition();
    }
}

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    public OnInitializeItem onInitializeItem;

    bool Horizontal()
    {
        var sv = GetComponentInParent<UIScrollView>();
        return sv == null || sv.movement != UIScrollView.Movement.Vertical;
    }

    /// <summary>Orders the children along the scroll axis and lines them up one item size apart.</summary>
    public void SortBasedOnScrollMovement()
    {
        bool h = Horizontal();
        var list = new List<Transform>();
        foreach (Transform t in transform) if (t.gameObject.activeSelf) list.Add(t);
        if (h) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        for (int i = 0; i < list.Count; i++)
        {
            var p = list[i].localPosition;
            list[i].localPosition = h ? new Vector3(i * itemSize, p.y, p.z) : new Vector3(p.x, -i * itemSize, p.z);
            if (onInitializeItem != null) onInitializeItem(list[i].gameObject, i, i);
        }
    }

    /// <summary>Moves the items that have gone more than half the row's length from the view's centre to the other end.</summary>
    public void WrapContent()
    {
        var panel = GetComponentInParent<UIPanel>();
        if (panel == null) return;
        bool h = Horizontal();
        var c = panel.worldCorners;
        var center = transform.InverseTransformPoint((c[0] + c[2]) * 0.5f);
        var list = new List<Transform>();
        foreach (Transform t in transform) if (t.gameObject.activeSelf) list.Add(t);
        float extents = itemSize * list.Count * 0.5f;
        foreach (var t in list)
        {
            var p = t.localPosition;
            float d = h ? p.x - center.x : p.y - center.y;
            float shift = d < -extents ? extents * 2f : d > extents ? -extents * 2f : 0f;
            if (shift == 0f) continue;
            t.localPosition = h ? new Vector3(p.x + shift, p.y, p.z) : new Vector3(p.x, p.y + shift, p.z);
        }
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;
    public OnCenterCallback onCenter;

    GameObject mCenteredObject;

    void Start() { Recenter(); }

    /// <summary>Springs the scroll view so that the active child nearest the view's centre sits in it.</summary>
    public void Recenter()
    {
        var sv = GetComponentInParent<UIScrollView>();
        var panel = sv != null ? sv.panel : GetComponentInParent<UIPanel>();
        if (panel == null) return;
        var c = panel.worldCorners;
        var center = (c[0] + c[2]) * 0.5f;
        Transform closest = null;
        float best = float.MaxValue;
        foreach (Transform t in transform)
        {
            if (!t.gameObject.activeInHierarchy) continue;
            float d = (t.position - center).sqrMagnitude;
            if (d < best) { best = d; closest = t; }
        }
        CenterOn(closest, panel, sv);
    }

    public void CenterOn(Transform target)
    {
        var sv = GetComponentInParent<UIScrollView>();
        CenterOn(target, sv != null ? sv.panel : GetComponentInParent<UIPanel>(), sv);
    }

    void CenterOn(Transform target, UIPanel panel, UIScrollView sv)
    {
        mCenteredObject = target != null ? target.gameObject : null;
        if (target == null || panel == null) return;
        var pt = panel.transform;
        var c = panel.worldCorners;
        Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint((c[0] + c[2]) * 0.5f);
        if (sv != null && !sv.canMoveHorizontally) offset.x = 0f;
        if (sv != null && !sv.canMoveVertically) offset.y = 0f;
        offset.z = 0f;
        SpringPanel.Begin(panel.gameObject, pt.localPosition - offset, springStrength).onFinished = onFinished;
        if (onCenter != null) onCenter(mCenteredObject);
    }
}
