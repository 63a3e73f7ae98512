/*
 * Quest row: dungeon id, name, order, stamina cost, previous quest, scenario names, background
 * model and BGM names, and helper experience; Clone copies it.
 */
using UnityEngine;


public class Param_m_quest : JsonParamBase
{
	public int id;

    public int m_dungeon_id;
    public string name;

    public int order_num;
    public int consume_stamina;    
    public int prev_quest_id;

    public string scenario_before;
    public string scenario_after;

    public string bg_model;
    public string bgm_normal;
    public string bgm_boss;

    public int helper_exp;

	public Param_m_quest()
	{
	}

	public Param_m_quest Clone()
	{
		return (Param_m_quest)this.MemberwiseClone();
	}
}
