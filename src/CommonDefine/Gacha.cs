/*
 * Declares gacha type codes, paired per content so that unit kinds are odd and crane kinds even
 * (1–8). It also declares production types numbered 1–4.
 */
namespace CommonDefine
{
    /// <summary>
    /// ガチャ種類
    /// </summary>
    public enum Gacha_Type
    {
        Gacha_Type_Event_Unit       = 1
        ,Gacha_Type_Event_Crane     = 2
        ,Gacha_Type_Rare_Unit       = 3
        ,Gacha_Type_Rare_Crane      = 4
        ,Gacha_Type_Group_Battle_Unit   = 5
        ,Gacha_Type_Group_Battle_Crane  = 6
        ,Gacha_Type_Step_Up_Unit    = 7
        ,Gacha_Type_Step_Up_Crane   = 8
    }


    ///<summary>
    /// ガチャ排出種類
    /// </summary>
    public enum Gacha_Production_Type
    {

        Gacha_Production_Type_Probability = 1
        ,Gacha_Production_Type_Normal = 2
        ,Gacha_Production_Type_On_The_Way_Gold = 3
        ,Gacha_Production_Type_Ab_Initio_Gold = 4
    }
}
