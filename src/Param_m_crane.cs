/*
 * Crane row: name and type codes, links to skill, rarity and release schedule rows and to a
 * previous crane, six base stats and an extend rate; Clone returns a memberwise copy.
 */
using UnityEngine;


public class Param_m_crane : JsonParamBase
{
	public int id;
    public string name;
    public int crane_rarity;
    public int crane_type;
    public int crane_arm_type;      
    public int m_crane_skill_id;      
    public int m_crane_rarity_id;      
    public int prev_crane_id;      
    public int base_hp;      
    public int base_def;      
    public int base_recovery;      
    public int base_catch;      
    public int base_lift_power;      
    public int base_weight;      
    /// <summary>
    /// The add_ values pair by name with the six base_ stats above; no code here combines them.
    /// </summary>
    public int add_hp;      
    public int add_def;      
    public int add_recovery;      
    public int add_catch;      
    public int add_lift_power;      
    public int add_weight;      
    public int m_release_schedule_id;      
    public int extend_max_rate;      

	public Param_m_crane()
	{
	}

	public Param_m_crane Clone()
	{
		return (Param_m_crane)this.MemberwiseClone();
	}
}
