/*
 * Row linking a mission id to an incentive id, with an int is_direct flag; Clone copies it.
 */
using UnityEngine;


public class Param_m_mission_incentive : JsonParamBase
{
	public int id;

    public int m_mission_id;
    public int m_incentive_id;
    public int is_direct;

	public Param_m_mission_incentive()
	{
	}

	public Param_m_mission_incentive Clone()
	{
		return (Param_m_mission_incentive)this.MemberwiseClone();
	}
}
