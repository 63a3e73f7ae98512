/*
 * Plays a guard effect between two 0.2 s waits, which stop counting while paused, and then gives
 * the enemy a shield skill.
 */
using UnityEngine;
using System.Collections;

public class Enemy_Skill_Buffshield : EnemyActionBase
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
		// The value passed is value_1 plus one, so 2 in master data becomes 3.
		_enemy.SetShieldSkill( _actionData.value_1 + 1 );
	}
}
