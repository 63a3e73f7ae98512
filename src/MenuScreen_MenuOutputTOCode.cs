/*
 * Issues a handover code and password and shows them. After base setup, execute blocks input and
 * asks the server for a new code through NetworkUtility.MakeInheritCode. On a negative error code
 * it shows the error window and returns to the model change menu. Otherwise it copies the password
 * and code into fields, blanks them in GetServer_UserDataMng and pops up the output window with
 * them. The copy button puts both on the clipboard and briefly shows a small notice. OK and back
 * both return to the model change menu.
 */
using UnityEngine;
using System.Collections;

public class MenuScreen_MenuOutputTOCode : MenuScreenBase
{
	// 使用するメニューパーツ番号
	private const int USE_PARTS_MENU_BG						= 0;	// 背景
	private const int USE_PARTS_MAIN_UI						= 1;	// メインUI
	private const int USE_PARTS_TO_OUT_WINDOW				= 2;	// おひきつぎコードとパスワードを出力ウィンドウ
	private const int USE_PARTS_COMMON_WINDOW				= 3;	// 共通で使うウィンドウ
	
	// メニューパーツ
	private MenuParts_MenuBG					menuParts_MenuBG_;			// 背景
	private MenuParts_MainUI					menuParts_MainUi_;			// メインUI
	private MenuParts_TakeOverOutWindow			menuParts_TOOutWindow_;		// おひきつぎコードとパスワードを出力ウィンドウ
	private MenuParts_CommonWindowSmall			menuParts_CommonWindow_;	// 共通で使うウィンドウ

	// 出力時に出したパスワードとコード
	private string pass_;
	private string code_;
	
	// 使用するメニューパーツアセットのパスリスト
	private string[] useMenuParts_ = new string[]
	{
		"Prefabs/GUI/Menu/Panel_MenuBg",						// 背景
		"Menu_MainUI",											// メインUI
		"Prefabs/GUI/Menu/Panel_Menu_window",					// おひきつぎコードとパスワードを出力ウィンドウ
		"Prefabs/GUI/Menu/Panel_common_window_S",				// 共通で使うウィンドウ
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
		
		menuParts_MenuBG_						= menuManager.GetMenuPartsComponent<MenuParts_MenuBG			>(useMenuParts_[USE_PARTS_MENU_BG]);			// 背景
		menuParts_MainUi_						= menuManager.getMainUI().GetComponent<MenuParts_MainUI			>();																			// メインUI
		menuParts_TOOutWindow_					= menuManager.GetMenuPartsComponent<MenuParts_TakeOverOutWindow	>(useMenuParts_[USE_PARTS_TO_OUT_WINDOW]);		// おひきつぎコードとパスワードを出力ウィンドウ
		menuParts_CommonWindow_					= menuManager.GetMenuPartsComponent<MenuParts_CommonWindowSmall	>(useMenuParts_[USE_PARTS_COMMON_WINDOW]);		// 共通で使うウィンドウ
	
		// メニューパーツの初期記述関数を呼び出す。
		StartCoroutine(menuParts_MenuBG_.InitializeParts(args));
		StartCoroutine(menuParts_TOOutWindow_.InitializeParts(args));
		StartCoroutine(menuParts_CommonWindow_.InitializeParts(args));
		
		// 背景を半透明に切り替える。
		menuParts_MenuBG_.SetTransitionThrough(true);
		
		// 共通ウィンドウはデフォルトのMainTextならこれで良いので入れておく
		menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1262), "");
		
		// サブウィンドウの初期化を行い、タイトルも表示しておく
		menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1349);	// 引き継ぎ
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);
		
		// コールバック関数を設定しておく
		menuParts_TOOutWindow_.SetButtonCB_Ok(OnButton_TOOutWindow_Ok);
		menuParts_TOOutWindow_.SetButtonCB_Copy(OnButton_TOOutWindow_Copy);
		
		// MainUIに画面依存情報を送信する
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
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
		
		// 念のためネットワークを繋げたい段階では入力を止める
		Input.enable = false;
		menuManager_.EnableLoadingIcon(true);
		
		// おひきつぎコードとパスワードを作ってもらう
		yield return StartCoroutine(NetworkUtility.MakeInheritCode(""));
		
		menuManager_.EnableLoadingIcon(false);
		// Input and the loading icon are restored before the error check, whichever way the
		// request ended.
		Input.enable = true;
		
		// 通信エラーなら、エラー表示をしてモデル変更へ戻す
		int errCode = WWWManager.Instance.getError();
		// Any negative code counts as a failure. The screen then leaves for the model change menu
		// without showing the popup.
		if (errCode < 0)
		{
			yield return CommErrorWindow.Instance.errorCheck(errCode);
			menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuModelChange, null, FadeMng.eType.None, false);
			
			// 処理が終わったので離脱
			yield break;
		}
		
		pass_ = GetServer_UserDataMng.GetUserInheritPassword();
		code_ = GetServer_UserDataMng.GetUserInheritCode();
        // The values are blanked in the shared store as soon as they are copied into the fields.
        GetServer_UserDataMng.SetUserInheritPassword("");
        GetServer_UserDataMng.SetUserInheritCode("");
		
		// この中で通信が起こるので他のマネージャを切断させないように
		MenuScreen_Home.SetForceEnableServerTransmission();

		// UIポップアップ
		yield return StartCoroutine(menuParts_TOOutWindow_.AppearPopUp(pass_, code_));

		Debug.Log("MenuScreen Option start.");
	}
	
	/// <summary>
	/// メニューのトランジション表示関数
	/// </summary>
	/// <returns>The menu tween.</returns>
	public override IEnumerator InitializeTween()
	{
		// このパーツはポップアップの演出でAppearするので、指定なし
		yield break;
	}
	
	/// <summary>
	/// メニューを終了
	/// </summary>
	/// <returns>The menu tween.</returns>
	public override IEnumerator FinalizeTween()
	{
		// ポップダウンの演出があるなら実行する（通信が絡んで表示が遅れている場合などがある）
		if(menuParts_TOOutWindow_.gameObject.activeSelf)
			yield return StartCoroutine(menuParts_TOOutWindow_.DisapperPopUp());
	}
	
	/// <summary>
	/// おひきつぎコード出力ウィンドウでOKを押した時のコールバック
	/// </summary>
	private void OnButton_TOOutWindow_Ok()
	{
		Sound.Instance.playSe(eSe.c_se1, false);

        menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuModelChange, null, FadeMng.eType.None, false);
	}
	
	/// <summary>
	/// おひきつぎコード出力ウィンドウでコピーを押した時のコールバック
	/// </summary>
	private void OnButton_TOOutWindow_Copy()
	{
		StartCoroutine(TOOutCopy());
	}
	
	/// <summary>
	/// おひきつぎコードとパスワードをコピーする
	/// </summary>
	private IEnumerator TOOutCopy()
	{
		Sound.Instance.playSe(eSe.c_se1, false);
		
		// The clipboard gets the code, a newline, then the password: code "ABC" and password "123"
		// give "ABC\n123".
		UtilityPlugin.copyClipboard(code_ + "\n" + pass_);
		yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
		// The notice stays up for one second of scaled time before popping down.
		yield return new WaitForSeconds(1);
		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
	}
	
	// サブウィンドウの戻るを押した時のコールバック
	private void OnButton_SubWindowBack()
	{
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuModelChange, null, FadeMng.eType.None, false);
	}
		
	/// <summary>
	/// メニューを終了
	/// </summary>
	public override void FinalizeMenu(bool isFading)
	{
		base.FinalizeMenu(isFading);
		
        // Only a fading finish restores the background and hides the sub window.
        if(isFading)
        {
            // 背景を元に戻す
            menuParts_MenuBG_.SetTransitionThrough(false);

            // サブウィンドウを非表示にしておく
            menuParts_MainUi_.GetSubWindowObject().SetActive(false);
        }
	}
}
