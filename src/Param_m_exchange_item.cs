/*
 * Exchange item row: name, schedule id, incentive id, point cost and order number; Clone returns a
 * memberwise copy.
 */
using UnityEngine;


public class Param_m_exchange_item : JsonParamBase
{
	public int id;
    public string name;

    public int m_exchange_schedule_id;
    public int m_incentive_id;
    public int consume_point;
    public int order_num;

	public Param_m_exchange_item()
	{
	}

	public Param_m_exchange_item Clone()
	{
		return (Param_m_exchange_item)this.MemberwiseClone();
	}
}
