/*
 * Runs the quest result screen. InitializeMenu resolves and caches its parts, reusing any already
 * held in fields, and hides the detail and get-scene panels. It hands several of them to the
 * result part through args, prepares a friend request window when args contains friend_unit, and
 * records which screen comes next. execute then plays the result sequence in order: slide-in, a
 * click, point count, item reveal, the friend routine, a one-time tutorial, a reboot check and the
 * mission clear bonus. It then chooses the next screen. TransitNext picks area or dungeon
 * selection based on which areas and dungeons are missing from the local save lists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MenuScreen_Result : MenuScreenBase
{
	private MenuParts_Result		 resultParts_;
	private MenuParts_ResultFriend friendParts_;
    private MenuParts_MonsterDetail monsterDetailParts_;
	private MenuParts_CraneDetail craneDetailParts_;
	private MenuParts_GetScene getSceneParts_;
	private MenuParts_GetScene getSceneCraneParts_;
	private MenuParts_MainUITopStatus statusParts_;
	private MenuParts_MainUI mainParts_;
    private MenuParts_MenuBG bgParts_;
    private MenuParts_ClearBonusWindow clearBonusParts_;
	
	private MenuManager.eMenuType nextMenu_;
	private Param.UserQuest _oldQuest;
	private int _quest_id;
	
	private bool isTutorialPlayed_;


	public MenuScreen_Result()
	{}
	
	public override IEnumerator InitializeMenu( MenuManager menuManager,
												Hashtable args )
	{
        yield return StartCoroutine(base.InitializeMenu(menuManager, args));

	    // Parts are fetched once and reused if this screen is initialized again on the same
	    // component.
	    if( statusParts_ == null )
		{
			GameObject MainUI = menuManager.getMainUI();
			statusParts_ = MainUI.GetComponent<MenuParts_MainUITopStatus>();
			mainParts_ = MainUI.GetComponent<MenuParts_MainUI>();
		}

        // The main UI buttons are disabled here and turned back on in FinalizeMenu.
        mainParts_.setButtonEnable(false, true);
        mainParts_.GetSubTitleWindowObject().SetActive(true);
        mainParts_.GetSubTitleWindowLabel().text = TextMessage.Instance.getMessage(500);

		mainParts_.SetScreenInfo( TextMessage.Instance.getMessage(40000) );

	    if( monsterDetailParts_ == null )
		{
	        monsterDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_MonsterDetail>("Prefabs/GUI/Menu/Panel_monster_detail");
		}
		monsterDetailParts_.gameObject.SetActive(false);
		
		if( craneDetailParts_ == null )
		{
			craneDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneDetail>("Prefabs/GUI/Menu/Panel_Crane_Detail");
		}
		// The crane detail part finishes initializing before it is hidden.
		yield return StartCoroutine( craneDetailParts_.InitializeParts(args ) );
		craneDetailParts_.gameObject.SetActive(false);

		getSceneParts_ = menuManager.GetMenuPartsComponent<MenuParts_GetScene>("Prefabs/GUI/Menu/Panel_GetRareScene");
		getSceneParts_.gameObject.SetActive(false);
		
		getSceneCraneParts_ = menuManager.GetMenuPartsComponent<MenuParts_GetScene>("Prefabs/GUI/Menu/Panel_GetCraneScene");
		getSceneCraneParts_.gameObject.SetActive(false);

		if( bgParts_ == null )
		{
			bgParts_ = menuManager.GetMenuPartsComponent<MenuParts_MenuBG>("Prefabs/GUI/Menu/Panel_MenuBg");
		}
		bgParts_.gameObject.SetActive(true);
        if (clearBonusParts_ == null)
        {
            clearBonusParts_ = menuManager.GetMenuPartsComponent<MenuParts_ClearBonusWindow>("Prefabs/GUI/Menu/Panel_ClearBonus_window");
        }
        // The clear bonus part is initialized without waiting, so this runs alongside the rest of
        // setup.
        StartCoroutine(clearBonusParts_.InitializeParts(args));

		// The result part takes these panels from args, so they are stored before its
		// InitializeParts runs.
		args[ "StatusParts" ] = statusParts_;
		args[ "MonsterDetailParts" ] = monsterDetailParts_;
		args[ "CraneDetailParts" ] = craneDetailParts_;
		args[ "GetSceneParts" ] = getSceneParts_;
		args[ "GetSceneCraneParts" ] = getSceneCraneParts_;

		if( resultParts_ == null )
		{
			resultParts_ = menuManager.GetMenuPartsComponent<MenuParts_Result>("Prefabs/GUI/Quest/Panel_quest_result");
		}
		resultParts_.gameObject.SetActive(true);

	    yield return StartCoroutine( resultParts_.InitializeParts( args ) );
		
		//ゲストが来たらそここで回す
		friendParts_ = null;
		// friendParts_ is reset to null just before, so a friend window from an earlier use does
		// not run when args lacks friend_unit.
		if(args.Contains("friend_unit")==true)
		{
			friendParts_ = menuManager.GetMenuPartsComponent<MenuParts_ResultFriend>("Prefabs/GUI/Quest/Panel_friend_request_window");
			friendParts_.gameObject.SetActive(true);
			yield return StartCoroutine( friendParts_.InitializeParts( args ) );
			
			friendParts_.gameObject.SetActive(false);
		}
		
		//Fromでここ來た時どこに飛ぶか決める。ない場合のデフォルト入れとく
		nextMenu_ = MenuManager.eMenuType.SelectArea;
		// The default is SelectArea, and a FromScene value of 2 switches the target to Mine.
		if( args.Contains("FromScene") == true && (int)args["FromScene"] == 2 )
		{
			nextMenu_ = MenuManager.eMenuType.Mine;//マイルーム
		}

		if( args.ContainsKey( "UserQuestData" ) ){
			_oldQuest = (Param.UserQuest)args[ "UserQuestData" ];
			// quest_id is read only when UserQuestData is present.
			if(args.ContainsKey("quest_id")){
				_quest_id = (int)args["quest_id"];
			}
		}


        MenuParts_MainUI menuParts_MainUI_ = menuManager.getMainUI().GetComponent<MenuParts_MainUI>();
        menuParts_MainUI_.UpdateEventIcon(false);

		StartCoroutine(execute());
	}


	protected override IEnumerator execute()
	{
		// The point slide-in is not awaited, so it plays while base execute runs.
		StartCoroutine(resultParts_.slideInPoints());
        yield return StartCoroutine(base.execute());

        yield return StartCoroutine(Utility.clickCoroutine());
		
		Sound.Instance.playSe(eSe.c_se1);
		
		yield return StartCoroutine(resultParts_.countPoints());
		
		yield return StartCoroutine(resultParts_.slideInGetItems());	
		
		yield return StartCoroutine(resultParts_.openItems());
		if(friendParts_ != null)
		{
			yield return StartCoroutine(friendParts_.friendRoutine());
		}
		yield return StartCoroutine(EnableRankingJoinableTutorialRoutine());

		yield return StartCoroutine (CommErrorWindow.Instance.RebootOrderTransit ());

		Param.ReceiveMissionIds[] clearMissions = GetServer_UserMissionMng.GetMostRecentClearMissionIds();
		if (clearMissions != null)
		{
			// Only the first id in the most recent clear list is passed to the bonus routine.
			yield return StartCoroutine(clearBonusParts_.ClearBonusRoutine(clearMissions[0].id));
		}

		// The next screen is chosen in this order: MissionList if the bonus window chose it, then
		// TransitNext when quest data exists, the quest id is positive and the quest function is
		// not closed, and otherwise nextMenu_.
		if (clearBonusParts_.GetIsChoiceGoMission())
		{
            mainParts_.SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Friend);
			menuManager_.MenuRequestTransition( MenuManager.eMenuType.MissionList, null, FadeMng.eType.AllMask, false );
		}else if( _oldQuest != null && _quest_id > 0 && !ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Quest) ){
			TransitNext();
		}else{
			menuManager_.MenuRequestTransition( nextMenu_, null, FadeMng.eType.AllMask, false );
		}
	}
	
	public override void FinalizeMenu( bool isFading )
	{
		resultParts_.FinalizeParts();
        mainParts_.setButtonEnable(true, false);
        mainParts_.GetSubTitleWindowObject().SetActive(false);
	}
	
	private void TransitNext(){
		Hashtable args = new Hashtable();
		args.Add("UserQuestData",_oldQuest);
		
		//エリア解放演出チェック
		Param.UserQuest[] newQuestTri = GetServer_UserQuestMng.GetUserQuest();
		List<int> openedAreas = LocalSaveData.Instance.checkedAreaIdList;
		List<int> openedDungeons = LocalSaveData.Instance.checkerDungeonIdList;
		// If any user quest has an area_id missing from checkedAreaIdList, the screen goes to
		// SelectArea with no args.
		if(Array.Exists<Param.UserQuest>(
			 newQuestTri
			,delegate(Param.UserQuest a) {
				return openedAreas.Contains(a.area_id)==false;
			})){
			menuManager_.MenuRequestTransition( MenuManager.eMenuType.SelectArea, null, FadeMng.eType.AllMask, false );
			return;
		}
		foreach( Param.UserQuest that in newQuestTri )
		{
			//クエストチェック
			if(Array.Exists<Param.Dungeon>(
				that.dungeon
				,delegate(Param.Dungeon a) {
					// A dungeon counts when its id is below 10000, it is absent from
					// checkerDungeonIdList, and it has at least one quest whose status is not
					// Not_Open. The first such dungeon sends the player to SelectDungeon with only
					// UserQuestData.
					return a.dungeon_id < 10000 && openedDungeons.Contains(a.dungeon_id)==false
						&& Array.Exists(a.quest, q => q.status != (int)CommonDefine.Quest_Status.Quest_Status_Not_Open);
				})){
				menuManager_.MenuRequestTransition( MenuManager.eMenuType.SelectDungeon, args, FadeMng.eType.AllMask, false );
				return;
			}
		}
		
		// quest_id is added only when no new area or dungeon was found.
		args.Add("quest_id",_quest_id);
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.SelectDungeon, args, FadeMng.eType.AllMask, false );
		return;
	}

	/// <summary>
	/// Returns at once if tutorial 24 was already played, if the current rank is below the join
	/// minimum from getMinJoinCondition(1), or if no master record exists. Otherwise it starts the
	/// tutorial and waits one frame at a time until OnDisableTutorial clears the flag.
	/// </summary>
	private IEnumerator EnableRankingJoinableTutorialRoutine()
	{
		// チュートリアル終了時に移行してくるようにしているので既に実行済みの場合返す
		if (GetServer_UserDataMng.CheckTutorialPlayed(24))
		{
			yield break;
		}

		// レンキング参加条件以下は返す
		if (GetServer_UserDataMng.GetUserData().rank_now < MasterData.getMinJoinCondition(1))
		{
			yield break;
		}

		// マスターデータ取得
		Param_m_tutorial mTutorial = MasterData.getTutorialData(24);
		if (mTutorial == null)
		{
			yield break;
		}

		// チュートリアルポップアップ実行
		Tutorial.Instance.SetTutorialOnDisable(OnDisableTutorial);
		Tutorial.Instance.execute(mTutorial.tutorial_id, null);
		isTutorialPlayed_ = true;
		while (isTutorialPlayed_ == true)
		{
			yield return null;
		}
	}

	private void OnDisableTutorial(int tutorial_id)
	{
		// Clearing the flag ends the wait loop. The tutorial is then marked as played in
		// LocalSaveData under its master id.
		isTutorialPlayed_ = false;

		Param_m_tutorial mTuto = MasterData.getTutorialDataFromTutorialId(tutorial_id);
		if (mTuto != null)
		{
			LocalSaveData.Instance.UpdateTutorialPlayed(mTuto.id);
		}
	}
}
