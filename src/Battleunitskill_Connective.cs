/// <summary>
/// UnitSkillTypeConnective
/// </summary>
///<remarks>
///　スキル名：連結<br/>
///　クレーンと連結して動くユニットを増やす<br/>
/// </remarks>
using UnityEngine;

/// <summary>
/// Turns units catchable and tints them on the first throw after execution. It also hooks
/// otherIsThrown, which undoes this on throws after the turn ends. value_1 below 0 affects only
/// this skill's own units, above 0 affects every registered unit, and 0 affects none.
/// </summary>
public class Battleunitskill_Connective : BattleUnitSkillBase
{
	private bool _currentExecute = false;
	private readonly Color _CHANGE_COLOR = new Color( 0.5f, 0.75f, 0.6f );

	//スキル初期化処理
	protected override void _Initialize()
	{
		_skillAttack._effect.Clear();
		// The effect is chosen from the element id minus one, so element 1 gives effect 0.
		_skillAttack._effect.Add( (CommonDefine.Effect)( (int)( _data.elementId_ ) - 1 ) );
	}

	//スキル実行処理
	protected override void _Execute( BattleUnitBase bub )
	{
		// Stays true until the next CountTurn, and keeps the changes in place for throws within
		// the same turn.
		_currentExecute = true;
	}

	//Thrown時の処理
	protected override void _OnUnitThrown( BattleUnitBase bub )
	{
		if ( _isOnExecute )
		{
			if ( _skilldata.value_1 < 0 )
			{
				foreach ( var d in _unitBase )
				{
					d._SelfCatchable = true;
					d._stateColor = _CHANGE_COLOR;
					d.AddOnThrown( otherIsThrown );
				}
			}
			else if ( _skilldata.value_1 > 0 )
			{
				foreach ( var b in _manager._allUnits )
				{
					b._SelfCatchable = true;
					b._stateColor = _CHANGE_COLOR;
					b.AddOnThrown( otherIsThrown );

				}
			}

			_isOnExecute = false;
		}
	}

	/// <summary>
	/// Runs on each later throw of a hooked unit. Once CountTurn has cleared _currentExecute, it
	/// restores catchability and the base color.
	/// </summary>
	private void otherIsThrown( BattleUnitBase bub )
	{
		if ( !_currentExecute )
		{
			bub._SelfCatchable = false;
			bub._stateColor = BattleUnitBase._UNIT_BASE_COLOR;
		}
	}

	protected override void _CountTurn( bool is_to_start_fever )
	{
		_currentExecute = false;
	}
}
