// Stand-in for the game's server: quest battles (start, continue, clear, give-up, game over,
// cancel, bonus items) and the mine (points, items, start, result, cancel).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer {
	/// <summary>Draws of drops and lots; seeded so that runs repeat.</summary>
	readonly Random rng_ = new Random(1);

	/// <summary>m_incentive ids out of a posted list like [{"m_incentive_id":"3"}, ...].</summary>
	static IEnumerable<int> PostedIncentives(Req r, string key) {
		JsonArray a = null;
		try { a = JsonNode.Parse(r.S(key, "[]")) as JsonArray; } catch (Exception) { }
		return (a ?? new JsonArray()).Select(n => int.Parse(n["m_incentive_id"].ToString()));
	}

	/// <summary>The lot of a quest (world.json quest_data: stages of m_quest_enemy ids, bonus gimmick).</summary>
	JsonObject QuestLot(int questId) {
		JsonNode seed = World["quest_data"][questId.ToString()] ?? World["quest_data"]["default"];
		JsonArray enemies = new JsonArray();
		int stage = 1;
		foreach (JsonNode ids in (JsonArray)seed["stages"]) {
			foreach (JsonNode id in (JsonArray)ids) {
				JsonObject e = Master("m_quest_enemy", (int)id);
				bool drop = e != null && rng_.Next(100) < UserState.Int(e, "drop_rate");
				enemies.Add(new JsonObject { ["stage"] = stage, ["m_quest_enemy_id"] = (int)id, ["m_incentive_id"] = drop ? UserState.Int(e, "m_incentive_id") : 0 });
			}
			stage++;
		}
		JsonArray bonus = new JsonArray();
		JsonObject challenge = Master("m_bonus_challenge", questId, "m_quest_id");
		if (challenge != null) bonus.Add(new JsonObject { ["m_gimmick_id"] = (int)challenge["m_gimmick_id"], ["gimmick_data"] = World["gimmick_data"].DeepClone() });
		return new JsonObject { ["enemy_data"] = enemies, ["bonus_data"] = bonus };
	}

	/// <summary>A mine's event (world.json mine_events: ev_type, ev_value, ev_end), or null.</summary>
	JsonNode MineEvent(int mineId) { return World["mine_events"]?[mineId.ToString()]; }

	/// <summary>The m_incentive ids that can be dug in a mine (world.json mine_items).</summary>
	IEnumerable<int> MineItems(int mineId) { return ((JsonArray)World["mine_items"][mineId.ToString()] ?? new JsonArray()).Select(n => (int)n); }

	/// <summary>Sets a quest's status (CommonDefine.Quest_Status) if higher; a clear opens the quests after it.</summary>
	void QuestStatus(int questId, int status) {
		JsonObject qs = State.Obj("quest_status");
		string k = questId.ToString();
		if (UserState.Int(qs, k) < status) qs[k] = status;
		if (status >= 3)
			foreach (JsonObject q in Master("m_quest").Where(q => UserState.Int(q, "prev_quest_id") == questId))
				if (UserState.Int(qs, q["id"].ToString()) == 0) qs[q["id"].ToString()] = 1;
	}

	/// <summary>Clears the running battle; errors if none runs for the quest.</summary>
	bool EndBattle(Req r) {
		JsonObject b = State.Data["battle"] as JsonObject;
		if (b == null || (r.F.ContainsKey("m_quest_id") && UserState.Int(b, "m_quest_id") != r.I("m_quest_id"))) return false;
		State.Data.Remove("battle");
		return true;
	}

	/// <summary>A continue paid with core stones (world.json key holds the price).</summary>
	JsonObject Continue(Req r, string priceKey) {
		if (!(State.Data["battle"] is JsonObject b) || UserState.Int(b, "m_quest_id") != r.I("m_quest_id")) return Err(-500001);
		if (!PayCorestone(UserState.Int(World, priceKey, 5))) return Err(-300005);
		return WithUser();
	}

	void BattleApis() {
		On("battle_start", r => {
			int questId = r.I("m_quest_id");
			JsonObject q = Master("m_quest", questId);
			if (q == null || UserState.Int(State.Obj("quest_status"), questId.ToString()) == 0) return Err(-500001);
			if (!PayStamina(UserState.Int(q, "consume_stamina"))) return Err(-300006);
			State["battle_start"] = State["battle_start"] + 1;
			JsonObject lot = QuestLot(questId);
			State.Data["battle"] = new JsonObject { ["m_quest_id"] = questId };
			QuestStatus(questId, 1);
			return WithUser(("quest_data", lot));
		});
		On("battle_continue", r => Continue(r, "continue_corestone"));
		On("bonus_challenge_continue", r => Continue(r, "bonus_continue_corestone"));
		On("battle_clear", r => {
			int questId = r.I("m_quest_id");
			JsonObject before = UserData();
			HashSet<int> wasClear = ClearedMissions().ToHashSet();
			if (!EndBattle(r)) return Err(-500001);
			AddUserExp(Math.Max(0, r.I("get_exp")));
			State["bell_now"] = Math.Min(State["bell_max"], State["bell_now"] + Math.Max(0, r.I("get_bell")));
			foreach (int inc in PostedIncentives(r, "quest_drop_data")) Grant(inc, 2);
			JsonObject bonus = State.Obj("bonus_items");
			foreach (int inc in PostedIncentives(r, "bonus_drop_data")) {
				Grant(inc, 9);
				JsonObject byQuest = (JsonObject)(bonus[questId.ToString()] ??= new JsonObject());
				byQuest[inc.ToString()] = UserState.Int(byQuest, inc.ToString()) + 1;
			}
			if (r.I("helper_id") > 0) State["friend_point_now"] += UserState.Int(World, "helper_point", 10);
			QuestStatus(questId, 3);
			JsonArray cleared = new JsonArray();
			foreach (int id in ClearedMissions().Where(id => !wasClear.Contains(id))) cleared.Add(new JsonObject { ["id"] = id });
			return WithUser(("user_before_data", before), ("user_quest", UserQuest()), ("clear_mission_ids", cleared));
		});
		Func<Req, JsonObject> lose = r => {
			if (!EndBattle(r)) return Err(-500001);
			QuestStatus(r.I("m_quest_id"), 2);
			return WithUser(("user_quest", UserQuest()));
		};
		On("battle_giveup", lose);
		On("battle_gameover", lose);
		On("battle_cancel", r => {
			State.Data.Remove("battle");
			return WithUser();
		});
		On("get_user_bonus_item", r => {
			JsonArray a = new JsonArray();
			if (State.Obj("bonus_items")[r.S("m_quest_id")] is JsonObject byQuest)
				foreach (var kv in byQuest) a.Add(new JsonObject { ["m_incentive_id"] = int.Parse(kv.Key), ["num"] = (int)kv.Value });
			return Ok(("user_bonus_item", a));
		});
		On("get_mine_point_list", r => {
			JsonArray a = new JsonArray();
			foreach (JsonObject d in Master("m_mine_detail")) {
				JsonNode ev = MineEvent((int)d["id"]);
				a.Add(new JsonObject { ["m_mine_detail_id"] = (int)d["id"], ["ev_type"] = UserState.Int(ev, "ev_type"), ["ev_value"] = UserState.Int(ev, "ev_value"), ["ev_end"] = UserState.Int(ev, "ev_end") });
			}
			return Ok(("mine_point_list", a));
		});
		On("get_mine_item_list", r => Ok(("m_incentive_ids", Join(MineItems(r.I("m_mine_detail_id"))))));
		On("mine_start", r => {
			JsonObject d = Master("m_mine_detail", r.I("m_mine_detail_id"));
			if (d == null) return Err(-500002);
			// a play costs the mine's friend points, or an event's (ev_type 3) value, as the list shows (MenuParts_MineList)
			JsonNode ev = MineEvent((int)d["id"]);
			int cost = UserState.Int(ev, "ev_type") == 3 ? UserState.Int(ev, "ev_value") : UserState.Int(d, "play_consume_friend_point");
			int points = State["friend_point_now"], paid = cost * Setting("mine_minimum_playcount");
			if (points < paid) return Err(-300003);
			State["friend_point_now"] = points - paid;    // the minimum plays, paid here; the game takes them off the friend_point_now answered
			State.Data["mine"] = new JsonObject { ["m_mine_detail_id"] = (int)d["id"], ["play_cost"] = cost };
			JsonArray gimmick = new JsonArray();    // the mine's items at the gimmick's positions 1, 2, ...
			foreach (int inc in MineItems((int)d["id"])) gimmick.Add(new JsonObject { ["pos_id"] = gimmick.Count + 1, ["m_incentive_id"] = inc });
			JsonObject data = new JsonObject { ["friend_point_now"] = points, ["play_cost"] = cost, ["m_gimmick_id"] = UserState.Int(World, "mine_gimmick_id", 1), ["gimmick_data"] = gimmick };
			return WithUser(("mine_data", data));
		});
		On("get_mine_result", r => {
			if (!(State.Data["mine"] is JsonObject mine) || UserState.Int(mine, "m_mine_detail_id") != r.I("m_mine_detail_id")) return Err(-500002);
			State.Data.Remove("mine");
			int bell = State["bell_now"], scrap = State["scrap_now"];
			// the plays made past the minimum, which mine_start was paid for
			State["friend_point_now"] = Math.Max(0, State["friend_point_now"] - UserState.Int(mine, "play_cost") * Math.Max(0, r.I("play_count") - Setting("mine_minimum_playcount")));
			foreach (int inc in PostedIncentives(r, "m_mine_item_datas")) Grant(inc, 8);
			JsonObject res = new JsonObject { ["friend_point_now"] = State["friend_point_now"], ["bell_now"] = State["bell_now"], ["bell_before"] = bell, ["scrap_now"] = State["scrap_now"], ["scrap_before"] = scrap };
			return WithUser(("mine_result", res));
		});
		On("mine_cancel", r => {
			State.Data.Remove("mine");
			return WithUser();
		});
	}
}
