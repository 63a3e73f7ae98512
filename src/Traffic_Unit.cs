/*
 * Describes a thrown unit and converts it to and from indexed Hashtable keys for ColosseumTraffic,
 * which uses flying_order to skip duplicates. Clone copies all six fields into a new instance.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class Traffic_Unit
{
	public int m_unit_id;
	public int flying_order;
	public int attack;
	public int element;
	public int effective_skill_m_id;
	public float scale;

	public Traffic_Unit()
	{

	}
	public Traffic_Unit Clone()
	{
		return new Traffic_Unit
		{
			m_unit_id = this.m_unit_id,
			flying_order = this.flying_order,
			attack = this.attack,
			element = this.element,
			effective_skill_m_id = this.effective_skill_m_id,
			scale = this.scale
		};
	}
	public void getHash(ref Hashtable data, int idx)
	{
		data.Add("m_unit_id" + idx.ToString("00"), this.m_unit_id);
		data.Add("flying_order" + idx.ToString("00"), this.flying_order);
		data.Add("attack" + idx.ToString("00"), this.attack);
		data.Add("element" + idx.ToString("00"), this.element);
		// effective_skill_m_id travels under the key "effective_skill_type_id", and fromHash reads
		// it back from that same key.
		data.Add("effective_skill_type_id" + idx.ToString("00"), this.effective_skill_m_id);
		data.Add("scale" + idx.ToString("00"), this.scale);
	}
	public static Traffic_Unit fromHash(Hashtable data, int idx)
	{
		Traffic_Unit ret = new Traffic_Unit();
		ret.m_unit_id = (int)data["m_unit_id" + idx.ToString("00")];
		ret.flying_order = (int)data["flying_order" + idx.ToString("00")];
		ret.attack = (int)data["attack" + idx.ToString("00")];
		ret.element = (int)data["element" + idx.ToString("00")];
		ret.effective_skill_m_id = (int)data["effective_skill_type_id" + idx.ToString("00")];
		// scale is optional and stays 0 when its key is absent; every other key is read without a
		// check.
		if (data.ContainsKey("scale" + idx.ToString("00")))
			ret.scale = (float)data["scale" + idx.ToString("00")];

		return ret;
	}
}
