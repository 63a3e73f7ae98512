/*
 * Plays a poison sound, waits 0.2 s, which stops counting while paused, and then poisons the crane
 * with strength value_1 for a number of turns, unless the crane's shield check with 1 passes. In a
 * group battle the poison is also reported to the manager.
 */
using UnityEngine;
using System.Collections;

public class Enemy_Skill_Poison : EnemyActionBase
{
	private const float _FLYING_TIME = 1.0f;		// 飛跔時間
	private const float _FLYING_HEIGHT = 2.0f;		// 飛跔距離

	protected override IEnumerator _Action()
	{
		Sound sound = Sound.Instance;

		// Stops a copy that is already playing, so the sound restarts instead of overlapping.
		if ( sound.isPlayingSe( eSe.b_se37 ) )
			sound.stopSe( eSe.b_se37 );

		sound.playSe( eSe.b_se37 );

		// A large default turn count, used when value_2 is zero or negative.
		int poison_turn = 999999;
		// 継続ターン数
		if ( _actionData.value_2 > 0 )
		{
			poison_turn = _actionData.value_2;
		}

		float wait = 0.2f;
		while( wait > 0 )
		{
			yield return null;

			if ( !_is_paused )
				wait -= Time.deltaTime;
		}

		// 攻撃
		if ( !_craneSelecter._craneSkill.IsShield( 1 ) )
		{
			_craneSelecter._controllCrane._crane.SetPoison( _actionData.value_1, poison_turn, true );
		}
		else
		{
			_craneSelecter._controllCrane._crane.ShieldAction( true );
		}

		// グループバトルの場合
		if ( GroupBattleDataManager.instance != null )
		{
			GroupBattleDataManager.instance.setAIPoison( _actionData.value_1, poison_turn );
		}
	}
}
