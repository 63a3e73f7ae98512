// Stand-in for NGUI's UICamera (NGUI plugin): the touch events and their global delegates. The
// console's touches come in through Press and Drag (not NGUI's API): OnPress(true), OnPress(false)
// and OnClick, or OnDrag, go to the touched object as a finger's touch sends them.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public class MouseOrTouch
    {
        public Vector2 pos, lastPos, delta, totalDelta;
        public GameObject current, pressed, dragged;
        public float pressTime, clickTime;
        public bool dragStarted;
    }

    public static VoidDelegate onClick;
    public static BoolDelegate onPress;
    public static VectorDelegate onDrag;

    public static UICamera current;
    public static MouseOrTouch currentTouch;
    public static int currentTouchID = -100;
    public static GameObject hoveredObject;
    public static GameObject selectedObject;

    public float touchDragThreshold = 40f;

    static readonly List<UICamera> list = new List<UICamera>();
    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }

    /// <summary>Sends a touch event to the object and its MonoBehaviours, as NGUI notifies.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Whether touches reach the game; the start points it at the game's own input switch.</summary>
    public static System.Func<bool> inputEnabled = () => true;

    /// <summary>The console's swipe (a stand-in API): one drag of the touch by delta (onDrag, then
    /// OnDrag to the object), as a finger moved across the screen sends it.</summary>
    public static void Drag(GameObject go, Vector2 delta)
    {
        if (go == null || !go.activeInHierarchy || !inputEnabled()) return;
        Touch(new MouseOrTouch { current = go, pressed = go, dragged = go, delta = delta, totalDelta = delta, dragStarted = true, pressTime = RealTime.time }, () =>
        {
            if (onDrag != null) onDrag(go, delta);
            Notify(go, "OnDrag", delta);
        });
    }

    /// <summary>The console's touch (a stand-in API), one half of a tap: OnPress(true), or OnPress(false)
    /// then OnClick. An inactive object, or one whose collider is off, gets nothing.</summary>
    public static void Press(GameObject go, bool pressed)
    {
        if (go == null || !go.activeInHierarchy || !inputEnabled()) return;
        var col = go.GetComponent<Collider>();
        if (col != null && !col.enabled) return;
        hoveredObject = go;
        Touch(new MouseOrTouch { current = go, pressed = go, pressTime = RealTime.time, clickTime = RealTime.time }, () =>
        {
            if (onPress != null) onPress(go, pressed);
            Notify(go, "OnPress", pressed);
            if (pressed) { selectedObject = go; return; }
            if (onClick != null) onClick(go);
            Notify(go, "OnClick", null);
        });
    }

    /// <summary>Sends a touch's events with current, currentTouch and currentTouchID set for it.</summary>
    static void Touch(MouseOrTouch touch, System.Action send)
    {
        current = list.Count > 0 ? list[0] : null;
        currentTouch = touch;
        currentTouchID = 0;
        try { send(); }
        finally
        {
            currentTouch = null;
            currentTouchID = -100;
            current = null;
        }
    }
}
