/*
 * Spawns display copies of the opponent's party units and item units, then each frame hands them
 * the thrown-unit records found in the opponent's traffic data. Initialize fills a shared list
 * through CreateOppositeUnitManager; SetData gives a record only to an idle copy with the same
 * master id; the counter lookups search that same list by flying order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Param;

public class ColosseumOppositeUnitManager : MonoBehaviour
{
	const string _PREFAB_PATH = "_Outside/AssetBundle/Monster_mini/unit_m";
	Transform _transform;
	ColosseumDataManager _dataManager;
	List<ColosseumOppositeUnit> _units = new List<ColosseumOppositeUnit>();

	public IEnumerator Initialize()
	{
		_transform = transform;
		_dataManager = ColosseumDataManager.instance;

		// If the data manager or the opponent's stational data is missing, yield break ends the
		// coroutine at once and no units are created.
		while (
			_dataManager == null ||
			_dataManager._oppositeStational == null)
			yield break;

		for (int i = 0; i < _dataManager._oppositeStational._party.Length; ++i)
		{
			UserUnit opponentUnit = _dataManager._oppositeStational._party[i];
			yield return StartCoroutine(CreateOppositeUnitManager(opponentUnit.m_unit_id)); 
		}
		// Party slot 0 gets one more set of copies after the loop.
		yield return StartCoroutine(CreateOppositeUnitManager(_dataManager._oppositeStational._party[0].m_unit_id)); 

		// Item ids run from 100001 to 100018, which is 18 item types.
		int item_unit_id = 100001;
		while (item_unit_id <= 100018)
		{
			yield return StartCoroutine(CreateOppositeUnitManager(item_unit_id));
			item_unit_id++;
		}
		yield break;
	}
	void Update()
	{
		if (_dataManager == null)
			return;
		_dataManager._thisTraffic.reached_units.Clear();
		SetData();
		// Units are not advanced while the battle cut-in plays, but thrown records are still
		// handed out.
		if (!Part_Battle.instance._cutin._isPlaying)
			UpdateUnit();
	}
	void SetData()
	{
		ColosseumTraffic traffic = _dataManager._oppositeTraffic;

		if (traffic == null)
			return;

		List<Traffic_Unit> recieved = new List<Traffic_Unit>();

		foreach (Traffic_Unit data in traffic.threw_units)
		{
			// A record whose flying order is already held by a unit has been handed out before and
			// is skipped.
			if (!_units.Exists(a => (a.flying_order == data.flying_order)))
			{

				ColosseumOppositeUnit unit = _units.Find(a => a._m_unit_id == data.m_unit_id && a.flying_order < 0);

				// With no idle copy (flying_order below zero) of this master id, the record stays
				// in threw_units and is tried again next frame.
				if (unit == null)
					continue;

				recieved.Add(data);

				unit.SetData(data, traffic.crane_pos_x);
				traffic.used_threw_units.Add(data.flying_order);
			}
		}
		// Records are removed only after the foreach ends, because removing from threw_units
		// inside it would throw.
		foreach (Traffic_Unit tu in recieved)
			traffic.threw_units.Remove(tu);
	}
	void UpdateUnit()
	{
		foreach (ColosseumOppositeUnit unit in _units)
			unit.UpdateUnit();
	}

	public IEnumerator CreateOppositeUnitManager(int m_unit_id)
	{
		GameObject prefab = null;

		if (m_unit_id < 100001)
		{
		// Ids below 100001 load a bundle prefab with a five-digit id, so 42 becomes unit_m00042;
		// larger ids load Item/ItemNN, so 100007 becomes Item/Item07.
		yield return Loader.Instance.load<GameObject>(
			_PREFAB_PATH + m_unit_id.ToString("00000"),
			t => { prefab = t; } 
		);
		}
		else
		{
			prefab = (GameObject)Resources.Load("Item/Item" + (m_unit_id - 100000).ToString("00"));
		}

		Param_m_unit m_unit = MasterData.getUnitData(m_unit_id);
		// With no master entry, three copies are made.
		int unitNum = 3;
		if (m_unit != null)
		{
			unitNum = UnitData.UnitNum(m_unit.size);
		}
		for (int i = 0; i < unitNum; ++i)
		{
			GameObject unitObj =  (GameObject)Instantiate(prefab);
			Utility.setParent(unitObj, _transform, true);
			Rigidbody2D rb = unitObj.GetComponent<Rigidbody2D>();
			if (rb != null)
				Destroy(rb);
			Collider2D[] cols = unitObj.GetComponents<Collider2D>();
			if (cols != null)
				foreach (Collider2D col in cols)
					Destroy(col);
			// The result includes the root's own transform, so the check below keeps the root
			// alive.
			Transform[] childs = unitObj.GetComponentsInChildren<Transform>();
			if (childs != null)
				foreach (Transform child in childs)
					if (child != unitObj.transform)
						Destroy(child.gameObject);

			ColosseumOppositeUnit unit = unitObj.AddComponent<ColosseumOppositeUnit>();
			_units.Add(unit);
			unit.Initialize(m_unit_id);
		}

		yield break;
	}

	public Vector3 getCounterAsSender(int flying_order)
	{
		Vector3 ret = Vector3.zero;

		// Sorting ascending makes the lowest flying order that returns a non-zero vector win; zero
		// means no unit matched.
		_units.Sort((ColosseumOppositeUnit a, ColosseumOppositeUnit b) =>
		            {
			return a.flying_order - b.flying_order;
		}
		            );

		for (int i = 0; i < _units.Count; i++)
		{
			ret = _units[i].getCounterAsSender(flying_order);
			if (ret != Vector3.zero)
				break;
		}
		return ret;
	}
	public Vector3 getCounterAsRecieve(int flying_order, Vector3 from)
	{
		foreach (ColosseumOppositeUnit unit in _units)
		{
			if (flying_order != unit.flying_order)
				continue;
			return unit.getCounterAsRecieve(flying_order, from);
		}
		return Vector3.zero;
	}
}
