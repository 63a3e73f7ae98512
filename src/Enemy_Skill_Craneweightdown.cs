/*
 * Fires the same arcing bullet at the crane's neck. Unless the crane's shield check with 1000
 * passes, it waits for a crane state attack whose third factor is reduced by value_2 percent. If
 * the shield check passes, the crane plays its shield reaction instead.
 */
using UnityEngine;
using System.Collections;

public class Enemy_Skill_Craneweightdown : EnemyActionBase
{
	private const float _FLYING_TIME = 1.0f;		// 飛跔時間
	private const float _FLYING_HEIGHT = 2.0f;		// 飛跔距離
	public const UIBattleSkillIconManager.eSkillIcon ICON = UIBattleSkillIconManager.eSkillIcon.Skill_CraneIcon05;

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

			float t = restTime / _FLYING_TIME;
			effectTrnas.position = Vector3.Lerp( EndPos, StartPos, t ) + ( _FLYING_HEIGHT * Mathf.Sin( t * Mathf.PI ) * Vector3.up );
			restTime -= Time.deltaTime;
		}
		// The bullet is hidden before the shield check, so it disappears on either outcome.
		effect.SetActive( false );
		if ( !_craneSelecter._craneSkill.IsShield( 1000 ) )
		{
			// 攻撃
			_effectManager.play( CommonDefine.Effect.Ef_Eattack01, EndPos, true );
			Sound.Instance.playSe( eSe.b_se41 );
			// Here the second factor stays 1 and the reduction goes into the third; a value_2 of
			// 25 gives 0.75.
			yield return StartCoroutine( _craneSelecter.AttackCraneState( _actionData.value_1, 1.0f, ( 1.0f - (float)_actionData.value_2 / 100 ) ) );
		}
		else
		{
			_craneSelecter._controllCrane._crane.ShieldAction( true );
		}
	}
}
