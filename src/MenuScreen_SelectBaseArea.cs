/*
 * Runs the base-area selection screen. InitializeMenu sets up the base menu, takes the base-map
 * panel, waits for it to initialize, and registers the facility and ranking callbacks. When
 * ranking data is flagged as stale or out of period, it also refreshes event and ranking info from
 * the server, then sets the screen title and starts execute. The execute loop waits for Escape to
 * return home, and selectedFacilityCB turns a facility pick into a menu transition. The shared
 * bBackHome_ flag, set by Escape or by the ranking button, makes FinalizeTween skip the area-entry
 * scaling.
 */
using UnityEngine;
using System.Collections;
using CommonDefine;

public class MenuScreen_SelectBaseArea : MenuScreenBase 
{
	// ==================================================
	// instance
	// ==================================================
	private MenuParts_BaseAreaSelect baseAreaSelect_ = null;

	// ==================================================
	// private
	// ==================================================
	private bool bBackHome_ = false;

	// ==================================================
	// publicメソッド
	// ==================================================

	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));		
		// Reset so a value left from an earlier run does not suppress the scaling tween in
		// FinalizeTween.
		bBackHome_ = false;

		// MenuParts取得（インスタンス化）
		GameObject parts = menuManager.GetMenuParts("Prefabs/GUI/Menu/Panel_BaseMap");
		parts.SetActive(true);
		baseAreaSelect_ = parts.GetComponent<MenuParts_BaseAreaSelect>();

		// MenuPartsの初期化待ち
		yield return StartCoroutine( baseAreaSelect_.InitializeParts(args) );

		// Callbacks are registered only after InitializeParts has completed.
		baseAreaSelect_.setSelectedFacilityCB( selectedFacilityCB );
		baseAreaSelect_.setSelectedRankingCB( ButtonCB_SelectedRanking );

		// ランキングバナー用取得
		if( GetServer_RankingInfoMng.GetServer_RankingInfoFlag() || GetServer_RankingInfoMng.GetServer_RankingHoldPeriodOutFlag() )
		{
			// ランキング情報が更新されていれば通信する
			Input.enable = false;
				bool bIsFromHome = false;
				// Input stays disabled during the server fetch so the player cannot act on stale
				// data; false is passed as the from-home flag.
				yield return StartCoroutine( GetServer_EventInfoMng.GetServer_EventInfo(bIsFromHome));
			Input.enable = true;
			Param.HomeInfoData hmInfo = GetServer_EventInfoMng.GetEventInfoData();
			if(hmInfo != null )
			{
				Param.EventData[] evData = hmInfo.event_data;
				if( evData != null && evData.Length > 0 )
				{
					foreach( Param.EventData ev in evData )
					{
						// Ranking info is fetched for each event that is a colosseum ranking event
						// and is currently in period, so two matching events cause two fetches.
						if( ev.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Colosseum_Ranking &&
						    GetServer_EventInfoMng.isinEvent( ev ) )
						{
							Input.enable = false;
							yield return StartCoroutine( GetServer_RankingInfoMng.GetServer_RankingInfo(false) );
							Input.enable = true;
						}
					}
				}
			}
			
		}
		
		// 画面情報設定
		menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetScreenInfo( TextMessage.Instance.getMessage(MsgMessage.id_base_03) );

		// 初期化が終わったら、メニューループを開始させる
		StartCoroutine( execute() );
	}

	// メニューループ処理
	protected override IEnumerator execute()
	{
		if(Tutorial.Instance.isActive()){
			// The tutorial is advanced before the loop starts only when the EQUIP tutorial has
			// been played and RECOMMEND has not.
			if(GetServer_UserDataMng.CheckTutorialPlayed((int)MasterData.Tutorial_Ids.EQUIP) &&
			   !GetServer_UserDataMng.CheckTutorialPlayed((int)MasterData.Tutorial_Ids.RECOMMEND)){
				Tutorial.Instance.advanceTutorial(-1);	//問答無用でTutorial
			}
		}
		
		yield return StartCoroutine( base.execute() );

		Debug.Log("MenuScreen SelectBaseArea start.");

		while (true) 
		{
			// Escape is ignored while input is disabled or a tutorial is active.
			if( Input.GetKeyUp(KeyCode.Escape) && Input.enable && !Tutorial.Instance.isActive() )
			{
				// ホームに戻る
				bBackHome_ = true;
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask);
				// The loop ends once the home transition has been requested.
				yield break;
			}
			yield return null;
		}
	}

	// 演出（終了）
	public override IEnumerator FinalizeTween()
	{
		// Parts are finalized on every exit, but the scaling plays only when leaving into a
		// facility rather than home.
		baseAreaSelect_.FinalizeParts();
		if( bBackHome_ == false )
		{
			yield return StartCoroutine( baseAreaSelect_.EnterAreaScaling() );
		}
	}

	// ==================================================
	// privateメソッド
	// ==================================================
	private void selectedFacilityCB(eFacility facility)
	{
		
		// MenuMax is a sentinel for no transition: a facility not covered by the switch still
		// plays the select sound but does not change the screen.
		MenuManager.eMenuType nextType = MenuManager.eMenuType.MenuMax;
		Hashtable request = new Hashtable();
		switch( facility )
		{
		case eFacility.Headquarters:
			if(funcIsClosed(Function_Manage_Define.Ui_Btn_Base_Hq)) return;
			nextType = MenuManager.eMenuType.Headquarters;
			break;
		case eFacility.Colosseum:
			if(funcIsClosed(Function_Manage_Define.Ui_Btn_Base_Colosseum)) return;
			nextType = MenuManager.eMenuType.ColosseumSelect;
			// This screen is passed as back_menu_type so ColosseumSelect can return here.
			request.Add("back_menu_type", MenuManager.eMenuType.SelectBaseArea);
			break;
		case eFacility.CraneLab:
			if(funcIsClosed(Function_Manage_Define.Ui_Btn_Base_Cranelab)) return;
			nextType = MenuManager.eMenuType.CraneLabList;
			break;
		case eFacility.Mine:
			if(funcIsClosed(Function_Manage_Define.Ui_Btn_Base_Mine)) return;
			nextType = MenuManager.eMenuType.Mine;
			break;
		case eFacility.MaterialLab:
			if(funcIsClosed(Function_Manage_Define.Ui_Btn_Base_Materiallab)) return;
			nextType = MenuManager.eMenuType.MaterialLabListSelect;
			break;
		}
		
		// Closed facilities have already returned with the c_se2 sound, so this one plays only for
		// allowed picks.
		Sound.Instance.playSe( eSe.c_se1 );
		if( nextType != MenuManager.eMenuType.MenuMax )
		{
			menuManager_.MenuRequestTransition(nextType, request, FadeMng.eType.AllMask);
		}
	}
	
	/// <summary>
	/// ファンクションが閉鎖中か検知
	/// </summary>
	/// <returns><c>true</c> if the function is closed, <c>false</c> otherwise.</returns>
	private bool funcIsClosed(Function_Manage_Define func_id)
	{
		// Returns true after playing the alert sound and opening the closed-function window, which
		// cancels the caller's transition.
		if(ClosedFuncWindow.Instance.isClosedFunc(func_id))
		{
			Sound.Instance.playSe(eSe.c_se2);
			//アラートウィンドウ表示して終了まで待つ
			ClosedFuncWindow.Instance.openAndCloseWait();
			return true;
		}
		return false;
	}
	
	// ==================================================
	// SelectRanking : ランキング選択時のコールバック
	// ==================================================
	void ButtonCB_SelectedRanking()
	{
		// The callback is void, so the coroutine is started from here.
		StartCoroutine( ButtonCB_SelectRankingRotine() );
	}

	// ボタン選択ルーチン
	IEnumerator ButtonCB_SelectRankingRotine()
	{
		// SE
		Sound.Instance.playSe( eSe.c_se1 );

		// ホーム画面から移行するので戻れない
		bBackHome_ = true;

		// ランキングメニューを開くための引数をセットし、ランキング画面に遷移
		Hashtable args = new Hashtable();
		// This is the same ColosseumSelect transition as the facility path, with an added flag
		// asking it to draw the ranking menu on entry.
		args.Add("init_draw_ranking_menu", true);
		args.Add("back_menu_type", MenuManager.eMenuType.SelectBaseArea);
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.ColosseumSelect, args, FadeMng.eType.AllMask);

		yield break;
	}
}
