/*
 * Crane decomposition screen built on the shared crane lab base. It forces the decomposition list
 * part. When the player confirms a selection, it first warns if any crane has rarity 3 or more,
 * then shows the price confirmation. On yes, decompositionRoutine sends the sale request, rebuilds
 * and re-sorts the list and re-registers its callbacks. Input is disabled during the request and
 * during a sort apply.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MenuScreen_CraneLabDecomposition : MenuScreen_CraneLabBase
{
	private MenuParts_CommonWindow commonWindow_;
	private MenuParts_DecompositionCraneSelect decompositionCraneSelectParts_;
	
	private List<Param.UserCrane> sellCranes_;
	
	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		// 強化と共通のため、例外処理としてフラグを立てておく
		args["Panel_monster_parts_list"] = true;
		
		// The flag written above goes into the caller's Hashtable, so args must not be null; it
		// makes the base fetch the decomposition list part.
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));
		
		mainParts_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(4302);
		
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40038));
		
		// The cast holds because the flag made the base fetch this part type.
		decompositionCraneSelectParts_ = (MenuParts_DecompositionCraneSelect)craneSelectParts_;
		
		commonWindow_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindow>("Prefabs/GUI/Battle/Panel_common_window");
		// Not awaited, so the window's setup may still be running when InitializeMenu returns.
		StartCoroutine(commonWindow_.InitializeParts(args));
		
		setDecompositionButtonCB();
		
	}
	
	private void setDecompositionButtonCB()
	{
		decompositionCraneSelectParts_.SetButtonCB_CraneHolding(OnSelect_CraneHold);
		decompositionCraneSelectParts_.SetButtonCB_DecompositionCraneSelect(OnDecompositionCraneSelect);
	}
	
	public override void FinalizeMenu(bool isFading)
	{
		base.FinalizeMenu(isFading);
	}
	
	// Click Action
	
	
	void OnSelect_CraneHold(MenuParts_IconCrane crane)
	{
		StartCoroutine(craneDetail(crane, false));
	}
	
	/// <summary>
	/// Same flow as the base craneDetail, plus a recolor before the final fade-in: the icons are
	/// set gray when the selection is at its maximum and white otherwise.
	/// </summary>
	protected override IEnumerator craneDetail(MenuParts_IconCrane iconCrane, bool bResetSelectedCrane = true) {
		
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
		
		if (craneSelectParts_.IsSelectedCraneMax()) {
			craneSelectParts_.SetAllUnitIconChangeColor(Color.gray);
		} else {
			craneSelectParts_.SetAllUnitIconChangeColor(Color.white);
		}
		
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
	}
	
	/// <summary>
	/// The scan stops at the first crane whose master rarity is 3 or more. For rarities 1, 2, 4 the
	/// third crane triggers the rare warning; an empty list or one with no such crane goes straight
	/// to the price check. The list is kept in sellCranes_ for decompositionRoutine.
	/// </summary>
	private void OnDecompositionCraneSelect(List<Param.UserCrane> cranes)
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		bool containsSpecies = false;
		foreach( Param.UserCrane item in cranes)
		{
			Param_m_crane data = MasterData.getCraneData (item.m_crane_id);
			
			if( data.crane_rarity >= 3 )
			{
				containsSpecies = true;
				break;
			}
		}
		
		sellCranes_ = cranes;
		
		if (containsSpecies)
		{
			commonWindow_.SetWindowMainText(textMsg_.getMessage(4387), string.Empty);
			
			commonWindow_.ChangePatten_2Button();
			commonWindow_.SetButtonCB(OnButton_CommonWindow_RareCheck);
			commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg_.getMessage((int)TextMessage.eID.eID_menu_common_yes));
			commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg_.getMessage((int)TextMessage.eID.eID_menu_common_no));
			StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
		}
		else
		{
			StartCoroutine(UsualCheckWindow(false));
		}
		
	}


	/// <summary>
	/// Yes moves on to the price check, which closes this popup first; any other button just closes
	/// it.
	/// </summary>
	public void OnButton_CommonWindow_RareCheck(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		if (buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes) {
			Sound.Instance.playSe(eSe.c_se1, false, 1f);
			StartCoroutine(UsualCheckWindow(true));
		} 
		else
		{
			Sound.Instance.playSe(eSe.c_se2, false, 1f);
			StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
		}
	}


	/// <summary>
	/// Closing the rare popup is awaited before the same window is refilled. Message 4388 gets
	/// control code 1 replaced by the selection's decomposition price.
	/// </summary>
	public IEnumerator UsualCheckWindow(bool fromRare)
	{
		if(fromRare == true)
		{
			yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
		}

		string str = textMsg_.getMessage(4388);
		str = textMsg_.castCtrlCode(str, 1, decompositionCraneSelectParts_.deconpositePrice.ToString());
		
		commonWindow_.SetWindowMainText(str, string.Empty);

		commonWindow_.ChangePatten_2Button();
		commonWindow_.SetButtonCB(OnButton_CommonWIndow_usualCheck);
		commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg_.getMessage((int)TextMessage.eID.eID_menu_common_yes));
		commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg_.getMessage((int)TextMessage.eID.eID_menu_common_no));
		StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
		
	}

	public void OnButton_CommonWIndow_usualCheck(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		if (buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes) {

			Sound.Instance.playSe(eSe.c_se1, false, 1f);
			StartCoroutine(decompositionRoutine());

		} else {
			Sound.Instance.playSe(eSe.c_se2, false, 1f);
			StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
		}
		
	}
	
	/// <summary>
	/// The sale request is started without waiting, so the list's scroll tween runs alongside it;
	/// the Coroutine handle is awaited afterwards. Input and the loading icon are restored before
	/// the list is finalized and rebuilt with null args. After that, the callbacks are set again
	/// and the list is re-sorted.
	/// </summary>
	IEnumerator decompositionRoutine()
	{
		yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));

		Input.enable = false;// 分解中は操作を受け付けないように無効
		menuManager_.EnableLoadingIcon(true);// ローディングアイコン表示
		// 分解開始(この中でウインドウの表示)
		Coroutine coroutine = StartCoroutine(GetServer_UserCraneMng.SetServer_SellCranePreset(sellCranes_));
		yield return StartCoroutine(craneSelectParts_.StartScrollTween());
		// 分解が終わるまで待つ
		yield return coroutine;

		menuManager_.EnableLoadingIcon(false);// ローディングアイコン非表示
		Input.enable = true;// 分解終わったので受付再開
		
		decompositionCraneSelectParts_.FinalizeParts();// いったんオールクリア
		
		// 分解後の状態で一覧を表示する
		yield return StartCoroutine(decompositionCraneSelectParts_.InitializeParts((Hashtable)null));
		
		Sound.Instance.playSe(eSe.b_se31, false, 1f);//分解効果音
		
		// クレーン一覧部品のボタン設定しなおし
		setButtonCB();
		setDecompositionButtonCB();
		
		yield return StartCoroutine(executeSort(true));
		
		yield return StartCoroutine(craneSelectParts_.EndScrollTween());
		// クレーン分解で通信エラー
		if(WWWManager.Instance.getError() < 0)
		{
			// A negative value from getError marks a failed request; the error window is shown
			// only after the list has been rebuilt.
			yield return CommErrorWindow.Instance.errorCheck(WWWManager.Instance.getError());
		} 
		
	}
	
	
	/// <summary>
	/// Input stays off for the whole base sort. The list's button state is then updated for the new
	/// order before input is turned back on.
	/// </summary>
	protected override IEnumerator SortApplyButton()
	{
		Input.enable = false;
		
		yield return StartCoroutine(base.SortApplyButton());
		
		decompositionCraneSelectParts_.updateButtonEnable();
		
		Input.enable = true;
	}
}
