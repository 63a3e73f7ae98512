/*
 * Drives one pooled number popup. Initialize caches the widget, label and tweens and colors the
 * label from the PopUpCountColor table. Each coroutine activates the object at its start and
 * deactivates it once its tweens stop, and that active flag marks the popup busy or free.
 * PopUpPlay shows a fixed value with the "crane" tween group. PlayEnemy counts from one value to
 * another, using tween groups chosen by the direction of change and a random offset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopUpCount : MonoBehaviour
{
  private PopUpCountColor popUpCountComponent_;  
  private Transform _transform;
  private UIWidget _widget;
  private PopUpCountColor.eColor _color_id;
  private UILabel popupLabel_;
  private UITweener[] _tweens;
  private TweenPosition _horizontal_enemy_move_up_down;
  private TweenPosition _horizontal_enemy_move_same;

  public void Initialize(PopUpCountColor.eColor id)
  {
    _transform = transform;
    _color_id  = id;


    _widget   = _transform.FindChild("transform").GetComponent<UIWidget>();
    _tweens = NGUITweenUtility.GetTweeners(gameObject, string.Empty);
    NGUITweenUtility.Pause(_tweens, string.Empty);
    popupLabel_ = GetComponentInChildren<UILabel>();
    popUpCountComponent_ = popupLabel_.GetComponent<PopUpCountColor>();

    // The enum value indexes popUpColors_, so the array on the label needs an entry for every
    // color used.
    popupLabel_.color = popUpCountComponent_.popUpColors_[(int)_color_id];

    _transform.localScale = Vector3.one;
    // Array.Find returns the first tweener of that group name. The cast expects a TweenPosition,
    // whose to.x PlayEnemy rewrites on each play.
    _horizontal_enemy_move_up_down = (TweenPosition)System.Array.Find(_tweens, tween => tween.tweenGroupName == "up_down_h");
    _horizontal_enemy_move_same = (TweenPosition)System.Array.Find(_tweens, tween => tween.tweenGroupName == "same_h");

  


  }

  public IEnumerator PopUpPlay(Vector3 nguiPos, int drawNumber, bool dispSign, int tweenGroup = 0, float delay = 0.0f)
  {
    gameObject.SetActive(true);
    // The label stays hidden during the delay while the object is already active, so the
    // controller's pool treats the popup as busy.
    popupLabel_.enabled = false;
    if(delay > 0)
    {
      yield return new WaitForSeconds(delay);
    }
    popupLabel_.enabled = true;
    _widget.alpha = 1.0f;
    string disp = string.Empty;
    if(dispSign == true)
    {
      if(drawNumber == 0)
      {
        disp = string.Empty;
      } else if(drawNumber < 0)
      {
        disp = "-";
      }else if(drawNumber > 0)
      {
        disp = "+";
      }
    }
    // With dispSign set, -12 shows "-12" and 12 shows "+12". Without it both show "12", and 0
    // shows "0" either way.
    disp = disp + Mathf.Abs(drawNumber);

    popupLabel_.text = disp;
    _transform.localPosition = nguiPos;
    NGUITweenUtility.Play(_tweens, "crane");

    while (NGUITweenUtility.IsPlaying(_tweens, "crane"))
    {
      yield return 0;
    }
    gameObject.SetActive(false);
  }

  public IEnumerator PlayEnemy(int num_before, int num_after, Vector3 nguiPos, bool dispSign, Vector2 rndRange, float delay = 0.0f)
  {
    gameObject.SetActive(true);
    popupLabel_.enabled = false;

    if(delay > 0)
      {
      yield return new WaitForSeconds(delay);
    }
    popupLabel_.enabled = true;
    popupLabel_.alpha = 1.0f;
    string disp = string.Empty;
    if (dispSign == true)
    {
      if (num_before == 0)
      {
        disp = string.Empty;
      }
      else if (num_before < 0)
      {
        disp = "-";
      }
      else if (num_before > 0)
      {
        disp = "+";
      }
    }
    float rand_x = Random.Range(-rndRange.x, rndRange.x);
    float rand_y = Random.Range(-rndRange.y, rndRange.y);
    popupLabel_.text = disp + Mathf.Abs(num_before);
    _transform.localPosition = nguiPos + new Vector3(rand_x, rand_y, 0.0f);
    NGUITweenUtility.Play(_tweens, "enemy");
    // Equal values use the "same" groups, a rising value uses "up" and a falling value uses
    // "down".
    if(num_before == num_after)
    {
      NGUITweenUtility.Play(_tweens, "same_h");
      // The horizontal tween is aimed back across the start point. With rndRange.x 20 and rand_x 8
      // this gives to.x = -8 - 10 = -18.
      _horizontal_enemy_move_same.to.x = -rand_x - Mathf.Sign(rand_x) * 0.5f * rndRange.x;
      NGUITweenUtility.Play(_tweens, "same");
    } else if(num_before < num_after)
    {
      NGUITweenUtility.Play(_tweens, "up_down_h");
      _horizontal_enemy_move_up_down.to.x = -rand_x - Mathf.Sign(rand_x) * 0.3f * rndRange.x;
      NGUITweenUtility.Play(_tweens, "up");
    } else
    {
      NGUITweenUtility.Play(_tweens, "up_down_h");
      _horizontal_enemy_move_up_down.to.x = -rand_x - Mathf.Sign(rand_x) * 0.3f * rndRange.x;
      NGUITweenUtility.Play(_tweens, "down");
    }
    yield return new WaitForSeconds(0.5f);

    float lerpTime = 0.3f;
    while(lerpTime > 0)
    {
      if (num_before != num_after)
      {
        // lerpTime runs down from 0.3, so the text moves from num_before toward num_after. From
        // 100 to 40 at lerpTime 0.15 it shows 70.
        popupLabel_.text = disp + Mathf.Abs((int)Mathf.Lerp(num_after, num_before, lerpTime / 0.3f));
      }
      yield return 0;
      lerpTime -= Time.deltaTime;
    }

    // The final text shows num_after without Abs. It keeps the sign prefix taken from num_before.
    popupLabel_.text = disp + num_after;

    while (NGUITweenUtility.IsPlaying(_tweens, string.Empty))
    {
      yield return 0;
    }

    gameObject.SetActive(false);
  }

  public void PopupEnd()
  {

  }

}
