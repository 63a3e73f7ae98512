/*
 * Incentive row of object type, object id and count, where num starts at 1; Clone copies it.
 */
using UnityEngine;
using System;


[Serializable]
public class Param_m_incentive : JsonParamBase
{
	public int id;
    public int object_type;
    public int object_id;
    public int num = 1;

	public Param_m_incentive()
	{
	}

	public Param_m_incentive Clone()
	{
		return (Param_m_incentive)this.MemberwiseClone();
	}
}
