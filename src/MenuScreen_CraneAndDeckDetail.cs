/*
 * Shows a user's crane and unit deck as a detail screen, with the user's name and ranking group in
 * the main UI header. InitializeMenu reads the crane, units, header strings and return menu from
 * args, fetches the shared parts, initializes them in order and fills the deck view, then starts
 * execute without waiting for it. Tapping a unit or holding the crane fades over to the monster or
 * crane detail part and back again. The sub-window back button returns to the stored menu, and
 * FinalizeMenu clears the header before finalizing the parts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuScreen_CraneAndDeckDetail : MenuScreenBase
{
	MenuParts_MainUI mainParts_;
	MenuParts_MonsterDetail monsterDetailParts_;
	MenuParts_CraneDetail craneDetailParts_;
	MenuParts_CraneAndDeckDetail deckParts_;

	MenuParts_MenuBG bgParts_;

	/// <summary>
	/// Menu to return to. It is set only when args holds "back_menu"; otherwise it keeps the enum's
	/// default value.
	/// </summary>
	MenuManager.eMenuType backMenuType_;

	Param.UserCrane crane_;
	Param.UserUnit[] units_;

	string userName_;
	string userAssignGroup_;
	string userRankingRank_;

	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));

		if (args != null)
		{
			if (args.ContainsKey("back_menu"))
			{
				backMenuType_ = (MenuManager.eMenuType)(int)args["back_menu"];
			}
			if (args.ContainsKey("crane"))
			{
				// A value of another type becomes null through as, and that null is passed on to
				// SettingDeckSelect.
				crane_ = args["crane"] as Param.UserCrane;
			}
			if (args.ContainsKey("unit"))
			{
				units_ = args["unit"] as Param.UserUnit[];
			}

			if (args.ContainsKey("str_user_name"))
			{
				userName_ = (string)args["str_user_name"];
			}
			if (args.ContainsKey("str_assign_group"))
			{
				userAssignGroup_ = (string)args["str_assign_group"];
			}
			if (args.ContainsKey("str_ranking_rank"))
			{
				userRankingRank_ = (string)args["str_ranking_rank"];
			}
		}

		mainParts_ = menuManager_.getMainUI().GetComponent<MenuParts_MainUI>();
		monsterDetailParts_ = menuManager_.GetMenuPartsComponent<MenuParts_MonsterDetail>("Prefabs/GUI/Menu/Panel_monster_detail");
		craneDetailParts_ = menuManager_.GetMenuPartsComponent<MenuParts_CraneDetail>("Prefabs/GUI/Menu/Panel_Crane_Detail");
		deckParts_ = menuManager_.GetMenuPartsComponent<MenuParts_CraneAndDeckDetail>("Prefabs/GUI/Quest/Panel_deckselect");
		bgParts_ = menuManager_.GetMenuPartsComponent<MenuParts_MenuBG>("Prefabs/GUI/Menu/Panel_menuBG");

		// Only the background, deck and crane detail parts are initialized here; the monster
		// detail part is fetched but only hidden below.
		yield return StartCoroutine(bgParts_.InitializeParts(args));
		yield return StartCoroutine(deckParts_.InitializeParts(args));

		yield return StartCoroutine(craneDetailParts_.InitializeParts(args));

		TextMessage textMsg = TextMessage.Instance;

		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40000));

		// サブタイトル(名前)表示
		mainParts_.SetSubTitleWindowActive(true);
		mainParts_.SetSubTitleText(userName_);

		// 称号表示
		mainParts_.SetEnableRankingGroupWindow(true);
		// The inner castCtrlCode fills control code 1 of message 4213 with the assign group, and
		// the outer call fills code 2 of that result with the ranking rank.
		mainParts_.SetRankingGroupText(textMsg.castCtrlCode(textMsg.castCtrlCode(textMsg.getMessage(4213), 1, userAssignGroup_), 2, userRankingRank_));

		bgParts_.gameObject.SetActive(true);
		monsterDetailParts_.gameObject.SetActive(false);
		mainParts_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);

		deckParts_.SetButtonCB_ChoiceUnit(OnButtonCB_ChoiceUnit);
		deckParts_.SetButtonCB_CraneHolding(OnButtonCB_ChoiceCrane);

		// Awaited so that the deck is built before execute runs CraneScrollDisable on it.
		yield return StartCoroutine(deckParts_.SettingDeckSelect(this, crane_, units_));

		// Started without waiting, so InitializeMenu ends while execute is still running.
		StartCoroutine(execute());
	}

	protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());

		deckParts_.CraneScrollDisable();
		Debug.Log("MenuScreen Deck Detail start.");
	}

	/// <summary>
	/// The header fields are cleared first so that the next screen does not show this user's name
	/// or rank.
	/// </summary>
	public override void FinalizeMenu(bool isFading)
	{
		// サブタイトル表示
		mainParts_.SetRankingGroupText(string.Empty);
		mainParts_.SetEnableRankingGroupWindow(false);
		mainParts_.SetSubTitleText(string.Empty);
		mainParts_.SetSubTitleWindowActive(false);

		base.FinalizeMenu(isFading);

		bgParts_.FinalizeParts();
		deckParts_.FinalizeParts();
		craneDetailParts_.FinalizeParts();
		monsterDetailParts_.FinalizeParts();
	}

	// ユニット詳細選択時
	private void OnButtonCB_ChoiceUnit(Param.UserUnit unit) {
		StartCoroutine(MonsterDetailRoutine(unit));
	}

	/// <summary>
	/// When unit is null, nothing happens, not even a fade. Otherwise the ranking window and deck
	/// are hidden under a full fade, and the routine waits for the monster detail routine to
	/// finish. It then restores both, restarts the deck part's coroutine and fades back in.
	/// </summary>
	IEnumerator MonsterDetailRoutine(Param.UserUnit unit) {
		if (unit == null) {
			yield break;
		}

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		mainParts_.SetEnableRankingGroupWindow(false);

		// 編成画面を閉じる
		deckParts_.gameObject.SetActive(false);

		yield return StartCoroutine(monsterDetailParts_.MonsterDetailRoutine(unit, true));

		mainParts_.SetEnableRankingGroupWindow(true);

		// 編成画面を表示
		deckParts_.gameObject.SetActive(true);
		deckParts_.requestStartCoroutine();

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	private void OnButtonCB_ChoiceCrane (Param.UserCrane crane) {
		StartCoroutine(CraneDetailRoutine(crane));
	}

	IEnumerator CraneDetailRoutine(Param.UserCrane crane) {
		if (crane == null) {
			yield break;
		}

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		// 詳細周辺をアクティブに.
		craneDetailParts_.gameObject.SetActive(true);
		mainParts_.SetEnableRankingGroupWindow(false);
		mainParts_.GetSubWindowObject().SetActive(false);

		// 編成画面を閉じる
		deckParts_.gameObject.SetActive(false);

		// The current info message id is saved because the next line replaces it; it is restored
		// after the detail closes.
		int infoID = mainParts_.GetScreenInfoMessageID();

		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
		yield return StartCoroutine(craneDetailParts_.setDetail(crane, true, false));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));

		// Waits here while the crane detail is open. updateLock then runs under the second
		// fade-out, before the part is finalized and the deck is shown again.
		yield return StartCoroutine(craneDetailParts_.wait(false));

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		yield return StartCoroutine(craneDetailParts_.updateLock());

		craneDetailParts_.FinalizeParts();
		mainParts_.GetSubWindowObject().SetActive(true);
		mainParts_.SetEnableRankingGroupWindow(true);

		// 詳細画面を閉じる
		craneDetailParts_.gameObject.SetActive(false);
		// 編成画面を表示
		deckParts_.gameObject.SetActive(true);
		deckParts_.requestStartCoroutine();

		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(infoID));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	private void OnButton_SubWindowBack() {
		Hashtable args = new Hashtable();
		// The new Hashtable carries only this flag to the return menu; the crane, units and header
		// strings are not passed back.
		args.Add("prev_screen_deck_detail", true);
		menuManager_.MenuRequestTransition(
										   backMenuType_,
										   args,
										   FadeMng.eType.AllMask, false);
	}
}
