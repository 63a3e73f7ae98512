/*
 * Scale-down item: Awake only sets the data id, quest item kind and effect name.
 */
using UnityEngine;

public class BattleUnitItem04 : BattleUnitLeveledItem
{
    void Awake()
    {
        _unitDataId = 100004;
        _questBattleItem = CommonDefine.Quest_Battle_Item.Quest_Battle_Item_Scaledown;
        _item_effect_name = "Ef_Scaledownball";
    }
}
