/*
 * Fetches user base data, retrying until the server returns a non-negative code, and keeps the
 * parsed user_base array in a static field. GetUserBase returns its first element, so it needs a
 * finished fetch or a SetUserBase call, which replaces the whole array and ignores null.
 */
using UnityEngine;
using System.Collections;

public class GetServer_UserBaseMng : MonoBehaviour {
	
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
	
	static Param.UserBase[] userBase_;
	
	//	ユーザー基本情報取得
	public static Param.UserBase GetUserBase()
	{
		return userBase_[ 0 ];
	}
	
	public static void SetUserBase( Param.UserBase[] userBase )
	{
		if( userBase != null ){
			userBase_ =  userBase;
		}
	}
	
	public static IEnumerator GetServer_UserBase () {
		
		WWWManager wwwMng = WWWManager.Instance;
		
		int errCode = 0;
		
		do
		{
			partManager_.showLoadingIcon(true, true);
			wwwMng.initRequest();
			wwwMng.sendRequest( URL.GET_USER_BASE );					
			while(!wwwMng.isDone()){
				yield return null;
			}
			
			errCode = wwwMng.getError();
			if(errCode < 0)
			{
				partManager_.showLoadingIcon(false, true);
				Debug.Log("[GetServer_UserbaseMng] www err");
				Debug.Log("Err Code = [" + System.Enum.GetName(typeof(CommonDefine.Error_Code), wwwMng.getError()) + "]");
				// The error window is awaited before the next attempt, so failed requests are not
				// repeated back to back.
				yield return CommErrorWindow.Instance.errorCheck(errCode);
			}
		}while(errCode < 0);

		partManager_.showLoadingIcon(false, true);
		JsonParamBase.parce_basic<Param.UserBase>(out userBase_, wwwMng.getResponseBody(), "user_base");
		Debug.Log(wwwMng.getResponseBody());
	}
}
