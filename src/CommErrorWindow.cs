/*
 * Singleton that turns server error numbers into a popup and then acts on Error_Setting's answer
 * for that number, such as returning to the title, opening the store or recording a deferred
 * reboot. errorCheck and its variants store the answer in _error_act and show the window unless
 * that answer is deferred during a battle or result screen. They wait for the window to close with
 * input forced on, then run errorAction. Answers that would interrupt a battle store the first
 * such error number in _reboot_error_id, which RebootOrderTransit later shows before moving to the
 * title. initialize must supply the UI root and PartManager first.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 通信エラー表示ウィドウ.
/// </summary>
public class CommErrorWindow : MonoBehaviour{

	private Transform uiParent_;
	private TextMessage textMsg_ = null;
	private MenuParts_CommonWindow window_ = null;
	private PartManager _part_manager;
	private Error_Setting.eErrorAnswer _error_act;
	/// <summary>リブート更新で記憶するエラーID. 0ならリブート無しで直通.</summary>
	private int _reboot_error_id = 0;


	// ---------------------------------------
	// Singleton
	
	private static CommErrorWindow instance_ = null;

	public Error_Setting.eErrorAnswer last_error_act{
		get{ return _error_act; }
	}
	/// <summary>
	/// Set from outside to ask a waiting caller to close the window. closeWindowFromOutside
	/// consumes the flag, and closeWait clears it once the window is gone.
	/// </summary>
	public bool _is_closable{ private get; set; }

	public static CommErrorWindow Instance
	{
		get
		{
			return instance_;
		}
	}
	
	private void Awake()
	{
		if (instance_ == null)
		{
			instance_ = this;
		}
		else
		{
			Destroy(gameObject);
			return;
		}
	}
	
	public void initialize(Transform uiRoot, PartManager partManager)
	{
		uiParent_   = uiRoot;
		textMsg_    = TextMessage.Instance;
		_part_manager = partManager;
	}

	void setupUI(){
		GameObject obj = Instantiate(Resources.Load<GameObject>("Prefabs/GUI/Battle/Panel_common_window")) as GameObject;
		Utility.setParent(obj, uiParent_);
		obj.GetComponent<UIPanel>().depth = 610;
		obj.transform.localPosition = new Vector3(0f, 0f, -50f);
		window_ = obj.AddComponent<MenuParts_CommonWindow>();
		StartCoroutine(window_.InitializeParts(null));
		window_.ChangePatten_1Button("common_button_02");
		window_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(1328));
	}

	/// <summary>
	/// ウィンドウが開いているかどうか.
	/// </summary>
	public bool isOpen()
	{
		if(window_ == null){
			return false;
		}
		return window_.gameObject.activeSelf;
	}

	/// <summary>
	/// ウィンドウを開く.
	/// </summary>
	/// <param name="errorNo">エラー番号。</param>
	public void open(int errorNo)
	{
		// These two failure codes show nothing and return at once.
		if(errorNo == -700002){//通信起因の失敗。
			return;
		}
		if(errorNo == -700001){//リダイレクト起因の失敗。
			return;
		}

		// For -3, the last response body is parsed as JSON and its message field, if non-empty, is
		// shown as it is. Otherwise the generic -1 text is used.
		if(errorNo == -3){//不明なエラー。原因をサーバーに問い合わせる。
			string info = WWWManager.Instance.getResponseBody();
			if(!string.IsNullOrEmpty(info)){
				JsonDic dic = new JsonDic(info);
				string errorMsg = dic.getString("message");
				if(!string.IsNullOrEmpty(errorMsg)){
					open(errorMsg);
					return;
				}
			}

			//原因不明だったら通常エラーを表示する
			errorNo = -1;
		}

		// バトルAPIのマプロケでエラーになったら通常通知する
		if (WWWManager.getURL().Equals(URL.BATTLE_START) || WWWManager.getURL().Equals(URL.MINE_START)) {
			// On the battle and mine start calls, -12 is shown as -1012 instead.
			if(errorNo == -12){
				errorNo = -1012;
			}
		}

		// The text id is 1000000 plus the absolute code, and the code is appended in six digits.
		// For example, -1012 gives message 1001012 followed by (001012).
		errorNo = Mathf.Abs(errorNo);
		string message = textMsg_.getMessage(1000000+errorNo);
		message += "\n(" + errorNo.ToString("D6") + ")";

		open(message);
	}

	/// <summary>
	/// ウィンドウを開く.
	/// </summary>
	/// <param name="msg">メッセージテキスト。</param>
	private void open(string msg){
		if(window_ == null)
		{
			setupUI();
		}

		window_.SetWindowMainText(msg, string.Empty);
		StartCoroutine(window_.AppearCommonWindowPopUp(true));
	}

	/// <summary>
	/// 共通ウィンドウ閉じるまで待つ.
	/// </summary>
	public Coroutine openAndCloseWait(int errorNo){
		// Records the answer, but unlike errorRoutine this only shows the window and runs no
		// follow-up action.
		_error_act = Error_Setting.errorAnswer(errorNo);
		this.open(errorNo);
		return StartCoroutine(closeWait());
	}
	private IEnumerator closeWait(){
		while(isOpen()){
			yield return null;
		}
		_is_closable = false;
	}

	/// <summary>
	/// 閉じるフラグが建ってたらtrue.
	/// </summary>
	public bool closeWindowFromOutside(){
		if(_is_closable){
			_is_closable = false;
			return true;
		}
		return false;
	}
	public IEnumerator CloseWinddow(){
		_is_closable = false;
		yield return StartCoroutine(window_.DisapperCommonWindowPopUp("out"));
	}


	/// <summary>
	/// エラー発動時の挙動
	/// </summary>
	public Coroutine errorCheck(int errorNo){
		_error_act = Error_Setting.errorAnswer(errorNo);
		return StartCoroutine(errorRoutine(errorNo));
	}
	public Coroutine errorCheck(int errorNo, Error_Setting.eErrorAnswer errorAnswer){
		_error_act = errorAnswer;
		return StartCoroutine(errorRoutine(errorNo));
	}
	public Coroutine errorCheckBattleStart(int errorNo){
		_error_act = Error_Setting.errorAnswer(errorNo);
		return StartCoroutine(errorRoutine(errorNo, true));
	}
	private IEnumerator errorRoutine(int errorNo, bool isBattleStart = false){
		if(istoOpenWindow(isBattleStart)){
			// forceEnable returns a count that revertForceEnable restores, so input is forced on
			// only while the popup is waited on.
			int count = Input.forceEnable();
			this.open(errorNo);
			yield return StartCoroutine(closeWait());
			Input.revertForceEnable(count);
		}
		yield return StartCoroutine(errorAction(errorNo, isBattleStart));
	}
	private IEnumerator errorAction(int errorNo, bool isBattleStart){
		// バトルしてる最中かどうか
		bool isInBattle = isInBattleOrResult();

		switch(_error_act){
		case Error_Setting.eErrorAnswer.GoTitle:
			Debug.LogWarning("========================== Error. Go title.");
			if(isInBattle)
			{
				LocalSaveData.Instance.pre_battle_ = null;
				LocalSaveData.Instance.battle_     = null;
				LocalSaveData.Instance.battle_api_retry_key = string.Empty;
				LocalSaveData.Instance.save();//バトルデータが残っていると継続ボタンが出てくるので消す
			}
			yield return StartCoroutine(TransitPart());
			break;

		case Error_Setting.eErrorAnswer.CloseFunction:
			Debug.LogWarning("========================== Error. Go title and Close function.");
			if(!isInBattle){
				yield return StartCoroutine(TransitPart());
			}
			else if(_reboot_error_id == 0){
				// Only the first deferred error in a battle is kept. Later ones leave it unchanged
				// until TransitPart resets it.
				_reboot_error_id = errorNo;
			}
			break;

		case Error_Setting.eErrorAnswer.ResouceUpdate:
			Debug.LogWarning("========================== Error. Go title and Update resource.");
			// On the battle and mine start calls, a resource update clears the saved battle and
			// goes to the title even mid-battle. istoOpenWindow shows the window for this same
			// case.
			if (WWWManager.getURL().Equals(URL.BATTLE_START) || WWWManager.getURL().Equals(URL.MINE_START)) {
				LocalSaveData.Instance.battle_     = null;
				LocalSaveData.Instance.pre_battle_ = null;
				LocalSaveData.Instance.battle_api_retry_key = string.Empty;
				LocalSaveData.Instance.save();//バトルデータが残っていると継続ボタンが出てくるので消す
				yield return StartCoroutine(TransitPart());
			}
			else {
				if(!isInBattle){
					yield return StartCoroutine(TransitPart());
				}
				else if(_reboot_error_id == 0){
					_reboot_error_id = errorNo;
				}
			}
			break;

		case Error_Setting.eErrorAnswer.VirsionUpdate:
			Debug.LogWarning("========================== Error. Close app and Update virsion.");
			// A battle start counts as outside battle here, so the store opens at once instead of
			// the update being deferred.
			if(!isInBattle || isBattleStart){
				yield return StartCoroutine(NetworkUtility.openStore());
				yield return StartCoroutine(TransitPart());
			}else if(_reboot_error_id == 0){
				_reboot_error_id = errorNo;
			}
			break;

		case Error_Setting.eErrorAnswer.Reboot:
			Debug.LogWarning("========================== Error. Change date and Go title.");
			if(!isInBattle){
				yield return StartCoroutine(TransitPart());
			}else if(_reboot_error_id == 0){
				_reboot_error_id = errorNo;
			}
			break;

		case Error_Setting.eErrorAnswer.Maintenance:
			Debug.LogWarning("========================== Error. Go title and Wait maintainance.");
			yield return StartCoroutine(TransitPart());
			break;

		default:
			Debug.LogWarning("========================== Error. Do nothing.");
			break;
		}
	}

	private IEnumerator TransitPart(){
		// たまにチュートリアルを抜けるきっかけがメンテ等で起こることがあるので
		//チュートリアルの無効化処理を入れておく
		if(Tutorial.Instance.isActive())
		{
			Tutorial.Instance.disable(false);
		}
		// Clearing the deferred id here stops RebootOrderTransit from firing again after the move
		// to the title.
		_reboot_error_id = 0;
		WWWManager.is_resource_update = false;
		_part_manager.ForceTransit(PartManager.ePart.Title);
		// Waits until the part manager finishes the forced transit before resetting the input
		// count.
		while(_part_manager.is_in_transitioning){
			yield return 0;
		}
		Input.resetCount();	// 強制的に入力の許可をします。
	}

	/// <summary>
	/// Hides the popup for the same answers that errorAction defers during a battle or result, so
	/// RebootOrderTransit shows them later instead.
	/// </summary>
	private bool istoOpenWindow(bool isBattleStart){
		// バトルAPIでマプロケなら、バトル中でもウィンドウ表示する
		if (WWWManager.getURL().Equals(URL.BATTLE_START) || WWWManager.getURL().Equals(URL.MINE_START)) {
			if (_error_act == Error_Setting.eErrorAnswer.ResouceUpdate) {
				return true;
			}
		}
		if(isInBattleOrResult())
		{
			if(_error_act == Error_Setting.eErrorAnswer.Reboot
			   || _error_act == Error_Setting.eErrorAnswer.ResouceUpdate
			   || _error_act == Error_Setting.eErrorAnswer.CloseFunction){
				return false;
			}
			if(!isBattleStart && _error_act == Error_Setting.eErrorAnswer.VirsionUpdate){
				return false;
			}
		}
		return true;
	}

	/// <summary>リブート指示があればリブートする.</summary>
	public IEnumerator RebootOrderTransit(){
		if(_reboot_error_id != 0)
		{
			int count = Input.forceEnable();
			this.open(_reboot_error_id);
			yield return StartCoroutine(closeWait());
			Input.revertForceEnable(count);
			yield return StartCoroutine(TransitPart());
		}
	}

	/// <summary>リブート指示の有無.</summary>
	public bool isRebootOrder(){
		return _reboot_error_id == 0 ? false : true;
	}

	/// <summary>
	/// True for the four answers that are deferred rather than acted on during battle.
	/// </summary>
	public bool AtBattle_NoError(int error_no)
	{
		Error_Setting.eErrorAnswer ans = Error_Setting.errorAnswer(error_no);
		if(ans == Error_Setting.eErrorAnswer.CloseFunction
			|| ans == Error_Setting.eErrorAnswer.Reboot
			|| ans == Error_Setting.eErrorAnswer.ResouceUpdate
			|| ans == Error_Setting.eErrorAnswer.VirsionUpdate)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 課金サーバ通信に値があるかどうか
	/// </summary>
	/// <param name="error_no">The error no.</param>
	public bool purchasing_IsError(int error_no, bool atBattle)
	{

		// エラー番号が正
		if(error_no >= 0){
			return false;
		}
		// 特殊なステータス
		if(error_no == -200006){
			return false;
		}

		// Outside battle, every negative code other than -200006 counts as an error.
		if(!atBattle){
			return true;
		}

		// In battle, the four answers that are deferred there do not count as purchase errors; any
		// other negative code does.
		Error_Setting.eErrorAnswer ans = Error_Setting.errorAnswer(error_no);
		if(ans == Error_Setting.eErrorAnswer.CloseFunction
			|| ans == Error_Setting.eErrorAnswer.Reboot
			|| ans == Error_Setting.eErrorAnswer.ResouceUpdate
			|| ans == Error_Setting.eErrorAnswer.VirsionUpdate)
		{
			return false;
		}
		return true;
	}

	private bool isInBattleOrResult()
	{
		if(_part_manager.currentPart == PartManager.ePart.Battle)
		{
			return true;
		}

		// In the menu, only the screens before a battle or gacha result count. A missing
		// MenuManager object means not in battle.
		if(_part_manager.currentPart == PartManager.ePart.Menu)
		{
			GameObject mgrObj = GameObject.FindGameObjectWithTag("MenuManager");
			if(mgrObj != null)
			{
				MenuManager mgr = mgrObj.GetComponent<MenuManager>();
				if(mgr.isBeforeResult())
				{
					return true;
				}
				if(mgr.isBeforeGachaResult())
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Shows the given text id and waits for dismissal. It then forces a move to the menu part with
	/// arg and waits for that transit to finish.
	/// </summary>
	public IEnumerator PhotonNetworkDisconnectedError(Hashtable arg, int msg_id){
		string msg = textMsg_.getMessage(msg_id);

		int count = Input.forceEnable();
		open(msg);
		yield return StartCoroutine(closeWait());
		_part_manager.ForceTransit(PartManager.ePart.Menu, arg);
		while(_part_manager.is_in_transitioning){
			yield return 0;
		}
		// This restores the count saved by the forceEnable above.
		Input.revertForceEnable(count);
	
	}
}
