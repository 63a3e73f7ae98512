/// <summary>
/// UnitSkillTypePenetration
/// </summary>
///<remarks>
///　スキル名：貫通<br/>
///　貫通攻撃を行う<br/>
/// </remarks>
using UnityEngine;

public class Battleunitskill_Penetration : BattleUnitSkillBase
{
	private CommonDefine.Effect _followEffect;

	//スキル初期化処理
	protected override void _Initialize()
	{
		// Scales the existing damage value by value_1.
		_skillAttack._damage_value *= _skilldata.value_1;
		_followEffect = (CommonDefine.Effect)((int)CommonDefine.Effect.Ef_Mskill_Afire + (int)(_data.elementId_) - 1);

		int en = _skilldata.element_1;
		if( en != 0 )
		{
			_skillAttack._element = (CommonDefine.Element)en;
			// With an element override, effects are offset from Ef_Firebig and Ef_Mskill_Afire by
			// en minus one, so en = 1 picks those two effects themselves.
			_skillAttack._effect[ 0 ] = (CommonDefine.Effect)( en - 1 + (int)CommonDefine.Effect.Ef_Firebig );
			_followEffect = (CommonDefine.Effect)( en - 1 + (int)CommonDefine.Effect.Ef_Mskill_Afire );
		}

		// The splinter effect is appended after the element effect at index 0.
		_skillAttack._effect.Add( CommonDefine.Effect.Ef_Splinter01 );
		_skillAttack._penetrate = true;
	}

	//スキル実行処理
	protected override void _Execute( BattleUnitBase bub )
	{
		bub._skillAttack = _skillAttack;
	}

	//Thrown前の処理
	public override void _BeforeUnitThrow( BattleUnitBase bub )
	{
		if ( _isOnExecute )
		{
			// The trail effect is parented to the unit's transform so that it follows the throw.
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
