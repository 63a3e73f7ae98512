/*
 * Runs the crane power-up screen on top of the shared crane lab base. It first requests the crane
 * upgrade cost list, then shows a crane list that leaves out max-level cranes, and swaps between
 * that list and the power-up panel. Callbacks from the power-up panel come back here. A level-up
 * rebuilds the list and reopens the same crane if it is still listed. An evolution plays a crane
 * scene, shows the resulting crane's detail, then returns to the list. Each view swap happens
 * between a fade-out and a fade-in, so parts are toggled only while the screen is masked.
 */
using System.Collections;
using UnityEngine;

public class MenuScreen_CraneLabPowerUp :  MenuScreen_CraneLabBase
{
	/// <summary>
	/// These parts are looked up in InitializeMenu and used by the callbacks and routines below, so
	/// InitializeMenu has to finish before any callback fires.
	/// </summary>
	private MenuParts_CranePowerUp	cranePowerUpParts_ = null;
	private MenuParts_CraneScene	craneSceneParts_ = null;
	private MenuParts_MenuBG		bgParts_ = null;
	private MenuParts_CommonWindow	commonWindow_ = null;

	//-----------------------------------------------------------
	//! 初期化.
	//-----------------------------------------------------------
	public override IEnumerator InitializeMenu( MenuManager menuManager, Hashtable args )
	{
		//エボルヴなどのために他のAPIも呼ぶ
		yield return StartCoroutine(GetServer_UserCraneMng.GetServer_CraneUpgradeCostList());
		// レベル上限に達したクルーンはパワーアップ対象から外す
		args["OmitLvMax"] = 1;
		// チュートリアル用処理
		if(Tutorial.Instance.isActive())
		{
			Tutorial.Instance.advanceTutorial(-1);	//次へ
			// Hashtable.Add throws if the key already exists, so the caller's args must not
			// already carry this flag.
			args.Add("on_tutorial_powercrane_first", 1);
		}
		// The base call comes after OmitLvMax and the tutorial flag are placed in args, so it
		// receives them; mainParts_ and craneSelectParts_ are used only after it returns.
		yield return StartCoroutine(base.InitializeMenu(menuManager,args));
		//サブタイトル名のセット
		this.mainParts_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(4301);

		bgParts_ = menuManager.GetMenuPartsComponent<MenuParts_MenuBG>("Prefabs/GUI/Menu/Panel_MenuBg");

		// Rebinds the list's callbacks: holding a crane opens its detail, and choosing one opens
		// the power-up panel for it.
		craneSelectParts_.SetButtonCB_CraneHolding(new MenuParts_CraneSelect.ButtonCB_CraneHoliding(OnSelect_CraneHold));
		craneSelectParts_.SetSelectCraneCB_ChoiceCrane(new MenuParts_CraneSelect.SelectCraneCB(OnSelect_ChoiceCrane));

		// The inherited menuManager_ field, not the parameter, reaches the parts through args;
		// this Add also throws on a duplicate key.
		args.Add("menuManager", menuManager_);

		cranePowerUpParts_ = menuManager.GetMenuPartsComponent<MenuParts_CranePowerUp>("Prefabs/GUI/Menu/Panel_CraneCombine_Base");

		yield return StartCoroutine(cranePowerUpParts_.InitializeParts(args));
		// The power-up panel reports level-up end, evolution, lab-level shortage and icon holds
		// through these four callbacks.
		cranePowerUpParts_.setOnLvUpEnd(new System.Action(OnLvUpEnd));
		cranePowerUpParts_.setOnEvolution(new System.Action<int, int>(OnEvolution));
		cranePowerUpParts_.setCraneLabLevelShortageCB(new System.Action<int>(OnCraneLabLevelShortage));
		cranePowerUpParts_.setOnCraneIconHold(new System.Action<MenuParts_IconCrane>(OnCraneIconHold));


		craneSceneParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneScene>("Prefabs/GUI/Menu/Panel_CraneScene");

		yield return StartCoroutine(craneSceneParts_.InitializeParts(args));

		commonWindow_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindow>("Prefabs/GUI/Battle/Panel_common_window");
		// This call is not awaited, so InitializeMenu can return before the common window has
		// finished initializing.
		StartCoroutine(commonWindow_.InitializeParts(args));

		// Message 40036 is the info text for the list view; closePowerUp and lvUpEndRoutine
		// restore it when they return to the list, and 40037 is used while the power-up panel is
		// shown.
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40036));
	}

	//-----------------------------------------------------------
	//! 終了
	//-----------------------------------------------------------
	public override void FinalizeMenu(bool isFading)
	{
		base.FinalizeMenu(isFading);

		cranePowerUpParts_.FinalizeParts();
	}

// ---------------------------------------------------------

	private void		OnSelect_CraneHold(MenuParts_IconCrane crane)
	{
		StartCoroutine(craneDetail(crane, true));
	}

	private void OnSelect_ChoiceCrane()
	{
		// The target is the list's most recently selected crane, read at the moment the choice
		// callback fires.
		StartCoroutine(openPowerUp(craneSelectParts_.GetMostRecentUserCrane()));
	}

	private IEnumerator openPowerUp(Param.UserCrane crane)
	{
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		//チュートリアル用処理
		if(Tutorial.Instance.isActive())	 Tutorial.Instance.advanceTutorial(-1);	//次へ

		cranePowerUpParts_.gameObject.SetActive(true);
		craneSelectParts_.gameObject.SetActive(false);
		bgParts_.gameObject.SetActive(true);
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40037));
		// The back button is rebound so it closes the power-up panel instead of leaving the
		// screen; closePowerUp binds it to the base handler again.
		mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButtonCB_SubWindowBack_PowerUp));
		cranePowerUpParts_.setParam(crane);

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}
	public void			OnButtonCB_SubWindowBack_PowerUp()
	{
		StartCoroutine(closePowerUp());
	}
	private IEnumerator	closePowerUp()
	{
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		cranePowerUpParts_.gameObject.SetActive(false);
		craneSelectParts_.gameObject.SetActive(true);
		bgParts_.gameObject.SetActive(false);
		// Deactivating a GameObject stops coroutines on its components in Unity, and openPowerUp
		// deactivated the list, so its coroutine is restarted here.
		craneSelectParts_.requestStartCoroutine();
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40036));

		mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButtonCB_SubWindowBack));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	private void OnLvUpEnd()
	{
		StartCoroutine(lvUpEndRoutine());
	}

	private IEnumerator lvUpEndRoutine()
	{
		// Input stays off through the list rebuild and is turned back on only after the final
		// fade-in completes.
		Input.enable = false;
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		// The id is read before the list is rebuilt, because the rebuild finalizes and
		// reinitializes the list it comes from.
		int selectCraneId = craneSelectParts_.GetMostRecentUserCrane().id;
		yield return StartCoroutine(reinitializeCraneSelect());
		// The null branch covers a crane that is missing from the rebuilt list; since the list
		// omits max-level cranes, a crane that has just reached its cap may be missing.
		Param.UserCrane crane = craneSelectParts_.getUserCrane(selectCraneId);

		mainParts_.GetSubWindowObject().SetActive(true);

		// If the crane is still listed, the power-up panel stays up with fresh parameters;
		// otherwise the screen falls back to the list that reinitializeCraneSelect has already
		// activated.
		if(crane != null)
		{
			craneSelectParts_.gameObject.SetActive(false);
			mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButtonCB_SubWindowBack_PowerUp));
			cranePowerUpParts_.setParam(crane);
			mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40037));
		}
		else
		{
			cranePowerUpParts_.gameObject.SetActive(false);
			bgParts_.gameObject.SetActive(false);
			mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButtonCB_SubWindowBack));
			mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40036));
		}
		//チュートリアル用処理
		if(Tutorial.Instance.isActive())	 Tutorial.Instance.advanceTutorial(-1);	//次へ

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		Input.enable = true;
	}

	private void OnEvolution(int before_id, int after_id)
	{
		StartCoroutine(evolutionRoutine(before_id, after_id));
	}

	private IEnumerator evolutionRoutine(int before_id, int after_id)
	{
		// フェード制御関係
		FadeBase	fade = menuManager_.GetFade(FadeMng.eType.AllMask);
		// The fade panel's depth is saved and raised for the evolution sequence, then restored
		// once the detail view has faded in.
		UIPanel		fadePanel = fade.GetComponent<UIPanel>();
		int			fadePanelDepth = fadePanel.depth;
		fadePanel.depth = 105;							// ui窓：90以上

		fade.setColor(Color.white);						// 白幕にフェードインする
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		mainParts_.SetEnableUI(false, false);
		bgParts_.gameObject.SetActive(false);
		cranePowerUpParts_.gameObject.SetActive(false);
		craneSceneParts_.gameObject.SetActive(true);

		// The crane scene is built while the screen is fully white, and executeScene plays it only
		// after the fade-in.
		yield return StartCoroutine(craneSceneParts_.createCrane(before_id, after_id));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		fade.setColor(Color.black);						// 黒幕にもどす

		yield return StartCoroutine(craneSceneParts_.executeScene());

// ----------- クルーン詳細 -----------
		// 強化が完了した新しいクルーン
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		craneSceneParts_.FinalizeParts();
		craneSceneParts_.gameObject.SetActive(false);

		bgParts_.gameObject.SetActive(true);
		mainParts_.SetEnableUI(true, true);
		mainParts_.GetSubWindowObject().SetActive(false);
		craneDetailParts_.gameObject.SetActive(true);
		// The detail view shows the crane returned by GetUserCraneUpperID; after_id is used only
		// to build the scene.
		Param.UserCrane crane = GetServer_UserCraneMng.GetUserCraneUpperID();
		yield return StartCoroutine(craneDetailParts_.setDetail(crane, false, false));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));

		// The depth is restored before waiting on the user, so the later fade-outs use the normal
		// depth.
		fadePanel.depth = fadePanelDepth;		// フェード用窓に戻す

		// 終わるまで待機
		yield return StartCoroutine(craneDetailParts_.wait(false));

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		// 詳細表示中にロック状態が変化している可能性があるので更新を行う.
		yield return StartCoroutine(craneDetailParts_.updateLock());
		// クルーン選択リストも一応表示更新.
		craneSelectParts_.updateLockIcon(crane.id);

		// The detail parts are finalized only after updateLock has run on them and the list icon
		// for the same crane id has been refreshed.
		craneDetailParts_.FinalizeParts();
		craneDetailParts_.gameObject.SetActive(false);
		mainParts_.GetSubWindowObject().SetActive(true);

// ----------- crane select -----------

		yield return StartCoroutine(reinitializeCraneSelect());

		// reinitializeCraneSelect switches the background on, so it is switched off again for the
		// list view.
		bgParts_.gameObject.SetActive(false);

		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40036));
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	/// <summary>
	/// Finalizes and reinitializes the list with a fresh args table that holds only OmitLvMax, so
	/// the flags added in InitializeMenu are not passed again. It then re-registers the button and
	/// selection callbacks, sorts the list and points the back button at the base handler. Both
	/// callers run it while the screen is faded out.
	/// </summary>
	private IEnumerator reinitializeCraneSelect()
	{
		bgParts_.gameObject.SetActive(true);
		craneSelectParts_.gameObject.SetActive(true);
		craneSelectParts_.FinalizeParts();
		Hashtable args = new Hashtable();
		args["OmitLvMax"] = 1;
		yield return StartCoroutine(craneSelectParts_.InitializeParts(args));

		setButtonCB();
		craneSelectParts_.SetButtonCB_CraneHolding(new MenuParts_CraneSelect.ButtonCB_CraneHoliding(OnSelect_CraneHold));
		craneSelectParts_.SetSelectCraneCB_ChoiceCrane(new MenuParts_CraneSelect.SelectCraneCB(OnSelect_ChoiceCrane));
		yield return StartCoroutine(executeSort(true));

		mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButtonCB_SubWindowBack));
	}

	private void OnCraneLabLevelShortage(int msgNum)
	{
		// 表示中なら何もしない
		if(commonWindow_.isWindowPopUp_) return;

		// msgNum comes from the power-up panel, so the text depends on the shortage it reports;
		// the window shows a single OK button.
		commonWindow_.ChangePatten_1Button("common_button_02");
		commonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(msgNum), string.Empty);
		commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_ok));
		StartCoroutine(commonWindow_.AppearCommonWindowPopUp(true));
	}

	private void OnCraneIconHold(MenuParts_IconCrane iconCrane)
	{
		StartCoroutine(craneDitailPowerUpRoutine(iconCrane));
	}

	/// <summary>
	/// 上予定の強化アイコンの長押しからクルーン表示
	/// </summary>
	private IEnumerator craneDitailPowerUpRoutine(MenuParts_IconCrane iconCrane)
	{
		// The crane is taken from the held icon before the fade, and the icon's NEW state is
		// cleared while the screen is masked.
		Param.UserCrane crane = iconCrane.getUserCrane();

		// 強化アイコン側の更新
		// 一気に消えると見づらいので、フェードアウトの時に消しておく
		// 上予定のクルーンからクルーン情報を呼んだ時に「NEW」バーが出る問題を解消
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		iconCrane.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New, false);
		craneDetailParts_.gameObject.SetActive(true);
		mainParts_.GetSubWindowObject().SetActive(false);
		cranePowerUpParts_.gameObject.SetActive(false);

		// The current info message id is saved so the power-up view's text can be restored on
		// return.
		int infoID = mainParts_.GetScreenInfoMessageID();
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40000));

		yield return StartCoroutine(craneDetailParts_.setDetail(crane, true, false));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));

		yield return StartCoroutine(craneDetailParts_.wait(false));

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		// 詳細表示中にロック状態が変化している可能性があるので更新を行う.
		yield return StartCoroutine(craneDetailParts_.updateLock());
		// クルーン選択リストも一応表示更新.
		craneSelectParts_.updateLockIcon(crane.id);

		craneDetailParts_.FinalizeParts();
		// The power-up panel and sub-window come back before the fade-in, and the detail parts are
		// hidden after being finalized.
		cranePowerUpParts_.gameObject.SetActive(true);
		mainParts_.GetSubWindowObject().SetActive(true);
		craneDetailParts_.gameObject.SetActive(false);

		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(infoID));
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}
}
