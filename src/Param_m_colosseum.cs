/*
 * Colosseum level row with its upgrade bell cost and friend point reward; Clone copies it
 * memberwise.
 */
using UnityEngine;


public class Param_m_colosseum : JsonParamBase
{
	public int id;
    public int lv;
    public int upgrade_consume_bell;
    public int reward_friend_point;
    
	public Param_m_colosseum()
	{
	}

	public Param_m_colosseum Clone()
	{
		return (Param_m_colosseum)this.MemberwiseClone();
	}
}
