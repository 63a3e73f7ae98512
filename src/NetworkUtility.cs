/*
 * Static coroutines that talk to the game server through the single WWWManager.Instance and copy
 * the results into the client-side data managers. Almost every call follows one path: initRequest,
 * one addPostParameter per field, sendRequest, a once-per-frame wait on isDone, a negative
 * getError() treated as failure (usually passed to CommErrorWindow.errorCheck before stopping),
 * then named arrays parsed out of the JSON body and handed to the GetServer_* managers,
 * StaminaManager or LocalSaveData. Because all methods share that one manager, a caller such as
 * Billing can read the last request's error after a nested coroutine has finished. Purchases chain
 * beginBuyCoreStone, the NativePlugin payment and endBuyCoreStone, and checkUnsettled settles a
 * receipt left over from an earlier attempt. A lazily found PartManager drives the loading icon,
 * and helpers fetch server, store and site URLs and convert times to Unix seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using Param;

public class NetworkUtility {
	/// <summary>
	/// Seconds that Billing keeps waiting for NativePlugin.getErrorCode() to become NO_ERROR once
	/// the request status has left REQUESTING; after this the switch acts on whatever code is
	/// current.
	/// </summary>
	private const float BILLING_WAIT = 6f;

	// アクセストークン取得に成功した
	private static bool isSuccessAccessToken = false;
	public static bool IsSuccessAccessToken { get { return isSuccessAccessToken; } }

	// パートマネージャー
	private static PartManager mPartManager_ = null;
	/// <summary>
	/// Looks up the PartManager by tag on first use and caches it; an object tagged "PartManager"
	/// must exist in the scene by then. A destroyed Unity object compares equal to null, so the
	/// lookup runs again after the cached one is destroyed.
	/// </summary>
	private static PartManager partManager_ { get {
		if (mPartManager_ == null) {
			mPartManager_ = GameObject.FindGameObjectWithTag("PartManager").GetComponent<PartManager>();
		}
		return mPartManager_;
	}}

	// レスポンス保持
	private static List<JsonParamBase[]> m_ResponseLists = new List<JsonParamBase[]>();
	/// <summary>
	/// Returns the first stored array whose first element has exactly the requested runtime type
	/// (Type.Equals, so subclasses do not match); empty arrays are skipped by the Length check, and
	/// when nothing matches the result is a new empty array rather than null.
	/// </summary>
	public static Type[] getResponseObjects<Type>() {
		System.Type type = typeof(Type);
		foreach (var jsonParam in m_ResponseLists) {
			if (jsonParam.Length > 0 && type.Equals(jsonParam[0].GetType())) {
				return jsonParam as Type[];
			}
		}
		return (new Type[0]);
	}

	//==================================================================
	//
	// 基本処理
	//
	//==================================================================
	// アクセストークン取得
	public static IEnumerator GetAccessToken() {
		// The flag is cleared first, so a caller polling IsSuccessAccessToken sees false for the
		// whole time the request is in flight.
		isSuccessAccessToken = false;

		var mng = WWWManager.Instance;

		mng.initRequest();
		mng.sendRequest(URL.GET_ACCESS_TOKEN);
		
		// Yields one frame at a time until the shared manager reports the request finished; every
		// method in this class waits the same way.
		while (!mng.isDone()) { yield return null; }

		// A negative code means failure here; this method only logs it and stops, so no error
		// window appears and the update check below never starts.
		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError());
			yield break;
		}

		isSuccessAccessToken = true;

		endRequest();

		// アクセストークン取得後は即時アセットバンドルのダウンロード処理に移る
		var resMng = ResourceManager.Instance;
		// Waiting on the coroutine started on ResourceManager means this method only finishes
		// after the file update check has finished.
		yield return resMng.StartCoroutine(resMng.checkUpdateFiles());
	}


	// ユーザーUUID取得
	public static IEnumerator GetUUID() {
		// Uses the same success flag as GetAccessToken, so either call resets it and sets it again
		// on success.
		isSuccessAccessToken = false;

		var mng = WWWManager.Instance;

		mng.initRequest();
		mng.addPostParameter("device_type", "2");
		// Inside the editor the model is sent as the fixed string "UnityEditor"; on a device
		// SystemInfo.deviceModel is sent.
		if(UnityEngine.Application.isEditor) {
			mng.addPostParameter("device_model", "UnityEditor");
		} else {
			mng.addPostParameter("device_model", SystemInfo.deviceModel);
		}
		mng.sendRequest(URL.GET_NEW_UUID);
		
		while (!mng.isDone()) { yield return null; }

		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError());
			yield break;
		}
		
		endRequest();

		isSuccessAccessToken = true;

		// UUID取得後は即時アセットバンドルのダウンロード処理に移る
		var resMng = ResourceManager.Instance;
		yield return resMng.StartCoroutine(resMng.checkUpdateFiles());
	}


	/// <summary>
	/// Has an empty body, so the calls made after each successful request have no effect of their
	/// own.
	/// </summary>
	private static void endRequest() {
	}

	/// <summary>
	/// Parses the "user_data" array from a response and replaces the stored user data with it; used
	/// by UpdateUserUnit, shopExtendCommon and endBuyCoreStone.
	/// </summary>
	private static void updateUserData(string response){
		UserData[] userDatas;
		JsonParamBase.parce_basic<UserData>(out userDatas, response, "user_data");
		GetServer_UserDataMng.SetUserData(userDatas);
	}

	//ユーザーボーナスアイテムの取得
	public static IEnumerator GetUserBonusItem(int quest_id,System.Action<UserBonusItem[]> result) {

		// Posts the quest id and, on success, passes the bonus items left after filtering to the
		// result callback; on failure the error window runs and the coroutine ends, so result is
		// never called for a failed request.
		var mng = WWWManager.Instance;

		mng.initRequest();
		mng.addPostParameter("m_quest_id", quest_id.ToString());
		mng.sendRequest(URL.GET_USER_BONUS_ITEM);
		
		while (!mng.isDone()) { yield return 0; }
		
		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			// Whatever errorCheck yields, the yield break that follows always ends this coroutine,
			// so the request is not sent again from here; the same pattern appears in most methods
			// below.
			yield return CommErrorWindow.Instance.errorCheck(mng.getError()); //リトライ
			yield break;	//リトライしないならば
		}

		endRequest();

		Debug.Log(mng.getResponseBody());
		UserBonusItem[] userBonus;
		JsonParamBase.parce_basic<UserBonusItem>(out userBonus, mng.getResponseBody(), "user_bonus_item");

		List<UserBonusItem> bonusList = new List<UserBonusItem>();
		bonusList.AddRange (userBonus);

		// Ids are collected first and removed in a second pass so the list is not shortened while
		// the first loop is still indexing it.
		List<int> removeListIncentiveId = new List<int>();
		//現在配布されていない報酬を除去する
		for(int i = 0; i < bonusList.Count; i++){
			if(MasterData.isAvailableIncentive(bonusList[i].m_incentive_id) == false){
				removeListIncentiveId.Add(bonusList[i].m_incentive_id);
			}
		}
	
		//ボーナスリストから取り除く
		for(int i = 0; i < removeListIncentiveId.Count; i++){
			// Each collected id removes only the first remaining entry with that id; an id is
			// collected once per unavailable entry, so duplicates are all removed. Example:
			// incentive ids [5,7,5] with 5 unavailable collects [5,5]; the first pass leaves [7,5]
			// and the second leaves [7].
			for(int j = 0; j < bonusList.Count; j++){
				if(removeListIncentiveId[i] == bonusList[j].m_incentive_id){
					bonusList.Remove(bonusList[j]);
					break;
				}
			}
		}
		userBonus = bonusList.ToArray();

		result(userBonus);
	}

	//==================================================================
	//
	// ユニット処理
	//
	//==================================================================
	//ユニット強化
	public static IEnumerator UpdateUserUnit(UserUnit baseUnit, UserUnit[] matUnit) {

		// Posts the base unit and each material as update_u_unit_id_1 to _n (1-based, two
		// materials give _1 and _2), then applies the response in order: updated units, deleted
		// unit ids, the success flag and finally the user data.
		var mng = WWWManager.Instance;
		
		mng.initRequest();
		mng.addPostParameter("base_u_unit_id", baseUnit.id.ToString());
		for (int i=0; i<matUnit.Length; ++i)
			mng.addPostParameter("update_u_unit_id_"+(i+1).ToString(), matUnit[i].id.ToString());
		mng.sendRequest(URL.UPDATE_USER_UNIT);
		
		// 通信が終わるまで待つ
		while (!mng.isDone()) { yield return 0; }
		
		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			yield return CommErrorWindow.Instance.errorCheck(mng.getError()); //リトライ
			yield break;	//リトライしないならば
		}
		
		endRequest();
		
		Debug.Log(mng.getResponseBody());
		
		// ユニットの更新
		UserUnit[] updateUnit;
		JsonParamBase.parce_basic<UserUnit>(out updateUnit, mng.getResponseBody(), "user_unit");
		GetServer_UserUnitMng.UpdateUserUnit(updateUnit);

		// ユニット削除 
		DelUUnitIds[] delUnits;
		JsonParamBase.parce_basic<DelUUnitIds>(out delUnits, mng.getResponseBody(), "del_u_unit_ids");
		GetServer_UserUnitMng.DeleteUserUnit(delUnits);

		// success_flag is read from the raw MiniJSON dictionary because it is not one of the
		// arrays parsed above; Convert.ToInt32 accepts the long that MiniJSON produces for
		// integers.
		IDictionary<string, object> json = Json.Deserialize(mng.getResponseBody()) as IDictionary<string, object>;
		int isSuccess = System.Convert.ToInt32(json["success_flag"]);
		GetServer_UserUnitMng.SetPowerUpSuccess(isSuccess);

		updateUserData(mng.getResponseBody());
	}


	//ユニットのパーティ設定
	public static IEnumerator SetUserUnitParty(int party_num, UserUnit[] units) {
		
		// Sends party_num and one set_u_unit_id_N per filled slot, then replaces the stored party
		// data from "user_unit_party".
		var mng = WWWManager.Instance;

		Debug.Log(units.Length);
		
		mng.initRequest();
		mng.addPostParameter("party_num", party_num.ToString());

		// Null slots are skipped but N still follows the slot position: [A, null, C] sends
		// set_u_unit_id_1 and set_u_unit_id_3 with no _2.
		for (int i = 0; i < units.Length; i++) {
			if(units[i] != null){
				mng.addPostParameter("set_u_unit_id_"+(i + 1).ToString(), units[i].id.ToString());
			}
		}
		mng.sendRequest(URL.UPDATE_USER_PARTY);
		
		// 通信が終わるまで待つ
		while (!mng.isDone()) { yield return 0; }
		
		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			yield return CommErrorWindow.Instance.errorCheck(mng.getError()); //リトライ
			yield break;	//リトライしないならば
		}
		
		endRequest();	
		Debug.Log(mng.getResponseBody());

		//パーティ設定情報を更新する
		UserUnitParty[] userParty;
		JsonParamBase.parce_basic<UserUnitParty>(out userParty, mng.getResponseBody(), "user_unit_party");
		GetServer_UserUnitMng.SetUserUnitParty(userParty);
	}


	//ユニットの進化
	public static IEnumerator EvolutionUnit(UserUnit evoUnit, int nextUnitMID) {

		// Posts the evolving unit and the target master unit id; on failure it only logs and
		// stops, with no error window. On success it removes the consumed units, adds the evolved
		// unit, stores a before/after pair of user data, updates evolution items and resyncs
		// stamina.
		var mng = WWWManager.Instance;
		
		mng.initRequest();
		mng.addPostParameter("next_m_unit_id", nextUnitMID.ToString());
		mng.addPostParameter("evolution_u_unit_id", evoUnit.id.ToString());
		mng.sendRequest(URL.EVOLUTION_USER_UNIT);
		
		// 通信が終わるまで待つ
		while (!mng.isDone()) { yield return 0; }
		
		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			yield break;	//リトライしないならば
		}
		
		endRequest();	
		Debug.Log(mng.getResponseBody());

		// The snapshot is a new UserData filled field by field before SetUserData replaces the
		// stored data, so it keeps the old values for comparison through SetUserDataBefore.
		UserData[] beforeUserData = new UserData[1];		
		beforeUserData[0]= new UserData();
		UserData userData = GetServer_UserDataMng.GetUserData();
		beforeUserData[0].auid = userData.auid;
		beforeUserData[0].battle_start = userData.battle_start;
		beforeUserData[0].bell_max = userData.bell_max;
		beforeUserData[0].bell_now = userData.bell_now;
		beforeUserData[0].corestone_max = userData.corestone_max;
		beforeUserData[0].free_corestone_now = userData.free_corestone_now;
		beforeUserData[0].pay_corestone_now = userData.pay_corestone_now;
		beforeUserData[0].cost_now = userData.cost_now;
		beforeUserData[0].exp_next = userData.exp_next;
		beforeUserData[0].exp_now = userData.exp_now;
		beforeUserData[0].friend_point_now = userData.friend_point_now;
		beforeUserData[0].id = userData.id;
		beforeUserData[0].name = userData.name;
		beforeUserData[0].rank_now = userData.rank_now;
		beforeUserData[0].stamina_max = userData.stamina_max;
		beforeUserData[0].tutorial_step = userData.tutorial_step;

		
		// Deleted units are removed before the new unit is added, and the first element of
		// "user_unit" is recorded as the most recent evolution result.
		DelUUnitIds[] delUnit;
		JsonParamBase.parce_basic<DelUUnitIds>(out delUnit, mng.getResponseBody(), "del_u_unit_ids");
		GetServer_UserUnitMng.DeleteUserUnit(delUnit);
		
		UserUnit[] userUnit;
		JsonParamBase.parce_basic<UserUnit>(out userUnit, mng.getResponseBody(), "user_unit");
		GetServer_UserUnitMng.AddUserUnit(userUnit);
		GetServer_UserUnitMng.SetMostRecentEvoUnit(userUnit[0]);

		//ユーザーデータ関係の更新
		UserData[] afterUserData;
		JsonParamBase.parce_basic<UserData>(out afterUserData, mng.getResponseBody(), "user_data");
		GetServer_UserDataMng.SetUserData(afterUserData);
		GetServer_UserDataMng.SetUserDataBefore(beforeUserData);

		//所持進化アイテム数も取得・更新
		UEvolutionItem[] userEvoItem;
		JsonParamBase.parce_basic<UEvolutionItem>(out userEvoItem, mng.getResponseBody(), "u_evolution_item");
		GetServer_UserItemMng.SetUserEvoItem(userEvoItem);
		// Stamina is reset from the server's new values together with the recovery interval read
		// from SettingData.
		StaminaManager.Instance.SetStaminaParameter(afterUserData[0].stamina_now,afterUserData[0].stamina_max,afterUserData[0].next_recovery_sec,SettingData.getInt("stamina_recovery_interval_sec"));
	}


	//所持ユニットの売却
	public static IEnumerator SaleUnit(UserUnit[] saleUnit) {

		//所持ユニットの売却に成功したならば、
		//当該UserUnitを削除し、所与のcoreStoneExpの分だけ、
		//ユーザーデータの「所持コアストーン数」に足しこむ。
		
		var mng = WWWManager.Instance;
		
		// Sends each sold unit as sale_u_unit_id_1 to _n (1-based); failure only logs and stops,
		// with no error window.
		mng.initRequest();
		for (int i=0; i<saleUnit.Length; ++i) {
			mng.addPostParameter("sale_u_unit_id_"+(i+1).ToString(), saleUnit[i].id.ToString());
		}
		mng.sendRequest(URL.SALE_USER_UNIT);
		
		// 通信が終わるまで待つ
		while (!mng.isDone()) { yield return 0; }
		
		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			yield break;	//リトライしないならば
		}
		
		endRequest();
		Debug.Log(mng.getResponseBody());

		// Same before-snapshot as the other methods, taken before the new "user_data" replaces the
		// stored data below.
		UserData[] beforeUserData = new UserData[1];		
		beforeUserData[0]= new UserData();
		UserData userData = GetServer_UserDataMng.GetUserData();
		beforeUserData[0].auid = userData.auid;
		beforeUserData[0].battle_start = userData.battle_start;
		beforeUserData[0].bell_max = userData.bell_max;
		beforeUserData[0].bell_now = userData.bell_now;
		beforeUserData[0].corestone_max = userData.corestone_max;
		beforeUserData[0].free_corestone_now = userData.free_corestone_now;
		beforeUserData[0].pay_corestone_now = userData.pay_corestone_now;
		beforeUserData[0].cost_now = userData.cost_now;
		beforeUserData[0].exp_next = userData.exp_next;
		beforeUserData[0].exp_now = userData.exp_now;
		beforeUserData[0].friend_point_now = userData.friend_point_now;
		beforeUserData[0].id = userData.id;
		beforeUserData[0].name = userData.name;
		beforeUserData[0].rank_now = userData.rank_now;
		beforeUserData[0].stamina_max = userData.stamina_max;
		beforeUserData[0].stamina_now = userData.stamina_now;
		beforeUserData[0].tutorial_step = userData.tutorial_step;
		
		DelUUnitIds[] delUnits;
		JsonParamBase.parce_basic<DelUUnitIds>(out delUnits, mng.getResponseBody(), "del_u_unit_ids");
		GetServer_UserUnitMng.DeleteUserUnit(delUnits);
		
		UserData[] afterUserData;
		JsonParamBase.parce_basic<UserData>(out afterUserData, mng.getResponseBody(), "user_data");
		GetServer_UserDataMng.SetUserData(afterUserData);
		GetServer_UserDataMng.SetUserDataBefore(beforeUserData);

		StaminaManager.Instance.SetStaminaParameter(afterUserData[0].stamina_now,afterUserData[0].stamina_max,afterUserData[0].next_recovery_sec,SettingData.getInt("stamina_recovery_interval_sec"));
	}


	//所持ユニットのロック/ロック解除を行う
	public static IEnumerator SetUserUnitIsLock(int u_unit_id, int is_lock) {
		// The loading icon is hidden right after the wait and before the error check, so it is off
		// on both the success path and the error path. The response is not parsed, so local unit
		// data is not changed here.
		var mng = WWWManager.Instance;

		partManager_.showLoadingIcon(true);

		mng.initRequest();
		mng.addPostParameter("u_unit_id", u_unit_id.ToString());
		mng.addPostParameter("is_lock", is_lock.ToString());
		mng.sendRequest(URL.SET_USER_UNIT_IS_LOCK);
	
		// 通信が終わるまで待つ
		while (!mng.isDone()) { yield return 0; }
	
		partManager_.showLoadingIcon(false);
	
		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			yield return CommErrorWindow.Instance.errorCheck(mng.getError()); //リトライ
			yield break;	//リトライしないならば
		}
	
		endRequest();	
	}


	//所持クレーンのロック/ロック解除を行う
	public static IEnumerator SetUserCraneIsLock(int u_crane_id, int is_lock) {
		// Same request as SetUserUnitIsLock for a crane, but without the loading icon; the
		// response body is not read.
		var mng = WWWManager.Instance;

		mng.initRequest();
		mng.addPostParameter("u_crane_id", u_crane_id.ToString());
		mng.addPostParameter("is_lock", is_lock.ToString());
		mng.sendRequest(URL.SET_USER_CRANE_IS_LOCK);
	
		// 通信が終わるまで待つ
		while (!mng.isDone()) { yield return 0; }
	
		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			yield return CommErrorWindow.Instance.errorCheck(mng.getError()); //リトライ
			yield break;	//リトライしないならば
		}
	
		endRequest();	
	}


	//==================================================================
	//
	// 素材合成処理
	//
	//==================================================================	
	//素材合成
	public static IEnumerator CombineMaterial(int combine_list_ditail_id) {

		// Sends the combine-list detail id; on success it applies any evolution items gained and
		// stores a before/after pair of user data, then resyncs stamina.
		var mng = WWWManager.Instance;
		
		mng.initRequest();
		mng.addPostParameter("m_material_combine_list_detail_id", combine_list_ditail_id.ToString());
		mng.sendRequest(URL.COMBINE_MATERIAL);
		
		// 通信が終わるまで待つ
		while (!mng.isDone()) { yield return 0; }
		
		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			yield return CommErrorWindow.Instance.errorCheck(mng.getError()); //リトライ
			yield break;	//リトライしないならば
		}
		
		endRequest();	
		Debug.Log(mng.getResponseBody());

		UserData[] beforeUserData=new UserData[1];
		beforeUserData[0]=new UserData();
		UserData userData=GetServer_UserDataMng.GetUserData();
		beforeUserData[0].auid=userData.auid;
		beforeUserData[0].battle_start=userData.battle_start;
		beforeUserData[0].bell_max=userData.bell_max;
		beforeUserData[0].bell_now=userData.bell_now;
		beforeUserData[0].corestone_max=userData.corestone_max;
		beforeUserData[0].free_corestone_now=userData.free_corestone_now;
		beforeUserData[0].pay_corestone_now=userData.pay_corestone_now;
		beforeUserData[0].cost_now=userData.cost_now;
		beforeUserData[0].exp_next=userData.exp_next;
		beforeUserData[0].exp_now=userData.exp_now;
		beforeUserData[0].friend_point_now=userData.friend_point_now;
		beforeUserData[0].id=userData.id;
		beforeUserData[0].name=userData.name;
		beforeUserData[0].rank_now=userData.rank_now;
		beforeUserData[0].stamina_max=userData.stamina_max;
		beforeUserData[0].stamina_now=userData.stamina_now;
		beforeUserData[0].tutorial_step=userData.tutorial_step;

		//満たされた合成条件により、進化アイテムを獲得したならば進化アイテムを更新
		UEvolutionItem[] userEvoStone;
		JsonParamBase.parce_basic<UEvolutionItem>(out userEvoStone, mng.getResponseBody(), "u_evolution_item");
		GetServer_UserItemMng.SetUserEvoItem(userEvoStone);

		//ユーザーデータ関係の更新
		UserData[] afterUserData;
		JsonParamBase.parce_basic<UserData>(out afterUserData, mng.getResponseBody(), "user_data");
		GetServer_UserDataMng.SetUserData(afterUserData);
		GetServer_UserDataMng.SetUserDataBefore(beforeUserData);
		StaminaManager.Instance.SetStaminaParameter(afterUserData[0].stamina_now,afterUserData[0].stamina_max,afterUserData[0].next_recovery_sec,SettingData.getInt("stamina_recovery_interval_sec"));
	}




	//==================================================================
	//
	// フレンド処理
	//
	//==================================================================
	//フレンドのステータス更新
	public static IEnumerator UpdateFriendList(int friend_id, int friend_status) {
		
		// Differs from UpdateFriendStatus only in the URL it posts to; both replace the stored
		// friend list with the returned "friend_data".
		var mng = WWWManager.Instance;
		
		mng.initRequest();
		mng.addPostParameter("friend_id", friend_id.ToString());
		mng.addPostParameter("friend_status", friend_status.ToString());
		mng.sendRequest(URL.UPDATE_FRIEND_FAVORITE);
		
		// 通信が終わるまで待つ
		while (!mng.isDone()) { yield return null; }
		
		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			yield return CommErrorWindow.Instance.errorCheck(mng.getError()); //リトライ
			yield break;	//リトライしないならば
		}
		
		endRequest();	
		
		FriendData[] userFriend;
		JsonParamBase.parce_basic<FriendData>(out userFriend, mng.getResponseBody(), "friend_data");
		GetServer_UserFriendMng.SetUserFriend(userFriend);
	}

	public static IEnumerator UpdateFriendStatus(int friend_id, int friend_status) {

		var mng = WWWManager.Instance;
		
		mng.initRequest();
		mng.addPostParameter("friend_id", friend_id.ToString());
		mng.addPostParameter("friend_status", friend_status.ToString());
		mng.sendRequest(URL.UPDATE_FRIEND_STAUS);
		
		// 通信が終わるまで待つ
		while (!mng.isDone()) { yield return null; }
		
		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			yield return CommErrorWindow.Instance.errorCheck(mng.getError()); //リトライ
			yield break;	//リトライしないならば
		}	
	
		endRequest();	

		FriendData[] userFriend;
		JsonParamBase.parce_basic<FriendData>(out userFriend, mng.getResponseBody(), "friend_data");
		GetServer_UserFriendMng.SetUserFriend(userFriend);
	}

	public static IEnumerator BulkDeleteFriendApproval() {
		// Input is disabled and the loading icon shown for the wait only; both are restored before
		// the error check, so either outcome leaves input enabled.
		Input.enable = false;

		partManager_.showLoadingIcon(true);

		var mng = WWWManager.Instance;
		
		mng.initRequest();
		mng.sendRequest(URL.FRIEND_WAIT_LIST_ALL_DENY);
		
		// 通信が終わるまで待つ
		while (!mng.isDone()) { yield return null; }

		partManager_.showLoadingIcon(false);
		Input.enable = true;

		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			yield return CommErrorWindow.Instance.errorCheck(mng.getError()); //リトライ
			yield break;	//リトライしないならば
		}
		
		FriendData[] userFriend;
		JsonParamBase.parce_basic<FriendData>(out userFriend, mng.getResponseBody(), "friend_data");
		// The friend list is replaced only when "friend_data" parsed to a non-null array; this
		// method does not call endRequest.
		if (userFriend != null) {
			GetServer_UserFriendMng.SetUserFriend(userFriend);
		}
	}



	//==================================================================
	//
	// ユーザー情報処理
	//
	//==================================================================	

	// ユーザー名変更
	public static IEnumerator ChangeUserName(string after_name) {
		var mng = WWWManager.Instance;
		
		mng.initRequest();
		mng.addPostParameter("name", after_name);
		mng.sendRequest(URL.CHANGE_USER_NAME);

		while(!mng.isDone()) { yield return 0; }

		// The error code is stored before the check on both outcomes, so callers read the rename
		// result from GetServer_UserDataMng; failure shows no error window.
		GetServer_UserDataMng.SetUserRenameErrID(mng.getError());
		
		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			yield break;
		}

		endRequest();
		Debug.Log(mng.getResponseBody());

		UserData[] beforeUserData = new UserData[1];		//後でこれにシャローコピーする
		beforeUserData[0] = new UserData();
		UserData userData = GetServer_UserDataMng.GetUserData();
		beforeUserData[0].auid = userData.auid;
		beforeUserData[0].battle_start = userData.battle_start;
		beforeUserData[0].bell_max = userData.bell_max;
		beforeUserData[0].bell_now = userData.bell_now;
		beforeUserData[0].corestone_max = userData.corestone_max;
		beforeUserData[0].free_corestone_now = userData.free_corestone_now;
		beforeUserData[0].pay_corestone_now = userData.pay_corestone_now;
		beforeUserData[0].cost_now = userData.cost_now;
		beforeUserData[0].exp_next = userData.exp_next;
		beforeUserData[0].exp_now = userData.exp_now;
		beforeUserData[0].friend_point_now = userData.friend_point_now;
		beforeUserData[0].id = userData.id;
		beforeUserData[0].name = userData.name;
		beforeUserData[0].rank_now = userData.rank_now;
		beforeUserData[0].stamina_max = userData.stamina_max;
		beforeUserData[0].stamina_now = userData.stamina_now;
		beforeUserData[0].tutorial_step = userData.tutorial_step;

		//ユーザデータ関係の更新
		UserData[] afterUserData;
		JsonParamBase.parce_basic<UserData>(out afterUserData, mng.getResponseBody(), "user_data");
		GetServer_UserDataMng.SetUserData(afterUserData);
		GetServer_UserDataMng.SetUserDataBefore(beforeUserData);
		StaminaManager.Instance.SetStaminaParameter(afterUserData[0].stamina_now, afterUserData[0].stamina_max, afterUserData[0].next_recovery_sec, SettingData.getInt("stamina_recovery_interval_sec"));

		// ローカルセーブデータにも耐性し直す
		LocalSaveData.Instance.userName_ = afterUserData[0].name;
		LocalSaveData.Instance.save();
	}


	// 引き継ぎパスワード発行
	public static IEnumerator MakeInheritCode(string pass) {
		// On success reads "password" and "inherit_code" straight from the response dictionary and
		// stores them; a JSON null becomes an empty string through Convert.ToString. Failure only
		// logs.
		var mng = WWWManager.Instance;
		
		mng.initRequest();
		mng.addPostParameter("password", pass);
		mng.sendRequest(URL.MAKE_INHERIT_CODE);

		while(!mng.isDone()) { yield return null; }

		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			yield break;
		}

		endRequest();

		IDictionary<string, object> json = Json.Deserialize(mng.getResponseBody()) as IDictionary<string, object>;
		var ret_pass = System.Convert.ToString(json["password"]);
		var ret_code = System.Convert.ToString(json["inherit_code"]);

		GetServer_UserDataMng.SetUserInheritPassword(ret_pass);
		GetServer_UserDataMng.SetUserInheritCode(ret_code);
	}


	// 引き継ぎ実行
	public static IEnumerator ExecInherit(string pass, string code, bool bTitle = false) {
		// bTitle chooses between the two inherit endpoints. As in ChangeUserName, the error code
		// is stored before the check so callers can read the result.
		var mng = WWWManager.Instance;
		
		mng.initRequest();
		mng.addPostParameter("password", pass);
		mng.addPostParameter("inherit_code", code);
		if (!bTitle)
			mng.sendRequest(URL.EXEC_INHERIT);
		else
			mng.sendRequest(URL.EXECUTE_INHERIT_FROM_TITLE);

		while(!mng.isDone()) { yield return null; }

		GetServer_UserDataMng.SetUserExecInheritErrId(mng.getError());

		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			yield break;
		}

		endRequest();

		IDictionary<string, object> json = Json.Deserialize(mng.getResponseBody()) as IDictionary<string, object>;
		// After a successful inherit the local save takes the returned uuid, marks the terms as
		// agreed, sets the three control options to 0 and is saved.
		LocalSaveData.CreateInstance();		
		LocalSaveData.Instance.setTermsAgreed ();	
		LocalSaveData.Instance.uuid_ = System.Convert.ToString (json["uuid"]);	
		LocalSaveData.Instance.craneCtrlOption_.setButtonPlacement(0);
		LocalSaveData.Instance.craneCtrlOption_.setSideCtrlType(0);
		LocalSaveData.Instance.craneCtrlOption_.setDownCtrlType(0);	
		LocalSaveData.Instance.save();
	}




	//==================================================================
	//
	// メール処理
	//
	//==================================================================

	//メール削除
	public static IEnumerator UpdateMailList(int mail_id, int update_status) {
		
		var mng = WWWManager.Instance;
		
		mng.initRequest();

		// Any mail_id below 0 leaves out u_mailbox_id, so mail_id -1 sends only mail_status.
		if(mail_id > -1){
			mng.addPostParameter("u_mailbox_id", mail_id.ToString());
		}
		mng.addPostParameter("mail_status", update_status.ToString());
		mng.sendRequest(URL.UPDATE_MAIL_STATUS);

		while (!mng.isDone()) { yield return null; }

		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			// Input is enabled only while the error window runs, and Input.enable is false when
			// the coroutine ends, whatever it was before.
			Input.enable = true;
			yield return CommErrorWindow.Instance.errorCheck(mng.getError()); //リトライ
			Input.enable = false;
			yield break;
		}
		
		endRequest();	

		Debug.Log(mng.getResponseBody());
		UserMail[] mail;
		JsonParamBase.parce_basic<UserMail>(out mail, mng.getResponseBody(), "user_mail");
		GetServer_UserMailMng.SetUserMail(mail);
	}




	//==================================================================
	//
	// ギフトボックス処理
	//
	//==================================================================

	//報酬受け取り
	public static IEnumerator ReceiveMissionIncentive(int[] mission_ids,int isReceiveAll) {
		
		var mng = WWWManager.Instance;

		int errCode=-1;

		// Joins the ids with commas: [3, 8, 12] becomes "3,8,12".
		string recive_ids_str=string.Join(",",System.Array.ConvertAll(mission_ids, id=>id.ToString()));
		Debug.Log(recive_ids_str);
		// The request is repeated after a failure only while the tutorial is active; otherwise the
		// error window runs once and the loop ends. The response is logged but nothing is parsed
		// from it.
		do{
			
			mng.initRequest();
			mng.addPostParameter("mission_ids",recive_ids_str);
			mng.addPostParameter("is_all",isReceiveAll.ToString());
			mng.sendRequest(URL.MISSION_RECEIVE_INCENTIVE);
			
			while (!mng.isDone()) { yield return null; }

			errCode=mng.getError();
			
			if (errCode < 0) {
				Debug.Log("error! : " + errCode + ":" + mng.getResponseBody());
				yield return CommErrorWindow.Instance.errorCheck(errCode);
			}
			endRequest();
		}while(errCode<0 && Tutorial.Instance.isActive());

		Debug.Log(mng.getResponseBody());
		

	}




	//==================================================================
	//
	// チュートリアル処理
	//
	//==================================================================

	//チュートリアルのステップ情報更新
	public static IEnumerator PostTutorialStep(int stepHex,bool isAtBattle = false) {

		var mng = WWWManager.Instance;
		
		int errCode=-1;

		Input.enable = false;

		// Waits for any request already running on the shared manager before initRequest starts a
		// new one on it.
		while(!mng.isDone()){ yield return null; }

		bool roop = false;

		do{
	
			partManager_.showLoadingIcon(true);

			mng.initRequest();
			// ToString gives decimal digits, so a stepHex of 0x10 is sent as "16".
			mng.addPostParameter("tutorial_step",stepHex.ToString());
			mng.sendRequest(URL.UPDATE_USER_TUTORIAL_STEP);

			while (!mng.isDone()) { 
				yield return null; 
			}
	
			partManager_.showLoadingIcon(false);

			errCode=mng.getError();
			
			// Code -320001 is left out of error handling: no window is shown and the loop ends.
			// Any other negative code shows the window and repeats the request; in battle the loop
			// stops instead once AtBattle_NoError accepts the code.
			if (errCode < 0 && errCode!=-320001) {
				Debug.Log("error! : " + errCode + ":" + mng.getResponseBody());
				yield return CommErrorWindow.Instance.errorCheck(errCode);

				roop = true;
				if(isAtBattle)
					roop = ! CommErrorWindow.Instance.AtBattle_NoError(errCode);
	
			}else{
				roop = false;
					
			}

			endRequest();

		}while(roop && errCode!=-320001);

		Debug.Log(mng.getResponseBody());

		partManager_.showLoadingIcon(true);

		//ユーザー情報も取得
		yield return mng.StartCoroutine(GetServer_UserDataMng.GetServer_UserData(true,isAtBattle));

		partManager_.showLoadingIcon(false);

		Input.enable = true;
	}




	//==================================================================
	//
	// ショップ：コアストーン等の購入計画処理
	//
	//==================================================================
	/**
	 * サーバ通信により購買制限に関する情報を取得するメソッド
	 * サーバから情報を取得するまで、処理を終了しない。
	 */
	public static IEnumerator GetShopLimitInfo(System.Action<ShopLimitInfo> shopLimitInfo, System.Action<TotalPayment> totalPayment) {

		// Repeats the request until it returns no error, showing the error window after each
		// failure, so this coroutine only ends after a success. Each callback then receives the
		// first element of its parsed array.
		var wwwMng = WWWManager.Instance;

		while(true) {
			wwwMng.initRequest();
			wwwMng.sendRequest(URL.GET_SHOP_LIMIT_INFO);

			while (!wwwMng.isDone()) { yield return null; }
			if (wwwMng.getError() < 0) {
				Debug.Log ("error! : " + wwwMng.getError()+ ":" +wwwMng.getResponseBody());
				yield return CommErrorWindow.Instance.errorCheck(wwwMng.getError());
			} else
			{ break; }
		}
		ShopLimitInfo[] shopLimitInfos;
		JsonParamBase.parce_basic<ShopLimitInfo>(out shopLimitInfos, wwwMng.getResponseBody(), "shop_limit_info");
		shopLimitInfo(shopLimitInfos[0]);
		
		TotalPayment[] totalPayments;
		JsonParamBase.parce_basic<TotalPayment>(out totalPayments, wwwMng.getResponseBody(), "total_payment");
		totalPayment(totalPayments[0]);

		yield break;
	}

	/**
	 * サーバ通信によりユーザが交換アイテムPtを交換してインセンティブを交換する処理。
	 * サーバから情報を取得するまで、処理を終了しない。
	 */
	public static IEnumerator PostItemPtExchangeIncentive(int m_exchange_item_id) {
		
		// initRequest is called before the loading icon is shown, unlike most other methods. The
		// response is not parsed, so any change in points has to be fetched elsewhere.
		var mng = WWWManager.Instance;
		
		mng.initRequest();
		partManager_.showLoadingIcon(true);
		mng.addPostParameter("m_exchange_item_id",m_exchange_item_id.ToString());
		mng.sendRequest(URL.ITEMPOINT_EXCHANGE_INCENTIVE);
		
		while (!mng.isDone()) { yield return null; }

		partManager_.showLoadingIcon(false);
		
		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			yield return CommErrorWindow.Instance.errorCheck(mng.getError()); //リトライ
			yield break;	//リトライしないならば
		}
		
		endRequest();	
		
		yield break;
	}

	/**
	 * サーバ通信により交換所対象ユーザーのユーザにおける、クレーンと最新編成を取得する。
	 * サーバから情報を取得するまで、処理を終了しない。
	 */
	public static IEnumerator GetRankingUserTeamData(int post_auid, System.Action<UserCrane> craneCB, System.Action<UserUnit[]> unitCB) {

		// With either callback null the coroutine ends at once, before any request and without
		// touching Input.enable.
		if (unitCB == null || craneCB == null){ yield break;}
		
		Input.enable = false;	//入力制限

		var mng = WWWManager.Instance;
		
		mng.initRequest();
		partManager_.showLoadingIcon(true);
		mng.addPostParameter("auid", post_auid.ToString());
		mng.sendRequest(URL.GET_RANKING_USER_DATA);
		
		while (!mng.isDone()) { yield return null; }

		partManager_.showLoadingIcon(false);
			
		
		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			yield return CommErrorWindow.Instance.errorCheck(mng.getError()); //リトライ
			// Input is re-enabled on the error path here and at the end of the success path, so
			// both exits leave it enabled.
			Input.enable = true;	//入力解放
			yield break;	//リトライしないならば
		}
		
		endRequest();	

		//パーティユニットデータ
		RankingUnitPartyData[] unitData;
		JsonParamBase.parce_basic<RankingUnitPartyData>(out unitData, mng.getResponseBody(), "ranking_unit_party_data");
		//クレーンデータ
		UserCrane[] crane;
		JsonParamBase.parce_basic<UserCrane>(out crane, mng.getResponseBody(), "u_crane_data");

		// ユニットデータを、RankingUnitPartyDataから編成情報を取り出して、UserUnit型の配列にいれ、戻す
		UserUnit[] units = new UserUnit[unitData.Length];
		for (int i=0; i<unitData.Length; ++i) {
			UserUnit unit = unitData[unitData[i].unit_party_no-1].user_unit[0];
			units[i] = new UserUnit();
			units[i].create_reason_type = unit.create_reason_type;
			units[i].exp = unit.exp;
			units[i].gauge_bonus = unit.gauge_bonus;
			units[i].gauge_lvup = unit.gauge_lvup;
			units[i].gauge_over = unit.gauge_over;
			units[i].id = unit.id;
			units[i].is_lock = unit.is_lock;
			units[i].level = unit.level;
			units[i].m_unit_id = unit.m_unit_id;
			units[i].sale_price = unit.sale_price;
		}

		craneCB(crane[0]);
		unitCB(units);

		Input.enable = true;	//入力解放
	}

	//==================================================================
	//
	// ユーザー所持ユニット管理
	//
	//==================================================================
	/**
	 * サーバ通信によりガチャランキングのイベント情報を取得します。
	 * サーバから情報を取得するまでは、処理を終了しません。
	 */
	public static IEnumerator GetRankingData(System.Action<EvRankingData> evrankingdata){
		// Shows the loading icon during the request and calls the callback with the first
		// "ev_ranking_data" element only on success; endRequest runs after the callback.
		var mng = WWWManager.Instance;
		partManager_.showLoadingIcon(true);
		mng.initRequest();
		mng.sendRequest(URL.GET_RANKING_DATA);
		while (!mng.isDone()) { yield return 0; }
		partManager_.showLoadingIcon(false);
		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError() + ":" + mng.getResponseBody());
			yield return CommErrorWindow.Instance.errorCheck(mng.getError()); //リトライ
			yield break;	//リトライしないならば
		}
		
		EvRankingData[] evrankingdatas;
		JsonParamBase.parce_basic<EvRankingData>(out evrankingdatas, mng.getResponseBody(), "ev_ranking_data");
		evrankingdata(evrankingdatas[0]);
		
		endRequest();
		
	}
	
	/** 以下残骸。再利用 **/
	//==================================================================
	//
	// デバッグ・その他処理
	//
	//==================================================================
	public static IEnumerator SetDebugMaxEvoItem() {
		// Each Debug coroutine from here on ends on its first step without sending anything, so
		// starting one finishes within the same frame; arguments such as addBell and add are
		// ignored.
		yield break;
	}
	
	public static IEnumerator SetDebugMaxBell(int addBell) {
		yield break;
	}
	
	public static IEnumerator SetDebugMaxFriendPoint() {
		yield break;
	}
	
	public static IEnumerator SetDebugMaxStamina() {
		yield break;
	}

	public static IEnumerator SetDebugMaxAllUnitLevel() {
		yield break;
	}
	
	public static IEnumerator SetDebugFriendRequestOk() {
		yield break;
	}
	
	public static IEnumerator SetDebugFriendWaitAdd() {
		yield break;
	}
	
	public static IEnumerator SetDebugFriendGetID() {
		yield break;
	}
	
	public static IEnumerator SetDebugAddFreeCoreStone() {
		yield break;
	}
	
	public static IEnumerator SetDebugAddPayCoreStone() {
		yield break;
	}
	
	//デバッグ機能
	//メッセージ送信情報を取得.
	public static IEnumerator SetDebugAddMessageMail() {
		yield break;
	}
	
	//プレゼント受取情報を取得.
	public static IEnumerator SetDebugAddPresentMail() {
		yield break;
	}
	
	public static IEnumerator SetDebugAddAllUnit() {
		yield break;
	}
	
	public static IEnumerator SetDebugResetUnit() {
		yield break;
	}

	
	public static IEnumerator AddDebugIrons(int add) {
		yield break;
	}

	public static IEnumerator SetDebugUserRankUp() {
		yield break;
	}
	
	public static IEnumerator SetDebugUserAllMax() {
		yield break;
	}

	public static IEnumerator SetDebugAddAllCrane() {
		yield break;
	}
	
	public static IEnumerator SetDebugResetCrane() {
		yield break;
	}



	/// <summary> 共通拡張。 </summary> 
	public static IEnumerator shopExtendCommon(string url)
	{
		// Sends a request with no parameters to the given URL and, on success, replaces the stored
		// user data from the response's "user_data".
		partManager_.showLoadingIcon(true);
		var mng = WWWManager.Instance;
		mng.initRequest();
		mng.sendRequest(url);
		
		while (!mng.isDone()) { yield return null; }
		partManager_.showLoadingIcon(false);
		
		if (mng.getError() < 0) {
			Debug.Log("error! : " + mng.getError());
			yield return CommErrorWindow.Instance.errorCheck(mng.getError()); //リトライ
			yield break;	//リトライしないならば
		}
		
		updateUserData(mng.getResponseBody());
	}

	/// <summary> 前回購入処理途中ならクリアする。 </summary> 
	public static IEnumerator checkUnsettled()
	{
		var mng = WWWManager.Instance;
		
		// A receipt still held by the native plugin means an earlier purchase was not settled; it
		// is sent to endBuyCoreStone with the stored signature. A null or empty receipt does
		// nothing.
		string temp_receipt = NativePlugin.getReceipt();
		string temp_signature = NativePlugin.getSigneture();
		if (! string.IsNullOrEmpty(temp_receipt)){
			yield return mng.StartCoroutine(endBuyCoreStone(temp_receipt, temp_signature));
		}
	}
	
	/// <summary> コアストーン購入開始処理。 </summary> 
	private static IEnumerator beginBuyCoreStone(string product_id){
		Debug.Log ("product_id " + product_id);
		
		// os_type is sent as the string "2".
		string os_type = "2";
		
		partManager_.showLoadingIcon(true);

		var mng = WWWManager.Instance;
		
		mng.initRequest();
		mng.addPostParameter("product_id", product_id);
		mng.addPostParameter("os_type", os_type);		//1:ios2:android
		
		mng.sendRequest(URL.BEGIN_BUY_CORESTONE);
		
		while (!mng.isDone()) { yield return null; }

		partManager_.showLoadingIcon(false);

		// Whether a code counts as a failure is decided by purchasing_IsError, which also receives
		// whether the current part is Battle. Callers check mng.getError() again after this
		// returns, because the shared manager keeps the last result.
		if (CommErrorWindow.Instance.purchasing_IsError(mng.getError(),(partManager_.currentPart == PartManager.ePart.Battle))) {
			//エラー処理
			Debug.Log ("error! : " + mng.getError());
			yield return CommErrorWindow.Instance.errorCheck(mng.getError());
		}
	}
	
	/**
	 * 購入ダイアログ
	 */
	private static IEnumerator billingDialog(MenuParts_CommonWindow commonWidow, string msg1, int msg2 = -1){
		// Fills the common window with msg1 and, when msg2 is 0 or more, the message with that id;
		// otherwise the second text is empty. It then shows a single OK button and waits until the
		// window closes.
		TextMessage textMsg = TextMessage.Instance;
		if(msg2 < 0){
			commonWidow.SetWindowMainText(msg1, string.Empty);		
		}else {
			commonWidow.SetWindowMainText(msg1, textMsg.getMessage(msg2));		
		}		
		commonWidow.ChangePatten_1Button("common_button_02");
		commonWidow.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg.getMessage(28));		
		// forceEnable returns a count that is passed back to revertForceEnable once the window
		// closes, so input returns to its earlier forced state.
		var count = Input.forceEnable();
		yield return partManager_.StartCoroutine(commonWidow.AppearCommonWindowPopUp());
		while(commonWidow.isWindowPopUp_){
			yield return null;
		}
		Input.revertForceEnable(count);
	}
	/**
	 * コアストーン購入処理
	 */
	public static IEnumerator Billing(ShopBuyData[] shopBuyDatas, string productId, MenuParts_CommonWindow commonWidow) {
		// Input stays disabled for the whole purchase, and every exit below sets it back to true.
		// The order is: settle any old receipt, begin on the server, save the product id, request
		// the native payment, wait for receipt and signature, and end on the server.
		Input.enable = false;
				
		var mng = WWWManager.Instance;
		
		// 前回購入処理途中ならクリアする
		string temp_receipt = NativePlugin.getReceipt();
		// When an old receipt exists, this call only settles that receipt, refreshes the menu
		// status, shows a dialog and ends; productId is not bought in this call.
		if (! string.IsNullOrEmpty(temp_receipt)){
			yield return mng.StartCoroutine(checkUnsettled());
			if (CommErrorWindow.Instance.purchasing_IsError(mng.getError(),(partManager_.currentPart == PartManager.ePart.Battle))) {
				Input.enable = true;
				yield break;
			}



			// Only in the Menu part is the top status bar refreshed, reached through the
			// MenuManager tagged object.
			if(partManager_.currentPart == PartManager.ePart.Menu){
				//購入完了後、スタミナとコアストーンを更新する
				GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>().getMainUI().GetComponent<MenuParts_MainUITopStatus>().SetUserParameter();
			}
			// ダイアログ表示
			yield return partManager_.StartCoroutine(billingDialog(commonWidow, LocalSaveData.Instance.getShopItemText(temp_receipt), 1511));	// バトル再開して下さいメッセージ

			Input.enable = true;
			yield break;

		}
		
		yield return mng.StartCoroutine(beginBuyCoreStone(productId));
		if (CommErrorWindow.Instance.purchasing_IsError(mng.getError(),(partManager_.currentPart == PartManager.ePart.Battle))) {
			Input.enable = true;
			yield break;
		}
		
		Debug.Log("Begin Billing + productId " + productId);

	
		partManager_.showLoadingIcon(true);

		//途中終了した場合に備えて、データを取っておく
		LocalSaveData.Instance.lastPaymentId_ = productId;
		LocalSaveData.Instance.save();		

		// 購入処理要求
		if(!NativePlugin.requestPayment(productId)){
			// ダイアログ表示
			yield return partManager_.StartCoroutine(billingDialog(commonWidow, TextMessage.Instance.getMessage(1200004), -1));

			Input.enable = true;
			yield break;
		}
		// First waits for the native request to leave REQUESTING, then waits up to BILLING_WAIT
		// seconds for NO_ERROR. Any other code therefore waits the full 6 s: from Time.time 100.0
		// the loop ends on the first frame at or after 106.0.
		while(NativePlugin.getRequestStatus() == NativePlugin.eRequestStatus.REQUESTING){
			yield return null;
		}
		Debug.Log("Requested Billing");
		float startWaitTime = Time.time;
		while(NativePlugin.getErrorCode() != NativePlugin.eError.NO_ERROR && Time.time - startWaitTime < BILLING_WAIT){
			yield return null;
		}

		partManager_.showLoadingIcon(false);

		Debug.Log("Responsed Billing : " + NativePlugin.getErrorCode());
		// Only NO_ERROR continues to the receipt stage. USER_CANCEL and NOT_FOUND_PRODUCT show the
		// same dialog; every other code ends silently with input re-enabled.
		switch (NativePlugin.getErrorCode()) {
		case NativePlugin.eError.NO_ERROR:
			// 成功時は以下のように、退避したアイテムIDを取得のステップに進めます
			break;
		case NativePlugin.eError.USER_CANCEL:
			// ユーザーが購入をキャンセルしました
			// このエラーが発生しても通常スタミナが回復しないなどといった処置は不要です
			yield return partManager_.StartCoroutine(billingDialog(commonWidow, TextMessage.Instance.getMessage(1200004), -1));
			Input.enable = true;
			yield break;
		case NativePlugin.eError.ABORT_SALE:
			// 購入開始処理に失敗し購入処理を継続できませんでした
		case NativePlugin.eError.SERVICE_UNAVAILABLE:
			// サービス（Android）を利用できませんでした
		case NativePlugin.eError.RUNTIME_ERROR:
			// 例外が発生しました
			Input.enable = true;
			yield break;
		case NativePlugin.eError.NOT_FOUND_PRODUCT:
			// 指定した商品が見つかりませんでした
			yield return partManager_.StartCoroutine(billingDialog(commonWidow, TextMessage.Instance.getMessage(1200004), -1));
			Input.enable = true;
			yield break;
		case NativePlugin.eError.UNKNOWN_ERROR:
		default:
			//エラー
			Input.enable = true;
			yield break;
		}
		string receipt = string.Empty;
		string signeture = string.Empty;
		
		//やり取り成功ならば支払い証明書やサイン戻り値取得
		while(string.IsNullOrEmpty(receipt)){
			receipt = NativePlugin.getReceipt();
			yield return null;
		}
		while(string.IsNullOrEmpty(signeture)){
			signeture = NativePlugin.getSigneture();
			yield return null;
		}

		//購入完了処理
		yield return mng.StartCoroutine(endBuyCoreStone(receipt, signeture));

		//エラー処理
		if (CommErrorWindow.Instance.purchasing_IsError(mng.getError(),(partManager_.currentPart == PartManager.ePart.Battle))) {
			// When ending the purchase failed, a Yes/No window is shown, and Yes runs
			// checkUnsettled. endBuyCoreStone resets the receipt only on its non-error branch, so
			// the plugin still holds the receipt to retry with.
			partManager_.StartCoroutine(commonWidow.InitializeParts());
			var textMsg = TextMessage.Instance;
			commonWidow.SetWindowMainText(textMsg.getMessage(43), string.Empty);
			commonWidow.ChangePatten_2Button();

			commonWidow.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage(1));
			commonWidow.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg.getMessage(2));
			int count = Input.forceEnable();
			yield return partManager_.StartCoroutine(commonWidow.AppearCommonWindowPopUp());
			while(commonWidow.isWindowPopUp_){
				yield return null;
			}
			Input.revertForceEnable(count);

			if(commonWidow.selectedButton_ == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes){
				yield return mng.StartCoroutine(checkUnsettled());
			}

		}
		
		Input.enable = true;
	}
	/// <summary> コアストーン購入完了処理。 </summary> 
	private static IEnumerator endBuyCoreStone(string receipt, string signature){
		// Waits until the PartManager is no longer suspended, then sends receipt, signature and
		// os_type. On error the window is shown and the receipt is kept for a later
		// checkUnsettled; otherwise the receipt data is reset, and the coroutine waits until the
		// consume status returns to INIT.
		Debug.Log ("receipt " + receipt);
		Debug.Log ("signature " + signature);
		
		while(partManager_.isSuspend){
			yield return null;
		}

		string os_type = "2";

		partManager_.showLoadingIcon(true);

		var mng = WWWManager.Instance;
		
		mng.initRequest();
		mng.addPostParameter("receipt", receipt);
		mng.addPostParameter("signature", signature);
		mng.addPostParameter("os_type", os_type);		//1:ios2:android
		
		mng.sendRequest(URL.END_BUY_CORESTONE);
		
		while (!mng.isDone()) { yield return null; }

		partManager_.showLoadingIcon(false);
		
		if (CommErrorWindow.Instance.purchasing_IsError(mng.getError(),(partManager_.currentPart == PartManager.ePart.Battle))) {
			//エラー処理
			Debug.Log ("error! : " + mng.getError());
			yield return CommErrorWindow.Instance.errorCheck(mng.getError());
		}
		else{
			// Outside battle, user data is updated and the purchase reported only for a
			// non-negative code. In battle, a negative code that AtBattle_NoError accepts is also
			// treated as success.
			if(partManager_.currentPart != PartManager.ePart.Battle){
				if (mng.getError() >= 0) {
					//成功ならアートのLTV計測を行う
					sendArtLtv(receipt);
					updateUserData(mng.getResponseBody());
				}
			}
			else{
				bool to_update = false;
				if (mng.getError() >= 0) {
					to_update = true;
				}
				else if(CommErrorWindow.Instance.AtBattle_NoError(mng.getError())){
					to_update = true;
				}

				if(to_update){
					//成功ならアートのLTV計測を行う
					sendArtLtv(receipt);
					updateUserData(mng.getResponseBody());
				}
			}

			// On this branch the receipt is reset even when no update was applied.
			NativePlugin.resetReceiptData ();
			while(NativePlugin.hasFinishConsumeProduct() != NativePlugin.eRequestStatus.INIT)
				yield return null;
		}
	}
	
	/*
	 * LTV計出力用
	 * ユーザーが購入したらLTV用のタグ付きURLにアクセスする。
	 */
	private static void sendArtLtv(string receipt){
		// Price and id come from the local save's shop item data for this receipt. A stored id of
		// 0 falls back to a fixed id chosen by the product name found in the receipt; when no name
		// matches, nothing is sent.
		int price, artId;
		LocalSaveData.Instance.getShopItemPriceAndArtLtv(receipt, out price, out artId);

		if(artId == 0){
			// "core_stone_100a" is tested before "core_stone_100" because the shorter name is
			// contained in the longer one and would otherwise match first.
			if(receipt.Contains("core_stone_100a")){
				partManager_.sendArtLtv(1344, price);
			}else if(receipt.Contains("core_stone_100")){
				partManager_.sendArtLtv(1345, price);
			}else if(receipt.Contains("core_stone_500")){
				partManager_.sendArtLtv(1346, price);
			}else if(receipt.Contains("core_stone_900")){
				partManager_.sendArtLtv(1347, price);
			}else if(receipt.Contains("core_stone_2100")){
				partManager_.sendArtLtv(1348, price);
			}else if(receipt.Contains("core_stone_3900")){
				partManager_.sendArtLtv(1349, price);
			}else if(receipt.Contains("core_stone_4800")){
				partManager_.sendArtLtv(1350, price);
			}
		}else{
			//本番対応はこちら
			partManager_.sendArtLtv(artId, price);
		}
	}
	
	public static string getPurchaseInfoIOS(string receipt){

		// The receipt is JSON whose "receipt-data" value is Base64; it is decoded to UTF-8 text,
		// and the quoted value after the first "purchase-info" is Base64-decoded a second time to
		// give the result.
		IDictionary strResult = (IDictionary)Json.Deserialize(receipt);
	
		string receiptData = (string)strResult["receipt-data"];
	
		if(receiptData == null){return string.Empty;}

		// デコード
		byte[] decBuf = System.Convert.FromBase64String(receiptData);
		string outputBuffer = System.Text.Encoding.UTF8.GetString(decBuf);

		if(outputBuffer == null){return string.Empty;}

		// 一番最初に出てくる"purchase-info"を探す
		string rcptPattern = "\"purchase-info\" = \"";
		// The value is taken from just after the pattern up to the first following "\";", and that
		// span is what gets decoded next.
		int idx = outputBuffer.IndexOf(rcptPattern);
		string rcept = outputBuffer.Substring(idx + rcptPattern.Length);

		// sandboxだと最後の"が欠けている
		rcept = rcept.Substring(0, rcept.IndexOf("\";"));

		if(rcept == null){return string.Empty;}

		// デコード
		decBuf = System.Convert.FromBase64String(rcept);
		rcept = System.Text.Encoding.UTF8.GetString(decBuf);

		if(rcept == null){return string.Empty;}

		return rcept;
	}
	
	public static IEnumerator resetReceipt(){

		// Input is disabled and one frame passes before the receipt data is reset. Unless the
		// Android plugin reported an exception, the coroutine then waits until the consume status
		// returns to INIT, and input is re-enabled at the end.
		Input.enable = false;
		yield return null;
		NativePlugin.resetReceiptData();
		if(!CallAndroidPlugins.isException){
			while(NativePlugin.hasFinishConsumeProduct() != NativePlugin.eRequestStatus.INIT){
				yield return null;
			}
		}
		Input.enable = true;
	}

	//アクセスURL取得
	private class Param_AccessURL:JsonParamBase{
		/// <summary>
		/// version is compared with WWWManager.appVersion, and api becomes URL.API_ADDR for the
		/// matching entry.
		/// </summary>
		public string version;
		public string api;
	}

	public static IEnumerator getAccessURL(){
		var wwwMng = WWWManager.Instance;

		// Success is judged by the body containing "versions", not by the error code; until it
		// does, the error window runs with NoAction and the request is sent again.
		while (true) {
			partManager_.showLoadingIcon(true);
			wwwMng.initRequest();
			wwwMng.sendRequest(URL.GET_ACCESS_URL);

			while (!wwwMng.isDone()) { yield return null; }
			partManager_.showLoadingIcon(false);

			if (wwwMng.getResponseBody().Contains("versions")) { break; }
			yield return CommErrorWindow.Instance.errorCheck(-1,Error_Setting.eErrorAnswer.NoAction);
		}

		Param_AccessURL[] accessURL;
		JsonParamBase.parce_basic<Param_AccessURL>(out accessURL, wwwMng.getResponseBody(), "versions");

		// The first entry whose version equals the app version sets the API address; when none
		// matches, URL.API_ADDR is left unchanged.
		foreach (var access in accessURL) {
			if (access.version == WWWManager.appVersion) { 
				URL.API_ADDR = access.api;
				break;
			}
		}
	}

	//ストアURL取得
	private class Param_StoreURL:JsonParamBase{
		/// <summary>
		/// Only app_url_android is read, in openStore.
		/// </summary>
		public string app_url_ios;
		public string app_url_android;
	}

	

	public static IEnumerator openStore(){
		
		// A cached store URL is opened at once without a request; otherwise it is fetched once and
		// cached in URL.STORE_URL for later calls.
		if(!string.IsNullOrEmpty(URL.STORE_URL)){
			Application.OpenURL(URL.STORE_URL);
			yield break;
		}

		var wwwMng = WWWManager.Instance;
		wwwMng.initRequest();
		wwwMng.sendRequest(URL.GET_STORE_URL);
		
		Input.enable = false;
		partManager_.showLoadingIcon(true);
		while (!wwwMng.isDone()) { yield return null; }
		partManager_.showLoadingIcon(false);
		Input.enable = true;
		
		// A body without "stores" shows the error window and opens nothing.
		if (! wwwMng.getResponseBody().Contains("stores")) {
			yield return CommErrorWindow.Instance.errorCheck(-1,Error_Setting.eErrorAnswer.NoAction);
			yield break;
		}

		Param_StoreURL[] storeURL;
		JsonParamBase.parce_basic<Param_StoreURL>(out storeURL, wwwMng.getResponseBody(), "stores");
		URL.STORE_URL = storeURL[0].app_url_android;
		Application.OpenURL(URL.STORE_URL);
	}

	//公式サイトURL取得
	private class Param_OfficialSiteURL:JsonParamBase{
		public string site_url;
	}
	
	public static IEnumerator openOfficialSite(){
		
		// Same cache-then-fetch pattern as openStore, using "sites" and URL.OFFICIAL_SITE_URL;
		// input is disabled only while waiting for the response.
		if(!string.IsNullOrEmpty(URL.OFFICIAL_SITE_URL)){
			Application.OpenURL(URL.OFFICIAL_SITE_URL);
			yield break;
		}
		
		var wwwMng = WWWManager.Instance;
		wwwMng.initRequest();
		wwwMng.sendRequest(URL.GET_OFFICIAL_SITE_URL);
		
		Input.enable = false;
		partManager_.showLoadingIcon(true);
		while (!wwwMng.isDone()) { yield return null; }
		partManager_.showLoadingIcon(false);
		Input.enable = true;
		
		if (! wwwMng.getResponseBody().Contains("sites")) {
			yield return CommErrorWindow.Instance.errorCheck(-1,Error_Setting.eErrorAnswer.NoAction);
			yield break;
		}
		
		Param_OfficialSiteURL[] siteURL;
		JsonParamBase.parce_basic<Param_OfficialSiteURL>(out siteURL, wwwMng.getResponseBody(), "sites");
		URL.OFFICIAL_SITE_URL = siteURL[0].site_url;
		Application.OpenURL(URL.OFFICIAL_SITE_URL);
	}

	//--------------------------------------------
	/**
	 * 2014-10-20 16:26:17　形式文字列をUnix時間(Unixタイムスタンプ)に変換
	 * @param timestamp 変換する時刻の値
	 */
	public static int GetUnixTime(string timestamp) {
		// DateTime.Parse reads the string using the current culture and gives an unspecified Kind,
		// which ToUniversalTime treats as local time. On a device at UTC+9, 16:26:17 therefore
		// becomes 07:26:17 UTC before the seconds are counted.
		return GetUnixTime(System.DateTime.Parse(timestamp));
	}

	/**
	 * Unix時間(Unixタイムスタンプ)に変換
	 * @param dt 変換する時刻の値
	 */
	public static int GetUnixTime(System.DateTime datetime) {
		datetime = datetime.ToUniversalTime();
		// Subtracting the epoch ignores Kind, so this is whole seconds since the epoch in UTC,
		// with any fraction cut off by the int cast. Results above int.MaxValue seconds, about 68
		// years after the epoch, do not fit in the int.
		return (int)(datetime - new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
	}
} 
