// Stand-in for the game's server: friends, helpers, mail, missions, takeover, profile.
using System;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer {
	/// <summary>Another player of world.json "players" by auid.</summary>
	JsonObject Player(int auid) {
		return ((JsonArray)World["players"]).Select(n => (JsonObject)n).FirstOrDefault(p => (int)p["auid"] == auid);
	}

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
			h["helper_num"] = 0;    // reported once
			h["helper_point"] = 0;
			h["helper_user_unit"] = new JsonArray();
			h["helper_names"] = "";
			return res;
		});
		On("battle_helper_list", r => {
			JsonArray list = new JsonArray();
			foreach (JsonObject p in ((JsonArray)World["players"]).Select(n => (JsonObject)n)) {
				JsonObject f = State.Find("friends", (int)p["auid"], "auid");
				JsonObject row = FriendRow(p, f != null && (int)f["status"] == 2 ? f : null);
				row["helper_point"] = UserState.Int(World, "helper_point", 10);
				list.Add(row);
			}
			return Ok(("helper_list", list));
		});
	}
}
