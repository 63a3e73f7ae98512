/*
 * Row linking a quest id to a gimmick id; Clone returns a memberwise copy.
 */
using UnityEngine;


public class Param_m_bonus_challenge : JsonParamBase
{
	public int id;
    public int m_quest_id;
    public int m_gimmick_id;

	public Param_m_bonus_challenge()
	{
	}

	public Param_m_bonus_challenge Clone()
	{
		return (Param_m_bonus_challenge)this.MemberwiseClone();
	}
}
