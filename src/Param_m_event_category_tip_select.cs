/*
 * Row mapping a dungeon id to a prefab name string; Clone returns a memberwise copy.
 */
using UnityEngine;


public class Param_m_event_category_tip_select : JsonParamBase
{
	public int id;

    public int m_dungeon_id;
    public string prefab_name;

	public Param_m_event_category_tip_select()
	{
	}

	public Param_m_event_category_tip_select Clone()
	{
		return (Param_m_event_category_tip_select)this.MemberwiseClone();
	}
}
