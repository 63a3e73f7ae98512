/*
 * Drives the material-lab creation screen. It loads six menu parts and wires their buttons, then
 * moves the player from a level list, through a difficulty list when a list has several detail
 * rows, to a confirm or error pop-up, a server combine request and a result scene. The chosen
 * list, its detail rows, its recipe rows and the detail id are kept in fields between steps, so a
 * selection must run before CreateConfirm sends the request. The sub-window back button is rebound
 * whenever the player moves between the two lists.
 */
using System.Collections;
using UnityEngine;

public class MenuScreen_MaterialLabCreate : MenuScreenBase
{
    //-----enumrator-----
    private const int USE_PARTS_MAT_LAB_LIST_LEVEL		= 0;
	private const int USE_PARTS_COMMOWN_WINDOW			= 1;
	private const int USE_PARTS_MENU_BG 			 	= 2;
	private const int USE_PARTS_MAIN_UI 				= 3;
	private const int USE_PARTS_MAT_LAB_CREATE_LIST_	= 4;
	private const int USE_PARTS_MAT_LAB_CREATE_SCENE	= 5;

	/// <summary>
	/// Paths are indexed by the USE_PARTS_ constants, and menuPartsObj_ is sized from this array's
	/// length, so a new part needs both a constant and an entry at the same position.
	/// </summary>
	private string[] useMenuParts_ = new string[]
	{
		"Prefabs/GUI/Menu/Panel_Material_LvSelect",		/*0*/
		"Prefabs/GUI/Battle/Panel_common_window",		/*1*/
		"Prefabs/GUI/Menu/Panel_MenuBg",				/*2*/
		"Menu_MainUI",									/*3*/
		"Prefabs/GUI/Menu/Panel_Material_Create_List",	/*4*/
		"Prefabs/GUI/Menu/Panel_MaterialScene",			/*5*/
	};

	/// <summary>
	/// Allocated once and reused if this screen is initialized again; each slot holds the
	/// GameObject fetched for the path at the same index.
	/// </summary>
	private GameObject[]					menuPartsObj_;
	private MenuParts_MaterialLabLevelList	menuParts_MataLabLevelList_;
    private MenuParts_CommonWindow          menuParts_CommonWindow_;
    private MenuParts_MenuBG				menuParts_MenuBG_;
	private MenuParts_MainUI            	menuParts_MainUi_;
	private MenuParts_MaterialLabCreateList	menuParts_MatCreateList_;
	private MenuParts_MaterialScene			menuParts_MaterialScene_;
	/// <summary>
	/// Read from the same main UI object as menuParts_MainUi_; MaterialSceneSkipButton uses it to
	/// run the bell counter after returning from the result scene.
	/// </summary>
	private MenuParts_MainUITopStatus       menuParts_TopStatus_;

	// 素材生成画面で選択された生成パターン
	private Param_m_material_combine_list				choiceCombineList_;				// どのマットラボが選択されたか
	/// <summary>
	/// Detail rows of the chosen combine list; index 0 is the row the result scene shows, and
	/// ChoiceCreateList overwrites it with the picked difficulty.
	/// </summary>
	private Param_m_material_combine_list_detail[]		currentCombListDitail_;
	private Param_m_material_combine_recipe[]			currentCombListRecipe_;
	/// <summary>
	/// The detail id sent to NetworkUtility.CombineMaterial when the player confirms.
	/// </summary>
	private int											currentCombListDitailID_;
	private Tutorial									tutorial_;

    public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
    {
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));

		if ((menuPartsObj_ == null) || (menuPartsObj_.Length == 0))
		{
			menuPartsObj_ = new GameObject[useMenuParts_.Length];
		}

        menuPartsObj_[USE_PARTS_MAT_LAB_LIST_LEVEL]	= menuManager_.GetMenuParts<MenuParts_MaterialLabLevelList>(useMenuParts_[USE_PARTS_MAT_LAB_LIST_LEVEL]);
		menuPartsObj_[USE_PARTS_COMMOWN_WINDOW]		= menuManager_.GetMenuParts<MenuParts_CommonWindow>(useMenuParts_[USE_PARTS_COMMOWN_WINDOW]);
		menuPartsObj_[USE_PARTS_MENU_BG]			= menuManager_.GetMenuParts<MenuParts_MenuBG>(useMenuParts_[USE_PARTS_MENU_BG]);
		// Fetched with the untyped overload; both the MainUI and the MainUITopStatus components
		// are read from this one object.
		menuPartsObj_[USE_PARTS_MAIN_UI]			= menuManager_.GetMenuParts(useMenuParts_[USE_PARTS_MAIN_UI]);
		menuPartsObj_[USE_PARTS_MAT_LAB_CREATE_LIST_]	= menuManager_.GetMenuParts<MenuParts_MaterialLabCreateList>(useMenuParts_[USE_PARTS_MAT_LAB_CREATE_LIST_]);
		menuPartsObj_[USE_PARTS_MAT_LAB_CREATE_SCENE]	= menuManager_.GetMenuParts<MenuParts_MaterialScene>(useMenuParts_[USE_PARTS_MAT_LAB_CREATE_SCENE]);

		menuParts_MataLabLevelList_	= menuPartsObj_[USE_PARTS_MAT_LAB_LIST_LEVEL].GetComponent<MenuParts_MaterialLabLevelList>();
		menuParts_CommonWindow_		= menuPartsObj_[USE_PARTS_COMMOWN_WINDOW].GetComponent<MenuParts_CommonWindow>();
		menuParts_MenuBG_			= menuPartsObj_[USE_PARTS_MENU_BG].GetComponent<MenuParts_MenuBG>();
		menuParts_MainUi_			= menuPartsObj_[USE_PARTS_MAIN_UI].GetComponent<MenuParts_MainUI>();
		menuParts_MatCreateList_	= menuPartsObj_[USE_PARTS_MAT_LAB_CREATE_LIST_].GetComponent<MenuParts_MaterialLabCreateList>();
		menuParts_MaterialScene_	= menuPartsObj_[USE_PARTS_MAT_LAB_CREATE_SCENE].GetComponent<MenuParts_MaterialScene>();
        menuParts_TopStatus_        = menuPartsObj_[USE_PARTS_MAIN_UI].GetComponent<MenuParts_MainUITopStatus>();

		// Part initialization is started without yielding, so those coroutines run alongside the
		// rest of this method and the callback setup below.
		StartCoroutine(menuParts_MataLabLevelList_.InitializeParts(args));
		StartCoroutine(menuParts_MenuBG_.InitializeParts(args));
		StartCoroutine(menuParts_CommonWindow_.InitializeParts(args));
		StartCoroutine(menuParts_MatCreateList_.InitializeParts(args));
		StartCoroutine(menuParts_MaterialScene_.InitializeParts(args));

		// この画面はメインUIの設定を上書き
		menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(4500);					// マットラボ
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_MatLvList);

		// レベル表示スクロールビューのボタンにコールバック登録
		menuParts_MataLabLevelList_.SetButtonCB_ChoiceLevelList(OnButton_ChoiceLevelList);

		// 難易度選択画面のボタンにコールバック登録
		menuParts_MatCreateList_.SetButtonCB_ChoiceCreateList(OnButton_ChoiceCreateList);

		// マットラボシーン
		menuParts_MaterialScene_.SetButtonCB_SkipButton(OnButton_MaterialSceneSkipButton);

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40050));								// 生成レベル選択

		tutorial_ = Tutorial.Instance;
		StartCoroutine(execute());
    }

    protected override IEnumerator execute()
    {
		yield return StartCoroutine(base.execute());

		// Tutorial entry 15 plays only when the server user data says it has not been played;
		// TutorialOnDisable handles its close.
		if (GetServer_UserDataMng.CheckTutorialPlayed(15) == false)
		{
			Param_m_tutorial	mTutorial = MasterData.getTutorialData(15);

			if (mTutorial != null)
			{
				tutorial_.execute(mTutorial.tutorial_id, null);
				tutorial_.SetTutorialOnDisable( TutorialOnDisable );
			}
		}

		Debug.Log("MenuScreen MaterialLabListSelect start.");
    }

    public override IEnumerator InitializeTween()
    {
		// The screen opens on the level list; the difficulty list is only started later, from a
		// selection or a return.
		yield return StartCoroutine(menuParts_MataLabLevelList_.StartMatLabLevelList());
    }

    public override void FinalizeMenu(bool isFading)
    {
		base.FinalizeMenu( isFading );
		// Only the create list is finalized here; the level list is closed by FinalizeTween.
		menuParts_MatCreateList_.FinalizeParts();

        if (isFading)
        {
            menuParts_MenuBG_.SetTransitionThrough(false);
        }
    }


	/// <summary>
	/// While the tutorial waits for player control and the level list is visible, this starts the
	/// list's auto scroll once and advances the tutorial. The isScrollAutoMove_ check keeps it from
	/// restarting the scroll on every frame.
	/// </summary>
	private void Update()
	{
		// チュートリアル
		if (tutorial_ != null)
		{
			if ((tutorial_.isActive() == true) && (tutorial_.eNowCommond_ == eTutorialCommand.WaitControl))
			{
				if (menuParts_MataLabLevelList_.gameObject.activeSelf == true)
				{
					if (menuParts_MataLabLevelList_.isScrollAutoMove_ == false)
					{
						menuParts_MataLabLevelList_.StartMoveScroll(1.0f);
						Tutorial.Instance.advanceTutorial(-1);
					}
				}
			}
		}
	}


	// マットラボを選択されたとき
	private void OnButton_ChoiceLevelList(Param_m_material_combine_list m_comb_list)
	{
		// Button callbacks cannot yield, so each handler here only starts the coroutine that does
		// the work.
		StartCoroutine(ChoiceCreateLevelList(m_comb_list));
	}


	/// <summary>
	/// Stores the chosen list and loads its detail rows. With more than one row it swaps the level
	/// list for the difficulty list; with one row it checks stock, bell and cap at once and shows
	/// the confirm or error pop-up.
	/// </summary>
	private IEnumerator ChoiceCreateLevelList(Param_m_material_combine_list m_comb_list)
	{
		Sound.Instance.playSe(eSe.c_se1);
        
		choiceCombineList_ = m_comb_list;
		currentCombListDitail_ = MasterData.getMatLabListDitail(m_comb_list.id);


		// 難易度を複数選ぶ場合(レイドボスのみ)
		if (1 < currentCombListDitail_.Length)
		{
			// The first row's id is a default that ChoiceCreateList replaces once a difficulty is
			// picked.
			currentCombListDitailID_ = currentCombListDitail_[0].id;

			yield return StartCoroutine(menuParts_MataLabLevelList_.EndMatLabLevelList());

			// この画面はメインUIの設定を上書き
			menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_MatCreateList);
			menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40051));				// 生成難易度選択

			yield return StartCoroutine(menuParts_MatCreateList_.StartMatLabCreateList(choiceCombineList_, currentCombListDitail_));
		}


		// それ以外は素材生成開始ボタンを直に表示する
		else
		{
			// The first recipe row is the source item; the destination is the object of the
			// detail's incentive, and both counts are read from the user's evolution items.
			currentCombListDitailID_ = currentCombListDitail_[0].id;
			currentCombListRecipe_ = MasterData.getMatLabCombineRecipe(currentCombListDitail_[0]);

			Param.UEvolutionItem	userEvoSrc	= GetServer_UserItemMng.GetUserItemEvolutionFromId(currentCombListRecipe_[0].object_id);
			Param.UEvolutionItem	userEvoDest	= GetServer_UserItemMng.GetUserItemEvolutionFromId(MasterData.getIncentiveFromId(currentCombListDitail_[0].m_incentive_id).object_id);
			Param.UserData			userData	= GetServer_UserDataMng.GetUserData();

			// Each failing check overwrites failedType, so the last failing one wins. For example,
			// holding 3 of 5 needed items and 100 of 200 bell gives Type_BellShortage, and a
			// destination count of 999 outranks both.
			eMaterialLab_FailedType	failedType = eMaterialLab_FailedType.Type_None;

			// 必要な素材が足りない
			if (userEvoSrc.num < currentCombListRecipe_[0].num)
			{
				failedType = eMaterialLab_FailedType.Type_SrcItemShortage;
			}

			// 必要ベルが足りない
			if (userData.bell_now < choiceCombineList_.consume_bell)
			{
				failedType = eMaterialLab_FailedType.Type_BellShortage;
			}

			// 個数が上限に達している
			if (userEvoDest.num == 999)
			{
				failedType = eMaterialLab_FailedType.Type_IncentiveItemMax;
			}

			// すべてクリアできていたら確認ポップアップを表示する
			if (failedType == eMaterialLab_FailedType.Type_None)
			{
				// The bell cost shown comes from the combine list, not from the detail row.
				SetCommonWindowCombConfirm( currentCombListRecipe_[0], currentCombListDitail_[0], m_comb_list.consume_bell );

				yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
			}
			// それ以外はエラーポップアップを表示する
			else
			{
				SetCommonWindowCombFailed( failedType );

				yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
			}
		}
	}


	// 生成ボタン以外が選択された場合は生成開始確認ポップアップを表示
	private void OnButton_ChoiceCreateList(Param_m_material_combine_list_detail ditail, eMaterialLab_FailedType failedType)
	{
		StartCoroutine(ChoiceCreateList(ditail, failedType));
	}


	/// <summary>
	/// The create list part decides failedType; this only picks the sound and pop-up. The error
	/// path leaves the stored detail, recipe and id unchanged.
	/// </summary>
	private IEnumerator ChoiceCreateList(Param_m_material_combine_list_detail ditail, eMaterialLab_FailedType failedType)
	{
		// 生成できない場合はエラーポップアップを表示する
		if (failedType != eMaterialLab_FailedType.Type_None)
		{
			Sound.Instance.playSe( eSe.c_se3 );

			SetCommonWindowCombFailed( failedType );
		}

		// すべてクリアできていたら確認ポップアップを表示する
		else
		{
			Sound.Instance.playSe( eSe.c_se1 );

			currentCombListDitailID_ = ditail.id;
			Param_m_material_combine_recipe[] listRecipe = MasterData.getMatLabCombineRecipe(ditail);

			// Writing index 0 makes CreateConfirm's result scene use the picked difficulty;
			// MaterialSceneSkipButton loads the rows again afterwards.
			currentCombListDitail_[0] = ditail;
			currentCombListRecipe_ = listRecipe;

			SetCommonWindowCombConfirm( listRecipe[0], ditail, choiceCombineList_.consume_bell);
		}
		// The appear call is shared by both branches, after the window content is set.
		yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
	}


	// 確認ウィンドウ表示 : 生成取得可能
	private void SetCommonWindowCombConfirm( Param_m_material_combine_recipe recipe, Param_m_material_combine_list_detail ditail, int needBell )
	{
		// Two-button window whose Yes and No both go to OnButton_CreateConfirm. Control codes 1, 2
		// and 3 in the text are replaced by the source stone name, the destination stone name and
		// the bell cost.
		menuParts_CommonWindow_.ChangePatten_2Button();
		menuParts_CommonWindow_.SetButtonCB(OnButton_CreateConfirm);
		string mainText = TextMessage.Instance.getMessage(4509);
		string detailText;

		Param_m_evolution_stone stoneSrc	= MasterData.getEvoStoneData(recipe.object_id);
		Param_m_incentive	srcIncentive	= MasterData.getIncentiveFromId(ditail.m_incentive_id);
		Param_m_evolution_stone stoneDest	= MasterData.getEvoStoneData(srcIncentive.object_id);

		detailText = TextMessage.Instance.castCtrlCode(mainText, 1, stoneSrc.name);
		detailText = TextMessage.Instance.castCtrlCode(detailText, 2, stoneDest.name);
		detailText = TextMessage.Instance.castCtrlCode(detailText, 3, needBell.ToString() );

		menuParts_CommonWindow_.SetWindowMainText(detailText);
		menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage(4512));
		menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage(4513));
	}


	// 確認ウィンドウ表示 : 生成取得不可能
	private void SetCommonWindowCombFailed(eMaterialLab_FailedType failedType)
	{
		// One-button window. The message is chosen from failedType, and Type_SrcItemShortage or
		// any other value falls through to the last message.
		menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
		menuParts_CommonWindow_.SetButtonCB(OnButton_CreateFailed);
		menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(4514));

		string mainText;

		// 個数が上限に達している
		if (failedType == eMaterialLab_FailedType.Type_IncentiveItemMax)
		{
			mainText = TextMessage.Instance.getMessage(4515);
		}
        // ベルが足りない
		else if (failedType == eMaterialLab_FailedType.Type_BellShortage)
		{
			mainText = TextMessage.Instance.getMessage(4516);
		}

		// それ以外
		else
		{
			mainText = TextMessage.Instance.getMessage(4517);
		}
		menuParts_CommonWindow_.SetWindowMainText(mainText);
	}


	// 生成確認アイコン選択された時
	private void OnButton_CreateConfirm(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine(CreateConfirm(buttonType));
	}


	// Yes
	private IEnumerator CreateConfirm(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		// Yes closes the pop-up, sends the combine request for currentCombListDitailID_ and plays
		// the result scene behind a fade. No only closes the pop-up, and any other button type
		// does nothing.
		switch (buttonType)
		{
			// Yes
			case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes:
			{
				Sound.Instance.playSe(eSe.c_se1);

				yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp());

				// 通信
				Input.enable = false;

				menuManager_.EnableLoadingIcon(true);
				yield return StartCoroutine(NetworkUtility.CombineMaterial(currentCombListDitailID_));
				menuManager_.EnableLoadingIcon(false);

				Input.enable = true;

				// エラー
				if (WWWManager.Instance.getError() < 0)
				{
					yield break;
				}
				else
				{
					Sound.Instance.stopBgm();

					// 通常フェード開始→終了まで
					yield return StartCoroutine(menuManager_.RequestFadeOut());


					// 遷移をラボラトリシーン
					if (menuParts_MatCreateList_.gameObject.activeSelf == true)
					{
						yield return StartCoroutine(menuParts_MatCreateList_.EndMatLabCreateList());
					}
					if (menuParts_MataLabLevelList_.gameObject.activeSelf == true)
					{
						yield return StartCoroutine(menuParts_MataLabLevelList_.EndMatLabLevelList());
					}

					// メニューアイコンを動けないようにし、ビジュアル的にも消す
					menuParts_MainUi_.SetEnableUI(false, /* menuSmoothActive */ false);


					// Uses index 0 of the stored detail and recipe rows, which both selection
					// paths fill before the pop-up appears.
					yield return StartCoroutine(menuParts_MaterialScene_.StartMaterialScene(currentCombListDitail_[0], currentCombListRecipe_[0]));

					// The k_jg4 sound started here is stopped by MaterialSceneSkipButton.
					Sound.Instance.playSe(eSe.k_jg4);

					// 通常フェード開始
					yield return StartCoroutine(menuManager_.RequestFadeIn());
				}
				break;
			}

			// No
			case MenuParts_CommonWindow.eCommonWindowButtonType.Button_No:
			{
				Sound.Instance.playSe(eSe.c_se2);

				yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp());
				break;
			}
		}
	}

	// 生成確認アイコン選択された時
	private void OnButton_CreateFailed(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine(Createfailed(buttonType));
	}


	// Yes
	private IEnumerator Createfailed(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		// Every button on the error pop-up just closes it.
		Sound.Instance.playSe(eSe.c_se1);
		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp());
	}


	// 入手演出スキップ
	private void OnButton_MaterialSceneSkipButton()
	{
		StartCoroutine(MaterialSceneSkipButton());
	}


	// 素材入手演出スキップ
	private IEnumerator MaterialSceneSkipButton()
	{
		// Stops the k_jg4 sound from CreateConfirm, then restores the main UI, bell counter and
		// normal music under a fade.
		Sound.Instance.playSe(eSe.c_se1);
		Sound.Instance.stopSe(eSe.k_jg4);


		// メインメニューフェードを落とす
		yield return StartCoroutine(menuManager_.RequestFadeOut());


		yield return StartCoroutine(menuParts_MaterialScene_.EndMaterialScene());
		menuParts_MainUi_.SetEnableUI(true, /* menuSmoothActive */ true);
		StartCoroutine(menuParts_TopStatus_.CounterBellRoutine());

		// 通常BGM
		Sound.Instance.playBgm(eBgm.m_bgm1);


		// フェードイン
		yield return StartCoroutine(menuManager_.RequestFadeIn());


		// The detail rows are loaded again, which resets index 0 after ChoiceCreateList's
		// overwrite; a list with several rows returns to the difficulty list, otherwise to the
		// level list.
		currentCombListDitail_ = MasterData.getMatLabListDitail(choiceCombineList_.id);

		if (1 < currentCombListDitail_.Length)
		{
			yield return StartCoroutine(menuParts_MatCreateList_.StartMatLabCreateList(choiceCombineList_, currentCombListDitail_));
		}
		else
		{
			yield return StartCoroutine(menuParts_MataLabLevelList_.StartMatLabLevelList());
		}
	}


	private void OnButton_SubWindowBack_MatLvList()
	{
		StartCoroutine(SubWindowBack_MatLvList());
	}


	/// <summary>
	/// The level list's exit tween runs before the transition back to the lab menu screen.
	/// </summary>
	private IEnumerator SubWindowBack_MatLvList()
	{
		yield return StartCoroutine(menuParts_MataLabLevelList_.EndMatLabLevelList());
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.MaterialLabListSelect, null, FadeMng.eType.None);
	}


	public override IEnumerator FinalizeTween()
	{
		// Skipped when the level list is already hidden, for example while the difficulty list or
		// the result scene is showing.
		if (menuParts_MataLabLevelList_.gameObject.activeSelf == true)
		{
			yield return StartCoroutine( menuParts_MataLabLevelList_.EndMatLabLevelList() );
		}
	}


	private void OnButton_SubWindowBack_MatCreateList()
	{
		StartCoroutine(SubWindowBack_MatCreateList());
	}


	/// <summary>
	/// Closes the difficulty list, then restores the level list's screen title and back button
	/// before the level list slides in again.
	/// </summary>
	private IEnumerator SubWindowBack_MatCreateList()
	{
		yield return StartCoroutine(menuParts_MatCreateList_.EndMatLabCreateList());
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40050));											// 生成レベル選択

		// この画面はメインUIの設定を上書き
		menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_MatLvList);
		yield return StartCoroutine(menuParts_MataLabLevelList_.StartMatLabLevelList());
	}


	// チュートリアル画面を抜けたら
	private void TutorialOnDisable( int tutorialId )
	{
		// After tutorial entry 15 closes, it is recorded as played in local save data and this
		// same screen is requested again; other tutorial ids are ignored.
		Param_m_tutorial	mTutorial = MasterData.getTutorialDataFromTutorialId(tutorialId);

		if (mTutorial != null)
		{
			if (mTutorial.id == 15)
			{
				// チュートリアルを見た記録
				LocalSaveData.Instance.UpdateTutorialPlayed(mTutorial.id);

				// マットラボ画面へ遷移
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.MaterialLabCreate, null, FadeMng.eType.None);
			}
		}
	}
}
