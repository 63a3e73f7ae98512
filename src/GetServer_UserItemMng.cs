/*
 * Holds the player's item and evolution-item arrays in static fields that every caller shares, and
 * answers lookups over the evolution items. GetServer_UserItem is a coroutine that sends the item
 * request, waits one frame at a time until it is done, retries on error, and then parses both
 * arrays out of the same response body. The lookup and limit-check methods read whatever was
 * stored last by that coroutine or by the Set methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GetServer_UserItemMng : MonoBehaviour {

	// ユーザのアイテム配列 
	private static Param.UserItem[] itemData_;
	private static Param.UEvolutionItem[] itemEvoData_;

	// パーツマネージャ取得
	private static PartManager mPartManager_ = null;
	/// <summary>
	/// Finds the object tagged PartManager on first use and caches its component, so later calls
	/// skip the scene search.
	/// </summary>
	private static PartManager partManager_{
		get{ // ゲッター
			if( mPartManager_ == null ){ // タグから取得する
				mPartManager_ = GameObject.FindGameObjectWithTag("PartManager").GetComponent<PartManager>();
			}
			return mPartManager_;
		}
	}

	/// <summary>
	/// ユーザのアイテム配列アクセサ
	/// </summary>
	/// <returns>ユーザのアイテムへの配列</returns>
	public static Param.UserItem[] GetUserItem(){
		return itemData_;
	}

	/// <summary>
	/// ユーザの進化アイテム配列アクセサ
	/// </summary>
	/// <returns>ユーザのアイテムへの配列</returns>
	public static Param.UEvolutionItem[] GetUserEvoItem(){
		return itemEvoData_;
	}

	/// <summary>
	/// ユーザのアイテム配列をセットする
	/// </summary>
	public static void SetUserItem( Param.UserItem [] userItem){
		itemData_ = userItem;
	}
	
	/// <summary>
	/// ユーザの進化アイテム配列をセットする
	/// </summary>
	public static void SetUserEvoItem( Param.UEvolutionItem [] userEvoItem){
		itemEvoData_ = userEvoItem;
	}

	/// <summary>
	/// 所持アイテムの進化素材をレアリティ限定する
	/// </summary>
	public static Param.UEvolutionItem[] GetUserItemEvolution( Param_m_evolution_rarity[] m_evo_rarity ){

		// レアリティ限定したユーザ所持進化アイテム
		List<Param.UEvolutionItem> rarityEvoItem = new List<Param.UEvolutionItem>();

		Debug.Log( m_evo_rarity.Length );
		Debug.Log( itemEvoData_.Length );

		// ユーザ所持分
		for ( int i = 0; i < itemEvoData_.Length; ++i ){

			// レアリティ分
			for ( int j = 0; j < m_evo_rarity.Length ; ++j ){

				// 条件類：素材がある所はすべてリストに追加
				if( itemEvoData_[i].id == m_evo_rarity[j].m_evolution_stone_id ){
					// An owned item is added once for every rarity entry that names its id, so two
					// entries with the same stone id add it twice. The result keeps the order of
					// the owned array.
					rarityEvoItem.Add( itemEvoData_[i] );
				}
			}
		}

		return rarityEvoItem.ToArray();
	}

	/// <summary>
	/// ユーザの特定進化アイテムを取得する
	/// </summary>
	/// <param name="id">Identifier</param>
	public static Param.UEvolutionItem GetUserItemEvolutionFromId( int id ){
		
		// The array is null until data has been set or fetched; in that case the lookup reports no
		// match instead of failing.
		if( itemEvoData_ == null ){
			return null;
		}
		
		for( int i=0; i<itemEvoData_.Length; ++i ){
			if( itemEvoData_[i].id == id ){
				return itemEvoData_[i];
			}
		}
		
		return null;
	}

	/// <summary>
	/// 所持アイテム一覧をサーバから取得
	/// </summary>
	public static IEnumerator GetServer_UserItem( bool isatBattle=false ){
		
		//Singletonクラスの作成。
		WWWManager wwwMng = WWWManager.Instance;
		int errCode = 0;
		
		// 通信のリトライ処理 
		bool roop = false;
		// Each attempt shows the loading icon, resets the request and checks isDone once per
		// frame. A negative error code counts as a failure.
		do{
			
			// 通信用ローディングアイコン
			partManager_.showLoadingIcon(true, true);
			
			//リクエストの作成
			wwwMng.initRequest();
			
			//送信先のURLの設定、送信。
			wwwMng.sendRequest( URL.GET_USER_ITEM );
			
			//通信が完了するまで待機。
			while( !wwwMng.isDone()){
				
				yield return null;
			}

			// 通信エラーのハンドリング
			errCode = wwwMng.getError();

			// エラー時の処理
			if( errCode < 0 ){
				
				//通信用ローディングアイコン
				partManager_.showLoadingIcon(false, true);
				
				Debug.Log( "[GetServer_UserItemMng] www err" );
				
				// 汎用エラーウィンドウの呼び出し
				yield return CommErrorWindow.Instance.errorCheck(errCode);
				
				//無条件でリトライ
				roop = true;
				
				// 戦闘画面のチェック
				if( isatBattle ){
					// Outside battle, every failure retries once the error window has finished. In
					// battle, the loop stops as soon as AtBattle_NoError accepts the code, and
					// execution falls through to the parsing below.
					roop = !CommErrorWindow.Instance.AtBattle_NoError( wwwMng.getError() );
				}
			}
			else{
				roop = false;
			}
			
		} while( roop );

		// 通信用ローディングアイコン
		partManager_.showLoadingIcon(false, true);
		
		// 取得したデータをパース
		JsonParamBase.parce_basic( out itemData_, wwwMng.getResponseBody(), "user_item" );
		JsonParamBase.parce_basic( out itemEvoData_, wwwMng.getResponseBody(), "u_evolution_item" );
		
		Debug.Log(wwwMng.getResponseBody());
	}

	/// <summary>
	/// 進化石の所持数限度チェック
	/// </summary>
	/// <returns><c>true</c>, if item max over was checked, <c>false</c> otherwise.</returns>
	/// <param name="evoItemID">Evo item I.</param>
	/// <param name="num">Number.</param>
	public static bool checkEvoItemMaxOver( int evoItemID, int num ){
		
		int maxNum = SettingData.getInt( "limit_evolution_stone_max" );
		// 設定値が負なら、指定の固定値を採用する
		if( maxNum < 0 ){
			// A negative setting is replaced by a fixed cap of 999.
			maxNum = 999;
		}
		
		// 指定進化素材IDからUser情報をキク
		Param.UEvolutionItem evoItem = GetUserItemEvolutionFromId( evoItemID );
		int haveNum = ( evoItem != null ) ? evoItem.num : 0;
		// Returns true when the new total would exceed the cap, and an item not owned counts as 0.
		// With a cap of 999 and 990 owned, adding 10 gives 999 < 1000, which is true; adding 9
		// gives false.
		return ( maxNum < haveNum + num );
	}
}
