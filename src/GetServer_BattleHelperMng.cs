/*
 * Fetches the battle helper list from the server and caches it in a static array that
 * GetBattleHelperList returns. A failed request shows the error window and the request is sent
 * again. After the loop the "helper_list" field of the response body is parsed.
 */
using UnityEngine;
using System.Collections;

public class GetServer_BattleHelperMng : MonoBehaviour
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

	private static Param.HelperList[]	helperList_;

	public static Param.HelperList[] GetBattleHelperList()
	{
		return helperList_;
	}

	public static IEnumerator GetServer_BattleHelperList(bool isAtBattle = false)
	{
		WWWManager wwwMng = WWWManager.Instance;
		
		bool roop = false;
		do {
			partManager_.showLoadingIcon(true, true);
			wwwMng.initRequest();
			wwwMng.sendRequest(URL.BATTLE_HELPER_LIST);
			while(wwwMng.isDone () == false){
				yield return null;
			}

			if(wwwMng.getError() < 0){
				partManager_.showLoadingIcon(false, true);
				yield return CommErrorWindow.Instance.errorCheckBattleStart(wwwMng.getError());
				//バトル開始前なら再通信。バトル開始後ならここを抜けてNullのままにしておく
				roop = true;
				if(isAtBattle){
					// In battle, the request is retried only while AtBattle_NoError returns false
					// for the error code; outside battle every negative code retries.
					roop = !CommErrorWindow.Instance.AtBattle_NoError(wwwMng.getError());
				}
			}else{
				//通信エラーなしならここを抜ける
				roop = false;
			}
		}while(roop);
		partManager_.showLoadingIcon(false, true);

		JsonParamBase.parce_basic(out helperList_, wwwMng.getResponseBody(), "helper_list");

		Debug.Log(wwwMng.getResponseBody());
	}
}
