/*
 * Mission row: type, target value, previous mission id, order and description; Clone returns a
 * memberwise copy.
 */
using UnityEngine;


public class Param_m_mission : JsonParamBase
{
	public int id;

    public int mission_type;
    public int mission_value;
    public int prev_mission_id;
    public int order_num;
    public string description;

	public Param_m_mission()
	{
	}

	public Param_m_mission Clone()
	{
		return (Param_m_mission)this.MemberwiseClone();
	}
}
