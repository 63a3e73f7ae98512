/*
 * Combine list row: material lab level, source and combined material names, and a bell cost; Clone
 * returns a memberwise copy.
 */
using UnityEngine;


public class Param_m_material_combine_list : JsonParamBase
{
	public int id;

    public int m_material_lab_lv;
    public string source_material_name;
    public string combined_material_name;
    public int consume_bell;

	public Param_m_material_combine_list()
	{
	}

	public Param_m_material_combine_list Clone()
	{
		return (Param_m_material_combine_list)this.MemberwiseClone();
	}
}
