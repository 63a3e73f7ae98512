/*
 * Row naming an evolution stone and a count for one attribute type and rarity id; Clone copies it.
 */
using UnityEngine;


public class Param_m_evolution_rarity : JsonParamBase
{
	public int id;

    public int attribute_type;
    public int rarity_id;
    public int m_evolution_stone_id;
    public int num;

	public Param_m_evolution_rarity()
	{
	}

	public Param_m_evolution_rarity Clone()
	{
		return (Param_m_evolution_rarity)this.MemberwiseClone();
	}
}
