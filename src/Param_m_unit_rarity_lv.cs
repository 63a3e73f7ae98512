/*
 * Row giving the experience value for one unit rarity id at one level; Clone copies it.
 */
using UnityEngine;


public class Param_m_unit_rarity_lv : JsonParamBase
{
	public int id;

    public int m_unit_rarity_id;
    public int lv;

    public int exp;

	public Param_m_unit_rarity_lv()
	{
	}

	public Param_m_unit_rarity_lv Clone()
	{
		return (Param_m_unit_rarity_lv)this.MemberwiseClone();
	}
}
