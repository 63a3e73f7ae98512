/*
 * Shows the material list screen. It loads the list, background and main UI parts, activates them,
 * and sets the sub-window title, screen info and back button. The back button returns to the
 * material-lab menu screen with an AllMask fade.
 */
using System.Collections;
using UnityEngine;

public class MenuScreen_MaterialLabMaterialList : MenuScreenBase
{
    //-----enumrator-----
    private const int USE_PARTS_MAT_LAB_MAT_LIST = 0;
    private const int USE_PARTS_MENU_BG = 1;
    private const int USE_PARTS_MAIN_UI = 2;
    //-----変数-----
    private string[] useMenuParts_ = new string[]
	{
		"Prefabs/GUI/Menu/Panel_Material_List",	/*0*/
		"Prefabs/GUI/Menu/Panel_MenuBg",		/*1*/
		"Menu_MainUI",							/*2*/
	};

    private GameObject[]					menuPartsObj_;
    private MenuParts_MaterialLabMaterialList	menuParts_MatLabMatList_;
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
		// Each part is fetched by the path at the same index and activated before its component is
		// read.
		for (int y = 0; y < useMenuParts_.Length; ++y)
		{
			menuPartsObj_[y] = menuManager_.GetMenuParts(useMenuParts_[y]);
			menuPartsObj_[y].SetActive(true);
		}

		menuParts_MatLabMatList_	= menuPartsObj_[USE_PARTS_MAT_LAB_MAT_LIST].GetComponent<MenuParts_MaterialLabMaterialList>();
		menuParts_MenuBG_			= menuPartsObj_[USE_PARTS_MENU_BG].GetComponent<MenuParts_MenuBG>();
		menuParts_MainUi_			= menuPartsObj_[USE_PARTS_MAIN_UI].GetComponent<MenuParts_MainUI>();

		StartCoroutine(menuParts_MatLabMatList_.InitializeParts(args));
		StartCoroutine(menuParts_MenuBG_.InitializeParts(args));

		// この画面はメインUIの設定を上書き
		menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(4518);						// 素材一覧
		// Overwrites the sub-window callback that the previous screen registered, so back leads to
		// the lab menu.
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40052));								// 素材一覧メニュー

        StartCoroutine(execute());
    }


	// 汎用遷移処理
	//  実行タイミング : InitializeMenu()→execute()
	protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());					// 基底クラスは呼び出し必須です

		Debug.Log("MenuScreen MaterialLabMaterialList start.");
	}


	// 前の画面に戻る
	private void OnButton_SubWindowBack()
	{
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.MaterialLabListSelect, null, FadeMng.eType.AllMask);
	}
}
