/*
 * Mine level row with its upgrade bell cost; Clone copies it.
 */
using UnityEngine;


public class Param_m_mine : JsonParamBase
{
	public int id;
    public int lv;
    public int upgrade_consume_bell;

	public Param_m_mine()
	{
	}

	public Param_m_mine Clone()
	{
		return (Param_m_mine)this.MemberwiseClone();
	}
}
