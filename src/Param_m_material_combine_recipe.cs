/*
 * Recipe row naming one object by type, id and count for a combine list detail; Clone copies it.
 */
using UnityEngine;


public class Param_m_material_combine_recipe : JsonParamBase
{
	public int id;

    public int m_material_combine_list_detail_id;
    public int object_type;
    public int object_id;
    public int num;

	public Param_m_material_combine_recipe()
	{
	}

	public Param_m_material_combine_recipe Clone()
	{
		return (Param_m_material_combine_recipe)this.MemberwiseClone();
	}
}
