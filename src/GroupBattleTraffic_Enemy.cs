/*
 * Holds the enemy's shared state: current HP, the history of action patterns, the round, the time
 * left before its next action and a poison damage value. getHash writes it under keys prefixed
 * "enemy_". fromHash reads the pattern list by probing indices until a key is missing. Those
 * indices use plain i.ToString(), unlike the two-digit suffixes used elsewhere, so both sides must
 * keep that format.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroupBattleTraffic_Enemy
{
    public int curr_hp = 100;

    public List<int> old_action_ptn_list = new List<int>();

    public int round = 0;
    public float next_action_rest_time;

    /// <summary>
    /// Starts at −1 and is always written to and read from the hash.
    /// </summary>
    public int poison_damage = -1;

    /// <summary>
    /// Copies every field except poison_damage, so the copy keeps the −1 default.
    /// </summary>
    public GroupBattleTraffic_Enemy Clone_NoPoison()
    {
        GroupBattleTraffic_Enemy e = new GroupBattleTraffic_Enemy();

        e.curr_hp = this.curr_hp;

        foreach (int ptn in this.old_action_ptn_list)
            e.old_action_ptn_list.Add(ptn);

        e.round = this.round;
        e.next_action_rest_time = this.next_action_rest_time;

        return e;
    }

    public void getHash(ref ExitGames.Client.Photon.Hashtable data, string idntifier)
    {
        data.Add(idntifier + "enemy_curr_hp", curr_hp);

        for(int i=0;i<old_action_ptn_list.Count;i++)
            data.Add(idntifier + "enemy_old_action_ptn_" + i.ToString(), old_action_ptn_list[i]);

        data.Add(idntifier + "enemy_round", round);
        data.Add(idntifier + "enemy_next_action_rest_time", next_action_rest_time);

        data.Add(idntifier + "enemy_poison_damage", poison_damage);
    }

    public static GroupBattleTraffic_Enemy fromHash(ExitGames.Client.Photon.Hashtable data, string idntifier)
    {
        var enemy = new GroupBattleTraffic_Enemy();

        enemy.curr_hp = (int)data[idntifier + "enemy_curr_hp"];

        for (int i = 0; data.ContainsKey(idntifier + "enemy_old_action_ptn_" + i.ToString()); i++)
            enemy.old_action_ptn_list.Add((int)data[idntifier + "enemy_old_action_ptn_" + i.ToString()]);

        enemy.round = (int)data[idntifier + "enemy_round"];
        enemy.next_action_rest_time = (float)data[idntifier + "enemy_next_action_rest_time"];

        enemy.poison_damage = (int)data[idntifier + "enemy_poison_damage"];

        return enemy;
    }
}
