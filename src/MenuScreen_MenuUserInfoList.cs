/*
 * Builds a player-information menu screen whose two-entry help list opens either a
 * purchase-information popup or a rename popup. InitializeMenu fetches each part from the
 * MenuManager by path, caches its component and passes the help message IDs to the parts through
 * args. It then wires button callbacks and starts execute. Picking a list entry hides the list,
 * shows the matching popup and rebinds the sub-window back button, so back acts on that popup. OK
 * or back hides the popup and restores the list and the sub-window label. Rename OK checks the
 * name locally, calls the server, and routes any failure to the common window or the communication
 * error window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Works as a state machine whose state is mostly held in which callback the main UI's sub-window
/// back button currently points to.
/// </summary>
public class MenuScreen_MenuUserInfoList : MenuScreenBase
{
	//===========================================================================
	// private readonly var
	//===========================================================================
	#region privateReadonly
	private const int USE_PARTS_MENU_LIST				= 0;		// メニューリスト
	/// <summary>
	/// These indices line up with both the entries of useMenuParts_ and the slots of menuPartsObj_,
	/// so reordering one list means reordering the other.
	/// </summary>
	private const int USE_PARTS_MENU_BG					= 1;		// メニューの背景表示
	private const int USE_PARTS_MAIN_UI					= 2;		// メニューのメインＵＩ
	private const int USE_PARTS_BUY_INFO_WINDOW			= 3;		// 購入情報表示窓
	private const int USE_PARTS_CHANGE_NAME_WINDOW		= 4;		// 名前変更
	private const int USE_PARTS_COMMON_WINDOW			= 5;		// 共通窓
	private const int USE_PARTS_RENAME_WINDOW			= 6;		// 名前変更確認
	private const int USE_PARTS_TOP_UI					= 7;		// ゲームスタートのトップUI
    #endregion

	//===========================================================================
	// メンバ変数
	//===========================================================================
	#region メンバ変数宣言
	private GameObject[]			menuPartsObj_;					// 作ったメニューパーツの実体
	private MenuParts_MenuSecondList	menuParts_MenuList_;		// メニューリスト
	private MenuParts_MenuBG			menuParts_MenuBG_;			// メニューの背景表示
	private MenuParts_MainUI			menuParts_MainUi_;			// メニューのメインUI
	private MenuParts_BuyInfoWindow		menuParts_BuyInfoWindow_;	// 購入情報表示窓
	private MenuParts_CommonWindow      menuParts_CommonWindow_;	// 共通窓
	private MenuParts_RenameWindow		menuParts_RenameWindow_;	// 名前変更確認
	private MenuParts_MainUITopStatus	menuParts_TopUi_;			// ゲームスタート専用Top

	/// <summary>
	/// The same window prefab path is used for several slots; the GetMenuParts call for each slot,
	/// typed or untyped, and the later GetComponent call decide which component each slot yields.
	/// </summary>
	private string[]				useMenuParts_ = {
										"Prefabs/GUI/Menu/Panel_Menu_2nd_Category",		// メニューリスト
										"Prefabs/GUI/Menu/Panel_MenuBg",				// メニューの背景表示
										"Menu_MainUI",									// メニューのメインＵＩ
										"Prefabs/GUI/Menu/Panel_Menu_Window",			// 購入情報表示窓
										"Prefabs/GUI/Menu/Panel_Menu_Window",			// 名前変更ウィンドウ
										"Prefabs/GUI/Battle/Panel_common_window",		// 共通窓
										"Prefabs/GUI/Menu/Panel_Menu_Window",			// 名前変更確認
										"Menu_MainUI",									// ゲームスタートのトップUI
									};
	/// <summary>
	/// The list part receives this array under "message_IDs" and reports the chosen ID back, and
	/// ChoiceHelpTip maps that ID to its position here, so index 0 must stay the purchase entry and
	/// index 1 the rename entry.
	/// </summary>
	private	int[]					helpTitleMessageIds = {
										1332,			//<color=#AA0000><size=20>・</size></color>購入（開封）するとは？
										1333,			//<color=#AA0000><size=20>・</size></color>ユーザー名の変更とは？
									};
	#endregion


	//===========================================================================
	// メニューシーン実装
	//===========================================================================
	#region ALL_PROCESS
	/// <summary>
	/// こいつらは概念固定。
	///初期化はワーク初期化やデータのセットアップを行う
	///その後、必要なパーツを並列に立てるために走らせて回って RequestNext == trueにして返します。
	///複数タスクを並列に立てる場合は、{ yield return } == nullにするのを忘れずに。
	/// </summary>
	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		// 親クラスメソッド()
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));

		// An array left from an earlier initialization is reused and its slots are overwritten
		// below.
		if(menuPartsObj_ == null || menuPartsObj_.Length == 0){
			menuPartsObj_ = new GameObject[useMenuParts_.Length];
		}
		
		// メニュー表示する
		menuPartsObj_[USE_PARTS_MENU_LIST]			= menuManager.GetMenuParts<MenuParts_MenuSecondList>(useMenuParts_[USE_PARTS_MENU_LIST]);
		// The main UI and top UI are fetched without a type argument, and their components are
		// looked up separately below.
		menuPartsObj_[USE_PARTS_MAIN_UI]			= menuManager.GetMenuParts(useMenuParts_[USE_PARTS_MAIN_UI]);

		// メニュー背景表示する
		menuPartsObj_[USE_PARTS_MENU_BG]			= menuManager.GetMenuParts<MenuParts_MenuBG>(useMenuParts_[USE_PARTS_MENU_BG]);
		// 購入情報表示ウィンドウ表示する
		menuPartsObj_[USE_PARTS_BUY_INFO_WINDOW]	= menuManager.GetMenuParts<MenuParts_BuyInfoWindow>(useMenuParts_[USE_PARTS_BUY_INFO_WINDOW]);
		// 共通ウィンドウ表示する
		menuPartsObj_[USE_PARTS_COMMON_WINDOW]		= menuManager.GetMenuParts<MenuParts_CommonWindow>(useMenuParts_[USE_PARTS_COMMON_WINDOW]);
		// 名前変更ウィンドウ表示する
		menuPartsObj_[USE_PARTS_RENAME_WINDOW]		= menuManager.GetMenuParts<MenuParts_RenameWindow>(useMenuParts_[USE_PARTS_RENAME_WINDOW]);
		// ゲームスタート用のTop表示
		menuPartsObj_[USE_PARTS_TOP_UI]				= menuManager.GetMenuParts(useMenuParts_[USE_PARTS_TOP_UI]);

		// The list is the only part activated explicitly here.
		menuPartsObj_[USE_PARTS_MENU_LIST].SetActive(true);

		// パーツそれぞれの変数へ設定
		menuParts_MenuList_			= menuPartsObj_[USE_PARTS_MENU_LIST].GetComponent<MenuParts_MenuSecondList>();
		menuParts_MenuBG_			= menuPartsObj_[USE_PARTS_MENU_BG].GetComponent<MenuParts_MenuBG>();
		menuParts_MainUi_			= menuPartsObj_[USE_PARTS_MAIN_UI].GetComponent<MenuParts_MainUI>();
		menuParts_BuyInfoWindow_	= menuPartsObj_[USE_PARTS_BUY_INFO_WINDOW].GetComponent<MenuParts_BuyInfoWindow>();
		menuParts_CommonWindow_		= menuPartsObj_[USE_PARTS_COMMON_WINDOW].GetComponent<MenuParts_CommonWindow>();
		menuParts_RenameWindow_		= menuPartsObj_[USE_PARTS_RENAME_WINDOW].GetComponent<MenuParts_RenameWindow>();
		menuParts_TopUi_			= menuPartsObj_[USE_PARTS_TOP_UI].GetComponent<MenuParts_MainUITopStatus>();

		// -----------------------------

		args.Add("message_IDs",		helpTitleMessageIds);

		// 各パーツの初期化
		StartCoroutine(menuParts_MenuBG_.InitializeParts(args));
		// These part initializations are started but not awaited, so they run concurrently while
		// this method goes straight on to set up labels and callbacks.
		StartCoroutine(menuParts_MenuList_.InitializeParts(args));
		StartCoroutine(menuParts_BuyInfoWindow_.InitializeParts(args));
		StartCoroutine(menuParts_CommonWindow_.InitializeParts(args));
		StartCoroutine(menuParts_RenameWindow_.InitializeParts(args));

		// -----------------------------

		// メニュー背景パーツ
		menuParts_MenuBG_.SetTransitionThrough(true);

		// プレイヤーステータス表示を直接呼び出し
		menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		// Message 1331 is the resting sub-window text, and each path that returns to the list sets
		// it again.
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1331);
		// In the resting state, back leaves this screen; the popup branches replace this callback
		// and the return paths restore it.
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);

		// 各パーツのボタンコールバック登録
		menuParts_MenuList_.SetButtonCB_ChoiceList(OnButton_ChoiceHelpTip);
		menuParts_BuyInfoWindow_.SetButtonCB_Ok(OnButton_BuyInfoWindow_Ok);
		menuParts_RenameWindow_.SetButtonCB_Ok(OnButton_RenameWindow_Ok);
		// This handler closes the common window whatever button was pressed.
		menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindow_NGWord);

		// 画面上部タイトル表示
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40010));	//プレイヤー情報表示


		// 初期化終了したら、Executeを呼び出す
		StartCoroutine(execute());
	}

	/// <summary>
	///
	///ループして回って都度チェックするとついでに、認可終了で削除の処理とかを書く
	///本来は、Menu同士切替などは親のManager側でそれ用の行為を立てておいてやると美しいかもしれないが、疲れた・・・
	/// </summary>
	protected override IEnumerator execute()
	{
		// Runs the base execute to completion before logging that this screen has started.
		yield return StartCoroutine(base.execute());
		
		Debug.Log("MenuScreen MenuUserInfo start.");
	}

	/// <summary>
	/// テロップ演出開始イベント.
	/// !!テロップシーン初めての人はここの仕組み確認しておくといいかも!!
	///
	/// </summary>
	public override IEnumerator InitializeTween()
	{
		// The opening transition is the list's own start animation, and this screen waits for it
		// to finish.
		yield return StartCoroutine(menuParts_MenuList_.StartList());
	}

	/// <summary>
	/// テロップ演出終了イベント.
	/// !!テロップシーン初めての人はここの仕組み確認しておくといいかも!!
	///
	/// </summary>
	public override IEnumerator FinalizeTween()
	{
		// The closing transition waits for the list's end animation.
		yield return StartCoroutine(menuParts_MenuList_.EndList());
	}

	#region CallBack_EVENT
	/// <summary>
	/// リストから選択されたイベント
	/// </summary>
	void OnButton_ChoiceHelpTip(int messageId)
	{
		// Wrapped in a coroutine so the list callback returns at once while the popup sequence
		// runs.
		StartCoroutine(ChoiceHelpTip(messageId));
	}

	/// <summary>
	/// 選択されたリストによって処理を行う
	/// 
	/// </summary>
	IEnumerator ChoiceHelpTip(int messageId)
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1.0f);		// SE再生

		// 受け取ったメッセージIDから、配列番号を逆引きして分岐を回避
		int idx = 0;
		// The loop does not stop at a match, so a repeated ID maps to its last position, and an ID
		// matching nothing leaves idx at 0 and opens the purchase popup. Example: 1333 matches at
		// i=1, giving idx 1 and the rename branch.
		for(int i=0; i<helpTitleMessageIds.Length; i++){
			if( messageId == helpTitleMessageIds[i] ){
				idx = i;
			}
		}

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40000));	// 画面属性ヘルプ

		// The selected help title is shown in the sub-window label while its popup is open.
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(messageId);
		switch(idx)
		{
		case 0:	//<color=#AA0000><size=20>・</size></color>購入（開封）するとは？
			// Back is rebound first, so pressing it while this popup is open runs the same close
			// sequence as OK.
			menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_EnableBuyInfoWindow);

			// The list finishes hiding before the popup appears, so the two never animate at the
			// same time.
			yield return StartCoroutine(menuParts_MenuList_.EndList());
			yield return StartCoroutine(menuParts_BuyInfoWindow_.AppearPopUp(GetServer_UserDataMng.GetUserData()));
			break;
		case 1:	//<color=#AA0000><size=20>・</size></color>ユーザー名の変更とは？
			menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_EnableRenameWindow);
			yield return StartCoroutine(menuParts_MenuList_.EndList());
			yield return StartCoroutine(menuParts_RenameWindow_.AppearPopUp("in"));
			break;
		}
	}

	/// <summary>
	/// 購入情報ウインドウのOKボタン
	/// </summary>
	void OnButton_BuyInfoWindow_Ok(){
		Sound.Instance.playSe(eSe.c_se1, false, 1.0f);		// SE再生

		StartCoroutine(BuyInfoWindow_Ok());
	}

	/// <summary>
	/// 購入情報ウインドウOK実体
	/// </summary>
	IEnumerator BuyInfoWindow_Ok(){
		// Back is restored before the popup closes, so a press during the close animation leaves
		// the screen.
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);		// 戻るボタン実体をセット
		yield return StartCoroutine(menuParts_BuyInfoWindow_.DisapperPopUp());
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40010));	// 画面属性変更
		yield return StartCoroutine(menuParts_MenuList_.StartList());
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1331);
	}

	/// <summary>
	/// 名前変更確認ウインドウのOKボタン
	/// </summary>
	void OnButton_RenameWindow_Ok(){
		StartCoroutine(RenameWindow_Ok());
	}

	/// <summary>
	/// 名前変更確認ウィンドウOK実体
	/// </summary>
	IEnumerator RenameWindow_Ok()
	{
		string	inputName	= menuParts_RenameWindow_.GetInputName();
		Sound.Instance.playSe(eSe.c_se1, false, 1.0f);		// SE再生

		// 入力の場合には、正規表現チェックを実行
		int errMsg = 0;
		// The checks run in order and the later one overwrites errMsg, so a name that is both
		// empty and invalid reports 1387.
		if(inputName.Length	== 0){
			errMsg = 1386;
		}
		if(menuParts_RenameWindow_.IsInvalidString(inputName)){
			errMsg = 1387;
		}

		// エラーの場合の処理
		if(errMsg > 0){
			// A local validation failure shows a one-button common window and keeps the rename
			// popup open so the user can edit the name.
			menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
			menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(errMsg), string.Empty);
			menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(1342));
			yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
			yield break;
		}

		// Input stays disabled only for the duration of the network call and is re-enabled before
		// any of the result branches below.
		Input.enable = false;	// 入力を制限

		// 名前変更をやる
		menuManager_.EnableLoadingIcon(true);
		// The result is not returned; it is read afterwards from GetServer_UserDataMng and
		// WWWManager.
		yield return StartCoroutine(NetworkUtility.ChangeUserName(inputName));
		menuManager_.EnableLoadingIcon(false);

		Input.enable = true;	// 入力可能に復帰

		// NG名称の場合、リトライへ誘導
		if(GetServer_UserDataMng.GetUserRenameErrID() == -11){
			menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
			menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1341), string.Empty);
			menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(1342));
			yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
			yield break;
		}

		// エラー時には、通信エラー表示して戻る
		if(WWWManager.Instance.getError() < 0){
			// Communication errors go to the shared error window marked closable, and the rename
			// popup stays open.
			CommErrorWindow.Instance._is_closable = true;
			   yield return CommErrorWindow.Instance.errorCheck(WWWManager.Instance.getError());
			yield break;
		}

		// Only a successful rename reaches this line, and the top status is refreshed from the
		// updated user data.
		menuParts_TopUi_.SetUserParameter(GetServer_UserDataMng.GetUserData());	// トップのプレイヤー情報も更新

		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);		// 戻るボタン実体をセット
		yield return StartCoroutine(menuParts_RenameWindow_.DisapperPopUp("out"));
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40010));	// 画面属性変更
		yield return StartCoroutine(menuParts_MenuList_.StartList());
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1331);
	}

    void OnButton_CommonWindow_NGWord(MenuParts_CommonWindow.eCommonWindowButtonType buttontype)
    {
        // The button type is ignored; every press plays the sound and closes the window.
        StartCoroutine(CommonWindow_NGWord());
    }
    IEnumerator CommonWindow_NGWord()
    {
        Sound.Instance.playSe(eSe.c_se1, false, 1.0f);
        yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
    }

	/// <summary>
	/// サブウィンドの上部バックボタン
	/// </summary>
	void OnButton_SubWindowBack()
	{
		// Leaves this screen for the menu list with no fade.
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuListSelect, null, FadeMng.eType.None, false);
	}

	void OnButton_SubWindowBack_EnableBuyInfoWindow()
	{
		// Back while the purchase popup is open reuses the OK sequence, which hides the popup and
		// restores the list.
		StartCoroutine(BuyInfoWindow_Ok());
	}

	void OnButton_SubWindowBack_EnableRenameWindow()
	{
		StartCoroutine(SubWindowBack_EnableRenameWindow());
	}

	/// <summary>
	/// Back while the rename popup is open closes only the topmost dialog. The communication error
	/// window is closed first, then the common window, and only when neither is showing does the
	/// rename popup close and the list return.
	/// </summary>
	IEnumerator SubWindowBack_EnableRenameWindow(){

		// ポップアップが一つの場合には、閉じるようにする
		if(CommErrorWindow.Instance.isOpen()){
			yield return StartCoroutine(CommErrorWindow.Instance.CloseWinddow());
			yield break;
		}

		if(menuParts_CommonWindow_.isActiveAndEnabled){
			yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
			yield break;
		}

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40010));	// 画面属性変更
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);		// 戻るボタン実体をセット
		yield return StartCoroutine(menuParts_RenameWindow_.DisapperPopUp("out"));
		yield return StartCoroutine(menuParts_MenuList_.StartList());
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1331);
	}

	#endregion
	
	/// <summary>
	/// メニュー終わり
	/// </summary>
	public override void FinalizeMenu(bool isFading)
	{
		// Base finalization runs before this screen's parts are torn down.
		base.FinalizeMenu(isFading);
		
		// 生成したパーツ破棄とかは呼ぶと楽々
		menuParts_MenuList_.FinalizeParts();

		// フェードを伴うメニュー終了の場合には、次のメニューが立ってからフェード解除される
		if(isFading){
			// Only a fading exit turns off background transition-through and hides the sub-window;
			// a non-fading exit leaves both as they are.
			menuParts_MenuBG_.SetTransitionThrough(false);
			menuParts_MainUi_.GetSubWindowObject().SetActive(false);
		}
	}

	#endregion
	
}
