/*
 * Works out the damage one thrown unit deals to a crane and which hit effects to show. The
 * constructor copies the unit's attack, flying order and element and looks up its skill. Calcurate
 * then multiplies by the combo power and applies the skill type's modifier. For every type except
 * 25, 28 and 33 it then subtracts the crane's defence. effectList collects the effects to play,
 * each with a boolean that the caller reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColosseumDamage {
	public int flying_order;
	public int damage;
	public CommonDefine.Element elem;
	public Param_m_unit_skill skill;
	public Dictionary<CommonDefine.Effect, bool> effectList{get; private set;}

	public ColosseumDamage(Traffic_Unit attack){
		damage = attack.attack;
		flying_order = attack.flying_order;
		elem = (CommonDefine.Element)attack.element;
		// 攻撃時スキルを取る
		skill = MasterData.getUnitSkillData(attack.effective_skill_m_id);
		// エフェクトリスト
		effectList = new Dictionary<CommonDefine.Effect, bool>();
	}

	/// <summary>
	/// 計算
	/// </summary>
	public void Calcurate(float comboPow, CraneController crane, CraneSkill crane_skill, float deffUp = 1f, bool is_this_side = true){
		// atk keeps the attack before the combo multiplier, and the poison skill (type 10) bases
		// its per-turn amount on it.
		int atk = damage;
		damage = (int)(damage * comboPow);
		switch(skill.skill_type){
		case 1:
			// 自滅スキル
			damage = (int)(damage * skill.value_1);
			effectList.Add(CommonDefine.Effect.Ef_Eplaydestruct_D, false);
			break;
		case 2:
			// 特攻
			break;
		case 3:
			// 必殺技
			break;
		case 4:
			// チャージ中無敵
			break;
		case 5:
			// シールド成功
			break;
		case 6:
			// 即死
			break;
		case 7:
			// 単体即死
			break;
		case 8:
			// 全体即死
			break;
		case 9:
			// 固定ダメージスキル
			break;
		case 10:
			// 毒ガス
			if(crane_skill.IsShield(1)){
				crane.ShieldAction(true);
			}else{
				crane.SetPoison((int)(atk * skill.value_1 + skill.value_2), 99999, is_this_side);
			}
			break;
		case 11:
			// 火炎瓶攻撃
			break;
		case 12:
			// ダメージ増幅スキル
			break;
		case 13:
			// 吸収スキル
			if(skill.value_1 > 1){
				damage = (int)(damage * skill.value_1);
			}
			effectList.Add(CommonDefine.Effect.Ef_Eplaydestruct_D, false);
			break;
		case 14:
			// ダメージ増幅スキル＋自滅
			damage = (int)(damage * skill.value_1);
			effectList.Add(CommonDefine.Effect.Ef_Eplaydestruct_D, false);
			break;
		case 15:
			// 相手のHPが減ると攻撃力増加
			if(ColosseumDataManager.instance != null && ColosseumDataManager.instance._oppositeTraffic != null){
				// Damage grows with the target's missing HP fraction: value_1 of 3 at hp_real 0.25
				// gives Lerp(1, 3, 0.75), which is 2.5 times.
				float dif_hp = 1f - ColosseumDataManager.instance._oppositeTraffic.hp_real;
				float dam_up = Mathf.Lerp(1f, skill.value_1, dif_hp);
				damage = (int)(damage * dam_up);
			}
			effectList.Add(CommonDefine.Effect.Ef_Eplaydestruct_D, false);
			break;
		case 16:
			// 吸収スキル
			if(skill.value_1 > 1){
				damage = (int)(damage * skill.value_1);
			}
			effectList.Add(CommonDefine.Effect.Ef_Eplaydestruct_D, false);
			break;
		case 17:
			// 直接攻撃自滅
			break;
		case 18:
			// HP一定以下で威力増加。自滅。
			break;
		case 19:
			// HP削り取りが無条件で成功。自滅
			break;
		case 20:
			// 発動確率が上がり、自分のHPが回復。
			break;
		case 21:
			// ダメージ増幅スキル
			break;
		case 22:
			// 自滅スキル
			break;
		case 23:
			// 自滅スキル
			break;
		case 24:
			// 自滅スキル
			break;
		case 25:
			// 体力割合ダメージ。ダメージ低下はしない
			damage = (int)(crane.hp_current * skill.value_1);
			effectList.Add(CommonDefine.Effect.Ef_Eplaydestruct_D, false);
			return;
		case 26:
			// 体力割合ダメージ。
			break;
		case 27:
			// 攻撃力増加。
			break;
		case 28:
			// 攻撃力増加。防御無視。
			if(skill.value_1 > 1){
				damage = (int)(damage * skill.value_1);
			}
			// エフェクト
			if(crane._skillDeffence.Find(item => item._deffence > 1f) != null){
				effectList.Add(CommonDefine.Effect.Ef_Splinter01, true);
			}else{
				effectList.Add(CommonDefine.Effect.Ef_Eplaydestruct_D, false);
			}
			return;
		case 29:
			// 防御力無視。
			break;
		case 33:
			// 体力割合ダメージ。貫通。ダメージ低下はしない
			damage = (int)(crane.hp_current * skill.value_2);
			// エフェクト
			effectList.Add(CommonDefine.Effect.Ef_Eplaydestruct_D, false);
			return;
		}

		// スキル感電
		float shockVal = 1f;
		// Takes the highest defence multiplier whose element is 0 or equals the attack's element.
		foreach(CraneController.CraneSkillDeffence csd in crane._skillDeffence){
			// 最高倍率を検索
			if(csd._deffence > shockVal){
				// 属性整合
				if((int)csd._elment == 0 || csd._elment == elem){
					shockVal = csd._deffence;
				}
			}
		}

		// Example: an attack of 500 at combo 1.2 is 600; defence 100 with deffUp 1.5 is 150; a
		// multiplier of 2 makes it 300, leaving 300 damage. A multiplier of at least 100000 zeroes
		// the hit, and the other paths never go below 1.
		int def = (int)(crane.crane_data.calced_def * deffUp);
		// 攻撃補正
		if(shockVal >= 100000){
			// 完全防御
			damage = 0;
			// エフェクト
			effectList.Add(CommonDefine.Effect.Ef_Guard02, true);
		}else if(shockVal > 1f){
			// 感電判定
			def = (int)(def * shockVal);
			// エフェクト
			effectList.Add(CommonDefine.Effect.Ef_Guard01, true);
			// スキル防御
			damage = Mathf.Max(damage - def, 1);
		}else{
			// 防御
			damage = Mathf.Max(damage - def, 1);
		}
	}

	/// <summary>
	/// 体力割合ダメージ
	/// </summary>
	public int PercentageDamage(int current_hp){
		// Gives the same HP-share figure as Calcurate's types 25 and 33 for a given HP, and 0 for
		// any other skill type.
		switch(skill.skill_type){
		case 25:
			return (int)(current_hp * skill.value_1);
		case 33:
			return (int)(current_hp * skill.value_2);
		default:
			return 0;
		}
	}
}
