/*
 * Crane skill row: name, description, skill type, race, element and size codes, and two float
 * values; Clone copies it memberwise.
 */
using UnityEngine;


public class Param_m_crane_skill : JsonParamBase
{
	public int id;

    public string name;
    public string description;
    public int skill_type;
    public int race_1;
    public int element_1;
    public int size_1;
    public float value_1;
    public float value_2;

	public Param_m_crane_skill()
	{
	}

	public Param_m_crane_skill Clone()
	{
		return (Param_m_crane_skill)this.MemberwiseClone();
	}
}
