/*
 * Holds the popup color table, indexed by eColor; PopUpColor_Max equals the number of colors
 * before it.
 */
using UnityEngine;

public class PopUpCountColor : MonoBehaviour
{
  public enum eColor : int
  {
    PopUpColor_ElementFire = 0,
    PopUpColor_ElementWood,
    PopUpColor_ElementWater,
    PopUpColor_ElementLight,
    PopUpColor_ElementDark,
    PopUpColor_Heal,
    PopUpColor_DamageCrane,
    PopUpColor_Max
  };

  public Color[] popUpColors_;
}
