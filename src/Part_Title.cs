/*
 * Runs the title screen, from building its UI to handing control to the next part. setup
 * instantiates the title panel and its popup windows, then starts a back-key watcher and execute,
 * which resolves the API address and loads local save data. execute then waits for a tap, enforces
 * terms agreement, obtains an access token or registers a new uuid, loads user data and chooses
 * between a battle re-entry, a retry prompt, a scenario, a resource download or the menu. Button
 * callbacks mostly start short coroutines that set flags such as bTaped_ or
 * isInheritWindowButtonPush_, which the waiting coroutines poll once per frame.
 */
using System.Collections;
using UnityEngine;

public class Part_Title : PartBase
{
	/// <summary>
	/// Root of the instantiated title panel; labels, the contact button and the banner anchor are
	/// all found beneath it.
	/// </summary>
	private GameObject title_;

	/// <summary>
	/// One common window shared by the quit, retry, delete, inherit, take-over and notice prompts;
	/// each use sets text, button pattern and callback again before appearing, so whichever prompt
	/// configured it last owns the answer.
	/// </summary>
	private MenuParts_CommonWindow windowParts_;

	private MenuParts_SupportWindow supportParts_;

	private MenuParts_TermsWindow termsParts_;

	private MenuParts_WebViewWindow webViewParts_;

	private MenuParts_TakeOverInWindow takeOverInParts_;

	/// <summary>
	/// Set when GetAccessToken leaves error -420002; touch_start then asks whether to start a new
	/// game instead of failing.
	/// </summary>
	private bool isInherited_;

	/// <summary>
	/// Raised by InheritWarning only after its popup has closed; InheritNewGameRoutine polls it and
	/// clears it again.
	/// </summary>
	private bool isInheritWindowButtonPush_;

	/// <summary>
	/// Answer to the new-game prompt; once true, touch_start no longer shows the prompt on later
	/// taps.
	/// </summary>
	private bool isInheritNewGameConfirm_;

	/// <summary>
	/// When true, OnDestroyCB fetches friend, mail, mission and event data before passing args on
	/// to the next part.
	/// </summary>
	private bool isToBattleDicrect;

	/// <summary>
	/// Written into the save data when a new uuid is saved, and in OnDestroyCB when it is true and
	/// the saved flag is still false.
	/// </summary>
	private bool isSeeniOSNoahAdIDDialog_;

	/// <summary>
	/// Set by the start button; several loops wait for it and clear it to require a fresh tap after
	/// an error or declined terms.
	/// </summary>
	private bool bTaped_;

	private UILabel userId_;

	private GameObject Button_ContactUs_;

	/// <summary>
	/// Starting and stopping by string name is what lets StopCoroutine find the running instance; a
	/// pause stops the wait and each resume starts a new one.
	/// </summary>
	private void OnApplicationPause(bool flag)
	{
		if (flag)
		{
			StopCoroutine("NoahConnectWaitRoutine");
		}
		else
		{
			StartCoroutine("NoahConnectWaitRoutine");
		}
	}

	/// <summary>
	/// Waits a frame, then polls until NoahHandler reports that the resume connect and commit
	/// ended, and draws the banner only if it is enabled.
	/// </summary>
	private IEnumerator NoahConnectWaitRoutine()
	{
		yield return null;
		NoahHandler.NoahDebugLog("Part_Title:Resume:ConnectWaitStart");
		while (!NoahHandler.Instance.IsResumeConnectAndCommitEnded)
		{
			yield return null;
		}
		NoahHandler.NoahDebugLog("Banner Draw : " + NoahHandler.Instance.NoahEnableShowBannerView());
		if (NoahHandler.Instance.NoahEnableShowBannerView())
		{
			DrawTitleNoahBanner();
		}
		NoahHandler.NoahDebugLog("Part_Title:Resume:ConnectWaitEnd");
	}

	/// <summary>
	/// Creates every window before starting execute, because execute and checkBackButton use
	/// windowParts_, supportParts_ and termsParts_ right away; the InitializeParts coroutines are
	/// started but not awaited.
	/// </summary>
	public override IEnumerator setup(Hashtable args)
	{
		GameObject sound = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Sound"));
		sound.name = "Sound";
		title_ = (GameObject)Object.Instantiate(Resources.Load("Prefabs/GUI/Title/Panel_Title"));
		Utility.setParent(title_, base.uiRoot.transform);
		isInherited_ = false;
		isInheritWindowButtonPush_ = false;
		isInheritNewGameConfirm_ = false;
		GameObject objWindow = (GameObject)Object.Instantiate(Resources.Load("Prefabs/GUI/Battle/Panel_common_window"));
		Utility.setParent(objWindow, base.uiRoot.transform);
		windowParts_ = objWindow.AddComponent<MenuParts_CommonWindow>();
		StartCoroutine(windowParts_.InitializeParts(null));
		// Hashtable.Add throws if "Title" is already in args; the flag is passed to the support
		// window's initialization.
		args.Add("Title", true);
		GameObject objSupport = (GameObject)Object.Instantiate(Resources.Load("Prefabs/GUI/Menu/Panel_Menu_window"));
		Utility.setParent(objSupport, base.uiRoot.transform);
		supportParts_ = objSupport.AddComponent<MenuParts_SupportWindow>();
		StartCoroutine(supportParts_.InitializeParts(args));
		supportParts_.SetButtonCB_WindowBack(OnButton_SupportWindow_Back);
		GameObject objTerms = (GameObject)Object.Instantiate(Resources.Load("Prefabs/GUI/Title/Panel_Term_window"));
		Utility.setParent(objTerms, base.uiRoot.transform);
		termsParts_ = objTerms.AddComponent<MenuParts_TermsWindow>();
		StartCoroutine(termsParts_.InitializeParts(null));
		termsParts_.SetButtonCB(OnButton_TermsWindow);
		// The id label stays blank until execute finds a stored auid.
		userId_ = title_.transform.Find("Label").GetComponent<UILabel>();
		userId_.text = string.Empty;
		string version = "Ver." + WWWManager.appVersion;
		title_.transform.Find("Label_AppVer").GetComponent<UILabel>().text = version;
		Button_ContactUs_ = title_.transform.Find("Button_ContactUs").gameObject;
		StartCoroutine(checkBackButton());
		// Neither coroutine is awaited and setup ends immediately, so the part manager continues
		// while the title flow runs on its own.
		StartCoroutine(execute());
		yield break;
	}

	/// <summary>
	/// Runs for the component's lifetime. Escape opens the quit prompt only while input is enabled
	/// and none of the three checked windows is active, and waiting for the popup to appear
	/// prevents a second prompt in the same frame; OnButton_EndApp handles the answer.
	/// </summary>
	private IEnumerator checkBackButton()
	{
		while (true)
		{
			if (Input.GetKeyUp(KeyCode.Escape) && Input.enable && !isOpenWindow())
			{
				Sound.Instance.playSe(eSe.c_se1);
				TextMessage txt = TextMessage.Instance;
				windowParts_.SetWindowMainText(txt.getMessage(50003));
				windowParts_.ChangePatten_2Button();
				windowParts_.SetButtonCB(OnButton_EndApp);
				windowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, txt.getMessage(50004));
				windowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, txt.getMessage(50005));
				yield return StartCoroutine(windowParts_.AppearCommonWindowPopUp());
			}
			yield return null;
		}
	}

	/// <summary>
	/// Only the common, support and terms windows are checked; the web view and take-over windows
	/// are not included.
	/// </summary>
	private bool isOpenWindow()
	{
		return windowParts_.gameObject.activeSelf || supportParts_.gameObject.activeSelf || termsParts_.gameObject.activeSelf;
	}

	private IEnumerator execute()
	{
		URLObject.Instance.server_url_ = URLObject.ServerURL.Product;
		// A value ending in ".json" is fetched to resolve API_ADDR; any other value is used
		// directly as the API address.
		if (URL.GET_ACCESS_URL.EndsWith(".json"))
		{
			yield return StartCoroutine(NetworkUtility.getAccessURL());
			// An unresolved address shows error -16, opens the store, then starts a fresh execute
			// and ends this one, so the whole flow restarts from the top.
			if (string.IsNullOrEmpty(URL.API_ADDR))
			{
				yield return CommErrorWindow.Instance.errorCheck(-16, Error_Setting.eErrorAnswer.NoAction);
				yield return StartCoroutine(NetworkUtility.openStore());
				StartCoroutine(execute());
				yield break;
			}
		}
		else
		{
			URL.API_ADDR = URL.GET_ACCESS_URL;
		}
		if (URLObject.Instance.server_url_ == URLObject.ServerURL.Product)
		{
			PhotonNetwork.PhotonServerSettings.AppID = "YOUR_PHOTON_APP_ID";
		}
		// Loads the save before auid_ and uuid_ are read below.
		LocalSaveData.Instance.load();
		Sound.Instance.playBgm(eBgm.m_bgm1);
		if (!string.IsNullOrEmpty(LocalSaveData.Instance.auid_))
		{
			userId_.text = "ID: " + LocalSaveData.Instance.auid_;
			Button_ContactUs_.SetActive(true);
		}
		setupButton(title_);
		if (!string.IsNullOrEmpty(LocalSaveData.Instance.auid_))
		{
			NoahHandler.Instance.NoahSetGUID(LocalSaveData.Instance.auid_);
		}
		// The banner is drawn after a four-second delay, while the reward view is shown
		// immediately.
		StartCoroutine(StartUpNoahBannerDrawRoutine());
		NoahHandler.Instance.NoahShowRewardView(0f, 0f, NoahUnity.Noah.RewardEffect.xeffect_leftToRight);
		// First gate: nothing proceeds until the start button sets bTaped_.
		while (!bTaped_)
		{
			yield return null;
		}
		// Terms must be accepted before any uuid is registered or a token requested.
		yield return StartCoroutine(termsRoutine());
		WWWManager wwwMng = WWWManager.Instance;
		// With a stored uuid it requests an access token, otherwise it registers a new uuid. Error
		// -420002 only marks the account as inherited and ends the loop. An Android plugin
		// exception or any other negative error shows an error, waits for another tap and loops
		// again; the exception branch has no break, so it also repeats.
		while (true)
		{
			Input.enable = false;
			partManager.showLoadingIcon(true);
			if (!string.IsNullOrEmpty(LocalSaveData.Instance.uuid_))
			{
				WWWManager.uuid = LocalSaveData.Instance.uuid_;
				yield return StartCoroutine(NetworkUtility.GetAccessToken());
				if (wwwMng.getError() == -420002)
				{
					isInherited_ = true;
				}
			}
			else
			{
				yield return StartCoroutine(GetNewUUIDAndSavingRoutine());
			}
			partManager.showLoadingIcon(false);
			Input.enable = true;
			if (CallAndroidPlugins.isException)
			{
				yield return CommErrorWindow.Instance.errorCheck(-1);
				bTaped_ = false;
				while (!bTaped_)
				{
					yield return null;
				}
			}
			else
			{
				if (!isInherited_ && wwwMng.getError() < 0)
				{
					yield return CommErrorWindow.Instance.errorCheck(wwwMng.getError());
					bTaped_ = false;
					while (!bTaped_)
					{
						yield return null;
					}
					continue;
				}
				break;
			}
		}
		// Handles the inherited-account prompt, then loads all user data from the server.
		yield return StartCoroutine(touch_start());
		LocalSaveData saveData = LocalSaveData.Instance;
		// Any pending photon battle result is reported before the saved battle state is examined.
		yield return StartCoroutine(clearPhotonBattleSave());
		// A resume is considered when pre_battle_ exists or battle_ has a nonzero state. Each
		// tutorial pair means a tutorial was started but not finished; for example, tutorial 2
		// played and 3 not played forces ChangeToBattle(true).
		if (saveData.pre_battle_ != null || (saveData.battle_ != null && saveData.battle_.state != 0))
		{
			yield return StartCoroutine(MasterData.loadTutorial());
			bool isBattleTutorial = false;
			if (GetServer_UserDataMng.CheckTutorialPlayed(2) && !GetServer_UserDataMng.CheckTutorialPlayed(3))
			{
				isBattleTutorial = true;
			}
			else if (GetServer_UserDataMng.CheckTutorialPlayed(4) && !GetServer_UserDataMng.CheckTutorialPlayed(5))
			{
				isBattleTutorial = true;
			}
			else if (GetServer_UserDataMng.CheckTutorialPlayed(17) && !GetServer_UserDataMng.CheckTutorialPlayed(8))
			{
				isBattleTutorial = true;
			}
			if (isBattleTutorial)
			{
				yield return StartCoroutine(ChangeToBattle(true));
				yield break;
			}
			// If no tutorial battle applies, having played tutorial 7 shows the retry prompt;
			// otherwise execution falls through to the menu.
			if (GetServer_UserDataMng.CheckTutorialPlayed(7))
			{
				// Started without waiting; from here the popup callbacks decide between battle and
				// menu.
				StartCoroutine(WindowRetryBattle());
				yield break;
			}
		}
		yield return StartCoroutine(ChangeToMenu());
	}

	private IEnumerator StartUpNoahBannerDrawRoutine()
	{
		yield return new WaitForSeconds(4f);
		DrawTitleNoahBanner();
	}

	/// <summary>
	/// Clears the uuid and requests a new one. On a negative error or Android exception it stops
	/// without touching the save, and callers inspect getError and isException afterwards. On
	/// success it creates a fresh save marked as terms agreed, with crane options 0, then saves and
	/// clears the displayed id.
	/// </summary>
	private IEnumerator GetNewUUIDAndSavingRoutine()
	{
		WWWManager.uuid = string.Empty;
		yield return StartCoroutine(NetworkUtility.GetUUID());
		if (WWWManager.Instance.getError() < 0)
		{
			yield break;
		}
		yield return StartCoroutine(NetworkUtility.resetReceipt());
		if (CallAndroidPlugins.isException)
		{
			yield break;
		}
		LocalSaveData.CreateInstance();
		LocalSaveData.Instance.setTermsAgreed();
		LocalSaveData.Instance.uuid_ = WWWManager.uuid;
		LocalSaveData.Instance.craneCtrlOption_.setButtonPlacement(0);
		LocalSaveData.Instance.craneCtrlOption_.setSideCtrlType(0);
		LocalSaveData.Instance.craneCtrlOption_.setDownCtrlType(0);
		LocalSaveData.Instance.seeniOSNoahAdIDAttentionDialog_ = isSeeniOSNoahAdIDDialog_;
		LocalSaveData.Instance.save();
		userId_.text = string.Empty;
	}

	/// <summary>
	/// Fetches the user data sets one after another with input disabled, then copies the server
	/// auid and name into the save and into WWWManager.auid and saves.
	/// </summary>
	private IEnumerator LoadingUserServerData()
	{
		Input.enable = false;
		partManager.showLoadingIcon(true);
		yield return StartCoroutine(GetServer_HelperMng.GetServer_HelperDataInfo());
		yield return StartCoroutine(GetServer_UserDataMng.GetServer_UserData());
		yield return StartCoroutine(GetServer_UserItemMng.GetServer_UserItem());
		yield return StartCoroutine(GetServer_UserQuestMng.GetServer_UserQuest());
		yield return StartCoroutine(GetServer_UserUnitMng.GetServer_UserUnits());
		yield return StartCoroutine(GetServer_UserUnitMng.GetServer_UserUnitParty());
		yield return StartCoroutine(GetServer_UserCraneMng.GetServer_UserCrane());
		yield return StartCoroutine(GetServer_UserBaseMng.GetServer_UserBase());
		yield return StartCoroutine(GetServer_WebViewURLMng.GetServer_WebViewURL());
		yield return StartCoroutine(GetServer_BattleHelperMng.GetServer_BattleHelperList());
		yield return StartCoroutine(GetServer_FunctionStatusMng.GetServer_FunctionStatus());
		yield return StartCoroutine(GetServer_UserFriendMng.GetServer_UserFriendList());
		partManager.showLoadingIcon(false);
		LocalSaveData.Instance.auid_ = GetServer_UserDataMng.GetUserData().auid.ToString();
		WWWManager.auid = LocalSaveData.Instance.auid_;
		LocalSaveData.Instance.userName_ = GetServer_UserDataMng.GetUserData().name;
		LocalSaveData.Instance.save();
		Input.enable = true;
	}

	/// <summary>
	/// Chooses message 50009 when either saved battle is in the Mine state and 50000 otherwise; Yes
	/// resumes the battle and No moves on to the delete confirmation.
	/// </summary>
	private IEnumerator WindowRetryBattle()
	{
		windowParts_.ChangePatten_2Button();
		windowParts_.SetButtonCB(OnButton_ResumeBattle);
		LocalSaveData saveData = LocalSaveData.Instance;
		if ((saveData.pre_battle_ != null && saveData.pre_battle_.scene == Part_Battle.eState.Mine) || (saveData.battle_ != null && saveData.battle_.state == Part_Battle.eState.Mine))
		{
			windowParts_.SetWindowMainText(TextMessage.Instance.getMessage(50009));
		}
		else
		{
			windowParts_.SetWindowMainText(TextMessage.Instance.getMessage(50000));
		}
		windowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage(50001));
		windowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage(50002));
		yield return StartCoroutine(windowParts_.AppearCommonWindowPopUp());
	}

	private void OnButton_ResumeBattle(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine(ResumeBattle(buttonType));
	}

	private IEnumerator ResumeBattle(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		switch (buttonType)
		{
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes:
			Sound.Instance.playSe(eSe.c_se1);
			yield return StartCoroutine(windowParts_.DisapperCommonWindowPopUp());
			// Setting this flag makes OnDestroyCB refresh the extra server data before the battle
			// part starts.
			isToBattleDicrect = true;
			yield return StartCoroutine(ChangeToBattle());
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_No:
			Sound.Instance.playSe(eSe.c_se2);
			yield return StartCoroutine(windowParts_.DisapperCommonWindowPopUp());
			StartCoroutine(WindowConfirmDeleteBattleData());
			break;
		}
	}

	/// <summary>
	/// The retry and delete prompts hand control back and forth, so the player returns to the retry
	/// prompt until one of them is answered with Yes.
	/// </summary>
	private IEnumerator WindowConfirmDeleteBattleData()
	{
		windowParts_.ChangePatten_2Button();
		windowParts_.SetButtonCB(OnButton_ConfirmDeleteBattleData);
		windowParts_.SetWindowMainText(TextMessage.Instance.getMessage(50010));
		windowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage(50001));
		windowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage(50002));
		yield return StartCoroutine(windowParts_.AppearCommonWindowPopUp());
	}

	private void OnButton_ConfirmDeleteBattleData(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine(ConfirmDeleteBattleData(buttonType));
	}

	private IEnumerator ConfirmDeleteBattleData(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		switch (buttonType)
		{
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes:
			Sound.Instance.playSe(eSe.c_se1);
			// Input stays disabled while the server cancel retries; only after it finishes are
			// both saved battle slots cleared and saved, and then the menu is opened.
			Input.enable = false;
			yield return StartCoroutine(BattleCancel());
			LocalSaveData.Instance.battle_ = null;
			LocalSaveData.Instance.pre_battle_ = null;
			LocalSaveData.Instance.save();
			Input.enable = true;
			yield return StartCoroutine(windowParts_.DisapperCommonWindowPopUp());
			yield return StartCoroutine(ChangeToMenu());
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_No:
			Sound.Instance.playSe(eSe.c_se2);
			yield return StartCoroutine(windowParts_.DisapperCommonWindowPopUp());
			StartCoroutine(WindowRetryBattle());
			break;
		}
	}

	/// <summary>
	/// Reads the stored result type, takes the room id from clearPhotonRoomName and posts that id
	/// as battle_time_sec with battle_result -1 to the URL chosen by type. Types other than 38, 52,
	/// 47 and 53 end without a request.
	/// </summary>
	private IEnumerator clearPhotonBattleSave()
	{
		int photon_result_type = LocalSaveData.Instance.photon_battle_result_type;
		int cleared_photon_room_id = LocalSaveData.Instance.clearPhotonRoomName();
		if (cleared_photon_room_id == 0)
		{
			yield return 0;
		}
		string send_url = string.Empty;
		switch (photon_result_type)
		{
		case 38:
			send_url = URL.COLOSSEUM_RESULT;
			break;
		case 52:
			send_url = URL.COLOSSEUM_EVENT_RESULT;
			break;
		case 47:
			send_url = URL.GROUPBATTLE_RESULT;
			break;
		case 53:
			send_url = URL.GROUPBATTLE_EVENT_RESULT;
			break;
		default:
			yield break;
		}
		WWWManager www_mng = WWWManager.Instance;
		int err_code = 0;
		// Resends while the error is -1000000; any other negative error is shown once and the loop
		// ends.
		do
		{
			partManager.showLoadingIcon(true);
			www_mng.initRequest();
			www_mng.addPostParameter("battle_time_sec", cleared_photon_room_id.ToString());
			www_mng.addPostParameter("battle_result", "-1");
			www_mng.sendRequest(send_url);
			while (!www_mng.isDone())
			{
				yield return 0;
			}
			partManager.showLoadingIcon(false);
			err_code = www_mng.getError();
			if (err_code < 0)
			{
				yield return CommErrorWindow.Instance.errorCheck(err_code);
			}
		}
		while (err_code == -1000000);
		Debug.Log("Photon network result sent. ");
	}

	/// <summary>
	/// Loads parameters and settings, then builds battle args either from pre_battle_ or as a
	/// re-entry of battle_. The tutorial flag is added only on the re-entry path.
	/// </summary>
	private IEnumerator ChangeToBattle(bool isTutorial = false)
	{
		partManager.showLoadingIcon(true, false);
		yield return StartCoroutine(ResourceManager.Instance.loadParameter());
		yield return StartCoroutine(SettingData.load());
		LocalSaveData save = LocalSaveData.Instance;
		Hashtable args = new Hashtable();
		if (save.pre_battle_ != null)
		{
			args.Add("quest_id", save.pre_battle_.m_quest_id);
			args.Add("crane_id", save.pre_battle_.u_crane_id);
			args.Add("party_id", save.pre_battle_.party_num);
			args.Add("friend_unit", save.pre_battle_.friend_user_unit);
			args.Add("FriendName", save.pre_battle_.friend_name);
			args.Add("helper_id", save.pre_battle_.helper_user_id);
			args.Add("mine_id", save.pre_battle_.m_mine_id);
			args.Add("Scene", save.pre_battle_.scene);
			// The scenario keys are added only when the saved scenario names are non-empty.
			if (save.pre_battle_.scenario_after != string.Empty)
			{
				args.Add("scenario_after", save.pre_battle_.scenario_after);
			}
			if (save.pre_battle_.scenario_before != string.Empty)
			{
				args.Add("ScenarioName", save.pre_battle_.scenario_before);
				partManager.requestTransition(PartManager.ePart.Scenario, args);
			}
			partManager.requestTransition(PartManager.ePart.Battle, args);
		}
		else
		{
			args.Add("ReEntry", LocalSaveData.Instance.battle_);
			if (isTutorial)
			{
				args.Add("tutorial", 1);
			}
			partManager.requestTransition(PartManager.ePart.Battle, args);
		}
	}

	/// <summary>
	/// If tutorial 1 was never played, the opening scenario is requested. Otherwise the first
	/// unplayed tutorial among 2, 10, 4, 11, 6 and 7, checked in that order, selects NextMenu. For
	/// example, with 1, 2 and 10 played but not 4, the next menu is MonsterPowerUp with area 2
	/// quest data and quest_id 1.
	/// </summary>
	private IEnumerator ChangeToMenu()
	{
		bool tutorial_data_flag = false;
		yield return StartCoroutine(MasterData.loadTutorial());
		if (!tutorial_data_flag && !GetServer_UserDataMng.CheckTutorialPlayed(1))
		{
			Hashtable args2 = new Hashtable();
			args2["ScenarioName"] = "scenario_open";
			args2["NextPart"] = PartManager.ePart.Opening;
			args2["ResourceDL"] = 1;
			partManager.requestTransition(PartManager.ePart.Scenario, args2);
			tutorial_data_flag = true;
		}
		else
		{
			MenuScreen_Home.isStartUpHelperInfoDraw_ = false;
			Hashtable args = new Hashtable();
			args.Add("NonStopBGM", true);
			if (!tutorial_data_flag && !GetServer_UserDataMng.CheckTutorialPlayed(2))
			{
				Debug.Log("QuestTutorial_1");
				args.Add("NextMenu", MenuManager.eMenuType.Home);
				tutorial_data_flag = true;
			}
			else if (!tutorial_data_flag && !GetServer_UserDataMng.CheckTutorialPlayed(10))
			{
				Debug.Log("QuestTutorial_2");
				isToBattleDicrect = true;
				args.Add("NextMenu", MenuManager.eMenuType.SelectDungeon);
				args.Add("UserQuestData", GetServer_UserQuestMng.GetUserQuestFromAreaId(2));
				args.Add("quest_id", 1);
				tutorial_data_flag = true;
			}
			else if (!tutorial_data_flag && !GetServer_UserDataMng.CheckTutorialPlayed(4))
			{
				Debug.Log("QuestTutorial_2");
				isToBattleDicrect = true;
				args.Add("NextMenu", MenuManager.eMenuType.MonsterPowerUp);
				args.Add("UserQuestData", GetServer_UserQuestMng.GetUserQuestFromAreaId(2));
				args.Add("quest_id", 1);
				tutorial_data_flag = true;
			}
			else if (!tutorial_data_flag && !GetServer_UserDataMng.CheckTutorialPlayed(11))
			{
				Debug.Log("QuestTutorial_2");
				isToBattleDicrect = true;
				args.Add("NextMenu", MenuManager.eMenuType.SelectDungeon);
				args.Add("UserQuestData", GetServer_UserQuestMng.GetUserQuestFromAreaId(2));
				args.Add("quest_id", 1);
				tutorial_data_flag = true;
			}
			else if (!tutorial_data_flag && !GetServer_UserDataMng.CheckTutorialPlayed(6))
			{
				Debug.Log("HomeTutorial");
				isToBattleDicrect = true;
				args.Add("NextMenu", MenuManager.eMenuType.MonsterEvo);
				args.Add("UserQuestData", GetServer_UserQuestMng.GetUserQuestFromAreaId(2));
				args.Add("quest_id", 1);
				tutorial_data_flag = true;
			}
			else if (!tutorial_data_flag && !GetServer_UserDataMng.CheckTutorialPlayed(7))
			{
				Debug.Log("GachaTutorial");
				isToBattleDicrect = true;
				args.Add("NextMenu", MenuManager.eMenuType.GachaListSelect);
				tutorial_data_flag = true;
			}
			// Pending downloads of at least 524288 (512 × 1024) show a notice and go to the
			// ResourceDL part; smaller totals go straight to the menu with ResourceDL set to 1.
			if (ResourceManager.updating_file_total_size >= 524288)
			{
				if (!tutorial_data_flag && !GetServer_UserDataMng.CheckTutorialPlayed(17))
				{
					args.Add("NextMenu", MenuManager.eMenuType.GachaListSelect);
					args.Add("isAfterGachaTutorial", true);
					isToBattleDicrect = true;
				}
				TextMessage txt = TextMessage.Instance;
				windowParts_.SetWindowMainText(txt.getMessage(6010));
				windowParts_.ChangePatten_1Button("common_button_02");
				windowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, txt.getMessage(1328));
				yield return StartCoroutine(windowParts_.AppearCommonWindowPopUp(true));
				// Waits until the notice is dismissed before requesting the transition.
				while (windowParts_.isWindowPopUp_)
				{
					yield return null;
				}
				partManager.requestTransition(PartManager.ePart.ResourceDL, args);
			}
			else
			{
				// The indexer is used here, so this cannot throw on a duplicate key the way Add
				// would.
				args["ResourceDL"] = 1;
				if (!tutorial_data_flag && !GetServer_UserDataMng.CheckTutorialPlayed(17))
				{
					args.Add("NextMenu", MenuManager.eMenuType.GachaListSelect);
					args.Add("isAfterGachaTutorial", true);
					isToBattleDicrect = true;
					tutorial_data_flag = true;
				}
				else if (!tutorial_data_flag && !GetServer_UserDataMng.CheckTutorialPlayed(23))
				{
					args.Add("NextMenu", MenuManager.eMenuType.SelectDungeon);
					args.Add("isAfterGachaTutorial", true);
					args.Add("UserQuestData", GetServer_UserQuestMng.GetUserQuestFromAreaId(2));
					isToBattleDicrect = true;
					tutorial_data_flag = true;
				}
				partManager.requestTransition(PartManager.ePart.Menu, args);
			}
		}
	}

	private void OnButton_EndApp(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine(EndApp(buttonType));
	}

	/// <summary>
	/// Yes quits the application once the popup has closed; No only closes it.
	/// </summary>
	private IEnumerator EndApp(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		Sound.Instance.playSe(eSe.c_se1);
		switch (buttonType)
		{
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes:
			yield return StartCoroutine(windowParts_.DisapperCommonWindowPopUp());
			Application.Quit();
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_No:
			yield return StartCoroutine(windowParts_.DisapperCommonWindowPopUp());
			break;
		}
	}

	private void OnButton_InheritWarning(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine(InheritWarning(buttonType));
	}

	/// <summary>
	/// Records the answer first and closes the popup, and only then raises the push flag, so
	/// InheritNewGameRoutine resumes after the window is gone.
	/// </summary>
	private IEnumerator InheritWarning(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		Sound.Instance.playSe(eSe.c_se1);
		switch (buttonType)
		{
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes:
			isInheritNewGameConfirm_ = true;
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_No:
			isInheritNewGameConfirm_ = false;
			break;
		}
		yield return StartCoroutine(windowParts_.DisapperCommonWindowPopUp());
		isInheritWindowButtonPush_ = true;
	}

	/// <summary>
	/// Besides recording the tap, closes the support window if it is open so it does not stay over
	/// the next step.
	/// </summary>
	private void OnClick_touch_start()
	{
		Sound.Instance.playSe(eSe.c_se1);
		bTaped_ = true;
		if (supportParts_.gameObject.activeSelf)
		{
			StartCoroutine(supportParts_.DisapperPopUp("b_out"));
		}
	}

	private void OnClick_Button_ContactUs()
	{
		StartCoroutine(Button_ContactUs());
	}

	/// <summary>
	/// Opens support only when it is not already showing. auid is passed as -1 when the stored
	/// value does not parse as an int.
	/// </summary>
	private IEnumerator Button_ContactUs()
	{
		Sound.Instance.playSe(eSe.c_se1);
		if (!supportParts_.gameObject.activeSelf)
		{
			Input.enable = false;
			int auid;
			if (!int.TryParse(LocalSaveData.Instance.auid_, out auid))
			{
				auid = -1;
			}
			yield return StartCoroutine(supportParts_.AppearPopUp(auid, LocalSaveData.Instance.userName_));
			Input.enable = true;
		}
	}

	/// <summary>
	/// After a tap, an inherited account that has not confirmed a new game is asked again. A
	/// decline clears the tap and waits for the next one. A confirm registers a new uuid, and if
	/// that fails the error is shown and another tap is awaited. Because the confirm flag stays
	/// true, that next tap skips both the prompt and the registration and goes straight to
	/// LoadingUserServerData.
	/// </summary>
	private IEnumerator touch_start()
	{
		while (true)
		{
			while (!bTaped_)
			{
				yield return null;
			}
			if (isInherited_ && !isInheritNewGameConfirm_)
			{
				yield return StartCoroutine(InheritNewGameRoutine());
				if (!isInheritNewGameConfirm_)
				{
					bTaped_ = false;
					continue;
				}
				yield return StartCoroutine(GetNewUUIDAndSavingRoutine());
				if (CallAndroidPlugins.isException)
				{
					yield return CommErrorWindow.Instance.errorCheck(-1);
					bTaped_ = false;
					continue;
				}
				else if (WWWManager.Instance.getError() < 0)
				{
					yield return CommErrorWindow.Instance.errorCheck(WWWManager.Instance.getError());
					bTaped_ = false;
					continue;
				}
			}
			break;
		}
		yield return StartCoroutine(LoadingUserServerData());
	}

	/// <summary>
	/// Blocks until InheritWarning reports a button press, then clears the flag so the next prompt
	/// waits afresh.
	/// </summary>
	private IEnumerator InheritNewGameRoutine()
	{
		TextMessage txt = TextMessage.Instance;
		windowParts_.SetWindowMainText(txt.getMessage(50006));
		windowParts_.ChangePatten_2Button();
		windowParts_.SetButtonCB(OnButton_InheritWarning);
		windowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, txt.getMessage(50007));
		windowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, txt.getMessage(50008));
		yield return StartCoroutine(windowParts_.AppearCommonWindowPopUp());
		while (!isInheritWindowButtonPush_)
		{
			yield return null;
		}
		isInheritWindowButtonPush_ = false;
	}

	/// <summary>
	/// Returns at once if the terms are already agreed. Otherwise it shows the terms window and
	/// waits until it is inactive, then saves and leaves if the player agreed. If not, it waits for
	/// another tap and shows the terms again.
	/// </summary>
	private IEnumerator termsRoutine()
	{
		while (true)
		{
			if (LocalSaveData.Instance.isTermsAgreed())
			{
				break;
			}
			yield return StartCoroutine(termsParts_.AppearCommonWindowPopUp());
			while (termsParts_.gameObject.activeSelf)
			{
				yield return null;
			}
			if (LocalSaveData.Instance.isTermsAgreed())
			{
				LocalSaveData.Instance.save();
				break;
			}
			bTaped_ = false;
			while (!bTaped_)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Left records agreement, and Right only closes the window, which termsRoutine treats as
	/// declining; Center opens the terms web view with the terms window left open.
	/// </summary>
	private void OnButton_TermsWindow(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		switch (buttonType)
		{
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left:
			LocalSaveData.Instance.setTermsAgreed();
			Sound.Instance.playSe(eSe.c_se1);
			StartCoroutine(termsParts_.DisapperCommonWindowPopUp());
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right:
			Sound.Instance.playSe(eSe.c_se2);
			StartCoroutine(termsParts_.DisapperCommonWindowPopUp());
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center:
			StartCoroutine(openTerms());
			break;
		}
	}

	private void OnClick_Button_WebSite()
	{
		Sound.Instance.playSe(eSe.c_se1);
		StartCoroutine(NetworkUtility.openOfficialSite());
	}

	private void OnClick_Button_ChangeMobil()
	{
		Sound.Instance.playSe(eSe.c_se1);
		apearTakeOverInWindow();
	}

	/// <summary>
	/// Creates the web view once, after fetching the web view URLs it needs. The banner is closed
	/// while the web view is shown, and OnButton_WebViewWindow draws it again when the view closes.
	/// </summary>
	private IEnumerator openTerms()
	{
		if (webViewParts_ == null)
		{
			Input.enable = false;
			partManager.showLoadingIcon(true);
			yield return StartCoroutine(GetServer_WebViewURLMng.GetServer_WebViewURL());
			partManager.showLoadingIcon(false);
			Input.enable = true;
			GameObject objWebView = (GameObject)Object.Instantiate(Resources.Load("Prefabs/GUI/Title/Panel_Title_WebView"));
			Utility.setParent(objWebView, base.uiRoot.transform);
			webViewParts_ = objWebView.AddComponent<MenuParts_WebViewWindow>();
			StartCoroutine(webViewParts_.InitializeParts(null));
			webViewParts_.SetButtonCB_CloseButton(OnButton_WebViewWindow);
		}
		NoahUnity.Noah.Instance.CloseBanner();
		string url = GetServer_WebViewURLMng.GetWebViewURL(0);
		StartCoroutine(webViewParts_.AppearPopUp(url, TextMessage.Instance.getMessage(200000)));
	}

	private void OnButton_WebViewWindow()
	{
		StartCoroutine(webViewParts_.DisapperPopUp());
		DrawTitleNoahBanner();
	}

	private void OnButton_SupportWindow_Back()
	{
		StartCoroutine(SupportWindow_Back());
	}

	private IEnumerator SupportWindow_Back()
	{
		if (supportParts_.gameObject.activeSelf)
		{
			Sound.Instance.playSe(eSe.c_se2);
			yield return StartCoroutine(supportParts_.DisapperPopUp("b_out"));
		}
	}

	/// <summary>
	/// Called when leaving the title. It closes the banner, flags unit updates only once tutorial 1
	/// has been played, and always flags crane updates. It then stores the ad-id dialog flag if
	/// needed and runs the extra fetches when isToBattleDicrect is set. action(args) must run last
	/// so the transition continues only after those fetches finish.
	/// </summary>
	public override IEnumerator OnDestroyCB(Hashtable args, System.Action<Hashtable> action)
	{
		NoahUnity.Noah.Instance.CloseBanner();
		if (GetServer_UserDataMng.CheckTutorialPlayed(1))
		{
			GetServer_UserUnitMng.SetGotUnitUpdate();
		}
		GetServer_UserCraneMng.SetGotCraneUpdate();
		if (!LocalSaveData.Instance.seeniOSNoahAdIDAttentionDialog_ && isSeeniOSNoahAdIDDialog_)
		{
			LocalSaveData.Instance.seeniOSNoahAdIDAttentionDialog_ = isSeeniOSNoahAdIDDialog_;
			LocalSaveData.Instance.save();
		}
		if (isToBattleDicrect)
		{
			partManager.showLoadingIcon(true);
			yield return StartCoroutine(GetServer_UserFriendMng.GetServer_UserFriendList());
			yield return StartCoroutine(GetServer_UserMailMng.GetServer_UserMail());
			yield return StartCoroutine(GetServer_UserMissionMng.GetServer_UserMIssion());
			yield return StartCoroutine(GetServer_EventInfoMng.GetServer_EventInfo());
		}
		// Hides the loading icon even when the fetches above did not run.
		partManager.showLoadingIcon(false);
		action(args);
	}

	/// <summary>
	/// The take-over window is created and its callbacks bound on first use only; later calls just
	/// show it again.
	/// </summary>
	private void apearTakeOverInWindow()
	{
		if (takeOverInParts_ == null)
		{
			GameObject obj = (GameObject)Object.Instantiate(Resources.Load("Prefabs/GUI/Menu/Panel_Menu_Window_Title"));
			Utility.setParent(obj, base.uiRoot.transform);
			takeOverInParts_ = obj.AddComponent<MenuParts_TakeOverInWindow>();
			StartCoroutine(takeOverInParts_.InitializeParts(null));
			takeOverInParts_.SetButtonCB_Ok(OnButton_TakeOverInWindow_Ok);
			takeOverInParts_.SetButtonCB_Back(OnButton_TakeOverInWindow_Back);
		}
		StartCoroutine(takeOverInParts_.AppearPopUp("b_in"));
	}

	private void OnButton_TakeOverInWindow_Back()
	{
		Sound.Instance.playSe(eSe.c_se2);
		StartCoroutine(takeOverInParts_.DisapperPopUp("b_out"));
	}

	private void OnButton_TakeOverInWindow_Ok()
	{
		StartCoroutine(takeOverRoutine());
	}

	/// <summary>
	/// The code and pass must exactly match the first entry of their valid-digit arrays, or an
	/// error notice is shown. When a uuid already exists, two separate Yes answers are needed
	/// before ExecInherit runs. Error -420001 shows its own message and any other negative error
	/// the generic handler. On success the book flags are set, the save is written, the id label is
	/// cleared and the take-over window closes after the confirmation.
	/// </summary>
	private IEnumerator takeOverRoutine()
	{
		string pass = takeOverInParts_.GetPassStr();
		string code = takeOverInParts_.GetCodeStr();
		if (string.IsNullOrEmpty(pass) || string.IsNullOrEmpty(pass))
		{
			yield break;
		}
		Sound.Instance.playSe(eSe.c_se1);
		int[] validCodeDigit = MenuPartsUtility.GetInputValidCode(MenuPartsUtility.eValidInputCodeTypeDigitIdx.InheritCode);
		int[] validPassDigit = MenuPartsUtility.GetInputValidCode(MenuPartsUtility.eValidInputCodeTypeDigitIdx.InheritPass);
		if (code.Length != validCodeDigit[0] || pass.Length != validPassDigit[0])
		{
			windowParts_.ChangePatten_1Button("common_button_02");
			windowParts_.SetWindowMainText(TextMessage.Instance.getMessage(1610));
			windowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(1360));
			yield return StartCoroutine(windowParts_.AppearCommonWindowPopUp(true));
			yield break;
		}
		if (!string.IsNullOrEmpty(LocalSaveData.Instance.uuid_))
		{
			windowParts_.ChangePatten_2Button();
			windowParts_.SetWindowMainText(TextMessage.Instance.getMessage(1392));
			windowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_yes));
			windowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_no));
			yield return StartCoroutine(windowParts_.AppearCommonWindowPopUp(true));
			// Polls the popup state and reads selectedButton_, because this prompt sets no
			// callback of its own.
			while (windowParts_.isWindowPopUp_)
			{
				yield return null;
			}
			if (windowParts_.selectedButton_ != MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
			{
				yield break;
			}
			// The second confirmation reuses the two-button layout and texts from the first and
			// changes only the main text.
			windowParts_.SetWindowMainText(TextMessage.Instance.getMessage(1393));
			yield return StartCoroutine(windowParts_.AppearCommonWindowPopUp(true));
			while (windowParts_.isWindowPopUp_)
			{
				yield return null;
			}
			if (windowParts_.selectedButton_ != MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
			{
				yield break;
			}
		}
		Input.enable = false;
		partManager.showLoadingIcon(true);
		yield return StartCoroutine(NetworkUtility.ExecInherit(pass, code));
		partManager.showLoadingIcon(false);
		Input.enable = true;
		int errCode = WWWManager.Instance.getError();
		if (errCode == -420001)
		{
			windowParts_.ChangePatten_1Button("common_button_02");
			windowParts_.SetWindowMainText(TextMessage.Instance.getMessage(1359));
			windowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(1360));
			yield return StartCoroutine(windowParts_.AppearCommonWindowPopUp(true));
			yield break;
		}
		if (errCode < 0)
		{
			yield return CommErrorWindow.Instance.errorCheck(errCode);
			yield break;
		}
		LocalSaveData.Instance.inherited_flag_unit_book = true;
		LocalSaveData.Instance.inherited_flag_crane_book = true;
		LocalSaveData.Instance.save();
		userId_.text = string.Empty;
		windowParts_.ChangePatten_1Button("common_button_02");
		windowParts_.SetWindowMainText(TextMessage.Instance.getMessage(1361));
		windowParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(1362));
		yield return StartCoroutine(windowParts_.AppearCommonWindowPopUp(true));
		while (windowParts_.isWindowPopUp_)
		{
			yield return null;
		}
		StartCoroutine(takeOverInParts_.DisapperPopUp("b_out"));
	}

	/// <summary>
	/// The cancel URL follows the same Mine test as WindowRetryBattle. The request is resent while
	/// the error is -1000000, and any other negative error is shown once.
	/// </summary>
	private IEnumerator BattleCancel()
	{
		string url = string.Empty;
		LocalSaveData local_save = LocalSaveData.Instance;
		if ((local_save.pre_battle_ != null && local_save.pre_battle_.scene == Part_Battle.eState.Mine) || (local_save.battle_ != null && local_save.battle_.state == Part_Battle.eState.Mine))
		{
			url = URL.MINE_CANCEL;
		}
		else
		{
			url = URL.BATTLE_CANCEL;
		}
		WWWManager www_mng = WWWManager.Instance;
		int err_code = 0;
		do
		{
			partManager.showLoadingIcon(true);
			www_mng.initRequest();
			www_mng.sendRequest(url);
			while (!www_mng.isDone())
			{
				yield return null;
			}
			partManager.showLoadingIcon(false);
			err_code = www_mng.getError();
			if (err_code < 0)
			{
				yield return CommErrorWindow.Instance.errorCheck(err_code);
			}
		}
		while (err_code == -1000000);
		Debug.Log("battle canceled, connected to : " + url);
	}

	/// <summary>
	/// Places the banner centered on the Button_NoahPass_01 anchor, and does nothing if the title,
	/// anchor or UIRoot is missing.
	/// </summary>
	private void DrawTitleNoahBanner()
	{
		if (title_ != null)
		{
			Transform buttonPos = title_.transform.Find("Button_NoahPass_01");
			if (buttonPos != null)
			{
				UIRoot panel = NGUITools.FindInParents<UIRoot>(buttonPos);
				if (panel != null)
				{
					NoahUnity.Noah.BannerSize optimum = NoahHandler.Instance.NoahCalcBannerOptimumSizeFromScreenW();
					Vector2 objectPos = buttonPos.position;
					Camera camera = GameObject.FindWithTag("Camera_FrontUI").camera;
					objectPos = camera.WorldToScreenPoint(objectPos);
					// Screen space has y growing upward, so y is flipped to measure from the top.
					// For example, a button at (540, 1500) on a 1920-high screen with a 320×50
					// banner gives y = 420, then the top-left becomes (380, 395) before the iOS Y
					// adjustment.
					objectPos.y = (float)Screen.height - objectPos.y;
					Vector2 bannerSize = NoahUnity.Noah.Instance.GetBannerSize(optimum);
					objectPos.x -= bannerSize.x * 0.5f;
					objectPos.y -= bannerSize.y * 0.5f;
					objectPos.y = NoahHandler.Instance.NoahiOSCalcBannerPositionY(objectPos.y);
					NoahHandler.Instance.NoahShowBannerView(objectPos.x, objectPos.y, optimum);
					NoahHandler.NoahDebugLog("Banner Pos -> X:" + objectPos.x + " Y:" + objectPos.y);
				}
			}
		}
		// Logged on every call, even when no banner was placed.
		NoahHandler.NoahDebugLog("iOS Status Bar Height -> " + UtilityPlugin.getStatusBaerHeight());
	}
}
