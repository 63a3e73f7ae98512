/*
 * Runs the colosseum deck-select screen and its online matchmaking. InitializeMenu drops any
 * Photon session, maps the incoming MatchingType to the type used for matching and fetches
 * matching info until it succeeds. It then builds the header, deck, detail and popup parts.
 * Pressing challenge connects to Photon, and matchingRoutine polls each frame the flags that the
 * Photon callbacks set: it joins random rooms across the parsed range, then creates its own room.
 * Once two players share a room, readyRoutine reads the opponent's custom properties, posts both
 * sides to the colosseum start endpoint and moves to the battle part; readyRoutine_Dummy does the
 * same with zero enemy ids.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuScreen_Colosseum : MenuScreenBase
{
	// パーツ
	private MenuParts_MainUI mainParts_ = null;
	private MenuParts_CraneAndDeckSelect deckSelectParts_ = null;
	private MenuParts_MonsterDetail monsterDetailParts_ = null;
	private MenuParts_CommonWindow commonWindow_ = null;
	private MenuParts_CraneDetail craneDetailParts_ = null;

	// マッチング用
	private bool bApplicationPause_;
	/// <summary>
	/// Set by OnJoinedLobby and cleared before each new ConnectUsingSettings, so matchingRoutine
	/// waits only for a connection from the current attempt.
	/// </summary>
	private bool bPhotonConnected_;
	/// <summary>
	/// Set by OnFailedToConnectToPhoton; it stops the connect wait in matchingRoutine with message
	/// 4206.
	/// </summary>
	private bool bPhotonConnectFailed_;
	/// <summary>
	/// True while a join or create request is outstanding; OnPhotonRandomJoinFailed clears it so
	/// the next frame issues the next request.
	/// </summary>
	private bool bMatching_;
	/// <summary>
	/// Index into matchingRange_ of the next value to try; once it reaches the limit chosen in
	/// startMatching, a room is created instead of joined.
	/// </summary>
	private int matchingCount_;
	
	/// <summary>
	/// For the Lose type this comes from args and is both the room's "Value" and the deck panel's
	/// private word; for Upper_Rank_Win startMatching overwrites it with the range entry in use.
	/// </summary>
	private int matchingValue_;
	/// <summary>
	/// Parsed from the comma-separated matching_range, e.g. "10,20,30" gives {10, 20, 30}.
	/// </summary>
	private int[] matchingRange_;
	private CommonDefine.Colosseum_Define matchingType_ = CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Upper_Rank_Win;

	// 初期化で負荷が大きいところはコルーチンにしています
	int auid_;
	/// <summary>
	/// Set with partyId_ when challenge is pressed; both go into the player properties, the start
	/// request and the battle args.
	/// </summary>
	int craneId_;
	int partyId_;
	/// <summary>
	/// This player's Photon custom properties; "phase" goes from 0 while matching to 1 once the
	/// battle starts.
	/// </summary>
	ExitGames.Client.Photon.Hashtable userProperties_;

	TextMessage textMsg_;

	/// <summary>
	/// Kept across visits to this screen and cleared only when the matching type changes, so
	/// re-entering with the same type skips the server fetch.
	/// </summary>
	Param.MatchingInfo matchinfInfo_ = null;

	public MenuScreen_Colosseum()
	{
	}

	override public IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		// The base initialization must finish before any part is set up.
		yield return base.StartCoroutine(base.InitializeMenu(menuManager, args));

		// もし疎通していたら、一度抜けます
		if (PhotonNetwork.connected || PhotonNetwork.connecting) {
			// Drops a live or pending session so that the challenge button starts from a fresh
			// ConnectUsingSettings.
			PhotonNetwork.Disconnect();
		}

		// 引数の解析
		if (args.Contains("MatchingType")) {
			// Upper_Rank_Win stays itself, Win becomes Lose, and every other value falls back to
			// Upper_Rank_Win, so matchingType_ only ever holds one of these two.
			CommonDefine.Colosseum_Define menu_maching_type = (CommonDefine.Colosseum_Define)(int)args["MatchingType"];
			CommonDefine.Colosseum_Define to_matching_type =
				CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Upper_Rank_Win;
			if (menu_maching_type == CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Upper_Rank_Win) {
				to_matching_type = CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Upper_Rank_Win;
			}
			if (menu_maching_type == CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Win) {
				to_matching_type = CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Lose;
			}

			// タイプが変わっていたら、マッチング情報は再取得
			if(this.matchingType_ != to_matching_type) {
				// Cached info belongs to the previous type; clearing it makes
				// getMatchingInfoRoutine fetch again.
				this.matchinfInfo_ = null;
			}

			matchingType_ = to_matching_type;
		}
		if (args.Contains("MatchingValue")) {
			// Without this key the value from the previous visit is kept.
			matchingValue_ = (int)args["MatchingValue"];
		}


		// Waits until matchinfInfo_ is set and matchingRange_ is parsed; the deck setup and
		// startMatching rely on both.
		yield return StartCoroutine (this.getMatchingInfoRoutine());

		this.textMsg_ = TextMessage.Instance;
		this.auid_ = GetServer_UserDataMng.GetUserData().auid;

		// ヘッダー
		GameObject MainUI = menuManager.getMainUI();
		mainParts_ = MainUI.GetComponent<MenuParts_MainUI>();
		mainParts_.GetSubWindowObject().SetActive(true);
		mainParts_.GetSubWindowLabel().text = this.textMsg_.getMessage(4214);
		mainParts_.SetButtonCB_SubWindowButton(this.OnButtonCB_SubWindowBack);
		mainParts_.SetScreenInfo(this.textMsg_.getMessage(40053));
		
		// 背景
		GameObject MenuBg = menuManager.GetMenuParts<MenuParts_MenuBG>("Prefabs/GUI/Menu/Panel_MenuBg");
		MenuBg.SetActive(true);

		// デッキ
		int win_count_num = this.matchinfInfo_ == null ? 0 : this.matchinfInfo_.win_count_num;
		// Each of the two possible types loads its own deck-select prefab, so deckSelectParts_ is
		// always set after this switch.
		switch (matchingType_) {
			case CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Upper_Rank_Win:
				this.deckSelectParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneAndDeckSelect>(@"Prefabs/GUI/Quest/Panel_deckselect");
				break;
			case CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Lose:
				this.deckSelectParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneAndDeckSelect>(@"Prefabs/GUI/Menu/Panel_deckselect_Col");

                this.deckSelectParts_.setPrivateWord(this.matchingValue_);

				win_count_num = -1;
				break;
		}
		yield return StartCoroutine(this.deckSelectParts_.InitializeParts(args));

		Param.UserUnitParty[] userUnitPartyData = GetServer_UserUnitMng.GetUserUnitParty();
		// Parallel arrays: userUnitData[i] holds the units of party
		// userUnitPartyData[i].party_num.
		Param.UserUnit[][] userUnitData = new Param.UserUnit[userUnitPartyData.Length][];
		for (int i = 0; i < userUnitPartyData.Length; i++) {
			userUnitData[i] = GetServer_UserUnitMng.GetPartyNumUnits(userUnitPartyData[i].party_num);
		}
		// The presets must be set before the crane scroll starts; both scroll coroutines run
		// unawaited and animate while setup continues.
		yield return StartCoroutine(this.deckSelectParts_.SetUserCranePreset(this, GetServer_UserCraneMng.GetUserCranePreset()));
		StartCoroutine(this.deckSelectParts_.SetMoveScrollCrane(LocalSaveData.Instance.lastSelectCranePresetIdx_, 0.9f));
		yield return StartCoroutine(this.deckSelectParts_.SettingDeckSelect(userUnitPartyData, userUnitData));
		this.deckSelectParts_.colosseumSetting(win_count_num, 4202, -1, false);
		StartCoroutine(this.deckSelectParts_.SetMoveScrollTeam(LocalSaveData.Instance.lastSelectTeamIdx_, 0.9f));
		this.deckSelectParts_.SetButtonCB_ChallengeButton(this.OnButtonCB_ChallengeButton);
		this.deckSelectParts_.SetButtonCB_ChoiceUnit(this.OnButton_SelectUnit);

		// 詳細
		this.monsterDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_MonsterDetail>(@"Prefabs/GUI/Menu/Panel_monster_detail");
		// Kept hidden until a unit is picked in detailRoutine.
		this.monsterDetailParts_.gameObject.SetActive(false);
		this.craneDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneDetail>(@"Prefabs/GUI/Menu/Panel_Crane_Detail");
		yield return StartCoroutine(this.craneDetailParts_.InitializeParts(args));
		this.deckSelectParts_.SetButtonCB_CraneHolding(this.OnSelect_CraneHold);


		// サブ画面の登録
		this.commonWindow_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindow>(@"Prefabs/GUI/Battle/Panel_common_window");
		// Not awaited; the window is only shown later, when challenge is pressed.
		StartCoroutine(this.commonWindow_.InitializeParts(args));
		
		// ここから画面スタート
		StartCoroutine(this.execute());
	}

	protected override IEnumerator execute()
	{
		// The tutorial runs only after the base screen start finishes, and only when the master
		// row for it exists.
		yield return StartCoroutine (base.execute ());

        // チュートリアル
        if (!GetServer_UserDataMng.CheckTutorialPlayed(16))
        {
            //　マスターデータのtutorial_idへ対応
            Param_m_tutorial mTutorial = MasterData.getTutorialData(16);

            if (mTutorial != null)
            {
                Tutorial.Instance.execute(mTutorial.tutorial_id, null);
                // When the tutorial closes, OnTutorialEndCB records it as played.
                Tutorial.Instance.SetTutorialOnDisable(OnTutorialEndCB);
            }
        }
    }

    private void OnTutorialEndCB(int tutorialId)
    {
        // The callback gives a tutorial_id, which is mapped back to the master id used for the
        // played flag.
        Param_m_tutorial mTutorial = MasterData.getTutorialDataFromTutorialId(tutorialId);
        
        if(mTutorial != null)
        {
            LocalSaveData.Instance.UpdateTutorialPlayed(mTutorial.id);
        }

    }
    
    private IEnumerator getMatchingInfoRoutine ()
    {
        // Retries with no limit: on a negative error code the error window is shown and the loop
        // runs again without storing any info.
        while (this.matchinfInfo_ == null) {
            this.menuManager_.EnableLoadingIcon (true);
            yield return StartCoroutine (GetServer_MatchingInfoMng.GetServer_MatchingInfo(matchingType_));
            this.menuManager_.EnableLoadingIcon (false);

            if (WWWManager.Instance.getError () < 0) {
                yield return CommErrorWindow.Instance.errorCheck (WWWManager.Instance.getError ());
                continue;
            }

            this.matchinfInfo_ = GetServer_MatchingInfoMng.GetMatchingInfo ();
        }
        
        // RemoveEmptyEntries drops blanks, so "5,,10," gives {5, 10}; int.Parse throws on any
        // entry that is not a number.
        string[] rangeStr = this.matchinfInfo_.matching_range.Split (new string[]{ "," }, System.StringSplitOptions.RemoveEmptyEntries);
        this.matchingRange_ = System.Array.ConvertAll<string, int> (rangeStr, x => {
            return int.Parse (x);
        });
    }

	// 終了処理
	public override void FinalizeMenu(bool isFading)
	{
		// Hides the sub window opened in InitializeMenu and finalizes the parts created there.
		this.mainParts_.GetSubWindowObject().SetActive(false);
		this.deckSelectParts_.FinalizeParts();
		this.craneDetailParts_.FinalizeParts();
		this.commonWindow_.FinalizeParts();
	}

	//-- 各種ボタン処理
	public void OnButtonCB_SubWindowBack()
	{
		// 戻る
		this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.ColosseumSelect, null, FadeMng.eType.AllMask, false);
	}


	// ユニット詳細
	public void OnButton_SelectUnit (Param.UserUnit unit)
	{
		// Runs as a coroutine so the fades and the detail screen can span frames.
		StartCoroutine(this.detailRoutine(unit));
	}

	private IEnumerator detailRoutine (Param.UserUnit unit)
	{
		// The deck panel is swapped out behind the fade.
		yield return StartCoroutine(this.menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		// ユニット詳細に移動
		this.monsterDetailParts_.gameObject.SetActive(true);
        this.mainParts_.GetSubWindowObject().SetActive(false);
        this.deckSelectParts_.gameObject.SetActive(false);

		// Returns when the user leaves the detail screen.
		yield return StartCoroutine(this.monsterDetailParts_.MonsterDetailRoutine(unit, true));

		// ここに戻ってきたときの後処理
		this.deckSelectParts_.gameObject.SetActive(true);
        this.mainParts_.GetSubWindowObject().SetActive(true);
        this.monsterDetailParts_.gameObject.SetActive(false);

		// Deactivating the deck panel stops its coroutines, so they are started again here.
		this.deckSelectParts_.requestStartCoroutine();
		
		yield return StartCoroutine(this.menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	// マッチング
	public void OnButtonCB_ChallengeButton (int crane_id, int unit_party_num)
	{
		// Kept for the player properties, the start request and the battle args.
		this.craneId_ = crane_id;
		this.partyId_ = unit_party_num;
		deckSelectParts_.setButtonAnimationEnable(false);

		// Flags are reset before connecting so only callbacks from this attempt count.
		bPhotonConnected_ = false;
		bPhotonConnectFailed_ = false;
		PhotonNetwork.ConnectUsingSettings("1.0");
		StartCoroutine(matchingRoutine());
	}
	private IEnumerator matchingRoutine()
	{
		// 通信ウィンドウの設定
		commonWindow_.SetWindowMainText(textMsg_.getMessage(4204), textMsg_.getMessage(4203));
		commonWindow_.ChangePatten_1Button("common_button_01");
		commonWindow_.SetButtonCB(this.OnButton_CommonWindow_Interruption);
		commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg_.getMessage(4205));
		commonWindow_.transform.localPosition = Vector3.back * 100.0f;
		yield return StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
		commonWindow_.showLoadingIcon(true);
		
		// Stays -1 while matching goes on; any positive value is the message id for the retry
		// popup and ends the loop.
		int msgNum = -1;
		// Waits each frame for OnJoinedLobby or OnFailedToConnectToPhoton.
		while (!bPhotonConnected_) {
			if (bPhotonConnectFailed_) {
				msgNum = 4206;
				break;
			}
			yield return null;
		}
		
		// ここでカスタムプロパティをセットする
		setCustomProperty();
		
		// マッチングスタート
		bMatching_ = false;
		matchingCount_ = 0;
		bApplicationPause_ = false;
		// The timeout is measured from here, after the connect wait.
		float startTime = Time.time;
		while (msgNum < 0) {
			yield return null;
			
			// A new join or create request is issued only when none is outstanding.
			if (!bMatching_) {
				startMatching();
			}
			else {
				// A full two-player room means an opponent was found.
				if (PhotonNetwork.inRoom && PhotonNetwork.room.playerCount == 2) {
					Debug.Log("Matching!!!");
					StartCoroutine(readyRoutine());

					yield break;
				}
			}
			
			// マッチング失敗したら、即時抜ける
			float match_wait = SettingData.MATCHING_WAIT;
			// After SettingData.MATCHING_WAIT seconds, Upper_Rank_Win moves to a battle with a
			// dummy opponent, while the Lose type gives up with 4209.
			if (Time.time - startTime > match_wait) {

				if (this.matchingType_ == CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Upper_Rank_Win) {
					this.StartCoroutine(this.readyRoutine_Dummy());

					// ダミー
					yield break;
				}else{
					msgNum = 4209;
				}
			}
			
			// ルーム解除していたら
			if (!PhotonNetwork.connected) {
				msgNum = 4209;
			}
			
			// はじかれたら
			if (bApplicationPause_) {
				msgNum = 4210;
			}
		}
		
		// リトライ
		if (msgNum > 0) {
			// Every failure, timeout included, ends in the Yes/No retry popup.
			this.openRetry(msgNum);
		}
	}

	private void openRetry (int msgNum)
	{
		// Leaving the room keeps the next attempt from starting inside the old one.
		if (PhotonNetwork.inRoom) {
			PhotonNetwork.LeaveRoom();
		}
		commonWindow_.showLoadingIcon(false);
		commonWindow_.SetWindowMainText(textMsg_.getMessage(msgNum), string.Empty);
		commonWindow_.ChangePatten_2Button();
		// Yes and No are both routed to OnButton_CommonWindow_Retry.
		commonWindow_.SetButtonCB(this.OnButton_CommonWindow_Retry);
		commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg_.getMessage(4207));
		commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg_.getMessage(4208));
		commonWindow_.transform.localPosition = Vector3.back * 100.0f;
		StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
	}
	
	private void startMatching()
	{
		// Upper_Rank_Win tries one join per range entry; Lose tries a single join before creating
		// a room.
		int matching_count_max = 0;
		switch (this.matchingType_) {
			case CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Upper_Rank_Win:
				matching_count_max = this.matchingRange_.Length;
				break;
			case CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Lose:
				matching_count_max = 1;
				break;
		}
		
		// With range {10, 20, 30}: joins are tried for 10, 20 and 30, each failure advancing
		// matchingCount_, then a room is created with 10.
		if (matchingCount_ >= matching_count_max) {
			// CreateRoom
			
			RoomOptions roomOptions = new RoomOptions() {maxPlayers = 2};
			switch (this.matchingType_) {
				case CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Upper_Rank_Win:
					matchingValue_ = matchingRange_[0];
					// Listing Type and Value for the lobby lets other players' JoinRandomRoom
					// filter on them.
					roomOptions.customRoomPropertiesForLobby = new string[]{"Type", "Value"};
					// Upper_Rank_Win rooms use the server's matching_type as "Type"; Lose rooms
					// use the enum value, so each side filters on the same pair it publishes.
					roomOptions.customRoomProperties = new ExitGames.Client.Photon.Hashtable(){
						{"Type", this.matchinfInfo_.matching_type},
						{"Value", matchingValue_}};
					Debug.Log("CreateRoom : Matching_Type_From_Server_Ids," + matchingValue_);
					break;
				case CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Lose:
					roomOptions.customRoomPropertiesForLobby = new string[]{"Type", "Value"};
					roomOptions.customRoomProperties = new ExitGames.Client.Photon.Hashtable(){
						{"Type", (int)this.matchingType_},
						{"Value", matchingValue_}};
					Debug.Log("CreateRoom : Matching_Type_Private_Word," + matchingValue_);
					break;
			}
			// The room is named after this user's auid; after creation bMatching_ stays true, so
			// the loop only waits for a second player or the timeout.
			PhotonNetwork.CreateRoom(GetServer_UserDataMng.GetUserData().auid.ToString(),roomOptions, TypedLobby.Default);
		} else {

			ExitGames.Client.Photon.Hashtable expected = null;
			switch (this.matchingType_) {
				case CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Upper_Rank_Win:
					matchingValue_ = matchingRange_[matchingCount_];
					// Only rooms whose Type and Value both match, and which hold at most two
					// players, are candidates.
					expected = new ExitGames.Client.Photon.Hashtable (){{"Type", this.matchinfInfo_.matching_type}, {"Value", matchingValue_}};
					Debug.Log ("JoinRandomRoom : Matching_Type_Collation_Order_Avg_Party_Lv," + matchingValue_);
					break;
				case CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Lose:
					expected = new ExitGames.Client.Photon.Hashtable (){{"Type", (int)this.matchingType_}, {"Value", matchingValue_}};
					Debug.Log ("JoinRandomRoom : Matching_Type_Private_Word," + matchingValue_);
					break;
			}
			PhotonNetwork.JoinRandomRoom(expected, 2);
		}
		// Cleared only by OnPhotonRandomJoinFailed.
		bMatching_ = true;
	}
	
	//photonコールバック
	void OnFailedToConnectToPhoton()
	{
		// Photon callbacks are found by name on this component; each only sets the flags read by
		// matchingRoutine.
		bPhotonConnectFailed_ = true;
	}
	void OnJoinedLobby()
	{
		bPhotonConnected_ = true;
	}
	void OnPhotonRandomJoinFailed()
	{
		// 次の範囲に
		matchingCount_++;
		
		bMatching_ = false;
	}
	void OnJoinedRoom()
	{
		// Joining a room only logs; matchingRoutine detects the match by polling playerCount.
		Debug.Log("!!! joining thisside party id = " + partyId_);
	}
	
	private void setCustomProperty ()
	{
		// The opponent's readyRoutine reads auid, craneId and partyId from these properties.
		userProperties_ = new ExitGames.Client.Photon.Hashtable(){
			{"phase", 0},
			{"auid", auid_},
			{"craneId", craneId_},
			{"partyId", partyId_}
		};
		PhotonNetwork.player.SetCustomProperties(this.userProperties_);
	}
	
	private IEnumerator readyRoutine ()
	{
		// Input stays blocked until the battle transition or a retry; each exit path below turns
		// it back on.
		Input.enable = false;

		yield return StartCoroutine (commonWindow_.DisapperCommonWindowPopUp ("out"));
		
		// 相手の処理が終わるまで待つ（長くなる場合切り離す）
		// ネットが切り離されたなら飛ばす
		if (!PhotonNetwork.connected) {
			Input.enable = true;
			bPhotonConnected_ = false;
			this.openRetry(4209);
			yield break;
		}
		// Closing the room keeps a third player from joining.
		PhotonNetwork.room.open = false;
		
		ExitGames.Client.Photon.Hashtable enemyProperties = null;
		// Polls each frame until the other player's properties contain auid; if that player leaves
		// first, the retry popup opens.
		while (enemyProperties == null) {
			if (PhotonNetwork.room.playerCount < 2) {
				Input.enable = true;
				this.openRetry(4209);
				yield break;
			}
			foreach (PhotonPlayer pp in PhotonNetwork.otherPlayers) {
				if (pp.customProperties.ContainsKey("auid")) {
					enemyProperties = pp.customProperties;
					Debug.Log("!!! muching opposite party id = " + enemyProperties["partyId"]);
					break;
				}
			}
			yield return null;
		}
		// 自分と相手が同じばあい、抜けます
		if ((int)userProperties_["auid"] == (int)enemyProperties["auid"]) {
			Input.enable = true;
			bPhotonConnected_ = false;
			PhotonNetwork.Disconnect();
			this.openRetry(4209);
			yield break;
		}
		
		// The connection is checked again because the property wait can take several frames.
		if (!PhotonNetwork.connected) {
			Input.enable = true;
			bPhotonConnected_ = false;
			this.openRetry(4209);
			yield break;
		}
		
		// 通信いろいろ
		this.menuManager_.showLoadingIcon(true);
		// Both players' party and crane ids go to the server; the Lose type sends 0 for range and
		// value.
		WWWManager wwwMng = WWWManager.Instance;
		wwwMng.initRequest();
		wwwMng.addPostParameter("u_unit_party_id", partyId_.ToString());
		wwwMng.addPostParameter("u_crane_id", craneId_.ToString());
		wwwMng.addPostParameter("enemy_u_user_auid", ((int)enemyProperties["auid"]).ToString());
		wwwMng.addPostParameter("enemy_u_unit_party_id", ((int)enemyProperties["partyId"]).ToString());
		wwwMng.addPostParameter("enemy_u_crane_id", ((int)enemyProperties["craneId"]).ToString());
		wwwMng.addPostParameter("use_matching_type", ((int)this.matchingType_).ToString());
		switch (this.matchingType_) {
			case CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Upper_Rank_Win:
				wwwMng.addPostParameter("use_matching_range", this.matchingValue_.ToString());
				wwwMng.addPostParameter("use_matching_value", this.matchingValue_.ToString());
				break;
			case CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Lose:
				wwwMng.addPostParameter("use_matching_range", "0");
				wwwMng.addPostParameter("use_matching_value", "0");
				break;
		}

		// リクエスト
		wwwMng.sendRequest(URL.COLOSSEUM_START);
		// The request is polled once per frame.
		while (!wwwMng.isDone()) {
			yield return null;
		}
		this.menuManager_.showLoadingIcon(false);
		
		// 通信エラーならリトライも何もない
		if (wwwMng.getError() < 0) {
			Input.enable = true;
			this.openRetry(4209);
			yield break;
		}
		
		// 接続がなかったらもう終了
		if (!PhotonNetwork.connected) {
			Input.enable = true;
			bPhotonConnected_ = false;
			this.openRetry(4209);
			yield break;
		}
		
		// データの解析
		Param.EnemyUserData[] enemyUserData;
		// The first entry of enemy_user_data becomes the opponent in the battle args.
		JsonParamBase.parce_basic(out enemyUserData, wwwMng.getResponseBody(), "enemy_user_data");
		if (enemyUserData == null || enemyUserData.Length == 0) {
			Input.enable = true;
			this.openRetry(4209);
			yield break;
		}
		LocalSaveData.Instance.savePhotonRoomName(38);
		
		// もし戦闘を開始したなら、原因を特定する
		userProperties_ ["phase"] = 1;
		PhotonNetwork.player.SetCustomProperties(this.userProperties_);
		
		// プレイヤーの情報を保存
		{
			// The chosen party is saved so the team scroll starts on it next time.
			LocalSaveData.Instance.lastSelectTeamIdx_ = this.partyId_;

			// 最終選択の保存
			LocalSaveData.Instance.save();
		}

		Hashtable args = new Hashtable();
		Debug.Log("!!! muching thisside party id = " + partyId_);
		args.Add("party_id", partyId_);
		args.Add("crane_id", craneId_);
		args.Add("Scene", Part_Battle.eState.Colosseum);
		args.Add("EnemyUserData", enemyUserData[0]);
		UIBattleAreaInfoController.SetQuestName (string.Empty);
		args.Add ("MatchingType", (int)this.matchingType_);
		// friend_auid comes from the opponent's Photon properties.
		args.Add("friend_auid", (int)enemyProperties["auid"]);


		((Fade_BattleStart)GameObject.Find ("FadeMng").GetComponent<FadeMng> ().getFade (FadeMng.eType.BattleStart)).ResetFade ();
		this.menuManager_.PartRequestTransition (PartManager.ePart.Battle, args, FadeMng.eType.BattleStart, false);

		Input.enable = true;
	}

	private IEnumerator readyRoutine_Dummy ()
	{
		// There is no opponent in a dummy battle, so the connection is not needed.
		PhotonNetwork.Disconnect();

		Input.enable = false;
		yield return StartCoroutine (commonWindow_.DisapperCommonWindowPopUp ("out"));



		// 通信いろいろ
		this.menuManager_.showLoadingIcon(true);
		WWWManager wwwMng = WWWManager.Instance;
		wwwMng.initRequest();
		wwwMng.addPostParameter("u_unit_party_id", this.partyId_.ToString());
		wwwMng.addPostParameter("u_crane_id", this.craneId_.ToString());
		// Zeros stand in for every enemy field, while range and value carry the entry last tried.
		wwwMng.addPostParameter("enemy_u_user_auid", "0");
		wwwMng.addPostParameter("enemy_u_unit_party_id", "0");
		wwwMng.addPostParameter("enemy_u_crane_id", "0");
		wwwMng.addPostParameter("use_matching_type", ((int)this.matchingType_).ToString());
		wwwMng.addPostParameter("use_matching_range", this.matchingValue_.ToString());
		wwwMng.addPostParameter("use_matching_value", this.matchingValue_.ToString());

		// リクエスト
		wwwMng.sendRequest(URL.COLOSSEUM_START);
		while (!wwwMng.isDone()) {
			yield return null;
		}
		this.menuManager_.showLoadingIcon(false);

		// 通信エラーならリトライも何もない
		if (wwwMng.getError() < 0) {
			Input.enable = true;
			this.openRetry(4209);
			yield break;
		}

		// データの解析
		Param.EnemyUserData[] enemyUserData;
		JsonParamBase.parce_basic(out enemyUserData, wwwMng.getResponseBody(), "enemy_user_data");
		if (enemyUserData == null || enemyUserData.Length == 0) {
			Input.enable = true;
			this.openRetry(4209);
			yield break;
		}

		// もし戦闘を開始したなら、原因を特定する
		userProperties_ ["phase"] = 1;
		
		// プレイヤーの情報を保存
		{
			LocalSaveData.Instance.lastSelectTeamIdx_ = this.partyId_;
			
			// 最終選択の保存
			LocalSaveData.Instance.save();
		}
		
		Hashtable args = new Hashtable();
		Debug.Log("!!! muching thisside party id = " + partyId_);
		args.Add("party_id", partyId_);
		args.Add("crane_id", craneId_);
		args.Add("Scene", Part_Battle.eState.Colosseum);
		args.Add("EnemyUserData", enemyUserData[0]);
		UIBattleAreaInfoController.SetQuestName (string.Empty);
		args.Add ("MatchingType", (int)this.matchingType_);
		// With no Photon opponent, friend_auid comes from the server's enemy data, and is_dummy
		// marks the battle.
		args.Add("friend_auid", enemyUserData[0].auid);
		args.Add("is_dummy", "1");

		((Fade_BattleStart)GameObject.Find ("FadeMng").GetComponent<FadeMng> ().getFade (FadeMng.eType.BattleStart)).ResetFade ();
		this.menuManager_.PartRequestTransition (PartManager.ePart.Battle, args, FadeMng.eType.BattleStart, false);
		
		Input.enable = true;
	}

	public void OnButton_CommonWindow_Interruption (MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		Sound.Instance.playSe(eSe.c_se2, false, 1.0f);

		// リトライ
		if (PhotonNetwork.inRoom) {
			PhotonNetwork.LeaveRoom();
		}
		// The disconnect runs even when not in a room, so the next challenge starts a fresh
		// connection.
		PhotonNetwork.Disconnect();
		
		// Stops matchingRoutine, and with it every other coroutine started on this component.
		StopAllCoroutines();
		commonWindow_.showLoadingIcon(false);
		deckSelectParts_.setButtonAnimationEnable(true);
		StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
	}

	void OnApplicationPause (bool pauseStatus)
	{
		// Only going into the background acts: the connection is dropped and the flag makes
		// matchingRoutine end with 4210.
		if (pauseStatus) {
			if (PhotonNetwork.connected) {
				PhotonNetwork.Disconnect();
			}
			bApplicationPause_ = true;
		}
	}
	
	public void OnButton_CommonWindow_Retry (MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		if (buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes) {
            Sound.Instance.playSe(eSe.c_se1, false, 1.0f);
            // もし切断されたら再接続
            if (!PhotonNetwork.connected && !PhotonNetwork.connecting) {
				bPhotonConnected_ = false;
			}
			// When still connected, matchingRoutine's connect wait passes at once and matching
			// resumes on the same connection.
			if (!bPhotonConnected_) {
				bPhotonConnectFailed_ = false;
				PhotonNetwork.ConnectUsingSettings("1.0");
			}
			StartCoroutine(matchingRoutine());
		} else {
            Sound.Instance.playSe(eSe.c_se2, false, 1.0f);
            // No disconnects and gives the deck panel back its button animation.
            PhotonNetwork.Disconnect();
			deckSelectParts_.setButtonAnimationEnable(true);
			StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
		}
	}



	// クレーン詳細
	protected IEnumerator craneDetail (Param.UserCrane crane)
	{
		// The same panel swap as detailRoutine, but with the crane detail screen.
		yield return StartCoroutine(this.menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		// クレーン詳細に移動
		this.craneDetailParts_.gameObject.SetActive(true);
		this.mainParts_.GetSubWindowObject().SetActive(false);
		this.deckSelectParts_.gameObject.SetActive(false);
		

		yield return StartCoroutine(this.craneDetailParts_.setDetail(crane, false, false));
		yield return StartCoroutine(this.menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		// Waits for the user to close the detail screen.
		yield return StartCoroutine(this.craneDetailParts_.wait(false));
		yield return StartCoroutine(this.menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		// Runs behind the fade-out before the panel is finalized.
		yield return StartCoroutine(this.craneDetailParts_.updateLock());
		this.craneDetailParts_.FinalizeParts();
		
		// ここに戻ってきたときの後処理
		this.deckSelectParts_.gameObject.SetActive(true);
		this.mainParts_.GetSubWindowObject().SetActive(true);
		this.craneDetailParts_.gameObject.SetActive(false);
		
		// The deck panel was deactivated, so its coroutines are started again.
		this.deckSelectParts_.requestStartCoroutine();
		
		yield return StartCoroutine(this.menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	private void OnSelect_CraneHold (Param.UserCrane crane)
	{
		// Wired in InitializeMenu as the deck panel's crane-holding callback.
		StartCoroutine(this.craneDetail(crane));
	}
}
