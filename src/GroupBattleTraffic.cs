/*
 * Holds one player's shared battle state and flattens it into a Photon Hashtable, then reads it
 * back. Scalars go under fixed keys, and list entries get a two-digit index suffix. An optional
 * identifier prefix lets several traffics share one table. fromHash reads each list by probing
 * indices from 00 until a key is missing, so the written indices must run without gaps. fromHash
 * replaces the enemy and rebuilds the skill, poison, other-damage and accept lists, but it only
 * appends to attack_unit, so attacks pile up across receives.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroupBattleTraffic
{
    public enum eState
    {
        in_init,
        wait_for_start_panel,
        wait_for_time_start,
        in_battle,
        is_lose,
        finished,
    }

    public int auid;

    /// <summary>
    /// Stores an eState value as an int.
    /// </summary>
    public int state;

    public int time_display = 9999999;

    public int hp_real = 950;

    public float fever_real;
    public bool isInFever;

    public int score;

    public GroupBattleTraffic_Enemy enemy = new GroupBattleTraffic_Enemy();

    public List<GroupBattleTraffic_Attack> attack_unit = new List<GroupBattleTraffic_Attack>();

    public List<int> reached_flying_order = new List<int>();

    public List<int> skilled_m_units = new List<int>();

    public List<GroupBattleTraffic_OtherHpMove> other_dams = new List<GroupBattleTraffic_OtherHpMove>();

    public bool is_poison = false;

    /// <summary>
    /// Hashtable.Add throws when a key already exists, so each identifier can be written into a
    /// given table only once.
    /// </summary>
    public void createHash(ref ExitGames.Client.Photon.Hashtable data, string idntifier = "")
    {
        data.Add(idntifier + "auid", auid);

        data.Add(idntifier + "state", state);
        data.Add(idntifier + "time_display", time_display);
        data.Add(idntifier + "hp_real", hp_real);

        data.Add(idntifier + "fever_real", fever_real);
        data.Add(idntifier + "isInFever", isInFever);

        data.Add(idntifier + "score", score);

        enemy.getHash(ref data, idntifier);

        for (int i = 0; i < attack_unit.Count; i++)
            attack_unit[i].getHash(ref data, i, idntifier);
        
        // The index is formatted "00", for example 3 becomes "03". fromHash probes with the same
        // format.
        for(int i=0;i < skilled_m_units.Count;i++)
            data.Add(idntifier + "skilled_m_unit" + i.ToString("00"), skilled_m_units[i]);

        // The flag is only written when set; fromHash treats a missing key as false.
        if (is_poison)
            data.Add(idntifier + "is_poison", 1);

        for (int i = 0; i < reached_flying_order.Count; i++)
            data.Add(idntifier + "accept_" + i.ToString("00"), reached_flying_order[i]);

        for (int i = 0; i < other_dams.Count; i++)
            other_dams[i].getHash(ref data, i, idntifier);
    }

    public void fromHash(ExitGames.Client.Photon.Hashtable data, string idntifier = "")
    {
        // These unconditional casts need every scalar key to be present with exactly the type that
        // createHash wrote.
        auid = (int)data[idntifier + "auid"];

        state = (int)data[idntifier + "state"];
        time_display = (int)data[idntifier + "time_display"];
        hp_real = (int)data[idntifier + "hp_real"];

        fever_real = (float)data[idntifier + "fever_real"];
        isInFever = (bool)data[idntifier + "isInFever"];
        
        score = (int)data[idntifier + "score"];

        enemy = GroupBattleTraffic_Enemy.fromHash(data, idntifier);

        // Attacks are found by probing the m_unit_id keys. Any entry whose flying_order is already
        // in attack_unit is skipped, so a repeated send does not add the same attack twice.
        for (int i = 0; data.ContainsKey(idntifier + "m_unit_id" + i.ToString("00")); i++)
        {
            int flying_order = (int)data[idntifier + "flying_order" + i.ToString("00")];
            if (!attack_unit.Exists(a => a.flying_order == flying_order))
                attack_unit.Add(GroupBattleTraffic_Attack.fromHash(data, i, idntifier));
        }

        skilled_m_units.Clear();
        for (int i = 0; data.ContainsKey(idntifier + "skilled_m_unit" + i.ToString("00")); i++)
            skilled_m_units.Add((int)data[idntifier + "skilled_m_unit" + i.ToString("00")]);

        is_poison = false;
        if (data.ContainsKey(idntifier + "is_poison"))
            is_poison = true;

        other_dams.Clear();
        for (int i = 0; data.ContainsKey(idntifier + "others_id_" + i.ToString("00")); i++)
            other_dams.Add(GroupBattleTraffic_OtherHpMove.fromHash(data, i, idntifier));

        reached_flying_order.Clear();
        for (int i = 0; data.ContainsKey(idntifier + "accept_" + i.ToString("00")); i++)
            reached_flying_order.Add((int)data[idntifier + "accept_" + i.ToString("00")]);
    }

    /// <summary>
    /// Copies only the timer and state from sendTraffic. If this traffic's own hp_real is 0 or less
    /// while the copied state is in_battle, the state is forced to finished.
    /// </summary>
    public void UpdateOnDisconnected(GroupBattleTraffic sendTraffic)
    {
        time_display = sendTraffic.time_display;
        state = sendTraffic.state;

        if (hp_real <= 0 && state == (int)eState.in_battle)
            state = (int)GroupBattleTraffic.eState.finished;
    }
}
