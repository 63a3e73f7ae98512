/*
 * Turns JSON text into Hashtable, ArrayList and primitive values. JsonDecode parses with
 * System.Text.Json, and convert walks the tree recursively, copying every value out before the
 * JsonDocument is disposed.
 */
using System.Collections;
using System.Text.Json;

/// <summary>
/// JSONテキストの解析. オブジェクトは Hashtable, 配列は ArrayList, 数値は long (整数) か double,
/// ほかは string, bool, null になる.
/// </summary>
public class NewJSON {
	/// <summary>
	/// 解析できなければ null.
	/// </summary>
	public static object JsonDecode(string json) {
		if (string.IsNullOrEmpty(json)) {
			return null;
		}
		try {
			using (JsonDocument doc = JsonDocument.Parse(json)) {
				return convert(doc.RootElement);
			}
		} catch (JsonException) {
			return null;
		}
	}

	private static object convert(JsonElement e) {
		switch (e.ValueKind) {
		case JsonValueKind.Object:
			Hashtable table = new Hashtable();
			foreach (JsonProperty p in e.EnumerateObject()) {
				// A repeated key keeps its last value, because the indexer overwrites the earlier
				// one.
				table[p.Name] = convert(p.Value);
			}
			return table;
		case JsonValueKind.Array:
			ArrayList list = new ArrayList();
			foreach (JsonElement v in e.EnumerateArray()) {
				list.Add(convert(v));
			}
			return list;
		case JsonValueKind.String:
			return e.GetString();
		case JsonValueKind.Number:
			long l;
			// 42 fits and comes back as long, while 1.5 or 9223372036854775808 fails TryGetInt64
			// and comes back as double.
			if (e.TryGetInt64(out l)) {
				return l;
			}
			return e.GetDouble();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		default:
			return null;
		}
	}
}
