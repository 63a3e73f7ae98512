/*
 * Runs the opening tutorial in three steps (name entry, showing the unit list, choosing a unit)
 * and then asks the part manager to move to the Menu part. setup builds the windows and the hidden
 * unit list, then starts execute. execute waits for input, then runs tutorial 1 with ctrlWaitCB as
 * its callback, but only if CheckTutorialPlayed reports it unplayed. ctrlWaitCB reads openingStep_
 * to decide which screen to show. The name and unit routines change the step and call
 * advanceTutorial(-1) to let the tutorial continue. Update times a held unit button and opens that
 * unit's detail panel after half a second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Part_Opening : PartBase {
	/// <summary>
	/// Tutorial Step
	/// </summary>
	private class eStep {
		/// <summary>
		/// Values stored in openingStep_ and switched on by ctrlWaitCB: a valid name moves
		/// NameInput to FadeOut, and ctrlWaitCB itself moves FadeOut to UnitSelect.
		/// </summary>
		public const int NameInput = 0;
		public const int FadeOut = 1;
		public const int UnitSelect = 2;
	}

	/// <summary>ボタンを押し続けてステータスウィンドウを開くための猶予時間</summary>
	private const float ONPRESS_ENABLE_TIME_ = 0.5f;


	/// <summary>ステップ</summary>
	private int openingStep_ = 0;

	/// <summary>チュートリアル</summary>
	private Tutorial tutorial_ = null;

	/// <summary>テキスト管理</summary>
	private TextMessage textMsg_ = null;

	/// <summary>名前ウィンドウ</summary>
	private MenuParts_RenameWindow nameWindow_ = null;

	/// <summary>選択確認ウィンドウ</summary>
	private MenuParts_CommonWindow commonWindow_ = null;

	/// <summary>選択済ユニットのID</summary>
	private int selectedUnit_ = -1;

	/// <summary>詳細を開くユニット</summary>
	private int selectedDitailUnit_ = -1;

	/// <summary>ユニット一覧</summary>
	private GameObject unitSelectObj_ = null;

	/// <summary>詳細画面</summary>
	private MenuParts_MonsterDetail detailParts_ = null;
	
	/// <summary>ユニット属性</summary>
	private int selectElement_ = 0;

	/// <summary>ボタン押しっぱなし時ディテール表示する処理</summary>
	private float onPressEnableTimeCurrent_ = -1.0f;

	/// <summary>フェードマネージャー</summary>
	FadeBase fade_ = null;

	// Use this for initialization
	override public IEnumerator setup(Hashtable args) {
		this.textMsg_ = TextMessage.Instance;

		GameObject bg = Instantiate (Resources.Load ("Prefabs/GUI/Menu/Panel_MenuBg")) as GameObject;
		Utility.setParent (bg, this.uiRoot.transform);
		//名前ウィンドウ
		GameObject nameWindowObj = Instantiate (Resources.Load ("Prefabs/GUI/Menu/Panel_Menu_Window")) as GameObject;
		Utility.setParent (nameWindowObj, this.uiRoot.transform);
		this.nameWindow_ = nameWindowObj.AddComponent<MenuParts_RenameWindow>();
		this.nameWindow_.SetButtonCB_Ok(OnButton_NameWindow);
		//"Label_01"が移動してしまうSimpleMessageDrawをコンポーネント外す
		Transform Label_01 = this.nameWindow_.transform.Find ("pos/S_Rename/Label_01");
		// DestroyImmediate removes the component within this frame, before the label text is
		// replaced.
		DestroyImmediate(Label_01.GetComponent<SimpleMessageDraw>());
		//名前を入力してもらうのテキストを変更する(SimpleMessageDrawを外したので)
		Label_01.GetComponent<UILabel>().text = TextMessage.Instance.getMessage( 50011 );

		// Not awaited, so setup carries on while the window initializes.
		StartCoroutine (this.nameWindow_.InitializeParts (null));

		//選択確定ウィンドウ
		GameObject objWindow = Instantiate (Resources.Load<GameObject> ("Prefabs/GUI/Battle/Panel_common_window")) as GameObject;	//003_System_result.prefabにあるので、アトラスはそちらから参照する
		Utility.setParent (objWindow, this.uiRoot.transform);
		this.commonWindow_ = objWindow.AddComponent<MenuParts_CommonWindow> ();
		StartCoroutine (this.commonWindow_.InitializeParts (null));

		//ユニット選択
		unitSelectObj_ = Instantiate (Resources.Load ("Prefabs/GUI/Menu/Panel_OP_MonsSelect")) as GameObject;
		Utility.setParent(unitSelectObj_, this.uiRoot.transform);

		// Registers this component for click, press and release events on the unit list buttons,
		// which feed the OnClick, OnPress and OnRelease handlers below.
		Utility.setupButton(unitSelectObj_, true, eButtonTrigger.Click, this);
		Utility.setupButton(unitSelectObj_, true, eButtonTrigger.Press, this);
		Utility.setupButton(unitSelectObj_, true, eButtonTrigger.Release, this);


		// Stays hidden until ctrlWaitCB is called in the FadeOut step.
		unitSelectObj_.SetActive( false );

		//詳細パネル
		GameObject ditailObj = Instantiate (Resources.Load ("Prefabs/GUI/Menu/Panel_monster_detail")) as GameObject;
		Utility.setParent(ditailObj, this.uiRoot.transform);
		// Uses the component already on the prefab if there is one, otherwise adds it.
		this.detailParts_ = ditailObj.GetComponent<MenuParts_MonsterDetail>();
		if (this.detailParts_ == null) {
			this.detailParts_ = ditailObj.AddComponent<MenuParts_MonsterDetail>();
		}
		ditailObj.SetActive( false );

		// フェードマネージャー
		GameObject fadeObj = GameObject.Find("FadeMng");
		// If FadeMng or its fade is missing, fade_ stays null and monsterDitailRoutine returns at
		// once, so the detail panel never opens.
		if( fadeObj != null ) {
			FadeMng fadeMng = fadeObj.GetComponent<FadeMng>();
			if( fadeMng != null ) {
				this.fade_ = fadeMng.getFade( FadeMng.eType.AllMask );
			}
		}

		this.openingStep_ = eStep.NameInput;
		// execute runs on its own, so setup returns right after starting it.
		StartCoroutine (this.execute ());
		yield break;
	}

	/// <summary>
	/// シーン開始待ち
	/// </summary>
	private IEnumerator execute() {
		while( !Input.enable ) {
			yield return null;
		}
		this.tutorial_ = Tutorial.Instance;

		Param_m_tutorial mTutorial = MasterData.getTutorialData( 1 );
		// With no master entry for tutorial 1, or when it has already been played, execution skips
		// straight to the transition below.
		if( mTutorial != null && !GetServer_UserDataMng.CheckTutorialPlayed( mTutorial.tutorial_id ) ) {
			yield return StartCoroutine( this.tutorial_.executeRoutine( mTutorial.tutorial_id, ctrlWaitCB ) );
		}

		//起動録画バグ対応のため追加
		LocalSaveData.Instance.addGotCraneId(1, true);

		//終了
		Hashtable args = new Hashtable();
		args["NonStopBGM"] = 0;
		// Reached only after the tutorial coroutine returns; NonStopBGM is passed to the Menu part
		// in args.
		this.partManager.requestTransition( PartManager.ePart.Menu, args );
	}

	/// <summary>
	/// パート片付け開始
	/// </summary>
	/// <returns>完了までのイテレーター</returns>
	/// <param name="args">部品に対して渡すデータの指定</param>
	/// <param name="action">部品に対して足せたいのの指定</param>
	public override IEnumerator OnDestroyCB( Hashtable args, System.Action<Hashtable> action ) {
		// チュートリアル終了の記録
		Param_m_tutorial mTutorial = MasterData.getTutorialData( 1 );
		if( mTutorial != null ) {
			// The step is posted before the base cleanup below runs.
			yield return StartCoroutine( NetworkUtility.PostTutorialStep( mTutorial.bit_flag, false ) );
		}

		yield return StartCoroutine( base.OnDestroyCB( args, action ) );
	}

	/// <summary>
	/// チュートリアルの進行の待ちから戻った後の呼び出し
	/// </summary>
	/// <param name="tutorialId">チュートリアルID</param>
	private void ctrlWaitCB( int tutorialId ) {
		// Called each time the tutorial pauses. NameInput shows the name window, FadeOut reveals
		// the unit list, UnitSelect starts the selection loop, and any other step just resumes the
		// tutorial.
		switch( this.openingStep_ ) {
		case eStep.NameInput:
			StartCoroutine(this.nameWindow_.AppearPopUp("b_in"));
			break;
		case eStep.FadeOut:
			this.unitSelectObj_.SetActive(true);
			// The step is changed before advancing, so the next pause lands in the UnitSelect
			// case.
			this.openingStep_ = eStep.UnitSelect;
			// 次のステップの指示は自戻りしてほしいため
			this.tutorial_.advanceTutorial( -1 );
			break;
		case eStep.UnitSelect:
			StartCoroutine( this.unitSelectRoutine() );
			break;
		default:
			// 次のステップの指示は自戻りしてほしいため
			this.tutorial_.advanceTutorial( -1 );
			break;
		}
	}

	/// <summary>
	/// 名前ウィンドウの確定ボタンのコールバック
	/// </summary>
	void OnButton_NameWindow()
	{
		StartCoroutine(this.updataNameRoutine());
	}

	/// <summary>
	/// 確定ボタンコールバック
	/// </summary>
	/// <returns>イテレーター</returns>
	private IEnumerator updataNameRoutine() {

		Sound.Instance.playSe(eSe.c_se1);

		string inputName = this.nameWindow_.GetInputName ();

		// -1 means valid. The invalid-string check runs second, so when both checks apply, 1387 is
		// the message shown.
		int msgNum = -1;
		//文字数が0かチェック
		if (string.IsNullOrEmpty (inputName)) {
			msgNum = 1386;
		}

		//不正な文字列が使われてないかチェック
		if (this.nameWindow_.IsInvalidString (inputName)) {
			msgNum = 1387;
		}

		if (msgNum > 0) {
			this.openInvalidNameWindow (msgNum);
			yield break;
		}

		// 通信中の処理
		Input.enable = false;
		this.partManager.showLoadingIcon( true, true );

		// 名前変更送信
		yield return StartCoroutine(NetworkUtility.ChangeUserName (inputName));

		// 通信中終了の処理
		this.partManager.showLoadingIcon( false, true );
		Input.enable = true;

		// On either failure the step stays NameInput and the name window stays open, so the player
		// can press OK again.
		if( GetServer_UserDataMng.GetUserRenameErrID() == -11 ) {
			this.openInvalidNameWindow (1341);
			yield break;
		} else if( WWWManager.Instance.getError() < 0 ) {
			yield return CommErrorWindow.Instance.errorCheck( WWWManager.Instance.getError() );
			yield break;
		}

		// The window closes only after a successful rename. The step then becomes FadeOut and the
		// tutorial resumes.
		yield return StartCoroutine(this.nameWindow_.DisapperPopUp("b_out"));

		//失敗してないので　以降の処理へ
		this.openingStep_ = eStep.FadeOut;
		// 次のステップの指示は自戻りしてほしいため
		this.tutorial_.advanceTutorial( -1 );
	}

	/// <summary>
	/// InvalidNameWindow273が表示されてるとき、もう一度UserNameInputWindow261を表示して同じ名前を入力できないようにするため
	/// </summary>
	/// <param name="msgNum">InvalidNameWindow273に表示する文章</param>
	private void openInvalidNameWindow(int msgNum)
	{
		//負けた時のため入力した名前をクリアする
		this.nameWindow_.ClearInputName();
		// Shows the message with a single OK button; the typed name has already been cleared
		// above.
		this.commonWindow_.SetWindowMainText( this.textMsg_.getMessage( msgNum ), string.Empty );
		this.commonWindow_.ChangePatten_1Button( "common_button_02" );
		this.commonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok,
			this.textMsg_.getMessage( 1342 ) );
		StartCoroutine( this.commonWindow_.AppearCommonWindowPopUp(true) );
	}

	/// <summary>
	/// ユニット選択
	/// </summary>
	private IEnumerator unitSelectRoutine() {
		// Resets the choice, then polls once per frame until a click handler stores a positive
		// unit ID.
		this.selectedUnit_ = -1;
		while( this.selectedUnit_ < 0 ) {
			yield return null;
		}

		string unitName = MasterData.getUnitData( this.selectedUnit_ ).name;
		// castCtrlCode puts the chosen unit's name into message 50012 using code 1.
		this.commonWindow_.SetWindowMainText( this.textMsg_.castCtrlCode( this.textMsg_.getMessage( 50012 ), 1, unitName ), string.Empty );
		this.commonWindow_.ChangePatten_2Button();
		// Both Yes and No go to OnButton_ConfirmUnit.
		this.commonWindow_.SetButtonCB( OnButton_ConfirmUnit );
		this.commonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes,
			this.textMsg_.getMessage( 1364 ) );
		this.commonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_No,
			this.textMsg_.getMessage( 1365 ) );
		StartCoroutine( this.commonWindow_.AppearCommonWindowPopUp() );
	}

	// 029_Menu_MosterSelect
	private void OnClick_Monster_01()
	{
		// Each click handler stores a pair: an element sent to the server on confirm, and a unit
		// ID used for the confirm text. The pairs are 101 with 1, 104 with 3, and 107 with 2.
		this.selectElement_ = 1; //地属性
		this.selectedUnit_ = 101;
		Sound.Instance.playSe(eSe.c_se1);
	}
	private void OnClick_Monster_02()
	{
		this.selectElement_ = 3;  //風属性
		this.selectedUnit_ = 104;
		Sound.Instance.playSe(eSe.c_se1);
	}
	private void OnClick_Monster_03()
	{
		this.selectElement_ = 2;  //火属性
		this.selectedUnit_ = 107;
		Sound.Instance.playSe(eSe.c_se1);
	}

	private void OnPress_Monster_01()
	{
		// Starts timing only if no press is already being timed. Storing deltaTime makes the value
		// positive, which is what Update checks for.
		if( this.onPressEnableTimeCurrent_ < 0 ) {
			this.onPressEnableTimeCurrent_ = Time.deltaTime;
			this.selectedDitailUnit_ = 101;
		}
	}

	private void OnPress_Monster_02()
	{
		if( this.onPressEnableTimeCurrent_ < 0 ) {
			this.onPressEnableTimeCurrent_ = Time.deltaTime;
			this.selectedDitailUnit_ = 104;
		}
	}

	private void OnPress_Monster_03()
	{
		if( this.onPressEnableTimeCurrent_ < 0 ) {
			this.onPressEnableTimeCurrent_ = Time.deltaTime;
			this.selectedDitailUnit_ = 107;
		}
	}

	private void OnRelease_Monster_01()
	{
		// Releasing the button cancels the timing and clears the held unit, so a short press never
		// opens the detail panel.
		this.onPressEnableTimeCurrent_ = -1.0f;
		this.selectedDitailUnit_ = -1;
	}

	private void OnRelease_Monster_02()
	{
		this.onPressEnableTimeCurrent_ = -1.0f;
		this.selectedDitailUnit_ = -1;
	}

	private void OnRelease_Monster_03()
	{
		this.onPressEnableTimeCurrent_ = -1.0f;
		this.selectedDitailUnit_ = -1;
	}

	private void Update() {
		// Presses only matter during unit selection.
		if( this.openingStep_ != eStep.UnitSelect ) {
			return;
		}
		
		if( this.onPressEnableTimeCurrent_ > 0 ) {
			this.onPressEnableTimeCurrent_ += Time.deltaTime;
			// Example: at 0.016 s per frame, the total passes 0.5 after about 31 frames. Resetting
			// to -1 means one press opens the detail panel only once.
			if( this.onPressEnableTimeCurrent_ > ONPRESS_ENABLE_TIME_ ) {
				this.onPressEnableTimeCurrent_ = -1.0f;
				Sound.Instance.playSe(eSe.c_se1);
				StartCoroutine( this.monsterDitailRoutine() );
			}
		}
	}

	/// <summary>
	/// 選択確定ボタンのコールバック
	/// </summary>
	/// <param name="buttonType">ボタンタイプ</param>
	private void OnButton_ConfirmUnit( MenuParts_CommonWindow.eCommonWindowButtonType buttonType ) {
		// Yes plays c_se1, any other button plays c_se2; both then close the window.
		if( buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes ) {
			Sound.Instance.playSe(eSe.c_se1);
		}
		else {
			Sound.Instance.playSe(eSe.c_se2);
		}
		StartCoroutine( this.closeConfirmRoutine( buttonType ) );
	}

	/// <returns>イテレータ</returns>
	/// <param name="buttonType">ボタンタイプ</param>
	private IEnumerator closeConfirmRoutine( MenuParts_CommonWindow.eCommonWindowButtonType buttonType ) {
		// The confirm window closes before anything else happens.
		yield return StartCoroutine( this.commonWindow_.DisapperCommonWindowPopUp( "out" ) );

		if( buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes ) {
			Input.enable = false;
			// 通信中の処理
			this.partManager.showLoadingIcon( true, true );

			WWWManager wwwMng = WWWManager.Instance;

			wwwMng.initRequest();
			// Sends the element stored by the click handler, not the unit ID.
			wwwMng.addPostParameter("select_element",this.selectElement_.ToString());
			wwwMng.sendRequest( URL.SELECT_DEFAULT_UNIT_PARTY );
			while( !wwwMng.isDone() ) {
				yield return null;
			}

			// 通信中終了の処理
			this.partManager.showLoadingIcon( false, true );
			Input.enable = true;
			// On a request error, the error window is shown and selection starts again.
			if( wwwMng.getError() < 0 ) {
				yield return CommErrorWindow.Instance.errorCheck( wwwMng.getError() );
				StartCoroutine( this.unitSelectRoutine() );
				yield break;
			}
			// User units and then the party are fetched again before the tutorial is allowed to
			// continue.
			yield return StartCoroutine( GetServer_UserUnitMng.GetServer_UserUnits(false) );
			yield return StartCoroutine( GetServer_UserUnitMng.GetServer_UserUnitParty() );

			this.tutorial_.advanceTutorial( -1 );
			GetServer_UserUnitMng.SetGotUnitUpdate();
		}
		else {
			// Choosing No restarts the loop, which clears selectedUnit_ so a new click is needed.
			StartCoroutine( this.unitSelectRoutine() );
		}
	}

	/// <summary>
	/// モンスター詳細パネルの表示と閉じ
	/// </summary>
	/// <returns>イテレータ</returns>
	private IEnumerator monsterDitailRoutine() {
		// Does nothing if no unit is held or if the fade or detail panel is missing.
		if( this.selectedDitailUnit_ == -1 || this.fade_ == null || this.detailParts_ == null ) {
			yield break;
		}

		this.fade_.gameObject.SetActive( true );
		// Input is blocked only while the fade runs.
		Input.enable = false;
		yield return StartCoroutine( this.fade_.startFadeOut() );
		Input.enable = true;

		// The detail view gets a temporary level 1 unit built from the held master ID.
		Param.UserUnit detailUnit = new Param.UserUnit();

		detailUnit.m_unit_id = this.selectedDitailUnit_;
		detailUnit.level = 1;
		// The list and tutorial panels are hidden while the detail is open, and restored after it
		// closes.
		this.unitSelectObj_.SetActive( false );
		Tutorial.Instance.SetTutorialPanelsEnable( false );
		Vector4 anchorOffset = new Vector4(-250, -350, 185, 85);
		yield return StartCoroutine( this.detailParts_.MonsterDetailRoutine_NoMenuPart( detailUnit, this.fade_, anchorOffset, true ) );
		this.unitSelectObj_.SetActive( true );
		Tutorial.Instance.SetTutorialPanelsEnable( true );
		this.fade_.gameObject.SetActive( true );
		Input.enable = false;
		yield return StartCoroutine( this.fade_.startFadeIn() );
		Input.enable = true;
		// Cleared only after the fade back in has finished.
		this.selectedDitailUnit_ = -1;
	}
}
