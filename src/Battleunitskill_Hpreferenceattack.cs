/// <summary>
/// UnitSkillTypeTuriup
/// </summary>
///<remarks>
///　スキル名：起死回生<br/>
///　クレーンの減ったHPの量に比例して、ユニットの威力をあげる<br/>
/// </remarks>
using UnityEngine;

public class Battleunitskill_Hpreferenceattack : BattleUnitSkillBase
{
	private CommonDefine.Effect _followEffect;

	//スキル初期化処理
	protected override void _Initialize()
	{
		// Stays 0 until Execute works out the multiplier from the crane's HP.
		_skillAttack._damage_value = 0;
		// The trail effect is offset from Ef_Mskill_Afire by the element id minus one.
		_followEffect = (CommonDefine.Effect)( (int)CommonDefine.Effect.Ef_Mskill_Afire + (int)( _data.elementId_ ) - 1 );
		int en = _skilldata.element_1;
		if ( en != 0 )
		{
			_skillAttack._element = (CommonDefine.Element)en;
			_skillAttack._effect[ 0 ] = (CommonDefine.Effect)( en - 1 + (int)CommonDefine.Effect.Ef_Firebig );
			_followEffect = (CommonDefine.Effect)( en - 1 + (int)CommonDefine.Effect.Ef_Mskill_Afire );

		}
	}

	//スキル実行処理
	protected override void	_Execute( BattleUnitBase bub )
	{
		// This is the fraction of HP lost. For example, 1000 max with 250 left gives 0.75.
		float rate = ( _crane.crane_data.calced_hp - _crane.hp_current ) / (float)_crane.crane_data.calced_hp;
		// Mathf.Lerp clamps the rate to between 0 and 1. Full HP gives 1.0, and with value_1 = 3
		// and rate 0.75 the result is 2.5.
		_skillAttack._damage_value = Mathf.Lerp( 1.0f, _skilldata.value_1, rate );
		bub._skillAttack = _skillAttack;

	}

	//Thrown前の処理
	public override void _BeforeUnitThrow( BattleUnitBase bub )
	{
		// The trail effect plays only while a skill throw is still pending.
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
