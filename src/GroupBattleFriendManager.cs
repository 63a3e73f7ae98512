/*
 * Pools the on-screen units shown for friends in a group battle. The Initialize coroutine waits
 * for two friend sides with traffic and creates one GroupBattleFriend per side. It then pre-builds
 * pooled units for every friend party member and loads the friend attacker object. Units are
 * pooled per master unit id: getUnit reuses an available one or grows the pool through CreateUnit,
 * which loads each prefab once through createUnitPrefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GroupBattleFriendManager : MonoBehaviour 
{
	private GroupBattleDataManager _data_mgr;
	private Transform _unit_store_trans;
	private PopUpCountController _popup_numbers;
	private BattleEffectController _effects;
	private EnemyMonstorManager _enemy_manager;
	public bool _is_pause { get; set; }

	private readonly string _PREFAB_PATH_UNIT = "_Outside/AssetBundle/Monster_mini/unit_m";
	private readonly string _PREFAB_PATH_FRIEND = "Prefabs/Battle/friend_attacker";

	private Dictionary<int, List<GroupBattleFriendUnit>> _unit_list = new Dictionary<int, List<GroupBattleFriendUnit>>();
	private List<GroupBattleFriend> _friends = new List<GroupBattleFriend>();


	public IEnumerator Initialize(Transform parent, PopUpCountController popup_numbers, BattleEffectController effects, EnemyMonstorManager enemy_manager)
	{
		_popup_numbers = popup_numbers;
		_effects = effects;
		_enemy_manager = enemy_manager;

		_data_mgr = GroupBattleDataManager.instance;
		_data_mgr._friend_unit_manager = this;
		transform.parent = parent;
		while (_data_mgr._friend_sides.Count < 2 || _data_mgr._friend_sides.Exists((GroupBattleDataManager.GroupBattleDataSet set) => { return set._traffic == null; })) yield return 0;

		for (int i = 0; i < 2; i++)
		{
			// The first side is placed on the left.
			bool is_left_side = (i == 0);
			GameObject friend_obj = new GameObject("Friend_" + _data_mgr._friend_sides[i]._traffic.auid);
			GroupBattleFriend friend = friend_obj.AddComponent<GroupBattleFriend>();
			if (i < _data_mgr._friend_sides.Count)
			{
				yield return StartCoroutine(friend.Initialize(_data_mgr._this_side._traffic, _data_mgr._friend_sides[i], this, is_left_side));
			}
			_friends.Add(friend);
		}

		GameObject unit_store = new GameObject("UnitStore");
		_unit_store_trans = unit_store.transform;
		_unit_store_trans.parent = transform.parent;

		foreach (GroupBattleDataManager.Stational set in _data_mgr._friend_stationals)
		{
			foreach (Param.UserUnit unit in set._party)
			{
				Param_m_unit m_unit = MasterData.getUnitData(unit.m_unit_id);
				if (m_unit == null) continue;
				// Each party member is pre-created as many times as UnitNum gives for its size.
				int generate_num = UnitData.UnitNum((CommonDefine.Unit_Size)m_unit.size);
				for (int i = 0; i < generate_num; i++)
				{
					yield return StartCoroutine(CreateUnit(m_unit.id));
				}
			}
		}

		_is_pause = false;

		GameObject friend_attacker_prefab = null;
		yield return Loader.Instance.load<GameObject>(_PREFAB_PATH_FRIEND, new Action<GameObject>((GameObject a) => friend_attacker_prefab = a));
		GameObject friend_attacker_obj = (GameObject)Instantiate(friend_attacker_prefab);
		Utility.setParent(friend_attacker_obj, this.transform, true);

		yield break;
	}

	/// <summary>
	/// Hands a replaced traffic to the friend with the same auid; unknown auids are ignored.
	/// </summary>
	public void changeTraffic(GroupBattleTraffic changed)
	{
		GroupBattleFriend friend = _friends.Find((GroupBattleFriend a) => a._auid == changed.auid);
		if (friend != null) friend._friend_traffic = changed;
	}

	private Dictionary<int, GameObject> _prefab_list = new Dictionary<int, GameObject>();
	private IEnumerator CreateUnit(int m_unit_id)
	{
		yield return StartCoroutine(createUnitPrefab(m_unit_id));

		GameObject friend_obj = (GameObject)Instantiate(_prefab_list[m_unit_id]);
		GroupBattleFriendUnit add_friend = friend_obj.AddComponent<GroupBattleFriendUnit>();
		yield return StartCoroutine(add_friend.Initialize(m_unit_id, _unit_store_trans, _popup_numbers, _effects, _enemy_manager, this));
		if (!_unit_list.ContainsKey(m_unit_id))
		{
			List<GroupBattleFriendUnit> add_list = new List<GroupBattleFriendUnit>();
			_unit_list.Add(m_unit_id, add_list);
		}

		_unit_list[m_unit_id].Add(add_friend);
	}

	/// <summary>
	/// Returns through the callback rather than a value because creating a unit may load assets
	/// over several frames.
	/// </summary>
	public IEnumerator getUnit(int m_unit_id, Action<GroupBattleFriendUnit> action)
	{
		GroupBattleFriendUnit ret_unit = null;

		if (!_unit_list.ContainsKey(m_unit_id))
		{
			yield return StartCoroutine(CreateUnit(m_unit_id));
		}
		else if (!_unit_list[m_unit_id].Exists((GroupBattleFriendUnit a) => a.available))
		{
			yield return StartCoroutine(CreateUnit(m_unit_id));
		}

		ret_unit = _unit_list[m_unit_id].Find((GroupBattleFriendUnit a) => a.available);

		action.Invoke(ret_unit);
	}

	private IEnumerator createUnitPrefab(int m_unit_id)
	{
		if (_prefab_list.ContainsKey(m_unit_id)) yield break;

		GameObject prefab = null;
		// Ids below 100001 are units loaded from the asset bundle path with a five-digit id, so
		// 123 gives unit_m00123. Larger ids are items from Resources, so 100002 gives Item/Item02.
		if (m_unit_id < 100001)
		{
			yield return Loader.Instance.load<GameObject>(_PREFAB_PATH_UNIT + m_unit_id.ToString("00000"), 
					new Action<GameObject>((GameObject t) => prefab = t));
		}
		else
		{
			prefab = (GameObject)Resources.Load("Item/Item" + (m_unit_id - 100000).ToString("00"));
		}
		_prefab_list.Add(m_unit_id, prefab);
	}
}
