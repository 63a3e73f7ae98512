/*
 * Fetches ranking event info and turns the outcome into an eJoin state for enableJoin. Two polling
 * checks compare colosseum event times from master data with server times: one reports an event
 * start passed since the last ranking fetch, the other an open event's end passed since its own
 * last report. lastServerTime_ and lastGetTime_ hold the earlier times those checks compare
 * against.
 */
using UnityEngine;
using System.Collections;

//****************************************************************************
// ランキング情報サーバー通信クラス
//****************************************************************************
public class GetServer_RankingInfoMng : MonoBehaviour
{

	//ランキング情報
	static Param.EvRankingInfo[] rankingInfo_;

	static PartManager partManager_
	{
		get{
			if(mPartManager_ == null){
				mPartManager_ =  GameObject.FindGameObjectWithTag("PartManager").GetComponent<PartManager>();
			}
			return mPartManager_;
		}
	}
	static PartManager mPartManager_ = null;

	//ランキングイベントで使う通信制御用
	//参加可能時間内（時間丁度）か？
	//eJoin[0:時間外 1:入力不可 2:入力可能]
	public enum eJoin
	{
		Disabled_period = 0,	//時間外
		Disabled_achieve = 1,	//conditionが未達
		Enabled = 2,			//入力可能
		Max,
	}
	static eJoin _enableJoin = eJoin.Disabled_period;
	public static eJoin enableJoin
	{
		get
		{
			return _enableJoin;
		}
	}
	
	static int lastServerTime_;
	static int lastGetTime_;

	//ランキング情報取得
	public static Param.EvRankingInfo GetRankingInfo()
	{
		if(rankingInfo_ == null || rankingInfo_.Length == 0)
		{
			return null;
		}
		return rankingInfo_[0];
	}

	//ランキング情報取得(isatBattleはstage中のコロ正処理なら通信失敗でもダイアログを出さないようにしたい)
	public static IEnumerator GetServer_RankingInfo(bool isatBattle=false)
	{
		// Reset first so the early exits, for missing user data or tutorial 7 not played, leave
		// joining disabled; they keep the old rankingInfo_ and lastServerTime_.
		_enableJoin = eJoin.Disabled_period;

		Param.UserData userData = GetServer_UserDataMng.GetUserData();
		if(userData == null)
		{
			yield break;
		}

		if(GetServer_UserDataMng.CheckTutorialPlayed(7) == false)
		{
			yield break;
		}



		WWWManager wwwMng = WWWManager.Instance;
		
		int errCode = 0;
		bool roop = false;

		do
		{
			_enableJoin = eJoin.Enabled;
			partManager_.showLoadingIcon(true, true);
			wwwMng.initRequest();
			wwwMng.sendRequest(URL.GET_RANKING_INFO);
			
			
			while(!wwwMng.isDone()){
				yield return null;
			}
			
			errCode = wwwMng.getError();
			// This code ends the loop without the error window, and rankingInfo_ is cleared below.
			if(errCode == (int)CommonDefine.Error_Code.E_Cannot_Join_Ranking_By_Period){
				//エラーになるが入力時間外なのでランキングのコインはリセットされてるはず。エラーを返して一旦制御処理を飛ばす。
				_enableJoin = eJoin.Disabled_period;
				break;
			}
			
			if(errCode < 0)
			{
				_enableJoin = eJoin.Disabled_period;
				
				
				partManager_.showLoadingIcon(false, true);
				Debug.Log("[GetServer_RankingInfoMng] www err");
				yield return CommErrorWindow.Instance.errorCheck(errCode);
				roop = true;
				// In battle the loop stops when AtBattle_NoError accepts the code; otherwise the
				// request repeats after the error window.
				if(isatBattle)
				{
					roop = !CommErrorWindow.Instance.AtBattle_NoError(wwwMng.getError());
				}
			}
			else
			{
				roop = false;
			}
		}while(roop);
		
		partManager_.showLoadingIcon(false, true);

		if(_enableJoin == eJoin.Enabled){
			//パースする
			JsonParamBase.parce_basic<Param.EvRankingInfo>(out rankingInfo_, wwwMng.getResponseBody(), "ev_ranking_info");
			// An empty result clears the data and disables joining; a group id of zero or less
			// gives Disabled_achieve.
			if(rankingInfo_ == null || rankingInfo_.Length <= 0){
				rankingInfo_ = null;
				_enableJoin = eJoin.Disabled_period;
			}
			else if(rankingInfo_[0].m_colosseum_ev_group_id <= 0){
				_enableJoin = eJoin.Disabled_achieve;
			}
		}
		else
		{
			rankingInfo_ = null;
		}
		//	server_unixtimeを保存する
		lastServerTime_ = wwwMng.getNowTime();
	}

	public static bool GetServer_RankingInfoFlag()
	{
		//	開催中のやつが取れてたら（コインが選べたら）無視
		//	falseに戻る
		if(rankingInfo_ != null && rankingInfo_[0] != null && rankingInfo_[0].m_colosseum_ev_id > 0)
		{
			Param_m_colosseum_ev ev = MasterData.getColosseumEvDataFromId(rankingInfo_[0].m_colosseum_ev_id);
			if(ev != null)
			{
				if(MasterData.isColossumEvPeriodOfOpen(ev.id) == true)
				{
				return false;
				}
			}
		}


		//	マスタデータとサーバー時刻の大小比較（[BCC入力時間外～BDD]と[ECC入力時間外～EDD]のところだけ見れればいいのでそこを取ってくる）

		Param_m_colosseum_ev[] events = MasterData.getColosseumEvDataAll();
		if(events == null || events.Length == 0)
		{
			return false;
		}

		System.DateTime nowTime = Utility.unixTimeToDateTime_Japan(lastServerTime_);

		System.DateTime nowServer = Utility.unixTimeToDateTime_Japan(WWWManager.Instance.getNowTime());
		foreach(Param_m_colosseum_ev logo in events){

			System.DateTime tag;
			
			
			tag = new System.DateTime();
			Debug.Log(logo.event_start_stamp);
			if(System.DateTime.TryParse(logo.event_start_stamp,out tag) == false)
			{
				//変換不可
				continue;
			}


			// True when an event start lies strictly between the last ranking fetch and now, e.g.
			// fetched at 10:00, start 10:30, now 11:00.
			if((nowTime < tag) && (tag < nowServer))
			{
				return true;
			}


		}
		return false;
	}


	public static bool GetServer_RankingHoldPeriodOutFlag()
	{

		int changeTime = WWWManager.Instance.getNowTime();
		//	マスタデータとサーバー時刻の大小比較（[BCC入力時間外～BDD]と[ECC入力時間外～EDD]のところだけ見れればいいのでそこを取ってくる）
		Param_m_colosseum_ev[] events = MasterData.getColosseumEvDataAll();
		if(events == null || events.Length == 0)
		{
			return false;
		}
		
		foreach(Param_m_colosseum_ev ev in events){
			
			if(MasterData.isColossumEvPeriodOfOpen(ev.id))
			{

				System.DateTime nowTime = Utility.unixTimeToDateTime_Japan(lastGetTime_);
				System.DateTime nowServer = Utility.unixTimeToDateTime_Japan(changeTime);



				System.DateTime tag;

				tag = new System.DateTime();
				bool parsed = System.DateTime.TryParse(ev.event_end_stamp,out tag);
				// An unparsable end stamp stops the whole scan with false instead of moving to the
				// next event.
				if(parsed == false)
				{
					//変換不可
					return false;
				}

				// Each end is reported once: after a true result lastGetTime_ moves to now, so
				// that end no longer lies after it. lastGetTime_ starts at 0, so the first call
				// counts any passed end of an open event.
				if(nowTime < tag)
				{
					if(tag < nowServer)
					{
						//time over
						lastGetTime_ = changeTime;
						return true;
					}
				}
				
			}
		}

		return false;
	}

}
