/*
 * Queues item summons and spawns them one at a time through BattleUnitItemBase.SummonItem, 0.3 s
 * apart, skipping any tick while the unit controller is paused. Outside fever, the queue is the
 * save data's summon_item list itself, and spawning begins once the controller reports it is
 * initialized. In fever, the queue starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class SummonedItemManager : MonoBehaviour {

    //  召喚されたアイテムのリスト
    private List<SummonItemSaveData> _summon_list;
    private BattleUnitController _unit_manager;

    private bool _on_routine = false;

    public void Initialize(BattleUnitController unit_manager)
    {
        _unit_manager = unit_manager;
        if(_unit_manager._isFever)
            _summon_list = new List<SummonItemSaveData>();
        else
        {
            _summon_list = _unit_manager._part_battle._saveData.summon_item;
            StartCoroutine(InitialSummon());
        }
    }
    System.Collections.IEnumerator InitialSummon()
    {
        while(!_unit_manager._is_initialized)
            yield return 0;
        StartCoroutine(SummonRoutine());
    }

    public void Summon(int item, int num, int elm, float value)
    {
        for(int i=0; i<num; i++)
        {
            SummonItemSaveData savedata = new SummonItemSaveData();
            savedata.quest_item_id = item;
            savedata.element = elm;
            savedata.value = value;
            _summon_list.Add(savedata);
        }
        // Adds num copies of the entry. If num is 0 or less, nothing is added, and the routine
        // started here exits at once on an empty queue.
        StartCoroutine(SummonRoutine());
	}
    System.Collections.IEnumerator SummonRoutine()
    {
        // The _on_routine guard keeps a single loop running. Later calls only append, and the
        // running loop picks their entries up.
        if(_on_routine)
            yield break;
        _on_routine = true;
        while(_summon_list.Count > 0)
        {
            yield return new WaitForSeconds(0.3f);
            if(_unit_manager._isPause)
                continue;
            // Rechecks the queue after the wait, since the list can change during it.
            if(_summon_list.Count <= 0)
                break;
            BattleUnitItemBase.SummonItem(
                            _summon_list[0].quest_item_id,
                            _summon_list[0].element,
                            _summon_list[0].value
                        );

            _summon_list.RemoveAt(0);
        }
        _on_routine = false;
    }
}
