/*
 * Mine detail row: name, mine id, upgrade cost, pattern series id, friend point play cost, type,
 * order, and opened and closed strings; Clone copies it.
 */
using UnityEngine;


public class Param_m_mine_detail : JsonParamBase
{
	public int id;

    public string name;
    public int m_mine_id;

    public int upgrade_cost;
    public int m_mine_pattern_series_id;    
    public int play_consume_friend_point;

    public int mine_type;
    public int order_num;

    public string opened;
    public string closed;

	public Param_m_mine_detail()
	{
	}

	public Param_m_mine_detail Clone()
	{
		return (Param_m_mine_detail)this.MemberwiseClone();
	}
}
