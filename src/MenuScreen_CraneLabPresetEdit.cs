/*
 * Runs the crane preset edit screen. The preset panel is shown first, and the base class's crane
 * list stays hidden until a preset slot is touched. Touching a slot opens the list aimed at that
 * slot's crane. Choosing a crane opens a change dialog; its OK sends the new assignment to the
 * server and, if no error is reported, updates the panel and returns to it. Removing a crane is
 * refused while presetCraneCount_ is 1 or less. args_ keeps the initial arguments, so the back
 * button can keep returning to the monster list when the screen was entered from there.
 */
using System.Collections;
using UnityEngine;

public class MenuScreen_CraneLabPresetEdit : MenuScreen_CraneLabBase
{
	private MenuParts_CranePresetEdit	cranePresetEditParts_ = null;
	private MenuParts_CraneChange		craneChangeParts_ = null;
	private MenuParts_MenuBG			bgParts_ = null;
	private MenuParts_CommonWindow		commonWindow_ = null;
	/// <summary>
	/// This is the caller's own table, not a copy, so the nonExecSort key added in InitializeMenu
	/// is visible to the caller too; closeCraneSelect reads prevScreenMonster from it.
	/// </summary>
	private Hashtable					args_;

	//-----------------------------------------------------------
	//! 初期化.
	//-----------------------------------------------------------
	public override IEnumerator InitializeMenu( MenuManager menuManager, Hashtable args )
	{
		args_ = args;
		// Hashtable.Add throws if nonExecSort is already present, so the caller's table must not
		// already hold it.
		args_.Add("nonExecSort", true);

		yield return StartCoroutine(base.InitializeMenu(menuManager,args_));

		//サブタイトル名のセット
		this.mainParts_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(4300);

		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40033));

		craneSelectParts_.SetButtonCB_CraneHolding(new MenuParts_CraneSelect.ButtonCB_CraneHoliding(OnSelect_CraneHold_CraneSelect));
		craneSelectParts_.SetSelectCraneCB_ChoiceCrane(new MenuParts_CraneSelect.SelectCraneCB(OnSelect_ChoiceCrane_CraneSelect));
		// The list is hidden at start; openCraneSelect shows it when a preset slot is touched.
		craneSelectParts_.gameObject.SetActive(false);

		bgParts_ = menuManager.GetMenuPartsComponent<MenuParts_MenuBG>("Prefabs/GUI/Menu/Panel_MenuBg");
		bgParts_.gameObject.SetActive(true);

		// クルーンプリセット編集用クルーンパーツ
		cranePresetEditParts_ = menuManager.GetMenuPartsComponent<MenuParts_CranePresetEdit>("Prefabs/GUI/Menu/Panel_Crane_Edit");
		cranePresetEditParts_.gameObject.SetActive(true);
		yield return StartCoroutine(cranePresetEditParts_.InitializeParts(args_));
		// The panel receives the preset data from GetServer_UserCraneMng together with this
		// screen, which is also passed to setCrane after each server update.
		yield return StartCoroutine(cranePresetEditParts_.SetUserCranePreset(this, GetServer_UserCraneMng.GetUserCranePreset()));
		cranePresetEditParts_.updateCraneDetailMini();
		cranePresetEditParts_.setRemoveButtonCB(new System.Action(OnButtonCB_RemoveButton));
		cranePresetEditParts_.SetButtonCB_CraneHolding(new MenuParts_CranePresetBase.ButtonCB_CraneHoliding(OnSelect_CraneHold_Preset));
		cranePresetEditParts_.SetSelectCraneCB_ChoiceCrane(new MenuParts_CranePresetBase.SelectCraneCB(OnSelect_ChoiceCrane_Preset));
		// クルーン入れ替えダイアログ
		craneChangeParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneChange>("Prefabs/GUI/Menu/Panel_Crane_Change");
		yield return StartCoroutine(craneChangeParts_.InitializeParts(args_));
		craneChangeParts_.gameObject.SetActive(false);
		craneChangeParts_.SetChangeCraneCB_Back(new System.Action(OnButtonCB_CraneChange_Back));
		craneChangeParts_.SetChangeCraneCB_OK(new System.Action(OnButtonCB_CraneChange_OK));

		// モンスター一覧からの遷移だった場合は
		// ボタンの挙動を変更する.(モンスター一覧に戻す)
		if(args_ != null && args_.ContainsKey("prevScreenMonster"))
		{
			// With prevScreenMonster present, the back button returns to the monster list;
			// closeCraneSelect repeats this choice whenever it rebinds the button.
			mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButtonCB_SubWindowBack_MonsterList));
		}

		// 共通ウインドウの実装
		commonWindow_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindow>("Prefabs/GUI/Battle/Panel_common_window");
		// Places the common window at local position (0, 0, -1).
		commonWindow_.transform.localPosition = Vector3.back;
		// This call is not awaited, so the common window may still be initializing when
		// InitializeMenu returns.
		StartCoroutine(commonWindow_.InitializeParts(args_));

		// ソートによるスクロールの挙動をキャンセルさせておく
		StartCoroutine(cranePresetEditParts_.SettingDeckSelect());

		// 前回編集しておいたクルーンプリセットのインデックスへスクロールさせる
		StartCoroutine(cranePresetEditParts_.SetMoveScrollCrane(LocalSaveData.Instance.lastSelectCranePresetIdx_, 0.9f));
	}

	//-----------------------------------------------------------
	//! 終了
	//-----------------------------------------------------------
	public override void FinalizeMenu(bool isFading)
	{
		// 保持しているUserCraneIdリセット
		craneSelectParts_.SetTargetCrane(0);

		// The target crane id is cleared before base finalization.
		base.FinalizeMenu(isFading);

		cranePresetEditParts_.FinalizeParts();
	}

	// ---------------------------------------------------------

	/// <summary>
	///		クルーン選択で所持クルーンがタッチされた際.
	///		(クルーン入れ替えや追加、他クルーンの詳細表示)
	/// </summary>
	private void OnSelect_CraneHold_CraneSelect(MenuParts_IconCrane crane)
	{
		StartCoroutine(craneDetail(crane, true));
	}

	/// <summary>
	///		クルーンの詳細からクルーンのプレビューが
	///		押された時の処理.
	/// </summary>
	private void OnSelect_CraneHold_Preset(Param.UserCrane crane)
	{
		StartCoroutine(craneDetail_Preset(crane));
	}

	//-----------------------------------------------------------
	//! クルーン選択で編集対象クルーンがタッチされた際
	//-----------------------------------------------------------
	private void OnSelect_ChoiceCrane_CraneSelect()
	{
		StartCoroutine(openCraneChange());
	}

	private IEnumerator openCraneChange()
	{
		// The change dialog replaces the list while the screen is masked, and the sub-window is
		// hidden while the dialog is shown.
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		craneChangeParts_.gameObject.SetActive(true);
		craneSelectParts_.gameObject.SetActive(false);
		bgParts_.gameObject.SetActive(true);
		mainParts_.GetSubWindowObject().SetActive(false);
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40035));

		// The dialog receives both cranes: the one in the current preset slot and the one just
		// chosen from the list.
		craneChangeParts_.setDetail(cranePresetEditParts_.currentUserCrane(), craneSelectParts_.GetMostRecentUserCrane());

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}
	public void OnButtonCB_CraneChange_Back()
	{
		StartCoroutine(closeCraneChange());
	}
	private IEnumerator closeCraneChange()
	{
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		craneChangeParts_.gameObject.SetActive(false);
		craneSelectParts_.gameObject.SetActive(true);
		bgParts_.gameObject.SetActive(false);
		mainParts_.GetSubWindowObject().SetActive(true);

		// The list's coroutine is restarted because deactivating its GameObject stopped it.
		craneSelectParts_.requestStartCoroutine();

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}
	public void OnButtonCB_CraneChange_OK()
	{
		StartCoroutine(updatePresetRoutine());
	}
	private IEnumerator updatePresetRoutine()
	{
		// u_crane_id is the crane chosen in the list, and preset_num is the slot being edited.
		int u_crane_id = craneSelectParts_.GetMostRecentUserCrane().id;
		int preset_num = cranePresetEditParts_.currentPresetNum();
		// A null result sends a plain assignment with -1 for the second slot and crane; otherwise
		// both pairs are sent. For example, if chosen crane 12 sits in preset 3 and the edited
		// slot 1 holds crane 7, both calls receive (1, 12, 3, 7).
		Param.UserCranePreset userCranePreset = GetServer_UserCraneMng.GetUserCranePresetFromCraneId(u_crane_id);
		if(userCranePreset == null)
		{
			menuManager_.EnableLoadingIcon(true);
			yield return StartCoroutine(GetServer_UserCraneMng.SetServer_UserCranePreset(preset_num, u_crane_id, -1, -1));
			menuManager_.EnableLoadingIcon(false);

			// On a negative error the routine ends without touching the panel or closing the
			// dialog.
			if(WWWManager.Instance.getError() < 0)		yield break;
			yield return StartCoroutine(cranePresetEditParts_.setCrane(this, preset_num, u_crane_id, -1, -1));
		}
		else
		{
			int u_crane_id2 = cranePresetEditParts_.currentUserCraneId();
			int preset_num2 = userCranePreset.preset_num;

			menuManager_.EnableLoadingIcon(true);
			yield return StartCoroutine(GetServer_UserCraneMng.SetServer_UserCranePreset(preset_num, u_crane_id, preset_num2, u_crane_id2));
			menuManager_.EnableLoadingIcon(false);

			if(WWWManager.Instance.getError() < 0)		yield break;
			yield return StartCoroutine(cranePresetEditParts_.setCrane(this, preset_num, u_crane_id, preset_num2, u_crane_id2));
		}

		// This call is not awaited; closeCraneSelect also hides the change dialog, so OK returns
		// straight to the preset panel.
		StartCoroutine(closeCraneSelect());
	}

	//-----------------------------------------------------------
	//! クルーンプリセットクルーンのプレビュー押下時の処理.
	//-----------------------------------------------------------
	protected IEnumerator craneDetail_Preset(Param.UserCrane crane)
	{
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		// The info message id is saved before the detail text replaces it, then restored on
		// return.
		int infoID = mainParts_.GetScreenInfoMessageID();
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40000));

		craneDetailParts_.gameObject.SetActive(true);
		mainParts_.GetSubWindowObject().SetActive(false);
		cranePresetEditParts_.gameObject.SetActive(false);

		yield return StartCoroutine(craneDetailParts_.setDetail(crane, false, false));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));

		yield return  StartCoroutine(craneDetailParts_.wait(false));

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		// 詳細表示中にロック状態が変化している可能性があるので更新を行う.
		yield return StartCoroutine(craneDetailParts_.updateLock());

		// The detail parts are finalized only after updateLock has run on them.
		craneDetailParts_.FinalizeParts();

		cranePresetEditParts_.gameObject.SetActive(true);
		mainParts_.GetSubWindowObject().SetActive(true);
		craneDetailParts_.gameObject.SetActive(false);
		// The preset panel's coroutine is restarted because deactivating its GameObject stopped
		// it.
		cranePresetEditParts_.requestStartCoroutine();

		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(infoID));
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	//-----------------------------------------------------------
	//! プレビューから変更対象クルーンがタッチされた場合の処理.
	//-----------------------------------------------------------
	private void OnSelect_ChoiceCrane_Preset()
	{
		StartCoroutine(openCraneSelect());
	}
	//-----------------------------------------------------------
	//! クルーン入れ替え時
	//-----------------------------------------------------------
	private IEnumerator openCraneSelect()
	{
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		craneSelectParts_.gameObject.SetActive(true);
		cranePresetEditParts_.gameObject.SetActive(false);
		bgParts_.gameObject.SetActive(false);
		mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButtonCB_SubWindowBack_CraneSelect));
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40034));

		// The list is aimed at the current slot's crane id; closeCraneSelect and FinalizeMenu set
		// it back to 0.
		craneSelectParts_.SetTargetCrane(cranePresetEditParts_.currentUserCraneId());
		craneSelectParts_.requestStartCoroutine();
		// Sorting runs each time the list opens, while InitializeMenu passed nonExecSort to the
		// base.
		yield return StartCoroutine(executeSort(true));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}
	public void OnButtonCB_SubWindowBack_CraneSelect()
	{
		StartCoroutine(closeCraneSelect());
	}
	private IEnumerator closeCraneSelect()
	{
		// While the sort panel is open, back closes only that panel and the list stays up; a
		// second press does the full close.
		if (craneSortParts_.isActiveAndEnabled){
			yield return StartCoroutine(craneSortParts_.DisapperMonsterSortPanel());
			yield break;
		}
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		craneSelectParts_.SetTargetCrane(0);	// 保持しているUserCraneIdリセット

		// The change dialog is hidden here too, because this routine also closes the screen after
		// the dialog's OK.
		craneChangeParts_.gameObject.SetActive(false);
		craneSelectParts_.gameObject.SetActive(false);
		bgParts_.gameObject.SetActive(true);
		cranePresetEditParts_.gameObject.SetActive(true);
		mainParts_.GetSubWindowObject().SetActive(true);
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40033));

		// モンスター一覧からの遷移だった場合は
		// ボタンの挙動を変更する.(モンスター一覧に戻す)
		if(args_ != null && args_.ContainsKey("prevScreenMonster"))
		{
			mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButtonCB_SubWindowBack_MonsterList));
		}
		else
		{
			mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButtonCB_SubWindowBack));
		}
		cranePresetEditParts_.requestStartCoroutine();

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	/// <summary>
	///		モンスター一覧画面から遷移した場合の戻る.
	/// </summary>
	private void OnButtonCB_SubWindowBack_MonsterList()
	{
		// The transition passes null args and uses the same full-mask fade.
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.MonsterListSelect,null,FadeMng.eType.AllMask);
	}

	//-----------------------------------------------------------
	//! 変えるクルーンのプリセットを外すとき
	//-----------------------------------------------------------
	private void OnButtonCB_RemoveButton()
	{
		Sound.Instance.playSe(eSe.c_se1, false);
		// With one crane or fewer in the preset, removal is refused with message 4391 and no
		// server call is made.
		if(cranePresetEditParts_.presetCraneCount_ <= 1)
		{
			commonWindow_.ChangePatten_1Button("common_button_02");
			commonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(4391), string.Empty);
			commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_ok));
 			StartCoroutine(commonWindow_.AppearCommonWindowPopUp(true));

			return;
		}

		StartCoroutine(removePresetRoutine());
	}

	private IEnumerator removePresetRoutine()
	{
		int preset_num = cranePresetEditParts_.currentPresetNum();

		menuManager_.EnableLoadingIcon(true);
		// The server call sends crane id 0 for the current slot, with the -1 pair for the second
		// slot.
		yield return StartCoroutine(GetServer_UserCraneMng.SetServer_UserCranePreset(preset_num, 0, -1, -1));
		menuManager_.EnableLoadingIcon(false);

		// The fade-out runs whether or not the server reported an error.
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		// The panel is updated only when the error value is exactly 0; the fade-in below runs
		// either way.
		if(WWWManager.Instance.getError() == 0)
			yield return StartCoroutine(cranePresetEditParts_.setCrane(this, preset_num, 0, -1, -1));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}
}
