// Stand-in for the game's server: units (parties, locks, power-up, evolution, sale, first party).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer {
	JsonObject Unit(int id) { return State.Find("user_unit", id); }

	/// <summary>Whether a unit is in any party.</summary>
	bool InParty(int uUnitId) {
		return State.Rows("user_unit_party").Any(p => Enumerable.Range(1, 5).Any(i => UserState.Int(p, "u_unit_id_" + i, -1) == uUnitId));
	}

	/// <summary>A unit's sale_price after a power-up, worked out as GetServer_UserUnitMng.CalcUnitSalePrice does.</summary>
	int SalePrice(JsonObject u) {
		JsonObject m = Master("m_unit", (int)u["m_unit_id"]);
		if (m == null) return UserState.Int(u, "sale_price");
		JsonObject rar = Master("m_unit_rarity", UserState.Int(m, "rarity"));
		int price = UserState.Int(m, "unit_kind") != 0 || rar == null ? UserState.Int(m, "sell_price") : UserState.Int(rar, "sale_price");
		int maxLv = Math.Max(1, UserState.Int(m, "max_lv", 1));
		int lv = (int)(((float)(int)u["level"] / maxLv / 2f + 1f) * 100f), gauge = (int)((UserState.Int(u, "gauge_bonus") / 100f + 1f) * 100f);
		return price * lv * gauge / 10000;
	}

	/// <summary>
	/// Adds exp to a unit as the client counts it (GetServer_UserUnitMng.CalcLevelUp): each level
	/// above the unit's own, up to its max, costs that level's m_unit_rarity_lv exp and adds
	/// lvup_attack / (max - 1) to gauge_lvup; the exp left over is kept.
	/// </summary>
	void AddUnitExp(JsonObject u, int exp) {
		JsonObject m = Master("m_unit", (int)u["m_unit_id"]);
		int rarity = UserState.Int(m, "rarity", 1), maxLv = UserState.Int(m, "max_lv");
		if (maxLv <= 0) maxLv = UserState.Int(Master("m_unit_rarity", rarity), "max_lv", 1);
		int left = exp + UserState.Int(u, "exp"), ups = 0;
		foreach (JsonObject lv in Master("m_unit_rarity_lv").Where(r => (int)r["m_unit_rarity_id"] == rarity && (int)r["lv"] > (int)u["level"]))
			if ((int)lv["lv"] <= maxLv && (int)lv["exp"] <= left) { left -= (int)lv["exp"]; ups++; }
		u["level"] = (int)u["level"] + ups;
		u["exp"] = left;
		u["gauge_lvup"] = UserState.Int(u, "gauge_lvup") + UserState.Int(m, "lvup_attack") / (maxLv == 1 ? 1 : maxLv - 1) * ups;
		u["sale_price"] = SalePrice(u);
	}

	/// <summary>Puts unit to (-1: none) in every party slot that holds unit from.</summary>
	void Reslot(int from, int to) {
		foreach (JsonObject p in State.Rows("user_unit_party"))
			for (int i = 1; i <= 5; i++) if (UserState.Int(p, "u_unit_id_" + i, -1) == from) p["u_unit_id_" + i] = to;
	}

	/// <summary>Removes units (and their party slots); answers del_u_unit_ids.</summary>
	JsonArray DeleteUnits(IEnumerable<int> ids) {
		JsonArray del = new JsonArray();
		foreach (int id in ids) {
			State.Remove("user_unit", id);
			Reslot(id, -1);
			del.Add(new JsonObject { ["id"] = id });
		}
		return del;
	}

	void UnitApis() {
		On("set_user_unit_party", r => {
			JsonObject party = State.Find("user_unit_party", r.I("party_num"), "party_num");
			if (party == null) return Err(-1);
			for (int i = 1; i <= 5; i++) {
				int id = r.I("set_u_unit_id_" + i, -1);
				if (id != -1 && Unit(id) == null) return Err(-100002);
				party["u_unit_id_" + i] = id;
			}
			return Ok(("user_unit_party", State.List("user_unit_party")));
		});
		On("set_user_unit_is_lock", r => {
			JsonObject u = Unit(r.I("u_unit_id"));
			if (u == null) return Err(-100002);
			u["is_lock"] = r.I("is_lock");
			return Ok(("user_unit", u));
		});
		On("update_user_unit", r => {
			JsonObject b = Unit(r.I("base_u_unit_id"));
			List<JsonObject> mats = r.Numbered("update_u_unit_id_").Select(Unit).ToList();
			if (b == null || mats.Count == 0 || mats.Any(m => m == null || m == b || UserState.Int(m, "is_lock") == 1)) return Err(-100002);
			if (!Pay("bell_now", (int)b["level"] * 100 * mats.Count)) return Err(-300001);
			int attr = UserState.Int(Master("m_unit", (int)b["m_unit_id"]), "attribute"), exp = 0;
			foreach (JsonObject m in mats) {
				JsonObject mm = Master("m_unit", (int)m["m_unit_id"]);
				JsonObject rar = Master("m_unit_rarity", UserState.Kind(mm) == 1 ? 1 : UserState.Int(mm, "lvup_rarity") > 0 ? UserState.Int(mm, "lvup_rarity") : UserState.Int(mm, "rarity", 1));
				exp += UserState.Int(rar, "material_exp") * (int)m["level"] * (UserState.Int(mm, "attribute") == attr ? 150 : 100) / 100;
				if (UserState.Kind(mm) == 1 || UserState.Kind(mm) == 4) b["gauge_bonus"] = Math.Min(100, UserState.Int(b, "gauge_bonus") + UserState.Int(mm, "powerup_attack"));
			}
			AddUnitExp(b, exp);
			JsonArray del = DeleteUnits(mats.Select(m => (int)m["id"]).ToList());
			JsonObject res = WithUser(("user_unit", b), ("del_u_unit_ids", del));
			res["success_flag"] = 0;
			return res;
		});
		On("evolution_user_unit", r => {
			JsonObject u = Unit(r.I("evolution_u_unit_id"));
			JsonObject m = u == null ? null : Master("m_unit", (int)u["m_unit_id"]);
			// As the client reads m_unit: an evolved form's next_unit_id names the form it comes from,
			// and the stones are those of the evolved form's evolution rarity and attribute.
			JsonObject n = Master("m_unit", r.I("next_m_unit_id"));
			if (m == null || n == null || UserState.Int(n, "next_unit_id") != (int)m["id"]) return Err(-100002);
			int next = (int)n["id"];
			List<JsonObject> stones = Master("m_evolution_rarity").Where(e => UserState.Int(e, "attribute_type") == UserState.Int(n, "attribute") && UserState.Int(e, "rarity_id") == UserState.Int(n, "evolution_rarity", UserState.Int(n, "rarity"))).ToList();
			if (stones.Any(e => UserState.Int(State.Find("u_evolution_item", (int)e["m_evolution_stone_id"]), "num") < (int)e["num"])) return Err(-300004);
			if (!Pay("bell_now", UserState.Int(m, "evolution_bell"))) return Err(-300001);
			foreach (JsonObject e in stones) AddEvoItem((int)e["m_evolution_stone_id"], -(int)e["num"]);
			JsonObject nu = NewUnit(next, 1, 3);
			nu["is_lock"] = UserState.Int(u, "is_lock");
			Reslot((int)u["id"], (int)nu["id"]);    // the evolved unit keeps its party slots
			JsonArray del = DeleteUnits(new[] { (int)u["id"] });
			return WithUser(("del_u_unit_ids", del), ("user_unit", new JsonArray(nu.DeepClone())), ("u_evolution_item", State.List("u_evolution_item")));
		});
		On("sale_user_unit", r => {
			List<JsonObject> units = r.Numbered("sale_u_unit_id_").Select(Unit).ToList();
			if (units.Count == 0 || units.Any(u => u == null || UserState.Int(u, "is_lock") == 1 || InParty((int)u["id"]))) return Err(-100002);
			int total = units.Sum(u => UserState.Int(u, "sale_price"));    // each unit's price, as the sale list and its confirm show
			State["bell_now"] = Math.Min(State["bell_max"], State["bell_now"] + total);
			return WithUser(("del_u_unit_ids", DeleteUnits(units.Select(u => (int)u["id"]).ToList())));
		});
		On("select_default_unit_party", r => {
			JsonNode starters = World["starter_units"][r.S("select_element")] ?? World["starter_units"]["0"];
			JsonObject party = State.Find("user_unit_party", 1, "party_num");
			int slot = 1;
			foreach (JsonNode id in (JsonArray)starters) {
				JsonObject u = NewUnit((int)id, 1, 1);
				if (party != null && slot <= 5) party["u_unit_id_" + slot++] = (int)u["id"];
			}
			return WithUser(("user_unit", State.List("user_unit")), ("user_unit_party", State.List("user_unit_party")));
		});
	}
}
