/*
 * Shows the player's monster list as a selectable grid, with a sort panel and a detail view for
 * one unit. InitializeMenu looks up the parts, hands the grid the user's units and party, and
 * registers the callbacks. It then starts execute, which builds the grid. Reaching the selection
 * limit or long-pressing an icon fades out, swaps the grid for the detail part, and later restores
 * the grid and refreshes that icon's lock and New badge. The sub-window back button closes the
 * sort panel if it is open; otherwise it moves to the MonsterListSelect screen.
 */
using UnityEngine;

public class MenuScreen_MonsterList : MenuScreenBase
{
	/// <summary>読みだすパーツのインデックス</summary>
	private const int		USE_PARTS_MENU_BG				= 0;	//!< メニュー背景パーツ.
	private const int		USE_PARTS_MONSTER_SELECT		= 1;	//!< モンスター選択パーツ.
	private const int		USE_PARTS_MONSTER_SORT			= 2;	//!<ソートパネル.
	private const int		USE_PARTS_MONSTER_DETAIL		= 3;	//!<詳細パーツ.


	private MenuParts_MainUI				 menuParts_MainUi_;
	private MenuParts_MonsterSelect			 menuParts_MonsterSelect_;
	private MenuParts_MonsterSortPanel	     menuParts_MonsterSort_;
	private MenuParts_MonsterDetail			 menuParts_MonsterDetail_;

	/// <summary>
	/// Prefab paths are indexed by the USE_PARTS_ constants above, so their order must match;
	/// GetMenuPartsComponent looks each part up by this string.
	/// </summary>
	string[] useMenuParts_ = {
		"Prefabs/GUI/Menu/Panel_MenuBg",
		"Prefabs/GUI/Menu/Panel_monster_list_camera_scroll",
		"Prefabs/GUI/Menu/Panel_Sort",
		"Prefabs/GUI/Menu/Panel_monster_detail"
	};
	public override System.Collections.IEnumerator InitializeMenu(MenuManager menuManager, System.Collections.Hashtable args)
	{
		// Waits for the base initialization to finish before any part is fetched from the menu
		// manager.
		yield return StartCoroutine(base.InitializeMenu (menuManager, args));

		// The main UI comes from getMainUI rather than from the path table.
		menuParts_MainUi_			= menuManager.getMainUI ().GetComponent<MenuParts_MainUI> ();
		menuParts_MonsterSelect_    = menuManager.GetMenuPartsComponent<MenuParts_MonsterSelect>(useMenuParts_[USE_PARTS_MONSTER_SELECT]);
		menuParts_MonsterSort_	    = menuManager.GetMenuPartsComponent<MenuParts_MonsterSortPanel>(useMenuParts_[USE_PARTS_MONSTER_SORT]);
		menuParts_MonsterDetail_    = menuManager.GetMenuPartsComponent<MenuParts_MonsterDetail>(useMenuParts_[USE_PARTS_MONSTER_DETAIL]);
		
		// Not awaited, so the grid and sort panel keep initializing while the rest of this method
		// runs.
		StartCoroutine(menuParts_MonsterSelect_.InitializeParts(args, GetServer_UserUnitMng.GetUserUnit(), GetServer_UserUnitMng.GetUserUnitParty()));
		StartCoroutine(menuParts_MonsterSort_.InitializeParts(args));

		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(3004);
		// The sub-window button routes to OnButton_SubWindowBack, which either closes the sort
		// panel or leaves the screen.
		menuParts_MainUi_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButton_SubWindowBack));
		menuParts_MainUi_.GetSubWindowObject().SetActive(true);

		
		// モンスターの選択数が最大になった.
		menuParts_MonsterSelect_.SetSelectMaxCB_ChoiceUnits(OnSelectMax_MonsterSelectUnitMax_BaseUnit);
		// モンスターのソートボタンをおした.
		menuParts_MonsterSelect_.OnButtonCB_SortButton(OnButton_MonsterSelectSortButton);
		// モンスターのアイコンを押し続けた.
		menuParts_MonsterSelect_.SetButtonCB_UnitHolding(OnHoldCB_ChoiceUnit);
		
		// ソートの適応ボタンを押した.
		menuParts_MonsterSort_.SetButtonCB_ApplyButton(OnButton_MonsterSortApplyButton);
		
		// The detail part stays hidden until a unit is opened, and it is hidden again on return.
		menuParts_MonsterDetail_.gameObject.SetActive(false);

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40029));
		// Started without a yield, so InitializeMenu completes before the grid is built.
		StartCoroutine(execute());
	}

	protected override System.Collections.IEnumerator execute()
	{
		// Builds the grid sorted by Attack, with DrawMaskAll for both element and size.
		// MonsterSortApplyButton repeats these exact arguments, so change both calls together.
		yield return StartCoroutine (menuParts_MonsterSelect_.StartMonsterSelect (1, 0,true, null, null, MenuParts_MonsterSortPanel.eSortType.Attack,
		                                                                          MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll,
		                                                                          MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));

		// The base execute runs only after the grid has been built.
		yield return StartCoroutine(base.execute ());
		Debug.Log ("MenuScreen MonsterList start.");
	}

	public override void FinalizeMenu(bool isFading)
	{
		// Clears the two selection callbacks before finalizing the grid so it no longer calls back
		// into this screen.
		menuParts_MonsterSelect_.SetSelectMaxCB_ChoiceUnits (null);
		menuParts_MonsterSelect_.SetButtonCB_UnitHolding   (null);

		menuParts_MonsterSelect_.FinalizeParts (); // 選択画面のパーツ終了.
	}


	// 選択数が限界数を超えた.
	private void OnSelectMax_MonsterSelectUnitMax_BaseUnit()
	{
		// Callbacks are void, so each handler only starts its coroutine and returns.
		StartCoroutine (MonsterSelectUnitMax_BaseUnit ());
	}
	private System.Collections.IEnumerator MonsterSelectUnitMax_BaseUnit()
	{
		// Fades out first so that parts are swapped behind the full mask.
		yield return StartCoroutine (menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		menuParts_MonsterSelect_.gameObject.SetActive(false);
		menuParts_MainUi_.GetSubWindowObject().SetActive(false);
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
		
		menuParts_MonsterDetail_.gameObject.SetActive(true);
		// Opens the detail view on GetMostRecentUserUnit, the unit whose selection hit the limit,
		// and waits for the detail part to be ready.
		yield return StartCoroutine (menuParts_MonsterDetail_.InitializeParts(new System.Collections.Hashtable(),
		                                                                      menuParts_MonsterSelect_.GetMostRecentUserUnit(),
		                                                                      false,true));


		// The back button is registered only after the detail part has initialized.
		menuParts_MonsterDetail_.SetButtonCB_BackButton(new MenuParts_MonsterDetail.ButtonCB(OnButton_MonsterDetail_Back));
		yield return StartCoroutine (menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}


	// モンスター詳細モードから戻った.
	private void OnButton_MonsterDetail_Back()
	{
		StartCoroutine (MonsterDetail_Back ());
	}
	private System.Collections.IEnumerator MonsterDetail_Back()
	{
		// The unit and its grid icon are read up front; both are used after the fade to refresh
		// that icon.
		Param.UserUnit detailUnit = menuParts_MonsterSelect_.GetMostRecentUserUnit ();
		MenuParts_IconUnit selectIcon = menuParts_MonsterSelect_.GetMostRecentUnitIcon ();

		yield return StartCoroutine (menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40029));
		// The lock icon is rewritten only when the detail view reports a lock change; is_lock
		// equal to 1 shows it locked, and any other value shows it unlocked.
		if (menuParts_MonsterDetail_.isLockChange_) {
			selectIcon.SetIcon_Lock (detailUnit.is_lock==1? true:false);
		}
		// Viewing the unit clears its New badge.
		selectIcon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New,false);

		// タッチUIの更新	
		yield return StartCoroutine (menuParts_MonsterDetail_.UpdateUnitLock() );

		menuParts_MonsterSelect_.gameObject.SetActive (true);
		menuParts_MainUi_.GetSubWindowObject().SetActive(true);

		// ユニット選択をリセットする.
		menuParts_MonsterSelect_.ResetSelectedUnit ();

		// 詳細画面のパーツ終了.
		menuParts_MonsterDetail_.FinalizeParts ();
		menuParts_MonsterDetail_.gameObject.SetActive(false);

		yield return StartCoroutine (menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	// サブウィンドウの戻るボタンを押した.
	private void OnButton_SubWindowBack()
	{
		StartCoroutine (OnButton_SubWindowBackRoutine ());
	}
	private System.Collections.IEnumerator OnButton_SubWindowBackRoutine()
	{
		// While the sort panel is visible, back only closes it; otherwise it moves to the
		// MonsterListSelect screen.
		if (menuParts_MonsterSort_.isActiveAndEnabled) {
			// ソートパネルを閉じる.
			yield return StartCoroutine (menuParts_MonsterSort_.DisapperMonsterSortPanel ());
		} else {
			menuManager_.MenuRequestTransition ( MenuManager.eMenuType.MonsterListSelect , null );
		}
	}

	// ソートボタンを押した.
	private void OnButton_MonsterSelectSortButton()
	{
		StartCoroutine (MonsterSelectSortButton ());
	}
	private System.Collections.IEnumerator MonsterSelectSortButton()
	{
		Sound.Instance.playSe (eSe.c_se1);
		// The screen info uses the same message (40000) as the detail view while the sort panel is
		// open.
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
		yield return StartCoroutine(menuParts_MonsterSort_.AppearMonsterSortPanel());
	}

	// ソートの適応ボタンを押した.
	private void OnButton_MonsterSortApplyButton()
	{
		StartCoroutine (MonsterSortApplyButton ());
	}
	private System.Collections.IEnumerator MonsterSortApplyButton()
	{
		Sound.Instance.playSe (eSe.c_se1);

		// The panel is closed before the grid is discarded and rebuilt, and each step waits for
		// the previous one.
		yield return StartCoroutine (menuParts_MonsterSort_.DisapperMonsterSortPanel ());

		// 現在の内容を破棄.
		yield return StartCoroutine (menuParts_MonsterSelect_.EndMonsterSelect ());

		// ソートしてモンスターリストを再構築する.
		yield return StartCoroutine (menuParts_MonsterSelect_.StartMonsterSelect (1, 0,true
		                                                                          , null, null, MenuParts_MonsterSortPanel.eSortType.Attack,
		                                                                          MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll,
		                                                                          MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));
		// After a rebuild the info text is message 40022, not the 40029 set at startup.
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40022));
	}

	// モンスターを長押しした.
	private void OnHoldCB_ChoiceUnit(Param.UserUnit unit)
	{
		StartCoroutine (ChoiceUnit_Routine(unit));
	}
	/// <summary>
	/// The long-press path lets MonsterDetailRoutine run the whole detail view and return when the
	/// view is closed, so no back callback is needed here.
	/// </summary>
	private System.Collections.IEnumerator ChoiceUnit_Routine(Param.UserUnit unit)
	{
		yield return StartCoroutine (menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		menuParts_MonsterSelect_.gameObject.SetActive(false);
		yield return StartCoroutine(menuParts_MonsterDetail_.MonsterDetailRoutine(unit,false));
		menuParts_MonsterSelect_.gameObject.SetActive (true);
		
		// The icon lookup can return null, so every icon update is guarded. The lock state is read
		// again from the unit after the detail view, because it may have changed there.
		MenuParts_IconUnit icon = menuParts_MonsterSelect_.GetIconFromUserUnit( unit );
		if (unit.is_lock == 1) {
		// ロックなら.
			if( icon != null ) icon.SetIcon_Lock( true );
		}else{
		// ロック解除なら.
			if( icon != null )	icon.SetIcon_Lock( false );
		}
		if( icon != null ) icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New,false);

		yield return StartCoroutine (menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}
}
