/*
 * Weight-down item: Awake only sets the data id, quest item kind and effect name.
 */
using UnityEngine;

public class BattleUnitItem03 : BattleUnitLeveledItem
{
    void Awake()
    {
        _unitDataId = 100003;
        _questBattleItem = CommonDefine.Quest_Battle_Item.Quest_Battle_Item_Weightdown;
        _item_effect_name = "Ef_Weightdownball";
    }
}
