/*
 * Does nothing except wait 0.3 s through WaitForSeconds, which does not check the pause flag.
 */
using UnityEngine;
using System.Collections;

public class Enemy_Skill_None : EnemyActionBase
{
	private const float NO_ACTION_WAIT = 0.3f;
	protected override IEnumerator _Action()
	{
		yield return new WaitForSeconds( NO_ACTION_WAIT );
	}
}
