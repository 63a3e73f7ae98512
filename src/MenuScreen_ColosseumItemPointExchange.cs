/*
 * Runs the colosseum item-point exchange screen. On start it loads its UI parts, wires the list
 * callbacks and shows the items of the user's current exchange schedule, filtered by the sort
 * panel's setting. Tapping an item starts a coroutine that checks the point balance, asks for
 * confirmation, checks holding limits, posts the exchange and then refreshes the cached server
 * data before redrawing the point total. When a monster egg or crane capsule would overflow its
 * box, CheckOverUnitAndCrane keeps prompting until there is room, and the button callbacks release
 * it through the enableExtensionRoutine flag. All dialogs share one common window, so each one
 * sets its pattern, texts and callback again before it appears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Param;

public class MenuScreen_ColosseumItemPointExchange : MenuScreenBase
{
	/// <summary>
	/// The exchange list. Callbacks set in InitializeMenu route its item taps, sort-change button
	/// and icon long-presses back to this screen.
	/// </summary>
	MenuParts_ItemPtExchangeList itemExchangeListParts_;
	MenuParts_MainUI mainParts_;
	MenuParts_CommonWindow commWindowParts_;
	MenuParts_MenuBG bgParts_;
	/// <summary>
	/// The sort/filter panel. It starts hidden, and DrawChangeRoutine waits for it to deactivate
	/// itself before rebuilding the list with the new filter.
	/// </summary>
	MenuParts_ItemExchangeSortPanel itemExchangeSortParts_;
	MenuParts_MonsterDetail monsterDetailParts_;
	MenuParts_CraneDetail craneDetailParts_;

	/// <summary>
	/// Flag for the box-overflow prompt. CheckOverUnitAndCrane sets it true and then spins until a
	/// dialog callback clears it. After that the loop checks capacity again, so it shows the prompt
	/// again if the box is still too small.
	/// </summary>
	bool enableExtensionRoutine;
	/// <summary>
	/// Set by OnButton_ShopLimitDraw and read later by exchangeRoutine to choose the unit-box or
	/// crane-box extension URL and the limit entry to update.
	/// </summary>
	bool isUnitLimitExtend_;

	/// <summary>
	/// Filled by the GetShopLimitInfo callback. Only the first entry of unit_limit or
	/// cranebox_limit is read here, and exchangeRoutine advances its before/after values after each
	/// successful extension.
	/// </summary>
	Param.ShopLimitInfo shopLimitInfo_;

	/// <summary>
	/// The base initialization must finish first, because menuManager_ is read right after it. Each
	/// part is fetched and initialized before the callbacks and texts are applied to it.
	/// </summary>
	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		// The parts below are fetched through menuManager_, so the base class must finish setting
		// it up before any of these lookups run.
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));

		this.itemExchangeListParts_ = this.menuManager_.GetMenuPartsComponent<MenuParts_ItemPtExchangeList>("Prefabs/GUI/Menu/Panel_Colosseum_Exchange_List");
		this.mainParts_ = this.menuManager_.getMainUI().GetComponent<MenuParts_MainUI>();
		this.bgParts_ = this.menuManager_.GetMenuPartsComponent<MenuParts_MenuBG>("Prefabs/GUI/Menu/Panel_MenuBg");
		this.commWindowParts_ = this.menuManager_.GetMenuPartsComponent<MenuParts_CommonWindow>("Prefabs/GUI/Battle/Panel_common_window");
		itemExchangeSortParts_ = this.menuManager_.GetMenuPartsComponent<MenuParts_ItemExchangeSortPanel>("Prefabs/GUI/Menu/Panel_Colosseum_Exchange_Sort");
		monsterDetailParts_ = this.menuManager_.GetMenuPartsComponent<MenuParts_MonsterDetail>("Prefabs/GUI/Menu/Panel_monster_detail");

		craneDetailParts_ = menuManager_.GetMenuPartsComponent<MenuParts_CraneDetail>("Prefabs/GUI/Menu/Panel_Crane_Detail");

		// Hidden until the sort button is pressed. DrawChangeRoutine then opens it with
		// AppearPanel and treats its deactivation as "closed".
		itemExchangeSortParts_.gameObject.SetActive(false);


		//-- コールバック設定などを行います -------------------------------------
		yield return StartCoroutine(this.itemExchangeListParts_.InitializeParts(args));
		yield return StartCoroutine(this.bgParts_.InitializeParts(args));
		yield return StartCoroutine(this.itemExchangeSortParts_.InitializeParts(args));
		yield return StartCoroutine(craneDetailParts_.InitializeParts(args));

		// Started without waiting, unlike the parts above, so the screen carries on while the
		// common window finishes setting itself up.
		StartCoroutine(this.commWindowParts_.InitializeParts(args));

		monsterDetailParts_.gameObject.SetActive(false);

		mainParts_.SetSubTitleWindowActive(true);
		// The sub-window back button leaves for the colosseum select menu (see
		// OnButton_SubWindowBack). Dialog routines save this callback and clear it while they run.
		mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButton_SubWindowBack));
		mainParts_.SetSubTitleText(TextMessage.Instance.getMessage(4275));

		// Shows the point balance cached by the exchange manager. This line reads
		// user_item_point_now without a null check, unlike execute.
		this.itemExchangeListParts_.SetDrawItemPoint(GetServer_UserExchangeItemMng.GetUserItemExchange().user_item_point_now);
		this.itemExchangeListParts_.SetButtonCB_DrawChange(new System.Action(this.OnButtonCB_DrawChange));
		this.itemExchangeListParts_.SetButtonCB_ItemPurchaes(new System.Action<Param_m_exchange_item>(this.OnButtonCB_ClickExchange));
		this.itemExchangeListParts_.SetButtonCB_UnitIconHolding(new System.Action<Param.UserUnit>(this.OnButtonCB_MonsterDetail));
		this.itemExchangeListParts_.SetButtonCB_CraneIconHolding(new System.Action<Param.UserCrane>(this.OnButtonCB_CraneDetail));

		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40061));

		// Not awaited, so InitializeMenu returns while the list is still being built.
		StartCoroutine(this.execute());
	}

	protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());
		Debug.Log("MenuScreen ItemExchange start.");

		// A null info or a negative schedule id means there is no active exchange schedule, and
		// the list is left empty.
		Param.ExchangeInfo exchangeInfo = GetServer_UserExchangeItemMng.GetUserItemExchange();

		if( exchangeInfo == null
			|| exchangeInfo.m_exchange_schedule_id < 0) {
			yield break;
		}

		Param_m_exchange_item[] mExchengeItems = MasterData.getExchangeItemDataFromExchangeScheduleId(exchangeInfo.m_exchange_schedule_id);
		// The raw master items for the schedule are passed through the sort panel's static filter.
		// DrawChangeRoutine repeats these same two steps after the filter changes.
		Param_m_exchange_item[] mExchengeItemsFilter = MenuParts_ItemExchangeSortPanel.ChangeDrawfilter(mExchengeItems);

		yield return StartCoroutine(this.itemExchangeListParts_.StartUpList(mExchengeItemsFilter));
	}

	public override IEnumerator FinalizeTween()
	{
		// Lets the list play its closing animation before the screen tears down.
		yield return StartCoroutine(this.itemExchangeListParts_.EndList());
	}

	/// <summary>
	/// Releases the parts that this screen initialized and keeps hold of.
	/// </summary>
	public override void FinalizeMenu(bool isFading)
	{
		this.bgParts_.FinalizeParts();
		this.itemExchangeListParts_.FinalizeParts();
		this.commWindowParts_.FinalizeParts();
	}

	private void OnButtonCB_ClickExchange(Param_m_exchange_item mExchangeItem)
	{
		StartCoroutine(this.OnButtonCB_ClickExchangeRoutine(mExchangeItem));
	}

	/// <summary>
	/// Handles one exchange from start to finish. Every early exit restores the saved back-button
	/// callback, so the user can leave the screen again afterwards.
	/// </summary>
	private IEnumerator OnButtonCB_ClickExchangeRoutine(Param_m_exchange_item mExchangeItem)
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);

		TextMessage textMsg = TextMessage.Instance;
		Param.ExchangeInfo nowExchangeInfo = GetServer_UserExchangeItemMng.GetUserItemExchange();

		if( nowExchangeInfo == null
			|| nowExchangeInfo.m_exchange_schedule_id < 0) {
			yield break;
		}

		// Saved before being cleared so the player cannot leave the screen while a dialog or a
		// request is in progress.
		MenuParts_MainUI.ButtonCB backButtonTmp = mainParts_.getButtonCB_SubWondowBackButton;
		mainParts_.SetButtonCB_SubWindowButton(null);

		// Only a strictly greater cost is refused. For example, a cost of 500 with 500 points
		// proceeds and leaves 0, while 501 shows the shortage dialog.
		if( mExchangeItem.consume_point > nowExchangeInfo.user_item_point_now) {
			//-- 交換ポイントが足りない
			commWindowParts_.ChangePatten_1Button("common_button_02");
			commWindowParts_.SetButtonCB(null);
			commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_ok));
			commWindowParts_.SetWindowMainText(textMsg.getMessage(4288), string.Empty);
			yield return StartCoroutine(commWindowParts_.AppearCommonWindowPopUp(true));

			while( commWindowParts_.isWindowPopUp_ == true ) {
				yield return null;
			}
			mainParts_.SetButtonCB_SubWindowButton(backButtonTmp);
			yield break;
		}

		// If no incentive master exists for the item, the routine stops quietly with no dialog.
		Param_m_incentive mIncentive = MasterData.getIncentiveFromId(mExchangeItem.m_incentive_id);
		if( mIncentive == null ) {
			mainParts_.SetButtonCB_SubWindowButton(backButtonTmp);
			yield break;
		}

		string mainText = string.Empty;
		string addText = string.Empty;

		// Egg and capsule incentives form one branch, and everything else forms the other. The
		// else-if condition is the exact complement, so exactly one branch builds mainText.
		if( mIncentive.object_type != (int)CommonDefine.Object_Type_Data.Object_Type_Unit_Egg
			&& mIncentive.object_type != (int)CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule ) {
			//-- ボックス系ではないアイテムはそのまま必要ポイントと商品名を表示する

			if( mIncentive.num > 1
				&& mIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone) {
				// The quantity suffix is added only for evolution stones with more than one unit.
				// It is appended to the item name in both the confirmation and the completion
				// text.
				addText = textMsg.castCtrlCode(textMsg.getMessage (4279 ), 1, mIncentive.num.ToString());
			}

			// The point cost is passed to castCtrlCode as argument 1 of the confirmation message,
			// and the item name plus addText as argument 2.
			mainText = textMsg.castCtrlCode(
				textMsg.castCtrlCode(
					textMsg.getMessage(4287),
					1,
					mExchangeItem.consume_point.ToString()),
						2,
						mExchangeItem.name + addText);
		} else if( mIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Unit_Egg
					|| mIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule ) {
			//-- ボックスタイプの場合は付加テキストを付ける

			if( mIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Unit_Egg) {
				// For boxes, addText becomes a line holding the box level (argument 1) and the
				// incentive count (argument 2), wrapped in newlines. If the egg master is missing,
				// no suffix is added.
				Param_m_unit_egg mUnitEgg = MasterData.getUnitEgg(mIncentive.object_id);
				if( mUnitEgg != null ) {
					addText = "\n" +
								textMsg.castCtrlCode(
									textMsg.castCtrlCode(
										textMsg.getMessage(3932),
										1,
										mUnitEgg.lv.ToString()),  //-- モンスターボックスLv x 個
												2,
												mIncentive.num.ToString()) + "\n";
				}
			}

			if( mIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule ) {
				// Same as the egg case, using the crane capsule master's level and text 3933.
				Param_m_crane_capsule mCraneCapsul = MasterData.getCraneCapsule(mIncentive.object_id);
				if( mCraneCapsul != null ) {
					addText = "\n" +
								textMsg.castCtrlCode(
									textMsg.castCtrlCode(
										textMsg.getMessage(3933),
										1,
										mCraneCapsul.lv.ToString()),  //-- クレーンボックスLv x 個
												2,
												mIncentive.num.ToString()) + "\n";
				}
			}

			mainText = textMsg.castCtrlCode(
				textMsg.castCtrlCode(
					textMsg.getMessage(4287),
					1,
					mExchangeItem.consume_point.ToString()),
						2,
						mExchangeItem.name + addText);
		}

		// Yes/No confirmation. The callback is null, so the result is read from selectedButton_
		// once the popup closes.
		commWindowParts_.ChangePatten_2Button();
		commWindowParts_.SetButtonCB(null);
		commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_yes));
		commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_no));
		commWindowParts_.SetWindowMainText(mainText, string.Empty);
		yield return StartCoroutine(commWindowParts_.AppearCommonWindowPopUp(true));

		while( commWindowParts_.isWindowPopUp_ == true ) {
			yield return null;
		}

		// Any choice other than No counts as acceptance.
		if( commWindowParts_.selectedButton_ == MenuParts_CommonWindow.eCommonWindowButtonType.Button_No) {
			mainParts_.SetButtonCB_SubWindowButton(backButtonTmp);
			yield break;
		}

		bool isOver = false;
		// The limit check reports through the lambda. Bell, evolution stone and scrap overflows
		// set isOver to true after an error dialog. Eggs and capsules always report false after
		// the box check. Any other object type reports true, which blocks the exchange without a
		// message.
		yield return StartCoroutine(CheckLimitOver(mIncentive, (bool over) => {
			isOver = over;
		}));

		if( isOver == true) {
			mainParts_.SetButtonCB_SubWindowButton(backButtonTmp);
			yield break;
		}


		// Input stays blocked for the whole server request, so no second tap can start a parallel
		// exchange.
		Input.enable = false;
		yield return StartCoroutine(NetworkUtility.PostItemPtExchangeIncentive(mExchangeItem.id));
		Input.enable = true;

		// A negative error code means the exchange failed. Code -510003 sends the player back to
		// colosseum select with the ranking-menu flag. Any other error just ends the routine.
		if( WWWManager.Instance.getError() < 0) {
			mainParts_.SetButtonCB_SubWindowButton(backButtonTmp);

			if( WWWManager.Instance.getError() == -510003) {
				//-- 交換可能回数上限
				Hashtable arg = new Hashtable();
				arg.Add("init_draw_ranking_menu", true);

				menuManager_.MenuRequestTransition(MenuManager.eMenuType.ColosseumSelect, arg, FadeMng.eType.AllMask, false);
			}
			yield break;
		}

		Input.enable = false;
		// The exchange info is fetched again so the point balance drawn at the end reflects what
		// was spent.
		yield return StartCoroutine(GetServer_UserExchangeItemMng.GetServer_UserExchangeItem());
		Input.enable = true;

		//-- ユーザーデータの再取得
		yield return StartCoroutine(ServerRepossessionUserData(mIncentive));

		//-- ローカルセーブデータの更新
		LocalSaveUpdateGotUnitOrCrane(mIncentive);

		commWindowParts_.ChangePatten_1Button("common_button_02");
		commWindowParts_.SetButtonCB(null);
		commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_ok));
		// The completion text reuses the name plus addText built for the confirmation, so the
		// quantity or box suffix appears again.
		commWindowParts_.SetWindowMainText(textMsg.castCtrlCode(textMsg.getMessage(4292), 1, (mExchangeItem.name + addText)), string.Empty);
		yield return StartCoroutine(commWindowParts_.AppearCommonWindowPopUp(true));

		while( commWindowParts_.isWindowPopUp_ == true ) {
			yield return null;
		}

		//-- 描写の更新
		this.itemExchangeListParts_.SetDrawItemPoint(GetServer_UserExchangeItemMng.GetUserItemExchange().user_item_point_now);
		mainParts_.SetButtonCB_SubWindowButton(backButtonTmp);
	}

	/// <summary>
	/// Reports through the isOver callback whether the exchange must be stopped. The single-button
	/// OK layout is set before the switch, so every limit dialog below only needs its text.
	/// </summary>
	private IEnumerator CheckLimitOver(Param_m_incentive mIncentive, System.Action<bool> isOver)
	{
		if( mIncentive == null) {
			isOver(true);
			yield break;
		}

		commWindowParts_.SetButtonCB(null);
		commWindowParts_.ChangePatten_1Button("common_button_02");
		commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_ok));

		//-- 所持制限値の確認
		switch( (CommonDefine.Object_Type_Data)mIncentive.object_type) {
			case CommonDefine.Object_Type_Data.Object_Type_Bell:
				// Bells, evolution stones and scrap are checked with their own manager helpers for
				// the incoming quantity. If one overflows, an error dialog is shown and the result
				// is true.
				if( GetServer_UserDataMng.checkBellMaxOver(mIncentive.num) == true) {
					//-- ベル持ち数上限オーバー
					commWindowParts_.SetWindowMainText(TextMessage.Instance.getMessage(4290), string.Empty);
					yield return StartCoroutine(commWindowParts_.AppearCommonWindowPopUp(true));

					while( commWindowParts_.isWindowPopUp_ == true) {
						yield return null;
					}

					isOver(true);
					yield break;
				}
				break;
			case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
				if( GetServer_UserItemMng.checkEvoItemMaxOver(mIncentive.object_id, mIncentive.num) == true) {
					//-- 進化石所持数上限オーバー
					commWindowParts_.SetWindowMainText(TextMessage.Instance.getMessage(4289), string.Empty);
					yield return StartCoroutine(commWindowParts_.AppearCommonWindowPopUp(true));

					while( commWindowParts_.isWindowPopUp_ == true) {
						yield return null;
					}

					isOver(true);
					yield break;
				}
				break;
			case CommonDefine.Object_Type_Data.Object_Type_Scrap:
				if( GetServer_UserDataMng.checkScrapMaxOver(mIncentive.num) == true) {
					//-- 錬金ポイント上限オーバー
					commWindowParts_.SetWindowMainText(TextMessage.Instance.getMessage(4291), string.Empty);
					yield return StartCoroutine(commWindowParts_.AppearCommonWindowPopUp(true));

					while( commWindowParts_.isWindowPopUp_ == true) {
						yield return null;
					}

					isOver(true);
					yield break;
				}
				break;
			case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
				// The box check may show prompts and can leave for another menu, but it never
				// reports an overflow. When it returns, capacity has been confirmed or the player
				// has closed the prompt.
				yield return StartCoroutine(CheckOverUnitAndCrane(mIncentive, 1));
				isOver(false);
				break;
			case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
				yield return StartCoroutine(CheckOverUnitAndCrane(mIncentive, 2));
				isOver(false);
				break;
			default:
				// Object types not listed here are refused, so only the five types above can be
				// exchanged.
				isOver(true);
				break;
		}
	}

	/// <summary>
	/// checkType is a bit mask: 1 checks the unit box and 2 checks the crane box. The default of 3
	/// checks both in turn.
	/// </summary>
	private IEnumerator CheckOverUnitAndCrane(Param_m_incentive mIncentive, int checkType = 3)
	{
		//-- ユニットチェック
		if( (checkType & 1) == 1) {
			// Compares the current count plus the incoming quantity against the maximum. For
			// example, 98 units plus 3 gives 101, which is more than a unit_max of 100, so the
			// prompt appears. With 97 units the total is exactly 100 and the loop is skipped.
			while( ((GetServer_UserUnitMng.GetUserUnit().Length + mIncentive.num) > GetServer_UserDataMng.GetUserData().unit_max) ) {
				// Set before the popup so the wait below blocks until a callback clears the flag.
				// OnButton_ShopLimit_YesNo_Routine on No, OnButton_ShopLimitDraw on the maxed-out
				// path, OnButton_CommonWindowCloceShop and the core-stone No button all clear it.
				enableExtensionRoutine = true;

				commWindowParts_.Set3Button_NormalVersion();
				commWindowParts_.ChangePatten_3Button();
				commWindowParts_.SetWindowMainText(TextMessage.Instance.getMessage ((3550)), string.Empty);
				commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left,		TextMessage.Instance.getMessage (3551));
				commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center,	TextMessage.Instance.getMessage (3552));
				commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right,		TextMessage.Instance.getMessage (3553));
				// Three choices: power-up, sale, or box extension. They are handled by
				// UnitBoxOver.
				commWindowParts_.SetButtonCB(new MenuParts_CommonWindow.ButtonCB(OnButtonCB_UnitBoxOver));

				yield return StartCoroutine(commWindowParts_.AppearCommonWindowPopUp());

				while(enableExtensionRoutine)
					yield return null;
			}

			// Cleared again after the loop ends so a later check starts from a known state.
			enableExtensionRoutine = false;

			// Closes whatever prompt is still open before the method returns.
			if(commWindowParts_.gameObject.activeSelf)
				yield return StartCoroutine(commWindowParts_.DisapperCommonWindowPopUp("out"));
		}

		//-- クレーンチェック
		if( (checkType & 2) == 2) {
			// The crane count comes from GetUserCraneInSchedule, compared against crane_max in the
			// same way as the unit check.
			while( ((GetServer_UserCraneMng.GetUserCraneInSchedule().Length + mIncentive.num) > GetServer_UserDataMng.GetUserData().crane_max) ) {
				enableExtensionRoutine = true;

				commWindowParts_.ChangePatten_3Button();
				// The no-button sprite switch is turned off here and restored to true by
				// CraneBoxOver.
				commWindowParts_.Switch2ButtonTypeNoButtonSprite(false);
				commWindowParts_.SetWindowMainText(TextMessage.Instance.getMessage((4450)), string.Empty);
				commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left,		TextMessage.Instance.getMessage(4453));
				commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center,	TextMessage.Instance.getMessage(4451));
				commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right,		TextMessage.Instance.getMessage(4452));
				commWindowParts_.SetButtonCB(new MenuParts_CommonWindow.ButtonCB(OnButtonCB_CraneBoxOver));

				yield return StartCoroutine(commWindowParts_.AppearCommonWindowPopUp());

				while(enableExtensionRoutine)
					yield return null;
			}

			enableExtensionRoutine = false;

			if(commWindowParts_.gameObject.activeSelf)
				yield return StartCoroutine(commWindowParts_.DisapperCommonWindowPopUp("out"));
		}
	}

	private void OnButtonCB_UnitBoxOver(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine(UnitBoxOver(buttonType));
	}

	/// <summary>
	/// Closes the overflow prompt first, then acts on the button. Each choice checks whether its
	/// feature is locked. A locked feature shows the closed-function window and returns home
	/// instead.
	/// </summary>
	private IEnumerator UnitBoxOver(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		yield return StartCoroutine(commWindowParts_.DisapperCommonWindowPopUp("out"));

		switch(buttonType)
		{
			case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left:
				//-- 基礎能力強化画面への推移
				if( ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Team_Upgrade) == true) {
					Sound.Instance.playSe(eSe.c_se2, false, 1f);
					// Waits for the closed-function window to close before the transition home.
					yield return ClosedFuncWindow.Instance.openAndCloseWait();
					menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);
				} else {
					Sound.Instance.playSe(eSe.c_se1, false, 1f);
					menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Monster);
					menuManager_.MenuRequestTransition(MenuManager.eMenuType.MonsterPowerUp, null, FadeMng.eType.AllMask, false);
				}

				break;
			case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center:
				//-- モンスターゲート解放画面への推移
				if( ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Team_Sell) == true) {
					Sound.Instance.playSe(eSe.c_se2, false, 1f);
					yield return ClosedFuncWindow.Instance.openAndCloseWait();
					menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);
				} else {
					Sound.Instance.playSe(eSe.c_se1, false, 1f);
					menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Monster);
					menuManager_.MenuRequestTransition(MenuManager.eMenuType.MonsterSale, null, FadeMng.eType.AllMask, false);
				}

				break;
			case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right:
				//-- モンスターボックス拡張画面への推移
				if( ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Shop_Unitbox) == true) {
					Sound.Instance.playSe(eSe.c_se2, false, 1f);
					yield return ClosedFuncWindow.Instance.openAndCloseWait();
					menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);
				} else {

						Sound.Instance.playSe(eSe.c_se1, false, 1f);
						// Started without waiting. It fetches the shop limits and shows the
						// extension offer in the same common window.
						StartCoroutine(OnButton_ShopLimitDraw(true));

				}
				break;
			default:
				// Any unexpected button type sends the player home.
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);
				break;
		}
	}

	private void OnButtonCB_CraneBoxOver(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine(CraneBoxOver(buttonType));
	}

	private IEnumerator CraneBoxOver(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		// Puts back the button sprite setting that the crane prompt turned off, before the window
		// closes.
		commWindowParts_.Switch2ButtonTypeNoButtonSprite(true);
		yield return StartCoroutine(commWindowParts_.DisapperCommonWindowPopUp("out"));

		// Unlike UnitBoxOver, this switch has no default, so any other button type only closes the
		// window.
		switch(buttonType)
		{
			case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left:
				//-- クレーン合成画面への推移
				if( ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Base_Cranelab_Mix) == true) {
					Sound.Instance.playSe(eSe.c_se2, false, 1f);
					yield return ClosedFuncWindow.Instance.openAndCloseWait();
					menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);
				} else {
					Sound.Instance.playSe(eSe.c_se1, false, 1f);
					menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Base);
					menuManager_.MenuRequestTransition(MenuManager.eMenuType.CraneLabMix, null, FadeMng.eType.AllMask, false);
				}

				break;
			case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center:
				//-- クレーン分解画面への推移
				if( ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Base_Cranelab_Sell) == true) {
					Sound.Instance.playSe(eSe.c_se2, false, 1f);
					yield return ClosedFuncWindow.Instance.openAndCloseWait();
					menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);
				} else {
					Sound.Instance.playSe(eSe.c_se1, false, 1f);
					menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Base);
					menuManager_.MenuRequestTransition(MenuManager.eMenuType.CraneLabDecomposition, null, FadeMng.eType.AllMask, false);
				}

				break;
			case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right:
				//-- クレーンボックス拡張画面への推移
				if( ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Shop_Cranebox) == true) {
					Sound.Instance.playSe(eSe.c_se2, false, 1f);
					yield return ClosedFuncWindow.Instance.openAndCloseWait();
					menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);
				} else {

						Sound.Instance.playSe(eSe.c_se1, false, 1f);
						// false selects the crane box in OnButton_ShopLimitDraw.
						StartCoroutine(OnButton_ShopLimitDraw(false));

				}
				break;
		}
	}

	/// <summary>
	/// Fetches the shop limit info, then offers an extension if before and after differ. If they
	/// are equal, it reports the limit as reached and releases the overflow loop. The TotalPayment
	/// result is ignored.
	/// </summary>
	private IEnumerator OnButton_ShopLimitDraw(bool isUnitBox)
	{
		int before = 0;
		int after  = 0;
		string dialogMsg = string.Empty;
		TextMessage textMsg = TextMessage.Instance;

		// Stored before the request so exchangeRoutine knows later which box to extend.
		isUnitLimitExtend_ = isUnitBox;	//-- フラグだけはここで処理しておく

		Input.enable = false;
		menuManager_.EnableLoadingIcon(true);
		yield return StartCoroutine(NetworkUtility.GetShopLimitInfo(new System.Action<Param.ShopLimitInfo>((Param.ShopLimitInfo a) => {
			shopLimitInfo_ = a;
		}), new System.Action<Param.TotalPayment>((Param.TotalPayment b) => {}) ));

		menuManager_.EnableLoadingIcon(false);
		Input.enable = true;

		if(commWindowParts_.gameObject.activeSelf)
			yield return StartCoroutine(commWindowParts_.DisapperCommonWindowPopUp("out"));

		if(isUnitBox) {
			dialogMsg = textMsg.getMessage(5050);
			                          before = shopLimitInfo_.unit_limit[0].before_num;
			                          after = shopLimitInfo_.unit_limit[0].after_num;
			} else {
				dialogMsg = textMsg.getMessage(5060);
				before = shopLimitInfo_.cranebox_limit[0].before_num;
				after = shopLimitInfo_.cranebox_limit[0].after_num;
		}

		// The counts are placed into the message only when both are positive. Otherwise the
		// template is shown as it is.
		if(before > 0 && after > 0)
			dialogMsg = textMsg.castCtrlCode( textMsg.castCtrlCode ( dialogMsg, 1, before.ToString()), 2, after.ToString());

		// Equal before and after values mean there is nothing more to extend, so the else branch
		// shows the limit message instead of a Yes/No offer.
		if(before != after) {
			commWindowParts_.SetWindowMainText(dialogMsg, string.Empty);
			commWindowParts_.ChangePatten_2Button();
			commWindowParts_.SetButtonCB(new MenuParts_CommonWindow.ButtonCB(OnButton_ShopLimit_YesNo));
			commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_yes));
			commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_no));
			StartCoroutine(commWindowParts_.AppearCommonWindowPopUp());
		} else {
			string limitMsg = string.Empty;
			if(isUnitBox) {
				limitMsg = TextMessage.Instance.getMessage(5052);
			} else {
				limitMsg = TextMessage.Instance.getMessage(5062);
			}
			commWindowParts_.SetWindowMainText(limitMsg, string.Empty);
			commWindowParts_.ChangePatten_1Button("common_button_02");
			commWindowParts_.SetButtonCB(null);
			commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_ok));
			StartCoroutine(commWindowParts_.AppearCommonWindowPopUp(true));

			while(commWindowParts_.isWindowPopUp_ == true)
				yield return null;

			// With no extension possible, the overflow loop is released. It will check capacity
			// again and prompt once more if still full.
			enableExtensionRoutine = false;
			yield break;
		}
	}

	private void OnButton_ShopLimit_YesNo(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine(OnButton_ShopLimit_YesNo_Routine(buttonType));
	}

	/// <summary>
	/// Yes runs the extension if the shop box feature is open and at least one core stone is held.
	/// No plays the cancel sound and releases the overflow loop.
	/// </summary>
	private IEnumerator OnButton_ShopLimit_YesNo_Routine(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		if(buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes) {
			if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Shop_Unitbox)) {
				Sound.Instance.playSe(eSe.c_se2, false, 1f);
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);
			} else {
				Sound.Instance.playSe(eSe.c_se1, false, 1f);

				// When this returns true the not-enough dialog is already showing and its callback
				// takes over. Otherwise the extension request starts.
				if(openNotEnoughCoreStone(1)) {
					yield break;
				}
				StartCoroutine(exchangeRoutine());

			}
		} else {
			Sound.Instance.playSe(eSe.c_se2, false, 1f);
			enableExtensionRoutine = false;
		}
	}

	/// <summary>
	/// Returns true after showing a dialog that offers the shop when free plus paid core stones are
	/// fewer than need_num. For example, 0 free and 0 paid against a need of 1 shows the dialog. It
	/// returns false without any UI when there are enough.
	/// </summary>
	private bool openNotEnoughCoreStone(int need_num)
	{
		Param.UserData cd = GetServer_UserDataMng.GetUserData();
		int userCoreStone = cd.free_corestone_now + cd.pay_corestone_now;

		if(userCoreStone >= need_num)
			return false;

			commWindowParts_.SetWindowMainText(TextMessage.Instance.getMessage((int)TextMessage.eID.exchange_0), string.Empty);
			commWindowParts_.ChangePatten_2Button();
			commWindowParts_.SetButtonCB(new MenuParts_CommonWindow.ButtonCB(OnButton_CommonWindow_NotEnoughCoreStone));
			commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_yes));
			commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_no));
			StartCoroutine(commWindowParts_.AppearCommonWindowPopUp());

		return true;
	}

	/// <summary>
	/// Yes with the shop open leaves for the shop list. Yes with the shop locked, or No, releases
	/// the overflow loop so the capacity check runs again.
	/// </summary>
	private void OnButton_CommonWindow_NotEnoughCoreStone(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		if(buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes) {
			if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Shop)) {
				StartCoroutine(commWindowParts_.DisapperCommonWindowPopUp("out"));
				Sound.Instance.playSe(eSe.c_se2, false, 1f);
				enableExtensionRoutine = false;
				ClosedFuncWindow.Instance.openAndCloseWait();
				return;
			}

			StartCoroutine(commWindowParts_.DisapperCommonWindowPopUp("out"));
			Sound.Instance.playSe(eSe.c_se1, false, 1f);

				menuManager_.MenuRequestTransition(MenuManager.eMenuType.ShopListSelect, null, FadeMng.eType.AllMask, false);
		} else {
			Sound.Instance.playSe(eSe.c_se2, false, 1f);
			enableExtensionRoutine = false;
		}
	}

	/// <summary>
	/// Calls the extension endpoint for the box chosen earlier. On success it advances the cached
	/// limits by one step and shows the new capacity. OK then releases the overflow loop through
	/// OnButton_CommonWindowCloceShop.
	/// </summary>
	private IEnumerator exchangeRoutine()
	{
		string url;

		if(isUnitLimitExtend_) {
			url = URL.SHOP_UNIT_EXTEND;
		} else {
			url = URL.SHOP_CRANEBOX_EXTEND;
		}

		TextMessage textMsg = TextMessage.Instance;

		Input.enable = false;
		yield return StartCoroutine(NetworkUtility.shopExtendCommon(url));
		Input.enable = true;

		// HTTP応答正常確認
		if (WWWManager.Instance.getError() >= 0) {
			commWindowParts_.ChangePatten_1Button("common_button_02");
			commWindowParts_.SetButtonCB(new MenuParts_CommonWindow.ButtonCB(OnButton_CommonWindowCloceShop));
			commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_ok));

			int diff = 0;

			if(isUnitLimitExtend_) {
				// 購入可能数をインクリメント
				diff = shopLimitInfo_.unit_limit[0].after_num - shopLimitInfo_.unit_limit[0].before_num;

				shopLimitInfo_.unit_limit[0].before_num = shopLimitInfo_.unit_limit[0].after_num;
				                                       shopLimitInfo_.unit_limit[0].after_num += diff;
				                                   commWindowParts_.SetWindowMainText(textMsg.castCtrlCode(textMsg.getMessage(5051), 1, shopLimitInfo_.unit_limit[0].before_num.ToString()), string.Empty);
			} else {
				diff = shopLimitInfo_.cranebox_limit[0].after_num - shopLimitInfo_.cranebox_limit[0].before_num;

				shopLimitInfo_.cranebox_limit[0].before_num = shopLimitInfo_.cranebox_limit[0].after_num;
				shopLimitInfo_.cranebox_limit[0].after_num += diff;
				commWindowParts_.SetWindowMainText(textMsg.castCtrlCode(textMsg.getMessage(5061), 1, shopLimitInfo_.cranebox_limit[0].before_num.ToString()), string.Empty);
			}
				// Refreshes the top status bar from the cached user data, since the extension
				// changes it.
				menuManager_.getMainUI().GetComponent<MenuParts_MainUITopStatus>().SetUserParameter(GetServer_UserDataMng.GetUserData());
			StartCoroutine(commWindowParts_.AppearCommonWindowPopUp());
		}
		//-- エラー処理
		else {
			// Any negative error code goes to the shared communication error handler.
			yield return (CommErrorWindow.Instance.errorCheck(WWWManager.Instance.getError()));
		}
	}

	/// <summary>
	/// Closing the success dialog clears the flag, and the overflow loop re-reads unit_max or
	/// crane_max.
	/// </summary>
	private void OnButton_CommonWindowCloceShop(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		enableExtensionRoutine = false;
	}

	/// <summary>
	/// Records the unit or crane contained in an exchanged egg or capsule as obtained in local save
	/// data, adding it only if it is not already there. Other types are ignored.
	/// </summary>
	private void LocalSaveUpdateGotUnitOrCrane(Param_m_incentive mIncentive)
	{
		if( mIncentive == null) {
			return;
		}

		switch( (CommonDefine.Object_Type_Data)mIncentive.object_type) {
			case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
				Param_m_unit_egg mUnitEgg = MasterData.getUnitEgg(mIncentive.object_id);
				if( mUnitEgg != null) {
					if( LocalSaveData.Instance.isGotUnit(mUnitEgg.m_unit_id) == false) {
						LocalSaveData.Instance.addGotUnitId(mUnitEgg.m_unit_id, true);
					}
				}

				break;
			case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
				Param_m_crane_capsule mCraneCapsule = MasterData.getCraneCapsule(mIncentive.object_id);
				if( mCraneCapsule != null) {
					if( LocalSaveData.Instance.isGotCrane(mCraneCapsule.m_crane_id) == false) {
						LocalSaveData.Instance.addGotCraneId(mCraneCapsule.m_crane_id, true);
					}
				}

				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Refetches only the server data that the exchanged object type can change, with input blocked
	/// during each request. Bells and scrap also refresh the top status bar.
	/// </summary>
	private IEnumerator ServerRepossessionUserData(Param_m_incentive mIncentive)
	{
		if( mIncentive == null) {
			yield break;
		}

		switch( (CommonDefine.Object_Type_Data)mIncentive.object_type) {
			case CommonDefine.Object_Type_Data.Object_Type_Bell:
			case CommonDefine.Object_Type_Data.Object_Type_Scrap:
				Input.enable = false;
				yield return StartCoroutine(GetServer_UserDataMng.GetServer_UserData(true, false));
				this.mainParts_.GetComponent<MenuParts_MainUITopStatus>().SetUserParameter();
				Input.enable = true;
				break;
			case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
				Input.enable = false;
				yield return StartCoroutine(GetServer_UserItemMng.GetServer_UserItem(false));
				Input.enable = true;
				break;
			case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
				Input.enable = false;
				yield return StartCoroutine(GetServer_UserUnitMng.GetServer_UserUnits(false));
				Input.enable = true;
				break;
			case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
				Input.enable = false;
				yield return StartCoroutine(GetServer_UserCraneMng.GetServer_UserCrane(true, true, false));
				Input.enable = true;
				break;
			default:
				yield break;
		}
	}

	private void OnButtonCB_DrawChange()
	{
		StartCoroutine(this.DrawChangeRoutine());
	}

	/// <summary>
	/// Opens the sort panel, waits for it to close itself, then rebuilds the list with the newly
	/// filtered items. The back button is disabled while the panel is open.
	/// </summary>
	private IEnumerator DrawChangeRoutine()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);

		yield return StartCoroutine(this.itemExchangeSortParts_.AppearPanel());

		MenuParts_MainUI.ButtonCB backButtonCb = mainParts_.getButtonCB_SubWondowBackButton;
		mainParts_.SetButtonCB_SubWindowButton(null);

		// The panel deactivating its own GameObject is the only signal that it has closed.
		while(itemExchangeSortParts_.gameObject.activeSelf ) {
			yield return null;
		}

		mainParts_.SetButtonCB_SubWindowButton(backButtonCb);

		Param.ExchangeInfo exchangeInfo = GetServer_UserExchangeItemMng.GetUserItemExchange();

			if( exchangeInfo == null
				|| exchangeInfo.m_exchange_schedule_id < 0) {
				yield break;
			}

		Param_m_exchange_item[] mExchangeItems = MasterData.getExchangeItemDataFromExchangeScheduleId(exchangeInfo.m_exchange_schedule_id);
		Param_m_exchange_item[] mExchangeItemsFilter = MenuParts_ItemExchangeSortPanel.ChangeDrawfilter(mExchangeItems);

		// The old list is closed before the draw type is reapplied and the new items are loaded.
		yield return StartCoroutine(this.itemExchangeListParts_.EndList());

		this.itemExchangeListParts_.SetDrawListType();

		yield return StartCoroutine(this.itemExchangeListParts_.StartUpList(mExchangeItemsFilter));
	}

	private void OnButtonCB_MonsterDetail(Param.UserUnit unit)
	{
		StartCoroutine(this.OnButtonCB_MonsterDetailRoutine(unit));
	}

	/// <summary>
	/// Fills in gauge_lvup on the passed unit before showing its details. The per-level attack gain
	/// times (level - 1) gives 0 at level 1, and 4 × 5 = 20 at level 6.
	/// </summary>
	private IEnumerator OnButtonCB_MonsterDetailRoutine(Param.UserUnit unit)
	{
		if (unit == null) {
			yield break;
		}

		unit.gauge_lvup = GetServer_UserUnitMng.CalcPowerUpUnitOneLevelAttack(unit) * (unit.level - 1);

		Sound.Instance.playSe(eSe.c_se1, false, 1f);

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		// The list is hidden behind the fade so that only the detail panel is visible, and shown
		// again after the detail routine returns.
		this.itemExchangeListParts_.gameObject.SetActive(false);

		yield return StartCoroutine(this.monsterDetailParts_.MonsterDetailRoutine(unit, true));

		this.itemExchangeListParts_.gameObject.SetActive(true);
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	private void OnButtonCB_CraneDetail(Param.UserCrane crane)
	{
		StartCoroutine(this.CraneDetailRoutine(crane));
	}

	/// <summary>
	/// Shows the crane detail behind fades. It hides the sub-window and list, then waits for the
	/// player to finish and calls updateLock. Finally it restores the previous screen-info message
	/// by its saved id.
	/// </summary>
	private IEnumerator CraneDetailRoutine(Param.UserCrane crane)
	{
		if( crane == null) {
			yield break;
		}

		Sound.Instance.playSe(eSe.c_se1, false, 1f);

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		craneDetailParts_.gameObject.SetActive(true);

		mainParts_.GetSubWindowObject().SetActive(false);
		this.itemExchangeListParts_.gameObject.SetActive(false);

		// Saved so the original screen-info text can be restored after the temporary detail text.
		int infoID = mainParts_.GetScreenInfoMessageID();
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40000));

		yield return StartCoroutine(craneDetailParts_.setDetail(crane, true, false));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));

		yield return StartCoroutine(craneDetailParts_.wait(false));

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		yield return StartCoroutine(craneDetailParts_.updateLock());

		craneDetailParts_.FinalizeParts();

		mainParts_.GetSubWindowObject().SetActive(true);

		craneDetailParts_.gameObject.SetActive(false);
		this.itemExchangeListParts_.gameObject.SetActive(true);
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(infoID));

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	/// <summary>
	/// Returns to colosseum select with the ranking-menu flag set, the same transition used when
	/// the server returns -510003.
	/// </summary>
	private void OnButton_SubWindowBack()
	{
		Hashtable arg = new Hashtable();
		arg.Add("init_draw_ranking_menu", true);
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.ColosseumSelect, arg, FadeMng.eType.AllMask, false);
	}
}
