/*
 * Keeps the player's mail list in one static array shared by all callers and derives counts and
 * filtered views from it. The array is filled either by SetUserMail or by the GetServer_UserMail
 * coroutine. That coroutine checks the request once per frame and repeats it until the error code
 * is no longer negative, then parses the body under the key user_mail.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class GetServer_UserMailMng : MonoBehaviour {

	// ユーザのメール配列
	private static Param.UserMail[] userMails_;


	// パーツマネージャ取得
	private static PartManager mPartManager_ = null;
	private static PartManager partManager_{
		get{ // ゲッター
			if( mPartManager_ == null ){ // タグから取得する
				mPartManager_ = GameObject.FindGameObjectWithTag("PartManager").GetComponent<PartManager>();
			}
			return mPartManager_;
		}
	}

	/// <summary>
	/// ユーザのメール配列アクセサ
	/// </summary>
	/// <returns>ユーザのメールへの配列</returns>
	public static Param.UserMail[] GetUserMail(){
		return userMails_;
	}

	/// <summary>
	/// UserMail Identifierから取得
	/// </summary>
	/// <returns>存在しなければnull</returns>
	/// <param name="id">識別子</param>
	public static Param.UserMail GetUserMailFromId( int id ){
		// Returns null when no mail has this id. Array.Find throws ArgumentNullException if the
		// array has not been set yet.
		return System.Array.Find (userMails_, data => data.id == id );
	}
	/// <summary>
	/// ユーザのメール配列をセットする
	/// </summary>
	public static void SetUserMail( Param.UserMail [] userMail ){
		userMails_ = userMail;
	}

	/// <summary>
	/// getting new mail num
	/// </summary>
	/// <returns>new mail num</returns>
	public static int GetNewMailNum(){
		
		if ( userMails_ == null || userMails_.Length == 0 ) {
			return 0;		
		}

		int new_mail_num = 0;
		for ( int i=0; i < userMails_.Length; ++i ) {	
			// A mail counts as new when it is either unread or not yet received; all other
			// statuses are ignored.
			if ( userMails_[i].mail_status == (int)CommonDefine.Mail_Status.Mail_Status_No_Read 
			    || userMails_[i].mail_status == (int)CommonDefine.Mail_Status.Mail_Status_No_Recieve 	) {
				new_mail_num++;
			}
		}
		return new_mail_num;
	}

	/// <summary>
	/// ユーザ送付メールのうち報酬メールのみを取得
	/// </summary>
	/// <returns>The user present mail.</returns>
	public static Param.UserMail[] GetUserPresentMail(){
		
		// メールが無い場合はNULLを返す
		if ( userMails_ == null || userMails_.Length == 0 ) {
			// Null means there is no mail at all, while an empty array means there is mail but
			// none of it has the present type.
			return null;		
		}
		

		System.Collections.Generic.List<Param.UserMail> presentMails = new System.Collections.Generic.List<Param.UserMail>();
		foreach( Param.UserMail mailParam in userMails_ ){
			if( mailParam.mail_type == (int)CommonDefine.Mail_Type.Mail_Type_Present ){
				presentMails.Add( mailParam );
			}
		}
		
		return presentMails.ToArray();
	}
	/// <summary>
	/// サーバからユーザのメールを取得
	/// </summary>
	public static IEnumerator GetServer_UserMail(){
		
		//Singletonクラスの作成。
		WWWManager wwwMng = WWWManager.Instance;
		int errCode = 0;
		
		// 通信のリトライ処理
		do{
			
			// 通信用ローディングアイコン
			partManager_.showLoadingIcon(true, true);
			
			//リクエストの作成
			wwwMng.initRequest();
			
			//送信先のURLの設定、送信。
			wwwMng.sendRequest( URL.GET_MAIL_LIST );
			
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

				Debug.Log( "[GetServer_UserMailMng] www err" );
				Debug.Log("Err Code = ["+System.Enum.GetName(typeof(CommonDefine.Error_Code),wwwMng.getError())+"]" );
				
				// 汎用エラーウィンドウの呼び出し
				yield return CommErrorWindow.Instance.errorCheck(errCode);
			}
			
		} while( errCode < 0 );
		
		// 通信用ローディングアイコン
		partManager_.showLoadingIcon(false, true);
		
		// 取得したデータをパース
		JsonParamBase.parce_basic( out userMails_, wwwMng.getResponseBody(), "user_mail" );
		
		Debug.Log(wwwMng.getResponseBody());
	}

}
