/*
 * Sends one HTTP request at a time through UnityEngine.WWW and keeps its outcome for polling.
 * sendRequest_identify_key resets the state and starts either a plain GET or a signed form POST to
 * the API. isDone then latches the result once the transfer ends; for API calls, readApiResponse
 * parses the JSON, records the server time, checks the response signature and sets error_, token_
 * and uuid. A new send overwrites the previous response and error.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// サーバー通信. 一度に一つのリクエストを UnityEngine.WWW で送り、その答えとエラーコードを保持する.
///
/// API (URL.API_ADDR で始まるURL): POST, パラメータは application/x-www-form-urlencoded の本文.
/// ヘッダー appver, unixtime, uuid, auid, token, dataversion, executekey, root と、それらの
/// NetworkSignature.createRequestSig による signature (鍵 = appver + unixtime + アクセストークン).
/// 答えはJSONオブジェクト: "error_code" (負ならエラー、無ければ0) と各テーブル. ヘッダー unixtime は
/// サーバー時刻、signature は本文の createResponseSig (同じ appver とトークン、サーバーの unixtime).
/// 合わない署名は -8, JSONオブジェクトでない答えは -1, 答えが無ければ -1000000.
/// それ以外のURL (バージョン・ストア・公式サイトのJSON, リソースのダウンロード): GET, 答えはそのまま.
/// </summary>
public class WWWManager : MonoBehaviour {

	// 通信できなかった (答えが無い)
	private const int ERROR_NO_RESPONSE = -1000000;

	/// <summary>
	/// These identity values are static, so every request carries the same appver, uuid and auid
	/// headers, whichever instance sends it.
	/// </summary>
	public static string appVersion = string.Empty;
	public static string uuid = string.Empty;
	public static string auid = string.Empty;
	// 最後に送ったAPIの識別キー (リトライ時に同じキーで送り直す)
	public static string api_execute_key = string.Empty;
	// 端末がroot化されていれば "::isRoot"
	public static string is_root = string.Empty;
	// 最後に受け取ったサーバー時刻 (unixtime)
	public static int lastServerTime = 0;
	public static float download_rate = 0f;
	public static int data_version = 0;
	// サーバーからデータ更新を求められた
	public static bool is_resource_update = false;

	private static string url_ = string.Empty;
	// get_access_token, get_new_uuid の答えで受け取るアクセストークン
	private static string token_ = string.Empty;

	private static WWWManager instance_ = null;
	public static WWWManager Instance {
		get {
			if (instance_ == null) {
				instance_ = FindObjectOfType(typeof(WWWManager)) as WWWManager;
			}
			return instance_;
		}
	}

	private Dictionary<string, string> params_ = new Dictionary<string, string>();
	private WWW www_ = null;
	private bool isApi_ = false;
	private bool isResourceDL_ = false;
	/// <summary>
	/// This starts as true, so before anything is sent isDone reports done and getError reports 0.
	/// </summary>
	private bool isFinished_ = true;
	private int error_ = 0;
	private string response_ = string.Empty;
	private Hashtable appParam_ = null;
	private float serverTimeAt_ = 0f;

	private void Awake() {
		if (instance_ == null) {
			instance_ = this;
		}
	}

	/// <summary>
	/// 最後に送ったURL
	/// </summary>
	public static string getURL() {
		return url_;
	}

	public static string md5(string str) {
		return md5(Encoding.UTF8.GetBytes(str));
	}

	/// <summary>
	/// Returns the lower-case hex of the 16-byte digest, which is always 32 characters; the string
	/// overload hashes the string's UTF-8 bytes.
	/// </summary>
	public static string md5(byte[] data) {
		byte[] hash = System.Security.Cryptography.MD5.HashData(data);
		return System.Convert.ToHexString(hash).ToLowerInvariant();
	}

	/// <summary>
	/// Base64でなければ null.
	/// </summary>
	public static byte[] base64_decode(string str) {
		try {
			return System.Convert.FromBase64String(str);
		} catch (System.FormatException) {
			return null;
		}
	}

	public void initRequest() {
		params_.Clear();
	}

	public void addPostParameter(string key, string value) {
		params_[key] = value;
	}

	/// <summary>
	/// リソースのダウンロード中は送り先をそのままGETで取る.
	/// </summary>
	public void setResourceDLSetting(bool flag) {
		isResourceDL_ = flag;
	}

	/// <summary>
	/// 新しい識別キーで送る.
	/// </summary>
	public void sendRequest(string url) {
		sendRequest_identify_key(url, false, null);
	}

	/// <summary>
	/// identify が true なら key を識別キーにして送る (リトライ).
	/// </summary>
	public void sendRequest_identify_key(string url, bool identify, string key) {
		url_ = url;
		// A retry passes the earlier key so the executekey header repeats it. Any other send uses
		// a new Guid in "N" form, which is 32 hex digits with no hyphens.
		api_execute_key = identify ? key : System.Guid.NewGuid().ToString("N");
		error_ = 0;
		response_ = string.Empty;
		isFinished_ = false;
		// An empty URL.API_ADDR is tested first because every string starts with the empty string,
		// so otherwise every URL would be sent as an API POST.
		isApi_ = !isResourceDL_ && !string.IsNullOrEmpty(URL.API_ADDR) && url.StartsWith(URL.API_ADDR);
		if (!isApi_) {
			www_ = new WWW(url);
			return;
		}

		// 取得系のAPIは鍵なしで署名する
		if (url == URL.GET_ACCESS_TOKEN || url == URL.GET_NEW_UUID) {
			token_ = string.Empty;
		}
		Hashtable head = new Hashtable();
		head["appver"] = appVersion;
		head["unixtime"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
		head["uuid"] = uuid;
		head["auid"] = auid;
		head["token"] = token_;
		head["dataversion"] = data_version.ToString();
		head["executekey"] = api_execute_key;
		head["root"] = is_root;
		// appParam_ stays in a field because readApiResponse swaps in the server's unixtime and
		// reuses the same appver and token to check the response signature.
		appParam_ = new Hashtable();
		appParam_["appver"] = appVersion;
		appParam_["unixtime"] = head["unixtime"];
		appParam_["secret"] = token_;

		Dictionary<string, string> headers = new Dictionary<string, string>();
		foreach (DictionaryEntry h in head) {
			headers[(string)h.Key] = (string)h.Value;
		}
		// The signature covers only head, so the signature and Content-Type entries added
		// afterwards are not part of what is signed.
		headers["signature"] = new NetworkSignature().createRequestSig(appParam_, head);
		headers["Content-Type"] = "application/x-www-form-urlencoded";

		StringBuilder body = new StringBuilder();
		foreach (KeyValuePair<string, string> p in params_) {
			if (body.Length > 0) {
				body.Append('&');
			}
			// Keys and values are percent-encoded, so a value "a b" goes as a%20b; a null value is
			// sent as empty.
			body.Append(System.Uri.EscapeDataString(p.Key)).Append('=').Append(System.Uri.EscapeDataString(p.Value ?? string.Empty));
		}
		www_ = new WWW(url, Encoding.UTF8.GetBytes(body.ToString()), headers);
	}

	/// <summary>
	/// 送ったリクエストの答えが来ていれば true (送っていなければ true).
	/// </summary>
	public bool isDone() {
		if (isFinished_) {
			return true;
		}
		if (www_ == null || !www_.isDone) {
			return false;
		}
		// The result is read only once; after this, calls return at the top without touching www_,
		// which is why getError and getResponseBody can call isDone freely.
		isFinished_ = true;
		if (isResourceDL_) {
			download_rate = 1f;
		}
		response_ = www_.text ?? string.Empty;
		if (!isApi_) {
			// For a GET, any transfer error reports -1000000, whatever text came back.
			error_ = string.IsNullOrEmpty(www_.error) ? 0 : ERROR_NO_RESPONSE;
			return true;
		}
		readApiResponse();
		return true;
	}

	private void readApiResponse() {
		// JSONオブジェクトでなければ、通信できなかったか不明なエラー
		IDictionary obj = NewJSON.JsonDecode(response_) as IDictionary;
		if (obj == null) {
			// Text that does not parse, or is not an object, counts as E_Etc when the transfer
			// reported no error, and as no response otherwise.
			error_ = string.IsNullOrEmpty(www_.error) ? (int)CommonDefine.Error_Code.E_Etc : ERROR_NO_RESPONSE;
			return;
		}
		JsonDic dic = new JsonDic(obj);

		string unixtime = header("unixtime");
		int time;
		// An unparseable unixtime leaves the previous server time in place, but its text still
		// goes into the signature check below.
		if (int.TryParse(unixtime, out time)) {
			lastServerTime = time;
			serverTimeAt_ = Time.realtimeSinceStartup;
		}
		appParam_["unixtime"] = unixtime;
		// The signature is checked before error_code is read, so a mismatched response reports
		// E_Access_Signature and sets neither token_ nor uuid. A missing error_code counts as 0,
		// and only a non-negative code lets access_token and uuid be taken.
		if (header("signature") != new NetworkSignature().createResponseSig(appParam_, response_)) {
			error_ = (int)CommonDefine.Error_Code.E_Access_Signature;
			return;
		}

		error_ = dic.isExistKey("error_code") ? dic.getInt("error_code") : 0;
		if (error_ == (int)CommonDefine.Error_Code.E_Access_Data_Version) {
			is_resource_update = true;
		}
		if (error_ < 0) {
			return;
		}
		if (dic.isExistKey("access_token")) {
			token_ = dic.getString("access_token");
		}
		if (url_ == URL.GET_NEW_UUID) {
			uuid = dic.getString("uuid");
		}
	}

	private string header(string name) {
		if (www_.responseHeaders != null) {
			foreach (KeyValuePair<string, string> h in www_.responseHeaders) {
				// Header names are matched regardless of case, and a missing header, or no headers
				// at all, yields an empty string.
				if (string.Equals(h.Key, name, System.StringComparison.OrdinalIgnoreCase)) {
					return h.Value;
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// 0 なら成功. 負ならエラー (サーバーの error_code, 答えが無ければ -1000000).
	/// </summary>
	public int getError() {
		isDone();
		return error_;
	}

	public string getResponseBody() {
		isDone();
		return response_;
	}

	/// <summary>
	/// 現在のサーバー時刻 (最後に受け取った時刻に、その後の経過秒を足す).
	/// </summary>
	public int getNowTime() {
		// For example, if lastServerTime is 1000 and was received at realtime 50.0, a read at 62.7
		// returns 1000 + 12 = 1012, because the cast drops the fraction.
		return lastServerTime + (int)(Time.realtimeSinceStartup - serverTimeAt_);
	}

	/// <summary>
	/// アプリ起動からの経過秒
	/// </summary>
	public float GetAppStartUpElapseSec() {
		return Time.realtimeSinceStartup;
	}
}
