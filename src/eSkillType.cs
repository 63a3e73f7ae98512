/// <summary>
/// ユニットスキル種類 (m_unit_skill.skill_type) as the co-op battle names them. The numbers are
/// those of CommonDefine.Normal_Skill, whose skill class does the same thing in a normal battle.
/// </summary>
public enum eSkillType
{
	IMMEDIATE_ATTACK_UP				= CommonDefine.Normal_Skill.Battleunitskill_Powerupunit,			// 攻撃力アップ
	ABNORMAL_CONDITION				= CommonDefine.Normal_Skill.Battleunitskill_Powerupelement,		// 属性・種族に攻撃力アップ
	POSITIVE_HP						= CommonDefine.Normal_Skill.Battleunitskill_Supportelement,		// 加入後属性与攻撃UP
	HP_OTHER						= CommonDefine.Normal_Skill.Battleunitskill_Heal,				// 回復
	DULATION_DEFENCE_UP				= CommonDefine.Normal_Skill.Battleunitskill_Defenseup,			// 防御力アップ
	DULATION_HEAL_UP				= CommonDefine.Normal_Skill.Battleunitskill_Supporthealing,		// 加入後回復UP
	TURN_DURATION_POISON			= CommonDefine.Normal_Skill.Battleunitskill_Poison,				// 毒
	POSITIVE_HP_POISONED			= CommonDefine.Normal_Skill.Battleunitskill_Spreadattack,		// 全員攻撃
	POSITIVE_HP_SP_ATTACK_UP		= CommonDefine.Normal_Skill.Battleunitskill_Suicideattack,		// HPを削って攻撃力アップ
	POSITIVE_HP_LOWER_ATTACK_UP		= CommonDefine.Normal_Skill.Battleunitskill_Hpreferenceattack,	// 現在HPで攻撃力補正
	POSITIVE_HP_CHASE_SP			= CommonDefine.Normal_Skill.Battleunitskill_Hpabsorb,			// 与ダメージ分回復
	TRASH							= CommonDefine.Normal_Skill.Battleunitskill_Percentageattack,	// 引力
	FEVER							= CommonDefine.Normal_Skill.Battleunitskill_Feverpromotion,		// フィーバー
	PENETRATION_LASER				= CommonDefine.Normal_Skill.Battleunitskill_Penetration,			// 貫通
	DELAY_ATTACK					= CommonDefine.Normal_Skill.Battleunitskill_Perfectshield,		// 完全ガード
	POSITIVE_HP_TRASH				= CommonDefine.Normal_Skill.Battleunitskill_Suicidegravity,		// HPを削って引力
}
