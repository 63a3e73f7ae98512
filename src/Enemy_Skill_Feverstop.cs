/*
 * Fires an arcing bullet at a fixed point in the scene. Unless the crane's shield check with
 * 1000000 passes, it extends the saved fever stop turns and starts refreshing the fever display;
 * otherwise it plays the crane's shield reaction. The turns are also reported in a group battle.
 */
using UnityEngine;
using System.Collections;

public class Enemy_Skill_Feverstop : EnemyActionBase
{
	private const float _FLYING_TIME = 1.0f;		// 飛跔時間
	private const float _FLYING_HEIGHT = 2.0f;		// 飛跔距離

	protected override IEnumerator _Action()
	{
		Vector3	StartPos = _enemy._3dpos;
		// A fixed world point is used here, not the crane's neck position.
		Vector3	EndPos = new Vector3( 2f, 1, 8.5f );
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
		effect.SetActive( false );

		if ( !_craneSelecter._craneSkill.IsShield( 1000000 ) )
		{
			// 攻撃
			_effectManager.play( CommonDefine.Effect.Ef_Eattack01, EndPos, true );
			Sound.Instance.playSe( eSe.b_se20 );
			Part_Battle battle = Part_Battle.instance;
			// Keeps the longer stop: if 3 turns remain and value_1 is 2, the value stays 3, so a
			// weaker stop never shortens a stronger one.
			battle._saveData.fever_stop_turn = Mathf.Max( battle._saveData.fever_stop_turn, _actionData.value_1 );
			// This coroutine is started without being waited on.
			StartCoroutine( battle._mainPanel.ChangeFeverDisplay( battle._saveData.fever_stop_turn ) );
		}
		else
		{
			_craneSelecter._controllCrane._crane.ShieldAction( true );
		}
		// グループバトルの場合
		if ( GroupBattleDataManager.instance != null )
		{
			GroupBattleDataManager.instance.setAIFeverStop( _actionData.value_1 );
		}
	}
}
