/*
 * Join condition row: a condition type with minimum and maximum values; Clone returns a memberwise
 * copy.
 */
using UnityEngine;


public class Param_m_join_condition : JsonParamBase
{
	public int id;
    public int join_condition_type;
    public int join_condition_value_min;
    public int join_condition_value_max;

	public Param_m_join_condition()
	{
	}

	public Param_m_join_condition Clone()
	{
		return (Param_m_join_condition)this.MemberwiseClone();
	}
}
