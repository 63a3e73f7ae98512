/*
 * Requests matching info for one Colosseum_Define type and keeps the parsed array for
 * GetMatchingInfo. The request runs once, with no loading icon, error window or retry.
 */
using UnityEngine;
using System.Collections;

//****************************************************************************
// マッチング情報サーバー通信クラス
//****************************************************************************
public class GetServer_MatchingInfoMng : MonoBehaviour
{
	//	マッチング情報配列
	static Param.MatchingInfo[] matchingInfo_;

	//取得
	public static Param.MatchingInfo GetMatchingInfo()
	{
		if(matchingInfo_ == null) {
			return null;
		}

		return matchingInfo_[0];
	}
	
	public static IEnumerator GetServer_MatchingInfo(CommonDefine.Colosseum_Define matching_type)
	{
		WWWManager wwwMng = WWWManager.Instance;
		
		wwwMng.initRequest();
		// The enum is posted as its integer value in text, so a member with value 2 is sent as
		// "2".
		wwwMng.addPostParameter("matching_type", ((int)matching_type).ToString());
		
		wwwMng.sendRequest(URL.GET_MATCHING_INFO);
		while(!wwwMng.isDone()){
			yield return null;
		}
		
		if(wwwMng.getError() < 0)
		{
			Debug.Log("[GetServer_MatchingInfo] www err");
			Debug.Log("Err Code = [" + ((CommonDefine.Error_Code)wwwMng.getError()).ToString() + "]");
			// Clearing makes GetMatchingInfo return null after a failed request rather than older
			// data.
			matchingInfo_ = null;
			yield break;
		}
		
		JsonParamBase.parce_basic<Param.MatchingInfo> (out matchingInfo_, wwwMng.getResponseBody(), "matching_info");
	}
}
