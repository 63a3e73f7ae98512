/*
 * Runs a friend invite code screen. OK checks the entered code's length against the FriendInvite
 * digit count from MenuPartsUtility, then reads the error code and invite result from WWWManager
 * and GetServer_InviteCodeInfoMng. It reports the outcome in a one-button common window.
 * isSuccess_ carries that outcome from CodeWindow_Ok to CommonWindow_Ok, which clears the input
 * and leaves for the friend list only on success. The back button closes an open error or common
 * window first, and otherwise returns to the friend list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MaterialEffect;

public class MenuScreen_FriendSerialCode : MenuScreenBase
{
	
/*======================================
	ローカル定数宣言
======================================*/

	// メニュー部品で使う配列のIndex
	const int USE_PARTS_CODE_WINDOW = 0;
	/// <summary>
	/// Indexes into useMenuParts_ for the parts fetched in InitializeMenu.
	/// </summary>
	const int USE_PARTS_MENU_BG = 1;
	const int USE_PARTS_MAIN_UI = 2;
	const int USE_PARTS_COMMON_WINDOW = 3;

/*======================================
	メンバー変数宣言
======================================*/
	MenuParts_SerialCodeWindow	menuParts_CodeWindow_;
 	MenuParts_MenuBG            menuParts_MenuBG_;
	MenuParts_MainUI            menuParts_MainUi_;
	MenuParts_CommonWindow		menuParts_CommonWindow_;

	// メニュー部品で使う
	bool isSuccess_;
	
	string[] useMenuParts_ = {
		// 画面以下に表示するメニュー部品
		"Prefabs/GUI/Menu/Panel_Menu_window",				// コードウィンドウ
		"Prefabs/GUI/Menu/Panel_MenuBg",					// メニュー四隅
		"Menu_MainUI",										// メインUI
		"Prefabs/GUI/Battle/Panel_common_window",			// 共通ウィンドウ
		};

/*-------------------------------------------------------------------
							公開 関数
-------------------------------------------------------------------*/
 
	// ---------------------------------------
	// Menu初期化
	public override	IEnumerator	InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		yield return StartCoroutine (base.InitializeMenu (menuManager, args));		// initialize基本情報取得

     	// オブジェクト受け取り・パラメータ受け取り
		// コンポーネント取得
		menuParts_CodeWindow_ = menuManager.GetMenuPartsComponent<MenuParts_SerialCodeWindow>(useMenuParts_[USE_PARTS_CODE_WINDOW]);
		// Parts here are fetched directly as components, with no GameObject buffer as in the
		// friend search screen.
		menuParts_MenuBG_ = menuManager.GetMenuPartsComponent<MenuParts_MenuBG>(useMenuParts_[USE_PARTS_MENU_BG]);
		menuParts_MainUi_ = menuManager.getMainUI().GetComponent<MenuParts_MainUI>();
		menuParts_CommonWindow_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindow>(useMenuParts_[USE_PARTS_COMMON_WINDOW]);

		// メニュー部品の初期化
		StartCoroutine(menuParts_MenuBG_.InitializeParts(args));
		// These part initializations are not awaited; each runs to its first yield before the
		// setup below continues.
		StartCoroutine(menuParts_CodeWindow_.InitializeParts(args));
		StartCoroutine(menuParts_CommonWindow_.InitializeParts(args));

		menuParts_MenuBG_.SetTransitionThrough(true);
		menuParts_MainUi_.GetSubWindowObject().SetActive (true);
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(7300);
		menuParts_MainUi_.SetButtonCB_SubWindowButton (OnButton_SubWindowBack);
		
		menuParts_CodeWindow_.SetButtonCB_Ok(OnButton_CodeWindow_Ok);
		menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindow_Ok);
		
		// DestroyImmediate removes any SimpleMessageDraw from the info label at once, before the
		// label text is set.
		SimpleMessageDraw sld = menuParts_CodeWindow_.GetInputInfoLabel().GetComponent<SimpleMessageDraw>();
		if (sld != null)
			DestroyImmediate(sld);
		
		menuParts_CodeWindow_.GetInputInfoLabel().text = TextMessage.Instance.getMessage(7301);
		
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
		
		StartCoroutine (execute());
	}

	// =============================================
	protected override IEnumerator execute()
	{
		yield return StartCoroutine (base.execute());
		
		Debug.Log("MenuScreen Code start.");
	}
	
	// ---------------------------------------
	// Tween初期化
	public override	IEnumerator	InitializeTween()
	{
		// The code window pops up on entry and is dismissed in FinalizeTween.
		yield return StartCoroutine(menuParts_CodeWindow_.AppearPopUp());
	}

	public override IEnumerator FinalizeTween()
	{
		yield return StartCoroutine(menuParts_CodeWindow_.DisapperPopUp());
	}

 	// Codeウィンドウ　Ok
	void OnButton_CodeWindow_Ok()
	{
		StartCoroutine(CodeWindow_Ok());		
	}
	
	IEnumerator CodeWindow_Ok()
	{
		// An empty input returns without sound or any window.
		string inputNumber = menuParts_CodeWindow_.GetInputNumber();
	
		if (inputNumber.Equals(string.Empty))
		{
			yield break;
		}
		
		Sound.Instance.playSe (eSe.c_se1, false, 1.0f);
		
		// The common window's layout and OK text are set on every press, since the result text
		// differs per outcome.
		menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
		menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok,TextMessage.Instance.getMessage(1348));
		
		int[] validCodeDigit = MenuPartsUtility.GetInputValidCode(MenuPartsUtility.eValidInputCodeTypeDigitIdx.FriendInvite);
	
		// validCodeDigit[0] is the required code length. If it were 8 and the input had 7
		// characters, the failure message would show and no server state would be read.
		if (inputNumber.Length != validCodeDigit[0])
		{
			isSuccess_ = false;
			menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1609), string.Empty);
			yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());					
			yield break;
		}
		
		Input.enable = false;
		menuManager_.EnableLoadingIcon(true);
			
		menuManager_.EnableLoadingIcon(false);
		Input.enable = true;
		
		int errCode = WWWManager.Instance.getError();
		// A negative error shows only the error window. The common window is not opened and
		// isSuccess_ is not updated.
		if (errCode < 0) {
			CommErrorWindow.Instance._is_closable = true;
			yield return CommErrorWindow.Instance.errorCheck(errCode);
			yield break;                
		}
		
		// is_success 0 means the code was refused. Any other value counts as success, sets
		// isSuccess_ true, and makes MenuScreen_Home force server transmission.
		if (GetServer_InviteCodeInfoMng.GetPostInviteResult().is_success == 0)
		{
			isSuccess_ = false;
			menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1347), string.Empty);			
		}
		else
		{
			isSuccess_ = true;
			
			Input.enable = false;
			menuManager_.EnableLoadingIcon(true);	

			menuManager_.EnableLoadingIcon(false);
			Input.enable = true;
			
			MenuScreen_Home.SetForceEnableServerTransmission();
			menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1346), string.Empty);		
		}	
		
		// Both outcomes end here, with the text chosen above.
		yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
	}

	/// <summary>
	/// The sound plays right away, before the coroutine starts.
	/// </summary>
	void OnButton_CommonWindow_Ok(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		Sound.Instance.playSe (eSe.c_se1, false, 1.0f);
		StartCoroutine(CommonWindow_Ok());		
	}
	
	IEnumerator CommonWindow_Ok()
	{
		// On success the input is cleared before the window closes, and the screen leaves for the
		// friend list once the close animation ends.
		if(isSuccess_)
		{
			menuParts_CodeWindow_.SetInputArea(string.Empty);			
		}
		
		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		
		if(isSuccess_)
		{
			menuManager_.MenuRequestTransition(MenuManager.eMenuType.FriendListSelect, null, FadeMng.eType.None, false);			
		}
	}

	// 戻るボタン
	void OnButton_SubWindowBack()
	{
		StartCoroutine(OnButton_SubWindowBack_Routine());
	}
	
	IEnumerator OnButton_SubWindowBack_Routine()
	{
		if (CommErrorWindow.Instance.isOpen())
		{
			yield return StartCoroutine(CommErrorWindow.Instance.CloseWinddow());
			
			if (GetServer_InviteCodeInfoMng.GetInviteInfoData().is_invite_post == 1)
			{
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.FriendListSelect, null, FadeMng.eType.None, false);					
			}
				
			yield break;
		}
		
		// Uses isActiveAndEnabled to detect the common window, where the friend search screen
		// checks isWindowPopUp_. After closing an error or common window, is_invite_post equal to
		// 1 also leaves for the friend list.
		if (menuParts_CommonWindow_.isActiveAndEnabled == true)
		{
			yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
			
			if (GetServer_InviteCodeInfoMng.GetInviteInfoData().is_invite_post == 1)
			{
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.FriendListSelect, null, FadeMng.eType.None, false);					
			}
			
			yield break;
		}
		
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.FriendListSelect, null, FadeMng.eType.None, false);
	}
	
	/// <summary>
	/// Same cleanup as the friend search screen: only a fading exit resets the background flag and
	/// hides the sub window.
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
