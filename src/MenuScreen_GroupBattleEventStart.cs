/*
 * Runs the pre-battle screen for a three-player group event battle: it loads matching settings and
 * the event's stamina cost, shows a crane and team picker, and on a challenge spends a free play
 * or stamina, finds or creates a Photon room, and asks the server to start the battle before
 * switching to the battle part. The challenge path runs OnButtonCB_ChallengeButton, then
 * matchingRoutine, which polls flags set by Photon callbacks and startMatching, then readyRoutine,
 * which posts the team data and builds the battle arguments. Every prompt reuses the one common
 * window, so each flow resets its text, buttons and callback before showing it. Matching failures
 * go through openRetry, whose buttons either restart matching or return to deck selection.
 */
using UnityEngine;
using System.Collections;
using Photon;

public class MenuScreen_GroupBattleEventStart : MenuScreenBase
{
	/// <summary>
	/// Length in seconds of the stamina counter animation in consumeStaminaRoutine.
	/// </summary>
	private const float TIME_COSUME_STAMINA = 0.3f;
	
	private MenuParts_MainUI mainParts_;
	private MenuParts_CraneAndDeckSelect deckSelectParts_;
	private MenuParts_MonsterDetail monsterDetailParts_;
	private MenuParts_CommonWindow commonWindow_;
	private MenuParts_CraneDetail craneDetailParts_;
	
	private bool bApplicationPause_;
	private bool bPhotonConnected_;
	private bool bPhotonConnectFailed_;
	
	/// <summary>
	/// True while a join or create request from startMatching is pending; OnPhotonRandomJoinFailed
	/// clears it so the next frame of matchingRoutine sends the next request.
	/// </summary>
	private bool bMatching_;
	/// <summary>
	/// Number of failed random joins in the current search; startMatching uses it as the index into
	/// matchingRange_ and switches to creating a room once it reaches the range length.
	/// </summary>
	private int matchingCount_;
	/// <summary>
	/// The room "Value" used for matching: taken from the menu args at start, then overwritten with
	/// the current range entry in server-id mode.
	/// </summary>
	private int matchingValue_;
	/// <summary>
	/// Integer candidates parsed from the server's comma-separated matching_range, tried in order
	/// when joining rooms.
	/// </summary>
	private int[] matchingRange_;
	
	private int auid_;
	private int craneId_;
	private int partyId_;
	
	/// <summary>
	/// Player properties published to the room so the other members can read this player's auid,
	/// crane and party in readyRoutine.
	/// </summary>
	private ExitGames.Client.Photon.Hashtable userProperties_;
	
	//-----> サーバー受け取り値--------
	private int _need_stamina = 0;
	/// <summary>
	/// Stamina this challenge will spend; it stays 0 when a free play is used, which is how
	/// readyRoutine chooses between animating stamina and decrementing the free count.
	/// </summary>
	private int _payed_stamina = 0;
	private int _free_play_count = 5;
	private int _m_ev_group_id = 0;								// 対人戦開催中のイベント情報ID
	//-----< --------

    private TextMessage textMsg_;

    /// <summary>
    /// Cached matching settings from the server; while null, getMatchingInfoRoutine keeps
    /// requesting them.
    /// </summary>
    private Param.MatchingInfo matchinfInfo_;

    /// <summary>
    /// Selects between random matching over server-supplied ids and private-word matching, and
    /// drives the panel choice, room properties and start request parameters.
    /// </summary>
    private CommonDefine.Colosseum_Define matchingType_ = CommonDefine.Colosseum_Define.Matching_Type_Event_Group_Battle_From_Server_Ids;

    /// <summary>
    /// Set once readyRoutine has sent a start request, so that GetServerDataRetry refreshes free
    /// plays or stamina once after a failed attempt.
    /// </summary>
    private bool _get_data_flg = false;
	
	public override IEnumerator InitializeMenu( MenuManager menuManager, Hashtable args )
	{
		yield return StartCoroutine ( base.InitializeMenu ( menuManager, args ) );
		
		// Drops any Photon connection left over from an earlier screen so matchingRoutine starts
		// from a fresh connect.
		if(PhotonNetwork.connected || PhotonNetwork.connecting){
			PhotonNetwork.Disconnect ();
		}
		
        if (args.Contains("MatchingType"))
        {
            // The incoming type is mapped onto one of the two matching modes below; any value
            // other than the two checked falls back to server-id matching.
            CommonDefine.Colosseum_Define menu_maching_type = (CommonDefine.Colosseum_Define)((int)args["MatchingType"]);

            CommonDefine.Colosseum_Define to_matching_type = CommonDefine.Colosseum_Define.Matching_Type_Event_Group_Battle_From_Server_Ids;
            if (menu_maching_type == CommonDefine.Colosseum_Define.Matching_Type_Event_Group_Battle_From_Server_Ids)
            {
                to_matching_type = CommonDefine.Colosseum_Define.Matching_Type_Event_Group_Battle_From_Server_Ids;
            }
            if (menu_maching_type == CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Win)
            {
                to_matching_type = CommonDefine.Colosseum_Define.Matching_Type_Event_Group_Battle_Private_Word;
            }

            // Clearing the cached info when the mode changes makes getMatchingInfoRoutine fetch
            // the settings for the new mode.
            if (matchingType_ != to_matching_type)
            {
                matchinfInfo_ = null;
            }
            matchingType_ = to_matching_type;
        }

        if (args.Contains("MatchingValue"))
        {
            matchingValue_ = (int)args["MatchingValue"];
        }

        // Blocks until the matching settings and matchingRange_ are available, because
        // startMatching and the start request depend on them.
        yield return StartCoroutine(getMatchingInfoRoutine());

        
		//-----> 無料挑戦回数取得
		_free_play_count = GetServer_RankingInfoMng.GetRankingInfo().today_free_play_count;
		
		// The event group id selects the master data row that gives the stamina cost; if no row is
		// found, _need_stamina stays 0.
		_m_ev_group_id = GetServer_RankingInfoMng.GetRankingInfo().m_colosseum_ev_group_id;
		
		Param_m_colosseum_ev_group m_ev_group = MasterData.getColosseumEvGroupDataFromId(_m_ev_group_id);
		if(null!=m_ev_group)
		{
			_need_stamina = m_ev_group.consume_cost_value;
		}
		//-----< --------
		
		textMsg_ = TextMessage.Instance;
		
		auid_ = GetServer_UserDataMng.GetUserData().auid;
		
		// The main UI's sub-window button acts as the back button to the colosseum selection.
		GameObject MainUI = menuManager.getMainUI();
		mainParts_ = MainUI.GetComponent<MenuParts_MainUI>();
		mainParts_.GetSubWindowObject().SetActive(true);
		mainParts_.GetSubWindowLabel().text = textMsg_.getMessage( 4216 );
		mainParts_.SetButtonCB_SubWindowButton( OnButtonCB_SubWindowBack );
		mainParts_.SetScreenInfo( textMsg_.getMessage( 40060 ) );
		
		GameObject MenuBg = menuManager.GetMenuParts<MenuParts_MenuBG>("Prefabs/GUI/Menu/Panel_MenuBg");
		MenuBg.SetActive(true);

        // 対戦相手を求める手段によって選ぶ編成画面を切り替える
        switch (matchingType_)
        {
            case CommonDefine.Colosseum_Define.Matching_Type_Event_Group_Battle_From_Server_Ids:
                // Server-id matching uses the quest deck panel, while private-word matching uses
                // the colosseum panel, which also receives the word to display.
                deckSelectParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneAndDeckSelect>("Prefabs/GUI/Quest/Panel_deckselect");
                break;
            case CommonDefine.Colosseum_Define.Matching_Type_Event_Group_Battle_Private_Word:
                deckSelectParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneAndDeckSelect>("Prefabs/GUI/Menu/Panel_deckselect_Col");
                deckSelectParts_.setPrivateWord(matchingValue_);
                break;
        }

        
		yield return StartCoroutine(deckSelectParts_.InitializeParts( args ));
		
		// Builds a jagged array parallel to the party list: userUnitData[i] holds the units of
		// party userUnitPartyData[i], which SettingDeckSelect takes together.
		Param.UserUnitParty[] userUnitPartyData = GetServer_UserUnitMng.GetUserUnitParty();
		Param.UserUnit[][] userUnitData = new Param.UserUnit[ userUnitPartyData.Length ][];
		for( int i = 0; i < userUnitPartyData.Length; ++i ){
			userUnitData[ i ] = GetServer_UserUnitMng.GetPartyNumUnits( userUnitPartyData[ i ].party_num );
		}
		
		yield return StartCoroutine( deckSelectParts_.SetUserCranePreset( this, GetServer_UserCraneMng.GetUserCranePreset() ) );
		
		// Started without waiting, so the crane list scrolls to the last chosen preset while
		// initialisation continues.
		StartCoroutine( deckSelectParts_.SetMoveScrollCrane( LocalSaveData.Instance.lastSelectCranePresetIdx_, 0.9f ) );
		
		yield return StartCoroutine( deckSelectParts_.SettingDeckSelect( userUnitPartyData, userUnitData ) );
		
		//-----> 情報を指定
		deckSelectParts_.colosseumSetting( 0, 4251, _free_play_count, true );		// printer, title, freePlayCnt, infinity
		//-----<
		
		StartCoroutine( deckSelectParts_.SetMoveScrollTeam( LocalSaveData.Instance.lastSelectTeamIdx_, 0.9f ) );
		
		// The challenge button hands back the chosen crane id and party number, which start the
		// stamina or free-play check.
		deckSelectParts_.SetButtonCB_ChallengeButton( OnButtonCB_ChallengeButton );
		deckSelectParts_.SetButtonCB_ChoiceUnit( OnButton_SelectUnit );
		
		monsterDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_MonsterDetail>( "Prefabs/GUI/Menu/Panel_monster_detail" );
		monsterDetailParts_.gameObject.SetActive( false );
		
		craneDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneDetail>("Prefabs/GUI/Menu/Panel_Crane_Detail" );
		yield return StartCoroutine( craneDetailParts_.InitializeParts( args ) );
		deckSelectParts_.SetButtonCB_CraneHolding( OnSelect_CraneHold );
		
		commonWindow_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindow>( "Prefabs/GUI/Battle/Panel_common_window" );
		// The common window initialises in parallel; the execute coroutine is also started without
		// waiting, so the menu shows while the tutorial check runs.
		StartCoroutine( commonWindow_.InitializeParts( args ) );
		
		StartCoroutine( execute() );
	}
	
	protected override IEnumerator execute()
	{
		// After the base flow, shows the first group battle tutorial when the server has no record
		// of tutorial 20 being played.
		yield return StartCoroutine( base.execute() );

        //初めての対人戦
        if (!GetServer_UserDataMng.CheckTutorialPlayed(20))
        {
            Param_m_tutorial mTutorial = MasterData.getTutorialData(20);
            if (mTutorial != null)
            {
                Tutorial.Instance.execute(mTutorial.tutorial_id, null);
                // The end callback records the tutorial as played in local save data.
                Tutorial.Instance.SetTutorialOnDisable(OnTutorialEndCB);
            }
        }
	}

    private void OnTutorialEndCB(int tutorialId)
    {
        // The callback gets a tutorial_id, but local save data is keyed by the master row id, so
        // the row is looked up to convert one into the other.
        Param_m_tutorial param = MasterData.getTutorialDataFromTutorialId(tutorialId);
        if (param != null)
        {
            LocalSaveData.Instance.UpdateTutorialPlayed(param.id);
        }
    }

    private IEnumerator getMatchingInfoRoutine()
    {
        // Repeats the request until it succeeds: after a negative error code the error window is
        // shown and awaited, and then the loop sends again.
        while(matchinfInfo_ == null){
			
			menuManager_.EnableLoadingIcon(true);
			yield return StartCoroutine( GetServer_MatchingInfoMng.GetServer_MatchingInfo( matchingType_ ) );
			menuManager_.EnableLoadingIcon(false);

			if( WWWManager.Instance.getError() < 0 ){
				yield return CommErrorWindow.Instance.errorCheck( WWWManager.Instance.getError() );
			}
			else{
				matchinfInfo_ = GetServer_MatchingInfoMng.GetMatchingInfo();
			}
		}
		
		// Parses the range string into integers, dropping empty pieces: "10,,20" gives [10, 20]. A
		// piece that isn't numeric makes int.Parse throw a FormatException.
		string[] rangeStr = matchinfInfo_.matching_range.Split( new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries );
		matchingRange_ = System.Array.ConvertAll<string,int>( rangeStr, str => { return int.Parse( str ); });

    }

	/// <summary>
	/// Hides the sub window and releases the deck, crane detail and common window parts that
	/// InitializeMenu set up.
	/// </summary>
	public override void FinalizeMenu( bool isFading )
	{
		mainParts_.GetSubWindowObject().SetActive( false );
		deckSelectParts_.FinalizeParts();
		craneDetailParts_.FinalizeParts();
		commonWindow_.FinalizeParts();
	}
	
	public void OnButtonCB_SubWindowBack()
	{
        // Returning to the colosseum select menu with this flag set.
        Hashtable args = new Hashtable();
        args.Add("init_draw_ranking_menu", true);
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.ColosseumSelect, args, FadeMng.eType.AllMask, false);
	}
	
	public void OnButton_SelectUnit( Param.UserUnit unit )
	{
		StartCoroutine( detailRoutine( unit ) );
	}
	
	/// <summary>
	/// Fades out, swaps the deck panel for the monster detail panel, and waits until the detail
	/// flow ends before restoring everything. requestStartCoroutine restarts the deck panel's
	/// coroutines, which Unity stopped when its GameObject was deactivated.
	/// </summary>
	IEnumerator detailRoutine( Param.UserUnit unit )
	{
		yield return StartCoroutine (menuManager_.RequestFadeOut (FadeMng.eType.AllMask));
		
		monsterDetailParts_.gameObject.SetActive( true );
		mainParts_.GetSubWindowObject().SetActive( false );
		deckSelectParts_.gameObject.SetActive( false );
		
		yield return StartCoroutine( monsterDetailParts_.MonsterDetailRoutine( unit, true ) );
		
		deckSelectParts_.gameObject.SetActive( true );
		mainParts_.GetSubWindowObject().SetActive( true );
		monsterDetailParts_.gameObject.SetActive( false );
		deckSelectParts_.requestStartCoroutine();
		
		yield return StartCoroutine (menuManager_.RequestFadeIn (FadeMng.eType.AllMask));
	}
	
	/// <summary>
	/// Keeps the chosen crane and party for the player properties and start request, and turns off
	/// the deck panel's button animation while a prompt or matching is in progress.
	/// </summary>
	public void OnButtonCB_ChallengeButton( int crane_id, int unit_party_num  )
	{
		craneId_ = crane_id;
		partyId_ = unit_party_num;
		
		deckSelectParts_.setButtonAnimationEnable( false );
		
		_payed_stamina = 0;
		int current_stamina = StaminaManager.Instance.GetCurrentStamina();
		
		// Free plays are checked before stamina, so the stamina cost is only considered once the
		// free count reaches 0.
		if(_free_play_count > 0)
		{
			//-----> コモンウィンドウの設定
			commonWindow_.transform.localPosition = 20.0f * Vector3.back;
			commonWindow_.ChangePatten_2Button();
			commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage(4235));	// ok
			commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage(4236));		// no
			string mes = TextMessage.Instance.getMessage(4937);	// 残り○回（今回合流すると○回になります）
			// Fills the two placeholders with the count now and after this play: with 5 free plays
			// left, they read 5 and 4.
			mes = TextMessage.Instance.castCtrlCode(mes, 1, _free_play_count.ToString());
			mes = TextMessage.Instance.castCtrlCode(mes, 2, (_free_play_count-1).ToString());
			commonWindow_.SetWindowMainText(mes, string.Empty);
			commonWindow_.SetButtonCB(OnButton_FreePlayCount);
			StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
			//-----<
		}
		else if(current_stamina < _need_stamina)
		{
			//-----> AP不足
			StartCoroutine(OnButton_ShopLimitDraw());
			//-----<
		}
		else
		{
			//-----> 対戦を開始
			_payed_stamina = _need_stamina;
			StartCoroutine( matchingRoutine() );
			//-----<
		}
	}
	
	/// <summary>
	/// Connects to Photon, shows a cancellable waiting window, then polls every frame until a room
	/// has three players, the room reaches Step 2, the wait times out, or an error sets msgNum.
	/// Success hands control to readyRoutine; any failure opens the retry window with the matching
	/// message.
	/// </summary>
	private IEnumerator matchingRoutine()
	{
		bPhotonConnected_ = false;
		bPhotonConnectFailed_ = false;
		PhotonNetwork.ConnectUsingSettings( "1.0" );
		
		commonWindow_.SetWindowMainText( textMsg_.getMessage( 4252 ), textMsg_.getMessage( 4203 ) );
		commonWindow_.ChangePatten_1Button( "common_button_01" );
		commonWindow_.SetButtonCB( OnButton_CommonWindow_Interruption );
		commonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg_.getMessage( 4205 ) );
		
		commonWindow_.transform.localPosition = Vector3.back * 100.0f;
		yield return StartCoroutine( commonWindow_.AppearCommonWindowPopUp () );
		
		commonWindow_.showLoadingIcon( true );
		
		int msgNum = -1;
		
		// Waits for OnJoinedLobby; if OnFailedToConnectToPhoton fires first, the loop ends with a
		// message number, so the matching loop below is skipped and openRetry shows that message.
		while( !bPhotonConnected_ ){
			if( bPhotonConnectFailed_ ){
				msgNum = 4206;
				break;
			}
			
			yield return null;
		}
		
		// Publishes auid, crane and party as player properties before any join, so members already
		// in a room can read them.
		setCustomProperty();
		
		bMatching_ = false;
		matchingCount_ = 0;
		bApplicationPause_ = false;
		
		// Reference time for the SettingData.MATCHING_WAIT timeout below.
		float startTime = Time.time;
		
		while( msgNum < 0 ){
			
			yield return null;
			
			// Sends the next join or create request only after the previous one has failed or was
			// never sent.
			if( !bMatching_ ){
				startMatching();
			}
			
			if( !PhotonNetwork.connected ){
				msgNum = 4209;
			}
			else if( PhotonNetwork.inRoom && PhotonNetwork.room.playerCount == 3 ){
				Debug.Log("Matching!!!");
				
				StartCoroutine( readyRoutine() );
				
				yield break;
			}
			
            // Another member has already run readyRoutine and set the room's Step to 2, so this
            // client proceeds even if the room isn't full.
            if (PhotonNetwork.inRoom && PhotonNetwork.room.customProperties != null && PhotonNetwork.room.customProperties.ContainsKey("Step") && (int)PhotonNetwork.room.customProperties["Step"] == 2)
            {
                StartCoroutine(readyRoutine());

                yield break;
            }

			float match_wait = SettingData.MATCHING_WAIT;
            if (Time.time - startTime > match_wait)
            {
                // On timeout, server-id mode still starts the battle setup, leaving Photon first
                // if no room was joined, so readyRoutine sends zeros for any missing partners.
                // Private-word mode reports a failure instead.
                if(matchingType_ == CommonDefine.Colosseum_Define.Matching_Type_Event_Group_Battle_From_Server_Ids)
                {
                    if (PhotonNetwork.inRoom == false)
                    {
                        PhotonNetwork.Disconnect();
                    }
                    StartCoroutine(readyRoutine());

                    yield break;
                }
                else
                {
                    msgNum = 4209;
                }
            }
			
			// OnApplicationPause has disconnected Photon, so the search ends with its own message.
			if( bApplicationPause_ ){
				msgNum = 4210;
			}
		}
		
		if( msgNum > 0 ){
			openRetry( msgNum );
		}
	}
	
	/// <summary>
	/// Leaves any joined room, replaces the waiting window contents with the given message, and
	/// shows Yes/No buttons handled by OnButton_CommonWindow_Retry.
	/// </summary>
	private void openRetry( int msgNum )
	{
		if( PhotonNetwork.inRoom ){
			PhotonNetwork.LeaveRoom();
		}
		
		commonWindow_.showLoadingIcon( false );
		
		commonWindow_.SetWindowMainText( textMsg_.getMessage( msgNum ), string.Empty );
		commonWindow_.ChangePatten_2Button();
		commonWindow_.SetButtonCB( OnButton_CommonWindow_Retry );
		commonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg_.getMessage( 4207 ) );
		commonWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg_.getMessage( 4208 ) );
		
		commonWindow_.transform.localPosition = Vector3.back * 100.0f;
		StartCoroutine( commonWindow_.AppearCommonWindowPopUp () );
	}
	
	/// <summary>
	/// Makes one matchmaking request. In server-id mode it tries a random join for each range value
	/// in turn, and in private-word mode it makes one join attempt. After that, it creates a room
	/// named after the player's auid. Example: with range [10, 20, 30], failed joins with Value 10,
	/// 20 and 30 push matchingCount_ to 3, and then a room is created with Value 30.
	/// </summary>
	private void startMatching()
	{
		int matchingMax = 1;
        switch (matchingType_)
        {
            case CommonDefine.Colosseum_Define.Matching_Type_Event_Group_Battle_From_Server_Ids:
                matchingMax = matchingRange_.Length;
                break;
            case CommonDefine.Colosseum_Define.Matching_Type_Event_Group_Battle_Private_Word:
                matchingMax = 1;
                break;
        }

        // With an empty range matchingMax is 0, so a room is created at once using the
        // matchingValue_ from the menu args (0 if none was passed).
        if (matchingCount_ >= matchingMax)
        {
            RoomOptions roomOptions = new RoomOptions() { maxPlayers = 3 };
            // Listing these keys as lobby properties lets other clients' JoinRandomRoom filter on
            // them; Step 1 marks a room that hasn't started yet.
            roomOptions.customRoomPropertiesForLobby = new string[] { "Type", "Value", "Step" };

            switch (matchingType_)
            {
                case CommonDefine.Colosseum_Define.Matching_Type_Event_Group_Battle_From_Server_Ids:
                    roomOptions.customRoomProperties = new ExitGames.Client.Photon.Hashtable { { "Type", matchinfInfo_.matching_type }, { "Value", matchingValue_ }, { "Step", 1 } };
                    Debug.Log("CreateRoom : Matching_Type_Group_Battle_Random,"+ matchingValue_);
                    break;
                case CommonDefine.Colosseum_Define.Matching_Type_Event_Group_Battle_Private_Word:
                    roomOptions.customRoomProperties = new ExitGames.Client.Photon.Hashtable { { "Type", (int)matchingType_ }, { "Value", matchingValue_ }, { "Step", 1 } };
                    Debug.Log("CreateRoom : Matching_Type_Group_Battle_Private_Word," + matchingValue_);
                    break;
            }

            PhotonNetwork.CreateRoom(GetServer_UserDataMng.GetUserData().auid.ToString(), roomOptions, TypedLobby.Default);
		}
		else{
			ExitGames.Client.Photon.Hashtable matchingOption = null;
            
            switch (matchingType_)
            {
                case CommonDefine.Colosseum_Define.Matching_Type_Event_Group_Battle_From_Server_Ids:
                    matchingValue_ = matchingRange_[matchingCount_];
                    // The filter needs Type, Value and Step to match, so rooms that readyRoutine
                    // has moved to Step 2 are no longer joined.
                    matchingOption = new ExitGames.Client.Photon.Hashtable() { { "Type", matchinfInfo_.matching_type }, { "Value", matchingValue_ }, { "Step", 1 } };
                    Debug.Log("JoinRandomRoom : Matching_Type_Group_Battle_Random," + matchingValue_);
                    break;
                case CommonDefine.Colosseum_Define.Matching_Type_Event_Group_Battle_Private_Word:
                    matchingOption = new ExitGames.Client.Photon.Hashtable() { { "Type", (int)matchingType_ }, { "Value", matchingValue_ }, { "Step", 1 } };
                    Debug.Log("JoinRandomRoom : Matching_Type_Group_Battle_Private_Word," + matchingValue_);
                    break;
            }

			// A join failure calls OnPhotonRandomJoinFailed, which moves on to the next range
			// value.
			PhotonNetwork.JoinRandomRoom(matchingOption, 3);
		}
		
		bMatching_ = true;
	}
	
	private void OnFailedToConnectToPhoton()
	{
		// Photon's connect-failure callback; matchingRoutine polls this flag while waiting to
		// connect.
		bPhotonConnectFailed_ = true;
	}
	
	private void OnJoinedLobby()
	{
		// Photon's lobby-joined callback; it marks the connection ready for matchingRoutine.
		bPhotonConnected_ = true;
	}
	
	private void OnPhotonRandomJoinFailed()
	{
		// Photon's random-join-failure callback: it moves to the next candidate value and lets
		// matchingRoutine send a new request.
		++matchingCount_;
		bMatching_ = false;
	}
	
	private void OnJoinedRoom()
	{
		Debug.Log("!!! joining thisside party id = " + partyId_);
	}
	
	private void setCustomProperty()
	{
		// The "phase" entry starts at 0, and the other entries are read back by readyRoutine on
		// each partner and to find the master client's auid.
		userProperties_ = new ExitGames.Client.Photon.Hashtable(){ { "phase", 0 },
																   { "name", GetServer_UserDataMng.GetUserData().name },
		                                                           { "auid", auid_ },
		                                                           { "craneId", craneId_ },
		                                                           { "partyId", partyId_} };
		
		PhotonNetwork.player.SetCustomProperties( userProperties_ );
	}
	
	/// <summary>
	/// Closes the room, reads the partners' properties, and sends them with this player's team to
	/// the start API, retrying for one specific error code. On success it applies the stamina or
	/// free-play cost, builds the battle arguments from the response, and switches to the battle
	/// part. Input is disabled throughout and re-enabled on every exit path.
	/// </summary>
	private IEnumerator readyRoutine()
	{
		Input.enable = false;
		
		yield return StartCoroutine( commonWindow_.DisapperCommonWindowPopUp("out") );
		
		int my_auid = GetServer_UserDataMng.GetUserData().auid;
		//==============================================================================
		#region 3人集まったMasterが他PlayerCharacterIDをチェックして設定
		
		//-----> 自分のIDを識別用情報に登録 (クライアント自身のみが使用するデータ)
		if( PhotonNetwork.connected && PhotonNetwork.inRoom ) {
	        // Closing the room and setting Step to 2 stops new joins and tells members still in
	        // matchingRoutine to proceed.
	        PhotonNetwork.room.open = false;
	
	        PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "Type", (int)matchingType_ }, { "Value", matchingValue_ }, { "Step", 2 } });

			// If another member carries this player's auid, the same account is in the room twice,
			// so the search is abandoned and the retry window opens.
			if( System.Array.Exists( PhotonNetwork.otherPlayers, a => a.customProperties.ContainsKey( "auid" ) && (int)a.customProperties[ "auid" ] == my_auid ) ){
				Input.enable = true;
				bPhotonConnected_ = false;
				PhotonNetwork.Disconnect();
				openRetry( 4209 );
				yield break;
			}
		}
		//-----< --------
		#endregion
		//==============================================================================
		
		//-----> 同じ部屋にいる２人の情報が取得する (他クライアントの情報を参照する)
		int partner_user_1_auid = 0;
		int partner_user_1_unit_party_id = 0;
		int partner_user_1_crane_id = 0;
		int partner_user_2_auid = 0;
		int partner_user_2_unit_party_id = 0;
		int partner_user_2_crane_id = 0;
		
		// Collects each other player's property table once, skipping any without an auid; at most
		// the first two are used as partner 1 and 2, and absent partners keep 0 values.
		System.Collections.Generic.List<ExitGames.Client.Photon.Hashtable> partner_user = new System.Collections.Generic.List<ExitGames.Client.Photon.Hashtable>();
		if( PhotonNetwork.connected && PhotonNetwork.inRoom ){
			foreach( var pp in PhotonNetwork.otherPlayers ) {
				if( pp.customProperties.ContainsKey( "auid" ) && !partner_user.Contains( pp.customProperties ) ){
					partner_user.Add( pp.customProperties );
				}
			}
		}
		
		if( 1 <= partner_user.Count ){
			partner_user_1_auid = (int)partner_user[ 0 ][ "auid" ];
			partner_user_1_unit_party_id = (int)partner_user[ 0 ][ "partyId" ];
			partner_user_1_crane_id = (int)partner_user[ 0 ][ "craneId" ];
		}
		
		if( 2 <= partner_user.Count ){
			partner_user_2_auid = (int)partner_user[ 1 ][ "auid" ];
			partner_user_2_unit_party_id = (int)partner_user[ 1 ][ "partyId" ];
			partner_user_2_crane_id = (int)partner_user[ 1 ][ "craneId" ];
		}
		//-----< --------
		
		//-----> 情報の整合性を見て、問題なければ Photon せいにしちゃう
		WWWManager wwwMng = WWWManager.Instance;

		string retry_key = string.Empty;

        _get_data_flg = true;

		// Sends the start request until it succeeds. A first attempt posts all team data, while a
		// resend after the specific error reuses the key the API returned. Any other negative
		// error leaves the routine through openRetry.
		while( true ){

			menuManager_.showLoadingIcon( true );
			
			if( retry_key == string.Empty )
			{
				// apiから受け取った識別キーがない場合
				int host_auid = my_auid;
				if( PhotonNetwork.connected && PhotonNetwork.inRoom ){
					// The room's master client is reported as host; outside a room the player is
					// their own host.
					host_auid = (int)PhotonNetwork.masterClient.customProperties[ "auid" ];
				}

				wwwMng.initRequest();
				wwwMng.addPostParameter("host_user_auid", host_auid.ToString() );
				wwwMng.addPostParameter("use_matching_type", ((int)matchingType_).ToString() );
                if (matchingType_ == CommonDefine.Colosseum_Define.Matching_Type_Event_Group_Battle_From_Server_Ids)
                {
                    wwwMng.addPostParameter("use_matching_range", matchingValue_.ToString());
                }
                else if (matchingType_ == CommonDefine.Colosseum_Define.Matching_Type_Event_Group_Battle_Private_Word)
                {
                    // 万が一プライベートワードが0を保存しないように
                    wwwMng.addPostParameter("use_matching_range", "0");
                }
				wwwMng.addPostParameter("u_unit_party_id", partyId_.ToString() );
				wwwMng.addPostParameter("u_crane_id", craneId_.ToString() );
				wwwMng.addPostParameter("partner_user_1_auid", partner_user_1_auid.ToString() );
				wwwMng.addPostParameter("partner_user_1_unit_party_id", partner_user_1_unit_party_id.ToString() );
				wwwMng.addPostParameter("partner_user_1_crane_id", partner_user_1_crane_id.ToString() );
				wwwMng.addPostParameter("partner_user_2_auid", partner_user_2_auid.ToString() );
				wwwMng.addPostParameter("partner_user_2_unit_party_id", partner_user_2_unit_party_id.ToString() );
				wwwMng.addPostParameter("partner_user_2_crane_id", partner_user_2_crane_id.ToString() );
				wwwMng.sendRequest( URL.GROUPBATTLE_EVENT_START );
			}
			else
			{
				// apiから受け取った識別キーがある場合
				wwwMng.initRequest();
				wwwMng.sendRequest_identify_key(URL.GROUPBATTLE_EVENT_START, true, retry_key);				
			}
			
			while( !wwwMng.isDone() ) yield return 0;
			
			int err_no = wwwMng.getError();
			
			if( err_no == -1000000 )
			{
				// ゲーム実行継続不可能なエラー...Apiへのリトライボタンを表示
				retry_key = WWWManager.api_execute_key;
				menuManager_.showLoadingIcon( false );
				PhotonNetwork.Disconnect();
				Input.enable = true;
				yield return CommErrorWindow.Instance.errorCheck( err_no );
				Input.enable = false;
				continue;
			}
			else if( err_no < 0 ){
				// ゲームの実行継続が可能なエラー
				Input.enable = true;
				menuManager_.showLoadingIcon( false );
				bPhotonConnected_ = false;
				PhotonNetwork.Disconnect();
				openRetry( 4209 );
				yield break;
			}
			else
			{
				break;			// 成功したらループEND
			}
		}
		
		System.Collections.Generic.IDictionary<string, object> json = MiniJSON.Json.Deserialize( wwwMng.getResponseBody() ) as System.Collections.Generic.IDictionary<string, object>;
		
		// Converting through a string accepts the id whether the JSON holds it as a number or as a
		// string.
		int m_group_battle_enemy_id = int.Parse( System.Convert.ToString( json[ "m_group_battle_enemy_id" ] ) );		// イベント対戦敵名ID（セッション情報で使用）
		
		// Stamina is animated only when it was charged; otherwise the panel shows one fewer free
		// play.
		if( _payed_stamina > 0 ){
			yield return StartCoroutine( consumeStaminaRoutine() );
		}
		else {
			deckSelectParts_.setFreePlayCount( _free_play_count - 1 );
		}
		
		LocalSaveData.Instance.savePhotonRoomName( 47 );
		menuManager_.showLoadingIcon( false );
		LocalSaveData.Instance.lastSelectTeamIdx_ = partyId_;
		LocalSaveData.Instance.save();
		
		Hashtable args = new Hashtable();
		Debug.Log("!!! muching thisside party id = " + partyId_);
		args.Add( "is_ranking", true );
		args.Add( "party_id", partyId_ );
		args.Add( "crane_id", craneId_ );
		args.Add( "Scene", Part_Battle.eState.GroupBattle );
		UIBattleAreaInfoController.SetQuestName (string.Empty);
		args.Add( "MatchingType", (int)matchingType_ );

		args.Add( "EnemyId", m_group_battle_enemy_id );

		Param.PartnerUserDataEv[] partner_user_data_ev;
		JsonParamBase.parce_basic<Param.PartnerUserDataEv>( out partner_user_data_ev, wwwMng.getResponseBody(), "partner_user_data_ev" );

		// Copies each partner entry from the response into the PartnerUserData type, with
		// disp_ranking becoming rank_now.
		Param.PartnerUserData[] partner_user_data = new Param.PartnerUserData[partner_user_data_ev.Length];
		for (int i = 0; i < partner_user_data_ev.Length; ++i)
		{
			partner_user_data[i] = new Param.PartnerUserData();
			partner_user_data[i].auid			= partner_user_data_ev[i].auid;
			partner_user_data[i].name			= partner_user_data_ev[i].name;
			partner_user_data[i].partner_num	= partner_user_data_ev[i].partner_num;
			partner_user_data[i].rank_now		= partner_user_data_ev[i].disp_ranking;
			partner_user_data[i].u_crane_data	= partner_user_data_ev[i].u_crane_data;
			partner_user_data[i].u_unit_party_data = partner_user_data_ev[i].u_unit_party_data;
		}

		// The first two partner entries become friend 1 and 2 in the battle arguments, so the
		// response must have at least two entries.
		args.Add( "friend_auid_1", partner_user_data[0].auid );
		args.Add( "friend_Data_1", partner_user_data[0] );
		args.Add( "friend_auid_2", partner_user_data[1].auid );
		args.Add( "friend_Data_2", partner_user_data[1] );
		
		// BGM波形データをダウンロードさせないようにフェードのリセットをする
		Fade_BattleStart fade_battle_start = (Fade_BattleStart)GameObject.Find("FadeMng").GetComponent<FadeMng>().getFade(FadeMng.eType.BattleStart);
		fade_battle_start.ResetFade();
		
		menuManager_.PartRequestTransition(PartManager.ePart.Battle, args, FadeMng.eType.BattleStart, false);
		Input.enable = true;
	}

	/// <summary>
	/// Animates the stored stamina from its current value down by the paid amount over
	/// TIME_COSUME_STAMINA seconds. Example: from 50 paying 10, halfway through t is 0.5 and Lerp
	/// gives 45. Mathf.Lerp clamps t at 1 on the last frame, so the value ends at exactly 40, and
	/// the Clamp keeps each step within [40, 50].
	/// </summary>
	IEnumerator consumeStaminaRoutine()
	{
		Param.UserData userdata = GetServer_UserDataMng.GetUserData();
		int from_stamina = userdata.stamina_now;
		int to_stamina = from_stamina - _payed_stamina;
		
		float changing_time = TIME_COSUME_STAMINA;
		while( changing_time > 0.0f ){
			yield return 0;
			
			changing_time -= Time.deltaTime;
			float t = 1.0f - changing_time / TIME_COSUME_STAMINA;
			userdata.stamina_now = Mathf.Clamp( (int)Mathf.Lerp( from_stamina, to_stamina, t ), to_stamina, from_stamina );
            StaminaManager.Instance.SetCurrentStamina(userdata.stamina_now);
		}
	}

	/// <summary>
	/// Cancels a running search from the waiting window. StopAllCoroutines runs before the
	/// disappear coroutine is started, because that coroutine would otherwise be stopped too.
	/// </summary>
	public void OnButton_CommonWindow_Interruption( MenuParts_CommonWindow.eCommonWindowButtonType buttonType )
	{
        Sound.Instance.playSe(eSe.c_se2, false, 1f);

		if( PhotonNetwork.inRoom ){
			PhotonNetwork.LeaveRoom();
		}
		
		PhotonNetwork.Disconnect();
		StopAllCoroutines();
		
		commonWindow_.showLoadingIcon( false );
		
		deckSelectParts_.setButtonAnimationEnable( true );
		
		StartCoroutine( commonWindow_.DisapperCommonWindowPopUp("out") );
	}
	
	/// <summary>
	/// Unity pause message: disconnects Photon and sets a flag that makes matchingRoutine end with
	/// its pause message.
	/// </summary>
	private void OnApplicationPause( bool pauseStatus )
	{
		if( pauseStatus ){
			if( PhotonNetwork.connected ){
				PhotonNetwork.Disconnect();
			}
			
			bApplicationPause_ = true;
		}
	}
	
	public void OnButton_CommonWindow_Retry( MenuParts_CommonWindow.eCommonWindowButtonType buttonType )
	{
		if( buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes ){
            Sound.Instance.playSe(eSe.c_se1, false, 1f);

			// A lost connection clears the connected flag so the reconnect below happens and
			// matchingRoutine waits for a new lobby join.
			if( !PhotonNetwork.connected && !PhotonNetwork.connecting ){
				bPhotonConnected_ = false;
			}
			
			if( !bPhotonConnected_ ){
				bPhotonConnectFailed_ = false;
				PhotonNetwork.ConnectUsingSettings( "1.0" );
			}
			
			StartCoroutine( matchingRoutine() );
		}
		else{
            Sound.Instance.playSe(eSe.c_se2, false, 1f);

			PhotonNetwork.Disconnect();
			deckSelectParts_.setButtonAnimationEnable( true );
            StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
		}

        // Runs after either choice; it does nothing unless readyRoutine sent a start request since
        // the last refresh.
        StartCoroutine(GetServerDataRetry());
	}

    private IEnumerator GetServerDataRetry()
    {
        if (_get_data_flg == false)
        {
            yield break;
        }

        _get_data_flg = false;

		// Reloads whichever resource this play would have spent: the free play count from ranking
		// info, or user data and stamina from the server.
		if(_free_play_count > 0)
		{
			yield return StartCoroutine ( GetServer_RankingInfoMng.GetServer_RankingInfo(false) );
			_free_play_count = GetServer_RankingInfoMng.GetRankingInfo().today_free_play_count;
			deckSelectParts_.setFreePlayCount( _free_play_count );
		}
		else
		{
		    yield return StartCoroutine( GetServer_UserDataMng.GetServer_UserData( true, false ) );
			Param.UserData user_data = GetServer_UserDataMng.GetUserData();
			MenuParts_MainUITopStatus main_top = mainParts_.GetComponent<MenuParts_MainUITopStatus>();
			main_top.SetUserParameter( user_data );
			StaminaManager.Instance.SetStaminaParameter(user_data.stamina_now, user_data.stamina_max, user_data.next_recovery_sec, SettingData.getInt("stamina_recovery_interval_sec"));
		}
    }

	/// <summary>
	/// Fades to the crane detail panel, waits for the player to close it, and applies updateLock
	/// before restoring the deck panel. As in detailRoutine, requestStartCoroutine restarts the
	/// deck panel's coroutines after reactivation.
	/// </summary>
	protected IEnumerator craneDetail(Param.UserCrane crane)
	{
		yield return StartCoroutine (menuManager_.RequestFadeOut (FadeMng.eType.AllMask));
		
		craneDetailParts_.gameObject.SetActive(true);
		mainParts_.GetSubWindowObject().SetActive( false );
		deckSelectParts_.gameObject.SetActive( false );
		
		yield return StartCoroutine( craneDetailParts_.setDetail(crane, false, false) );
		
		yield return StartCoroutine (menuManager_.RequestFadeIn (FadeMng.eType.AllMask));

		yield return StartCoroutine( craneDetailParts_.wait(false) );
		
		yield return StartCoroutine (menuManager_.RequestFadeOut (FadeMng.eType.AllMask));

		yield return StartCoroutine( craneDetailParts_.updateLock() );

		craneDetailParts_.FinalizeParts();
		deckSelectParts_.gameObject.SetActive( true );
		mainParts_.GetSubWindowObject().SetActive( true );
		craneDetailParts_.gameObject.SetActive(false);
		deckSelectParts_.requestStartCoroutine();
		yield return StartCoroutine (menuManager_.RequestFadeIn (FadeMng.eType.AllMask));
	}
	
    private void OnSelect_CraneHold( Param.UserCrane crane ) {
		StartCoroutine( craneDetail( crane ) );
	}
	
    private void OnButton_FreePlayCount(MenuParts_CommonWindow.eCommonWindowButtonType buttonType) {
		StartCoroutine(OnButton_FreePlayCount_Routine(buttonType));
	}
	
    /// <summary>
    /// Plays the button sound and closes the free-play prompt first; only Yes starts matching, and
    /// it does so after the window has gone.
    /// </summary>
    private IEnumerator OnButton_FreePlayCount_Routine(MenuParts_CommonWindow.eCommonWindowButtonType buttonType) {
		if(buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
		{
            Sound.Instance.playSe(eSe.c_se1, false, 1f);
		}
		else
		{
            Sound.Instance.playSe(eSe.c_se2, false, 1f);
		}
		yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
		
		if(buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
		{
			StartCoroutine( matchingRoutine() );
		}
	}
	
	/// <summary>
	/// Closes any open window before showing the stamina shortage prompt, whose Yes/No go to
	/// OnButton_ShopLimit_YesNo.
	/// </summary>
	private IEnumerator OnButton_ShopLimitDraw()
	{
		int before		= 0;
		int after		= 0;
		
		string dialogMsg = string.Empty ;
		TextMessage textMsg = TextMessage.Instance ;
		
		commonWindow_.transform.localPosition = Vector3.back * 100.0f ;
		if(commonWindow_.gameObject.activeSelf)
		{
			yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out")) ;
		}
		
		dialogMsg = textMsg.getMessage(2700) ;
		
		if(before > 0 && after > 0)
		{
			dialogMsg = textMsg.castCtrlCode(textMsg.castCtrlCode(dialogMsg, 1, before.ToString()), 2, after.ToString());
		}
		
		commonWindow_.SetWindowMainText(dialogMsg, string.Empty);
		commonWindow_.ChangePatten_2Button();
		commonWindow_.SetButtonCB(OnButton_ShopLimit_YesNo);
		commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_yes));
		commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_no));
		StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
	}
	
	// [ShopLimitDraw]はい、いいえ
	private void OnButton_ShopLimit_YesNo(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine(OnButton_ShopLimit_YesNo_Routine(buttonType));
	}
	
	/// <summary>
	/// Yes checks for one core stone and either opens the shortage dialog or runs the stamina
	/// exchange; No just closes the prompt.
	/// </summary>
	private IEnumerator OnButton_ShopLimit_YesNo_Routine(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		if(buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
		{
			Sound.Instance.playSe(eSe.c_se1, false, 1f);
			//-----> アイテムが足りなければ構成石ショップへ遷移
			if(openNotEnoughCoreStone(1))
			{
				yield break;
			}
			else
			{
				StartCoroutine(exchangeRoutine());
			}
			//-----<
		}
		else
		{
			Sound.Instance.playSe(eSe.c_se2, false, 1f);
			yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
		}
	}
	
	/// <summary>
	/// Counts free and paid stones together; returns true when it has shown the shortage dialog in
	/// place of exchanging.
	/// </summary>
	private bool openNotEnoughCoreStone(int need_num)
	{
		Param.UserData user_data = GetServer_UserDataMng.GetUserData();
		int have_num = user_data.free_corestone_now + user_data.pay_corestone_now;
		if( have_num >= need_num )
		{
			return false;
		}
		commonWindow_.SetWindowMainText(TextMessage.Instance.getMessage((int)TextMessage.eID.exchange_0), string.Empty);
		commonWindow_.ChangePatten_2Button();
		commonWindow_.SetButtonCB(OnButton_CommonWindow_NotEnoughCoreStone);
		commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_yes));
		commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_no));
		StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
		return true;
	}
	
	/// <summary>
	/// Yes opens the shop list when the shop feature is enabled; otherwise it shows the
	/// closed-feature notice.
	/// </summary>
	private void OnButton_CommonWindow_NotEnoughCoreStone( MenuParts_CommonWindow.eCommonWindowButtonType buttonType )
	{
		if( buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes )
		{
			// 構築石ショップ機能が開放かどうか取得.
			if( !ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Shop ) )
			{
				StartCoroutine( commonWindow_.DisapperCommonWindowPopUp("out") );
				Sound.Instance.playSe(eSe.c_se1, false, 1f);
				menuManager_.MenuRequestTransition (MenuManager.eMenuType.ShopListSelect, null, FadeMng.eType.AllMask, false);
			}
			else
			{
				Sound.Instance.playSe(eSe.c_se2, false, 1f);
				StartCoroutine( commonWindow_.DisapperCommonWindowPopUp("out") );
				ClosedFuncWindow.Instance.openAndCloseWait() ;
			}
		}
		else
		{
			Sound.Instance.playSe(eSe.c_se2, false, 1f);
			StartCoroutine( commonWindow_.DisapperCommonWindowPopUp("out") );
		}
	}
	
	/// <summary>
	/// Blocks input while the stamina recovery request runs. On success it refreshes the top status
	/// and StaminaManager from the updated user data and shows a success window; on error it shows
	/// the error window.
	/// </summary>
	private IEnumerator exchangeRoutine()
	{
		//-----> Send Data
		string url = URL.SHOP_STAMINA_RECOVERY;
		TextMessage textMsg = TextMessage.Instance;
		
		Input.enable = false;
		menuManager_.EnableLoadingIcon(true);
		yield return StartCoroutine(NetworkUtility.shopExtendCommon(url));
		menuManager_.EnableLoadingIcon(false);
		Input.enable = true;
        if (WWWManager.Instance.getError() >= 0)
        {
        	commonWindow_.ChangePatten_1Button("common_button_02");
        	commonWindow_.SetButtonCB(OnButton_CommonWindowCloceShop);
			commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_ok));
        	commonWindow_.SetWindowMainText(textMsg.getMessage((int)TextMessage.eID.exchange_Success), string.Empty);
			
			// ステータスを更新
			Param.UserData userData = GetServer_UserDataMng.GetUserData();
			menuManager_.getMainUI().GetComponent<MenuParts_MainUITopStatus>().SetUserParameter(userData);
			StaminaManager.Instance.SetStaminaParameter(userData.stamina_now, userData.stamina_max, userData.next_recovery_sec, SettingData.getInt("stamina_recovery_interval_sec"));
			
			StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
		}
		else
		{
			yield return CommErrorWindow.Instance.errorCheck(WWWManager.Instance.getError());
		}
		//-----< --------
	}
	
	private void OnButton_CommonWindowCloceShop(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		StartCoroutine( commonWindow_.DisapperCommonWindowPopUp("out") );
	}
	
	#region common
    /// <summary>
    /// Shows a one-button message whose text id is 1000000 plus the error's magnitude, so error
    /// -123 uses message 1000123. It waits until the window closes and then moves to the
    /// SelectBaseArea menu.
    /// </summary>
    private IEnumerator periodError_ToHome(int err_no) {
        // 期間外アクセスエラー.
        commonWindow_.showLoadingIcon(false);
        Sound.Instance.playSe(eSe.c_se3, false, 1f);
        commonWindow_.transform.localPosition = 20.0f * Vector3.back;
        commonWindow_.ChangePatten_1Button("common_button_02");
        commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(1328));
        commonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1000000 + Mathf.Abs(err_no)), string.Empty);
        StartCoroutine(commonWindow_.AppearCommonWindowPopUp(true));
        while (commonWindow_.isWindowPopUp_) yield return 0;
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.SelectBaseArea, null, FadeMng.eType.AllMask, false);
    }
	#endregion
}
