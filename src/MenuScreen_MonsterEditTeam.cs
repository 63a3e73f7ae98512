/*
 * Runs team editing across several panels: a team editor, a unit list, a swap confirmation, a sort
 * panel and a detail panel, loaded from useMenuParts_ by the USE_PARTS_ indexes. Picking a team
 * slot stores its unit, party and index in the change fields and replaces the editor with the list
 * in Change mode. When the list reports its selection limit, the first pick goes to the confirm
 * panel, and OK there sends the edited party to the server. The all-at-once button opens the list
 * in AllAtOne mode and sends the whole selection as the party. Each panel switch happens between a
 * full-mask fade out and fade in, and the sub-window back button is rebound at every step so that
 * it goes back one level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuScreen_MonsterEditTeam : MenuScreenBase
{
	/// <summary>
	/// Indexes into useMenuParts_; each value must match the position of its path in that array.
	/// </summary>
	const int USE_PARTS_MENU_BG = 0;
	const int USE_PARTS_MONSTER_SELECT	 = 1;
	const int USE_PARTS_MONSTER_TEAM = 2;
	const int USE_PARTS_MONSTER_CHANGE = 3;
	const int USE_PARTS_MONSTER_SORT_PANEL = 4;
	const int USE_PARTS_MONSTER_DETAIL = 5;

	Tutorial tutorial_;

	MenuParts_MainUI			menuParts_MainUi_			= null;
	MenuParts_MenuBG			menuParts_MenuBG_			= null;
	MenuParts_MonsterSelect		menuParts_MonsterSelect_	= null;
	MenuParts_MonsterTeamEdit	menuParts_TeamEdit_			= null;
	MenuParts_MonsterChangeConfirm menuParts_MonsterChange_ = null;
	MenuParts_MonsterSortPanel	menuParts_MonsterSort_		= null;
	MenuParts_MonsterDetail		menuParts_MonsterDetail_	= null;
	MenuParts_CommonWindow commWindowParts_ = null;

	/// <summary>
	/// Paths are kept in the same order as the USE_PARTS_ constants above.
	/// </summary>
	string[] useMenuParts_ =
	{
		"Prefabs/GUI/Menu/Panel_MenuBg",
		"Prefabs/GUI/Menu/Panel_monster_list_camera_scroll",
		"Prefabs/GUI/Menu/Panel_Team_Edit",
		"Prefabs/GUI/Menu/Panel_monster_change",
		"Prefabs/GUI/Menu/Panel_Sort",
		"Prefabs/GUI/Menu/Panel_monster_detail"
	};

	/// <summary>
	/// Set by UnitChoice and read by the confirm Back and OK routines and by the sort apply
	/// routine; a null unit means an empty slot was picked, and the list is then opened with id 0.
	/// </summary>
	Param.UserUnit  changeTargetUnit_	= null;
	Param.UserUnit  changeNextUnit_		= null;
	Param.UserUnitParty changeTargetParty_ = null;
	int changePartyInsideIndex_			= 0;
	/// <summary>
	/// Party number for the all-at-once flow, set in AllAtOneSelect and sent to the server in
	/// MonsterSelectUnitMax.
	/// </summary>
	int changePartyNumAllAtOne_ = 0;
	/// <summary>
	/// Selects the branch in MonsterSelectUnitMax and MonsterSortApplyButton; AllAtOneSelect sets
	/// it to true and UnitChoice sets it to false.
	/// </summary>
	bool isAllAtOneSelected_ = false;
	/// <summary>
	/// Passed only to the Change-mode list opened by UnitChoice; within this class they are
	/// assigned only here and in InitializeMenu.
	/// </summary>
	MenuParts_MonsterSortPanel.eSortType sortType_ = MenuParts_MonsterSortPanel.eSortType.Element;
	MenuParts_MonsterSortPanel.eMaskElement maskElement_ = MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll;
	MenuParts_MonsterSortPanel.eMaskSize maskSize_ = MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll;

	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));

		menuParts_MainUi_			= menuManager.getMainUI().GetComponent<MenuParts_MainUI>();
		menuParts_MenuBG_			= menuManager.GetMenuPartsComponent<MenuParts_MenuBG>(useMenuParts_[USE_PARTS_MENU_BG]);
		menuParts_MonsterSelect_	= menuManager.GetMenuPartsComponent<MenuParts_MonsterSelect>(useMenuParts_[USE_PARTS_MONSTER_SELECT]);
		menuParts_TeamEdit_			= menuManager.GetMenuPartsComponent<MenuParts_MonsterTeamEdit>(useMenuParts_[USE_PARTS_MONSTER_TEAM]);
		menuParts_MonsterChange_	= menuManager.GetMenuPartsComponent<MenuParts_MonsterChangeConfirm>(useMenuParts_[USE_PARTS_MONSTER_CHANGE]);
		menuParts_MonsterSort_		= menuManager.GetMenuPartsComponent<MenuParts_MonsterSortPanel>(useMenuParts_[USE_PARTS_MONSTER_SORT_PANEL]);
		menuParts_MonsterDetail_	= menuManager.GetMenuPartsComponent<MenuParts_MonsterDetail>(useMenuParts_[USE_PARTS_MONSTER_DETAIL]);

		// The common window is used for the one-button popup shown in OnSelect_MonsterChoice.
		commWindowParts_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindow>("Prefabs/GUI/Battle/Panel_common_window");

		// The detail panel stays hidden until one of the hold routines runs MonsterDetailRoutine.
		menuParts_MonsterDetail_.gameObject.SetActive(false);

		// These part initializers are started but not awaited, so they run alongside the rest of
		// this method.
		StartCoroutine(menuParts_MenuBG_.InitializeParts(args));
		StartCoroutine(menuParts_MonsterSelect_.InitializeParts(args, GetServer_UserUnitMng.GetUserUnit(), GetServer_UserUnitMng.GetUserUnitParty()));
		StartCoroutine(menuParts_TeamEdit_.InitializeParts(args, GetServer_UserUnitMng.GetUserUnit(), GetServer_UserUnitMng.GetUserUnitParty()));
		StartCoroutine(menuParts_MonsterChange_.InitializeParts(args));
		StartCoroutine(menuParts_MonsterSort_.InitializeParts(args));
		StartCoroutine(commWindowParts_.InitializeParts(args));

		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(3000);
		// The first back action leaves the screen; the later flows rebind this callback to step
		// back inside the screen.
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_EditTeam);
		menuParts_MainUi_.GetSubWindowObject().SetActive(true);

		menuParts_TeamEdit_.SetButtonCB_UnitChoice(OnButton_UnitChoice);
		menuParts_TeamEdit_.SetButtonCB_AllAtOneSelectButton (OnButton_AllAtOneSelect);

		menuParts_MonsterChange_.SetOnButtonCB_BackButton(OnButton_MonsterChangeConfirm_Back);
		menuParts_MonsterChange_.SetOnButtonCB_OkButton(OnButton_MonsterChangeConfirm_Ok);
		menuParts_MonsterChange_.SetCB_IconUnit (OnHoldCB_UnitDetail_EditConfirm);

		menuParts_MonsterSort_.SetButtonCB_ApplyButton(OnButton_MonsterSortApplyButton);

		menuParts_MonsterSelect_.SetSelectMaxCB_ChoiceUnits(OnSelectMax_MonsterSelectUnitMax);
		menuParts_MonsterSelect_.SetSelectUnitCB_ChoiceUnitTarget(OnSelect_TargetUnit);
		menuParts_MonsterSelect_.SetSelectUnitCB_ChoiceUnit(OnSelect_MonsterChoice);
		menuParts_MonsterSelect_.SetButtonCB_UnitHolding(OnHoldCB_UnitDetail_MonsterSelect);

		// The list starts hidden because the team editor is the first panel shown, in execute.
		menuParts_MonsterSelect_.gameObject.SetActive(false);

		menuParts_MonsterSelect_.SetIsLimitBreakUnitGrayOut(true);

		sortType_			= MenuParts_MonsterSortPanel.eSortType.Element;
		maskElement_		= MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll;
		maskSize_			= MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll;

		// Set to true here, and set back to false in FinalizeMenu only on a fading exit.
		menuParts_MenuBG_.SetTransitionThrough(true);

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40019));

		tutorial_ = Tutorial.Instance;

		StartCoroutine(execute());
	}

	protected override IEnumerator execute()
	{
		menuParts_TeamEdit_.SetCB_UnitHold (OnHoldCB_UnitDetail_TeamEdit);

		yield return StartCoroutine(menuParts_TeamEdit_.StartMonsterTeamEdit());
		// Started without waiting, so the tip moves toward the saved team index while the base
		// execute runs.
		StartCoroutine (menuParts_TeamEdit_.SetMovingTeamTip (LocalSaveData.Instance.lastSelectTeamIdx_, 0.9f));
		yield return StartCoroutine (base.execute ());

		Debug.Log ("MenuScreen MonsterEditTeam start.");

		// Tutorial 20 runs only if the server data says it has not been played; OnTutorialEndCB
		// records it locally when the tutorial closes.
		if(!GetServer_UserDataMng.CheckTutorialPlayed(MasterDataTutorial.ANY_TUTORIAL_ID.TUTORIAL_20))
		{
			Param_m_tutorial mTutorial = MasterData.getTutorialData(MasterDataTutorial.ANY_TUTORIAL_ID.TUTORIAL_20);
			if(mTutorial != null)
			{
				tutorial_.execute(mTutorial.tutorial_id);
				tutorial_.SetTutorialOnDisable(OnTutorialEndCB);
			}
		} 
	}

	private void OnTutorialEndCB(int tutorialId)
	{
		// Records TUTORIAL_20 for any incoming id that resolves to master data, not only for
		// tutorial 20's own id.
		Param_m_tutorial mTutorial = MasterData.getTutorialDataFromTutorialId(tutorialId);
		if(mTutorial != null)
		{
			LocalSaveData.Instance.UpdateTutorialPlayed(MasterDataTutorial.ANY_TUTORIAL_ID.TUTORIAL_20);
		}
	}

	public override void FinalizeMenu(bool isFading)
	{
		// The team index is saved only on a fading exit, and only when IsTeamNoSpace returns true
		// for the party shown in the editor.
		if(isFading == true) {
			menuParts_MenuBG_.SetTransitionThrough(false);

			if(GetServer_UserUnitMng.IsTeamNoSpace(menuParts_TeamEdit_.currentPartyNum) == true) {
				LocalSaveData.Instance.lastSelectTeamIdx_ = menuParts_TeamEdit_.currentPartyNum;
				LocalSaveData.Instance.save ();
			}
		}

		menuParts_MonsterSelect_.FinalizeParts();
		menuParts_MonsterSort_.FinalizeParts();
	}

	void OnButton_SubWindowBack_EditTeam()
	{
		StartCoroutine(SubWindowBack_EditTeam());
	}

	IEnumerator SubWindowBack_EditTeam()
	{
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.MonsterListSelect, null);
		yield break;
	}

	void OnButton_SubWindowBack_MonsterSelect()
	{
		StartCoroutine(SubWindowBack_MonsterSelect());
	}

	IEnumerator SubWindowBack_MonsterSelect()
	{
		// While the sort panel is open, Back only closes that panel and leaves the list as it is.
		if(menuParts_MonsterSort_.isActiveAndEnabled == true)
		{
			yield return StartCoroutine(menuParts_MonsterSort_.DisapperMonsterSortPanel());
			yield break;
		}

		// Back from the list reverses UnitChoice: the list ends, the background returns and the
		// editor restarts, all behind the mask.
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40019));
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_EditTeam);

		yield return StartCoroutine(menuParts_MonsterSelect_.EndMonsterSelect());

		menuParts_MenuBG_.gameObject.SetActive(true);

		yield return StartCoroutine(menuParts_TeamEdit_.StartMonsterTeamEdit());

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	void OnButton_UnitChoice(Param.UserUnit unit, Param.UserUnitParty party,int index)
	{
		StartCoroutine(UnitChoice(unit, party, index));
	}

	IEnumerator UnitChoice(Param.UserUnit unit, Param.UserUnitParty party,int index)
	{
		Sound.Instance.playSe(eSe.c_se1);

		isAllAtOneSelected_ = false;

		// The party's units are read before the fade so that the list can be given the current
		// party members.
		Param.UserUnit[] partyUseUnit = GetServer_UserUnitMng.GetPartyNumUnits(party.party_num);
		changeTargetUnit_ = unit;

		changeTargetParty_ = party;
		changePartyInsideIndex_ = index;

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40020));
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_MonsterSelect);

		yield return StartCoroutine(menuParts_TeamEdit_.EndMonsterTeamEdit());

		// For a filled slot the list is centered on that unit's id and its icon is grayed out; for
		// an empty slot id 0 is passed and no icon is grayed.
		if (unit != null) {
			yield return StartCoroutine(menuParts_MonsterSelect_.StartMonsterSelect(MenuParts_MonsterSelect.eMonsterSelectMode.Change, unit.id, true, null, partyUseUnit, sortType_, maskElement_, maskSize_));

			MenuParts_IconUnit targetIcon = menuParts_MonsterSelect_.GetIconFromUserUnit (unit);
			if (targetIcon != null) {
				targetIcon.SetIconSpriteColor (Color.gray);
			}
		} else {
			yield return StartCoroutine(menuParts_MonsterSelect_.StartMonsterSelect(MenuParts_MonsterSelect.eMonsterSelectMode.Change, 0, true, null, partyUseUnit, sortType_, maskElement_, maskSize_));
		}

		// The sort callback is bound after the list has started, whereas AllAtOneSelect binds it
		// before starting.
		menuParts_MonsterSelect_.OnButtonCB_SortButton(OnButton_MonsterSelectSortButton);

		menuParts_MenuBG_.gameObject.SetActive(false);

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	void OnButton_AllAtOneSelect(int party_num)
	{
		StartCoroutine (AllAtOneSelect(party_num));
	}

	IEnumerator AllAtOneSelect(int party_num)
	{
		Sound.Instance.playSe(eSe.c_se1);

		menuParts_MonsterSelect_.OnButtonCB_SortButton(OnButton_MonsterSelectSortButton);

		isAllAtOneSelected_ = true;

		changePartyNumAllAtOne_ = party_num;

		Param.UserUnit[] partyUseUnit = GetServer_UserUnitMng.GetPartyNumUnits(party_num);
		// The party object is stored here too, because MonsterSortApplyButton reads
		// changeTargetParty_.party_num in both modes.
		changeTargetParty_ = GetServer_UserUnitMng.GetUserUnitParty (party_num);

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40020));
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_MonsterSelect);

		yield return StartCoroutine(menuParts_TeamEdit_.EndMonsterTeamEdit());

		menuParts_MenuBG_.gameObject.SetActive(false);

		// The AllAtOne list always opens with Attack sort and no masks, not with the stored
		// sortType_ and mask fields.
		yield return StartCoroutine(menuParts_MonsterSelect_.StartMonsterSelect(MenuParts_MonsterSelect.eMonsterSelectMode.AllAtOne, 0, true, null, partyUseUnit, MenuParts_MonsterSortPanel.eSortType.Attack, MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll, MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}
	void OnSelectMax_MonsterSelectUnitMax()
	{
		StartCoroutine(MonsterSelectUnitMax());
	}

	IEnumerator MonsterSelectUnitMax()
	{
		// Called when the list reports that the selection limit has been reached; the most recent
		// pick is checked first.
		Param.UserUnit choiceUnit = menuParts_MonsterSelect_.GetMostRecentUserUnit ();
		Param_m_unit mUnit = MasterData.getUnitData (choiceUnit.m_unit_id);

		// A unit_kind of 4 stops the flow here: icons are reset to white and no panel changes.
		if(mUnit.unit_kind == 4)
		{
			menuParts_MonsterSelect_.SetAllUnitIconChangeColor (Color.white);
			yield break;
		}

		Param.UserUnit[] units_ = menuParts_MonsterSelect_.GetSelectedUserUnit ();

		Debug.Log ("選択したユニットのID");
		for (int i = 0; i < units_.Length; i++) {
			Debug.Log (units_[i].id);
		}

		if (!isAllAtOneSelected_) {
			// A single swap uses the first selected unit as the replacement, and the confirm panel
			// shows it next to the unit being replaced.
			changeNextUnit_ = units_ [0];

			yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

			menuParts_MainUi_.GetSubWindowObject().SetActive(false);

			yield return StartCoroutine(menuParts_MonsterSelect_.EndMonsterSelect());

			yield return StartCoroutine(menuParts_MonsterChange_.StartMonsterChangeConfirm(changeNextUnit_, changeTargetUnit_));

			menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40021));
			menuParts_MenuBG_.gameObject.SetActive(true);

			yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));

		}
		else
		{
			yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
			
			yield return StartCoroutine(menuParts_MonsterSelect_.EndMonsterSelect());
			
			// Input is blocked and the loading icon is shown only while the party request runs,
			// then both are restored.
			Input.enable = false;
			menuManager_.EnableLoadingIcon(true);

			// ネットワーク接続
			yield return StartCoroutine(NetworkUtility.SetUserUnitParty(changePartyNumAllAtOne_, units_));

			menuManager_.EnableLoadingIcon(false);
			Input.enable = true;
			
			// The all-at-once path always records this party as the last selected, unlike the OK
			// path, which needs five filled slots.
			LocalSaveData.Instance.lastSelectTeamIdx_ = changePartyNumAllAtOne_;
			LocalSaveData.Instance.save();
			
			menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_EditTeam);
			
			yield return StartCoroutine(menuParts_TeamEdit_.StartMonsterTeamEdit());
			
			menuParts_MenuBG_.gameObject.SetActive(true);
			menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40019));
			
			yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		}
		yield break;
	}

	/// <summary>
	/// Runs on every pick; for unit_kind 4 the pick is undone and a one-button popup is shown, and
	/// for any other unit nothing happens here.
	/// </summary>
	void OnSelect_MonsterChoice()
	{
		Param.UserUnit unit = menuParts_MonsterSelect_.GetMostRecentUserUnit ();
		Param_m_unit mUnit = MasterData.getUnitData (unit.m_unit_id);

		// 選択したユニットが卵だった場合は、入れ替えを行わない
		if (mUnit.unit_kind == 4) {
			menuParts_MonsterSelect_.SetSelectUnit (unit, false);

			commWindowParts_.ChangePatten_1Button("common_button_02");
			// No callback is registered for the popup button, so closing the popup leads to no
			// other step.
			commWindowParts_.SetButtonCB(null);
			commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok,TextMessage.Instance.getMessage (3010));

			commWindowParts_.SetWindowMainText(TextMessage.Instance.getMessage (3009),string.Empty);
			StartCoroutine(commWindowParts_.AppearCommonWindowPopUp(true));

		}
	}

	void OnButton_MonsterChangeConfirm_Back()
	{
		StartCoroutine(MonsterChangeConfirm_Back());
	}

	IEnumerator MonsterChangeConfirm_Back()
	{
		Sound.Instance.playSe (eSe.c_se2);

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40020));
		menuParts_MainUi_.GetSubWindowObject().SetActive(true);

		Param.UserUnit[] partyUnits = null;
		// If no party was stored, partyUnits stays null and is passed to StartMonsterSelect as
		// null.
		if(changeTargetParty_ != null) {
			partyUnits = GetServer_UserUnitMng.GetPartyNumUnits(changeTargetParty_.party_num);
		}

		yield return StartCoroutine(menuParts_MonsterChange_.EndMonsterChangeConfirm());

		if (changeTargetUnit_ != null) {
			// Reopening from the confirm panel uses Attack sort and no masks, not the stored
			// sortType_, and grays the target icon again as UnitChoice does.
			yield return StartCoroutine(menuParts_MonsterSelect_.StartMonsterSelect(MenuParts_MonsterSelect.eMonsterSelectMode.Change, changeTargetUnit_.id, true, null, partyUnits, MenuParts_MonsterSortPanel.eSortType.Attack, MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll, MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));

			MenuParts_IconUnit targetIcon = menuParts_MonsterSelect_.GetIconFromUserUnit (changeTargetUnit_);
			if (targetIcon != null) {
				targetIcon.SetIconSpriteColor (Color.gray);
			}
		} else {
			yield return StartCoroutine(menuParts_MonsterSelect_.StartMonsterSelect(MenuParts_MonsterSelect.eMonsterSelectMode.Change, 0, true, null, partyUnits, MenuParts_MonsterSortPanel.eSortType.Attack, MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll, MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));
		}

		menuParts_MenuBG_.gameObject.SetActive(false);
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	void OnButton_MonsterChangeConfirm_Ok()
	{
		StartCoroutine(MonsterChangeConfirm_Ok());
	}

	IEnumerator MonsterChangeConfirm_Ok()
	{
		Sound.Instance.playSe (eSe.c_se1);

		// Called before the party array is read below, and only when a replacement unit was
		// picked.
		if (changeNextUnit_ != null) {
			GetServer_UserUnitMng.CalcChangeUnitPartySameness (changeNextUnit_, changeTargetUnit_, changeTargetParty_.party_num, changePartyInsideIndex_);
		}

		Input.enable = false;
		menuManager_.EnableLoadingIcon(true);
		
		Param.UserUnit[] partyUnit = GetServer_UserUnitMng.GetPartyNumUnits(changeTargetParty_.party_num);
		// The chosen slot is overwritten in the array that was read, and the whole array is sent;
		// for example, index 2 of [a,b,c,d,e] becomes [a,b,n,d,e].
		partyUnit [changePartyInsideIndex_] = changeNextUnit_;

		// ネットワーク接続
		yield return StartCoroutine(NetworkUtility.SetUserUnitParty(changeTargetParty_.party_num, partyUnit));

		menuManager_.EnableLoadingIcon(false);
		Input.enable = true;

		// Counts slots that hold a unit with a positive id; for example, four units and one empty
		// slot give 4, so the index is not saved.
		int cnt = 0;
		foreach (Param.UserUnit unit in partyUnit) {
			if (unit != null && unit.id > 0) {
				cnt++;
			}
		}
		
		if (cnt >= 5) {
			LocalSaveData.Instance.lastSelectTeamIdx_ = changeTargetParty_.party_num;
			LocalSaveData.Instance.save ();
		}

		// The fade out begins only after the server call has finished and input is enabled again.
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_EditTeam);

		yield return StartCoroutine(menuParts_MonsterChange_.EndMonsterChangeConfirm());
		yield return StartCoroutine(menuParts_TeamEdit_.StartMonsterTeamEdit());

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40019));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	void OnButton_MonsterSelectSortButton()
	{
		StartCoroutine(MonsterSelectSortButton());
	}

	IEnumerator MonsterSelectSortButton()
	{
		Sound.Instance.playSe (eSe.c_se1);

		// The screen text is changed while the sort panel is shown; MonsterSortApplyButton sets it
		// back to 40020 at the end.
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
		yield return StartCoroutine(menuParts_MonsterSort_.AppearMonsterSortPanel());
	}

	void OnButton_MonsterSortApplyButton()
	{
		StartCoroutine(MonsterSortApplyButton());
	}

	/// <summary>
	/// Applying a sort rebuilds the list in the current mode. StartMonsterSelect sorts and masks by
	/// what the sort panel holds; the Attack and no-mask arguments are not read.
	/// </summary>
	IEnumerator MonsterSortApplyButton()
	{
		Sound.Instance.playSe (eSe.c_se1);

		yield return StartCoroutine(menuParts_MonsterSort_.DisapperMonsterSortPanel());
		yield return StartCoroutine(menuParts_MonsterSelect_.EndMonsterSelect());

		// The party is read again from the server data so that the rebuilt list marks the current
		// members.
		Param.UserUnit[] partyUseUnit = GetServer_UserUnitMng.GetPartyNumUnits(changeTargetParty_.party_num);

		// The same three cases as when the list was opened: all-at-once, a filled slot, or an
		// empty slot.
		if(isAllAtOneSelected_)
		{
			yield return StartCoroutine(menuParts_MonsterSelect_.StartMonsterSelect(MenuParts_MonsterSelect.eMonsterSelectMode.AllAtOne, 0, true, null, partyUseUnit, MenuParts_MonsterSortPanel.eSortType.Attack, MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll, MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));
		}

		else if (changeTargetUnit_ != null)
		{
			yield return StartCoroutine(menuParts_MonsterSelect_.StartMonsterSelect(MenuParts_MonsterSelect.eMonsterSelectMode.Change, changeTargetUnit_.id, true, null, partyUseUnit, MenuParts_MonsterSortPanel.eSortType.Attack, MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll, MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));

			MenuParts_IconUnit targetIcon = menuParts_MonsterSelect_.GetIconFromUserUnit (changeTargetUnit_);
			if (targetIcon != null) {
				targetIcon.SetIconSpriteColor (Color.gray);
			}
		}
		else
		{
			yield return StartCoroutine(menuParts_MonsterSelect_.StartMonsterSelect(MenuParts_MonsterSelect.eMonsterSelectMode.Change, 0, true, null, partyUseUnit, MenuParts_MonsterSortPanel.eSortType.Attack, MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll, MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));
		}

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40020));
	}

	/// <summary>
	/// Only plays a sound; picking a target changes no state here.
	/// </summary>
	void OnSelect_TargetUnit(Param.UserUnit unit)
	{
		Sound.Instance.playSe (eSe.c_se3);
	}


	void OnHoldCB_UnitDetail_TeamEdit(Param.UserUnit unit)
	{
		StartCoroutine(UnitDetailTeamEdit_Routine(unit));
	}

	/// <summary>
	/// Each detail routine hides the panel that was showing, waits for the detail panel to finish,
	/// then shows the panel again behind the mask.
	/// </summary>
	IEnumerator UnitDetailTeamEdit_Routine(Param.UserUnit unit)
	{
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		menuParts_TeamEdit_.gameObject.SetActive(false);

		yield return StartCoroutine(menuParts_MonsterDetail_.MonsterDetailRoutine(unit, false));

		menuParts_TeamEdit_.gameObject.SetActive(true);

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}


	void OnHoldCB_UnitDetail_MonsterSelect(Param.UserUnit unit)
	{
		StartCoroutine(UnitDetailMonsterSelect_Routine(unit));
	}
	
	IEnumerator UnitDetailMonsterSelect_Routine(Param.UserUnit unit)
	{
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		menuParts_MonsterSelect_.gameObject.SetActive(false);
		
		yield return StartCoroutine(menuParts_MonsterDetail_.MonsterDetailRoutine(unit, false));
		
		menuParts_MonsterSelect_.gameObject.SetActive(true);

		// After the detail view closes, the icon's lock mark is matched to is_lock, where 1 means
		// locked, and its New badge is cleared.
		MenuParts_IconUnit icon = menuParts_MonsterSelect_.GetIconFromUserUnit (unit);
		if (unit.is_lock == 1) {
			if (icon != null) {
				icon.SetIcon_Lock (true);
			}
		} else {
			if (icon != null) {
				icon.SetIcon_Lock (false);
			}
		}

		if (icon != null) {
			icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New, false);
		}
		
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}
	
	
	void OnHoldCB_UnitDetail_EditConfirm(Param.UserUnit unit)
	{
		// A hold with no unit is ignored, so no fade or detail view starts.
		if(unit == null) {
			return;
		}

		StartCoroutine(UnitDetail_EditConfirm_Routine(unit));
	}

	IEnumerator UnitDetail_EditConfirm_Routine(Param.UserUnit unit)
	{
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		menuParts_MonsterChange_.gameObject.SetActive(false);

		yield return StartCoroutine(menuParts_MonsterDetail_.MonsterDetailRoutine(unit, false));

		menuParts_MonsterChange_.gameObject.SetActive(true);

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}
}
