// Stand-in for the game's server: gacha (normal draws from world.json lots, step-up draws from each step's ids) and the
// shop (extensions and stamina for core stones; core stone purchases, whose receipts are never valid).
using System;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer {
	static readonly string[] gachaRowKeys = { "id", "gacha_name", "gacha_type", "banner_image", "swipe_image", "sort_num", "gacha_start_stamp", "gacha_end_stamp" };

	JsonObject Gacha(int id) { return ((JsonArray)World["gacha"]).Select(n => (JsonObject)n).FirstOrDefault(g => (int)g["id"] == id); }

	JsonArray StepSettings(int gachaId) { return (JsonArray)World["step_gacha"][gachaId.ToString()] ?? new JsonArray(); }

	int NowStep(int gachaId) { return UserState.Int(State.Obj("step_gacha"), gachaId.ToString(), 1); }

	static int[] Ids(JsonNode list) { return ((string)list ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray(); }

	/// <summary>One id of a step-up step: its first promise_num draws from its promise_ids, the others from its ids by its rate.</summary>
	int StepDraw(JsonNode step, int i) {
		if (i < UserState.Int(step, "promise_num")) { int[] promised = Ids(step["promise_ids"]); return promised[rng_.Next(promised.Length)]; }
		int[] ids = Ids(step["ids"]), rate = Ids(step["rate"]);
		int r = rng_.Next(rate.Sum()), k = 0;
		while ((r -= rate[k]) >= 0) k++;
		return ids[k];
	}

	/// <summary>Draws n from the gacha's lot, or from a step-up step (unit types odd, crane types even); answers the new rows.</summary>
	JsonObject Draw(JsonObject g, int n, JsonNode step = null) {
		JsonArray lot = (JsonArray)g["lot"];
		bool crane = (int)g["gacha_type"] % 2 == 0;
		JsonArray units = new JsonArray(), cranes = new JsonArray();
		for (int i = 0; i < n; i++) {
			int id = step != null ? StepDraw(step, i) : (int)lot[rng_.Next(lot.Count)];
			if (crane) cranes.Add(NewCrane(id, 1, 4).DeepClone()); else units.Add(NewUnit(id, 1, 4).DeepClone());
		}
		return WithUser(("user_unit", units), ("user_crane", cranes));
	}

	/// <summary>A shop extension: pays its price (world.json shop_prices: one stone, as the game checks) and raises a user_data limit.</summary>
	JsonObject Extend(string api, string limitKey, Action more = null) {
		if (!PayCorestone(UserState.Int(World["shop_prices"], api, 1))) return Err(-300005);
		if (limitKey != null) State[limitKey] += UserState.Int(World["shop_extend"], limitKey, 1);
		more?.Invoke();
		return WithUser();
	}

	JsonObject Limit(string key) {
		return new JsonObject { ["before_num"] = State[key], ["after_num"] = State[key] + UserState.Int(World["shop_extend"], key, 1) };
	}

	void ShopApis() {
		On("get_gacha_manage", r => {
			JsonArray list = new JsonArray();
			foreach (JsonObject g in ((JsonArray)World["gacha"]).Select(n => (JsonObject)n)) {
				JsonObject row = new JsonObject();
				foreach (string k in gachaRowKeys) row[k] = g[k]?.DeepClone();
				list.Add(row);
			}
			return Ok(("gacha_manage_data", list));
		});
		On("get_user_step_gacha_data", r => {
			JsonArray list = new JsonArray();
			foreach (JsonObject g in ((JsonArray)World["gacha"]).Select(n => (JsonObject)n).Where(g => (int)g["gacha_type"] >= 7))
				list.Add(new JsonObject { ["id"] = (int)g["id"], ["gacha_type"] = (int)g["gacha_type"], ["step_gacha_setting"] = StepSettings((int)g["id"]).DeepClone(), ["now_step"] = NowStep((int)g["id"]) });
			return Ok(("user_step_gacha_data", list));
		});
		On("draw_gacha_data", r => {
			JsonObject g = Gacha(r.I("gacha_manage_id"));
			if (g == null) return Err(-510001);
			bool multi = r.S("multi_flag") == "1";
			if (!PayCorestone(UserState.Int(g, multi ? "multi_price" : "price"))) return Err(-300005);
			return Draw(g, multi ? UserState.Int(g, "multi_num", 10) : 1);
		});
		On("draw_step_gacha_data", r => {
			JsonObject g = Gacha(r.I("gacha_manage_id"));
			JsonArray steps = g == null ? new JsonArray() : StepSettings((int)g["id"]);
			JsonNode step = steps.FirstOrDefault(s => (int)s["step"] == NowStep((int)g["id"]));
			if (step == null) return Err(-510001);
			if (!PayCorestone(UserState.Int(step, "use_corestone_num"))) return Err(-300005);
			int next = (int)step["step"] + 1;
			State.Obj("step_gacha")[g["id"].ToString()] = next > UserState.Int(step, "max_step", steps.Count) ? 1 : next;
			return Draw(g, UserState.Int(step, "draw_num", 1), step);
		});
		On("get_shop_buy_info", r => {
			JsonArray list = (JsonArray)World["shop_buy_data"].DeepClone();
			foreach (JsonNode row in list) row["avairable_count"] = Math.Max(0, UserState.Int(row, "avairable_count", 99) - UserState.Int(State.Obj("shop_bought"), row["product_id"].ToString()));
			return Ok(("shop_buy_data", list), ("under16_limit", World["under16_limit"]), ("under19_limit", World["under19_limit"]));
		});
		On("get_shop_limit_info", r => Ok(("shop_limit_info", new JsonObject {
			["unit_limit"] = Limit("unit_max"), ["cranebox_limit"] = Limit("crane_max"), ["party_limit"] = Limit("unit_party_max"),
			["crane_limit"] = Limit("crane_preset_max"), ["friend_limit"] = Limit("friend_max") }), ("total_payment", new JsonObject { ["payment_num"] = 0 })));
		On("shop_stamina_recovery", r => Extend("shop_stamina_recovery", null, () => SetStamina(Math.Max(0, State["stamina_now"]) + State["stamina_max"])));
		On("shop_unit_extend", r => Extend("shop_unit_extend", "unit_max"));
		On("shop_cranebox_extend", r => Extend("shop_cranebox_extend", "crane_max"));
		On("shop_friend_extend", r => Extend("shop_friend_extend", "friend_max"));
		On("shop_party_extend", r => Extend("shop_party_extend", "unit_party_max", () => State.List("user_unit_party").Add(new JsonObject {
			["party_num"] = State["unit_party_max"], ["u_unit_id_1"] = -1, ["u_unit_id_2"] = -1, ["u_unit_id_3"] = -1, ["u_unit_id_4"] = -1, ["u_unit_id_5"] = -1 })));
		On("shop_crane_extend", r => Extend("shop_crane_extend", "crane_preset_max", () => State.List("user_crane_preset").Add(new JsonObject {
			["preset_num"] = State["crane_preset_max"], ["u_crane_id"] = -1 })));
		On("begin_buy_corestone", r => ((JsonArray)World["shop_buy_data"]).Any(p => (string)p["product_id"] == r.S("product_id")) ? Ok() : Err(-200001));
		On("end_buy_corestone", r => Err(-200005));    // no receipt is ever valid
	}
}
