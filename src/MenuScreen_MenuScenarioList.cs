/*
 * Runs the scenario list menu screen. InitializeMenu loads four menu parts by path into
 * menuPartsObj_, then waits for the played and cleared quest ids from the server before it starts
 * each part's initialization and wires the callbacks. Picking a scenario asks for a part
 * transition to the Scenario part. An empty list shows a one-button common window instead, and
 * closing it returns to MenuListSelect. The server fetch retries until it gets no error. Once it
 * has succeeded on this instance, later initializations skip it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuScreen_MenuScenarioList : MenuScreenBase
{
	/// <summary>
	/// These values index both useMenuParts_ and menuPartsObj_, so their order must match the order
	/// of the path array below.
	/// </summary>
	private const int USE_PARTS_MENU_SCENARIO_LIST = 0;
	private const int USE_PARTS_MENU_BG = 1;
	private const int USE_PARTS_MAIN_UI = 2;
	private const int USE_PARTS_COMMON_WINDOW = 3;

	private GameObject[] menuPartsObj_;

	private MenuParts_MenuScenarioList		menuParts_MenuScenarioList_;
	private MenuParts_MenuBG				menuParts_MenuBG_;
	private MenuParts_MainUI				menuParts_MainUi_;
	private MenuParts_CommonWindow			menuParts_CommonWindow_;

	/// <summary>
	/// The paths are given to MenuManager.GetMenuParts. The main UI entry is a bare name and is
	/// fetched through the non-generic overload.
	/// </summary>
	private string[] useMenuParts_ = {
		"Prefabs/GUI/Menu/Panel_Scenario_List",
		"Prefabs/GUI/Menu/Panel_MenuBg",
		"Menu_MainUI",
		"Prefabs/GUI/Battle/Panel_common_window"
	};

	/// <summary>
	/// Becomes true only after a response that has both quest id strings. After that,
	/// GetServerSceanarioList returns at once, so re-initializing this instance does not query the
	/// server again.
	/// </summary>
	private bool is_get_server_sceanarioList = false;

	//初期化.
	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));

		// The array is allocated only when it is missing or empty, so re-initialization reuses the
		// same slots.
		if (menuPartsObj_ == null || menuPartsObj_.Length == 0){ menuPartsObj_ = new GameObject[useMenuParts_.Length]; }
		menuPartsObj_[USE_PARTS_MENU_SCENARIO_LIST]	= menuManager.GetMenuParts<MenuParts_MenuScenarioList>(useMenuParts_[USE_PARTS_MENU_SCENARIO_LIST]);
		menuPartsObj_[USE_PARTS_MAIN_UI]			= menuManager.GetMenuParts(useMenuParts_[USE_PARTS_MAIN_UI]);
		menuPartsObj_[USE_PARTS_MENU_BG]			= menuManager.GetMenuParts<MenuParts_MenuBG>(useMenuParts_[USE_PARTS_MENU_BG]);
		menuPartsObj_[USE_PARTS_COMMON_WINDOW]		= menuManager.GetMenuParts<MenuParts_CommonWindow>(useMenuParts_[USE_PARTS_COMMON_WINDOW]);
		// Only the scenario list part is activated here. The other parts stay in whatever state
		// GetMenuParts returns them.
		menuPartsObj_[USE_PARTS_MENU_SCENARIO_LIST].SetActive(true);

		menuParts_MenuScenarioList_ = menuPartsObj_[USE_PARTS_MENU_SCENARIO_LIST].GetComponent<MenuParts_MenuScenarioList>();
		menuParts_MenuBG_			= menuPartsObj_[USE_PARTS_MENU_BG].GetComponent<MenuParts_MenuBG>();
		menuParts_MainUi_			= menuPartsObj_[USE_PARTS_MAIN_UI].GetComponent<MenuParts_MainUI>();
		menuParts_CommonWindow_		= menuPartsObj_[USE_PARTS_COMMON_WINDOW].GetComponent<MenuParts_CommonWindow>();

		// 初期化
		yield return StartCoroutine(GetServerSceanarioList());
		// The quest status fetch above is awaited, so the list part already holds it when its
		// InitializeParts starts. These three InitializeParts coroutines are started but not
		// awaited, so setup continues while they run.
		StartCoroutine(menuParts_MenuBG_.InitializeParts(args));
		StartCoroutine(menuParts_MenuScenarioList_.InitializeParts(args));
		StartCoroutine(menuParts_CommonWindow_.InitializeParts(args));

		// FinalizeMenu sets this back to false, but only when it is fading.
		menuParts_MenuBG_.SetTransitionThrough(true);

		//戻る時のリクエスト情報.
		menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1319);//シナリオ選択▼
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);//コールバック指定っぽ。内部構造は察して

		// 共通確認ウィンドウの初期設定.
		menuParts_CommonWindow_.ChangePatten_1Button ("common_button_02");
		// The common window is configured once here for the no-scenario notice. NoScenario only
		// makes it appear, relying on this text and callback.
		menuParts_CommonWindow_.SetButtonText (MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage (1321));
		menuParts_CommonWindow_.SetWindowMainText (TextMessage.Instance.getMessage (1320), string.Empty);
		menuParts_CommonWindow_.SetButtonCB (OnButton_CommonWindow_NoScenario);

		// メニューパーツのコールバック指定.
		menuParts_MenuScenarioList_.SetButtonCB_ChoiceScenarioList	(OnButton_ChoiceScenarioTip);
		// The list part calls this when it has no scenarios to show.
		menuParts_MenuScenarioList_.SetScenarioZeroCB_NoScenario	(OnScenarioZero_NoScenario);

		// テキスト指定.
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40005));

		// execute is started but not awaited, so InitializeMenu ends right after launching it.
		StartCoroutine(execute());
	}

	//動作.
	protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());
		Debug.Log("MenuScreen MenuListSelect start.");
		yield break;
	}

	public override IEnumerator InitializeTween()
	{
		yield return StartCoroutine(menuParts_MenuScenarioList_.slideIn());
	}

	public override IEnumerator FinalizeTween()
	{
		yield return StartCoroutine(menuParts_MenuScenarioList_.slideOut());
	}

	/// <summary>
	/// Plays the select sound and sends the chosen name, together with NextPart Menu and NextMenu
	/// MenuScenarioList, in the Hashtable for the Scenario part transition under an AllMask fade.
	/// </summary>
	private	void OnButton_ChoiceScenarioTip(string scenarioName)
	{
		Sound.Instance.playSe(eSe.c_se1);
		Hashtable scenarioData = new Hashtable();
		scenarioData.Add("ScenarioName", scenarioName);
		scenarioData.Add ("NextPart", PartManager.ePart.Menu);
		scenarioData.Add ("NextMenu", MenuManager.eMenuType.MenuScenarioList);
		menuManager_.PartRequestTransition(PartManager.ePart.Scenario, scenarioData, FadeMng.eType.AllMask);
	}

	private void OnScenarioZero_NoScenario()
	{
		StartCoroutine(NoScenario());
	}

	// シナリオが一つもない場合の動作.
	private IEnumerator NoScenario()
	{
		yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
	}

	// NoScenario用確認ウィンドウの閉じるボタン.
	private void OnButton_CommonWindow_NoScenario(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine(CommonWindow_NoScenario());
	}
	/// <summary>
	/// Waits until the popup has fully closed before asking for MenuListSelect. Dismissing the
	/// no-scenario notice therefore always leaves this screen.
	/// </summary>
	private IEnumerator CommonWindow_NoScenario()
	{
		Sound.Instance.playSe(eSe.c_se1);
		// ウィンドウを閉じる.
		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuListSelect);
	}
	
	
	private void OnButton_SubWindowBack()
	{
		// 選択画面に戻る
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuListSelect);
	}

	//終了.
	public override void FinalizeMenu(bool isFading)
	{
		base.FinalizeMenu(isFading);
		// Only the scenario list part is finalized here. The other parts are not.
		menuParts_MenuScenarioList_.FinalizeParts();

		// Undoes the transition-through flag and the sub window that InitializeMenu turned on, but
		// only on a fading exit.
		if (isFading)
		{
			menuParts_MenuBG_.SetTransitionThrough(false);
			menuParts_MainUi_.GetSubWindowObject().SetActive(false);
		}
	}
	#region Server API PartsList_ACK
	/// <summary>
	/// Fetches the quest progress and passes the played and cleared quest id strings to the list
	/// part.
	/// </summary>
	private IEnumerator GetServerSceanarioList()
	{
		// Once a fetch has succeeded, the request is skipped entirely.
		if (is_get_server_sceanarioList){
			yield break;
		}
		WWWManager wwwmng = WWWManager.Instance;
		// Each pass shows the loading icon, resets and sends the request, and polls isDone once
		// per frame. It then hides the icon and, on a negative error, waits for CommErrorWindow
		// before trying again. The loop only exits once getError is non-negative.
		do
		{
			menuManager_.showLoadingIcon(true);
			wwwmng.initRequest();
			wwwmng.sendRequest(URL.GET_SCEANARIO_PROGRESS);

			while (!wwwmng.isDone())
				yield return 0;

			menuManager_.showLoadingIcon(false);
			if (wwwmng.getError() < 0)
			{
				yield return CommErrorWindow.Instance.errorCheck(wwwmng.getError());
			}
		} while (wwwmng.getError() < 0);

		JsonDic dic = new JsonDic(wwwmng.getResponseBody());
		string played_m_quest_ids = dic.getString("play_m_quest_ids");
		string cleared_m_quest_ids = dic.getString("cleared_m_quest_ids");
		// If either key is absent, the fetch returns without setting the list status or the flag,
		// so the next InitializeMenu requests again.
		if (played_m_quest_ids == null || cleared_m_quest_ids == null){
			yield break;
		}

		menuParts_MenuScenarioList_.SetQuestStatus(played_m_quest_ids, cleared_m_quest_ids);
		is_get_server_sceanarioList = true;
	}
	#endregion
}
