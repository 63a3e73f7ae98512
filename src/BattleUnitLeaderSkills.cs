/*
 * Keeps a list of leader skill master records and answers battle queries by scanning the list for
 * particular skill_type codes. Most queries start at 1 and multiply in value_1 of every matching
 * record, so several skills stack as a product. GetAdditiveFever and GetModefyAttack add their
 * values instead. Attribute matching accepts an element_1 or race_1 that is nonzero and equal, or
 * a size_1 that is not 99 and equal. Some types also let a record with all three unset match any
 * unit. Crane HP conditions compare against value_2 inclusively. GetPowerDownHeal_PowerDown queues
 * heal amounts that GetTurnheal later drains.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleUnitLeaderSkills
{
	/// <summary>
	/// This holds skills after type 32 expansion, in the order they were added or inserted.
	/// </summary>
	private List<Param_m_leader_skill> _skillList = new List<Param_m_leader_skill>();
	/// <summary>
	/// Heal amounts waiting for GetTurnheal, added one per qualifying damage reduction.
	/// </summary>
	private List<int> _power_down_heal = new List<int>();

	public void AddSkill(int m_skill_id)
	{
		Param_m_leader_skill skill_data = MasterData.getLeaderSkillData(m_skill_id);
		// An id with no master record is silently ignored.
		if(skill_data == null)
			return;

		if(skill_data.skill_type == 32) // DEFINE.CS−アシスト
		{
			// A type 32 record is never stored. Instead, the skill ids held in its value_1 and
			// value_2 are cast to int and added recursively, so those skills take part in every
			// query.
			AddSkill((int)skill_data.value_1);
			AddSkill((int)skill_data.value_2);
		}
		else
		{
			_skillList.Add(skill_data);
		}
	}
	/// <summary>
	/// Only the skill list is emptied, and any queued heal amounts stay until GetTurnheal drains
	/// them.
	/// </summary>
	public void Clear()
	{
		_skillList.Clear();
	}

	/// <summary>
	/// The ids come back in list order, and a type 32 skill appears as the two ids it expanded to.
	/// </summary>
	public List<int> getSkillIds()
	{
		List<int> idlist = new List<int>();
		foreach(var data in _skillList)
		{
			idlist.Add(data.id);
		}
		return idlist;
	}

	/// <summary>
	/// The index refers to the expanded list, and List throws ArgumentOutOfRangeException for an
	/// index outside it.
	/// </summary>
	public void RemoveAt(int index)
	{
		_skillList.RemoveAt(index);
	}
	public void InsertAt(int index, int m_skill_id)
	{
		// Unlike AddSkill, this inserts the record as given without type 32 expansion, and an
		// unknown id inserts nothing.
		Param_m_leader_skill skill_data = MasterData.getLeaderSkillData(m_skill_id);
		if(skill_data != null)
		{
			_skillList.Insert(index, skill_data);
		}
	}
	// ユニットのダメージアップを取得。条件を満たしているかもチェック
	public float GetUnitPowerup(CommonDefine.Element unitElm, CommonDefine.Race_Type unitRace, CommonDefine.Unit_Size unitSize, float craneHpRate , bool isFever,
		CommonDefine.Element enemyElm = CommonDefine.Element.Element_None, CommonDefine.Race_Type enemyRace = CommonDefine.Race_Type.Race_Type_None, CommonDefine.Unit_Size enemySize = CommonDefine.Unit_Size.Unit_Size_None)
	{
		// For example, two matching type 1 skills with value_1 of 1.5 and 2 give 3.0. When no
		// skill matches, the result is 1.
		float ret = 1;

		foreach(var data in _skillList)
		{
			switch(data.skill_type)
			{
				// The final clause lets a record with no element, no race and size 99 apply to
				// every unit.
				case 1:	// DEFINE.CS−属性/種族/サイズ（全エレメント含む）のユニットのダメージが倍になる
					if((data.element_1 != 0 && data.element_1 == (int)unitElm)
					|| (data.race_1 != 0 && data.race_1 == (int)unitRace)
					|| (data.size_1 != 99 && data.size_1 == (int)unitSize)
					|| (data.element_1 == 0 && data.race_1 == 0 && data.size_1 == 99))
					   ret *= data.value_1;
					break;
				case 2: // DEFINE.CS−属性/種族/サイズのユニットのクレーンが、Hp50％以上の時、ダメージが倍になる
					// Because both HP comparisons are inclusive, a crane HP rate exactly equal to
					// value_2 satisfies type 2 and type 3 alike.
					if(craneHpRate >= data.value_2)
					{
						if((data.element_1 != 0 && data.element_1 == (int)unitElm)
						|| (data.race_1 != 0 && data.race_1 == (int)unitRace)
						|| (data.size_1 != 99 && data.size_1 == (int)unitSize)
						|| (data.element_1 == 0 && data.race_1 == 0 && data.size_1 == 99))
						   ret *= data.value_1;
					}
					break;
				case 3: // DEFINE.CS−属性/種族/サイズのユニットのクレーンが、Hp50％以下の時、ダメージが倍になる
					if(craneHpRate <= data.value_2)
					{
						if((data.element_1 != 0 && data.element_1 == (int)unitElm)
						|| (data.race_1 != 0 && data.race_1 == (int)unitRace)
						|| (data.size_1 != 99 && data.size_1 == (int)unitSize)
						|| (data.element_1 == 0 && data.race_1 == 0 && data.size_1 == 99))
						   ret *= data.value_1;
					}
					break;
				case 4: // DEFINE.CS−属性/種族/サイズのユニットのフィーバー時、ダメージが倍になる
					if(isFever)
					{
						if((data.element_1 != 0 && data.element_1 == (int)unitElm)
						|| (data.race_1 != 0 && data.race_1 == (int)unitRace)
						|| (data.size_1 != 99 && data.size_1 == (int)unitSize)
						|| (data.element_1 == 0 && data.race_1 == 0 && data.size_1 == 99))
										ret *= data.value_1;
					}
					break;
				// Types 5 and 6 require fever and an HP condition together.
				case 5: // DEFINE.CS−属性/種族/サイズのユニットのフィーバー中で、クレーンがHp50％以上の時ダメージが倍になる
					if(isFever && craneHpRate >= data.value_2)
					{
						if((data.element_1 != 0 && data.element_1 == (int)unitElm)
						|| (data.race_1 != 0 && data.race_1 == (int)unitRace)
						|| (data.size_1 != 99 && data.size_1 == (int)unitSize)
						|| (data.element_1 == 0 && data.race_1 == 0 && data.size_1 == 99))
										ret *= data.value_1;
					}
					break;
				case 6: // DEFINE.CS−属性/種族/サイズのユニットのフィーバー中で、クレーンがHp50％以下の時ダメージが倍になる
					if(isFever && craneHpRate <= data.value_2)
					{
						if((data.element_1 != 0 && data.element_1 == (int)unitElm)
						|| (data.race_1 != 0 && data.race_1 == (int)unitRace)
						|| (data.size_1 != 99 && data.size_1 == (int)unitSize)
						|| (data.element_1 == 0 && data.race_1 == 0 && data.size_1 == 99))
										ret *= data.value_1;
					}
					break;
				// The enemy-based types 11, 22 and 23 test the enemy's attributes and have no
				// all-unset clause, so a record with nothing set never matches them.
				case 11: // DEFINE.CS−敵の属性/種族/サイズのユニットに対してダメージが倍になる
					if((data.element_1 != 0 && data.element_1 == (int)enemyElm)
					|| (data.race_1 != 0 && data.race_1 == (int)enemyRace)
					|| (data.size_1 != 99 && data.size_1 == (int)enemySize))
									ret *= data.value_1;
					break;
				case 22: // DEFINE.CS−敵の属性/種族/サイズのユニットのクレーンが、Hp50％以上の時、ダメージが倍になる
					if(craneHpRate >= data.value_2)
					{
						if((data.element_1 != 0 && data.element_1 == (int)enemyElm)
						|| (data.race_1 != 0 && data.race_1 == (int)enemyRace)
						|| (data.size_1 != 99 && data.size_1 == (int)enemySize))
										ret *= data.value_1;
					}
					break;
				case 23: // DEFINE.CS−敵の属性/種族/サイズのユニットのクレーンが、Hp50％以下の時、ダメージが倍になる
					if(craneHpRate <= data.value_2)
					{
						if((data.element_1 != 0 && data.element_1 == (int)enemyElm)
						|| (data.race_1 != 0 && data.race_1 == (int)enemyRace)
						|| (data.size_1 != 99 && data.size_1 == (int)enemySize))
										ret *= data.value_1;
					}
					break;
			}
		}

		return ret;
	}

	// 回復相殺とダウン
	public float GetPowerDownHeal_PowerDown(float damage, CommonDefine.Element unitElm, CommonDefine.Race_Type unitRace, CommonDefine.Unit_Size unitSize)
	{
		// ret multiplies value_1 from every matching type 12 skill into a damage rate, and redown
		// multiplies value_2 into a heal rate.
		float ret = 1;
		float redown = 1;
		foreach (var data in _skillList)
		{
			if(data.skill_type != 12)
				continue;

			if ((data.element_1 != 0 && data.element_1 == (int)unitElm)
			    || (data.race_1 != 0 && data.race_1 == (int)unitRace)
			    || (data.size_1 != 99 && data.size_1 == (int)unitSize)
			    || (data.element_1 == 0 && data.race_1 == 0 && data.size_1 == 99))
			{
				ret *= data.value_1;	// ダメージの低下率
				redown *= data.value_2;	// 回復率
			}
		}

		// ダウンがあるなら
		if(damage > 0 && ret > 0 && ret < 1)
		{
			// For example, damage 1000 at rate 0.8 gives 800, so down is 200. A heal rate of 0.5
			// then queues 100, and a computed heal under 1 is raised to 1.
			int int_rate_damage = (int)(damage * ret);
			int down = (int)damage - int_rate_damage;
			_power_down_heal.Add(Mathf.Max(1, (int)((float)down * redown)));
			
			Debug.Log("power_down_heal:damae = " + damage + " ;rate = " + ret + " ;down = " + down + " ;add_heal = " + (int)((float)down * redown) + " ;sum = " + _power_down_heal);
		}
		
		// The rate is returned whether or not a heal was queued.
		return ret;
	}
	// ダメージ計算だけのためのPowerDOWN計算
	public float GetPowerDownHeal_PowerDown_OnlyCalc(float damage, CommonDefine.Element unitElm, CommonDefine.Race_Type unitRace, CommonDefine.Unit_Size unitSize)
	{
		float ret = 1;
		float redown = 1;
		foreach (var data in _skillList)
		{
			if(data.skill_type != 12)
				continue;
			
			if ((data.element_1 != 0 && data.element_1 == (int)unitElm)
			    || (data.race_1 != 0 && data.race_1 == (int)unitRace)
			    || (data.size_1 != 99 && data.size_1 == (int)unitSize)
			    || (data.element_1 == 0 && data.race_1 == 0 && data.size_1 == 99))
			{
				ret *= data.value_1;	// ダメージの低下率
				redown *= data.value_2;	// 回復率
			}
		}
		return ret;
	}

	/// <summary>
	/// The method copies the queued amounts into a new list the caller owns, then empties the
	/// queue. Each call therefore returns only the amounts queued since the previous call.
	/// </summary>
	public List<int> GetTurnheal(int crane_hp_max)
	{
		List<int> ret = new List<int>();
		
		foreach (int v in _power_down_heal)
		{
			ret.Add(v);
		}
		
		_power_down_heal.Clear();
		
		return ret;
	}

	// クレーンの防御力UP率を取得。条件を満たしているかもチェック
	public float GetCraneDeffenceup(CommonDefine.Element enemyElm, CommonDefine.Race_Type enemyRace, CommonDefine.Unit_Size enemySize, float craneHpRate)
	{
		// Types 7 to 9 test the enemy's attributes with the all-unset clause and multiply value_1
		// into the result, so a value of 0.5 halves the damage taken.
		float ret = 1;
		
		foreach(var data in _skillList)
		{
			switch(data.skill_type)
			{
				case 7: // DEFINE.CS−属性/種族/サイズのユニットから受けるダメージが半分になる（全エレメント含む）							
					if((data.element_1 != 0 && data.element_1 == (int)enemyElm)
					   || (data.race_1 != 0 && data.race_1 == (int)enemyRace)
					   || (data.size_1 != 99 && data.size_1 == (int)enemySize)
					   || (data.element_1 == 0 && data.race_1 == 0 && data.size_1 == 99))
					{
						ret *= data.value_1;
					}
					break;
				case 8: // DEFINE.CS−属性/種族/サイズのユニットから受けるダメージが半分になる。クレーンHpが50%以上
					if(craneHpRate >= data.value_2)
					{
						if((data.element_1 != 0 && data.element_1 == (int)enemyElm)
						   || (data.race_1 != 0 && data.race_1 == (int)enemyRace)
						   || (data.size_1 != 99 && data.size_1 == (int)enemySize)
						   || (data.element_1 == 0 && data.race_1 == 0 && data.size_1 == 99))
						{
							ret *= data.value_1;
						}
					}
					break;
				case 9: // DEFINE.CS−属性/種族/サイズのユニットから受けるダメージが半分になる。クレーンHpが50%以下
					if(craneHpRate <= data.value_2)
					{
						if((data.element_1 != 0 && data.element_1 == (int)enemyElm)
						   || (data.race_1 != 0 && data.race_1 == (int)enemyRace)
						   || (data.size_1 != 99 && data.size_1 == (int)enemySize)
						   || (data.element_1 == 0 && data.race_1 == 0 && data.size_1 == 99))
						{
							ret *= data.value_1;
						}
					}
					break;
				default:
					break;
			}
		}
		
		return ret;
	}
	
	// クレーンのHP_UP率を取得（属性・種族・サイズなし）
	public float GetCraneHpup()
	{
		float ret = 1;

		// Every type 10 skill applies with no attribute or HP condition.
		foreach(var data in _skillList)
		{
			if (data.skill_type == 10)
			{
				ret *= data.value_1;
			}
		}
		return ret;
	}
		
	// いくつかの条件によるユニットのフィーバーログ据置き
	public float GetAdditiveFever(CommonDefine.Element unitElm, CommonDefine.Race_Type unitRace, CommonDefine.Unit_Size unitSize, float craneHpRate)
	{
		// The result starts at 0 and sums value_1, so matching skills of 0.1 and 0.2 give 0.3.
		// None of these types has an all-unset clause.
		float ret = 0;
		
		foreach(var data in _skillList)
		{
			switch(data.skill_type)
			{
				case 15:// DEFINE.CS−属性/種族/サイズのフィーバーログが据え置かれる
					if((data.element_1 != 0 && data.element_1 == (int)unitElm)
					   || (data.race_1 != 0 && data.race_1 == (int)unitRace)
					   || (data.size_1 != 99 && data.size_1 == (int)unitSize))
					{
						ret += data.value_1;
					}
					break;
				case 30:// DEFINE.CS−Hp50％以上の時、属性・種族・サイズフィーバーログが据え置かれる
					if(craneHpRate >= data.value_2)
					{
						if((data.element_1 != 0 && data.element_1 == (int)unitElm)
						 || (data.race_1 != 0 && data.race_1 == (int)unitRace)
						 || (data.size_1 != 99 && data.size_1 == (int)unitSize))
						{
							ret += data.value_1;
						}
					}
					break;
				case 31:// DEFINE.CS−Hp50％以下の時、属性・種族・サイズフィーバーログが据え置かれる
					if(craneHpRate <= data.value_2)
					{
						if((data.element_1 != 0 && data.element_1 == (int)unitElm)
						 || (data.race_1 != 0 && data.race_1 == (int)unitRace)
						 || (data.size_1 != 99 && data.size_1 == (int)unitSize))
						{
							ret += data.value_1;
						}
					}
					break;
			}
		}
		return ret;
	}

	// アーム攻撃力UP
	public float GetArmPowerupRate(float craneHpRate)
	{
		// Type 19 always applies, type 26 needs HP at or above value_2, and type 27 needs HP at or
		// below it.
		float ret = 1;

	 	foreach(var data in _skillList)
		{
			switch(data.skill_type)
			{
				case 19:
					ret *= data.value_1;
					break;
				case 26:
					if(craneHpRate >= data.value_2)
					{
						ret *= data.value_1;
					}
					break;
				case 27:
					if(craneHpRate <= data.value_2)
					{
						ret *= data.value_1;
					}
					break;
			}
		}

		return ret;
	}

	// クレーン重量上昇率
	public float GetCraneWeightupRate(float craneHpRate)
	{
		// Type 20 always applies, and types 28 and 29 follow the same inclusive HP checks against
		// value_2.
		float ret = 1;
		foreach(var data in _skillList)
		{
			switch(data.skill_type)
			{
				case 20:
					ret *= data.value_1;
					break;
				case 28:
					if(craneHpRate >= data.value_2)
					{
						ret *= data.value_1;
					}
					break;
				case 29:
					if(craneHpRate <= data.value_2)
					{
						ret *= data.value_1;
					}
					break;
			}
		}
		
		return ret;
	}	
	
	// 鐘獲得率
	public float GetBellupRate()
	{
		// Every type 16 skill multiplies in with no condition.
		float ret = 1;

		foreach(var data in _skillList)
		{
			if (data.skill_type == 16)
			{
				ret *= data.value_1;
			}
		}

		return ret;
	}
	
	// 経験値獲得増減
	public float GetExpupRate()
	{
		// Every type 17 skill multiplies in with no condition.
		float ret = 1;

		foreach(var data in _skillList)
		{
			if (data.skill_type == 17)
			{
				ret *= data.value_1;
			}
		}

		return ret;
	}
	
	// クレーン回復力増減
	public float GetCraneHealup(float craneHpRate)
	{
		// Type 18 always applies, type 24 needs HP at or above value_2, and type 25 needs HP at or
		// below it.
		float ret = 1;
		
		foreach(var data in _skillList)
		{
			switch(data.skill_type)
			{
				case 18:
					ret *= data.value_1;
					break;
				case 24:
					if(craneHpRate >= data.value_2)
					{
						ret *= data.value_1;
					}
					break;
				case 25:
					if(craneHpRate <= data.value_2)
					{
						ret *= data.value_1;
					}
					break;
			}
		}
		return ret;
	}

	// ユニット攻撃力増減
	public int GetModefyAttack(int unit_id, int attack_ave)
	{
		int skill_type = 0;
		// Only the two listed unit ids map to a skill type, and any other id returns 0 without
		// scanning the list.
		switch(unit_id)
		{
			case 100001:
				skill_type = 13;
				break;
			case 100002:
				skill_type = 14;
				break;
			default:
				return 0;
		}

		float ret = 0;
		
		foreach(var data in _skillList)
		{
			if (data.skill_type == skill_type)
			{
				// Each matching skill adds a share of the average attack plus a flat bonus, each
				// only when positive. For example, attack_ave 200 with value_1 0.1 and value_2 5
				// adds 25.
				if(data.value_1 > 0)
				{
					ret += attack_ave * data.value_1;
				}
				if(data.value_2 > 0)
				{
					ret += data.value_2;
				}
			}
		}
		
		// A total of zero or less returns 0, and a positive total is truncated to int.
		if (ret <= 0)
		{
			return 0;
		}

		return (int)ret;
	}
}
