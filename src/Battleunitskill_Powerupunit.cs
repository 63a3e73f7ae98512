/// <summary>
/// UnitSkillTypeUp
/// </summary>
///<remarks>
///　スキル名：攻撃アップ<br/>
///　ユニットの威力をあげる<br/>
/// </remarks>
using UnityEngine;

public class Battleunitskill_Powerupunit : BattleUnitSkillBase
{
	private CommonDefine.Effect	_followEffect;

	//スキル初期化処理
	protected override void	_Initialize()
	{
		// Scales the existing damage value by value_1.
		_skillAttack._damage_value *= _skilldata.value_1;
		_followEffect = (CommonDefine.Effect)( (int)CommonDefine.Effect.Ef_Mskill_Afire + (int)( _data.elementId_ ) - 1 );

		int en = _skilldata.element_1;
		if ( en != 0 )
		{
			// An element_1 of 0 keeps the unit's element and trail. Any other value overrides the
			// element, the first effect and the trail.
			_skillAttack._element = (CommonDefine.Element)en;
			_skillAttack._effect[ 0 ] = (CommonDefine.Effect)( en - 1 + (int)CommonDefine.Effect.Ef_Firebig );
			_followEffect = (CommonDefine.Effect)( en - 1 + (int)CommonDefine.Effect.Ef_Mskill_Afire );
		}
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
			// Plays only while the skill throw is pending, and is parented so that it follows the
			// unit.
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
