/*
 * Row giving a battle item code and count for one quest id; Clone copies it.
 */
using UnityEngine;


public class Param_m_quest_item : JsonParamBase
{
	public int id;

    public int m_quest_id;

    public int quest_battle_item;
    public int item_num;

	public Param_m_quest_item()
	{
	}

	public Param_m_quest_item Clone()
	{
		return (Param_m_quest_item)this.MemberwiseClone();
	}
}
