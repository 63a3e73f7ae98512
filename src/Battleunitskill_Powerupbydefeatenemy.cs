/// <summary>
/// UnitSkillTypeMagnet
/// </summary>
///<remarks>
///　スキル名：撃破アップ<br/>
///　敵を倒すたびにユニットの威力が上がります。<br/>
/// </remarks>
using UnityEngine;

public class Battleunitskill_Powerupbydefeatenemy : BattleUnitSkillBase
{
	private CommonDefine.Effect	_followEffect;
	private bool	_currentTurn;

	//スキル初期化処理
	protected override void	_Initialize()
	{
		// The trail effect comes from the unit's element unless element_1 overrides it below.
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

	protected override void _CountTurn(bool is_to_start_fever)
	{
		// Each counted turn, including fever starts, copies the skill attack's damage value into
		// the normal attack of each of this skill's own units.
		foreach ( var b in _unitBase )
		{
			b._normalAttack._damage_value = _skillAttack._damage_value;
		}
	}
}
