/*
 * Mine item row: name, exchange target type and id, description and exchange rate; Clone copies it
 * memberwise.
 */
using UnityEngine;


public class Param_m_mine_item : JsonParamBase
{
	public int id;

    public string name;
    public int exchange_to_type;

    public int exchange_to_id;
    public string item_description;    
    public int exchange_rate;    

	public Param_m_mine_item()
	{
	}

	public Param_m_mine_item Clone()
	{
		return (Param_m_mine_item)this.MemberwiseClone();
	}
}
