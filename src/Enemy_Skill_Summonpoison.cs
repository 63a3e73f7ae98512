/*
 * Flashes the enemy and then summons onto the crane's units using value_1 and value_2, unless the
 * crane's shield check with 10 passes, in which case it plays the shield reaction.
 */
using UnityEngine;
using System.Collections;

public class Enemy_Skill_Summonpoison : EnemyActionBase 
{
	protected override void _Initialize()
	{
		_b_flash = true;
	}
	protected override IEnumerator _Action()
	{
		// 毒召喚
		if ( !_craneSelecter._craneSkill.IsShield( 10 ) )
		{
			Sound.Instance.playSe( eSe.b_se37 );
			// Runs in a single frame, with no flight or wait.
			_craneSelecter._controllCrane._units._summon_manager.Summon( 13, _actionData.value_1, 0, _actionData.value_2 );
		}
		else
		{
			_craneSelecter._controllCrane._crane.ShieldAction( true );
		}
		yield break;
	}
}
