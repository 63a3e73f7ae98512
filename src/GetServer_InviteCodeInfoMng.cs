/*
 * Holds invite code info and the result of sending an invite code in static fields.
 * GetServer_InviteInfo waits on WWWManager, shows the error window and loops while the error code
 * is negative, then parses invite_info and keeps its first element. The setters replace either
 * value and ignore null.
 */
using UnityEngine;
using System.Collections;

public class GetServer_InviteCodeInfoMng : MonoBehaviour {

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
	
	static Param.InviteInfo inviteInfoData_;
	static Param.PostInviteResult invitePostResult_;
	
	//　招待コード情報
	public static Param.InviteInfo GetInviteInfoData()
	{
		return inviteInfoData_;
	}

	//招待コード送信結果取得
	public static Param.PostInviteResult GetPostInviteResult()
	{
		return invitePostResult_;
	}

	//　招待コード情報
	public static void SetInviteInfoData( Param.InviteInfo inviteInfo )
	{
		if( inviteInfo != null ){
			inviteInfoData_ = inviteInfo;
		}
	}

	//招待コード送信結果設定
	public static void SetPostInviteResult( Param.PostInviteResult[] ret )
	{
		if( ret != null ) {
			invitePostResult_ = ret[ 0 ];
		}
	}

	//招待コード情報受け取り
	public static IEnumerator GetServer_InviteInfo () {

		WWWManager wwwMng = WWWManager.Instance;
		
		int errCode = 0;

		do
		{

			partManager_.showLoadingIcon(true, true);
			wwwMng.initRequest();
			while(!wwwMng.isDone()){

				yield return null;
			}
		
			errCode = wwwMng.getError();
			if(errCode < 0)
			{
				partManager_.showLoadingIcon(false, true);
				Debug.Log("[GetServer_InviteCodeInfoMng] www err");
				Debug.Log("Err Code = [" + System.Enum.GetName(typeof(CommonDefine.Error_Code), wwwMng.getError()) + "]");
				yield return CommErrorWindow.Instance.errorCheck(errCode);
			}


		}while(errCode < 0);

		partManager_.showLoadingIcon(false, true);


		
		Param.InviteInfo[] inviteInfo;
		JsonParamBase.parce_basic<Param.InviteInfo> (out inviteInfo, wwwMng.getResponseBody(), "invite_info");				//	パースする
		// Index 0 is read without a length check, so the response must hold at least one
		// invite_info entry.
		inviteInfoData_ = inviteInfo[0];
		Debug.Log(wwwMng.getResponseBody());						//	ここでJSONの中身がわかる
	}
}
