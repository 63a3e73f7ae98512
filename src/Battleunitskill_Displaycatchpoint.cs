/// <summary>
/// UnitSkillTypeAim
/// </summary>
///<remarks>
///　スキル名：見切り<br/>
///　○ターンの間、ユニットのキャッチポイントを表示する<br/>
/// </remarks>
using UnityEngine;

public class Battleunitskill_Displaycatchpoint : BattleUnitSkillBase
{
	private int _dispTurn;
	// このスキルが現在発動中か
	private bool _currentExecute = false;

	//スキル初期化処理
	protected override void	_Initialize()
	{
		_skillAttack._effect.Clear();
		_skillAttack._effect.Add( (CommonDefine.Effect)( (int)( _data.elementId_ ) - 1 ) );

		// Number of turns passed to DisplaySkillCatchpoint, taken from value_2.
		_dispTurn = (int)_skilldata.value_2;
	}

	//スキル実行処理
	protected override void	_Execute( BattleUnitBase bub )
	{
		bub._skillAttack = _skillAttack;
	}

	//Thrown時の処理
	protected override void	_OnUnitThrown( BattleUnitBase bub )
	{
		if( _isOnExecute )
		{
			// The throw only arms the skill. The catch points are shown at the next CountTurn.
			_currentExecute = true;
			_isOnExecute = false;

		}
	}

	protected override void	_CountTurn( bool is_to_start_fever )
	{
		if( _currentExecute )
		{
			// Here value_1 of 0 or less means this skill's own units, and anything above 0 means
			// every registered unit.
			if( _skilldata.value_1 <= 0 )
			{
				foreach( var d in _unitBase )
				{
					d.DisplaySkillCatchpoint( _dispTurn );
				}
			}
			else if ( _skilldata.value_1 > 0 )
			{
				foreach ( var b in _manager._allUnits )
				{
					b.DisplaySkillCatchpoint( _dispTurn );
				}
			}

			// Cleared so that each execution shows the catch points only once.
			_currentExecute = false;
		}
	}

}
