/*
 * Drives the colosseum mode-selection menu. On entry it can refresh event, ranking and exchange
 * data from the server, then fetches its sub-panels from the MenuManager and slides the right one
 * in: mode select, ranking select, competition and cooperation select, private-word entry and
 * popups. Button callbacks from each panel slide panels in and out, rewrite the screen caption and
 * re-point the shared sub-window back button so that back returns one level. They end by
 * requesting a battle or ranking menu, passing a Hashtable of matching options. When args carry a
 * finished battle's results, a result routine builds the reward message, runs the friend-request
 * panel and replaces the normal entry flow. The ranking panel's enter or do-not-enter state and
 * its one-time notices come from the shared event and ranking managers plus per-event flags in
 * LocalSaveData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Param;

public class MenuScreen_ColosseumSelect : MenuScreenBase
{
	/// <summary>
	/// Shared main UI; its sub-window back button callback is swapped for each panel and is saved,
	/// cleared and restored around popups.
	/// </summary>
	MenuParts_MainUI mainParts_ = null;
	MenuParts_ColosseumSelect colosseumSelectParts_ = null;
	MenuParts_CompetitionSelect CompetitionSelect_ = null;
	/// <summary>
	/// Its selection callback is not fixed at init: buttonCB binds CooperationSelectCB and the
	/// ranking join path binds CooperationRankingSelectCB to the same panel.
	/// </summary>
	MenuParts_CooperationSelect CooperationSelect_ = null;

	/// <summary>
	/// Set only when a result is shown; holds the plain, ranking or group-battle friend panel, and
	/// later calls use whichever was stored last.
	/// </summary>
	MenuParts_ResultFriend friendParts_ = null;
	MenuParts_PrivateWord privateWordParts_ = null;
	/// <summary>
	/// Small popup with an automatic close, used when the private word is rejected.
	/// </summary>
	MenuParts_CommonWindowSmall privateWordErrorWindow_ = null;
	MenuParts_SelectRanking SelectRanking_ = null;

	/// <summary>
	/// Single popup shared by every result, error and notice window here; each user resets its
	/// callback, button and text before showing it and then polls isWindowPopUp_.
	/// </summary>
	MenuParts_CommonWindow commWindowParts_ = null;

	/// <summary>
	/// Menu the top-level back button returns to; replaced by args["back_menu_type"], which must
	/// hold a MenuManager.eMenuType or the cast throws.
	/// </summary>
	MenuManager.eMenuType backMenuType_ = MenuManager.eMenuType.SelectBaseArea;

	/// <summary>
	/// Picks the destination in OnButton_PrivateWord: true after CooperationSelectCB (GroupBattle),
	/// false after CompetitionSelectCB and on each InitializeMenu (Colosseum).
	/// </summary>
	bool isChoiceCooperation_ = false;

	/// <summary>
	/// Order matters: server data is refreshed before any panel reads GetRankingInfo or
	/// GetEventInfoData, and panels are fetched before the result routines use them. A result in
	/// args ends this coroutine through yield break, so InitialDrawRankingMenu and execute() are
	/// not started on that path.
	/// </summary>
	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));
		if (args != null && args.ContainsKey("back_menu_type"))
		{
			backMenuType_ = (MenuManager.eMenuType)args["back_menu_type"];
		}
		//ランキング初回取得処理
		if (args != null && args.ContainsKey("init_draw_ranking_menu"))
		{
			//サーバにリクエスト投げるフラグが立っているか
			if(GetServer_RankingInfoMng.GetServer_RankingInfoFlag() == true || args.ContainsKey("to_call_ranking_info") == true)
			{
				// Input is blocked for the length of each server request and re-enabled right
				// after it.
				Input.enable = false;
				//ランキング期間中か確認する
				yield return StartCoroutine(GetServer_EventInfoMng.GetServer_EventInfo(false));
				Input.enable = true;
				Param.HomeInfoData hmInfo =  GetServer_EventInfoMng.GetEventInfoData();
				if(hmInfo != null)
				{
					Param.EventData[] evData = hmInfo.event_data;
					if(evData != null && evData.Length > 0)
					{
						// Only the first ranking-type event currently in period triggers the
						// ranking request; the break keeps it to one request.
						foreach(Param.EventData ev in evData)
						{
							if(ev.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Colosseum_Ranking && GetServer_EventInfoMng.isinEvent(ev))
							{
								//ランキング中なのでランキング情報が欲しい
								Input.enable = false;
								yield return StartCoroutine(GetServer_RankingInfoMng.GetServer_RankingInfo(false));
								Input.enable = true;
								break;
							}
						}
					}
				}
			}
			/* ランキングバトル報酬獲得チェック、問い合わせを行う */
			yield return StartCoroutine(GetServer_UserExchangeItemMng.GetServer_UserExchangeItem());
		}

		GameObject MainUI = menuManager.getMainUI();
		mainParts_ = MainUI.GetComponent<MenuParts_MainUI>();
		mainParts_.GetSubWindowObject().SetActive(true);
		mainParts_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(4200); //闘技場
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40063));//対戦モード選択
		mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack);
		GameObject MenuBg = menuManager.GetMenuParts<MenuParts_MenuBG>("Prefabs/GUI/Menu/Panel_MenuBg");
		MenuBg.SetActive(true);

		//colosseumSelect
		colosseumSelectParts_ = menuManager.GetMenuPartsComponent<MenuParts_ColosseumSelect>("Prefabs/GUI/Menu/Panel_Colosseum_select");
		// Only the mode-select panel is awaited; the panels below initialize concurrently, and
		// their callbacks are bound as soon as their coroutines start.
		yield return StartCoroutine(colosseumSelectParts_.InitializeParts(args));
		colosseumSelectParts_.gameObject.SetActive(true);
		colosseumSelectParts_.setSelectedCB(buttonCB);

		//PrivateWord
		privateWordParts_ = menuManager.GetMenuPartsComponent<MenuParts_PrivateWord>("Prefabs/GUI/Battle/Panel_common_window");
		StartCoroutine(privateWordParts_.InitializeParts(args));

		//CommonWindow
		privateWordErrorWindow_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindowSmall>("Prefabs/GUI/Menu/Panel_common_window_S");
		StartCoroutine(privateWordErrorWindow_.InitializeParts(null));

		//CommonWindow
		commWindowParts_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindow>("Prefabs/GUI/Battle/Panel_common_window");
		StartCoroutine(commWindowParts_.InitializeParts(args));

		//Ranking Select
		SelectRanking_ = menuManager.GetMenuPartsComponent<MenuParts_SelectRanking>("Prefabs/GUI/Menu/Panel_Colosseum_SelectRanking");
		StartCoroutine(SelectRanking_.InitializeParts(null));
		SelectRanking_.setSelectedCB(SelectRankingCB);

		//CompetitionSelect
		CompetitionSelect_ = menuManager.GetMenuPartsComponent<MenuParts_CompetitionSelect>("Prefabs/GUI/Menu/Panel_Colosseum_CooperationSelect");
		StartCoroutine(CompetitionSelect_.InitializeParts(null));
		CompetitionSelect_.setSelectedCB(CompetitionSelectCB);

		//CooperationSelect
		CooperationSelect_ = menuManager.GetMenuPartsComponent<MenuParts_CooperationSelect>("Prefabs/GUI/Menu/Panel_Colosseum_CooperationSelect");
		StartCoroutine(CooperationSelect_.InitializeParts(null));

		// Reset on every entry so a cooperation choice from a previous visit cannot route a
		// private-word match to GroupBattle.
		isChoiceCooperation_ = false;

		//Cmn_FriendRequestUI
		if (args != null && args.Contains("FriendPoint") && args.Contains("friend_unit"))
		{
			// disableParts is added later with Hashtable.Add, which throws on an existing key, so
			// any value carried over in args is removed first.
			if(args.ContainsKey("disableParts"))
			{
				args.Remove("disableParts");
			}

			// is_ranking without is_group_battle gives the ranking result; is_group_battle, with
			// or without is_ranking, gives the group result; anything else gives the plain result
			// handled here.
			if(!args.ContainsKey("is_group_battle") && args.ContainsKey("is_ranking"))
			{
				// Started, not awaited; the result routine itself restores the back button and
				// main buttons once it finishes.
				StartCoroutine(RankingResultRoutine(args));
				yield break;
			}
			else if(args.ContainsKey("is_group_battle"))
			{
				StartCoroutine(GroupBattleResultRoutine(args));
				yield break;
			}
			else
			{
				friendParts_ = menuManager.GetMenuPartsComponent<MenuParts_ResultFriend>("Prefabs/GUI/Quest/Panel_friend_request_window");
				args.Add("disableParts",colosseumSelectParts_);
				friendParts_.gameObject.SetActive(true);
				// Add throws if args already contains is_colosseum_result.
				args.Add("is_colosseum_result",true);
				yield return StartCoroutine(friendParts_.InitializeParts(args));
				// FriendPoint must be a boxed int, otherwise the unboxing cast throws.
				StartCoroutine(getFriendPointRoutine((int)args["FriendPoint"]));
			}
		}

		//ランキング初回取得処理後
		InitialDrawRankingMenu(args);
		
		StartCoroutine(execute());
	}
	
	protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());
	}

	/// <summary>
	/// Runs tutorial 19 only if it is not yet played and its master data exists; when it ends,
	/// OnTutorialEndCB runs the period check that InitialDrawRankingMenu put off.
	/// </summary>
	void TutorialStart()
	{
		if( GetServer_UserDataMng.CheckTutorialPlayed( 19 ) == false )
		{
			Param_m_tutorial tutorialdata = MasterData.getTutorialData( 19 );
			if( tutorialdata != null )
			{
				Tutorial.Instance.execute( tutorialdata.tutorial_id , null );
				Tutorial.Instance.SetTutorialOnDisable( OnTutorialEndCB );
			}
		}
	}
	/// <summary>
	/// Records the finished tutorial in local save before running RankingOutsideOfPeriodRoutine, so
	/// the period notice appears after the tutorial closes instead of over it.
	/// </summary>
	void OnTutorialEndCB(int tutorialId)
	{
		//チュートリアルフラグ更新処理
		Param_m_tutorial tutorialMaster = MasterData.getTutorialDataFromTutorialId(tutorialId);
		if(tutorialMaster != null)
		{
			//アプリチュートリアルフラグを更新
			LocalSaveData.Instance.UpdateTutorialPlayed(tutorialMaster.id);
		}
		StartCoroutine(RankingOutsideOfPeriodRoutine());
	}

	/// <summary>
	/// Disables main buttons and back, slides the ranking panel in and initializes the ranking
	/// friend panel. It then waits for input, shows the reward popup, runs the friend flow and the
	/// period check, and only after all of that restores back navigation and buttons.
	/// </summary>
	IEnumerator RankingResultRoutine(Hashtable args)
	{
		TextMessage textMsg = TextMessage.Instance;

		mainParts_.setButtonEnable( false ,true);
		mainParts_.SetButtonCB_SubWindowButton(null);
		friendParts_ = menuManager_.GetMenuPartsComponent<MenuParts_ResultFriendColosseumRanking>("Prefabs/GUI/Quest/Panel_friend_request_window");
		// Caption defaults to message 4940; when ranking info and its event group both exist it
		// becomes message 4272 with placeholder 1 set to free_play_max_count, e.g. 3 gives "3".
		// This block recurs in four other places in this class.
		string challengeNum = "1";
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(4940));
		Param.EvRankingInfo rankingInfo = GetServer_RankingInfoMng.GetRankingInfo();
		if( rankingInfo != null )
		{
			Param_m_colosseum_ev_group evColosseumGroup = MasterData.getColosseumEvGroupDataFromId( rankingInfo.m_colosseum_ev_group_id );
			if( evColosseumGroup != null )
			{
				challengeNum = evColosseumGroup.free_play_max_count.ToString();
				mainParts_.SetScreenInfo(TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4272),1, challengeNum));
			}
		}

		StartCoroutine(colosseumSelectParts_.slideOut());
		StartCoroutine(SelectRanking_.slideIn());
		SetRankingEventSubTitleWindowLabel();

		// InitializeMenu already removed disableParts, but is_colosseum_result must not be present
		// or Add throws.
		args.Add("disableParts",SelectRanking_);
		args.Add("is_colosseum_result",true);
		yield return StartCoroutine(friendParts_.InitializeParts(args));
		// Polls once per frame until Input.enable becomes true again.
		while(Input.enable == false)
		{
			yield return 0;
		}

		// result_status is required: a missing key gives null and the int unboxing throws. The
		// optional point keys default to 0, which skips their lines.
		int victoryState = (int)args["result_status"];
		int friend_pt = 0;
		if(args.ContainsKey("FriendPoint"))
		{
			friend_pt = (int)args["FriendPoint"];
		}
		int battle_pt = 0;
		if(args.ContainsKey("battle_point"))
		{
			battle_pt = (int)args["battle_point"];
		}
		int item_pt = 0;
		if(args.ContainsKey("item_point"))
		{
			item_pt = (int)args["item_point"];
		}
		int isPointBonus = 0;
		if(args.ContainsKey("is_point_bonus"))
		{
			isPointBonus = (int)args["is_point_bonus"];
		}
		string result_message = string.Empty;
		// Bonus text is added only when is_point_bonus is exactly 1, on its own line right after
		// the battle-point text.
		string guerrilla_message = isPointBonus == 1 ? "\n" +textMsg.getMessage(4951) : string.Empty;
		// Cases 1 and 4 use item and friend messages 4267/4264, cases 2 and 3 use 4268/4265, and
		// any other status leaves the message empty. Example: status 2, battle_pt 120, item_pt 0,
		// friend_pt 5 gives 4263 filled with "120", then a line of 4265 filled with "5"; the item
		// line is skipped.
		switch(victoryState)
		{
		case 1:
			result_message = textMsg.getMessage(4261);
			result_message = textMsg.castCtrlCode(result_message, 1, battle_pt.ToString()) + guerrilla_message;
			if(item_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4267), 1, item_pt.ToString());
			}
			if(friend_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4264), 1, friend_pt.ToString());
			}
			break;
		case 4:
			result_message = textMsg.getMessage(4260);
			result_message = textMsg.castCtrlCode(result_message, 1, battle_pt.ToString()) + guerrilla_message;
			if(item_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4267), 1, item_pt.ToString());
			}
			if(friend_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4264), 1, friend_pt.ToString());
			}
			break;
		case 2:
			result_message = textMsg.getMessage(4263);
			result_message = textMsg.castCtrlCode(result_message, 1, battle_pt.ToString()) + guerrilla_message;
			if(item_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4268), 1, item_pt.ToString());
			}
			if(friend_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4265), 1, friend_pt.ToString());
			}
			break;
		case 3:
			result_message = textMsg.getMessage(4262);
			result_message = textMsg.castCtrlCode(result_message, 1, battle_pt.ToString()) + guerrilla_message;
			if(item_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4268), 1, item_pt.ToString());
			}
			if(friend_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4265), 1, friend_pt.ToString());
			}
			break;
		}
		//ウィンドウ表示
		commWindowParts_.SetButtonCB(null);
		// A null callback means OK only closes the popup; the loop below waits until
		// isWindowPopUp_ turns false.
		commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_ok));
		commWindowParts_.SetWindowMainText(result_message ,string.Empty);
		yield return StartCoroutine(commWindowParts_.AppearCommonWindowPopUp(true));
		while(commWindowParts_.isWindowPopUp_ == true)
		{
			yield return null;
		}

		// The friend flow starts only after the popup has been dismissed.
		yield return StartCoroutine(friendParts_.friendRoutine());

		yield return StartCoroutine(RankingOutsideOfPeriodRoutine());

		mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack);
		mainParts_.setButtonEnable( true ,false);

	}
	/// <summary>
	/// With is_ranking it shows the ranking panel and caption as RankingResultRoutine does;
	/// otherwise it slides the mode-select panel back in. It can run friend flows for two opponents
	/// and runs the period check only in the ranking case.
	/// </summary>
	IEnumerator GroupBattleResultRoutine(Hashtable args)
	{
		TextMessage textMsg = TextMessage.Instance;
		mainParts_.setButtonEnable( false ,true);
		mainParts_.SetButtonCB_SubWindowButton(null);
		friendParts_ = menuManager_.GetMenuPartsComponent<MenuParts_ResultFriendColosseumGroupBattle>("Prefabs/GUI/Quest/Panel_friend_request_window");

		// ランキング
		if (args.ContainsKey("is_ranking"))
		{
			string challengeNum = "1";
			mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(4940));
			Param.EvRankingInfo rankingInfo = GetServer_RankingInfoMng.GetRankingInfo();
			if( rankingInfo != null )
			{
				Param_m_colosseum_ev_group evColosseumGroup = MasterData.getColosseumEvGroupDataFromId( rankingInfo.m_colosseum_ev_group_id );
				if( evColosseumGroup != null )
				{
					challengeNum = evColosseumGroup.free_play_max_count.ToString();
					mainParts_.SetScreenInfo(TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4272),1, challengeNum));
				}
			}

			// 各種パーツ制御
			args.Add("disableParts", SelectRanking_);
			StartCoroutine(colosseumSelectParts_.slideOut());
			StartCoroutine(SelectRanking_.slideIn());
			SetRankingEventSubTitleWindowLabel();

		}
		// 通常
		else
		{
			args.Add("disableParts", colosseumSelectParts_);
			StartCoroutine(colosseumSelectParts_.slideIn());
		}

		args.Add("is_colosseum_result",true);
		yield return StartCoroutine(friendParts_.InitializeParts(args));
		while(Input.enable == false)
		{
			yield return 0;
		}

		// Unlike the ranking routine, every key is optional: result_status defaults to 101 and
		// enemy_name to a fixed fallback string.
		int victoryState = 101;
		if(args.ContainsKey("result_status"))
		{
			victoryState = (int)args["result_status"];
		}
		int battle_pt = 0;
		if(args.ContainsKey("battle_point"))
		{
			battle_pt = (int)args["battle_point"];
		}
		int item_pt = 0;
		if(args.ContainsKey("item_point"))
		{
			item_pt = (int)args["item_point"];
		}
		int friend_pt = 0;
		if(args.ContainsKey("FriendPoint"))
		{
			friend_pt = (int)args["FriendPoint"];
		}
		string enemy_name = "ボス";
		if(args.ContainsKey("enemy_name"))
		{
			enemy_name = (string)args["enemy_name"];
		}
		int isPointBonus = 0;
		if(args.ContainsKey("is_point_bonus"))
		{
			isPointBonus = (int)args["is_point_bonus"];
		}
		string result_message = string.Empty;
		string guerrilla_message = isPointBonus == 1 ? "\n" + textMsg.getMessage(4951) : string.Empty;

		// Statuses 101 to 103 use message 4269; 111, 112 and every other value use 4270.
		// Placeholder 1 is the enemy name and placeholder 2 is "1", "2" or "3", with the default
		// writing "3". Example: status 112, battle_pt 80, item_pt 2, friend_pt 0 gives 4270 with
		// the name and "2", a 4922 line with "80" plus any bonus text, and a 4268 line with "2". A
		// zero battle_pt drops the bonus text too.
		switch(victoryState)
		{
		case 101:
			result_message = textMsg.getMessage(4269);
			result_message = textMsg.castCtrlCode(result_message, 1, enemy_name);
			result_message = textMsg.castCtrlCode(result_message, 2, "1");
			if(battle_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4921), 1, battle_pt.ToString()) + guerrilla_message;
			}
			if(item_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4267), 1, item_pt.ToString());
			}
			if(friend_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4264), 1, friend_pt.ToString());
			}
			break;
		case 102:
			result_message = textMsg.getMessage(4269);
			result_message = textMsg.castCtrlCode(result_message, 1, enemy_name);
			result_message = textMsg.castCtrlCode(result_message, 2, "2");

			if(battle_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4921), 1, battle_pt.ToString()) + guerrilla_message;
			}
			if(item_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4267), 1, item_pt.ToString());
			}
			if(friend_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4264), 1, friend_pt.ToString());
			}
			break;
		case 103:
			result_message = textMsg.getMessage(4269);
			result_message = textMsg.castCtrlCode(result_message, 1, enemy_name);
			result_message = textMsg.castCtrlCode(result_message, 2, "3");
			if(battle_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4921), 1, battle_pt.ToString()) + guerrilla_message;
			}
			if(item_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4267), 1, item_pt.ToString());
			}
			if(friend_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4264), 1, friend_pt.ToString());
			}
			break;
		case 111:
			result_message = textMsg.getMessage(4270);
			result_message = textMsg.castCtrlCode(result_message, 1, enemy_name);
			result_message = textMsg.castCtrlCode(result_message, 2, "1");
			if(battle_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4922), 1, battle_pt.ToString()) + guerrilla_message;
			}
			if(item_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4268), 1, item_pt.ToString());
			}
			if(friend_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4265), 1, friend_pt.ToString());
			}
			break;
		case 112:
			result_message = textMsg.getMessage(4270);
			result_message = textMsg.castCtrlCode(result_message, 1, enemy_name);
			result_message = textMsg.castCtrlCode(result_message, 2, "2");
			if(battle_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4922), 1, battle_pt.ToString()) + guerrilla_message;
			}
			if(item_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4268), 1, item_pt.ToString());
			}
			if(friend_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4265), 1, friend_pt.ToString());
			}
			break;
		default:
			result_message = textMsg.getMessage(4270);
			result_message = textMsg.castCtrlCode(result_message, 1, enemy_name);
			result_message = textMsg.castCtrlCode(result_message, 2, "3");
			if(battle_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4922), 1, battle_pt.ToString()) + guerrilla_message;
			}
			if(item_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4268), 1, item_pt.ToString());
			}
			if(friend_pt > 0)
			{
				result_message += "\n" + textMsg.castCtrlCode(textMsg.getMessage(4265), 1, friend_pt.ToString());
			}
			break;
		}
		//ウィンドウ表示
		commWindowParts_.SetButtonCB(null);
		commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_ok));
		commWindowParts_.SetWindowMainText(result_message ,string.Empty);
		yield return StartCoroutine(commWindowParts_.AppearCommonWindowPopUp(true));
		while(commWindowParts_.isWindowPopUp_ == true)
		{
			yield return null;
		}

		// The argument is the opponent slot, 1 for the first opponent.
		yield return StartCoroutine((friendParts_ as MenuParts_ResultFriendColosseumGroupBattle).friendRoutine(1));

		// 2戦目が有るなら2戦目のリザブトも流す
		if(args.ContainsKey("friend_auid_2") && args.ContainsKey("FriendName_2") && args.ContainsKey("friend_unit_2") && args.ContainsKey("opponent_rank_2"))
		{
			// Runs only if all four _2 keys exist. The indexer overwrites the primary keys without
			// a duplicate-key throw, so InitializeParts can run again for opponent 2.
			args["FriendName"] = (string)args["FriendName_2"];
			args["friend_auid"] = (int)args["friend_auid_2"];
			args["friend_unit"] = args["friend_unit_2"] as Param.UserUnit;
			args["opponent_rank"] = (int)args["opponent_rank_2"];

			// Input stays blocked while the panel reinitializes and for one extra frame before the
			// second friend flow.
			Input.enable = false;
			yield return StartCoroutine(friendParts_.InitializeParts(args));
			yield return null;

			Input.enable = true;
			yield return StartCoroutine((friendParts_ as MenuParts_ResultFriendColosseumGroupBattle).friendRoutine(2));

		}

		// ランキングならランキングチェックを行う
		if (args.ContainsKey("is_ranking"))
		{
			yield return StartCoroutine(RankingOutsideOfPeriodRoutine());
		}

		mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack);
		mainParts_.setButtonEnable( true ,false);
	}

	/// <summary>
	/// With init_draw_ranking_menu, shows the ranking panel with its caption and subtitle, then
	/// runs either the period check or, on a first visit, the tutorial; otherwise slides in the
	/// mode-select panel. With null args it returns before sliding any panel in.
	/// </summary>
	void InitialDrawRankingMenu(Hashtable args)
	{
		if(args == null) {return;}

		if(args.ContainsKey("init_draw_ranking_menu"))
		{
			if(colosseumSelectParts_ != null && SelectRanking_ != null)
			{
				string challengeNum = "1";
				mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(4940));
				Param.EvRankingInfo rankingInfo = GetServer_RankingInfoMng.GetRankingInfo();
				if( rankingInfo != null )
				{
					Param_m_colosseum_ev_group evColosseumGroup = MasterData.getColosseumEvGroupDataFromId( rankingInfo.m_colosseum_ev_group_id );
					if( evColosseumGroup != null )
					{
						challengeNum = evColosseumGroup.free_play_max_count.ToString();
						mainParts_.SetScreenInfo(TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4272),1, challengeNum));
					}
				}

				SetRankingEventSubTitleWindowLabel();
				// Back from here goes to the top-level handler, not
				// OnButtonCB_SubWindowBack_SelectRanking as when the panel is opened through
				// buttonCB.
				mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack);
				StartCoroutine(colosseumSelectParts_.slideOut());
				StartCoroutine(SelectRanking_.slideIn());
				// The period check runs at once only if tutorial 19 was already played; otherwise
				// TutorialStart's end callback runs it.
				if (GetServer_UserDataMng.CheckTutorialPlayed( 19 ) == true)
				{
					StartCoroutine(RankingOutsideOfPeriodRoutine());
				}
				else
				{
					TutorialStart();
				}
			}
		}
		//飛ばさず、通常
		else
		{
			StartCoroutine(colosseumSelectParts_.slideIn());
		}
	}


	/// <summary>
	/// No open event leads to do-not-enter. Inside the participation period with join Enabled, the
	/// panel is enterable. Otherwise a one-time notice per event id may appear for Disabled_period
	/// or Disabled_achieve, and do-not-enter is set; other join states get no notice.
	/// </summary>
	IEnumerator RankingOutsideOfPeriodRoutine()
	{
		//期間外か調べる
		Param_m_colosseum_ev mColosseumEv = GetOpenColosseumEv();
		if(mColosseumEv == null)
		{
			SelectRanking_.SetDrawBattleDoNotEnter(true);				
			yield break;
		}

		if (MasterData.isColossumEvPeriodOfParticipation(mColosseumEv.id) && GetServer_RankingInfoMng.enableJoin == GetServer_RankingInfoMng.eJoin.Enabled)
		{
			//参加可能な場合
			SelectRanking_.SetDrawBattleDoNotEnter(false);
			yield break;
		}
		else //期間外なら
		{
			// Each notice is shown once per event id, and the id is saved only after the popup
			// closes.
			if (!LocalSaveData.Instance.checkSeenOutsideOfPeriodRankingMenuColosseumEvId(mColosseumEv.id) &&
			    GetServer_RankingInfoMng.enableJoin == GetServer_RankingInfoMng.eJoin.Disabled_period)
			{
				//未開催ウィンドウ表示
				commWindowParts_.SetButtonCB(null);
				commWindowParts_.ChangePatten_1Button("common_button_02");
				commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok ,TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_ok));
				commWindowParts_.SetWindowMainText(TextMessage.Instance.getMessage(4217), string.Empty);
				yield return StartCoroutine(commWindowParts_.AppearCommonWindowPopUp(true));

				// The current back callback is saved and cleared so the screen cannot be left
				// while the popup is up, then put back.
				MenuParts_MainUI.ButtonCB backButtonCB = mainParts_.getButtonCB_SubWondowBackButton;
				mainParts_.SetButtonCB_SubWindowButton(null);
				while(commWindowParts_.isWindowPopUp_ == true)
				{
					yield return null;
				}
				mainParts_.SetButtonCB_SubWindowButton(backButtonCB);

				LocalSaveData.Instance.addSeenOutsideOfPeriodRankingMenuColosseumEvId(mColosseumEv.id);
			}
			else if(!LocalSaveData.Instance.IsCheckedColossumEvCannotJoinByUserRank(mColosseumEv.id) &&
			        GetServer_RankingInfoMng.enableJoin == GetServer_RankingInfoMng.eJoin.Disabled_achieve)
			{
				//参加できない旨のウィンドウ表示
				commWindowParts_.SetButtonCB(null);
				commWindowParts_.ChangePatten_1Button("common_button_02");
				commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok ,TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_ok));

				string disp_str = TextMessage.Instance.getMessage(4958);//闘技場_参加可能条件を満たしておりません

				// Placeholder 1 receives the minimum join condition that master data returns for
				// argument 1.
				int joinable_rank = MasterData.getMinJoinCondition(1);
				disp_str = TextMessage.Instance.castCtrlCode(disp_str, 1, joinable_rank.ToString());
				commWindowParts_.SetWindowMainText(disp_str , string.Empty);
				yield return StartCoroutine(commWindowParts_.AppearCommonWindowPopUp(true));

				MenuParts_MainUI.ButtonCB backButtonCB = mainParts_.getButtonCB_SubWondowBackButton;
				mainParts_.SetButtonCB_SubWindowButton(null);
				while(commWindowParts_.isWindowPopUp_ == true)
				{
					yield return null;
				}
				mainParts_.SetButtonCB_SubWindowButton(backButtonCB);
				LocalSaveData.Instance.AddColossumEvCannotJoinByUserRank(mColosseumEv.id);
			}
		}

		SelectRanking_.SetDrawBattleDoNotEnter(true);				

	}

	/// <summary>
	/// Subtitle defaults to message 4240. During the ranking event's open period, type 1 keeps 4240
	/// and any other positive type uses 4241; a type of 0 or below, no ranking info, or a time
	/// outside the open period keeps the default.
	/// </summary>
	void SetRankingEventSubTitleWindowLabel()
	{
		//デフォルト
		mainParts_.SetSubTitleText(TextMessage.Instance.getMessage(4240));

		Param.EvRankingInfo rankingInfo = GetServer_RankingInfoMng.GetRankingInfo();

		if (rankingInfo != null)
		{
			//開催中
			if (MasterData.isColossumEvPeriodOfOpen(rankingInfo.m_colosseum_ev_id))
			{
				string typeStr = string.Empty;
				int rankingType = MasterData.GetColosseumEvRankingTypeFromId(rankingInfo.m_colosseum_ev_id);
				if (rankingType > 0)
				{
					if (rankingType == 1)
					{
						typeStr = TextMessage.Instance.getMessage(4240);
					}
					else
					{
						typeStr = TextMessage.Instance.getMessage(4241);
					}
					mainParts_.SetSubTitleText(typeStr);
				}
			}
		}
	}

	/// <summary>
	/// Used for the plain result: blocks buttons and back, waits for input, runs the friend-request
	/// flow, then restores the saved back callback and buttons.
	/// </summary>
	IEnumerator getFriendPointRoutine(int point)
	{
		mainParts_.setButtonEnable( false ,true);
		MenuParts_MainUI.ButtonCB backButtonCb = mainParts_.getButtonCB_SubWondowBackButton;
		mainParts_.SetButtonCB_SubWindowButton(null);
		while(Input.enable == false)
		{
			yield return 0;
		}

		yield return StartCoroutine(friendParts_.friendRoutine());

		mainParts_.SetButtonCB_SubWindowButton(backButtonCb);
		mainParts_.setButtonEnable( true ,false);
	}

	/// <summary>
	/// Hides the sub-window that InitializeMenu activated and finalizes panels.
	/// </summary>
	public override void FinalizeMenu(bool isFading)
	{
		mainParts_.GetSubWindowObject().SetActive(false);
		colosseumSelectParts_.FinalizeParts();
		privateWordErrorWindow_.FinalizeParts();
		SelectRanking_.FinalizeParts();
		CompetitionSelect_.FinalizeParts();
	}

	public override void BeforeFadeOutCB()
	{
		StartCoroutine(privateWordParts_.DisapperCommonWindowPopUp("slideout"));
	}

	/// <summary>
	/// Top-level back: leaves for backMenuType_ with no args.
	/// </summary>
	public void OnButtonCB_SubWindowBack()
	{
		menuManager_.MenuRequestTransition(backMenuType_ ,null ,FadeMng.eType.AllMask ,false);
	}

	/// <summary>
	/// Handles mode-select buttons by object name. Each branch slides the mode panel out and its
	/// target in, and sets back to the handler that reverses that step. Unknown names only play the
	/// sound.
	/// </summary>
	public void buttonCB(string buttonName)
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1.0f);

		switch(buttonName)
		{
		// リーダーランキング
		case "01_Ranking":
			string challengeNum = "1";
			mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(4940));
			Param.EvRankingInfo rankingInfo = GetServer_RankingInfoMng.GetRankingInfo();
			if( rankingInfo != null )
			{
				Param_m_colosseum_ev_group evColosseumGroup = MasterData.getColosseumEvGroupDataFromId( rankingInfo.m_colosseum_ev_group_id );
				if( evColosseumGroup != null )
				{
					challengeNum = evColosseumGroup.free_play_max_count.ToString();
					mainParts_.SetScreenInfo(TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4272),1, challengeNum));
				}
			}
			mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack_SelectRanking);
			StartCoroutine(colosseumSelectParts_.slideOut());
			StartCoroutine(SelectRanking_.slideIn());
			SetRankingEventSubTitleWindowLabel();
			// The period check runs again each time the ranking panel is opened from here.
			StartCoroutine(RankingOutsideOfPeriodRoutine());
			break;
		// ソーシャルアイテムショップ
		case "02_Shop":
			break;
		// 対抗戦
		case "03_VsBattle":
			mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40055)); // パターン選択
			mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack_CompetitionSelect);
			StartCoroutine(colosseumSelectParts_.slideOut());
			StartCoroutine(CompetitionSelect_.slideIn());
			break;
		// 合同戦
		case "04_CooperationBattle":
			mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40064)); // パターン選択
			mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack_CooperationSelect);
			// Bound here because SelectRankingCB rebinds the same panel to
			// CooperationRankingSelectCB for the ranking path.
			CooperationSelect_.setSelectedCB(CooperationSelectCB);
			StartCoroutine(colosseumSelectParts_.slideOut());
			StartCoroutine(CooperationSelect_.slideIn());
			break;
		}
	}

	/// <summary>
	/// Shown by the ranking panel's shop button when no exchange schedule id above 0 exists; back
	/// is disabled while it is open.
	/// </summary>
	IEnumerator OnButton_ItemShopPreparation()
	{
		// ウィンドウ表示
		commWindowParts_.SetButtonCB(null);
		commWindowParts_.ChangePatten_1Button("common_button_02");
		commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok ,TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_ok));
		commWindowParts_.SetWindowMainText(TextMessage.Instance.getMessage(4930) ,string.Empty);
		yield return StartCoroutine(commWindowParts_.AppearCommonWindowPopUp(true));

		MenuParts_MainUI.ButtonCB backButtonCb = mainParts_.getButtonCB_SubWondowBackButton;
		mainParts_.SetButtonCB_SubWindowButton(null);
		while(commWindowParts_.isWindowPopUp_ == true)
		{
			yield return null;
		}
		mainParts_.SetButtonCB_SubWindowButton(backButtonCb);
	}

	/// <summary>
	/// Same text as the Disabled_achieve notice in RankingOutsideOfPeriodRoutine, but shown on
	/// every press and without saving a flag.
	/// </summary>
	IEnumerator OnButton_DisableBattle_NoAchieved()
	{
		//参加できない旨のウィンドウ表示
		commWindowParts_.SetButtonCB(null);
		commWindowParts_.ChangePatten_1Button("common_button_02");
		commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok ,TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_ok));

		string disp_str = TextMessage.Instance.getMessage(4958);//闘技場_参加可能条件を満たしておりません

		int joinable_rank = MasterData.getMinJoinCondition(1);
		disp_str = TextMessage.Instance.castCtrlCode(disp_str, 1, joinable_rank.ToString());
		commWindowParts_.SetWindowMainText(disp_str , string.Empty);
		yield return StartCoroutine(commWindowParts_.AppearCommonWindowPopUp(true));

		MenuParts_MainUI.ButtonCB backButtonCb = mainParts_.getButtonCB_SubWondowBackButton;
		mainParts_.SetButtonCB_SubWindowButton(null);
		while(commWindowParts_.isWindowPopUp_ == true)
		{
			yield return null;
		}
		mainParts_.SetButtonCB_SubWindowButton(backButtonCb);
	}

	/// <summary>
	/// Random matching goes straight to the Colosseum menu with MatchingType
	/// Colosseum_Battle_Result_None. Near-friend opens the private-word popup, whose OK calls
	/// OnButton_PrivateWord; with isChoiceCooperation_ false, that handler also targets Colosseum.
	/// </summary>
	public void CompetitionSelectCB(string buttonName)
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1.0f);
		isChoiceCooperation_ = false;

		switch(buttonName)
		{
		// 親しい冒険者とバトル
		case "02_NearFriend":
			privateWordParts_.SetButtonCB(OnButton_PrivateWord);
			mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40000)); // パスワード入力
			mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack_Word);

			StartCoroutine(CompetitionSelect_.slideOut());
			StartCoroutine(privateWordParts_.AppearCommonWindowPopUpNoFade("slidein" , false));
			break;
		// ランダムマッチング
		case "01_Random":
			Hashtable htable_rm = new Hashtable();
			htable_rm["MatchingType"] = CommonDefine.Colosseum_Define.Colosseum_Battle_Result_None;
			menuManager_.MenuRequestTransition(MenuManager.eMenuType.Colosseum, htable_rm, FadeMng.eType.AllMask ,false);
			break;
		}
	}



	/// <summary>
	/// Random matching goes to GroupBattle. Near-friend sets isChoiceCooperation_ true, so
	/// OnButton_PrivateWord targets GroupBattle.
	/// </summary>
	public void CooperationSelectCB(string buttonName)
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1.0f);
		isChoiceCooperation_ = true;

		switch(buttonName)
		{
			// 親しい冒険者と合同バトル
		case "02_NearFriend":
			privateWordParts_.SetButtonCB(OnButton_PrivateWord);
			mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40000)); // パスワード入力
			mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack_Word_Coop);

			StartCoroutine(CooperationSelect_.slideOut());
			StartCoroutine(privateWordParts_.AppearCommonWindowPopUpNoFade("slidein" , false));
			break;
			// ランダムマッチング
		case "01_Random":
			Hashtable htable_rm = new Hashtable();
			htable_rm["MatchingType"] = CommonDefine.Colosseum_Define.Colosseum_Battle_Result_None;
			menuManager_.MenuRequestTransition(MenuManager.eMenuType.GroupBattle, htable_rm, FadeMng.eType.AllMask ,false);
			break;
		}
	}

	/// <summary>
	/// Reached from the ranking panel when the event's ranking_type is 2. Both routes go to
	/// GroupBattleEventStart, and the private word is handled by
	/// OnButton_PrivateWord_RankingCooperate.
	/// </summary>
	public void CooperationRankingSelectCB(string buttonName)
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1.0f);
		isChoiceCooperation_ = true;

		switch(buttonName)
		{
			// 親しい冒険者と合同バトル
		case "02_NearFriend":
			privateWordParts_.SetButtonCB(OnButton_PrivateWord_RankingCooperate);
			mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40000)); // パスワード入力
			mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack_Word_CoopRanking);

			StartCoroutine(CooperationSelect_.slideOut());
			StartCoroutine(privateWordParts_.AppearCommonWindowPopUpNoFade("slidein" , false));
			break;
			// ランダムマッチング
		case "01_Random":
			Hashtable htable_rm = new Hashtable();
			htable_rm["MatchingType"] = CommonDefine.Colosseum_Define.Colosseum_Battle_Result_None;
			menuManager_.MenuRequestTransition(MenuManager.eMenuType.GroupBattleEventStart, htable_rm, FadeMng.eType.AllMask ,false);
			break;
		}
	}

	/// <summary>
	/// Reward and ranking need both an open event from GetOpenColosseumEv and ranking info with a
	/// non-negative event id; otherwise the not-open popup appears. The shop needs an exchange
	/// schedule id above 0.
	/// </summary>
	public void SelectRankingCB(string buttonName)
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1.0f);

		Param.EvRankingInfo rankingInfo = GetServer_RankingInfoMng.GetRankingInfo();
		Param_m_colosseum_ev masterColosseumEv = GetOpenColosseumEv();

		switch(buttonName)
		{
		//報酬
		case "03_Reward":
			if(masterColosseumEv == null || rankingInfo == null || rankingInfo.m_colosseum_ev_id < 0)
			{
				StartCoroutine(OnButtonCB_NotOpenRankingWindowRoutine());
				return;
			}
			menuManager_.MenuRequestTransition( MenuManager.eMenuType.ColosseumReward, null, FadeMng.eType.AllMask ,false);
			break;
		//ランキング
		case "02_Ranking":
			if(masterColosseumEv == null || rankingInfo == null || rankingInfo.m_colosseum_ev_id < 0)
			{
				StartCoroutine(OnButtonCB_NotOpenRankingWindowRoutine());
				return;
			}
			menuManager_.MenuRequestTransition( MenuManager.eMenuType.ColosseumRanking, null, FadeMng.eType.AllMask ,false);
			break;
		//イベント交換所
		case "02_Shop":
			Param.ExchangeInfo exchangeInfo = GetServer_UserExchangeItemMng.GetUserItemExchange();
			if(exchangeInfo != null && exchangeInfo.m_exchange_schedule_id > 0)
			{
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.ColosseumItemPointExchange, null, FadeMng.eType.AllMask ,false);
			}
			else
			{
				StartCoroutine(OnButton_ItemShopPreparation());
			}
			break;
		//参加
		case "01_Competition":
			// Join checks run in this order. A participation period with join Enabled starts by
			// ranking_type: 1 opens event start, 2 opens cooperation select, any other value does
			// nothing. Otherwise Disabled_achieve shows the condition notice, an open period
			// outside participation shows the 4936 notice, and anything else shows the not-open
			// notice. A true isInPeriodOfParticipation implies joinColosseumEv is non-null, so the
			// dereference below is reached only with a record.
			Param_m_colosseum_ev joinColosseumEv = null;
			if(rankingInfo != null)
			{
				joinColosseumEv = MasterData.getColosseumEvDataFromId(rankingInfo.m_colosseum_ev_id);
			}

			bool isInPeriodOfParticipation = false;
			bool isInPeriodOfOpen = false;
			if(joinColosseumEv != null)
			{
				isInPeriodOfParticipation = MasterData.isColossumEvPeriodOfParticipation(joinColosseumEv.id);
				isInPeriodOfOpen = MasterData.isColossumEvPeriodOfOpen(joinColosseumEv.id);
			}

			if(isInPeriodOfParticipation && GetServer_RankingInfoMng.enableJoin == GetServer_RankingInfoMng.eJoin.Enabled)
			{
				if(joinColosseumEv.ranking_type == 1)
				{
					menuManager_.MenuRequestTransition(MenuManager.eMenuType.ColosseumEventStart, null, FadeMng.eType.AllMask ,false);
				}
				else if(joinColosseumEv.ranking_type == 2)
				{
					mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack_CooperationRankingSelect);
					CooperationSelect_.setSelectedCB(CooperationRankingSelectCB);
					StartCoroutine(SelectRanking_.slideOut());
					StartCoroutine(CooperationSelect_.slideIn());
					mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40062));		// バトルパターン選択
				}
			}
			//参加条件を満たしていない
			else if(GetServer_RankingInfoMng.enableJoin == GetServer_RankingInfoMng.eJoin.Disabled_achieve)
			{
				StartCoroutine(OnButton_DisableBattle_NoAchieved());
			}
			//参加期間外であり、かつ闘技場イベント期間中
			else if(!isInPeriodOfParticipation && isInPeriodOfOpen)
			{
				StartCoroutine(OnButtonCB_InPublishingRnking());
			}
			else
			{
				StartCoroutine(OnButtonCB_NotOpenRankingWindowRoutine());
			}
			break;
		}
	}

	// 対応するデータなし
	IEnumerator OnButtonCB_NotOpenRankingWindowRoutine()
	{
		// ウィンドウ表示
		commWindowParts_.SetButtonCB(null);
		// Unlike the notices in RankingOutsideOfPeriodRoutine, this one leaves the back button
		// active while it waits.
		commWindowParts_.ChangePatten_1Button("common_button_02");
		commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok ,TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_ok));
		commWindowParts_.SetWindowMainText(TextMessage.Instance.getMessage(4935) ,string.Empty);
		yield return StartCoroutine(commWindowParts_.AppearCommonWindowPopUp(true));

		while(commWindowParts_.isWindowPopUp_ == true)
		{
			yield return null;
		}
	}

	// 開催中だが、デッキ編成プレイ不可能
	IEnumerator OnButtonCB_InPublishingRnking()
	{
		commWindowParts_.SetButtonCB(null);
		commWindowParts_.ChangePatten_1Button("common_button_02");
		commWindowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok ,TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_ok));
		commWindowParts_.SetWindowMainText(TextMessage.Instance.getMessage(4936) ,string.Empty);
		yield return StartCoroutine(commWindowParts_.AppearCommonWindowPopUp(true));

		while(commWindowParts_.isWindowPopUp_ == true)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Back from the ranking panel to mode select; restores the sub-window title and top-level
	/// back.
	/// </summary>
	public void OnButtonCB_SubWindowBack_SelectRanking()
	{
		mainParts_.SetSubTitleText(TextMessage.Instance.getMessage(4200));
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40055));
		mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack);
		StartCoroutine(SelectRanking_.slideOut());
		StartCoroutine(colosseumSelectParts_.slideIn());
	}

	public void OnButtonCB_SubWindowBack_CompetitionSelect()
	{
		StartCoroutine(SubWindowBack_CompetitionSelectRoutine());
	}

	/// <summary>
	/// Only the mode panel's slide-in is awaited; the competition panel slides out concurrently.
	/// </summary>
	private IEnumerator SubWindowBack_CompetitionSelectRoutine()
	{
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40063));
		mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack);
		StartCoroutine(CompetitionSelect_.slideOut());
		yield return StartCoroutine(colosseumSelectParts_.slideIn());
	}

	public void OnButtonCB_SubWindowBack_CooperationSelect()
	{
		StartCoroutine(OnButtonCB_SubWindowBack_CooperationSelectRoutine());
	}

	private IEnumerator OnButtonCB_SubWindowBack_CooperationSelectRoutine()
	{
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40063));
		mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack);
		StartCoroutine(CooperationSelect_.slideOut());
		yield return StartCoroutine(colosseumSelectParts_.slideIn());
	}

	/// <summary>
	/// Back from the ranking cooperation select to the ranking panel. Back then points at the
	/// top-level handler rather than OnButtonCB_SubWindowBack_SelectRanking, and the period check
	/// runs again.
	/// </summary>
	public void OnButtonCB_SubWindowBack_CooperationRankingSelect()
	{
		if(CooperationSelect_ != null && SelectRanking_ != null)
		{
			string challengeNum = "1";
			mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(4940));
			Param.EvRankingInfo rankingInfo = GetServer_RankingInfoMng.GetRankingInfo();
			if( rankingInfo != null )
			{
				Param_m_colosseum_ev_group evColosseumGroup = MasterData.getColosseumEvGroupDataFromId( rankingInfo.m_colosseum_ev_group_id );
				if( evColosseumGroup != null )
				{
					challengeNum = evColosseumGroup.free_play_max_count.ToString();
					mainParts_.SetScreenInfo(TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4272),1, challengeNum));
				}
			}

			SetRankingEventSubTitleWindowLabel();

			mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack);

			StartCoroutine(CooperationSelect_.slideOut());
			StartCoroutine(SelectRanking_.slideIn());


			StartCoroutine(RankingOutsideOfPeriodRoutine());

		}
	}

	/// <summary>
	/// Back from the private-word popup to the competition select; back is rebound one level
	/// higher.
	/// </summary>
	public void OnButtonCB_SubWindowBack_Word()
	{
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40055)); // パターン選択
		mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack_CompetitionSelect);
		StartCoroutine(privateWordParts_.DisapperCommonWindowPopUp("slideout"));
		StartCoroutine(CompetitionSelect_.slideIn());
	}

	public void OnButtonCB_SubWindowBack_Word_Coop()
	{
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40064)); // パターン選択
		mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack_CooperationSelect);
		StartCoroutine(privateWordParts_.DisapperCommonWindowPopUp("slideout"));
		StartCoroutine(CooperationSelect_.slideIn());
	}

	/// <summary>
	/// Ranking variant: returns to the cooperation panel with caption 40062 and points back at the
	/// ranking panel handler.
	/// </summary>
	public void OnButtonCB_SubWindowBack_Word_CoopRanking()
	{
		mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(40062)); // パターン選択
		mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack_CooperationRankingSelect);
		StartCoroutine(privateWordParts_.DisapperCommonWindowPopUp("slideout"));
		StartCoroutine(CooperationSelect_.slideIn());
	}

	/// <summary>
	/// Accepts the word only if it has at least 6 characters and int.TryParse succeeds. "123456"
	/// gives 123456; "12345" is too short; "12ab56" fails to parse; "99999999999" overflows int, so
	/// TryParse fails; "-12345" counts the sign toward the length and is accepted. On rejection an
	/// error shows for 1.0 and the popup stays open.
	/// </summary>
	public void OnButton_PrivateWord(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1.0f);
		//マスターID
		string masterId = privateWordParts_.getPrivateWord();
		int addNum;

		if(masterId.Length < 6 || !int.TryParse(masterId, out addNum) )
		{
			StartCoroutine(privateWordErrorWindow_.auto(TextMessage.Instance.getMessage(4232), 1.0f));
			return;
		}

		StartCoroutine(privateWordParts_.DisapperCommonWindowPopUp("slideout"));

		Hashtable htable = new Hashtable();
		// 合同バトル
		if(isChoiceCooperation_ == true)
		{
			// Both branches pass MatchingType Colosseum_Battle_Result_Win with the parsed number
			// as MatchingValue; only the target menu differs.
			htable["MatchingType"] = CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Win;
			htable["MatchingValue"] = addNum;
			menuManager_.MenuRequestTransition(MenuManager.eMenuType.GroupBattle, htable, FadeMng.eType.AllMask ,false);
		}
		// 通常
		else
		{
			htable["MatchingType"] = CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Win;
			htable["MatchingValue"] = addNum;
			menuManager_.MenuRequestTransition(MenuManager.eMenuType.Colosseum, htable, FadeMng.eType.AllMask ,false);
		}
	}
	/// <summary>
	/// Same check as OnButton_PrivateWord, but always targets GroupBattleEventStart.
	/// </summary>
	public void OnButton_PrivateWord_RankingCooperate(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1.0f);
		//マスターID
		string masterId = privateWordParts_.getPrivateWord();
		int addNum;

		if(masterId.Length < 6 || !int.TryParse(masterId, out addNum) )
		{
			StartCoroutine(privateWordErrorWindow_.auto(TextMessage.Instance.getMessage(4232), 1.0f));
			return;
		}

		StartCoroutine(privateWordParts_.DisapperCommonWindowPopUp("slideout"));

		Hashtable htable = new Hashtable();
		htable["MatchingType"] = CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Win;
		htable["MatchingValue"] = addNum;
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.GroupBattleEventStart, htable, FadeMng.eType.AllMask ,false);
	}

	//現在開催中の闘技場IDを取得
	private Param_m_colosseum_ev GetOpenColosseumEv()
	{
		// Returns the master record of the first in-period ranking event whose event_target_id
		// resolves in master data. Events with no master record are skipped, and null comes back
		// when nothing matches or event info is missing.
		Param_m_colosseum_ev rObj = null;
		Param.HomeInfoData hmInfo =  GetServer_EventInfoMng.GetEventInfoData();
		if(hmInfo != null)
		{
			Param.EventData[] evData = hmInfo.event_data;
			if(evData != null && evData.Length > 0)
			{
				foreach(Param.EventData ev in evData)
				{
					if(ev.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Colosseum_Ranking && GetServer_EventInfoMng.isinEvent(ev))
					{
						rObj = MasterData.getColosseumEvDataFromId(ev.event_target_id);
						if(rObj != null) {return rObj;}
					}
				}
			}
		}
		return null;
	}
}
