/*
 * Area row with a name, region id and icon number; Clone returns a memberwise copy.
 */
using UnityEngine;


public class Param_m_area : JsonParamBase
{
	public int id;
    public string name;
    public int m_region_id;
    public int icon_no;

	public Param_m_area()
	{
	}

	public Param_m_area Clone()
	{
		return (Param_m_area)this.MemberwiseClone();
	}
}
