/*
 * Gathers the crane skill master records for a crane and answers battle queries by scanning them
 * by skill_type: damage and power rates multiply, and heals add up. A missing crane or skill falls
 * back to skill 1, and type 80000 expands into the two skills named by its values, recursively.
 */
using UnityEngine;
using System.Collections.Generic;

public class CraneSkill
{
	/// <summary>
	/// Must be set before GetTurnheal or CheckThrowHeal, whose percentage parts scale it.
	/// </summary>
	public int _crane_max_hp { get; set; }
	public CraneSkill(int m_crane_id)
	{
		_m_skills = new List<Param_m_crane_skill>();
		Param_m_crane cd = MasterData.getCraneData(m_crane_id);
		if (cd == null)
		{
			_m_skills.Add(MasterData.getCraneSkillData(1));
		}
		else
		{
			CreateSkill(cd.m_crane_skill_id);
		}
	}
	public void Clear()
	{
		_m_skills.Clear();
	}
	int _heal_by_throw = 0;
	private void CreateSkill(int m_crane_skill_id)
	{
		Param_m_crane_skill cs = MasterData.getCraneSkillData(m_crane_skill_id);
		if (cs == null)
		{
			_m_skills.Add(MasterData.getCraneSkillData(1));
		}
		else if (cs.skill_type == 80000)
		{
			CreateSkill((int)cs.value_1);
			CreateSkill((int)cs.value_2);
		}
		else
		{
			_m_skills.Add(cs);
		}
	}
	public float DamageDown(CommonDefine.Element unitElm, CommonDefine.Race_Type unitRace, CommonDefine.Unit_Size unitSize)
	{
		float rate = 1f;
		foreach (Param_m_crane_skill skill in _m_skills)
		{
			switch (skill.skill_type)
			{
			case 1:
				// Applies when the element, race or size matches a non-default field, or when all
				// three are defaults (0, 0, 99), meaning any unit.
				if ((skill.element_1 != 0 && skill.element_1 == (int)unitElm) || (skill.race_1 != 0 && skill.race_1 == (int)unitRace) || (skill.size_1 != 99 && skill.size_1 == (int)unitSize)
				    || (skill.element_1 == 0 && skill.race_1 == 0 && skill.size_1 == 99))
				{
					// Reductions of 0.2 and 0.1 give 0.8 × 0.9 = 0.72.
					rate *= (1 - skill.value_1);
				}
				break;
			}
		}
		return rate;
	}
	public float GetArmPowerupRate(List<BattleUnitBase> unit_list)
	{
		if (unit_list == null) return 1f;
		List<BattleUnitBase> horeist = unit_list.FindAll(a => a._isOnCrane == true);
		float rate = 1f;
		foreach (Param_m_crane_skill skill in _m_skills)
		{
			switch (skill.skill_type)
			{
			case 2:
				// The all-default test sits outside Exists, so such a skill applies even when no
				// unit is on the crane.
				if (horeist.Exists(a => (skill.element_1 != 0 && skill.element_1 == (int)a._unitData.elementId_) ||
				(skill.race_1 != 0 && skill.race_1 == (int)a._unitData.tribal_) ||
				(skill.size_1 != 99 && skill.size_1 == (int)a._unitData.size_)) ||
				(skill.element_1 == 0 && skill.race_1 == 0 && skill.size_1 == 99))
				{
					rate *= skill.value_1;
				}
				break;
			}
		}
		return rate;
	}
	public int GetTurnheal()
	{
		int heal = 0;
		foreach (Param_m_crane_skill skill in _m_skills)
		{
			switch (skill.skill_type)
			{
			case 3:
				heal += (int)(_crane_max_hp * skill.value_2);
				heal += (int)skill.value_1;
				break;
			}
		}
		// Throw heal gathered by CheckThrowHeal is paid out once and reset here.
		heal += _heal_by_throw;
		_heal_by_throw = 0;
		return heal;
	}
	public float GetGradeupRateGiantBall()
	{
		float rate = 1f;
		foreach (Param_m_crane_skill skill in _m_skills)
		{
			switch (skill.skill_type)
			{
			case 6:
				rate *= skill.value_1;
				break;
			}
		}
		return rate;
	}
	public void CheckThrowHeal(CommonDefine.Element unitElm, CommonDefine.Race_Type unitRace, CommonDefine.Unit_Size unitSize)
	{
		foreach (Param_m_crane_skill skill in _m_skills)
		{
			switch (skill.skill_type)
			{
			case 9:
				if ((skill.element_1 != 0 && skill.element_1 == (int)unitElm) || (skill.race_1 != 0 && skill.race_1 == (int)unitRace) || (skill.size_1 != 99 && skill.size_1 == (int)unitSize)
				    || (skill.element_1 == 0 && skill.race_1 == 0 && skill.size_1 == 99))
				{
					_heal_by_throw += (int)skill.value_1 + (int)(_crane_max_hp * skill.value_2);
				}
				break;
			}
		}
	}
	public float GetComboPowerup()
	{
		float rate = 1f;
		foreach (Param_m_crane_skill skill in _m_skills)
		{
			switch (skill.skill_type)
			{
			case 8:
				rate *= skill.value_1;
				break;
			}
		}
		// Returns only the bonus: 1.2 and 1.1 give 1.32, so 0.32.
		return rate - 1f;
	}
	/// <summary>
	/// -1 means not computed; a zero total is put back to -1, so it is recounted on each call.
	/// </summary>
	int _shield_flag = -1;
	public bool IsShield(int seach_shield = 0)
	{
		if (_shield_flag < 0)
		{
			_shield_flag = 0;
			foreach (Param_m_crane_skill skill in _m_skills)
			{
				if (skill.skill_type == 7)
				{
					_shield_flag += (int)skill.value_1;
				}
			}
			if (_shield_flag == 0)
			{
				_shield_flag = -1;
			}
		}
		if (seach_shield == 0) return _shield_flag > 0;
		// seach_shield picks a decimal digit: with a total of 120, a value of 10 gives 12 % 10 =
		// 2, true, while 1 gives 0, false.
		int shield = _shield_flag / seach_shield;
		int flag = shield % 10;
		return flag > 0;
	}
	private List<Param_m_crane_skill> _m_skills;
}
