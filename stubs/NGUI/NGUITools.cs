// Stand-in for NGUI's NGUITools, NGUIMath and RealTime (NGUI plugin): adding children, finding
// parents, widget bounds and the spring maths that scrolling and springs use.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent) { return AddChild(parent, (GameObject)null); }
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject();
        if (prefab != null) go.name = prefab.name;
        if (parent != null)
        {
            var t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static T FindInParents<T>(GameObject go) where T : Component { return go == null ? null : go.GetComponentInParent<T>(); }
    public static T FindInParents<T>(Transform t) where T : Component { return t == null ? null : t.gameObject.GetComponentInParent<T>(); }

    public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }

    public static GameObject GetRoot(GameObject go) { return go == null ? null : go.transform.root.gameObject; }

    public static string GetHierarchy(GameObject go)
    {
        if (go == null) return "";
        string path = go.name;
        for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "\\" + path;
        return path;
    }
}

public static class NGUIMath
{
    /// <summary>
    /// Blends by 1 - e^(-strength * deltaTime) with no limit on deltaTime, unlike NGUI, which caps
    /// deltaTime at one second and accumulates the blend in one-millisecond steps.
    /// </summary>
    public static float SpringLerp(float from, float to, float strength, float deltaTime)
    {
        return Mathf.Lerp(from, to, 1f - Mathf.Exp(-strength * deltaTime));
    }
    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
    {
        return Vector3.Lerp(from, to, 1f - Mathf.Exp(-strength * deltaTime));
    }

    /// <summary>Moves by part of the momentum, which decays by the strength; returns the move.</summary>
    public static Vector2 SpringDampen(ref Vector2 velocity, float strength, float deltaTime)
    {
        float keep = Mathf.Exp(-strength * deltaTime);
        Vector2 moved = velocity * (1f - keep);
        velocity *= keep;
        if (velocity.sqrMagnitude < 1e-6f) velocity = Vector2.zero;
        return moved;
    }
    public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
    {
        Vector2 v = velocity;
        Vector2 moved = SpringDampen(ref v, strength, deltaTime);
        velocity = new Vector3(v.x, v.y, velocity.z);
        return moved;
    }

    /// <summary>The offset that brings the rect (min, max) inside the area, or over it when it is larger.</summary>
    public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
    {
        return new Vector2(Constrain(minRect.x, maxRect.x, minArea.x, maxArea.x), Constrain(minRect.y, maxRect.y, minArea.y, maxArea.y));
    }
    static float Constrain(float min, float max, float areaMin, float areaMax)
    {
        if (max - min > areaMax - areaMin)
        {
            if (min > areaMin) return areaMin - min;
            if (max < areaMax) return areaMax - max;
        }
        else
        {
            if (min < areaMin) return areaMin - min;
            if (max > areaMax) return areaMax - max;
        }
        return 0f;
    }

    /// <summary>0..1 of the pivot along each axis: left/bottom 0, right/top 1.</summary>
    public static Vector2 GetPivotOffset(UIWidget.Pivot pivot)
    {
        int i = (int)pivot;
        return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
    }

    static Bounds Gather(Transform relativeTo, IEnumerable<UIWidget> widgets)
    {
        bool any = false;
        var b = new Bounds(Vector3.zero, Vector3.zero);
        foreach (var w in widgets)
        {
            if (w == null || !w.enabled || !w.gameObject.activeInHierarchy) continue;
            foreach (var c in w.worldCorners)
            {
                var p = relativeTo != null ? relativeTo.InverseTransformPoint(c) : c;
                if (!any) { b = new Bounds(p, Vector3.zero); any = true; } else b.Encapsulate(p);
            }
        }
        return b;
    }
    public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return CalculateRelativeWidgetBounds(trans, trans); }
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        return Gather(relativeTo, content.GetComponentsInChildren<UIWidget>());
    }
    public static Bounds CalculateRelativeWidgetBounds2(Transform trans) { return CalculateRelativeWidgetBounds(trans, trans); }
    public static Bounds CalculateRelativeWidgetBoundsWidget(Transform relativeTo, UIWidget[] widgets)
    {
        return widgets == null ? CalculateRelativeWidgetBounds(relativeTo) : Gather(relativeTo, widgets);
    }
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans) { return Gather(null, trans.GetComponentsInChildren<UIWidget>()); }
    public static Bounds CalculateAbsoluteWidgetBoundsWidget(UIWidget[] widgets) { return Gather(null, widgets ?? new UIWidget[0]); }
}

public static class RealTime
{
    public static float time { get { return Time.unscaledTime; } }
    public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
