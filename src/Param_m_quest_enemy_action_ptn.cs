/*
 * Pattern row joining a quest enemy to one condition row and one action row at an action order;
 * Clone copies it.
 */
using UnityEngine;


public class Param_m_quest_enemy_action_ptn : JsonParamBase
{
	public int id;

    public int m_quest_enemy_id ;
    public int action_order ;

    public int m_enemy_action_condition_id ;
    public int m_enemy_action_id;

	public Param_m_quest_enemy_action_ptn()
	{
	}

	public Param_m_quest_enemy_action_ptn Clone()
	{
		return (Param_m_quest_enemy_action_ptn)this.MemberwiseClone();
	}
}
