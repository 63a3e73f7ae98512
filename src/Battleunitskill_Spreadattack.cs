/// <summary>
/// UnitSkillTypeAnnihilation
/// </summary>
///<remarks>
///　スキル名：全体攻撃<br/>
///　威力を下げて、対象全員に攻撃を行う<br/>
/// </remarks>
using UnityEngine;

public class Battleunitskill_Spreadattack : BattleUnitSkillBase
{
	private CommonDefine.Effect _followEffect;

	//スキル初期化処理
	protected override void	_Initialize()
	{
		// Scales the existing damage value by value_1.
		_skillAttack._damage_value *= _skilldata.value_1;
		_followEffect = (CommonDefine.Effect)( (int)CommonDefine.Effect.Ef_Mskill_Afire + (int)( _data.elementId_ ) - 1 );
		// The first effect is offset from Ef_Fireall by the element id minus one.
		_skillAttack._effect[ 0 ] = (CommonDefine.Effect)( (int)_data.elementId_ - 1 + (int)CommonDefine.Effect.Ef_Fireall );

		int en = _skilldata.element_1;
		if ( en != 0 )
		{
			// An element_1 other than 0 replaces the element, the area effect and the trail, all
			// offset by en minus one.
			_skillAttack._effect[ 0 ] = (CommonDefine.Effect)( en - 1 + (int)CommonDefine.Effect.Ef_Fireall );
			_skillAttack._element = (CommonDefine.Element)en;
			_followEffect = (CommonDefine.Effect)( en - 1 + (int)CommonDefine.Effect.Ef_Mskill_Afire );
		}

		// Marks the attack to hit every target.
		_skillAttack._spread = true;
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
			// The trail effect is parented to the thrown unit and plays only while the skill throw
			// is pending.
			_effects.playOnParent( _followEffect, bub._transform );
		}
	}

	//Thrown時の処理
	protected override void _OnUnitThrown(BattleUnitBase bub)
	{
		if( _isOnExecute )
		{
			_isOnExecute = false;
		}
	}
}
