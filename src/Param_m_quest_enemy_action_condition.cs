/*
 * Condition row for quest enemy actions: type, action time and condition value; Clone returns a
 * memberwise copy.
 */
using UnityEngine;


public class Param_m_quest_enemy_action_condition : JsonParamBase
{
	public int id;

    public int enemy_condition_type;
    public int action_time;

    public int condition_value;

	public Param_m_quest_enemy_action_condition()
	{
	}

	public Param_m_quest_enemy_action_condition Clone()
	{
		return (Param_m_quest_enemy_action_condition)this.MemberwiseClone();
	}
}
