/*
 * Runs the group-battle team-select screen. On entry it loads the matching settings from the
 * server and builds the crane and team selection parts, then waits for the challenge button. That
 * button connects to Photon and starts matchingRoutine. The routine polls each frame and calls
 * startMatching, which tries filtered random joins over the server's value list and then creates a
 * three-player room. Photon callbacks and OnApplicationPause only set flags that the loop reads.
 * When the room is ready, readyRoutine closes it, posts every member's crane and party ids to the
 * start API and moves to the battle part.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using MiniJSON;


public class MenuScreen_GroupBattle : MenuScreenBase
{
    /// <summary>
    /// UI parts looked up in InitializeMenu; FinalizeMenu finalizes the deck-select, crane-detail
    /// and common-window parts and only hides the main UI sub window.
    /// </summary>
    private MenuParts_MainUI mainParts_;                        //
    private MenuParts_CraneAndDeckSelect deckSelectParts_;      //
    private MenuParts_MonsterDetail monsterDetailParts_;        //
    private MenuParts_CommonWindow commonWindow_;               //
    private MenuParts_CraneDetail craneDetailParts_;            //

    /// <summary>
    /// Set only by OnApplicationPause and cleared at the start of each matching wait, so a pause
    /// ends the current matching attempt with message 4210.
    /// </summary>
    private bool bApplicationPause_ = false;                    // アプリケーションが停止したかのフラグ

    /// <summary>
    /// Set by OnJoinedLobby and read by matchingRoutine, which does not set player properties or
    /// start matching until it is true; reset before each fresh connect.
    /// </summary>
    bool bPhotonConnected_ = false;                             // Photonサーバーに接続しているかフラグ
    /// <summary>
    /// Set by OnFailedToConnectToPhoton; ends the connect wait in matchingRoutine with message
    /// 4206.
    /// </summary>
    bool bPhotonConnectFailed_ = false;                         // Photonサーバーに接続失敗したか

    /// <summary>
    /// False means the next frame of matchingRoutine calls startMatching; startMatching sets it and
    /// OnPhotonRandomJoinFailed clears it so another attempt is made.
    /// </summary>
    bool bMatching_ = false;                                    // マッチングしているかフラグ
    /// <summary>
    /// Counts failed random joins; startMatching uses it as the index into matchingRange_ and
    /// creates a room once it reaches the range length.
    /// </summary>
    int matchingCount_ = 0;                                     // マッチングしたカウント
    /// <summary>
    /// In the private-word type it is the value passed in args and stays fixed; in the server-ids
    /// type startMatching overwrites it with the current entry of matchingRange_.
    /// </summary>
    int matchingValue_ = 0;                                     // マッチングする値（部屋に入るために重複しない値は部屋に入れない）
    /// <summary>
    /// Integers parsed from the server's comma-separated matching_range in getMatchingInfoRoutine.
    /// </summary>
    int[] matchingRange_;

    private int auid_ = 0;																		// AUID
    private int craneId_ = 0;																	// クレーン
    /// <summary>
    /// Filled from the challenge button and sent both as Photon player properties and as API
    /// parameters.
    /// </summary>
    private int partyId_ = 0;																	// 表示上のチーム

    /// <summary>
    /// Built in setCustomProperty; readyRoutine reads the same keys from other players to find
    /// partners.
    /// </summary>
    ExitGames.Client.Photon.Hashtable userProperties_;			// ユーザープロパティ(部屋に持ち込めるプロパティ)

    TextMessage textMsg_;                                       //
    /// <summary>
    /// Not cleared on re-entry unless the matching type changes, so getMatchingInfoRoutine only
    /// asks the server again when it is null.
    /// </summary>
    Param.MatchingInfo matchinfInfo_ = null;                    //

    CommonDefine.Colosseum_Define matchingType_ = CommonDefine.Colosseum_Define.Matching_Type_Group_Battle_From_Server_Ids;



    public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
    {
        // 基底クラスの初期化
        yield return StartCoroutine(base.InitializeMenu(menuManager, args));


        // Drops any earlier Photon session so a later challenge starts from a new
        // ConnectUsingSettings call.
        if ((PhotonNetwork.connected || PhotonNetwork.connecting))
        {
            PhotonNetwork.Disconnect();
        }

        if (args.Contains("MatchingType"))
        {
            // The value is stored as a boxed int in args, so it is unboxed to int before the enum
            // cast.
            CommonDefine.Colosseum_Define menu_maching_type = (CommonDefine.Colosseum_Define)(int)args["MatchingType"];
            CommonDefine.Colosseum_Define to_matching_type = CommonDefine.Colosseum_Define.Matching_Type_Group_Battle_From_Server_Ids;

            // 前回からのマッチングタイプの型変換
            switch (menu_maching_type)
            {
                // Only two incoming values change the type: the server-ids type stays, and
                // Colosseum_Battle_Result_Win becomes Colosseum_Battle_Result_Draw, which the rest
                // of this class treats as the private-word type; any other value keeps the
                // server-ids default set just above.
                case CommonDefine.Colosseum_Define.Matching_Type_Group_Battle_From_Server_Ids:  // サーバーのランダムレンジ指定とする
                    to_matching_type = CommonDefine.Colosseum_Define.Matching_Type_Group_Battle_From_Server_Ids;
                    break;
                case CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Win:                 // プライベートワードとする
                    to_matching_type = CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Draw;
                    break;
            }


            // 前回からのマッチングタイプが変更されたかフラグ
            if (matchingType_ != to_matching_type)
            {
                // Cached matching info belongs to the previous type, so it is dropped to force a
                // new server request.
                matchinfInfo_ = null;   // クリア
            }
            matchingType_ = to_matching_type;   // 格納
        }

        // Reset on every entry so a private word from an earlier visit is not reused when args has
        // none.
        matchingValue_ = 0;
        if (args.Contains("MatchingValue"))
        {
            matchingValue_ = (int)args["MatchingValue"];
        }


        // Must complete before matchingRange_ or matchinfInfo_ are read below or in startMatching.
        yield return StartCoroutine(getMatchingInfoRoutine());

        textMsg_ = TextMessage.Instance;
        auid_ = GetServer_UserDataMng.GetUserData().auid;

        GameObject MainUI = menuManager.getMainUI();
        mainParts_ = MainUI.GetComponent<MenuParts_MainUI>();
        mainParts_.GetSubWindowObject().SetActive(true);
        mainParts_.GetSubWindowLabel().text = textMsg_.getMessage(4250);  // 4250:「クエスト選択」
        mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButtonCB_SubWindowBack));        // ボタンイベント設定
        mainParts_.SetScreenInfo(textMsg_.getMessage(40060));
        GameObject MenuBg = menuManager.GetMenuParts<MenuParts_MenuBG>("Prefabs/GUI/Menu/Panel_MenuBg");
        MenuBg.SetActive(true);

        // Zero when no matching info exists; the private-word case below replaces it with -1
        // before it reaches colosseumSetting.
        int win_count_num = matchinfInfo_ == null ? 0 : matchinfInfo_.win_count_num;

        // パスによる設定 コロシアム
        switch (matchingType_)
        {
            case CommonDefine.Colosseum_Define.Matching_Type_Group_Battle_From_Server_Ids:              // ランダム共闘
                deckSelectParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneAndDeckSelect>("Prefabs/GUI/Quest/Panel_deckselect");
                break;
            case CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Draw:                            // プライベートワード
                deckSelectParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneAndDeckSelect>("Prefabs/GUI/Menu/Panel_deckselect_Col");
                // The deck-select part shows the private word taken from args.
                deckSelectParts_.setPrivateWord(matchingValue_);
                win_count_num = -1;
                break;
        }
        yield return StartCoroutine(deckSelectParts_.InitializeParts(args));

     
        Param.UserUnitParty[] userUnitPartyData = GetServer_UserUnitMng.GetUserUnitParty();
        // Jagged array with one row per party, filled in party order with that party's units.
        Param.UserUnit[][] userUnitData = new Param.UserUnit[userUnitPartyData.Length][];

        for (int i = 0; i < userUnitPartyData.Length; i++)
        {
            userUnitData[i] = GetServer_UserUnitMng.GetPartyNumUnits(userUnitPartyData[i].party_num);
        }
        yield return StartCoroutine(deckSelectParts_.SetUserCranePreset(this, GetServer_UserCraneMng.GetUserCranePreset()));
        // Started without waiting, so the crane scroll animates while the team list is set up.
        StartCoroutine(deckSelectParts_.SetMoveScrollCrane(LocalSaveData.Instance.lastSelectCranePresetIdx_, 0.9f));
        yield return StartCoroutine(deckSelectParts_.SettingDeckSelect(userUnitPartyData, userUnitData));
        // 4251 is a message id passed with the win count.
        deckSelectParts_.colosseumSetting(win_count_num, 4251);
        StartCoroutine(deckSelectParts_.SetMoveScrollTeam(LocalSaveData.Instance.lastSelectTeamIdx_, 0.9f));
        // 各ボタンイベント設定
        deckSelectParts_.SetButtonCB_ChallengeButton(new MenuParts_CraneAndDeckSelect.ButtonCB(OnButtonCB_ChallengeButton));
        // Unit taps open the monster detail flow through OnButton_SelectUnit.
        deckSelectParts_.SetButtonCB_ChoiceUnit(new MenuParts_CraneAndDeckSelect.ButtonCB_Unit(OnButton_SelectUnit));

        monsterDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_MonsterDetail>("Prefabs/GUI/Menu/Panel_monster_detail");
        monsterDetailParts_.gameObject.SetActive(false);

        craneDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneDetail>("Prefabs/GUI/Menu/Panel_Crane_Detail");
        yield return StartCoroutine(craneDetailParts_.InitializeParts(args));

        // Holding a crane opens the crane detail flow through OnSelect_CraneHold.
        deckSelectParts_.SetButtonCB_CraneHolding(new MenuParts_CranePresetBase.ButtonCB_CraneHoliding(OnSelect_CraneHold));

        commonWindow_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindow>("Prefabs/GUI/Battle/Panel_common_window");
        // Not awaited; the window is only shown later when matching starts.
        StartCoroutine(commonWindow_.InitializeParts(args));

        StartCoroutine(execute());
    }


    protected override IEnumerator execute()
    {
        yield return StartCoroutine(base.execute());


        // Tutorial 20 runs once; its end callback records it locally as played.
        if (GetServer_UserDataMng.CheckTutorialPlayed(20) == false)
        {
            Param_m_tutorial mTutorial = MasterData.getTutorialData(20);
            if (mTutorial != null)
            {
                Tutorial.Instance.execute(mTutorial.tutorial_id);
                Tutorial.Instance.SetTutorialOnDisable(OnTutorialEndCB);
            }
        }
    }

    private void OnTutorialEndCB(int tutorialId)
    {
        // The callback receives a tutorial_id, so it is mapped back to the master id that
        // UpdateTutorialPlayed stores.
        Param_m_tutorial mTutorial = MasterData.getTutorialDataFromTutorialId(tutorialId);
        if (mTutorial != null)
        {
            LocalSaveData.Instance.UpdateTutorialPlayed(mTutorial.id);
        }
    }

    /// <summary>
    /// マッチング情報取得
    /// </summary>
    /// <returns></returns>
    IEnumerator getMatchingInfoRoutine()
    {
        // Retries with no limit: on a negative error the common error window is shown and the
        // request is sent again after it closes.
        while (matchinfInfo_ == null)
        {
            menuManager_.EnableLoadingIcon(true);
            yield return StartCoroutine(GetServer_MatchingInfoMng.GetServer_MatchingInfo(matchingType_));
            menuManager_.EnableLoadingIcon(false);
            if (WWWManager.Instance.getError() < 0)
            {
                yield return CommErrorWindow.Instance.errorCheck(WWWManager.Instance.getError());
                continue;
            }
            matchinfInfo_ = GetServer_MatchingInfoMng.GetMatchingInfo();
        }

        // For example "3,5,7" becomes {3, 5, 7}; empty pieces are dropped, so "3,,5," becomes {3,
        // 5}.
        string[] rangeStr = matchinfInfo_.matching_range.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        matchingRange_ = System.Array.ConvertAll(rangeStr, str =>
        {
            return int.Parse(str);
        });
    }

    public override void FinalizeMenu(bool  isFading)
    {
        mainParts_.GetSubWindowObject().SetActive(false);

        deckSelectParts_.FinalizeParts();
        craneDetailParts_.FinalizeParts();
        commonWindow_.FinalizeParts();
    }


    /// <summary>
    /// サブウインドウバックボタンが押された時の挙動
    /// </summary>
    public void OnButtonCB_SubWindowBack()
    {
        // Returns to the colosseum select menu with a full mask fade.
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.ColosseumSelect, null, FadeMng.eType.AllMask);
    }

    // クレーンユニット
    public void OnButton_SelectUnit(Param.UserUnit unit)
    {
        StartCoroutine(detailRoutine(unit));
    }

    // クレーンユニット詳細
    private IEnumerator detailRoutine(Param.UserUnit unit)
    {
        // Fades out, hides the deck select and sub window while the monster detail runs, then
        // restores both and asks the deck-select part to resume its coroutine before fading back
        // in.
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


    /// <summary>
    /// チャレンジボタンが押された時の挙動
    /// </summary>
    /// <param name="crane_id">クレーン</param>
    /// <param name="unit_party_num">ユニットパーティID</param>
    public void OnButtonCB_ChallengeButton(int crane_id, int unit_party_num)
    {
        // Stored now because setCustomProperty reads them later in matchingRoutine.
        craneId_ = crane_id;
        partyId_ = unit_party_num;

        // Buttons stay disabled until the player cancels from the common window.
        deckSelectParts_.setButtonAnimationEnable(false);

        // Cleared before connecting so results from an earlier attempt cannot end the connect
        // wait.
        bPhotonConnected_ = false;
        bPhotonConnectFailed_ = false;

        // The result arrives later through OnJoinedLobby or OnFailedToConnectToPhoton.
        PhotonNetwork.ConnectUsingSettings("1.0");


        StartCoroutine(matchingRoutine());
    }


    /// <summary>
    /// マッチング処理本体
    /// </summary>
    /// <returns></returns>
    IEnumerator matchingRoutine()
    {
        // マッチング用の共通ウィンドウ設定
        commonWindow_.SetWindowMainText(textMsg_.getMessage(4252), textMsg_.getMessage(4203));
        // The single button is wired to OnButton_CommonWindow_Interruption, which stops matching.
        commonWindow_.ChangePatten_1Button("common_button_01");
        commonWindow_.SetButtonCB(OnButton_CommonWindow_Interruption);
        commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg_.getMessage(4205));
        commonWindow_.transform.localPosition = Vector3.back * 100.0f;
        yield return StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
        commonWindow_.showLoadingIcon(true);

        // Negative means still matching; any positive value is the message id shown by openRetry.
        int msgNum = -1;

        // Photonサーバーへの接続待ち
        while (!bPhotonConnected_)
        {
            if (bPhotonConnectFailed_)
            {
                msgNum = 4206;      // 4206「通信に失敗しました。」
                break;
            }
            // Waits one frame per check for the Photon callbacks to set the flags.
            yield return 0;
        }

        // プロパティ設定
        setCustomProperty();

        bMatching_ = false;
        matchingCount_ = 0;
        bApplicationPause_ = false;     // 強制終了フラグをクリア
        // Start time of the wait limit checked against SettingData.MATCHING_WAIT below.
        float startTime = Time.time;
  

        while (msgNum < 0)
        {
            yield return 0;

            // マッチングを開始
            if (!bMatching_)
            {
                // Runs again after every random-join failure, since that callback clears
                // bMatching_.
                startMatching();
            }

            // 通信が途切れたか
            if (PhotonNetwork.connected == false)
            {
                // Also reached after OnApplicationPause disconnects; the pause check below then
                // replaces 4209 with 4210.
                msgNum = 4209;      // 4209「通信に失敗しました。」
            }
            // 三人集まったか
            else if (PhotonNetwork.inRoom && PhotonNetwork.room.playerCount == 3)
            {
                Debug.Log("Matching!!!");
                StartCoroutine(readyRoutine());
                yield break;
            }

            // Another member has already run readyRoutine and set Step to Host, so this client
            // follows even if fewer than three players are present.
            if (
                PhotonNetwork.inRoom &&
                PhotonNetwork.room.customProperties != null &&
                PhotonNetwork.room.customProperties.ContainsKey("Step") &&
                (int)PhotonNetwork.room.customProperties["Step"] == (int)CommonDefine.Room_Prop_Step.Host
            )
            {
                StartCoroutine(readyRoutine());
                yield break;
            }

            // 一定時間待っても三人集まらなかったら時間切れ
            float matchWait = SettingData.MATCHING_WAIT;
            if (Time.time - startTime > matchWait)
            {
                // 共闘の場合は時間切れになったら集まった人数で開始する
                if (matchingType_ == CommonDefine.Colosseum_Define.Matching_Type_Group_Battle_From_Server_Ids)
                {
                    if (PhotonNetwork.inRoom == false)
                    {
                        // 部屋に参加できなかった　マルチになるなら部屋に残り、シングルなら切る
                        PhotonNetwork.Disconnect();
                    }  
                    StartCoroutine(readyRoutine());
                    yield break;
                }
                else
                {
                    // The private-word type gives up on timeout and offers a retry.
                    msgNum = 4209;      // 4209「通信に失敗しました。」
                }
            }
           
            // アプリケーションが停止したらやり直す
            if (bApplicationPause_)
            {
                msgNum = 4210;      // 4210「アプリケーションが停止しました。もう一度やりなおしますか？」
            }
        }

        // 何かしらの理由で失敗した場合はやり直し処理へ
        if (msgNum > 0)
        {
            openRetry(msgNum);
        }
    }


    /// <summary>
    /// Leaves any room but keeps the Photon connection, then turns the matching window into a
    /// Yes/No retry prompt handled by OnButton_CommonWindow_Retry.
    /// </summary>
    private void openRetry(int msgNum)
    {
        // Photonから離脱
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();       // 離脱
        }
        commonWindow_.showLoadingIcon(false);
        commonWindow_.SetWindowMainText(textMsg_.getMessage(msgNum), string.Empty);
        commonWindow_.ChangePatten_2Button();
        commonWindow_.SetButtonCB(OnButton_CommonWindow_Retry);
        commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg_.getMessage(4207));
        commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg_.getMessage(4208));
        commonWindow_.transform.localPosition = Vector3.back * 100.0f;
        StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
    }

    /// <summary>
    /// マッチング開始
    /// </summary>
    void startMatching()
    {
        // The range is the number of values tried by random join before creating a room; with
        // matchingRange_ {3, 5, 7} the joins use 3, 5 and 7, then the fourth attempt creates a
        // room with value 3. The private-word type tries one join with its word, then creates.
        int range = 1;
        switch (matchingType_)
        {
            case CommonDefine.Colosseum_Define.Matching_Type_Group_Battle_From_Server_Ids:   // ランダム
                range = matchingRange_.Length;
                break;
            case CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Draw:                // プライベートワード
                range = 1;
                break;
        }

        // すべての変動値を利用し終わった
        if (matchingCount_ >= range)
        {
            // 3人マッチングで部屋を建てる
            RoomOptions roomOption = new RoomOptions() { maxPlayers = 3 };
            roomOption.customRoomPropertiesForLobby = new string[] {
                CommonDefine.Room_Prop.Type.ToString(),
                CommonDefine.Room_Prop.Value.ToString(),
                CommonDefine.Room_Prop.Step.ToString()
            };

            switch (matchingType_)
            {
                case CommonDefine.Colosseum_Define.Matching_Type_Group_Battle_From_Server_Ids:   // ランダム
                    // The created room always uses the first range value, so later searchers
                    // trying that value first can find it.
                    matchingValue_ = matchingRange_[0];

                    roomOption.customRoomProperties = new ExitGames.Client.Photon.Hashtable(){
                        {CommonDefine.Room_Prop.Type.ToString(),   matchinfInfo_.matching_type },   // コロシアム タイプ
                        {CommonDefine.Room_Prop.Value.ToString(),   matchingValue_ },               // 用途
                        {CommonDefine.Room_Prop.Step.ToString(),    CommonDefine.Room_Prop_Step.Client.GetHashCode()}       // ルームの状態
                    };

                    Debug.Log("CreateRoom : Matching_Type_Group_Battle_Random," + matchingValue_);
                    break;
                case CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Draw:   // プライベートワード

                    roomOption.customRoomProperties = new ExitGames.Client.Photon.Hashtable(){
                        {CommonDefine.Room_Prop.Type.ToString(),   (int)matchingType_ },            // コロシアム タイプ
                        {CommonDefine.Room_Prop.Value.ToString(),   matchingValue_ },               // 用途
                        {CommonDefine.Room_Prop.Step.ToString(),    CommonDefine.Room_Prop_Step.Client.GetHashCode()}       // ルームの状態
                    };

                    Debug.Log("CreateRoom : Matching_Type_Group_Battle_Private_Word," + matchingValue_);
                    break;
            }
            // 変動値を利用し終わっていたら部屋を作る
            PhotonNetwork.CreateRoom(GetServer_UserDataMng.GetUserData().auid.ToString(), roomOption, TypedLobby.Default);
        }
        // まだ余っている場合はランダムチャレンジ
        else
        {
            ExitGames.Client.Photon.Hashtable roomProperties = null;
            switch (matchingType_)
            {
                case CommonDefine.Colosseum_Define.Matching_Type_Group_Battle_From_Server_Ids:   // ランダム
                    // With matchingRange_ {3, 5, 7} and matchingCount_ 1, the filter value is 5.
                    matchingValue_ = matchingRange_[matchingCount_];

                    roomProperties = new ExitGames.Client.Photon.Hashtable(){
                        {CommonDefine.Room_Prop.Type.ToString(),   matchinfInfo_.matching_type  },  // コロシアム タイプ
                        {CommonDefine.Room_Prop.Value.ToString(),   matchingValue_ },               // 用途
                        {CommonDefine.Room_Prop.Step.ToString(),    CommonDefine.Room_Prop_Step.Client.GetHashCode() }      // ルームの状態
                    };
                    Debug.Log("JoinRandomRoom : Matching_Type_Group_Battle_Random," + matchingValue_);
                    break;
                case CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Draw:   // プライベートワード

                    roomProperties = new ExitGames.Client.Photon.Hashtable(){
                        {CommonDefine.Room_Prop.Type.ToString(),    (int)matchingType_            },  // コロシアム タイプ
                        {CommonDefine.Room_Prop.Value.ToString(),    matchingValue_            },  // 用途
                        {CommonDefine.Room_Prop.Step.ToString(),     CommonDefine.Room_Prop_Step.Client.GetHashCode()}   // ルームの状態
                    };

                    Debug.Log("JoinRandomRoom : Matching_Type_Group_Battle_Private_Word," + matchingValue_);

                    break;
            }
            // Joins only an open room whose Type, Value and Step equal these properties and whose
            // maximum is three players.
            PhotonNetwork.JoinRandomRoom(roomProperties, 3);
        }
        // Blocks further calls until OnPhotonRandomJoinFailed clears the flag; a successful join
        // leaves it set.
        bMatching_ = true;  // マッチング中フラグを立てる
    }


    /// <summary>
    /// Photonのコールバック
    /// </summary>
    void OnFailedToConnectToPhoton()
    {
        bPhotonConnectFailed_ = true;
    }
    void OnJoinedLobby()
    {
        bPhotonConnected_ = true;
    }
    void OnPhotonRandomJoinFailed()
    {
        // ランダムに入場できなかったら次の値に切り替えて再度挑戦
        matchingCount_++;
        // Clearing the flag makes the next frame of matchingRoutine call startMatching with the
        // next value.
        bMatching_ = false;
    }

    void OnJoinedRoom()
    {
        Debug.Log("!!! joining thisside party id = " + partyId_);
    }
	

	/// <summary>
	/// ユーザー情報格納
	/// </summary>
	void setCustomProperty()
	{
		// カスタムプロパティの作成
		userProperties_ = new ExitGames.Client.Photon.Hashtable ();      // カスタムプロパティを作る
		// Keys read by readyRoutine on other players are auid, partyId and craneId.
		userProperties_.Add ("phase", 0);                                // 進行度
		userProperties_.Add ("name", GetServer_UserDataMng.GetUserData().name);		// 名前
        userProperties_.Add("auid", auid_);                              // AUID
        userProperties_.Add("craneId", craneId_);                          // クレーンID
        userProperties_.Add("partyId", partyId_);                          // ユニットID

        // Sent to the server so room members see these values in customProperties.
        PhotonNetwork.player.SetCustomProperties(userProperties_);
	}


    /// <summary>
    /// マッチング完了後に行う処理
    /// </summary>
    private IEnumerator readyRoutine()
    {
        // 何か行動したくない
        Input.enable = false;

        // 共通ウィンドウを非表示
        yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));

        // 自分のオーソラID
        int my_auid = GetServer_UserDataMng.GetUserData().auid;

        // 部屋の状態を「戦闘チェック」もしくは「戦闘」にする
        // 自分は戦闘前
        if (PhotonNetwork.connected && PhotonNetwork.inRoom)
        {
            // 入室を制限
            PhotonNetwork.room.open = false;
            // Setting Step to Host tells members still in matchingRoutine to enter readyRoutine
            // too.
            PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() {
                {CommonDefine.Room_Prop.Type.ToString(),   (int)matchingType_ },                // コロシアム タイプ
                {CommonDefine.Room_Prop.Value.ToString(),   matchingValue_ },                   // 用途
                {CommonDefine.Room_Prop.Step.ToString(),    CommonDefine.Room_Prop_Step.Host.GetHashCode()}     // ルームの状態
            });


			// 部屋に同じAUIDが入っていたらマッチングからやり直す

            if ( Array.Exists(PhotonNetwork.otherPlayers, a =>
                a.customProperties.ContainsKey( "auid" )
                && (int)a.customProperties["auid"] == my_auid
		    )){
				Input.enable = true;
				bPhotonConnected_ = false;
				Debug.Log ("=============================disconnnect by auid");
				PhotonNetwork.Disconnect ();
				openRetry (4209);
				yield break;
			}
        }



        // 自分以外のユーザーからチーム値を受け取る
        // 無理だったらデフォルト値
        int partner_user_1_auid = 0;
        int partner_user_1_unit_party_id = 0;
        int partner_user_1_crane_id = 0;

        int partner_user_2_auid = 0;
        int partner_user_2_unit_party_id = 0;
        int partner_user_2_crane_id = 0;

        // 連れて行くユーザーリスト
        List<ExitGames.Client.Photon.Hashtable> partner_user = new List<ExitGames.Client.Photon.Hashtable>();

        if (PhotonNetwork.connected && PhotonNetwork.inRoom)
        {
            // Photonで共闘者を取得する
            foreach (var pp in PhotonNetwork.otherPlayers)
            {
                if (
                    pp.customProperties.ContainsKey("auid")
                    && !partner_user.Contains(pp.customProperties)
                ) {

                    partner_user.Add(pp.customProperties);
                }
            }
        }

        if (partner_user.Count >= 1)
        {
            partner_user_1_auid = (int)partner_user[0]["auid"];
            partner_user_1_unit_party_id = (int)partner_user[0]["partyId"];
            partner_user_1_crane_id = (int)partner_user[0]["craneId"];
        }

        if (partner_user.Count >= 2)
        {
            partner_user_2_auid = (int)partner_user[1]["auid"];
            partner_user_2_unit_party_id = (int)partner_user[1]["partyId"];
            partner_user_2_crane_id = (int)partner_user[1]["craneId"];
        }

        WWWManager wwwMng = WWWManager.Instance;
        string retry_key = string.Empty;
        // Repeats the start request only for the ID-key retry error; other errors leave through
        // openRetry and success breaks out.
        while (true)
        {
            menuManager_.showLoadingIcon(true);

            // The first send carries all parameters; later sends repeat the request using the
            // stored key.
            if (retry_key == string.Empty)
            {
                int host_auid = my_auid;
                if (PhotonNetwork.connected && PhotonNetwork.inRoom)
                {
                    // The master client's auid identifies the host; without a room this client
                    // counts as host.
                    host_auid = (int)PhotonNetwork.masterClient.customProperties["auid"];
                }

                // 共闘値取得処理
                wwwMng.initRequest();
                wwwMng.addPostParameter("host_user_auid", host_auid.ToString());                                // 部屋を立てた人のオーソラ認証用auid
                wwwMng.addPostParameter("use_matching_type", ((int)matchingType_).ToString());                  // コロシアム マッチングタイプ
                // The server-ids type sends the value used for matching; the private-word type
                // sends 0.
                if (matchingType_ == CommonDefine.Colosseum_Define.Matching_Type_Group_Battle_From_Server_Ids)  // ランダム共闘ではチャレンジ数
                {
                    wwwMng.addPostParameter("use_matching_range", matchingValue_.ToString());                   // チャレンジ数
                }
                else if (matchingType_ == CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Draw)           // プライベートワード共闘では「0」で固定
                {
                    wwwMng.addPostParameter("use_matching_range", "0");                                         // チャレンジ数
                }
                wwwMng.addPostParameter("u_unit_party_id", partyId_.ToString());                                // 自分のユニットID
                wwwMng.addPostParameter("u_crane_id", craneId_.ToString());                                     // 自分のクレーンID
                wwwMng.addPostParameter("partner_user_1_auid", partner_user_1_auid.ToString());                 // 協力者1のオーソラ認証用auid チーム①のauid
                wwwMng.addPostParameter("partner_user_1_unit_party_id", partner_user_1_unit_party_id.ToString());// 協力者1のユニットID       チーム①のユニットID
                wwwMng.addPostParameter("partner_user_1_crane_id", partner_user_1_crane_id.ToString());         // 協力者1のクレーンID       チーム①のクレーンID
                wwwMng.addPostParameter("partner_user_2_auid", partner_user_2_auid.ToString());                 // 協力者2のオーソラ認証用auid チーム②のauid
                wwwMng.addPostParameter("partner_user_2_unit_party_id", partner_user_2_unit_party_id.ToString());// 協力者2のユニットID       チーム②のユニットID
                wwwMng.addPostParameter("partner_user_2_crane_id", partner_user_2_crane_id.ToString());         // 協力者2のクレーンID       チーム②のクレーンID
                wwwMng.sendRequest(URL.GROUPBATTLE_START);
            }
            else
            {
                wwwMng.initRequest();
                wwwMng.sendRequest_identify_key(URL.GROUPBATTLE_START, true, retry_key);
            }

            // Polls every frame until the request completes.
            while (!wwwMng.isDone())
            {
                yield return 0;
            }

            int err_no = wwwMng.getError();

            // IDKeyリトライエラーの場合
            if (err_no == -1000000)
            {
                retry_key = WWWManager.api_execute_key;
                menuManager_.showLoadingIcon(false);

                PhotonNetwork.Disconnect();     // Photon の通信をやめておく

                Input.enable = true;            // 入力を受け付ける

                // エラーチェックが入る
                yield return CommErrorWindow.Instance.errorCheck(err_no);

                Input.enable = false;           // 入力拒否
                continue;
            }
            // エラー
            else if (err_no < 0)
            {
                Input.enable = true;            // 入力を受け付ける

                menuManager_.showLoadingIcon(false);
                bPhotonConnected_ = false;
                PhotonNetwork.Disconnect();
                openRetry(4209);
                yield break;
            }
            
            break;
        }

        IDictionary json = Json.Deserialize(wwwMng.getResponseBody()) as IDictionary;
        // The enemy id is read through Convert.ToString so the parse works whatever numeric type
        // the JSON holds.
        int m_group_battle_enemy_id = int.Parse(Convert.ToString(json["m_group_battle_enemy_id"]));


        LocalSaveData.Instance.savePhotonRoomName(47);
        menuManager_.showLoadingIcon(false);
        // Remembers the chosen team so the next visit scrolls to it.
        LocalSaveData.Instance.lastSelectTeamIdx_ = partyId_;
        LocalSaveData.Instance.save();
        Hashtable args = new Hashtable();
        Debug.Log("!!! muching thisside party id = " + partyId_);
        args.Add("party_id", partyId_);
        args.Add("crane_id", craneId_);
        args.Add("Scene", Part_Battle.eState.GroupBattle);
        UIBattleAreaInfoController.SetQuestName(string.Empty);
        args.Add("MatchingType", (int)matchingType_);
        args.Add("EnemyId", m_group_battle_enemy_id);

        // 共協力者データ
        Param.PartnerUserData[] partner_user_data;
        // Two partner entries are read from the response, one per friend slot.
        JsonParamBase.parce_basic(out partner_user_data, wwwMng.getResponseBody(), "partner_user_data");
        args.Add("friend_auid_1", partner_user_data[0].auid);
        args.Add("friend_Data_1", partner_user_data[0]);
        args.Add("friend_auid_2", partner_user_data[1].auid);
        args.Add("friend_Data_2", partner_user_data[1]);

        ((Fade_BattleStart)GameObject.Find("FadeMng").GetComponent<FadeMng>().getFade(FadeMng.eType.BattleStart)).ResetFade();
		menuManager_.PartRequestTransition(PartManager.ePart.Battle, args, FadeMng.eType.BattleStart);
        Input.enable = true;            // 入力を受け付ける
    }

    /// <summary>
    /// やり直しウィンドウで「やめておく」選択
    /// </summary>
    /// <param name="buttonType"></param>
    public void OnButton_CommonWindow_Interruption(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        // Leaves and disconnects, then StopAllCoroutines ends matchingRoutine and any other
        // coroutine on this component before the window closes and the buttons return.
        Sound.Instance.playSe(eSe.c_se2);
        // Photonから離脱
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();       // 離脱
        }
        PhotonNetwork.Disconnect(); // Photonサーバーから切断
        StopAllCoroutines();
        commonWindow_.showLoadingIcon( false );
        deckSelectParts_.setButtonAnimationEnable(true);
        StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
    }


    void OnApplicationPause(bool pauseStatus)
    {
        // On pause the connection is dropped and the flag set; matchingRoutine first sees the
        // disconnect, then the flag makes the message 4210.
        if (pauseStatus)
        {
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.Disconnect();
            }
            bApplicationPause_ = true;
        }
    }

    /// <summary>
    /// やり直しウィンドウで「もう一度やりなおす」選択
    /// </summary>
    /// <param name="buttonType"></param>
    public void OnButton_CommonWindow_Retry(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        // やり直し
        if (buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
        {
            Sound.Instance.playSe(eSe.c_se1);
            // A connection that is neither up nor starting makes the connect state stale, so it is
            // cleared.
            if (!PhotonNetwork.connected && !PhotonNetwork.connecting)
            {
                bPhotonConnected_ = false;
            }

            // Reconnects only when not connected; an existing lobby connection is reused and
            // matchingRoutine's connect wait passes at once.
            if (!bPhotonConnected_)
            {
                bPhotonConnectFailed_ = false;
                PhotonNetwork.ConnectUsingSettings("1.0");
            }

            StartCoroutine(matchingRoutine());
        }
        // 中止
        else
        {
            // Cancel disconnects, re-enables the deck buttons and closes the window.
            Sound.Instance.playSe(eSe.c_se2);
            PhotonNetwork.Disconnect(); // Photonサーバーから切断
            deckSelectParts_.setButtonAnimationEnable(true);
            StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
        }       
    }


    // クレーンウィンドウ
    protected IEnumerator craneDetail(Param.UserCrane crane)
    {
        // Fades out, swaps the deck select for the crane detail, then waits for the user to close
        // it before refreshing the lock display and restoring the deck select.
        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
        craneDetailParts_.gameObject.SetActive(true);

        mainParts_.GetSubWindowObject().SetActive(false);
        deckSelectParts_.gameObject.SetActive(false);

        yield return StartCoroutine(craneDetailParts_.setDetail(crane,false,false));
        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));

        // Blocks until the crane detail part finishes waiting for the player.
        yield return StartCoroutine(craneDetailParts_.wait(false));

        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
        // ロック表示更新
        yield return StartCoroutine( craneDetailParts_.updateLock() );
        craneDetailParts_.FinalizeParts();

        deckSelectParts_.gameObject.SetActive(true);
        mainParts_.GetSubWindowObject().SetActive(true);       
        craneDetailParts_.gameObject.SetActive(false);
        deckSelectParts_.requestStartCoroutine();

        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
    }

    // クレーンウィンドウ用
    private void OnSelect_CraneHold(Param.UserCrane crane)
    {
        StartCoroutine(craneDetail(crane));
    }
}
