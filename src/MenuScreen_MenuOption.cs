/*
 * Shows the sound settings window over a translucent background, with the main UI's sub window
 * titled and bound to a back handler. Both exits request a return to the list-select menu. The
 * window's OK keeps the new settings, while the sub window's back button first calls
 * SetResetVolume on the window. FinalizeMenu turns off the background translucency and hides the
 * sub window only when it is called with fading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuScreen_MenuOption : MenuScreenBase
{
	// 使用するメニューパーツ番号
	private const int USE_PARTS_OPTION_WINDOW				= 0;	// 設定ウィンドウ
	private const int USE_PARTS_MENU_BG						= 1;	// 背景
	private const int USE_PARTS_MAIN_UI						= 2;	// メインUI

	// メニューパーツ
	private MenuParts_OptionWindow		menuParts_OptionWindow_;	// 設定ウィンドウ
	private MenuParts_MenuBG			menuParts_MenuBG_;			// 背景
	private MenuParts_MainUI			menuParts_MainUi_;			// メインUI

	// 使用するメニューパーツアセットのパスリスト
	private string[] useMenuParts_ = new string[]
	{
		"Prefabs/GUI/Menu/Panel_Menu_window",					// 設定ウィンドウ
		"Prefabs/GUI/Menu/Panel_MenuBg",						// 背景
		"Menu_MainUI",											// メインUI
	};

	/// <summary>
	/// メニューの初期化
	/// </summary>
	/// <returns>The menu.</returns>
	/// <param name="menuManager">メニュー管理クラスのクラス参照.</param>
	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		// MenuCommonの初期化を呼ぶ
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));
		
		menuParts_OptionWindow_					= menuManager.GetMenuPartsComponent<MenuParts_OptionWindow>(useMenuParts_[USE_PARTS_OPTION_WINDOW]);	// 設定ウィンドウ
		menuParts_MenuBG_						= menuManager.GetMenuPartsComponent<MenuParts_MenuBG		>(useMenuParts_[USE_PARTS_MENU_BG]);			// 背景
		// The main UI component comes from getMainUI, not from a path in useMenuParts_.
		menuParts_MainUi_						= menuManager.getMainUI().GetComponent<MenuParts_MainUI>();														// メインUI

		// メニューパーツの初期記述関数を呼び出す。
		StartCoroutine(menuParts_MenuBG_.InitializeParts(args));
		// Both initializers are started without waiting, so they run alongside the remaining
		// setup.
		StartCoroutine(menuParts_OptionWindow_.InitializeParts(args));

		// 背景を半透明に切り替える。
		menuParts_MenuBG_.SetTransitionThrough(true);

		// サブウィンドウの初期化を行い、タイトルも表示しておく
		menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1325);	// SEV・BGM
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);

		// コールバック関数を設定しておく
		menuParts_OptionWindow_.SetButtonCB_Ok(OnButton_OptionWindow_Ok);
		
		// MainUIに画面依存情報を送信する
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40008));
		// CO_実行関数を実行する
		StartCoroutine(execute());
    }

 	/// <summary>
    /// 実行関数
    /// </summary>
    /// <returns>The execute.</returns>
    protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());
		
		Debug.Log("MenuScreen Option start.");
	}

	/// <summary>
	/// メニューのトランジション表示関数
	/// </summary>
	/// <returns>The menu tween.</returns>
	public override IEnumerator InitializeTween()
	{
		// UIポップアップ
		yield return StartCoroutine(menuParts_OptionWindow_.AppearPopUp());
	}
	
	/// <summary>
	/// メニューを終了
	/// </summary>
	/// <returns>The menu tween.</returns>
	public override IEnumerator FinalizeTween()
	{
		// UIポップダウン
		yield return StartCoroutine(menuParts_OptionWindow_.DisapperPopUp());
	}
	
	// OKを押した時のコールバック
	private void OnButton_OptionWindow_Ok()
	{
		Sound.Instance.playSe(eSe.c_se1, false);
		
        // No volume reset here. Only the back button undoes changes.
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuListSelect, null, FadeMng.eType.None, false);
	}
	
	// サブウィンドウの戻るを押した時のコールバック
	private void OnButton_SubWindowBack()
	{
		// OKを押さずに設定画面を閉じたときは音量設定をもとに戻す
		menuParts_OptionWindow_.SetResetVolume();
		
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuListSelect, null, FadeMng.eType.None, false);
	}
	
	/// <summary>
	/// メニューを終了
	/// </summary>
	public override void FinalizeMenu(bool isFading)
	{
		base.FinalizeMenu(isFading);
		
        // A non-fading finish leaves the background translucent and the sub window shown.
        if(isFading)
        {
            // 背景を元に戻す
            menuParts_MenuBG_.SetTransitionThrough(false);

            // サブウィンドウを非表示にしておく
            menuParts_MainUi_.GetSubWindowObject().SetActive(false);
        }
	}
}
