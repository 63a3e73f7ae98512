/*
 * Region row holding only an id and a prefab name; Clone copies it.
 */
using UnityEngine;


public class Param_m_region : JsonParamBase
{
	public int id;
    public string prefab_name;

	public Param_m_region()
	{
	}

	public Param_m_region Clone()
	{
		return (Param_m_region)this.MemberwiseClone();
	}
}
