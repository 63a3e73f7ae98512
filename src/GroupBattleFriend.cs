/*
 * Mirrors one partner's attacks on the local screen. Initialize binds the partner's traffic, the
 * local traffic and the spawn and landing positions for the partner's left or right slot. Update
 * throws each attack whose flying order the local traffic has not yet marked as reached, then
 * marks it so it is thrown only once. Units are fetched from the manager one at a time before
 * being thrown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GroupBattleFriend : MonoBehaviour {

	private GroupBattleTraffic _thisside_traffic;
	public GroupBattleTraffic _friend_traffic;

	public int _auid;

	private GroupBattleFriendManager _manager;

	private Vector3 _from_pos;
	private Vector3 _to_pos;

	private readonly Vector3 _from_pos_left = new Vector3( -15.0f, 17, 62f );
	private readonly Vector3 _from_pos_right = new Vector3( 15.0f, 17, 62f );
	private readonly Vector3 _to_pos_left_delta = new Vector3( -1.0f, 0.0f );
	private readonly Vector3 _enemy_pos = new Vector3( 0, 4.5f, 16f );

	public IEnumerator Initialize( GroupBattleTraffic thisside_traffic, GroupBattleDataManager.GroupBattleDataSet friend_set, GroupBattleFriendManager manager, bool is_left ) {
		_thisside_traffic = thisside_traffic;
		_friend_traffic = friend_set._traffic;
		_auid = friend_set._auid;

		_manager = manager;
		transform.parent = _manager.transform;

		// The right side mirrors the left offset, e.g. the target is (1, 4.5, 16) instead of (-1,
		// 4.5, 16).
		if( is_left ) {
			_from_pos = _from_pos_left;
			_to_pos = _enemy_pos + _to_pos_left_delta;
		} else {
			_from_pos = _from_pos_right;
			_to_pos = _enemy_pos - _to_pos_left_delta;
		}

		yield break;
	}

	bool _creating_unit = false;
	void Update() {
		foreach( GroupBattleTraffic_Attack unit_attack in _friend_traffic.attack_unit ) {
			// While a unit is being fetched, Update stops scanning, so later attacks wait for
			// following frames.
			if( _creating_unit ) return;
			//すでにこっち側で処理済みだったらスルー
			if( _thisside_traffic.reached_flying_order.Contains( unit_attack.flying_order ) ) continue;
			StartCoroutine( ThrowUnit( unit_attack ) );
			_thisside_traffic.reached_flying_order.Add( unit_attack.flying_order );
		}
	}

	private IEnumerator ThrowUnit( GroupBattleTraffic_Attack unit_attack ) {
		//友達のユニットを作成し投げます
		//投げ方、enemy側降ってくるユニットの起点と終点は友達自身の方向ベクトルに依存します
		//彼が左なら左から、彼が右なら右から
		int m_unit_id = unit_attack.m_unit_id;
		GroupBattleFriendUnit unit = null;
		_creating_unit = true;
		yield return StartCoroutine( _manager.getUnit( m_unit_id, a => unit = a ) );
		_creating_unit = false;
		if( unit != null ) {
			unit.throwUnit( unit_attack, _from_pos, _to_pos );
		}
	}
}
