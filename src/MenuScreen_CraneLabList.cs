/*
 * Crane lab top menu that slides in a list of options and opens the matching crane lab screen on
 * tap. Back goes to the base area, or to the monster list when args carry prevScreenMonster.
 * execute also starts tutorial 13 once, when no tutorial is running and it has not been played,
 * and records it as played when it ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MenuScreen_CraneLabList : MenuScreenBase {
	
	//強化トップ
	private MenuParts_MainUI mainParts_;
	private MenuParts_CraneLabList craneLabListParts_;
	
	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args) {
		//Parts初期化など
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));
		
		GameObject MainUI = menuManager.getMainUI ();
		mainParts_ = MainUI.GetComponent<MenuParts_MainUI>();
		
		mainParts_.GetSubWindowObject().SetActive(true);
		mainParts_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(4307);
		
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40032));
		
		
		// Set first and then overridden below, so only one back target is active.
		mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack);

		if (args != null && args.ContainsKey("prevScreenMonster")) {
			mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack_MonsterList);
		}
		
		// GetMenuParts returns the part's GameObject, which is shown directly without being
		// initialized.
		GameObject MenuBg = menuManager.GetMenuParts<MenuParts_MenuBG>("Prefabs/GUI/Menu/Panel_MenuBg");
		MenuBg.SetActive(true);
		
		
		craneLabListParts_  = menuManager.GetMenuPartsComponent<MenuParts_CraneLabList>("Prefabs/GUI/Menu/Panel_Crane");
		
		yield return StartCoroutine(craneLabListParts_.InitializeParts(args));
		
		craneLabListParts_.gameObject.SetActive(true);
		
		craneLabListParts_.setSelectedCB(buttonCB);
		
		// Neither the slide-in nor execute is awaited, so both keep running after InitializeMenu
		// ends.
		StartCoroutine(craneLabListParts_.slideIn());
		
		//＜強化＞画面起動時の処理
		StartCoroutine(execute());
	}
	
	//＜強化＞起動時の処理
	protected override IEnumerator execute()
	{
		
		//CraneLabList以外のチュートリアル残存対策
		if( Tutorial.Instance.isActive() ) {
			// Any tutorial still active at this point is advanced with -1 before the base execute
			// runs.
			Tutorial.Instance.advanceTutorial(-1);
		}
		
		//TutorialMng呼び出し・実行
		yield return StartCoroutine(base.execute());
		
		if (!Tutorial.Instance.isActive()) {
			
			// 13 is a master row id. Its tutorial_id is what execute receives, and the end
			// callback maps that tutorial_id back to the row id before saving.
			if (!GetServer_UserDataMng.CheckTutorialPlayed(13)) {
				
				Param_m_tutorial mTutorial = MasterData.getTutorialData(13);
				
				if (mTutorial != null) {
					
					Tutorial.Instance.execute(mTutorial.tutorial_id, null);
					Tutorial.Instance.SetTutorialOnDisable(OnTutorialEndCB);
				}
			}
		}
	}
	
	/// <summary>
	/// An unknown tutorial id finds no master row, and nothing is saved.
	/// </summary>
	private void OnTutorialEndCB(int tutorialId) {
		Param_m_tutorial master = MasterData.getTutorialDataFromTutorialId(tutorialId);
		
		if (master != null) {
			LocalSaveData.Instance.UpdateTutorialPlayed(master.id);
		}
	}
	
	
	public override void FinalizeMenu(bool isFading)
	{
		
		mainParts_.GetSubWindowObject().SetActive(false);
		craneLabListParts_.FinalizeParts();
		
	}
	
	// Click Action
	
	//完全な戻るボタン
	public void OnButtonCB_SubWindowBack()
	{
		
		menuManager_.MenuRequestTransition(
										   MenuManager.eMenuType.SelectBaseArea,
										   null,
										   FadeMng.eType.AllMask, false);
	}
	
	
	
	/// <summary>
	/// The click sound plays for any name, including names no case matches, which then do nothing
	/// more.
	/// </summary>
	public void buttonCB(string buttonName) {
		
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		
		switch(buttonName)
		{
			
		case "01_Preset_tip":
			//録装置編成
			//編成メニューを開く
			menuManager_.MenuRequestTransition(
											   MenuManager.eMenuType.CraneLabPresetEdit,
											   null,
											   FadeMng.eType.AllMask, false);
			
			break;
			
		case "02_PowerUp_tip":
			//録装置強化
			//強化メニューを開く
			menuManager_.MenuRequestTransition(
											   MenuManager.eMenuType.CraneLabPowerUp,
											   null,
											   FadeMng.eType.AllMask, false);
			break;

		case "021_Mix_tip":
			menuManager_.MenuRequestTransition(
				MenuManager.eMenuType.CraneLabMix,
				null,
				FadeMng.eType.AllMask, false);
			break;
			
		case "03_Decomposition_tip":
			//録装置分解
			//分解メニューを開く
			menuManager_.MenuRequestTransition(
											   MenuManager.eMenuType.CraneLabDecomposition,
											   null,
											   FadeMng.eType.AllMask, false);
			break;
			
		case "04_List_tip":
			//録装置一覧
			//一覧メニューを開く
			menuManager_.MenuRequestTransition(
											   MenuManager.eMenuType.CraneLabCraneList,
											   null,
											   FadeMng.eType.AllMask, false);
			break;
		}
		
		
		
	}
	
	// モンスター一覧へ戻る
	void OnButtonCB_SubWindowBack_MonsterList()
	{
		menuManager_.MenuRequestTransition(
											   MenuManager.eMenuType.MonsterListSelect,
											   null,
											   FadeMng.eType.AllMask, false);
	}

}
