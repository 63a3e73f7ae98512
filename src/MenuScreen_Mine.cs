/*
 * Loads the player's mine list from the server and shows it; once a mine is picked, it checks unit
 * and crane box capacity, fetches that mine's item list and switches to crane-preset selection.
 * Choosing a crane saves pre-battle data and starts the battle part. InitializeMenu fills the part
 * references (main UI, mine list, crane select, detail panels, common window), and every later
 * handler relies on them, so it must finish first. The single common window is reused for every
 * dialog, and each handler sets its text, button pattern and callback before showing it. While a
 * box-full dialog is open, mineChoice polls enableExtensionRoutine, and the dialog callbacks clear
 * it when the player cancels or finishes an extension.
 */
using UnityEngine;
using System.Collections;

//ゲーム画面　継承クラス（各画面ごとに処理を記述する）
public class MenuScreen_Mine : MenuScreenBase
{
	/// <summary>
	/// Main UI part; its sub-window title, screen info and back-button callback are switched
	/// between the mine list stage and the crane select stage.
	/// </summary>
	private MenuParts_MainUI mainParts_;
	private MenuParts_MineList mineListParts_;
	private MenuParts_MineCraneSelect craneSelectParts_;
	private MenuParts_CommonWindow commonWindow_;
	private MenuParts_MonsterDetail monsterDetailParts_ = null;
	private MenuParts_CraneDetail craneDetailParts_ = null;
	/// <summary>
	/// Selected mine id, name and type; set by OnButton_MineChoice only after the point check
	/// passes, then read by mineChoice and OnButton_ChallengeButton.
	/// </summary>
	private int mineId_ = 0;
	private string mineName_ = "";
	private int mineType_ = 0;
	/// <summary>
	/// Friend points read once during InitializeMenu and compared against each mine's need_point;
	/// nothing in this class refreshes it afterwards.
	/// </summary>
	private int friend_point_ = 0;
	/// <summary>
	/// True while mineChoice waits on a box-full dialog; its inner wait loop spins until some
	/// callback sets this to false, then the box count is checked again.
	/// </summary>
	private bool enableExtensionRoutine = false;
	/// <summary>
	/// Records which box OnButton_ShopLimitDraw was opened for, so exchangeRoutine picks the
	/// matching URL and limit entry.
	/// </summary>
	private bool isUnitLimitExtend_ = false;
	/// <summary>
	/// Filled by the GetShopLimitInfo callback; exchangeRoutine advances its first limit entry in
	/// place after a successful extension.
	/// </summary>
	Param.ShopLimitInfo shopLimitInfo_ = null;

	//・初期化処理
	public override IEnumerator InitializeMenu( MenuManager menuManager, Hashtable args )
	{
		//マインID取得
		WWWManager wwwMng = WWWManager.Instance;
		int errCode = 0;
		// Repeats the mine point list request for as long as getError reports a negative code,
		// waiting for the error window each time before retrying.
		do{
			menuManager.EnableLoadingIcon(true);
			
			wwwMng.initRequest();
			wwwMng.sendRequest(URL.GET_MINE_POINT_LIST);
			
			// Polls once per frame until the request completes.
			while( wwwMng.isDone() == false ){ yield return null; }
			
			menuManager.EnableLoadingIcon(false);
			
			errCode = wwwMng.getError();
			if(errCode<0)
			{
				yield return CommErrorWindow.Instance.errorCheck(errCode);
			}

		}while(errCode <0);

		// レスポンスをチェック
		Debug.Log (wwwMng.getResponseBody());
		
		Param.MinePoint[] minePointList;
		// Parses the array stored under the "mine_point_list" key of the response body.
		JsonParamBase.parce_basic<Param.MinePoint> ( out minePointList,wwwMng.getResponseBody(), "mine_point_list" );

		// Until tutorial 14 has been played, the server list is replaced by four fixed entries
		// with detail ids 1, 11, 1001 and 1011; the second and fourth get ev_type 4 and ev_value
		// 1.
		if (GetServer_UserDataMng.CheckTutorialPlayed(14) == false)
		{
			minePointList = new Param.MinePoint[4];
			minePointList[0] = new Param.MinePoint();
			minePointList[0].m_mine_detail_id = 1;

			minePointList[1] = new Param.MinePoint();
			minePointList[1].m_mine_detail_id = 11;
			minePointList[1].ev_type = 4;
			minePointList[1].ev_value = 1;

			minePointList[2] = new Param.MinePoint();
			minePointList[2].m_mine_detail_id = 1001;

			minePointList[3] = new Param.MinePoint();
			minePointList[3].m_mine_detail_id = 1011;
			minePointList[3].ev_type = 4;
			minePointList[3].ev_value = 1;
		}

		// Stored in args before base initialisation and the mine list part, so the parts
		// initialised with args below receive this list.
		args["MinePointList"] = minePointList;

		yield return StartCoroutine(base.InitializeMenu (menuManager,args));

		TextMessage textMsg = TextMessage.Instance;
		friend_point_ = 0;
		// Current friend points from user data, also forwarded through args under "FriendPoint".
		friend_point_ = GetServer_UserDataMng.GetUserData().friend_point_now;

		args["FriendPoint"] = friend_point_;

		GameObject MainUI = menuManager.GetMenuParts( "Menu_MainUI" );
		mainParts_ = MainUI.GetComponent<MenuParts_MainUI>();
		// Main UI set up for the mine list stage; its back button leads to base area selection.
		mainParts_.ShowSubDigWindowObject( true, textMsg.getMessage( 4100 ) );
		mainParts_.SetScreenInfo( TextMessage.Instance.getMessage( 40047 ) );
		mainParts_.SetButtonCB_SubWindowButton( new MenuParts_MainUI.ButtonCB( OnButtonCB_SubWindowBack ) );

		/////////////////////
		//背景
		GameObject MenuBg     = menuManager.GetMenuParts( "Prefabs/GUI/Menu/Panel_MenuBg" );
		MenuBg.SetActive(true);

		//マインリストパーツ
		GameObject mineListParts = menuManager.GetMenuParts<MenuParts_MineList>( "Prefabs/GUI/Menu/Panel_Dig_List" );
		mineListParts.SetActive( true );
		mineListParts_ = mineListParts.GetComponent<MenuParts_MineList>();
		// The mine list part is initialised before its choice callback is registered.
		yield return StartCoroutine(mineListParts_.InitializeParts( args ));
		mineListParts_.SetButtonCB_MineList( new MenuParts_MineList.ButtonCB( OnButton_MineChoice ));

		//モンスター詳細ページ初期化処理
		if( monsterDetailParts_ == null )
		{
			// Detail panels are fetched only when not already held, then hidden; only the crane
			// detail panel is initialised here.
			monsterDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_MonsterDetail>( "Prefabs/GUI/Menu/Panel_monster_detail" );
		}
		monsterDetailParts_.gameObject.SetActive( false );
		//クレーン詳細ページ初期化処理
		if( craneDetailParts_ == null )
		{
			craneDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneDetail>( "Prefabs/GUI/Menu/Panel_Crane_Detail" );
		}
		yield return StartCoroutine(craneDetailParts_.InitializeParts( args ));
		craneDetailParts_.gameObject.SetActive( false );

		// These references must be in args before the crane select part is initialised with args
		// below.
		args["MonsterDetailParts"] = monsterDetailParts_;
		args["CraneDetailParts"] = craneDetailParts_;
		args["MainUIParts"] = mainParts_;

		//デッキ選択
		craneSelectParts_ = menuManager.GetMenuPartsComponent<MenuParts_MineCraneSelect>( "Prefabs/GUI/Menu/Panel_ClaneSelect" );
		craneSelectParts_.gameObject.SetActive( true );
		yield return StartCoroutine(craneSelectParts_.InitializeParts( args ));
		// Crane presets are loaded first, then scrolling to the last selected preset index is
		// started without waiting.
		yield return StartCoroutine(craneSelectParts_.SetUserCranePreset( this, GetServer_UserCraneMng.GetUserCranePreset() ));
		StartCoroutine( craneSelectParts_.SetMoveScrollCrane(LocalSaveData.Instance.lastSelectCranePresetIdx_, 0.9f));
		craneSelectParts_.SetButtonCB_ChallengeButton( new MenuParts_MineCraneSelect.ButtonCB( OnButton_ChallengeButton ) );

		//共通ウインドウ
		commonWindow_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindow>( "Prefabs/GUI/Battle/Panel_common_window" );
		// Started without waiting; the common window is first shown only after a player action.
		StartCoroutine(commonWindow_.InitializeParts(args));
		////////////////////
		
		StartCoroutine(mineListParts_.SettingMineData(true));

		// execute runs on its own coroutine, so InitializeMenu returns without waiting for the
		// tutorial.
		StartCoroutine(execute());

		yield return null;
	}

	// ※ここにコルーチンで記述
	protected override IEnumerator execute()
	{
		// Base processing finishes before the tutorial check.
		yield return StartCoroutine(base.execute());
		
		//旧チュートリアルはまだ実行されていないなら、実行
		if (GetServer_UserDataMng.CheckTutorialPlayed(14) == false)
		{
			Param_m_tutorial mTutorial = MasterData.getTutorialData(14);
			if (mTutorial != null) 
			{
				// Runs tutorial 14 and registers OnTutorialEndCB to be called when the tutorial is
				// disabled.
				Tutorial.Instance.execute (mTutorial.tutorial_id);
				Tutorial.Instance.SetTutorialOnDisable(OnTutorialEndCB);
			}
		}
	}

	private void OnTutorialEndCB(int tutorialId)
	{
		// Marks tutorial 14 as played locally only if the ended tutorial id has a master data
		// entry.
		Param_m_tutorial mTutorial = MasterData.getTutorialDataFromTutorialId (tutorialId);
		if (mTutorial == null)
			return;
		
		LocalSaveData.Instance.UpdateTutorialPlayed(14);
	}

	/// <summary>
	/// Mine list callback; for example, with 300 friend points and need_point 500 it shows an
	/// OK-only notice and stores nothing, while equal values pass because the check is strictly
	/// less-than.
	/// </summary>
	public void OnButton_MineChoice( int mine_id ,string mine_name, int need_point ,int mine_type)
	{
		Sound.Instance.playSe(eSe.c_se1);

		if( friend_point_ < need_point ) {
			commonWindow_.SetWindowMainText( TextMessage.Instance.getMessage( 4115 ), "" );
			commonWindow_.ChangePatten_1Button( "common_button_02" );
			commonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage( (int)TextMessage.eID.eID_menu_common_ok ) );
			StartCoroutine(commonWindow_.AppearCommonWindowPopUp( true ));
			return;
		}

		mineId_ = mine_id;
		mineName_ = mine_name;
		mineType_ = mine_type;

		// The selection is stored above, before mineChoice reads it.
		StartCoroutine(mineChoice());
	}
	private IEnumerator mineChoice()
	{
		enableExtensionRoutine = false;

		// Capacity checks run only for mine type 2; other types go straight to the item list
		// request.
		if (mineType_ == 2)
		{
			// Loops while the unit count exceeds unit_max, so 100 units with a max of 100 passes
			// but 101 shows the dialog; after each dialog closes the count is read again.
			while (GetServer_UserUnitMng.GetUserUnit().Length > GetServer_UserDataMng.GetUserData().unit_max)
			{
				enableExtensionRoutine = true;
				
				//「ユニット・クレーン合成・売却・ガチャ抽選ボタン」
				commonWindow_.Set3Button_NormalVersion ();
				commonWindow_.ChangePatten_3Button ();
				commonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(3550), string.Empty); //モンスターボックスがいっぱいです
				commonWindow_.SetButtonText (MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left, TextMessage.Instance.getMessage(3551));// ユニット強化
				commonWindow_.SetButtonText (MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center, TextMessage.Instance.getMessage(3552));// ユニット売却
				commonWindow_.SetButtonText (MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right, TextMessage.Instance.getMessage(3553));// ユニットの拡張
				
				// The dialog's buttons route through OnButtonCB_UnitBoxOver and UnitBoxOver.
				commonWindow_.SetButtonCB (OnButtonCB_UnitBoxOver);
				//ウインドウ開始待ち
				yield return StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
				//ウインドウ終わるまで待つ
				while (enableExtensionRoutine) {
					yield return null;
				}
			}
			// Clears the flag and closes any still-visible dialog before the crane box check
			// reuses the window.
			enableExtensionRoutine = false;
			if (commonWindow_.gameObject.activeSelf) {
				yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
			}
			// Same pattern for cranes against crane_max; the button sprite mode set to false here
			// is restored to true by CraneBoxOver.
			while (GetServer_UserCraneMng.GetUserCrane().Length > GetServer_UserDataMng.GetUserData().crane_max)
			{
				enableExtensionRoutine = true;
				commonWindow_.ChangePatten_3Button();
				commonWindow_.Switch2ButtonTypeNoButtonSprite(false);
				commonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(4450) , string.Empty); //クレーンボックスがいっぱいです
				commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left , TextMessage.Instance.getMessage(4453));// クレーンの強化
				commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center , TextMessage.Instance.getMessage(4451));// クレーンの売却
				commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right , TextMessage.Instance.getMessage(4452));// クレーンの拡張
			
				commonWindow_.SetButtonCB(OnButtonCB_CraneBoxOver);
				//ウインドウ開始待ち
				yield return StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
				//ウインドウ終わるまで待つ
				while (enableExtensionRoutine) {
					yield return null;
				}
			}
			enableExtensionRoutine = false;
			if (commonWindow_.gameObject.activeSelf)
			{
				yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
			}
		}


		//通信処理
		menuManager_.EnableLoadingIcon( true );
		// Input stays disabled until the item list request completes.
		Input.enable = false;
		WWWManager wwwMng = WWWManager.Instance;
		
		wwwMng.initRequest();
		wwwMng.addPostParameter("m_mine_detail_id",mineId_.ToString() );
		wwwMng.sendRequest(URL.GET_MINE_ITEM_LIST);
		
		while( wwwMng.isDone() == false ){ yield return 0; }

		Input.enable = true;
		menuManager_.EnableLoadingIcon( false );

		// On error the coroutine ends after the error window; the mine list stays shown, so the
		// player can choose again.
		if( wwwMng.getError() < 0 ) {
			yield return CommErrorWindow.Instance.errorCheck( wwwMng.getError() );
			yield break;
		}

		JsonDic dic = new JsonDic( wwwMng.getResponseBody() );

		// The incentive id string from the response is passed to the crane select part below.
		string m_incentive_ids = dic.getString("m_incentive_ids");
		// The mine list is hidden before the main UI switches to the crane select stage, whose
		// back button runs SubWindowBack_CraneSelect.
		yield return StartCoroutine(mineListParts_.UnsettingMineData());

		//デッキ選択ページ描画
		mainParts_.SetScreenInfo( TextMessage.Instance.getMessage( 40048 ) );
		mainParts_.SetButtonCB_SubWindowButton( new MenuParts_MainUI.ButtonCB( OnButtonCB_SubWindowBack_CraneSelect ) );
		mainParts_.ShowSubDigWindowObject( true, mineName_ );
		//初期化処理
		craneSelectParts_.setIncentiveIds( m_incentive_ids );
		StartCoroutine(craneSelectParts_.SettingDeckSelect ());

		//チュートリアルを次に進める
		Tutorial.Instance.advanceTutorial();
	}
	
	//・終了処理
	public override void FinalizeMenu(bool isFading)
	{
		// Clears the sub-window and finalizes the mine list, crane select and both detail parts.
		mainParts_.ShowSubDigWindowObject( false, "" );
		mineListParts_.FinalizeParts();
		craneSelectParts_.FinalizeParts();
		monsterDetailParts_.FinalizeParts();
		craneDetailParts_.FinalizeParts();
	}

	public void OnButtonCB_SubWindowBack()
	{
		// Back from the mine list stage requests the base area selection menu.
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.SelectBaseArea, null, FadeMng.eType.AllMask, false );
	}

	public void OnButtonCB_SubWindowBack_CraneSelect()
	{
		StartCoroutine(SubWindowBack_CraneSelect ());
	}
	
	/// <summary>
	/// サブウインドウを戻る
	/// </summary>
	/// <returns>The window back.</returns>
	private IEnumerator SubWindowBack_CraneSelect()
	{
		// Undoes mineChoice's stage switch: hides crane select, restores the mine list title,
		// callback and info, then shows the mine list again.
		yield return StartCoroutine( craneSelectParts_.DisapperCraneSelect() );

		mainParts_.ShowSubDigWindowObject( true, TextMessage.Instance.getMessage( 4100 ) );
		mainParts_.SetButtonCB_SubWindowButton( new MenuParts_MainUI.ButtonCB( OnButtonCB_SubWindowBack ) );
		mainParts_.SetScreenInfo( TextMessage.Instance.getMessage( 40047 ) );

		yield return StartCoroutine(mineListParts_.SettingMineData( false ));
	}

	/// <summary>
	/// Crane select callback; keeps the mine name for the quest clear information, builds the
	/// battle parameters and pre-battle save data from the same values, and writes the save before
	/// requesting the battle part.
	/// </summary>
	public void OnButton_ChallengeButton( int crane_id ) {
		Sound.Instance.playSe(eSe.c_se1);

		//クエストクリア時に出すインフォメーション用にクエスト名を保持
		UIBattleAreaInfoController.SetQuestName (mineName_);
		PreBattleSaveData preBattleSvData = LocalSaveData.Instance.pre_battle_;

		// Replaces the instance read from LocalSaveData one line above with a new object, which is
		// stored back into LocalSaveData.Instance.pre_battle_ before the fields below are set.
		preBattleSvData = new PreBattleSaveData();
		LocalSaveData.Instance.pre_battle_ = preBattleSvData;
		System.Collections.Hashtable Parameters = new System.Collections.Hashtable () ;
		// quest_id is 0 here; the mine is identified by mine_id and the Mine scene state.
		Parameters.Add("quest_id", 0) ;
		Parameters.Add("crane_id", crane_id) ;
		preBattleSvData.u_crane_id = crane_id;
		Parameters.Add("mine_id",mineId_) ;
		preBattleSvData.m_mine_id = mineId_;
		Parameters.Add("Scene",Part_Battle.eState.Mine) ;
		preBattleSvData.scene = Part_Battle.eState.Mine;

		LocalSaveData.Instance.save ();

		menuManager_.PartRequestTransition( PartManager.ePart.Battle,Parameters ,FadeMng.eType.BattleStart ,true );
	}

	// ユニットボックスオーバー時のボタンコールバック
	void OnButtonCB_UnitBoxOver( MenuParts_CommonWindow.eCommonWindowButtonType buttonType ){
		// Runs the box-full routing as a coroutine so the window can close first.
		StartCoroutine(UnitBoxOver(buttonType));
	}

	/// <summary>
	/// ユニットボックスオーバー
	/// </summary>
	/// <returns>The box over.</returns>
	/// <param name="buttonType">Button type.</param>
	private IEnumerator UnitBoxOver(MenuParts_CommonWindow.eCommonWindowButtonType buttonType){

		// Closes the dialog before routing; each branch whose function is closed plays se2, waits
		// for the notice, then goes to gacha list selection instead.
		yield return StartCoroutine (commonWindow_.DisapperCommonWindowPopUp("out"));

		switch( buttonType ){
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left:
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Team_Upgrade ) ){
				Sound.Instance.playSe(eSe.c_se2);
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.GachaListSelect, null, FadeMng.eType.AllMask, false );
			} else {
				Sound.Instance.playSe(eSe.c_se1);
				// Upgrade path: animates the Monster icon and opens the monster power-up menu.
				menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation( MenuParts_MainUI.eButton.Monster );
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.MonsterPowerUp, null, FadeMng.eType.AllMask, false );
			}
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center:
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Team_Sell ) ){
				Sound.Instance.playSe(eSe.c_se2);
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.GachaListSelect, null, FadeMng.eType.AllMask, false );
			} else {
				Sound.Instance.playSe(eSe.c_se1);
				// Sell path: animates the Monster icon and opens the monster sale menu.
				menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation( MenuParts_MainUI.eButton.Monster );
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.MonsterSale, null, FadeMng.eType.AllMask, false );
			}
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right:
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Shop ) ){
				Sound.Instance.playSe(eSe.c_se2);
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.GachaListSelect, null, FadeMng.eType.AllMask, false );
			} else {
				Sound.Instance.playSe(eSe.c_se1);
				// Extension path opens the unit box limit dialog; the flag stays set, so
				// mineChoice keeps waiting.
				StartCoroutine(OnButton_ShopLimitDraw (true));
			}
			break;
		default:
			// Any other button type requests the home menu.
			menuManager_.MenuRequestTransition( MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false );
			break;
		}
	}

	// クレーンの説明を強化に任意遷移するためのコールバック
	void OnButtonCB_CraneBoxOver( MenuParts_CommonWindow.eCommonWindowButtonType buttonType ){
		StartCoroutine(CraneBoxOver(buttonType));
	}
	
	/// <summary>
	/// クレーンボックスオーバー
	/// </summary>
	/// <returns>The box over.</returns>
	/// <param name="buttonType">Button type.</param>
	private IEnumerator CraneBoxOver(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		// Restores the button sprite mode that mineChoice switched off, then closes the dialog;
		// button types without a case do nothing further.
		Sound.Instance.playSe(eSe.c_se1);
		commonWindow_.Switch2ButtonTypeNoButtonSprite(true);
		yield return StartCoroutine (commonWindow_.DisapperCommonWindowPopUp("out"));
		switch( buttonType ){
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left:
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Base_Cranelab_Mix ) ){
				Sound.Instance.playSe(eSe.c_se2);
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.GachaListSelect, null, FadeMng.eType.AllMask, false );
			} else {
				Sound.Instance.playSe(eSe.c_se1);
				menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Base);
				// Upgrade path animates the Base icon and opens crane lab mixing; the sell path
				// below opens crane lab decomposition.
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.CraneLabMix, null, FadeMng.eType.AllMask, false );
			}
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center:
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Base_Cranelab_Sell ) ){
				Sound.Instance.playSe(eSe.c_se2);
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.GachaListSelect, null, FadeMng.eType.AllMask, false );
			} else {
				Sound.Instance.playSe(eSe.c_se1);
				menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Base);
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.CraneLabDecomposition, null, FadeMng.eType.AllMask, false );
			}
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right:
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Shop ) ){
				Sound.Instance.playSe(eSe.c_se2);
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.GachaListSelect, null, FadeMng.eType.AllMask, false );
			} else {
				Sound.Instance.playSe(eSe.c_se1);
				// Extension path opens the crane box limit dialog.
				StartCoroutine(OnButton_ShopLimitDraw (false));
			}
			break;
		}
	}

	/// <summary>
	/// Fetches current shop limits with input locked, ignoring the total payment result, then shows
	/// either a Yes/No extension dialog or a limit-reached notice for the chosen box.
	/// </summary>
	private IEnumerator OnButton_ShopLimitDraw(bool isUnitBox)
	{
		int before = 0;
		int after = 0;
		string dialog_msg = "";
		TextMessage textMsg = TextMessage.Instance;
		isUnitLimitExtend_ = isUnitBox;

		//ダイアログ情報をサーバーから取得
		Input.enable = false;
		menuManager_.EnableLoadingIcon( true );
		
		yield return StartCoroutine(NetworkUtility.GetShopLimitInfo(
			(Param.ShopLimitInfo p) => {
				shopLimitInfo_ = p;
			},
			(Param.TotalPayment p) => {
			}));
		
		menuManager_.EnableLoadingIcon( false );
		Input.enable = true;	
		
		if (commonWindow_.gameObject.activeSelf) {
			yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp ("out"));
		}

		if (isUnitBox) {
			dialog_msg = textMsg.getMessage (5050);
			// Only the first entry of the limit array is used.
			before = shopLimitInfo_.unit_limit[0].before_num;
			after = shopLimitInfo_.unit_limit[0].after_num;
		} else {
			dialog_msg = textMsg.getMessage (5060);
			before = shopLimitInfo_.cranebox_limit[0].before_num;
			after = shopLimitInfo_.cranebox_limit[0].after_num;
		}

		// Control codes 1 and 2 are filled only when both numbers are positive; for example,
		// before 100 and after 105 fills them with 100 and 105.
		if (before > 0 && after > 0) {
			dialog_msg = textMsg.castCtrlCode (textMsg.castCtrlCode (dialog_msg, 1, before.ToString ()), 2, after.ToString ());
		}
		
		// Equal numbers mean no further extension; the Yes/No path leaves the flag set for the
		// answer callback.
		if (before != after) {
			
			//「ハイい　／　いいえボタン」
			commonWindow_.SetWindowMainText (dialog_msg, "");
			commonWindow_.ChangePatten_2Button ();
			commonWindow_.SetButtonCB (OnButton_ShopLimit_YesNo);
			commonWindow_.SetButtonText (MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage ((int)TextMessage.eID.eID_menu_common_yes)  );
			commonWindow_.SetButtonText (MenuParts_CommonWindow.eCommonWindowButtonType.Button_No , textMsg.getMessage ((int)TextMessage.eID.eID_menu_common_no)  );
			//ウインドウ開始待ち
			StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
			
		} else {
			string limit_msg = "";
			
			//「確認ボタン」
			if (isUnitBox) {
				limit_msg = TextMessage.Instance.getMessage (5052);
			} else {
				limit_msg = TextMessage.Instance.getMessage (5062);
			}
			commonWindow_.SetWindowMainText (limit_msg, "");
			commonWindow_.ChangePatten_1Button ("common_button_02");
			// No callback here; this routine waits on isWindowPopUp_ instead and then clears the
			// flag so mineChoice re-checks the box.
			commonWindow_.SetButtonCB (null);
			commonWindow_.SetButtonText (MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage ((int)TextMessage.eID.eID_menu_common_ok) );
			//ウインドウ開始待ち
			StartCoroutine(commonWindow_.AppearCommonWindowPopUp(true));
			//ウインドウ終わるまで待つ
			while (commonWindow_.isWindowPopUp_) {
				yield return null;
			}
			enableExtensionRoutine = false;
			yield break;
		}
		yield break;
	}
	
	private void OnButton_ShopLimit_YesNo( MenuParts_CommonWindow.eCommonWindowButtonType buttonType ){
		StartCoroutine(OnButton_ShopLimit_YesNo_Routine( buttonType ));
	}
	
	/// <summary>
	/// Yes needs at least one core stone; if openNotEnoughCoreStone shows its own dialog, the
	/// extension is skipped and the flag stays set. No clears the flag.
	/// </summary>
	private IEnumerator OnButton_ShopLimit_YesNo_Routine(MenuParts_CommonWindow.eCommonWindowButtonType buttonType){
		if (buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes) {
			Sound.Instance.playSe(eSe.c_se1);

			if (openNotEnoughCoreStone(1) == true) {
				yield break;
			}

			StartCoroutine(exchangeRoutine ());
		} else {
			Sound.Instance.playSe(eSe.c_se2);
			enableExtensionRoutine = false;
		}
		
		yield break;
	}

	private IEnumerator exchangeRoutine (){
		string url;
		// The endpoint follows the box recorded by OnButton_ShopLimitDraw.
		if (isUnitLimitExtend_) {
			url = URL.SHOP_UNIT_EXTEND;
		} else {
			url = URL.SHOP_CRANEBOX_EXTEND;
		}
		TextMessage textMsg = TextMessage.Instance;

		yield return StartCoroutine(NetworkUtility.shopExtendCommon(url));
		// On success the window becomes an OK dialog whose callback clears the flag.
		if (WWWManager.Instance.getError () >= 0) {
			commonWindow_.ChangePatten_1Button ("common_button_02");
			commonWindow_.SetButtonCB (OnButton_CommonWindowCloceShop);
			commonWindow_.SetButtonText (MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg.getMessage ((int)TextMessage.eID.eID_menu_common_ok));
			int diff = 0;
			if (isUnitLimitExtend_) {
				// Shifts the limit entry by one step; for example, before 100 and after 105 give
				// diff 5, then before 105 and after 110, and the message shows 105.
				diff = shopLimitInfo_.unit_limit [0].after_num - shopLimitInfo_.unit_limit [0].before_num;
				shopLimitInfo_.unit_limit [0].before_num = shopLimitInfo_.unit_limit [0].after_num;
				shopLimitInfo_.unit_limit [0].after_num += diff;
				commonWindow_.SetWindowMainText (textMsg.castCtrlCode (textMsg.getMessage (5051), 1, shopLimitInfo_.unit_limit [0].before_num.ToString ()), "");
			} else {
				diff = shopLimitInfo_.cranebox_limit [0].after_num - shopLimitInfo_.cranebox_limit [0].before_num;
				shopLimitInfo_.cranebox_limit [0].before_num = shopLimitInfo_.cranebox_limit [0].after_num;
				shopLimitInfo_.cranebox_limit [0].after_num += diff;
				commonWindow_.SetWindowMainText (textMsg.castCtrlCode (textMsg.getMessage (5061), 1, shopLimitInfo_.cranebox_limit [0].before_num.ToString ()), "");
			}
			// Refreshes the top status display from the user data.
			menuManager_.getMainUI ().GetComponent<MenuParts_MainUITopStatus>().SetUserParameter (GetServer_UserDataMng.GetUserData ()); 
			StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
			
		} else {
			// On failure the error window is shown and the flag is left set.
			yield return CommErrorWindow.Instance.errorCheck(WWWManager.Instance.getError());
			yield break;
		}
		yield break;
		
	}
	
	/// <summary>
	/// ショップの終了ボタンコールバック
	/// </summary>
	/// <param name="buttonType">Button type.</param>
	private void OnButton_CommonWindowCloceShop( MenuParts_CommonWindow.eCommonWindowButtonType buttonType ){
		// Clearing the flag lets mineChoice re-check the box count after the success dialog.
		Sound.Instance.playSe(eSe.c_se1);
		enableExtensionRoutine = false;
	}

	/// <summary>
	/// 課金コアが足りないかを判定
	/// </summary>
	/// <returns><c>true</c>, if goto shop was noted, <c>false</c> otherwise.</returns>
	/// <param name="need_num">Need_num.</param>
	private bool openNotEnoughCoreStone (int need_num)  {
		
		Param.UserData data = GetServer_UserDataMng.GetUserData ();
		int total = data.free_corestone_now + data.pay_corestone_now;
		
		if (total >= need_num) {
			return false;
		}
		
		commonWindow_.SetWindowMainText (TextMessage.Instance.getMessage ((int)TextMessage.eID.exchange_0), "");
		commonWindow_.ChangePatten_2Button ();
		commonWindow_.SetButtonCB (OnButton_CommonWindow_NotEnoughCoreStone);
		commonWindow_.SetButtonText (MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage ((int)TextMessage.eID.eID_menu_common_yes));
		commonWindow_.SetButtonText (MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage ((int)TextMessage.eID.eID_menu_common_no));
		//ウインドウ開始待ち
		StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
		
		return true;
	}

	private void OnButton_CommonWindow_NotEnoughCoreStone( MenuParts_CommonWindow.eCommonWindowButtonType buttonType ){
		// Yes with the shop available closes the window and requests the shop list without
		// clearing the flag; No plays se2 and clears it.
		if (buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes) {
			// In the locked-shop branch the notice is started without waiting, and the shop
			// transition below is skipped.
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Shop ) ){
				StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
				Sound.Instance.playSe(eSe.c_se2);
				enableExtensionRoutine = false;
				ClosedFuncWindow.Instance.openAndCloseWait();
				return;
			}
			StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
				Sound.Instance.playSe(eSe.c_se1);
			menuManager_.MenuRequestTransition( MenuManager.eMenuType.ShopListSelect, null, FadeMng.eType.AllMask, false );
		} else {
			Sound.Instance.playSe(eSe.c_se2);
			enableExtensionRoutine = false;
		}
	}
}
