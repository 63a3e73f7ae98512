/*
 * Evolution stone row with only an id and a name; Clone copies it.
 */
using UnityEngine;


public class Param_m_evolution_stone : JsonParamBase
{
	public int id;
    public string name;

	public Param_m_evolution_stone()
	{
	}

	public Param_m_evolution_stone Clone()
	{
		return (Param_m_evolution_stone)this.MemberwiseClone();
	}
}
