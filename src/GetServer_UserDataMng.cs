/*
 * Keeps the player's profile record, a pre-mine-run snapshot, and several stored values (error ids
 * and a transfer code and password) in static fields shared across the game. GetServer_UserData
 * fetches the profile, repeating until success or an accepted battle error, stores the parsed
 * array, and passes the stamina values to StaminaManager; other managers replace the array through
 * SetUserData. CreateUserDataBeforeAtMine or SetUserDataBefore sets the snapshot, and
 * GetUserDataBefore then merges it with the current record. The limit checks compare a current
 * amount plus a gain against a cap taken from the record or from SettingData.
 */
using UnityEngine;
using System.Collections;

// *****************************************************************
// ユーザのプロフィールデータ取得＆設定クラス
// *****************************************************************
public class GetServer_UserDataMng : MonoBehaviour
{
	// 変数定義 **********************************************************

	private static Param.UserData[] userData_ = null;						// ユーザ情報
	/// <summary>
	/// Holds only the fields that change during a mine run. While it is null, GetUserDataBefore
	/// falls back to the current record.
	/// </summary>
	private static Param.UserData userDataBefore_ = null;					// 鉱山から帰還した時のために記憶しておくユーザ情報

	private static PartManager mPartManager_;
	private static int userRenameErrId_; // プレイヤー名変更でエラーになった際、詳細表示用に取っておくエラーID
	private static int userCampaignSerialCodeErrId_; // プレゼント自動獲得キャンペーンコードで、エラーになった際、詳細表示用に取っておくエラーID

	// 引き継ぎコード・パスワード，引き継ぎ実行時のエラーID
	private static int userInheritExecErrId_; // 引き継ぎ実行（中断型）でエラーになった際、詳細表示用に取っておくエラーID
	/// <summary>
	/// Both start empty and change only through their setters.
	/// </summary>
	private static string userInheritPass_ = "";
	private static string userInheritCode_ = "";

	private static PartManager partManager_								// パーツマネージャ取得プロパティ
	{
		get
		{
			if( mPartManager_ == null ) mPartManager_ = GameObject.FindGameObjectWithTag( "PartManager" ).GetComponent<PartManager>();
			return mPartManager_;
		}
	}

	// 関数定義 **********************************************************

	/// <summary>
	/// ユーザのプロフィールデータ取得
	/// </summary>
	/// <returns></returns>
	public static Param.UserData GetUserData()
	{
		// Null until the first fetch or SetUserData call.
		if( userData_ == null )
		{
			return null;
		}

		// ユーザーデータは1個しかない
		return userData_[ 0 ];
	}
	
	/// <summary>
	/// 鉱山から帰還した時のために、開始時点でのユーザ情報を作成する
	/// </summary>
	public static Param.UserData GetUserDataBefore()
	{
		// Reads userData_[0], so the profile must already be loaded. The result is a new object,
		// so neither stored record is modified.
		Param.UserData data = userData_[ 0 ];
		Param.UserData data_before = userDataBefore_;

		Param.UserData data_before_final = new Param.UserData();
		// 変動しないので、userData から。
		data_before_final.id = data.id;
		data_before_final.auid = data.auid;
		data_before_final.name = data.name;
		data_before_final.friend_point_now = data.friend_point_now;
		data_before_final.free_corestone_now = data.free_corestone_now;
		data_before_final.pay_corestone_now = data.pay_corestone_now;
		data_before_final.cost_now = data.cost_now;
		data_before_final.tutorial_step = data.tutorial_step;
		data_before_final.corestone_max = data.corestone_max;
		data_before_final.bell_max = data.bell_max;
		data_before_final.battle_start = data.battle_start;
		
		// 戻るなら、userDataBefore_ を、戻らないなら userData_ から取る。
		if( data_before == null )
		{
			// With no snapshot, the run-dependent fields come from the current record, so the
			// result equals the current values.
			data_before_final.friend_max = data.friend_max;
			data_before_final.stamina_now = data.stamina_now;
			data_before_final.stamina_max = data.stamina_max;
			data_before_final.rank_now = data.rank_now;
			data_before_final.exp_now = data.exp_now;
			data_before_final.exp_next = data.exp_next;
			data_before_final.bell_now = data.bell_now;
			data_before_final.scrap_now = data.scrap_now;
		}
		else
		{
			// With a snapshot, the run-dependent fields come from it, giving the values from
			// before the run.
			data_before_final.friend_max = data_before.friend_max;
			data_before_final.stamina_now = data_before.stamina_now;
			data_before_final.stamina_max = data_before.stamina_max;
			data_before_final.rank_now = data_before.rank_now;
			data_before_final.exp_now = data_before.exp_now;
			data_before_final.exp_next = data_before.exp_next;
			data_before_final.bell_now = data_before.bell_now;
			data_before_final.scrap_now = data_before.scrap_now;
		}

		return data_before_final;
	}

	/// <summary>
	/// 鉱山攻略開始時点でのユーザ情報を作成する
	/// </summary>
	public static void CreateUserDataBeforeAtMine(int bellBefore, int scrapBefore)
	{
		// Only the eight run-dependent fields are filled; GetUserDataBefore takes every other
		// field from the current record.
		Param.UserData data = userData_[ 0 ];
		userDataBefore_ = new Param.UserData();
		userDataBefore_.friend_max = data.friend_max;
		userDataBefore_.stamina_now = data.stamina_now;
		userDataBefore_.stamina_max = data.stamina_max;
		userDataBefore_.rank_now = data.rank_now;
		userDataBefore_.exp_now = data.exp_now;
		userDataBefore_.exp_next = data.exp_next;
		userDataBefore_.bell_now = bellBefore; // ベルは、戦闘の受け取りより前のタイミングで割り込んでくる。
		userDataBefore_.scrap_now = scrapBefore; // スクラップは、戦闘の受け取りより前のタイミングで割り込んでくる。
	}

	/// <summary>
	/// ユーザのプロフィールデータ設定
	/// </summary>
	/// <param name="userData"></param>
	public static void SetUserData(Param.UserData[] userData)
	{
		// The reference is stored as given. Null is accepted and makes GetUserData return null.
		userData_ = userData;
	}

	/// <summary>
	/// 鉱山から帰還した時のために、開始時点でのユーザ情報を設定する
	/// </summary>
	/// <param name="userData"></param>
	public static void SetUserDataBefore(Param.UserData[] userData)
	{
		// Only the first element is kept as the snapshot.
		userDataBefore_ = userData[0];
	}

	/// <summary>
	/// プレイヤー名の編集で、エラーになった場合のエラーIDを登録しておく
	/// </summary>
	/// <param name="errID"></param>
	public static void SetUserRenameErrID(int errID)
	{
		userRenameErrId_ = errID;
	}

	/// <summary>
	/// プレイヤー名の編集で、エラーになった場合のエラーIDを取得する
	/// </summary>
	/// <returns></returns>
	public static int GetUserRenameErrID()
	{
		return userRenameErrId_;
	}

	/// <summary>
	/// プレゼント自動獲得キャンペーンコードで、エラーになった場合のエラーIDを登録しておく
	/// </summary>
	/// <param name="errID"></param>
	public static void SetUserCampaignSerialCodeErrID(int errID)
	{
		userCampaignSerialCodeErrId_ = errID;
	}

	/// <summary>
	/// プレゼント自動獲得キャンペーンコードで、エラーになった場合のエラーIDを取得する
	/// </summary>
	/// <returns></returns>
	public static int GetUserCampaignSerialCodeErrID()
	{
		return userCampaignSerialCodeErrId_;
	}


	/// <summary>
	/// [引き継ぎ中断型] パスワードを記憶しておく
	/// </summary>
	/// <param name="pass"></param>
	public static void SetUserInheritPassword(string pass)
	{
		userInheritPass_ = pass;
	}

	/// <summary>
	/// [引き継ぎ中断型] パスワードを取得する
	/// </summary>
	/// <returns></returns>
	public static string GetUserInheritPassword()
	{
		return userInheritPass_;
	}

	/// <summary>
	/// [引き継ぎ中断型] コードを記憶しておく
	/// </summary>
	/// <param name="code"></param>
	public static void SetUserInheritCode(string code)
	{
		userInheritCode_ = code;
	}

	/// <summary>
	/// [引き継ぎ中断型] コードを取得する
	/// </summary>
	/// <returns></returns>
	public static string GetUserInheritCode()
	{
		return userInheritCode_;
	}

	/// <summary>
	/// [引き継ぎ中断型] ユーザ引き継ぎ実行で、エラーになった場合のエラーIDを登録しておく
	/// </summary>
	/// <param name="errID"></param>
	public static void SetUserExecInheritErrId(int errID)
	{
		userInheritExecErrId_ = errID;
	}

	/// <summary>
	/// [引き継ぎ中断型] ユーザ引き継ぎ実行で、エラーになった場合のエラーIDを取得する
	/// </summary>
	/// <returns></returns>
	public static int GetUserExecInheritErrId()
	{
		return userInheritExecErrId_;
	}

	/// <summary>
	/// チュートリアルが再生済みか否かを取得
	/// </summary>
	/// <returns></returns>
	public static bool CheckTutorialPlayed(int id)
	{
		//チュートリアルをスキップ再生済みかを確認する。スキップか再生済みならtrue
		Param_m_tutorial data = MasterData.getTutorialData(id);
		// A tutorial id missing from master data counts as already played.
		if(data==null)
			return true;
		// Every bit of bit_flag must be set in tutorial_step. With bit_flag 6, step 7 gives 6 and
		// is played, while step 5 gives 4 and is not.
		if(( data.bit_flag & userData_[ 0 ].tutorial_step ) == data.bit_flag)
			return true;
		else
			return false;
	}

	// 通信 **************************************************************

	/// <summary>
	/// ユーザのプロフィールデータ取得
	/// </summary>
	/// <returns></returns>
	public static IEnumerator GetServer_UserData(bool bLoadingIcon = false, bool isAtBattle = false)
	{
		// The loading icon is used only when bLoadingIcon is set. In battle, the retry can end
		// once AtBattle_NoError accepts the failure.
		WWWManager wwwMng = WWWManager.Instance;

		int errCode = 0;
		bool roop = false;
		do{

		if(bLoadingIcon){
			partManager_.showLoadingIcon( true );
		}

		wwwMng.initRequest();
		wwwMng.sendRequest( URL.USER_DATA );
		while ( !wwwMng.isDone() ) {
			yield return null;
		}

			errCode = wwwMng.getError();
			if( errCode < 0 )
			{
				if(bLoadingIcon)
				partManager_.showLoadingIcon( false );
				Debug.Log( "menu [GetServer_UserDataMng] www err" );
				// The loop waits for the error window before deciding whether to repeat the
				// request.
				yield return CommErrorWindow.Instance.errorCheck( errCode );
				roop = true;
				if( isAtBattle ){
					roop = !CommErrorWindow.Instance.AtBattle_NoError( wwwMng.getError() );
				}
			}else{
				roop = false;
			}
		}while( roop );

		if(bLoadingIcon){
		partManager_.showLoadingIcon( false );
		}
		// Runs once the loop exits. The stamina call below reads userData_[0], so it relies on the
		// response containing a user_data entry.
		JsonParamBase.parce_basic( out userData_ , wwwMng.getResponseBody() , "user_data" );
		Debug.Log(wwwMng.getResponseBody());
		Debug.Log(StaminaManager.Instance);
		// Sends current stamina, maximum, seconds to the next recovery, and the recovery interval
		// from settings.
		StaminaManager.Instance.SetStaminaParameter(userData_[0].stamina_now, userData_[0].stamina_max,userData_[0].next_recovery_sec,SettingData.getInt("stamina_recovery_interval_sec"));
	}

	/// <summary>
	/// 花丸、ベルの所持数が上限を超えるかをチェックする。上限を超える場合は true 
	/// </summary>
	/// <returns></returns>
	public static bool checkCoreStoneMaxOver( int num )
	{
		// Free and paid stones are summed. Reaching the cap exactly is allowed: 90 + 5 + 5 = 100
		// against a cap of 100 gives false.
		return userData_[ 0 ].free_corestone_now + userData_[ 0 ].pay_corestone_now + num > userData_[ 0 ].corestone_max ;
	}
	public static bool checkBellMaxOver( int num )
	{
		int limit_bell = SettingData.getInt( "limit_bell" );
		// -1 なら上限なしとする。
		if( limit_bell < 0 ) limit_bell = 999999999;
		
		// True only when the sum is strictly above the limit. For example, 100 bells plus 50
		// against a limit of 120 gives true.
		return userData_[ 0 ].bell_now + num > limit_bell ;
	}
	public static bool checkFriendPointMaxOver( int num )
	{
		int limit_friend_point = SettingData.getInt( "limit_friend_point" );
		// -1 なら上限なしとする。
		if( limit_friend_point < 0 ) limit_friend_point = 9999;
		
		// A negative setting makes the cap 9999, not the larger cap used for bells and scrap.
		return userData_[ 0 ].friend_point_now + num > limit_friend_point ;
	}
	public static bool checkScrapMaxOver( int num )
	{
		int limit_scrap = SettingData.getInt( "limit_scrap" );
		// -1 なら上限なしとする。
		if( limit_scrap < 0 ) limit_scrap = 999999999;
		
		// Same rule as bells: a negative setting becomes the large cap, and only a strictly
		// greater total counts as over.
		return userData_[ 0 ].scrap_now + num > limit_scrap;
	}

}
