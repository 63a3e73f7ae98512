/*
 * Pairs a unit's flying order with the damage it dealt, under "state_fo" and "state_dam" plus a
 * two-digit index; ColosseumTraffic reads entries until the next "state_fo" key is missing.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class Traffic_UnitFlyingState
{
	public int flying_order;
	public int damage;

	public Traffic_UnitFlyingState()
	{
		
	}
	public Traffic_UnitFlyingState Clone()
	{
		return new Traffic_UnitFlyingState
		{
			flying_order = this.flying_order,
			damage = this.damage
		};
	}
	public void getHash(ref Hashtable data, int idx)
	{
		data.Add("state_fo" + idx.ToString("00"), this.flying_order);
		data.Add("state_dam" + idx.ToString("00"), this.damage);
	}
	public static Traffic_UnitFlyingState fromHash(Hashtable data, int idx)
	{
		Traffic_UnitFlyingState ret = new Traffic_UnitFlyingState();
		ret.flying_order = (int)data["state_fo" + idx.ToString("00")];
		ret.damage = (int)data["state_dam" + idx.ToString("00")];

		return ret;
	}
}
