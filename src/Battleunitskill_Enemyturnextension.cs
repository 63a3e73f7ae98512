/// <summary>
/// UnitSkillTypeExtension
/// </summary>
///<remarks>
///　スキル名：遅延射撃<br/>
///　敵の行動を○ターン遅らせる<br/>
/// </remarks>
using UnityEngine;

public class Battleunitskill_Enemyturnextension : BattleUnitSkillBase
{
	//スキル初期化処理
	protected override void	_Initialize()
	{
		// value_1 is truncated to whole turns. _add_turn_all is true for any value_2 other than 0.
		_skillAttack._add_turn = (int)_skilldata.value_1;
		_skillAttack._add_turn_all = !(_skilldata.value_2 == 0 );
	}

	//スキル実行処理
	protected override void	_Execute( BattleUnitBase bub )
	{
		// The prepared attack rides on the executing unit.
		bub._skillAttack = _skillAttack;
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
