/*
 * Groups the crane enumerations: type, rarity, status, skill, arm type, capsule type and lab event
 * type. Most of them reserve 0 for None, so a default-initialized value means none.
 * Crane_Capsule_Type is the exception and starts at 1. Rarity rises in listed order from N (1) to
 * Uur (8), so a higher integer is a higher rarity.
 */
namespace CommonDefine
{
    /// <summary>
    /// クレーン種類
    /// </summary>
    public enum Crane_Type
    {
        Crane_Type_None         = 0
        ,Crane_Type_Balance     = 1
        ,Crane_Type_Power       = 2
        ,Crane_Type_Hp          = 3
        ,Crane_Type_Heal        = 4
        ,Crane_Type_Defense     = 5
        ,Crane_Type_Weight      = 6
    }

    /// <summary>
    /// クレーン稀少度
    /// </summary>
    public enum Crane_Rarity
    {
         Crane_Rarity_None  = 0
        ,Crane_Rarity_N         = 1
        ,Crane_Rarity_Nn        = 2
        ,Crane_Rarity_R         = 3
        ,Crane_Rarity_Rr        = 4
        ,Crane_Rarity_Sr        = 5
        ,Crane_Rarity_Ssr       = 6
        ,Crane_Rarity_Ur        = 7
        ,Crane_Rarity_Uur       = 8
    }

    /// <summary>
    /// クレーンステータス
    /// </summary>
    public enum Crane_Status
    {
         Crane_Status_Nomal     = 0
        ,Crane_Status_New       = 1
        ,Crane_Status_Used      = 2
        ,Crane_Status_Delete    = 127
    }

    /// <summary>
    /// クレーンスキル
    /// </summary>
    public enum Crane_Skill
    {
        /// <summary>
        /// Skill IDs run 1 to 9, but the shield flags below share this enum, and
        /// Skillsheild_Flag_Poison also equals 1, so a number alone doesn't say which group it
        /// belongs to. The flags are powers of ten, not of two, so each one takes its own decimal
        /// digit. If flags are summed, Poison + Punipuniball gives 101, and bitwise tests won't
        /// isolate them.
        /// </summary>
        Crane_Skill_None            = 0
        ,Crane_Skill_Damagedown     = 1
        ,Crane_Skill_Crabnepowerup  = 2
        ,Crane_Skill_Turnheal       = 3
        ,Crane_Skill_Turnattack     = 4
        ,Crane_Skill_Attackupbycombo= 5
        ,Crane_Skill_Gradeupgiantball= 6
        ,Crane_Skill_Skillsheild    = 7
        ,Crane_Skill_Morecombo_Moredamage    = 8
        ,Crane_Skill_Throw_Heal    = 9

        // スキルシールドフラグ
        ,Skillsheild_Flag_Poison             = 1
        ,Skillsheild_Flag_Damageball        = 10
        ,Skillsheild_Flag_Punipuniball      = 100
        ,Skillsheild_Flag_Weightdown        = 1000
        ,Skillsheild_Flag_Powerdown         = 10000
        ,Skillsheild_Flag_Feverdamage       = 100000
        ,Skillsheild_Flag_Feverstop         = 1000000
        ,Skillsheild_Flag_Skillreset        = 10000000
    }

    /// <summary>
    /// クレーンアーム種類
    /// </summary>
    public enum Crane_Arm_Type
    {
        Crane_Arm_Type_None         = 0
        ,Crane_Arm_Type_Normal      = 1
        ,Crane_Arm_Type_Long        = 2
        ,Crane_Arm_Type_Wide        = 3
    }

    /// <summary>
    /// クレーンカプセル種類
    /// </summary>
    public enum Crane_Capsule_Type
    {
        /// <summary>
        /// There is no zero member, so a default-initialized value (0) matches none of the named
        /// capsule types.
        /// </summary>
        Crane_Capsule_Type_Normal       = 1
        ,Crane_Capsule_Type_Rare        = 2
        ,Crane_Capsule_Type_High_Rare   = 3
        ,Crane_Capsule_Type_Super_Rare  = 4
    }

    /// <summary>
    /// クレーンラボイベント種類
    /// </summary>
    public enum Crane_Lab_Event_Type
    {
        Crane_Lab_Event_None                = 0
        ,Crane_Lab_Event_Discount_Scrap     = 1
        ,Crane_Lab_Event_Discount_Bell      = 2
        ,Crane_Lab_Event_Discount_Mix_Bell  = 3
    }
}
