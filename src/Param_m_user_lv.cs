/*
 * User level row with an experience value, a stamina maximum and a friend maximum; Clone copies
 * it.
 */
using UnityEngine;


public class Param_m_user_lv : JsonParamBase
{
	public int id;
    public int lv;

    public int exp;
    public int stamina_max;
    public int friend_max;

	public Param_m_user_lv()
	{
	}

	public Param_m_user_lv Clone()
	{
		return (Param_m_user_lv)this.MemberwiseClone();
	}
}
