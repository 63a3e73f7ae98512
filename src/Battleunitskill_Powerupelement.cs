/// <summary>
/// UnitSkillTypeTriup
/// </summary>
///<remarks>
///　スキル名：属性撃破アップ<br/>
///　対象属性のユニットを倒すと、ユニットの威力がアップする<br/>
/// </remarks>
using UnityEngine;


public class Battleunitskill_Powerupelement : BattleUnitSkillBase
{
	private CommonDefine.Effect _followEffect;


	//スキル初期化処理
	protected override void	_Initialize()
	{
		// The base multiplier is 1.0. The bonus is applied through _kill_value, which comes from
		// value_1, against _kill_element.
		_skillAttack._damage_value = 1.0f;
		_skillAttack._kill_value = _skilldata.value_1;
		_skillAttack._kill_element = (CommonDefine.Element)_skilldata.element_1;

		// en starts as the attack's current element. The switch swaps it for a paired element:
		// Fire gives Water, Wood gives Fire, Water gives Wood, Light gives Darkness and Darkness
		// gives Light. Any other kill element leaves en unchanged.
		CommonDefine.Element en = _skillAttack._element;
		switch( _skillAttack._kill_element )
		{
			case CommonDefine.Element.Element_Fire:
				en = CommonDefine.Element.Element_Water;
				break;
			case CommonDefine.Element.Element_Wood:
				en = CommonDefine.Element.Element_Fire;
				break;
			case CommonDefine.Element.Element_Water:
				en = CommonDefine.Element.Element_Wood;
				break;
			case CommonDefine.Element.Element_Light:
				en = CommonDefine.Element.Element_Darkness;
				break;
			case CommonDefine.Element.Element_Darkness:
				en = CommonDefine.Element.Element_Light;
				break;
		}

		// Both effects are offset from their base effect by (int)en minus one, so the visuals
		// follow the paired element rather than the target element.
		_skillAttack._effect[ 0 ] = (CommonDefine.Effect)( (int)en - 1 + (int)CommonDefine.Effect.Ef_Firebig  );
		_followEffect = (CommonDefine.Effect)( (int)en - 1 + (int)CommonDefine.Effect.Ef_Mskill_Afire );

		// race_1 is cast to a race type and stored as a second kill condition.
		_skillAttack._kill_tribal = (CommonDefine.Race_Type)_skilldata.race_1;
	}

	//スキル実行処理
	protected override void	_Execute( BattleUnitBase bub )
	{
		bub._skillAttack = _skillAttack;
	}

	//Thrown前の処理
	public override void _BeforeUnitThrow( BattleUnitBase bub )
	{
		if ( _isOnExecute )
		{
			_effects.playOnParent( _followEffect, bub._transform );
		}
	}

	//Thrown時の処理
	protected override void	_OnUnitThrown( BattleUnitBase bub )
	{
		if( _isOnExecute )
		{
			_isOnExecute = false;
		}
	}
}
