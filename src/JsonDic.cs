using System.Collections;

/// <summary>
/// JSONオブジェクトの読み取り. 値の取り出しは MiniJsonRap と同じ (無いキーは -1, false, 空文字).
/// JSONオブジェクトでないテキストは空のオブジェクトとして読む.
/// </summary>
public class JsonDic {

	public IDictionary jsonObj;

	public JsonDic(string json) {
		jsonObj = NewJSON.JsonDecode(json) as IDictionary;
		if (jsonObj == null) {
			jsonObj = new Hashtable();
		}
	}

	public JsonDic(IDictionary dic) {
		jsonObj = dic;
	}

	public string getString(string key) {
		return MiniJsonRap.getString(jsonObj, key);
	}

	public int getInt(string key) {
		return MiniJsonRap.getInt(jsonObj, key);
	}

	public float getFloat(string key) {
		return MiniJsonRap.getFloat(jsonObj, key);
	}

	public bool getBool(string key) {
		return MiniJsonRap.getBool(jsonObj, key);
	}

	/// <summary>
	/// 配列でなければ null.
	/// </summary>
	public JsonList getJsonList(string key) {
		IList list = MiniJsonRap.getIList(jsonObj, key);
		return list == null ? null : new JsonList(list);
	}

	/// <summary>
	/// オブジェクトでなければ null.
	/// </summary>
	public JsonDic getJsonDic(string key) {
		IDictionary dic = jsonObj[key] as IDictionary;
		return dic == null ? null : new JsonDic(dic);
	}

	/// <summary>
	/// キーがあり値が null でない.
	/// </summary>
	public bool isExist(string key) {
		return jsonObj[key] != null;
	}

	/// <summary>
	/// キーがある (値が null でも).
	/// </summary>
	public bool isExistKey(string key) {
		return jsonObj.Contains(key);
	}
}
