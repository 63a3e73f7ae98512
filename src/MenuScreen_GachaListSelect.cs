/*
 * Runs the gacha shop screen: it lists the gacha entries, checks box capacity and core-stone cost,
 * asks for confirmation, performs the server draw, plays the draw presentation and shows the
 * results, with extra steps for step-up gachas. InitializeMenu fetches and sorts the gacha list,
 * fetches step-up progress when a step-up entry exists, and builds the popup, detail, result and
 * list parts, handing them shared data through the args Hashtable. A list selection flows buttonCB
 * -> GachaCountRoutine -> OnButton_GachaPopup -> gachaRoutine, with the current* fields and
 * bMulti_ carrying the choice between them. When a unit or crane box is over capacity,
 * GachaCountRoutine polls enableExtensionRoutine while the box-over and shop-extension handlers
 * run, and those handlers clear it to let the check repeat.
 */
using UnityEngine;
using System.Collections;

public class MenuScreen_GachaListSelect : MenuScreen_ShopBase
{
	// Menu-Screen member.
	//--------------------------------------------------
	private MenuParts_GachaList gachaListParts_;
	private MenuParts_GachaPopup gachaPopupParts_;
	private MenuParts_GachaResult gachaResultParts_;
	
	private MenuParts_GachaPopupStepUp gachaPopupStepUpParts_;

	private MenuParts_MonsterDetail monsterDetailParts_;
	private MenuParts_CraneDetail craneDetailParts_;
	private MenuParts_GetScene getSceneParts_;
	/// <summary>
	/// Same part type as getSceneParts_ but built from the crane prefab; both are only handed to
	/// other parts through args.
	/// </summary>
	private MenuParts_GetScene getSceneCraneParts_;
	private MenuParts_StepUpGachaDetailWindow stepUpDetailParts_;
	private MenuParts_CommonWindowLarge commWindowLParts_;

	/// <summary>
	/// Set by GachaCountRoutine for the chosen draw and read by gachaRoutine to send multi_flag; it
	/// is ignored for step-up draws.
	/// </summary>
	private bool bMulti_;
	
	/// <summary>
	/// Held in ascending sort_num order after InitializeMenu and passed to the list and popup parts
	/// through args.
	/// </summary>
	private Param.GachaManageData[] gachaManageDatas_;
	private Param.GachaManageData currentGachaData_;
	/// <summary>
	/// Replaced whole each time GetServer_GachaStepData runs; stays null when the gacha list holds
	/// no step-up entry.
	/// </summary>
	private Param.UserStepGachaData[] gachaUserStepDatas_;
	/// <summary>
	/// Both step fields are resolved in buttonCB for the selected entry and stay null for
	/// non-step-up gachas or when no match is found.
	/// </summary>
	private Param.UserStepGachaData currentGachaStepData_;
	private Param.StepGachaSetting currentStepSetting_;

	/// <summary>
	/// Loaded once in InitializeMenu and instantiated afresh for every draw in gachaRoutine.
	/// </summary>
	private GameObject gachaPrefab_;

	private Tutorial tutorial_;

	//--------------------------------------------------
	//------------------
	bool enableExtensionRoutine;
	//[UnitBoxLimit]
	bool isUnitLimitExtend_;
	//------------------

	public bool isDrawGacha_;

    /// <summary>
    /// Unity calls this with true when the app goes to the background; only then is the core-stone
    /// shop's offer button disabled, and resuming changes nothing.
    /// </summary>
    private void OnApplicationPause(bool flag)
    {
        if (flag)
        {
            if (shopCoreStoneParts_ != null)
            {
                shopCoreStoneParts_.SetNoahOfferButtonEnable(false);
            }
        }
        else
        {
        }
    }

	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		// The base shop setup finishes before any of this screen's own parts are built.
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));
		
		mainParts_.GetSubWindowLabel().text = textMsg_.getMessage(6000);
		
		tutorial_ = Tutorial.Instance;
		
		WWWManager wwwMng = WWWManager.Instance;
		
		int errCode = 0;
		
		// ガチャ情報を取得する
		do
		{
			// The loading icon is shown only while each attempt is in flight, then hidden before
			// any error window appears.
			menuManager.EnableLoadingIcon(true);
			wwwMng.initRequest();
			wwwMng.sendRequest(URL.GET_GACHA_MANAGE);
			while (!wwwMng.isDone())
			{
				yield return null;
			}
			menuManager.EnableLoadingIcon(false);
			
			errCode = wwwMng.getError();
		
			if (errCode < 0)
			{
				// After the error window coroutine returns, the loop sends the request again, so
				// it repeats until getError returns zero or more.
				yield return CommErrorWindow.Instance.errorCheck(errCode);
			}

		} while (errCode < 0);
		
		// The response's gacha_manage_data array becomes the screen's list of gachas.
		JsonParamBase.parce_basic(out gachaManageDatas_, wwwMng.getResponseBody(), "gacha_manage_data");
		
		// sort_num の小さい順でソート
		System.Array.Sort<Param.GachaManageData>(gachaManageDatas_, (Param.GachaManageData x, Param.GachaManageData y) =>
		{
			return x.sort_num.CompareTo(y.sort_num);			
		});
		
		// GachaStepUp情報を取得
		gachaUserStepDatas_ = null;
		currentGachaStepData_ = null;
		if (gachaManageDatas_ != null || gachaManageDatas_.Length > 0)
		{
			// Step progress is fetched only if at least one unit or crane step-up entry exists;
			// otherwise buttonCB finds no step data and step-up checks end early.
			Param.GachaManageData stepUpGachaData = System.Array.Find<Param.GachaManageData>(gachaManageDatas_, data => data.gacha_type == (int)CommonDefine.Gacha_Type.Gacha_Type_Step_Up_Crane || data.gacha_type == (int)CommonDefine.Gacha_Type.Gacha_Type_Step_Up_Unit);
			if (stepUpGachaData != null)
			{
				yield return StartCoroutine(GetServer_GachaStepData());
			}
		}
		
		// チュートリアルでガチャを引いた後通信が切断した場合、「ボス討伐イベント」でのランキング情報を更新するのをここで再処理
		if (args != null && args.ContainsKey("isAfterGachaTutorial"))
		{
			// Event info is refreshed first because the ranking refresh below depends on which
			// events are currently running.
			yield return StartCoroutine(GetServer_EventInfoMng.GetServer_EventInfo(false));
			
			Param.HomeInfoData hmInfo = GetServer_EventInfoMng.GetEventInfoData();
			
			if (hmInfo != null)
			{
				Param.EventData[] evData = hmInfo.event_data;
				
				if (evData != null && evData.Length > 0)
				{
					foreach (Param.EventData ev in evData)
					{
						// Every colosseum-ranking event that isInEvent accepts triggers its own
						// ranking fetch, so two matching events fetch twice.
						if (ev.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Colosseum_Ranking && GetServer_EventInfoMng.isinEvent(ev))
						{
							yield return StartCoroutine(GetServer_RankingInfoMng.GetServer_RankingInfo(false));
						}
					}
				}
			}
		}
		
		// Hashtableに使用データを格納
		args["GachaManageData"] = gachaManageDatas_;
		// Stored before the parts below are initialized so they can read the list and step data
		// from the same Hashtable; the step entry may be null.
		args["GachaUserStepData"] = gachaUserStepDatas_;
		
		args["MenuManager"] = menuManager_;
		mainParts_.SetScreenInfo ( textMsg_.getMessage(40042) );
		//ガチャ描画用プレハブ読込
		yield return Loader.Instance.load<GameObject> ( "_Outside/AssetBundle/Gacha_Scene/Panel_GachaScene" , (GameObject obj) => {
			gachaPrefab_ = obj;
		});
		
		gachaPopupParts_ = menuManager.GetMenuPartsComponent<MenuParts_GachaPopup>("Prefabs/GUI/Menu/Panel_common_window_M");
		yield return StartCoroutine(gachaPopupParts_.InitializeParts(args));
		
		// Both confirmation popups share one callback, which closes whichever of them is active
		// before acting on the button.
		gachaPopupParts_.SetButtonCB(OnButton_GachaPopup);
		
		gachaPopupStepUpParts_ = menuManager.GetMenuPartsComponent<MenuParts_GachaPopupStepUp> ( "Prefabs/GUI/Menu/Panel_SUGacha_window");
		yield return StartCoroutine ( gachaPopupStepUpParts_.InitializeParts ( args));
		gachaPopupStepUpParts_.SetButtonCB(OnButton_GachaPopup);
		
		stepUpDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_StepUpGachaDetailWindow>("Prefabs/GUI/Menu/Panel_SUGacha_Detail_Window");
		yield return StartCoroutine(stepUpDetailParts_.InitializeParts(args));
		
		commWindowLParts_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindowLarge>("Prefabs/GUI/Menu/Panel_common_window_L");
		// Started without waiting, so this window's setup runs alongside the rest of the
		// initialization.
		StartCoroutine(commWindowLParts_.InitializeParts(args));
		
		monsterDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_MonsterDetail>("Prefabs/GUI/Menu/Panel_monster_detail");
		// The monster detail panel is only hidden here and handed to other parts through args.
		monsterDetailParts_.gameObject.SetActive(false);
		
		craneDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneDetail>("Prefabs/GUI/Menu/Panel_Crane_Detail");
		yield return StartCoroutine(craneDetailParts_.InitializeParts(args));
		
		getSceneParts_ = menuManager.GetMenuPartsComponent<MenuParts_GetScene>("Prefabs/GUI/Menu/Panel_GetRareScene");
		getSceneParts_.gameObject.SetActive(false);
		
		getSceneCraneParts_ = menuManager.GetMenuPartsComponent<MenuParts_GetScene>("Prefabs/GUI/Menu/Panel_GetCraneScene");
		getSceneCraneParts_.gameObject.SetActive(false);
		
		// These references are added before the result and list parts initialize, so those parts
		// can pick them up from args; moving this block later would hide them.
		args["MainUIParts"] = mainParts_;
		args["MonsterDetailParts"] = monsterDetailParts_;
		args["CraneDetailParts"] = craneDetailParts_;
		args["GetSceneParts"] = getSceneParts_;
		args["GetSceneCraneParts"] = getSceneCraneParts_;
		
		gachaResultParts_ = menuManager.GetMenuPartsComponent<MenuParts_GachaResult>("Prefabs/GUI/Menu/Panel_Gacha_result");
		yield return StartCoroutine(gachaResultParts_.InitializeParts(args));
		
		gachaListParts_ = menuManager.GetMenuPartsComponent<MenuParts_GachaList>("Prefabs/GUI/Menu/Panel_Gacha");
		yield return StartCoroutine(gachaListParts_.InitializeParts(args));
		gachaListParts_.gameObject.SetActive(true);
		// Selecting an entry in the list calls buttonCB with the entry, the multi flag and whether
		// to show step-up details.
		gachaListParts_.SetCB_GachaSelected(buttonCB);
		StartCoroutine(gachaListParts_.slideIn());

		isDrawGacha_ = false;
		// execute is started without waiting, so initialization completes while the tutorial
		// checks run.
		StartCoroutine(execute());
	}
	
	/// <summary>
	/// Uses the same retry-until-success loop as the gacha list request and overwrites
	/// gachaUserStepDatas_ with the user_step_gacha_data array; called at startup and after each
	/// step-up draw.
	/// </summary>
	private IEnumerator GetServer_GachaStepData()
	{
		WWWManager wwwMng = WWWManager.Instance;
		
		int errCode = 0;
		do
		{
			menuManager_.EnableLoadingIcon ( true );
			wwwMng.initRequest();
			
			wwwMng.sendRequest ( URL.GET_GACHA_USER_STEP_DATA );
			
			while ( !wwwMng.isDone() )
			{
				yield return null;
			}
			
			menuManager_.EnableLoadingIcon ( false );
			
			errCode = wwwMng.getError();
		
			if (errCode < 0)
			{
				yield return CommErrorWindow.Instance.errorCheck(errCode);
			}

		} while (errCode < 0);
		
		JsonParamBase.parce_basic(out gachaUserStepDatas_, wwwMng.getResponseBody(), "user_step_gacha_data");
	}
	
	/// <summary>
	/// After the base routine, starts tutorial 7 when 6 is played and 7 is not, and tutorial 17
	/// when 7 is played and 17 is not; each gets its own end callback.
	/// </summary>
	protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());
		
		if (GetServer_UserDataMng.CheckTutorialPlayed(6) == true &&
			GetServer_UserDataMng.CheckTutorialPlayed(7) == false )
		{
			// A missing master entry simply skips the tutorial.
			Param_m_tutorial mTutorial = MasterData.getTutorialData(7);
			
			if ( mTutorial != null )
			{
				tutorial_.execute(mTutorial.tutorial_id, null);
				tutorial_.SetTutorialOnDisable(OnTutorialEndCB);

			}
		}

		if (GetServer_UserDataMng.CheckTutorialPlayed(7) == true && 
				GetServer_UserDataMng.CheckTutorialPlayed(17) == false )
		{
			Param_m_tutorial mTutorial = MasterData.getTutorialData(17);
			
			if ( mTutorial != null )
			{
				tutorial_.execute(mTutorial.tutorial_id, null);
				tutorial_.SetTutorialOnDisable(OnTutorialEndCB_QuestGo);
			}
		}
	}
	
	// チュートリアル終了時に呼ばれます.
	private void OnTutorialEndCB( int tutorialId )
	{
		// When a reboot has been ordered the restart dialog is not shown.
		if ( CommErrorWindow.Instance.isRebootOrder() == true )
		{
			return;
		}
		
		// 再起動させる押下
		commonWindow_.SetWindowMainText(textMsg_.getMessage(6010), string.Empty);
		commonWindow_.ChangePatten_1Button("common_button_02");
		// Pressing OK sends the player to the resource download part via
		// OnButton_CommonWindow_ResourceDL.
		commonWindow_.SetButtonCB(OnButton_CommonWindow_ResourceDL);
		commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg_.getMessage((int)TextMessage.eID.eID_menu_common_ok));
		StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
	}
	// チュートリアル終了 02
	private void OnTutorialEndCB_QuestGo( int tutorialId )
	{
		// Tutorial 17 is marked as played locally whenever the reported id resolves to a master
		// entry, whatever that id is.
		Param_m_tutorial mTutorial = MasterData.getTutorialDataFromTutorialId( tutorialId );
		if ( mTutorial != null )
		{
			LocalSaveData.Instance.UpdateTutorialPlayed ( 17 );
		}
		
	}
	
	// 共通ダイアログのボタン CallBack.(ResourceDL要求)
	private void OnButton_CommonWindow_ResourceDL(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		// NextMenu brings the player back to this screen after the download, and
		// isAfterGachaTutorial makes InitializeMenu redo the ranking refresh.
		Hashtable args = new Hashtable();
		args.Add("NonStopBGM", true);			// BGMが途切れないように
		args.Add("NextMenu", MenuManager.eMenuType.GachaListSelect);
		
		args.Add("isAfterGachaTutorial", true);
		
		// ResourceDLシーンへ遷移(Initialize).
		menuManager_.PartRequestTransition(
			PartManager.ePart.ResourceDL,
			args,
			FadeMng.eType.AllMask,
			true);
	}
	
	/// <summary>
	/// Tears down the parts built in InitializeMenu and drops the prefab reference so the next
	/// visit reloads it.
	/// </summary>
	public override void FinalizeMenu(bool isFading)
	{
		base.FinalizeMenu(isFading);
		gachaListParts_.FinalizeParts();
		gachaPrefab_ = null;
		monsterDetailParts_.FinalizeParts();
		craneDetailParts_.FinalizeParts();
		gachaPopupParts_.FinalizeParts();
		gachaResultParts_.FinalizeParts();
		getSceneParts_.FinalizeParts();
		gachaPopupStepUpParts_.FinalizeParts();
		stepUpDetailParts_.FinalizeParts();
		commWindowLParts_.FinalizeParts();
		
		isDrawGacha_ = false;
	}
	
	public void buttonCB(Param.GachaManageData choiceGachaData, bool bMulti, bool drawStepUpDetail = false)
	{
		// The click sound plays before the null check, so even an empty selection gives feedback.
		Sound.Instance.playSe(eSe.c_se1);
		
		if (choiceGachaData == null)
		{
			return;
		}
		currentGachaData_ = choiceGachaData;
		
		// ガチャ更新ステップアップガチャの報酬ステップ を探す
		currentGachaStepData_ = null;
		currentStepSetting_ = null;
		if (gachaUserStepDatas_ != null)
		{
			// The user step record is matched by gacha id, then its setting by the current step;
			// for example now_step 2 picks the setting whose step is 2.
			currentGachaStepData_ = System.Array.Find<Param.UserStepGachaData>(gachaUserStepDatas_, data => data.id == currentGachaData_.id);
			if (currentGachaStepData_ != null)
			{
				currentStepSetting_ = System.Array.Find<Param.StepGachaSetting>(currentGachaStepData_.step_gacha_setting, data => data.step == currentGachaStepData_.now_step);
			}
		}
		
		// Capacity and cost checks run as a coroutine because they can wait on dialogs.
		StartCoroutine(GachaCountRoutine(bMulti, drawStepUpDetail));
	}
	
	/// <summary>
	/// ガチャ前制限チェック
	/// </summary>
	private IEnumerator GachaCountRoutine(bool bMulti ,bool drawStepUpDetail)
	{
		//[ExtendRot]
		enableExtensionRoutine = false;
		
		// Both step-up types count as step-up; any type outside the four unit types is treated as
		// a crane gacha below.
		CommonDefine.Gacha_Type gachaType = (CommonDefine.Gacha_Type)currentGachaData_.gacha_type;
		bool isStepUp = gachaType == CommonDefine.Gacha_Type.Gacha_Type_Step_Up_Unit || gachaType == CommonDefine.Gacha_Type.Gacha_Type_Step_Up_Crane;
		if (isStepUp)
		{
			// A step-up entry without a matching user record or step setting ends here with no
			// message.
			if (currentGachaStepData_ == null || currentStepSetting_ == null)
			{
				yield break;
			}
		}
	
		//----------------------------------------
		if (drawStepUpDetail && isStepUp)
		{
			//ステップアップの場合はDetail表示して終了.
			MenuParts_MainUI.ButtonCB backButtonCB = mainParts_.getButtonCB_SubWondowBackButton;
			// The sub-window back button is disabled while the detail window is open and restored
			// once the window is no longer active.
			mainParts_.SetButtonCB_SubWindowButton(null);
			yield return StartCoroutine(stepUpDetailParts_.AppearPopUp(currentGachaData_.banner_image, currentGachaStepData_ ,true));
			while (stepUpDetailParts_.gameObject.activeSelf)
			{
				yield return null;
			}
			mainParts_.SetButtonCB_SubWindowButton(backButtonCB);
			yield break;
		}

		//----------------------------------------
		if ( gachaType == CommonDefine.Gacha_Type.Gacha_Type_Rare_Unit 		||
		     gachaType == CommonDefine.Gacha_Type.Gacha_Type_Event_Unit  	||
		     gachaType == CommonDefine.Gacha_Type.Gacha_Type_Group_Battle_Unit ||
			 gachaType == CommonDefine.Gacha_Type.Gacha_Type_Step_Up_Unit)
		{
			// The check is strictly greater: 101 units against unit_max 100 opens the dialog, 100
			// against 100 does not; after each dialog the loop waits for enableExtensionRoutine to
			// be cleared, then checks the count again.
			while (GetServer_UserUnitMng.GetUserUnit().Length > GetServer_UserDataMng.GetUserData().unit_max)
			{
				//[ExtendRot]
				enableExtensionRoutine = true;
				// Resets the common window to its normal three-button look before the box-over
				// text and buttons are set.
				commonWindow_.Set3Button_NormalVersion();

				commonWindow_.ChangePatten_3Button();
				commonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(3550), string.Empty);
				commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left, TextMessage.Instance.getMessage(3551));
				commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center, TextMessage.Instance.getMessage(3552));
				commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right, TextMessage.Instance.getMessage(3553));
				// The three buttons lead to power-up, sale, or box extension through UnitBoxOver.
				commonWindow_.SetButtonCB(OnButtonCB_UnitBoxOver);
				
				yield return StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
				//[ExtendRot]
				while (enableExtensionRoutine)
				{
					yield return null;
				}
			}
			
			//ガチャの処理を進めるのでここでCommonWindowはOff
			enableExtensionRoutine =false;
			// Any window left open by the extension flow is closed before the draw confirmation
			// appears.
			if (commonWindow_.gameObject.activeSelf )
			{
				yield return StartCoroutine( commonWindow_.DisapperCommonWindowPopUp("out") );
			}
		}
		else
		{
			//クレーン
			while (GetServer_UserCraneMng.GetUserCrane().Length > GetServer_UserDataMng.GetUserData().crane_max)
			{
					//[ExtendRot]
					enableExtensionRoutine = true;
					commonWindow_.ChangePatten_3Button();
					// Crane dialogs switch the button sprites off here; CraneBoxOver switches them
					// back on before closing.
					commonWindow_.Switch2ButtonTypeNoButtonSprite(false);
					commonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(4450), string.Empty);
					commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left, TextMessage.Instance.getMessage(4453));
					commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center, TextMessage.Instance.getMessage(4451));
					commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right, TextMessage.Instance.getMessage(4452));
					// The three buttons lead to crane mix, crane decomposition, or crane box
					// extension through CraneBoxOver.
					commonWindow_.SetButtonCB(OnButtonCB_CraneBoxOver);
					
					yield return StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
					//[ExtendRot]
					while (enableExtensionRoutine)
					{
						yield return null;
					}
			}
			enableExtensionRoutine = false;
			if (commonWindow_.gameObject.activeSelf)
			{
				yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
			}
		}
		
		// Advances the tutorial only after the capacity checks have passed.
		tutorial_.advanceTutorial();
		
		bMulti_ = false;
		// A single draw costs 5 stones and a multi draw 50; a step-up draw uses its step's
		// use_corestone_num instead, whatever bMulti says.
		int stoneNum = 5;
		
		if(bMulti)
		{
			stoneNum = 50;
			bMulti_ = true;
		}
		
		if ( isStepUp )
		{
			stoneNum = currentStepSetting_.use_corestone_num;
		}
		
		// When openNotEnoughCoreStone returns true the routine stops and no confirmation popup is
		// shown.
		if(openNotEnoughCoreStone(stoneNum)) yield break;
		
		// Control code 1 receives the cost and code 2 the current core-stone count, e.g. 50 and
		// 120 for a multi draw with 120 held.
		string costText = textMsg_.castCtrlCode(textMsg_.castCtrlCode(textMsg_.getMessage(6005), 1, stoneNum.ToString()), 2, coreStoneNum_.ToString());
		
		if (isStepUp)
		{
			TextMessage textMsg = TextMessage.Instance;
			// The step-up popup also gets the step's message and a step label built from now_step.
			gachaPopupStepUpParts_.SetLabelText(currentGachaData_.gacha_name, textMsg.getMessage(currentStepSetting_.gust_message_id), textMsg.castCtrlCode(textMsg.getMessage(6200), 1, currentGachaStepData_.now_step.ToString()), costText);
			StartCoroutine(gachaPopupStepUpParts_.AppearPopUp());
		}
		else
		{
			gachaPopupParts_.SetLabelText(currentGachaData_.gacha_name, costText);
			StartCoroutine(gachaPopupParts_.AppearPopUp());
		}
	}
	
	/// <summary>
	/// ガチャ確認用ポップアップのボタンコールバック
	/// </summary>
	public void OnButton_GachaPopup(MenuParts_GachaPopup.eButtonType buttonType)
	{
		// Either popup may be the one open, so each is checked and closed on its own.
		if (gachaPopupParts_.gameObject.activeSelf)
		{
			StartCoroutine(gachaPopupParts_.DisapperPopUp());
		}
		if (gachaPopupStepUpParts_.gameObject.activeSelf)
		{
			StartCoroutine(gachaPopupStepUpParts_.DisapperPopUp());
		}
	
		// Only the Yes button continues into the draw; any other button just plays the cancel
		// sound.
		if (buttonType == MenuParts_GachaPopup.eButtonType.Button_Yes)
		{
			Sound.Instance.playSe(eSe.c_se1);
			Tutorial.Instance.advanceTutorial();
			StartCoroutine(gachaRoutine());
		}
		else
		{
			Sound.Instance.playSe(eSe.c_se2);
		}
	}
	
	private IEnumerator gachaRoutine()
	{
		// isDrawGacha_ stays true from here until the presentation is torn down, or until the
		// early exit on error.
		isDrawGacha_ = true;
		Input.enable = false;
		int errCode = -1;
		WWWManager wwwMng = WWWManager.Instance;
		string api_exec_key = null;
		bool roop = false;
		
		bool isStepUpGacha = (currentGachaData_.gacha_type == (int)CommonDefine.Gacha_Type.Gacha_Type_Step_Up_Unit || currentGachaData_.gacha_type == (int)CommonDefine.Gacha_Type.Gacha_Type_Step_Up_Crane);
		
		// Step-up draws use their own API and send no multi_flag.
		string apiName = isStepUpGacha ? URL.DRAW_STEP_GACHA_DATA : URL.DRAW_GACHA_DATA;
		do
		{
			menuManager_.EnableLoadingIcon ( true );
			wwwMng.initRequest();
			
			//-----------------------
			
			wwwMng.addPostParameter("gacha_manage_id", currentGachaData_.id.ToString());
			wwwMng.addPostParameter("gacha_type", currentGachaData_.gacha_type.ToString());
			
			if (!isStepUpGacha)
			{
				wwwMng.addPostParameter("multi_flag", bMulti_? "1" : "0");
			}
			
			//最初はexec_key未保持
			if (api_exec_key == null)
			{
				// The first attempt records the execute key the manager generated, and every retry
				// resends with that same key through sendRequest_identify_key.
				wwwMng.sendRequest(apiName);
				api_exec_key = WWWManager.api_execute_key;
			}
			else
			{
				wwwMng.sendRequest_identify_key(apiName, true, api_exec_key);
			}
			
			while ( !wwwMng.isDone() )
			{
				yield return null;
			}
			
			menuManager_.EnableLoadingIcon ( false );
			
			// A negative code shows the error window and may repeat the request.
			errCode = wwwMng.getError();
		
			if (errCode < 0)
			{
				yield return CommErrorWindow.Instance.errorCheck(errCode);
				
				if ( errCode == -300005 )
				{
					//サーバー側に通信がきていない可能性 => チュートリアルなら処理破綻するため通信失敗時タイトルへ戻す.
					Input.enable = true;
					if (tutorial_.isActive())
					{
						menuManager_.PartRequestTransition(PartManager.ePart.Title, null, FadeMng.eType.AllMask, false);
					}
					isDrawGacha_ = false;
					yield break;
				}

				// The request is repeated only when AtBattle_NoError returns false for the error
				// code.
				roop = !CommErrorWindow.Instance.AtBattle_NoError(wwwMng.getError()) ? true : false;
			}
			else
			{
				// Success ends the loop and the response is parsed below.
				roop = false;
			}
		} while (roop);
		//-------------------------------------------------
		
		Input.enable = true;

		Param.UserUnit[] userUnits;
		// Units and cranes are both parsed from the same response and added to the local user
		// data, since one draw can yield either kind.
		JsonParamBase.parce_basic(out userUnits, wwwMng.getResponseBody(), "user_unit");
		Param.UserCrane[] userCranes;
		JsonParamBase.parce_basic(out userCranes, wwwMng.getResponseBody(), "user_crane");
		
		GetServer_UserUnitMng.AddUserUnit(userUnits);
		GetServer_UserCraneMng.AddUserCrane(userCranes);

		if (Tutorial.Instance.isActive())
		{
			// During the tutorial, tutorial 7's step bit is posted to the server with input locked
			// and the loading icon shown.
			Param_m_tutorial mTutorial = MasterData.getTutorialData(7);
	
			if ( mTutorial != null )
			{
				Input.enable = false;
				menuManager_.EnableLoadingIcon ( true );
				yield return StartCoroutine(NetworkUtility.PostTutorialStep(mTutorial.bit_flag, true));
				menuManager_.EnableLoadingIcon ( false );
				Input.enable = true;
			}
		}
		//演出シーンへ
		FadeBase fade = menuManager_.GetFade(FadeMng.eType.AllMask);
		UIPanel fadePanel = fade.GetComponent<UIPanel>();
		// The fade panel's depth is saved and raised to 105 for the presentation, then restored
		// after the results have faded in.
		int fadePanelDepth = fadePanel.depth;
		fadePanel.depth = 105;

	    Sound.Instance.pauseBgm(true);
	    // This sound starts with the BGM paused and stays until the presentation has faded out.
	    Sound.Instance.playSe(eSe.g_se3, true);

		// A white fade covers the switch into the presentation; the colour goes back to black once
		// the scene has faded in.
		fade.setColor(Color.white);

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		// The menu UI, background and list are hidden while fully faded out so the presentation is
		// shown alone.
		mainParts_.SetEnableUI(false,false);
		mainParts_.GetSubWindowObject().SetActive(false);
		bgParts_.gameObject.SetActive(false);
		gachaListParts_.gameObject.SetActive(false);
		
		// A new presentation object is instantiated from the loaded prefab for each draw and given
		// the drawn units, cranes and step setting, which is null for normal gachas.
		GameObject gachaObj = NGUITools.AddChild(gameObject, gachaPrefab_);
		MenuParts_GachaScene gachaSceneParts = gachaObj.AddComponent<MenuParts_GachaScene>();
		gachaSceneParts.setup(currentGachaData_, userUnits, userCranes, currentStepSetting_);
		
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
		fade.setColor(Color.black);
		
		yield return StartCoroutine(gachaSceneParts.executeScene());
		
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		Sound.Instance.stopSe(eSe.g_se3);
    	Sound.Instance.pauseBgm(false);
		
		//ユーザデータ更新
		yield return StartCoroutine(GetServer_UserDataMng.GetServer_UserData(true, true));
		
		isDrawGacha_ = false;
		
		// The presentation object is destroyed once the screen is faded out, before the result
		// screen is set up.
		Destroy(gachaObj);
		
		bgParts_.gameObject.SetActive(true);
		
		mainParts_.SetEnableUI(true, true);
		
		// メインUI設定
		mainParts_.GetSubWindowObject().SetActive(false);
		mainParts_.setButtonEnable(false, true);
		mainParts_.SetScreenInfo(textMsg_.getMessage(40000));
		
		// ガチャ結果の表示
		yield return StartCoroutine(gachaResultParts_.setup(userUnits, userCranes));
		
		//サブ、タイトルUI表示
		mainParts_.GetSubTitleWindowObject().SetActive(true);
		mainParts_.GetSubTitleWindowLabel().text = TextMessage.Instance.getMessage(500);
		mainParts_.GetComponent<MenuParts_MainUITopStatus>().SetUserParameter();
		
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
		// The depth is restored only after the result screen has faded in.
		fadePanel.depth = fadePanelDepth;
		
		yield return StartCoroutine(gachaResultParts_.execute());
		
		// 通信切断確認
		yield return StartCoroutine(CommErrorWindow.Instance.RebootOrderTransit());
		
		if (isStepUpGacha)
		{
			// currentGachaStepData_ still holds the pre-draw state, so now_step is the step just
			// drawn; with now_step 3 this looks for step 4, and on the last step nothing is found
			// and no notice appears.
			Param.StepGachaSetting nextStepUpSetting = System.Array.Find<Param.StepGachaSetting>(currentGachaStepData_.step_gacha_setting, data => data.step == currentGachaStepData_.now_step + 1);
			if (nextStepUpSetting != null)
			{
				// ステップアップを行った場合
				string mainText = textMsg_.castCtrlCode(textMsg_.castCtrlCode(textMsg_.getMessage(6201), 1, currentGachaStepData_.now_step.ToString()), 2, (currentGachaStepData_.now_step + 1).ToString())
								+ "\n\n" + textMsg_.getMessage(nextStepUpSetting.gust_message_id) + "\n" +  MenuPartsUtility.MakeStepUpGachaDetailText(nextStepUpSetting.info_message_id, nextStepUpSetting, (CommonDefine.Gacha_Type)currentGachaStepData_.gacha_type);
				commWindowLParts_.SetButtonCB(OnButton_CloseCommWindowL);
				commWindowLParts_.ChangePatten_1Button("common_button_02");
				commWindowLParts_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg_.getMessage((int)TextMessage.eID.eID_menu_common_ok));
				commWindowLParts_.SetWindowMainText(mainText, string.Empty);
				commWindowLParts_.SetWindowTitleText(currentGachaData_.gacha_name);
				yield return StartCoroutine(commWindowLParts_.AppearCommonWindowPopUpPibotSelect(true, true));
				// The notice closes only through OnButton_CloseCommWindowL, and the routine waits
				// here until it does.
				while (commWindowLParts_.gameObject.activeSelf)
				{
					yield return null;
				}
			}
		}
		
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		// The result part is finalized after each draw so it can be set up again for the next one.
		gachaResultParts_.FinalizeParts();
		
		//サブ、タイトルUI非表示
		mainParts_.GetSubTitleWindowObject().SetActive(false);
		mainParts_.GetSubWindowObject().SetActive(true);
		mainParts_.setButtonEnable(true, false);
		
		gachaListParts_.gameObject.SetActive(true);
		mainParts_.SetScreenInfo ( textMsg_.getMessage(40042) );
		
		if (isStepUpGacha)
		{
			// Step progress is refetched and pushed to the list so the next buttonCB resolves the
			// new now_step.
			yield return StartCoroutine(GetServer_GachaStepData());
			gachaListParts_.UpdateGachaTipListStepUpUserData(gachaUserStepDatas_);
			gachaListParts_.UpdateGachaStateStepUpArrow(currentGachaData_.id);
		}
		
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}
	
	private void OnButton_CloseCommWindowL(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		Sound.Instance.playSe(eSe.c_se1);
		// Closes the large window, which releases the wait loop in gachaRoutine.
		StartCoroutine(commWindowLParts_.DisapperCommonWindowPopUp("out"));
	}
	
	//-----------------------
    //[UnitBoxLimit]
    private void OnButtonCB_UnitBoxOver(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        // Button handlers cannot yield, so the work runs as a coroutine.
        StartCoroutine(UnitBoxOver(buttonType));
    }
	
    private IEnumerator UnitBoxOver(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
         // The box-over dialog is closed before any navigation.
         yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));

        switch (buttonType)
        {
            case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left:
                // When the function is closed the player sees the closed-function window and this
                // screen reloads; otherwise the monster menu icon animates and the power-up menu
                // opens.
                if (ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Team_Upgrade))
                {
                    Sound.Instance.playSe(eSe.c_se2);
                    yield return ClosedFuncWindow.Instance.openAndCloseWait();
                    menuManager_.MenuRequestTransition(MenuManager.eMenuType.GachaListSelect, null, FadeMng.eType.AllMask, false);
                }
                else
                {
                    Sound.Instance.playSe(eSe.c_se1);
                    menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Monster);
                    menuManager_.MenuRequestTransition(MenuManager.eMenuType.MonsterPowerUp, null, FadeMng.eType.AllMask, false);
                }
                break;
            case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center:
                if (ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Team_Sell))
                {
                    Sound.Instance.playSe(eSe.c_se2);
                    yield return ClosedFuncWindow.Instance.openAndCloseWait();
                    menuManager_.MenuRequestTransition(MenuManager.eMenuType.GachaListSelect, null, FadeMng.eType.AllMask, false);
                }
                else
                {
                    Sound.Instance.playSe(eSe.c_se1);
                    menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Monster);
                    menuManager_.MenuRequestTransition(MenuManager.eMenuType.MonsterSale, null, FadeMng.eType.AllMask, false);
                }
                break;
            case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right:
                // Right opens the unit-box extension flow instead of changing menus.
                if (ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Shop))
                {
                    Sound.Instance.playSe(eSe.c_se2);
                    yield return ClosedFuncWindow.Instance.openAndCloseWait();
                    menuManager_.MenuRequestTransition(MenuManager.eMenuType.GachaListSelect, null, FadeMng.eType.AllMask, false);
                }
                else
                {
                    Sound.Instance.playSe(eSe.c_se1);
                    StartCoroutine(OnButton_ShopLimitDraw(true));
                }
                break;
            default:
                // TOPへ遷移.
                menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);
                break;
        }
     }

	
    //clanebox
    //--------------------
    private void OnButtonCB_CraneBoxOver(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        StartCoroutine(CraneBoxOver(buttonType));
    }
	
    private IEnumerator CraneBoxOver(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
		// Restores the button sprites that the crane dialog turned off before the window closes.
		commonWindow_.Switch2ButtonTypeNoButtonSprite(true);
        yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));

        switch (buttonType)
        {
            case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left:
                // Mirrors UnitBoxOver with crane functions: closed functions reload this screen,
                // open ones go to the crane mix menu.
                if (ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Base_Cranelab_Mix))
                {
                    Sound.Instance.playSe(eSe.c_se2);
                    yield return ClosedFuncWindow.Instance.openAndCloseWait();
                    menuManager_.MenuRequestTransition(MenuManager.eMenuType.GachaListSelect, null, FadeMng.eType.AllMask, false);
                }
                else
                {
                    Sound.Instance.playSe(eSe.c_se1);
                    menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Base);
                    menuManager_.MenuRequestTransition(MenuManager.eMenuType.CraneLabMix, null, FadeMng.eType.AllMask, false);
                }
                break;
            case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center:
                if (ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Base_Cranelab_Sell))
                {
                    Sound.Instance.playSe(eSe.c_se2);
                    yield return ClosedFuncWindow.Instance.openAndCloseWait();
                    menuManager_.MenuRequestTransition(MenuManager.eMenuType.GachaListSelect, null, FadeMng.eType.AllMask, false);
                }
                else
                {
                    Sound.Instance.playSe(eSe.c_se1);
                    menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Base);
                    menuManager_.MenuRequestTransition(MenuManager.eMenuType.CraneLabDecomposition, null, FadeMng.eType.AllMask, false);
                }
                break;
            case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right:
                // Right opens the crane-box extension flow.
                if (ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Shop))
                {
                    Sound.Instance.playSe(eSe.c_se2);
                    yield return ClosedFuncWindow.Instance.openAndCloseWait();
                	menuManager_.MenuRequestTransition(MenuManager.eMenuType.GachaListSelect, null, FadeMng.eType.AllMask, false);
                }
                else
                {
                    Sound.Instance.playSe(eSe.c_se1);
                    StartCoroutine(OnButton_ShopLimitDraw(false));
                }
                break;
            default:
                // Other buttons do nothing here.
                break;
        }
    }
	//--------------------

	private IEnumerator OnButton_ShopLimitDraw(bool isUnitBox)
	{
		int before = 0;
		int after = 0;
            
		string dialogMsg = string.Empty;
		TextMessage textMsg = TextMessage.Instance;
		
		// Remembered so exchangeRoutine extends the same box this dialog is about.
		isUnitLimitExtend_ = isUnitBox;
		
        // Input is locked while the latest limit info is fetched; the callback stores it in
        // shopLimitInfo_ and the payment result is ignored.
        Input.enable = false;
        menuManager_.EnableLoadingIcon(true);

        // 最新の情報を取得する.
        yield return StartCoroutine(NetworkUtility.GetShopLimitInfo((Param.ShopLimitInfo a) => { shopLimitInfo_ = a; }, (Param.TotalPayment b) => { }));
        
        menuManager_.EnableLoadingIcon(false);
        Input.enable = true;
        
        // ポップアップを閉じる.
        if (commonWindow_.gameObject.activeSelf)
        {
            yield return StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
        }

		if(isUnitBox == true)
		{
			dialogMsg = textMsg.getMessage(5050);
	        // Only the first entry of the unit or crane limit array is read.
	        before = shopLimitInfo_.unit_limit[0].before_num;
            after = shopLimitInfo_.unit_limit[0].after_num;
		}
		else
		{
			dialogMsg = textMsg.getMessage(5060);
	        before = shopLimitInfo_.cranebox_limit[0].before_num;
            after = shopLimitInfo_.cranebox_limit[0].after_num;
		}
		
		// 数を書く.
        if (before > 0 && after > 0)
        {
            // Substitutes only when both numbers are positive, e.g. before 100 and after 110 fill
            // codes 1 and 2 with 100 and 110.
            dialogMsg = textMsg.castCtrlCode(textMsg.castCtrlCode(dialogMsg, 1, before.ToString()), 2, after.ToString());
        }
		
        // ポップアップを出す.
        if (before != after)
        {
        
        	//[Extension]
			//ポップアップを出す.
            commonWindow_.SetWindowMainText(dialogMsg, string.Empty);
            // With room left to extend, a yes/no dialog goes to OnButton_ShopLimit_YesNo.
            commonWindow_.ChangePatten_2Button();
			commonWindow_.SetButtonCB(OnButton_ShopLimit_YesNo);
	        commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_yes));
			commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_no));
            StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
        }
        else
        {
        
        	//[Extension]
			//ポップアップを出す.
			string limitMsg = string.Empty;
			if(isUnitBox == true)
			{
				limitMsg = TextMessage.Instance.getMessage(5052);
			}
			else
			{
				limitMsg = TextMessage.Instance.getMessage(5062);
			}
			commonWindow_.SetWindowMainText(limitMsg, string.Empty);
            commonWindow_.ChangePatten_1Button("common_button_02");
			// With before equal to after no extension remains, so a plain OK dialog is shown, and
			// once it closes the waiting capacity loop is released.
			commonWindow_.SetButtonCB(null);
	        commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_ok));
            StartCoroutine(commonWindow_.AppearCommonWindowPopUp(true));
            // Waits for the dialog to close before clearing the flag.
            while (commonWindow_.isWindowPopUp_)
            {
                yield return null;
            }
			
			//キャンセル押下
			enableExtensionRoutine = false;
        }
	}
    
    private void OnButton_ShopLimit_YesNo(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        // Runs the answer as a coroutine so the cost check and exchange can wait.
        StartCoroutine(OnButton_ShopLimit_YesNo_Routine(buttonType));
    }
    
    private IEnumerator OnButton_ShopLimit_YesNo_Routine(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        // Yes checks for one core stone and starts the exchange; No releases the capacity loop.
        if (buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
        {
            Sound.Instance.playSe(eSe.c_se1);

            // コアが足りているかチェック.
            if (openNotEnoughCoreStone(1))
            {
                // 足りない場合抜ける.
                yield break;
            }
            // The exchange's own OK dialog releases the capacity loop.
            StartCoroutine(exchangeRoutine());
        }
        else
        {
            Sound.Instance.playSe(eSe.c_se2);
            //キャンセル押下
            enableExtensionRoutine = false;
        }
    }
        
	private IEnumerator exchangeRoutine()
    {
        // The endpoint follows the box chosen in OnButton_ShopLimitDraw.
        string urlid = isUnitLimitExtend_ ? URL.SHOP_UNIT_EXTEND : URL.SHOP_CRANEBOX_EXTEND;
        TextMessage textMsg = TextMessage.Instance;
        
        // shopExtendCommon performs the request; its result is read back from WWWManager's error
        // code.
        yield return StartCoroutine(NetworkUtility.shopExtendCommon (urlid));
        
        // エラーなく交換完了した場合.
        if (WWWManager.Instance.getError() >= 0)
        {
            // ポップアップを出す.
            commonWindow_.ChangePatten_1Button("common_button_02");
			// OK on the success dialog releases the capacity loop through
			// OnButton_CommonWindowCloceShop.
			commonWindow_.SetButtonCB(OnButton_CommonWindowCloceShop);
	        commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_ok));

			int diff = 0;
			if(isUnitLimitExtend_ == true)
			{				
				// The local copy is advanced one step: with before 100 and after 110, diff is 10,
				// before becomes 110 and after 120, and the message shows 110.
				diff = shopLimitInfo_.unit_limit[0].after_num - shopLimitInfo_.unit_limit[0].before_num;
					shopLimitInfo_.unit_limit[0].before_num = shopLimitInfo_.unit_limit[0].after_num;
					shopLimitInfo_.unit_limit[0].after_num += diff;
				commonWindow_.SetWindowMainText(textMsg.castCtrlCode(textMsg.getMessage(5051), 1, shopLimitInfo_.unit_limit[0].before_num.ToString()), string.Empty);

			}
			else
			{
				diff = shopLimitInfo_.cranebox_limit[0].after_num - shopLimitInfo_.cranebox_limit[0].before_num;
					shopLimitInfo_.cranebox_limit[0].before_num = shopLimitInfo_.cranebox_limit[0].after_num;
					shopLimitInfo_.cranebox_limit[0].after_num += diff;
				commonWindow_.SetWindowMainText(textMsg.castCtrlCode(textMsg.getMessage(5061), 1, shopLimitInfo_.cranebox_limit[0].before_num.ToString()), string.Empty);

			}
			
	        // The top status is refreshed from the cached user data after the exchange.
	        menuManager_.getMainUI().GetComponent<MenuParts_MainUITopStatus>().SetUserParameter(GetServer_UserDataMng.GetUserData());
            StartCoroutine(commonWindow_.AppearCommonWindowPopUp());
            
        }
        else // エラー発生で交換NGの場合.
        {
            // On failure the error window is shown and no success dialog appears.
            yield return CommErrorWindow.Instance.errorCheck(WWWManager.Instance.getError());
        }
    }
        
    private void OnButton_CommonWindowCloceShop(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        Sound.Instance.playSe(eSe.c_se1);
		//Continue押下
		enableExtensionRoutine = false;
    }
 
    /// <summary>
    /// Replaces the list with the core-stone shop: input is locked, the list slides out, the back
    /// button is pointed at the list, and the shop slides in with the payment data.
    /// </summary>
    protected override IEnumerator toCoreStone()
    {
        Input.enable = false;
        yield return StartCoroutine(gachaListParts_.slideOut());
        gachaListParts_.gameObject.SetActive(false);

		mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack_CoreStone);
		mainParts_.SetScreenInfo ( textMsg_.getMessage (40041) );
        shopCoreStoneParts_.gameObject.SetActive(true);
        yield return StartCoroutine(shopCoreStoneParts_.slideIn(totalPayment_, limitPayment_));
        Input.enable = true;
    }
    
    public void OnButtonCB_SubWindowBack_CoreStone()
    {
        // Back from the shop starts the slide back to the gacha list.
        StartCoroutine(toGachaList());
    }

    /// <summary>
    /// Reverses toCoreStone: the shop slides out, the back button goes back to the base handler,
    /// and the list slides in with input locked until done.
    /// </summary>
    private IEnumerator toGachaList()
    {
        Input.enable = false;
        yield return StartCoroutine(shopCoreStoneParts_.slideOut());
        shopCoreStoneParts_.gameObject.SetActive(false);

		mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack);
		mainParts_.SetScreenInfo ( textMsg_.getMessage (40042) );
        gachaListParts_.gameObject.SetActive(true);
        yield return StartCoroutine(gachaListParts_.slideIn());
        Input.enable = true;
    }
}
