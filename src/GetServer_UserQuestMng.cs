/*
 * Stores the player's quest list in a static array and records the server time of the last fetch.
 * GetServer_UserQuest_falg compares that time with event start and end times. The fetch coroutine
 * follows the same poll-and-retry loop, parses user_quest, and then stamps _last_time.
 */
using UnityEngine;
using System.Collections;

public class GetServer_UserQuestMng : MonoBehaviour {

	// ユーザのクエスト配列 
	private static Param.UserQuest[] userQuests_;

	// パーツマネージャ取得
	private static PartManager mPartManager_ = null;
	private static PartManager partManager_{
		get{ // ゲッター
			if( mPartManager_ == null ){ // タグから取得する
				mPartManager_ = GameObject.FindGameObjectWithTag("PartManager").GetComponent<PartManager>();
			}
			return mPartManager_;
		}
	}

	/// <summary>
	/// ユーザのクエスト配列アクセサ
	/// </summary>
	/// <returns>ユーザのクエストへの配列</returns>
	public static Param.UserQuest[] GetUserQuest(){
		return userQuests_;
	}
	
	/// <summary>
	/// ユーザのクエスト配列をセットする
	/// </summary>
	public static void SetUserQuest( Param.UserQuest [] userQuest ){

		// Nullは弾く
		if( userQuest != null ){
			// A null argument is ignored, so an earlier list survives.
			userQuests_ = userQuest;
		}
	}

	/// <summary>
	/// ユーザのクエスト取得
	/// </summary>
	public static Param.UserQuest GetUserQuestFromAreaId( int area_id ){
		// Returns the first quest whose area matches, or null if none does.
		return System.Array.Find (userQuests_, quest => quest.area_id == area_id );
	}

	/// <summary>
	/// クエスト情報をゲットする
	/// </summary>
	public static IEnumerator GetServer_UserQuest( bool isAtBattle=false ){

		//Singletonクラスの作成。
		WWWManager wwwMng = WWWManager.Instance;
		int errCode = 0;

		// 通信のリトライ処理
		bool roop = false;
		do{

			// 通信用ローディングアイコン
			partManager_.showLoadingIcon(true, true);

			//リクエストの作成
			wwwMng.initRequest();
			
			//送信先のURLの設定、送信。
			wwwMng.sendRequest( URL.GET_USER_QUEST );

			//通信が完了するまで待機。
			while( !wwwMng.isDone()){
				
				yield return null;
			}

			// 通信エラーのハンドリング
			errCode = wwwMng.getError();

			// エラー時の処理
			if( errCode < 0 ){
				
				//通信用ローディングアイコン
				partManager_.showLoadingIcon(false, true);
				
				Debug.Log( "[GetServer_UserQuestMng] www err" );
				Debug.Log("Err Code = ["+System.Enum.GetName(typeof(CommonDefine.Error_Code),wwwMng.getError())+"]" );

				// 汎用エラーウィンドウの呼び出し
				yield return CommErrorWindow.Instance.errorCheck(errCode);
				
				//無条件でリトライ
				roop = true;
				
				// 戦闘画面のチェック
				if( isAtBattle ){
					// In battle, the retry stops once AtBattle_NoError accepts the code.
					roop = !CommErrorWindow.Instance.AtBattle_NoError( wwwMng.getError() );
				}
			}
			else{
				roop = false;
			}

		} while( roop );
		
		// 通信用ローディングアイコン
		partManager_.showLoadingIcon(false, true);
		
		// 取得したデータをパース
		JsonParamBase.parce_basic( out userQuests_, wwwMng.getResponseBody(), "user_quest" );


		// The time is stamped after parsing with the manager's current time, so later event checks
		// measure from this fetch.
		_last_time = wwwMng.getNowTime();


		Debug.Log(wwwMng.getResponseBody());
	}
	


	// 最後に最新情報が取得された時間
	public static int _last_time;

	// クエスト情報を取得した後の処理の一つ
	public static bool GetServer_UserQuest_falg()
	{
		Param.HomeInfoData home_info= GetServer_EventInfoMng.GetEventInfoData();

		if( home_info == null) 
		{
			// Missing event info or missing event data both count as true.
			return true;
		}

		Param.EventData[] eventDatas= home_info.event_data;

		if(eventDatas == null)
		{	
			return true;
		}

		int currTime = WWWManager.Instance.getNowTime();

		// Returns true if any event started or ended strictly between the last fetch and now. With
		// _last_time at 100, now at 200 and an event starting at 150, the result is true; a start
		// of exactly 100 or 200 does not count.
		if (System.Array.Exists (eventDatas, a => ( _last_time < a.event_start && a.event_start < currTime ) 
		                         || ( _last_time < a.event_end && a.event_end < currTime ) )) {

			return true;
		}

		return false;
	}
}
