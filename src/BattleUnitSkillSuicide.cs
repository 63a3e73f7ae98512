/*
 * Battle skills that act when a unit is thrown. The two self-destruct variants hand the unit a
 * prepared attack, set the crane's damage rate and play a destruct effect. The summon family
 * instead asks the summon manager to spawn a chosen item. Each skill prepares its data in
 * _Initialize and applies it in _Execute. _BeforeUnitThrow attaches a trailing effect to the unit
 * while _isOnExecute holds, and _OnUnitThrown clears that flag, so the effect follows only the
 * throw in which the skill fired.
 */
using UnityEngine;
using CommonDefine;

/// <summary>
/// 自爆攻撃
/// </summary>
public class Battleunitskill_Suicideattack : BattleUnitSkillBase
{
	CommonDefine.Effect _followEffect;
	
	protected override void _Initialize()
	{
		// Scales the base attack by value_1 from the skill data; for example, a damage of 200 with
		// value_1 of 1.5 becomes 300.
		_skillAttack._damage_value *= _skilldata.value_1;
		// Follow effects are laid out in element order starting at the fire entry, so element id 1
		// maps to Ef_Mskill_Afire itself and each later id steps one entry further.
		_followEffect = CommonDefine.Effect.Ef_Mskill_Afire + (int)_data.elementId_ - 1;
		
		// A non-None element_1 overrides the unit's own element for the attack, its hit effect and
		// the follow effect together. For example, element 1 gives Ef_Fire and Ef_Mskill_Afire
		// whatever the unit's own element is.
		int elem = _skilldata.element_1;
		if(elem != (int)CommonDefine.Element.Element_None)
		{
			_skillAttack._element = (CommonDefine.Element)elem;
			_skillAttack._effect[0] = elem - 1 + CommonDefine.Effect.Ef_Fire;
			_followEffect = CommonDefine.Effect.Ef_Mskill_Afire + elem - 1;
		}
	}
	protected override void _Execute(BattleUnitBase bub)
	{
		// Hands the unit the attack prepared in _Initialize before the crane and effect changes.
		bub._skillAttack = _skillAttack;
		_crane.DamageRate(1.0f, Element.Element_None, Race_Type.Race_Type_None, Unit_Size.Unit_Size_None);//クレーンに与えるダメージを100%上昇
		_effects.play(Effect.Ef_Destruct, Vector3.zero);
	}
	public override void _BeforeUnitThrow(BattleUnitBase bub)
	{
		// The follow effect is attached only while the skill is executing, and it is parented to
		// the unit's transform so it moves with the unit.
		if(_isOnExecute)
		{
			_effects.playOnParent(_followEffect, bub._transform);
		}
	}
	protected override void _OnUnitThrown(BattleUnitBase bub)
	{
		// Clearing the flag after the throw stops _BeforeUnitThrow from attaching the effect to
		// later throws.
		if(_isOnExecute)
		{
			_isOnExecute = false;
		}
	}
}

/// <summary>
/// 自爆引力
/// </summary>
public class Battleunitskill_Suicidegravity : BattleUnitSkillBase
{
	Effect _followEffect;
	
	protected override void _Initialize()
	{
		// In this variant, value_2 sets the attack's gravity and value_1 the crane damage rate
		// passed in _Execute. The follow effect is fixed rather than chosen by element.
		_followEffect = CommonDefine.Effect.Ef_Mskill01;
		_skillAttack._gravity = _skilldata.value_2; //引力
		_skillAttack._effect[0] = Effect.Ef_Haole01;
	}
	protected override void _Execute(BattleUnitBase bub)
	{
		bub._skillAttack = _skillAttack;
		_crane.DamageRate(_skilldata.value_1, Element.Element_None, Race_Type.Race_Type_None, Unit_Size.Unit_Size_None);
		_effects.play(Effect.Ef_Destruct, Vector3.zero);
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
}


/// <summary>
/// 召喚系
/// </summary>
public class Battleunitskill_SummonBase : BattleUnitSkillBase
{
	/// <summary>
	/// Defaults used if a subclass never calls SetSummonState: item value 1, one summon, element 0
	/// and value 0.
	/// </summary>
	private int _summon_item = 1;
	private int _summon_num = 1;
	private int _summon_elem = 0;
	private float _summon_value = 0f;

	/// <summary>
	/// Subclasses call this from _Initialize so the state is set before _Execute passes it on. The
	/// item is stored as its int value.
	/// </summary>
	protected void SetSummonState(Quest_Battle_Item item, int summon_num, int elem = 0, float value = 0f)
	{
		_summon_item = (int)item;
		_summon_num = summon_num;
		_summon_elem = elem;
		_summon_value = value;
	}

	protected override void _Execute(BattleUnitBase bub)
	{
		// Every summon skill ends here, and the manager receives the stored item, count, element
		// and value unchanged.
		_manager._unit_manager._summon_manager.Summon(_summon_item, _summon_num, _summon_elem, _summon_value);
	}
	protected override void _OnUnitThrown(BattleUnitBase bub)
	{
		if(_isOnExecute)
		{
			_isOnExecute = false;
		}
	}
}

/// <summary>
/// 爆弾召喚
/// </summary>
public class Battleunitskill_Summonbomb : Battleunitskill_SummonBase
{
	protected override void _Initialize()
	{
		Quest_Battle_Item item = Quest_Battle_Item.Quest_Battle_Item_Bomb_N;
		// Maps element_1 to the matching bomb item; None and any unlisted element fall back to the
		// N bomb.
		switch((Element)_skilldata.element_1)
		{
			case Element.Element_Fire:
				item = Quest_Battle_Item.Quest_Battle_Item_Bomb_F;//爆弾
				break;
			case Element.Element_Wood:
				item = Quest_Battle_Item.Quest_Battle_Item_Bomb_G;//爆弾
				break;
			case Element.Element_Water:
				item = Quest_Battle_Item.Quest_Battle_Item_Bomb_W;//爆弾
				break;
			case Element.Element_Light:
				item = Quest_Battle_Item.Quest_Battle_Item_Bomb_L;//爆弾
				break;
			case Element.Element_Darkness:
				item = Quest_Battle_Item.Quest_Battle_Item_Bomb_D;//爆弾
				break;
			default:
				item = Quest_Battle_Item.Quest_Battle_Item_Bomb_N;//爆弾
				break;
		}
		// value_1 is truncated to the summon count, so 2.7 gives 2. value_2 is passed through as
		// the summon value, and the element argument stays 0 because the element already decides
		// the item.
		SetSummonState(item, (int)_skilldata.value_1, 0, _skilldata.value_2);
	}
}

/// <summary>
/// 連結球召喚
/// </summary>
public class Battleunitskill_Summonconnectionball : Battleunitskill_SummonBase
{
	protected override void _Initialize()
	{
		// Only the count is set here; element and value keep the defaults of 0.
		SetSummonState(Quest_Battle_Item.Quest_Battle_Item_Chain, (int)_skilldata.value_1);
	}
}

/// <summary>
/// コネクティヴ召喚
/// </summary>
public class Battleunitskill_Summonconnective : Battleunitskill_SummonBase
{
	protected override void _Initialize()
	{
		SetSummonState(Quest_Battle_Item.Quest_Battle_Item_Connective, (int)_skilldata.value_1);
	}
}

/// <summary>
/// コントロール球召喚
/// </summary>
public class Battleunitskill_Summoncontrollball : Battleunitskill_SummonBase
{
	protected override void _Initialize()
	{
		SetSummonState(Quest_Battle_Item.Quest_Battle_Item_Touchmove, (int)_skilldata.value_1);
	}
}

/// <summary>
/// 巨大玉召喚
/// </summary>
public class Battleunitskill_Summongiantball : Battleunitskill_SummonBase
{
	protected override void _Initialize()
	{
		SetSummonState(Quest_Battle_Item.Quest_Battle_Item_Unitgiant, (int)_skilldata.value_1);
	}
}

/// <summary>
/// 回復球召喚
/// </summary>
public class Battleunitskill_Summonhealball : Battleunitskill_SummonBase
{
	protected override void _Initialize()
	{
		SetSummonState(Quest_Battle_Item.Quest_Battle_Item_Heal, (int)_skilldata.value_1);
	}
}

/// <summary>
/// 力召喚
/// </summary>
public class Battleunitskill_Summonpowerstone : Battleunitskill_SummonBase
{
	protected override void _Initialize()
	{
		// Like the weight stone, this passes value_2 on as the summon value, which the other ball
		// summons leave at 0.
		SetSummonState(Quest_Battle_Item.Quest_Battle_Item_Cranepower, (int)_skilldata.value_1, 0, _skilldata.value_2);
	}
}

/// <summary>
/// 縮小球召喚
/// </summary>
public class Battleunitskill_Summonscaledown : Battleunitskill_SummonBase
{
	protected override void _Initialize()
	{
		SetSummonState(Quest_Battle_Item.Quest_Battle_Item_Scaledown, (int)_skilldata.value_1);
	}
}

/// <summary>
/// シャッフル球召喚
/// </summary>
public class Battleunitskill_Summonshuffleball : Battleunitskill_SummonBase
{
	protected override void _Initialize()
	{
		SetSummonState(Quest_Battle_Item.Quest_Battle_Item_Shuffle, (int)_skilldata.value_1);
	}
}

/// <summary>
/// 重量down球召喚
/// </summary>
public class Battleunitskill_Summonweightdown : Battleunitskill_SummonBase
{
	protected override void _Initialize()
	{
		SetSummonState(Quest_Battle_Item.Quest_Battle_Item_Weightdown, (int)_skilldata.value_1);
	}
}

/// <summary>
/// 重量召喚
/// </summary>
public class Battleunitskill_Summonweightstone : Battleunitskill_SummonBase
{
	protected override void _Initialize()
	{
		SetSummonState(Quest_Battle_Item.Quest_Battle_Item_Craneweight, (int)_skilldata.value_1, 0, _skilldata.value_2);
	}
}
