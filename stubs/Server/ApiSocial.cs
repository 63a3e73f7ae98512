// Stand-in for the game's server: friends, helpers, takeover, profile.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer {
	/// <summary>Another player of world.json "players" by auid.</summary>
	JsonObject Player(int auid) {
		return Players().FirstOrDefault(p => (int)p["auid"] == auid);
	}

	/// <summary>The friend requests the user has received and not answered.</summary>
	IEnumerable<JsonObject> Requests() { return State.Rows("friends").Where(f => (int)f["status"] == 1 && UserState.Int(f, "sent") == 0); }

	/// <summary>A FriendData / HelperList row for a player (friend: the user's row in "friends", or null).</summary>
	JsonObject FriendRow(JsonObject p, JsonObject friend) {
		JsonObject u = (JsonObject)p["unit"];
		return new JsonObject {
			["friend_id"] = friend == null ? 0 : (int)friend["friend_id"],
			["friend_user_id"] = (int)p["user_id"],
			["friend_user_auid"] = (int)p["auid"],
			["friend_favorite_flag"] = friend == null ? 0 : UserState.Int(friend, "favorite"),
			["friend_rank"] = (int)p["rank"],
			["friend_type"] = UserState.Int(p, "friend_type", 1),
			["friend_play_minutes"] = UserState.Int(p, "play_minutes"),
			["friend_name"] = (string)p["name"],
			["friend_u_unit_id"] = (int)u["id"],
			["friend_m_unit_id"] = (int)u["m_unit_id"],
			["friend_unit_level"] = (int)u["level"],
			["friend_unit_create_reason_type"] = UserState.Int(u, "create_reason_type"),
			["friend_unit_base_attack"] = UserState.Int(u, "base_attack"),
			["friend_unit_gauge_lvup"] = UserState.Int(u, "gauge_lvup"),
			["friend_unit_gauge_bonus"] = UserState.Int(u, "gauge_bonus"),
			["friend_unit_lvup_buffer"] = 0,
			["friend_unit_gauge_over"] = UserState.Int(u, "gauge_over"),
			["friend_unit_gauge_over_buffer"] = 0,
		};
	}

	/// <summary>The user's friends with the given status (2 complete, 1 waiting) as friend_data.</summary>
	JsonArray Friends(int status) {
		JsonArray a = new JsonArray();
		foreach (JsonObject f in State.Rows("friends").Where(f => (int)f["status"] == status)) {
			JsonObject p = Player((int)f["auid"]);
			if (p != null) a.Add(FriendRow(p, f));
		}
		return a;
	}

	void SocialApis() {
		On("get_friend_list", r => Ok(("friend_data", Friends(2))));
		On("get_helper_info", r => {
			JsonObject h = State.Obj("helper_data");
			JsonObject res = Ok(("helper_data", h));
			State["friend_point_now"] += UserState.Int(h, "helper_point");    // the home then reports the new total
			h["helper_num"] = 0;    // reported once
			h["helper_point"] = 0;
			h["helper_user_unit"] = new JsonArray();
			h["helper_names"] = "";
			return res;
		});
		On("battle_helper_list", r => {
			JsonArray list = new JsonArray();
			foreach (JsonObject p in Players()) {
				JsonObject f = State.Find("friends", (int)p["auid"], "auid");
				JsonObject row = FriendRow(p, f != null && (int)f["status"] == 2 ? f : null);
				row["helper_point"] = UserState.Int(World, "helper_point", 10);
				list.Add(row);
			}
			return Ok(("helper_list", list));
		});
		On("get_friend_wait_list", r => {
			JsonArray a = new JsonArray();
			foreach (JsonObject f in Requests())
				if (Player((int)f["auid"]) is JsonObject p) a.Add(FriendRow(p, f));
			return Ok(("friend_data", a));
		});
		On("friend_search", r => {
			int id = r.I("friend_user_id");
			JsonObject p = Players().FirstOrDefault(x => (int)x["auid"] == id || (int)x["user_id"] == id);
			if (p == null) return Err(-330004);
			JsonObject f = State.Find("friends", (int)p["auid"], "auid");
			return Ok(("friend_data", new JsonArray(FriendRow(p, f != null && (int)f["status"] == 2 ? f : null))));
		});
		On("friend_request", r => {
			int auid = r.I("friend_user_auid");
			if (auid == State["auid"]) return Err(-330001);
			if (Player(auid) == null) return Err(-330004);
			JsonObject f = State.Find("friends", auid, "auid");
			if (f != null && (int)f["status"] == 2) return Err(-330003);
			if (f != null) return Err(-330002);
			if (Friends(2).Count >= State["friend_max"]) return Err(-330006);
			int id = State.Rows("friends").Select(x => (int)x["friend_id"]).DefaultIfEmpty(0).Max() + 1;
			State.List("friends").Add(new JsonObject { ["friend_id"] = id, ["auid"] = auid, ["status"] = 1, ["favorite"] = 0, ["sent"] = 1 });
			return Ok();
		});
		On("update_friend_staus", r => {
			JsonObject f = State.Find("friends", r.I("friend_id"), "friend_id");
			if (f == null) return Err(-330004);
			if (r.I("friend_status") == 2) {
				if (Friends(2).Count >= State["friend_max"]) return Err(-330006);
				f["status"] = 2;
			} else State.List("friends").Remove(f);
			return Ok(("friend_data", Friends(2)));
		});
		On("update_friend_favorite", r => {
			JsonObject f = State.Find("friends", r.I("friend_id"), "friend_id");
			if (f == null || (int)f["status"] != 2) return Err(-330004);
			if (r.I("friend_status") == 0) State.List("friends").Remove(f);    // the game removes a friend through this api (0)
			else f["favorite"] = 1 - UserState.Int(f, "favorite");    // and toggles the favourite with 1
			return Ok(("friend_data", Friends(2)));
		});
		On("friend_wait_list_all_deny", r => {
			foreach (JsonObject f in Requests().ToList()) State.List("friends").Remove(f);
			return Ok(("friend_data", Friends(2)));
		});
		On("update_user_profile", r => {
			string name = r.S("name").Trim();
			if (name.Length == 0 || name.Length > UserState.Int(World, "name_max_length", 10)) return Err(-11);
			State.User["name"] = name;
			return WithUser();
		});
		On("make_inherit_code", r => {
			string code = string.Concat(Enumerable.Range(0, 16).Select(i => (char)('0' + rng_.Next(10))));    // 16 digits, as the takeover window takes
			string pass = r.S("password") != "" ? r.S("password") : string.Concat(Enumerable.Range(0, 4).Select(i => (char)('0' + rng_.Next(10))));    // the game sends none: 4 digits made here
			State.Data["inherit_code"] = code;
			State.Data["inherit_password"] = pass;
			State.Data["inherit_uuid"] = r.H["uuid"] ?? "";    // the device that made it: its data moves
			State.Data["inherit_made"] = true;
			return Ok(("password", pass), ("inherit_code", code));
		});
		Func<GameServer.Req, JsonObject> inherit = r => {
			if ((string)State.Data["inherit_code"] != r.S("inherit_code") || (string)State.Data["inherit_password"] != r.S("password") || r.S("inherit_code") == "") return Err(-420001);
			State.List("inherited_uuids").Add((string)State.Data["inherit_uuid"]);
			State.Data["uuid"] = Guid.NewGuid().ToString();
			State.Data.Remove("inherit_code");
			return Ok(("uuid", State.Data["uuid"]));
		};
		On("execute_inherit", inherit);
		On("execute_inherit_from_title", inherit);
	}
}
