/*
 * Crane rarity row with a maximum level and two mix add rates; Clone returns a memberwise copy.
 */
using UnityEngine;


public class Param_m_crane_rarity : JsonParamBase
{
	public int id;
    public int max_lv;
    public int base_mix_add_rate;
    public int material_mix_add_rate;
    
    
	public Param_m_crane_rarity()
	{
	}

	public Param_m_crane_rarity Clone()
	{
		return (Param_m_crane_rarity)this.MemberwiseClone();
	}
}
