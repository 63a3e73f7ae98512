/// <summary>
/// UnitSkillTypePercentageattack
/// </summary>
///<remarks>
///　スキル名：重ショット<br/>
///　威力を下げて、影響力をアップさせる<br/>
/// </remarks>
using UnityEngine;

public class Battleunitskill_Percentageattack : BattleUnitSkillBase
{
	private CommonDefine.Effect _followEffect;

	//スキル初期化処理
	protected override void _Initialize()
	{
		// The same trail effect is used whatever the element.
		_followEffect = CommonDefine.Effect.Ef_Mskill01;
		_skillAttack._gravity = _skilldata.value_1;
		// The first effect is fixed as well, so the unit's element plays no part in this skill's
		// visuals.
		_skillAttack._effect[ 0 ] = CommonDefine.Effect.Ef_Haole01;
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
	protected override void _OnUnitThrown(BattleUnitBase bub)
	{
		if( _isOnExecute )
		{
			_isOnExecute = false;
		}
	}
}
