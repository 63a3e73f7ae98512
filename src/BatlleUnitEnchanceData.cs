/*
 * Keeps two static lists of temporary attack multipliers, one for skills of the player's own team
 * and one for the opposing team. Initialize empties both lists. The TurnDown methods age every
 * entry by one turn and drop the ones that reach zero. The getPowerup methods return the largest
 * multiplier whose element, race or size matches the unit, as tested by isUsable. When no entry
 * matches, they return 1.0.
 */
using UnityEngine;
using System.Collections.Generic;

public class BatlleUnitEnchanceData
{
    public CommonDefine.Element      elm;
    public CommonDefine.Race_Type    race;
    public CommonDefine.Unit_Size    size = CommonDefine.Unit_Size.Unit_Size_None;
    public float                     attack;
    public int                       turn;

    //  自分のチームのスキルによる強化データ
    public static List<BatlleUnitEnchanceData> _selfList = new List<BatlleUnitEnchanceData>();

    //  相手のチームのスキルによる強化データ
    public static List<BatlleUnitEnchanceData> _dummyList  = new List<BatlleUnitEnchanceData>();

    public static void Initialize()
    {
        _selfList.Clear();
        _dummyList.Clear();
    }

    //  自分のチームの、１ターンたったときの計算
    public static void SelfTurnDown()
    {
        // Expired entries are collected first and removed after the loop, because removing from a
        // List while a foreach walks it throws InvalidOperationException.
        var deleteList = new List<BatlleUnitEnchanceData>();
        foreach (var data in _selfList)
        {
            if(data.turn > 0)
                data.turn--;
            // An entry with turn 1 drops to 0 and is removed on this call. A negative turn is
            // never decremented and never equals 0, so such an entry stays until Initialize.
            if(data.turn == 0)
                deleteList.Add(data);
        }
        foreach (var data in deleteList )
        {
            _selfList.Remove(data);
        }
    }
    //  自分のチームのスキルによる強化倍率の取得
    public static float getSelfPowerup(
        CommonDefine.Element elm, 
        CommonDefine.Race_Type race,
        CommonDefine.Unit_Size  size )
    {
        // Multipliers do not stack, and the result never falls below 1.0. For example, matching
        // entries of 1.5 and 1.2 give 1.5, while a single matching 0.8 still gives 1.0.
        float res = 1.0f;
        foreach (var data in _selfList)
        {
            if (data.isUsable(elm, race, size) &&
                res < data.attack)
                res = data.attack;
        }
        return res;
    }

    //  相手のチームの、１ターンたったときの計算
    public static void DummyTurnDown()
    {
        // Uses the same copy-then-remove pattern as SelfTurnDown, for the same reason, applied to
        // _dummyList.
        var deleteList = new List<BatlleUnitEnchanceData>();
        foreach (var data in _dummyList)
        {
            if(data.turn > 0)
                data.turn--;
            if(data.turn == 0)
                deleteList.Add(data);
        }
        foreach (var data in deleteList )
        {
            _dummyList.Remove(data);
        }
    }
    //  相手のチームのスキルによる強化倍率の取得
    public static float getDummyPowerup(
        CommonDefine.Element elm, 
        CommonDefine.Race_Type race,
        CommonDefine.Unit_Size  size )
    {
        float res = 1.0f;
        foreach (var data in _dummyList)
        {
            if (data.isUsable(elm, race, size) &&
                res < data.attack)
                res = data.attack;
        }
        return res;
    }

    public bool isUsable(
        CommonDefine.Element elm, 
        CommonDefine.Race_Type race,
        CommonDefine.Unit_Size  size )
    {
        // One matching criterion is enough. A criterion left at its _None value is ignored, so an
        // entry with all three at None never applies. For example, an entry with elm set to Fire
        // and race None applies to every Fire unit, whatever its race or size.
        return  (this.elm  != CommonDefine.Element.Element_None   && this.elm  == elm)  ||
                (this.race != CommonDefine.Race_Type.Race_Type_None    && this.race == race) ||
                (this.size != CommonDefine.Unit_Size.Unit_Size_None && this.size == size);
    }
}
