/*
 * Unit rarity row: rarity label string, base and material experience, max level, bell costs,
 * attack add values and sale price; Clone returns a memberwise copy.
 */
using UnityEngine;


public class Param_m_unit_rarity : JsonParamBase
{
	public int id;
    public string rarity;
    public int base_exp;
    public int material_exp;
    public int max_lv;      
    public int base_bell;      
    public int add_attack;      
    public int add_attack_value;      
    public int max_add_attack;      
    public int evolution_bell;      
    public int sale_price;      

	public Param_m_unit_rarity()
	{
	}

	public Param_m_unit_rarity Clone()
	{
		return (Param_m_unit_rarity)this.MemberwiseClone();
	}
}
