/*
 * Reward row mapping a rank range within one incentive set to a string of incentive ids; Clone
 * copies it memberwise.
 */
using UnityEngine;


public class Param_m_colosseum_ev_incentive : JsonParamBase
{
	public int id;
    public int incentive_set_no;
    public int rank_begin;
    public int rank_end;
    public string m_incentive_ids;       

	public Param_m_colosseum_ev_incentive()
	{
	}

	public Param_m_colosseum_ev_incentive Clone()
	{
		return (Param_m_colosseum_ev_incentive)this.MemberwiseClone();
	}
}
