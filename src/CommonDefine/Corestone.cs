/*
 * Declares integer codes for core stone bonus kinds and for the game scenes in which a core stone
 * balance changes. In the scene codes, Plus names add stones and Minus names spend them. Both
 * enums use 0 for none.
 */
namespace CommonDefine
{
    /// <summary>
    /// コアストーンボーナス種類
    /// </summary>
    public enum Corestone_Bonus_Type
    {
        /// <summary>
        /// Pay_None is 0, so a default-initialized value of this enum reads as no bonus.
        /// </summary>
        Corestone_Bonus_Type_Pay_None           = 0
        ,Corestone_Bonus_Type_Pay_First         = 1
        ,Corestone_Bonus_Type_Event             = 2
        ,Corestone_Bonus_Type_Termed_Event      = 3
    }

    /// <summary>
    /// コアストーン増減場面
    /// </summary>
    public enum Corestone_Game_Scene_Type
    {
        /// <summary>
        /// Corestone_None is 0, the default value of this enum; the Minus scenes for gacha are
        /// split by unit or crane and by normal, event or step pulls.
        /// </summary>
        Corestone_None                              = 0
        ,Corestone_Plus_Mission_Clear               = 1
        ,Corestone_Plus_Shop_Buy                    = 2
        ,Corestone_Minus_Gacha_Normal_Unit          = 3
        ,Corestone_Minus_Gacha_Normal_Crane         = 4
        ,Corestone_Minus_Gacha_Event_Unit           = 5
        ,Corestone_Minus_Gacha_Event_Crane          = 6
        ,Corestone_Minus_Shop_Stamina_Recovery      = 7
        ,Corestone_Minus_Shop_Unit_Extend           = 8
        ,Corestone_Minus_Shop_Cranebox_Extend       = 9
        ,Corestone_Minus_Shop_Party_Extend          = 10
        ,Corestone_Minus_Shop_Crane_Extend          = 11
        ,Corestone_Minus_Shop_Friend_Extend         = 12
        ,Corestone_Minus_Quest_Continue             = 13
        ,Corestone_Minus_Bonus_Challenge_Continue   = 14
        ,Corestone_Minus_Gacha_Step_Unit            = 15
        ,Corestone_Minus_Gacha_Step_Crane           = 16
    }
}
