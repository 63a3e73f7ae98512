/*
 * Row tying a crane id and level to a capsule type; Clone returns a memberwise copy.
 */
using UnityEngine;


public class Param_m_crane_capsule : JsonParamBase
{
	public int id;

    public int m_crane_id;
    public int lv;
    public int crane_capsule_type;
    
	public Param_m_crane_capsule()
	{
	}

	public Param_m_crane_capsule Clone()
	{
		return (Param_m_crane_capsule)this.MemberwiseClone();
	}
}
