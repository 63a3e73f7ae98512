using UnityEngine;
using System.Collections;

/// <summary>
/// Flashes the enemy and then summons onto the crane's units using value_1 and value_2, unless the
/// crane's shield check with 100 passes, in which case it plays the shield reaction.
/// </summary>
public class Enemy_Skill_Summonpunipuni : EnemyActionBase 
{
	protected override void _Initialize()
	{
		_b_flash = true;
	}
	protected override IEnumerator _Action()
	{
		// ぷにぷに召喚
		if ( !_craneSelecter._craneSkill.IsShield( 100 ) )
		{
			// Unlike the poison summon, no sound is played before summoning.
			_craneSelecter._controllCrane._units._summon_manager.Summon( 12, _actionData.value_1, 0, _actionData.value_2 );
		}
		else
		{
			_craneSelecter._controllCrane._crane.ShieldAction( true );
		}

		yield break;
	}
}
