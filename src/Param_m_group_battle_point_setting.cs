/*
 * Row giving friend and battle points for one group battle series at one colosseum level; Clone
 * returns a memberwise copy.
 */
using UnityEngine;


public class Param_m_group_battle_point_setting : JsonParamBase
{
	public int id;

    public int m_group_battle_series_id;
    public int colosseum_lv;
    public int friend_point;
    public int battle_point;

	public Param_m_group_battle_point_setting()
	{
	}

	public Param_m_group_battle_point_setting Clone()
	{
		return (Param_m_group_battle_point_setting)this.MemberwiseClone();
	}
}
