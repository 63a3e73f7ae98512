/*
 * Row linking a quest id to an info_images string; Clone gives a field by field copy.
 */
using UnityEngine;


public class Param_m_battle_infomation : JsonParamBase
{
	public int id;
    public int m_quest_id;
    public string info_images;

	public Param_m_battle_infomation()
	{
	}

	public Param_m_battle_infomation Clone()
	{
		return (Param_m_battle_infomation)this.MemberwiseClone();
	}
}
