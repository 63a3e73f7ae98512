/*
 * Unit skill row: name, description, turn, skill type, race and element codes, and two float
 * values; Clone copies it.
 */
using UnityEngine;


public class Param_m_unit_skill : JsonParamBase
{
	public int id;

    public string name;
    public string description;

    public int turn;
    public int skill_type;    
    public int race_1;
    public int element_1;

    public float value_1;
    public float value_2;

	public Param_m_unit_skill()
	{
	}

	public Param_m_unit_skill Clone()
	{
		return (Param_m_unit_skill)this.MemberwiseClone();
	}
}
