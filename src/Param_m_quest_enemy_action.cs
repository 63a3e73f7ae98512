/*
 * Quest enemy action row: action type id, name, effective turn, element and race codes, and two
 * int values; Clone copies it.
 */
using UnityEngine;


public class Param_m_quest_enemy_action : JsonParamBase
{
	public int id;

    public int enemy_action_type_id;
    public string name;

    public int effective_turn;
    public int elemnt;    
    public int race;

    public int value_1;
    public int value_2;

	public Param_m_quest_enemy_action()
	{
	}

	public Param_m_quest_enemy_action Clone()
	{
		return (Param_m_quest_enemy_action)this.MemberwiseClone();
	}
}
