/*
 * Material lab level row with its upgrade bell cost; Clone returns a memberwise copy.
 */
using UnityEngine;


public class Param_m_material_lab : JsonParamBase
{
	public int id;

    public int lv;
    public int upgrade_consume_bell;

	public Param_m_material_lab()
	{
	}

	public Param_m_material_lab Clone()
	{
		return (Param_m_material_lab)this.MemberwiseClone();
	}
}
