// Stand-in for the game's server: the master data it shares with the client (read from
// Resources/_Outside/Text/Parameter/MasterData) and the granting of rewards (m_incentive rows).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer {
	readonly Dictionary<string, JsonArray> master_ = new Dictionary<string, JsonArray>();

	/// <summary>The rows of a master table (m_unit, m_incentive, ...); empty if the file is not found.</summary>
	public IEnumerable<JsonObject> Master(string table) {
		if (!master_.TryGetValue(table, out JsonArray rows)) {
			string dir = FindPath("Resources/_Outside/Text/Parameter/MasterData");
			string file = dir == null ? null : Path.Combine(dir, table + ".json");
			rows = file != null && File.Exists(file) ? (JsonArray)JsonNode.Parse(File.ReadAllText(file))[table] : new JsonArray();
			master_[table] = rows;
		}
		return rows.Select(n => (JsonObject)n);
	}

	public JsonObject Master(string table, int id, string key = "id") {
		return Master(table).FirstOrDefault(r => UserState.Int(r, key) == id);
	}

	/// <summary>Adds a unit of the master id to the user's units.</summary>
	JsonObject NewUnit(int mUnitId, int level, int reason) {
		State.List("got_m_unit_ids").Add(mUnitId);
		return State.Add("user_unit", new JsonObject {
			["m_unit_id"] = mUnitId, ["exp"] = 0, ["level"] = level, ["is_lock"] = 0, ["gauge_lvup"] = 0, ["gauge_bonus"] = 0,
			["gauge_over"] = 0, ["sale_price"] = UserState.Int(Master("m_unit", mUnitId), "sell_price", 100), ["create_reason_type"] = reason,
		});
	}

	/// <summary>Adds a crane of the master id to the user's cranes.</summary>
	JsonObject NewCrane(int mCraneId, int lv, int reason) {
		State.List("got_m_crane_ids").Add(mCraneId);
		return State.Add("user_crane", new JsonObject {
			["m_crane_id"] = mCraneId, ["lv"] = lv, ["create_reason_type"] = reason, ["is_lock"] = 0, ["extend_hp"] = 0, ["extend_def"] = 0,
			["extend_recovery"] = 0, ["extend_catch"] = 0, ["extend_lift_power"] = 0, ["extend_weight"] = 0, ["status"] = 1,
		});
	}

	/// <summary>Adds num evolution stones of the id.</summary>
	void AddEvoItem(int id, int num) {
		JsonObject row = State.Find("u_evolution_item", id);
		if (row == null) row = State.Add("u_evolution_item", new JsonObject {
			["id"] = id, ["name"] = (string)Master("m_evolution_stone", id)?["name"] ?? "", ["created"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"), ["num"] = 0 });
		row["num"] = Math.Max(0, (int)row["num"] + num);
	}

	/// <summary>Grants the reward of an m_incentive row (object_type: CommonDefine.Object_Type_Data).</summary>
	void Grant(int incentiveId, int reason) {
		JsonObject inc = Master("m_incentive", incentiveId);
		if (inc != null) GrantObject((int)inc["object_type"], (int)inc["object_id"], UserState.Int(inc, "num", 1), reason);
	}

	void GrantObject(int type, int id, int num, int reason) {
		switch (type) {
			case 1: State["free_corestone_now"] += num; break;
			case 2: AddEvoItem(id, num); break;
			case 3: State["bell_now"] = Math.Min(State["bell_max"], State["bell_now"] + num); break;
			case 4: State["friend_point_now"] += num; break;
			case 5: State["scrap_now"] += num; break;
			case 6: for (int i = 0; i < num; i++) NewUnit(id, 1, reason); break;
			case 7: for (int i = 0; i < num; i++) NewCrane(id, 1, reason); break;
			case 9: {
				JsonObject egg = Master("m_unit_egg", id);
				if (egg != null) for (int i = 0; i < num; i++) NewUnit((int)egg["m_unit_id"], Math.Max(1, (int)egg["lv"]), reason);
				break;
			}
			case 10: {
				JsonObject cap = Master("m_crane_capsule", id);
				if (cap != null) for (int i = 0; i < num; i++) NewCrane((int)cap["m_crane_id"], Math.Max(1, (int)cap["lv"]), reason);
				break;
			}
			default: {    // tickets and anything else: kept as user items
				JsonObject item = State.Rows("user_item").FirstOrDefault(r => (int)r["m_item_id"] == id);
				if (item == null) item = State.Add("user_item", new JsonObject { ["m_item_id"] = id, ["name"] = "item " + id, ["num"] = 0 });
				item["num"] = (int)item["num"] + num;
				break;
			}
		}
	}

	/// <summary>Adds exp to the user and raises the rank by m_user_lv (stamina_max, friend_max follow).</summary>
	void AddUserExp(int exp) {
		State["exp_now"] += exp;
		foreach (JsonObject lv in Master("m_user_lv").OrderBy(r => (int)r["lv"])) {
			if ((int)lv["lv"] > State["rank_now"] && State["exp_now"] >= (int)lv["exp"]) {
				State["rank_now"] = (int)lv["lv"];
				State["stamina_max"] = (int)lv["stamina_max"];
				State["friend_max"] = (int)lv["friend_max"];
				SetStamina(Math.Max(State["stamina_now"], State["stamina_max"]));    // a new rank fills stamina
			}
		}
		JsonObject next = Master("m_user_lv", State["rank_now"] + 1, "lv");
		State["exp_next"] = next == null ? State["exp_now"] : (int)next["exp"];
	}

	/// <summary>Pays core stones (free ones first); false if there are not enough.</summary>
	bool PayCorestone(int n) {
		if (State["free_corestone_now"] + State["pay_corestone_now"] < n) return false;
		int free = Math.Min(n, State["free_corestone_now"]);
		State["free_corestone_now"] -= free;
		State["pay_corestone_now"] -= n - free;
		return true;
	}

	/// <summary>Pays from a user_data counter (bell_now, scrap_now, item_point_now); false if short.</summary>
	bool Pay(string key, int n) {
		if (State[key] < n) return false;
		State[key] -= n;
		return true;
	}
}
