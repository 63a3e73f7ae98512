/*
 * One thrown unit's hit as sent between clients: the unit id, flying_order as its identity
 * (GroupBattleTraffic.fromHash uses it to drop duplicates), the attack amount, the element and a
 * scale. Clone copies all five fields. getHash and fromHash store them under keys with a two-digit
 * index suffix and an optional identifier prefix.
 */
using UnityEngine;

public class GroupBattleTraffic_Attack
{
	public int m_unit_id;

	public int flying_order;

	/// <summary>
	/// In GroupBattleFriendUnit a negative value is applied as a heal instead of damage.
	/// </summary>
	public int attack;

	public int element;

    public float scale;

	public GroupBattleTraffic_Attack Clone ()
	{
		return new GroupBattleTraffic_Attack(){ m_unit_id = this.m_unit_id, flying_order = this.flying_order, attack = this.attack, element = this.element, scale=this.scale };
	}

    public void getHash(ref ExitGames.Client.Photon.Hashtable data, int idx, string idntifier)
	{
        data.Add(idntifier + "m_unit_id" + idx.ToString("00"), m_unit_id);
        data.Add(idntifier + "flying_order" + idx.ToString("00"), flying_order);
        data.Add(idntifier + "attack" + idx.ToString("00"), attack);
        data.Add(idntifier + "element" + idx.ToString("00"), element);
        data.Add(idntifier + "scale" + idx.ToString("00"), scale);
    }

    public static GroupBattleTraffic_Attack fromHash(ExitGames.Client.Photon.Hashtable data, int idx, string idntifier)
    {
        var attack = new GroupBattleTraffic_Attack();

        attack.m_unit_id = (int)data[idntifier + "m_unit_id" + idx.ToString("00")];
        attack.flying_order = (int)data[idntifier + "flying_order" + idx.ToString("00")];
        attack.attack = (int)data[idntifier + "attack" + idx.ToString("00")];
        attack.element = (int)data[idntifier + "element" + idx.ToString("00")];
        // scale is optional on read and stays 0 when its key is missing.
        if(data.ContainsKey(idntifier + "scale" + idx.ToString("00")))
            attack.scale = (float)data[idntifier + "scale" + idx.ToString("00")];

		return attack;
	}
}
