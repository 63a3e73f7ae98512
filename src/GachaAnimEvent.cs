/*
 * Handles animation events on the gacha scene object. Update caches the MenuParts_GachaScene
 * component on the same object, and both handlers read that cached reference, so Update must have
 * run at least once before either event fires.
 */
using UnityEngine;

public class GachaAnimEvent : MonoBehaviour
{
  private MenuParts_GachaScene gachaSceneParts_;

  // Use this for initialization
  void Start ()
  {

  }

  // Update is called once per frame
  void Update ()
  {
    if(gachaSceneParts_ == null)
    {
      gachaSceneParts_ = this.GetComponent<MenuParts_GachaScene>();
    }
  }

  void playSe(int eggCount)
  {
    // Silent for eggs beyond the item count; for example, with 3 items, eggCount 4 plays nothing.
    if(gachaSceneParts_.getItemNum >= eggCount)
    {
      Sound.Instance.playSe(eSe.b_se42);
    }
  }

  void changeGachaCrane()
  {
    Debug.Log("change crane point");

    if(gachaSceneParts_.getGachaProductionType == CommonDefine.Gacha_Production_Type.Gacha_Production_Type_On_The_Way_Gold)
    {
      Sound.Instance.playSe(eSe.b_se2);
      gachaSceneParts_.ChangeCraneSprite(true);
    }
  }

}
