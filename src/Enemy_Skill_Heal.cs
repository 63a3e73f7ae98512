/*
 * Heals the enemy by a flat amount plus a percentage of its max hp and waits for the heal to
 * finish.
 */
using UnityEngine;
using System.Collections;

public class Enemy_Skill_Heal : EnemyActionBase
{
	private const float _FLYING_TIME = 1.0f;		// 飛跔時間
	private const float _FLYING_HEIGHT = 2.0f;		// 飛跔距離

	protected override IEnumerator _Action()
	{
		// 回復力
		int heal_point = _actionData.value_1 + (int)( _enemy._data._data.hp * Mathf.Clamp( (float)_actionData.value_2 / 100.0f, 0, 1.0f) );
		yield return StartCoroutine( _enemy.Heal( heal_point ) );
	}
}
