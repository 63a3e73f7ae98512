/*
 * Runs the menu list screen, which shows a list of buttons leading to other menus, web pages, or
 * the title. InitializeMenu fetches five parts into menuPartsObj_, reads their components, starts
 * their setup and wires every list button. It also presets the common window once as the
 * back-to-title confirmation. Web pages open in a web view window over the hidden list. While the
 * web view is open, the main UI's back button is rebound to close it, and it is rebound back to
 * leaving for Home when the view closes.
 */
using System.Collections;
using UnityEngine;

public class MenuScreen_MenuListSelect : MenuScreenBase
{
	private const int USE_PARTS_MENU_SELECT = 0;
	
	private const int USE_PARTS_MENU_BG = 1;
	
	private const int USE_PARTS_MAIN_UI = 2;
	
	private const int USE_PARTS_WEB_VIEW_WINDOW = 3;
	
	private const int USE_PARTS_COMMON_WINDOW = 4;

	/// <summary>
	/// GameObjects for each part, indexed by the USE_PARTS constants. The array is kept across
	/// InitializeMenu calls and only allocated when missing or empty.
	/// </summary>
	private GameObject[] menuPartsObj_;

	private MenuParts_MenuSelectList menuParts_MenuSelectList_;

	private MenuParts_MenuBG menuParts_MenuBG_;

	private MenuParts_MainUI menuParts_MainUi_;

	private MenuParts_WebViewWindow menuParts_WebViewWindow_;

	private MenuParts_CommonWindow menuParts_CommonWindow_;

	/// <summary>
	/// Resource paths indexed by the same constants, so menuPartsObj_ and this array line up entry
	/// for entry.
	/// </summary>
	private string[] useMenuParts_ = new string[]
	{
		"Prefabs/GUI/Menu/Panel_Menu",
		"Prefabs/GUI/Menu/Panel_MenuBg",
		"Menu_MainUI",
		"Prefabs/GUI/Menu/Panel_WebView",
		"Prefabs/GUI/Battle/Panel_common_window"
	};

	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));
		if (this.menuPartsObj_ == null || this.menuPartsObj_.Length == 0)
		{
			this.menuPartsObj_ = new GameObject[this.useMenuParts_.Length];
		}
		this.menuPartsObj_[0] = menuManager.GetMenuParts<MenuParts_MenuSelectList>(this.useMenuParts_[0]);
		// The main UI at index 2 is fetched through the non-generic overload, unlike the other
		// four parts.
		this.menuPartsObj_[2] = menuManager.GetMenuParts(this.useMenuParts_[2]);
		this.menuPartsObj_[1] = menuManager.GetMenuParts<MenuParts_MenuBG>(this.useMenuParts_[1]);
		this.menuPartsObj_[3] = menuManager.GetMenuParts<MenuParts_WebViewWindow>(this.useMenuParts_[3]);
		this.menuPartsObj_[4] = menuManager.GetMenuParts<MenuParts_CommonWindow>(this.useMenuParts_[4]);
		// Only the select list is switched active here; the other parts keep whatever state
		// GetMenuParts leaves them in.
		this.menuPartsObj_[0].SetActive(true);
		this.menuParts_MenuSelectList_ = this.menuPartsObj_[0].GetComponent<MenuParts_MenuSelectList>();
		this.menuParts_MenuBG_ = this.menuPartsObj_[1].GetComponent<MenuParts_MenuBG>();
		this.menuParts_MainUi_ = this.menuPartsObj_[2].GetComponent<MenuParts_MainUI>();
		this.menuParts_WebViewWindow_ = this.menuPartsObj_[3].GetComponent<MenuParts_WebViewWindow>();
		this.menuParts_CommonWindow_ = this.menuPartsObj_[4].GetComponent<MenuParts_CommonWindow>();
		// The part setups are started, not awaited, so the callback wiring below runs while they
		// may still be in progress.
		base.StartCoroutine(this.menuParts_MenuBG_.InitializeParts(args));
		base.StartCoroutine(this.menuParts_MenuSelectList_.InitializeParts(args));
		base.StartCoroutine(this.menuParts_WebViewWindow_.InitializeParts(args));
		base.StartCoroutine(this.menuParts_CommonWindow_.InitializeParts(args));
		this.menuParts_MenuBG_.SetTransitionThrough(true);
		this.menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		this.menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1300);
		this.menuParts_MainUi_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(this.OnButton_SubWindowBack));
		this.menuParts_MenuSelectList_.SetButtonCB_OfficialHP(new MenuParts_MenuSelectList.ButtonCB(this.OnButton_OfficialHP));
		this.menuParts_MenuSelectList_.SetButtonCB_ScenarioList(new MenuParts_MenuSelectList.ButtonCB(this.OnButton_ScenarioList));
		this.menuParts_MenuSelectList_.SetButtonCB_MonsterList(new MenuParts_MenuSelectList.ButtonCB(this.OnButton_MonsterList));
		this.menuParts_MenuSelectList_.SetButtonCB_CraneList(new MenuParts_MenuSelectList.ButtonCB(this.OnButton_CraneList));
		this.menuParts_MenuSelectList_.SetButtonCB_Option(new MenuParts_MenuSelectList.ButtonCB(this.OnButton_Option));
		this.menuParts_MenuSelectList_.SetButtonCB_HelpList(new MenuParts_MenuSelectList.ButtonCB(this.OnButton_HelpList));
		this.menuParts_MenuSelectList_.SetButtonCB_UserInfo(new MenuParts_MenuSelectList.ButtonCB(this.OnButton_UserInfo));
		this.menuParts_MenuSelectList_.SetButtonCB_SerialCode(new MenuParts_MenuSelectList.ButtonCB(this.OnButton_SerialCode));
		this.menuParts_MenuSelectList_.SetButtonCB_ChangeKind(new MenuParts_MenuSelectList.ButtonCB(this.OnButton_ChangeKind));
		this.menuParts_MenuSelectList_.SetButtonCB_Support(new MenuParts_MenuSelectList.ButtonCB(this.OnButton_Support));
		this.menuParts_MenuSelectList_.SetButtonCB_Policy(new MenuParts_MenuSelectList.ButtonCB(this.OnButton_Policy));
		this.menuParts_MenuSelectList_.SetButtonCB_PrivacyPolicy(new MenuParts_MenuSelectList.ButtonCB(this.OnButton_PrivacyPolicy));
		this.menuParts_MenuSelectList_.SetButtonCB_ActOnSettlement(new MenuParts_MenuSelectList.ButtonCB(this.OnButton_ActOnSettlement));
		this.menuParts_MenuSelectList_.SetButtonCB_ActOnSTC(new MenuParts_MenuSelectList.ButtonCB(this.OnButton_ActOnSTC));
		this.menuParts_MenuSelectList_.SetButtonCB_Credit(new MenuParts_MenuSelectList.ButtonCB(this.OnButton_Credit));
		this.menuParts_MenuSelectList_.SetButtonCB_Copyright(new MenuParts_MenuSelectList.ButtonCB(this.OnButton_Copyright));
		this.menuParts_MenuSelectList_.SetButtonCB_BackTitle(new MenuParts_MenuSelectList.ButtonCB(this.OnButton_BackTitle));
		this.menuParts_WebViewWindow_.SetButtonCB_CloseButton(new MenuParts_WebViewWindow.ButtonCB(this.OnButton_WebView_CloseButton));
		// The common window is configured only here, as the back-to-title yes/no prompt.
		// OnButton_BackTitle just shows it, so any later change to this window's callback or texts
		// would also change that prompt.
		this.menuParts_CommonWindow_.ChangePatten_2Button();
		this.menuParts_CommonWindow_.SetButtonCB(new MenuParts_CommonWindow.ButtonCB(this.OnButton_CommonWindow_BackTitle));
		this.menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage(1364));
		this.menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage(1365));
		this.menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1363), string.Empty);
		this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40004));
		base.StartCoroutine(this.execute());
		yield break;
	}

	protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());
		UnityEngine.Debug.Log("MenuScreen MenuListSelect start.");
		yield break;
	}

	/// <summary>
	/// The list's appear and disappear animations serve as this screen's enter and exit tweens;
	/// PopWebView and the web view close paths call the same two methods.
	/// </summary>
	public override IEnumerator InitializeTween()
	{
		yield return StartCoroutine(this.menuParts_MenuSelectList_.StartFriendListSelect());
		yield break;
	}

	public override IEnumerator FinalizeTween()
	{
		yield return StartCoroutine(this.menuParts_MenuSelectList_.EndFriendListSelect());
		yield break;
	}

	/// <summary>
	/// The official site opens through NetworkUtility, and this screen stays in place.
	/// </summary>
	private void OnButton_OfficialHP()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		base.StartCoroutine(NetworkUtility.openOfficialSite());
	}

	private void OnButton_ScenarioList()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuScenarioList, null, FadeMng.eType.None, false);
	}

	private void OnButton_MonsterList()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		// The monster and crane book transitions use an AllMask fade, while the other menu
		// transitions here use None.
		this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuMonsterBook, null, FadeMng.eType.AllMask, false);
	}

	private void OnButton_CraneList()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuCraneBook, null, FadeMng.eType.AllMask, false);
	}

	private void OnButton_Option()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuOption, null, FadeMng.eType.None, false);
	}

	private void OnButton_HelpList()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuHelpList, null, FadeMng.eType.None, false);
	}

	private void OnButton_UserInfo()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuUserInfoList, null, FadeMng.eType.None, false);
	}

	private void OnButton_SerialCode()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuSerialCode, null, FadeMng.eType.None, false);
	}

	private void OnButton_ChangeKind()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuModelChange, null, FadeMng.eType.None, false);
	}

	private void OnButton_Support()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuSupport, null, FadeMng.eType.None, false);
	}

	/// <summary>
	/// Each web page button passes its own index to GetWebViewURL and its own message as the title.
	/// The index-to-URL mapping lives in GetServer_WebViewURLMng, so adding a page needs a matching
	/// entry there.
	/// </summary>
	private void OnButton_Policy()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		base.StartCoroutine(this.PopWebView(GetServer_WebViewURLMng.GetWebViewURL(1), TextMessage.Instance.getMessage(1311)));
	}

	private void OnButton_PrivacyPolicy()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		base.StartCoroutine(this.PopWebView(GetServer_WebViewURLMng.GetWebViewURL(2), TextMessage.Instance.getMessage(1312)));
	}

	private void OnButton_ActOnSettlement()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		base.StartCoroutine(this.PopWebView(GetServer_WebViewURLMng.GetWebViewURL(3), TextMessage.Instance.getMessage(1313)));
	}

	private void OnButton_ActOnSTC()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		base.StartCoroutine(this.PopWebView(GetServer_WebViewURLMng.GetWebViewURL(4), TextMessage.Instance.getMessage(1314)));
	}

	private void OnButton_Credit()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		base.StartCoroutine(this.PopWebView(GetServer_WebViewURLMng.GetWebViewURL(5), TextMessage.Instance.getMessage(1315)));
	}

	private void OnButton_Copyright()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		base.StartCoroutine(this.PopWebView(GetServer_WebViewURLMng.GetWebViewURL(6), TextMessage.Instance.getMessage(1316)));
	}

	/// <summary>
	/// Only shows the prompt preset in InitializeMenu; the answer is handled in
	/// CommonWindow_BackTitle.
	/// </summary>
	private void OnButton_BackTitle()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		base.StartCoroutine(this.menuParts_CommonWindow_.AppearCommonWindowPopUp());
	}

	private void OnButton_CommonWindow_BackTitle(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		base.StartCoroutine(this.CommonWindow_BackTitle(buttonType));
	}

	/// <summary>
	/// Only No and Yes are handled. Any other button type plays no sound and leaves the window
	/// open.
	/// </summary>
	private IEnumerator CommonWindow_BackTitle(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		switch (buttonType)
		{
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_No:
			Sound.Instance.playSe(eSe.c_se1, false, 1f);
			yield return StartCoroutine(this.menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes:
			Sound.Instance.playSe(eSe.c_se1, false, 1f);
			yield return StartCoroutine(this.menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
			// The window finishes hiding before the switch to the Title part is requested.
			this.menuManager_.PartRequestTransition(PartManager.ePart.Title, null, FadeMng.eType.AllMask, false);
			break;
		}
		yield break;
	}

	/// <summary>
	/// The back button is rebound first, so pressing it while the web view is open closes the view
	/// instead of leaving for Home. The list hide and the web view show are awaited in order, so
	/// the two animations do not overlap.
	/// </summary>
	private IEnumerator PopWebView(string url, string titleText)
	{
		this.menuParts_MainUi_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(this.OnButton_SubWindowBack_EnableWebView));
		yield return StartCoroutine(this.menuParts_MenuSelectList_.EndFriendListSelect());
		yield return StartCoroutine(this.menuParts_WebViewWindow_.AppearPopUp(url, titleText, false));
		yield break;
	}

	private void OnButton_SubWindowBack()
	{
		// The background flag is cleared here before going Home; FinalizeMenu clears it again if
		// the exit fades.
		this.menuParts_MenuBG_.SetTransitionThrough(false);
		this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);
	}

	private void OnButton_SubWindowBack_EnableWebView()
	{
		base.StartCoroutine(this.SubWindowBack_EnableWebView());
	}

	/// <summary>
	/// Restores the Home binding before hiding the web view, then shows the list again. Unlike the
	/// close button path, this path plays no sound.
	/// </summary>
	private IEnumerator SubWindowBack_EnableWebView()
	{
		this.menuParts_MainUi_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(this.OnButton_SubWindowBack));
		yield return StartCoroutine(this.menuParts_WebViewWindow_.DisapperPopUp());
		yield return StartCoroutine(this.menuParts_MenuSelectList_.StartFriendListSelect());
		yield break;
	}

	private void OnButton_WebView_CloseButton()
	{
		base.StartCoroutine(this.WebView_CloseButton());
	}

	/// <summary>
	/// Same restore path as SubWindowBack_EnableWebView, but it plays the second sound effect
	/// first.
	/// </summary>
	private IEnumerator WebView_CloseButton()
	{
		Sound.Instance.playSe(eSe.c_se2, false, 1f);
		this.menuParts_MainUi_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(this.OnButton_SubWindowBack));
		yield return StartCoroutine(this.menuParts_WebViewWindow_.DisapperPopUp());
		yield return StartCoroutine(this.menuParts_MenuSelectList_.StartFriendListSelect());
		yield break;
	}

	/// <summary>
	/// The base cleanup runs first. The background flag and the sub-window are reset only on a
	/// fading exit; otherwise they are left as they are.
	/// </summary>
	public override void FinalizeMenu(bool isFading)
	{
		base.FinalizeMenu(isFading);
		if (isFading)
		{
			this.menuParts_MenuBG_.SetTransitionThrough(false);
			this.menuParts_MainUi_.GetSubWindowObject().SetActive(false);
		}
	}
}
