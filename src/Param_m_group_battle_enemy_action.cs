/*
 * Group battle enemy action row: type, name, effective turn, element and race codes, and two int
 * values; Clone copies it memberwise.
 */
using UnityEngine;


public class Param_m_group_battle_enemy_action : JsonParamBase
{
	public int id;

    public int action_type;
    public string name;
    public int effective_turn;
    public int element;
    public int race;
    public int value_1;
    public int value_2;

	public Param_m_group_battle_enemy_action()
	{
	}

	public Param_m_group_battle_enemy_action Clone()
	{
		return (Param_m_group_battle_enemy_action)this.MemberwiseClone();
	}
}
