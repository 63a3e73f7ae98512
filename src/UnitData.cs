/*
 * Describes one unit for battle, built from a user unit and its master data. The constructor
 * copies name, element, race, skill and size from the master record and derives mass, attack
 * power, count and scale; UnitNum maps a size to that count. The constants hold the per-size
 * counts and the special unit ids, and battleItemToUnitId maps battle item numbers to those ids.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class UnitData {
    /// <summary>
    /// Counts returned by UnitNum for size values 0 to 3.
    /// </summary>
    public const int S_NUM = 5;
    public const int M_NUM = 3;
    public const int L_NUM = 2;
    public const int XL_NUM = 1;

    public const int UNIT_HEAL         = 100001; // HP回復
    public const int UNIT_CHAIN        = 100002; // チェーン発生
    public const int UNIT_WEIGHTDOWN   = 100003; // おもさダウン
    public const int UNIT_SCALEDOWN    = 100004; // ちいさくなる
    public const int UNIT_CONNECTIVE   = 100005; // れんけつ
    public const int UNIT_BOMB_N       = 100006; // ばくだん
    public const int UNIT_CRANEPOWERUP = 100007; // クレーンの力UP
    public const int UNIT_CRANEWEIGHTUP= 100008; // クレーンのおもさUP
    public const int UNIT_SHUFFLE      = 100009; // せつぞくきりかえ
    public const int UNIT_CONTROLLABLE = 100010; // クレーンの射程延長
    public const int UNIT_UNITGIANT    = 100011; // バイト人おおくなる
    public const int UNIT_NOACTION     = 100012; // 3ターン行動できない
    public const int UNIT_POISON       = 100013; // 毒になる
    public const int UNIT_BOMB_F       = 100014; // ほのうのばくだん
    public const int UNIT_BOMB_G       = 100015; // じめんのばくだん
    public const int UNIT_BOMB_W       = 100016; // みずのばくだん
    public const int UNIT_BOMB_L       = 100017; // かぜのばくだん
    public const int UNIT_BOMB_D       = 100018; // ひかりのばくだん

    public int                       unitId_;     // ユニットID
    public string                    name_;       // 名前
    public int                       unitNum_;    // 個数
    public float                     mass_;       // 重さ
    public CommonDefine.Element      elementId_;  // 属性
    public CommonDefine.Race_Type    tribal_;     // 部族
    public float                     scale_;      // 大きさ
    public float                     attackPower_;// 攻撃力
    public int                       skillId_;    // 保有スキル
    public CommonDefine.Unit_Size    size_;       // サイズ大中小

    /// <summary>
    /// Battle item n maps to 100000 + n for n from 1 to 18; the indexer throws KeyNotFoundException
    /// for any other key.
    /// </summary>
    public static Dictionary<int, int> battleItemToUnitId = new Dictionary<int, int> {
        { 1, UNIT_HEAL },
        { 2, UNIT_CHAIN },
        { 3, UNIT_WEIGHTDOWN },
        { 4, UNIT_SCALEDOWN },
        { 5, UNIT_CONNECTIVE },
        { 6, UNIT_BOMB_N },
        { 7, UNIT_CRANEPOWERUP },
        { 8, UNIT_CRANEWEIGHTUP },
        { 9, UNIT_SHUFFLE },
        {10, UNIT_CONTROLLABLE },
        {11, UNIT_UNITGIANT },
        {12, UNIT_NOACTION },
        {13, UNIT_POISON },
        {14, UNIT_BOMB_F },
        {15, UNIT_BOMB_G },
        {16, UNIT_BOMB_W },
        {17, UNIT_BOMB_L },
        {18, UNIT_BOMB_D }
    };
    public UnitData() {}
    public UnitData(Param.UserUnit param) {
        unitId_ = param.m_unit_id;

        Param_m_unit master = MasterData.getUnitData(unitId_);
        // Takes the first slayer entry with slayer_type 1, or null when none exists.
        Param_m_unit_slayer slayer = MasterData.getUnitSlayerData(unitId_).Find(a => { return a.slayer_type == 1; });

        name_       = master.name;
        // Example: a weight of 250 gives a mass of 2.5.
        mass_       = (float)master.weight * 0.01f;
        elementId_  = (CommonDefine.Element)master.attribute;
        tribal_     = (CommonDefine.Race_Type)master.race;
        // Example: base 100, lvup 20 and bonus 30 give 150; with a slayer rate of 150 the branch
        // below gives 120*150/100 + 30*150/100 = 180 + 45 = 225, the rate scaling both parts.
        attackPower_ = master.base_attack + param.gauge_lvup + param.gauge_bonus;
        if (slayer != null) {
            attackPower_ = (master.base_attack + param.gauge_lvup) * slayer.slayer_rate / 100 + param.gauge_bonus * slayer.slayer_rate / 100;
        }
        skillId_    = master.normal_skill_no;
        size_       = (CommonDefine.Unit_Size)master.size;

        unitNum_    = UnitNum(size_);
        // XL units get a scale of the square root of 2, about 1.414; every other size gets 1.
        scale_      = size_ == CommonDefine.Unit_Size.Unit_Size_Xl ? Mathf.Sqrt(2) : 1;
    }

    static public int UnitNum(CommonDefine.Unit_Size size) {
        return UnitNum((int)size);
    }

    /// <summary>
    /// Sizes 0 to 3 give 5, 3, 2 and 1; any other value gives 0.
    /// </summary>
    static public int UnitNum(int size) {
        switch(size) {
            case 0: return S_NUM;
            case 1: return M_NUM;
            case 2: return L_NUM;
            case 3: return XL_NUM;
        }
        return 0;
    }
};
