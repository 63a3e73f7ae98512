/*
 * Fires an arcing bullet at the crane's neck. Unless the crane's shield check with 10000 passes,
 * it waits for a crane state attack whose second factor is reduced by value_2 percent. If the
 * shield check passes, the crane plays its shield reaction instead.
 */
using UnityEngine;
using System.Collections;

public class Enemy_Skill_Cranepowerdown : EnemyActionBase
{
	private const float _FLYING_TIME = 1.0f;		// 飛跔時間
	private const float _FLYING_HEIGHT = 2.0f;		// 飛跔距離
	public const UIBattleSkillIconManager.eSkillIcon ICON = UIBattleSkillIconManager.eSkillIcon.Skill_CraneIcon04;

	protected override IEnumerator _Action()
	{
		Vector3	StartPos = _enemy._3dpos;
		Vector3	EndPos = _craneSelecter.crane_neck_pos;
		GameObject effect = _effectManager.play( CommonDefine.Effect.Ef_Bullet01, StartPos, true );
		Transform effectTrnas = effect.transform;
		Sound.Instance.playSe( eSe.b_se19 );
		float restTime = _FLYING_TIME;
		while( restTime > 0.0f )
		{
			yield return null;

			if ( _is_paused )
				continue;

			// t runs from 1 down to 0. At t = 1 the bullet is at StartPos; at t = 0.5 it is at the
			// midpoint raised by 2 units; near 0 it reaches EndPos. restTime does not fall while
			// paused, so the flight freezes.
			float t = restTime / _FLYING_TIME;
			effectTrnas.position = Vector3.Lerp( EndPos, StartPos, t ) + ( _FLYING_HEIGHT * Mathf.Sin( t * Mathf.PI ) * Vector3.up );
			restTime -= Time.deltaTime;
		}
		effect.SetActive( false );
		if ( !_craneSelecter._craneSkill.IsShield( 10000 ) )
		{
			// 攻撃
			_effectManager.play( CommonDefine.Effect.Ef_Eattack01, EndPos, true );
			Sound.Instance.playSe( eSe.b_se41 );
			// A value_2 of 30 gives 1 - 0.3 = 0.7. The float cast makes the division fractional
			// instead of integer.
			yield return StartCoroutine( _craneSelecter.AttackCraneState( _actionData.value_1, ( 1.0f - (float)_actionData.value_2 / 100 ), 1.0f ) );
		}
		else
		{
			_craneSelecter._controllCrane._crane.ShieldAction( true );
		}
	}
}
