// Stand-in for the game's server: colosseum and group battles (matching, start, result, events)
// and the event rankings; opponents and partners are the players of world.json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer {
	IEnumerable<JsonObject> Players() { return ((JsonArray)World["players"]).Select(n => (JsonObject)n); }

	/// <summary>A player's party (u_unit_party_data, an entry a party slot: the leader, then the team) and crane (u_crane_data) as the battle answers carry them.</summary>
	void AddTeam(JsonObject row, JsonObject p) {
		JsonObject c = (JsonObject)p["crane"];
		JsonArray party = new JsonArray();
		foreach (JsonNode u in ((JsonArray)p["team"]).Prepend(p["unit"])) {
			JsonObject unit = new JsonObject { ["id"] = (int)u["id"], ["m_unit_id"] = (int)u["m_unit_id"], ["exp"] = 0, ["level"] = (int)u["level"], ["is_lock"] = 0,
				["gauge_lvup"] = UserState.Int(u, "gauge_lvup"), ["gauge_bonus"] = UserState.Int(u, "gauge_bonus"), ["gauge_over"] = UserState.Int(u, "gauge_over"), ["sale_price"] = 0, ["create_reason_type"] = UserState.Int(u, "create_reason_type") };
			party.Add(new JsonObject { ["party_num"] = party.Count + 1, ["user_unit"] = new JsonArray(unit) });
		}
		row["u_unit_party_data"] = party;
		row["u_crane_data"] = new JsonArray(new JsonObject { ["m_crane_id"] = (int)c["m_crane_id"], ["lv"] = (int)c["lv"], ["extend_hp"] = 0, ["extend_def"] = 0,
			["extend_recovery"] = 0, ["extend_catch"] = 0, ["extend_lift_power"] = 0, ["extend_weight"] = 0 });
	}

	/// <summary>The posted opponent, else one drawn from the players.</summary>
	JsonObject Opponent(int auid) {
		return Player(auid) ?? Players().ElementAt(rng_.Next(Players().Count()));
	}

	int RankOf(int auid) { return Players().Select(p => (int)p["auid"]).Prepend(State["auid"]).OrderBy(a => -Score(a)).ToList().IndexOf(auid) + 1; }

	int Score(int auid) { return auid == State["auid"] ? State["ev_score"] : UserState.Int(Player(auid), "score"); }

	/// <summary>The ranking event that the home events hold open (the first of type 61 in its time), and its group.</summary>
	JsonObject OpenEv() {
		int now = Now();
		JsonNode e = ((JsonArray)World["home_info_data"]["event_data"]).FirstOrDefault(x => (int)x["event_type"] == 61 && (int)x["event_start"] <= now && now <= (int)x["event_end"]);
		return e == null ? null : Master("m_colosseum_ev", (int)e["event_target_id"]);
	}

	JsonObject EvGroup() { return Master("m_colosseum_ev_group", UserState.Int(OpenEv(), "id", -1), "m_colosseum_ev_id"); }

	/// <summary>An event battle's play: one of the day's free plays, else the group's stamina; an error, or null to go on.</summary>
	JsonObject PayEvPlay() {
		JsonObject group = EvGroup();
		if (group == null) return Err(-510002);
		if (State["ev_play_count"] >= UserState.Int(group, "free_play_max_count") && !PayStamina(UserState.Int(group, "consume_cost_value"))) return Err(-300006);
		State["ev_play_count"] = State["ev_play_count"] + 1;
		return null;
	}

	JsonObject VersusStart(Req r, string table, bool ev) {
		if (State.Find("user_unit_party", r.I("u_unit_party_id", 1), "party_num") == null || Crane(r.I("u_crane_id")) == null) return Err(-500003);
		if (ev && PayEvPlay() is JsonObject err) return err;
		JsonObject p = Opponent(r.I("enemy_u_user_auid"));
		JsonObject enemy = new JsonObject { ["name"] = (string)p["name"], ["auid"] = (int)p["auid"] };
		if (ev) {
			enemy["m_colosseum_ev_group_id"] = UserState.Int(EvGroup(), "id", 1);
			enemy["disp_ranking"] = RankOf((int)p["auid"]);
		}
		AddTeam(enemy, p);
		State.Data["versus"] = new JsonObject { ["auid"] = (int)p["auid"], ["ev"] = ev };
		return WithUser((table, enemy));
	}

	JsonObject GroupStart(Req r, string table, bool ev) {
		JsonObject enemy = Master("m_group_battle_enemy").FirstOrDefault();
		if (enemy == null || Crane(r.I("u_crane_id")) == null) return Err(-500003);
		if (ev && PayEvPlay() is JsonObject err) return err;
		JsonArray partners = new JsonArray();
		foreach (int i in new[] { 1, 2 }) {
			// A partner that nobody played (auid 0) is a player drawn for the friends' AI.
			JsonObject p = Player(r.I("partner_user_" + i + "_auid"))
				?? Players().Where(q => !partners.Any(a => (int)a["auid"] == (int)q["auid"])).OrderBy(q => rng_.Next()).First();
			JsonObject row = new JsonObject { ["partner_num"] = i, ["auid"] = (int)p["auid"], ["name"] = (string)p["name"] };
			if (ev) row["disp_ranking"] = RankOf((int)p["auid"]); else row["rank_now"] = (int)p["rank"];
			AddTeam(row, p);
			partners.Add(row);
		}
		State.Data["versus"] = new JsonObject { ["auid"] = 0, ["ev"] = ev, ["enemy"] = (int)enemy["id"] };
		JsonObject res = WithUser((table, partners));
		res["m_group_battle_enemy_id"] = (int)enemy["id"];
		return res;
	}

	/// <summary>The result of a colosseum or group battle: friend points by the colosseum level,
	/// battle points for a win streak, item points and score in events; a group battle's boss, beaten, adds its bonuses.</summary>
	JsonObject VersusResult(Req r) {
		int result = r.I("battle_result");
		bool win = result == 1 || result == 4 || (result >= 101 && result <= 103);
		JsonObject v = State.Data["versus"] as JsonObject;
		bool ev = v != null && (bool)v["ev"];
		State.Data.Remove("versus");
		JsonObject res = new JsonObject { ["friend_point_before"] = State["friend_point_now"], ["battle_point_before"] = State["battle_point_now"], ["item_point_before"] = State["item_point_now"] };
		if (v != null && result >= 0) {    // a battle that was started; -1 reports one left over
			int fp = UserState.Int(Master("m_colosseum", UserState.Int(State.Obj("user_base"), "colosseum_lv", 1), "lv"), "reward_friend_point", 10);
			JsonObject boss = win ? Master("m_group_battle_enemy", UserState.Int(v, "enemy")) : null;
			State["friend_point_now"] += win ? fp + UserState.Int(boss, "friend_point_bonus") : fp / 2;
			State["battle_point_now"] = win ? State["battle_point_now"] + 1 + UserState.Int(boss, "battle_point_bonus") : 0;
			State["win_count"] = win ? State["win_count"] + 1 : 0;
			if (ev && win) {
				State["item_point_now"] += UserState.Int(World, "ev_item_point", 5);
				State["ev_score"] += UserState.Int(World, "ev_win_score", 10);
			}
		}
		res["friend_point_now"] = State["friend_point_now"];
		res["battle_point_now"] = State["battle_point_now"];
		res["item_point_now"] = State["item_point_now"];
		res["is_point_bonus"] = 0;
		return WithUser(("colosseum_result", res));
	}

	JsonObject RankingRow(int auid) {
		JsonObject row = new JsonObject { ["m_colosseum_ev_id"] = UserState.Int(OpenEv(), "id", 1), ["m_colosseum_ev_group_id"] = UserState.Int(EvGroup(), "id", 1), ["score"] = Score(auid), ["disp_score"] = Score(auid), ["disp_ranking"] = RankOf(auid) };
		JsonObject p = Player(auid);
		JsonObject u = p == null ? State.Find("user_unit", UserState.Int(State.Find("user_unit_party", 1, "party_num"), "u_unit_id_1", -1)) : (JsonObject)p["unit"];
		row["name"] = p == null ? (string)State.User["name"] : (string)p["name"];
		row["rank_now"] = p == null ? State["rank_now"] : (int)p["rank"];
		row["auid"] = auid;
		row["leader_u_unit_id"] = UserState.Int(u, "id");
		row["leader_m_unit_id"] = UserState.Int(u, "m_unit_id");
		row["leader_unit_level"] = UserState.Int(u, "level", 1);
		// The game shows base_attack + gauge_lvup + gauge_bonus (MenuParts_ColosseumRankingList): the base is the leader's m_unit.
		row["leader_unit_base_attack"] = UserState.Int(Master("m_unit", UserState.Int(u, "m_unit_id")), "base_attack");
		foreach (string k in new[] { "gauge_lvup", "gauge_bonus", "lvup_buffer", "gauge_over", "gauge_over_buffer", "create_reason_type" })
			row["leader_unit_" + k] = UserState.Int(u, k);
		return row;
	}

	void VersusApis() {
		On("get_matching_info", r => Ok(("matching_info", new JsonObject { ["matching_type"] = r.I("matching_type"), ["matching_range"] = "0",
			["win_count_num"] = State["win_count"], ["last_battle_auid"] = UserState.Int(State.Data["versus"], "auid") })));
		On("colosseum_start", r => VersusStart(r, "enemy_user_data", false));
		On("colosseum_start_ev", r => VersusStart(r, "enemy_user_data_ev", true));
		On("group_battle_start", r => GroupStart(r, "partner_user_data", false));
		On("group_battle_start_ev", r => GroupStart(r, "partner_user_data_ev", true));
		foreach (string n in new[] { "get_colosseum_result", "get_colosseum_result_ev", "get_group_battle_result", "get_group_battle_result_ev" }) On(n, VersusResult);
		On("get_ranking_info", r => {
			JsonObject ev = OpenEv(), group = EvGroup();
			if (ev == null) return Ok(("ev_ranking_info", new JsonArray()));
			return Ok(("ev_ranking_info", new JsonObject { ["m_colosseum_ev_id"] = (int)ev["id"], ["m_colosseum_ev_group_id"] = UserState.Int(group, "id", 1),
				["score"] = State["ev_score"], ["disp_score"] = State["ev_score"], ["disp_ranking"] = RankOf(State["auid"]),
				["today_free_play_count"] = Math.Max(0, UserState.Int(group, "free_play_max_count") - State["ev_play_count"]), ["incentive_received"] = "",
				["status"] = 1, ["last_ranking_updated"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"), ["info_url"] = (string)ev["info_url"] ?? "" }));
		});
		On("get_ranking_data", r => {
			JsonArray rows = new JsonArray();
			foreach (int a in Players().Select(p => (int)p["auid"]).Prepend(State["auid"]).OrderBy(RankOf)) rows.Add(RankingRow(a));
			JsonObject group = new JsonObject { ["group_id"] = UserState.Int(EvGroup(), "id", 1), ["group_name"] = (string)EvGroup()?["name"] ?? "", ["group_ranking_data"] = rows };
			return Ok(("ev_ranking_data", new JsonObject { ["event_id"] = UserState.Int(OpenEv(), "id", 1), ["last_ranking_updated"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"), ["group_data"] = new JsonArray(group) }));
		});
		On("get_ranking_user_data", r => {
			int auid = r.I("auid");
			JsonObject p = Player(auid);
			if (p == null && auid != State["auid"]) return Err(-100002);
			JsonObject team = new JsonObject();
			if (p != null) AddTeam(team, p);
			JsonArray party = new JsonArray(), units = p != null ? (JsonArray)team["u_unit_party_data"][0]["user_unit"] : new JsonArray();
			if (p != null) foreach (JsonNode t in (JsonArray)p["team"]) units.Add(t.DeepClone());
			if (p == null) {
				JsonObject own = State.Find("user_unit_party", 1, "party_num");
				for (int i = 1; i <= 5; i++) if (Unit(UserState.Int(own, "u_unit_id_" + i, -1)) is JsonObject u) units.Add(u.DeepClone());
			}
			for (int i = 0; i < units.Count; i++) party.Add(new JsonObject { ["unit_party_no"] = i + 1, ["user_unit"] = new JsonArray(units[i].DeepClone()) });
			JsonObject crane = p != null
				? new JsonObject { ["id"] = (int)p["crane"]["id"], ["m_crane_id"] = (int)p["crane"]["m_crane_id"], ["lv"] = (int)p["crane"]["lv"], ["create_reason_type"] = 0, ["is_lock"] = 0, ["extend_hp"] = 0, ["extend_def"] = 0, ["extend_recovery"] = 0, ["extend_catch"] = 0, ["extend_lift_power"] = 0, ["extend_weight"] = 0, ["status"] = 0 }
				: (JsonObject)Crane(UserState.Int(State.Find("user_crane_preset", 1, "preset_num"), "u_crane_id", -1))?.DeepClone() ?? new JsonObject();
			return Ok(("ranking_unit_party_data", party), ("u_crane_data", crane));
		});
	}
}
