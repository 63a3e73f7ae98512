/*
 * Runs scripted tutorials from JSON scenario data. executeRoutine loads a text resource named
 * "tutorial_" plus the id padded to five digits, builds the tutorial UI on first use and walks the
 * parsed entries in order. Each entry's command enum name is the name of a private coroutine here,
 * started by name: commands whose name starts with "Wait" hold the walk until they finish, and the
 * rest run alongside it. Every command reads its arguments from the shared currentData_.
 * WaitControl parks the walk on a PlayerPrefs key until advanceTutorial deletes it.
 * CraneCtrlOption keeps crane control settings, and its button placement feeds the button-based
 * mask and hand commands.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/*
 	チュートリアルの処理・データの制御を行う
 */
public class Tutorial : MonoBehaviour {

	#region enum & class
	/// <summary>
	/// Step ids. The values are ids, not positions: declaration order differs from numeric order,
	/// so PowerUpTutorial (10) sits between BattleHowTo (3) and QuestTutorial_2 (4).
	/// </summary>
	public class eStep{
		public const int Opening 				=  1;
		public const int QuestTutorial_1 		=  2;
		public const int BattleHowTo 			=  3;
		public const int PowerUpTutorial		= 10;
		public const int QuestTutorial_2		=  4;
		public const int BattleItem				=  5;
		public const int EvolutionTutorial		= 11;
		public const int HomeTutorial			=  6;
		public const int GachaTutorial			=  7;
		public const int QuestGo				= 17;
		public const int BattleBonus			=  8;
		public const int CranePowerUp			= 23;
		public const int TeamTutorial			=  9;
		public const int HQTutorial				= 12;
		public const int CraneLabTutorial		= 13;
		public const int MineTutorial			= 14;
		public const int MaterialLabTutorial	= 15;
		public const int ColosseumTutorial		= 16;
		public const int CraneLabCraneMix		= 18;
        public const int ColosseumMenuTutorial = 19;
        public const int ColosseumGroupBattleDeckSelect = 20;
        public const int ColosseumRankingRnakTutorial = 21;
        public const int ColosseumRankingIncentiveTutorial = 22;
        public const int RankupToJoinableRanking = 24;
    }
	// 吹き出し位置タイプ
	private class ePosition{
		/// <summary>
		/// Bottom and Top match the balloons_ slots filled in setupUI (0 is balloon_bottom, 1 is
		/// balloon_top), and Max equals that array's length.
		/// </summary>
		public const int Bottom = 0;
		public const int Top    = 1;
		public const int Max    = 2;
	}
	#endregion

	// フィールド_キャッシュ
	private Transform uiParent_ = null;
	/// <summary>
	/// Set in initialize, which must run before execute: setupUI parents the UI under uiParent_,
	/// and the text commands read messages through textMsg_.
	/// </summary>
	private TextMessage textMsg_ = null;
	
	// フィールド_チュートリアル配列
	private Param_ScenarioData[] tutorialData_ = null;
	/// <summary>
	/// The entry being executed. Commands started without waiting read it before their first yield,
	/// so they capture their own arguments before the loop moves on to the next entry.
	/// </summary>
	private Param_ScenarioData currentData_;

	/// <summary>
	/// Singleton set by the first Awake; later copies destroy their own GameObject.
	/// </summary>
	private static Tutorial instance_ = null;

	/// <summary>
	/// The loop variable of executeRoutine, kept as a field.
	/// </summary>
	private int dataIndex_ = 0;
	
	// フィールド_UI系[root]
	private GameObject uiRoot_ = null;
	/// <summary>
	/// Slot 0 is the bottom balloon and slot 1 the top one; SpeakCharacter picks a slot by
	/// array_args[1], and skipButtons_ and nextIcons_ use the same index.
	/// </summary>
	private ScenarioBalloon[] balloons_ = new ScenarioBalloon[2];
	private UISprite filter_ = null;
	private UILabel text_ = null;
	private ScenarioFade fade_ = null;
    private GameObject Skip_Button_ = null;
	
	// フィールド_UI系[children]
	private MenuParts_Button[] skipButtons_ = new MenuParts_Button[2];
	private GameObject[] nextIcons_ = new GameObject[2];
	private Transform handIconRoot_ = null;
	/// <summary>
	/// Full-screen collider whose click sets bClickScreen for WaitTap; WaitControl turns it off
	/// while waiting and turns it back on afterwards.
	/// </summary>
	private GameObject collider_ = null;

	// フィールド_UI系
	private Dictionary<int, ScenarioCharacter> characters_ = new Dictionary<int, ScenarioCharacter>();

	// フィールド_チュートリアル終了制御用
	private bool bClickScreen;

	// フィールド_UIパネルキャッシュ
	private UIPanel[] panels_;

	// フィールド_マスク用オブジェクト
	private MenuParts_TutoRefArea refArea_;
	/// <summary>
	/// True while a balloon's skip button is held down, which makes WaitTap stop waiting for a
	/// screen tap.
	/// </summary>
	private bool bFastForward_ = false;
	
	// フィールド_中断処理用
	private int tutorialId_;
	/// <summary>
	/// Used both as the resource name of the scenario and as the PlayerPrefs key that WaitControl
	/// polls and advanceTutorial deletes.
	/// </summary>
	private string tutorialName_;

	/// <summary>
	/// Optional callback given to execute; WaitControl calls it with the tutorial id once its wait
	/// key is saved.
	/// </summary>
	private System.Action<int> ctrlWaitCB_;
	/// <summary>
	/// One-shot callback that disable calls with the tutorial id and then clears.
	/// </summary>
	private System.Action<int> onDisableCB_;

	// プロパティ
	public eTutorialCommand eNowCommond_ { get; private set; }
	/// <summary>
	/// Position of the most recent reference mask; its y includes any Top or Bottom offset.
	/// </summary>
	public Vector3 lastReferedPos_ { get; private set; }

    // 公開用メソッド

	// パブリック・プロパティ
	public static Tutorial Instance {
		get { return instance_; }
	}

	/// <summary>
	/// Step ids that are shown as forced tutorials.
	/// </summary>
	public static readonly List<int> ForcedTutorials = new List<int>(){// チュートリアル強制表示するステップ
		eStep.Opening,
		eStep.QuestTutorial_1,
		eStep.BattleHowTo,
		eStep.PowerUpTutorial,
		eStep.QuestTutorial_2,
		eStep.BattleItem,
		eStep.EvolutionTutorial,
		eStep.HomeTutorial,
		eStep.GachaTutorial,
		eStep.QuestGo,
		eStep.BattleBonus,
		eStep.CranePowerUp
	};

	void Awake() {
		if( null == instance_ ) {
			instance_ = this;
		} else {
			UnityEngine.Object.Destroy(this.gameObject);
		}
	}

	// アクティブか
	public bool isActive(){
		// False until setupUI has created the root, so isActive is false before the first execute.
		if( uiRoot_ == null ){
			return false;
		}
		return uiRoot_.activeSelf;
	}
	
	// 初期化
	public void initialize(Transform uiRoot) {
		// Only caches references; no UI is created until a tutorial is executed.
		uiParent_ = uiRoot;
		textMsg_ = TextMessage.Instance;
	}

	private string player_name{
		get{
			// Falls back to "Player" when no user data is available.
			Param.UserData ud = GetServer_UserDataMng.GetUserData();	// プレイヤー情報はこちら
			if (ud != null) {
				return ud.name;
			}
			return "Player";
		}
	}

	private void setupUI() {

		// Instantiates the tutorial panel and parents it under the root given to initialize; the
		// prefab must contain every child looked up by name below.
		uiRoot_ = UnityEngine.Object.Instantiate (Resources.Load ("Prefabs/GUI/Menu/Panel_Tutorial")) as GameObject;
		Utility.setParent (uiRoot_, uiParent_, true);
		Transform t = uiRoot_.transform;

		// Moves the panel to a local z of -100.
		t.localPosition = Vector3.back * 100.0f;

		// Adds the balloon component to the named children; the index order here fixes what slots
		// 0 and 1 mean everywhere else.
		balloons_[0] = t.Find ("balloon_bottom").gameObject.AddComponent<ScenarioBalloon>(); 
		balloons_[1] = t.Find ("balloon_top").gameObject.AddComponent<ScenarioBalloon>(); 
		for (int i = 0; i < balloons_.Length; ++i) {
			ScenarioBalloon scb = balloons_[i];
			// Both Press and Release are registered, which lets the skip button behave as held.
			// OnPress_Skip_Button and OnRelease_Skip_Button below match a Skip_Button child under
			// each balloon.
			Utility.setupButton (scb.gameObject, true, eButtonTrigger.Press, this);
			Utility.setupButton (scb.gameObject, true, eButtonTrigger.Release, this);

			skipButtons_[i] = scb.transform.Find("Skip_Button").gameObject.AddComponent<MenuParts_Button>();
			nextIcons_[i] = scb.transform.Find("next_icon").gameObject;

			// Balloons start hidden; SpeakCharacter shows them and WaitTap hides them again.
			scb.gameObject.SetActive (false);
		}

		filter_ = t.Find ("filter").GetComponent<UISprite> ();
		// The filter starts fully transparent; SetLayer gives it a colour.
		filter_.color = Color.clear;


		// テキスト
		text_ = t.Find ("message_label").GetComponent<UILabel> ();

		text_.effectColor = Color.black;
		// The label stays hidden until SetText is given a message number of 0 or more.
		text_.enabled = false;

		// フェード
		fade_ = t.Find ("fade").gameObject.AddComponent<ScenarioFade>();
		// Starts the fade layer at alpha 0 with zero duration, so nothing covers the screen at
		// start.
		StartCoroutine (fade_.startFade (0.0f, 0.0f, 0.0f));

		// コライダー
		collider_ = t.Find ("Collider").gameObject;
		// Clicks on this collider reach OnClick_Collider.
		Utility.setupButton (collider_, true, eButtonTrigger.Click, this);

		// 手
		GameObject hand = UnityEngine.Object.Instantiate (Resources.Load ("Prefabs/GUI/Menu/panel_Tuto_HandIcon")) as GameObject;
		Utility.setParent (hand, t, true);
		handIconRoot_ = hand.transform;
		// 手の種類を全て非表示
		foreach (Transform child in handIconRoot_) {
			// Every hand variant starts hidden; SetHandIcon and SetHandIconButton show one at a
			// time.
			child.gameObject.SetActive (false);
		}

		// 参照領域マスク
		GameObject referenceObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/GUI/Menu/Panel_TutoRefArea")) as GameObject;
		Utility.setParent (referenceObj, t, true);
		refArea_ = referenceObj.GetComponent<MenuParts_TutoRefArea>();
		// Mask and control area start off until SetReferenceArea or SetControlArea turn them on.
		refArea_.disableMask();
		refArea_.disableCollider();

		// パネル・キャッシュ
		panels_ = this.uiRoot_.GetComponentsInChildren<UIPanel> ();
	}

	// 起動
	public void execute(int id, System.Action<int> ctrlWaitCB = null)
    {
        // Fire-and-forget form of executeRoutine; yield on executeRoutine instead to wait for the
        // whole tutorial.
        StartCoroutine (executeRoutine (id, ctrlWaitCB));
	}

	/// <summary>
	/// Id 12 gives the name "tutorial_00012". The callback is stored on every call, so a call
	/// without one clears a callback left from an earlier tutorial.
	/// </summary>
	public IEnumerator executeRoutine(int id, System.Action<int> ctrlWaitCB = null)
    {
		tutorialId_ = id;
		tutorialName_ = "tutorial_" + id.ToString ("D5");
		this.ctrlWaitCB_ = ctrlWaitCB;

		bFastForward_ = false;

		string jsonText = string.Empty;
		string path = "_Outside/Text/Parameter/Scenario/";

	
		// Input stays blocked while the scenario text loads.
		Input.enable = false;
		yield return Loader.Instance.load<TextResource> (path + tutorialName_, delegate(TextResource t) {
			jsonText = t.text;
		});
		Input.enable = true;
		

		// A missing or empty scenario ends the routine at once: the UI is not shown and disable,
		// with its callback, is not called.
		if (string.IsNullOrEmpty (jsonText)) {

			yield break;
		}

		// The UI is built only once and then reused by later tutorials.
		if( this.uiRoot_ == null ){
			setupUI();
		}

		this.uiRoot_.SetActive(true);

		JsonParamBase.parce_basic<Param_ScenarioData> (out tutorialData_, jsonText, tutorialName_);
	
		// Entries run strictly in file order, and only Wait commands pause the loop. Several
		// non-wait commands in a row all start in the same frame.
		for (dataIndex_ = 0; dataIndex_ < tutorialData_.Length; ++dataIndex_) {

			currentData_ = tutorialData_[dataIndex_];
			eNowCommond_ = (eTutorialCommand)currentData_.command;

			// コメンド名がWaitから始まっているかで処理を分けています
			if(eNowCommond_.ToString().StartsWith("Wait")){

				yield return StartCoroutine(executeCommand(true));

			}else{

				// Not awaited, so a long command here, such as CreateImage loading a texture, can
				// still be running while later entries execute.
				StartCoroutine(executeCommand(false));

			}

		}

		// Runs as soon as the last entry is reached; a non-wait coroutine that is still running is
		// not stopped here.
		this.disable ();

	}

	/// <summary>
	/// Tutorialのパネルの制御
	/// </summary>
	/// <param name="bEnable">true なら有効, flaseなら無効</param>
	public void SetTutorialPanelsEnable(bool bEnable)
	{
		// Does nothing before setupUI, when no panels are cached.
		if (this.panels_ == null || this.panels_.Length <= 0) return;
		int length = this.panels_.Length;
		for (int i = 0; i < length; ++i) {
			this.panels_[i].enabled = bEnable;
		}
	}

	// コマンド実行
	private IEnumerator executeCommand(bool bWait) {

		if(bWait){
			// Starts the coroutine whose method name equals the enum member's name, so renaming a
			// command method or enum member breaks the link between them.
			yield return StartCoroutine(this.eNowCommond_.ToString());			// 呼んだメソッドの最後まで処理を待つ。

		}else{
			StartCoroutine(this.eNowCommond_.ToString());
		}
	}
	
	// 無効
	public void disable(bool bCB = true) {

		// Assumes setupUI has run, because the balloons, filter, label, fade, hands and masks are
		// all dereferenced.
		foreach (ScenarioBalloon b in balloons_) {
			b.gameObject.SetActive (false);
		}

		filter_.color = Color.clear;
		text_.enabled = false;
		fade_.setColor (Color.clear);

		//キャラクター
		foreach (ScenarioCharacter c in characters_.Values) {
			// Characters are uninitialized and destroyed, so the next tutorial starts with an
			// empty characters_ table.
			c.uninitialize ();
			UnityEngine.Object.Destroy (c.gameObject);
		}
		characters_.Clear ();


        // 手の種類を全て非表示
        foreach (Transform child in handIconRoot_) {
			child.gameObject.SetActive (false);
		}

		refArea_.disableMask();
		refArea_.disableCollider();
		// The full-screen collider is turned back on, in case WaitControl left it off.
		collider_.SetActive (true);


		uiRoot_.SetActive (false);

		// With bCB false the callback is neither called nor cleared, so it stays registered for a
		// later disable.
		if( !bCB ){
			return;
		}

		if( onDisableCB_ != null ){
			onDisableCB_( tutorialId_ );
			onDisableCB_ = null;
		}
	}

	public void SetTutorialOnDisable( System.Action<int> cb )
	{
		// Null is ignored, so a registered callback cannot be cleared this way; a new non-null
		// callback replaces the old one.
		if( cb != null ){
			onDisableCB_ = cb;		
		}
	}




	#region UIからのコールバックメソッド（定義をすると、クリック時のイベントが呼ばれます）
	
	private void OnClick_Collider() {

		// WaitTap clears this flag when it starts, so only clicks made after that point count.
		bClickScreen = true;

	}

	private void OnPress_Skip_Button()
	{
		bFastForward_ = true;
	}

	private void OnRelease_Skip_Button()
	{
		bFastForward_ = false;
	}

	#endregion

	#region コマンド

	// 画面タップ待ち
	private IEnumerator WaitTap() {

		// Clears any earlier click so that only a tap made during this wait advances.
		bClickScreen = false;

		// Holding the skip button ends the wait without a tap.
		while (!bClickScreen && !bFastForward_) {
			yield return null;
		}

		if (bFastForward_){
			// While skip is held, each WaitTap lasts this 0.1 s pause plus a frame, which sets the
			// pace of fast-forwarding through taps.
			yield return new WaitForSeconds(0.1f);
		}

		Sound.Instance.playSe (eSe.s_se4, false, 1.0f);

		// Closes both balloons after every tap, so each line of dialogue needs its own
		// SpeakCharacter.
		foreach (ScenarioBalloon b in balloons_) {
			b.gameObject.SetActive (false);
		}
		
	}

	// 指定時間待ち
	private IEnumerator WaitTime() {
		// Measured with Time.time, so the wait follows the scaled game clock.
		float waitTime = currentData_.array_args[0];
		float endTime = Time.time + waitTime;
		while(Time.time < endTime) {
			yield return null;
		}
	}
    #endregion

    #region 画面全体を制御するメソッド
    // 画面全体を揺らす
    private IEnumerator ShakeAll() {
		float swingWidth = currentData_.array_args[0] * 3.0f;	// scenarioデータ内の各swing値は 1.0 刻みなので 3倍して値を整える
		float time = currentData_.array_args[1];
		// Shakes the whole tutorial root in local space by the same width on x and y; the
		// coroutine returns at once and iTween carries on the shake.
		iTween.ShakePosition (uiRoot_, iTween.Hash ("x", swingWidth, "y", swingWidth, "islocal", true, "time",time));
		yield break;
	}
	#endregion
	
	#region サウンド
	// BGM 再生
	private IEnumerator PlayBGM() {
		float volumeFactor = currentData_.array_args[0];
		// Values above 0.5 mean loop, so 1 loops and 0 plays once.
		bool loop = currentData_.array_args[1] > 0.5f;
		float fadeTime = currentData_.array_args[2];
		// The BGM name in args_str must match an eBgm member exactly, or Enum.Parse throws.
		eBgm bgm = (eBgm)System.Enum.Parse (typeof(eBgm), currentData_.args_str);

		Sound.Instance.playBgm (bgm, loop, fadeTime, volumeFactor);

		yield break;
	}

	// BGM ストップ
	private IEnumerator StopBGM() {
		
		float fadeTime = currentData_.array_args[0];

		Sound.Instance.stopBgm (true, fadeTime);
		
		yield break;
	}

	// SE 再生
	private IEnumerator PlaySE() {
		float volumeFactor = currentData_.array_args[0];
		bool loop = currentData_.array_args[1] > 0.5f;
		// The SE name in args_str must match an eSe member exactly, or Enum.Parse throws.
		eSe se = (eSe)System.Enum.Parse (typeof(eSe), currentData_.args_str);
		
		Sound.Instance.playSe (se, loop, volumeFactor);
		
		yield break;
	}

	// SE ストップ
	private IEnumerator StopSE() {
		eSe se = (eSe)System.Enum.Parse (typeof(eSe), currentData_.args_str);
		
		Sound.Instance.stopSe (se);

		yield break;
	}
	#endregion
	
	#region 背景
	// 背景暗転
	private IEnumerator FadeScreen() {
		// The arguments are target alpha, duration, then the r, g, b colour of the fade layer.
		float alpha =	currentData_.array_args[0];
		float time = 	currentData_.array_args[1];
		float r = 		currentData_.array_args[2];
		float g = 		currentData_.array_args[3];
		float b = 		currentData_.array_args[4];

		fade_.setColor (r, g, b);
		// The fade always starts from alpha 0, so a fade-out command also starts from a clear
		// screen rather than from the current alpha.
		StartCoroutine (fade_.startFade(0.0f, alpha, time));

		yield break;
	}
	#endregion

	#region 文字・テキスト・メッセージ
	// ゲームパネル背景色
	private IEnumerator SetLayer() {
		float r = currentData_.array_args[0];
		float g = currentData_.array_args[1];
		float b = currentData_.array_args[2];
		float a = currentData_.array_args[3];

		// Sets the filter colour at once, alpha included, with no transition.
		filter_.color = new Color (r, g, b, a);

		yield break;
	}
	
	// テキスト設定
	private IEnumerator SetText() {
		// A negative message number hides the label and keeps its old text, colour and size.
		int messageNumber = 	Mathf.RoundToInt (currentData_.array_args[0]);
		float r = currentData_.array_args[1];
		float g = currentData_.array_args[2];
		float b = currentData_.array_args[3];
		int textEffect = 		Mathf.RoundToInt (currentData_.array_args[4]);

		int fontSize = 28;
		if (!string.IsNullOrEmpty (currentData_.args_str)) {
			// args_str scales the base size of 28 and is parsed with the invariant culture, so
			// "1.5" gives 42 in any locale.
			fontSize = Mathf.RoundToInt (28.0f * float.Parse(currentData_.args_str, System.Globalization.CultureInfo.InvariantCulture));
		}
		
		if (messageNumber >= 0) {

			text_.enabled = true;
			string msg = textMsg_.getMessage (messageNumber);			
			// Messages containing the MY_NUM control code get the player's name substituted.
			if (textMsg_.isCtrlCode(msg, (int) TextMessage.CastCtrlCodeDefine.MY_NUM)){
				text_.text = textMsg_.castCtrlCode(msg, (int)TextMessage.CastCtrlCodeDefine.MY_NUM, player_name);//プレイヤー情報		
			}else{
				text_.text = msg;
			}

			text_.color = new Color (r, g, b);
			// The integer is cast straight to the label's effect enum.
			text_.effectStyle = (UILabel.Effect)textEffect;
			text_.fontSize = fontSize;

		} else {
			text_.enabled = false;
		}
		
		yield break;
	}
	#endregion

	#region チュートリアルのマスク等の制御
	// （新規）参照領域マスク
	private IEnumerator SetReferenceArea() {
		// Arguments are mask type, x, y, width and height; a negative type turns the mask off, and
		// the position is then not recorded.
		int type = Mathf.RoundToInt (currentData_.array_args[0]);
		Vector3 pos = new Vector3 (currentData_.array_args[1], currentData_.array_args[2], 0.0f);
		Vector3 size = new Vector3 (currentData_.array_args[3], currentData_.array_args[4], 0.0f);
		string offset = this.currentData_.args_str;

		if( type < 0 ){

			refArea_.disableMask();

			yield break;
		}

		// Only the exact strings "Top" and "Bottom" shift y by the UI root's edge offsets; any
		// other value leaves the position as given.
		if (!string.IsNullOrEmpty (offset)) {
			if( offset == "Top" ){
				pos.y += NGUIUtilScalableUIRoot.offsetTop();
			}else if( offset == "Bottom" ){
				pos.y += NGUIUtilScalableUIRoot.offsetBottom();
			}
		}

		// Builds a new mask for this area; AddReferenceArea instead adds to the current mask
		// through createMaskTextureAdd.
		refArea_.createMaskTexture( type, pos, size );
		lastReferedPos_ = pos;

		yield break;
	}

	/// <summary>
	/// 追加の参照領域
	/// </summary>
	/// <returns></returns>
	private IEnumerator AddReferenceArea() {
		// Same arguments and offsets as SetReferenceArea, but the area is added to the existing
		// mask so that several spots can be highlighted together.
		int type = Mathf.RoundToInt (currentData_.array_args[0]);
		Vector3 pos = new Vector3 (currentData_.array_args[1], currentData_.array_args[2], 0.0f);
		Vector3 size = new Vector3 (currentData_.array_args[3], currentData_.array_args[4], 0.0f);
		string offset = this.currentData_.args_str;
		
		if( type < 0 ){

			refArea_.disableMask();
			
			yield break;
		}
		
		if (!string.IsNullOrEmpty (offset)) {
			if( offset == "Top" ){
				pos.y += NGUIUtilScalableUIRoot.offsetTop();
			}else if( offset == "Bottom" ){
				pos.y += NGUIUtilScalableUIRoot.offsetBottom();
			}
		}
		
		refArea_.createMaskTextureAdd( type, pos, size );
		lastReferedPos_ = pos;

		yield break;
	}

	#region ボタン配置をタイプ別に制御するメソッド
	// 参照領域マスク
	private IEnumerator SetReferenceButtonArea() {
		int placement_type = LocalSaveData.Instance.craneCtrlOption_.getButtonPlacement();
		// The saved placement 0, 1 or 2 gives 135, 116.5 or 98, so MaxWide puts the two buttons
		// farthest apart.
		float btn_placement_length = Mathf.Lerp(135.0f, 98.0f, placement_type / 2.0f );	// クレーンの左右移動ボタンの配置タイプ共通の数字
		int type = Mathf.RoundToInt (currentData_.array_args[0] );		// -1でマスクを無効化
		// array_args[1] and [2] are not read here: the two areas sit at x equal to minus and plus
		// the spacing, with y at -320.
		Vector3 size = new Vector3 (currentData_.array_args[3], currentData_.array_args[4], 0.0f);
		string offset = this.currentData_.args_str;
		{
			Vector3 pos = new Vector3(-btn_placement_length, -320.0f, 0.0f);
			if( type < 0 ){
				refArea_.disableMask();
			
				yield break;
			}

			if (!string.IsNullOrEmpty (offset)) {
				if( offset == "Top" ){
					pos.y += NGUIUtilScalableUIRoot.offsetTop();
				} else if( offset == "Bottom" ){
					pos.y += NGUIUtilScalableUIRoot.offsetBottom();
				}
			}

			// The left area builds a new mask and the right one is added to it, so both crane
			// buttons are highlighted.
			refArea_.createMaskTexture( type, pos, size );
		}
		{
			Vector3 pos = new Vector3(btn_placement_length, -320.0f, 0.0f);
			if( type < 0 ){
				refArea_.disableMask();

				yield break;
			}
			
			if (!string.IsNullOrEmpty (offset)) {
				if( offset == "Top" ){
					pos.y += NGUIUtilScalableUIRoot.offsetTop();
				} else if( offset == "Bottom" ){
					pos.y += NGUIUtilScalableUIRoot.offsetBottom();
				}
			}
			
			refArea_.createMaskTextureAdd( type, pos, size );

			// Only the right button's position is recorded.
			lastReferedPos_ = pos;
		}
	}
	#endregion

	// 操作可能領域
	private IEnumerator SetControlArea() {
		// A negative first argument turns off the mask collider; otherwise the collider covers the
		// given rectangle.
		int valid = Mathf.RoundToInt (currentData_.array_args[0]);
		Vector3 pos = new Vector3 (currentData_.array_args[1], currentData_.array_args[2], 0.0f);
		Vector3 size = new Vector3 (currentData_.array_args[3], currentData_.array_args[4], 0.0f);
		string offset = this.currentData_.args_str;
		
		if( valid < 0 ){
			refArea_.disableCollider();
			yield break;
		}
		
		if (!string.IsNullOrEmpty (offset)) {
			if( offset == "Top" ){
				pos.y += NGUIUtilScalableUIRoot.offsetTop();
			}else if( offset == "Bottom" ){
				pos.y += NGUIUtilScalableUIRoot.offsetBottom();
			}
		}
		
		refArea_.setMaskCollider (pos, size);
	
		yield break;
	}
	#endregion

	#region 手

	// 手の表示設定
	private IEnumerator SetHandIcon() {
		// The ones digit picks the direction (0 TopLeft, 1 TopRight, 2 BottomLeft, 3 BottomRight)
		// and the tens digit the size: 12 gives "Hand_BottomLeft_02" and 23 gives
		// "Hand_BottomRight_03".
		int dir = Mathf.RoundToInt (currentData_.array_args [0]);

		Vector3 pos = new Vector3 (currentData_.array_args [1], currentData_.array_args [2], 0.0f);
		// A negative value hides the chosen hand instead of showing it.
		int valid = Mathf.RoundToInt (currentData_.array_args [3]);
		string offset = this.currentData_.args_str;
								  

		string handIconName = string.Empty;

		// 方向
		switch (dir % 10) {
		case 0:
			handIconName = "Hand_TopLeft";
			break;
		case 1:
			handIconName = "Hand_TopRight";
			break;
		case 2:
			handIconName = "Hand_BottomLeft";
			break;
		case 3:
			handIconName = "Hand_BottomRight";
			break;
		}
		// サイズ
		if (dir >= 20) {
			handIconName += "_03";
		} else if (dir >= 10) {
			handIconName += "_02";
		}

		if (!string.IsNullOrEmpty (offset)) {
			if( offset == "Top" ){
				pos.y += NGUIUtilScalableUIRoot.offsetTop();
			}else if( offset == "Bottom" ){
				pos.y += NGUIUtilScalableUIRoot.offsetBottom();
			}
		}

		// 対象の手があるか
		if (!string.IsNullOrEmpty (handIconName)) {
			Transform useHandIcon = handIconRoot_.Find(handIconName);
			showHandIcon (useHandIcon, pos, valid);
		}
		
		yield break;
	}

	// ボタン配置に合わせた手の表示設定
	private IEnumerator SetHandIconButton() {
		// Uses the same button spacing as SetReferenceButtonArea; only the direction digit of
		// array_args[0] is used, and the x and y arguments are not.
		int placement_type = LocalSaveData.Instance.craneCtrlOption_.getButtonPlacement();
		float btn_placement_length = Mathf.Lerp(135.0f, 98.0f, placement_type / 2.0f );
		int dir = Mathf.RoundToInt (currentData_.array_args [0]);
		int valid = Mathf.RoundToInt (currentData_.array_args [3]);
		string offset = this.currentData_.args_str;

		string handIconName = string.Empty;

		// 方向
		switch (dir % 10) {
		case 0:
			handIconName = "Hand_TopLeft";
			break;
		case 1:
			handIconName = "Hand_TopRight";
			break;
		case 2:
			handIconName = "Hand_BottomLeft";
			break;
		case 3:
			handIconName = "Hand_BottomRight";
			break;
		}

		// 左ボタン
		{
			Vector3 pos = new Vector3(-btn_placement_length, -320.0f, 0.0f);
			pos.y += offsetY (offset);

			if (!string.IsNullOrEmpty (handIconName)) {
				showHandIcon (handIconRoot_.Find(handIconName), pos, valid);
			}
		}

		// The right button always uses the "_02" variant of the chosen direction, whatever the
		// tens digit of the argument.
		handIconName += "_02";

		// 右ボタン
		{
			Vector3 pos = new Vector3(btn_placement_length, -320.0f, 0.0f);
			pos.y += offsetY (offset);

			if (!string.IsNullOrEmpty (handIconName)) {
				showHandIcon (handIconRoot_.Find(handIconName), pos, valid);
			}
		}

		yield break;
	}

	// オフセット指定によるY方向の補正値
	private float offsetY( string offset )
	{
		// Any other string, null included, adds no offset.
		if( offset == "Top" ){
			return NGUIUtilScalableUIRoot.offsetTop();
		}
		if( offset == "Bottom" ){
			return NGUIUtilScalableUIRoot.offsetBottom();
		}
		return 0.0f;
	}

	// 手を配置し、全ての手のアニメーションを最初から再生する
	private void showHandIcon( Transform useHandIcon, Vector3 pos, int valid )
	{
		// The position is set even when the hand is hidden. Other hands keep their visibility, so
		// a hand shown earlier stays on screen until something hides it.
		useHandIcon.gameObject.SetActive (valid >= 0);
		useHandIcon.localPosition = pos;

		// Restarts the tween of every hand, so all visible hands animate in step.
		foreach (Transform child in handIconRoot_) {
			TweenPosition tp = child.GetComponentInChildren<TweenPosition>();
			if (tp) {
				tp.ResetToBeginning();
			}
		}
	}

	#endregion


	private IEnumerator WaitControl() {

		// Only balloons that are still open lose their skip button, its "Eff" child and the next
		// icon, so the player cannot skip past a control step.
		foreach (var i in Enumerable.Range(0, balloons_.Length)) {
			if (balloons_ [i].gameObject.activeSelf == false) {
				continue;
			}
			skipButtons_[i].setEnable (false, false);
			skipButtons_[i].transform.Find ("Eff").gameObject.SetActive (false);
	
			nextIcons_ [i].SetActive (false);
		}
		
		bFastForward_ = false;
		// Turning off the full-screen collider means a screen tap no longer advances the tutorial
		// during the wait.
		collider_.SetActive (false);
		
		//チュートリアルの進行制御用データを保存
		PlayerPrefs.SetInt (tutorialName_, 0);
		PlayerPrefs.Save ();

		// エディタからの制御用処理
		if( this.ctrlWaitCB_ != null ){
			// Called after the key is saved, so the callback can call advanceTutorial right away
			// and the loop below then ends on its first check.
			this.ctrlWaitCB_( tutorialId_ );
		}

		// Polls once per frame; the wait is over when the key is gone, whatever its stored value.
		while (PlayerPrefs.HasKey (tutorialName_)){
			yield return null;
		}
		
		collider_.SetActive (true);
	}


	// スキップができる場合はこちらでスキップを行う
	public void advanceTutorial(int tutorialId = -1 )
	{
		// アクティブじゃない時は実行しない
		if( this.isActive() == false )
		{
			return;
		}

		// tutotiralId が負の値だった場合は、現在のチュートリアルを飛ばす。
		if( tutorialId < 0){
			// A negative id releases the current tutorial's wait. A given id deletes that
			// tutorial's key, which only releases a WaitControl that is polling that same name.
			PlayerPrefs.DeleteKey( tutorialName_ );
		}else{
			PlayerPrefs.DeleteKey( "tutorial_" + tutorialId.ToString ("D5") );
		}

		PlayerPrefs.Save ();
	}

	/// <summary>
	/// キャラクターのセリフを吹き出しに表示する
	/// </summary>
	private IEnumerator SpeakCharacter()
	{
		// The arguments are message number, balloon slot (0 bottom, 1 top), font scale and
		// expression number; the slot must be 0 or 1.
		string message = textMsg_.getMessage( Mathf.RoundToInt (currentData_.array_args[0]) );
		if (textMsg_.isCtrlCode(message, (int) TextMessage.CastCtrlCodeDefine.MY_NUM)){
			message = textMsg_.castCtrlCode(message, (int)TextMessage.CastCtrlCodeDefine.MY_NUM, player_name);//プレイヤー情報
		}
		int posIndex = Mathf.RoundToInt(this.currentData_.array_args[1]);
		ScenarioBalloon balloon = balloons_[ posIndex ];

		// Reverses what WaitControl does for this balloon, so its skip button and next icon are
		// usable again.
		this.skipButtons_[ posIndex ].setEnable(true, false);
		this.skipButtons_[ posIndex ].transform.Find ("Eff").gameObject.SetActive (true);
		this.nextIcons_[posIndex].SetActive(true);

		// The scale multiplies the base size of 28, so 1.2 gives 33.6 and rounds to 34.
		int fontSize = Mathf.RoundToInt( 28 * this.currentData_.array_args[2]);
		int mean = Mathf.RoundToInt( this.currentData_.array_args[3]);
		// Character 3 with expression 1 gives "Chara_03_01".
		string character = string.Format( "Chara_{0:D2}_{1:D2}", this.currentData_.character, mean );

		// 表示開始
		balloon.openForTutorial (message, fontSize, character);
		yield break;
	}

	#region オブジェクト制御メソッド

	// 画像生成
	private IEnumerator CreateImage() {

		// All arguments are read before the texture-load yield, so later entries may safely change
		// currentData_ during the load.
		Vector3 pos = new Vector3 (currentData_.array_args[0], currentData_.array_args[1], 0.0f);
		float scaleRate = currentData_.array_args[2];
		Vector3 scale = new Vector3 (scaleRate, scaleRate, 1.0f);
		float alpha = currentData_.array_args[3];
		float priority = currentData_.array_args[4];
		string imagePath = "_Outside/Texture/Scenario_Illust/" + currentData_.args_str;

		string path = "Prefabs/GUI/Menu/Tuto_Commentary_01";
		GameObject charaObj = UnityEngine.Object.Instantiate (Resources.Load (path)) as GameObject;
		ScenarioCharacter chara = charaObj.AddComponent<ScenarioCharacter>();

		// A second image with the same character id destroys the earlier object and takes its
		// slot.
		if (characters_.ContainsKey (currentData_.character)) {
			UnityEngine.Object.Destroy (characters_[currentData_.character].gameObject);
		}

		// Registered before the texture loads, so later move, shake or fade commands can target it
		// while the texture is still loading.
		characters_[currentData_.character] = chara;
		chara.initialize (uiRoot_.transform, pos, scale, alpha, priority, null);
		
		Texture2D texture2d = null;
		yield return Loader.Instance.load<Texture2D> (imagePath, delegate(Texture2D tex) {
			texture2d = tex;
		});
		
		UITexture uiTexture = charaObj.transform.Find ("Texture").GetComponent<UITexture>();
		uiTexture.mainTexture = texture2d;
		// The texture is applied and sized to its pixel dimensions only after the load returns.
		uiTexture.MakePixelPerfect();
	}
	
	// 画像移動
	private IEnumerator MoveCharacter() {
		float x = currentData_.array_args[0];
		float y = currentData_.array_args[1];
		float time = currentData_.array_args[2];

		// An id without a created image is ignored silently; the other character commands below
		// behave the same way.
		if (characters_.ContainsKey (currentData_.character)) {
			characters_[currentData_.character].move (x, y, time);
		}

		yield break;
	}

	// 画像振動
	private IEnumerator ShakeCharacter() {
		float swingWidth = currentData_.array_args[0];
		float time = currentData_.array_args[1];
		
		if (characters_.ContainsKey (currentData_.character)) {
			characters_[currentData_.character].shake (swingWidth, time);
		}
		
		yield break;
	}

	// 画像ジャンプ
	private IEnumerator JumpCharacter() {
		float jumpHeight = currentData_.array_args[0];
		float time = currentData_.array_args[1];
		// The loop count is rounded to an integer before being passed on.
		int loop = Mathf.RoundToInt(currentData_.array_args[2]);
		
		if (characters_.ContainsKey (currentData_.character)) {
			characters_[currentData_.character].jump (jumpHeight, time, loop);
		}
		
		yield break;
	}

	// 画像拡大、縮小
	private IEnumerator ScalingCharacter() {
		float scale = currentData_.array_args[0];
		float time = currentData_.array_args[1];
		
		if (characters_.ContainsKey (currentData_.character)) {
			characters_[currentData_.character].scaling (scale, time);
		}
		
		yield break;
	}

	// 画像フェードイン、フェードアウト
	private IEnumerator FadeCharacter() {
		float alpha =	currentData_.array_args[0];
		float time = 	currentData_.array_args[1];
		
		if (characters_.ContainsKey (currentData_.character)) {
			// The fade starts from alpha 0 whatever the image's current alpha.
			StartCoroutine(characters_[currentData_.character].startFade(0.0f, alpha, time));
		}
		
		yield break;
	}

	#endregion
}

/// <summary>
/// Crane control settings: side and down movement each keep separate touch and button switches, and
/// the button placement is a value from 0 to 2.
/// </summary>
public class CraneCtrlOption
{
    public class eCtrlType
    {
        public const int TouchOnly = 0;
        public const int ButtonOnly = 1;
        public const int TouchAndButton = 2;
        public const int Max = 3;
    }

    public class eBtnPlace
    {
        public const int MaxWide = 0;
        public const int MediumWide = 1;
        public const int Normal = 2;
        public const int Max = 3;
    }

    public bool enableSideCtrlByTouch_ = true; //横移動タッチコントロールが有効化されているか
    public bool enableSideCtrlByButton_ = true; //横移動ボタンコントロールが有効化されているか
    public bool enableDownCtrlByTouch_ = true; //下降ボタンタッチコントロールが有効化されているか
    public bool enableDownCtrlByButton_ = true; //下降ボタンコントロールが有効化されているか
	public int craneCtrlBtnPlacement_ = eBtnPlace.Normal;					//クレーンコントロールボタンの配置タイプ

	public CraneCtrlOption Clone()
	{
		// Every field is a value type, so the memberwise copy is fully independent of the
		// original.
		return (CraneCtrlOption)this.MemberwiseClone ();
	}
	public int getSideCtrlType()
    {
        // Both switches on gives TouchAndButton and touch only gives TouchOnly; button only and
        // both off each give ButtonOnly.
        if(enableSideCtrlByTouch_ == true && enableSideCtrlByButton_ == true){
            return eCtrlType.TouchAndButton;
        }else if (enableSideCtrlByTouch_ == true){
            return eCtrlType.TouchOnly;
        }else{
            return eCtrlType.ButtonOnly;
        }
    }

    public int getDownCtrlType()
    {
        if (enableDownCtrlByTouch_ == true && enableDownCtrlByButton_ == true){
            return eCtrlType.TouchAndButton;
        }else if (enableDownCtrlByTouch_ == true){
            return eCtrlType.TouchOnly;
        }else{
            return eCtrlType.ButtonOnly;
        }
    }

	public int getButtonPlacement()
	{
		return craneCtrlBtnPlacement_;
	}

    public void setSideCtrlType(int ctrlType)
    {
        // Max or any other unknown value turns off both touch and button.
        enableSideCtrlByTouch_ = (ctrlType == eCtrlType.TouchAndButton || ctrlType == eCtrlType.TouchOnly);
        enableSideCtrlByButton_ = (ctrlType == eCtrlType.TouchAndButton || ctrlType == eCtrlType.ButtonOnly);
    }

    public void setDownCtrlType(int ctrlType)
    {
        enableDownCtrlByTouch_ = (ctrlType == eCtrlType.TouchAndButton || ctrlType == eCtrlType.TouchOnly);
        enableDownCtrlByButton_ = (ctrlType == eCtrlType.TouchAndButton || ctrlType == eCtrlType.ButtonOnly);
    }

	public void setButtonPlacement(int placement)
	{
		// Folds values back into range, so 4 becomes 1.
		craneCtrlBtnPlacement_ = placement % 3;
	}

    public void changeCtrlType(bool bSide, int add)
    {        
        // Steps the side or down type through the three combinations, wrapping at either end.
        if (bSide)setSideCtrlType(ctrlTypeLoop(getSideCtrlType(), add));
        else setDownCtrlType(ctrlTypeLoop(getDownCtrlType(), add));
    }

    private int ctrlTypeLoop(int current, int add)
    {
        // Wraps one step either way: 2 plus 1 gives 0, and 0 minus 1 gives -1, which becomes 2.
        int l = (current + add) % eCtrlType.Max;
        if( l < 0 ) l = eCtrlType.Max - 1;
        return l;
    }

    public void changeBtnPlacement(int add)
    {
		// Steps the placement and wraps it the same way, so MaxWide minus 1 gives Normal.
		setButtonPlacement(btnPlaceLoop(craneCtrlBtnPlacement_, add));
    }

	private int btnPlaceLoop(int current, int add)
	{
		int l = (current + add) % eBtnPlace.Max;		
		if( l < 0 ) l = eBtnPlace.Max - 1;
		return l;
	}
}
