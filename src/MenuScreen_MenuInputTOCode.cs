/*
 * Runs the screen where a player enters a code and a password and, after two confirmations, sends
 * them to the server. InitializeMenu looks up four menu parts, starts their setup and wires the
 * input window's OK button to CheckTakeOver. CheckTakeOver rejects empty or wrong-length input,
 * then opens two yes/no windows in turn, each reusing the one common window with a new callback.
 * Only a Yes on the second window starts the network request in TakeOverInWindow_Ok. A request
 * error leads back to the model change menu, and success leads on to the Title part.
 */
using System;
using System.Collections;

public class MenuScreen_MenuInputTOCode : MenuScreenBase
{
	private const int USE_PARTS_TO_IN_WINDOW = 0;
	
	private const int USE_PARTS_MENU_BG = 1;
	
	private const int USE_PARTS_MAIN_UI = 2;
	
	private const int USE_PARTS_COMMON_WINDW = 3;

	/// <summary>
	/// These part references are filled in by InitializeMenu after its first yield, and every
	/// button callback below reads them, so no callback may run before that.
	/// </summary>
	private MenuParts_TakeOverInWindow menuParts_TOInWindow_;

	private MenuParts_MenuBG menuParts_MenuBG_;
	
	private MenuParts_MainUI menuParts_MainUi_;
	
	private MenuParts_CommonWindow menuParts_CommonWindow_;

	/// <summary>
	/// Resource paths indexed by the USE_PARTS constants; entry 2 is never looked up here, because
	/// the main UI comes from getMainUI().
	/// </summary>
	private string[] useMenuParts_ = new string[]
	{
		"Prefabs/GUI/Menu/Panel_Menu_window",
		"Prefabs/GUI/Menu/Panel_MenuBg",
		"Menu_MainUI",
		"Prefabs/GUI/Battle/Panel_common_window"
	};

	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));
		this.menuParts_TOInWindow_ = menuManager.GetMenuPartsComponent<MenuParts_TakeOverInWindow>(this.useMenuParts_[0]);
		this.menuParts_MenuBG_ = menuManager.GetMenuPartsComponent<MenuParts_MenuBG>(this.useMenuParts_[1]);
		this.menuParts_MainUi_ = menuManager.getMainUI().GetComponent<MenuParts_MainUI>();
		this.menuParts_CommonWindow_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindow>(this.useMenuParts_[3]);
		// The part setups are started but not awaited, so the calls that follow run while those
		// setups may still be in progress.
		base.StartCoroutine(this.menuParts_MenuBG_.InitializeParts(args));
		base.StartCoroutine(this.menuParts_TOInWindow_.InitializeParts(args));
		base.StartCoroutine(this.menuParts_CommonWindow_.InitializeParts(args));
		// This is switched off again in FinalizeMenu, but only when the screen fades out.
		this.menuParts_MenuBG_.SetTransitionThrough(true);
		this.menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		this.menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1349);
		this.menuParts_MainUi_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(this.OnButton_SubWindowBack));
		// The OK button begins the whole chain: the input check, two confirmation windows, and
		// then the request.
		this.menuParts_TOInWindow_.SetButtonCB_Ok(new MenuParts_TakeOverInWindow.ButtonCB(this.OnButton_CheckTakeOver));
		this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
		base.StartCoroutine(this.execute());
	}

	protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());
		UnityEngine.Debug.Log("MenuScreen Option start.");
		yield break;
	}

	public override IEnumerator InitializeTween()
	{
		yield return StartCoroutine(this.menuParts_TOInWindow_.AppearPopUp("in"));
		yield break;
	}

	public override IEnumerator FinalizeTween()
	{
		yield return StartCoroutine(this.menuParts_TOInWindow_.DisapperPopUp("out"));
		yield break;
	}

	private void OnButton_CheckTakeOver()
	{
		base.StartCoroutine(this.CheckTakeOver());
	}

	/// <summary>
	/// Reads both fields and checks them before any confirmation. Only the first entry of each
	/// valid-digit array is used, as the exact length required. If that entry were 8 for the code,
	/// a 7-character code would fail here even with a valid password.
	/// </summary>
	private IEnumerator CheckTakeOver()
	{
		string pass = this.menuParts_TOInWindow_.GetPassStr();
		string code = this.menuParts_TOInWindow_.GetCodeStr();
		// Empty input is ignored silently: no sound plays and no window opens, so the player stays
		// on the input window.
		if (pass.Equals(string.Empty) || code.Equals(string.Empty))
		{
			yield break;
		}
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		int[] validCodeDigit = MenuPartsUtility.GetInputValidCode(MenuPartsUtility.eValidInputCodeTypeDigitIdx.InheritCode);
		int[] validPassDigit = MenuPartsUtility.GetInputValidCode(MenuPartsUtility.eValidInputCodeTypeDigitIdx.InheritPass);
		if (code.Length != validCodeDigit[0] || pass.Length != validPassDigit[0])
		{
			// A length error shows a one-button window whose OK leaves this screen for the model
			// change menu, not back to the input.
			this.menuParts_CommonWindow_.SetButtonCB(new MenuParts_CommonWindow.ButtonCB(this.OnButton_CodeError_Window_OK));
			this.menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
			this.menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1610), string.Empty);
			this.menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(1360));
			yield return StartCoroutine(this.menuParts_CommonWindow_.AppearCommonWindowPopUp());
			yield break;
		}
		this.OnButton_TakeOverInWindow_Ok();
		yield break;
	}

	/// <summary>
	/// Shows the first yes/no confirmation. Its Yes and No button texts are set here and stay in
	/// place for the second confirmation, which changes only the main text and the callback.
	/// </summary>
	private void OnButton_TakeOverInWindow_Ok()
	{
		this.menuParts_CommonWindow_.SetButtonCB(new MenuParts_CommonWindow.ButtonCB(this.OnButton_CodeConfirm_Window_1));
		this.menuParts_CommonWindow_.ChangePatten_2Button();
		this.menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1392), string.Empty);
		this.menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_yes));
		this.menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_no));
		base.StartCoroutine(this.menuParts_CommonWindow_.AppearCommonWindowPopUp());
	}

	/// <summary>
	/// Reads the code and password again at send time instead of reusing the values read by
	/// CheckTakeOver.
	/// </summary>
	private IEnumerator TakeOverInWindow_Ok()
	{
		string pass = this.menuParts_TOInWindow_.GetPassStr();
		string code = this.menuParts_TOInWindow_.GetCodeStr();
		// Input is locked and the loading icon shown only while the request runs. Both are
		// restored before the error is read, so any window opened below can take input.
		Input.enable = false;
		this.menuManager_.EnableLoadingIcon(true);
		yield return StartCoroutine(NetworkUtility.ExecInherit(pass, code, false));
		this.menuManager_.EnableLoadingIcon(false);
		Input.enable = true;
		int errCode = WWWManager.Instance.getError();
		// This one error code gets its own one-button message window; its OK leads to the model
		// change menu like a length error.
		if (errCode == -420001)
		{
			this.menuParts_CommonWindow_.SetButtonCB(new MenuParts_CommonWindow.ButtonCB(this.OnButton_CodeError_Window_OK));
			this.menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
			this.menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1359), string.Empty);
			this.menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(1360));
			yield return StartCoroutine(this.menuParts_CommonWindow_.AppearCommonWindowPopUp());
			yield break;
		}
		// Any other negative code is passed to CommErrorWindow and, once that finishes, the screen
		// moves to the model change menu.
		if (errCode < 0)
		{
			yield return CommErrorWindow.Instance.errorCheck(errCode);
			this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuModelChange, null, FadeMng.eType.None, false);
			yield break;
		}
		// Both flags are saved before the success window opens, so they persist even if its OK is
		// never pressed.
		LocalSaveData.Instance.inherited_flag_unit_book = true;
		LocalSaveData.Instance.inherited_flag_crane_book = true;
		LocalSaveData.Instance.save();
		this.menuParts_CommonWindow_.SetButtonCB(new MenuParts_CommonWindow.ButtonCB(this.OnButton_CodeConfirm_Window_OK));
		this.menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
		this.menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1361), string.Empty);
		this.menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(1362));
		yield return StartCoroutine(this.menuParts_CommonWindow_.AppearCommonWindowPopUp());
		yield break;
	}

	private void OnButton_TOInWindow_Ok()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuModelChange, null, FadeMng.eType.None, false);
	}

	private void OnButton_CodeError_Window_OK(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		base.StartCoroutine(this.CodeError_Window_OK());
	}

	/// <summary>
	/// Shared by the length check and the server error path; the window is hidden before the menu
	/// transition is requested.
	/// </summary>
	private IEnumerator CodeError_Window_OK()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		yield return StartCoroutine(this.menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuModelChange, null, FadeMng.eType.None, false);
		yield break;
	}

	private void OnButton_CodeConfirm_Window_1(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		base.StartCoroutine(this.CodeConfirm_Window_1(buttonType));
	}

	/// <summary>
	/// On Yes, the same window is hidden, given the second text and callback, and shown again. On
	/// No, it only closes, leaving the input window open for another try.
	/// </summary>
	private IEnumerator CodeConfirm_Window_1(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		if (buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
		{
			Sound.Instance.playSe(eSe.c_se1, false, 1f);
			yield return StartCoroutine(this.menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
			this.menuParts_CommonWindow_.SetButtonCB(new MenuParts_CommonWindow.ButtonCB(this.OnButton_CodeConfirm_Window_2));
			this.menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1393), string.Empty);
			yield return StartCoroutine(this.menuParts_CommonWindow_.AppearCommonWindowPopUp());
		}
		else
		{
			Sound.Instance.playSe(eSe.c_se2, false, 1f);
			yield return StartCoroutine(this.menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		}
		yield break;
	}

	private void OnButton_CodeConfirm_Window_2(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		base.StartCoroutine(this.CodeConfirm_Window_2(buttonType));
	}

	/// <summary>
	/// On Yes, the request is started as a separate coroutine after the window has closed; on No,
	/// only the window closes.
	/// </summary>
	private IEnumerator CodeConfirm_Window_2(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		if (buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
		{
			Sound.Instance.playSe(eSe.c_se1, false, 1f);
			yield return StartCoroutine(this.menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
			base.StartCoroutine(this.TakeOverInWindow_Ok());
		}
		else
		{
			Sound.Instance.playSe(eSe.c_se2, false, 1f);
			yield return StartCoroutine(this.menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		}
		yield break;
	}

	private void OnButton_CodeConfirm_Window_OK(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		base.StartCoroutine(this.CodeConfirm_Window_OK());
	}

	/// <summary>
	/// Success ends this part of the program: it switches to the Title part with an AllMask fade.
	/// </summary>
	private IEnumerator CodeConfirm_Window_OK()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		yield return StartCoroutine(this.menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		this.menuManager_.PartRequestTransition(PartManager.ePart.Title, null, FadeMng.eType.AllMask, false);
		yield break;
	}

	private void OnButton_SubWindowBack()
	{
		this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuModelChange, null, FadeMng.eType.None, false);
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
