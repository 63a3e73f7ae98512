/*
 * Unit row with name, rarity and level codes, race and kind, cost and weight, skill numbers,
 * several attack values, prices, evolution data and a release schedule. Clone returns a memberwise
 * copy, and RaceString looks up display text for the race.
 */
using UnityEngine;


public class Param_m_unit : JsonParamBase
{
	public int id;
    public string name;
    public int rarity;
    public int lv_rarity;
    public int max_add_attack;      
    public int add_attack_value;      
    public int race;      
    public int unit_kind;      
    public int cost;      
    public int weight;      
    public int next_unit_id;      
    public int attribute;      
    public int size;      
    public int normal_skill_no;      
    public int leader_skill_no;      
    public int base_attack;      
    public int lvup_attack;      
    public int bonus_attack;      
    public int over_attack;      
    public int powerup_attack;      
    public int lvup_rarity ;      
    public int sell_price ;      
    public int rarity_effect;      
    public int m_release_schedule_id ;      
    public int max_lv ;      
    public int evolution_bell ;      
    public int evolution_rarity ;      
    public int flip_flag ;      

	public Param_m_unit()
	{
	}

	public Param_m_unit Clone()
	{
		return (Param_m_unit)this.MemberwiseClone();
	}

	public string RaceString()
	{
		// The message id is 3600 plus race, so race 2 asks TextMessage for message 3602.
		return TextMessage.Instance.getMessage(3600 + race);
	}
}
