// Stand-in for NGUI's value controls (NGUI plugin): UIProgressBar, UISlider and UIScrollBar keep a
// 0..1 value and tell onChange; UIInput keeps its text, validated, and shows it on its label.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public delegate void OnDragFinished();

    public static UIProgressBar current;

    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;
    public Transform thumb;
    public int numberOfSteps;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public OnDragFinished onDragFinished;

    [SerializeField] protected float mValue = 1f;

    public float value
    {
        get { return numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue; }
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            if (before == this.value) return;
            ForceUpdate();
            if (current != null) return;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = null; }
        }
    }

    /// <summary>The alpha of the bar's widgets.</summary>
    public float alpha
    {
        get
        {
            if (foregroundWidget != null) return foregroundWidget.alpha;
            return backgroundWidget != null ? backgroundWidget.alpha : 1f;
        }
        set
        {
            if (foregroundWidget != null) foregroundWidget.alpha = value;
            if (backgroundWidget != null) backgroundWidget.alpha = value;
            if (thumb != null)
            {
                var w = thumb.GetComponent<UIWidget>();
                if (w != null) w.alpha = value;
            }
        }
    }

    /// <summary>A filled foreground sprite shows the value as its fill.</summary>
    public virtual void ForceUpdate()
    {
        var s = foregroundWidget as UIBasicSprite;
        if (s != null && s.type == UIBasicSprite.Type.Filled) s.fillAmount = value;
    }
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UISlider
{
    [SerializeField] float mSize = 1f;
    public OnDragFinished onDragging;
    public float barSize { get { return mSize; } set { mSize = Mathf.Clamp01(value); } }
}

public class UIInput : MonoBehaviour
{
    public enum KeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
    public enum Validation { None, Integer, Float, Alphanumeric, Username, Name, InheritSerialCode }

    public static UIInput current;

    public UILabel label;
    public KeyboardType keyboardType = KeyboardType.Default;
    public Validation validation = Validation.None;
    public int characterLimit;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected string mValue = "";

    /// <summary>The text, validated and cut to the limit; the label shows it.</summary>
    public string value
    {
        get { return mValue; }
        set
        {
            string v = Validate(value ?? "");
            if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
            if (v == mValue) return;
            mValue = v;
            if (label != null) label.text = v;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = null; }
        }
    }

    public string Validate(string text)
    {
        if (validation == Validation.None) return text;
        var sb = new StringBuilder();
        foreach (char c in text)
        {
            bool ok;
            switch (validation)
            {
                case Validation.Integer: ok = char.IsDigit(c) || (c == '-' && sb.Length == 0); break;
                case Validation.Float: ok = char.IsDigit(c) || (c == '-' && sb.Length == 0) || (c == '.' && !sb.ToString().Contains(".")); break;
                case Validation.Username: ok = (c >= 'a' && c <= 'z') || char.IsDigit(c) || c == '_'; break;
                case Validation.Name: ok = char.IsLetter(c) || c == ' ' || c == '\''; break;
                default: ok = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || char.IsDigit(c); break;
            }
            if (validation == Validation.Username && c >= 'A' && c <= 'Z') { sb.Append(char.ToLowerInvariant(c)); continue; }
            if (ok) sb.Append(c);
        }
        return sb.ToString();
    }
}
