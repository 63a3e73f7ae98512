/*
 * Fetches the list of closed UI function ids and answers whether an id, or one of its decimal
 * parents, is in that list. GetServer_FunctionStatus retries until the request succeeds or returns
 * E_Review_Ios, then parses invalid_ui_ids into static state that isClosedFunction reads. Before
 * then, isClosedFunction returns false for every id.
 */
using UnityEngine;
using System.Collections;

public class GetServer_FunctionStatusMng : MonoBehaviour {

	/// <summary>
	/// Found by the PartManager tag on first use and cached, so an object with that tag must exist
	/// before a fetch runs.
	/// </summary>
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
	/// <summary>
	/// Starts true, so iOSReview reports true before the first fetch begins; the fetch clears it
	/// and sets it again only for E_Review_Ios.
	/// </summary>
	static bool isiOSReview_ = true;

	static Param.InvalidUiIds[] invailedUiIds = null;

	//iOS審査中かどうか
	public static bool iOSReview()
	{
		return isiOSReview_;
	}
	
	public static bool isClosedFunction(int func_id)
	{
		if(invailedUiIds == null || func_id <= 0)
		{
			return false;
		}

		if(System.Array.Exists(invailedUiIds,(a)=>a.id == func_id))
		{
			return true;
		}

		//10の累乗を使って親をトレースする
		for(int i=10;i <= 10000;i*=10)
		{
			// Each step zeroes one more trailing digit, so 1234 is checked against 1230, 1200,
			// 1000 and 0; steps that change nothing, like 10 and 100 for 1200, are skipped.
			if(func_id % i != 0)
			{
				int parent_func_id = (func_id / i) * i;
				if(System.Array.Exists(invailedUiIds,(a)=>a.id == parent_func_id))
				{
					return true;
				}
			}
		}

		return false;
	}

	//=========================================================================================

	public static IEnumerator GetServer_FunctionStatus () {
		WWWManager wwwMng = WWWManager.Instance;
		
		int errCode = 0;
		isiOSReview_ = false;
		do
		{
			partManager_.showLoadingIcon(true, true);
			wwwMng.initRequest();
			wwwMng.sendRequest(URL.GET_FUNCTION_STATUS);
			while(!wwwMng.isDone()){
				yield return null;
			}
			
			errCode = wwwMng.getError();
			if(errCode == (int)CommonDefine.Error_Code.E_Review_Ios){
				isiOSReview_ = true;
			}
			// Other negative codes show the error window and repeat the request; E_Review_Ios
			// falls through to parsing.
			if(errCode < 0 && errCode != (int)CommonDefine.Error_Code.E_Review_Ios)
			{
				partManager_.showLoadingIcon(false, true);
				Debug.Log("[GetServer_HelperMng] www err");
				Debug.Log("Err Code = [" + System.Enum.GetName(typeof(CommonDefine.Error_Code), errCode) + "]");
				yield return CommErrorWindow.Instance.errorCheck(wwwMng.getError());
			}
		}while(errCode < 0 && errCode != (int)CommonDefine.Error_Code.E_Review_Ios);
		
		partManager_.showLoadingIcon(false, true);
		JsonParamBase.parce_basic<Param.InvalidUiIds> (out invailedUiIds, wwwMng.getResponseBody(), "invalid_ui_ids");
		Debug.Log(wwwMng.getResponseBody());
	}
}
