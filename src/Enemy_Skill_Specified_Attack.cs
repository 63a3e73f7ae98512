/*
 * Flashes the enemy and fires an arcing bullet at the crane's neck. It then deals a fixed damage
 * amount from value_1, using the enemy's element, race and size, and plays a hit effect at the
 * target.
 */
using UnityEngine;
using System.Collections;

public class Enemy_Skill_Specified_Attack : EnemyActionBase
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
		// 攻撃
		CommonDefine.Element elm = _enemy._data._element;
		CommonDefine.Race_Type race = _enemy._data._tribe;
		CommonDefine.Unit_Size size = _enemy._data._size;
		effect.SetActive( false );
		// The damage is the fixed value_1 from the action data, not the enemy's atk stat.
		_craneSelecter.Damage( _actionData.value_1, elm, race, size, false );
		_effectManager.play( CommonDefine.Effect.Ef_Eattack01, EndPos, true );
		Sound.Instance.playSe( eSe.b_se20 );
	}
}
