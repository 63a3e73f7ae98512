/*
 * Chain item: Awake sets its id, quest item kind and effect; the leveled throw checks grouping for
 * its chain id.
 */
using UnityEngine;

public class BattleUnitItem02 : BattleUnitLeveledItem
{
    // チェーンユニット

    void Awake()
    {
        _unitDataId = 100002;
        _questBattleItem = CommonDefine.Quest_Battle_Item.Quest_Battle_Item_Chain;
        _item_effect_name = "Ef_Chainball";
    }

    protected override void _FigureThrowLeveled()
    {
        // チェーン判定
        _normalManager._connectionManager.CheckSingleGrouped(_chainId);
    }
}
