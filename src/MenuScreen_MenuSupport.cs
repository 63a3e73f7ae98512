/*
 * Runs the support menu screen. A second-level list is built from the two message ids in
 * helpTitleMessageIds, which are handed to the parts through args. Choosing the first entry slides
 * the list out and opens a web view at the support URL. Choosing the second opens the support
 * window with the user's auid and name. While a window is open, the main UI's back button callback
 * is swapped so that it closes that window and slides the list back in. Closing the window
 * restores the handler that leaves for MenuListSelect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuScreen_MenuSupport : MenuScreenBase
{
	/// <summary>
	/// These values index useMenuParts_ and menuPartsObj_, so their order must match the path
	/// array.
	/// </summary>
	private const int USE_PARTS_SUPPORT_WINDOW	= 0;
	private const int USE_PARTS_MENU_BG			= 1;
	private const int USE_PARTS_SECOND_LIST		= 2;
	private const int USE_PARTS_WEBVIEW_WINDOW	= 3;

	private GameObject[] menuPartsObj_;

	private MenuParts_SupportWindow			menuParts_SupportWindow_;
	private MenuParts_MenuBG				menuParts_MenuBG_;
	private MenuParts_MainUI				menuParts_MainUi_;
	private MenuParts_MenuSecondList		menuParts_MenuList_;
	private MenuParts_WebViewWindow			menuParts_WebViewWindow_;

	private string[] useMenuParts_ = {
		"Prefabs/GUI/Menu/Panel_Menu_window",
		"Prefabs/GUI/Menu/Panel_MenuBg",
		"Prefabs/GUI/Menu/Panel_Menu_2nd_Category",
		"Prefabs/GUI/Menu/Panel_WebView"
	};

	// メニュー項目のメッセージID.
	private readonly int[] helpTitleMessageIds = new int[]{
		1650,	// ヘルプ.
		1651	// お問い合わせ.
	};

	//初期化.
	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));

		// The array is allocated once and reused across re-initializations.
		if (menuPartsObj_ == null || menuPartsObj_.Length == 0){ menuPartsObj_ = new GameObject[useMenuParts_.Length]; }
		menuPartsObj_[USE_PARTS_SUPPORT_WINDOW]		= menuManager.GetMenuParts<MenuParts_SupportWindow>		(useMenuParts_[USE_PARTS_SUPPORT_WINDOW]);
		menuPartsObj_[USE_PARTS_MENU_BG]			= menuManager.GetMenuParts<MenuParts_MenuBG>			(useMenuParts_[USE_PARTS_MENU_BG]);
		menuPartsObj_[USE_PARTS_SECOND_LIST]		= menuManager.GetMenuParts<MenuParts_MenuSecondList>	(useMenuParts_[USE_PARTS_SECOND_LIST]);
		menuPartsObj_[USE_PARTS_WEBVIEW_WINDOW]		= menuManager.GetMenuParts<MenuParts_WebViewWindow>		(useMenuParts_[USE_PARTS_WEBVIEW_WINDOW]);
		// Only the second-level list is activated here.
		menuPartsObj_[USE_PARTS_SECOND_LIST].SetActive(true);

		menuParts_SupportWindow_						= menuPartsObj_[USE_PARTS_SUPPORT_WINDOW].GetComponent<MenuParts_SupportWindow>();
		menuParts_MenuBG_								= menuPartsObj_[USE_PARTS_MENU_BG].GetComponent<MenuParts_MenuBG>();
		// The main UI has no slot in menuPartsObj_; it is taken from getMainUI.
		menuParts_MainUi_								= menuManager.getMainUI().GetComponent<MenuParts_MainUI>();
		menuParts_MenuList_								= menuPartsObj_[USE_PARTS_SECOND_LIST].GetComponent<MenuParts_MenuSecondList>();
		menuParts_WebViewWindow_						= menuPartsObj_[USE_PARTS_WEBVIEW_WINDOW].GetComponent<MenuParts_WebViewWindow>();

		// The ids are added before any InitializeParts call, so every part receives them.
		// Hashtable.Add throws if args already holds message_IDs.
		args.Add("message_IDs", helpTitleMessageIds);

		// 初期化
		StartCoroutine(menuParts_MenuList_	.InitializeParts(args));
		// None of the InitializeParts coroutines are awaited.
		StartCoroutine(menuParts_MenuBG_	.InitializeParts(args));
		
		StartCoroutine(menuParts_SupportWindow_	.InitializeParts(args));
		StartCoroutine(menuParts_WebViewWindow_ .InitializeParts(args));
		
		menuParts_MenuBG_.SetTransitionThrough(true);

		// サブウィンドウのラベル.
		menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		// This same label and the screen info below are written again in
		// SubWindowBack_SupportWindow when leaving the support window.
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1367);
		
		// 戻る時のリクエスト情報.
		menuParts_MainUi_.SetButtonCB_SubWindowButton			(OnButton_SubWindowBack);
		
		// メニューパーツの初期設定.
		menuParts_WebViewWindow_.SetButtonCB_CloseButton		(OnButton_CloseWebViweWindow);

		// メニューパーツのコールバック指定.
		menuParts_MenuList_.SetButtonCB_ChoiceList				(OnButton_ChoiceListTip);

		// テキスト指定.
		menuParts_MainUi_.SetScreenInfo							(TextMessage.Instance.getMessage(40056));

		StartCoroutine(execute());
	}

	//動作.
	protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());
		Debug.Log("MenuScreen Support start.");
		yield break;
	}

	public override IEnumerator InitializeTween()
	{
		// メニューを横からスライドインさせる.
		yield return StartCoroutine(menuParts_MenuList_.StartList());
	}

	public override IEnumerator FinalizeTween()
	{
		// メニューを横へスミッとさせる.
		yield return StartCoroutine(menuParts_MenuList_.EndList());
	}

	// サブウィンドウのバックボタンで切り替わるメニューの一番最初に戻る.
	private void OnButton_SubWindowBack()
	{
		// 選択画面に戻る
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuListSelect);
	}

	/// <summary>
	/// The back button is bound to this only while the support window is open, from case 1 of
	/// ChoiceListTip.
	/// </summary>
	private void OnButton_SubWindowBack_SupportWindow()
	{
		StartCoroutine(SubWindowBack_SupportWindow());
	}
	/// <summary>
	/// The steps run in order: close the support window, restore the leave-screen back handler and
	/// the texts, then slide the list in again.
	/// </summary>
	private IEnumerator SubWindowBack_SupportWindow()
	{
		// サポートウィンドウを閉じて、サポートウィンドウを抜けると設定.
		yield return StartCoroutine(menuParts_SupportWindow_.DisapperPopUp("out"));

		// メインUIのサブウィンドウボタンの設定を変更.
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);

		// サブウィンドウのラベルを変更.
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1367);
		
		// サブウィンドウのテキストを変更.
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40056));

		// リストを再度スライドイン.
		yield return StartCoroutine(menuParts_MenuList_.StartList());
	}
	
	private void OnButton_ChoiceListTip(int messageId)
	{
		StartCoroutine(ChoiceListTip(messageId));
	}
	/// <summary>
	/// Turns the chosen message id into an index into helpTitleMessageIds and branches on that
	/// index.
	/// </summary>
	private IEnumerator ChoiceListTip(int messageId)
	{
		Sound.Instance.playSe(eSe.c_se1);
		
		// An unmatched id leaves idx at 0 and opens help. For example, 1651 gives idx 1, and an id
		// not in the array gives 0.
		int idx = 0;
		for(int i = 0; i < helpTitleMessageIds.Length; ++i)
		{
			if(messageId == helpTitleMessageIds[i])	idx = i;
		}

		switch(idx)
		{
		// 0: ヘルプ.
		case 0:
				// サブウィンドウからウェブビューを閉じて戻るように変更.
				menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowCloseWebViewWindow);

				// ウェブビューを横からスライドインさせる.
				yield return StartCoroutine(menuParts_MenuList_.EndList());
				
				// The support web view URL comes from GetServer_WebViewURLMng and is shown with
				// the title text of message 1650.
				yield return StartCoroutine(menuParts_WebViewWindow_.AppearPopUp(GetServer_WebViewURLMng.GetWebViewURL((int)CommonDefine.Webview_Type.Webview_Support), TextMessage.Instance.getMessage(1650), false));
			break;

		// 1: お問い合わせ.
		case 1:
				// リストを横へスライドアウトさせる.
				yield return StartCoroutine(menuParts_MenuList_.EndList());

				//サポートウィンドウの文字をスタジオ向けに書き換え
				{
					//サブウィンドウラベルも書き換えが必要
					menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1651);

					// From here on, the back button closes the support window instead of leaving
					// the screen.
					menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_SupportWindow);
					menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40000));

					// The user's auid and name are read from GetServer_UserDataMng and passed to
					// the support window.
					yield return StartCoroutine(menuParts_SupportWindow_.AppearPopUp(GetServer_UserDataMng.GetUserData().auid, GetServer_UserDataMng.GetUserData().name, "in", false));
				}
			break;
		}
		yield break;
	}

	// ウェブビューウィンドウの閉じるボタンが押された.
	private void OnButton_CloseWebViweWindow()
	{
		// The close button plays a sound. The sub window path at
		// OnButton_SubWindowCloseWebViewWindow closes the web view without one.
		Sound.Instance.playSe(eSe.c_se2);
		StartCoroutine(CloceWebViewWindow());
	}
	private IEnumerator CloceWebViewWindow()
	{
		// メインUIのサブウィンドウボタンの設定を変更.
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);

		yield return StartCoroutine(menuParts_WebViewWindow_.DisapperPopUp());
		
		//横からスライドインさせる.
		yield return StartCoroutine(menuParts_MenuList_.StartList());
	}

	// サブウィンドウからウェブビューを閉じて戻るように変更.
	private void OnButton_SubWindowCloseWebViewWindow()
	{
		StartCoroutine(CloceWebViewWindow());
	}

	//終了.
	public override void FinalizeMenu(bool isFading)
	{
		base.FinalizeMenu(isFading);

		// Only the list part is finalized here.
		menuParts_MenuList_.FinalizeParts();

		// On a fading exit, this clears the background flag and hides the sub window turned on in
		// InitializeMenu.
		if (isFading)
		{
			menuParts_MenuBG_.SetTransitionThrough(false);
			menuParts_MainUi_.GetSubWindowObject().SetActive(false);
		}
	}
}
