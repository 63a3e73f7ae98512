/*
 * Group battle enemy row: join condition, unit id, combat stats, point bonuses and appearance
 * codes; Clone returns a memberwise copy.
 */
using UnityEngine;


public class Param_m_group_battle_enemy : JsonParamBase
{
	public int id;

    public int m_join_condition_id;
    public int m_unit_id;
    public int hp;
    public int atk;
    public int def;
    /// <summary>
    /// A float, whereas Param_m_quest_enemy keeps an int turn.
    /// </summary>
    public float turn_sec;
    public int friend_point_bonus;
    public int battle_point_bonus;   
    public int appear_lot;
    public int appear_type;
    private string event_start_stamp;
    private string event_end_stamp;

	public Param_m_group_battle_enemy()
	{
	}

	public Param_m_group_battle_enemy Clone()
	{
		return (Param_m_group_battle_enemy)this.MemberwiseClone();
	}
}
