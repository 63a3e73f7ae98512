/*
 * Pools number popups per color and runs their coroutines. Initialize finds the battle camera, the
 * 2D camera and the UI root by object name, then creates one popup for each color from a prefab.
 * Later requests reuse an inactive popup of that color or clone the first one. The cameras and
 * root live in static fields so the static world-to-NGUI conversion can check them, and OnDestroy
 * clears them.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopUpCountController : MonoBehaviour
{
  private Transform transform_;
  private Dictionary<PopUpCountColor.eColor, List<PopUpCount>> popupDictionary_ = new Dictionary<PopUpCountColor.eColor, List<PopUpCount>>();
  private string popupPrefabPath_ = "Prefabs/GUI/Battle/PopUp_count";
  private static Camera  ngui2DCamera;
  private static Camera battleCamera = null;
  private static NGUIUtilScalableUIRoot uiRootScript_;

	public void Initialize(GameObject uiMain)
  {
    transform_ = transform;
    Utility.setParent(gameObject, uiMain.transform);
    battleCamera = GameObject.Find("Battle_Camera").GetComponent<Camera>();
    ngui2DCamera = GameObject.Find("Camera").GetComponent<Camera>();
    uiRootScript_ = GameObject.Find("UI Root").gameObject.GetComponent<NGUIUtilScalableUIRoot>();
    CreatePopUp(PopUpCountColor.eColor.PopUpColor_ElementFire);
    CreatePopUp(PopUpCountColor.eColor.PopUpColor_ElementWood);
    CreatePopUp(PopUpCountColor.eColor.PopUpColor_ElementWater);
    CreatePopUp(PopUpCountColor.eColor.PopUpColor_ElementLight);
    CreatePopUp(PopUpCountColor.eColor.PopUpColor_ElementDark);
    CreatePopUp(PopUpCountColor.eColor.PopUpColor_DamageCrane);
    CreatePopUp(PopUpCountColor.eColor.PopUpColor_Heal);

  }

  public void CreatePopUp(PopUpCountColor.eColor id)
  {
    // The first popup of a color comes from the prefab. Any later call clones that first instance
    // through DuplicatePopUp and initializes the clone.
    if(!popupDictionary_.ContainsKey(id))
    {
      GameObject obj = Instantiate(Resources.Load(popupPrefabPath_)) as GameObject;
      obj.transform.parent = transform_;
      PopUpCount eft = obj.GetComponent<PopUpCount>();
      eft.Initialize(id);

      obj.SetActive(false);
      List<PopUpCount> templist = new List<PopUpCount>();
      templist.Add(eft);
      popupDictionary_[id] = templist;
    } else
    {
      PopUpCount eft = DuplicatePopUp(id);
      eft.Initialize(id);
      eft.gameObject.SetActive(false);
    }
  }

  private PopUpCount DuplicatePopUp(PopUpCountColor.eColor id)
  {
    // Instantiate copies the first pooled instance as it currently is, so callers run Initialize
    // on the clone afterwards.
    GameObject obj = Instantiate(popupDictionary_[id][0].gameObject) as GameObject;
    obj.transform.parent = transform_;
    PopUpCount eft = obj.GetComponent<PopUpCount>();
    popupDictionary_[id].Add(eft);
    return eft;
  }

  public PopUpCount popUpPlay(PopUpCountColor.eColor id, Vector3 nguiPos, Vector2 randomRange, int drawNumber = 0, bool dispSign = false, float delay = 0.0f)
  {
    // A color never created through CreatePopUp yields null instead of a popup.
    if(!popupDictionary_.ContainsKey(id))
    {
      return null;
    }

    PopUpCount popupCount = null;
    foreach(PopUpCount obj in popupDictionary_[id])
    {
      if(obj.gameObject.activeSelf == true)
      {
        continue;
      }
      popupCount = obj;
      break;
    }
    // Every popup of this color is active, so the pool grows by one. Nothing here removes entries.
    if(popupCount == null)
    {
      popupCount = DuplicatePopUp(id);
      popupCount.Initialize(id);
    }

    // Each axis gets a uniform offset within ±randomRange; for example, a range of (10, 5) moves
    // the point up to 10 sideways and 5 vertically.
    nguiPos = new UnityEngine.Vector3(nguiPos.x + UnityEngine.Random.Range(-randomRange.x, randomRange.x), nguiPos.y + UnityEngine.Random.Range(-randomRange.y, randomRange.y), nguiPos.z);
    // The coroutine runs on this controller rather than on the popup, so it stops if this object
    // is disabled or destroyed.
    StartCoroutine(popupCount.PopUpPlay(nguiPos, drawNumber, dispSign, 0, delay));

    return popupCount;
  }

  public PopUpCount PlayEnemy(PopUpCountColor.eColor id , UnityEngine.Vector3 nguiPos, UnityEngine.Vector2 randomRange, int num_before, int num_after, bool dispSign = false, float delay = 0.0f)
  {
    if (!popupDictionary_.ContainsKey(id))
    {
      return null;
    }

    PopUpCount popupCount = null;
    foreach (PopUpCount obj in popupDictionary_[id])
    {
      if (obj.gameObject.activeSelf == true)
      {
        continue;
      }
      popupCount = obj;
      break;
    }
    if (popupCount == null)
    {
      popupCount = DuplicatePopUp(id);
      popupCount.Initialize(id);
    }

    popupCount.gameObject.SetActive(true);
    // The random range is passed on rather than applied here. PlayEnemy adds the offset itself and
    // reuses it to aim the horizontal tween.
    StartCoroutine(popupCount.PlayEnemy(num_before, num_after, nguiPos, false, randomRange, delay));
    return popupCount;
  }

  /// <summary>
  /// ワールド座標(Unityの3D座標)をNGUIの座標に変換
  /// </summary>
  /// <param name="posWorld3d">ワールド3D座標</param>
  /// <returns>NGUIの座標</returns>
  public static Vector3 GetUnity3DPosToNGUIPos(Vector3 posWorld3d)
  {
    //引数をNGUIのローカル座標に変換して返す

    if(battleCamera == null || ngui2DCamera == null || uiRootScript_ == null)
    {
      // Before Initialize has run, or after OnDestroy, the conversion returns the zero vector.
      return Vector3.zero;
    }
    Vector3 posNGUIPos = NGUIPositionConverter.NGUIfromWorld(posWorld3d);

    // Dividing by the UI root's scale turns the converted position into the root's local units,
    // and z is set to 0.
    posNGUIPos = new Vector3(posNGUIPos.x / uiRootScript_.transform.localScale.x, posNGUIPos.y / uiRootScript_.transform.localScale.y, 0);

    return posNGUIPos;
  }

  void OnDestroy()
  {
    battleCamera = null;
    ngui2DCamera = null;
    uiRootScript_ = null;
  }
}
