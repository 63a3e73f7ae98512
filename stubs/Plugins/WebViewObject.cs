// Stand-in for the web view plugin (WebViewObject): no browser; it keeps the URL it is asked to
// load and its visibility, and reports the page loaded on the next frame.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public enum eResult { NONE, ING, SUCCESS }

    /// <summary>Called by the page's scripts; no page runs scripts here.</summary>
    Action<string> callback;
    eResult result = eResult.NONE;
    public string url { get; private set; }
    public bool visibility { get; private set; }

    public void Init(Action<string> cb) { callback = cb; }
    public void SetVisibility(bool v) { visibility = v; }
    public void SetMargins(int left, int top, int right, int bottom) { }
    public void LoadURL(string u) { url = u; result = eResult.ING; }
    public eResult GetResult() { return result; }

    void Update() { if (result == eResult.ING) result = eResult.SUCCESS; }
    /// <summary>Closes the native view; the game also sends it as a message.</summary>
    void OnDestroy() { visibility = false; }
}
