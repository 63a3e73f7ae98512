/*
 * Plain field containers for a battle in progress, with no behaviour of their own. BattleSaveData
 * holds the top-level state and lists of the UnitSaveData, EnemySaveData, SkillSaveData,
 * SummonItemSaveData and DestroyGimmicks records below. BattleCodedData copies a subset of its
 * fields in and out, passing the three float gauges through hundredths.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleSaveData {
	public Part_Battle.eState state;						// 現在の状態
	public Part_Battle.eClearState clear_state;				// クリア状況
	public string after_scenario;
	public int  quest_id;                                   // クエストid
	public int	u_crane_id;									// 移動クレーンID
	public int	party_num;                                  // 移動ユニットの
	public Param.UserUnit friendUnit;
	public int friend_u_id;
	public int mine_id;                                     // マインID

	public int gimmick_id;

	public Param.QuestData		quest_data;
	public Param.MineData		mine_data;
	public Param.GimmickData	[]gimmick_data;

	public int			friend_type;
	public string		friend_name = string.Empty;
	public bool			is_stopover;
	public int			current_stage;							// 現在のステージ
	public bool			is_in_gimmick;							// 現在ギミック中
	public int			rest_challenge;							// 残りコンティニュー回数
	public int			rest_friend_point;						// 残りフレンドポイント
	public int			play_count;								// プレイ回数
	public List<int>	get_gimmick_pos_id = new List<int>();	// 取得済みギミックのポジションID
	/// <summary>
	/// Not initialised, so it stays null until assigned; BattleCodedData treats null as no drops.
	/// </summary>
	public List<QuestGetItemData>		get_drops;              //ステージ獲得報酬保存用
	public int			get_ticket;								//ステージを攻略中に獲得したチケット
	public int			get_exp;								// 獲得経験Pt	
	public int			get_bell_enemy;							// 獲得ミネベル
	public int			crane_hp = -1;							// 現在のクレーンのHP
	public float		crane_x;								// クレーンのX位置
	/// <summary>
	/// Round-tripped through BattleCodedData as hundredths: 0.876 comes back as 0.87.
	/// </summary>
	public float		crane_fever;							// クレーンのフィーバーゲージ
	public bool			is_fever;								// フィーバー状態フラグ
	public bool			is_downed;

    public List<CraneController.CraneSkillHeal>    skill_Heal;
    public List<CraneController.CraneSkillDeffence> skill_Deffence;

	/// <summary>
	/// The list fields are created empty, so code can add to them without a null check; get_drops,
	/// skill_Heal and skill_Deffence are the exceptions.
	/// </summary>
	public List<UnitSaveData>		normal_units = new List<UnitSaveData>();	// いつもぽいのステージ上のユニットの状態
	public List<UnitSaveData>		fever_units = new List<UnitSaveData>();		// フィーバー時のぽいぽいのステージ上のユニットの状態
    public List<SummonItemSaveData> summon_item = new List<SummonItemSaveData>();   // 召喚アイテムの状態　EntangleValueがすでに破棄されてしたので、素の数値
	public List<EnemySaveData>		enemy_state = new List<EnemySaveData>();	// 敵の状態
	public List<SkillSaveData>		skill_state = new List<SkillSaveData>();	// 主スキルの状態

	public int		poison_turn;							// 毒ターン
	public int		poison_damage;							// 毒ダメージ
	public int		fever_stop_turn;						// フィーバーストップターン
	public int		crane_power_down_turn;					// クレーンパワーダウンターン
	public float	crane_power_down_rate;					// クレーンパワーダウン比率
	public int		crane_weight_down_turn;					// クレーンウエイトダウンターン
	public float	crane_weight_down_rate;					// クレーンウエイトダウン比率

	/// <summary>
	/// Both default to 1; after a BattleCodedData round trip a value such as 1.234 comes back as
	/// 1.23.
	/// </summary>
	public float	item_power = 1;							// 召喚アイテムによるパワーアップ媒体
	public float	item_weight = 1;						// 召喚アイテムによる重量アップ媒体

	public List<DestroyGimmicks> destroy_gimmicks = new List<DestroyGimmicks>();
}

public class UnitSaveData {
	public int		slot_num;
	public int		m_unit_id;
	public float	initial_x;
	public Vector3	pos;
	public Quaternion rot;
	public int		connected_idx;
	public int		catch_point;
	public bool		self_cathable;
	public int		rest_avairable_turn;
	public bool		is_popList;
	
	public int		gimmick_id = -1;
	public float	mass = 1.0f;
	public float	scale_change = 1f;
	public int		chain_id = -1;
	public int		chain_order = -1;
	public int      item_level = -1;
}

public class EnemySaveData {
	public int			hp;
	public int			rest_turn;
	public bool			turn_added;
	public int			round;
	/// <summary>
	/// Created empty with each new record, so it is non-null unless reassigned.
	/// </summary>
	public List<int>	action_times = new List<int>();

	public int			poison_damage;
	public int			shield_turn;
	public int			absorb_turn;
	public int			absorb_elm;
	public int			absorb_rate;
}

public class SkillSaveData {
	public int slot_num;
	public int m_skill_id;
	public int rest_turn;
	public int rest_execute_turn = -1;
}

/// <summary>
/// All three fields default to 1 rather than 0; per the comment in BattleSaveData they hold plain
/// numbers, not EntangledInt values.
/// </summary>
public class SummonItemSaveData {
    public int quest_item_id = 1;
    public int element = 1;
    public float value = 1;
}

public class DestroyGimmicks {
	public string name;
    public float initial_x;
}
