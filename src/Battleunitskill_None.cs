/// <summary>
/// UnitSkillTypeNone
/// </summary>
///<remarks>
/// スキルなし
/// </remarks>
using UnityEngine;

/// <summary>
/// A placeholder skill that never becomes ready.
/// </summary>
public class Battleunitskill_None: BattleUnitSkillBase
{

	protected override void _CountTurn(bool is_to_start_fever)
	{
		// The counter is reset to this large value on every turn count.
		_restTurn.Value = 10000;
	}
}
