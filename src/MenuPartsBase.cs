/*
 * Base class for menu parts. InitializeParts calls the overridable Initialize, sets up click
 * handling on this object's buttons, then waits frame by frame until input is enabled. A separate
 * flag records whether a gacha skips the scene transition.
 */
using UnityEngine;
using System.Collections;

public class MenuPartsBase : MonoBehaviour
{
  protected bool isInit_                = false;
  protected bool isTransitionThrough_   = false;

  // 初期化.
  public virtual void Initialize()
  {

  }

  // 有効化一発目に初期化用処理を行う、必要なものは
  // 継承して作成する.
  public virtual IEnumerator InitializeParts(Hashtable args)
  {
    Initialize();

    Utility.setupButton(this.gameObject, true, eButtonTrigger.Click, this);

    // 入力が有効になるまで待つ.
    while (!Input.enable)
    {
      // Yielding 0 resumes the coroutine on the next frame.
      yield return 0;
    }
  }

  // 解放処理、必要なものは継承して作成すると良い.
  public virtual void FinalizeParts()
  {

  }

  // 遷移を挟まないガチャ用
  public void SetTransitionThrough(bool flg)
  {
    isTransitionThrough_ = flg;
  }

  // 遷移を挟まないガチャ用
  public bool GetTransitionThrough()
  {
    return isTransitionThrough_;
  }
}
