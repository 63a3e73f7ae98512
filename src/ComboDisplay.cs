/*
 * Shows a combo number with one of four message sprites. Initialize caches the labels and each
 * sprite's tweens and pauses them. DispCombo places the display and starts a one-second showing,
 * and Update fades the labels out near its end. IsAvailable turns true only when the showing time
 * is over and no message tween is still playing.
 */
using UnityEngine;

public class ComboDisplay : MonoBehaviour
{

  private UITweener[] _numTweens;
  private UILabel     _comboLabel;
  private UILabel     _numLabel;

  private float _dispTime;

  private const float DISP_TIME = 0.8f;
  private const float DISAPPEAE_TIME = 0.2f;
  private const string MESSAGES = "ev_sprite";

  /// <summary>
  /// There are four message tiers, found as children named MESSAGES plus a two-digit index from 01
  /// to 04.
  /// </summary>
  private UISprite[] _messageSprite = new UISprite[4];
  private UITweener[][]  _messages = new UITweener[4][];

  public Transform _transform { get; private set; }
  public bool      IsAvailable{ get; private set;}

  public void Initialize(Transform parent)
  {
    _transform = transform;

    Utility.setParent(gameObject, parent);
    var node = _transform.FindChild("transform");

    _comboLabel  = node.FindChild("combo_label").GetComponent<UILabel>();
    _numTweens   = NGUITweenUtility.GetTweeners(node.FindChild("number_label"), string.Empty);
    _numLabel    = node.FindChild("number_label").GetComponent<UILabel>();
    for(int i = 0; i < _messages.Length; ++i)
    {
      _messageSprite[i] = node.FindChild(MESSAGES + (i + 1).ToString("00")).GetComponent<UISprite>();
      _messages[i] = NGUITweenUtility.GetTweeners(_messageSprite[i].gameObject, string.Empty);
      _messageSprite[i].enabled = false;
      NGUITweenUtility.Pause(_messages[i], string.Empty);
    }
    NGUITweenUtility.Pause(_numTweens, string.Empty);

  }

  public void DispCombo(int num, float localX)
  {
    var pos    = _transform.localPosition;
    pos.x      = localX;
    _transform.localPosition = pos;

    _numLabel.text = num.ToString();
    // Counts below two only change the number text; nothing is enabled or timed.
    if (num >= 2)
    {
      for(int i= 0; i < _messages.Length; ++i)
      {
        _messageSprite[i].enabled = false;
      }

      // Combo 2 picks tier 0 and combo 5 picks tier 3. A higher combo, say 7, clamps to tier 3 and
      // enables its sprite, but the check below skips its tween because 7 - 2 is 5.
      int idx = Mathf.Clamp(num - 2, 0, 3);
      _messageSprite[idx].enabled = true;
      NGUITweenUtility.Play(_numTweens, string.Empty);
      if(num - 2 <= 3)
      {
        NGUITweenUtility.Play(_messages[idx], string.Empty);
      }
      _dispTime = 1.0f;
    }
  }

  void Update()
  {
    if(_dispTime > 0)
    {
      IsAvailable = false;
      _dispTime -= Time.deltaTime;
      // Alpha stays 1 while more than DISAPPEAE_TIME remains, then falls to 0 along a quarter
      // sine. With 0.1 s left it is sin(π/4), about 0.71.
      float x = Mathf.Sin(0.5f * Mathf.PI * Mathf.Clamp(_dispTime, 0.0f, DISAPPEAE_TIME) / DISAPPEAE_TIME);
      Color col = _comboLabel.color;
      col.a     = x;
      _comboLabel.color = col;

      Color colNum = _numLabel.color;
      colNum.a     = x;
      _numLabel.color = colNum;
    }
    else
    {
      bool isElapsed = true;
      for(int i = 0; i < _messages.Length; ++i)
      {
        if (!NGUITweenUtility.IsPlaying(_messages[i], string.Empty))
        {
          _messageSprite[i].enabled = false;
        }
        else
        {
          isElapsed = false;
        }
      }

      // IsAvailable is never set back to true while a message tween still runs. It turns false
      // again on the next showing.
      if(isElapsed)
      {
        IsAvailable = isElapsed;
      }
    }
  }
}
