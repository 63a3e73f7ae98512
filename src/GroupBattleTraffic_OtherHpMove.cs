/*
 * A pending HP change paired with the flying order current when it was created. Entries are
 * written under "others_id_NN" and "others_dam_NN" and read back until an id key is missing.
 */
using UnityEngine;

public class GroupBattleTraffic_OtherHpMove
{
	public int flying_order;
	public int dam;

	public GroupBattleTraffic_OtherHpMove(int damage)
	{
		// Requires GroupBattleDataManager.instance to exist. fromHash uses the parameterless
		// constructor, so reading never touches it.
		flying_order = GroupBattleDataManager.instance.getFlyingOrder;
		dam = damage;
	}

	public GroupBattleTraffic_OtherHpMove()
	{
	}

    public void getHash(ref ExitGames.Client.Photon.Hashtable data, int idx, string idntifier)
	{
        data.Add(idntifier + "others_id_" + idx.ToString("00"), flying_order);
        data.Add(idntifier + "others_dam_" + idx.ToString("00"), dam);
	}

    public static GroupBattleTraffic_OtherHpMove fromHash(ExitGames.Client.Photon.Hashtable data, int idx, string idntifier)
	{
		var o_hp = new GroupBattleTraffic_OtherHpMove();
        o_hp.flying_order = (int)data[idntifier + "others_id_" + idx.ToString("00")];
        o_hp.dam = (int)data[idntifier + "others_dam_" + idx.ToString("00")];
		return o_hp;
	}
}
