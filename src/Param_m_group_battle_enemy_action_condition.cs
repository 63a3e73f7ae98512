/*
 * Condition row for group battle enemy actions: a condition type, an action time and a condition
 * value; Clone copies it memberwise.
 */
using UnityEngine;


public class Param_m_group_battle_enemy_action_condition : JsonParamBase
{
	public int id;

    public int enemy_condition_type;
    public int action_time;
    public int condition_value;

	public Param_m_group_battle_enemy_action_condition()
	{
	}

	public Param_m_group_battle_enemy_action_condition Clone()
	{
		return (Param_m_group_battle_enemy_action_condition)this.MemberwiseClone();
	}
}
