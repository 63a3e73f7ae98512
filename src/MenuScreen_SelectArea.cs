/*
 * Runs the quest area-selection menu. InitializeMenu loads user quests, finds the area-select and
 * common-window parts, wires every map button and then starts execute without waiting for it.
 * execute unlocks the area icons and then blocks on two capacity checks, unit box first and crane
 * box second. Each check keeps a popup open until a callback clears the shared
 * enableExtensionRoutine flag, then checks the counts again. Capacity extension goes through
 * OnButton_ShopLimitDraw, the yes/no prompt, the core-stone check and exchangeRoutine, which share
 * shopLimitInfo_ and isUnitLimitExtend_. Map buttons record SelectIconIdx_ so that FinalizeTween
 * can zoom into the chosen icon.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Param;

public class MenuScreen_SelectArea : MenuScreenBase {

	/// <summary>
	/// Prefab paths this screen opens. Index 0 is also used to find the area-select part by file
	/// name, so it must stay the area-select panel.
	/// </summary>
	private string[]				useMenuParts_ = new string[]{ "Prefabs/GUI/Quest/Panel_map_area_select" };
	/// <summary>
	/// GameObjects returned for useMenuParts_, index for index. The array is created only when
	/// missing or empty, so it is reused if InitializeMenu runs again.
	/// </summary>
	private GameObject[]			menuPartsObj_;
	private MenuParts_AreaSelect 	menuParts_AreaSelect_;
	private MenuParts_CommonWindow	menuParts_CommonWindow_;
	private MenuParts_MainUI		mainParts_;


	/// <summary>
	/// Icon the player picked, or -1 for none. FinalizeTween plays the zoom only when this is above
	/// -1; the dimensional button sets it to 0.
	/// </summary>
	private int						SelectIconIdx_ = -1;
	/// <summary>
	/// Quest list taken at initialization. While it is null, map buttons move on without passing
	/// "UserQuestData".
	/// </summary>
	private UserQuest[]				getUserQuest_;
	
	/// <summary>
	/// Wait flag shared by execute and the popup callbacks. execute sets it before showing a
	/// box-over popup and spins until a callback clears it, then checks the counts again.
	/// </summary>
	private bool					enableExtensionRoutine;
	/// <summary>
	/// Which box the current extension is for: true for units, false for cranes.
	/// OnButton_ShopLimitDraw sets it, and exchangeRoutine reads it to choose the URL and the limit
	/// entry.
	/// </summary>
	private bool					isUnitLimitExtend_;
	/// <summary>
	/// Limit info fetched by OnButton_ShopLimitDraw. Only the first unit_limit or cranebox_limit
	/// entry is read. exchangeRoutine moves it forward locally after a successful purchase.
	/// </summary>
	private ShopLimitInfo			shopLimitInfo_;


	public MenuScreen_SelectArea(){}



	/// <summary>
	/// Sets up the screen's parts and callbacks, then starts execute without waiting for it, so it
	/// returns while the box checks are still running.
	/// </summary>
	public override IEnumerator InitializeMenu( MenuManager menuManager , Hashtable args ){

		if( Tutorial.Instance.isActive() ){
			// The end-of-tutorial callback is registered only when tutorial 8 has been played and
			// tutorial 23 has not.
			Tutorial.Instance.advanceTutorial( -1 );
			
			// クレーン強化チュートリアル未再生時
			if( GetServer_UserDataMng.CheckTutorialPlayed( 8 ) &&
				!GetServer_UserDataMng.CheckTutorialPlayed( 23 ) ){
				// 全チュートリアル終了コールバック登録
				Tutorial.Instance.SetTutorialOnDisable( OnCranePowerupTutorialEnd_CB );
			}
		}

		yield return StartCoroutine( base.InitializeMenu( menuManager , args ) );

		// Fetches quests from the server only when the manager's flag asks for it; otherwise the
		// cached list is used as is. The loading icon covers the wait.
		if( GetServer_UserQuestMng.GetServer_UserQuest_falg() ){
			menuManager_.showLoadingIcon( true );
			yield return StartCoroutine( GetServer_UserQuestMng.GetServer_UserQuest( false ) );
			menuManager_.showLoadingIcon( false );
		}
		getUserQuest_ = GetServer_UserQuestMng.GetUserQuest();



		if (menuPartsObj_ == null || menuPartsObj_.Length == 0) {
			menuPartsObj_ = new GameObject[useMenuParts_.Length];
		}
		for (int i = 0; i < useMenuParts_.Length; i++) {
			menuPartsObj_[i] = menuManager.GetMenuParts(useMenuParts_[ i ]);
			menuPartsObj_[i].SetActive(true);
		}

		menuParts_CommonWindow_ = menuManager_.GetMenuPartsComponent<MenuParts_CommonWindow>( "Prefabs/GUI/Battle/Panel_common_window" );
		mainParts_ = menuManager_.getMainUI().GetComponent<MenuParts_MainUI>();

		for( int i = 0; i < menuPartsObj_.Length; i++ ){
			// Matches the object name to the prefab file name. For
			// "Prefabs/GUI/Quest/Panel_map_area_select", Path.GetFileName gives
			// "Panel_map_area_select".
			if( menuPartsObj_[i].name == Path.GetFileName( useMenuParts_[0] ) ){
				menuParts_AreaSelect_ = menuPartsObj_[i].GetComponent<MenuParts_AreaSelect>();
			}
		}

		mainParts_.SetScreenInfo( TextMessage.Instance.getMessage( 40012 ) );
		// The common window's setup is started but not awaited. Its reference is added to args
		// before the area-select part initializes, so that part receives it. Hashtable.Add throws
		// if args already holds "partsCommon".
		StartCoroutine( menuParts_CommonWindow_.InitializeParts( args ) );
		args.Add( "partsCommon" , menuParts_CommonWindow_ );
		yield return StartCoroutine( menuParts_AreaSelect_.InitializeParts( args ) );


		SelectIconIdx_ = -1;
		// ボタンコールバック
		for( int i = 0; i < menuParts_AreaSelect_.GetMapNum(); i++ ){
			// Every map index gets all seven icon slots and the dimensional button. The callback
			// receives the index given here as its first argument.
			menuParts_AreaSelect_.SetButtonCB_Icon01( OnButton_MapIcon , i );
			menuParts_AreaSelect_.SetButtonCB_Icon02( OnButton_MapIcon , i );
			menuParts_AreaSelect_.SetButtonCB_Icon03( OnButton_MapIcon , i );
			menuParts_AreaSelect_.SetButtonCB_Icon04( OnButton_MapIcon , i );
			menuParts_AreaSelect_.SetButtonCB_Icon05( OnButton_MapIcon , i );
			menuParts_AreaSelect_.SetButtonCB_Icon06( OnButton_MapIcon , i );
			menuParts_AreaSelect_.SetButtonCB_Icon07( OnButton_MapIcon , i );
			menuParts_AreaSelect_.SetButtonCB_Dimensional( OnButton_MapDimensional, i );
		}
		menuParts_AreaSelect_.SetButtonCB_RankingBanner( OnButton_OpenRanking );

		StartCoroutine( execute() );
	}


	/// <summary>
	/// Gates the screen on unit and crane capacity, then listens for the back key until a
	/// transition is requested.
	/// </summary>
	protected override IEnumerator execute(){

		yield return StartCoroutine( base.execute() );

		Debug.Log( "MenuScreen SelectArea start." );
		yield return StartCoroutine( menuParts_AreaSelect_.UnlockAreaIcon() );
		menuParts_AreaSelect_.EnableArrowAndPageIcon( true );

		enableExtensionRoutine = false;
		// Uses a while rather than an if: after each dismissal the unit count is compared with
		// unit_max again, so the popup comes back for as long as the box still overflows.
		while (GetServer_UserUnitMng.GetUserUnit().Length > GetServer_UserDataMng.GetUserData().unit_max)			// ユニットBOXオーバー
		{
			enableExtensionRoutine = true;

			// 共通ウィンドウ初期化
			menuParts_CommonWindow_.Set3Button_NormalVersion();	// 注意事項テキスト含まない
			// Left, center and right lead to upgrade, sale and extension in UnitBoxOver. Any other
			// button type returns the player to Home.
			menuParts_CommonWindow_.ChangePatten_3Button();
			menuParts_CommonWindow_.SetWindowMainText( TextMessage.Instance.getMessage( 3550 ) , string.Empty );
			menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left , TextMessage.Instance.getMessage( 3551 ) );
			menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center , TextMessage.Instance.getMessage( 3552 ) );
			menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right , TextMessage.Instance.getMessage( 3553 ) );
			menuParts_CommonWindow_.SetButtonCB( OnButtonCB_UnitBoxOver );

			yield return StartCoroutine( menuParts_CommonWindow_.AppearCommonWindowPopUp() );

			// Callbacks that request a screen transition do not clear the flag. Callbacks that
			// stay on this screen do, such as "no", the limit notice or a finished purchase, and
			// that lets the loop re-check the count.
			while (enableExtensionRoutine)
			{
				yield return null;
			}
		}
		enableExtensionRoutine = false;

		// ユニットボックス拡張完了また拡張の必要なしの場合
		if (menuParts_CommonWindow_.gameObject.activeSelf)
		{
			yield return StartCoroutine( menuParts_CommonWindow_.DisapperCommonWindowPopUp( "out" ) );
		}


		// Same pattern as the unit loop, comparing scheduled cranes against crane_max with
		// CraneBoxOver as the handler.
		while (GetServer_UserCraneMng.GetUserCraneInSchedule().Length > GetServer_UserDataMng.GetUserData().crane_max)		// クレーンBOXオーバー
		{
			enableExtensionRoutine = true;

			// 共通ウィンドウ初期化
			menuParts_CommonWindow_.ChangePatten_3Button();
			// Turns the sprite-less button mode off for this popup. CraneBoxOver and FinalizeTween
			// turn it back on.
			menuParts_CommonWindow_.Switch2ButtonTypeNoButtonSprite( false );	// ボタンにスプライトがなければスプライト有の共通ボタン表示.
			menuParts_CommonWindow_.SetWindowMainText( TextMessage.Instance.getMessage( 4450 ) , string.Empty );
			menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left , TextMessage.Instance.getMessage( 4453 ) );
			menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center , TextMessage.Instance.getMessage( 4451 ) );
			menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right , TextMessage.Instance.getMessage( 4452 ) );
			menuParts_CommonWindow_.SetButtonCB( OnButtonCB_CraneBoxOver );

			yield return StartCoroutine( menuParts_CommonWindow_.AppearCommonWindowPopUp() );
			while( enableExtensionRoutine ){
				yield return null;
			}
		}
		enableExtensionRoutine = false;

		// クレーンボックス拡張完了また拡張の必要なしの場合
		if (menuParts_CommonWindow_.gameObject.activeSelf)
		{
			yield return StartCoroutine( menuParts_CommonWindow_.DisapperCommonWindowPopUp( "out" ) );
		}


		while( true ){
			// The back key works only when input is enabled and no tutorial is running. It
			// requests Home once and ends the coroutine.
			if( Input.GetKeyUp( KeyCode.Escape ) && Input.enable && !Tutorial.Instance.isActive() ){
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.Home , null , FadeMng.eType.AllMask , false );
				break;
			}

			yield return null;
		}
	}



	/// <summary>
	/// Runs when the screen leaves. It plays the zoom into the picked icon only if a map button set
	/// SelectIconIdx_, then restores the button-sprite mode and moves the tutorial on.
	/// </summary>
	public override IEnumerator FinalizeTween(){
		menuParts_AreaSelect_.FinalizeParts();
		if( SelectIconIdx_ > -1 ){
			yield return StartCoroutine( menuParts_AreaSelect_.EnterAreaScaling( SelectIconIdx_ ) );
		}

		menuParts_CommonWindow_.Switch2ButtonTypeNoButtonSprite( true );	// ボタンにスプライトがあればデフォルトで使用する
		Tutorial.Instance.advanceTutorial( -1 );
	}



	/// <summary>
	/// Records iconIdx for the zoom in FinalizeTween and passes the area's quest data to the
	/// dungeon screen only if quests were loaded.
	/// </summary>
	public void OnButton_MapIcon( int AreaId , int iconIdx ){
		Sound.Instance.playSe( eSe.c_se1 );

		Debug.Log( "エリアID = " + AreaId );
		SelectIconIdx_ = iconIdx;
		Hashtable args = new Hashtable();
		if( getUserQuest_ != null ){
			args.Add( "UserQuestData" , GetServer_UserQuestMng.GetUserQuestFromAreaId( AreaId ) );
		}

		menuManager_.MenuRequestTransition( MenuManager.eMenuType.SelectDungeon , args , FadeMng.eType.AllMask , false );
	}

	/// <summary>
	/// Looks for the first loaded quest with area_id 1 and goes to the dungeon screen only if one
	/// is found. With no match, or with no quest list, only the sound plays. The zoom always
	/// targets icon 0.
	/// </summary>
	public void OnButton_MapDimensional( int AreaIdx, int iconIdx ) {
		Sound.Instance.playSe(eSe.c_se1);

		Debug.Log("エリアID = " + 1);
		SelectIconIdx_ = 0;
		Hashtable args = new Hashtable();
		if( getUserQuest_ != null ) {
			UserQuest userQuest = null;
			for( int i = 0; i < getUserQuest_.Length; i++ ) {
				if (getUserQuest_[i].area_id == 1) { // エリアID指定で特殊ダンジョンを取得
					userQuest = getUserQuest_[i];
					break;
				}
			}
			
			if( userQuest != null ) {
				args.Add("UserQuestData", userQuest);
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.SelectDungeon, args, FadeMng.eType.AllMask, false);
			}
		}
	}



	private void OnButton_OpenRanking(){
		Sound.Instance.playSe( eSe.c_se1 );
		
		mainParts_.SetUnderIconStartAnimation( MenuParts_MainUI.eButton.Base );
		Hashtable args = new Hashtable();
		args.Add( "init_draw_ranking_menu", true );
		// Passes this screen's type as the back target and asks the colosseum screen to open its
		// ranking view first.
		args.Add( "back_menu_type", MenuManager.eMenuType.SelectArea );
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.ColosseumSelect, args, FadeMng.eType.AllMask, false );
	}



	/// <summary>共通ウィンドウテンプレボタン</summary>
	/// <param name="buttonType">ボタン種類</param>
	private void OnButtonCB_UnitBoxOver( MenuParts_CommonWindow.eCommonWindowButtonType buttonType ){
		// The window invokes the callback without waiting, so the work runs in its own coroutine.
		StartCoroutine( UnitBoxOver( buttonType ) );
	}


	/// <summary>ユニットボックスオーバコールバック</summary>
	/// <param name="buttonType">ボタン種類</param>
	private IEnumerator UnitBoxOver( MenuParts_CommonWindow.eCommonWindowButtonType buttonType ){
		
		// The popup closes before the choice is handled. For a locked feature the closed notice is
		// awaited before going Home.
		yield return StartCoroutine( menuParts_CommonWindow_.DisapperCommonWindowPopUp( "out" ) );
		
		switch( buttonType ){
		
		//ユニット強化へ
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left:
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Team_Upgrade ) ){ // ユニット強化機能が開放されていないとき
				Sound.Instance.playSe( eSe.c_se2 );
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.Home , null , FadeMng.eType.AllMask , false );
			}else{ // ユニットBOXオーバーからの容量拡張からユニット強化へ
				Sound.Instance.playSe( eSe.c_se1 );
				menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation( MenuParts_MainUI.eButton.Monster );
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.MonsterPowerUp , null , FadeMng.eType.AllMask , false );
			}
			break;
		
		//売却へ
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center:
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Team_Sell ) ){ // ユニット売却機能が開放されていないとき
				Sound.Instance.playSe( eSe.c_se2 );
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.Home , null , FadeMng.eType.AllMask , false );
			}else{ // ユニットBOXオーバーからの容量拡張から売却へ
				Sound.Instance.playSe( eSe.c_se1 );
				menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation( MenuParts_MainUI.eButton.Monster );
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.MonsterSale , null , FadeMng.eType.AllMask , false );
			}
			break;
		
		//容量拡張
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right:		
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Shop_Unitbox ) ){ // ショップ容量拡張機能が開放されていないとき
				Sound.Instance.playSe( eSe.c_se2 );
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.Home , null , FadeMng.eType.AllMask , false );
			}else{ // ショップ容量拡張機能が開放されているとき
				Sound.Instance.playSe( eSe.c_se1 );
				// Extension stays on this screen. The prompt it opens decides later whether
				// enableExtensionRoutine is cleared.
				StartCoroutine ( OnButton_ShopLimitDraw(true) );
			}
			break;
		
		//万が一バックボタンが押された場合
		default:
			// A button type other than the three shown lands here and returns the player to Home.
			menuManager_.MenuRequestTransition( MenuManager.eMenuType.Home , null , FadeMng.eType.AllMask , false );
			break;
		}
	}
	
	/// <summary>共通ウィンドウテンプレボタン</summary>
	/// <param name="buttonType">ボタン種類</param>
	private void OnButtonCB_CraneBoxOver( MenuParts_CommonWindow.eCommonWindowButtonType buttonType ){
		StartCoroutine( CraneBoxOver( buttonType ) );
	}
	
	/// <summary>クレーンボックスオーバコールバック</summary>
	/// <param name="buttonType">ボタン種類</param>
	private IEnumerator CraneBoxOver( MenuParts_CommonWindow.eCommonWindowButtonType buttonType ){
		// Resets the sprite mode that execute switched off for the crane popup, before the window
		// closes.
		menuParts_CommonWindow_.Switch2ButtonTypeNoButtonSprite( true );	// 次回ウィンドウ表示の時ボタンスプライトをデフォルトで表示する.

		yield return StartCoroutine( menuParts_CommonWindow_.DisapperCommonWindowPopUp( "out" ) );
		
		switch( buttonType ){
		
		//クレーンlab組み合わせへ
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left:
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Base_Cranelab_Mix ) ){ // クレーン組み合わせ機能が開放されていないとき
				Sound.Instance.playSe( eSe.c_se2 );
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.Home , null , FadeMng.eType.AllMask , false );
			}else{ // クレーンBOXオーバーからクレーンlab組み合わせへ
				Sound.Instance.playSe( eSe.c_se1 );
				menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation( MenuParts_MainUI.eButton.Base );
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.CraneLabMix , null , FadeMng.eType.AllMask , false );
			}
			break;
			
		//クレーン分解へ
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center:
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Base_Cranelab_Sell ) ){ // クレーン分解機能が開放されていないとき
				Sound.Instance.playSe( eSe.c_se2 );
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.Home , null , FadeMng.eType.AllMask , false );
			}else{ // クレーンBOXオーバーからクレーンlab分解へ
				Sound.Instance.playSe( eSe.c_se1 );
				menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation( MenuParts_MainUI.eButton.Base );
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.CraneLabDecomposition , null , FadeMng.eType.AllMask , false );
			}
			break;
		
		//容量拡張
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right:
			// Extension is the only branch that stays here; the others request a transition.
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Shop_Cranebox ) ){ // ショップ容量拡張機能が開放されていないとき
				Sound.Instance.playSe( eSe.c_se2 );
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.Home , null , FadeMng.eType.AllMask , false );
			}else{ // ショップ容量拡張機能が開放されているとき
				Sound.Instance.playSe( eSe.c_se1 );
				StartCoroutine ( OnButton_ShopLimitDraw(false) );
			}
			break;
		}
	}
	
	/// <summary>共通ウィンドウテンプレボタン/容量拡張、コア石足りるかチェック、アニメションウインドウ表示ためのルート</summary>
	/// <param name="isUnitBox">ユニットボックスの場合true</param>
	IEnumerator OnButton_ShopLimitDraw( bool isUnitBox ) {
		
		int 	before		 = 0;
		int 	after		 = 0;
		string	dialogMsg	 = string.Empty;
		TextMessage textMsg  = TextMessage.Instance;
		
		
		// Stored for exchangeRoutine, which runs later from the yes callback and has no parameter.
		isUnitLimitExtend_ = isUnitBox;
		
		// Input is blocked during the fetch. The payment callback is ignored, and only the limit
		// info is kept.
		Input.enable = false;
		menuManager_.EnableLoadingIcon( true );
		yield return StartCoroutine( NetworkUtility.GetShopLimitInfo(
										(ShopLimitInfo a) =>{ shopLimitInfo_ = a;  },
										(TotalPayment b) => { } ) );
		menuManager_.EnableLoadingIcon( false );
		Input.enable = true;
		
		//ウィンドウが表示されていた場合に消す
		if ( menuParts_CommonWindow_.gameObject.activeSelf ) {
			yield return StartCoroutine( menuParts_CommonWindow_.DisapperCommonWindowPopUp( "out" ) );
		}
		
		
		
		if( isUnitBox ){
			dialogMsg = textMsg.getMessage( 5050 );
			
			before 	  = shopLimitInfo_.unit_limit[0].before_num;
			after	  = shopLimitInfo_.unit_limit[0].after_num;
		} else {
			dialogMsg = textMsg.getMessage( 5060 );
			
			before 	= shopLimitInfo_.cranebox_limit[0].before_num;
			after	= shopLimitInfo_.cranebox_limit[0].after_num;
		}
		
		// Placeholders 1 and 2 are filled only when both numbers are positive. For example, before
		// 100 and after 110 puts 100 and 110 into the message. If either is 0, the message is
		// shown as stored.
		if ( before > 0 && after > 0 ) {
			dialogMsg = textMsg.castCtrlCode( textMsg.castCtrlCode( dialogMsg, 1, before.ToString() ), 2, after.ToString() );
		}
		
		
		// 限界突破可能な場合
		if ( before != after ) {
			menuParts_CommonWindow_.SetWindowMainText( dialogMsg, string.Empty );
			menuParts_CommonWindow_.ChangePatten_2Button();
			menuParts_CommonWindow_.SetButtonCB( OnButton_ShopLimit_YesNo );
			menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage( (int)TextMessage.eID.eID_menu_common_yes ) );
			menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg.getMessage( (int)TextMessage.eID.eID_menu_common_no ));
			
			StartCoroutine( menuParts_CommonWindow_.AppearCommonWindowPopUp() );
		
		} else {
			// 限界突破不可能
			
			string limitMsg = string.Empty;
			if (isUnitBox) {
				limitMsg = TextMessage.Instance.getMessage( 5052 );
			} else {
				limitMsg = TextMessage.Instance.getMessage( 5062 );
			}
			
			menuParts_CommonWindow_.SetWindowMainText( limitMsg, string.Empty);
			menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
			// The single OK button has no callback. The loop below waits for isWindowPopUp_ to
			// drop and then releases execute.
			menuParts_CommonWindow_.SetButtonCB( null );
			menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage( (int)TextMessage.eID.eID_menu_common_ok ) );
			StartCoroutine( menuParts_CommonWindow_.AppearCommonWindowPopUp( true ) );
			
			while( menuParts_CommonWindow_.isWindowPopUp_ ){
				yield return null;
			}
			enableExtensionRoutine = false;
			yield break;
		}
	}
	
	
	/// <summary>
	/// Raises the button shop limit yes no event.
	/// </summary>
	/// <param name="buttonType">Button type.</param>
	void OnButton_ShopLimit_YesNo( MenuParts_CommonWindow.eCommonWindowButtonType buttonType ) {
		// Runs the answer in a coroutine, because a locked feature waits on the closed notice.
		StartCoroutine( OnButton_ShopLimit_YesNo_Routine( buttonType ) );
	}
	
	/// <summary>
	/// Raises the button shop limit yes no routine event.
	/// </summary>
	/// <param name="buttonType">Button type.</param>
	/// <returns>A coroutine.</returns>
	private IEnumerator OnButton_ShopLimit_YesNo_Routine( MenuParts_CommonWindow.eCommonWindowButtonType buttonType ) {
		
		
		// はいの場合
		if( buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes ){
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Shop_Unitbox ) ){ // ショップ容量拡張機能が開放されていないとき
				Sound.Instance.playSe( eSe.c_se2 );
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.Home , null , FadeMng.eType.AllMask , false );
			}else{ // ショップ容量拡張機能が開放されているとき
				Sound.Instance.playSe( eSe.c_se1 );
				
				// Needs one core stone. When short, openNotEnoughCoreStone has already shown its
				// own prompt, and that prompt's callback decides about the flag.
				if ( openNotEnoughCoreStone( 1 ) ) {
					
					yield break;
				}
				
				// Started without waiting. exchangeRoutine shows the result window, and its OK
				// button clears the flag.
				StartCoroutine( exchangeRoutine() );
			}
			
			
		// いいえの場合
		} else {
			Sound.Instance.playSe( eSe.c_se2 );
			// "No" releases execute, which then checks the box counts again.
			enableExtensionRoutine = false;
		}
		
	}
	
	/// <summary>
	/// 交換の個数に対してコア石足りるかチェックの処理
	/// </summary>
	/// <param name="need_num">需要数量</param>
	/// <returns>足りない場合はtrueを足りる場合はfalseを返す</returns>
	bool openNotEnoughCoreStone( int need_num ) {
		
		UserData data = GetServer_UserDataMng.GetUserData();
		int 	 haveCore = data.free_corestone_now + data.pay_corestone_now;
		
		// 所持数量は交換に必要数量以上の場合
		if( haveCore >= need_num ){
			return false;
		}
		
		// ウィンドウを表示
		menuParts_CommonWindow_.SetWindowMainText( TextMessage.Instance.getMessage( (int)TextMessage.eID.exchange_0 ), string.Empty );
		menuParts_CommonWindow_.ChangePatten_2Button();
		// Button callbacks replace the previous ones, so "yes" and "no" here go to the shortage
		// handler and not to the extension prompt.
		menuParts_CommonWindow_.SetButtonCB( OnButton_CommonWindow_NotEnoughCoreStone );
		menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage( (int)TextMessage.eID.eID_menu_common_yes ) );
		menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage( (int)TextMessage.eID.eID_menu_common_no ) );
		StartCoroutine( menuParts_CommonWindow_.AppearCommonWindowPopUp() );
		
		return true;
	}
	
	
	/// <summary>
	/// 共通ウインドウコア石足りないコールバック
	/// </summary>
	/// <param name="buttonType">Button type.</param>
	private void OnButton_CommonWindow_NotEnoughCoreStone( MenuParts_CommonWindow.eCommonWindowButtonType buttonType ) {
		
		// はいの場合
		if( buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes ){
			// When the shop is locked, this branch hides the window, shows the closed-function
			// notice and returns without moving to the shop.
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Shop ) ){ // ショップ機能が開放されていないとき
				
				// The window is closed without waiting, and the flag is cleared so execute
				// resumes.
				StartCoroutine( menuParts_CommonWindow_.DisapperCommonWindowPopUp( "out" ) );
				
				Sound.Instance.playSe( eSe.c_se2 );
				enableExtensionRoutine = false;
				ClosedFuncWindow.Instance.openAndCloseWait();
				return;
			}
			
			// ショップへ
			StartCoroutine( menuParts_CommonWindow_.DisapperCommonWindowPopUp( "out" ) );
			Sound.Instance.playSe( eSe.c_se1 );
			// Going to the shop leaves enableExtensionRoutine set; the transition moves the player
			// off this screen.
			menuManager_.MenuRequestTransition( MenuManager.eMenuType.ShopListSelect , null , FadeMng.eType.AllMask , false );
			
		// いいえの場合
		} else {
			
			Sound.Instance.playSe( eSe.c_se2 );
			// Declining the shop releases the box check the same way as the other "no" answers.
			enableExtensionRoutine = false;
		}
	}
	
	/// <summary>
	/// 共通ウィンドウボタンはいを押した時のルート
	/// </summary>
	/// <returns>The routine.</returns>
	IEnumerator exchangeRoutine() {
		
		string url;
		if ( isUnitLimitExtend_ ) {
			url = URL.SHOP_UNIT_EXTEND;
		} else {
			url = URL.SHOP_CRANEBOX_EXTEND;
		}
		
		TextMessage textMsg = TextMessage.Instance;
		
		Input.enable = false;
		
		// Input stays disabled for the whole request, so the window cannot be used twice during
		// it.
		yield return StartCoroutine( NetworkUtility.shopExtendCommon( url ) );
		
		Input.enable = true;
		
		
		// 通信成功
		if( WWWManager.Instance.getError() >= 0 ){
			
			menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
			menuParts_CommonWindow_.SetButtonCB( OnButton_CommonWindowCloceShop );
			menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg.getMessage( (int)TextMessage.eID.eID_menu_common_ok ) );
			
			int diff = 0;
			
			if ( isUnitLimitExtend_ ) {
				// Moves the cached limit forward by one step of the same size without fetching
				// again. For example, before 100 and after 110 gives diff 10, then before becomes
				// 110 and after 120, and the message shows 110.
				diff = shopLimitInfo_.unit_limit[0].after_num - shopLimitInfo_.unit_limit[0].before_num;
				shopLimitInfo_.unit_limit[0].before_num = shopLimitInfo_.unit_limit[0].after_num;
				shopLimitInfo_.unit_limit[0].after_num += diff;
				menuParts_CommonWindow_.SetWindowMainText( textMsg.castCtrlCode( textMsg.getMessage( 5051 ), 1, shopLimitInfo_.unit_limit[0].before_num.ToString() ), string.Empty );
			} else {
				diff = shopLimitInfo_.cranebox_limit[0].after_num - shopLimitInfo_.cranebox_limit[0].before_num;
				shopLimitInfo_.cranebox_limit[0].before_num = shopLimitInfo_.cranebox_limit[0].after_num;
				shopLimitInfo_.cranebox_limit[0].after_num += diff;
				menuParts_CommonWindow_.SetWindowMainText( textMsg.castCtrlCode( textMsg.getMessage( 5061 ), 1, shopLimitInfo_.cranebox_limit[0].before_num.ToString() ), string.Empty );
			}
			
			// Redraws the top status bar from the current user data so the stone count shown
			// matches after the purchase.
			menuManager_.getMainUI().GetComponent<MenuParts_MainUITopStatus>().SetUserParameter( GetServer_UserDataMng.GetUserData() );
			StartCoroutine( menuParts_CommonWindow_.AppearCommonWindowPopUp() );
			
		} else {
			// On failure the flag is left set, so execute keeps waiting while the error window is
			// handled.
			yield return CommErrorWindow.Instance.errorCheck( WWWManager.Instance.getError() );
		}
		
	}
	
	/// <summary>
	/// 共通ウインドウじょうきょうとくはつOKコールバック
	/// </summary>
	/// <param name="buttonType">Button type.</param>
	private void OnButton_CommonWindowCloceShop( MenuParts_CommonWindow.eCommonWindowButtonType buttonType ) {
		// OK on the result window clears the flag. execute then compares the counts against the
		// limits again.
		Sound.Instance.playSe( eSe.c_se1 );
		enableExtensionRoutine = false;
	}
	
	/// <summary>
	/// クレーン強化チュートリアル終了コールバック
	/// </summary>
	void OnCranePowerupTutorialEnd_CB( int tutorial_id ){
		// Registered in InitializeMenu. It is called when the tutorials end, and the tutorial id
		// passed in is not used.
		StartCoroutine( CranePowerupTutorialFinish() );
	}
	
	/// <summary>
	/// クレーン強化チュートリアル終了
	/// </summary>
	/// <returns>The tutorial start.</returns>
	private IEnumerator CranePowerupTutorialFinish(){	
		// チュートリアル送信
		Param_m_tutorial m_tutorial = MasterData.getTutorialData( 23 );
		// Stops quietly when the master data has no entry for tutorial 23, so nothing is posted or
		// fetched again.
		if( m_tutorial == null )yield break;
		
		// Sends the tutorial bit first and then fetches crane data again, with input blocked, and
		// then user data. NoahReview runs last, after both fetches have finished.
		yield return StartCoroutine( NetworkUtility.PostTutorialStep( m_tutorial.bit_flag , false ) );
		Input.enable = false;
		// クレーン情報の再取得
		yield return StartCoroutine( GetServer_UserCraneMng.GetServer_UserCrane( true , true , false ) );
		Input.enable = true;
		// 所持効果情報の再取得
		yield return StartCoroutine( GetServer_UserDataMng.GetServer_UserData( true , false ) );
		
		NoahHandler.Instance.NoahReview();
	}

}
