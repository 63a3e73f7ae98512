/*
 * Pattern row joining a group battle enemy to one condition row and one action row at a given
 * action order; Clone copies it memberwise.
 */
using UnityEngine;


public class Param_m_group_battle_enemy_action_ptn : JsonParamBase
{
	public int id;

    public int m_group_battle_enemy_id;
    public int action_order;
    public int m_group_battle_action_condition_id;
    public int m_group_battle_action_id;

	public Param_m_group_battle_enemy_action_ptn()
	{
	}

	public Param_m_group_battle_enemy_action_ptn Clone()
	{
		return (Param_m_group_battle_enemy_action_ptn)this.MemberwiseClone();
	}
}
