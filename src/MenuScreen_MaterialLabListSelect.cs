/*
 * Shows the material-lab menu, which leads either to material creation or to the material list. It
 * loads three menu parts, makes them visible, sets the sub-window title and back button, and
 * registers the two menu button callbacks. The background is switched to its transition-through
 * mode on entry. That mode is cleared again on a fading exit or when going back, and the fading
 * exit also hides the sub window.
 */
using System.Collections;
using UnityEngine;

public class MenuScreen_MaterialLabListSelect : MenuScreenBase
{
    //-----enumrator-----
    private const int USE_PARTS_MAT_LAB_LIST_SELECT = 0;
    private const int USE_PARTS_MENU_BG = 1;
    private const int USE_PARTS_MAIN_UI = 2;
    //-----変数-----
    private string[] useMenuParts_ = new string[]
	{
		"Prefabs/GUI/Menu/Panel_Material",	/*0*/
		"Prefabs/GUI/Menu/Panel_MenuBg",	/*1*/
		"Menu_MainUI",						/*2*/
	};

    private GameObject[]					menuPartsObj_;
    private MenuParts_MaterialLabSelectList	menuParts_MatLabSelectList_;
    private MenuParts_MenuBG				menuParts_MenuBG_;
    private MenuParts_MainUI				menuParts_MainUi_;

    //-----public関数・メソッド-----
    public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
    {
        //ゲームオブジェクトの読み込み
        yield return StartCoroutine(base.InitializeMenu(menuManager, args));
		if ((menuPartsObj_ == null) || (menuPartsObj_.Length == 0))
		{
			menuPartsObj_ = new GameObject[useMenuParts_.Length];
		}
		// Each part is fetched by path and activated here, so the typed components below are read
		// from active objects.
		for (int y = 0; y < useMenuParts_.Length; ++y)
		{
			menuPartsObj_[y] = menuManager_.GetMenuParts(useMenuParts_[y]);
			menuPartsObj_[y].SetActive(true);
		}

		menuParts_MatLabSelectList_	= menuPartsObj_[USE_PARTS_MAT_LAB_LIST_SELECT].GetComponent<MenuParts_MaterialLabSelectList>();
		menuParts_MenuBG_			= menuPartsObj_[USE_PARTS_MENU_BG].GetComponent<MenuParts_MenuBG>();
		menuParts_MainUi_			= menuPartsObj_[USE_PARTS_MAIN_UI].GetComponent<MenuParts_MainUI>();

		StartCoroutine(menuParts_MatLabSelectList_.InitializeParts(args));
		StartCoroutine(menuParts_MenuBG_.InitializeParts(args));

        //素材選択画面では背景の下地を表示
		menuParts_MenuBG_.SetTransitionThrough(true);

		// この画面はメインUIの設定を上書き
		menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(4500);					// マットラボ
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);

        // マットラボ作成画面ボタンにコールバック登録
        menuParts_MatLabSelectList_.SetButtonCB_MaterialCreate(OnButton_MaterialCreate);
        // 素材一覧画面ボタンにコールバック登録
        menuParts_MatLabSelectList_.SetButtonCB_MaterialList(OnButton_MaterialList);

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40049));								// マットラボメニュー

        StartCoroutine(execute());
    }


	//--汎用ルーチン--
	//終了時の処理
    public override void FinalizeMenu(bool isFading)
    {
		base.FinalizeMenu( isFading );

        // Only a fading exit clears the background mode and hides the sub window, so screens
        // entered without a fade keep both.
        if (isFading)
        {
            // 背景の下地は非表示に
            menuParts_MenuBG_.SetTransitionThrough(false);

			menuParts_MainUi_.GetSubWindowObject().SetActive(false);
        }
    }


	// 汎用遷移処理
	//  実行タイミング : InitializeMenu()→execute()
	protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());					// 基底クラスは呼び出し必須です

		Debug.Log("MenuScreen MaterialLabListSelect start.");
	}


	// 画面遷移イベント
	// 初期化実行タイミング  : InitializeMenu()→execute()
	public override IEnumerator InitializeTween()
	{
		yield return StartCoroutine(menuParts_MatLabSelectList_.StartMatLabSelectListSlideInAnimation());
	}
	public override IEnumerator FinalizeTween()
	{
		yield return StartCoroutine(menuParts_MatLabSelectList_.EndMatlabListSelect());
	}


	// ボタンが選択されたとき
	private void OnButton_MaterialCreate()
	{
		Sound.Instance.playSe(eSe.c_se1);
		// The create screen is entered with no fade; the material list below and the back button
		// use FadeMng.eType.AllMask.
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.MaterialLabCreate, null, FadeMng.eType.None);
	}


	// ボタンが選択されたとき
	private void OnButton_MaterialList()
	{
		Sound.Instance.playSe(eSe.c_se1);
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.MaterialLabMaterialList, null, FadeMng.eType.AllMask);
	}


	// 前の画面に戻る
	private void OnButton_SubWindowBack()
	{
		// The background mode is cleared before the transition, because a fading exit is not
		// assumed here.
		menuParts_MenuBG_.SetTransitionThrough( false );
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.SelectBaseArea, null, FadeMng.eType.AllMask);
	}
}
