/*
 * Colosseum event row: name, ranking type, info URL, and start, end and result end stamps kept as
 * strings; Clone copies it memberwise.
 */
using UnityEngine;


public class Param_m_colosseum_ev : JsonParamBase
{
	public int id;
    public string name;
    public int ranking_type;
    public string info_url;
    public string event_start_stamp;
    public string event_end_stamp;
    public string event_result_end_stamp;
    

	public Param_m_colosseum_ev()
	{
	}

	public Param_m_colosseum_ev Clone()
	{
		return (Param_m_colosseum_ev)this.MemberwiseClone();
	}
}
