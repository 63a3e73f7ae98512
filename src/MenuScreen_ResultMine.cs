/*
 * Runs the result screen shown after a mine run. InitializeMenu gets the menu parts, hides the
 * detail and get-scene panels, puts them into args for the result panel, picks the next menu and
 * then starts execute. execute plays the result sequence in order, waits for a tap, and then moves
 * to the mission list or the chosen next menu. FinalizeMenu undoes the main UI changes. Most parts
 * are kept in fields and fetched only while null.
 */
using UnityEngine;
using System.Collections;

public class MenuScreen_ResultMine : MenuScreenBase
{
	public MenuScreen_ResultMine()
	{
	}

	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		Debug.LogWarning("new mine result cs!");
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));
		// Only statusParts_ is checked, so statusParts_ and mainParts_ are both taken from the
		// main UI object together.
		if (statusParts_ == null)
		{
			GameObject MainUI = menuManager.getMainUI();
			statusParts_ = MainUI.GetComponent<MenuParts_MainUITopStatus>();
			mainParts_ = MainUI.GetComponent<MenuParts_MainUI>();
		}
		mainParts_.setButtonEnable(false, true);
		mainParts_.GetSubTitleWindowObject().SetActive(true);
		mainParts_.GetSubTitleWindowLabel().text = TextMessage.Instance.getMessage(500);
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
		if (monsterDetailParts_ == null)
		{
			monsterDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_MonsterDetail>("Prefabs/GUI/Menu/Panel_monster_detail");
		}
		monsterDetailParts_.gameObject.SetActive(false);
		if (craneDetailParts_ == null)
		{
			craneDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneDetail>("Prefabs/GUI/Menu/Panel_Crane_Detail");
		}
		// The crane detail panel gets the same args and is awaited before it is hidden.
		yield return StartCoroutine(craneDetailParts_.InitializeParts(args));
		craneDetailParts_.gameObject.SetActive(false);
		// Unlike the other parts, both get-scene panels are fetched again on every call.
		getSceneParts_ = menuManager.GetMenuPartsComponent<MenuParts_GetScene>("Prefabs/GUI/Menu/Panel_GetRareScene");
		getSceneParts_.gameObject.SetActive(false);
		getSceneCraneParts_ = menuManager.GetMenuPartsComponent<MenuParts_GetScene>("Prefabs/GUI/Menu/Panel_GetCraneScene");
		getSceneCraneParts_.gameObject.SetActive(false);
		if (bgParts_ == null)
		{
			bgParts_ = menuManager.GetMenuPartsComponent<MenuParts_MenuBG>("Prefabs/GUI/Menu/Panel_MenuBg");
		}
		bgParts_.gameObject.SetActive(true);
		if (clearBonusParts_ == null)
		{
			clearBonusParts_ = menuManager.GetMenuPartsComponent<MenuParts_ClearBonusWindow>("Prefabs/GUI/Menu/Panel_ClearBonus_window");
		}
		// Not awaited, so the clear bonus window sets itself up alongside the rest. Its mission
		// choice is read later in execute.
		StartCoroutine(clearBonusParts_.InitializeParts(args));
		// These entries go into args before resultParts_.InitializeParts receives the same table.
		args["StatusParts"] = statusParts_;
		args["MonsterDetailParts"] = monsterDetailParts_;
		args["CraneDetailParts"] = craneDetailParts_;
		args["GetSceneParts"] = getSceneParts_;
		args["GetSceneCraneParts"] = getSceneCraneParts_;
		if (resultParts_ == null)
		{
			resultParts_ = menuManager.GetMenuPartsComponent<MenuParts_Result>("Prefabs/GUI/Quest/Panel_quest_result");
		}
		resultParts_.gameObject.SetActive(true);
		yield return StartCoroutine(resultParts_.InitializeParts(args));
		// Defaults to SelectArea. A "FromScene" value of 2 sends the player back to Mine. The cast
		// expects a boxed int.
		nextMenu_ = MenuManager.eMenuType.SelectArea;
		if (args.Contains("FromScene") && (int)args["FromScene"] == 2)
		{
			nextMenu_ = MenuManager.eMenuType.Mine;
		}
		MenuParts_MainUI menuParts_MainUI_ = menuManager.getMainUI().GetComponent<MenuParts_MainUI>();
		menuParts_MainUI_.UpdateEventIcon(false);
		// Not awaited, so InitializeMenu returns while the result sequence keeps running.
		StartCoroutine(execute());
	}

	protected override IEnumerator execute()
	{
		// The points slide in alongside the base execute.
		StartCoroutine(resultParts_.slideInPoints());
		yield return StartCoroutine(base.execute());
		// Waits for a tap before the sound and point count.
		yield return StartCoroutine(Utility.clickCoroutine());
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		yield return StartCoroutine(resultParts_.countPoints());
		yield return StartCoroutine(resultParts_.slideInGetItems());
		yield return StartCoroutine(resultParts_.openItems());
		yield return StartCoroutine(CommErrorWindow.Instance.RebootOrderTransit());
		// Choosing to go to a mission overrides nextMenu_.
		if (clearBonusParts_.GetIsChoiceGoMission())
		{
			menuManager_.MenuRequestTransition(MenuManager.eMenuType.MissionList, null, FadeMng.eType.AllMask, false);
		}
		else
		{
			menuManager_.MenuRequestTransition(nextMenu_, null, FadeMng.eType.AllMask, false);
		}
	}

	public override void FinalizeMenu(bool isFading)
	{
		// Turns the buttons and subtitle window back from the state set in InitializeMenu.
		resultParts_.FinalizeParts();
		mainParts_.setButtonEnable(true, false);
		mainParts_.GetSubTitleWindowObject().SetActive(false);
	}

	private MenuParts_Result resultParts_;
	private MenuParts_MonsterDetail monsterDetailParts_;
	private MenuParts_CraneDetail craneDetailParts_;
	private MenuParts_GetScene getSceneParts_;
	private MenuParts_GetScene getSceneCraneParts_;
	private MenuParts_MainUITopStatus statusParts_;
	private MenuParts_MainUI mainParts_;
	private MenuParts_MenuBG bgParts_;
	private MenuParts_ClearBonusWindow clearBonusParts_;
	private MenuManager.eMenuType nextMenu_;
}
