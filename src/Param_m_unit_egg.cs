/*
 * Row tying a unit id and level to an egg type; Clone copies it.
 */
using UnityEngine;


public class Param_m_unit_egg : JsonParamBase
{
	public int id;

    public int m_unit_id;

    public int lv;
    public int unit_egg_type;

	public Param_m_unit_egg()
	{
	}

	public Param_m_unit_egg Clone()
	{
		return (Param_m_unit_egg)this.MemberwiseClone();
	}
}
