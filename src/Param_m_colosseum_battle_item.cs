/*
 * Row giving a battle item type and count for one event id, box type and type code, with a
 * memberwise Clone.
 */
using UnityEngine;


public class Param_m_colosseum_battle_item : JsonParamBase
{
	public int id;
    public int type;
    public int m_colosseum_ev_id;
    public int box_type;
    public int battle_item_type;   
    public int num;

	public Param_m_colosseum_battle_item()
	{
	}

	public Param_m_colosseum_battle_item Clone()
	{
		return (Param_m_colosseum_battle_item)this.MemberwiseClone();
	}
}
