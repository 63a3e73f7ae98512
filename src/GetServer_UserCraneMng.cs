/*
 * Holds the player's crane list, crane preset list and upgrade-cost table in static fields, fills
 * them from server coroutines, and derives crane stats from master data. The fetch coroutines
 * repeat a request until it succeeds, or until the battle error check accepts the failure, and
 * then parse named sections of the JSON response into the static arrays. The sell, upgrade and mix
 * coroutines replace an array only when the response yields that section. The lookup methods
 * search the arrays in place, so they reflect whichever coroutine wrote them last, and
 * CalcUserCraneParam turns a level plus a master crane record into stats, optionally adding
 * per-crane extend bonuses.
 */
using UnityEngine;
using System.Collections;

// *****************************************************************
// ユーザのクレーンデータ取得＆設定クラス
// *****************************************************************
public class GetServer_UserCraneMng : MonoBehaviour
{
	// 変数定義 **********************************************************

	private static Param.UserCrane[] userCranes_ = null;						// ユーザ情報
	/// <summary>
	/// Replaced whole by the preset fetch, upgrade and mix coroutines; SetServer_UserCranePreset
	/// edits its entries in place.
	/// </summary>
	private static Param.UserCranePreset[] userCranePreset_ = null;				// ユーザクレーンプリセットリスト
	/// <summary>
	/// Filled only by GetServer_CraneUpgradeCostList and searched by getCraneUpgradeCost.
	/// </summary>
	private static Param.CraneUpgradeCostList[] craneUpgradeCostList_ = null;	// クレーン強化コストリスト
	/// <summary>
	/// Written by GetServer_CraneMixCost from the response key "mix_base_cost"; it holds 0 until
	/// that coroutine has finished.
	/// </summary>
	public static int mix_base_cost; // 武器合体の料金倍率

	/// <summary>
	/// Cache behind partManager_, so the tag search runs only once.
	/// </summary>
	private static PartManager mPartManager_ = null;						// パーツマネージャ
	private static PartManager partManager_									// パーツマネージャ取得プロパティ
	{
		get
		{
			// The object tagged "PartManager" is looked up on first use only; later calls reuse
			// the cached component.
			if( mPartManager_ == null ) mPartManager_ = GameObject.FindGameObjectWithTag( "PartManager" ).GetComponent<PartManager>();
			return mPartManager_;
		}
	}

	/// <summary>
	/// ユーザクレーンに加入する
	/// </summary>
	/// <param name="cranes"></param>
	public static void AddUserCrane(Param.UserCrane[] cranes)
	{
		// A null or empty batch leaves the stored list untouched.
		if (cranes == null || cranes.Length == 0)
		{
			return;
		}

		// The array grows by the batch size and the new cranes are copied after the existing ones.
		// For example, 3 stored cranes plus 2 new ones gives length 5, with the new entries at
		// indexes 3 and 4.
		int currCount = userCranes_.Length;
		System.Array.Resize<Param.UserCrane>(ref userCranes_, currCount + cranes.Length);
		System.Array.Copy(cranes, 0, userCranes_, currCount, cranes.Length);
		return;
	}

	/// <summary>
	/// ユーザのクレーンデータ取得
	/// </summary>
	/// <returns></returns>
	public static Param.UserCrane[] GetUserCrane()
	{
		return userCranes_;
	}

	/// <summary>
	/// Keeps only cranes whose master id still resolves through MasterData.getCraneData. FindAll
	/// returns a new array, so the stored list is left unchanged.
	/// </summary>
	public static Param.UserCrane[] GetUserCraneInSchedule()
	{
		return System.Array.FindAll(userCranes_,
			(crane) => MasterData.getCraneData(crane.m_crane_id) != null);
	}

	/// <summary>
	/// ユーザのクレーンプリセットデータの取得
	/// </summary>
	/// <returns></returns>
	public static Param.UserCranePreset[] GetUserCranePreset()
	{
		return userCranePreset_;
	}

	/// <summary>
	/// 指定されたクレーンIDに対して、設定されているクレーンプリセット情報を返す
	/// </summary>
	/// <param name="crane_id"></param>
	/// <returns></returns>
	public static Param.UserCranePreset GetUserCranePresetFromCraneId(int crane_id)
	{
		// Matches on u_crane_id, the user crane id, not the master crane id. Returns null when no
		// preset refers to that crane.
		return System.Array.Find(userCranePreset_,
			(userCranePreset) => userCranePreset.u_crane_id == crane_id);
	}

	/// <summary>
	/// ユーザのクレーンデータ設定
	/// </summary>
	/// <param name="crane"></param>
	public static void SetUserCrane(Param.UserCrane[] crane)
	{
		// A null argument keeps the current list. An empty array is stored as given.
		if (crane == null)
		{
			return;
		}

		userCranes_ = crane;
		return;
	}

	/// <summary>
	/// ユーザプリセットに登録されているクレーンデータを取得
	/// </summary>
	/// <returns></returns>
	public static Param.UserCrane[] GetUserPrisetCraneData()
	{
		// Selects the owned cranes whose user id appears in any preset entry.
		return System.Array.FindAll(userCranes_, (userCranes) => IsPrisetCrane(userCranes.id));
	}

	/// <summary>
	/// True when at least one preset entry refers to this user crane id.
	/// </summary>
	public static bool IsPrisetCrane(int craneId)
	{
		return GetUserCranePresetFromCraneId(craneId) != null;
	}

	/// <summary>
	/// 指定IDのユーザクレーンデータを取得
	/// </summary>
	/// <returns></returns>
	public static Param.UserCrane GetUserCrane(int craneId)
	{
		// Returns null both before the list is loaded and when no crane has that id.
		if( userCranes_ == null ) { return null; }
		return System.Array.Find<Param.UserCrane>( userCranes_, (crane) => crane.id == craneId );
	}

	/// <summary>
	/// IDが最大のユーザクレーンデータを取得
	/// </summary>
	/// <returns></returns>
	public static Param.UserCrane GetUserCraneUpperID()
	{
		// The scan keeps the index of the largest id. Because only strictly smaller ids are
		// skipped, a tie goes to the later entry: ids [5, 9, 9, 2] give index 2. The start value
		// of -1 lets the first non-negative id win.
		int index = 0;
		int now_id = -1;
		for (int i = 0; i < userCranes_.Length; ++i)
		{
			if (userCranes_[i].id < now_id) continue;
			now_id = userCranes_[i].id;
			index = i;
		}
		return userCranes_[index];
	}

	/// <summary>
	/// クレーン強化費用を取得
	/// </summary>
	/// <param name="rarity"></param>
	/// <param name="lv"></param>
	/// <returns></returns>
	public static Param.CraneUpgradeCostList getCraneUpgradeCost(int rarity, int lv)
	{
		// A row must match both rarity and level. Returns null when the table has no such row.
		return System.Array.Find(craneUpgradeCostList_,
			(craneUpgradeCost) => craneUpgradeCost.crane_rarity == rarity && craneUpgradeCost.lv == lv);
	}

	/// <summary>
	/// 算出済みクレーンパラメータを取得
	/// </summary>
	/// <param name="lv"></param>
	/// <param name="m_crane"></param>
	/// <returns></returns>
	public static CalcedUserCraneParam CalcUserCraneParam(int lv, Param_m_crane m_crane, Param.UserCrane userCrane = null)
	{
		// The rarity record supplies this stage's level cap, which is used for the extend maximums
		// below.
		Param_m_crane_rarity m_crane_rarity = MasterData.getCraneRarityData( m_crane.crane_rarity );
		int max_lv = m_crane_rarity.max_lv;

		// An evolved crane continues levelling from where its previous form's rarity capped out.
		// Subtracting that cap gives a zero-based step within this stage: previous cap 30, this
		// cap 50 and level 35 give step 5 and max step 20. A crane with no previous form starts at
		// level 1, so one is subtracted instead, and level 1 yields exactly the base stats.
		Param_m_crane m_crane_prev = MasterData.getCraneData( m_crane.prev_crane_id );
		if( m_crane_prev != null ) {
			Param_m_crane_rarity m_crane_rarity_prev = MasterData.getCraneRarityData( m_crane_prev.crane_rarity );
			lv -= m_crane_rarity_prev.max_lv;
			max_lv -= m_crane_rarity_prev.max_lv;
		} else {
			--lv;
			--max_lv;
		}

		CalcedUserCraneParam calced = new CalcedUserCraneParam();
		// Each stat is base plus per-step growth times the step. For example, base_hp 100, add_hp
		// 4 and step 5 give 120.
		calced.calced_hp			= m_crane.base_hp			+ ( m_crane.add_hp			* lv );
		calced.calced_def			= m_crane.base_def			+ ( m_crane.add_def			* lv );
		calced.calced_recovery		= m_crane.base_recovery		+ ( m_crane.add_recovery	* lv );
		calced.calced_catch			= m_crane.base_catch		+ ( m_crane.add_catch		* lv );
		calced.calced_lift_power	= m_crane.base_lift_power	+ ( m_crane.add_lift_power	* lv );
		calced.calced_weight		= m_crane.base_weight		+ ( m_crane.add_weight		* lv );
		// Power is kept equal to catch.
		calced.calced_power			= calced.calced_catch;
		// Each extend cap is the stat at this stage's top level, scaled by extend_max_rate as a
		// percentage. For example, base_hp 100, add_hp 4 and max step 20 give 180, and a rate of
		// 50 gives 90.
		calced.extend_hp_max		= ( m_crane.base_hp			+ ( m_crane.add_hp			* max_lv ) ) * m_crane.extend_max_rate / 100;
		calced.extend_def_max		= ( m_crane.base_def		+ ( m_crane.add_def			* max_lv ) ) * m_crane.extend_max_rate / 100;
		calced.extend_recovery_max	= ( m_crane.base_recovery	+ ( m_crane.add_recovery	* max_lv ) ) * m_crane.extend_max_rate / 100;
		calced.extend_weight_max	= ( m_crane.base_weight		+ ( m_crane.add_weight		* max_lv ) ) * m_crane.extend_max_rate / 100;
		calced.extend_power_max		= ( m_crane.base_catch		+ ( m_crane.add_catch		* max_lv ) ) * m_crane.extend_max_rate / 100;

		// Extend bonuses are added after the caps are computed, so the caps depend only on master
		// data and the level range, not on the crane's own bonuses.
		if( userCrane != null )
		{
			calced.calced_hp			+= userCrane.extend_hp;
			calced.calced_def			+= userCrane.extend_def;
			calced.calced_recovery		+= userCrane.extend_recovery;
			calced.calced_catch			+= userCrane.extend_catch;
			calced.calced_lift_power	+= userCrane.extend_lift_power;
			calced.calced_weight		+= userCrane.extend_weight;
			// Power is set again because catch has just changed.
			calced.calced_power			= calced.calced_catch;
		}

		return calced;
	}
	
	/// <summary>
	/// 算出済みクレーンパラメータを取得
	/// </summary>
	/// <param name="lv"></param>
	/// <param name="m_crane"></param>
	/// <param name="crane_data"></param>
	/// <returns></returns>
	public static CalcedUserCraneParam CalcUserCraneParam(int lv, Param_m_crane m_crane, Param.UCraneData crane_data)
	{
		// Copies the six extend values from UCraneData into a temporary UserCrane and delegates to
		// the overload above. The temporary's other fields are not read by that calculation.
		Param.UserCrane userCrane = new Param.UserCrane();

		userCrane.extend_catch = crane_data.extend_catch;
		userCrane.extend_def = crane_data.extend_def;
		userCrane.extend_hp = crane_data.extend_hp;
		userCrane.extend_lift_power = crane_data.extend_lift_power;
		userCrane.extend_recovery = crane_data.extend_recovery;
		userCrane.extend_weight = crane_data.extend_weight;

		return CalcUserCraneParam(lv, m_crane, userCrane);
	}

	// 通信 **************************************************************

	/// <summary>
	/// ユーザのクレーンデータ取得
	/// </summary>
	/// <returns></returns>
	public static IEnumerator GetServer_UserCrane( bool bCrane = true, bool bPreset = true , bool isatBattle = false)
	{
		// Both sections run in order, cranes then presets, and each is selected by its flag and
		// has its own retry loop.
		WWWManager wwwMng = WWWManager.Instance;

		// ユーザクレーン情報
		bool roop = false;
		if( bCrane )
		{
			int errCode = 0;
			// Retries until the request succeeds. In battle, the loop stops after the error window
			// when AtBattle_NoError reports the error as acceptable; the response body is then
			// not parsed.
			do{
				// The loading icon is shown on every attempt and hidden before the error window
				// appears.
				partManager_.showLoadingIcon( true );
			wwwMng.initRequest();
			wwwMng.sendRequest( URL.GET_USER_CRANE );
			while ( !wwwMng.isDone() ) {
				yield return null;
			}

			errCode = wwwMng.getError();
				if( errCode < 0 )
				{
				partManager_.showLoadingIcon( false );
				Debug.Log( "www error [GET_USER_CRANE]" );
				// Yielding the error window's coroutine makes the loop wait for the player before
				// deciding whether to retry. Outside battle, roop stays true, so the request
				// repeats until it succeeds.
				yield return CommErrorWindow.Instance.errorCheck( errCode );
					roop = true;
					if( isatBattle ){
						// In battle, the loop ends when AtBattle_NoError returns true, and errCode
						// is still negative at that point.
						roop = !CommErrorWindow.Instance.AtBattle_NoError( wwwMng.getError() );
					}

				}else{
					roop = false;
				}
			}while( roop );
			partManager_.showLoadingIcon( false );
			// The body is parsed only after success, so after an accepted battle error userCranes_
			// keeps its previous value.
			if( errCode >= 0 ) JsonParamBase.parce_basic( out userCranes_ , wwwMng.getResponseBody() , "user_crane");
		}
		
		// ユーザクレーンプリセット
		roop = false;
		if( bPreset )
		{
			int errCode = 0;
			do{
				partManager_.showLoadingIcon( true );
				wwwMng.initRequest();
				wwwMng.sendRequest( URL.GET_USER_CRANE_PRESET );
				while ( !wwwMng.isDone() ) {
					yield return null;
				}

				errCode = wwwMng.getError();
				if( errCode < 0 )
				{
					partManager_.showLoadingIcon( false );
					Debug.Log( "www error [GET_USER_CRANE_PRESET]" );
					yield return CommErrorWindow.Instance.errorCheck( errCode );
					roop = true;
					if( isatBattle ){
						roop = !CommErrorWindow.Instance.AtBattle_NoError(wwwMng.getError());
					}
				}else{
					roop = false;
				}
			}while( roop );
			partManager_.showLoadingIcon( false );
				// As with cranes, userCranePreset_ is replaced only when the request succeeded.
				if( errCode >= 0 ) JsonParamBase.parce_basic( out userCranePreset_ , wwwMng.getResponseBody() , "user_crane_preset" );
			}
		}

	/// <summary>
	/// クレーン強化コストリスト取得
	/// </summary>
	/// <returns></returns>
	public static IEnumerator GetServer_CraneUpgradeCostList()
	{
		// Unlike the crane fetch, this loop has no battle exit: it repeats until the server
		// answers without error.
		WWWManager wwwMng = WWWManager.Instance;
		int errCode = 0;
		do{
			partManager_.showLoadingIcon( true );
			wwwMng.initRequest();
			wwwMng.sendRequest( URL.GET_CRANE_UPGRADE_COST_LIST );
			partManager_.showLoadingIcon( true );
			// 受信を待つ
			while ( !wwwMng.isDone() )
			{
				yield return null;
			}
			partManager_.showLoadingIcon( false );
			errCode = wwwMng.getError();
			if( errCode < 0 )
			{
				partManager_.showLoadingIcon( false );
				Debug.Log( "menu [GetServer_UserCraneMng] www err" );
				yield return CommErrorWindow.Instance.errorCheck( errCode );
			}
		}while( errCode < 0 );
		partManager_.showLoadingIcon( false );

		// Reached only after a successful response.
		JsonParamBase.parce_basic( out craneUpgradeCostList_ , wwwMng.getResponseBody() , "crane_upgrade_cost_list");

		yield break;
	}
	
	/// <summary>
	/// Same retry pattern as the cost list, but it reads a single integer from the top-level JSON
	/// dictionary instead of parsing a table.
	/// </summary>
	public static IEnumerator GetServer_CraneMixCost()
	{
		WWWManager wwwMng = WWWManager.Instance;
		int errCode = 0;
		do{
			partManager_.showLoadingIcon( true);
			wwwMng.initRequest();
			wwwMng.sendRequest( URL.GET_CRANE_MIX_BASE_COST );
			partManager_.showLoadingIcon( true );
			// 受信を待つ
			while( !wwwMng.isDone() ) {
				yield return null;
			}
			partManager_.showLoadingIcon( false );
			errCode = wwwMng.getError();
			if( errCode < 0 ) {
				yield return CommErrorWindow.Instance.errorCheck( errCode );
			}
		}while( errCode < 0 );
		JsonDic dic = new JsonDic(wwwMng.getResponseBody());
		// Stored in the public static field for readers elsewhere.
		mix_base_cost = dic.getInt("mix_base_cost");
	}

	/// <summary>
	/// ユーザクレーンプリセット情報を設定
	/// </summary>
	/// <param name="preset_num"></param>
	/// <param name="u_crane_id"></param>
	/// <returns></returns>
	public static IEnumerator SetServer_UserCranePreset( int preset_num, int u_crane_id, int preset_num2 = -1 , int u_crane_id2 = -1 )
	{
		/*
		 * {
		 *	"preset_num": "1",
		 *	"u_crane_id": "4"
		 *	}
		 */

		// 送信パラメータを加工
		string user_crane_preset = "{\"preset_num\":\""+preset_num.ToString()+"\",\"u_crane_id\":\""+u_crane_id.ToString()+"\"}";
		// The second entry is added only for a positive preset_num2, so the default of -1 sends a
		// single entry. For example, (1, 4) becomes [{"preset_num":"1","u_crane_id":"4"}], with
		// the numbers sent as quoted strings.
		if( preset_num2 > 0 )
		{
			user_crane_preset += ",{\"preset_num\":\""+preset_num2.ToString()+"\",\"u_crane_id\":\""+u_crane_id2.ToString()+"\"}";
		}

		user_crane_preset = "["+user_crane_preset+"]";

		/*
		 * [
		 * {
			"preset_num": "1",
			"u_crane_id": "4"
			},
			{
			"preset_num": "2",
			"u_crane_id": "5"
			}
			]
		 */

		// サーバに送信
		WWWManager wwwMng = WWWManager.Instance;
		wwwMng.initRequest();
		// The whole JSON array travels as one POST field.
		wwwMng.addPostParameter( "user_crane_preset", user_crane_preset );
		wwwMng.sendRequest( URL.SET_USER_CRANE_PRESET );
		while ( !wwwMng.isDone() ) {
			yield return null;
		}

		// On error, the error window is shown and the coroutine ends without retrying and without
		// touching the local presets.
		if( wwwMng.getError() < 0 ) {
			yield return CommErrorWindow.Instance.errorCheck( wwwMng.getError() );
			yield break;
		}

		// 値を更新
		userCranePreset_[preset_num-1].u_crane_id = u_crane_id;
		if( preset_num2 > 0 )
		{
			userCranePreset_[preset_num2-1].u_crane_id = u_crane_id2;
		}

		yield break;
	}

	/// <summary>
	/// ユーザクレーン売却
	/// </summary>
	/// <param name="sellCranes_"></param>
	/// <returns></returns>
	public static IEnumerator SetServer_SellCranePreset( System.Collections.Generic.List<Param.UserCrane> sellCranes_ )
	{
		// Builds a JSON array of user crane ids: ids 12 and 15 give "[12,15]" and an empty list
		// gives "[]". A comma is added once the string holds more than the opening bracket.
		string sell_crane_ids = "[";
		foreach( Param.UserCrane crane in sellCranes_ )
		{
			if( sell_crane_ids.Length > 1 ) sell_crane_ids += ",";
			sell_crane_ids += crane.id.ToString();
		}
		sell_crane_ids += "]";

		WWWManager wwwMng = WWWManager.Instance;
		wwwMng.initRequest();
		wwwMng.addPostParameter( "sell_crane_ids", sell_crane_ids );
		wwwMng.sendRequest( URL.SELL_USER_CRANE );
		while ( !wwwMng.isDone() ) {
			yield return null;
		}
		
		// On error this returns quietly, with no error window and no change to the local data.
		if( wwwMng.getError() < 0 ) {
			yield break;
		}

		Param.UserCrane[] userCranes;
		JsonParamBase.parce_basic( out userCranes , wwwMng.getResponseBody() , "user_crane" );
		Param.UserData[] userData;
		JsonParamBase.parce_basic( out userData , wwwMng.getResponseBody() , "user_data" );

		// The stored list is replaced only when the response yields a crane section.
		if( userCranes != null )
		{
			userCranes_ = userCranes;
		}

		if( userData != null )
		{
			// The profile goes to GetServer_UserDataMng, so its changed amounts are visible there.
			GetServer_UserDataMng.SetUserData( userData );
		}
		
		yield break;
	}
	
	/// <summary>
	/// ユーザクレーン強化
	/// </summary>
	/// <param name="u_crane_id"></param>
	/// <param name="target_lv"></param>
	/// <returns></returns>
	public static IEnumerator SetServer_UpgradeUserCrane( int u_crane_id , int target_lv)
	{
		// Same flow as selling, but the response can also carry an updated preset list.
		WWWManager wwwMng = WWWManager.Instance;
		wwwMng.initRequest();
		wwwMng.addPostParameter("u_crane_id", u_crane_id.ToString() );
		wwwMng.addPostParameter("target_lv", target_lv.ToString() );
		wwwMng.sendRequest( URL.UPGRADE_USER_CRANE );
		while ( !wwwMng.isDone() ) {
			yield return null;
		}
		
		// Failure ends the coroutine silently and keeps all cached data.
		if( wwwMng.getError() < 0 ) {
			yield break;
		}

		Param.UserCrane[] userCranes;
		JsonParamBase.parce_basic( out userCranes , wwwMng.getResponseBody() , "user_crane" );
		Param.UserData[] userData;
		JsonParamBase.parce_basic( out userData , wwwMng.getResponseBody() , "user_data" );
		Param.UserCranePreset[] userCranePreset;
		JsonParamBase.parce_basic( out userCranePreset , wwwMng.getResponseBody() , "user_crane_preset" );
		
		if( userCranes != null )
		{
			userCranes_ = userCranes;
		}
		
		if( userData != null )
		{
			GetServer_UserDataMng.SetUserData( userData );
		}
		
		// Presets are replaced only when the response includes them.
		if( userCranePreset != null )
		{
			userCranePreset_ = userCranePreset;
		}
	}

	/// <summary>
	/// 所持クレーンを取得済みとして記録する
	/// </summary>
	public static void SetGotCraneUpdate()
	{
		// Before the crane list is loaded there is nothing to record.
		if( userCranes_ == null )
		{
			return;
		}

		foreach( Param.UserCrane crane in userCranes_ )
		{
			// Each owned master crane id is added without saving; the single save after the loop
			// writes them all.
			LocalSaveData.Instance.addGotCraneId( crane.m_crane_id , false );
		}
		LocalSaveData.Instance.save();
	}
	
	/// <summary>
	/// ユーザクレーン合体
	/// </summary>
	/// <param name="base_u_crane_id"></param>
	/// <param name="material_u_crane_ids"></param>
	/// <returns></returns>
	public static IEnumerator SetServer_MixUserCrane( int base_u_crane_id , string material_u_crane_ids )
	{
		// Input is off while the request is pending and is turned back on before the error window
		// opens.
		Input.enable = false;
		partManager_.showLoadingIcon( true );
		WWWManager wwwMng = WWWManager.Instance;
		wwwMng.initRequest();
		wwwMng.addPostParameter("base_u_crane_id", base_u_crane_id.ToString() );
		// The material id string is forwarded exactly as the caller built it.
		wwwMng.addPostParameter("material_u_crane_ids", material_u_crane_ids );
		wwwMng.sendRequest( URL.MIX_USER_CRANE );
		while ( !wwwMng.isDone() ) {
			yield return null;
		}
		partManager_.showLoadingIcon( false );
		Input.enable = true;
		if( wwwMng.getError() < 0 ) {
			// A failed mix shows the error window and leaves all cached data as it was.
			yield return CommErrorWindow.Instance.errorCheck( wwwMng.getError() );
			yield break;
		}
		
		Param.UserCrane[] userCranes;
		JsonParamBase.parce_basic( out userCranes , wwwMng.getResponseBody() , "user_crane" );
		Param.UserData[] userData;
		JsonParamBase.parce_basic( out userData , wwwMng.getResponseBody() , "user_data" );
		Param.UserCranePreset[] userCranePreset;
		JsonParamBase.parce_basic( out userCranePreset , wwwMng.getResponseBody() , "user_crane_preset" );
		
		if( userCranes != null )
		{
			userCranes_ = userCranes;
		}
		
		if( userData != null )
		{
			GetServer_UserDataMng.SetUserData( userData );
		}
		
		if( userCranePreset != null )
		{
			userCranePreset_ = userCranePreset;
		}
	}
	#region////[Add]FEB_13
	/// <summary>
	/// Slayerの種別によるアイコンの名前取得
	/// </summary>
	public static string getSlayerIconName(int slayer_type, bool is_minisize = false)
	{
		// Unknown types yield an empty name. With is_minisize, an unknown type yields just "s",
		// and type 1 yields "Monster_Detail_Slayer_Icon_04s".
		string return_name = "";
		switch (slayer_type)
		{
		case 1:
			return_name = "Monster_Detail_Slayer_Icon_04";
			break;
		case 2:
			return_name = "Monster_Detail_Slayer_Icon_05";
			break;
		default:
			break;
		}
		if(is_minisize)return_name += "s";
		return return_name;
	}
	#endregion

	#region////[Add]FEB_18
	/// <summary>
	/// Slayerの種類に応じて文字カラーを変える
	/// </summary>
	public static string getSlayerStrColor(string str , int slayer_type)
	{
		// Types 1 and 2 wrap the text in an opening tag and the closing "[-]". Any other type
		// returns the text unchanged.
		switch (slayer_type)
		{
		case 1:
			return "[007a14]"+str+"[-]";
		case 2:
			return "[5a00c6]"+str+"[-]";
		default:
			return str;
		}
	}
	#endregion
}
