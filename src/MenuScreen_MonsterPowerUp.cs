/*
 * Runs the monster power-up screen as a chain of coroutines over shared menu parts: base-unit
 * list, confirm view, material list, common popup, power-up scene, sort panel and detail view. The
 * flow is base selection, then the confirm view, then material selection, then back to confirm,
 * then warning checks, the server request and the scene, and finally a result view. Every switch
 * between views follows one pattern: fade out, end the old part, set the MainUI texts and the
 * back-button callback, start the new part, fade in. The state shared across these handlers is
 * baseUnit_, materialUnit_, the beforeUnit_ snapshot, the warning bits and the Yes/No answer.
 * Tutorial mode adds local units and bells and simulates the power-up result without a server
 * call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public class MenuScreen_MonsterPowerUp : MenuScreenBase
{
	/// <summary>
	/// Index into useMenuParts_. Each constant selects the prefab path whose component
	/// InitializeMenu fetches, so the order of that array must match these values.
	/// </summary>
	private const int USE_PARTS_MENU_BG = 0;
	private const int USE_PARTS_MONSTER_SELECT = 1;
	private const int USE_PARTS_POWERUP_CONFIRM = 2;
	private const int USE_PARTS_MONSTER_SELECT_POWERUP = 3;
	private const int USE_PARTS_COMMON_WINDOW = 4;
	private const int USE_PARTS_POWERUP_SCENE = 5;
	private const int USE_PARTS_MONSTER_SORT = 6;
	private const int USE_PARTS_MONSTER_DETAIL = 7;

	private const float LEVEL_UP_GAUGE_PROGRESS_TIME = 1f;

    /// <summary>
    /// Outcome of the last power-up. It comes from GetPowerUpSuccess after UpdateUserUnit, or is
    /// forced to true in tutorial mode, and is passed to both the scene and the result view.
    /// </summary>
    private bool isPowerUpSuccess_;

    /// <summary>
    /// Prefab paths passed to GetMenuPartsComponent. A path's position in this array is its
    /// USE_PARTS_ value.
    /// </summary>
    private string[] useMenuParts_ = {
       
		"Prefabs/GUI/Menu/Panel_MenuBg",
		"Prefabs/GUI/Menu/Panel_monster_list_camera_scroll",
		"Prefabs/GUI/Menu/Panel_Combine_Base",
		"Prefabs/GUI/Menu/Panel_monster_parts_list_camera_scroll",
		"Prefabs/GUI/Battle/Panel_common_window",
		"Prefabs/GUI/Menu/Panel_CombineScene",
		"Prefabs/GUI/Menu/Panel_Sort",
		"Prefabs/GUI/Menu/Panel_monster_detail"
    };

    private MenuParts_MainUI menuParts_MainUi_;
    private MenuParts_MenuBG menuParts_MenuBG_;
    private MenuParts_MonsterSelect menuParts_MonsterSelect_;
    private MenuParts_MonsterPowerUpConfirm menuParts_PowerConfirm_;
    private MenuParts_MonsterSelectPowerUp menuParts_MonsterSelectPowerup_;
    private MenuParts_CommonWindow menuParts_CommonWindow_;
    private MenuParts_MonsterPowerUpScene menuParts_PowerUpScene_;
    private MenuParts_MonsterSortPanel menuParts_MonsterSort_;
	private MenuParts_MonsterDetail menuParts_MonsterDetail_;

	/// <summary>
	/// The unit being powered up. It is set from the base list, replaced by the refreshed server
	/// entry after a real power-up, changed in place during the tutorial simulation, and reassigned
	/// in OnEndTutorialRoutine.
	/// </summary>
	private Param.UserUnit baseUnit_;
	/// <summary>
	/// Materials for the next power-up; null means none are chosen.
	/// MonsterPowerUpConfirm_SelectMaterial passes it back into the material list. It is assigned
	/// in MonsterSelectPowerUp_SelectOk and cleared on finalize and on the back and result paths
	/// that reopen the confirm view.
	/// </summary>
	private Param.UserUnit[] materialUnit_;
	private Param.UserUnit holdingUnit_;

	/// <summary>
	/// Copy of the base unit's gauges, level and ids, taken before the request. The result view can
	/// then compare old and new values after baseUnit_ has been replaced or changed.
	/// </summary>
	private Param.UserUnit beforeUnit_;

	/// <summary>
	/// Base level before the request. MonsterPowerUpCompComplete compares it with the new level to
	/// tell whether this power-up is the one that reached the level cap.
	/// </summary>
	private float beforeUnitLevelUseLvMax_;

	/// <summary>
	/// The same Hashtable is handed to the base class and to every part. The "MainUI" entry is
	/// added after the parts are fetched but before their InitializeParts calls, so each part
	/// receives it.
	/// </summary>
	private Hashtable args_;

	/// <summary>
	/// Each warning is its own bit, so CalcPowerUpStartWarning can OR several together.
	/// MonsterPowerUpConfirm_StartPowerUp tests them in its own fixed order, not by value. Example:
	/// a rarity-3 material plus CannotOverUp gives 0x08 | 0x20 = 0x28, and both confirm windows are
	/// shown in turn. MAX, 0xff, covers all eight bits.
	/// </summary>
	enum ePowerUpStartWarningPriority : int
	{
		CannotBonusUpAndOverUp = 0x00000001,
		CannotBonusUpAvailableOverUp = 0x00000002,
		BellShortage = 0x00000004,
		MaterialUnitIncludedHighRarity = 0x00000008,
		MaterialUnitIncludedLvUpUnit = 0x00000010,
		CannotOverUp = 0x00000020,
		LimitBreakNotOverUpButAvailableBonusUp = 0x00000040,
		LimitBreakNotOverUpAndBonusUp = 0x00000080,
		NoneWarning = 0x00000000,
		MAX = 0x000000ff
	};

	/// <summary>
	/// Rebuilt from NoneWarning on each CalcPowerUpStartWarning call and read right afterwards by
	/// the start-power-up routine.
	/// </summary>
	ePowerUpStartWarningPriority warningPriority_ = ePowerUpStartWarningPriority.NoneWarning;

	/// <summary>
	/// Answer to the last Yes/No warning window. CommonWindow sets it, and
	/// MonsterPowerUpConfirm_StartPowerUp reads it once the window has closed. It is reset to false
	/// at the start of each attempt.
	/// </summary>
	bool isWarningConfirm_ = false;

    /// <summary>
    /// The base initialization is waited on before any part is fetched through menuManager_. The
    /// remaining steps fetch parts, start their setup, add the tutorial data and wire callbacks.
    /// Each later screen change comes from one of the callbacks wired here.
    /// </summary>
    public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
    {
		args_ = args;

        yield return StartCoroutine(base.InitializeMenu(menuManager, args));

        menuParts_MainUi_ = menuManager.getMainUI().GetComponent<MenuParts_MainUI>();
        menuParts_MenuBG_ = menuManager_.GetMenuPartsComponent<MenuParts_MenuBG>(useMenuParts_[USE_PARTS_MENU_BG]);
        menuParts_MonsterSelect_ = menuManager_.GetMenuPartsComponent<MenuParts_MonsterSelect>(useMenuParts_[USE_PARTS_MONSTER_SELECT]);
        menuParts_PowerConfirm_ = menuManager_.GetMenuPartsComponent<MenuParts_MonsterPowerUpConfirm>(useMenuParts_[USE_PARTS_POWERUP_CONFIRM]);
        menuParts_MonsterSelectPowerup_ = menuManager_.GetMenuPartsComponent<MenuParts_MonsterSelectPowerUp>(useMenuParts_[USE_PARTS_MONSTER_SELECT_POWERUP]);
        menuParts_CommonWindow_ = menuManager_.GetMenuPartsComponent<MenuParts_CommonWindow>(useMenuParts_[USE_PARTS_COMMON_WINDOW]);
        menuParts_PowerUpScene_ = menuManager_.GetMenuPartsComponent<MenuParts_MonsterPowerUpScene>(useMenuParts_[USE_PARTS_POWERUP_SCENE]);
        menuParts_MonsterSort_ = menuManager_.GetMenuPartsComponent<MenuParts_MonsterSortPanel>(useMenuParts_[USE_PARTS_MONSTER_SORT]);
		menuParts_MonsterDetail_ = menuManager_.GetMenuPartsComponent<MenuParts_MonsterDetail>(useMenuParts_[USE_PARTS_MONSTER_DETAIL]);

		//MainUIの中にあるSubTitleWindowにパーツインスタンスへの参照を持たせる
		args_.Add("MainUI", menuParts_MainUi_);

        // The InitializeParts coroutines are started without yield, so they run side by side. The
        // callbacks below are wired without waiting for them to finish.
        StartCoroutine(menuParts_MenuBG_.InitializeParts(args));
		StartCoroutine(menuParts_MonsterSelect_.InitializeParts(args, GetServer_UserUnitMng.GetUserUnit(), GetServer_UserUnitMng.GetUserUnitParty()));
        StartCoroutine(menuParts_PowerConfirm_.InitializeParts(args));
		StartCoroutine(menuParts_MonsterSelectPowerup_.InitializeParts(args, GetServer_UserUnitMng.GetUserUnit(), GetServer_UserUnitMng.GetUserUnitParty()));
        StartCoroutine(menuParts_CommonWindow_.InitializeParts(args));
        StartCoroutine(menuParts_PowerUpScene_.InitializeParts(args));
		StartCoroutine(menuParts_MonsterSort_.InitializeParts(args));

		// While tutorial 10 is unplayed, the static sort and mask settings of the sort panel are
		// forced. Two local units are also built from setting ids: index 0 is the base and index 1
		// is the material.
		if(!GetServer_UserDataMng.CheckTutorialPlayed(10))
		{
			MenuParts_MonsterSortPanel.enumSortType_ = MenuParts_MonsterSortPanel.eSortType.Element;
			MenuParts_MonsterSortPanel.enumMaskSize_ = MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll;
			MenuParts_MonsterSortPanel.enumMaskElement_ = MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll;

			Param.UserUnit[] tutorialUnit = new Param.UserUnit[2];

			int[] tutorialUnitId = {
				SettingData.getInt("tutorial_unit_powerup_base_m_unit_id"),
				SettingData.getInt("tutorial_unit_powerup_material_m_unit_id")
			};

			for(int i = 0; i < tutorialUnit.Length; i++)
			{
				tutorialUnit[i] = new Param.UserUnit();
				tutorialUnit[i].m_unit_id = tutorialUnitId[i];
				// For i = 0 and 1 this gives ids -2 and -3. OnEndTutorialRoutine later deletes the
				// base entry by id.
				tutorialUnit[i].id = -(i + 2);
				tutorialUnit[i].level = 1;
			}

			GetServer_UserUnitMng.AddUserUnit(tutorialUnit);

			// チュートリアル用に掛かる強化費ベルを足しておく
			GetServer_UserDataMng.GetUserData().bell_now += GetServer_UserUnitMng.CalcPowerUpUnitBelCost(tutorialUnit[0], 1);
			menuManager_.getMainUI().GetComponent<MenuParts_MainUITopStatus>().SetUserParameterWithoutStamina(GetServer_UserDataMng.GetUserData());

			// The select part was initialized with the unit list read before AddUserUnit ran, so
			// it is given the updated list here.
			menuParts_MonsterSelect_.SetUnitAndParty(GetServer_UserUnitMng.GetUserUnit(), GetServer_UserUnitMng.GetUserUnitParty());
		}

		//MonsterDetailパーツは初めから不要なので非表示
		menuParts_MonsterDetail_.gameObject.SetActive(false);

		// The screen starts in base selection. Here the back button goes to
		// SubWindowBack_PowerUp_Base, which leaves for the monster list.
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(3334);
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_PowerUp_Base);
        menuParts_MainUi_.GetSubWindowObject().SetActive(true);

        // Runs MonsterSelectUnitMax_BaseUnit when the base list reports its selection limit. That
        // routine treats the first selected unit as the base.
        menuParts_MonsterSelect_.SetSelectMaxCB_ChoiceUnits(OnSelectMax_MonsterSelectUnitMax_BaseUnit);
		menuParts_MonsterSelect_.OnButtonCB_SortButton(OnButton_MonsterSelectSortButton);

		menuParts_MonsterSelect_.SetButtonCB_UnitHolding(OnHoldCB_UnitDetail_BaseUnitSelect);

        menuParts_PowerConfirm_.SetButtonCB_MaterialSelect(OnButton_MonsterPowerUpConfirm_StartPowerUp);
		menuParts_PowerConfirm_.SetButtonCB_StartPowerUp(OnButton_MonsterPowerUpConfirm_SelectMaterial);
		menuParts_PowerConfirm_.SetButtonCB_OkButton(OnButton_MonsterPowerUpCompComplete);

		menuParts_PowerConfirm_.SetButtonCB_UnitBaseChoice(OnButton_MonsterPowerUpConfirm_ChoicebaseUnit);
		menuParts_PowerConfirm_.SetButtonCB_UnitMaterialChoice(OnButton_MonsterPowerUpConfirm_SelectMaterial);
		menuParts_PowerConfirm_.SetCB_UnitHold(OnHoldCB_UnitDetail_PowerUpConfirm);

		menuParts_MonsterSelectPowerup_.SetButtonCB_MaterialUnitSelect(OnButton_MonsterSelectPowerUp_SelectOk);
		menuParts_MonsterSelectPowerup_.SetButtonCB_ResetButton(OnButton_MatUnitSelect_ResetButton);
		menuParts_MonsterSelectPowerup_.SetSelectUnitCB_ChoiceUnitTarget(OnSelectTargetUnit_MatUnitChoice);
		menuParts_MonsterSelectPowerup_.SetButtonCB_UnitHolding(OnHoldCB_UnitDetail_MatUnitSelect);
		menuParts_MonsterSelectPowerup_.SetSelectUnitCB_ChoiceUnit(OnSelectUnitCB_materialUnit);

        menuParts_PowerUpScene_.SetButtonCB_SkipButton(OnButtonCB_SkipPowerUpScene);

        menuParts_MonsterSort_.SetButtonCB_ApplyButton(OnButton_MonsterSortApplyButton);

		menuParts_MonsterSelect_.SetIsSpecialUnitIconGrayOut(true);

        menuParts_MenuBG_.SetTransitionThrough(true);

		// execute runs as its own coroutine, and InitializeMenu does not wait for it.
		StartCoroutine(execute());
    }

    protected override IEnumerator execute()
    {
		// If a tutorial is already running, it is advanced and OnEndTutorial is registered for its
		// end. Otherwise tutorial 4 is started if it is unplayed and master data has an entry for
		// it.
		if(Tutorial.Instance.isActive())
		{
			Tutorial.Instance.advanceTutorial();
			Tutorial.Instance.SetTutorialOnDisable(OnEndTutorial);
		}
		else if(!GetServer_UserDataMng.CheckTutorialPlayed(4))
		{
			Param_m_tutorial m_tuto = MasterData.getTutorialData(4);
			if(m_tuto != null)
			{
				Tutorial.Instance.execute(m_tuto.tutorial_id);
			}
		}

		if(args_.ContainsKey("ResumeMonsterSelect"))
		{
		}
		else
		{
			//スクリーン切り替え時はMenuBGを非表示にしておく
			menuParts_MenuBG_.gameObject.SetActive(false);

			// Without a "ResumeMonsterSelect" key in args, the base list is opened with MenuBG
			// hidden, using the same arguments that the back path and the sort-apply path use
			// later.
			menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40022));
			yield return StartCoroutine(menuParts_MonsterSelect_.StartMonsterSelect(
				1, 
				0, // unique
				true, // forAction
				null, // displayUnits
				null,
				MenuParts_MonsterSortPanel.eSortType.Attack,
				MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll,
				MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll
			));

			if(!GetServer_UserDataMng.CheckTutorialPlayed(10))
			{
				// During tutorial 10 the sort label is overwritten after the list opens, to fit
				// the Element sort forced in InitializeMenu.
				menuParts_MonsterSelect_.GetSortOrderNameLabel().text = TextMessage.Instance.getMessage(3258);
			}
		}

        yield return StartCoroutine(base.execute());

        Debug.Log("MenuScreen MonsterPowerUp start.");
    }

	void OnEndTutorial(int tutorialid)
	{
		// The routine is started on Tutorial.Instance rather than on this screen, so it runs for
		// as long as that object's coroutines run.
		Tutorial.Instance.StartCoroutine(OnEndTutorialRoutine(tutorialid));
	}

	IEnumerator OnEndTutorialRoutine(int tutorialid)
	{
		//tutorialIdからflagを引く
		Param_m_tutorial mTutorial = MasterData.getTutorialDataFromTutorialId(tutorialid);
		
		if(mTutorial != null)
		{
			//チュートリアルフラグを更新する
			Input.enable = false;

			// Input stays blocked while the tutorial step is posted and while the unit list is
			// reloaded from the server, which happens second.
			yield return Tutorial.Instance.StartCoroutine(NetworkUtility.PostTutorialStep(mTutorial.bit_flag, false));

			yield return Tutorial.Instance.StartCoroutine(GetServer_UserUnitMng.GetServer_UserUnits(false));

			Input.enable = true;
		}

		// チュートリアル用にモンスターを削除する
		Param.DelUUnitIds[] delUnit = new Param.DelUUnitIds[1];

		delUnit[0] = new Param.DelUUnitIds();
		// Deletes the unit currently held as base from the local unit list, after the server
		// reload above.
		delUnit[0].id = baseUnit_.id;

		GetServer_UserUnitMng.DeleteUserUnit(delUnit);

		Param.UserUnit[] units = GetServer_UserUnitMng.GetUserUnit();

		// Picks a new base: the first unit whose create_reason_type is 200, or units[0] if no unit
		// has that value.
		baseUnit_ = units[0];

		foreach(Param.UserUnit unit in units)
		{
			if(unit.create_reason_type == 200)
			{
				baseUnit_ = unit;
				break;
			}
		}

		// Same check as in execute: tutorial 4 follows once this tutorial has ended.
		if(!GetServer_UserDataMng.CheckTutorialPlayed(4))
		{
			Param_m_tutorial m_tuto = MasterData.getTutorialData(4);
			if(m_tuto != null)
			{
				Tutorial.Instance.execute(m_tuto.tutorial_id);
			}
		}
	}

    public override void FinalizeMenu(bool isFading)
    {
		// Materials are dropped, and the base-list callbacks are set to null before the parts are
		// finalized, so those parts keep no handler pointing into this screen.
		materialUnit_ = null;

        if (isFading)
        {
            menuParts_MenuBG_.SetTransitionThrough(false);
        }

        //finalizeで選択物解除
        menuParts_MonsterSelect_.SetSelectMaxCB_ChoiceUnits(null);
        //その他のメンバのfinalize
		menuParts_MonsterSelect_.SetButtonCB_UnitHolding(null);
        menuParts_MonsterSelect_.FinalizeParts();
        menuParts_MonsterSelectPowerup_.FinalizeParts();
        menuParts_PowerConfirm_.FinalizeParts();
    }

    private void OnButton_SubWindowBack_PowerUp_Base()
    {
        StartCoroutine(SubWindowBack_PowerUp_Base());
    }

    private IEnumerator SubWindowBack_PowerUp_Base()
    {
		// The back button closes the sort panel if it is open. Only when it is closed does back
		// leave for MonsterListSelect.
		if(menuParts_MonsterSort_.isActiveAndEnabled)
		{
			yield return StartCoroutine(menuParts_MonsterSort_.DisapperMonsterSortPanel());
		}
		else
		{
			menuManager_.MenuRequestTransition(MenuManager.eMenuType.MonsterListSelect, null, FadeMng.eType.AllMask);
		}
    }

    private void OnSelectMax_MonsterSelectUnitMax_BaseUnit()
    {
        StartCoroutine(MonsterSelectUnitMax_BaseUnit());
    }

    /// <summary>
    /// Has three outcomes. A special unit (unit_kind &gt; 0) is rejected with a one-button message
    /// and the selection is reset. A unit already at max level gets a Yes/No prompt. Any other unit
    /// goes straight to the confirm view.
    /// </summary>
    private IEnumerator MonsterSelectUnitMax_BaseUnit()
    {
        Param.UserUnit[] units_ = menuParts_MonsterSelect_.GetSelectedUserUnit();

        Debug.Log("選択したユニットのID");

        for (int index = 0; index < units_.Length; index++)
        {
            Debug.Log(units_[index].id);
        }

        baseUnit_ = units_[0];

        Param_m_unit m_unit = MasterData.getUnitData(baseUnit_.m_unit_id);
        Param_m_unit_rarity m_rarity = MasterData.getUnitRarityData(m_unit.rarity);

        // The level cap is computed from both the master unit and its rarity entry.
        int unitLvMax = GetServer_UserUnitMng.GetUnitMaxLv(m_unit, m_rarity);

        //特殊モンスター判定
        if (m_unit.unit_kind > 0)
        {
            menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(3323), string.Empty);
            menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
            menuParts_CommonWindow_.SetButtonCB(OnButtonCB_CommonWindowClose);
            menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(3324));

            //強化対象を選択前の状態へ戻す
            menuParts_MonsterSelect_.ResetSelectedUnit();

            yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
            yield break;
        }
        else
        {
            //max判定（specialは除く）
            if (baseUnit_.level == unitLvMax)
            {
                menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(3335), string.Empty);
                menuParts_CommonWindow_.ChangePatten_2Button();
                menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindow_BaseUnitSelect);
                menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage(3336));
                menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage(3337));
                yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
                yield break;
            }
            else
            {
                yield return StartCoroutine(StartPowerUpComfirm());
                yield break;
            }
        }
    }

	/// <summary>
	/// Yes continues to the confirm view as a normal pick would, and No closes the window and
	/// clears the base selection. Any other button type is ignored.
	/// </summary>
	private void OnButton_CommonWindow_BaseUnitSelect(MenuParts_CommonWindow.eCommonWindowButtonType type)
	{
		switch (type)
		{
			case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes:
				StartCoroutine(CommonWindow_BaseUnitSelect_Yes(type));
				break;

			case MenuParts_CommonWindow.eCommonWindowButtonType.Button_No:
				StartCoroutine(CommonWindow_BaseUnitSelect_No(type));
				break;
		}
	}

	private IEnumerator CommonWindow_BaseUnitSelect_Yes(MenuParts_CommonWindow.eCommonWindowButtonType type)
	{
		Sound.Instance.playSe(eSe.c_se1);
		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		yield return StartCoroutine(StartPowerUpComfirm());
	}

	private IEnumerator CommonWindow_BaseUnitSelect_No(MenuParts_CommonWindow.eCommonWindowButtonType type)
	{
		Sound.Instance.playSe(eSe.c_se2);
		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));

		//強化対象を選択前の状態へ戻す
		menuParts_MonsterSelect_.ResetSelectedUnit();
	}

    private IEnumerator StartPowerUpComfirm()
    {
		// Moves from the base list to the confirm view under a full fade. Back then goes to
		// MonsterChangeConfirm_Back, and the confirm view opens with no materials.
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40023));
        menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(3338);
        menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_MonsterPowerUpConfirm_Back);

		//先にmainUIのSetScreenInfoで文言を合わせておく
		yield return StartCoroutine(menuParts_MonsterSelect_.EndMonsterSelect());

		Tutorial.Instance.advanceTutorial();

		// MenuBG was hidden while the base list was shown and is shown again for the confirm view.
		menuParts_MenuBG_.gameObject.SetActive(true);

		yield return StartCoroutine(menuParts_PowerConfirm_.StartMonsterPowerUpConfirm(baseUnit_, null, true, null, false));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
    }

	private void OnButton_MonsterPowerUpConfirm_Back()
	{
		StartCoroutine(MonsterChangeConfirm_Back());
	}

	/// <summary>
	/// Returns from confirm to the base list. An open popup is closed first. The sort callbacks are
	/// rebound to the base-list versions, because material selection swaps them out. The list is
	/// also reloaded so it shows the current units.
	/// </summary>
	private IEnumerator MonsterChangeConfirm_Back()
	{
		if(menuParts_CommonWindow_.isWindowPopUp_)
		{
			yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		}

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		yield return StartCoroutine(menuParts_PowerConfirm_.EndMonsterPowerUpConfirm());

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40022));
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(3334);
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_PowerUp_Base);

		//MonsterSelect再初期化
		menuParts_MonsterSelect_.SetUnitAndParty(GetServer_UserUnitMng.GetUserUnit(), GetServer_UserUnitMng.GetUserUnitParty());
		menuParts_MonsterSort_.SetButtonCB_ApplyButton(OnButton_MonsterSortApplyButton);
		menuParts_MonsterSelect_.OnButtonCB_SortButton(OnButton_MonsterSelectSortButton);

		// Chosen materials belong to the old base, so they are discarded when returning to base
		// selection.
		materialUnit_ = null;	// 素材消去

		menuParts_MenuBG_.gameObject.SetActive(false);
		yield return StartCoroutine(menuParts_MonsterSelect_.StartMonsterSelect(
			1,
			0, // unique
			true, // forAction
			null, // displayUnits
			null,
			MenuParts_MonsterSortPanel.eSortType.Attack,
			MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll,
			MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll
		));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	private void OnButton_MonsterPowerUpConfirm_ChoicebaseUnit()
	{
		Sound.Instance.playSe(eSe.c_se1);
		OnButton_MonsterPowerUpConfirm_Back();
	}

	private void OnButton_MonsterPowerUpConfirm_SelectMaterial()
	{
		StartCoroutine(MonsterPowerUpConfirm_SelectMaterial());
	}

	/// <summary>
	/// Opens the material list. The sort callbacks switch to the material versions;
	/// MonsterChangeConfirm_Back rebinds the base-list versions. The list receives 5, the base id,
	/// the base unit and the current materials.
	/// </summary>
	private IEnumerator MonsterPowerUpConfirm_SelectMaterial()
	{
		Sound.Instance.playSe(eSe.c_se1);

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		yield return StartCoroutine(menuParts_PowerConfirm_.EndMonsterPowerUpConfirm());

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40024));
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(3339);
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_MonsterSelectPowerUp_Back);

		//先にmainUIのSetScreenInfoで文言を合わせておく
		menuParts_MonsterSort_.SetButtonCB_ApplyButton(OnButton_MatMonsterSortApplyButton);
		menuParts_MonsterSelectPowerup_.OnButtonCB_SortButton(OnButton_MatMonsterSelectSortButton);

		menuParts_MenuBG_.gameObject.SetActive(false);

		Tutorial.Instance.advanceTutorial();
		menuParts_MonsterSelectPowerup_.SetIsNoSelectIconGrayOut(true);

		yield return StartCoroutine(menuParts_MonsterSelectPowerup_.StartMonsterSelectPowerUp(
			5, 
			baseUnit_.id, 
			false, 
			baseUnit_, 
			materialUnit_
		));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));

	}
	
	// CalcPowerUpStartWarning
	// 目的：強化実行前に起こる可能性のある警告を計算します、warningPriority_ に以下の組み合わせでストアします
	// また、強化ボタンを押した際に表示される強化可否ウィンドウは１つしか表示されないため、
	// 少なくとも一つの警告が残る場合、ローカル変数にセットし管理しています
	
	// お財布が足りない場合：warningPriority_ |= ePowerUpStartWarningPriority.BellShortage;
	// ボーナス値がオーバーできてしまう場合：warningPriority_ |= ePowerUpStartWarningPriority.CannotBonusUpAvailableOverUp;
	// ボーナス値がオーバーの場合：warningPriority_ |= ePowerUpStartWarningPriority.CannotBonusUpAndOverUp;
	// レアリティが高い素材が選択されている場合：warningPriority_ |= ePowerUpStartWarningPriority.MaterialUnitIncludedHighRarity;
	// レベルアップユニットが選択されている場合：warningPriority_ |= ePowerUpStartWarningPriority.MaterialUnitIncludedLvUpUnit;
	// 突破できないのに突破材料が選択されている場合：warningPriority_ |= ePowerUpStartWarningPriority.CannotOverUp;
	// 突破できるのにリミットブレイクできていないが、ボーナス値は上がる場合：warningPriority_ |= ePowerUpStartWarningPriority.LimitBreakNotOverUpButAvailableBonusUp;
	// 突破できるのにリミットブレイクできず、ボーナス値も上がらない場合：warningPriority_ |= ePowerUpStartWarningPriority.LimitBreakNotOverUpAndBonusUp;
	
	private void CalcPowerUpStartWarning()
	{
		// Gathers facts about the materials first and then turns them into warning bits. The
		// caller returns early on null or empty materials, so materialUnit_.Length in the cost
		// call below is the real material count.
		bool isExistRarity3OrOverRarity = false;
		bool isExistBreakthrough = false;
		bool isExistLevelUpUnit = false;
		bool isExistAddAttackUnit = false;
		bool isLimitBreakExist = false;
		
		int baseAddAttack = GetServer_UserUnitMng.GetUnitAddAttack(baseUnit_.m_unit_id); // 突破した際未だ取得していない上昇値
		int defaultCost = GetServer_UserUnitMng.CalcPowerUpUnitBelCost(baseUnit_, materialUnit_.Length); // 計算したコスト
		int UnitLvMax = GetServer_UserUnitMng.GetUnitMaxLv(baseUnit_.m_unit_id); // 基準ユニットのレベルMax
		int unitMaxAddAttack = GetServer_UserUnitMng.GetUnitMaxAddAttack(baseUnit_.m_unit_id);
		int limitUp = 0;
		int addAttack = 0;
		
		Param_m_unit mBase = MasterData.getUnitData(baseUnit_.m_unit_id);
		
		// Cleared on each call, so bits from an earlier material set do not linger.
		warningPriority_= ePowerUpStartWarningPriority.NoneWarning;
		
		// 基本情報
		
		if(materialUnit_ != null)
		{
			// Sorts each material by its master unit_kind. Kinds other than these three set no
			// flag.
			foreach(Param.UserUnit unit in materialUnit_)
			{
				switch((CommonDefine.Unit_Type)MasterData.getUnitData(unit.m_unit_id).unit_kind)
				{
				case CommonDefine.Unit_Type.Unit_Type_Levelup:
					isExistLevelUpUnit = true;
					break;
					
				case CommonDefine.Unit_Type.Unit_Type_Powerup:
					isExistAddAttackUnit = true;
					break;
					
				case CommonDefine.Unit_Type.Unit_Type_Limit_Break:
					isLimitBreakExist = true;
					break;
				}
			}
			
			// The list starts with the base's m_unit_id and EvoUnitGenealogy then adds to it. A
			// material whose m_unit_id is in the list counts as breakthrough material, so a
			// material of the same master unit as the base is always included.
			List<int> unitList = new List<int>();
			
			unitList.Add(baseUnit_.m_unit_id);
			
			GetServer_UserUnitMng.EvoUnitGenealogy(unitList, baseUnit_.m_unit_id);
			
			if(unitList.Count > 0)
			{
				foreach(Param.UserUnit unit in materialUnit_)
				{
					if(unitList.Contains(unit.m_unit_id))
					{
						
						isExistBreakthrough = true;
						break;
					}
				}
			}
			
			// Stops at the first material of rarity 3 or higher. For rarities 1, 2, 3 the flag is
			// set on the third.
			for(int i = 0; i < materialUnit_.Length; i++)
			{
				Param_m_unit m_unit = MasterData.getUnitData(materialUnit_[i].m_unit_id);
				if(m_unit.rarity >= 3)
				{
					isExistRarity3OrOverRarity = true;
					break;
				}
			}
			
			// limitUp is summed over all materials first, and each call receives the running
			// total. addAttack is computed afterwards using the final limitUp and its own running
			// total, so these two loops must stay in this order.
			foreach(Param.UserUnit unit in materialUnit_)
			{
				limitUp += GetServer_UserUnitMng.CalcPowerUpMaterialUnitLimitUp(baseUnit_, unit, limitUp);
			}
			
			foreach(Param.UserUnit unit in materialUnit_)
			{
				addAttack += GetServer_UserUnitMng.CalcPowerUpMaterialUnitBonusAttack(baseUnit_, unit, limitUp, addAttack);
			}
		}
		
		Debug.Log("モンスターの上限突破値:" + (baseUnit_.gauge_over + baseAddAttack));
		Debug.Log("モンスターのボーナス値:" + baseUnit_.gauge_bonus);

		// Needs a power-up material. Example: baseAddAttack 10, unitMaxAddAttack 50, gauge_bonus
		// 60 gives 60 <= 60, so the bit is set. With gauge_bonus 59 it is not set.
		if(isExistAddAttackUnit && baseAddAttack + unitMaxAddAttack <= baseUnit_.gauge_bonus)
		{
			warningPriority_ |= ePowerUpStartWarningPriority.CannotBonusUpAndOverUp;
		}
		
		// Example: gauge_over 20, baseAddAttack 10, unitMaxAddAttack 50, limitUp 0, gauge_bonus
		// 30. Here 20 < 60 and 20 + 10 + 0 == 30, so the bit is set. The sum must equal
		// gauge_bonus exactly.
		if(
			baseUnit_.gauge_over < baseAddAttack + unitMaxAddAttack && isExistAddAttackUnit &&
			baseUnit_.gauge_over + baseAddAttack + limitUp == baseUnit_.gauge_bonus
		)
		{
			warningPriority_ |= ePowerUpStartWarningPriority.CannotBonusUpAvailableOverUp;
		}
		
		// Example: bell_now 500 and defaultCost 800 set BellShortage. The caller checks this bit
		// before all the others, and it ends the attempt.
		if(GetServer_UserDataMng.GetUserData().bell_now < defaultCost) // ベル全数が強化費未満
		{
			warningPriority_ |= ePowerUpStartWarningPriority.BellShortage;
		}
		
		// With a cap of 30, any base level of 30 or more plus a level-up material sets the bit.
		if(baseUnit_.level >= UnitLvMax && isExistLevelUpUnit)
		{
			warningPriority_ |= ePowerUpStartWarningPriority.MaterialUnitIncludedLvUpUnit;
		}
		
		if(isExistRarity3OrOverRarity) // レア3以上を含む
		{
			warningPriority_ |= ePowerUpStartWarningPriority.MaterialUnitIncludedHighRarity;
		}
		
		// Set only when the base has rarity 3 or more, a breakthrough material was found, and the
		// materials add nothing to the cap (limitUp 0).
		if(limitUp == 0 && isExistBreakthrough && mBase.rarity > 2) // 上限突破出来ないユニットを選択している
		{
			warningPriority_ |= ePowerUpStartWarningPriority.CannotOverUp;
		}
		
		// Both limit-break bits need a limit-break material and limitUp 0; addAttack decides
		// between them. A positive value gives the confirmable warning, and zero gives the
		// blocking one.
		if(isLimitBreakExist && limitUp == 0 && addAttack > 0) // 突破できる材料を選択しているのに突破できない場合
		{
			warningPriority_ |= ePowerUpStartWarningPriority.LimitBreakNotOverUpButAvailableBonusUp;
		}
		if(isLimitBreakExist && limitUp == 0 && addAttack == 0) // 突破できる材料を選択しているのに突破できない場合
		{
			warningPriority_ |= ePowerUpStartWarningPriority.LimitBreakNotOverUpAndBonusUp;
		}
	}
	
	private void OnButton_MonsterPowerUpConfirm_StartPowerUp()
	{
		StartCoroutine(MonsterPowerUpConfirm_StartPowerUp());
	}

	private IEnumerator MonsterPowerUpConfirm_StartPowerUp()
	{
		// With no materials, the routine only plays an error sound. Otherwise a bell shortage,
		// then four one-button warnings, each end the attempt. Three Yes/No warnings follow, and
		// each must be answered Yes. Only then does the power-up run.
		if(materialUnit_ == null || materialUnit_.Length == 0)
		{
			Sound.Instance.playSe(eSe.c_se3);
			yield break;
		}

		CalcPowerUpStartWarning();
		
		// Reset before any prompt, so a Yes from an earlier attempt cannot carry over.
		isWarningConfirm_ = false;
		if((warningPriority_ & ePowerUpStartWarningPriority.BellShortage) == ePowerUpStartWarningPriority.BellShortage)
		{
			Sound.Instance.playSe(eSe.c_se3);
			
			menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
			menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(3322));
			menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(3321), string.Empty);
			menuParts_CommonWindow_.SetButtonCB(OnButtonCB_CommonWindowClose);
			yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
			yield break;
		}
		else
		{
			Sound.Instance.playSe(eSe.c_se1);
			
			// The one-button warnings are checked first, in this order, and only the first one
			// found is shown.
			if((warningPriority_ & ePowerUpStartWarningPriority.LimitBreakNotOverUpAndBonusUp) == ePowerUpStartWarningPriority.LimitBreakNotOverUpAndBonusUp)
			{
				menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
				menuParts_CommonWindow_.SetButtonCB(OnButtonCB_CommonWindowClose);
				
				menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(3346), string.Empty);
				menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(3328));
				yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
				yield break;
			}
			
			if((warningPriority_ & ePowerUpStartWarningPriority.CannotBonusUpAndOverUp) == ePowerUpStartWarningPriority.CannotBonusUpAndOverUp)
			{
				menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
				menuParts_CommonWindow_.SetButtonCB(OnButtonCB_CommonWindowClose);
				
				menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(3327), string.Empty);
				menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(3328));
				yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
				yield break;
			}
			
			if((warningPriority_ & ePowerUpStartWarningPriority.CannotBonusUpAvailableOverUp) == ePowerUpStartWarningPriority.CannotBonusUpAvailableOverUp)
			{
				menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
				menuParts_CommonWindow_.SetButtonCB(OnButtonCB_CommonWindowClose);
				
				menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(3325), string.Empty);
				menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(3326));
				yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
				yield break;
			}
			
			if((warningPriority_ & ePowerUpStartWarningPriority.MaterialUnitIncludedLvUpUnit) == ePowerUpStartWarningPriority.MaterialUnitIncludedLvUpUnit)
			{
				menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
				menuParts_CommonWindow_.SetButtonCB(OnButtonCB_CommonWindowClose);
				
				menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(3332), string.Empty);
				menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(3333));
				
				yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
				yield break;
			}
			
			// For each Yes/No warning, the routine polls isWindowPopUp_ until CommonWindow closes
			// the window, and isWarningConfirm_ then holds the answer. Because this loop waits,
			// the next warning does not reconfigure the same popup while it is still open.
			if((warningPriority_ & ePowerUpStartWarningPriority.MaterialUnitIncludedHighRarity) == ePowerUpStartWarningPriority.MaterialUnitIncludedHighRarity)
			{
				menuParts_CommonWindow_.ChangePatten_2Button();
				menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindow);
				
				menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(3340), string.Empty);
				menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage(3342));
				menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage(3341));
				yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
				
				while(menuParts_CommonWindow_.isWindowPopUp_)
				{
					yield return null;
				}
				
				if(!isWarningConfirm_)
				{
					yield break;
				}
			}

			if((warningPriority_ & ePowerUpStartWarningPriority.LimitBreakNotOverUpButAvailableBonusUp) == ePowerUpStartWarningPriority.LimitBreakNotOverUpButAvailableBonusUp)
			{
				menuParts_CommonWindow_.ChangePatten_2Button();
				menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindow);
				
				menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(3347), string.Empty);
				menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage(3331));
				menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage(3330));
				yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());

				while(menuParts_CommonWindow_.isWindowPopUp_)
				{
					yield return null;
				}
				
				if(!isWarningConfirm_)
				{
					yield break;
				}
			}

			if((warningPriority_ & ePowerUpStartWarningPriority.CannotOverUp) == ePowerUpStartWarningPriority.CannotOverUp)
			{
				menuParts_CommonWindow_.ChangePatten_2Button();
				menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindow);
				
				menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(3329), string.Empty);
				menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage(3331));
				menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage(3330));
				yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());

				while(menuParts_CommonWindow_.isWindowPopUp_)
				{
					yield return null;
				}
				
				if(!isWarningConfirm_)
				{
					yield break;
				}
			}
			
			
			// PowerUpStart is started and not waited on, so this routine ends at this point.
			menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
			StartCoroutine(PowerUpStart());
		}
	}

	private IEnumerator PowerUpStart()
	{
		// Copies the fields into a new object, because baseUnit_ is changed in place (tutorial) or
		// replaced (server path) further down.
		beforeUnit_ = new Param.UserUnit();

		beforeUnit_.gauge_bonus = baseUnit_.gauge_bonus;
		beforeUnit_.gauge_lvup = baseUnit_.gauge_lvup;
		beforeUnit_.level = baseUnit_.level;
		beforeUnit_.gauge_over = baseUnit_.gauge_over;
		beforeUnit_.m_unit_id = baseUnit_.m_unit_id;
		beforeUnit_.id = baseUnit_.id;

		beforeUnitLevelUseLvMax_ = baseUnit_.level;

		// 素材なしでも強化ベルをちょっと引かせたいので、ここも advance が必要
		Tutorial.Instance.advanceTutorial();

		// チュートリアルならサーバーレスポンスを待たない
		if(!Tutorial.Instance.isActive())
		{
			// Normal path: input is blocked and a loading icon is shown while the base and
			// materials are sent to the server.
			Input.enable = false;

			menuManager_.EnableLoadingIcon(true);
			yield return StartCoroutine(NetworkUtility.UpdateUserUnit(baseUnit_, materialUnit_));
			menuManager_.EnableLoadingIcon(false);

			Input.enable = true;

			// A negative error code ends the routine before baseUnit_, the unit list or the scene
			// are touched.
			if(WWWManager.Instance.getError() < 0)
			{
				//エラー画面が表示される
				yield break;
			}

			isPowerUpSuccess_ = GetServer_UserUnitMng.GetPowerUpSuccess();

			menuManager_.getMainUI().GetComponent<MenuParts_MainUITopStatus>().SetUserParameter(GetServer_UserDataMng.GetUserData());
		}
		else
		{
			isPowerUpSuccess_ = true;

			// チュートリアル用にデータを改竄
			GetServer_UserDataMng.GetUserData().bell_now -= GetServer_UserUnitMng.CalcPowerUpUnitBelCost(baseUnit_, 1);
			menuManager_.getMainUI().GetComponent<MenuParts_MainUITopStatus>().SetUserParameter(GetServer_UserDataMng.GetUserData());
		}

		Sound.Instance.stopBgm(true, 0.5f);

		//結果を新しいステータスへ反映
		if(!Tutorial.Instance.isActive())
		{
			// The server reply refreshed the unit list, so the base is found again by id. If no
			// entry matches, baseUnit_ keeps its old object.
			Param.UserUnit[] units = GetServer_UserUnitMng.GetUserUnit();
			for (int count = 0; count < units.Length; count++)
			{
				if (units[count].id == beforeUnit_.id)
				{
					baseUnit_ = units[count];
					break;
				}
			}
		}
		else
		{
			// Tutorial path: the result is simulated locally. The level-up count is computed from
			// the base as it was before the change; after that the exp, the gauge and then the
			// level are updated. Example: lvUpNum 2 and a one-level attack of 5 add 10 to
			// gauge_lvup.
			int getExp = 0; // 取得経験値
			int lvUpNum = 0; // 基礎ユニットがレベルアップする回数

			// 素材ユニットの経験値を合算（チュートリアル用）
			foreach (Param.UserUnit unit in materialUnit_)
			{
				getExp += GetServer_UserUnitMng.CalcPowerUpMaterialUnitExp(baseUnit_, unit, true);
			}

			// 合算した経験値でレベルが上がるか
			lvUpNum = GetServer_UserUnitMng.CalcPowerUpLevelNumFromExp(baseUnit_, getExp);

			// 基礎ユニット＋素材ユニットの経験値を合算した値から、レベルアップによって減少する経験値を引く
			baseUnit_.exp = GetServer_UserUnitMng.CalcPowerUpGetExpHaveUnit(baseUnit_, getExp);

			// レベルアップによって得るlvgaugeを加算
			baseUnit_.gauge_lvup += GetServer_UserUnitMng.CalcPowerUpUnitOneLevelAttack(baseUnit_) * lvUpNum;

			// レベルを加算
			baseUnit_.level += lvUpNum;

			// 素材ユニットをローカルで削除（チュートリアル用）
			Param.DelUUnitIds[] delUnits = new Param.DelUUnitIds[materialUnit_.Length];

			// The consumed materials are removed from the local unit list by their ids.
			for(int i = 0; i < delUnits.Length; ++i)
			{
				delUnits[i] = new Param.DelUUnitIds();
				delUnits[i].id = materialUnit_[i].id;
			}

			GetServer_UserUnitMng.DeleteUserUnit(delUnits);
		}

        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        yield return StartCoroutine(menuParts_PowerConfirm_.EndMonsterPowerUpConfirm());

		// Tip 190 is added to closeTips_ at most once, so the list holds no duplicate.
		if(!LocalSaveData.Instance.closeTips_.Contains(190))
		{
			LocalSaveData.Instance.closeTips_.Add(190);
		}
		
        // The sub window and the main UI stay hidden during the scene; SkipPowerUpScene re-enables
        // the UI.
        menuParts_MainUi_.GetSubWindowObject().SetActive(false);
        menuParts_MainUi_.SetEnableUI(false);

        // By now baseUnit_ holds the state after the power-up, and materialUnit_ is still set, so
        // the scene gets both.
        yield return StartCoroutine(menuParts_PowerUpScene_.StartPowerUpScene(baseUnit_, materialUnit_, isPowerUpSuccess_ ));

		Sound.Instance.playSe(eSe.h_jg1);

        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));

    }

    private void OnButtonCB_SkipPowerUpScene()
    {
        StartCoroutine(SkipPowerUpScene());
    }

    /// <summary>
    /// Ends the scene and restores the UI and the BGM. The fade-in is started without waiting, so
    /// it runs while the confirm view reopens in result mode with beforeUnit_ and the outcome.
    /// </summary>
    private IEnumerator SkipPowerUpScene()
    {
		Sound.Instance.playSe(eSe.c_se1);
		Sound.Instance.stopSe(eSe.h_jg1);

        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        yield return StartCoroutine(menuParts_PowerUpScene_.EndPowerUpScene());

        menuParts_MainUi_.SetEnableUI(true, true);

        Sound.Instance.playBgm(eBgm.m_bgm1, true);

        menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40000));

        StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));

        yield return StartCoroutine(menuParts_PowerConfirm_.StartMonsterPowerUpConfirm(baseUnit_,
            materialUnit_, false, beforeUnit_, isPowerUpSuccess_));
    }

    private void OnButton_CommonWindow(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        StartCoroutine(CommonWindow(buttonType));
    }

    /// <summary>
    /// The answer is stored before the window begins closing, so the polling loop in
    /// MonsterPowerUpConfirm_StartPowerUp already sees it once isWindowPopUp_ goes false. Other
    /// button types leave both the answer and the window as they are.
    /// </summary>
    private IEnumerator CommonWindow(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        switch (buttonType)
        {
            case MenuParts_CommonWindow.eCommonWindowButtonType.Button_No:
				Sound.Instance.playSe(eSe.c_se2);
                isWarningConfirm_ = false;
                yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
                break;

            case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes:
				Sound.Instance.playSe(eSe.c_se1);
                isWarningConfirm_ = true;
                yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
                break;

            default:
                break;
        }
    }

    private void OnButton_PowerUpComp_Ok()
    {
        StartCoroutine(PowerUpComp_Ok());
    }

    private IEnumerator PowerUpComp_Ok()
    {
		Sound.Instance.playSe(eSe.c_se1);

        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        yield return StartCoroutine(menuParts_PowerConfirm_.EndMonsterPowerUpConfirm());
        menuParts_MainUi_.GetSubTitleWindowObject().SetActive(true);
        menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(3338);
        menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_MonsterPowerUpConfirm_Back);
        menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40023));

		materialUnit_ = null;

        yield return StartCoroutine(menuParts_PowerConfirm_.StartMonsterPowerUpConfirm(baseUnit_, null, true, null, false));
        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
    }

    private void OnButton_MonsterSelectPowerUp_Back()
    {
       StartCoroutine(MonsterSelectPowerUp_Back());
    }

    private IEnumerator MonsterSelectPowerUp_Back()
    {
		// Back from the material list closes the sort panel first, if it is open. Otherwise it
		// returns to the confirm view with the materials cleared.
		if(menuParts_MonsterSort_.isActiveAndEnabled)
		{
			yield return StartCoroutine(menuParts_MonsterSort_.DisapperMonsterSortPanel());
		}
		else
		{

			yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

			yield return StartCoroutine(menuParts_MonsterSelectPowerup_.EndMonsterSelectPowerUp());

			menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40023));
			menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(3338);
			menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_MonsterPowerUpConfirm_Back);

			materialUnit_ = null;
			
			// 子Prefab内のカメラ移動を含むため戻させる
			menuParts_MenuBG_.gameObject.SetActive(true);
			
			yield return StartCoroutine(menuParts_PowerConfirm_.StartMonsterPowerUpConfirm(baseUnit_, materialUnit_, true, null, false));

			yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		}
    }

    private void OnButton_MonsterPowerUpCompComplete()
    {
       StartCoroutine(MonsterPowerUpCompComplete());
    }

    /// <summary>
    /// OK on the result view clears the materials and reopens an empty confirm view. If this
    /// power-up took the base to its level cap, an evolve prompt or a notice popup follows.
    /// </summary>
    private IEnumerator MonsterPowerUpCompComplete()
    {
		Sound.Instance.playSe(eSe.c_se1);

        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		materialUnit_ = null;

		yield return StartCoroutine(menuParts_MonsterSelectPowerup_.EndMonsterSelectPowerUp());
		menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40023));
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(3338);
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_MonsterPowerUpConfirm_Back);

		yield return StartCoroutine(menuParts_PowerConfirm_.StartMonsterPowerUpConfirm(baseUnit_, null, true, null, false));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
		int UnitMaxLv = GetServer_UserUnitMng.GetUnitMaxLv(baseUnit_.m_unit_id); // 基準ユニットのレベルMax
		
		// Example with a cap of 30: level 28 before and 30 now shows a popup, while 30 before and
		// 30 now shows none.
		if(UnitMaxLv == baseUnit_.level && beforeUnitLevelUseLvMax_ != baseUnit_.level) // ユニットが現在のレベルの最大値で、強化前のレベルと違う
		{
			// Previous-evolution entries come from master data. The flag stays true when the array
			// is null or when no entry passes getIsReleaseUnit.
			Param_m_unit[] mEvoUnits = MasterData.getUnitPrevEvoFromId(baseUnit_.m_unit_id);
			bool isNotAllRelease_ = true;
			
			if(mEvoUnits != null)
			{
				foreach(Param_m_unit mUnit in mEvoUnits)
				{
					if(MasterData.getIsReleaseUnit(mUnit.id))
					{
						isNotAllRelease_ = false;
						break;
					}
				}
			}
			
			// The two conditions are exact opposites, so one popup is always shown here. It is
			// OK-only when no released entry exists, and Yes/No when at least one exists.
			if(isNotAllRelease_ || mEvoUnits == null || mEvoUnits.Length == 0)
			{
				menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
				menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(3320));
				menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(3319), string.Empty);
				menuParts_CommonWindow_.SetButtonCB(OnButton_UnitLevelMaxPopupButton_OK);
				yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
			}
			else if(!isNotAllRelease_ && mEvoUnits != null && mEvoUnits.Length > 0)
			{
				menuParts_CommonWindow_.ChangePatten_2Button();
				menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage(3344));
				menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage(3345));
				menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(3343), string.Empty);
				menuParts_CommonWindow_.SetButtonCB(OnButton_UnitLevelMaxValidEvo);
				yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
			}
		}
	}

	private void OnButton_UnitLevelMaxPopupButton_OK(MenuParts_CommonWindow.eCommonWindowButtonType eType)
	{
		StartCoroutine(OnButton_UnitLevelMaxPopupButton_OK());
	}

	/// <summary>
	/// After OK, the screen takes the same path as the confirm back button, returning to the base
	/// list.
	/// </summary>
	private IEnumerator OnButton_UnitLevelMaxPopupButton_OK()
	{
		Sound.Instance.playSe(eSe.c_se1);
		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		OnButton_MonsterPowerUpConfirm_Back();
	}

	private void OnButton_UnitLevelMaxValidEvo(MenuParts_CommonWindow.eCommonWindowButtonType eType)
	{
		StartCoroutine(UnitLevelMaxValidEvo(eType));
	}

	private IEnumerator UnitLevelMaxValidEvo(MenuParts_CommonWindow.eCommonWindowButtonType eType)
	{		
		// Yes leaves for the MonsterEvo screen. Any other button returns to the base list.
		if(eType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
		{
			Sound.Instance.playSe(eSe.c_se1);
			yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
			menuManager_.MenuRequestTransition(MenuManager.eMenuType.MonsterEvo, null, FadeMng.eType.AllMask);
		}
		else
		{				
			Sound.Instance.playSe(eSe.c_se2);
			yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
			OnButton_MonsterPowerUpConfirm_Back();
		}
	}

	private void OnButton_MonsterSelectPowerUp_SelectOk(Param.UserUnit[] matUnits)
	{
		StartCoroutine(MonsterSelectPowerUp_SelectOk(matUnits));
	}

	/// <summary>
	/// Receives the picked materials from the material list, ends that list, and reopens the
	/// confirm view with those materials. It is the only place that assigns a non-null
	/// materialUnit_.
	/// </summary>
	private IEnumerator MonsterSelectPowerUp_SelectOk(Param.UserUnit[] matUnits)
	{
		Sound.Instance.playSe(eSe.c_se1);

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		yield return StartCoroutine(menuParts_MonsterSelectPowerup_.EndMonsterSelectPowerUp());

		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(3338);
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40023));
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_MonsterPowerUpConfirm_Back);

		materialUnit_ = matUnits;

		Tutorial.Instance.advanceTutorial();

		//子Prefab内のカメラ移動を含むため戻させる
		menuParts_MenuBG_.gameObject.SetActive(true);

		yield return StartCoroutine(menuParts_PowerConfirm_.StartMonsterPowerUpConfirm(baseUnit_, materialUnit_, true, null, false));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	private void OnSelectTargetUnit_MatUnitChoice(Param.UserUnit unit)
	{
		Sound.Instance.playSe(eSe.c_se3);
	}

	private void OnSelectUnitCB_MatUnitChoice()
	{
	}
	
	private void OnButton_MatUnitSelect_ResetButton()
	{
		Sound.Instance.playSe(eSe.c_se2);
	}

	private void OnButton_MonsterSelectSortButton()
	{
		StartCoroutine(MonsterSelectSortButton());
	}

	/// <summary>
	/// Opens the sort panel. What Apply does depends on which apply callback is bound at that
	/// moment: the base version or the material version.
	/// </summary>
	private IEnumerator MonsterSelectSortButton()
	{
		Sound.Instance.playSe(eSe.c_se1);

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40000));

		yield return StartCoroutine(menuParts_MonsterSort_.AppearMonsterSortPanel());
	}

	private void OnButton_MonsterSortApplyButton()
	{
		StartCoroutine(MonsterSortApplyButton());
	}

	/// <summary>
	/// Apply closes the panel and restarts the base list with the same arguments that execute uses.
	/// </summary>
	private IEnumerator MonsterSortApplyButton()
	{
		Sound.Instance.playSe(eSe.c_se1);

		yield return StartCoroutine(menuParts_MonsterSort_.DisapperMonsterSortPanel());
		yield return StartCoroutine(menuParts_MonsterSelect_.EndMonsterSelect());

		yield return StartCoroutine(menuParts_MonsterSelect_.StartMonsterSelect(
			1,
			0, // unique
			true, // forAction
			null, // displayUnits
			null,
			MenuParts_MonsterSortPanel.eSortType.Attack,
			MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll,
			MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll
		));

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40022));
	}

	private void OnButton_MatMonsterSelectSortButton()
	{
		StartCoroutine(MatMonsterSelectSortButton());
	}

	private IEnumerator MatMonsterSelectSortButton()
	{
		Sound.Instance.playSe(eSe.c_se1);
		
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40000));

		yield return StartCoroutine(menuParts_MonsterSort_.AppearMonsterSortPanel());
	}

	private void OnButton_MatMonsterSortApplyButton()
	{
		StartCoroutine(MatMonsterSortApplyButton());
	}

	/// <summary>
	/// The material list is restarted with null, where MonsterPowerUpConfirm_SelectMaterial passes
	/// materialUnit_.
	/// </summary>
	private IEnumerator MatMonsterSortApplyButton()
	{
		Sound.Instance.playSe(eSe.c_se1);

		yield return StartCoroutine(menuParts_MonsterSort_.DisapperMonsterSortPanel());
		yield return StartCoroutine(menuParts_MonsterSelectPowerup_.EndMonsterSelectPowerUp());

		yield return StartCoroutine(menuParts_MonsterSelectPowerup_.StartMonsterSelectPowerUp(
			5,
			baseUnit_.id,
			false,
			baseUnit_,
			null
		));

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40024));
	}

	private void OnSelect_BaseUnitHold(Param.UserUnit unit)
	{
		//基準ユニット情報
		if(!Tutorial.Instance.isActive())
		{
			Hashtable table = new Hashtable();
			
			System.Type type = this.GetType();
			MethodInfo callback = type.GetMethod("OnButton_MonsterDetailBackButton");
			table.Add("user_unit", unit);
			table.Add("back_button_method", callback);
			table.Add("back_button_method_target", this);
			
			menuManager_.MenuRequestTransition(MenuManager.eMenuType.MonsterDetail, table, FadeMng.eType.AllMask);
		}
	}
	
	/// <summary>
	/// Must stay public and keep this exact name, because it is looked up by name through
	/// Type.GetMethod, which by default searches only public methods.
	/// </summary>
	public void OnButton_MonsterDetailBackButton()
	{
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.MonsterPowerUp, null, FadeMng.eType.AllMask);
	}

	/// <summary>
	/// Shared close handler for the one-button popups. The button type is ignored.
	/// </summary>
	private void OnButtonCB_CommonWindowClose(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine(CommonWindowClose());
	}

	private IEnumerator CommonWindowClose()
	{
		Sound.Instance.playSe(eSe.c_se1);
		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
	}

	// CB
	private void OnHoldCB_UnitDetail_BaseUnitSelect(Param.UserUnit unit)
	{
		StartCoroutine(UnitDetail_BaseUnitSelect_Routine(unit));
	}

	/// <summary>
	/// Held base-list unit: does nothing during the tutorial. Otherwise the list is hidden while
	/// the detail view runs. Afterwards the icon's lock mark is set from is_lock == 1 and its New
	/// state is cleared, skipping both when no icon matches.
	/// </summary>
	private IEnumerator UnitDetail_BaseUnitSelect_Routine(Param.UserUnit unit)
	{
		if(Tutorial.Instance.isActive())
		{
			yield break;
		}

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		menuParts_MonsterSelect_.gameObject.SetActive(false);

		yield return StartCoroutine(menuParts_MonsterDetail_.MonsterDetailRoutine(unit, true));

		menuParts_MonsterSelect_.gameObject.SetActive(true);

		// ロック状態、Newステートが最新のものでない可能性がある
		MenuParts_IconUnit icon = menuParts_MonsterSelect_.GetIconFromUserUnit(unit);
		if(unit.is_lock == 1)
		{
			if(icon != null)
			{
				icon.SetIcon_Lock(true);
			}
		}
		else
		{
			if(icon != null)
			{
				icon.SetIcon_Lock(false);
			}
		}
		if(icon != null)
		{
			icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New, false);
		}

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}
	
	private void OnHoldCB_UnitDetail_PowerUpConfirm(Param.UserUnit unit)
	{
		StartCoroutine(UnitDetail_PowerUpConfirm_Routine(unit));
	}
	
	/// <summary>
	/// Same as the base-list hold, but on the confirm view, and with no icon refresh afterwards.
	/// </summary>
	private IEnumerator UnitDetail_PowerUpConfirm_Routine(Param.UserUnit unit)
	{
		if(Tutorial.Instance.isActive())
		{
			yield break;
		}

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		menuParts_PowerConfirm_.gameObject.SetActive(false);
		
		yield return StartCoroutine(menuParts_MonsterDetail_.MonsterDetailRoutine(unit, true));
		
		menuParts_PowerConfirm_.gameObject.SetActive(true);
		
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	private void OnHoldCB_UnitDetail_MatUnitSelect(Param.UserUnit unit)
	{
		StartCoroutine(UnitDetail_MatUnitSelect_Routine(unit));
	}
	
	
	/// <summary>
	/// Same as the base-list hold, applied to the material list and its icons.
	/// </summary>
	private IEnumerator UnitDetail_MatUnitSelect_Routine(Param.UserUnit unit)
	{
		if(Tutorial.Instance.isActive())
		{
			yield break;
		}

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		menuParts_MonsterSelectPowerup_.gameObject.SetActive(false);
		
		yield return StartCoroutine(menuParts_MonsterDetail_.MonsterDetailRoutine(unit, true));
		
		menuParts_MonsterSelectPowerup_.gameObject.SetActive(true);
		
		// ロック状態、Newステートが最新のものでない可能性がある
		MenuParts_IconUnit icon = menuParts_MonsterSelectPowerup_.GetIconFromUserUnit(unit);
		if(unit.is_lock == 1)
		{
			if(icon != null)
			{
				icon.SetIcon_Lock(true);
			}
		}
		else
		{
			if(icon != null)
			{
				icon.SetIcon_Lock(false);
			}
		}
		if(icon != null)
		{
			icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New, false);
		}
		
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	/// <summary>
	/// Runs on each material tap. The tutorial is advanced only when the most recently tapped unit
	/// is neither in use nor locked.
	/// </summary>
	private void OnSelectUnitCB_materialUnit()
	{
		MenuParts_IconUnit icon = menuParts_MonsterSelectPowerup_.GetMostRecentUnitIcon();
		Param.UserUnit unit = menuParts_MonsterSelectPowerup_.GetMostRecentUserUnit();

		if(icon.IsStateUsing() || unit.is_lock == 1)
		{
			//使用化ユニットを選択している
			return;
		}

		Tutorial.Instance.advanceTutorial();
	}
}
