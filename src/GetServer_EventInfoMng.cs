using UnityEngine;
using System.Collections;

public class GetServer_EventInfoMng : MonoBehaviour
{
	private static PartManager mPartManager_ = null;
	private static PartManager partManager_ {
		get{ 
			if (mPartManager_ == null) {
				mPartManager_ = GameObject.FindGameObjectWithTag("PartManager").GetComponent<PartManager>();
			}
			return mPartManager_;
		}
	}

	private static Param.HomeInfoData	eventInfoData_;

	public static Param.HomeInfoData GetEventInfoData()
	{
		return eventInfoData_;
	}

	/**
	 * 新ホームをSETする用 (^ö^)
	 * */
	public static void SetEventInfoData(Param.HomeInfoData eventInfo){
		if(eventInfo != null){
			eventInfoData_ = eventInfo;
		}
	}

	public static IEnumerator GetServer_EventInfo(bool isAtBattle = false)
	{
		WWWManager wwwMng = WWWManager.Instance;
		int errCode = 0;

		bool roop = false;
		// Retries like the helper list: always before a battle, and during a battle only until
		// AtBattle_NoError says to stop.
		do {
			partManager_.showLoadingIcon(true, true);
			wwwMng.initRequest();
			wwwMng.sendRequest(URL.GET_EVENT_INFO);
			while(wwwMng.isDone () == false){
				yield return null;
			}
			errCode = wwwMng.getError();
			if(errCode < 0){
				partManager_.showLoadingIcon(false, true);
				Debug.Log("[GetServer_EventInfoMng] www err");
				Debug.Log ("Err Code = [" + System.Enum.GetName(typeof(CommonDefine.Error_Code), wwwMng.getError()) + "]");
				yield return CommErrorWindow.Instance.errorCheck(errCode);
				//バトル開始前なら再通信。バトル開始後ならここを抜けてNullのままにしておく
				roop = true;
				if(isAtBattle){
					roop = !CommErrorWindow.Instance.AtBattle_NoError(wwwMng.getError());
				}
			}else{
				//通信エラーなしならここを抜ける
				roop = false;
			}
		}while(roop);  
		partManager_.showLoadingIcon(false, true);

		Param.HomeInfoData[] eventInfo;
		JsonParamBase.parce_basic(out eventInfo, wwwMng.getResponseBody(), "home_info_data");
		// Only the first entry is kept; if the loop left on an error, eventInfo may be null and
		// this line throws.
		eventInfoData_ = eventInfo[0];
		
		// Counts add up over calls and are saved at once, so each successful fetch raises the
		// unread friend counts.
		LocalSaveData.Instance.no_checked_friend_num_ += eventInfoData_.under_menu_data[0].friend_menu_num;
		LocalSaveData.Instance.no_checked_approval_friend_num += eventInfoData_.under_menu_data[0].friend_menu_request_num;
		LocalSaveData.Instance.save();
		
		Debug.Log(wwwMng.getResponseBody());
	}
	
	//-----------------------------------------
	//	イベント期間中か
	//-----------------------------------------
	public static bool isinEvent(Param.EventData edata)
	{
		int now = WWWManager.Instance.getNowTime();
		// Both ends are inclusive and use server time, e.g. start 100 and end 200 mean now 200 is
		// still in the event.
		if(edata.event_start <= now && now <= edata.event_end){
			return true;
		}else{
			return false;
		}
	}
}
