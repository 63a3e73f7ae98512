// Stand-in for the game's server: home and menu apis (home info, news, mail and presents,
// missions, books, scenario progress, item-point exchange).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer {
	/// <summary>Ids joined with commas, as the book and scenario answers carry them.</summary>
	static string Join(IEnumerable<int> ids) { return string.Join(",", ids.Distinct().OrderBy(i => i)); }

	/// <summary>Whether a mission (m_mission row) is cleared: tutorial (1), quest clear (2), total logins (3), rank (7), base levels (8-12), takeover code (13).</summary>
	bool MissionCleared(JsonObject m) {
		int v = UserState.Int(m, "mission_value");
		switch (UserState.Int(m, "mission_type")) {
			case 1: return State["tutorial_step"] != 0;
			case 2: return UserState.Int(State.Obj("quest_status"), v.ToString()) >= 3;
			case 3: return State["total_login_count"] >= v;
			case 7: return State["rank_now"] >= v;
			case 8: case 9: return UserState.Int(State.Obj("user_base"), "crane_lab_lv") >= v;
			case 10: return UserState.Int(State.Obj("user_base"), "mine_lv") >= v;
			case 11: return UserState.Int(State.Obj("user_base"), "material_lab_lv") >= v;
			case 12: return UserState.Int(State.Obj("user_base"), "colosseum_lv") >= v;
			case 13: return State.Data["inherit_made"] != null;
			default: return false;
		}
	}

	/// <summary>The missions not yet received whose previous mission is received, with is_clear.</summary>
	JsonArray MissionData() {
		JsonArray a = new JsonArray();
		HashSet<int> got = State.List("received_missions").Select(n => (int)n).ToHashSet();
		foreach (JsonObject m in Master("m_mission").OrderBy(r => UserState.Int(r, "order_num"))) {
			int id = (int)m["id"], prev = UserState.Int(m, "prev_mission_id");
			if (got.Contains(id) || (prev > 0 && !got.Contains(prev))) continue;
			a.Add(new JsonObject { ["m_mission_id"] = id, ["is_clear"] = MissionCleared(m) ? 1 : 0, ["is_new"] = 0 });
		}
		return a;
	}

	/// <summary>The ids of the missions in MissionData that are cleared.</summary>
	IEnumerable<int> ClearedMissions() { return MissionData().Where(m => (int)m["is_clear"] == 1).Select(m => (int)m["m_mission_id"]); }

	/// <summary>Receives a present mail's reward; false if it has none or it was received.</summary>
	bool ReceivePresent(JsonObject mail) {
		if ((int)mail["mail_type"] != 1 || (int)mail["mail_status"] == 4) return false;
		Grant(UserState.Int(mail, "m_incentive_id"), 5);
		mail["mail_status"] = 4;
		return true;
	}

	void HomeApis() {
		On("get_home_info", r => {
			JsonObject home = (JsonObject)World["home_info_data"].DeepClone();
			int requests = Requests().Count(f => UserState.Int(f, "told") == 0);
			foreach (JsonObject f in State.Rows("friends")) f["told"] = 1;
			home["under_menu_data"] = new JsonArray(new JsonObject {
				["quest_menu"] = 0, ["unit_menu_minutes"] = 0, ["base_menu"] = 0, ["base_menu_scrap_rate"] = 0, ["base_menu_bell_rate"] = 0,
				["gacha_menu"] = 0, ["friend_menu_num"] = 0, ["friend_menu_request_num"] = requests });
			return Ok(("home_info_data", home));
		});
		On("news_data", r => Ok(("news_data", World["news_data"])));
		Func<Req, JsonObject> presents = r => {
			foreach (JsonObject m in State.Rows("user_mail").ToList()) ReceivePresent(m);
			return WithUser(("user_mail", State.List("user_mail")));
		};
		On("user_present", presents);
		On("get_user_mail_list", r => Ok(("user_mail", State.List("user_mail"))));
		On("update_user_mail_status", r => {
			int status = r.I("mail_status");
			if (!r.F.ContainsKey("u_mailbox_id")) return presents(r);    // without a mail: receive every present
			List<JsonObject> mails = State.Rows("user_mail").Where(m => (int)m["id"] == r.I("u_mailbox_id")).ToList();
			if (mails.Count == 0) return Err(-310001);
			foreach (JsonObject m in mails) {
				if (status == 0) State.List("user_mail").Remove(m);
				else if (status == 4 || status > 6) {    // receive the present
					if (!ReceivePresent(m)) return Err((int)m["mail_status"] == 4 ? -310002 : -310001);
				} else m["mail_status"] = status;
			}
			return WithUser(("user_mail", State.List("user_mail")));
		});
		On("get_mission_progress", r => Ok(("mission_data", MissionData())));
		On("receive_mission_incentive", r => {
			List<int> ids = r.S("is_all") == "1" ? ClearedMissions().ToList() : r.IdList("mission_ids");
			JsonArray received = new JsonArray();
			foreach (int id in ids) {
				JsonObject m = Master("m_mission", id);
				if (m == null || !MissionCleared(m) || State.List("received_missions").Any(n => (int)n == id)) return Err(-500004);
				foreach (JsonObject inc in Master("m_mission_incentive").Where(x => UserState.Int(x, "m_mission_id") == id)) Grant((int)inc["m_incentive_id"], 6);
				State.List("received_missions").Add(id);
				received.Add(new JsonObject { ["id"] = id });
			}
			return WithUser(("receive_mission_ids", received), ("mission_data", MissionData()));
		});
		On("get_scenario_progress", r => {
			JsonObject qs = State.Obj("quest_status");
			IEnumerable<int> played = qs.Where(kv => (int)kv.Value >= 2).Select(kv => int.Parse(kv.Key));
			IEnumerable<int> cleared = qs.Where(kv => (int)kv.Value >= 3).Select(kv => int.Parse(kv.Key));
			return Ok(("play_m_quest_ids", Join(played)), ("cleared_m_quest_ids", Join(cleared)));
		});
		On("get_unit_list_progress", r => Ok(("m_unit_ids", Join(State.Rows("user_unit").Select(u => (int)u["m_unit_id"]).Concat(State.List("got_m_unit_ids").Select(n => (int)n))))));
		On("get_crane_list_progress", r => Ok(("m_crane_ids", Join(State.Rows("user_crane").Select(c => (int)c["m_crane_id"]).Concat(State.List("got_m_crane_ids").Select(n => (int)n))))));
		On("get_user_exchange_data", r => {
			JsonObject ex = (JsonObject)World["exchange_info"].DeepClone();
			ex["user_item_point_now"] = State["item_point_now"];
			return Ok(("exchange_info", ex));
		});
		On("exchange_item", r => {
			JsonObject item = Master("m_exchange_item", r.I("m_exchange_item_id"));
			if (item == null) return Err(-510003);
			if (!Pay("item_point_now", UserState.Int(item, "consume_point"))) return Err(-300007);
			Grant(UserState.Int(item, "m_incentive_id"), 10);
			return WithUser();
		});
	}
}
