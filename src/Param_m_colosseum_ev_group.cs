using UnityEngine;


/// <summary>
/// Group within an arena event, with its entry condition, play cost and free play limit.
/// </summary>
public class Param_m_colosseum_ev_group : JsonParamBase
{
	/// <summary>
	/// Play currency of the group as the deck screen takes it; event groups play on item points
	/// and pass 0, as the group battle event screen does.
	/// </summary>
	public enum Currency_Ids
	{
		ITEM = 0,
	}

	public int id;
    public string name;
    public int m_colosseum_ev_id;
    public int m_join_condition_id;
    public int consume_cost_type;    
    public int consume_cost_value;  
    public int free_play_max_count;  
    /// <summary>
    /// Matches Param_m_colosseum_ev_incentive.incentive_set_no to choose this group's rank rewards.
    /// </summary>
    public int incentive_set_no;    

	public Param_m_colosseum_ev_group()
	{
	}

	public Param_m_colosseum_ev_group Clone()
	{
		return (Param_m_colosseum_ev_group)this.MemberwiseClone();
	}
}
