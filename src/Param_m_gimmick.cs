/*
 * Gimmick row with a resource code and a description; Clone copies it memberwise.
 */
using UnityEngine;


public class Param_m_gimmick : JsonParamBase
{
	public int id;
    public string resource_code;
    public string description;

	public Param_m_gimmick()
	{
	}

	public Param_m_gimmick Clone()
	{
		return (Param_m_gimmick)this.MemberwiseClone();
	}
}
