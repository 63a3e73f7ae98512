/*
 * Slayer schedule row with start and end stamps kept as strings; Clone copies it.
 */
using UnityEngine;


public class Param_m_slayer_schedule : JsonParamBase
{
	public int id;
    public string start_stamp;
    public string end_stamp;

	public Param_m_slayer_schedule()
	{
	}

	public Param_m_slayer_schedule Clone()
	{
		return (Param_m_slayer_schedule)this.MemberwiseClone();
	}
}
