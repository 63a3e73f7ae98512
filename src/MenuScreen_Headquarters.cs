/*
 * Runs a menu screen that opens the sub-window with a back button, shows the menu background, and
 * hands setup and teardown to a rebuild panel. InitializeMenu waits for base setup and the panel's
 * InitializeParts, then starts execute, which may launch tutorial 12 if it is not yet recorded as
 * played. Update passes WaitControl steps of an active tutorial to the panel. FinalizeMenu hides
 * the sub-window and finalizes the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuScreen_Headquarters : MenuScreenBase
{
	private MenuParts_MainUI mainParts_;
	private MenuParts_Rebuild rebuildParts_;

	private TextMessage textMsg_;
	private Tutorial tutorial_;
	
	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));
		
		textMsg_ = TextMessage.Instance;

		GameObject MainUI = menuManager.getMainUI();

		mainParts_ = MainUI.GetComponent<MenuParts_MainUI>();
		mainParts_.GetSubWindowObject().SetActive(true);
		mainParts_.GetSubWindowLabel().text = textMsg_.getMessage(4000);
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40031));
		mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButtonCB_SubWindowBack));

		GameObject MenuBg = menuManager.GetMenuParts<MenuParts_MenuBG>("Prefabs/GUI/Menu/Panel_MenuBg");
		MenuBg.SetActive(true);

		rebuildParts_ = menuManager.GetMenuPartsComponent<MenuParts_Rebuild>("Prefabs/GUI/Menu/Panel_Rebuild");
		// Awaited so the panel is ready before execute can start the tutorial.
		yield return StartCoroutine(rebuildParts_.InitializeParts(args));

        // Set after rebuildParts_, so Update's null check on tutorial_ also keeps it from touching
        // an unset rebuildParts_.
        tutorial_ = Tutorial.Instance;
		StartCoroutine(execute());
    }
	
	protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());

        // 本拠地紹介
		if (!GetServer_UserDataMng.CheckTutorialPlayed(12)) {
			Param_m_tutorial mTutorial = MasterData.getTutorialData(12);
			if (mTutorial != null) {
                Tutorial.Instance.execute(mTutorial.tutorial_id, null);
                // When the tutorial is disabled, OnTutorialEndCB records it as played.
                Tutorial.Instance.SetTutorialOnDisable(OnTutorialEndCB);
            }
		}
	}
	
	private void OnTutorialEndCB(int tutorialId)
	{
        Param_m_tutorial pTutorialData = MasterData.getTutorialDataFromTutorialId(tutorialId);
		if (pTutorialData != null) {
			// Records id 12 whatever tutorialId ended, provided master data has an entry for it.
			LocalSaveData.Instance.UpdateTutorialPlayed(12);
		}
	}
	
	public override void FinalizeMenu(bool isFading)
	{
		mainParts_.GetSubWindowObject().SetActive(false);
		rebuildParts_.FinalizeParts();
	}

	public void OnButtonCB_SubWindowBack()
	{
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.SelectBaseArea, null, FadeMng.eType.AllMask, false);
	}

    void Update()
    {
        if (tutorial_ != null && tutorial_.isActive())
        {
            if( tutorial_.eNowCommond_ == eTutorialCommand.WaitControl ) {
                rebuildParts_.TutorialUpdate();
                // Advances the tutorial right after the panel's update, so each WaitControl step
                // is handled on the frame it is seen.
                tutorial_.advanceTutorial(-1);
            }
        }
    }
}
