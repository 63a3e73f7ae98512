/*
 * Crane list screen on the shared crane lab base: tapping the most recent icon or holding a crane
 * opens the inherited crane detail flow, and the back button returns to the monster list when args
 * carry prevScreenMonster.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MenuScreen_CraneLabCraneList : MenuScreen_CraneLabBase
{
	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));
		
		mainParts_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(4303);
		
		mainParts_.SetScreenInfo(textMsg_.getMessage(40039));
		
		craneSelectParts_.SetSelectCraneCB_ChoiceCrane(OnSelect_ChoiceCrane);
		craneSelectParts_.SetButtonCB_CraneHolding(OnSelect_HoldCrane);

		// Replaces the default back handler from the base, which goes to the crane lab list.
		if (args != null && args.ContainsKey("prevScreenMonster")) {
			mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack_MonsterList);
		}
		
	}
	
	public override void FinalizeMenu(bool isFading)
	{
		base.FinalizeMenu(isFading);
	}
	
	// Click Action
	
	// クレーン詳細へ
	void OnSelect_ChoiceCrane()
	{
		StartCoroutine(craneDetail(craneSelectParts_.GetMostRecentCraneIcon()));
	}
	
	//ホールドしたとき
	void OnSelect_HoldCrane(MenuParts_IconCrane icon)
	{
		// A hold that reports no icon is ignored.
		if(icon != null)
		{
			StartCoroutine(craneDetail(icon));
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
