/*
 * Release schedule row pairing an id with a released date string.
 */
using UnityEngine;
using System;


public class Param_m_release_schedule : JsonParamBase
{
	public int id;
    public string released;

	public Param_m_release_schedule()
	{
	}

	public Param_m_release_schedule Clone()
	{
		return (Param_m_release_schedule)this.MemberwiseClone();
	}
	
	/// <summary>
	/// DateTime.Parse runs on every call and throws on null or unreadable text.
	/// </summary>
	public DateTime GetDateTime()
	{
		return DateTime.Parse( released );
	}
}
