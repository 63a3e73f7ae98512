/*
 * Fetches the exchange event info from the server, repeating until success, and keeps the parsed
 * array in a static field; callers read only its first entry. The date getters format that entry's
 * open and close Unix timestamps as month/day text without zero padding. They return null until
 * data is loaded or when the array is empty.
 */
using UnityEngine;
using System.Collections;

// *****************************************************************
// ユーザが、交換できるアイテムの一覧取得クラス
// *****************************************************************
public class GetServer_UserExchangeItemMng : MonoBehaviour 
{
	// 変数定義 **********************************************************
	private static Param.ExchangeInfo[] userExchangeItemInfo_ = null;
	
	private static PartManager mPartManager_ = null;
	private static PartManager partManager_    // パーツマネージャ取得用プロパティ
	{
		get {
			if( mPartManager_ == null ) mPartManager_ = GameObject.FindGameObjectWithTag( "PartManager" ).GetComponent<PartManager>();
			return mPartManager_;
		}
	}
	
	
	// 関数定義 **********************************************************
	/// <summary>
	/// ユーザデータの取得 
	/// </summary>
	/// <returns></returns>
	public static Param.ExchangeInfo GetUserItemExchange()
	{
		// Null before the fetch and when the server returned no entries.
		if( userExchangeItemInfo_ == null || userExchangeItemInfo_.Length == 0 )
		{
			return null;
		}
		return userExchangeItemInfo_[ 0 ];
	}
	
	// 通信 **************************************************************
	
	/// <summary>
	/// 交換アイテム情報を取得
	/// </summary>
	/// <returns></returns>
	public static IEnumerator GetServer_UserExchangeItem( )
	{
		WWWManager wwwMng = WWWManager.Instance;
		int errCode = 0;
		do{
		// The icon is shown again on every attempt, and the loop has no battle exit.
		partManager_.showLoadingIcon( true );
		wwwMng.initRequest();
		wwwMng.sendRequest( URL.GET_USER_EXCHANGE_DATA );
		while ( !wwwMng.isDone() ) {
			yield return null;
		}
		
			errCode = wwwMng.getError();
			if( errCode < 0 )
			{
				partManager_.showLoadingIcon( false );
				Debug.Log( "[GetServer_UserExchangeItemMng] www err" );
				// Logs the enum member name matching the error code.
				Debug.Log( "Err Code = ["+System.Enum.GetName(typeof(CommonDefine.Error_Code) , wwwMng.getError()) +"]");
				yield return CommErrorWindow.Instance.errorCheck( errCode );
			}
		}while( errCode < 0);
		partManager_.showLoadingIcon( false );
		
		// Parsed only after a successful response.
		JsonParamBase.parce_basic(out userExchangeItemInfo_, wwwMng.getResponseBody(), "exchange_info");
		Debug.Log( wwwMng.getResponseBody() );
		yield break;
	}
	
	/// <summary>
	/// 交換アイテムの交換期間開始（日時を「2/23」表記に変換して戻している。「02」ではなく「2」）
	/// </summary>
	/// <returns></returns>
	public static string GetItemExchangeStartTimeStampConvert_MM_DD()
	{
		if( userExchangeItemInfo_ == null || userExchangeItemInfo_.Length == 0 )
		{
			return null;
		}
		return ConvertTimeStamp_MM_DD_string( userExchangeItemInfo_[ 0 ].open_stamp );
	}
	
	/// <summary>
	/// 交換アイテムの交換期間終了（日時を「2/23」表記に変換して戻している。「02」ではなく「2」）
	/// </summary>
	/// <returns></returns>
	public static string GetItemExchangeEndTimeStampConvert_MM_DD()
	{
		if( userExchangeItemInfo_ == null || userExchangeItemInfo_.Length == 0 )
		{
			return null;
		}
		return ConvertTimeStamp_MM_DD_string( userExchangeItemInfo_[ 0 ].close_stamp );
	}
	
	/// <summary>
	/// UNIXタイムを日時に変換する（日時を「2/23」表記に変換して戻している。「02」ではなく「2」）
	/// </summary>
	/// <param name="unixTime"></param>
	/// <returns></returns>
	private static string ConvertTimeStamp_MM_DD_string( int unixTime )
	{
		// The conversion is done in Japan time by Utility. Month and Day are integers, so ToString
		// gives no leading zero.
		System.DateTime convTime = Utility.unixTimeToDateTime_Japan( unixTime );
		
		return convTime.Month.ToString() + "/" + convTime.Day.ToString();
	}
}
