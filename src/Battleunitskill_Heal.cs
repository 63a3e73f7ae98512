/// <summary>
/// UnitSkillTypeHealhp
/// </summary>
///<remarks>
///　スキル名：小回復<br/>
///　クレーンのHPを回復させる<br/>
/// </remarks>
using UnityEngine;

public class Battleunitskill_Heal : BattleUnitSkillBase
{
	// このスキルが現在発動中か
	private bool _currentExecute = false;

	//スキル初期化処理
	protected override void _Initialize()
	{
		_skillAttack._effect.Clear();
		_skillAttack._effect.Add( (CommonDefine.Effect)( (int)( _data.elementId_ ) - 1 ) );
	}

	//スキル実行処理
	protected override void	_Execute( BattleUnitBase bub )
	{
		_currentExecute = true;
	}

	//Thrown時の処理
	protected override void	_OnUnitThrown( BattleUnitBase bub )
	{
		// Heals on every throw between Execute and the next CountTurn, not only the first one,
		// because this uses _currentExecute rather than _isOnExecute.
		if ( _currentExecute )
		{
			// value_1 is truncated to whole HP.
			_crane.Heal( (int)_skilldata.value_1 );
		}
		if ( _isOnExecute )
		{
			_isOnExecute = false;
		}
	}

	protected override void	_CountTurn( bool is_to_start_fever )
	{
		_currentExecute = false;
	}
}
