/*
 * Two support skills that last a set number of turns. One adds an attack boost to the shared
 * BatlleUnitEnchanceData._selfList; the other adds a heal entry to the crane's _skillHeal list.
 * _Execute starts the count from value_2 and shows a skill icon. _CountTurn removes the entry once
 * the count reaches zero and ignores calls made when fever starts.
 */
using UnityEngine;
using CommonDefine;

/// <summary>
/// サポート
/// </summary>
public class Battleunitskill_Supportelement : BattleUnitSkillBase
{
	CommonDefine.Effect _followEffect;
	BatlleUnitEnchanceData _attack;
	UIBattleSkillIconManager.eSkillIcon _icon;
	
	protected override void _Initialize()
	{
		_followEffect = CommonDefine.Effect.Ef_Mskill_Afire + (int)_data.elementId_ - 1;
		_skillAttack._effect[0] = (int)_data.elementId_ - 1 + CommonDefine.Effect.Ef_Fire;
		_attack = new BatlleUnitEnchanceData();
		_attack.attack = _skilldata.value_1;
		_attack.turn = -1;
		_attack.size = Unit_Size.Unit_Size_None;
		_attack.race = (Race_Type)_skilldata.race_1;
		_attack.elm = (Element)_skilldata.element_1;
		// The icon follows the boost's filter. An element picks its element icon counted from
		// fire; otherwise a race picks its tribe icon counted from tribe01.
		if(_attack.elm != Element.Element_None)
		{
			_icon = UIBattleSkillIconManager.eSkillIcon.icon_element_l_fire + (int)_attack.elm - 1;
		}
		else if(_attack.race != Race_Type.Race_Type_None)
		{
			_icon = UIBattleSkillIconManager.eSkillIcon.icon_tribe01 + (int)_attack.race - 1;
		}
		if(_skillTurn >= 0)
		{
			BatlleUnitEnchanceData._selfList.Add(_attack);
		}
	}
	protected override void _Execute(BattleUnitBase bub)
	{
		_skillTurn = (int)_skilldata.value_2; //ターン
		bub._skillAttack = _skillAttack;
		BatlleUnitEnchanceData._selfList.Add(_attack);
		_icons.AddState(_icon, _skillTurn);
	}
	
	public override void _BeforeUnitThrow(BattleUnitBase bub)
	{
		if(_isOnExecute)
		{
			_effects.playOnParent(_followEffect, bub._transform);
		}
	}
	
	protected override void _OnUnitThrown(BattleUnitBase bub)
	{
		if(_isOnExecute)
		{
			_isOnExecute = false;
		}
	}
	protected override void _CountTurn(bool is_to_start_fever)
	{
		if(is_to_start_fever)  return;
		// With value_2 of 3, the boost is removed on the third counted turn.
		_skillTurn--;
		if(_skillTurn <= 0)
		{
			BatlleUnitEnchanceData._selfList.Remove(_attack);
		}
	}
}

/// <summary>
/// クレーン回復
/// </summary>
public class Battleunitskill_Supporthealing : BattleUnitSkillBase
{
	CraneController.CraneSkillHeal _skillHeal;
	
	protected override void _Initialize()
	{
		_skillHeal = new CraneController.CraneSkillHeal();
		_skillHeal._heal = _skilldata.value_1;
		_skillHeal._turn = -1;
		_skillAttack._effect.Clear();
		_skillAttack._effect.Add(CommonDefine.Effect.Ef_KaifukuFire + (int)_data.elementId_ - 1);
	}
	protected override void _Execute(BattleUnitBase bub)
	{
		Sound.Instance.playSe(eSe.b_se36);
		
		_skillTurn = (int)_skilldata.value_2; //ターン
		// The heal entry's own turn count runs one past the skill's, so it is 4 when value_2 is 3.
		_skillHeal._turn = _skillTurn + 1;
		bub._skillAttack = _skillAttack;
		_icons.AddState(UIBattleSkillIconManager.eSkillIcon.Skill_CraneIcon01, _skillTurn);
		_crane._skillHeal.Add(_skillHeal);
	}
	protected override void _OnUnitThrown(BattleUnitBase bub)
	{
		if(_isOnExecute)
		{
			_isOnExecute = false;
		}
	}
	protected override void _CountTurn(bool is_to_start_fever)
	{
		if(is_to_start_fever)  return;
		_skillTurn--;
		if(_skillTurn <= 0)
		{
			_crane._skillHeal.Remove(_skillHeal);
		}
	}
}
