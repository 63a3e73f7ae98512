/*
 * Shows the colosseum reward list with no network fetch, then starts execute, which can show
 * tutorial 22 once. Arrow buttons page between groups. The rank window is enabled only when the
 * group shown matches the event group in the current ranking info. Holding a unit icon opens
 * monster detail. Holding a crane icon runs a full crane detail flow that swaps panels under fades
 * and restores them afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuScreen_ColosseumReward : MenuScreenBase
{
	// メニューパーツ.
	private MenuParts_MainUI mainParts_;
	private MenuParts_MenuBG bgParts_;
	private MenuParts_ColosseumRewardList ColosseumRewardList_;
	private MenuParts_MonsterDetail monsterDetailParts_;
	private MenuParts_CraneDetail craneDetailParts_;
	
	/*
	< 操作説明 >
	・エリア選択.不要のため.
	< 処理説明 >
	・エリア選択は不要のため.
	*/
	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		// 初期化.
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));
		
		// GUI 部品の実体化.
		
		//楽団間用
		ColosseumRewardList_ = menuManager_.GetMenuPartsComponent<MenuParts_ColosseumRewardList>("Prefabs/GUI/Menu/Panel_Colosseum_Reward_List_All");
		
		// メイン GUI の取得.
		mainParts_ = menuManager_.getMainUI().GetComponent<MenuParts_MainUI>();
		// 背景 GUI の取得.
		bgParts_ = menuManager_.GetMenuPartsComponent<MenuParts_MenuBG>("Prefabs/GUI/Menu/Panel_MenuBg");
		// モンスター詳細GUIの取得.
		monsterDetailParts_ = menuManager_.GetMenuPartsComponent<MenuParts_MonsterDetail>("Prefabs/GUI/Menu/Panel_monster_detail");
		// クレーン詳細GUIの取得。
		craneDetailParts_ = menuManager_.GetMenuPartsComponent<MenuParts_CraneDetail>("Prefabs/GUI/Menu/Panel_Crane_Detail");
		
		// 背景の生成.
		yield return StartCoroutine(bgParts_.InitializeParts(args));
		
		//ランキング表示
		ColosseumRewardList_.gameObject.SetActive(true);
		// Arrow presses go to SelectRankingCB, and unit or crane icon holds go to their detail
		// routines.
		ColosseumRewardList_.SetButtonCB(SelectRankingCB);
		ColosseumRewardList_.SetButtonCB_UnitIconHolding(OnButtonCB_MonsterDetail);
		ColosseumRewardList_.SetButtonCB_CraneIconHolding(OnButtonCB_CraneDetail);
		
		//パーツ初期化
		yield return StartCoroutine(ColosseumRewardList_.InitializeParts(args));
		// The crane detail part is initialized here, so CraneDetailRoutine only needs to fill and
		// show it.
		yield return StartCoroutine(craneDetailParts_.InitializeParts(args));
		
		// メインメニューに「ランキング」情報を設定.
		mainParts_.SetSubTitleWindowActive(true);
		mainParts_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);
		mainParts_.SetSubTitleText(ColosseumRewardList_.GetGroupName());
		
		// Hidden until a unit icon hold opens it.
		monsterDetailParts_.gameObject.SetActive(false);
		
		// Message 4273 is the screen info text that CraneDetailRoutine restores on exit.
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(4273));

		StartCoroutine(execute());
	}
	
	
	/*
	< 操作説明 >
	・なし.
	< 処理説明 >
	・なし.
	*/
	protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());
		
		Debug.Log ("MenuScreen ColosseumReward start.");

		
		if(!GetServer_UserDataMng.CheckTutorialPlayed(22))
		{
			Param_m_tutorial TutorialData = MasterData.getTutorialData(22);
			if(TutorialData != null)
			{
				Tutorial.Instance.execute(TutorialData.tutorial_id);
				Tutorial.Instance.SetTutorialOnDisable(OnTutorialEndCB);
			}
		}
	}
	
	//チュートリアル終了時に呼ばれるコールバック
	void OnTutorialEndCB(int tutorialId)
	{
		Param_m_tutorial TutorialData = MasterData.getTutorialDataFromTutorialId(tutorialId);
		if(TutorialData != null)
		{
			LocalSaveData.Instance.UpdateTutorialPlayed(TutorialData.id);
		}
	}
	
	
	/*
	< 操作説明 >
	・なし.
	< 処理説明 >
	・なし.
	*/
	public override IEnumerator FinalizeTween()
	{
		yield break;
	}
	
	
	/*
	< 操作説明 >
	・なし.
	< 処理説明 >
	・なし.
	*/
	public override void FinalizeMenu( bool isFading )
	{
	}
	
	/// <summary>
	/// 戻るボタン処理.
	/// </summary>
	private void OnButton_SubWindowBack()
	{
		Hashtable args = new Hashtable();
		args.Add("init_draw_ranking_menu", true);
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.ColosseumSelect, args, FadeMng.eType.AllMask, false);
	}
	
	public void SelectRankingCB(string buttonName)
	{
		Sound.Instance.playSe(eSe.c_se1);
		// Ranking info is read on every press, so the rank window follows the current event group.
		Param.EvRankingInfo evRankingInfo = GetServer_RankingInfoMng.GetRankingInfo();
		// Button names other than the two arrows only play the sound effect.
		switch(buttonName)
		{
		case "Arrow_Next":
		{
			ColosseumRewardList_.setScrollUp();
			mainParts_.SetSubTitleText(ColosseumRewardList_.GetGroupName());
			// The window is first disabled, then enabled again only for a matching group. For
			// example, with event group 3, showing group 3 enables it, while showing group 4
			// leaves it off.
			ColosseumRewardList_.SetEnableRankDrawWindow(false);
			if (null != evRankingInfo && evRankingInfo.m_colosseum_ev_id > 0 && evRankingInfo.m_colosseum_ev_group_id > 0)
			{
				int targetGroupId = evRankingInfo.m_colosseum_ev_group_id;
				if (targetGroupId > 0 && targetGroupId == ColosseumRewardList_.GetGroupId())
				{
					ColosseumRewardList_.SetEnableRankDrawWindow(true);
				}
			}
			break;
		}
		case "Arrow_Prev":
		{
			ColosseumRewardList_.setScrollDown();
			mainParts_.SetSubTitleText(ColosseumRewardList_.GetGroupName());
			ColosseumRewardList_.SetEnableRankDrawWindow(false);
			if (null != evRankingInfo && evRankingInfo.m_colosseum_ev_id > 0 && evRankingInfo.m_colosseum_ev_group_id > 0)
			{
				int targetGroupId = evRankingInfo.m_colosseum_ev_group_id;
				if (targetGroupId > 0 && targetGroupId == ColosseumRewardList_.GetGroupId())
				{
					ColosseumRewardList_.SetEnableRankDrawWindow(true);
				}
			}
			break;
		}
		}
	}
	
	private void OnButtonCB_MonsterDetail(Param.UserUnit unit)
	{
		StartCoroutine(OnButtonCB_MonsterDetailRoutine(unit));
	}
	
	/// <summary>
	/// A null unit is ignored; otherwise the list is hidden under the mask while the detail routine
	/// runs.
	/// </summary>
	private IEnumerator OnButtonCB_MonsterDetailRoutine(Param.UserUnit unit)
	{
		if (unit == null) {
			yield break;
		}
		
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		ColosseumRewardList_.gameObject.SetActive(false);
		
		yield return StartCoroutine(monsterDetailParts_.MonsterDetailRoutine(unit, true));
		
		ColosseumRewardList_.gameObject.SetActive(true);
		
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}
	
	private void OnButtonCB_CraneDetail(Param.UserCrane crane)
	{
		StartCoroutine(CraneDetailRoutine(crane));
	}

	/// <summary> クレーンをタップした時に開く詳細のルーティン </summary>
	private IEnumerator CraneDetailRoutine(Param.UserCrane crane)
	{
		// A null crane is ignored before any fade starts.
		if (crane == null)
		{
			yield break;
		}
		
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		// Under the mask, the crane panel replaces the list and sub window, and the info text
		// changes to message 40000.
		craneDetailParts_.gameObject.SetActive(true);
		mainParts_.GetSubWindowObject().SetActive(false);
		ColosseumRewardList_.gameObject.SetActive(false);
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
		
		yield return StartCoroutine(craneDetailParts_.setDetail(crane, true, false));
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
		// The routine blocks here until the crane detail part reports a decision.
		yield return StartCoroutine(craneDetailParts_.wait(false)); // 決定されるまで待機
		
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		// Under the mask, updateLock runs before the part is finalized; the sub window, list and
		// message 4273 are then restored in reverse of the entry swap.
		yield return StartCoroutine(craneDetailParts_.updateLock());
		craneDetailParts_.FinalizeParts();
		mainParts_.GetSubWindowObject().SetActive(true);
		craneDetailParts_.gameObject.SetActive(false);
		ColosseumRewardList_.gameObject.SetActive(true);
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(4273));
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}
}
