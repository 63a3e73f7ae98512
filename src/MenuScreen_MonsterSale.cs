/*
 * Runs a screen where the player picks up to ten owned units and sells them. InitializeMenu looks
 * up the selection list, the sort panel, the detail panel and a shared two-button popup by prefab
 * path, wires their callbacks to this class, and then starts execute, which opens the selection.
 * Pressing OK checks the rarity of the chosen units and shows either a warning popup or the sale
 * confirmation. Confirming sends the sale, refreshes the unit list and rebuilds the selection.
 * Holding an icon fades into the detail panel, and its back button fades out again and copies any
 * lock change into the list. isSelectMaxChangeIconColor_ is shared by the handlers so that icons
 * grayed at the cap are turned white again once.
 */
using UnityEngine;
using System.Collections;

public class MenuScreen_MonsterSale : MenuScreenBase
{
	
	/// <summary>
	/// Indices into useMenuParts_. Each constant must match the position of its prefab path in that
	/// array, or the wrong part type would be requested.
	/// </summary>
	private const int USE_PARTS_MENU_BG				= 0;
	private const int USE_PARTS_MONSTER_SELECT		= 1;
	private const int USE_PARTS_MONSTER_SORT		= 2;
	private const int USE_PARTS_MONSTER_DETAIL		= 3;
	private const int USE_PARTS_COMMON_WINDOW		= 4;
	
	/// <summary>
	/// Cap on units sold at once. It is passed to StartMonsterSelect and resetMonsterSelect and
	/// compared with the selection length to decide when grayed icons go back to white.
	/// </summary>
	private const int SELECT_UNIT_MAX = 10;
	
	private MenuParts_MainUI menuParts_MainUi_;
	private MenuParts_MonsterSelectSale menuParts_MonsterSelect_;
	private MenuParts_MonsterSortPanel menuParts_MonsterSort_;
	private MenuParts_MonsterDetail menuParts_MonsterDetail_;
	private MenuParts_CommonWindow menuParts_CommonWindow_;
	
	/// <summary>
	/// Set when OnSelectMax_MonsterSelectUnitMax_SaleUnit grays every icon, and cleared when the
	/// colors are restored. Because of this flag the white recolor happens once for each time the
	/// cap is reached, not on every tap.
	/// </summary>
	private bool isSelectMaxChangeIconColor_;
	
	
	/// <summary>
	/// Prefab paths passed to GetMenuPartsComponent. Their order is fixed by the USE_PARTS_*
	/// constants above.
	/// </summary>
	private string[] useMenuParts_ = {	"Prefabs/GUI/Menu/Panel_MenuBg"
										, "Prefabs/GUI/Menu/Panel_monster_parts_list_camera_scroll"
										, "Prefabs/GUI/Menu/Panel_Sort"
										, "Prefabs/GUI/Menu/Panel_monster_detail"
										, "Prefabs/GUI/Battle/Panel_common_window"};


	public MenuScreen_MonsterSale()
	{}
	
	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
	    // Base initialization is awaited before any part is looked up through menuManager.
	    yield return StartCoroutine(base.InitializeMenu(menuManager, args));

        menuParts_MainUi_ = menuManager.getMainUI().GetComponent<MenuParts_MainUI>();
        menuParts_MonsterSelect_ = menuManager.GetMenuPartsComponent <MenuParts_MonsterSelectSale>(useMenuParts_[USE_PARTS_MONSTER_SELECT]);
        menuParts_MonsterSort_ = menuManager.GetMenuPartsComponent<MenuParts_MonsterSortPanel>(useMenuParts_[USE_PARTS_MONSTER_SORT]);
	    menuParts_MonsterDetail_ = menuManager.GetMenuPartsComponent<MenuParts_MonsterDetail>(useMenuParts_[USE_PARTS_MONSTER_DETAIL]);
		menuParts_CommonWindow_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindow>(useMenuParts_[USE_PARTS_COMMON_WINDOW]);
		
		// These three part initializations are started but not awaited, so they run alongside the
		// rest of setup. The selection list receives the unit and party lists held by
		// GetServer_UserUnitMng.
		StartCoroutine(menuParts_MonsterSelect_.InitializeParts(args, GetServer_UserUnitMng.GetUserUnit(), GetServer_UserUnitMng.GetUserUnitParty()));
		StartCoroutine(menuParts_MonsterSort_.InitializeParts(args));
		StartCoroutine(menuParts_CommonWindow_.InitializeParts(args));
        menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(3500);
        // The sub-window back button goes to OnButton_SubWindowBack, which first closes an open
        // sort panel and otherwise leaves the screen.
        menuParts_MainUi_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButton_SubWindowBack));
        menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		
		// Reaching the cap grays all icons, and each tap re-evaluates OK and Reset. A long hold
		// opens the detail panel, and the sort, OK, Reset and sort-apply buttons each start their
		// own handler below.
		menuParts_MonsterSelect_.SetSelectMaxCB_ChoiceUnits(new MenuParts_MonsterSelect.SelectMaxCB(OnSelectMax_MonsterSelectUnitMax_SaleUnit));
		menuParts_MonsterSelect_.SetSelectUnitCB_ChoiceUnit(new MenuParts_MonsterSelect.SelectUnitCB(OnButtonCB_ChoiceUnit));
		menuParts_MonsterSelect_.SetButtonCB_UnitHolding(new MenuParts_MonsterSelect.ButtonCB_UnitHoliding(OnButton_UnitHoliding));
		menuParts_MonsterSelect_.OnButtonCB_SortButton(new MenuParts_MonsterSelect.ButtonCB(OnButton_MonsterSelectSortButton));
		menuParts_MonsterSelect_.SetButtonCB_OKButton(new MenuParts_MonsterSelect.ButtonCB(OnButton_OkButton));
		menuParts_MonsterSelect_.SetButtonCB_ResetButton(new MenuParts_MonsterSelect.ButtonCB(OnButton_ResetButton));
		menuParts_MonsterSort_.SetButtonCB_ApplyButton(new MenuParts_MonsterSortPanel.ButtonCB_SortType(OnButton_MonsterSortApplyButton));

        // The detail panel stays hidden until a unit icon is held.
        menuParts_MonsterDetail_.gameObject.SetActive(false);
		isSelectMaxChangeIconColor_ = false;
		
		
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40028));
		// execute is started without being awaited, so this coroutine ends once setup is queued.
		StartCoroutine(execute());
	}

		protected override IEnumerator execute ()
		{
				menuParts_MonsterSelect_.SetIsNoSelectIconGrayOut (true);
				// Selection starts with no preset units, sorted and masked as the sort panel holds;
				// OK and Reset start disabled because nothing is selected yet.
				yield return StartCoroutine (menuParts_MonsterSelect_.StartMonsterSelect (SELECT_UNIT_MAX, 0, false, null, null, MenuParts_MonsterSortPanel.eSortType.Attack, MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll, MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));
				menuParts_MonsterSelect_.SetResetAndOkButtonEnable (false);
				// Base execute runs only after the selection list has finished starting.
				yield return StartCoroutine (base.execute ());

		
				Debug.Log ("MenuScreen MonsterList start.");
		}
	
	public override void FinalizeMenu(bool isFading)
	{
		if( isFading )
		{			
		}
		// The cap and hold callbacks are detached before the selection part is finalized. The
		// other parts are not finalized here.
		menuParts_MonsterSelect_.SetSelectMaxCB_ChoiceUnits(null);
		menuParts_MonsterSelect_.SetButtonCB_UnitHolding(null);
        menuParts_MonsterSelect_.FinalizeParts();
	}
	
	private void OnButtonCB_ChoiceUnit()
    {
        Param.UserUnit mostRecentUnit = menuParts_MonsterSelect_.GetMostRecentUserUnit();
        // Taps on a unit that isUsingUnit reports as in use return early, so neither the buttons
        // nor the colors change.
        if (GetServer_UserUnitMng.isUsingUnit(mostRecentUnit, 0))
        {
            return;
        }

        // A null array from GetSelectedUserUnit means nothing is chosen. OK and Reset are enabled
        // whenever a non-null array comes back.
        if (menuParts_MonsterSelect_.GetSelectedUserUnit() == null)
        {
            menuParts_MonsterSelect_.SetResetAndOkButtonEnable(false);
        }
        else
        {
            menuParts_MonsterSelect_.SetResetAndOkButtonEnable(true);
        }

		Param.UserUnit[] selectUnit = menuParts_MonsterSelect_.GetSelectedUserUnit();
		// Undoes the cap graying once the count falls below the cap. For example, 10 chosen units
		// grayed every icon; deselecting one leaves 9 < 10, so the icons turn white and the flag
		// clears.
		if(selectUnit != null && isSelectMaxChangeIconColor_ == true && selectUnit.Length < SELECT_UNIT_MAX)
		{
			menuParts_MonsterSelect_.SetAllUnitIconChangeColor(Color.white);
			isSelectMaxChangeIconColor_ = false;
		}
	}
	
	private void OnButton_UnitHoliding(Param.UserUnit unit)
    {
		// Runs as a coroutine so the detail display can wait on the screen fades.
		StartCoroutine( DrawUnitDetail(unit) );
	}
	
	private void OnSelectMax_MonsterSelectUnitMax_SaleUnit()
	{
		menuParts_MonsterSelect_.SetAllUnitIconChangeColor(Color.gray);
		isSelectMaxChangeIconColor_ = true;
	}
	
	/// <summary>
	/// Under a full fade it hides the list and sub-window, shows and initializes the detail panel
	/// for the held unit, and fades back in. MonsterDetail_Back reverses these steps.
	/// </summary>
	private IEnumerator DrawUnitDetail(Param.UserUnit detailUnit)
	{
        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        menuParts_MonsterSelect_.gameObject.SetActive(false);
        menuParts_MainUi_.GetSubWindowObject().SetActive(false);

		menuParts_MainUi_.SetScreenInfo( TextMessage.Instance.getMessage(40000) );
		menuParts_MonsterDetail_.gameObject.SetActive(true);
		yield return StartCoroutine(menuParts_MonsterDetail_.InitializeParts(new Hashtable(), detailUnit , false , true));
		// The back callback is set only after InitializeParts has finished.
		menuParts_MonsterDetail_.SetButtonCB_BackButton(new MenuParts_MonsterDetail.ButtonCB(OnButton_MonsterDetail_Back));

        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	private void OnButton_OkButton()
	{
		StartCoroutine( OkButton() );
	}
	
	private IEnumerator OkButton()
	{
		// An empty selection plays a different sound and stops. Otherwise each selected unit is
		// mapped to its master data so its rarity can be checked.
		Param.UserUnit[] selectUnit = menuParts_MonsterSelect_.GetSelectedUserUnit();
		if(selectUnit == null)
		{
			Sound.Instance.playSe(eSe.c_se3);
			yield break;
		}
		Sound.Instance.playSe(eSe.c_se1);
		
		// mUnit[i] is the master record of selectUnit[i].
		Param_m_unit[] mUnit = new Param_m_unit[selectUnit.Length];
		for(int i = 0; i < selectUnit.Length; i++)
		{
			mUnit[i] = MasterData.getUnitData(selectUnit[i].m_unit_id);
		}
		
		bool isRareHit = false;
		// The loop stops at the first unit with rarity 3 or higher. One such unit is enough to
		// send the sale through the warning popup first.
		foreach(Param_m_unit m_unit in mUnit)
		{
			if(m_unit.rarity >= 3)
			{
				isRareHit = true;
				break;
			}
		}
		
		// Both popups share the two-button layout. The callback that answers depends on which
		// SetWindowData_* method ran last.
		menuParts_CommonWindow_.ChangePatten_2Button();
		if(isRareHit)
		{
			SetWindowData_RarityWarning();
    		yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
			
		}
		else
		{
			SetWindowData_SaleConfirm();
    		yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
			
			
		}
	}
	
	
	private void OnButton_CommonWindowRarityWarning_Button(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
		StartCoroutine(CommonWindowRarityWarning_Button(buttonType));
	}
	
	
	private IEnumerator CommonWindowRarityWarning_Button(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		// Yes closes the warning and reopens the same popup as the sale confirmation, so a sale
		// that includes a rare unit needs two confirmations. No only closes the popup.
		switch(buttonType)
		{
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes:
			Sound.Instance.playSe(eSe.c_se1);
			yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
			
			SetWindowData_SaleConfirm();
    		yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
			
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_No:
			Sound.Instance.playSe(eSe.c_se2);
			yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
			
			break;
		}
	}
	private void OnButton_CommonWindow_SaleConfirm(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine(CommonWindow_SaleConfirm(buttonType));
	}
	
	
	private IEnumerator CommonWindow_SaleConfirm(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		switch(buttonType)
		{
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes:
			Sound.Instance.playSe(eSe.b_se31);
			
			// The selection is read again at this point, so the sale uses whatever is chosen when
			// Yes is pressed.
			Param.UserUnit[] selectUnit = menuParts_MonsterSelect_.GetSelectedUserUnit();
			if(selectUnit != null)
			{
				// Input is blocked and the loading icon is shown while NetworkUtility.SaleUnit
				// runs. Both are restored before the error check, so the error window can take
				// input.
				Input.enable = false;
				menuManager_.EnableLoadingIcon(true);
				
				yield return StartCoroutine(NetworkUtility.SaleUnit(selectUnit));
				
				menuManager_.EnableLoadingIcon(false);
				Input.enable = true;
				// A negative WWWManager error shows the error window, closes the popup and stops
				// without refreshing the list.
				if(WWWManager.Instance.getError() < 0)
				{
					yield return CommErrorWindow.Instance.errorCheck(WWWManager.Instance.getError());
					yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
					yield break;
				}
				
	    		//TopStatusの更新だけやっとく
	    		menuManager_.getMainUI().GetComponent<MenuParts_MainUITopStatus>().SetUserParameter(GetServer_UserDataMng.GetUserData());
				
	    		// After a successful sale, the selection list receives the updated unit and party
	    		// lists so that sold units drop out.
	    		menuParts_MonsterSelect_.SetUnitAndParty(GetServer_UserUnitMng.GetUserUnit(), GetServer_UserUnitMng.GetUserUnitParty());
	        }
			// After a sale, or when nothing was selected, the popup closes. The selection is then
			// rebuilt from the current unit list with Attack sort and all masks, and the sort
			// callback is registered again on the rebuilt list.
			yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
			
			yield return StartCoroutine(menuParts_MonsterSelect_.resetMonsterSelect(SELECT_UNIT_MAX, 0, false, GetServer_UserUnitMng.GetUserUnit(), null, MenuParts_MonsterSortPanel.eSortType.Attack, MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll, MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));
			menuParts_MonsterSelect_.OnButtonCB_SortButton(new MenuParts_MonsterSelect.ButtonCB(OnButton_MonsterSelectSortButton));
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_No:
			Sound.Instance.playSe(eSe.c_se2);
			yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
			
			break;
		}
	}
	
	private void OnButton_ResetButton()
    {
		Param.UserUnit[] selectUnit = menuParts_MonsterSelect_.GetSelectedUserUnit();
		// With nothing selected it plays the error sound and leaves the state as it is. Otherwise
		// clearing the flag means a later tap will not turn the icons white again.
		if( selectUnit == null )
		{
			Sound.Instance.playSe(eSe.c_se3);
			return;
		}
		Sound.Instance.playSe(eSe.c_se2);
		
		isSelectMaxChangeIconColor_ = false;
	}
	

	
	private void OnButton_MonsterDetail_Back()
    {
		StartCoroutine( MonsterDetail_Back() );
	}

	//--モンスター詳細ポチした時のぼたん
	
	private IEnumerator MonsterDetail_Back()
	{
		// Reverses DrawUnitDetail under a full fade. If the lock changed in the detail panel, the
		// icon's lock mark is updated. If that unit was selected, it is deselected and the count
		// and sale info are refreshed, then the cap color and OK/Reset state are checked the same
		// way the tap handler does.
		yield return StartCoroutine( menuManager_.RequestFadeOut( FadeMng.eType.AllMask ) );
		
		
		menuParts_MainUi_.SetScreenInfo( TextMessage.Instance.getMessage(40029) );
		
		if(menuParts_MonsterDetail_.isLockChange_ == true)
		{
			Param.UserUnit detailUnit = menuParts_MonsterDetail_.unit_;
			MenuParts_IconUnit icon = menuParts_MonsterSelect_.GetIconFromUserUnit(detailUnit);
			if(icon != null)
			{
				// is_lock equal to 1 shows the lock mark, and any other value clears it.
				icon.SetIcon_Lock(detailUnit.is_lock==1?true:false);
				if(menuParts_MonsterSelect_.IsUnitSelected(detailUnit) == true)
				{
					menuParts_MonsterSelect_.SwitchUnitSelect(icon, false);
					menuParts_MonsterSelect_.SetSelectUnit(detailUnit, false);
					menuParts_MonsterSelect_.ChangeSelectUnitNumber();
					menuParts_MonsterSelect_.SetSaleInfoNumUpdate();
					
			
					Param.UserUnit[] selectUnit = menuParts_MonsterSelect_.GetSelectedUserUnit();
					if(selectUnit != null && isSelectMaxChangeIconColor_ == true && selectUnit.Length < SELECT_UNIT_MAX)
					{
						menuParts_MonsterSelect_.SetAllUnitIconChangeColor(Color.white);
						isSelectMaxChangeIconColor_ = false;
					}
					
                    if (selectUnit == null)
                    {
                        menuParts_MonsterSelect_.SetResetAndOkButtonEnable(false);
                    }
                    else
                    {
                        menuParts_MonsterSelect_.SetResetAndOkButtonEnable(true);
                    }
				}
				
				// A unit left unlocked gets its white sprite color back when the selection is null
				// or under the list's own maximum, for example 3 of 10 chosen.
				if(detailUnit.is_lock == 0)
				{
					Param.UserUnit[] selectedUnits = menuParts_MonsterSelect_.GetSelectedUserUnit();
					if(selectedUnits==null || (selectedUnits != null && selectedUnits.Length < menuParts_MonsterSelect_.GetSelectUnitMaxNum()))
					{
						icon.SetIconSpriteColor(new Color(1.0f, 1.0f, 1.0f));
					}
				}
			}
		}
		
		// The "new" mark is cleared on the viewed unit whether or not its lock changed.
		MenuParts_IconUnit selectIcon = menuParts_MonsterSelect_.GetIconFromUserUnit(menuParts_MonsterDetail_.unit_);
		if( selectIcon != null && selectIcon.GetIconState() == MenuParts_IconUnit.eIconUnit_State.State_New )
		{
			selectIcon.SetStateIcon( MenuParts_IconUnit.eIconUnit_State.State_New, false );
		}
		
		
		// UpdateUnitLock is awaited before the list is shown again and the detail panel is
		// finalized and hidden.
		yield return StartCoroutine( menuParts_MonsterDetail_.UpdateUnitLock() );
		
		menuParts_MonsterSelect_.gameObject.SetActive(true);
        menuParts_MainUi_.GetSubWindowObject().SetActive(true);
        menuParts_MonsterDetail_.FinalizeParts();
		menuParts_MonsterDetail_.gameObject.SetActive(false);
		
		yield return StartCoroutine( menuManager_.RequestFadeIn( FadeMng.eType.AllMask ) );
	}
	
	
	private void OnButton_SubWindowBack()
	{
		StartCoroutine( OnButton_SubWindowBackRoutine() );
	}
	
	
	private IEnumerator OnButton_SubWindowBackRoutine()
	{
		// When the sort panel is open, back only closes it. Otherwise the screen transitions to
		// MonsterListSelect with a full fade.
		if( menuParts_MonsterSort_.isActiveAndEnabled )
		{
			//--ソートパネルでてる?
			yield return StartCoroutine(menuParts_MonsterSort_.DisapperMonsterSortPanel());
            yield break;
		}
		
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.MonsterListSelect, null, FadeMng.eType.AllMask, false);
    }
	
	
    private void OnButton_MonsterSelectSortButton()
    {
        StartCoroutine(MonsterSelectSortButton());
    }


    private IEnumerator MonsterSelectSortButton()
    {
		Sound.Instance.playSe(eSe.c_se1);
		// The screen info text is changed while the sort panel is open. MonsterSortApplyButton
		// sets it again after the panel closes.
		menuParts_MainUi_.SetScreenInfo( TextMessage.Instance.getMessage(40000) );
		yield return StartCoroutine(menuParts_MonsterSort_.AppearMonsterSortPanel());
	}
	
	private void OnButton_MonsterSortApplyButton()
	{
		StartCoroutine(MonsterSortApplyButton());
	}
	
	private IEnumerator MonsterSortApplyButton()
	{
		Sound.Instance.playSe(eSe.c_se1);
		
		// OK and Reset are disabled before the panel closes and the list is rebuilt with the same
		// arguments used after a sale.
		menuParts_MonsterSelect_.SetResetAndOkButtonEnable(false);
		
		yield return StartCoroutine(menuParts_MonsterSort_.DisapperMonsterSortPanel());
	
		yield return StartCoroutine(menuParts_MonsterSelect_.resetMonsterSelect(SELECT_UNIT_MAX, 0, false, GetServer_UserUnitMng.GetUserUnit(), null, MenuParts_MonsterSortPanel.eSortType.Attack, MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll, MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));

		
		menuParts_MainUi_.SetScreenInfo( TextMessage.Instance.getMessage(40022) );
	}
	
	private void SetWindowData_RarityWarning()
	{
		// Button texts and main text for the rarity warning come from the message table. The
		// answers go to OnButton_CommonWindowRarityWarning_Button.
		menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes,TextMessage.Instance.getMessage(3507));
		menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No,TextMessage.Instance.getMessage(3508));
		
		menuParts_CommonWindow_.SetWindowMainText( TextMessage.Instance.getMessage(3506), string.Empty);
		menuParts_CommonWindow_.SetButtonCB(new MenuParts_CommonWindow.ButtonCB(OnButton_CommonWindowRarityWarning_Button));
	}
	
	private void SetWindowData_SaleConfirm()
	{
		menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes,TextMessage.Instance.getMessage(3510));
		menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No,TextMessage.Instance.getMessage(3511));
		
		string text = TextMessage.Instance.getMessage(3509);
		// castCtrlCode with index 1 puts the list's current sale total into the confirmation text.
		// The answers go to OnButton_CommonWindow_SaleConfirm.
		menuParts_CommonWindow_.SetWindowMainText( TextMessage.Instance.castCtrlCode(text, 1, menuParts_MonsterSelect_.GetSaleTotalBell().ToString()), string.Empty);
		menuParts_CommonWindow_.SetButtonCB(new MenuParts_CommonWindow.ButtonCB(OnButton_CommonWindow_SaleConfirm));
	}
	

}
