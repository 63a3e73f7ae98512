/*
 * Fetches helper data into a static array whose first element GetHelperData returns and
 * SetHelperData overwrites. Both need a finished GetServer_HelperDataInfo run, since only parsing
 * creates the array.
 */
using UnityEngine;
using System.Collections;

public class GetServer_HelperMng : MonoBehaviour {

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
	
	static Param.HelperData[] helperData_;
	
	//	ヘルパー情報取得
	public static Param.HelperData GetHelperData()
	{
		return helperData_[ 0 ];
	}

	public static void SetHelperData( Param.HelperData helperData )
	{
		if( helperData != null ){
			helperData_[ 0 ] = helperData;
		}
	}

	public static IEnumerator GetServer_HelperDataInfo () {

		WWWManager wwwMng = WWWManager.Instance;

		int errCode = 0;

		do
		{
			partManager_.showLoadingIcon(true, true);
			wwwMng.initRequest();
			wwwMng.sendRequest(URL.GET_HELPER_INFO);
			while(!wwwMng.isDone()){
				yield return null;
			}
		
			errCode = wwwMng.getError();
			// On a negative code the error window is shown and the coroutine ends without parsing,
			// so the do-while never repeats and earlier helper data stays.
			if(errCode < 0)
			{
				partManager_.showLoadingIcon(false, true);
				Debug.Log("[GetServer_HelperMng] www err");
				Debug.Log("Err Code = [" + System.Enum.GetName(typeof(CommonDefine.Error_Code), wwwMng.getError()) + "]");
				yield return CommErrorWindow.Instance.errorCheck(errCode);
				yield break;
			}
		}while(errCode < 0);

		partManager_.showLoadingIcon(false, true);

		
		JsonParamBase.parce_basic<Param.HelperData> (out helperData_, wwwMng.getResponseBody(), "helper_data");				//	パースする
		Debug.Log(wwwMng.getResponseBody());						//	ここでJSONの中身がわかる
	}
}
