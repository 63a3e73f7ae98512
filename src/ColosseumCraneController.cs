/*
 * Drives the opposing side's crane in a colosseum match, whose HP lives in the opposite traffic
 * record as hp_real, a fraction of calced_hp. ColosseumInitialize must run first, because it
 * stores the data manager, the enemy box and the scaled crane stats that every other method reads.
 * Incoming units go through ColosseumOppositeDamage, which scales the attack, has ColosseumDamage
 * work out the final figure, and subtracts it from hp_real. CountTurn runs the per-turn skill and
 * poison upkeep and rebuilds the icon list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 闘技場用コントローラー
/// </summary>
public class ColosseumCraneController : CraneController {
	#region 変数
	ColosseumDataManager _data_mgr;
	ColosseumEnemy _crane_box;
	#endregion

	#region メソッド
	/// <summary>
	/// 初期化
	/// </summary>
	public void ColosseumInitialize(Param.UCraneData craneParam, Crane crane, ColosseumEnemy enemy){
		_data_mgr = ColosseumDataManager.instance;
		_crane_box = enemy;

		// クレーンパラメータをセット
		_crane_data = GetServer_UserCraneMng.CalcUserCraneParam(craneParam.lv, MasterData.getCraneData(craneParam.m_crane_id), craneParam);
		Param_m_crane_slayer slayer_param;
		// Slayer entries of type 1 scale HP and entries of type 2 scale defence, as a percentage:
		// calced_hp 1000 with slayer_rate 150 becomes 1500. Find takes the first match, and a
		// missing entry leaves the stat unscaled.
		slayer_param = MasterData.getCraneSlayerData( craneParam.m_crane_id ).Find( a => a.slayer_type == 1);
		if(slayer_param != null){
			_crane_data.calced_hp = (int)((float)_crane_data.calced_hp * (float)slayer_param.slayer_rate / 100);
		}
		slayer_param = MasterData.getCraneSlayerData( craneParam.m_crane_id ).Find( a => a.slayer_type == 2);
		if(slayer_param != null){
			_crane_data.calced_def = (int)((float)_crane_data.calced_def * (float)slayer_param.slayer_rate / 100);
		}
		crane_ = crane;
		// hp_current_ starts at the scaled maximum, and ColosseumOppositeDamage later overwrites
		// it from hp_real before each hit.
		hp_current_ = new EntangledInt();
		hp_current_.Value = _crane_data.calced_hp;

		// クレーン用変数の初期化
		_skillDeffence = new List<CraneSkillDeffence>();
		_skillHeal = new List<CraneSkillHeal>();

		// バトル用変数の初期化
		_part_battle = Part_Battle.instance;
		_popupNumbers = _part_battle._popupNumbers;
	}

	/// <summary>
	/// 敵クレーンからの攻撃受付
	/// </summary>
	public void ColosseumOppositeDamage(Traffic_Unit attack, int comboNum){
		CommonDefine.Element elm = CommonDefine.Element.Element_None;
		CommonDefine.Race_Type race = CommonDefine.Race_Type.Race_Type_None;
		CommonDefine.Unit_Size size = CommonDefine.Unit_Size.Unit_Size_None;
		Param_m_unit ud = MasterData.getUnitData(attack.m_unit_id);
		if(ud != null){
			elm = (CommonDefine.Element)ud.attribute;
			race = (CommonDefine.Race_Type)ud.race;
			size = (CommonDefine.Unit_Size)ud.size;
		}else if(BattleUnitItem06.isBomb(attack.m_unit_id)){
			elm = BattleUnitItem06.getBombElem(attack.m_unit_id);
		}else if(ud == null && attack.effective_skill_m_id != -2){
			return;
		}

		// Syncs the absolute HP from the shared fraction before the calculation, since percentage
		// skills read hp_current; calced_hp 1000 with hp_real 0.4 gives 400.
		hp_current_.Value = (int)(_crane_data.calced_hp * _data_mgr._oppositeTraffic.hp_real);
		attack.attack = (int)(attack.attack * _crane_box._o_crane_skill.DamageDown(elm, race, size));

		ColosseumDamage damage = new ColosseumDamage(attack);
		float comboPow = ComboManager.GetComboPower(comboNum, _part_battle._selecter._craneSkill.GetComboPowerup());
		damage.Calcurate(comboPow, this, _crane_box._o_crane_skill, _crane_box._o_leaderSKills.GetCraneDeffenceup(elm, race, size, _data_mgr._oppositeTraffic.hp_real), false);
		// A hit reduced to zero is neither logged nor removed, so the unit stays in threw_units.
		if(damage.damage <= 0){
			return;
		}

		// Turns damage into a fraction of the maximum boosted by the leader skill: 200 damage
		// against calced_hp 1000 with an HP-up of 2 removes 0.1 of hp_real.
		_data_mgr._oppositeTraffic.hp_real -= (float)damage.damage / (_crane_data.calced_hp * _crane_box._o_leaderSKills.GetCraneHpup());
		Traffic_UnitFlyingState tufs = new Traffic_UnitFlyingState();
		tufs.damage = damage.damage;
		tufs.flying_order = attack.flying_order;
		_data_mgr._oppositeTraffic.reached_units.Add(tufs);
		_data_mgr._thisTraffic.threw_units.Remove(attack);

		_crane_box.DamageMove();
	}

	/// <summary>
	/// ターン毎の毒処理
	/// </summary>
	public void TurnPosion(){
		if(_poisonTurn <= 0 || _poisonDamage <= 0){
			return;
		}
		// Poison divides by calced_hp alone, without the HP-up factor that normal hits use.
		_data_mgr._oppositeTraffic.hp_real -= (float)_poisonDamage / (float)_crane_data.calced_hp ;
		// SE再生
		Sound.Instance.playSe(eSe.b_se37, false, 1f);
		ColosseumDataManager.instance._oppositeTraffic.other_dams.Add(new Traffic_OtherHpMove(_poisonDamage));
		_poisonTurn --;
		// ResetPoison clears the poison state once the last turn is used up.
		if(_poisonTurn <= 0){
			ResetPoison();
		}
	}

	public void CountTurn(){
		// スキルターン経過
		CountSkillTurn();
		// 毒
		TurnPosion();

		// アイコン収集
		_data_mgr._oppositeTraffic.icons.Clear();
		if(_skillHeal.Exists(a => a._heal > 1f)){
			_data_mgr._oppositeTraffic.icons.Add(15);
		}
		// Adds at most one defence icon: 17 when any multiplier reaches 10000, otherwise 16 when
		// any multiplier is at least 1.
		if(_skillDeffence.Exists(a => a._deffence >= 10000f)){
			_data_mgr._oppositeTraffic.icons.Add(17);
		}else if(_skillDeffence.Exists(a => a._deffence >= 1f)){
			_data_mgr._oppositeTraffic.icons.Add(16);
		}
		foreach(BatlleUnitEnchanceData bued in BatlleUnitEnchanceData._dummyList){
			if(bued.elm != CommonDefine.Element.Element_None){
				// Element icons count up from 0, so element value 3 gives icon 2, and race icons
				// start at 5; an entry that has an element never adds a race icon.
				_data_mgr._oppositeTraffic.icons.Add(0 + (int)bued.elm - 1);
			}else if(bued.race != CommonDefine.Race_Type.Race_Type_None){
				_data_mgr._oppositeTraffic.icons.Add(5 + (int)bued.race - 1);
			}
		}
	}

	/// <summary>
	/// 回復
	/// </summary>
	/// <returns>実際にHPが回復した量</returns>
	/// <param name="heal">回復量。マイナスの値で計算された回復量</param>
	public int Heal(int heal = -1, bool skill_effective = true){
		// A negative amount falls back to the crane's own calced_recovery.
		if(heal < 0){
			heal = _crane_data.calced_recovery;
		}
		if(skill_effective){
			// リーダースキル
			heal = (int)(heal * _crane_box._o_leaderSKills.GetCraneHealup(_data_mgr._oppositeTraffic.hp_real));
			// クレーンスキル
			float maxVal = 1f;
			// Only the largest heal multiplier above 1 applies; multipliers do not stack.
			foreach(CraneSkillHeal csh in _skillHeal){
				if(csh._heal > maxVal){
					maxVal = csh._heal;
				}
			}
			if(maxVal > 1f){
				heal = (int)(heal * maxVal);
			}
		}
		// hp_real is capped at 1: a heal of 300 at calced_hp 1000 from 0.8 stops at 1.0, yet the
		// method still returns 300.
		_data_mgr._oppositeTraffic.hp_real = Mathf.Min(_data_mgr._oppositeTraffic.hp_real + (float)heal / _crane_data.calced_hp, 1f);
		if(heal > 0){
			// 回復音再生
			Sound.Instance.playSe(eSe.b_se29, false, 1f);
			// エフェクト再生
			_part_battle._effectController.play2D(CommonDefine.Effect.Ef_Healing02, crane_.neckTransform_.position, false, true);
			// Heals are logged as negative HP moves in other_dams, the opposite sign to poison
			// entries.
			ColosseumDataManager.instance._oppositeTraffic.other_dams.Add(new Traffic_OtherHpMove(-heal));
		}
		return heal;
	}
	#endregion
}
