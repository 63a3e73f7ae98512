// Stand-in for the game's server: cranes (presets, locks, upgrade, mix, sale) and the base
// buildings (crane lab, mine, material lab, colosseum) and material combining.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer {
	JsonObject Crane(int id) { return State.Find("user_crane", id); }

	int CraneRarity(JsonObject c) { return UserState.Int(Master("m_crane", (int)c["m_crane_id"]), "crane_rarity", 1); }

	JsonObject CraneLv(int rarity, int lv) { return Master("m_crane_lv").FirstOrDefault(r => (int)r["crane_rarity"] == rarity && (int)r["lv"] == lv); }

	static readonly string[] Stats = { "hp", "def", "recovery", "catch", "lift_power", "weight" };

	/// <summary>A crane's stat k at its level (without extend), and the cap of its extend, as GetServer_UserCraneMng.CalcUserCraneParam computes them.</summary>
	(int val, int max) CraneStat(JsonObject c, string k) {
		JsonObject m = Master("m_crane", (int)c["m_crane_id"]), prev = Master("m_crane", UserState.Int(m, "prev_crane_id"));
		int from = prev == null ? 1 : UserState.Int(Master("m_crane_rarity", UserState.Int(prev, "crane_rarity")), "max_lv");
		int maxLv = UserState.Int(Master("m_crane_rarity", UserState.Int(m, "crane_rarity")), "max_lv");
		int b = UserState.Int(m, "base_" + k), a = UserState.Int(m, "add_" + k);
		return (b + a * ((int)c["lv"] - from), (b + a * (maxLv - from)) * UserState.Int(m, "extend_max_rate") / 100);
	}

	/// <summary>A value of the client's setting file (client_avairable_setting), -1 when absent.</summary>
	int Setting(string key) {
		string f = FindPath("Resources/_Outside/Text/Parameter/client_avairable_setting.json");
		JsonNode row = f == null ? null : ((JsonArray)JsonNode.Parse(System.IO.File.ReadAllText(f))["client_avairable_setting"]).FirstOrDefault(r => (string)r["key"] == key);
		return row == null ? -1 : int.Parse((string)row["val"]);
	}

	bool InPreset(int uCraneId) { return State.Rows("user_crane_preset").Any(p => UserState.Int(p, "u_crane_id", -1) == uCraneId); }

	/// <summary>Raises a base building (user_base key) one level, paying upgrade_consume_bell of its master table.</summary>
	JsonObject Upgrade(string key, string table) {
		JsonObject b = State.Obj("user_base");
		JsonObject next = Master(table, UserState.Int(b, key, 1) + 1, "lv");
		if (next == null) return Err(-1);
		if (!Pay("bell_now", UserState.Int(next, "upgrade_consume_bell"))) return Err(-300001);
		b[key] = (int)next["lv"];
		return WithUser(("user_base", b));
	}

	void CraneApis() {
		On("get_crane_upgrade_cost_list", r => {
			JsonArray list = new JsonArray();
			foreach (JsonObject lv in Master("m_crane_lv"))
				list.Add(new JsonObject { ["id"] = lv["id"].DeepClone(), ["crane_rarity"] = lv["crane_rarity"].DeepClone(), ["lv"] = lv["lv"].DeepClone(), ["consume_bell"] = lv["consume_bell"].DeepClone(), ["consume_scrap"] = lv["consume_scrap"].DeepClone() });
			return Ok(("crane_upgrade_cost_list", list));
		});
		On("get_crane_mix_base_cost", r => Ok(("mix_base_cost", UserState.Int(World, "mix_base_cost", 100))));
		On("set_user_crane_preset", r => {
			JsonArray sets = JsonNode.Parse(r.S("user_crane_preset", "[]")) as JsonArray ?? new JsonArray();
			foreach (JsonNode s in sets) {
				int num = int.Parse(s["preset_num"].ToString()), id = int.Parse(s["u_crane_id"].ToString());
				JsonObject p = State.Find("user_crane_preset", num, "preset_num");
				if (p == null || (id > 0 && Crane(id) == null)) return Err(-100002);	// 0 or -1: the slot is emptied
				p["u_crane_id"] = id;
			}
			return Ok(("user_crane_preset", State.List("user_crane_preset")));
		});
		On("set_user_crane_is_lock", r => {
			JsonObject c = Crane(r.I("u_crane_id"));
			if (c == null) return Err(-100002);
			c["is_lock"] = r.I("is_lock");
			return Ok(("user_crane", c));
		});
		On("sell_user_crane", r => {
			List<JsonObject> cranes = r.IdList("sell_crane_ids").Select(Crane).ToList();
			if (cranes.Count == 0 || cranes.Any(c => c == null || UserState.Int(c, "is_lock") == 1 || InPreset((int)c["id"]))) return Err(-100002);
			foreach (JsonObject c in cranes) {
				// a scrapped crane gives scrap (the list counts it as MasterData.getCraneSellingPrice)
				State["scrap_now"] += UserState.Int(CraneLv(CraneRarity(c), (int)c["lv"]), "selling_price");
				State.List("user_crane").Remove(c);
			}
			return WithUser(("user_crane", State.List("user_crane")));
		});
		On("upgrade_user_crane", r => {
			JsonObject c = Crane(r.I("u_crane_id"));
			int target = r.I("target_lv"), rarity = c == null ? 0 : CraneRarity(c);
			if (c == null || target <= (int)c["lv"] || CraneLv(rarity, target) == null) return Err(-100002);
			int discount = UserState.Int(Master("m_crane_lab", UserState.Int(State.Obj("user_base"), "crane_lab_lv", 1), "lv"), "crane_upgrade_discount_rate");
			int bell = 0, scrap = 0;
			for (int lv = (int)c["lv"] + 1; lv <= target; lv++) {
				bell += UserState.Int(CraneLv(rarity, lv), "consume_bell");
				scrap += UserState.Int(CraneLv(rarity, lv), "consume_scrap");
			}
			bell = bell * (100 - discount) / 100;
			if (State["bell_now"] < bell) return Err(-300001);
			if (!Pay("scrap_now", scrap)) return Err(-300002);
			Pay("bell_now", bell);
			c["lv"] = target;
			// At the form's max level a crane with a next form (m_crane whose prev_crane_id is its own) becomes a new crane of it.
			JsonObject next = Master("m_crane").FirstOrDefault(m => UserState.Int(m, "prev_crane_id") == (int)c["m_crane_id"]);
			if (next != null && target == UserState.Int(Master("m_crane_rarity", rarity), "max_lv")) {
				JsonObject n = NewCrane((int)next["id"], target, UserState.Int(c, "create_reason_type"));
				foreach (string k in new[] { "is_lock", "extend_hp", "extend_def", "extend_recovery", "extend_catch", "extend_lift_power", "extend_weight" }) n[k] = c[k].DeepClone();
				State.List("user_crane").Remove(c);
				foreach (JsonObject p in State.Rows("user_crane_preset")) if (UserState.Int(p, "u_crane_id", -1) == (int)c["id"]) p["u_crane_id"] = (int)n["id"];
			}
			return WithUser(("user_crane", State.List("user_crane")), ("user_crane_preset", State.List("user_crane_preset")));
		});
		On("mix_user_crane", r => {
			JsonObject b = Crane(r.I("base_u_crane_id"));
			List<JsonObject> mats = r.IdList("material_u_crane_ids").Select(Crane).ToList();
			if (b == null || mats.Count == 0 || mats.Any(m => m == null || m == b || UserState.Int(m, "is_lock") == 1)) return Err(-100002);
			if (!Pay("bell_now", UserState.Int(World, "mix_base_cost", 100) * (int)b["lv"] * mats.Count)) return Err(-300001);
			JsonObject mb = Master("m_crane", (int)b["m_crane_id"]);
			long baseRate = UserState.Int(Master("m_crane_rarity", CraneRarity(b)), "base_mix_add_rate");
			foreach (JsonObject m in mats) {
				JsonObject mm = Master("m_crane", (int)m["m_crane_id"]);
				// as the material list computes it: the material's stat * the base's rate * the material's rate * (same type ? the setting's rate : 100), in millionths, at least 1
				long rate = UserState.Int(Master("m_crane_rarity", CraneRarity(m)), "material_mix_add_rate") * (UserState.Int(mm, "crane_type") == UserState.Int(mb, "crane_type") ? Setting("crane_mix_same_type_rate") : 100);
				foreach (string k in Stats) {
					int add = Math.Max(1, (int)(CraneStat(m, k).val * baseRate * rate / 1000000));
					b["extend_" + k] = Math.Min(CraneStat(b, k).max, UserState.Int(b, "extend_" + k) + add);
				}
				State.List("user_crane").Remove(m);
				foreach (JsonObject p in State.Rows("user_crane_preset")) if (UserState.Int(p, "u_crane_id", -1) == (int)m["id"]) p["u_crane_id"] = -1;
			}
			return WithUser(("user_crane", State.List("user_crane")), ("user_crane_preset", State.List("user_crane_preset")));
		});
		On("upgrade_crane_lab", r => Upgrade("crane_lab_lv", "m_crane_lab"));
		On("upgrade_mine", r => Upgrade("mine_lv", "m_mine"));
		On("upgrade_material_lab", r => Upgrade("material_lab_lv", "m_material_lab"));
		On("upgrade_colosseum", r => Upgrade("colosseum_lv", "m_colosseum"));
		On("combine_material", r => {
			JsonObject detail = Master("m_material_combine_list_detail", r.I("m_material_combine_list_detail_id"));
			JsonObject list = detail == null ? null : Master("m_material_combine_list", (int)detail["m_material_combine_list_id"]);
			if (list == null) return Err(-100001);
			List<JsonObject> recipe = Master("m_material_combine_recipe").Where(x => UserState.Int(x, "m_material_combine_list_detail_id") == (int)detail["id"]).ToList();
			if (recipe.Any(x => (int)x["object_type"] == 2 && UserState.Int(State.Find("u_evolution_item", (int)x["object_id"]), "num") < (int)x["num"])) return Err(-300004);
			if (!Pay("bell_now", UserState.Int(list, "consume_bell"))) return Err(-300001);
			foreach (JsonObject x in recipe) GrantObject((int)x["object_type"], (int)x["object_id"], -(int)x["num"], 7);
			Grant(UserState.Int(detail, "m_incentive_id"), 7);
			return WithUser(("u_evolution_item", State.List("u_evolution_item")));
		});
	}
}
