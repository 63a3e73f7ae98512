/*
 * Shows the mission list from data loaded before the screen opens and routes the list's choice and
 * receive-all buttons through a large and a small common window. ReceiveIncentive is the shared
 * path. It looks up each mission's reward in master data and stops the whole batch if a holding
 * limit would be passed. Otherwise it sends the receipt, reloads the user data the rewards touched
 * and swaps the small window's callback so that its OK reopens this screen. choiceMission_ carries
 * the picked mission from OnButton_MissionChoice to CommonWindowL_Ok.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mission list: the missions and their progress, and the rewards of cleared missions received one
/// at a time or all at once.
/// </summary>
public class MenuScreen_MissionList : MenuScreenBase
{
	/// <summary>
	/// Indexes into useMenuParts_; each must match the position of its path.
	/// </summary>
	const int USE_PARTS_MISSION_LIST			= 0;
	const int USE_PARTS_COMMON_WINDOW_L			= 1;
	const int USE_PARTS_MENU_BG					= 2;
	const int USE_PARTS_COMMON_WINDOW			= 3;

	string[] useMenuParts_ =
	{
		"Prefabs/GUI/Menu/Panel_mission_list",
		"Prefabs/GUI/Menu/Panel_common_window_L",
		"Prefabs/GUI/Menu/Panel_MenuBg",
		"Prefabs/GUI/Battle/Panel_common_window",
	};

	private MenuParts_MissionList		menuParts_MissionList_		= null;
	private MenuParts_MainUI			menuParts_MainUi_			= null;
	private MenuParts_CommonWindowLarge	menuParts_CommonWindowL_	= null;
	private MenuParts_MenuBG			menuParts_MenuBG_			= null;
	private MenuParts_CommonWindow		menuParts_CommonWindow_		= null;

	/// <summary>
	/// Set by OnButton_MissionChoice and read again once the large window's button is pressed.
	/// </summary>
	private Param.MissionData			choiceMission_				= null;
	/// <summary>
	/// Read once in InitializeMenu; receive-all works on this copy until the screen is opened
	/// again.
	/// </summary>
	private Param.MissionData[]			userMissionData_			= null;

	/// <summary>
	/// メニュー初期化関数
	/// </summary>
	public override IEnumerator InitializeMenu( MenuManager menuManager, Hashtable args )
	{
		yield return StartCoroutine( base.InitializeMenu( menuManager, args ) );

		// ミッション取得(遷移前に取得済み)
		userMissionData_ = GetServer_UserMissionMng.GetUserMission();

		// メニューパーツを取得
		menuParts_MissionList_		= menuManager_.GetMenuPartsComponent<MenuParts_MissionList>( useMenuParts_[ USE_PARTS_MISSION_LIST ] );
		// The main UI is taken from menuManager_.getMainUI, not from useMenuParts_.
		menuParts_MainUi_			= menuManager_.getMainUI().GetComponent<MenuParts_MainUI>();
		menuParts_CommonWindowL_	= menuManager_.GetMenuPartsComponent<MenuParts_CommonWindowLarge>( useMenuParts_[ USE_PARTS_COMMON_WINDOW_L ] );
		menuParts_MenuBG_			= menuManager_.GetMenuPartsComponent<MenuParts_MenuBG>( useMenuParts_[ USE_PARTS_MENU_BG ] );
		menuParts_CommonWindow_		= menuManager_.GetMenuPartsComponent<MenuParts_CommonWindow>( useMenuParts_[ USE_PARTS_COMMON_WINDOW ] );

		// ミッションリスト表示
		menuParts_MenuBG_.gameObject.SetActive( true );
		// These flags stay set while the screen is open and are cleared in FinalizeMenu only on a
		// fade.
		menuParts_MenuBG_.SetTransitionThrough( true );
		menuParts_MissionList_.SetTransitionThrough( true );

		menuParts_MainUi_.GetSubWindowObject().SetActive( true );
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage( 1560 );
		menuParts_MainUi_.SetScreenInfo( TextMessage.Instance.getMessage( 40012 ) );

		// The list part gets the mission data along with args; the part initializations are
		// started but not awaited.
		StartCoroutine( menuParts_MissionList_.InitializeParts( args, userMissionData_ ) );
		StartCoroutine( menuParts_CommonWindowL_.InitializeParts( args ) );
		StartCoroutine( menuParts_CommonWindow_.InitializeParts( args ) );

		menuParts_MissionList_.SetButtonCB_MissionList( OnButton_MissionChoice );
		menuParts_MissionList_.SetButtonCB_AllMissionChoice( OnButtonCB_AllReceive );
		menuParts_MainUi_.SetButtonCB_SubWindowButton( OnButtonCB_SubWindowBack );
		menuParts_CommonWindowL_.SetButtonCB( OnButton_CommonWindowL );
		// OnButton_CommonWindow is the small window's default callback; ReceiveIncentive swaps it
		// out and OnButton_CommonWindowReceived puts it back.
		menuParts_CommonWindow_.SetButtonCB( OnButton_CommonWindow );
	}

	/// <summary>
	/// メニュー終了関数
	/// </summary>
	public override void FinalizeMenu( bool isFading )
	{
		// The flags and the sub window are reset only when fading; both FinalizeParts calls run
		// either way.
		if( isFading )
		{
			menuParts_MenuBG_.SetTransitionThrough( false );
			menuParts_MissionList_.SetTransitionThrough( false );
			menuParts_MainUi_.GetSubWindowObject().SetActive( false );
		}

		menuParts_CommonWindowL_.FinalizeParts();
		menuParts_MissionList_.FinalizeParts();
	}

	public override IEnumerator FinalizeTween()
	{
		yield return StartCoroutine( menuParts_MissionList_.EndMissionList() );
	}

	//--------------------------------------------
	// 内部コールバック系
	//--------------------------------------------
	/// <summary>
	/// A cleared mission's window offers to receive its reward; any other mission's window only
	/// shows its progress.
	/// </summary>
	public void OnButton_MissionChoice( Param.MissionData mission, string window_text )
	{
		Sound.Instance.playSe( eSe.c_se1 );

		choiceMission_ = mission;

		menuParts_CommonWindowL_.SetWindowTitleText( TextMessage.Instance.getMessage( 1560 ) );
		menuParts_CommonWindowL_.SetWindowMainText( window_text, string.Empty );
		menuParts_CommonWindowL_.ChangePatten_1Button( "common_button_02" );
		// Example: when is_clear equals Is_Clear, the button reads message 1561; any other value
		// shows 1564, the same text as the plain OK in OpenCommonWindow.
		if( choiceMission_.is_clear == (int)CommonDefine.Mission_Clear_State.Is_Clear )
		{
			menuParts_CommonWindowL_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage( 1561 ) );
		}
		else
		{
			menuParts_CommonWindowL_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage( 1564 ) );
		}
		StartCoroutine( menuParts_CommonWindowL_.AppearCommonWindowPopUp() );
	}

	public void OnButton_CommonWindowL( MenuParts_CommonWindow.eCommonWindowButtonType button_type )
	{
		// button_type is ignored because the large window has one button.
		StartCoroutine( CommonWindowL_Ok() );
	}

	private IEnumerator CommonWindowL_Ok()
	{
		Sound.Instance.playSe( eSe.c_se1 );

		yield return StartCoroutine( menuParts_CommonWindowL_.DisapperCommonWindowPopUp( "out" ) );

		// Only a cleared mission goes on to ReceiveIncentive, as a one-item array with
		// isReceiveAll 0.
		if( choiceMission_.is_clear == (int)CommonDefine.Mission_Clear_State.Is_Clear )
		{
			yield return StartCoroutine( ReceiveIncentive( new Param.MissionData[] { choiceMission_ }, 0 ) );
		}
	}

	public void OnButtonCB_AllReceive()
	{
		Sound.Instance.playSe( eSe.c_se1 );

		// Example: of five missions with two cleared, only those two are sent, with isReceiveAll
		// 1.
		List<Param.MissionData> clearMissions = new List<Param.MissionData>();
		foreach( Param.MissionData mission in userMissionData_ )
		{
			if( mission.is_clear == (int)CommonDefine.Mission_Clear_State.Is_Clear )
			{
				clearMissions.Add( mission );
			}
		}

		// 受け取れる報酬がない
		if( clearMissions.Count == 0 )
		{
			StartCoroutine( OpenCommonWindow( TextMessage.Instance.getMessage( 1563 ) ) );
			return;
		}

		StartCoroutine( ReceiveIncentive( clearMissions.ToArray(), 1 ) );
	}

	/// <summary>
	/// Receives the rewards of the given missions unless one would pass a holding limit, then
	/// reloads what they added and the missions, and tells the user.
	/// </summary>
	private IEnumerator ReceiveIncentive( Param.MissionData[] missions, int isReceiveAll )
	{
		List<Param_m_incentive> incentives = new List<Param_m_incentive>();
		foreach( Param.MissionData mission in missions )
		{
			// A mission with no incentive entry adds no reward to check or count, but its id is
			// still sent.
			Param_m_mission_incentive mMissionIncentive = MasterData.getMissionIncentiveFromId( mission.m_mission_id );
			if( mMissionIncentive != null )
			{
				incentives.Add( MasterData.getIncentiveFromId( mMissionIncentive.m_incentive_id ) );
			}
		}

		// 所持上限チェック
		string overText = GetIncentiveOverText( incentives );
		// A non-null text means a limit would be passed: the message is shown and nothing is sent.
		if( overText != null )
		{
			yield return StartCoroutine( OpenCommonWindow( overText ) );
			yield break;
		}

		Input.enable = false;
		menuManager_.EnableLoadingIcon( true );
		// The mission ids are sent in the order of missions.
		yield return StartCoroutine( NetworkUtility.ReceiveMissionIncentive( System.Array.ConvertAll( missions, m => m.m_mission_id ), isReceiveAll ) );
		menuManager_.EnableLoadingIcon( false );
		Input.enable = true;
		// A negative error ends the coroutine with nothing reloaded and no message shown.
		if( WWWManager.Instance.getError() < 0 )
		{
			yield break;
		}

		// 獲得した報酬の反映
		int addCoreStone = 0;
		int addBell = 0;
		foreach( Param_m_incentive incentive in incentives )
		{
			switch( (CommonDefine.Object_Type_Data)incentive.object_type )
			{
				case CommonDefine.Object_Type_Data.Object_Type_Core_Stone:
					addCoreStone += incentive.num;
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Bell:
					addBell += incentive.num;
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
					// This fetch runs once for each reward of this type, so two evolution-stone
					// rewards fetch twice.
					yield return StartCoroutine( GetServer_UserItemMng.GetServer_UserItem( false ) );
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
					yield return StartCoroutine( GetServer_UserUnitMng.GetServer_UserUnits( false ) );
					GetServer_UserUnitMng.SetGotUnitUpdate();
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
					yield return StartCoroutine( GetServer_UserCraneMng.GetServer_UserCrane( true, true, false ) );
					GetServer_UserCraneMng.SetGotCraneUpdate();
					break;
			}
		}
		// 獲得演出は受け取り前のユーザデータに加えて表示する
		if( addCoreStone > 0 || addBell > 0 )
		{
			Input.enable = false;
			yield return StartCoroutine( MenuPartsUtility.WaitGetIncentiveAnimationRoutine( addCoreStone, addBell ) );
			Input.enable = true;
		}
		// User data is fetched after the animation, and the top status is then redrawn from it.
		yield return StartCoroutine( GetServer_UserDataMng.GetServer_UserData( true, false ) );
		menuParts_MainUi_.GetComponent<MenuParts_MainUITopStatus>().SetUserParameter( GetServer_UserDataMng.GetUserData() );

		// The missions are fetched again so the screen reopened by OK lists their new state.
		yield return StartCoroutine( GetServer_UserMissionMng.GetServer_UserMIssion( false ) );

		// OKでリストを作り直す
		menuParts_CommonWindow_.SetButtonCB( OnButton_CommonWindowReceived );
		yield return StartCoroutine( OpenCommonWindow( TextMessage.Instance.getMessage( 1562 ) ) );
	}

	/// <summary>
	/// The message of the first reward type whose total would pass its holding limit; null when all fit.
	/// </summary>
	private string GetIncentiveOverText( List<Param_m_incentive> incentives )
	{
		Dictionary<int, int> sum = new Dictionary<int, int>();
		foreach( Param_m_incentive incentive in incentives )
		{
			// 進化石は種類ごとに数える
			int key = incentive.object_type * 10000 + incentive.object_id;
			sum[ key ] = ( sum.ContainsKey( key ) ? sum[ key ] : 0 ) + incentive.num;
			// The limit is checked on the running total after each addition, so the first reward
			// that pushes its total past the limit decides the message.
			int num = sum[ key ];

			switch( (CommonDefine.Object_Type_Data)incentive.object_type )
			{
				case CommonDefine.Object_Type_Data.Object_Type_Core_Stone:
					if( GetServer_UserDataMng.checkCoreStoneMaxOver( num ) ) return TextMessage.Instance.getMessage( 1415 );
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Bell:
					if( GetServer_UserDataMng.checkBellMaxOver( num ) ) return TextMessage.Instance.getMessage( 1414 );
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Friend_Point:
					if( GetServer_UserDataMng.checkFriendPointMaxOver( num ) ) return TextMessage.Instance.getMessage( 1418 );
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Scrap:
					if( GetServer_UserDataMng.checkScrapMaxOver( num ) ) return TextMessage.Instance.getMessage( 1417 );
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
					if( GetServer_UserItemMng.checkEvoItemMaxOver( incentive.object_id, num ) ) return TextMessage.Instance.getMessage( 1416 );
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
					// Example: 98 units held, unit_max 100 and 3 eggs give 101 > 100, so message
					// 1412 is returned.
					if( GetServer_UserUnitMng.GetUserUnit().Length + num > GetServer_UserDataMng.GetUserData().unit_max ) return TextMessage.Instance.getMessage( 1412 );
					break;
				case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
					if( GetServer_UserCraneMng.GetUserCrane().Length + num > GetServer_UserDataMng.GetUserData().crane_max ) return TextMessage.Instance.getMessage( 1413 );
					break;
			}
		}
		return null;
	}

	/// <summary>
	/// Shows text with one OK button; pressing it calls whichever callback the small window holds
	/// at that moment.
	/// </summary>
	private IEnumerator OpenCommonWindow( string text )
	{
		menuParts_CommonWindow_.ChangePatten_1Button( "common_button_02" );
		menuParts_CommonWindow_.SetWindowMainText( text, string.Empty );
		menuParts_CommonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage( 1564 ) );
		yield return StartCoroutine( menuParts_CommonWindow_.AppearCommonWindowPopUp() );
	}

	public void OnButton_CommonWindow( MenuParts_CommonWindow.eCommonWindowButtonType button_type )
	{
		Sound.Instance.playSe( eSe.c_se1 );
		// The close animation is started but not awaited.
		StartCoroutine( menuParts_CommonWindow_.DisapperCommonWindowPopUp( "out" ) );
	}

	public void OnButton_CommonWindowReceived( MenuParts_CommonWindow.eCommonWindowButtonType button_type )
	{
		// The window closes, the default callback is restored, and MissionList is requested again
		// so the list is built from the reloaded missions.
		OnButton_CommonWindow( button_type );
		menuParts_CommonWindow_.SetButtonCB( OnButton_CommonWindow );
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.MissionList );
	}

	public void OnButtonCB_SubWindowBack()
	{
		//ホーム画面へ
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask );
	}
}
