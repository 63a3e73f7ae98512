// Stand-in for the game's server: login and the loads Part_Title makes (get_new_uuid,
// get_access_token, get_download_list, get_user_data, items, quests, units, cranes, base, ...).
using System;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer {
	/// <summary>Seconds for one stamina point (the client's stamina_recovery_interval_sec).</summary>
	public int StaminaIntervalSec => UserState.Int(World, "stamina_recovery_interval_sec", 300);

	void AddApis() {
		LoginApis();
		HomeApis();
		UnitApis();
		CraneApis();
		BattleApis();
		VersusApis();
		ShopApis();
		SocialApis();
	}

	static int Now() { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

	/// <summary>Brings stamina up to date (one point per StaminaIntervalSec up to stamina_max).</summary>
	void RecoverStamina() {
		int now = Now(), at = UserState.Int(State.Data, "stamina_at", now), max = State["stamina_max"];
		if (State["stamina_now"] >= max) {
			State.Data["stamina_at"] = now;
			return;
		}
		int n = (now - at) / StaminaIntervalSec;
		State["stamina_now"] = Math.Min(max, State["stamina_now"] + n);
		State.Data["stamina_at"] = State["stamina_now"] >= max ? now : at + n * StaminaIntervalSec;
	}

	/// <summary>Sets stamina (after spending or filling it) and restarts the recovery clock if it was full.</summary>
	void SetStamina(int value) {
		RecoverStamina();
		if (State["stamina_now"] >= State["stamina_max"]) State.Data["stamina_at"] = Now();
		State["stamina_now"] = Math.Max(0, value);
	}

	/// <summary>Spends stamina brought up to date; false if there is not enough.</summary>
	bool PayStamina(int n) {
		RecoverStamina();
		if (State["stamina_now"] < n) return false;
		SetStamina(State["stamina_now"] - n);
		return true;
	}

	/// <summary>The user_data row as the client reads it (corestone_now and next_recovery_sec filled in).</summary>
	JsonObject UserData() {
		RecoverStamina();
		JsonObject u = (JsonObject)State.User.DeepClone();
		u["corestone_now"] = State["free_corestone_now"] + State["pay_corestone_now"];
		int left = StaminaIntervalSec - (Now() - UserState.Int(State.Data, "stamina_at", Now()));
		u["next_recovery_sec"] = State["stamina_now"] >= State["stamina_max"] ? 0 : Math.Max(1, left);
		return u;
	}

	/// <summary>An answer with user_data plus the given tables.</summary>
	JsonObject WithUser(params (string key, JsonNode value)[] tables) {
		JsonObject o = Ok(tables);
		o["user_data"] = UserData();
		return o;
	}

	void LoginApis() {
		On("get_new_uuid", r => {
			string uuid = Guid.NewGuid().ToString();
			State.Data["uuid"] = uuid;
			State.Data["token"] = Guid.NewGuid().ToString("N");
			return Ok(("uuid", uuid), ("access_token", State.Data["token"]));
		});
		On("get_access_token", r => {
			string uuid = r.H["uuid"] ?? "";
			if (State.List("inherited_uuids").Any(n => (string)n == uuid)) return Err(-420002);
			State.Data["uuid"] = uuid;
			State.Data["token"] = Guid.NewGuid().ToString("N");
			State["total_login_count"] = State["total_login_count"] + 1;
			return Ok(("access_token", State.Data["token"]));
		});
		On("get_download_list", r => Ok(("download_list", new JsonArray())));
		On("get_user_data", r => WithUser());
		On("get_user_item", r => Ok(("user_item", State.List("user_item")), ("u_evolution_item", State.List("u_evolution_item"))));
		On("get_user_quest", r => Ok(("user_quest", UserQuest())));
		On("get_user_unit", r => Ok(("user_unit", State.List("user_unit"))));
		On("get_user_unit_party", r => Ok(("user_unit_party", State.List("user_unit_party"))));
		On("get_user_crane", r => Ok(("user_crane", State.List("user_crane"))));
		On("get_user_crane_preset", r => Ok(("user_crane_preset", State.List("user_crane_preset"))));
		On("get_user_base", r => Ok(("user_base", State.Obj("user_base"))));
		On("get_webview_info", r => {
			JsonArray urls = new JsonArray();
			foreach (JsonNode page in (JsonArray)World["webview_pages"]) urls.Add(new JsonObject { ["url"] = "http://127.0.0.1:" + Port + "/web/" + (string)page });
			return Ok(("webview_data", urls));
		});
		On("get_function_status", r => Ok(("invalid_ui_ids", World["invalid_ui_ids"])));
		On("update_user_tutorial_step", r => {
			int bit = r.I("tutorial_step");
			if ((State["tutorial_step"] & bit) == bit) return Err(-320001);
			State["tutorial_step"] = State["tutorial_step"] | bit;
			return WithUser();
		});
	}

	/// <summary>The quest tree of world.json with the user's status of each dungeon and quest
	/// (quest_status: quest id to CommonDefine.Quest_Status; unlisted quests are Not_Open).</summary>
	JsonArray UserQuest() {
		JsonArray areas = (JsonArray)World["user_quest"].DeepClone();
		JsonObject status = State.Obj("quest_status");
		foreach (JsonNode area in areas)
			foreach (JsonNode dungeon in (JsonArray)area["dungeon"]) {
				int best = 0;
				foreach (JsonNode q in (JsonArray)dungeon["quest"]) {
					int s = UserState.Int(status, ((int)q["quest_id"]).ToString());
					q["status"] = s;
					best = Math.Max(best, s);
				}
				dungeon["status"] = best == 0 ? 0 : (best >= 3 ? 3 : 1);
			}
		return areas;
	}
}
