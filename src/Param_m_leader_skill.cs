/*
 * Leader skill row with the same fields as Param_m_crane_skill: name, description, type codes and
 * two float values; Clone copies it.
 */
using UnityEngine;


public class Param_m_leader_skill : JsonParamBase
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

	public Param_m_leader_skill()
	{
	}

	public Param_m_leader_skill Clone()
	{
		return (Param_m_leader_skill)this.MemberwiseClone();
	}
}
