/*
 * Detail row linking a combine list id to an incentive id; recipe rows reference it by id, and
 * Clone copies it.
 */
using UnityEngine;


public class Param_m_material_combine_list_detail : JsonParamBase
{
	public int id;

    public int m_material_combine_list_id;
    public int m_incentive_id;

	public Param_m_material_combine_list_detail()
	{
	}

	public Param_m_material_combine_list_detail Clone()
	{
		return (Param_m_material_combine_list_detail)this.MemberwiseClone();
	}
}
