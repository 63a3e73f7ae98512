/*
 * Caches the friend list, the pending-request list and the last searched user in static fields.
 * Two coroutines fetch the friend and request lists, repeating until success or, in battle, until
 * the error check accepts the failure, and parse each into its field. Setters let other code
 * replace the cached values, and IsFriend searches the cached friend list by auid.
 */
using UnityEngine;
using System.Collections;

// *****************************************************************
// ユーザのフレンドリスト取得＆設定クラス
// *****************************************************************
public class GetServer_UserFriendMng : MonoBehaviour
{
	// 変数定義 **********************************************************

	private static Param.FriendData[] userFriend_ = null;			// ユーザのフレンド情報
	private static Param.FriendData[] userFriendApproval_ = null;	// ユーザのフレンド申請中情報
	private static Param.FriendData userLastSearchFriend_ = null;	// ユーザの最後にID検索したユーザのフレンド情報

	private static PartManager mPartManager_ = null;
	private static PartManager partManager_								// パーツマネージャ取得プロパティ
	{
		get
		{
			if( mPartManager_ == null ) mPartManager_ = GameObject.FindGameObjectWithTag( "PartManager" ).GetComponent<PartManager>();
			return mPartManager_;
		}
	}

	// 関数定義 **********************************************************
	/// <summary>
	/// ユーザのフレンド情報を取得
	/// </summary>
	/// <returns></returns>
	public static Param.FriendData[] GetUserFriend()
	{
		return userFriend_;
	}

	/// <summary>
	/// ユーザのフレンド申請中情報を取得
	/// </summary>
	/// <returns></returns>
	public static Param.FriendData[] GetUserFriendApproval()
	{
		return userFriendApproval_;
	}

	/// <summary>
	/// ユーザの最後にID検索したユーザのフレンド情報を取得
	/// </summary>
	/// <returns></returns>
	public static Param.FriendData GetUserLastSearchFriend()
	{
		return userLastSearchFriend_;
	}

	/// <summary>
	/// ユーザのフレンド情報を設定
	/// </summary>
	/// <param name="userFriend"></param>
	public static void SetUserFriend(Param.FriendData[] userFriend)
	{
		// A null argument keeps the previous list.
		if( userFriend == null ) return;

		userFriend_ = userFriend;
	}

	/// <summary>
	/// ユーザのフレンド申請中情報を設定
	/// </summary>
	/// <param name="userFriendApproval"></param>
	public static void SetUserFriendApproval(Param.FriendData[] userFriendApproval)
	{
		// As with the friend list, null is ignored rather than clearing the stored value.
		if( userFriendApproval == null ) return;

		userFriendApproval_ = userFriendApproval;
	}

	/// <summary>
	/// ユーザの最後にID検索したユーザのフレンド情報を設定
	/// </summary>
	/// <param name="userLastSerachFriend"></param>
	public static void SetUserLastSearchFriend(Param.FriendData userLastSerachFriend)
	{
		// Unlike the list setters, null is stored, which clears the last search result.
		userLastSearchFriend_ = userLastSerachFriend;
	}

	/// <summary>
	/// 指定auidのユーザがフレンドか否かを取得
	/// </summary>
	/// <param name="auid"></param>
	public static bool IsFriend(int auid)
	{
		// False before the friend list is loaded.
		if (userFriend_ == null)
		{
			return false;
		}

		// Any entry whose friend_user_auid matches counts as a friend.
		Param.FriendData data = System.Array.Find( userFriend_, (Param.FriendData data2) => data2.friend_user_auid == auid );
		return data != null;
	}

	// 通信 **************************************************************

	/// <summary>
	/// ユーザの友達情報取得
	/// </summary>
	/// <returns></returns>
	public static IEnumerator GetServer_UserFriendList( bool isAtBattle = false )
	{
		// サーバに送信
		WWWManager wwwMng = WWWManager.Instance;
		bool roop = false;
		do
		{
			// The icon is shown on every attempt and hidden before the error window appears.
			partManager_.showLoadingIcon( true );
		wwwMng.initRequest();
		wwwMng.sendRequest( URL.GET_USER_FRIEND_LIST );
		while ( !wwwMng.isDone() ) {
			yield return 0;
		}
		
		if ( wwwMng.getError() < 0 ) {
				partManager_.showLoadingIcon( false );
			yield return CommErrorWindow.Instance.errorCheck( wwwMng.getError() );
				roop = true;
				if( isAtBattle ){
					// In battle, a failure that AtBattle_NoError accepts ends the loop instead of
					// retrying.
					roop = !CommErrorWindow.Instance.AtBattle_NoError( wwwMng.getError() );
				}
		} else {
				roop = false;
			}
		}while( roop );
		partManager_.showLoadingIcon( false );
		// Runs after the loop ends and replaces the cached friend list with the parsed friend_data
		// section.
		JsonParamBase.parce_basic<Param.FriendData>( out userFriend_, wwwMng.getResponseBody(), "friend_data" );
		
		Debug.Log( wwwMng.getResponseBody() );
	}

	/// <summary>
	/// ユーザの申請待ち友達情報取得
	/// </summary>
	/// <returns></returns>
	public static IEnumerator GetServer_UserFriendApprovalList( bool isAtBattle = false )
	{
		// サーバに送信
		WWWManager wwwMng = WWWManager.Instance;
		bool roop = false;
		do
		{
		// Same retry pattern as the friend list, but no loading icon is shown.
		wwwMng.initRequest();
		wwwMng.sendRequest( URL.GET_USER_FRIEND_WAIT_LIST );
		while ( !wwwMng.isDone() ) {
			yield return 0;
		}
		
		if ( wwwMng.getError() < 0 ) {
			yield return CommErrorWindow.Instance.errorCheck( wwwMng.getError() );
				roop = true;
				if( isAtBattle ){
					roop = !CommErrorWindow.Instance.AtBattle_NoError( wwwMng.getError() );
				}
			} else {
				roop = false;
			}
		}while( roop );
		// This endpoint's list also arrives under the key "friend_data", but it is stored as the
		// pending-request list.
		JsonParamBase.parce_basic<Param.FriendData>( out userFriendApproval_, wwwMng.getResponseBody(), "friend_data" );
		
		Debug.Log( wwwMng.getResponseBody() );
	}
}
