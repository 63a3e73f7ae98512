/*
 * Plays a guard effect between two 0.2 s waits, which stop counting while paused, and then gives
 * the enemy an absorb skill built from the action's element, value_1 plus one and value_2.
 */
using UnityEngine;
using System.Collections;

public class Enemy_Skill_Absorbelement : EnemyActionBase
{
	private const float _FLYING_TIME = 1.0f;		// 飛跔時間
	private const float _FLYING_HEIGHT = 2.0f;		// 飛跔距離
	protected override IEnumerator _Action()
	{
		float wait = 0.2f;
		while( wait > 0 )
		{
			yield return null;

			if ( !_is_paused )
				wait -= Time.deltaTime;
		}
		Sound.Instance.playSe( eSe.b_se41 );
		_effectManager.play( CommonDefine.Effect.Ef_Guard01, _enemy._3dpos, true );
		wait = 0.2f;
		while( wait > 0.0f )
		{
			yield return null;

			if ( !_is_paused )
				wait -= Time.deltaTime;
		}
		// Applied only after the second wait, so the guard effect is seen before the state
		// changes.
		_enemy.SetAbsorbSkill( _actionData.value_1 + 1, _actionData.elemnt, _actionData.value_2 );
	}
}
