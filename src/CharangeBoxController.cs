/*
 * Hides a child object named "box" and pauses its tweens and animator in Start. PlayAppear then
 * shows the box and plays the tweens, and PlayAnimation enables the animator and fires its "Bonus"
 * trigger. Both rely on fields that Start sets.
 */
using UnityEngine;

public class CharangeBoxController : MonoBehaviour
{
  Animator _anim;
  GameObject _child;
  UITweener[] _tweens;

  // Use this for initialization
  void Start()
  {
    _anim = GetComponentInChildren<Animator>();
    _anim.enabled = false;
    _tweens = NGUITweenUtility.GetTweeners(this.gameObject, string.Empty);
    NGUITweenUtility.Pause(_tweens, string.Empty);
    _child = transform.FindChild("box").gameObject;


    _child.SetActive(false);
  }

  public void PlayAppear()
  {
    _child.SetActive(true);
    NGUITweenUtility.Play(_tweens, string.Empty);
  }

  public void PlayAnimation()
  {
    _anim.enabled = true;
    _anim.SetTrigger("Bonus");
  }
}
