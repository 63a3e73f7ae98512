/*
 * Crane row per rarity and level with bell and scrap costs and a selling price; Clone copies it
 * memberwise.
 */
using UnityEngine;


public class Param_m_crane_lv : JsonParamBase
{
	public int id;

    public int crane_rarity;
    public int lv;
    public int consume_bell;
    public int consume_scrap;
    public int selling_price;
    
	public Param_m_crane_lv()
	{
	}

	public Param_m_crane_lv Clone()
	{
		return (Param_m_crane_lv)this.MemberwiseClone();
	}
}
