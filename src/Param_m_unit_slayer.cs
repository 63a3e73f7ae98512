/*
 * Row tying a unit id to a slayer schedule, with a slayer type and rate; Clone copies it.
 */
using UnityEngine;


public class Param_m_unit_slayer : JsonParamBase
{
	public int id;
    public int m_unit_id;
    public int m_slayer_schedule_id;
    public int slayer_type;
    public int slayer_rate;

	public Param_m_unit_slayer()
	{
	}

	public Param_m_unit_slayer Clone()
	{
		return (Param_m_unit_slayer)this.MemberwiseClone();
	}
}
