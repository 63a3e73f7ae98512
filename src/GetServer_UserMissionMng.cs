/*
 * Stores the player's mission progress and the ids of recently cleared missions in static fields
 * shared by all callers. GetServer_UserMIssion fetches progress with a poll-and-retry loop: it
 * waits each frame, shows the error window on a negative code, and retries unless a battle
 * caller's error is accepted, then parses mission_data. GetClearMission matches each stored
 * mission with its master record to pick out the cleared ones.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class GetServer_UserMissionMng : MonoBehaviour {

	// ユーザのミッション配列 
	private static Param.MissionData[] userMissions_;

	// 最近クリアしたミッションID配列
	private static Param.ReceiveMissionIds[] mostRecentClearMissionIds_;
	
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
	/// ユーザのミッション配列アクセサ
	/// </summary>
	/// <returns>ユーザのミッションへの配列</returns>
	public static Param.MissionData[] GetUserMission(){
		return userMissions_;
	}
	
	/// <summary>
	/// ユーザのミッション配列をセットする
	/// </summary>
	public static void SetUserMission( Param.MissionData [] userMission ){
		userMissions_ = userMission;
	}
	
	/// <summary>
	/// 最近クリアしたミッションID配列 設定
	/// </summary>
	public static void SetMostRecentClearMissionIds( Param.ReceiveMissionIds[] receiveClearMissionIds ){
		// A null argument keeps the previous ids instead of clearing them.
		if( receiveClearMissionIds == null ){
			return;
		}
		mostRecentClearMissionIds_ = receiveClearMissionIds;
	}

	/// <summary>
	/// 最近クリアしたミッションID配列 取得
	/// </summary>
	/// <returns>The receive mission identifiers.</returns>
	public static Param.ReceiveMissionIds[] GetMostRecentClearMissionIds(){
		return mostRecentClearMissionIds_;
	}

	/// <summary>
	/// クリア済みミッションを取得
	/// </summary>
	public static Param.MissionData[] GetClearMission(){

		// 初期化されていない場合はNULLを返す
		if( userMissions_ == null ){
			// Null, rather than an empty array, means missions were never loaded; loaded missions
			// with none cleared give an empty array.
			return null;
		}

		// 返却用の一時配列
		System.Collections.Generic.List<Param.MissionData> clearMissions = new System.Collections.Generic.List<Param.MissionData>();
		foreach( Param.MissionData indivMission in userMissions_ ){

			// マスターミッションを取得
			Param_m_mission masterMission = MasterData.getMissionFromId( indivMission.m_mission_id );
			
			// クリア済みかつクエスト一回クリア型以外ならOKにする
			if( indivMission.is_clear == 1 && masterMission != null && masterMission.mission_type != (int)CommonDefine.Mission_Define.Mission_Type_Quest_Clear ){
				clearMissions.Add( indivMission );
			}
		}
		
		return clearMissions.ToArray();
	}

	/// <summary>
	/// ゲットサーバMission一覧
	/// </summary>
	public static IEnumerator GetServer_UserMIssion( bool isatBattle=false ){
		
		//Singletonクラスの作成。
		WWWManager wwwMng = WWWManager.Instance;
		int errCode = 0;
		
		// 通信のリトライ処理 
		bool roop = false;
		// Each pass shows the loading icon, sends a fresh request and waits frame by frame. The
		// icon is hidden again before any error window opens.
		do{
			
			// 通信用ローディングアイコン
			partManager_.showLoadingIcon(true, true);
			
			//リクエストの作成
			wwwMng.initRequest();
			
			//送信先のURLの設定、送信。
			wwwMng.sendRequest( URL.GET_MISSION_PROGRESS );
			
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
				
				Debug.Log( "[GetServer_UserMissionMng] www err" );
				Debug.Log("Err Code = ["+System.Enum.GetName(typeof(CommonDefine.Error_Code),wwwMng.getError())+"]" );
				
				// 汎用エラーウィンドウの呼び出し
				yield return CommErrorWindow.Instance.errorCheck(errCode);
				
				//無条件でリトライ
				roop = true;
				
				// 戦闘画面のチェック
				if( isatBattle ){
					// In battle, the loop ends when AtBattle_NoError accepts the code, and the
					// parse below still runs on that response.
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
		JsonParamBase.parce_basic( out userMissions_, wwwMng.getResponseBody(), "mission_data" );
		
		Debug.Log(wwwMng.getResponseBody());
	}
	
}
