/*
 * Quest enemy row: unit id, hp, attack, defense, turn, experience and bell rewards, incentive id
 * and drop rate; Clone copies it.
 */
using UnityEngine;


public class Param_m_quest_enemy : JsonParamBase
{
	public int id;
    public int m_unit_id;

    public int hp;
    public int atk;
    public int def;
    public int turn;

    public int reward_exp;
    public int reward_bell;

    public int m_incentive_id;
    public int drop_rate;    

	public Param_m_quest_enemy()
	{
	}

	public Param_m_quest_enemy Clone()
	{
		return (Param_m_quest_enemy)this.MemberwiseClone();
	}
}
