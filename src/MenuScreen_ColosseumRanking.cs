/*
 * Shows the colosseum ranking list and lets the player open another user's team from it. On entry
 * it fetches ranking data over the network, unless args carry "prev_screen_deck_detail". It builds
 * the list part only when the request error code is zero, then starts execute without waiting for
 * it. Arrow buttons page between groups and update the subtitle to match. Tapping a ranking entry
 * fetches that user's crane and units and opens CraneAndDeckDetail with this screen as the back
 * menu. Holding a unit icon shows monster detail over a faded screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuScreen_ColosseumRanking : MenuScreenBase
{
	// メニューパーツ.
	private MenuParts_MainUI mainParts_;
	private MenuParts_MenuBG bgParts_;
	private MenuParts_ColosseumRankingList ColosseumRankingList_;
	private MenuParts_MonsterDetail monsterDetailParts_;
	
	/// <summary>
	/// Filled by the GetRankingData callback during InitializeMenu and handed to the list part once
	/// the error check passes.
	/// </summary>
	private Param.EvRankingData		evrankingdata_ = null;
	/// <summary>
	/// Crane_ and Unit_ are set by the callbacks in SetUserTeamData and passed unchanged as the
	/// "crane" and "unit" transition arguments.
	/// </summary>
	private Param.UserCrane			Crane_ = null;
	private Param.UserUnit[]		Unit_ = null;
	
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
		ColosseumRankingList_ = menuManager_.GetMenuPartsComponent<MenuParts_ColosseumRankingList>("Prefabs/GUI/Menu/Panel_Colosseum_Ranking_List_All");
		
		// メイン GUI の取得.
		mainParts_ = menuManager_.getMainUI().GetComponent<MenuParts_MainUI>();
		// 背景 GUI の取得.
		bgParts_ = menuManager_.GetMenuPartsComponent<MenuParts_MenuBG>("Prefabs/GUI/Menu/Panel_MenuBg");
		// モンスター詳細GUIの取得.
		monsterDetailParts_ = menuManager_.GetMenuPartsComponent<MenuParts_MonsterDetail>("Prefabs/GUI/Menu/Panel_monster_detail");
		// Hidden until a unit icon hold opens it through OnButtonCB_MonsterDetailRoutine.
		monsterDetailParts_.gameObject.SetActive(false);

		// Skips the fetch when args is present and holds "prev_screen_deck_detail"; input stays
		// locked and the loading icon shows only while the request runs.
		if (args == null || !args.ContainsKey("prev_screen_deck_detail")) {
			//データ処理中は操作をできなくしておく
			Input.enable = false;
			
			// 読み込み画面を表示.
			menuManager_.EnableLoadingIcon(true);
			
			//ランキングデータ生成
			yield return StartCoroutine(NetworkUtility.GetRankingData(a => {evrankingdata_ = a;}));
			
			//読み込み画面を非表示
			menuManager_.EnableLoadingIcon(false);
			
			//データ処理が終わったので、操作できる状態に戻す
			Input.enable = true;
		}
		
		// Only a zero error code builds the screen; any other code leaves the list hidden, and
		// execute leaves the screen when the code is negative.
		if (WWWManager.Instance.getError() == 0) {
			
			// 背景の生成.
			yield return StartCoroutine(bgParts_.InitializeParts(args));
			
			//ランキング表示
			ColosseumRankingList_.gameObject.SetActive(true);
			ColosseumRankingList_.SetColosseumRankingData(evrankingdata_);
			// SelectRankingCB handles named button presses, and the unit icon hold callback opens
			// the monster detail overlay.
			ColosseumRankingList_.SetButtonCB(SelectRankingCB);
			ColosseumRankingList_.SetButtonCB_UnitIconHolding(OnButtonCB_MonsterDetail);
			
			//パーツ初期化
			yield return StartCoroutine(ColosseumRankingList_.InitializeParts(args));
			
			// メインメニューに「ランキング」情報を設定.
			mainParts_.SetSubTitleWindowActive(true);
			mainParts_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);
			// The subtitle shows whichever group the list currently displays, and the arrow
			// handlers refresh it after each page change.
			mainParts_.SetSubTitleText(ColosseumRankingList_.GetGroupName());
			mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(4274));
			
		} else {
			ColosseumRankingList_.gameObject.SetActive(false);
		}

		// Started without yield, so InitializeMenu finishes while execute runs alongside.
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
		
		Debug.Log ("MenuScreen ColosseumRanking start.");
		
		// A failed fetch sends the player back to ColosseumSelect with the same argument the back
		// button uses.
		if (WWWManager.Instance.getError () < 0) {
			
			Hashtable args = new Hashtable();
			args.Add("init_draw_ranking_menu", true);
			menuManager_.MenuRequestTransition(MenuManager.eMenuType.ColosseumSelect, args, FadeMng.eType.AllMask, false);
			
			yield break;
		}
		
		// Tutorial 21 is shown only if it has not been played; OnTutorialEndCB records it when it
		// closes.
		if(!GetServer_UserDataMng.CheckTutorialPlayed(21))
		{
			Param_m_tutorial TutorialData = MasterData.getTutorialData(21);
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
		// The callback receives the tutorial_id, which is mapped back to the master row so its id
		// can be saved locally.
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
		
		switch(buttonName)
		{
		case "Arrow_Next":
		{
			// "Arrow_Next" calls setScrollUp and "Arrow_Prev" calls setScrollDown; both then
			// re-read the group name for the subtitle.
			ColosseumRankingList_.setScrollUp();
			mainParts_.SetSubTitleText(ColosseumRankingList_.GetGroupName());
			break;
		}
		case "Arrow_Prev":
		{
			ColosseumRankingList_.setScrollDown();
			mainParts_.SetSubTitleText(ColosseumRankingList_.GetGroupName());
			break;
		}
		case "Button_Sort":
		{
			StartCoroutine(ColosseumRankingList_.MyRanKingSelect());
			break;
		}
		case "Ranking_List_Tip_01":
		{
			// A tapped entry is read from the list part's last choice, and a null choice does
			// nothing.
			Param.GroupRankingData lastChoiceGroupRankingData = ColosseumRankingList_.lastChoiceGroupRankingData;
			if ( lastChoiceGroupRankingData != null ) {
				Debug.Log(lastChoiceGroupRankingData.name + ":" + lastChoiceGroupRankingData.auid);
				StartCoroutine(SetUserTeamData(lastChoiceGroupRankingData));
			}
			
			break;
	}
		default:
			break;
		}
	}
	
	/// <summary>
	/// Locks input, fetches the chosen user's crane and units by auid, then opens the deck detail
	/// screen.
	/// </summary>
	public IEnumerator SetUserTeamData(Param.GroupRankingData groupData)
	{
		//データ処理中は操作をできなくしておく
		Input.enable = false;
		
		// 読み込み画面を表示.
		menuManager_.EnableLoadingIcon(true);
		
		//クレーン・ユニットデータ取得
		yield return StartCoroutine(NetworkUtility.GetRankingUserTeamData(groupData.auid, 
			a => {Crane_ = a;}, 
			b => {Unit_ = b;}));
				
		//読み込み画面を非表示
		menuManager_.EnableLoadingIcon(false);
		
		//データ処理が終わったので、操作できる状態に戻す
		Input.enable = true;
		
		// On a negative error code the coroutine stays on this screen; input and the loading icon
		// have already been restored above.
		if (WWWManager.Instance.getError () < 0)
		{
			yield break;
		}
				
		Hashtable args = new Hashtable();		
		args.Add("back_menu", MenuManager.eMenuType.ColosseumRanking);
		args.Add("crane", Crane_);
		args.Add("unit", Unit_);
		args.Add("str_user_name", groupData.name);
		args.Add("str_assign_group", ColosseumRankingList_.GetGroupName());
		// The displayed rank goes as a string, for example disp_ranking 12 becomes "12".
		args.Add("str_ranking_rank", groupData.disp_ranking.ToString());
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.CraneAndDeckDetail, args, FadeMng.eType.AllMask, false);		
		
	}
	
	private void OnButtonCB_MonsterDetail(Param.UserUnit unit)
	{
		StartCoroutine(OnButtonCB_MonsterDetailRoutine(unit));
	}

	private IEnumerator OnButtonCB_MonsterDetailRoutine(Param.UserUnit unit)
	{
		// A null unit is ignored before any fade starts.
		if (unit == null) {
			yield break;
		}
		
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		// The list is hidden under the mask while the detail routine runs and shown again before
		// fading back in.
		ColosseumRankingList_.gameObject.SetActive(false);
		
		yield return StartCoroutine(monsterDetailParts_.MonsterDetailRoutine(unit, true));
		
		ColosseumRankingList_.gameObject.SetActive(true);
		
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}
}
