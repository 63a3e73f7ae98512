/*
 * Row tying a crane id to a slayer schedule id, with a slayer type and rate; Clone copies it
 * memberwise.
 */
using UnityEngine;


public class Param_m_crane_slayer : JsonParamBase
{
	public int id;
    public int m_crane_id;
    public int m_slayer_schedule_id;
    public int slayer_type;
    public int slayer_rate;

	public Param_m_crane_slayer()
	{
	}

	public Param_m_crane_slayer Clone()
	{
		return (Param_m_crane_slayer)this.MemberwiseClone();
	}
}
