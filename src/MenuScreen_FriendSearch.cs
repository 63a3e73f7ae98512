/*
 * Runs a friend-search menu screen. The player types a user ID into the friend window, and the
 * screen posts it to the server's friend-search URL. A found friend is shown for approval, and
 * confirming it posts a friend request. InitializeMenu fetches the menu parts, sets their texts
 * and button callbacks, and starts in the InputId step. Each void button handler only starts a
 * coroutine, and those coroutines move _current_step through InputId, FindFriend and Completed by
 * swapping the friend window's layout, texts and callback. ResetRoutine is the shared way back to
 * InputId.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MaterialEffect;

public class MenuScreen_FriendSearch : MenuScreenBase
{

/*======================================
	ローカル定数宣言
======================================*/

	// メニュー部品で使う配列のIndex
	const int USE_PARTS_FRIEND_WINDOW = 0;
	/// <summary>
	/// Each index picks both the resource path in useMenuParts_ and the slot in menuPartsObj_, so
	/// the constants, the path array and the fetch calls in InitializeMenu must keep the same
	/// order.
	/// </summary>
	const int USE_PARTS_MENU_BG = 1;
	const int USE_PARTS_MAIN_UI = 2;
	const int USE_PARTS_COMMON_WINDOW = 3;
	const int USE_PARTS_MONSTER_DETAIL = 4;

	// =============================================
	enum eStep : int
	{
	    /// <summary>
	    /// InputId shows the search input, FindFriend shows a found friend awaiting approval, and
	    /// Completed shows the request-sent window. OnButton_SubWindowBack_Routine branches on
	    /// these values to decide what the back button does.
	    /// </summary>
	    InputId				= 0,

        FindFriend          = 1,
		Completed			= 2,
	};
	
/*======================================
	メンバー変数宣言
======================================*/
	eStep _current_step;							// シーン進行ステップ

/*======================================
	メンバー変数宣言
======================================*/
	GameObject[] menuPartsObj_ = null;	// メニュー部品情報
	/// <summary>
	/// These part references are filled only in InitializeMenu, and every button handler and tween
	/// below uses them.
	/// </summary>
	MenuParts_FriendWindowTipDraw menuParts_FriendTipWindow_;
	MenuParts_MenuBG menuParts_MenuBG_;
	MenuParts_MainUI menuParts_MainUi_;
	MenuParts_CommonWindow menuParts_CommonWindow_;
	MenuParts_MonsterDetail menuParts_MonsterDetail_;

	/// <summary>
	/// This is the ID read when Yes is pressed in the search step. FriendWindow_SearchFriendExist
	/// later sends it as the request target, so nothing may change it between the search and the
	/// confirmation.
	/// </summary>
	long inputFriendId_;
	
	// メニュー部品で使う
	string[] useMenuParts_ = {
		// 画面以下に表示するメニュー部品
		"Prefabs/GUI/Menu/Panel_Friend_window",		// フレンドウィンドウ
		"Prefabs/GUI/Menu/Panel_MenuBg",			// メニュー四隅
		"Menu_MainUI",								// メインUI
		"Prefabs/GUI/Battle/Panel_common_window",	// 共通ウィンドウ
		"Prefabs/GUI/Menu/Panel_monster_detail",					// モンスター詳細
		};

/*-------------------------------------------------------------------
							公開 関数
-------------------------------------------------------------------*/

	// ---------------------------------------
	// Menu初期化
	public override	IEnumerator	InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));		// initialize基本情報取得

		//--- オブジェクト受け取り・パラメータ受け取り
		if ((menuPartsObj_ == null) || (menuPartsObj_.Length == 0)) { menuPartsObj_ = new GameObject[useMenuParts_.Length]; }	// メニュー部品格納バッファ作成

		// The friend window, background, common window and monster detail are fetched by component
		// type; the main UI is fetched with the untyped overload.
		menuPartsObj_[USE_PARTS_FRIEND_WINDOW] = menuManager.GetMenuParts<MenuParts_FriendWindowTipDraw>(useMenuParts_[USE_PARTS_FRIEND_WINDOW]);
		menuPartsObj_[USE_PARTS_MAIN_UI] 	   = menuManager.GetMenuParts(useMenuParts_[USE_PARTS_MAIN_UI]);
		menuPartsObj_[USE_PARTS_MENU_BG] 	   = menuManager.GetMenuParts<MenuParts_MenuBG>(useMenuParts_[USE_PARTS_MENU_BG]);
		menuPartsObj_[USE_PARTS_COMMON_WINDOW] = menuManager.GetMenuParts<MenuParts_CommonWindow>(useMenuParts_[USE_PARTS_COMMON_WINDOW]);
		menuPartsObj_[USE_PARTS_MONSTER_DETAIL] = menuManager.GetMenuParts<MenuParts_MonsterDetail>(useMenuParts_[USE_PARTS_MONSTER_DETAIL]);

		// ====================================================
		menuPartsObj_[USE_PARTS_FRIEND_WINDOW].SetActive(true);
		// Monster detail stays hidden until a friend tip is chosen and FriendWindow_Confirmation
		// activates it.
		menuPartsObj_[USE_PARTS_MONSTER_DETAIL].SetActive(false);
		
		// ====================================================
		// コンポーネント取得
		menuParts_FriendTipWindow_ = menuPartsObj_[USE_PARTS_FRIEND_WINDOW].GetComponent<MenuParts_FriendWindowTipDraw>();

		menuParts_MenuBG_ = menuPartsObj_[USE_PARTS_MENU_BG].GetComponent<MenuParts_MenuBG>();
		menuParts_MainUi_ = menuPartsObj_[USE_PARTS_MAIN_UI].GetComponent<MenuParts_MainUI>();
		menuParts_CommonWindow_ = menuPartsObj_[USE_PARTS_COMMON_WINDOW].GetComponent<MenuParts_CommonWindow>();
		menuParts_MonsterDetail_ = menuPartsObj_[USE_PARTS_MONSTER_DETAIL].GetComponent<MenuParts_MonsterDetail>();
		// メニュー部品の初期化
		StartCoroutine(menuParts_MenuBG_.InitializeParts(args));
		// These part initializations are not awaited. Each runs to its first yield, and the setup
		// calls below then continue in the same frame.
		StartCoroutine(menuParts_FriendTipWindow_.InitializeParts(args));
		StartCoroutine(menuParts_CommonWindow_.InitializeParts(args));

		menuParts_MenuBG_.SetTransitionThrough(true);
		// This sequence builds the search-ID layout, and ResetRoutine repeats it. A change to the
		// texts or layout here should be made there as well.
		menuParts_FriendTipWindow_.ChangePatten_2Button();
		menuParts_FriendTipWindow_.SetButtonText(MenuParts_FriendWindow.eFriendWindowButtonType.Button_Yes, TextMessage.Instance.getMessage(7203));
		menuParts_FriendTipWindow_.SetButtonText(MenuParts_FriendWindow.eFriendWindowButtonType.Button_No, TextMessage.Instance.getMessage(7211));
		menuParts_FriendTipWindow_.ChangeDrawSearchId();
		menuParts_FriendTipWindow_.SetSearchLabelTop(TextMessage.Instance.getMessage(7201));
		// Shows the player's own auid, which is also the value FriendWindow_Search compares
		// against to reject searching for oneself.
		menuParts_FriendTipWindow_.SetSearchLabelId(GetServer_UserDataMng.GetUserData().auid.ToString());
		menuParts_FriendTipWindow_.SetSearchLabelInfo(TextMessage.Instance.getMessage(7202));
		// The input starts empty here. ResetRoutine may prefill it instead.
		menuParts_FriendTipWindow_.SetSearchLabelInput(string.Empty);
		menuParts_FriendTipWindow_.SetEnableScreenfade(false);
		// The common window is set up for one OK button that returns to the friend window.
		// FriendWindow_SearchFriendExist replaces this text and callback after a request is sent.
		menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
		menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(7204), string.Empty);
		menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok,TextMessage.Instance.getMessage(7205));
		menuParts_CommonWindow_.SetButtonCB(OnButton_NoSearchCommonWindow_Ok);

		// メインUIの初期化
		menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(7200);
		// Every back press goes through OnButton_SubWindowBack_Routine, which chooses its action
		// from the open windows and _current_step.
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);

		// Event
		menuParts_FriendTipWindow_.SetButtonCB_ChoiceTip(OnButton_FriendWindow_ApprovalTip);
		// Tapping a friend tip opens the monster detail. The main button callback is replaced by
		// OnButton_FriendWindow_SearchFriendExist once a friend is found, and ResetRoutine sets it
		// back to this handler.
		menuParts_FriendTipWindow_.SetButtonCB(OnButton_FriendWindow_Search);

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40046));
		
		// The step is set before execute starts, so the back button sees InputId from the first
		// frame.
		_current_step = eStep.InputId;
		StartCoroutine(execute());
	}

	// =============================================
	protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());
		
		Debug.Log("MenuScreen FriendSearch start.");
	}
	
	// ---------------------------------------
	// Tween初期化
	public override IEnumerator InitializeTween()
	{
		// The friend window pops up as the screen's entry animation.
		yield return StartCoroutine(menuParts_FriendTipWindow_.AppearCommonWindowPopUp());
	}

	public override IEnumerator FinalizeTween()
	{
		// The friend window is skipped when inactive, which is the case while the monster detail
		// is shown in its place.
		if (menuParts_FriendTipWindow_.gameObject.activeSelf == true)
		{
			yield return StartCoroutine(menuParts_FriendTipWindow_.DisapperCommonWindowPopUp());
		}
	}
	
	// ---------------------------------------
	void OnButton_FriendWindow_Search(MenuParts_FriendWindow.eFriendWindowButtonType buttonType)
	{
		// Button callbacks return void, so the work that must wait on popups and requests runs as
		// a coroutine.
		StartCoroutine(FriendWindow_Search(buttonType));
	}
	
	/// <summary>
	/// Yes validates the entered ID, searches the server, and switches the window to approval on a
	/// hit; No only clears the input. Every failure path clears the last search result or reshows
	/// the input window, so the screen returns to InputId.
	/// </summary>
	IEnumerator FriendWindow_Search(MenuParts_FriendWindow.eFriendWindowButtonType buttonType)
	{
		switch(buttonType)
		{
			case MenuParts_FriendWindow.eFriendWindowButtonType.Button_Yes:
			{
				inputFriendId_ = menuParts_FriendTipWindow_.GetSearchFriendInputId();
				
				// A negative ID from GetSearchFriendInputId counts as invalid input. The error
				// window shows code -330004 and the stored search result is cleared. The friend
				// window was not hidden, so it stays up.
				if (inputFriendId_ < 0)
				{
					CommErrorWindow.Instance._is_closable = true;
					yield return CommErrorWindow.Instance.errorCheck(-330004);
					GetServer_UserFriendMng.SetUserLastSearchFriend(null);
					break;
				}
                else
                {
                	Sound.Instance.playSe(eSe.c_se1, false, 1.0f);
					// The window is hidden before any later check, which is why each failure path
					// below makes it appear again.
					yield return StartCoroutine(menuParts_FriendTipWindow_.DisapperCommonWindowPopUp());
					
					// Searching for one's own auid is refused with error -330001 before any
					// request is sent.
					if(inputFriendId_ == GetServer_UserDataMng.GetUserData().auid)
					{
						CommErrorWindow.Instance._is_closable = true;
						yield return CommErrorWindow.Instance.errorCheck(-330001);
						StartCoroutine(menuParts_FriendTipWindow_.AppearCommonWindowPopUp());
						break;
					}
					
					// Input is blocked and the loading icon shown only while the request runs.
					// Both are restored before the result is checked, so the error window can
					// still be used.
					Input.enable = false;
					menuManager_.EnableLoadingIcon(true);
	                
	                WWWManager mng = WWWManager.Instance;
	                mng.initRequest();
	                mng.addPostParameter("friend_user_id", inputFriendId_.ToString());
	                mng.sendRequest(URL.FRIEND_SEARCH);
	                
	                // The coroutine polls once per frame until the request completes.
	                while (!mng.isDone())
		        	{
		            	yield return null;
		        	}
					
	                menuManager_.EnableLoadingIcon(false);
	                Input.enable = true;
	                 
					// A negative error code shows the error window, clears the stored result, and
					// reopens the search input.
					if(mng.getError() < 0)
					{				
						CommErrorWindow.Instance._is_closable = true;
						yield return CommErrorWindow.Instance.errorCheck(mng.getError());
						GetServer_UserFriendMng.SetUserLastSearchFriend(null);
						StartCoroutine(menuParts_FriendTipWindow_.AppearCommonWindowPopUp());
						break;
					}
					else
					{
						Param.FriendData[] userFriend;
						
		                // The "friend_data" array is parsed from the response, and its first
		                // element is stored as the last search result and then read back. A null
		                // result reopens the input window without a message.
		                JsonParamBase.parce_basic(out userFriend, mng.getResponseBody(), "friend_data");
						GetServer_UserFriendMng.SetUserLastSearchFriend(userFriend[0]);
						
						Param.FriendData searchFriend = GetServer_UserFriendMng.GetUserLastSearchFriend();
						
						if(searchFriend == null)
						{						
							GetServer_UserFriendMng.SetUserLastSearchFriend(null);
							StartCoroutine(menuParts_FriendTipWindow_.AppearCommonWindowPopUp());
							break;
						}
						
						// The step becomes FindFriend, and the friend window switches to the
						// approval layout with yes/no texts. The main callback is swapped so the
						// next Yes sends a friend request instead of another search. The lock icon
						// on the friend tip is then hidden.
						_current_step = eStep.FindFriend;
						menuParts_FriendTipWindow_.SetFriendData(searchFriend, true);
						menuParts_FriendTipWindow_.ChangeDrawApproval();
						menuParts_FriendTipWindow_.ChangePatten_2Button();
						menuParts_FriendTipWindow_.SetButtonCB(OnButton_FriendWindow_SearchFriendExist);
						menuParts_FriendTipWindow_.SetApprovalText(TextMessage.Instance.getMessage(7206));
						menuParts_FriendTipWindow_.SetButtonText(MenuParts_FriendWindow.eFriendWindowButtonType.Button_Yes, TextMessage.Instance.getMessage(7207));
						menuParts_FriendTipWindow_.SetButtonText(MenuParts_FriendWindow.eFriendWindowButtonType.Button_No,  TextMessage.Instance.getMessage(7208));
						(menuParts_FriendTipWindow_.transform.FindChild("common_window/02_Approval/Root_Friend_List_Tip/Friend_List_Tip_01/Background/Icon_Lock").GetComponent("UISprite") as UISprite).enabled = false;
						
						// The approval window appears only after it is fully set up.
						yield return StartCoroutine(menuParts_FriendTipWindow_.AppearCommonWindowPopUp());	
						break;
					}
				}
			}
			
			// No clears the typed ID and leaves the search window open.
			case MenuParts_FriendWindow.eFriendWindowButtonType.Button_No:
			{
				menuParts_FriendTipWindow_.SetSearchFriendInputStr(string.Empty);
				break;
			}
		}
	}
	
	void OnButton_FriendWindow_SearchFriendExist(MenuParts_FriendWindow.eFriendWindowButtonType buttonType)
	{
		StartCoroutine(FriendWindow_SearchFriendExist(buttonType));
	}
	
	/// <summary>
	/// Yes posts a friend request for inputFriendId_ under the key "friend_user_auid", which
	/// differs from the search's "friend_user_id". No returns to the search step with the typed ID
	/// kept.
	/// </summary>
	IEnumerator FriendWindow_SearchFriendExist(MenuParts_FriendWindow.eFriendWindowButtonType buttonType)
	{
		switch(buttonType)
		{
			case MenuParts_FriendWindow.eFriendWindowButtonType.Button_Yes:
			{
				Sound.Instance.playSe(eSe.c_se1, false, 1.0f);
						
				yield return StartCoroutine(menuParts_FriendTipWindow_.DisapperCommonWindowPopUp());
			
				Input.enable = false;
				menuManager_.EnableLoadingIcon(true);
			
				WWWManager mng = WWWManager.Instance;
				mng.initRequest();
				mng.addPostParameter("friend_user_auid", inputFriendId_.ToString());
				mng.sendRequest(URL.FRIEND_REQUEST);
			
				while (!mng.isDone()) {
					yield return null;
				}
				menuManager_.EnableLoadingIcon(false);
				Input.enable = true;
				
				// The error is read from the same WWWManager singleton that sent the request.
				int errCode = WWWManager.Instance.getError();
			
				// On failure the approval window reappears after the error, and the step stays
				// FindFriend, so the player can retry or go back.
				if(errCode < 0){
					CommErrorWindow.Instance._is_closable = true;
					yield return CommErrorWindow.Instance.errorCheck (errCode);
					yield return StartCoroutine(menuParts_FriendTipWindow_.AppearCommonWindowPopUp());
					break;
				}
				
				// On success the step becomes Completed, and the common window is repurposed: its
				// OK now leads to OnButton_CommonWindow_FriendRequest, which resets the screen.
				_current_step = eStep.Completed;
				menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindow_FriendRequest);
				menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(7209), string.Empty);
				menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok,TextMessage.Instance.getMessage(7210));
				yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
				break;
			}
			
			case MenuParts_FriendWindow.eFriendWindowButtonType.Button_No:
			{
				Sound.Instance.playSe(eSe.c_se2, false, 1.0f);
				
				yield return StartCoroutine(menuParts_FriendTipWindow_.DisapperCommonWindowPopUp());
				// The current input is passed back, so the entered ID survives the reset; for
				// example, typed 12345 becomes ResetRoutine("12345") and the input shows 12345
				// again.
				yield return StartCoroutine(ResetRoutine(menuParts_FriendTipWindow_.GetSearchFriendInputId().ToString()));
				break;
			}
		}
	}
	
	void OnButton_NoSearchCommonWindow_Ok(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine(NoSearchCommonWindow_Ok());
	}
	
	/// <summary>
	/// Closes the common window with the "out" animation, then brings the friend window back.
	/// </summary>
	IEnumerator NoSearchCommonWindow_Ok()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1.0f);
		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		yield return StartCoroutine(menuParts_FriendTipWindow_.AppearCommonWindowPopUp());	
	}
	
	void OnButton_CommonWindow_FriendRequest(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine(CommonWindow_FriendRequest(buttonType));
	}
	
	/// <summary>
	/// Called after a request was sent. ResetRoutine runs with its default empty string, so the
	/// input is cleared for a new search.
	/// </summary>
	IEnumerator CommonWindow_FriendRequest(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1.0f);
		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		yield return StartCoroutine(ResetRoutine());	
	}
	
	void OnButton_FriendWindow_ApprovalTip(Param.FriendData currentFriendData)
	{
		StartCoroutine(FriendWindow_Confirmation(currentFriendData));
	}
	
	/// <summary>
	/// Fades out, hides the search screen's parts, and builds a UserUnit from the tapped friend's
	/// data. The unit id comes from the master record looked up by friend_m_unit_id. The monster
	/// detail is shown with the "HideLockIcon" argument, and its back button is wired only after
	/// its initialization finishes. Then the screen fades in.
	/// </summary>
	IEnumerator FriendWindow_Confirmation(Param.FriendData currentFriendData)
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1.0f);
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		menuParts_MenuBG_.gameObject.SetActive(false);
		menuParts_MainUi_.GetSubWindowObject().SetActive(false);
		menuParts_FriendTipWindow_.gameObject.SetActive(false);
		
		Hashtable args = new Hashtable();
		args.Add("HideLockIcon", true);
		Param_m_unit m_unit = MasterData.getUnitData(currentFriendData.friend_m_unit_id);
		Param.UserUnit unit = new Param.UserUnit();
		unit.m_unit_id = m_unit.id;
		unit.level = currentFriendData.friend_unit_level;
		unit.gauge_lvup = currentFriendData.friend_unit_gauge_lvup;
		unit.gauge_bonus = currentFriendData.friend_unit_gauge_bonus;
		unit.gauge_over = currentFriendData.friend_unit_gauge_over;
		unit.create_reason_type = currentFriendData.friend_unit_create_reason_type;
		menuParts_MonsterDetail_.gameObject.SetActive(true);
		yield return StartCoroutine(menuParts_MonsterDetail_.InitializeParts(args, unit, false, true));
		menuParts_MonsterDetail_.SetButtonCB_BackButton(OnButton_MonsterDitailbackButton);
		
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	void OnButton_MonsterDitailbackButton()
	{
		StartCoroutine(MonsterDitailbackButton());
	}
	
	/// <summary>
	/// Undoes FriendWindow_Confirmation under a fade: finalizes and hides the monster detail, then
	/// reactivates the background, sub window and friend window.
	/// </summary>
	IEnumerator MonsterDitailbackButton()
	{
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		menuParts_MonsterDetail_.FinalizeParts();
		menuParts_MonsterDetail_.gameObject.SetActive(false);
		
		menuParts_MenuBG_.gameObject.SetActive(true);
		menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		menuParts_FriendTipWindow_.gameObject.SetActive(true);
		
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}
	
	void OnButton_SubWindowBack()
	{
		StartCoroutine(OnButton_SubWindowBack_Routine());
	}
	
	/// <summary>
	/// The back button handles one layer per press. An open error window is closed first, then an
	/// open common window (with a reset if a request was already sent). In FindFriend it returns to
	/// input with the ID kept. Only from the plain input step does it leave for the friend list
	/// screen.
	/// </summary>
	IEnumerator OnButton_SubWindowBack_Routine()
	{
		if (CommErrorWindow.Instance.isOpen())
		{
			yield return StartCoroutine(CommErrorWindow.Instance.CloseWinddow());
			yield break;
		}
		
		if (menuParts_CommonWindow_.isWindowPopUp_)
		{
			yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
			
			if (_current_step == eStep.Completed)
			{
				yield return StartCoroutine(ResetRoutine());	
			}
			
			yield break;
		}
		
		if (_current_step == eStep.FindFriend)
		{
			yield return StartCoroutine(menuParts_FriendTipWindow_.DisapperCommonWindowPopUp());
			yield return StartCoroutine(ResetRoutine(menuParts_FriendTipWindow_.GetSearchFriendInputId().ToString()));	
			yield break;
		}
		
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.FriendListSelect, null, FadeMng.eType.None, false);
	}
	
	/// <summary>
	/// Restores the InputId layout, callback and texts that InitializeMenu set. The str parameter
	/// prefills the input, with an empty default that clears it. The window then pops up again.
	/// </summary>
	IEnumerator ResetRoutine(string str = "")
	{
		_current_step = eStep.InputId;
		menuParts_FriendTipWindow_.SetButtonCB(OnButton_FriendWindow_Search);
		menuParts_FriendTipWindow_.ChangePatten_2Button();
		menuParts_FriendTipWindow_.SetButtonText(MenuParts_FriendWindow.eFriendWindowButtonType.Button_Yes, TextMessage.Instance.getMessage(7203));
		menuParts_FriendTipWindow_.SetButtonText(MenuParts_FriendWindow.eFriendWindowButtonType.Button_No, TextMessage.Instance.getMessage(7211));
		menuParts_FriendTipWindow_.ChangeDrawSearchId();
		menuParts_FriendTipWindow_.SetSearchLabelTop(TextMessage.Instance.getMessage(7201));
		menuParts_FriendTipWindow_.SetSearchLabelId(GetServer_UserDataMng.GetUserData().auid.ToString());
		menuParts_FriendTipWindow_.SetSearchLabelInfo(TextMessage.Instance.getMessage(7202));
		menuParts_FriendTipWindow_.SetSearchFriendInputStr(str);
		menuParts_FriendTipWindow_.SetEnableScreenfade(false);
		
		yield return StartCoroutine(menuParts_FriendTipWindow_.AppearCommonWindowPopUp());
	}
	
	/// <summary>
	/// The background transition flag and the sub window are reset only when leaving with a fade.
	/// </summary>
	public override void FinalizeMenu(bool isFading)
	{
		base.FinalizeMenu(isFading);
		
		if (isFading)
		{
			menuParts_MenuBG_.SetTransitionThrough(false);
			menuParts_MainUi_.GetSubWindowObject().SetActive(false);
		}
	}
}
