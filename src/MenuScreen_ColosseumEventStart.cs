/*
 * Runs the colosseum event entry screen, where the player picks a leader crane and a unit party,
 * pays with a free play or with stamina, and is matched against an opponent over Photon.
 * InitializeMenu first fetches matching info from the server, retrying until it succeeds, and
 * reads the free-play count and stamina cost. It then wires the deck select, monster detail, crane
 * detail and common window parts. The challenge button leads to one of three places: a free-play
 * confirmation, a stamina shortage dialog with a core stone exchange, or straight into
 * matchingRoutine. Photon callbacks set shared flags that the matchingRoutine polling loop reads
 * each frame. A full room leads to readyRoutine and a timeout to readyRoutine_Dummy; both send the
 * start request, charge the player and move to the battle part.
 */
using UnityEngine;
using System.Collections;
using CommandData;


/// <summary>
/// The On... methods without an override, such as OnJoinedLobby, OnPhotonRandomJoinFailed and
/// OnApplicationPause, are Photon and Unity messages found by name, so renaming them silently stops
/// them from being called.
/// </summary>
public class MenuScreen_ColosseumEventStart : MenuScreenBase
{
    /// <summary>
    /// Duration in seconds of the stamina counter animation in consumeStaminaRoutine; it is also
    /// the divisor for the progress fraction there, so it must stay above zero.
    /// </summary>
    const float TIME_COSUME_STAMINA = 0.3f;
    MenuParts_MainUI mainParts_;
    MenuParts_CraneAndDeckSelect deckSelectParts_;
    MenuParts_MonsterDetail monsterDetailParts_;
    MenuParts_CommonWindow commonWindow_;
	MenuParts_CraneDetail craneDetailParts_;

    /// <summary>
    /// Set by OnApplicationPause and cleared at the start of each matching pass; the matching loop
    /// turns it into a retry message.
    /// </summary>
    bool bApplicationPause_ = false;
    /// <summary>
    /// Set by OnJoinedLobby and waited on by matchingRoutine; cleared on lost connections so that
    /// OnButton_CommonWindow_Retry knows to reconnect.
    /// </summary>
    bool bPhotonConnected_ = false;
    /// <summary>
    /// Set by OnFailedToConnectToPhoton; it breaks the connect wait loop in matchingRoutine with a
    /// failure message.
    /// </summary>
    bool bPhotonConnectFailed_ = false;
    /// <summary>
    /// True while a join or create request is outstanding. OnPhotonRandomJoinFailed clears it, so
    /// the next frame of the matching loop calls startMatching again with the next range.
    /// </summary>
    bool bMatching_;
    /// <summary>
    /// Index of the next matchingRange_ entry to try; once it reaches the array length,
    /// startMatching creates a room instead of joining one.
    /// </summary>
    int matchingCount_;
    /// <summary>
    /// Range value used by the latest join or create request; it is also sent to the server as
    /// use_matching_range.
    /// </summary>
    int matchingValue_;
    /// <summary>
    /// Integers parsed, in order, from the comma-separated matching_range string; startMatching
    /// walks them in this order.
    /// </summary>
    int[] matchingRange_;
    int auid_ = 0;
    /// <summary>
    /// craneId_ and partyId_ are captured when the challenge button is pressed, published as player
    /// properties and sent in the start request.
    /// </summary>
    int craneId_;
    int partyId_;
    /// <summary>
    /// Our player properties. readyRoutine compares their auid with the opponent's and later
    /// rewrites phase to matched.
    /// </summary>
    ExitGames.Client.Photon.Hashtable userProperties_ = null;
    /// <summary>
    /// Stamina cost read from event group master data; it stays 0 when no group row is found.
    /// </summary>
    int _need_stamina = 0;
    /// <summary>
    /// Stamina actually charged for the current attempt. Zero means a free play is being used; it
    /// is reset on every challenge press.
    /// </summary>
    int _payed_stamina = 0;
    /// <summary>
    /// The initial 5 is overwritten in InitializeMenu with today's count from the ranking info.
    /// </summary>
    int _free_play_count = 5;
    int _m_ev_group_id = 0;
    TextMessage textMsg_ = null;
    /// <summary>
    /// Null until getMatchingInfoRoutine succeeds; that loop treats null as not fetched yet.
    /// </summary>
    Param.MatchingInfo matchinfInfo_ = null;

    public MenuScreen_ColosseumEventStart()
    {
    }

    /** 初期化 */
    public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
    {
        // Base initialization runs to completion before any part of this screen is touched.
        yield return StartCoroutine(base.InitializeMenu(menuManager, args));


        // matchingRoutine later calls ConnectUsingSettings and waits for OnJoinedLobby, so
        // starting from no connection makes that wait depend on a fresh lobby join.
        if (PhotonNetwork.connected 
            || PhotonNetwork.connecting)
        {
            //念のため、ガチな対戦メニューから着たときPhoton通信接続を一旦切断
            PhotonNetwork.Disconnect();
        }

        // マッチング情報取得
        yield return StartCoroutine(getMatchingInfoRoutine());

        // 今日の無料プレイ残数
        _free_play_count = GetServer_RankingInfoMng.GetRankingInfo().today_free_play_count;

        // 開催中イベントグループ
        _m_ev_group_id = GetServer_RankingInfoMng.GetRankingInfo().m_colosseum_ev_group_id;

        // 消費スタミナ
        Param_m_colosseum_ev_group m_ev_group = MasterData.getColosseumEvGroupDataFromId(_m_ev_group_id);
        // When the group is missing, _need_stamina stays 0 and the stamina shortage branch of the
        // challenge button can't be reached with a non-negative stamina value.
        if(m_ev_group != null){
            _need_stamina = m_ev_group.consume_cost_value;
        }


        // Cached because the matching and retry dialogs use it repeatedly.
        textMsg_ = TextMessage.Instance;
        auid_ = GetServer_UserDataMng.GetUserData().auid;
        /*-------------------------------------------------------------------------------------------
                                    MainUI
        -------------------------------------------------------------------------------------------*/
        //MainUICompメニュー受け取りUIを取得
        GameObject MainUI = menuManager.getMainUI();

        //MainUIのMenuPartsを宣言
        mainParts_ = MainUI.GetComponent<MenuParts_MainUI>();
        // The sub window back button goes to OnButtonCB_SubWindowBack, which leaves without any
        // confirmation.
        mainParts_.GetSubWindowObject().SetActive(true);
        mainParts_.GetSubWindowLabel().text = textMsg_.getMessage(4215);
        mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack);/** 戻る 復活 */
        mainParts_.SetScreenInfo(textMsg_.getMessage(40053));

        //ラウンドテーブル
        GameObject MenuBg = menuManager.GetMenuParts<MenuParts_MenuBG>("Prefabs/GUI/Menu/Panel_MenuBg");
        MenuBg.SetActive(true);


        /*-------------------------------------------------------------------------------------------
                                    リーダーと出撃者選択
        -------------------------------------------------------------------------------------------*/

        deckSelectParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneAndDeckSelect>
                            ("Prefabs/GUI/Quest/Panel_deckselect");

        //デッキセレクトの初期化
        yield return StartCoroutine(deckSelectParts_.InitializeParts(args));
        //ユニットパーティクライアントデータ
        Param.UserUnitParty[] userUnitPartyData = GetServer_UserUnitMng.GetUserUnitParty();
        //ユニットクライアントデータ
        Param.UserUnit[][] userUnitData = new Param.UserUnit[userUnitPartyData.Length][];

        // Builds a parallel array: userUnitData[i] holds the units of the party at
        // userUnitPartyData[i], so both arrays share indices.
        for (int i = 0; i < userUnitPartyData.Length; i++)
        {
            userUnitData[i] = GetServer_UserUnitMng.GetPartyNumUnits(userUnitPartyData[i].party_num);
        }

        //dialog_quest_deck_select.XMLのデッキ選択物を設定
        yield return StartCoroutine(deckSelectParts_.SetUserCranePreset(this, GetServer_UserCraneMng.GetUserCranePreset()));

        //前回選択したリーダークレーンにスクロールを移動
        StartCoroutine(deckSelectParts_.SetMoveScrollCrane(LocalSaveData.Instance.lastSelectCranePresetIdx_, 0.9f));

        // Awaited, unlike the scroll requests around it, which run as separate coroutines.
        yield return StartCoroutine(deckSelectParts_.SettingDeckSelect(userUnitPartyData, userUnitData));

		// Passes the item currency id, a text id and today's free-play count so that the deck
		// select part can show the remaining free plays.
		deckSelectParts_.colosseumSetting((int)Param_m_colosseum_ev_group.Currency_Ids.ITEM, 4202, _free_play_count, false);

        //前回選択したチームにスクロールを移動
        StartCoroutine(deckSelectParts_.SetMoveScrollTeam(LocalSaveData.Instance.lastSelectTeamIdx_, 0.9f));

        //チャレンジボタンのコールバック
        deckSelectParts_.SetButtonCB_ChallengeButton(OnButtonCB_ChallengeButton);

        // Tapping a unit opens the monster detail through OnButton_SelectUnit and detailRoutine.
        deckSelectParts_.SetButtonCB_ChoiceUnit(OnButton_SelectUnit);



        /*-------------------------------------------------------------------------------------------
                                     MonsterDetail
        -------------------------------------------------------------------------------------------*/
        monsterDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_MonsterDetail>("Prefabs/GUI/Menu/Panel_monster_detail");
        // Hidden until detailRoutine shows it.
        monsterDetailParts_.gameObject.SetActive(false);

		/*-------------------------------------------------------------------------------------------
			CraneDetail
		-------------------------------------------------------------------------------------------*/
		craneDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneDetail>("Prefabs/GUI/Menu/Panel_Crane_Detail");
		// A held crane opens craneDetail through OnSelect_CraneHold, which depends on this part
		// having been initialized first.
		yield return StartCoroutine(craneDetailParts_.InitializeParts(args));
		deckSelectParts_.SetButtonCB_CraneHolding(OnSelect_CraneHold);


        /*-------------------------------------------------------------------------------------------
                                    コモンウィンドウ
        -------------------------------------------------------------------------------------------*/
        commonWindow_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindow>("Prefabs/GUI/Battle/Panel_common_window");
        // Not awaited, so common window setup runs alongside execute.
        StartCoroutine(commonWindow_.InitializeParts(args));

        // Started only after every part is wired, because the tutorial it may launch overlays this
        // screen.
        StartCoroutine(execute());
    }

    protected override IEnumerator execute()
    {
        yield return StartCoroutine(base.execute());
		// The tutorial runs only when the server's user data says it hasn't been played.
		if (!GetServer_UserDataMng.CheckTutorialPlayed((int)(MasterData.Tutorial_Ids.COLOSSEUM)))
		{
			Param_m_tutorial mTutorial = MasterData.getTutorialData((int)MasterData.Tutorial_Ids.COLOSSEUM);
			if (mTutorial != null)
			{
				// When the tutorial closes, OnTutorialEndCB records it in the local save.
				Tutorial.Instance.execute(mTutorial.tutorial_id, null);

                // チュートリアル終了時コールバック
                Tutorial.Instance.SetTutorialOnDisable(OnTutorialEndCB);
			}
		}
    }

    /// <summary>
    /// Maps the tutorial_id it receives back to the master row id before saving it; an unknown id
    /// is ignored.
    /// </summary>
    private void OnTutorialEndCB(int tutorialId)
    {
        // チュートリアルがプレイされたものとして保存
        Param_m_tutorial mTutorial = MasterData.getTutorialDataFromTutorialId(tutorialId);
        if (mTutorial != null)
        {
            LocalSaveData.Instance.UpdateTutorialPlayed(mTutorial.id);
        }
    }

    // マッチング情報取得
    IEnumerator getMatchingInfoRoutine()
    {
        // Repeats with no cap. Each failure shows the common error window through errorCheck, then
        // the request is sent again.
        while (matchinfInfo_ == null)
        {
            menuManager_.EnableLoadingIcon(true);
            yield return StartCoroutine(GetServer_MatchingInfoMng.GetServer_MatchingInfo(CommonDefine.Colosseum_Define.Matching_Type_Event_From_Server_Ids));
            menuManager_.EnableLoadingIcon(false);
            if (WWWManager.Instance.getError() < 0)
            {
                yield return CommErrorWindow.Instance.errorCheck(WWWManager.Instance.getError());
            }
            else
            {
                matchinfInfo_ = GetServer_MatchingInfoMng.GetMatchingInfo();
            }
        }

        // For example, "3,1,5" gives {3,1,5}, and "3,,5" gives {3,5} because empty entries are
        // dropped.
        string[] rangeStr = matchinfInfo_.matching_range.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
        matchingRange_ = System.Array.ConvertAll(rangeStr, str => int.Parse(str));
    }



    /** メニュー終了 */
    public override void FinalizeMenu(bool isFading)
    {
        // The common window's position is reset to z 0 because the matching and error dialogs move
        // it to -20 or -100.
        mainParts_.GetSubWindowObject().SetActive(false);
        deckSelectParts_.FinalizeParts();
		craneDetailParts_.FinalizeParts();
        if (commonWindow_ != null)
        {
            commonWindow_.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            commonWindow_.FinalizeParts();
        }
    }

    /** メインウィンドウのキャンセル押下。確認しないで終わる */
    public void OnButtonCB_SubWindowBack()
    {
        // The flag tells ColosseumSelect to show its ranking view on arrival.
        Hashtable args = new Hashtable();
        args.Add("init_draw_ranking_menu", true);
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.ColosseumSelect, args,
			FadeMng.eType.AllMask, false);
    }

	/** ユニットの拡大表示 */	
	public void OnButton_SelectUnit(Param.UserUnit unit)
    {
        StartCoroutine(detailRoutine(unit));
    }

	/** ユニットの拡大表示 */
	private IEnumerator detailRoutine(Param.UserUnit unit)
	{
		// The visibility swap happens behind a fade. The deck select part is deactivated during
		// the detail view, and Unity stops a GameObject's coroutines when it is deactivated, so
		// requestStartCoroutine is called after it is shown again.
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		monsterDetailParts_.gameObject.SetActive(true);
		mainParts_.GetSubWindowObject().SetActive(false);
		deckSelectParts_.gameObject.SetActive(false);
		yield return StartCoroutine(monsterDetailParts_.MonsterDetailRoutine(unit, true));
		deckSelectParts_.gameObject.SetActive(true);
		mainParts_.GetSubWindowObject().SetActive(true);
		monsterDetailParts_.gameObject.SetActive(false);
		deckSelectParts_.requestStartCoroutine();

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

    public void OnButtonCB_ChallengeButton(int crane_id, int unit_party_num)
    {
        // Stored for setCustomProperty and for the server start request.
        craneId_ = crane_id;
        partyId_ = unit_party_num;

        // Button animation stays off while a dialog is open; the cancel and No paths turn it back
        // on.
        deckSelectParts_.setButtonAnimationEnable(false);

        // Cleared so that a charge from an earlier attempt isn't applied again.
        _payed_stamina = 0;
        int nowStamina = StaminaManager.Instance.GetCurrentStamina();

        // Free plays take priority over stamina. Example: with no free plays, stamina 10 and a
        // cost of 20, the shop dialog opens; with stamina 25, the cost of 20 is booked and
        // matching starts at once.
        if(_free_play_count > 0){
            commonWindow_.transform.localPosition = new Vector3(0.0f, 0.0f, -20.0f);
            commonWindow_.ChangePatten_2Button();
            commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage(4235));
            commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage(4236));

            string windowMsg = TextMessage.Instance.getMessage(4234);
            // Control code 1 gets the current count and code 2 the count after this play, for
            // example 3 and 2.
            windowMsg = TextMessage.Instance.castCtrlCode(windowMsg, 1, _free_play_count.ToString());
            windowMsg = TextMessage.Instance.castCtrlCode(windowMsg, 2, (_free_play_count-1).ToString());
            commonWindow_.SetWindowMainText(windowMsg, "");

            // Yes starts matching with _payed_stamina still 0, so the ready routines use up a free
            // play instead of stamina.
            commonWindow_.SetButtonCB(OnButton_FreePlayCount);
            StartCoroutine(commonWindow_.AppearCommonWindowPopUp());

        }else if(nowStamina < _need_stamina){
            StartCoroutine(OnButton_ShopLimitDraw());

        }else{
            // Only booked here; stamina is deducted by consumeStaminaRoutine after the server
            // accepts the start request.
            _payed_stamina = _need_stamina;

            StartCoroutine(matchingRoutine());
        }

    }

    /** マッチング処理*/
    IEnumerator matchingRoutine()
    {
        
        //Photonに接続開始。接続したらOnJoinedLobby()が呼ばれる
        bPhotonConnected_ = PhotonNetwork.connected;
        bPhotonConnectFailed_ = false;
        // "1.0" is the Photon game version; clients with different versions are kept apart.
        PhotonNetwork.ConnectUsingSettings("1.0");
        commonWindow_.SetWindowMainText(textMsg_.getMessage(4204), textMsg_.getMessage(4203));
        commonWindow_.ChangePatten_1Button("common_button_01");
        // The single button cancels matching through OnButton_CommonWindow_Interruption.
        commonWindow_.SetButtonCB(OnButton_CommonWindow_Interruption);
        commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, 
                                    textMsg_.getMessage(4205));

        //コモンウィンドウ出現
        commonWindow_.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);
        yield return StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
        //ロード中スピン開始
        commonWindow_.showLoadingIcon(true);
        //通信が終わって、ウィンドウの表示も終わる
        int msgNum=-1;
        // Skipped when a connection already existed at the start. Otherwise it waits frame by
        // frame, with no time limit, for OnJoinedLobby or a connect failure.
        while (!bPhotonConnected_ )
        {
            // The failure message ends the attempt: msgNum is no longer negative, so the matching
            // loop below never runs and openRetry shows it.
            if (bPhotonConnectFailed_)
            {
                //接続エラー画面
                msgNum =4206;
                break;
            }

            yield return null;
        }

        //ルームのカスタムプロパティの設定(マッチングの絞込みに使用)
        setCustomProperty();

        //マッチングに使うフラグ等の初期化
        bMatching_ = false;
        // Restarts the range walk at the first entry on every pass, including retries.
        matchingCount_ = 0;
        bApplicationPause_ = false;

        //マッチング開始

        float startTime = Time.time;

        // Each frame, either a new join or create request is sent or a full room is checked for.
        // The time limit counts from startTime for the whole pass.
        while (msgNum < 0)
        {
            yield return null;
            if (!bMatching_)
            {
                startMatching();
            }
            else
            {
                //対戦相手が見つかったか
                if (PhotonNetwork.inRoom && PhotonNetwork.room.playerCount == 2)
                {
                    Debug.Log("Matching!!!");
                    StartCoroutine(readyRoutine());
                    yield break;
                }
            }

            // Example: with a wait of 10 and a start at time 100, the first frame after 110 goes
            // to the dummy start, even while a request is pending. This check comes before the
            // disconnect and pause checks in the same frame.
            float match_wait = SettingData.MATCHING_WAIT;

            if (Time.time - startTime > match_wait)
            {
                StartCoroutine(readyRoutine_Dummy());
                yield break;
            }

            //通信が切れてるか
            if (!PhotonNetwork.connected)
            {
                // Ends the loop on its next check. A pause seen in the same frame overwrites this
                // value because it is checked later.
                msgNum = 4209;
            }

            //アプリケーションが一時停止されたか
            if (bApplicationPause_)
            {
                msgNum = 4210;
            }
        }
        //リトライ画面表示
        if (msgNum > 0)
        {
            // Every message value set above is positive, so any exit from the loop without a yield
            // break leads here.
            openRetry(msgNum);
        }
    }

    private void openRetry(int msgNum)
    {
        // ここでマッチング状態から退室しときたい
        if(PhotonNetwork.inRoom){
            // Leaves the matching room so that a retry doesn't start while still inside the old
            // one.
            PhotonNetwork.LeaveRoom();
        }

        commonWindow_.showLoadingIcon(false);

        commonWindow_.SetWindowMainText(textMsg_.getMessage(msgNum), "");
        commonWindow_.ChangePatten_2Button();
        commonWindow_.SetButtonCB(OnButton_CommonWindow_Retry);
        commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg_.getMessage(4207));
        commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg_.getMessage(4208));

        //コモンウィンドウ出現
        commonWindow_.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);
        StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
    }


    /** 見つかったルームに乱入するか、無ければ自分がルームを作成*/
    void startMatching()
    {
        // Example with ranges {3,1,5}: attempts join Value 3, then 1, then 5 as each fails; on the
        // fourth call matchingCount_ is 3, so a room is created with Value 3, the first entry.
        int rangeListSize = matchingRange_.Length;

        if (matchingCount_ >= rangeListSize)
        {
            //全ての範囲を試して見つからなかった場合、自分がルームを作る
            RoomOptions roomOp = new RoomOptions();
            roomOp.maxPlayers = 2;
            // Type and Value are exposed to the lobby so that other players' JoinRandomRoom
            // filters can match this room.
            roomOp.customRoomPropertiesForLobby = new string[] { "Type", "Value" };
            matchingValue_ = matchingRange_[0];
            roomOp.customRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "Type", matchinfInfo_.matching_type }, { "Value", matchingValue_ } };
            
            // create room
            Debug.Log("CreateRoom : Matching_Type_Event_From_Server_Ids," + matchingValue_);
            // The room is named after our auid.
            PhotonNetwork.CreateRoom(GetServer_UserDataMng.GetUserData().auid.ToString(), roomOp, TypedLobby.Default);
        }
        else
        {
            ExitGames.Client.Photon.Hashtable expectedRoomOp = null;
            matchingValue_ = matchingRange_[matchingCount_];
            expectedRoomOp = new ExitGames.Client.Photon.Hashtable() { { "Type", matchinfInfo_.matching_type }, { "Value", matchingValue_ } };
            Debug.Log("JoinRandomRoom : Matching_Type_Event_From_Server_Ids," + matchingValue_);
            // Accepts only rooms whose Type and Value equal these and whose player limit is 2; a
            // miss arrives as OnPhotonRandomJoinFailed.
            PhotonNetwork.JoinRandomRoom(expectedRoomOp, 2);
        }
        // Set after either request. After a create, only the timeout or a second player ends the
        // wait, because nothing clears this flag then.
        bMatching_ = true;
    }


    /** Photonサーバーに接続できなかった */
    void OnFailedToConnectToPhoton()
    {
        bPhotonConnectFailed_ = true;
    }

    /** Photon接続完了と、ロビー入場 */
    void OnJoinedLobby()
    {
        bPhotonConnected_ = true;
    }

    /** ルームが見つからなかった。*/
    void OnPhotonRandomJoinFailed()
    {
        //リトライ
        matchingCount_++;
        // The next loop frame tries the next range, or creates a room once all have been tried.
        bMatching_ = false;
    }

    /// <summary>
    /// Only logs; the matching loop detects the room through PhotonNetwork.inRoom.
    /// </summary>
    void OnJoinedRoom()
    {
        Debug.Log("!!! joining thisside party id = " + partyId_);
    }

    /** もし、ルームにいてカスタムプロパティを書き換えたいときは上の命令に加えてPhotonNetwork.room.SetCustomProperties(userProperties_)が必要 */
    void setCustomProperty()
    {
        // Opponents read these same keys in readyRoutine, so the key names must match on both
        // sides.
        userProperties_ = new ExitGames.Client.Photon.Hashtable() {
           { "phase", (int)CommonDefine.MatchingPhase.startMatching },
           { "auid", auid_ },
           { "craneId", craneId_ },
           { "partyId", partyId_ },
        };
        PhotonNetwork.player.SetCustomProperties(userProperties_);
    }


    /** 見つかった。 相手の情報を受け取る。ゲーム開始へ */
    IEnumerator readyRoutine()
    {
        // Input stays off during the handshake; every exit path below turns it back on.
        Input.enable = false;

        yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));

        //ルームが存在しているか
        if(!PhotonNetwork.connected)
        {
            Input.enable = true;
            bPhotonConnected_ = false;

            openRetry(4209);
            yield break;
        }

        //ルームが開いていたらしめる
        PhotonNetwork.room.open = false;

        // Properties may not have arrived yet when the room fills. The loop polls every frame for
        // another player carrying an auid and gives up if the room drops below two players.
        ExitGames.Client.Photon.Hashtable enemyProperties=null;
        //相手のカスタムプロパティを取得
        while (enemyProperties == null)
        {
            //ルーム人数が2人を保っているか
            if (PhotonNetwork.room.playerCount < 2)
            {
                Input.enable = true;

                openRetry(4209);
                yield break;
            }

            foreach (PhotonPlayer pp in PhotonNetwork.otherPlayers)
            {
                if (pp.customProperties.ContainsKey("auid"))
                {
                    enemyProperties = pp.customProperties;
                    Debug.Log("!!! muching opposite party id = " + (int)enemyProperties["partyId"]);
                    break;
                }
            }
            yield return null;
        }
        //マッチング成功 ------------------------------
        //バグ？自分のauidでマッチングしたらゲームが始まってしまう ダメゼッタイ。ルームから抜ける
        if ((int)(userProperties_["auid"]) == (int)(enemyProperties["auid"]))
        {
            // Both sides carry the same auid, so this attempt is abandoned with a full disconnect
            // and the retry dialog.
            Input.enable = true;
            bPhotonConnected_ = false;
            PhotonNetwork.Disconnect();
            openRetry(4209);
            yield break;
        }

        //通信が切れているか
        if (!PhotonNetwork.connected)
        {
            Input.enable = true;
            bPhotonConnected_ = false;
            openRetry(4209);

            yield break;
        }

        //ゲーム開始のリクエストをサーバーに
        menuManager_.showLoadingIcon(true);
        // Sends both sides' party and crane ids, plus the opponent's auid taken from their Photon
        // properties and the range value that produced the match.
        WWWManager wwwMng = WWWManager.Instance;
        wwwMng.initRequest();
        wwwMng.addPostParameter("u_unit_party_id", partyId_.ToString());
        wwwMng.addPostParameter("u_crane_id", craneId_.ToString());
        wwwMng.addPostParameter("enemy_u_user_auid", ((int)enemyProperties["auid"]).ToString());
        wwwMng.addPostParameter("enemy_u_unit_party_id", ((int)enemyProperties["partyId"]).ToString());
        wwwMng.addPostParameter("enemy_u_crane_id", ((int)enemyProperties["craneId"]).ToString());
        wwwMng.addPostParameter("use_matching_type", 6.ToString());
        wwwMng.addPostParameter("use_matching_range", matchingValue_.ToString());
        wwwMng.sendRequest(URL.COLOSSEUM_EVENT_START);
        while (!wwwMng.isDone())
        {
            yield return null;
        }
        menuManager_.showLoadingIcon(false);
        int err_no = wwwMng.getError();//エラーコード取得
        // Negative codes are failures. Code -510002 disconnects and returns home through
        // periodError_ToHome; every other failure shows the retry dialog.
        if (err_no < 0)
        {
            Input.enable = true;
            // 不整合
            //=================================================================
            //閉塞報告、メンテナンス時間告知 時の対処
            //=================================================================
            if (err_no == -510002)
            {
				PhotonNetwork.Disconnect();
                yield return StartCoroutine(periodError_ToHome(err_no));
                yield break;
            }
            openRetry(4209);
            yield break;
        }


        //リクエスト結果を処理
        Param.EnemyUserDataEv[] enemyUserData;
        // Only the first entry of the parsed enemy_user_data_ev array is used below.
        JsonParamBase.parce_basic<Param.EnemyUserDataEv>(out enemyUserData, wwwMng.getResponseBody(), "enemy_user_data_ev");
        if (enemyUserData == null || enemyUserData.Length == 0)
        {
            Input.enable = true;
            openRetry(4209);
            yield break;
        }

        //通信が切れているか ゲーム開始開始リクエストは切れても通す
        if (!PhotonNetwork.connected)
        {
            // The server has accepted the start at this point, but nothing has been charged yet,
            // because the charge comes after this check.
            Input.enable = true;
            bPhotonConnected_ = false;
            openRetry(4209);

            yield break;
        }

        //ゲームを開始する前にLocalsaveにビジュアルノベル終了後に
        //アリーナに戻るよう保存
        LocalSaveData.Instance.savePhotonRoomName(52);

        //プレイ料金取得
        if (_payed_stamina > 0)
        {
            // Waits for the stamina animation; a free play instead lowers the count shown by the
            // deck select part by one.
            yield return StartCoroutine(consumeStaminaRoutine());
        }
        else
        {
            deckSelectParts_.setFreePlayCount(_free_play_count - 1);
        }

        // バトルに必要な相手側パーティ情報だけ処理して渡す
        Param.EnemyUserData enemyUserData_s = new Param.EnemyUserData();
        // Copies only name, crane data and party data into the battle's EnemyUserData.
        enemyUserData_s.name = enemyUserData[0].name;
        enemyUserData_s.u_crane_data = enemyUserData[0].u_crane_data;
        enemyUserData_s.u_unit_party_data = enemyUserData[0].u_unit_party_data;
        
		//通信をすべて終了したのでルームのカスタムプロパティ設定
		userProperties_["phase"] = (int)CommonDefine.MatchingPhase.matched;
		// Publishes phase as matched through the same property table set up in setCustomProperty.
		PhotonNetwork.player.SetCustomProperties(userProperties_);

        //前回選んだチームをセーブ
        LocalSaveData.Instance.lastSelectTeamIdx_ = partyId_;
        // The chosen party index is saved as the last team, which InitializeMenu uses for the team
        // scroll on the next visit.
        LocalSaveData.Instance.save();

        //バトルへ行くためのパラメータ
        Hashtable args = new Hashtable();
        Debug.Log("!!! muching thisside party id = " + partyId_);
        args.Add("party_id", partyId_);
        args.Add("crane_id", craneId_);
        args.Add("Scene", Part_Battle.eState.Colosseum);
        args.Add("EnemyUserData", enemyUserData_s);
        UIBattleAreaInfoController.SetQuestName("");
        // Here the opponent's auid comes from Photon properties; the dummy path takes it from the
        // server response.
        args.Add("friend_auid", (int)enemyProperties["auid"]);
        args.Add("PvpEnemyRank", enemyUserData[0].disp_ranking);
        args.Add("PvpEnemy_m_colosseum_ev_group_id", enemyUserData[0].m_colosseum_ev_group_id);

        //エラーが出ないためにゲームに行ったときフェードを初期化
        ((Fade_BattleStart)GameObject.Find("FadeMng").GetComponent<FadeMng>().getFade(FadeMng.eType.BattleStart)).ResetFade();

        //フェードし、状態変化
        menuManager_.PartRequestTransition(PartManager.ePart.Battle, args, FadeMng.eType.BattleStart, false);

        // Re-enabled after the battle transition has been requested.
        Input.enable = true;
    }
    
    /** ダミーゲームスタート処理 */
    IEnumerator readyRoutine_Dummy()
    {
        //操作しないでほしい
        Input.enable = false;

        // The dummy start differs from readyRoutine: it disconnects from Photon, sends zeros for
        // the opponent's ids, lets the server response supply the opponent, and flags the battle
        // with is_dummy.
        yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));

        // ダミーの場合ここでマッチング状態から退室
        PhotonNetwork.Disconnect();

        //ゲーム開始のリクエストをサーバーに
        menuManager_.showLoadingIcon(true);
        WWWManager wwwMng = WWWManager.Instance;
        wwwMng.initRequest();
        wwwMng.addPostParameter("u_unit_party_id", partyId_.ToString());
        wwwMng.addPostParameter("u_crane_id", craneId_.ToString());
        // Zeros in place of an opponent's auid, party and crane.
        wwwMng.addPostParameter("enemy_u_user_auid", 0.ToString());
        wwwMng.addPostParameter("enemy_u_unit_party_id", 0.ToString());
        wwwMng.addPostParameter("enemy_u_crane_id", 0.ToString());
        wwwMng.addPostParameter("use_matching_type", 6.ToString());
        wwwMng.addPostParameter("use_matching_range", matchingValue_.ToString());
        wwwMng.sendRequest(URL.COLOSSEUM_EVENT_START);
        while (!wwwMng.isDone())
        {
            yield return null;
        }
        menuManager_.showLoadingIcon(false);

		int err_no = wwwMng.getError();//エラーコード取得
        if(err_no < 0)
        {
            Input.enable = true;
            // 不整合
            //=================================================================
            //閉塞報告、メンテナンス時間告知 時の対処
            //=================================================================
            if (err_no == -510002)
            {
				PhotonNetwork.Disconnect();
                yield return StartCoroutine(periodError_ToHome(err_no));
                yield break;
            }
            openRetry(4209);
            yield break;
        }

        //マッチング完了
        commonWindow_.showLoadingIcon(false);

        //リクエスト結果を処理
        Param.EnemyUserDataEv[] enemyUserData;
        JsonParamBase.parce_basic<Param.EnemyUserDataEv>(out enemyUserData, wwwMng.getResponseBody(), "enemy_user_data_ev");

        if (enemyUserData == null || enemyUserData.Length == 0)
        {
            Input.enable = true;
            openRetry(4209);
            yield break;
        }

        //プレイ料金取得
        if (_payed_stamina > 0)
        {
            yield return StartCoroutine(consumeStaminaRoutine());
        }
        else
        {
            deckSelectParts_.setFreePlayCount(_free_play_count - 1);
        }

        // バトルに必要な相手側パーティ情報だけ処理して渡す
        Param.EnemyUserData enemyUserData_s = new Param.EnemyUserData();
        enemyUserData_s.name = enemyUserData[0].name;
        enemyUserData_s.u_crane_data = enemyUserData[0].u_crane_data;
        enemyUserData_s.u_unit_party_data = enemyUserData[0].u_unit_party_data;
        //通信をすべて終了したのでルームのカスタムプロパティ設定
        userProperties_["phase"] = (int)CommonDefine.MatchingPhase.matched;
        PhotonNetwork.player.SetCustomProperties(userProperties_);

        //前回選んだチームをセーブ
        LocalSaveData.Instance.lastSelectTeamIdx_ = partyId_;
        LocalSaveData.Instance.save();

        //バトルへ行くためのパラメータ
        Hashtable args = new Hashtable();
        Debug.Log("!!! muching thisside party id = " + partyId_);
        args.Add("party_id", partyId_);
        args.Add("crane_id", craneId_);
        args.Add("Scene", Part_Battle.eState.Colosseum);
        args.Add("EnemyUserData", enemyUserData_s);
        UIBattleAreaInfoController.SetQuestName("");
        // Opponent auid taken from the server response instead of Photon properties.
        args.Add("friend_auid", enemyUserData[0].auid);
        args.Add("PvpEnemyRank", enemyUserData[0].disp_ranking);
        args.Add("PvpEnemy_m_colosseum_ev_group_id", enemyUserData[0].m_colosseum_ev_group_id);
        args.Add("is_dummy", "1");

        //エラーが出ないためにゲームに行ったときフェードを初期化
        ((Fade_BattleStart)GameObject.Find("FadeMng").GetComponent<FadeMng>().getFade(FadeMng.eType.BattleStart)).ResetFade();

        //フェードし、状態変化
        menuManager_.PartRequestTransition(PartManager.ePart.Battle, args, FadeMng.eType.BattleStart, false);

        Input.enable = true;
    }

    /** スタミナを減らしてHUDの表示を更新*/
    IEnumerator consumeStaminaRoutine()
    {
        // Example: stamina 30 with a charge of 20 counts down to 10 over 0.3 seconds, reaching 20
        // at about 0.15 seconds.
        Param.UserData userdata = GetServer_UserDataMng.GetUserData();
        int from_stamina = userdata.stamina_now;
        int to_stamina = from_stamina - _payed_stamina;

        float changing_time = TIME_COSUME_STAMINA;
        // Each frame writes the interpolated value into the user data and the StaminaManager, so
        // both show the animated number.
        while (changing_time > 0f)
        {
            yield return 0;
            changing_time -= Time.deltaTime;

            // Once changing_time drops below zero, t exceeds 1; Mathf.Lerp clamps t to 1, so the
            // final frame lands exactly on to_stamina.
            float t = 1f - (changing_time / TIME_COSUME_STAMINA);
            // The int cast truncates toward zero, and the clamp keeps the value within
            // [to_stamina, from_stamina].
            userdata.stamina_now = Mathf.Clamp((int)Mathf.Lerp(from_stamina, to_stamina, t), to_stamina, from_stamina);
            StaminaManager.Instance.SetCurrentStamina(userdata.stamina_now);
        }
    }

    /** キャンセルボタン */
    public void OnButton_CommonWindow_Interruption(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        // Cancel leaves the room, disconnects, stops every coroutine on this behaviour including
        // matchingRoutine, then restores the buttons.
        Sound.Instance.playSe(eSe.c_se2, false, 1.0f);

        // ここでマッチング状態から退室
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
        //通信を切断
        PhotonNetwork.Disconnect();
        // The window hide is started after this call, so StopAllCoroutines doesn't cancel it.
        base.StopAllCoroutines();
        commonWindow_.showLoadingIcon(false);

        deckSelectParts_.setButtonAnimationEnable(true);
        StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
    }

    /** アプリケーションを一時的に終了 */
    void OnApplicationPause(bool pauseStatus)
    {
        // Only the pause itself is handled, not the resume; the flag makes an active matching loop
        // show the pause message.
        if (pauseStatus)
        {
            
            //通信を切断
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.Disconnect();
            }
            bApplicationPause_ = true;
        }
    }

    /** やりなおしボタン */
    public void OnButton_CommonWindow_Retry(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        // Yes resumes matching, and No disconnects and returns to the deck select.
        if (buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
        {
            Sound.Instance.playSe(eSe.c_se1, false, 1.0f);

            // Forces the flag to false only when Photon is neither connected nor connecting, so a
            // live connection isn't restarted.
            if (!PhotonNetwork.connected && !PhotonNetwork.connecting)
            {
                bPhotonConnected_ = false;
            }

            //通信が切れたなら再開
            //通信が切れていなかったら再接続しない
            if (!bPhotonConnected_)
            {
                bPhotonConnectFailed_ = false;
                PhotonNetwork.ConnectUsingSettings("1.0");
            }

            // Starts a fresh matching pass, which resets the range index and the time limit.
            StartCoroutine(matchingRoutine());
        }
        else
        {
            Sound.Instance.playSe(eSe.c_se2, false, 1.0f);
            PhotonNetwork.Disconnect();
            //ゲーム画面に戻る
            deckSelectParts_.setButtonAnimationEnable(true);
            StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
        }
    }

    /** クレーンの詳細へ */
    protected IEnumerator craneDetail(Param.UserCrane crane)
    {
        // The crane detail is shown behind fades, then this routine waits until the detail's wait
        // routine ends.
        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        craneDetailParts_.gameObject.SetActive(true);
        mainParts_.GetSubWindowObject().SetActive(false);
        deckSelectParts_.gameObject.SetActive(false);

        yield return StartCoroutine(craneDetailParts_.setDetail(crane, false, false));

        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));

        yield return StartCoroutine(craneDetailParts_.wait(false));

        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        // Lock changes are saved and the part finalized while the screen is faded out, before the
        // deck select reappears.
        yield return StartCoroutine(craneDetailParts_.updateLock());
        craneDetailParts_.FinalizeParts();

        deckSelectParts_.gameObject.SetActive(true);
        mainParts_.GetSubWindowObject().SetActive(true);
        craneDetailParts_.gameObject.SetActive(false);
        // Restarts the deck select part's coroutines after reactivating it, as in detailRoutine.
        deckSelectParts_.requestStartCoroutine();

        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
    }

    /** クレーンの詳細へ */
    private void OnSelect_CraneHold(Param.UserCrane crane)
    {
        StartCoroutine(craneDetail(crane));
    }



    //フリープレイを使うかどうか
    void OnButton_FreePlayCount(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        StartCoroutine(OnButton_FreePlayCount_Routine(buttonType));
    }

    IEnumerator OnButton_FreePlayCount_Routine(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        // The confirmation is closed before matching starts, because matchingRoutine reuses the
        // same common window.
        if (buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
        {
            Sound.Instance.playSe(eSe.c_se1, false, 1.0f);
        }
        else
        {
            Sound.Instance.playSe(eSe.c_se2, false, 1.0f);
        }

        yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));

        // Only Yes goes on to matching.
        if (buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
        {
            StartCoroutine(matchingRoutine());
        }
    }

    // スタミナにコアストを変換して購入するかどうかの選択画面から発生する標示
    IEnumerator OnButton_ShopLimitDraw()
    {
        int before = 0;
        int after = 0;
        string dialogMsg = string.Empty;
        TextMessage textMsg = TextMessage.Instance;

        commonWindow_.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);
        // An open dialog is hidden first, and the hide is awaited, so the new text isn't swapped
        // into a window that is still showing.
        if (commonWindow_.gameObject.activeSelf)
        {
            yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
        }

        dialogMsg = textMsg.getMessage((int)TextMessage.eID.shop_limit_01);
        if (before > 0 && after > 0)
        {
            dialogMsg = textMsg.castCtrlCode(textMsg.castCtrlCode(dialogMsg, (int)TextMessage.CastCtrlCodeDefine.MY_NUM, before.ToString()), (int)TextMessage.CastCtrlCodeDefine.OTHER_NUM_1, after.ToString());
        }

        commonWindow_.SetWindowMainText(dialogMsg, "");
        commonWindow_.ChangePatten_2Button();
        commonWindow_.SetButtonCB(OnButton_ShopLimit_YesNo);
        commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage((int)(TextMessage.eID.eID_menu_common_yes)));
        commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg.getMessage((int)(TextMessage.eID.eID_menu_common_no)));

        // Yes and No are handled by OnButton_ShopLimit_YesNo.
        StartCoroutine(commonWindow_.AppearCommonWindowPopUp());

    }

    /** Yesボタンを押したか処理 */
    void OnButton_ShopLimit_YesNo(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        StartCoroutine(OnButton_ShopLimit_YesNo_Routine(buttonType));
    }

    IEnumerator OnButton_ShopLimit_YesNo_Routine(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        // Yes first checks for at least one core stone; when short, openNotEnoughCoreStone has
        // already replaced the dialog.
        if (buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
        {
            Sound.Instance.playSe(eSe.c_se1, false, 1.0f);

            //コアストがたりているか
            if (openNotEnoughCoreStone(1))
            {
                // 足りていない
                yield break;
            }

            // Runs the stamina exchange; matching isn't started afterwards, so the player presses
            // challenge again.
            StartCoroutine(exchangeRoutine());

        }
        else
        {
            Sound.Instance.playSe(eSe.c_se2, false, 1.0f);
            yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
        }
    }
    /** 足りてないか? */
    bool openNotEnoughCoreStone(int need_num)
    {
        // Free and paid stones are added together. Example: 0 free and 1 paid meets a need of 1,
        // so it returns false and no dialog opens.
        Param.UserData userdata = GetServer_UserDataMng.GetUserData();
        int current_num = userdata.free_corestone_now + userdata.pay_corestone_now;
        if (current_num >= need_num)
        {
            return false;
        }

        //コモンウィンドウを出す
        commonWindow_.SetWindowMainText(TextMessage.Instance.getMessage((int)(TextMessage.eID.exchange_0)), "");
        commonWindow_.ChangePatten_2Button();
        commonWindow_.SetButtonCB(OnButton_CommonWindow_NotEnoughCoreStone);
        commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage((int)(TextMessage.eID.eID_menu_common_yes)));
        commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage((int)(TextMessage.eID.eID_menu_common_no)));
        StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
        // True means the shortage dialog is now open and the caller should stop.
        return true;
    }


    /** コアストが足りない */
    void OnButton_CommonWindow_NotEnoughCoreStone(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        // Yes goes to the shop list when that feature is open, and otherwise shows the
        // closed-feature notice; No just closes the dialog.
        if (buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
        {
            //ショップ開放されているならショップに飛ぶ
            if (!ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Shop))
            {
                StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
                Sound.Instance.playSe(eSe.c_se1, false, 1.0f);
                menuManager_.MenuRequestTransition(MenuManager.eMenuType.ShopListSelect, null, FadeMng.eType.AllMask, false);
                return;
            }

            Sound.Instance.playSe(eSe.c_se2, false, 1.0f);
            StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
            // Shows the closed-feature notice after starting to hide this dialog.
            ClosedFuncWindow.Instance.openAndCloseWait();
            return;
        }

        //もどる
        Sound.Instance.playSe(eSe.c_se2, false, 1.0f);
        StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
    }


    /** ストア処理 */
    IEnumerator exchangeRoutine()
    {
        // Input is locked during the exchange request and unlocked before its result is checked.
        string url = URL.SHOP_STAMINA_RECOVERY;
        TextMessage textMsg = TextMessage.Instance;
        Input.enable = false;

        menuManager_.EnableLoadingIcon(true);
        yield return StartCoroutine(NetworkUtility.shopExtendCommon(url));
        menuManager_.EnableLoadingIcon(false);

        Input.enable = true;

        // A non-negative error code counts as success.
        if (WWWManager.Instance.getError() >= 0)
        {
            commonWindow_.ChangePatten_1Button("common_button_02");
            commonWindow_.SetButtonCB(OnButton_CommonWindowCloceShop);
            commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_ok));
            commonWindow_.SetWindowMainText(textMsg.getMessage((int)(TextMessage.eID.exchange_Success)), "");
            // User data is re-read after the request so that the top HUD and the StaminaManager
            // show the new stamina, maximum and recovery timer.
            Param.UserData userData = GetServer_UserDataMng.GetUserData();
            menuManager_.getMainUI().GetComponent<MenuParts_MainUITopStatus>().SetUserParameter(userData);
            StaminaManager.Instance.SetStaminaParameter(
                userData.stamina_now
                , userData.stamina_max
                , userData.next_recovery_sec
                , SettingData.getInt("stamina_recovery_interval_sec"));
            StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
        }
        else
        {
            // On failure, errorCheck handles the error window and no success dialog appears.
            yield return CommErrorWindow.Instance.errorCheck(WWWManager.Instance.getError());
        }
    }

    /** コモンウィンドウから開く店閉じる */
    void OnButton_CommonWindowCloceShop(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        Sound.Instance.playSe(eSe.c_se1, false, 1.0f);
        StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
    }

    /// <summary>
    /// Shows a blocking error dialog, waits for it to close, then leaves for SelectBaseArea.
    /// </summary>
    IEnumerator periodError_ToHome(int err_no)
    {
        commonWindow_.showLoadingIcon(false);
        Sound.Instance.playSe(eSe.c_se3, false, 1.0f);
        commonWindow_.transform.localPosition = new Vector3(0.0f, 0.0f, -20.0f);
        commonWindow_.ChangePatten_1Button("common_button_02");
        commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage((int)TextMessage.eID.common_error_return));
        // The text id is 1000000 plus the absolute error code; for example, -510002 gives 1510002.
        commonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1000000 + Mathf.Abs(err_no)), "");
        StartCoroutine(commonWindow_.AppearCommonWindowPopUp(true));
        // Polls the window's popup flag every frame until it closes.
        while (commonWindow_.isWindowPopUp_)
        {
            yield return 0;
        }
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.SelectBaseArea, null, FadeMng.eType.AllMask, false);
    }
}
