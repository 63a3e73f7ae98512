// Stand-in for NGUI's UICamera (NGUI plugin): the touch events and their global delegates. The
// console's touches come in through Tap (not NGUI's API): OnPress(true), OnPress(false) and OnClick
// go to the touched object as a finger's touch sends them.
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
    public static Vector2 lastTouchPosition = Vector2.zero;

    public float touchDragThreshold = 40f;
    public float touchClickThreshold = 40f;

    static readonly List<UICamera> list = new List<UICamera>();
    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }

    /// <summary>Sends a touch event to the object and its MonoBehaviours, as NGUI notifies.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>The console's touch (a stand-in API): presses and releases go as one finger's tap.
    /// An inactive object gets nothing, as nothing inactive can be touched.</summary>
    public static void Tap(GameObject go)
    {
        if (go == null || !go.activeInHierarchy) return;
        var cam = list.Count > 0 ? list[0] : null;
        var touch = new MouseOrTouch { current = go, pressed = go, pressTime = RealTime.time, clickTime = RealTime.time };
        current = cam;
        currentTouch = touch;
        currentTouchID = 0;
        hoveredObject = go;
        try
        {
            if (onPress != null) onPress(go, true);
            Notify(go, "OnPress", true);
            selectedObject = go;
            if (onPress != null) onPress(go, false);
            Notify(go, "OnPress", false);
            if (onClick != null) onClick(go);
            Notify(go, "OnClick", null);
        }
        finally
        {
            currentTouch = null;
            currentTouchID = -100;
            current = null;
        }
    }
}
