// Stand-in for the game's server: the one user's state, kept in memory as the JSON tables the
// client parses (user_data, user_unit, user_crane, ...), seeded from data/user.json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed class UserState {
	/// <summary>All tables: "user_data" (one object) and lists such as "user_unit", "user_crane".</summary>
	public readonly JsonObject Data;

	public UserState(JsonObject seed) { Data = seed; }

	public JsonObject User => (JsonObject)Data["user_data"];

	public int this[string userKey] {
		get { return User[userKey] == null ? 0 : (int)User[userKey]; }
		set { User[userKey] = value; }
	}

	public JsonArray List(string name) {
		if (!(Data[name] is JsonArray a)) Data[name] = a = new JsonArray();
		return a;
	}

	public JsonObject Obj(string name) {
		if (!(Data[name] is JsonObject o)) Data[name] = o = new JsonObject();
		return o;
	}

	public IEnumerable<JsonObject> Rows(string list) { return List(list).Select(n => (JsonObject)n); }

	public JsonObject Find(string list, int id, string key = "id") {
		return Rows(list).FirstOrDefault(r => r[key] != null && (int)r[key] == id);
	}

	public bool Remove(string list, int id, string key = "id") {
		JsonObject r = Find(list, id, key);
		return r != null && List(list).Remove(r);
	}

	/// <summary>A new row id for the list (one more than the largest).</summary>
	public int NewId(string list) {
		return Rows(list).Select(r => r["id"] == null ? 0 : (int)r["id"]).DefaultIfEmpty(0).Max() + 1;
	}

	public JsonObject Add(string list, JsonObject row) {
		if (row["id"] == null) row["id"] = NewId(list);
		List(list).Add(row);
		return row;
	}

	public static int Int(JsonNode n, string key, int def = 0) { return n?[key] == null ? def : (int)n[key]; }

	/// <summary>The unit_kind of an m_unit row (CommonDefine.Unit_Type).</summary>
	public static int Kind(JsonNode mUnit) { return Int(mUnit, "unit_kind"); }
}
