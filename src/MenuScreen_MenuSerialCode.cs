/*
 * Runs the serial code input screen. InitializeMenu fetches the parts and adds input settings to
 * args before those parts initialize. It then hooks the code window's OK button to CodeWindow_Ok.
 * That routine rejects empty input silently and wrong-length input with a common window. Otherwise
 * it picks a result message from the shared WWWManager error code and stores the outcome in
 * isSuccess_. CommonWindow_Ok later reads isSuccess_ to decide whether to clear the input. The
 * back button closes an open error window first, then an open common window, and leaves the screen
 * only when neither is showing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/*----------------------------------------------------------
	シリアルコード入力画面
----------------------------------------------------------*/
public class MenuScreen_MenuSerialCode : MenuScreenBase
{
	private MenuParts_SerialCodeWindow		menuParts_CodeWindow_;

	private MenuParts_MenuBG				menuParts_MenuBG_;
	private MenuParts_MainUI				menuParts_MainUi_;
	private MenuParts_CommonWindow			menuParts_CommonWindow_;

	//パーツのパス
	private static readonly string USE_PARTS_CODE_WINDOW	= "Prefabs/GUI/Menu/Panel_Menu_window";
	private static readonly string USE_PARTS_MENU_BG		= "Prefabs/GUI/Menu/Panel_MenuBg";
	private static readonly string USE_PARTS_COMMON_WINDOW	= "Prefabs/GUI/Battle/Panel_common_window";

	// シリアルコードの入力が成功したか.
	private bool isSuccess_ = false;

	//初期化.
	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));

		// GetMenuPartsComponent returns the component directly. The main UI comes from getMainUI,
		// not from a prefab path.
		menuParts_CodeWindow_	= menuManager.GetMenuPartsComponent<MenuParts_SerialCodeWindow>(USE_PARTS_CODE_WINDOW);
		menuParts_MenuBG_		= menuManager.GetMenuPartsComponent<MenuParts_MenuBG>(USE_PARTS_MENU_BG);
		menuParts_MainUi_		= menuManager.getMainUI().GetComponent<MenuParts_MainUI>();
		menuParts_CommonWindow_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindow>(USE_PARTS_COMMON_WINDOW);

		// バリデートタイプを指定.
		args.Add("validation", UIInput.Validation.InheritSerialCode);
		args.Add("keyboardType", UIInput.KeyboardType.EmailAddress);

		// The InitializeParts coroutines run without being awaited.
		StartCoroutine(menuParts_MenuBG_.InitializeParts(args));
		StartCoroutine(menuParts_CodeWindow_.InitializeParts(args));
		StartCoroutine(menuParts_CommonWindow_.InitializeParts(args));
		
		menuParts_MenuBG_.SetTransitionThrough(true);
				
		//戻る時のリクエスト情報.
		menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1343);//インポート▼
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);//コールバック指定っぽ。内部構造は察して
		
		// メニューパーツのコールバック指定.
		menuParts_CodeWindow_.SetButtonCB_Ok(OnButton_CodeWindow_Ok);
		
		// 注釈文表示用を削除しとく.
		SimpleMessageDraw sld = menuParts_CodeWindow_.GetInputInfoLabel().gameObject.GetComponent<SimpleMessageDraw>();
		// The SimpleMessageDraw component, if present, is removed immediately, before the label
		// text is assigned on the next line.
		if(sld != null)	DestroyImmediate(sld);
		menuParts_CodeWindow_.GetInputInfoLabel().text = TextMessage.Instance.getMessage(1344);

		// テキスト指定.
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
		
		StartCoroutine(execute());
	}

	//動作.
	protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());
		Debug.Log("MenuScreen Code start.");
		yield break;
	}
	
	public override IEnumerator InitializeTween()
	{
		yield return StartCoroutine(menuParts_CodeWindow_.AppearPopUp());
	}

	public override IEnumerator FinalizeTween()
	{
		yield return StartCoroutine(menuParts_CodeWindow_.DisapperPopUp());
	}

	// シリアルコード入力画面でOKを押した.
	private void OnButton_CodeWindow_Ok()
	{
		StartCoroutine(CodeWindow_Ok());
	}
	
	private IEnumerator CodeWindow_Ok()
	{
		// 入力内容を取る.
		string inputNumber = menuParts_CodeWindow_.GetInputNumber();
		// Empty input returns without a sound or a popup.
		if(inputNumber.Equals(string.Empty))	yield break;
		
		Sound.Instance.playSe(eSe.c_se1);
		
		// 入力内容の桁数が有効な桁数以外ならエラー表示.
		int[] validCodeDigit = MenuPartsUtility.GetInputValidCode(MenuPartsUtility.eValidInputCodeTypeDigitIdx.SerialCode);
		bool isValidDigit = false;
		for(int i = 0; i < validCodeDigit.Length; ++i)
		{
			if(inputNumber.Length == validCodeDigit[i]){
				isValidDigit = true;
				break;
			}
		}
		// The wrong-length path shows the one-button window and waits until isWindowPopUp_ turns
		// false before returning. It does not re-register the button callback.
		if(false == isValidDigit)
		{
			isSuccess_ = false;
			
			// シリアルコード入力確認用ウィンドウを生成.
			menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
			menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(1348));
			menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1609), string.Empty);
			
			yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp(true));
			while(menuParts_CommonWindow_.isWindowPopUp_)	yield return null;
				
			yield break;
		}
		
		// シリアルコード入力中にローディングアイコンを表示し、入力をできなくする.
		Input.enable = false;
		menuManager_.EnableLoadingIcon(true);
		
		menuManager_.EnableLoadingIcon(false);
		Input.enable = true;
		
		// シリアルコード入力確認用ウィンドウを生成.
		menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindow_Ok);
		menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
		menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(1348));
		
		// 有効判定.
		int errCode = WWWManager.Instance.getError();
		if(errCode == -1){
			// 入力したシリアルコードが指定のフォーマット以外.
			isSuccess_ = false;
			menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1347), string.Empty);
		}
		else if(errCode < 0)
		{
			// エラーが発生した場合、エラーウィンドウが表示するのみで画面が一切動かないためリトライができない.
			// 通常のエラーウィンドウ処理と一緒に、リトライ時の処理をここに記載しておく.
			isSuccess_ = false;
			
			//エラー解析後は再度行えるようisClosable指定しておく.
			CommErrorWindow.Instance._is_closable = true;
			yield return CommErrorWindow.Instance.errorCheck(errCode);
			yield break;
		}else{
			//イベントキーのリクエスト成功したらフォームデータを再送信するようにする.
			MenuScreen_Home.SetForceEnableServerTransmission();
			
			isSuccess_ = true;
			//	有効な場合.
			//	成功しました！ウィンドウを生成.
			menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1346), string.Empty);
		}

		// The popup is reached only on the -1 path and the success path.
		yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
	}
	
	// シリアルコード入力確認用ウィンドウのコールバック.
	private void OnButton_CommonWindow_Ok(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine(CommonWindow_Ok());
	}
	
	private IEnumerator CommonWindow_Ok()
	{
		// Only a success clears the input field. A rejected code stays in the field for editing.
		if(isSuccess_){
			menuParts_CodeWindow_.SetInputArea(string.Empty);
		}
		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
	}


	private void OnButton_SubWindowBack()
	{
		StartCoroutine(OnButton_SubWindowBackRoutine());
	}
	/// <summary>
	/// Each back press handles at most one layer: the comm error window, then the common window,
	/// and only then the transition to MenuListSelect.
	/// </summary>
	private IEnumerator OnButton_SubWindowBackRoutine()
	{
		//通信エラー表示中の場合はこっち
		if(CommErrorWindow.Instance.isOpen()){
			//エラーウィンドウを消す
			yield return StartCoroutine(CommErrorWindow.Instance.CloseWinddow());
			yield break;
		}
		if(menuParts_CommonWindow_.isWindowPopUp_){
			// ウィンドウを閉じる.
			yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
			yield break;
		}
		
		// 選択画面に戻る
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuListSelect);
	}

	//終了.
	public override void FinalizeMenu(bool isFading)
	{
		base.FinalizeMenu(isFading);

		// On a fading exit, this undoes the background flag and the sub window set in
		// InitializeMenu.
		if (isFading)
		{
			menuParts_MenuBG_.SetTransitionThrough(false);
			menuParts_MainUi_.GetSubWindowObject().SetActive(false);
		}
	}	
}
