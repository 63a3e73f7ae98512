/*
 * Dungeon row with an area id, name and order number; Clone returns a memberwise copy.
 */
using UnityEngine;


public class Param_m_dungeon : JsonParamBase
{
	public int id;
    public int m_area_id;
    public string name;
    public int order_num;

	public Param_m_dungeon()
	{
	}

	public Param_m_dungeon Clone()
	{
		return (Param_m_dungeon)this.MemberwiseClone();
	}
}
