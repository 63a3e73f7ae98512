/*
 * Crane lab level row with an upgrade bell cost, an upgrade discount rate and an allowed crane
 * upgrade level; Clone copies it.
 */
using UnityEngine;


public class Param_m_crane_lab : JsonParamBase
{
	public int id;
    public int lv;
    public int upgrade_consume_bell;
    public int crane_upgrade_discount_rate;
    public int crane_upgrade_allow_lv;       

	public Param_m_crane_lab()
	{
	}

	public Param_m_crane_lab Clone()
	{
		return (Param_m_crane_lab)this.MemberwiseClone();
	}
}
