// Stand-in for NGUI's buttons and triggers (NGUI plugin): UIButtonColor, UIButton, UIButtonScale,
// UIToggle, UIEventTrigger and UIPlayTween answer the touch events that UICamera sends.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }

    public GameObject tweenTarget { get; set; }
    public Color hover = new Color(0.88f, 0.78f, 0.59f, 1f);
    public Color pressed = new Color(0.72f, 0.64f, 0.48f, 1f);
    public Color disabledColor = Color.grey;
    public float duration = 0.2f;

    protected State mState = State.Normal;
    protected bool mInitDone;
    protected Color mDefaultColor = Color.white;
    protected UIWidget mWidget;

    public State state { get { return mState; } set { SetState(value, false); } }
    public Color defaultColor { get { Init(); return mDefaultColor; } set { Init(); mDefaultColor = value; } }
    public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

    protected void Init()
    {
        if (mInitDone) return;
        mInitDone = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        mWidget = tweenTarget.GetComponent<UIWidget>();
        if (mWidget != null) mDefaultColor = mWidget.color;
        OnInit();
    }
    protected virtual void OnInit() { }

    protected virtual void OnEnable() { Init(); SetState(isEnabled ? State.Normal : State.Disabled, true); }
    protected virtual void OnPress(bool isPressed)
    {
        if (!isEnabled) return;
        SetState(isPressed ? State.Pressed : State.Normal, false);
    }

    /// <summary>Takes the state's color at once (nothing is drawn, so there is no fade to see).</summary>
    public virtual void SetState(State state, bool instant)
    {
        Init();
        mState = state;
        if (mWidget == null) return;
        switch (state)
        {
            case State.Hover: mWidget.color = hover; break;
            case State.Pressed: mWidget.color = pressed; break;
            case State.Disabled: mWidget.color = disabledColor; break;
            default: mWidget.color = mDefaultColor; break;
        }
    }
}

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public string hoverSprite = "";
    public string pressedSprite = "";
    public string disabledSprite = "";
    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] string mNormalSprite = "";
    bool mEnabled = true;
    UISprite mSprite;

    /// <summary>A disabled button shows its disabled state and sends no clicks.</summary>
    public override bool isEnabled
    {
        get { return enabled && mEnabled; }
        set
        {
            mEnabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    public string normalSprite
    {
        get { Init(); return mNormalSprite; }
        set
        {
            Init();
            mNormalSprite = value;
            if (mState == State.Normal && mSprite != null && !string.IsNullOrEmpty(value)) mSprite.spriteName = value;
        }
    }

    protected override void OnInit()
    {
        mSprite = tweenTarget.GetComponent<UISprite>();
        if (mSprite != null && string.IsNullOrEmpty(mNormalSprite)) mNormalSprite = mSprite.spriteName;
    }

    void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = null; }
    }

    public override void SetState(State state, bool instant)
    {
        base.SetState(state, instant);
        if (mSprite == null) return;
        string name = state == State.Hover ? hoverSprite : state == State.Pressed ? pressedSprite : state == State.Disabled ? disabledSprite : mNormalSprite;
        if (string.IsNullOrEmpty(name)) name = mNormalSprite;
        if (!string.IsNullOrEmpty(name)) mSprite.spriteName = name;
    }
}

public class UIButtonScale : MonoBehaviour
{
    public Transform tweenTarget { get; set; }
    public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
    public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
    public float duration = 0.2f;

    Vector3 mScale;
    bool mStarted;

    void Start()
    {
        if (mStarted) return;
        mStarted = true;
        if (tweenTarget == null) tweenTarget = transform;
        mScale = tweenTarget.localScale;
    }
    void OnDisable()
    {
        if (mStarted && tweenTarget != null)
        {
            var tc = tweenTarget.GetComponent<TweenScale>();
            if (tc != null) { tc.value = mScale; tc.enabled = false; }
        }
    }
    void OnPress(bool isPressed)
    {
        if (!enabled) return;
        Start();
        TweenScale.Begin(tweenTarget.gameObject, duration, isPressed ? Vector3.Scale(mScale, pressed) : mScale).method = UITweener.Method.EaseInOut;
    }
}

public class UIToggle : MonoBehaviour
{
    public static List<UIToggle> list = new List<UIToggle>();
    public static UIToggle current;

    public int group;
    public UIWidget activeSprite { get; set; }
    public bool startsActive;
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    bool mIsActive = true;
    bool mStarted;

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set { if (!mStarted) startsActive = value; else Set(value); }
    }

    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }

    /// <summary>Takes the starting state, telling onChange as a change.</summary>
    void Start()
    {
        if (mStarted) return;
        mIsActive = !startsActive;
        mStarted = true;
        Set(startsActive);
    }

    void OnClick()
    {
        if (!enabled) return;
        if (group != 0 && mIsActive && !optionCanBeNone) return;
        value = !value;
    }

    void Set(bool state)
    {
        if (mIsActive == state) return;
        if (state && group != 0)
            foreach (var t in list.ToArray())
                if (t != this && t != null && t.group == group && t.mIsActive) t.Set(false);
        mIsActive = state;
        if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
        if (current != null) return;   // a change made by an onChange handler notifies no one
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = null; }
    }
}

public class UIEventTrigger : MonoBehaviour
{
    public static UIEventTrigger current;

    public List<EventDelegate> onHoverOver = new List<EventDelegate>();
    public List<EventDelegate> onHoverOut = new List<EventDelegate>();
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onSelect = new List<EventDelegate>();
    public List<EventDelegate> onDeselect = new List<EventDelegate>();
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public List<EventDelegate> onDoubleClick = new List<EventDelegate>();
    public List<EventDelegate> onDragOver = new List<EventDelegate>();
    public List<EventDelegate> onDragOut = new List<EventDelegate>();

    void Run(List<EventDelegate> list)
    {
        if (current != null || !enabled) return;
        current = this;
        try { EventDelegate.Execute(list); }
        finally { current = null; }
    }
    void OnHover(bool isOver) { Run(isOver ? onHoverOver : onHoverOut); }
    void OnPress(bool pressed) { Run(pressed ? onPress : onRelease); }
    void OnSelect(bool selected) { Run(selected ? onSelect : onDeselect); }
    void OnClick() { Run(onClick); }
    void OnDoubleClick() { Run(onDoubleClick); }
    void OnDragOver(GameObject go) { Run(onDragOver); }
    void OnDragOut(GameObject go) { Run(onDragOut); }
}

public class UIPlayTween : MonoBehaviour
{
    public static UIPlayTween current;

    public GameObject tweenTarget { get; set; }
    public int tweenGroup;
    // AnimationOrTween's Direction, EnableCondition and DisableCondition are the game's (src/), out
    // of this library's reach: their values are kept as ints.
    public int playDirection = 1;
    public bool resetOnPlay;
    public bool resetIfDisabled;
    public int ifDisabledOnPlay;
    public int disableWhenFinished;
    public bool includeChildren;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    int mActive;
    int mLast;

    void OnClick() { if (enabled) Play(true); }

    /// <summary>Plays the target's tweens of the group, forward or the other way; onFinished when all are done.</summary>
    public void Play(bool forward)
    {
        var go = tweenTarget != null ? tweenTarget : gameObject;
        if (!go.activeInHierarchy)
        {
            if (ifDisabledOnPlay != 1) return;
            go.SetActive(true);
        }
        int dir = forward ? playDirection : -playDirection;
        mLast = dir;
        mActive = 0;
        var tweens = includeChildren ? go.GetComponentsInChildren<UITweener>(true) : go.GetComponents<UITweener>();
        foreach (var tw in tweens)
        {
            if (tw.tweenGroup != tweenGroup) continue;
            if (resetIfDisabled && !tw.enabled) tw.ResetToBeginning();
            if (dir == 0) tw.Toggle();
            else
            {
                if (resetOnPlay) tw.ResetToBeginning();
                tw.Play(dir > 0);
            }
            mActive++;
            EventDelegate.Add(tw.onFinished, OnTweenFinished, true);
        }
    }

    void OnTweenFinished()
    {
        if (--mActive > 0) return;
        if (disableWhenFinished != 0 && disableWhenFinished == mLast)
            (tweenTarget != null ? tweenTarget : gameObject).SetActive(false);
        current = this;
        try { EventDelegate.Execute(onFinished); }
        finally { current = null; }
    }
}
