/*
 * Base for the crane lab screens that show a scrollable crane list, a sort panel and a crane
 * detail panel. InitializeMenu opens the main UI sub-window and uses an args flag to pick the
 * normal or the decomposition list part. It then initializes the sort part, sorts unless told not
 * to, prepares the detail part and registers the sort callbacks. Subclasses extend InitializeMenu
 * and may replace the back callback or override SortApplyButton and craneDetail.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MenuScreen_CraneLabBase : MenuScreenBase
{
	protected TextMessage				textMsg_;
	protected MenuParts_MainUI			mainParts_;
	protected MenuParts_CraneSelect		craneSelectParts_;
	protected MenuParts_CraneSortPanel	craneSortParts_;
	protected MenuParts_CraneDetail		craneDetailParts_;
	
	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		textMsg_ = TextMessage.Instance;
		
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));
		
		GameObject MainUI = menuManager.getMainUI ();
		mainParts_ = MainUI.GetComponent<MenuParts_MainUI>();
		
		mainParts_.GetSubWindowObject().SetActive(true);
		
		// Default back handler; a subclass can replace it after this method returns.
		mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack);
		
		//「◆クレーン強化」 Crane Power-up
		if (!args.ContainsKey("Panel_monster_parts_list"))
		{
			// args is read above without a null check, so callers must pass a Hashtable. When
			// Panel_monster_parts_list is present, the decomposition list is fetched instead and
			// held in this base-typed field.
			craneSelectParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneSelect>("Prefabs/GUI/Menu/Panel_monster_list_camera_scroll");
		}
		else
		{
			craneSelectParts_ = menuManager.GetMenuPartsComponent<MenuParts_DecompositionCraneSelect>("Prefabs/GUI/Menu/Panel_monster_parts_list_camera_scroll");
		}
		craneSelectParts_.gameObject.SetActive(true);
		
		yield return StartCoroutine(craneSelectParts_.InitializeParts(args));
		craneSortParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneSortPanel>("Prefabs/GUI/Menu/Panel_Crane_Sort");
		
		yield return StartCoroutine(craneSortParts_.InitializeParts(args));
		
		// The presence of nonExecSort skips the first sort; its value is never read.
		if (!args.ContainsKey("nonExecSort")) {
			yield return StartCoroutine(executeSort(true));
		}

		//クレーン詳細
		craneDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneDetail>("Prefabs/GUI/Menu/Panel_Crane_Detail");
		yield return StartCoroutine(craneDetailParts_.InitializeParts(args));

		setButtonCB();
	}

	protected void setButtonCB()
	{
		craneSelectParts_.OnButtonCB_SortButton(OnButton_CraneSelectSortButton);
		craneSortParts_.SetButtonCB_ApplyButton(OnButton_SortApplyButton);
	}
	
	public override void FinalizeMenu(bool isFading)
	{
		mainParts_.GetSubWindowObject().SetActive(false);
		
		craneSelectParts_.FinalizeParts();
		craneDetailParts_.FinalizeParts();
	}

	// Click Action
	//サブウィンドウの戻るボタン
	public void OnButtonCB_SubWindowBack()
	{
		StartCoroutine(OnButtonCB_SubWindowBackRoutine());
	}
	IEnumerator OnButtonCB_SubWindowBackRoutine()
	{
		// While the sort panel is showing, back only closes the panel; otherwise it leaves for the
		// crane lab list.
		if (craneSortParts_.isActiveAndEnabled)
		{
			yield return StartCoroutine(craneSortParts_.DisapperMonsterSortPanel());
		}
		else
		{
			menuManager_.MenuRequestTransition(
											   MenuManager.eMenuType.CraneLabList,
											   null,
											   FadeMng.eType.AllMask, false);
		}
		yield break;
	}

	void OnButton_SortApplyButton()
	{
		StartCoroutine(SortApplyButton());
	}
	/// <summary>
	/// Hides the panel, starts the scroll tween, waits one frame, re-sorts with the selection reset
	/// and ends the tween. Each step waits for the one before it.
	/// </summary>
	protected virtual IEnumerator SortApplyButton()
	{
		yield return StartCoroutine(craneSortParts_.DisapperMonsterSortPanel());
		yield return StartCoroutine(craneSelectParts_.StartScrollTween());
		yield return null;

		yield return StartCoroutine(executeSort(true));

		yield return StartCoroutine(craneSelectParts_.EndScrollTween());
	}

	/// <summary>
	/// The sort panel's static ChangeCraneIconSorting computes the order from the user's cranes,
	/// the preset data and the list's target crane uid. The list is then reset, its icons are
	/// repositioned by the panel's order index, and its icon count is set from the panel's sorted
	/// count.
	/// </summary>
	protected IEnumerator executeSort(bool bResetSelectedCrane = true) {
		
		MenuParts_CraneSortPanel.ChangeCraneIconSorting(
			GetServer_UserCraneMng.GetUserCrane(),
			GetServer_UserCraneMng.GetUserPrisetCraneData(),
			craneSelectParts_.targetCraneUid
			);
		craneSelectParts_.ResetScrollIcon();
		yield return StartCoroutine(craneSelectParts_.SetIconRepotison(MenuParts_CraneSortPanel.GetOrderIndex()));
		craneSelectParts_.SetIconNum(MenuParts_CraneSortPanel.GetSortCraneNum());
		
		// 選択中のクレーンをリセットする
		if (bResetSelectedCrane) {
			craneSelectParts_.ResetSelectedCrane();
		}
	}

	// ソートボタン押したとき
	protected void OnButton_CraneSelectSortButton()
	{
		StartCoroutine(craneSortParts_.AppearMonsterSortPanel());
	}

	//クレーン詳細へ遷移
	virtual protected IEnumerator craneDetail(MenuParts_IconCrane iconCrane, bool bResetSelectedCrane = true) {
		
		// Fades out, clears the icon's New mark, swaps the list for the detail panel and waits for
		// the player to close it. After the second fade-out it applies lock changes, updates the
		// list icon for crane.id, restores the list and the saved info message, and fades in.
		Param.UserCrane crane = iconCrane.getUserCrane();
		
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		iconCrane.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New, false);
		
		craneDetailParts_.gameObject.SetActive(true);
		mainParts_.GetSubWindowObject().SetActive(false);
		craneSelectParts_.gameObject.SetActive(false);
		
		int infoID = mainParts_.GetScreenInfoMessageID();
		
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
		yield return StartCoroutine(craneDetailParts_.setDetail(crane, false, false));
		
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
		yield return StartCoroutine(craneDetailParts_.wait(false));
		
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		yield return StartCoroutine(craneDetailParts_.updateLock());
		craneSelectParts_.updateLockIcon(crane.id);
		craneDetailParts_.FinalizeParts();
		
		craneSelectParts_.gameObject.SetActive(true);
		mainParts_.GetSubWindowObject().SetActive(true);
		craneDetailParts_.gameObject.SetActive(false);
		craneSelectParts_.requestStartCoroutine();
		
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(infoID));
		
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

}
