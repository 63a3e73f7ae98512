/*
 * Holds one player's battle state for network exchange and converts it to and from a flat Photon
 * Hashtable. getHash writes scalar fields under fixed keys and list entries under keys ending in a
 * two-digit index; the unit classes add their own keys. fromHash reads entries back by counting
 * the index up until a key is missing. Thrown and reached units accumulate across reads, skipping
 * any flying order already held or listed as used. The skill, icon and damage lists are replaced
 * on every read. UpdateOnDisconnected copies timing and state from another instance.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using System.Linq;

public class ColosseumTraffic
{
	[System.Serializable]
	public enum eState
	{
		in_init,
		wait_for_start_panel,
		wait_for_time_start,
		in_battle,
		is_lose,
		finished
	}
	public int state;
	/// <summary>
	/// Large default so that Mathf.Min against it in the time display leaves the local time
	/// unchanged until a real value is received.
	/// </summary>
	public int time_display = 9999999;

	/// <summary>
	/// lose_Hp, lose_time and the two used lists are not written by getHash, so they stay local to
	/// each side.
	/// </summary>
	public float lose_Hp = 10;
	public double time_stamp;
	public float hp_real = 1.0f;
	public float fever_real;
	public bool isInFever;
	public float crane_pos_x;

	public bool crane_isDown;
	public bool crane_isRolling;
	public bool crane_power_up;
	public bool crane_weight_up;

	public bool is_poison;

	public double lose_time;

	public List<Traffic_Unit> threw_units = new List<Traffic_Unit>();
	public List<int> used_threw_units = new List<int>();

	public List<Traffic_UnitFlyingState> reached_units = new List<Traffic_UnitFlyingState>();
	public List<int> used_reached_units = new List<int>();

	public List<int> skilled_m_units = new List<int>();
	public List<int> icons = new List<int>();

	public List<Traffic_OtherHpMove> other_dams = new List<Traffic_OtherHpMove>();

	public Hashtable getHash()
	{
		Hashtable table = new Hashtable();
		table.Add("state", this.state);
		table.Add("time_display", this.time_display);

		table.Add("time_stamp", this.time_stamp);
		table.Add("hp_real", this.hp_real);
		table.Add("fever_real", this.fever_real);
		table.Add("isInFever", this.isInFever);
		table.Add("crane_pos_x", this.crane_pos_x);
		table.Add("crane_isDown", this.crane_isDown);
		table.Add("crane_isRolling", this.crane_isRolling);
		table.Add("crane_power_up", this.crane_power_up);
		table.Add("crane_weight_up", this.crane_weight_up);

		for (int i = 0; i < threw_units.Count; ++i)
		{
			threw_units[i].getHash(ref table, i);
		}

		for (int i = 0; i < reached_units.Count; ++i)
		{
			reached_units[i].getHash(ref table, i);
		}

		// Index format "00" gives keys such as "icon03"; index 100 would give "icon100".
		for (int i = 0; i < skilled_m_units.Count; ++i)
			table.Add("skilled_m_unit" + i.ToString("00"), skilled_m_units[i]);

		for (int i = 0; i < icons.Count; ++i)
			table.Add("icon" + i.ToString("00"), icons[i]);

		for (int i = 0; i < other_dams.Count; ++i)
			other_dams[i].getHash(ref table, i);

		// Sent only when true; fromHash treats the key's presence as true, whatever its value.
		if (is_poison)
			table.Add("is_poison", 1);

		return table;
	}
	public void fromHash(Hashtable data)
	{
		this.state = (int)data["state"];
		this.time_display = (int)data["time_display"];

		this.time_stamp = (double)data["time_stamp"];
		this.hp_real = (float)data["hp_real"];
		this.fever_real = (float)data["fever_real"];
		this.isInFever = (bool)data["isInFever"];
		this.crane_pos_x = (float)data["crane_pos_x"];
		this.crane_isDown = (bool)data["crane_isDown"];
		this.crane_isRolling = (bool)data["crane_isRolling"];
		// Both flags are optional on read; a table without them leaves the current values
		// unchanged.
		if (data.ContainsKey("crane_weight_up"))
			this.crane_weight_up = (bool)data["crane_weight_up"];
		if (data.ContainsKey("crane_power_up"))
			this.crane_power_up = (bool)data["crane_power_up"];

		// Reading stops at the first missing index. A unit is added only if its flying order is
		// neither in the list nor among the used orders, so repeated sends add it once and
		// consumed units never come back.
		for (int i = 0; data.ContainsKey("m_unit_id" + i.ToString("00")); ++i)
		{
			int f_num = (int)data["flying_order" + i.ToString("00")];
			if (
				!threw_units.Exists(a => a.flying_order == f_num) &&
				!used_threw_units.Contains(f_num)
			)
			{
				threw_units.Add(Traffic_Unit.fromHash(data, i));
			}
		}

		for (int i = 0; data.ContainsKey("state_fo" + i.ToString("00")); ++i)
		{
			int f_num = (int)data["state_fo" + i.ToString("00")];
			if (
				!reached_units.Exists(a => a.flying_order == f_num) &&
				!used_reached_units.Contains(f_num)
			)
			{
				reached_units.Add(Traffic_UnitFlyingState.fromHash(data, i));
			}
		}
		// Cleared before reading, so these lists mirror only the latest table.
		skilled_m_units.Clear();
		for (int i = 0; data.ContainsKey("skilled_m_unit" + i.ToString("00")); ++i)
			skilled_m_units.Add((int)data["skilled_m_unit" + i.ToString("00")]);

		icons.Clear();
		for (int i = 0; data.ContainsKey("icon" + i.ToString("00")); ++i)
			icons.Add((int)data["icon" + i.ToString("00")]);

		other_dams.Clear();
		for (int i = 0; data.ContainsKey("other_id" + i.ToString("00")); ++i)
			other_dams.Add(Traffic_OtherHpMove.fromHash(data, i));

		is_poison = false;
		if (data.ContainsKey("is_poison"))
			is_poison = true;
	}

	public void UpdateOnDisconnected(ColosseumTraffic sendTraffic)
	{
		time_stamp = sendTraffic.time_stamp;
		time_display = sendTraffic.time_display;
		state = sendTraffic.state;

		// A copied in_battle state becomes finished when this side's own hp is already at or below
		// zero.
		if (hp_real <= 0 && state == (int)eState.in_battle)
			state = (int)eState.finished;
	}
}
