/*
 * Builds the handover menu: a list of three entries over a translucent background, the main UI's
 * titled sub window, and a help window. InitializeMenu fetches the parts, hands
 * helpTitleMessageIds to them through args and wires the button callbacks. Choosing an entry
 * either requests a transition to the code output or code input screen, or fades the list out and
 * pops up the help window. While the help window is open, the sub window's back button is rebound
 * to close it instead of leaving the screen. Each closing path binds the normal callback again
 * before the list returns.
 */
using UnityEngine;
using System.Collections;

public class MenuScreen_MenuModelChange : MenuScreenBase
{
	// 使用するメニューパーツ番号
	private const int USE_PARTS_MENU_LIST					= 0;	// メニューリスト
	private const int USE_PARTS_MENU_BG						= 1;	// 背景
	private const int USE_PARTS_MAIN_UI						= 2;	// メインUI
	private const int USE_PARTS_HELP_WINDOW					= 3;	// ヘルプウィンドウ

	// メニューパーツ
	private GameObject[]				menuPartsObj_ = null;		// 準備用ゲームオブジェクト
	private MenuParts_MenuSecondList	menuParts_MenuList_;		// メニューリスト
	private MenuParts_MenuBG			menuParts_MenuBG_;			// 背景
	private MenuParts_MainUI			menuParts_MainUi_;			// メインUI
	private MenuParts_HelpWindow		menuParts_HelpWindow_;		// ヘルプウィンドウ

	// 使用するメニューパーツアセットのパスリスト
	private string[] useMenuParts_ = new string[]
	{
		"Prefabs/GUI/Menu/Panel_Menu_2nd_Category",				// メニューリスト
		"Prefabs/GUI/Menu/Panel_MenuBg",						// 背景
		"Menu_MainUI",											// メインUI
		"Prefabs/GUI/Menu/Panel_Menu_Window",					// ヘルプウィンドウ
	};

	/// <summary>
	/// Message ids of the list entries. ChoiceHelpTip branches on an entry's position here, not on
	/// its id, so reordering this array changes which action each entry triggers.
	/// </summary>
	private int[] helpTitleMessageIds = {
		1350,	// おひきつぎコードとパスワードを発行する
		1351,	// おひきつぎコードとパスワードで記録に復元する
		30022,	// 連携について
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
		
		// 配列が用意されていなければ、メンバのメニューパーツ数分の配列を用意しておく
		if (menuPartsObj_ == null || menuPartsObj_.Length == 0) menuPartsObj_ = new GameObject[useMenuParts_.Length];
		
		// 共通メニューパーツを取得しておく
		menuPartsObj_[USE_PARTS_MENU_LIST]			= menuManager.GetMenuParts<MenuParts_MenuSecondList>(useMenuParts_[USE_PARTS_MENU_LIST]);			// メニューリスト
		menuPartsObj_[USE_PARTS_MAIN_UI]			= menuManager.GetMenuParts(useMenuParts_[USE_PARTS_MAIN_UI]);										// メインUI
		menuPartsObj_[USE_PARTS_MENU_BG]			= menuManager.GetMenuParts<MenuParts_MenuBG>(useMenuParts_[USE_PARTS_MENU_BG]);						// 背景
		menuPartsObj_[USE_PARTS_HELP_WINDOW]		= menuManager.GetMenuParts<MenuParts_HelpWindow>(useMenuParts_[USE_PARTS_HELP_WINDOW]);				// ヘルプウィンドウ
		
		// メニューリストを初期表示
		menuPartsObj_[USE_PARTS_MENU_LIST].SetActive(true);

		// コンポーネントの取得
		menuParts_MenuList_			= menuPartsObj_[USE_PARTS_MENU_LIST].GetComponent<MenuParts_MenuSecondList>();
		menuParts_MenuBG_			= menuPartsObj_[USE_PARTS_MENU_BG].GetComponent<MenuParts_MenuBG>();
		menuParts_MainUi_			= menuPartsObj_[USE_PARTS_MAIN_UI].GetComponent<MenuParts_MainUI>();
		menuParts_HelpWindow_		= menuPartsObj_[USE_PARTS_HELP_WINDOW].GetComponent<MenuParts_HelpWindow>();

		// コンポーネントの初期化関数を呼ぶ						
		args.Add("message_IDs", helpTitleMessageIds);
		// The three part initializers are started but not awaited, so they run alongside the rest
		// of this setup.
		StartCoroutine(menuParts_MenuBG_.InitializeParts(args));	
		StartCoroutine(menuParts_MenuList_.InitializeParts(args));	
		StartCoroutine(menuParts_HelpWindow_.InitializeParts(args));
		
		// 背景を半透明に切り替える。
		menuParts_MenuBG_.SetTransitionThrough(true);
		
		// サブウィンドウの初期化を行い、タイトルも表示しておく
		menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1349);	// 引き継ぎ
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);
		
		// コールバック関数を設定しておく
        menuParts_MenuList_.SetButtonCB_ChoiceList(OnButton_ChoiceHelpTip);
		menuParts_HelpWindow_.SetButtonCB_Ok(OnButton_HelpWindow_Ok);
		
		// MainUIに画面依存情報を送信する
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40011));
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
		
		Debug.Log("MenuScreen ModelChange start.");
	}
	
	/// <summary>
	/// メニューのトランジション表示関数
	/// </summary>
	/// <returns>The menu tween.</returns>
	public override IEnumerator InitializeTween()
	{
		// メニューリストを表示
		yield return StartCoroutine(menuParts_MenuList_.StartList());
	}
	
	/// <summary>
	/// メニューを終了
	/// </summary>
	/// <returns>The menu tween.</returns>
	public override IEnumerator FinalizeTween()
	{
		yield return StartCoroutine(menuParts_MenuList_.EndList());
	}

	// ヘルプチップを選択した時のコールバック（発行）
	private void OnButton_ChoiceHelpTip(int messageId)
	{
		// The handler only starts a coroutine, because the help window branch has to wait on two
		// animations in turn.
		StartCoroutine(ChoiceHelpTip(messageId));
	}
	private IEnumerator ChoiceHelpTip(int messageId)
	{
		Sound.Instance.playSe(eSe.c_se1, false);
		
		// Reverse lookup of the chosen id: 30022 gives idx 2. An id absent from the table leaves
		// idx at 0, which takes the code-issue branch.
		int idx = 0;
		for(int i=0; i<helpTitleMessageIds.Length; i++)
			if(messageId == helpTitleMessageIds[i]) idx = i;
			
		switch(idx)
		{
			// idx==0, おひきつぎコードとパスワードを発行する
			case 0:	
				// Both transition branches leave at once with no fade.
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuOutputTOCode, null, FadeMng.eType.None, false);
			break;
			
			// idx==1, おひきつぎコードとパスワードで記録に復元する
			case 1:
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuInputTOCode, null, FadeMng.eType.None, false);
			break;
			
			// idx==2, 連携について
			case 2:
				// サブウィンドウの戻るでヘルプウィンドウを閉じてリストに戻るようにしておく
 				menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_EnableHelpWindow);
				
				// タイトルとメッセージを設定する
				menuParts_HelpWindow_.SetWindowTitleText(TextMessage.Instance.getMessage(helpTitleMessageIds[idx]));
				menuParts_HelpWindow_.SetWindowMainText(TextMessage.Instance.getMessage(30023));

				// メニューリストをフェードし、ヘルプウィンドウを開く
				yield return StartCoroutine(menuParts_MenuList_.EndList());
				// The list finishes fading out before the popup starts, so the two never animate
				// at the same time.
				yield return StartCoroutine(menuParts_HelpWindow_.AppearPopUp());
				
			break;	
			
			default:
				break;
		}
	}
	
	// ヘルプウィンドウでOKを選択した時のコールバック
	private void OnButton_HelpWindow_Ok()
	{
		StartCoroutine(HelpWindow_Ok());
	}
	private IEnumerator HelpWindow_Ok()
	{
		Sound.Instance.playSe(eSe.c_se1, false);
		
		// サブウィンドウボタンを通常に戻してウィンドウを閉める
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);
		// The back callback is restored before the popup closes. A back press during the animation
		// therefore requests the list-select transition rather than closing the window twice.
		yield return StartCoroutine(menuParts_HelpWindow_.DisapperPopUp());
		
		// メニューリストを戻す
		yield return StartCoroutine(menuParts_MenuList_.StartList());
	}
	
	// サブウィンドウの戻るを押した時のコールバック
	private void OnButton_SubWindowBack()
	{
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuListSelect, null, FadeMng.eType.None, false);
	}

	// ヘルプウィンドウ表示中にサブウィンドウの戻るを押した時、終了演出を挟んで一覧に戻る
	private void OnButton_SubWindowBack_EnableHelpWindow()
	{
		StartCoroutine(SubWindowBack_EnableHelpWindow());
	}
	private IEnumerator SubWindowBack_EnableHelpWindow()
	{
		// 入力用のボタンは通常に戻しておく
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);
		
		// ヘルプウィンドウのポップダウンからメニューリストを流す
		yield return StartCoroutine(menuParts_HelpWindow_.DisapperPopUp());
		// Same order as HelpWindow_Ok, without the sound: the popup closes completely, then the
		// list plays its start animation.
		yield return StartCoroutine(menuParts_MenuList_.StartList());
	}
	
	/// <summary>
	/// メニューを終了
	/// </summary>
	public override void FinalizeMenu(bool isFading)
	{
		base.FinalizeMenu(isFading);
		
		// パーツのFinalizeを実行する。
		menuParts_MenuList_.FinalizeParts();

        // Only a fading finish turns the background's translucency off and hides the sub window.
        // Otherwise both are left as they are.
        if(isFading)
        {
            // 背景を元に戻す
            menuParts_MenuBG_.SetTransitionThrough(false);

            // サブウィンドウを非表示にしておく
            menuParts_MainUi_.GetSubWindowObject().SetActive(false);
        }
	}
}
