/*
 * Wraps the Noah SDK singleton in one persistent Unity object that connects, commits the action,
 * sets a user GUID and shows banner, reward, review and offer views. Each request clears a shared
 * success flag and resets a static try counter. The JSON callbacks then parse a result code and
 * either retry, up to four tries in all, or record success. Coroutines poll these flags each frame
 * to wait for an outcome. On pause the SDK is suspended; on resume it reconnects, then restores
 * the GUID and possibly the reward view.
 */
using UnityEngine;
using System;
using System.Collections;
using NoahUnity;

/// <summary>
/// The On... methods each take a JSON string whose numeric result field is mapped to a ResultState,
/// and that state alone decides the retry or flag change.
/// </summary>
public class NoahHandler : MonoBehaviour, NoahHandlerInterface
{
	//当クラス側で持つ情報
	//アプリ名
	public static string app_name = string.Empty;
	//アフィリエイトキー
	public static string consumer_key = NoahExcuteKey.ConsumerKey;
	/// <summary>
	/// Like consumer_key, these are assigned from NoahExcuteKey when the class initializes; every
	/// Connect and Commit call reads these public statics.
	/// </summary>
	public static string secret_key = NoahExcuteKey.SecretKey;
	public static string action_id = NoahExcuteKey.ActionId;

	//Noahが有効であればTRUE
	private static bool isNoahEnable_ = false;
	public static bool IsNoahEnable { get { return isNoahEnable_; } }

	//Noahの最終結果
	private Noah.ResultState lastNoahResultState_ = Noah.ResultState.ERR_StartProcess;
	/// <summary>
	/// Starts as ERR_StartProcess and is overwritten by every callback whose payload decodes.
	/// </summary>
	public Noah.ResultState LastNoahResultState { get { return lastNoahResultState_; } }

	//Noahへ送信する最大試行回数
	private static readonly int SEND_TRY_COUNT = 4;

	//現在の送信試行回数カウンタ
	private static int sendTryingCount_ = 0;

	//Noahによる通信の成功をコールバックで返したフラグ
	private bool isResultSuccessReturned_;
	public bool IsResultSuccessReturned { get { return isResultSuccessReturned_; } }

	//Noahのconnectとcommitが終わるまでFALSE。終了したらTRUE。
	private bool isResumeConnectAndCommitEnded_ = true;
	/// <summary>
	/// Starts true, so the resume coroutines only block after a pause has cleared it.
	/// </summary>
	public bool IsResumeConnectAndCommitEnded { get { return isResumeConnectAndCommitEnded_; } }

	//Noahにデバッグモードを設定するフラグ、毎フレームGetterを呼ばなくてよいよう対策。
	private static bool noahDebug = true;
	public static bool NoahDebug { 
		get{ return noahDebug; }
		set{ 
			noahDebug = value;
			// The setter also forwards the value to the SDK, so Noah.Instance must be usable
			// whenever it is assigned.
			Noah.Instance.SetDebugMode(noahDebug); 
		}
	}

	//Noahのシングルトン
	private static NoahHandler noahHandlerInstance_ = null;
	/// <summary>
	/// Null until the first handler's Awake runs.
	/// </summary>
	public static NoahHandler Instance { get { return noahHandlerInstance_; } }

	//NoahのGUID
	private string noahGUID_ = string.Empty;
	public string NoahGUID { get { return noahGUID_; } }

	//Noahの表示Offset
	private Vector2 noahShowViewPosition_ = Vector2.zero;

	//Noahのバナーサイズ
	private Noah.BannerSize noahBannerSize_ = Noah.BannerSize.SIZE_NONE;

	//インスタンスが生成されたとき
	private void Awake() {
		// If an object named Noah already exists and is not this one, this copy destroys itself
		// before registering, so duplicates created by reloading a scene never replace the
		// instance.
		GameObject noahObj = GameObject.Find ("Noah");
		if (noahObj != null && noahObj != this.gameObject) {
			Destroy (this.gameObject);
			return;
		} else if (Instance == null) {
			// Only the first handler registers; a later one that passes the check leaves the
			// instance unchanged.
			noahHandlerInstance_ = this;
		}

		//シーンが切り替わってもGameObjectが消えないように
		DontDestroyOnLoad (transform.gameObject);

	}

	//フレーム処理の前の手筈
	private void Start(){

		bool isDebug = true;
		isDebug = false;

		//Noahクラスにデバッグ有効状態を設定
		NoahDebug = isDebug;

		// Writes the SDK version, identifiers and screen size to the log; the secret is shown as
		// asterisks unless it is empty.
		NoahDebugLog ("Noah Version = " + (Noah.Instance.GetVersion ()));
		NoahDebugLog ("APP_ID = " + (consumer_key));
		NoahDebugLog ("SECRET_KEY = " + (string.IsNullOrEmpty(secret_key) ? string.Empty : "****"));
		NoahDebugLog ("ACTION_ID = " + (action_id));
		NoahDebugLog ("Device Res -> W:" + Screen.width + " H:" + Screen.height);
		NoahDebugLog ("Noah Debug Mode -> " + (isDebug.ToString ()));
	}

	//アプリケーションがポーズ・再開したとき
	private void OnApplicationPause(bool flag){
		// On pause the banner is closed and the SDK suspended, and the flag is cleared so the
		// resume coroutines will wait on the next resume.
		if(flag){
			//close()を呼んでバナーを消しておくのが理想。
			Noah.Instance.CloseBanner();
			Noah.Instance.Suspend();
			isResumeConnectAndCommitEnded_ = false;
			// Stopping by name works because both coroutines are started by name string below.
			StopCoroutine("ResumeDrawRewardViewRoutine");
			StopCoroutine("ResumeSetGUID");
			NoahDebugLog ("Noah Pause -> Suspend:");
		}else{
			// On resume the SDK reconnects with the action id. The resume flag turns true again
			// only in OnCommit, on success or after the last retry, or in OnConnect when its
			// server-error retries run out.
			Noah.Instance.Resume();
			isResultSuccessReturned_ = false;
			ResetSendCount();
			Noah.Instance.Connect(consumer_key, secret_key, action_id);

			StartCoroutine("ResumeDrawRewardViewRoutine");
			StartCoroutine("ResumeSetGUID");

			NoahDebugLog ("Noah Pause -> Resume:");
		}
	}
	
	//アプリケーションが再開された時に、リワードのメッセージだけ表示中だった場合は再表示したいため時間を空けて描いておこう。
	private IEnumerator ResumeDrawRewardViewRoutine(){

		//PartManagerを取得する。見つからなければぬける
		GameObject partManager = GameObject.FindWithTag("PartManager");
		// Gives up silently when there is no object tagged PartManager or it lacks that component.
		if( partManager == null ){
			yield break;	
		}
		
		//PartManager取得。無ければぬける
		PartManager pm = partManager.GetComponent<PartManager>();
		if( pm == null ){
			yield break;	
		}

		//connectとcommitが終わるまでwait
		while(!IsResumeConnectAndCommitEnded){
			// Polls once per frame.
			yield return null;
		}

		// Redraws the reward view at the origin only when the title or menu part is current.
		if( pm.currentPart == PartManager.ePart.Title || pm.currentPart == PartManager.ePart.Menu){
			NoahShowRewardView(0,0, Noah.RewardEffect.ANIMATION_DEFAULT);
		}
	}

	//アプリケーションが再開された時に、GUIDを再設定する。
	private IEnumerator ResumeSetGUID(){

		//connectとcommitが終わるまでwait
		while(!IsResumeConnectAndCommitEnded){
			yield return null;
		}

		// Prefers the auid from the server user data and falls back to the locally saved auid only
		// when the user data is null; if neither gives a non-empty string, no GUID is sent.
		string auid = string.Empty;

		//auidを取得
		Param.UserData userData = GetServer_UserDataMng.GetUserData ();
		
		if( userData != null ){ 
			auid = userData.auid.ToString ();
		}else{
			LocalSaveData appSaveData = LocalSaveData.Instance;
			if( appSaveData != null && string.IsNullOrEmpty(appSaveData.auid_) == false ){
				auid = appSaveData.auid_;
			}
		}

		if( string.IsNullOrEmpty (auid) == false){
			NoahSetGUID(auid);
		}
	}

	//GameObjectが消される前の手筈
	private void OnDestroy(){
		// Copies destroyed in Awake never registered, so only the registered handler suspends and
		// closes the SDK.
		if (noahHandlerInstance_ != this) {
			return;
		}
		Noah.Instance.Suspend ();
		Noah.Instance.Close ();
	}

	//ネットワーク通信の完了もしくは、残り試行回数が0になったか監視するフラグ。
	public bool NoahIsTransmissionEnd(){
		// The wait ends on success or when the try counter equals SEND_TRY_COUNT; for example,
		// four failed connects take the count from 1 to 4 and end it.
		return ( isResultSuccessReturned_ || IsTriedSendMaxCount());
	}
	/// <summary>
	/// Yields every frame for as long as neither condition holds; a caller runs it with yield
	/// return StartCoroutine so it can wait.
	/// </summary>
	public IEnumerator WaitNoahTransmissionResult(){
		
		while (NoahIsTransmissionEnd () == false) {
			yield return null;
		}
		NoahDebugLog("Func::NoahTransmission -> End");
		
	}

	/// <summary>
	/// Called when [commit]
	/// onCommit(result,广告id,auid,获取点数);
	/// auidは空文字が返ってくる
	/// 特に意味をなしていないので非対応とした。
    /// </summary>
    public void OnCommit(String arg) {
		// A payload that does not decode to a JSON object is ignored, leaving all flags and
		// counters untouched.
		Hashtable o = NewJSON.JsonDecode(arg) as Hashtable;
		if(o == null)return;

		// action_id from the payload is what any retry resends.
		string result = o["result"].ToString();
		string tActionId = o["action_id"].ToString();

		lastNoahResultState_ = Noah.ConvertResultState(int.Parse(result));

		switch(LastNoahResultState){
		//Wifiもしくは電波が無い状態を通知
		case Noah.ResultState.ERR_StartProcess:
			// With no signal the commit is retried as on a server error below.
		//API通信自体には成功している場合でも、サーバー側でエラーを返している場合はリトライを行います。
		case Noah.ResultState.ERR_APIErrorBase:
			// The count rises on each failure and the commit is resent while it is below 4. On the
			// fourth failure the count reaches 4, retries stop and the resume flag is set so the
			// waiting coroutines can continue.
			AddSendCount();

			if( IsTrySend() ){
				Noah.Instance.Commit(tActionId);
			}else{
				//リワードコミットの送信ができなくなったら今後GET出来ないので、捨ててしまう
				isResumeConnectAndCommitEnded_ = true;
			}
			
			isResultSuccessReturned_ = false;
			break;
			
		//処理成功
		case Noah.ResultState.SUCCESS_Finish:
			// Both success states reset the counter and release every waiter.
			ResetSendCount();
			isResumeConnectAndCommitEnded_ = true;
			isResultSuccessReturned_ = true;
			break;

		//送信成功
		case Noah.ResultState.SUCCESS_Sended:
			ResetSendCount();
			isResumeConnectAndCommitEnded_ = true;
			isResultSuccessReturned_ = true;
			break;
		}

		NoahDebugLog ("OnCommit:ResultState -> "+LastNoahResultState.ToString());
    }

	/// <summary>
	/// connect + commit
	/// </summary>
	public IEnumerator NoahConnectAndCommit(){
		// Connects, waits for success or exhausted retries, then commits only if OnConnect marked
		// Noah enabled, and waits again.
		NoahDebugLog("Func::NoahConnectAndCommit -> Start");
		
		//connect
		NoahConnect();
		
		yield return StartCoroutine(WaitNoahTransmissionResult());
		
		if(IsNoahEnable == true){
			//リトライするのでフラグはfalseの方が良い。
			isResultSuccessReturned_ = false;
			ResetSendCount();
			// The counter is reset so the commit gets its own four tries, separate from the
			// connect.
			Noah.Instance.Commit(action_id);

			yield return StartCoroutine(WaitNoahTransmissionResult());
		}

		NoahDebugLog("Func::NoahConnectAndCommit -> End");
	}

	/// <summary>
	/// connect
	/// </summary>
	public void NoahConnect() {
		//リトライするのでフラグはfalseの方が良い。
		isResultSuccessReturned_ = false;
		ResetSendCount();
		// Uses the two-argument Connect, unlike the resume path, which also passes the action id.
		Noah.Instance.Connect(consumer_key, secret_key);
	}

	/// <summary>
	/// Called when [connect]
    /// 参照：http://noah-dev.wiki.fc2.com/wiki/Unity4%20SDK%20API
    /// onConnect(result,更新有無)
    /// 更新有無 = 0：YES / 1：NO
    /// </summary>
    public void OnConnect(String arg) {

		Hashtable o = NewJSON.JsonDecode(arg) as Hashtable;
		if(o == null)return;

		string result = o["result"].ToString();
		
		lastNoahResultState_ = Noah.ConvertResultState(int.Parse(result));

		switch(LastNoahResultState){
		//Wifiもしくは電波が無い状態を通知
		case Noah.ResultState.ERR_StartProcess:
			// With no signal it reconnects until the count reaches 4, then disables Noah but,
			// unlike the server-error branch, leaves the resume flag as it is.
			AddSendCount();
			if( IsTrySend() ){
				Noah.Instance.Connect(consumer_key, secret_key);
			}else{
				isNoahEnable_ = false;
			}

			isResultSuccessReturned_ = false;
			break;

		//API通信自体には成功している場合でも、サーバー側でエラーを返している場合はリトライを行います。
		case Noah.ResultState.ERR_APIErrorBase:
			AddSendCount();
			if( IsTrySend() ){
				Noah.Instance.Connect(consumer_key, secret_key);
			}else{
				isNoahEnable_ = false;
				//リワードコミットの送信ができなくなったら今後GET出来ないので、捨ててしまう
				isResumeConnectAndCommitEnded_ = true;
			}
			
			isResultSuccessReturned_ = false;
			break;

		//送信成功
		case Noah.ResultState.SUCCESS_Finish:
			// This is the only place Noah becomes enabled, and every Enable... check and
			// NoahSetGUID depend on it.
			ResetSendCount();
			isResultSuccessReturned_ = true;
			isNoahEnable_ = true;
			break;
		}

		NoahDebugLog ("OnConnect:ResultState -> "+LastNoahResultState.ToString());
    }

	///<summary>
	/// set GUID
	///</summary>
	public void NoahSetGUID(string guid){

		//有効じゃなかったら抜ける
		if(IsNoahEnable == false || string.IsNullOrEmpty(guid)){
			// Skipped while Noah is disabled or the GUID is empty, so no GUID is stored in that
			// case.
			return;
		}

		//リトライするのでフラグはfalseの方が良い。
		isResultSuccessReturned_ = false;
		ResetSendCount();
		// Stored before sending so that OnGUID retries and NoahEnableOpenOfferList can reuse it.
		noahGUID_ = guid;
		Noah.Instance.SetGUID(NoahGUID);
	}

	/// <summary>
	/// Called when [get GUID]
    /// 参照：http://noah-dev.wiki.fc2.com/wiki/Unity4%20SDK%20API
    /// 正常時：onGetGUID(result,获取的IP地址)
    /// 异常时：onGetGUID(result)
    /// </summary>
    public void OnGUID(string arg) {
		
		Hashtable o = NewJSON.JsonDecode(arg) as Hashtable;
		if(o == null)return;
		
		string result = o["result"].ToString();
		
		lastNoahResultState_ = Noah.ConvertResultState(int.Parse(result));
		
		switch(LastNoahResultState){
		//Wifiもしくは電波が無い状態を通知
		case Noah.ResultState.ERR_StartProcess:
			// With no signal a fresh connect starts, which resets the counter and the success
			// flag; the GUID itself is not resent here.
			NoahConnect();
			break;
			
		//API通信自体には成功している場合でも、サーバー側でエラーを返している場合はリトライを行います。
		case Noah.ResultState.ERR_APIErrorBase:
			// A server error resends the stored GUID while the count stays below 4; the success
			// flag is left unchanged in this branch.
			AddSendCount();
			if( IsTrySend() ){
				Noah.Instance.SetGUID(NoahGUID);
			}
			break;
			
		//送信成功
		case Noah.ResultState.SUCCESS_Finish:
			ResetSendCount();
			isResultSuccessReturned_ = true;
			break;
		}

		NoahDebugLog ("OnGUID:GUID -> "+NoahGUID.ToString()+" ResultState -> "+LastNoahResultState.ToString());
		
    }

	/// <summary>
	/// バナーが有効ならTrue
	/// </summary>
	public bool NoahEnableShowBannerView(){
		return IsNoahEnable && Noah.Instance.GetBannerFlag() ;
	}

	/// <summary>
	/// ShowBannerView
    /// 参照：http://noah-dev.wiki.fc2.com/wiki/Unity4%20SDK%20API
    /// 引数1 = 表示位置(X):ピクセル値
    /// 引数2 = 表示位置(Y):ピクセル値
    /// 引数3 = バナーサイズ
    /// 引数4 = Noah.BannerEffect
    /// </summary>
	public void NoahShowBannerView(float x, float y, Noah.BannerSize size, Noah.BannerEffect effect= Noah.BannerEffect.ANIMATION_DEFAULT) {

		if (NoahEnableShowBannerView () == false) {
			return;
		}

		//リトライするのでフラグはfalseの方が良い。
		isResultSuccessReturned_ = false;
		ResetSendCount();
		// Position and size are kept because OnBannerView reads the size back for its pixel log.
		noahShowViewPosition_ = new Vector2(x, y);
		noahBannerSize_ = size;

		Noah.Instance.SetBannerEffect (effect);
		Noah.Instance.ShowBannerView(noahBannerSize_, noahShowViewPosition_.x, noahShowViewPosition_.y);
    }

	/// <summary>
	/// Called when [drawing results of the advertising screen you displayed in Noah.ShowBannerView]
    /// 参照：http://noah-dev.wiki.fc2.com/wiki/Unity4%20SDK%20API
    /// 正常時：onBannerView(result)
    /// 異常時：onBannerView(result)
    /// </summary>
	public void OnBannerView(String arg) {

		Hashtable o = NewJSON.JsonDecode(arg) as Hashtable;
		if(o == null)return;
		
		string result = o["result"].ToString();
		lastNoahResultState_ = Noah.ConvertResultState(int.Parse(result));
		
		switch(LastNoahResultState){
		//Wifiもしくは電波が無い状態を通知
		case Noah.ResultState.ERR_StartProcess:
			// With no signal it reconnects instead of redrawing the banner.
			NoahConnect();
			break;

		//サーバー側でエラーを返している場合はリトライせずに打ち切る。
		case Noah.ResultState.ERR_APIErrorBase:
			// Adds the whole limit at once, so one server error ends the wait; for example, a
			// count of 0 becomes 4, which equals SEND_TRY_COUNT.
			AddSendCount(SEND_TRY_COUNT);
			break;

		//処理成功
		case Noah.ResultState.SUCCESS_Finish:
			// Every listed success variant sets the flag and resets the counter the same way.
			isResultSuccessReturned_ = true;
			ResetSendCount();
			break;

		//広告閲覧を目的とした表示かつキャッシュが全て消えて遷移できる広告が無い場合
		case Noah.ResultState.SUCCESS_Not:
			isResultSuccessReturned_ = true;
			ResetSendCount();
			break;

		//報酬処理または制限処理でフェードが終わった。
		case Noah.ResultState.SUCCESS_FinishExecuteAction:
			isResultSuccessReturned_ = true;
			ResetSendCount();
			break;

		//リダイレクトが正常に通信を終えて完了した結果
		case Noah.ResultState.SUCCESS_FinishExecuteRedirect:
			isResultSuccessReturned_ = true;
			ResetSendCount();
			break;
		}

		// Asks the SDK for the pixel size of the last requested banner, only for logging.
		Vector2 sizeInPx = Noah.Instance.GetBannerSize (noahBannerSize_);

		NoahDebugLog ("OnBannerView:ResultState -> "+LastNoahResultState.ToString());
		NoahDebugLog ("Banner Size Px X -> "+sizeInPx.x.ToString("F1")+" Y -> "+sizeInPx.y.ToString("F1"));
	}

	/// <summary>
	/// レビューが有効ならTrue
	/// </summary>
	public bool NoahEnableReview(){
		return IsNoahEnable && Noah.Instance.GetReviewFlag ();
	}

	/// <summary>
	/// 管理画面の「審査済み広告」の「Review」画面を開きます。
	/// 参照：http://noah-dev.wiki.fc2.com/wiki/Unity4%20SDK%20API
	/// 引数1 = なし
	/// </summary>
	public void NoahReview() {

		// Returns early unless Noah is enabled and the SDK review flag is set.
		if (NoahEnableReview () == false) {
			return;
		}

		//リトライするのでフラグはfalseの方が良い。
		isResultSuccessReturned_ = false;
		ResetSendCount();

		Noah.Instance.Review();
	}

	/// <summary>
	/// Called when [review]
    /// 参照：http://noah-dev.wiki.fc2.com/wiki/Unity4%20SDK%20API
    /// 正常時：onReview(result)
    /// 異常時：onReview(result)
    /// </summary>
	public void OnReview(String arg) {

		Hashtable o = NewJSON.JsonDecode(arg) as Hashtable;
		if(o == null)return;
		
		string result = o["result"].ToString();
		
		lastNoahResultState_ = Noah.ConvertResultState(int.Parse(result));
		
		switch(LastNoahResultState){
		//Wifiもしくは電波が無い状態を通知
		case Noah.ResultState.ERR_StartProcess:
			NoahConnect();
			break;

		//API通信自体には成功している場合でも、サーバー側でエラーを返している場合はリトライを行います。
		case Noah.ResultState.ERR_APIErrorBase:
			// Reopens the review while the count is below 4; after that the wait ends through the
			// counter check.
			AddSendCount();
			if( IsTrySend() ){
				Noah.Instance.Review();
			}
			
			isResultSuccessReturned_ = false;
			break;

		//処理成功
		case Noah.ResultState.SUCCESS_Finish:
			isResultSuccessReturned_ = true;
			ResetSendCount();
			break;

		//広告閲覧を目的とした表示かつキャッシュが全て消えて遷移できる広告が無い場合
		case Noah.ResultState.SUCCESS_Not:
			isResultSuccessReturned_ = true;
			ResetSendCount();
			break;

		//報酬処理または制限処理でフェードが終わった。
		case Noah.ResultState.SUCCESS_FinishExecuteAction:
			isResultSuccessReturned_ = true;
			ResetSendCount();
			break;
		}

		NoahDebugLog ("OnReview:ResultState -> "+LastNoahResultState.ToString());
		
	}

	/// <summary>
	/// リワードの表示が有効ならTrue
	/// </summary>
	public bool NoahEnableShowRewardView(){
		// Requires an enabled Noah, the SDK reward flag and at least one reward waiting.
		return IsNoahEnable && Noah.Instance.GetRewardFlag() && Noah.Instance.GetRewardNum() > 0 ;
	}

	/// <summary>
	/// ShowRewardView
    /// 参照：http://noah-dev.wiki.fc2.com/wiki/Unity4%20SDK%20API
    /// 引数1 = 表示位置(X):ピクセル値
	/// 引数2 = 表示位置(Y):ピクセル値
	/// 引数3 = Noah.RewardEffect
    /// </summary>
	public void NoahShowRewardView(float x, float y, Noah.RewardEffect effect= Noah.RewardEffect.ANIMATION_DEFAULT){
		//Noahの現在のリワード数
		NoahDebugLog("Reward Num -> "+Noah.Instance.GetRewardNum().ToString());

		// The reward count is logged before this check, so it is logged even when nothing is
		// shown.
		if (NoahEnableShowRewardView () == false) {
			return;
		}

		//リトライするのでフラグはfalseの方が良い。
		isResultSuccessReturned_ = false;
		noahShowViewPosition_ = new Vector2(x, y);
        //チャージがあったら表示するのでフラグはリトライしない作りにした。
		ResetSendCount();
		
		Noah.Instance.SetRewardEffect(effect);
		Noah.Instance.ShowRewardView(noahShowViewPosition_.x, noahShowViewPosition_.y);
	}

	/// <summary>
	/// Called when [drawing results of the rewards you displayed in Noah.ShowRewardView]
    /// 参照：http://noah-dev.wiki.fc2.com/wiki/Unity4%20SDK%20API
    /// 正常時：ShowlRewardView(result)
    /// 異常時：ShowlRewardView(result)
    /// </summary>
    public void OnRewardView(String arg) {

		Hashtable o = NewJSON.JsonDecode(arg) as Hashtable;
		if(o == null)return;
		
		string result = o["result"].ToString();
		lastNoahResultState_ = Noah.ConvertResultState(int.Parse(result));
		
		switch(LastNoahResultState){
		//Wifiもしくは電波が無い状態を通知
		case Noah.ResultState.ERR_StartProcess:
			NoahConnect();
			break;

		//報酬は付与できず、アプリでいう所の鯖に接続できずエラー
		case Noah.ResultState.ERR_APIErrorBase:
			AddSendCount();
			if( IsTrySend() ){
				// Retries with the position stored by NoahShowRewardView; only the position is
				// passed again.
				Noah.Instance.ShowRewardView(noahShowViewPosition_.x, noahShowViewPosition_.y);
			}
			break;

		//処理成功
		case Noah.ResultState.SUCCESS_Finish:
			// Any result not listed leaves the flags and counter unchanged, apart from the stored
			// state.
			isResultSuccessReturned_ = true;
			ResetSendCount();
			break;
		}
		

		NoahDebugLog ("OnRewardView:ResultState -> "+LastNoahResultState.ToString());
    }


	/// <summary>
	/// iOSのバナー表示時のOffset値をNoahが欲していない。Noahの地雷
	/// </summary>
	public float NoahiOSCalcBannerPositionY(float y){
		// Returns y unchanged.
		return y;
	}

	/// <summary>
	/// バナーの最適なサイズを返す。Noahのサイズを得る方法が非対応なので、Unity標準のAPIで独自計算した結果を返す。
	/// </summary>
	public Noah.BannerSize NoahCalcBannerOptimumSizeFromScreenW(){

		// SIZE_NONE is returned when no candidate fits the screen width.
		Noah.BannerSize retBannerSize = Noah.BannerSize.SIZE_NONE;
		

		// Candidates are checked in order and the search stops at the first one wider than the
		// screen. With this single entry, SIZE_320x50 is chosen when its reported pixel width is
		// at most Screen.width.
		Noah.BannerSize[] bannerSizes = {Noah.BannerSize.SIZE_320x50};
		Vector2 sizeInPx = Vector2.zero;
		
		for(int i = 0; i < bannerSizes.Length; ++i){
			
			sizeInPx = Noah.Instance.GetBannerSize(bannerSizes[i]);
			
			if( sizeInPx.x > Screen.width ){
				break;
			}
			
			retBannerSize = bannerSizes[i];
		}

		return retBannerSize;
	}

	/// <summary>
	/// Called when [offer the banner]
    /// 参照：http://noah-dev.wiki.fc2.com/wiki/Unity4%20SDK%20API
    /// バナーウォールの終了画面で閉じると返されます by iOS。
    /// </summary>
    public void NoahBannerWallViewControllerDidFnish(String arg) {
		//狙ったコールバックではなかった。
    }
	
	/// <summary>
	/// Called when [offer]
	/// </summary>
	public void NoahOfferViewControllerDidDisappear(String arg){
		//狙ったコールバックではなかった。
	}

	/// <summary>
	/// アクションの試行回数が存在する場合にTrue。
	/// </summary>
	private bool IsTrySend(){
		// The counter is static, so every request type and every instance shares one budget of
		// four tries.
		if(sendTryingCount_ < SEND_TRY_COUNT){
			return true;
		}
		return false;
	}

	/// <summary>
	/// アクションの試行回数を加算する。
	/// </summary>
	private void AddSendCount(int sumCount = 1){
		// Defaults to one try; OnBannerView passes the full limit to end retrying at once.
		sendTryingCount_ += sumCount;
	}

	/// <summary>
	/// アクションの試行回数をリセットする。
	/// </summary>
	private void ResetSendCount(){
		sendTryingCount_ = 0;
	}

	/// <summary>
	/// アクションの試行回数が最大値に達しているフラグ
	/// </summary>
	private bool IsTriedSendMaxCount(){
		// Checks for exact equality with the limit, not for greater-or-equal.
		return (sendTryingCount_ == SEND_TRY_COUNT);
	}

	/// <summary>
	/// noahが有効で、広告が１つ以上あり、GUID生成済みならTrue
	/// </summary>
	public bool NoahEnableOpenOfferList(){
		// Besides being enabled with the offer flag set, this needs a GUID already stored by
		// NoahSetGUID.
		return IsNoahEnable && Noah.Instance.GetOfferFlag() && string.IsNullOrEmpty(NoahGUID) == false;
	}

	/// <summary>
	/// noahは広告をrecommendとして名付けている
	/// </summary>
	public void NoahOpenOffer(){
		
		if (NoahEnableOpenOfferList () == false) {
			return;
		}
		
		//recommendの引数はGUID要り
		Noah.Instance.Offer(NoahGUID, Noah.Orientation.LANDSCAPE);
		
		// Logged only after the offer call is made; an early return logs nothing.
		NoahDebugLog("Func::NoahOpenOffer -> End");
	}

	/// <summary>
	/// The body is empty, so every log call in this class produces no output.
	/// </summary>
	public static void NoahDebugLog(string text){
	}

	
	/// <summary>
	/// もういらない
	/// 15分を超える動きがない場合
	/// </summary>
	public void On15minutes() {}
	
	
	
	/// <summary>
	/// もういらない
	/// onShop(result,广告id,skuId,auid);
	/// </summary>
	public void OnShop(String arg) {}
	
	
	
	/// <summary>
	/// もういらない
	/// onPurchased(result):
	/// </summary>
	public void OnPurchased(String arg) {}
	
	
	
	/// <summary>
	/// もういらない
	/// onDelete(result,字符串);
	/// </summary>
	public void OnDelete(String arg) {}
	
	
	
	/// <summary>
	/// もういらない
	/// onUsedPoint(result,获取点数);
	/// </summary>
	public void OnUsedPoint(String arg) {}
	
	
	
	/// <summary>
	/// もういらない
	/// 返回参数没有定义
	/// </summary>
	public void OnOffer(String arg) {}
	
	
	
	/// <summary>
	/// もういらない
	/// onGetPoint(result,广告id,auid,获取点数);
	/// auidは常に空文字
	/// </summary>
	public void OnGetPoint(String arg) {}

}
