/*
 * Tutorial row pairing a tutorial id with a bit flag value; Clone copies it.
 */
using UnityEngine;


public class Param_m_tutorial : JsonParamBase
{
	public int id;
    public int bit_flag;
    public int tutorial_id;

	public Param_m_tutorial()
	{
	}

	public Param_m_tutorial Clone()
	{
		return (Param_m_tutorial)this.MemberwiseClone();
	}
}
