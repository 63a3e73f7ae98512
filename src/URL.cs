/*
 * Supplies every server address the client uses. GET_OFFICIAL_SITE_URL, GET_STORE_URL and
 * GET_ACCESS_URL, together with the USE_WWW flag, switch on URLObject.Instance.server_url_ and
 * read it on each access. For environments they don't list, they return null or false. Every other
 * property is a getter that appends a fixed endpoint name to API_ADDR at each read. API_ADDR
 * starts empty, so until something assigns it those getters yield only the bare name. GET_APINAME
 * works the other way and recovers that trailing name from a full address. OFFICIAL_SITE_URL and
 * STORE_URL are separate mutable fields, not the GET_ properties.
 */
using UnityEngine;

/// <summary>
/// URL管理
/// </summary>
public class URL {
	/// <summary>
	/// 公式HPのURL
	/// </summary>
	public static string OFFICIAL_SITE_URL = string.Empty;

	/// <summary>
	/// ストアのURL
	/// </summary>
	public static string STORE_URL = string.Empty;

	/// <summary>
	/// APIアドレス
	/// </summary>
	public static string API_ADDR = string.Empty;

	/// <summary>
	/// URLからAPI名を取得
	/// </summary>
	public static string GET_APINAME( string url ) {
		// Empty is returned when the address contains no slash at all.
		string result = string.Empty;

		// Takes the last slash, so for an address like API_ADDR + "battle_start" only
		// "battle_start" comes back, however many path segments precede it. A null url throws
		// here, because LastIndexOf is called on it.
		int i = url.LastIndexOf( "/" );
		// LastIndexOf returns -1 when no slash exists; this check skips the Substring call in that
		// case.
		if( i >= 0 ) {
			// If the slash is the final character, i + 1 equals the length and Substring returns
			// an empty string rather than throwing. A base address ending in "/" therefore yields
			// an empty name.
			result = url.Substring( i + 1 );
		}
		return result;
	}

	/// <summary>
	/// Wwwを使うかどうか
	/// </summary>
	public static bool USE_WWW {
		get {
			// The environment is read at every access, so a change to server_url_ takes effect on
			// the next read. The three properties below use the same switch.
			switch( URLObject.Instance.server_url_ ) {
				case URLObject.ServerURL.Dev1:
				case URLObject.ServerURL.Dev2:
				case URLObject.ServerURL.Dev3:
				case URLObject.ServerURL.DevMirror:
					// Development servers report false.
					return false;
				case URLObject.ServerURL.Staging1:
				case URLObject.ServerURL.Staging2:
				case URLObject.ServerURL.StagingMirror:
				case URLObject.ServerURL.Product:
					// Staging, mirror and product servers report true.
					return true;
				default:
					// Any ServerURL value not listed above falls back to false, the same as the
					// development servers.
					return false;
			}
		}
	}

	/// <summary>
	/// 公式HPアクセス用URL
	/// </summary>
	public static string GET_OFFICIAL_SITE_URL {
		get {
			switch( URLObject.Instance.server_url_ ) {
				case URLObject.ServerURL.Dev1:
				case URLObject.ServerURL.Dev2:
				case URLObject.ServerURL.Dev3:
				case URLObject.ServerURL.DevMirror:
					// All four development environments share one address.
					return "https://develop-server.example/main/html/appversion/officialsite.json";
				case URLObject.ServerURL.Staging1:
					// Staging1 and Staging2 resolve to the same address.
					return "https://staging-constant.example/officialsite.json";
				case URLObject.ServerURL.Staging2:
					return "https://staging-constant.example/officialsite.json";
				case URLObject.ServerURL.StagingMirror:
					return "https://staging-mirror-constant.example/officialsite.json";
				case URLObject.ServerURL.Product:
					// Only the product address varies with the app version. Dots are stripped from
					// WWWManager.appVersion and the result is embedded in the file name. For
					// example, a version of "1.2.3" gives a file name of
					// "officialsite_123_android.json".
					return "https://release-constant.example/officialsite_" + WWWManager.appVersion.Replace( ".", "" ) + "_android.json";
				default:
					// Unlisted environments get null, so callers must check for it before using
					// the address.
					return null;
			}
		}
	}


	/// <summary>
	/// ストアURL
	/// </summary>
	public static string GET_STORE_URL {
		get {
			// Uses the same environment grouping as the official-site address. Unlike that
			// address, the product store address has no version component.
			switch( URLObject.Instance.server_url_ ) {
				case URLObject.ServerURL.Dev1:
				case URLObject.ServerURL.Dev2:
				case URLObject.ServerURL.Dev3:
				case URLObject.ServerURL.DevMirror:
					return "https://develop-server.example/main/html/appversion/store.json";
				case URLObject.ServerURL.Staging1:
					return "https://staging-constant.example/store.json";
				case URLObject.ServerURL.Staging2:
					return "https://staging-constant.example/store.json";
				case URLObject.ServerURL.StagingMirror:
					return "https://staging-mirror-constant.example/store.json";
				case URLObject.ServerURL.Product:
					return "https://release-constant.example/store.json";
				default:
					// As above, unlisted environments produce null.
					return null;
			}
		}
	}

	/// <summary>
	/// アクセスポイント取得
	/// </summary>
	public static string GET_ACCESS_URL {
		get {
			// Unlike the two properties above, each development environment gets its own base
			// address here.
			switch( URLObject.Instance.server_url_ ) {
				case URLObject.ServerURL.Dev1:
					// Development entries end in a slash, so once one is stored in API_ADDR, the
					// endpoint names below can be appended directly.
					return "https://develop-server.example/main/api/";
				case URLObject.ServerURL.Dev2:
					return "https://develop-server.example/main_dev2/api/";
				case URLObject.ServerURL.Dev3:
					return "https://develop-server.example/main_dev3/api/";
				case URLObject.ServerURL.DevMirror:
					return "https://develop-server.example/main_mirror/api/";
				case URLObject.ServerURL.Staging1:
					// Staging, mirror and product entries point to a JSON document rather than an
					// API base path. Whatever reads this property must handle both forms.
					return "https://staging-constant.example/version.json";
				case URLObject.ServerURL.Staging2:
					return "https://staging-constant.example/version_stg2.json";
				case URLObject.ServerURL.StagingMirror:
					return "https://staging-mirror-constant.example/version.json";
				case URLObject.ServerURL.Product:
					return "https://release-constant.example/version_android.json";
			}
			// This sits after the switch instead of in a default case, with the same effect: any
			// ServerURL not matched yields null.
			return null;
		}
	}

	/// <summary>
	/// 新しいUUIDの取得
	/// </summary>
	public static string GET_NEW_UUID {
		get {
			// This is a getter rather than a constant, so it concatenates API_ADDR at each read
			// and reflects the latest assignment. Nothing adds a separator, so API_ADDR must end
			// with one. With an empty API_ADDR the result is just "get_new_uuid".
			return API_ADDR + "get_new_uuid";
		}
	}

	/// <summary>
	/// 認証情報取得
	/// </summary>
	public static string GET_ACCESS_TOKEN {
		get {
			return API_ADDR + "get_access_token";
		}
	}

	
	/// <summary>
	/// 差分リストの取得
	/// </summary>
	public static string GET_DOWNLOAD_LIST {
		get {
			return API_ADDR + "get_download_list";
		}
	}

	/// <summary>
	/// ユーザーデータ
	/// </summary>
	public static string USER_DATA {
		get {
			return API_ADDR + "get_user_data";
		}
	}

	/// <summary>
	/// プレゼント情報
	/// </summary>
	public static string USER_PRESENT {
		get {
			return API_ADDR + "user_present";
		}
	}

	/// <summary>
	/// ニュース情報
	/// </summary>
	public static string NEWS_DATA {
		get {
			return API_ADDR + "news_data";
		}
	}

	/// <summary>
	/// ユーザーの当日ミッション進捗
	/// </summary>
	public static string GET_MISSION_PROGRESS {
		get {
			return API_ADDR + "get_mission_progress";
		}
	}

	/// <summary>
	/// ミッション報酬受取り
	/// </summary>
	public static string MISSION_RECEIVE_INCENTIVE {
		get {
			// The server name is ordered differently from the property name
			// ("receive_mission_incentive"), which matters when searching by either.
			return API_ADDR + "receive_mission_incentive";
		}
	}

	/// <summary>
	/// バトルスタート
	/// </summary>
	public static string BATTLE_START {
		get {
			return API_ADDR + "battle_start";
		}
	}

	/// <summary>
	/// バトルクリア
	/// </summary>
	public static string BATTLE_CLEAR {
		get {
			return API_ADDR + "battle_clear";
		}
	}
	/// <summary>
	/// バトルコンティニュー
	/// </summary>
	public static string BATTLE_CONTINUE {
		get {
			return API_ADDR + "battle_continue";
		}
	}
	/// <summary>
	/// バトルボーナスコンティニュー
	/// </summary>
	public static string BATTLE_BONUS_CONTINUE {
		get {
			// The property name says battle bonus, but the request goes to
			// "bonus_challenge_continue".
			return API_ADDR + "bonus_challenge_continue";
		}
	}
	/// <summary>
	/// バトル撤退
	/// </summary>
	public static string BATTLE_GIVEUP {
		get {
			return API_ADDR + "battle_giveup";
		}
	}
	/// <summary>
	/// バトルゲームオーバー
	/// </summary>
	public static string BATTLE_GAMEOVER {
		get {
			return API_ADDR + "battle_gameover";
		}
	}
	/// <summary>
	/// バトル援助リスト
	/// </summary>
	public static string BATTLE_HELPER_LIST {
		get {
			return API_ADDR + "battle_helper_list";
		}
	}
	/// <summary>
	/// バトルキャンセル
	/// </summary>
	public static string BATTLE_CANCEL {
		get {
			return API_ADDR + "battle_cancel";
		}
	}
	/// <summary>
	/// コロシアムスタート
	/// </summary>
	public static string COLOSSEUM_START {
		get {
			// COLOSSEUM_START and COLOSSEUM_RESULT have event variants below that differ only by
			// an "_ev" suffix on the server name.
			return API_ADDR + "colosseum_start";
		}
	}

	/// <summary>
	/// バトル結果取得（コロシアム）
	/// </summary>
	public static string COLOSSEUM_RESULT {
		get {
			return API_ADDR + "get_colosseum_result";
		}
	}

	/// <summary>
	/// コロシアムPTスタート
	/// </summary>
	public static string COLOSSEUM_EVENT_START {
		get {
			return API_ADDR + "colosseum_start_ev";
		}
	}

	/// <summary>
	/// バトル結果取得PT（コロシアム）
	/// </summary>
	public static string COLOSSEUM_EVENT_RESULT {
		get {
			return API_ADDR + "get_colosseum_result_ev";
		}
	}

	/// <summary>
	/// グループバトルスタート
	/// </summary>
	public static string GROUPBATTLE_START {
		get {
			// The group battle start and result endpoints follow the same pattern, each with an
			// "_ev" event counterpart.
			return API_ADDR + "group_battle_start";
		}
	}

	/// <summary>
	/// バトル結果取得（グループバトル）
	/// </summary>
	public static string GROUPBATTLE_RESULT {
		get {
			return API_ADDR + "get_group_battle_result";
		}
	}

	/// <summary>
	/// グループバトルスタート（イベント）
	/// </summary>
	public static string GROUPBATTLE_EVENT_START {
		get {
			return API_ADDR + "group_battle_start_ev";
		}
	}

	/// <summary>
	/// バトル結果取得（グループバトル・イベント）
	/// </summary>
	public static string GROUPBATTLE_EVENT_RESULT {
		get {
			return API_ADDR + "get_group_battle_result_ev";
		}
	}

	/// <summary>
	/// マインスタート
	/// </summary>
	public static string MINE_START {
		get {
			return API_ADDR + "mine_start";
		}
	}

	/// <summary>
	/// マイン終了
	/// </summary>
	public static string MINE_RESULT {
		get {
			return API_ADDR + "get_mine_result";
		}
	}

	/// <summary>
	/// マインキャンセル
	/// </summary>
	public static string MINE_CANCEL {
		get {
			return API_ADDR + "mine_cancel";
		}
	}

	/// <summary>
	/// 冒険の書情報
	/// </summary>
	public static string GET_USER_QUEST {
		get {
			return API_ADDR + "get_user_quest";
		}
	}

	/// <summary>
	/// ボーナスアイテム情報
	/// </summary>
	public static string GET_USER_BONUS_ITEM {
		get {
			return API_ADDR + "get_user_bonus_item";
		}
	}

	/// <summary>
	/// クレーン情報
	/// </summary>
	public static string GET_USER_CRANE {
		get {
			return API_ADDR + "get_user_crane";
		}
	}
	
	/// <summary>
	/// クレーン強化費用リスト
	/// </summary>
	public static string GET_CRANE_UPGRADE_COST_LIST {
		get {
			return API_ADDR + "get_crane_upgrade_cost_list";
		}
	}

	/// <summary>
	/// クレーンプリセット取得
	/// </summary>
	public static string GET_USER_CRANE_PRESET {
		get {
			return API_ADDR + "get_user_crane_preset";
		}
	}
	
	/// <summary>
	/// クレーンプリセット設定
	/// </summary>
	public static string SET_USER_CRANE_PRESET {
		get {
			return API_ADDR + "set_user_crane_preset";
		}
	}

	/// <summary>
	/// クレーン強化
	/// </summary>
	public static string UPGRADE_USER_CRANE {
		get {
			return API_ADDR + "upgrade_user_crane";
		}
	}
	
	/// <summary>
	/// クレーン売却
	/// </summary>
	public static string SELL_USER_CRANE {
		get {
			return API_ADDR + "sell_user_crane";
		}
	}
	
	/// <summary>
	/// クレーンロック更新
	/// </summary>
	public static string SET_USER_CRANE_IS_LOCK {
		get {
			return API_ADDR + "set_user_crane_is_lock";
		}
	}

	/// <summary>
	/// クレーン配合基礎費用情報
	/// </summary>
	public static string GET_CRANE_MIX_BASE_COST {
		get {
			return API_ADDR + "get_crane_mix_base_cost";
		}
	}
	
	/// <summary>
	/// クレーン配合
	/// </summary>
	public static string MIX_USER_CRANE {
		get {
			return API_ADDR + "mix_user_crane";
		}
	}

	/// <summary>
	/// 兵士編成情報
	/// </summary>
	public static string GET_USER_UNIT_PARTY {
		get {
			return API_ADDR + "get_user_unit_party";
		}
	}
	
	/// <summary>
	/// 兵士一覧情報
	/// </summary>
	public static string GET_USER_UNIT {
		get {
			return API_ADDR + "get_user_unit";
		}
	}

	/// <summary>
	/// 兵士ロック更新
	/// </summary>
	public static string SET_USER_UNIT_IS_LOCK {
		get {
			return API_ADDR + "set_user_unit_is_lock";
		}
	}
	
	/// <summary>
	/// 拠点情報
	/// </summary>
	public static string GET_USER_BASE {
		get {
			return API_ADDR + "get_user_base";
		}
	}
	
	/// <summary>
	/// 兵士強化
	/// </summary>
	public static string UPDATE_USER_UNIT {
		get {
			return API_ADDR + "update_user_unit";
		}
	}
	
	/// <summary>
	/// 兵士編成の更新
	/// </summary>
	public static string UPDATE_USER_PARTY {
		get {
			// The property is named UPDATE_USER_PARTY, but the server name is
			// "set_user_unit_party".
			return API_ADDR + "set_user_unit_party";
		}
	}
	
	/// <summary>
	/// 兵士進化
	/// </summary>
	public static string EVOLUTION_USER_UNIT {
		get {
			return API_ADDR + "evolution_user_unit";
		}
	}
	
	/// <summary>
	/// 兵士売却
	/// </summary>
	public static string SALE_USER_UNIT {
		get {
			return API_ADDR + "sale_user_unit";
		}
	}
	
	/// <summary>
	/// 入手アイテム一覧
	/// </summary>
	public static string GET_USER_ITEM {
		get {
			return API_ADDR + "get_user_item";
		}
	}
	
	/// <summary>
	/// マインポイント取得
	/// </summary>
	public static string GET_MINE_POINT_LIST {
		get {
			return API_ADDR + "get_mine_point_list";
		}
	}
	
	/// <summary>
	/// マインアイテムリスト
	/// </summary>
	public static string GET_MINE_ITEM_LIST {
		get {
			return API_ADDR + "get_mine_item_list";
		}
	}
	
	/// <summary>
	/// マインプレゼントコンバイン
	/// </summary>
	public static string COMBINE_MATERIAL {
		get {
			return API_ADDR + "combine_material";
		}
	}
	
	/// <summary>
	/// フレンドリストの取得
	/// </summary>
	public static string GET_USER_FRIEND_LIST {
		get {
			// The server name omits the "user" that appears in the property name.
			return API_ADDR + "get_friend_list";
		}
	}
	
	/// <summary>
	/// フレンドお気に入り更新
	/// </summary>
	public static string UPDATE_FRIEND_FAVORITE {
		get {
			return API_ADDR + "update_friend_favorite";
		}
	}
	
	/// <summary>
	/// 送信待ち受通待ちリストの取得
	/// </summary>
	public static string GET_USER_FRIEND_WAIT_LIST {
		get {
			return API_ADDR + "get_friend_wait_list";
		}
	}
	
	/// <summary>
	/// フレンドステータスの更新
	/// </summary>
	public static string UPDATE_FRIEND_STAUS {
		get {
			return API_ADDR + "update_friend_staus";
		}
	}
	
	/// <summary>
	/// フレンド検索（IDによる）
	/// </summary>
	public static string FRIEND_SEARCH {
		get {
			return API_ADDR + "friend_search";
		}
	}
	
	/// <summary>
	/// フレンドリクエスト送信チェック
	/// </summary>
	public static string FRIEND_REQUEST {
		get {
			return API_ADDR + "friend_request";
		}
	}

	/// <summary>
	/// フレンドリクエスト受信拒否一括
	/// </summary>
	public static string FRIEND_WAIT_LIST_ALL_DENY {
		get {
			return API_ADDR + "friend_wait_list_all_deny";
		}
	}
	
	/// <summary>
	/// ネットマッチング前ユーザー情報取得
	/// </summary>
	public static string GET_MATCHING_INFO {
		get {
			return API_ADDR + "get_matching_info";
		}
	}
	
	/// <summary>
	/// ユーザーの名付け
	/// </summary>
	public static string CHANGE_USER_NAME {
		get {
			// Despite the property name, this calls the general profile update endpoint.
			return API_ADDR + "update_user_profile";
		}
	}
	
	/// <summary>
	/// 引き継ぎコード取得
	/// </summary>
	public static string MAKE_INHERIT_CODE {
		get {
			return API_ADDR + "make_inherit_code";
		}
	}
	
	/// <summary>
	/// 引き継ぎ実行
	/// </summary>
	public static string EXEC_INHERIT {
		get {
			// EXEC_INHERIT and EXECUTE_INHERIT_FROM_TITLE are separate endpoints, one of them with
			// the "from_title" suffix.
			return API_ADDR + "execute_inherit";
		}
	}
	
	/// <summary>
	/// タイトルからの引き継ぎ実行
	/// </summary>
	public static string EXECUTE_INHERIT_FROM_TITLE {
		get {
			return API_ADDR + "execute_inherit_from_title";
		}
	}

	/// <summary>
	/// Webview情報
	/// </summary>
	public static string GET_WEBVIEW_URL {
		get {
			// The property is named as a URL, but it requests info: the server name is
			// "get_webview_info".
			return API_ADDR + "get_webview_info";
		}
	}
	
	/// <summary>
	/// ゲーム内お知らせリスト
	/// </summary>
	public static string GET_MAIL_LIST {
		get {
			return API_ADDR + "get_user_mail_list";
		}
	}
	
	/// <summary>
	/// お知らせの開封
	/// </summary>
	public static string UPDATE_MAIL_STATUS {
		get {
			return API_ADDR + "update_user_mail_status";
		}
	}

	/// <summary>
	/// 援助情報取得
	/// </summary>
	public static string GET_HELPER_INFO {
		get {
			return API_ADDR + "get_helper_info";
		}
	}

	/// <summary>
	/// ホーム画面情報取得
	/// </summary>
	public static string GET_EVENT_INFO {
		get {
			// GET_EVENT_INFO maps to the home-screen endpoint "get_home_info", not to a name
			// containing "event".
			return API_ADDR + "get_home_info";
		}
	}

	/// <summary>
	/// クレーン研究所強化
	/// </summary>
	public static string UPGRADE_CRANE_LAB {
		get {
			return API_ADDR + "upgrade_crane_lab";
		}
	}

	/// <summary>
	/// マイン強化
	/// </summary>
	public static string UPGRADE_MINE {
		get {
			return API_ADDR + "upgrade_mine";
		}
	}

	/// <summary>
	/// 研究所強化(HP、攻撃力)
	/// </summary>
	public static string UPGRADE_MATERIAL_LAB {
		get {
			return API_ADDR + "upgrade_material_lab";
		}
	}

	/// <summary>
	/// コロシアム強化
	/// </summary>
	public static string UPGRADE_COLOSSEUM {
		get {
			return API_ADDR + "upgrade_colosseum";
		}
	}

	/// <summary>
	/// コアストーン選択認証開始
	/// </summary>
	public static string BEGIN_BUY_CORESTONE {
		get {
			// BEGIN_BUY_CORESTONE and END_BUY_CORESTONE are a matching begin/end pair of separate
			// endpoints.
			return API_ADDR + "begin_buy_corestone";
		}
	}

	/// <summary>
	/// コアストーン選択認証終了
	/// </summary>
	public static string END_BUY_CORESTONE {
		get {
			return API_ADDR + "end_buy_corestone";
		}
	}

	/// <summary>
	/// 商品情報の購入履歴取得
	/// </summary>
	public static string GET_SHOP_BUY_INFO {
		get {
			return API_ADDR + "get_shop_buy_info";
		}
	}

	/// <summary>
	/// ショップ期間限定商品残り人数取得
	/// </summary>
	public static string GET_SHOP_LIMIT_INFO {
		get {
			return API_ADDR + "get_shop_limit_info";
		}
	}

	/// <summary>
	/// ガシャ管理情報取得
	/// </summary>
	public static string GET_GACHA_MANAGE {
		get {
			return API_ADDR + "get_gacha_manage";
		}
	}
	
	/// <summary>
	/// ステップガシャユーザー情報の取得
	/// </summary>
	public static string GET_GACHA_USER_STEP_DATA {
		get {
			return API_ADDR + "get_user_step_gacha_data";
		}
	}
	
	/// <summary>
	/// ガシャ実行
	/// </summary>
	public static string DRAW_GACHA_DATA {
		get {
			return API_ADDR + "draw_gacha_data";
		}
	}
	
	/// <summary>
	/// ステップガシャ実行
	/// </summary>
	public static string DRAW_STEP_GACHA_DATA {
		get {
			return API_ADDR + "draw_step_gacha_data";
		}
	}
	
	/// <summary>
	/// スタミナ回復料金取得APIアドレス
	/// </summary>
	public static string SHOP_STAMINA_RECOVERY {
		get {
			return API_ADDR + "shop_stamina_recovery";
		}
	}

	/// <summary>
	/// 兵士枠拡張APIアドレス
	/// </summary>
	public static string SHOP_UNIT_EXTEND {
		get {
			return API_ADDR + "shop_unit_extend";
		}
	}

	/// <summary>
	/// クレーンボックス拡張APIアドレス
	/// </summary>
	public static string SHOP_CRANEBOX_EXTEND {
		get {
			return API_ADDR + "shop_cranebox_extend";
		}
	}

	/// <summary>
	/// パーティ枠拡張APIアドレス
	/// </summary>
	public static string SHOP_PARTY_EXTEND {
		get {
			return API_ADDR + "shop_party_extend";
		}
	}

	/// <summary>
	/// クレーン枠拡張APIアドレス
	/// </summary>
	public static string SHOP_CRANE_EXTEND {
		get {
			return API_ADDR + "shop_crane_extend";
		}
	}

	/// <summary>
	/// フレンド枠拡張APIアドレス
	/// </summary>
	public static string SHOP_FRIEND_EXTEND {
		get {
			return API_ADDR + "shop_friend_extend";
		}
	}

	/// <summary>
	/// 兵士編成初回選択
	/// </summary>
	public static string SELECT_DEFAULT_UNIT_PARTY {
		get {
			return API_ADDR + "select_default_unit_party";
		}
	}

	/// <summary>
	/// ユーザーのチュートリアルステップの更新
	/// </summary>
	public static string UPDATE_USER_TUTORIAL_STEP {
		get {
			return API_ADDR + "update_user_tutorial_step";
		}
	}

	/// <summary>
	/// 機能情報取得
	/// </summary>
	public static string GET_FUNCTION_STATUS {
		get {
			return API_ADDR + "get_function_status";
		}
	}

	/// <summary>
	/// シナリオの進捗状況
	/// </summary>
	public static string GET_SCEANARIO_PROGRESS {
		get {
			return API_ADDR + "get_scenario_progress";
		}
	}

	/// <summary>
	/// 兵士リスト進捗状況
	/// </summary>
	public static string GET_UNIT_LIST_PROGRESS {
		get {
			return API_ADDR + "get_unit_list_progress";
		}
	}

	/// <summary>
	/// クレーンリストの進捗状況
	/// </summary>
	public static string GET_CRANE_LIST_PROGRESS {
		get {
			return API_ADDR + "get_crane_list_progress";
		}
	}

	/// <summary>
	/// ユーザーアイテム交換状況取得
	/// </summary>
	public static string GET_USER_EXCHANGE_DATA {
		get {
			return API_ADDR + "get_user_exchange_data";
		}
	}

	/// <summary>
	/// アイテムポイント交換報酬の受取り
	/// </summary>
	public static string ITEMPOINT_EXCHANGE_INCENTIVE {
		get {
			// The server name is the shorter "exchange_item", not the property name.
			return API_ADDR + "exchange_item";
		}
	}

	/// <summary>
	/// ランキングデータ
	/// </summary>
	public static string GET_RANKING_DATA {
		get {
			return API_ADDR + "get_ranking_data";
		}
	}

	/// <summary>
	/// ユーザーのランキングデータ
	/// </summary>
	public static string GET_RANKING_INFO {
		get {
			return API_ADDR + "get_ranking_info";
		}
	}

	/// <summary>
	/// ランキング対象者のユーザー情報
	/// </summary>
	public static string GET_RANKING_USER_DATA {
		get {
			// This is built from API_ADDR in the same way as every endpoint above, so GET_APINAME
			// on its value returns "get_ranking_user_data".
			return API_ADDR + "get_ranking_user_data";
		}
	}
}
