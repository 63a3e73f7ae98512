/*
 * Runs the home menu screen as a set of Unity coroutines. InitializeMenu refreshes mail, missions
 * and event info from the server when 20 seconds of uptime have passed since the last refresh,
 * when no refresh has run yet, or when a refresh is forced. It then fetches the UI parts by prefab
 * path, wires their callbacks, and starts the NOAH polling routine and execute. execute can run a
 * start-up popup sequence (pending purchase, information page, helper results, login bonus,
 * colosseum notice) and then loops forever, watching for the Escape key. Button and hold callbacks
 * start coroutines that show popups, open detail views or request menu transitions. Popup
 * callbacks set isPopUpButtonPush_ to release whichever coroutine is waiting on it.
 * enableBackButton_ is cleared while other overlays own the screen, so the quit popup cannot open
 * over them.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

//============================================================================
//!	ホームクラス
//!
//============================================================================
public class MenuScreen_Home : MenuScreenBase
{
    /// <summary>
    /// パーツ読み込み用添字
    /// </summary>
	private const int USE_PARTS_HOME		= 0;
	/// <summary>
	/// Each index must equal the position of its path in useMenuParts_ below, whose entries are
	/// marked 0 through 7; InitializeMenu reads the array through these constants, so reordering
	/// one without the other hands the wrong prefab to GetMenuPartsComponent.
	/// </summary>
	private const int USE_PARTS_INFO		= 1;
	private const int USE_PARTS_WINDOW		= 2;
	private const int USE_PARTS_WINDOW_M	= 3;
	private const int USE_PARTS_WINDOW_L	= 4;
	private const int USE_PARTS_MAIN_UI		= 5;
	private const int USE_PARTS_MONSTER_DETAIL = 6;
    private const int USE_PARTS_CRANE_DETAIL = 7;

    /// <summary>
    /// Seconds of app uptime that must pass after the last refresh before InitializeMenu fetches
    /// again. With a refresh at 100 s, entering home at 115 s reuses cached data (15 is not &gt;
    /// 20), while entering at 121 s fetches again (21 &gt; 20).
    /// </summary>
    private const float SERVER_CONNECT_INTERVAL_TIME = 20f;

    /// <summary>
    /// Static, so SetForceEnableServerTransmission can set it without a reference to a home screen
    /// instance. InitializeMenu clears it only after a completed refresh, so one request forces
    /// exactly one fetch.
    /// </summary>
    private static bool isForceServerConnect_;

    /// <summary>
    /// While false, AppStartUpPopUp shows the information page, the helper results, the login bonus
    /// and the colosseum notice. It becomes true at the end of that sequence or when a ranking
    /// popup leaves for another menu. Because it is static, it stays true for the rest of the
    /// process even when the home screen is entered again.
    /// </summary>
    public static bool isStartUpHelperInfoDraw_ = false;
    
    /// <summary>
    /// Handshake flag between popups and the coroutine that opened them:
    /// OnButton_StartUpWindow_Next sets it, and each wait loop polls it every frame and then clears
    /// it so the next popup in the sequence starts unpressed.
    /// </summary>
    private bool isPopUpButtonPush_;
    /// <summary>
    /// Gates the Escape quit popup in execute. Info, the hold routines and the ranking banner clear
    /// it while their overlay is open and set it again when they finish.
    /// </summary>
    private bool enableBackButton_;
    private Param.UserUnit[] userUnits_;
    private Param.UserUnitParty[] userUnitParty_;
    private MenuParts_Home menuParts_Home_;
    private MenuParts_Information menuParts_Informartion_;
    private MenuParts_CommonWindow menuParts_CommonWindow_;
    private MenuParts_CommonWindowMedium menuParts_CommonWindowM_;
    private MenuParts_CommonWindowLarge menuParts_CommonWindowL_;
    private MenuParts_MainUI menuParts_MainUI_;
    private MenuParts_MonsterDetail menuParts_MonsterDetail_;
	private MenuParts_CraneDetail menuParts_CraneDetail_;
    /// <summary>
    /// -1 means no refresh has run on this instance yet, so the first InitializeMenu always
    /// fetches. Otherwise it holds the WWWManager uptime in seconds at the end of the last refresh.
    /// </summary>
    private float lastTimeServerConnect_ = -1;
    
    //プレハブ名
    string[] useMenuParts_ = {
		// 0
		"Prefabs/GUI/Menu/Panel_home",
		// 1
		"Prefabs/GUI/Menu/Panel_Information",
		// 2
		"Prefabs/GUI/Battle/Panel_common_window",
		// 3
		"Prefabs/GUI/Menu/Panel_common_window_M",
		// 4
		"Prefabs/GUI/Menu/Panel_common_window_L",
		// 5
		"Menu_MainUI",
		// 6
		"Prefabs/GUI/Menu/Panel_monster_detail",
        // 7
		"Prefabs/GUI/Menu/Panel_Crane_Detail",
    };

	/// <summary>
	/// 次回のホーム表示時にサーバー通信を強制する
	/// </summary>
	public static void SetForceEnableServerTransmission()
	{
		// Read by the next InitializeMenu alongside the interval test, so a refresh happens even
		// inside the 20-second window.
		isForceServerConnect_ = true;
	}

	/// <summary>
	/// ゲーム復帰時
	/// </summary>
	/// <param name="flag"></param>
	void OnApplicationPause(bool flag)
	{
		// 一時停止から復帰時
		if( flag == false ){
		}
		// 一時停止時
		else{
			// Unity calls OnApplicationPause with true when the app is suspended. The button is
			// only hidden here; UpdateNoahRelevanceRoutine re-evaluates it on the first frame
			// after resume and shows it again if the offer list can open.
			if( menuParts_Home_ != null ){
				menuParts_Home_.SetNoahOfferButtonEnable( false );
			}
		}
	}

	/// <summary>
	/// NOAH関連の定期更新ルーチン
	/// </summary>
	/// <returns></returns>
	IEnumerator UpdateNoahRelevanceRoutine()
	{
		// Starts hidden, then is re-synced every frame with NoahEnableOpenOfferList. The loop
		// never ends by itself; FinalizeMenu stops it by name, which works because InitializeMenu
		// starts it with the string overload of StartCoroutine.
		if( menuParts_Home_ != null ){
			menuParts_Home_.SetNoahOfferButtonEnable( false );
		}

		while(true) {
			if( menuParts_Home_ != null ){
				if( NoahHandler.Instance.NoahEnableOpenOfferList () ){
					menuParts_Home_.SetNoahOfferButtonEnable( true );
				}
				else{
					menuParts_Home_.SetNoahOfferButtonEnable( false );
				}
			}

			yield return null;
		}
	}

    /// <summary>
    /// メニュー初期化
    /// </summary>
    /// <param name="menuManager"></param>
    /// <param name="args"></param>
    public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		// MenuScreenBase初期化
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));

        // Refreshes when no fetch has run yet, when more than SERVER_CONNECT_INTERVAL_TIME seconds
        // have passed, or when forced. Requests run one after another: mail, missions and event
        // info. Ranking info is then fetched only for OPEN_RANKING events that isinEvent accepts.
        // There is no break, so two running ranking events would fetch it twice.
        if (lastTimeServerConnect_ < 0 ||
            WWWManager.Instance.GetAppStartUpElapseSec() - lastTimeServerConnect_ > SERVER_CONNECT_INTERVAL_TIME ||
            isForceServerConnect_
            ) {

            // The loading icon stays on for the whole chain of requests and is turned off only
            // after the last one, including any ranking fetch.
            menuManager_.EnableLoadingIcon(true);

            // サーバーリクエスト
            yield return StartCoroutine( GetServer_UserMailMng.GetServer_UserMail() );
            yield return StartCoroutine( GetServer_UserMissionMng.GetServer_UserMIssion( false ) );
            yield return StartCoroutine( GetServer_EventInfoMng.GetServer_EventInfo( false ) );
            // Reads the event info that the request just above stored, so this scan must stay
            // after GetServer_EventInfo; a null result or empty event_data skips the ranking
            // fetch.
            Param.HomeInfoData hmInfo = GetServer_EventInfoMng.GetEventInfoData();
            if( hmInfo != null ){
                Param.EventData[] evData = hmInfo.event_data;
                if( evData != null && evData.Length > 0 ){
                    foreach( Param.EventData ev in evData ){
                        if( ev.event_type == MasterDataDefineLabel.EventType.OPEN_RANKING ){
                            if( GetServer_EventInfoMng.isinEvent( ev ) ){
                                // コロシアム開催中であれば、ランキング情報取得
                                yield return StartCoroutine( GetServer_RankingInfoMng.GetServer_RankingInfo( false ) );
                            }
                        }
                    }
                }
            }

            menuManager_.EnableLoadingIcon(false);

            // The timestamp is taken after every request has finished, so the 20-second window is
            // measured from the end of the refresh, not its start.
            lastTimeServerConnect_ = WWWManager.Instance.GetAppStartUpElapseSec();
            isForceServerConnect_ = false;
        }


        // 使用プレハブ受取
        menuParts_Home_ = menuManager_.GetMenuPartsComponent<MenuParts_Home>(useMenuParts_[USE_PARTS_HOME]);
		// Every part except the main UI is looked up by its prefab path from useMenuParts_; the
		// main UI comes from menuManager.getMainUI() instead.
		menuParts_Informartion_ = menuManager_.GetMenuPartsComponent<MenuParts_Information>(useMenuParts_[USE_PARTS_INFO]);
		menuParts_CommonWindow_ = menuManager_.GetMenuPartsComponent<MenuParts_CommonWindow>(useMenuParts_[USE_PARTS_WINDOW]);
		menuParts_CommonWindowM_ = menuManager_.GetMenuPartsComponent<MenuParts_CommonWindowMedium>(useMenuParts_[USE_PARTS_WINDOW_M]);
		menuParts_CommonWindowL_ = menuManager_.GetMenuPartsComponent<MenuParts_CommonWindowLarge>(useMenuParts_[USE_PARTS_WINDOW_L]);
		menuParts_MainUI_ = menuManager.getMainUI().GetComponent<MenuParts_MainUI>();
		menuParts_MonsterDetail_ = menuManager_.GetMenuPartsComponent<MenuParts_MonsterDetail>(useMenuParts_[USE_PARTS_MONSTER_DETAIL]);
		menuParts_CraneDetail_ = menuManager_.GetMenuPartsComponent<MenuParts_CraneDetail>(useMenuParts_[USE_PARTS_CRANE_DETAIL]);

		// コールバック登録
		menuParts_Home_.gameObject.SetActive(true);
		// The monster detail panel stays hidden until OnHoldUnitIconCB_Routine runs
		// MonsterDetailRoutine, which the home panel is hidden for.
		menuParts_MonsterDetail_.gameObject.SetActive(false);

		// Hashtable.Add throws ArgumentException when the key already exists, so the args passed
		// in must not already hold "menu_manager"; the same table is then shared by every part's
		// InitializeParts.
		args.Add("menu_manager", menuManager_);

		// Only the home part is awaited, since it receives the user units and crane preset. The
		// remaining parts are started without waiting, so their initialization can still be
		// running when execute begins.
		yield return StartCoroutine( menuParts_Home_.InitializeParts(args, GetServer_UserUnitMng.GetUserUnit (), GetServer_UserCraneMng.GetUserCranePreset() ) );
		StartCoroutine( menuParts_Informartion_.InitializeParts(args));
		StartCoroutine( menuParts_CommonWindow_.InitializeParts(args));
		StartCoroutine( menuParts_CommonWindowM_.InitializeParts(args));
		StartCoroutine( menuParts_CommonWindowL_.InitializeParts(args));
		StartCoroutine(menuParts_CraneDetail_.InitializeParts(args));

		// Each home button and hold gesture is routed to a handler below; most handlers start a
		// coroutine so the callback itself returns at once.
		menuParts_Home_.SetButtonCB_QuestChoice(new MenuParts_Home.ButtonCB(OnButtonCB_Quest));
		menuParts_Home_.SetButtonCB_MissionChoice(new MenuParts_Home.ButtonCB(OnButtonCB_Mission));
		menuParts_Home_.SetButtonCB_InfoChoice(new MenuParts_Home.ButtonCB(OnButton_Info));
		menuParts_Home_.SetButtonCB_MessageChoice(new MenuParts_Home.ButtonCB(OnButton_Mail));
		menuParts_Home_.SetButtonCB_MenuChoice(new MenuParts_Home.ButtonCB(OnButton_Menu));
		menuParts_Home_.SetButtonCB_EventBanner(new Action<int>(OnButton_EventBanner));
		menuParts_Home_.SetButtonCB_RankingButton (new Action (OnButton_RankingBanner));
		menuParts_Home_.SetButtonCB_FriendButton (new Action(OnButton_FriendButton));
		menuParts_Home_.SetCB_UnitIconHold( new Action<Param.UserUnit>( OnHoldUnitIconCB ) );
		menuParts_Home_.SetCB_CraneHold(new Action<Param.UserCrane>(OnHoldCraneCB));
		menuParts_Home_.SetCB_NoahOfferButton(new Action(OnButton_OpenNoahOffer));

		menuParts_Informartion_.SetButtonCB_BackButton(new MenuParts_Information.ButtonCB(OnButton_Info_OK_Button));

		// Info and the M and L windows share local z = -30. The quit and purchase windows use
		// Vector3.back * 100 when shown, and FinalizeMenu resets the common window to zero.
		menuParts_Informartion_.gameObject.transform.localPosition =
			new Vector3(0.0f, 0.0f, -30.0f);
		menuParts_CommonWindowM_.transform.localPosition =
			new Vector3(0.0f, 0.0f, -30.0f);
		menuParts_CommonWindowL_.transform.localPosition =
			new Vector3(0.0f, 0.0f, -30.0f);

		// フッターアイコンのイベントEVアイコンをセット
		menuParts_MainUI_.UpdateEventIcon(true);

		// The offer button is hidden before NoahConnect, and the polling routine is started by
		// string name so FinalizeMenu's StopCoroutine("UpdateNoahRelevanceRoutine") can stop it.
		menuParts_Home_.SetNoahOfferButtonEnable( false );
		NoahHandler.Instance.NoahConnect();
		StartCoroutine( "UpdateNoahRelevanceRoutine" );

        menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40001));

		//パーツ表示
		Tutorial.Instance.advanceTutorial(-1);
		// Started by name and not awaited, so InitializeMenu returns while execute runs on;
		// FinalizeMenu stops it with StopCoroutine("execute").
		StartCoroutine( "execute" );

	}

	/// <summary>
	/// Waits for the base execute first, then runs the start-up popups and the tutorial trigger
	/// once, and finally enters an endless per-frame loop that only FinalizeMenu ends.
	/// </summary>
	protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());

		Debug.Log("MenuScreen Home start.");

		// 起動時のHelper情報表示でアプリ終了している場合
		// [チュートリアル済み] [ヘルパー情報表示済み]
		if( GetServer_UserDataMng.CheckTutorialPlayed( (int)MasterData.Tutorial_Ids.Leave_Helper ) ) {
			// The start-up sequence runs only when the Leave_Helper tutorial has been played.
			// Inside it, UnsettledBilling runs on every entry, while the other popups are skipped
			// once isStartUpHelperInfoDraw_ is true.
			yield return StartCoroutine( AppStartUpPopUp() );
		}

		// Triggers the quest-screen tutorial only when Welcome is done, MoveScreen_Quest is not,
		// and no tutorial is already running.
		if( GetServer_UserDataMng.CheckTutorialPlayed((int)MasterData.Tutorial_Ids.Welcome) &&
			!GetServer_UserDataMng.CheckTutorialPlayed((int)MasterData.Tutorial_Ids.MoveScreen_Quest) &&
			!Tutorial.Instance.isActive() ) {
			Tutorial.Instance.execute( MasterData.getTutorialData(2).tutorial_id );
			// OnTutorialEndCB ignores the id it receives and records MoveScreen_Quest in local
			// save data.
			Tutorial.Instance.SetTutorialOnDisable( new System.Action<int>(OnTutorialEndCB) );
		}

		// Enabled only after the start-up popups and tutorial trigger, so Escape does nothing
		// while they are in progress.
		enableBackButton_ = true;
		while(true) {
			// Input.GetKeyUp is true only on the release frame, and the loop polls once per frame,
			// so each press opens the popup at most once. The activeSelf checks stop it from
			// opening over the common window or the information panel.
			if(enableBackButton_ &&
				//キー入力が有効で。ポップアップが出ていない場合、バックキーが押されたらポップアップを出す。
				Input.GetKeyUp( KeyCode.Escape ) &&
				(!menuParts_CommonWindow_.gameObject.activeSelf) &&
				(!menuParts_Informartion_.gameObject.activeSelf) &&
				Input.enable &&
				!Tutorial.Instance.isActive() )
			{
				// Builds a Yes/No confirmation in the small common window. OnButton_CommonWindow
				// handles the answer: Yes moves to the Title part, No closes the window.
				Sound.Instance.playSe(eSe.c_se1);

                TextMessage textMsg = TextMessage.Instance;
				menuParts_CommonWindow_.SetWindowMainText( textMsg.getMessage(1000), string.Empty );
				menuParts_CommonWindow_.ChangePatten_2Button();
				menuParts_CommonWindow_.SetButtonCB( new MenuParts_CommonWindow.ButtonCB(OnButton_CommonWindow) );
				menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_yes));
				menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_no));
				// Brought forward to z = -100 for this popup; FinalizeMenu puts it back at zero.
				menuParts_CommonWindow_.transform.localPosition = Vector3.back * 100.0f;
				// Awaiting the appear animation stops the loop from testing Escape again
				// mid-animation; afterwards the activeSelf check keeps a second press from
				// reopening the window.
				yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
			}

			yield return null;
		}
	}

	/// <summary>
	/// Ignores tutorialId and marks MoveScreen_Quest as played in local save data.
	/// </summary>
	void OnTutorialEndCB( int tutorialId ) {
		LocalSaveData.Instance.UpdateTutorialPlayed ( (int)MasterData.Tutorial_Ids.MoveScreen_Quest );
	}

    /// <summary>
    /// 起動時ポップアップ表示
    /// </summary>
    /// <returns></returns>
    private IEnumerator AppStartUpPopUp() {

        //	未確定課金チェック
        yield return StartCoroutine(UnsettledBilling());

        // イベントリンク表示
		if( !isStartUpHelperInfoDraw_ )
		{
			menuParts_Informartion_.SetButtonCB_BackButton(new MenuParts_Information.ButtonCB(OnButton_StartUpWindow_Next));
			yield return StartCoroutine( menuParts_Informartion_.AppearInformationPopUp(null) );

			// Polls once per frame until the back button sets the flag; there is no timeout.
			while( !isPopUpButtonPush_ ){
				yield return null;
			}

			Sound.Instance.playSe(eSe.c_se1);
			// Cleared before the disappear animation so the helper popup that follows starts in an
			// unpressed state.
			isPopUpButtonPush_ = false;
			yield return StartCoroutine( menuParts_Informartion_.DisapperInformationPopUp() );
		}


		// Helper results appear only once per process and only when the server reported a helper
		// count above zero.
		if( !isStartUpHelperInfoDraw_ &&
			GetServer_HelperMng.GetHelperData() != null
			&& GetServer_HelperMng.GetHelperData().helper_num > 0 ) 
		{
			TextMessage textMsg = TextMessage.Instance;
			string msg = string.Empty;
			// Sums the exp that every helper unit earned to pick the body text: for exps 0 and 0
			// the sum is 0 and message 1508 is used, while for 5 and 0 it is 5 and message 1507 is
			// used.
			int sumExp = 0;
			foreach( var unit in GetServer_HelperMng.GetHelperData().helper_user_unit ) {
				sumExp += unit.exp;
			}

			if( sumExp > 0 ) {
				msg = textMsg.getMessage(1507);
			}
			else
			{
				msg = textMsg.getMessage(1508);
			}

			// More than three helpers put message 1509 in front; a count of exactly 3 does not.
			if( GetServer_HelperMng.GetHelperData().helper_num > 3 ) {
				msg = textMsg.getMessage(1509) + msg;
			}

			// Encoding.GetEncoding("UTF-8") returns the UTF-8 encoding, used to turn each decoded
			// Base64 byte array back into text.
			System.Text.Encoding encode = System.Text.Encoding.GetEncoding( "UTF-8" );
			// ヘルパー名はBase64で「,」区切りに送られてくるので、デコードして先頭に追加する
			string[] names = GetServer_HelperMng.GetHelperData().helper_names.Split(',');
			// Each decoded name is put in front of msg, so the order reverses. For helper_names
			// "A,B" (Base64 text), A is prepended first and then B, giving "B\nA\n" followed by
			// the body. Convert.FromBase64String throws FormatException on text that is not valid
			// Base64.
			for(int i=0; i<names.Length; ++i)
			{
				msg = encode.GetString(System.Convert.FromBase64String(names[i])) + "\n" + msg;
			}

			// Slot 2 receives helper_point and slot 3 the current friend points. The decoded names
			// are already part of msg at this point, so they pass through the same substitution.
			msg = textMsg.castCtrlCode( msg, 2, GetServer_HelperMng.GetHelperData().helper_point.ToString());
			msg = textMsg.castCtrlCode( msg, 3, GetServer_UserDataMng.GetUserData().friend_point_now.ToString());

			// 本文の余白
			msg = "\n" + msg;

			// One-button medium window whose OK goes to the handshake handler, so the wait below
			// ends on that press.
			menuParts_CommonWindowM_.SetButtonCB( new MenuParts_CommonWindow.ButtonCB(OnButton_StartUpWindow_Next) );
			menuParts_CommonWindowM_.ChangePatten_1Button("common_button_02");
			menuParts_CommonWindowM_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg.getMessage(1501) );
			menuParts_CommonWindowM_.SetWindowCostText(string.Empty);
			menuParts_CommonWindowM_.SetWindowTitleText(string.Empty);
			menuParts_CommonWindowM_.SetWindowMainText( msg, string.Empty );

			yield return StartCoroutine( menuParts_CommonWindowM_.AppearCommonWindowPopUp() );
			while( !isPopUpButtonPush_ ) {
				yield return null;
			}

			Sound.Instance.playSe(eSe.c_se1);
			yield return StartCoroutine( menuParts_CommonWindowM_.DisapperCommonWindowPopUp("out") );
			// Cleared after the disappear animation here, but still before the next popup appears.
			isPopUpButtonPush_ = false;

			// レベルアップしたユニットの抽出
			List<Param.HelperUserUnit> helperUnit = new List<Param.HelperUserUnit>();
			// Keeps only helper units whose level rose. Units whose exp rose without a level
			// change are left out of the level-up list.
			foreach( var unit in GetServer_HelperMng.GetHelperData().helper_user_unit ) {
				if( unit.lvup_before < unit.lvup_after ) {
					helperUnit.Add(unit);
				}
			}

			// レベルアップがあるという処理にしているが、経験値の計算方法が、15経験値、“レベルアップしない”とかありうるので
			// sumExpの有無でのみ判定する
			if( helperUnit.Count > 0 && sumExp > 0 ) {
				// Builds one block per unit and puts a blank line between blocks. newline is empty
				// for the first unit, so two units give "name1\nLV text\n\nname2\nLV text" with no
				// leading blank line.
				string unitLvUpStr = string.Empty;
				string newline = string.Empty;
				foreach(var unit in helperUnit) {
					// 経験値変遷を表すために、(LV:9->LV:10)文言を追加
					string unitStr = textMsg.getMessage(1503);
					// Slot 1 gets the old level and slot 2 the new one: a unit going from 9 to 10
					// fills message 1503 with "9" and "10".
					unitStr = textMsg.castCtrlCode(unitStr, 1, unit.lvup_before.ToString());
					unitStr = textMsg.castCtrlCode(unitStr, 2, unit.lvup_after.ToString());

					// どのモンスターが強化されたか
					Param_m_unit mUnit;
                    mUnit = MasterData.getUnitData(unit.m_unit_id);

					// Message 1505 takes the unit name from master data in slot 1, followed by the
					// level line built above.
					unitLvUpStr += newline
						+ textMsg.castCtrlCode(textMsg.getMessage(1505), 1, mUnit.name)
							+ "\n"
							+ unitStr;
					newline = "\n\n";
				}

				// The level-up list uses the large window, so a long list of units fits. The
				// handshake handler ends the wait below.
				menuParts_CommonWindowL_.ChangePatten_1Button("common_button_02");

				menuParts_CommonWindowL_.SetWindowMainText(unitLvUpStr, string.Empty);
				menuParts_CommonWindowL_.SetWindowTitleText(textMsg.getMessage(1502));
				menuParts_CommonWindowL_.SetButtonCB(new MenuParts_CommonWindow.ButtonCB(OnButton_StartUpWindow_Next));

				yield return StartCoroutine( menuParts_CommonWindowL_.AppearCommonWindowPopUpPibotSelect(true, false) );
				while( !isPopUpButtonPush_ ) {
					yield return null;
				}

				Sound.Instance.playSe(eSe.c_se1);
				yield return StartCoroutine( menuParts_CommonWindowL_.DisapperCommonWindowPopUp("out") );
			}
		}


		// The login bonus and the colosseum notice also run only once per process, after the
		// helper popups.
		if( !isStartUpHelperInfoDraw_ )
		{
			// ログインALLクリア処理
			yield return StartCoroutine( LoginBonusReceiveRoutine() );

			// コロシアム開催中アナウンス処理
			Param.HomeInfoData evInfoData = GetServer_EventInfoMng.GetEventInfoData();
			// Unlike InitializeMenu, which checks every OPEN_RANKING event, only the first one is
			// used here; the notice runs when that event is in its period.
			Param.EventData evRankingData = null;
			if( evInfoData != null ){
				Param.EventData[] evData = evInfoData.event_data;
				if( evData != null && evData.Length > 0 ){
					foreach( var ev in evData ){
						if( ev.event_type == MasterDataDefineLabel.EventType.OPEN_RANKING ){
							evRankingData = ev;
							break;
						}
					}
				}
			}
			if( evRankingData != null && GetServer_EventInfoMng.isinEvent( evRankingData ) ){
				yield return StartCoroutine( ColosseumRankingAnnouncementRoutine() );
			}
		}
		
		// Marks the start-up sequence as shown for the process, so later entries into home skip
		// all but UnsettledBilling.
		isStartUpHelperInfoDraw_ = true;

		// Restores the normal close handler for the information panel, which AppStartUpPopUp had
		// swapped at the start.
		menuParts_Informartion_.SetButtonCB_BackButton(new MenuParts_Information.ButtonCB(OnButton_Info_OK_Button));
	}

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	private void OnButton_StartUpWindow_Next(MenuParts_CommonWindow.eCommonWindowButtonType buttontype)
	{
		// Overload for common window callbacks, which pass a button type. The type is ignored, so
		// any button releases the waiting coroutine.
		isPopUpButtonPush_ = true;
	}

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	private void OnButton_StartUpWindow_Next()
	{
		// Overload for the information panel's back button, which passes no arguments.
		isPopUpButtonPush_ = true;
	}

	/// <summary>
	/// ランキング画面遷移に伴う残タスク実行
	/// </summary>
	private void ExecRankingMenuTransitionRestTask()
	{
		// 残処理としては
		// ColosseumRankingAnnouncementRoutine() の部分（起動時Helper情報ダイアログ表示時と同様の処理）
		isStartUpHelperInfoDraw_ = true;
		// Repeats the two closing steps of AppStartUpPopUp before a ranking popup sends the user
		// to another menu, so the start-up sequence counts as shown and the information panel's
		// normal close handler is back in place.
		menuParts_Informartion_.SetButtonCB_BackButton(new MenuParts_Information.ButtonCB(OnButton_Info_OK_Button));
	}

    public override IEnumerator InitializeTween()
	{
		// Delegates the tween setup entirely to the home part's InitializeTweenParts.
		yield return StartCoroutine( menuParts_Home_.InitializeTweenParts() );
	}


    public override void FinalizeMenu(bool isFading)
	{
		// Undoes the z = -100 that execute and UnsettledBilling give the common window, so the
		// next screen gets it at the origin.
		menuParts_CommonWindow_.transform.localPosition = Vector3.zero;

		// 工程１，メニュー離れる前処理,isFading現在使用していない
		StopCoroutine("execute");
		// StopCoroutine with a string stops only coroutines started with the string overload,
		// which here are execute and the NOAH polling. Button routines started from an IEnumerator
		// are not stopped by these calls.
		StopCoroutine("UpdateNoahRelevanceRoutine");

		// フッターアイコンのイベントEVアイコンをセット
		int newMaiNum = GetServer_UserMailMng.GetNewMailNum();
		int clearMissionNum = GetServer_UserMissionMng.GetClearMission().Length; // 未受け取りクリアミッションの数
		if( newMaiNum > 0 || clearMissionNum > 0 ){
			menuParts_MainUI_.SetEventIconEnable( MenuParts_MainUI.eButton.Home, "new" );
		}

		// Only the home and crane detail parts are finalized here.
		menuParts_Home_.FinalizeParts ();
		menuParts_CraneDetail_.FinalizeParts();
	}

	/// <summary>
	/// コロシアム開催中アナウンス処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator ColosseumRankingAnnouncementRoutine()
	{
		// Shows at most one of four colosseum popups, chosen from the ranking status, score,
		// reward receipt and locally stored seen flags. It returns early when the ranking info or
		// either master record is missing, or when the status is NONE.
		TextMessage textMsg = TextMessage.Instance;
		Param.EvRankingInfo rankingInfo = GetServer_RankingInfoMng.GetRankingInfo();
		if( rankingInfo == null || rankingInfo.m_colosseum_ev_id < 0 ||
			rankingInfo.status == MasterDataDefineLabel.EvRankingStatus.NONE ){
			yield break;
		}

		Param_m_colosseum_ev mColosseumEv = MasterData.getColosseumEvDataFromId( rankingInfo.m_colosseum_ev_id );
		Param_m_colosseum_ev_group mColosseumEvGroup = MasterData.getColosseumEvGroupDataFromId( rankingInfo.m_colosseum_ev_group_id );
		if( mColosseumEv == null ||
			mColosseumEvGroup == null ){
			yield break;
		}

		//表示フラグの確保
		System.DateTime incentiveReceiveTime = new System.DateTime();
		// incentive_received counts as received only when DateTime.TryParse succeeds. A null or
		// unparsable value gives false, which routes to the tallying branch instead of the result
		// branch.
		bool isIncentiveReceived = System.DateTime.TryParse( rankingInfo.incentive_received, out incentiveReceiveTime );

		// コロシアム開催開始告知
		if( !LocalSaveData.Instance.checkSeenOpenColosseumEvId( mColosseumEv.id ) &&
			rankingInfo.status == MasterDataDefineLabel.EvRankingStatus.CAN_PLAY ){
			string mainText = textMsg.castCtrlCode( textMsg.getMessage(1753), 1, mColosseumEv.name );
			mainText = textMsg.castCtrlCode( mainText, 2, mColosseumEvGroup.name );
			menuParts_CommonWindowL_.SetButtonCB( new MenuParts_CommonWindow.ButtonCB(OnButtonCB_RankingOpenClick) );
			menuParts_CommonWindowL_.ChangePatten_2Button();
			menuParts_CommonWindowL_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage(1750) );
			menuParts_CommonWindowL_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg.getMessage(1752) );
			menuParts_CommonWindowL_.SetWindowMainText( mainText, string.Empty );
			menuParts_CommonWindowL_.SetWindowTitleText( textMsg.castCtrlCode( textMsg.getMessage(1760), 1, mColosseumEv.name ) );

			yield return StartCoroutine( menuParts_CommonWindowL_.AppearCommonWindowPopUpPibotSelect( true, true ) );

			// The button callback closes the window in its own coroutine, so this routine waits
			// for isWindowPopUp_ to drop rather than for a flag.
			while( menuParts_CommonWindowL_.isWindowPopUp_ ){
				yield return null;
			}

			// Recorded only after the window closes, so on later entries this event falls into the
			// in-progress branch.
			LocalSaveData.Instance.addSeenOpenColosseumEvId( mColosseumEv.id );
		}
		// コロシアム開催中アナウンス
		else if( (LocalSaveData.Instance.checkSeenOpenColosseumEvId( mColosseumEv.id ) &&
					rankingInfo.status == MasterDataDefineLabel.EvRankingStatus.CAN_PLAY) ||
					rankingInfo.status == MasterDataDefineLabel.EvRankingStatus.PLAYED )
		{
			string mainText = string.Empty;

			//表示フラグの確保
			System.DateTime rankingUpdateTime = new System.DateTime();
			// The update time is optional; when last_ranking_updated does not parse, every choice
			// below uses the message variant without a time.
			bool isRankingUpdateTime = System.DateTime.TryParse( rankingInfo.last_ranking_updated, out rankingUpdateTime );
			string updateTimeStr = string.Empty;
			if( isRankingUpdateTime ){
				// Formats month/day, an ideographic space (U+3000), then hour:minute. Only the
				// minute is zero-padded, so 9 hours 5 minutes renders as "9:05".
				updateTimeStr = rankingUpdateTime.Month + "/" + rankingUpdateTime.Day + "\u3000" + rankingUpdateTime.Hour + ":" + rankingUpdateTime.Minute.ToString("00");
			}
			else{
				updateTimeStr = string.Empty;
			}

			// 順位要素の表示文言を変更するために分岐が必要
			if( rankingInfo.disp_ranking == 0 ){
				if( rankingInfo.today_free_play_count > 0 ){

					if( isRankingUpdateTime ){
						// 更新時刻がnullでない場合
						mainText = textMsg.castCtrlCode( textMsg.getMessage(1764), 1, mColosseumEv.name );
					}
					else{
						// 更新時刻がnullの場合
						mainText = textMsg.castCtrlCode( textMsg.getMessage(1768), 1, mColosseumEv.name );
					}
				}
				else{

					if( isRankingUpdateTime ){
						// 更新時刻がnullでない場合
						mainText = textMsg.castCtrlCode( textMsg.getMessage(1765), 1, mColosseumEv.name );
					}
					else{
						// 更新時刻がnullの場合
						mainText = textMsg.castCtrlCode( textMsg.getMessage(1769), 1, mColosseumEv.name );
					}
				}
			}
			else{
				if( rankingInfo.today_free_play_count > 0 ){

					if( isRankingUpdateTime ){
						// 更新時刻がnullでない場合
						mainText = textMsg.castCtrlCode( textMsg.getMessage(1754), 1, mColosseumEv.name );
						mainText = textMsg.castCtrlCode( mainText, 2, rankingInfo.disp_ranking.ToString() );
					}
					else{
						// 更新時刻がnullの場合
						mainText = textMsg.castCtrlCode( textMsg.getMessage(1766), 1, mColosseumEv.name );
						mainText = textMsg.castCtrlCode( mainText, 2, rankingInfo.disp_ranking.ToString() );
					}
				}
				else{
					if( isRankingUpdateTime ){
						// 更新時刻がnullでない場合
						mainText = textMsg.castCtrlCode( textMsg.getMessage(1757), 1, mColosseumEv.name );
						mainText = textMsg.castCtrlCode( mainText, 2, rankingInfo.disp_ranking.ToString() );
					}
					else{
						// 更新時刻がnullの場合
						mainText = textMsg.castCtrlCode( textMsg.getMessage(1767), 1, mColosseumEv.name );
						mainText = textMsg.castCtrlCode( mainText, 2, rankingInfo.disp_ranking.ToString() );
					}
				}
			}
			if( isRankingUpdateTime ){
				// Slot 3 is filled only when the time parsed, which matches the message variants
				// that carry a time.
				mainText = textMsg.castCtrlCode( mainText, 3, updateTimeStr );
			}
			if( rankingInfo.today_free_play_count > 0 ){
				// Slot 4 is filled only when free plays remain, which matches the variants chosen
				// for a positive today_free_play_count.
				mainText = textMsg.castCtrlCode( mainText, 4, rankingInfo.today_free_play_count.ToString() );
			}

			// Same Yes/No layout as the opening notice, but with the in-progress callback and
			// title message 1761.
			menuParts_CommonWindowL_.SetButtonCB( new MenuParts_CommonWindow.ButtonCB(OnButtonCB_RankingNowClick) );
			menuParts_CommonWindowL_.ChangePatten_2Button();
			menuParts_CommonWindowL_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage(1750) );
			menuParts_CommonWindowL_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg.getMessage(1752) );
			menuParts_CommonWindowL_.SetWindowMainText( mainText, string.Empty );
			menuParts_CommonWindowL_.SetWindowTitleText( textMsg.castCtrlCode( textMsg.getMessage(1761), 1, mColosseumEv.name ) );

			yield return StartCoroutine( menuParts_CommonWindowL_.AppearCommonWindowPopUpPibotSelect( true, true ) );

			while( menuParts_CommonWindowL_.isWindowPopUp_ ){
				yield return null;
			}
		}
		// コロシアム集計開始告知(スコアありかつ、報酬獲得可能状態)
		// コロシアム集計中(報酬未獲得+スコアあり)
		else if( rankingInfo.score > 0 &&
			(rankingInfo.status == MasterDataDefineLabel.EvRankingStatus.CAN_INCENTIVE ||
			(rankingInfo.status == MasterDataDefineLabel.EvRankingStatus.INCENTIVE && !isIncentiveReceived)) ){
			if( LocalSaveData.Instance.checkSeenTotalizationColosseumEvId( mColosseumEv.id ) ){
				yield break;
			}

			// No button callback is set; the routine waits on the small window's isWindowPopUp_
			// instead and records the seen flag afterwards.
			menuParts_CommonWindow_.SetButtonCB( null);
			menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
			menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg.getMessage(1752) );
			menuParts_CommonWindow_.SetWindowMainText( textMsg.castCtrlCode( textMsg.getMessage(1755), 1, mColosseumEv.name ), string.Empty );
			yield return StartCoroutine( menuParts_CommonWindow_.AppearCommonWindowPopUp(true) );

			while( menuParts_CommonWindow_.isWindowPopUp_ ){
				yield return null;
			}

			LocalSaveData.Instance.addSeenTotalizationColosseumEvId( mColosseumEv.id );
		}
		// コロシアム集計完了(スコアアリで、報酬獲得済み)
		else if( rankingInfo.score > 0 &&
			rankingInfo.status == MasterDataDefineLabel.EvRankingStatus.INCENTIVE && isIncentiveReceived){
			if( LocalSaveData.Instance.checkSeenResultColosseumEvId( mColosseumEv.id ) ){
				yield break;
			}

			string mainText = textMsg.castCtrlCode( textMsg.getMessage(1756), 1, mColosseumEv.name );
			mainText = textMsg.castCtrlCode( mainText, 2, mColosseumEvGroup.name );
			mainText = textMsg.castCtrlCode( mainText, 3, rankingInfo.disp_ranking.ToString() );
			menuParts_CommonWindowL_.SetButtonCB( new MenuParts_CommonWindow.ButtonCB(OnButtonCB_RankingResultClick) );
			menuParts_CommonWindowL_.ChangePatten_2Button();
			menuParts_CommonWindowL_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage(1751) );
			menuParts_CommonWindowL_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg.getMessage(1752) );
			menuParts_CommonWindowL_.SetWindowMainText( mainText, string.Empty );
			menuParts_CommonWindowL_.SetWindowTitleText( textMsg.castCtrlCode( textMsg.getMessage(1763), 1, mColosseumEv.name ) );

			yield return StartCoroutine( menuParts_CommonWindowL_.AppearCommonWindowPopUpPibotSelect( true, true ) );

			while( menuParts_CommonWindowL_.isWindowPopUp_ ){
				yield return null;
			}

			LocalSaveData.Instance.addSeenResultColosseumEvId( mColosseumEv.id );
		}
		else{
			yield break;
		}
	}
	/// <summary>
	/// コロシアムランキング開催告知時処理
	/// </summary>
	/// <param name="buttonType"></param>
	private void OnButtonCB_RankingOpenClick( MenuParts_CommonWindow.eCommonWindowButtonType buttonType )
	{
		// Button callbacks must return void, so each ranking callback starts its routine and
		// returns immediately.
		StartCoroutine(
			OnButtonCB_RankingOpenClickRoutine( buttonType )
		);
	}
	private IEnumerator OnButtonCB_RankingOpenClickRoutine( MenuParts_CommonWindow.eCommonWindowButtonType buttonType )
	{
		// Yes closes the window, runs the ranking rest task and requests ColosseumSelect with the
		// ranking menu drawn first and Home as the return target. No plays c_se2 and only closes
		// the window.
		if( buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes ){
			Sound.Instance.playSe(eSe.c_se1);
			yield return StartCoroutine( menuParts_CommonWindowL_.DisapperCommonWindowPopUp("out") );
			ExecRankingMenuTransitionRestTask();

			Hashtable args = new Hashtable();
			args.Add( "init_draw_ranking_menu", true );
			args.Add( "back_menu_type", MenuManager.eMenuType.Home );
			menuParts_MainUI_.SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Base);
			menuManager_.MenuRequestTransition( MenuManager.eMenuType.ColosseumSelect, args, FadeMng.eType.AllMask, false );
		}
		else{
			Sound.Instance.playSe(eSe.c_se2);
			yield return StartCoroutine( menuParts_CommonWindowL_.DisapperCommonWindowPopUp("out") );
		}
	}
	/// <summary>
	/// コロシアムランキング開催中アナウンス時処理
	/// </summary>
	/// <param name="buttonType"></param>
	private void OnButtonCB_RankingNowClick( MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine(
			OnButtonCB_RankingNowClickRoutine( buttonType )
		);
	}
	private IEnumerator OnButtonCB_RankingNowClickRoutine( MenuParts_CommonWindow.eCommonWindowButtonType buttonType )
	{
		// Behaves the same as OnButtonCB_RankingOpenClickRoutine: Yes leads to ColosseumSelect
		// with the same args, No only closes the window.
		if( buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes ){
			Sound.Instance.playSe(eSe.c_se1);
			yield return StartCoroutine( menuParts_CommonWindowL_.DisapperCommonWindowPopUp("out") );
			ExecRankingMenuTransitionRestTask();

			Hashtable args = new Hashtable();
			args.Add( "init_draw_ranking_menu", true );
			args.Add( "back_menu_type", MenuManager.eMenuType.Home );
			menuParts_MainUI_.SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Base);
			menuManager_.MenuRequestTransition( MenuManager.eMenuType.ColosseumSelect, args, FadeMng.eType.AllMask, false );
		}
		else{
			Sound.Instance.playSe(eSe.c_se2);
			yield return StartCoroutine( menuParts_CommonWindowL_.DisapperCommonWindowPopUp("out") );
		}
	}
	/// <summary>
	/// コロシアムランキング報酬獲得告知時処理
	/// </summary>
	/// <param name="buttonType"></param>
	private void OnButtonCB_RankingResultClick( MenuParts_CommonWindow.eCommonWindowButtonType buttonType )
	{
		StartCoroutine(
			OnButtonCB_RankingResultClickRoutine( buttonType )
		);
	}
	private IEnumerator OnButtonCB_RankingResultClickRoutine( MenuParts_CommonWindow.eCommonWindowButtonType buttonType )
	{
		// Yes leads to the mail list with no args instead of the colosseum, after the same window
		// close and rest task.
		if( buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes ){
			Sound.Instance.playSe(eSe.c_se1);
			yield return StartCoroutine( menuParts_CommonWindowL_.DisapperCommonWindowPopUp("out") );
			ExecRankingMenuTransitionRestTask();
			menuManager_.MenuRequestTransition( MenuManager.eMenuType.MailList, null, FadeMng.eType.AllMask, false );
		}
		else{
			Sound.Instance.playSe(eSe.c_se2);
			yield return StartCoroutine( menuParts_CommonWindowL_.DisapperCommonWindowPopUp("out") );
		}
	}

	/// <summary>
	/// ボタン処理
	/// </summary>
	private void OnButtonCB_Quest()
	{
		// A locked quest function plays c_se2 and shows the closed-function window in place of the
		// transition.
		if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Quest ) ){
			Sound.Instance.playSe(eSe.c_se2);
			ClosedFuncWindow.Instance.openAndCloseWait();
		}
		else{
			Sound.Instance.playSe(eSe.c_se1);
			// Starts the footer Quest icon animation before requesting SelectArea.
			MenuParts_MainUI mainUI = menuManager_.getMainUI().GetComponent<MenuParts_MainUI>();
			mainUI.SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Quest);
			menuManager_.MenuRequestTransition( MenuManager.eMenuType.SelectArea, null, FadeMng.eType.AllMask, false );
		}
	}

	/// <summary>
	/// ボタン処理
	/// </summary>
	private void OnButtonCB_Mission()
	{
		Sound.Instance.playSe(eSe.c_se1);
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.MissionList, null, FadeMng.eType.AllMask, false );
	}

	/// <summary>
	/// ボタン処理
	/// </summary>
	private void OnButton_Info()
	{
		StartCoroutine( Info() );
	}
	/// <summary>
	/// Turns off the back button and all input while the web view URLs are fetched. Input comes
	/// back before the error check, and a negative WWWManager error ends the routine without
	/// showing the panel.
	/// </summary>
	private IEnumerator Info()
	{
		Sound.Instance.playSe(eSe.c_se1);
		enableBackButton_ = false;
		Input.enable = false;

		// イベントボタンのイベント取得（News更新も含む）
		yield return StartCoroutine( GetServer_WebViewURLMng.GetServer_WebViewURL() );

		Input.enable = true;

		if( WWWManager.Instance.getError() < 0 ) {
			yield break;
		}

		// Passing null shows the panel without a banner-specific URL; closing it runs
		// OnButton_Info_OK_Button, which sets enableBackButton_ again.
		yield return StartCoroutine(menuParts_Informartion_.AppearInformationPopUp(null));

	}

	/// <summary>
	/// ボタン処理
	/// </summary>
	private void OnButton_Info_OK_Button()
	{
		StartCoroutine( Info_OK_Button() );
	}
	/// <summary>
	/// Plays the sound, awaits the panel's disappear animation and only then lets Escape open the
	/// quit popup again.
	/// </summary>
	private IEnumerator Info_OK_Button()
	{
		Sound.Instance.playSe(eSe.c_se1);
		yield return StartCoroutine( menuParts_Informartion_.DisapperInformationPopUp() );
		enableBackButton_ = true;
	}

	/// <summary>
	/// ボタン処理
	/// </summary>
	private void OnButton_Mail()
	{
		Sound.Instance.playSe(eSe.c_se1);
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.MailList, null, FadeMng.eType.AllMask, false );
	}

	/// <summary>
	/// ボタン処理
	/// </summary>
	private void OnButton_Menu()
	{
		Sound.Instance.playSe(eSe.c_se1);
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.MenuListSelect, null, FadeMng.eType.AllMask, false );
	}

	/// <summary>
	/// ボタン処理
	/// </summary>
	private void OnButton_EventBanner( int index )
	{
		StartCoroutine( ButtonEventBanner( index ) );
	}
	/// <summary>
	/// bannerIdx must be a valid index into banner_data of the cached event info. The banner type
	/// chooses both the function-lock check and the destination menu.
	/// </summary>
	private IEnumerator ButtonEventBanner( int bannerIdx )
	{
		Param.BannerData bannerData = GetServer_EventInfoMng.GetEventInfoData().banner_data[bannerIdx];

		//機能開放チェック
		int checkFunc = -1;
		// Maps the banner type to the function that must be unlocked. Types not listed, such as
		// Open_Ranking, keep -1 and skip the lock check.
		switch( (CommonDefine.Home_Banner_Type)bannerData.banner_type ){
			//ガチャ系→ガチャ(シナリオ)
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Gacha_Monster:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Gacha_Crane:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Gacha_Battle_Monster:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Gacha_Stepup_Monster:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Gacha_Stepup_Crane:
				checkFunc = (int)CommonDefine.Function_Manage_Define.Ui_Btn_Gacha;
				break;
			//各種ベースクエスト系→クエスト開くボタン
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Dungeon_New_Event:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Dungeon_Day:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Dungeon_Present:
				checkFunc = (int)CommonDefine.Function_Manage_Define.Ui_Btn_Quest;
				break;
			//ユニット系→モンスター一覧
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Unit_Upgrade:
				checkFunc = (int)CommonDefine.Function_Manage_Define.Ui_Btn_Team_List;
				break;
			//鉱山系→鉱山
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Mine_Costdown:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Mine_Itemup:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Mine_Limit_Areaup:
				checkFunc = (int)CommonDefine.Function_Manage_Define.Ui_Btn_Base_Mine;
				break;
			//クレーンラボ系→資源変換（クレーンラボ）
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Labo_Scrap_Usedown:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Labo_Bell_Usedown:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Labo_Scrap_Bell_Usedown:
				checkFunc = (int)CommonDefine.Function_Manage_Define.Ui_Btn_Base_Cranelab;
				break;
			//コアメダル販売→ショップ
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Shop_On_Sale:
				checkFunc = (int)CommonDefine.Function_Manage_Define.Ui_Btn_Shop;
				break;
		}

		// A locked function stops the banner with c_se2 and the closed-function window, before
		// anything is recorded in local save data.
		if( checkFunc >= 0 &&
			ClosedFuncWindow.Instance.isClosedFunc( (CommonDefine.Function_Manage_Define)checkFunc ) ){
			Sound.Instance.playSe(eSe.c_se2);
			ClosedFuncWindow.Instance.openAndCloseWait();
			yield break;
		}

		Sound.Instance.playSe(eSe.c_se1);

		// イベント情報表示
		if( !string.IsNullOrEmpty( bannerData.url ) && !LocalSaveData.Instance.checkSeenEventInfo( bannerData.id ) ){
			yield return StartCoroutine( menuParts_Informartion_.AppearInformationPopUp(bannerData.url) );
			while( menuParts_Informartion_.gameObject.activeSelf ){
				yield return null;
			}
			LocalSaveData.Instance.addSeenEventInfo( bannerData.id );
		}
		// Every banner press is recorded, whether or not the info page was shown.
		LocalSaveData.Instance.addPressHomeBanner( bannerData.id );

		// 遷移先取得
		MenuParts_MainUI mainUI = menuManager_.getMainUI().GetComponent<MenuParts_MainUI>();
		Hashtable args;
		// Second switch over the same type chooses the destination; a type with no case here makes
		// no transition.
		switch( (CommonDefine.Home_Banner_Type)bannerData.banner_type ){
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Gacha_Monster:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Gacha_Crane:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Gacha_Battle_Monster:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Gacha_Stepup_Monster:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Gacha_Stepup_Crane:
				args = new Hashtable();
				// The banner types 1, 2, 13, 16 and 17 must match the gacha cases of the switch;
				// any other gacha type goes on with empty args.
				if( bannerData.banner_type == (int)CommonDefine.Home_Banner_Type.Home_Banner_Type_Gacha_Monster ){
					// Each gacha type passes bannerData.value under its own args key, so
					// GachaListSelect knows which gacha to open first.
					args.Add("FirstDrawUnitGacha", bannerData.value);
				} else if( bannerData.banner_type == (int)CommonDefine.Home_Banner_Type.Home_Banner_Type_Gacha_Crane ){
					args.Add("FirstDrawCraneGacha", bannerData.value);
                } else if (bannerData.banner_type == (int)CommonDefine.Home_Banner_Type.Home_Banner_Type_Gacha_Battle_Monster) {
                    args.Add("FirstDrawGroupBattleGacha", bannerData.value);
                } else if (bannerData.banner_type == (int)CommonDefine.Home_Banner_Type.Home_Banner_Type_Gacha_Stepup_Monster) {
                    args.Add("FirstDrawStepUpUnitGacha", bannerData.value);
                } else if (bannerData.banner_type == (int)CommonDefine.Home_Banner_Type.Home_Banner_Type_Gacha_Stepup_Crane) {
                    args.Add("FirstDrawStepUpCraneGacha", bannerData.value);
                }
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.GachaListSelect, args, FadeMng.eType.AllMask, false );
				mainUI.SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Gacha);
				break;
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Dungeon_New_Event:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Dungeon_Day:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Dungeon_Present:
				// Quest banners start a separate coroutine that may need a server fetch;
				// bannerData.value becomes its category_id.
				StartCoroutine( ButtonEventBanner_GetEventQuest( mainUI, bannerData.value ) );
				break;
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Unit_Upgrade:
				mainUI.SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Monster);
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.MonsterListSelect, null, FadeMng.eType.AllMask, false );
				break;
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Mine_Costdown:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Mine_Itemup:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Mine_Limit_Areaup:
				mainUI.SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Base);
				// Mine receives an empty Hashtable, while the other destinations without options
				// receive null.
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.Mine, new Hashtable(), FadeMng.eType.AllMask, false );
				break;
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Labo_Scrap_Usedown:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Labo_Bell_Usedown:
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Labo_Scrap_Bell_Usedown:
				mainUI.SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Base);
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.CraneLabList, null, FadeMng.eType.AllMask, false );
				break;
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Open_Ranking:
				mainUI.SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Base);

				args = new Hashtable();
				args.Add( "init_draw_ranking_menu", true );
				args.Add( "back_menu_type", MenuManager.eMenuType.Home );
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.ColosseumSelect, args, FadeMng.eType.AllMask, false );
				break;
			case CommonDefine.Home_Banner_Type.Home_Banner_Type_Shop_On_Sale:
				mainUI.SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Shop);

				args = new Hashtable();
				// Shop opens with the "init_bay_corestore_list" flag set in its args.
				args.Add( "init_bay_corestore_list",true);
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.ShopListSelect, args, FadeMng.eType.AllMask, false );
				break;
		}
	}
	/// <summary>
	/// Uses the cached user quest for area id 1 and fetches the quest list only when it is missing,
	/// with input off during the fetch. If it is still null afterwards, the routine makes no
	/// transition.
	/// </summary>
	private IEnumerator ButtonEventBanner_GetEventQuest( MenuParts_MainUI mainUI, int banner_type_value )
	{
		Hashtable args = new Hashtable();
		Param.UserQuest userQuest = GetServer_UserQuestMng.GetUserQuestFromAreaId(1);
		if( userQuest == null ){
			Input.enable = false;
			yield return StartCoroutine( GetServer_UserQuestMng.GetServer_UserQuest( false ) );
			Input.enable = true;
			userQuest = GetServer_UserQuestMng.GetUserQuestFromAreaId(1);
		}

		if( userQuest != null ){
			mainUI.SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Quest);
			args.Add( "UserQuestData", userQuest );
			args.Add( "category_id", banner_type_value );
			menuManager_.MenuRequestTransition( MenuManager.eMenuType.SelectDungeon, args, FadeMng.eType.AllMask, false );
		}
	}

	/// <summary>
	/// ボタン処理
	/// </summary>
	private void OnButton_RankingBanner(){
		StartCoroutine (OnButton_RankingBannerRoutine ());
	}
	/// <summary>
	/// Always ends in ColosseumSelect. Before that, when the ranking is not stopped and its info is
	/// valid, the event's info_url page is shown once per event and the red NEW mark is cleared.
	/// </summary>
	private IEnumerator OnButton_RankingBannerRoutine(){
		Sound.Instance.playSe(eSe.c_se1);

		// 開催中ならwebview表示
		if( !menuParts_Home_.GetIsRankingStoped () ){
			// ランキング告知用ページの表示
			Param.EvRankingInfo rankingInfo = GetServer_RankingInfoMng.GetRankingInfo();
			// Here an event id must be greater than 0; ColosseumRankingAnnouncementRoutine returns
			// early only for ids below 0.
			if( rankingInfo != null && rankingInfo.m_colosseum_ev_id > 0 &&
				rankingInfo.status != MasterDataDefineLabel.EvRankingStatus.NONE ){
				Param_m_colosseum_ev mColosseumEv = MasterData.getColosseumEvDataFromId( rankingInfo.m_colosseum_ev_id );
				if( mColosseumEv != null ){
					if( !LocalSaveData.Instance.checkSeenRankingBannerColosseumEvIdWebView( mColosseumEv.id ) &&
						!string.IsNullOrEmpty( rankingInfo.info_url ) ){
						// Back is turned off and the panel's close handler is set to
						// OnButton_Info_OK_Button, so closing the page sets enableBackButton_
						// again.
						enableBackButton_ = false;
						menuParts_Informartion_.SetButtonCB_BackButton(new MenuParts_Information.ButtonCB(OnButton_Info_OK_Button));
						yield return StartCoroutine( menuParts_Informartion_.AppearInformationPopUp(rankingInfo.info_url ) );
						while( menuParts_Informartion_.gameObject.activeSelf ){
							yield return null;
						}
						enableBackButton_ = true;
						LocalSaveData.Instance.addSeenRankingBannerColosseumEvIdWebView( mColosseumEv.id );
					}

					// ランキング告知用ページの表示の有無にかかわらず、赤NEWは消す。
					LocalSaveData.Instance.addPressNewRankingBannerColosseumEvId( mColosseumEv.id );
				}
			}
		}


		menuParts_MainUI_.SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Base);

		Hashtable args = new Hashtable();
		args.Add( "init_draw_ranking_menu", true );
		args.Add( "back_menu_type", MenuManager.eMenuType.Home );
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.ColosseumSelect, args, FadeMng.eType.AllMask, false );
	}

	/// <summary>
	/// フレンドボタン処理
	/// </summary>
	private void OnButton_FriendButton(){
		// Friend list transition with no args.
		Sound.Instance.playSe(eSe.c_se1);
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.FriendListSelect, null, FadeMng.eType.AllMask, false );
	}

	/// <summary>
	/// コモンウィンドウのコールバック
	/// </summary>
	/// <param name="buttonType"></param>
	private void OnButton_CommonWindow( MenuParts_CommonWindow.eCommonWindowButtonType buttonType )
	{
		StartCoroutine( CommonWindow( buttonType ) );
	}
	private IEnumerator CommonWindow( MenuParts_CommonWindow.eCommonWindowButtonType buttonType )
	{
		// Yes leaves the menu part entirely for the Title part without closing the window first.
		// No plays c_se2 and only closes the quit popup.
		if( buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes ){
			Sound.Instance.playSe(eSe.c_se1);
			menuManager_.PartRequestTransition( PartManager.ePart.Title, null, FadeMng.eType.AllMask, false );
		}
		else{
			Sound.Instance.playSe(eSe.c_se2);
			yield return StartCoroutine( menuParts_CommonWindow_.DisapperCommonWindowPopUp("out") );
		}
	}

	/// <summary>
	/// 長押しによるユニットのコールバック
	/// </summary>
	/// <param name="unit"></param>
	private void OnHoldUnitIconCB( Param.UserUnit unit )
	{
		StartCoroutine( OnHoldUnitIconCB_Routine( unit ) );
	}
	/// <summary>
	/// Runs the monster detail under a full fade: back disabled, fade out, lock-update reservation,
	/// home hidden, detail awaited until it ends, then home shown with crane animation restarted,
	/// fade in, and back enabled.
	/// </summary>
	private IEnumerator OnHoldUnitIconCB_Routine( Param.UserUnit unit )
	{
		enableBackButton_ = false;

		yield return StartCoroutine( menuManager_.RequestFadeOut(FadeMng.eType.AllMask) );

		// The lock update is reserved before the detail opens, so the menu manager can update the
		// unit's lock after it is changed in the detail view.
		menuManager_.SetUnitLockUpdateReserve( unit );

		menuParts_Home_.gameObject.SetActive( false );

		yield return StartCoroutine( menuParts_MonsterDetail_.MonsterDetailRoutine( unit, true ) );

		menuParts_Home_.gameObject.SetActive( true );
		menuParts_Home_.StartCraneAnimation();

		yield return StartCoroutine( menuManager_.RequestFadeIn(FadeMng.eType.AllMask) );

		enableBackButton_ = true;
	}
	/// <summary>
	/// 長押しによるクレーンのコールバック
	/// </summary>
	/// <param name="crane"></param>
	private void OnHoldCraneCB( Param.UserCrane crane )
	{
		StartCoroutine(OnHoldCraneCB_Routine(crane));
	}
	/// <summary>
	/// The crane detail needs more steps than the unit detail. It fades in after setDetail and
	/// waits for wait(false) to end, then fades out, runs updateLock and finalizes the part before
	/// home comes back. The order keeps every part change hidden behind the fade.
	/// </summary>
	private IEnumerator OnHoldCraneCB_Routine( Param.UserCrane crane )
	{
		enableBackButton_ = false;

		yield return StartCoroutine( menuManager_.RequestFadeOut(FadeMng.eType.AllMask) );

		// ロック状態が変わっていてもいいように更新予約を入れておく。
		menuManager_.SetCraneLockUpdateReserve( crane );

		menuParts_Home_.gameObject.SetActive( false );
		menuParts_CraneDetail_.gameObject.SetActive( true );

		//詳細を開く
		yield return StartCoroutine(menuParts_CraneDetail_.setDetail(crane,true, false));

		//フェード開始
		yield return StartCoroutine( menuManager_.RequestFadeIn(FadeMng.eType.AllMask) );

		//終了待ち
		yield return StartCoroutine(menuParts_CraneDetail_.wait(false));

		//フェード開始
		yield return StartCoroutine( menuManager_.RequestFadeOut(FadeMng.eType.AllMask) );

		//クレーンの変更があるかもしれないので、ロックを更新
		yield return StartCoroutine(menuParts_CraneDetail_.updateLock());

		menuParts_CraneDetail_.FinalizeParts();

		menuParts_CraneDetail_.gameObject.SetActive(false);

		menuParts_Home_.gameObject.SetActive( true );
		// Unlike the unit hold routine, the crane path calls SetUICameraCB on the home part again
		// before restarting the crane animation.
		menuParts_Home_.SetUICameraCB();
		menuParts_Home_.StartCraneAnimation();

		yield return StartCoroutine( menuManager_.RequestFadeIn(FadeMng.eType.AllMask) );

		enableBackButton_ = true;
	}

	/// <summary>
	//	未確定課金のリクエスト
	/// </summary>
	private IEnumerator UnsettledBilling()
	{
		//	未確定コードが存在するか
		string receipt = NativePlugin.getReceipt();
		// An empty or null receipt from NativePlugin.getReceipt means no pending purchase, so
		// nothing is sent and no popup appears.
		if ( string.IsNullOrEmpty( receipt ) )
		{
			yield break;
		}

        //	サーバーへレシープ送信
        Input.enable = false;
        // Input stays off while the receipt check runs, so no button can start another flow during
        // the request.
        yield return StartCoroutine(NetworkUtility.checkUnsettled());
        Input.enable = true;

        WWWManager wwwMng = WWWManager.Instance;
        // The completion popup appears for error code -200006 or any code of 0 or above. Any other
        // negative code ends the routine with no popup.
        if ( wwwMng.getError() == -200006 || wwwMng.getError() >= 0 )
        {
			//	購入完了の表示
			menuParts_MainUI_.GetComponent<MenuParts_MainUITopStatus>().SetUserParameter( GetServer_UserDataMng.GetUserData() );
			TextMessage textMsg = TextMessage.Instance;
			// The main text comes from local save data keyed by the receipt; message 1511 goes in
			// the second text slot.
			menuParts_CommonWindow_.SetWindowMainText( LocalSaveData.Instance.getShopItemText( receipt ), textMsg.getMessage( 1511 ) );
			menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
			menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg.getMessage( (int)TextMessage.eID.eID_menu_common_ok ) );
			menuParts_CommonWindow_.transform.localPosition = Vector3.back * 100.0f;
			yield return StartCoroutine( menuParts_CommonWindow_.AppearCommonWindowPopUp(true) );
			// Waits until the common window object goes inactive, since no button callback is
			// registered for this popup.
			while (menuParts_CommonWindow_.gameObject.activeSelf)
			{
				yield return null;
			}
        }
	}

	/// <summary>
	/// ログイン系ミッションALLクリアを調べて、受取を行う
	/// </summary>
	/// <returns></returns>
	private IEnumerator LoginBonusReceiveRoutine()
	{
		// ミッション情報リセット
		Param.MissionData[] missionData = GetServer_UserMissionMng.GetUserMission();
		// Slot 0 holds a consecutive-login mission (Login_Bonus) and slot 1 a total-login mission.
		// Slot order also picks message ids 1600+i and 1602+i and the login counts used later.
		Param_m_mission[] targetMission = new Param_m_mission[2];
		string[] missionStr = new string[2];
		// Keeps the first cleared mission of each type in mission order and stops scanning once
		// both slots are filled; missions without master data are skipped.
		for(int i=0; i<missionData.Length; ++i){
			Param_m_mission mMission = MasterData.getMissionFromId( missionData[i].m_mission_id );
			if( mMission != null ){
				if( targetMission[0] == null &&
					mMission.mission_type == (int)CommonDefine.Mission_Define.Mission_Type_Login_Bonus &&
					missionData[i].is_clear == (int)CommonDefine.Mission_Clear_State.Is_Clear ){
					targetMission[0] = mMission;
				}
				if( targetMission[1] == null &&
					mMission.mission_type == (int)CommonDefine.Mission_Define.Mission_Type_Total_Login_Count &&
					missionData[i].is_clear == (int)CommonDefine.Mission_Clear_State.Is_Clear ){
					targetMission[1] = mMission;
				}
			}

			// 全部取れてたら終了
			if( targetMission[0] != null && targetMission[1] != null ){
				break;
			}
		}

		// 連続ログイン、累計ログインともにミッションがないであればリターン
		if( targetMission[0] == null &&
			targetMission[1] == null ){
			// With neither slot filled, the routine ends before any server call or popup.
			yield break;
		}

		// 受取先空き容量チェック
		bool[] missionFullCheck = new bool[targetMission.Length];
		for( int i=0; i<targetMission.Length; ++i ){
			missionFullCheck[i] = false;
			if( targetMission[i] == null ){
				continue;
			}
			Param_m_mission_incentive mMissionIncentive = MasterData.getMissionIncentiveFromId( targetMission[i].id );
			Param_m_incentive mIncentive = MasterData.getIncentiveFromId( mMissionIncentive.m_incentive_id );
			switch( (CommonDefine.Object_Type_Data)mIncentive.object_type ){
				case CommonDefine.Object_Type_Data.Object_Type_Core_Stone:
					if( GetServer_UserDataMng.checkCoreStoneMaxOver( mIncentive.num ) ){
						missionFullCheck[i] = true;
					}
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
					if( GetServer_UserItemMng.checkEvoItemMaxOver( mIncentive.object_id, mIncentive.num ) ){
						missionFullCheck[i] = true;
					}
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Bell:
					if( GetServer_UserDataMng.checkBellMaxOver( mIncentive.num ) ){
						missionFullCheck[i] = true;
					}
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Friend_Point:
					if( GetServer_UserDataMng.checkFriendPointMaxOver( mIncentive.num ) ){
						missionFullCheck[i] = true;
					}
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Scrap:
					if( GetServer_UserDataMng.checkScrapMaxOver( mIncentive.num ) ){
						missionFullCheck[i] = true;
					}
					break;
				default:
					break;
			}
		}

		// ミッション報酬先がmax以上になっているかを確認
		Param_m_incentive[] missionIncentive = new Param_m_incentive[targetMission.Length];
		for( int i=0; i<targetMission.Length; ++i ){
			if( targetMission[i] != null ){
				Param_m_mission_incentive mMissionIncentive = MasterData.getMissionIncentiveFromId( targetMission[i].id );
				if( mMissionIncentive != null ){
					missionIncentive[i] = MasterData.getIncentiveFromId( mMissionIncentive.m_incentive_id );
				}
			}
		}
		// インセンティブが２つ取れている場合。
		if( missionIncentive[0] != null && missionIncentive[1] != null ){
			// 両方アイテムであり、同じアイテムで、現在数+加算数がMAXを超えている場合、
			if( missionIncentive[0].object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone &&
				missionIncentive[1].object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone ){
				if( missionIncentive[0].object_id == missionIncentive[1].object_id &&
					GetServer_UserItemMng.checkEvoItemMaxOver( missionIncentive[0].object_id, missionIncentive[0].num + missionIncentive[1].num ) ){
					missionFullCheck[1] = true;
				}
			}
			// 対象が同じA_CoreとFS、Scrap、Bellであれば、１つ目と２つ目を足し算して判定を行う
			else if( missionIncentive[0].object_type == missionIncentive[1].object_type ){
				switch( (CommonDefine.Object_Type_Data)missionIncentive[0].object_type ){
					case CommonDefine.Object_Type_Data.Object_Type_Core_Stone:
						if( GetServer_UserDataMng.checkCoreStoneMaxOver( missionIncentive[0].num + missionIncentive[1].num ) ){
							missionFullCheck[1] = true;
						}
						break;
					case CommonDefine.Object_Type_Data.Object_Type_Bell:
						if( GetServer_UserDataMng.checkBellMaxOver( missionIncentive[0].num + missionIncentive[1].num ) ){
							missionFullCheck[1] = true;
						}
						break;
					case CommonDefine.Object_Type_Data.Object_Type_Friend_Point:
						if( GetServer_UserDataMng.checkFriendPointMaxOver( missionIncentive[0].num + missionIncentive[1].num ) ){
							missionFullCheck[1] = true;
						}
						break;
					case CommonDefine.Object_Type_Data.Object_Type_Scrap:
						if( GetServer_UserDataMng.checkScrapMaxOver( missionIncentive[0].num + missionIncentive[1].num ) ){
							missionFullCheck[1] = true;
						}
						break;
					default:
						break;
				}
			}
		}

		// Claims each unmarked mission with its own request while the loading icon is on and input
		// is off. A negative error code drops that mission, so it is left out of the popups and
		// the gain animation.
		menuManager_.EnableLoadingIcon(true);
		Input.enable = false;
		// ミッション報酬取得
		for( int i=0; i<targetMission.Length; ++i ){
			if( targetMission[i] != null && !missionFullCheck[i] ){
				// 報酬受け取り
				int[] missionId = new int[1];
				missionId[0] = targetMission[i].id;
				yield return StartCoroutine( NetworkUtility.ReceiveMissionIncentive( missionId, 0 ) );
				// 報酬受け取り失敗した場合、対象のミッションを除外する。
				if( WWWManager.Instance.getError() < 0 ){
					targetMission[i] = null;
				}
			}
		}
		menuManager_.EnableLoadingIcon(false);
		Input.enable = true;

		TextMessage textMsg = TextMessage.Instance;
		string incentiveStr = string.Empty;

		// ミッションBOXテキスト取得
		Param.UserData userData = GetServer_UserDataMng.GetUserData();
		// Login counts come from user data cached before this routine's refresh at the end; index
		// 0 is the consecutive count and index 1 the total.
		int[] targetValue = new int[2];
		CommonDefine.Mission_Define[] nextTarget = new CommonDefine.Mission_Define[2];
		targetValue[0] = userData.continue_login_count;
		targetValue[1] = userData.total_login_count;
		nextTarget[0] = CommonDefine.Mission_Define.Mission_Type_Login_Bonus;
		nextTarget[1] = CommonDefine.Mission_Define.Mission_Type_Total_Login_Count;

		for( int i=0; i<targetMission.Length; ++i ){
			if( targetMission[i] == null ){
				continue;
			}

			Param_m_mission_incentive mMissionIncentive = MasterData.getMissionIncentiveFromId( targetMission[i].id );
			Param_m_incentive mIncentive = MasterData.getIncentiveFromId( mMissionIncentive.m_incentive_id );

			// [連続∥累計]報酬内容[5日目報酬][8日目報酬]
			missionStr[i] = textMsg.getMessage(1600+i) + "\n";
			missionStr[i] = textMsg.castCtrlCode(missionStr[i], 1, targetMission[i].mission_value.ToString());

			//  受け取った内容取得
			switch( (CommonDefine.Object_Type_Data)mIncentive.object_type ){
				case CommonDefine.Object_Type_Data.Object_Type_Core_Stone:
					incentiveStr = textMsg.getMessage(550);
					// The amount is wrapped in the color code for "[Yellow]" and closed with
					// "[-]"; the other reward types below use the same form.
					incentiveStr = textMsg.castCtrlCode(incentiveStr, 1, textMsg.castColorCode("[Yellow]") +  mIncentive.num.ToString() + "[-]" );
					Debug.Log(incentiveStr);
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
					Param_m_evolution_stone mEvoItem = MasterData.getEvoStoneData( mIncentive.object_id );
					incentiveStr = textMsg.getMessage(551);
					incentiveStr = textMsg.castCtrlCode(incentiveStr, 1, mEvoItem.name );
					incentiveStr = textMsg.castCtrlCode(incentiveStr, 2, textMsg.castColorCode("[Yellow]") +  mIncentive.num.ToString() + "[-]");
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Bell:
					incentiveStr = textMsg.getMessage(553);
					incentiveStr = textMsg.castCtrlCode(incentiveStr, 1, textMsg.castColorCode("[Yellow]") +  mIncentive.num.ToString() + "[-]");
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Friend_Point:
					incentiveStr = textMsg.getMessage(552);
					incentiveStr = textMsg.castCtrlCode(incentiveStr, 1, textMsg.castColorCode("[Yellow]") + mIncentive.num.ToString() + "[-]");
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Scrap:
					incentiveStr = textMsg.getMessage(554);
					incentiveStr = textMsg.castCtrlCode(incentiveStr, 1, textMsg.castColorCode("[Yellow]") + mIncentive.num.ToString() + "[-]");
					break;
				default:
					break;
			}
			missionStr[i] += textMsg.getMessage(1607) + incentiveStr + "\n\n";

			// 報酬受取可能な条件
			missionStr[i] += textMsg.castCtrlCode(textMsg.getMessage(1602+i), 1, targetValue[i].ToString() ) + "\n";

			// 受取までにかかるログイン回数
			Param_m_mission nextTargetMission = MasterData.getPrevMissionFromMissionId( targetMission[i].id, nextTarget[i] );
			if( nextTargetMission != null ){
				Debug.Log(nextTargetMission.description);
				Debug.Log("ミッションID:"+nextTargetMission.id+"バリュー:"+nextTargetMission.mission_value);
				Debug.Log("ログインカウント:"+targetValue[i]);
				// Mathf.Max keeps the remaining count at 0 or above: a mission value of 10 with 7
				// logins gives 3, while 12 logins gives 0 and not -2.
				int NextLoginBonus = Mathf.Max(0, nextTargetMission.mission_value-targetValue[i] );
				missionStr[i] += textMsg.castCtrlCode( textMsg.getMessage(1604), 1, NextLoginBonus.ToString() );
			}

			// Message 1608 is added only for a slot whose reward was not blocked by the capacity
			// check.
			if( !missionFullCheck[i] ){
				missionStr[i] += "\n" + textMsg.getMessage(1608);
			}
		}


		// ログイン系ミッションALLクリアポップアップ（連続|累計）ごと
		menuParts_CommonWindowL_.ChangePatten_1Button("common_button_02");
		menuParts_CommonWindowL_.SetButtonCB( new MenuParts_CommonWindow.ButtonCB(OnButton_StartUpWindow_Next) );
		menuParts_CommonWindowL_.SetWindowTitleText( textMsg.getMessage(1606) );

		// 連続ログイン受取ポップアップ
		if( targetMission[0] != null ){
			menuParts_CommonWindowL_.SetWindowMainText( missionStr[0], string.Empty );
			yield return StartCoroutine( menuParts_CommonWindowL_.AppearCommonWindowPopUpPibotSelect(true, false) );
			// Cleared after the window appears and before the wait, so only a press on this popup
			// ends the loop.
			isPopUpButtonPush_ = false;
			while( !isPopUpButtonPush_ ) {
				yield return null;
			}

			Sound.Instance.playSe(eSe.c_se1);
			yield return StartCoroutine( menuParts_CommonWindowL_.DisapperCommonWindowPopUp("out") );
		}

		// 累計ログイン受取ポップアップ
		if( targetMission[1] != null ){
			isPopUpButtonPush_ = false;
			menuParts_CommonWindowL_.SetWindowMainText( missionStr[1], string.Empty );
			yield return StartCoroutine( menuParts_CommonWindowL_.AppearCommonWindowPopUpPibotSelect(true, false) );
			while( !isPopUpButtonPush_ ) {
				yield return null;
			}		
			isPopUpButtonPush_ = false;
			Sound.Instance.playSe(eSe.c_se1);
			yield return StartCoroutine( menuParts_CommonWindowL_.DisapperCommonWindowPopUp("out") );
		}


		// 受取が終わったら、増えた分更新して、更新ポップアップ行う
		Input.enable = false;
		// Fetches user data again, so the top status and gain animation reflect the rewards that
		// were claimed.
		yield return StartCoroutine( GetServer_UserDataMng.GetServer_UserData( true, false ) );
		Input.enable = true;

		// Collects amounts for the gain animation from claimed, unblocked missions: tmpAddCoin
		// takes the first core-stone incentive's num. The animation runs when either flag ends up
		// set.
		int tmpAddCoin = 0;
		int tmpAddCC = 0;
		bool canCoinGetAnim = false;
		bool canCCGetAnim = false;

		for( int i=0; i<targetMission.Length; ++i ){
			if( targetMission[i] == null || missionFullCheck[i] ){
				continue;
			}
			Param_m_mission_incentive mMissionIncentive = MasterData.getMissionIncentiveFromId( targetMission[i].id );
			Param_m_incentive mIncentive = MasterData.getIncentiveFromId( mMissionIncentive.m_incentive_id );
			if( mIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Core_Stone &&
				!canCoinGetAnim && !missionFullCheck[i] ){
				tmpAddCoin = mIncentive.num;
				canCoinGetAnim = true;
			}
			if( mIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Bell &&
				!canCoinGetAnim && !missionFullCheck[i] ){
				tmpAddCC = mIncentive.num;
				canCCGetAnim = true;
			}
		}

		// 受け取れなかった報酬がある場合のポップアップ
		if( missionFullCheck[0] || missionFullCheck[1] ){
			menuParts_CommonWindow_.SetWindowMainText( textMsg.getMessage(1611), string.Empty );
			menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
			menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg.getMessage(1612) );
			menuParts_CommonWindow_.SetButtonCB( new MenuParts_CommonWindow.ButtonCB(OnButton_StartUpWindow_Next) );
			isPopUpButtonPush_ = false;
			yield return StartCoroutine( menuParts_CommonWindow_.AppearCommonWindowPopUp() );
			while( !isPopUpButtonPush_ ) {
				yield return null;
			}
			Sound.Instance.playSe(eSe.c_se1);
			yield return StartCoroutine( menuParts_CommonWindow_.DisapperCommonWindowPopUp("out") );
		}

		if( canCoinGetAnim || canCCGetAnim ){
			Input.enable = false;
			yield return StartCoroutine( MenuPartsUtility.WaitGetIncentiveAnimationRoutine( tmpAddCoin, tmpAddCC ) );
			Input.enable = true;
		}

		// Top status is refreshed after the animation, using the user data fetched at the start of
		// this section.
		menuParts_MainUI_.GetComponent<MenuParts_MainUITopStatus>().SetUserParameter( GetServer_UserDataMng.GetUserData() );

		Input.enable = false;
		menuManager_.EnableLoadingIcon(true);
		// Mission data is fetched again after the claims, so the count of uncollected cleared
		// missions below is current.
		yield return StartCoroutine( GetServer_UserMissionMng.GetServer_UserMIssion( false ) );
		menuManager_.EnableLoadingIcon(false);
		Input.enable = true;

		// 起動時NEW情報更新
		if( GetServer_UserMissionMng.GetClearMission().Length > 0 ){
			// The Friend footer icon gets the "new" badge when cleared missions remain
			// uncollected; an empty string turns the badge off.
			menuParts_MainUI_.SetEventIconEnable( MenuParts_MainUI.eButton.Friend, "new" );
		}
		else{
			menuParts_MainUI_.SetEventIconEnable( MenuParts_MainUI.eButton.Friend, string.Empty );
		}
	}

	/// <summary>
	/// NOAHオファーウォール起動
	/// </summary>
	private void OnButton_OpenNoahOffer()
	{
		// Opens the offer wall through NoahHandler. Whether this button can be pressed is decided
		// by UpdateNoahRelevanceRoutine, not here.
		NoahHandler.Instance.NoahOpenOffer ();
	}
}
