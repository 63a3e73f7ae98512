/*
 * Flashes the enemy and flies a bullet effect in an arc to the controlled crane's neck. On arrival
 * it deals damage as a rate of value_1 percent, using the enemy's element, race and size. It then
 * plays hit and destruct effects.
 */
using UnityEngine;
using System.Collections;

public class Enemy_Skill_Cranehptoone : EnemyActionBase 
{
	private const float _FLYING_TIME = 1.0f;		// 飛跔時間
	private const float _FLYING_HEIGHT = 2.0f;		// 飛跔距離

	protected override void _Initialize()
	{
		// Makes Action flash the enemy before _Action runs; _Action also calls ActionFlash again
		// itself.
		_b_flash = true;
	}
	protected override IEnumerator _Action()
	{
		yield return StartCoroutine( ActionFlash() );
		Vector3	StartPos = _enemy._3dpos;
		// The neck position is read once, so the target point stays fixed during the flight.
		Vector3	EndPos = _craneSelecter._controllCrane._crane.neckTransform.position;
		GameObject effect = _effectManager.play( CommonDefine.Effect.Ef_Bullet01, StartPos, true );
		Transform effectTrnas = effect.transform;
		Sound.Instance.playSe( eSe.b_se23 );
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
		// 攻撃
		CommonDefine.Element elm = _enemy._data._element;
		CommonDefine.Race_Type race = _enemy._data._tribe;
		CommonDefine.Unit_Size size = _enemy._data._size;
		effect.SetActive( false );
		// value_1 is a percentage: a value_1 of 50 gives a rate of 0.5.
		_craneSelecter.DamageRate( _actionData.value_1 / 100f, elm, race, size );
		_effectManager.play( CommonDefine.Effect.Ef_Eattack01, EndPos, true );
		_effectManager.play( CommonDefine.Effect.Ef_Destruct, Vector3.zero, true );
		Sound.Instance.playSe( eSe.b_se25 );
	}
}
