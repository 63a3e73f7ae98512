/*
 * Connective item: Awake only sets the data id, quest item kind and effect name.
 */
using UnityEngine;

public class BattleUnitItem05 : BattleUnitLeveledItem
{
    void Awake()
    {
        _unitDataId = 100005;
        _questBattleItem = CommonDefine.Quest_Battle_Item.Quest_Battle_Item_Connective;
        _item_effect_name = "Ef_Connectiveball";
    }
}
