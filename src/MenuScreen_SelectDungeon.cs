/*
 * Runs a quest-selection screen that takes the player from dungeon to quest, an optional
 * bonus-reward preview, a helper and a team, then hands the choices to a battle or scenario part.
 * InitializeMenu loads the area map and the sub-panels, binds their buttons to this class's
 * handlers, and starts execute. execute applies the arguments passed in, tutorials, and the unit
 * and crane box overflow prompts. Each handler swaps the visible panels, points the main UI back
 * button at the handler for the previous step, and updates questStep_. Choices stay in fields
 * until TransitBattle copies them into the battle arguments and the local save, and one shared
 * common window serves every dialog.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The handlers below use the part fields assigned in InitializeMenu, so they can only run after it
/// has set them.
/// </summary>
public class MenuScreen_SelectDungeon : MenuScreenBase {
	//============================================================
	//  use menu parts table
	//============================================================
	private const int PARTS_MAIN_UI = 0;		// メインUI。常に生存。
	private const int PARTS_QUEST_LIST = 1;
	private const int PARTS_BONUS_POPUP = 2;
	private const int PARTS_FRIEND_LIST = 3;
	private const int PARTS_DECK_SELECT = 4;
	private const int PARTS_MONSTER_DETAIL = 5;
	private const int PARTS_COMMON_WINDOW = 6;
	private const int PARTS_EVENT_GENRE_LIST = 7;

	/// <summary>
	/// Area id that switches the screen to its event flow. That flow uses a fixed map asset, shows
	/// a genre list instead of dungeon icons, can open a category directly from category_id, and
	/// has back buttons that return to the genre list.
	/// </summary>
	public const int EVENT_AREA_ID = 1;

	//============================================================
	//  MenuParts
	//============================================================
	private MenuParts_DungeonSelect menuParts_DungeonSelect_ = null;

	/// <summary>
	/// Filled in InitializeMenu from the paths in the trailing comments, and null until then.
	/// </summary>
	private MenuParts_MainUI			menuParts_MainUI_		= null;//"Menu_MainUI"
	private MenuParts_QuestList			menuParts_QuestList_	= null;//"Prefabs/GUI/Quest/Panel_quest_list"
	private MenuParts_BonusChallenge	menuParts_BonusChallenge_= null;//"Prefabs/GUI/Quest/Panel_quest_reward_win_01"
	private MenuParts_QuestFriendList	menuParts_FriendList_	= null;//"Prefabs/GUI/Quest/Panel_quest_friend_list"
	private MenuParts_CraneAndDeckSelect menuParts_DeckSelect_	= null;//"Prefabs/GUI/Quest/Panel_deckselect"
	private MenuParts_MonsterDetail		menuParts_MonsterDetail_= null;//"Prefabs/GUI/Menu/Panel_monster_detail"
	/// <summary>
	/// Crane detail panel, loaded by its own path after the other parts and not listed in
	/// useMenuParts_.
	/// </summary>
	private MenuParts_CraneDetail		craneDetailParts_		= null;
	private MenuParts_CommonWindow		menuParts_CommonWindow_	= null;//"Prefabs/GUI/Battle/Panel_common_window"
	private MenuParts_EventGenreList	eventGenreParts_		= null;

	/// <summary>
	/// Bonus icon last clicked or pressed. MyOnPress reads it again to place and fill the item info
	/// popup.
	/// </summary>
	private MenuParts_Icon menuParts_PressBonusIcon_ = null;

	/// <summary>
	/// Arguments given to this screen, held by reference. execute and OnButton_SelectUnit add and
	/// remove keys in it. The same table is passed to MonsterDetail and back to this screen, which
	/// is how the ResumeDeckSelect flag reaches execute.
	/// </summary>
	private System.Collections.Hashtable args_ = null;

	// SelectAreaで拾った値
	private Param.UserQuest userQuestData_ = null;
	/// <summary>
	/// One entry per party. userUnitData_ is parallel to it: row i holds the units of party i's
	/// party_num.
	/// </summary>
	private Param.UserUnitParty[] userUnitPartyData_ = null;
	private Param.UserUnit[][] userUnitData_ = null; 

	/// <summary>
	/// Set in FriendChoice, then given to deck select and to the battle arguments as friend_unit.
	/// </summary>
	private Param.UserUnit friendUserUnit_ = null; // フレンドが持っているモンスター情報

	/// <summary>
	/// Helper chosen in FriendChoice. TransitBattle reads its friend_name and friend_type, so a
	/// helper must be chosen before the challenge button can start a battle.
	/// </summary>
	private Param.HelperList	friendHelperData_		= null;

	// 遷移時に消すリスト
	private string[] useMenuParts_ = new string[] {
		"Menu_MainUI",
		"Prefabs/GUI/Quest/Panel_quest_list",
		"Prefabs/GUI/Quest/Panel_quest_reward_win_01",
		"Prefabs/GUI/Quest/Panel_quest_friend_list",
		"Prefabs/GUI/Quest/Panel_deckselect",
		"Prefabs/GUI/Menu/Panel_monster_detail",
		"Prefabs/GUI/Battle/Panel_common_window",
		"Prefabs/GUI/Quest/Panel_Quest_Genre_List"
	};

	//============================================================
	//  Game param
	//============================================================
	private enum eQuestStep {
		/// <summary>
		/// Only two values are ever read: MyOnClick checks for CONFIRM_BONUS and execute checks for
		/// SELECT_DUNGEON. The others are recorded as the flow moves.
		/// </summary>
		SELECT_DUNGEON = 0,
		SELECT_QUEST,
		CONFIRM_BONUS,
		SELECT_FRIEND,
		SELECT_TEAM
	};
	
	private eQuestStep questStep_ = eQuestStep.SELECT_DUNGEON; 

	/// <summary>
	/// Makes MyOnPress show only one info popup per press, until MyOnRelease clears it.
	/// </summary>
	private bool isPressed_ = false;

	/// <summary>
	/// Wait flag for the overflow loops in execute. Each loop shows its dialog, sets this true and
	/// spins until a shop-extension handler sets it false, and then the box count is checked again.
	/// </summary>
	private bool enableExtensionRoutine = false;
	/// <summary>
	/// Which extension the shop dialogs are handling: 0 unit box, 1 crane box, 2 stamina recovery,
	/// matching the URL chosen in exchangeRoutine. At 2 the handlers close the common window
	/// themselves.
	/// </summary>
	private int limitExtendStep_ = 0;
	/// <summary>
	/// Filled by OnButton_ShopLimitDraw. The first unit_limit and cranebox_limit entries give the
	/// before and after sizes, and exchangeRoutine moves them forward after a successful purchase.
	/// </summary>
	private Param.ShopLimitInfo shopLimitInfo_ = null;
	/// <summary>
	/// Set after the first helper choice so that only the first choice scrolls deck select to the
	/// saved team index.
	/// </summary>
	private bool isLastSelectTeamScroll_ = false;

	// 以下の変数は、戦闘に行くまで一部データが足りないことがあるので保存しておく
	private string dungeonName_ = string.Empty;
	/// <summary>
	/// Set by ButtonDungeonFunc, EventGenreListRoutine or execute's direct category path. Used to
	/// refill the quest list when stepping back, and to find the player's dungeon entry in
	/// TransitBattle.
	/// </summary>
	private int dungeonId_ = 1;
	/// <summary>
	/// Written by OnButton_QuestChoice before QuestChoice runs. QuestChoice, changeToSelectFriend
	/// and TransitBattle all read it from here rather than from a parameter.
	/// </summary>
	private int questId_ = 1;
	/// <summary>
	/// The helper's user id from the friend list, sent to the battle as helper_id.
	/// </summary>
	private int friend_user_id_ = 1;
	/// <summary>
	/// Set in changeToSelectFriend. Reused as the subtitle when the team step is resumed, and
	/// passed to UIBattleAreaInfoController before a battle.
	/// </summary>
	private string quest_name_ = string.Empty;

	/// <summary>
	/// The base setup must finish first so menuManager_ is usable. After that the order matters:
	/// quest data is refreshed if flagged, party data is read, the map panel is loaded, the other
	/// parts are looked up and initialized, callbacks are bound, and only then is execute started.
	/// </summary>
	public override IEnumerator InitializeMenu(MenuManager menuManager, System.Collections.Hashtable args) {
		yield return base.StartCoroutine(base.InitializeMenu(menuManager, args));

		// When the quest manager's flag is up, quest data is fetched again before args are read.
		// The loading icon is shown only for that request.
		if(GetServer_UserQuestMng.GetServer_UserQuest_falg()){
			menuManager_.showLoadingIcon(true);
			yield return base.StartCoroutine(GetServer_UserQuestMng.GetServer_UserQuest());
			menuManager_.showLoadingIcon(false);
		}

		// ****** 遷移元から渡された値 *******
		args_ = args;
		// args must hold a Param.UserQuest under UserQuestData. A missing key returns null from
		// the Hashtable, and the area_id reads below would then throw.
		userQuestData_ = (Param.UserQuest)args_["UserQuestData"]; 
		userUnitPartyData_ = GetServer_UserUnitMng.GetUserUnitParty();
		// Jagged array with one row per party, each row filled from that party's party_num.
		userUnitData_ = new Param.UserUnit[userUnitPartyData_.Length][];
		for(int i = 0; i < userUnitPartyData_.Length; i++){
			userUnitData_[i] = GetServer_UserUnitMng.GetPartyNumUnits(userUnitPartyData_[i].party_num);
		}
		Debug.Log("ダンジョン画面に渡されたエリアID = " + userQuestData_.area_id);

		// ****** MenuScreen独自の処理 *******
		// parts_DungeonSelect
		Param_m_area mArea = MasterData.getAreaData(userQuestData_.area_id);
		// Builds the map asset numbers. In the event area both are forced to 1; elsewhere the map
		// number is icon_no plus one and the region is m_region_id. Example: region 3 with icon_no
		// 1 gives Panel_map_area_03_d02, because ToString("00") pads to two digits.
		int area_icon_id = (mArea.id == EVENT_AREA_ID) ? 1 : mArea.icon_no + 1;
		int master_data_region_id = (mArea.id == EVENT_AREA_ID) ? 1 : mArea.m_region_id;
		// 遷移スクリーン
		if(mArea.icon_no > 0 && mArea.m_region_id > 0){
			// Used only when the master row has both icon_no and m_region_id above zero. The
			// callback stores the component, and the yield waits so that menuParts_DungeonSelect_
			// is set before the code below uses it.
			yield return base.StartCoroutine(this.menuManager_.GetMenuPartsComponentOutSide<MenuParts_DungeonSelect>("_Outside/AssetBundle/Maps/Panel_map_area_" + master_data_region_id.ToString("00") + "_d" + area_icon_id.ToString("00"), (c)=>{menuParts_DungeonSelect_ = c;}));
		}else{
			// Fallback when either number is zero: region 01 with the area id as the map number.
			// Example: area 7 gives Panel_map_area_01_d07.
			yield return base.StartCoroutine(this.menuManager_.GetMenuPartsComponentOutSide<MenuParts_DungeonSelect>("_Outside/AssetBundle/Maps/Panel_map_area_01_d" + mArea.id.ToString("00"), (c)=>{menuParts_DungeonSelect_ = c;}));
		}

		// ベースパーツの参照
		menuParts_MainUI_		= menuManager_.getMainUI().GetComponent<MenuParts_MainUI>();
		// Each lookup uses the path at the matching PARTS_ index.
		menuParts_QuestList_	= menuManager_.GetMenuPartsComponent<MenuParts_QuestList>(useMenuParts_[PARTS_QUEST_LIST]);
		menuParts_BonusChallenge_= menuManager_.GetMenuPartsComponent<MenuParts_BonusChallenge>(useMenuParts_[PARTS_BONUS_POPUP]);
		menuParts_FriendList_	= menuManager_.GetMenuPartsComponent<MenuParts_QuestFriendList>(useMenuParts_[PARTS_FRIEND_LIST]);
		menuParts_DeckSelect_	= menuManager_.GetMenuPartsComponent<MenuParts_CraneAndDeckSelect>(useMenuParts_[PARTS_DECK_SELECT]);
		menuParts_MonsterDetail_= menuManager_.GetMenuPartsComponent<MenuParts_MonsterDetail>(useMenuParts_[PARTS_MONSTER_DETAIL]);
		menuParts_CommonWindow_ = menuManager_.GetMenuPartsComponent<MenuParts_CommonWindow>(useMenuParts_[PARTS_COMMON_WINDOW]);
		eventGenreParts_		= menuManager_.GetMenuPartsComponent<MenuParts_EventGenreList>(useMenuParts_[PARTS_EVENT_GENRE_LIST]);
		
		// Turns the quest subtitle window on. FinalizeMenu and the detail overlays turn it off
		// again.
		menuParts_MainUI_.SetSubTitleWindowQuestActive(true);
		// Monster detail starts hidden and is shown only as an overlay by MonsterDetailStart.
		menuParts_MonsterDetail_.gameObject.SetActive(false);
		
		menuParts_MainUI_.SetSubTitleText(mArea.name);
		menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
		
		// 初期化処理
		base.StartCoroutine(menuParts_DungeonSelect_.InitializeParts(args_));
		
		// These part initializers run at the same time and are not awaited, so they may still be
		// running when execute starts. Deck select is awaited, because its preset, scroll and
		// party setters follow.
		base.StartCoroutine(menuParts_QuestList_.InitializeParts(args_));
		base.StartCoroutine(menuParts_BonusChallenge_.InitializeParts(args_));
		base.StartCoroutine(menuParts_FriendList_.InitializeParts(args_, GetServer_UserDataMng.GetUserData()));
		yield return base.StartCoroutine(menuParts_DeckSelect_.InitializeParts(args_));
		base.StartCoroutine(menuParts_CommonWindow_.InitializeParts(args_));
		// The genre list's callback is still bound, and the list is hidden below in every area.
		if( userQuestData_.area_id == EVENT_AREA_ID ){//イベントエリアだった場合のみ、ジャンルリストを初期化する
			base.StartCoroutine(eventGenreParts_.InitializeParts(args_));
		}
		
		menuParts_DungeonSelect_.gameObject.SetActive(true);
		eventGenreParts_.gameObject.SetActive(false);//開始時は非表示
		
		// Crane presets are set and awaited before scrolling to the preset index saved in
		// LocalSaveData. The scroll itself is not awaited.
		yield return base.StartCoroutine(menuParts_DeckSelect_.SetUserCranePreset(this, GetServer_UserCraneMng.GetUserCranePreset()));
		base.StartCoroutine(menuParts_DeckSelect_.SetMoveScrollCrane(LocalSaveData.Instance.lastSelectCranePresetIdx_, 0.9f));
		// Gives deck select the parties read above. FriendChoice and ResumeDeckSelect pass the
		// same arrays again.
		menuParts_DeckSelect_.SetUserUnitParty(userUnitPartyData_, userUnitData_);

		// コールバック登録 部品個別
		menuParts_MainUI_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);
		// All six dungeon icons share one handler, and the int it receives is used as the dungeon
		// id.
		menuParts_DungeonSelect_.SetButtonCB_DungeonIcon01(OnButton_DungeonIcon);
		menuParts_DungeonSelect_.SetButtonCB_DungeonIcon02(OnButton_DungeonIcon);
		menuParts_DungeonSelect_.SetButtonCB_DungeonIcon03(OnButton_DungeonIcon);
		menuParts_DungeonSelect_.SetButtonCB_DungeonIcon04(OnButton_DungeonIcon);
		menuParts_DungeonSelect_.SetButtonCB_DungeonIcon05(OnButton_DungeonIcon);
		menuParts_DungeonSelect_.SetButtonCB_DungeonIcon06(OnButton_DungeonIcon);
		// Quest list rows and their bonus buttons both report a quest id.
		menuParts_QuestList_.SetButtonCB_QuestList(OnButton_QuestChoice);
		menuParts_QuestList_.SetButtonCB_BonusPopup(OnButton_BonusPopup);
		menuParts_BonusChallenge_.SetButtonCB_BackButton(OnButton_BonusChallengeBackButton);
		menuParts_FriendList_.SetButtonCB_FriendList(OnButton_FriendChoice);
		menuParts_FriendList_.SetButtonCB_HoldUnit(OnButton_FriendUnitHold);
		// The challenge button passes a crane id and a party number. OnButton_DeckChallengeButton
		// ignores party numbers of zero or below.
		menuParts_DeckSelect_.SetButtonCB_ChallengeButton(OnButton_DeckChallengeButton);
		menuParts_DeckSelect_.SetButtonCB_ChoiceUnit(OnButton_SelectUnit);
		eventGenreParts_.SetButtonCB_GenreList(OnButton_EventGenreList); 


		// 不要な部品を非表示
		menuParts_QuestList_.gameObject.SetActive(false);

		// クレーン詳細
		craneDetailParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneDetail>("Prefabs/GUI/Menu/Panel_Crane_Detail");
		// Crane detail is initialized and awaited last, and its hold callback is bound only after
		// that.
		yield return base.StartCoroutine(craneDetailParts_.InitializeParts(args));
		menuParts_DeckSelect_.SetButtonCB_CraneHolding(OnSelect_CraneHold);

		// Reset so that the first helper choice on this screen scrolls to the saved team.
		isLastSelectTeamScroll_ = false;

		// execute runs on its own and is not awaited, so InitializeMenu returns while execute may
		// still be waiting on tutorials or overflow dialogs.
		base.StartCoroutine(execute());
	}

	/// <summary>
	/// Starts at the dungeon step, then works in order. It applies a quest_id argument, resumes the
	/// team step if asked (and returns early), waits for base.execute, starts at most one tutorial,
	/// opens the event category, and does not finish until both box counts fit their limits.
	/// </summary>
	protected override IEnumerator execute() {
		// 変数の初期化		
		questStep_ = eQuestStep.SELECT_DUNGEON;

		// クエスト指定がある場合は、そのダンジョンを開く
		if(args_.ContainsKey("quest_id")) {
			// A quest_id argument jumps straight to that quest's dungeon. Outside the event area
			// the key is removed first so a later entry with the same table does not jump again,
			// and ButtonDungeonFunc moves the step to SELECT_QUEST.
			Param_m_quest mQuest = MasterData.getQuestData((int)args_["quest_id"]);
			if(mQuest != null && userQuestData_.area_id != EVENT_AREA_ID) {
				args_.Remove("quest_id");
				ButtonDungeonFunc(mQuest.m_dungeon_id);
			}
			// In the event area the quest's dungeon id becomes category_id instead, which the
			// event block below opens directly. quest_id stays in args_.
			if(mQuest != null && userQuestData_.area_id == EVENT_AREA_ID) {
				// Hashtable.Add throws on an existing key, so any old category_id is removed
				// before the new one is added.
				if(args_.ContainsKey("category_id")) {
					args_.Remove("category_id");
				}
				Param_m_dungeon mQuestDungeon = MasterData.getDungeonData(mQuest.m_dungeon_id);
				if(mQuestDungeon != null) {
					args_.Add("category_id", mQuestDungeon.id);
				}
			}
		}

		// ポップアップなどでウィンドウを開いているなら続きを再開させる
		if(args_.ContainsKey("ResumeDeckSelect")) {
			// Resume path, set by OnButton_MonsterDetailBackButton when coming back from the
			// monster detail screen. It rebuilds the team step from quest_name_ and
			// friendUserUnit_ and drops the flag so it is used once. It returns before
			// base.execute, the tutorials, the event block and the overflow checks.
			menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40017));
			menuParts_DungeonSelect_.SetEnableNewDungeonIconTween(false);
			menuParts_MainUI_.SetSubTitleText(quest_name_);
			menuParts_DeckSelect_.SetFriendUnitData(friendUserUnit_);
			ResumeDeckSelect();
			args_.Remove("ResumeDeckSelect");
			questStep_ = eQuestStep.SELECT_TEAM;
			yield break;
		}

		// チュート: 三人のフレンド紹介発生 ~ ホームのキャラクター説明
		
		yield return base.StartCoroutine(base.execute());//初期化まち
		// The else-if chain runs at most one tutorial branch per entry. Each branch checks which
		// tutorial ids are already played, and the three branches that start a tutorial do so only
		// when none is active.
		if(GetServer_UserDataMng.CheckTutorialPlayed( 3 ) && (GetServer_UserDataMng.CheckTutorialPlayed( 10 )==false) && (Tutorial.Instance.isActive()==false)) {
			Param_m_tutorial mTutorialChara = MasterData.getTutorialData(10);
			if(mTutorialChara != null) {
				Tutorial.Instance.execute(mTutorialChara.tutorial_id, null);
			}
		}
		else if(Tutorial.Instance.isActive() && GetServer_UserDataMng.CheckTutorialPlayed( 10 ) && (GetServer_UserDataMng.CheckTutorialPlayed( 4 ) == false))
		{
			// While tutorial 10 is played, 4 is not, and a tutorial is running, OnTutorialEndCB is
			// registered to record completion when that tutorial ends.
			Tutorial.Instance.SetTutorialOnDisable(OnTutorialEndCB);
		}
		//フォーメーション画面の説明
		else if(GetServer_UserDataMng.CheckTutorialPlayed( 5 ) && (GetServer_UserDataMng.CheckTutorialPlayed( 11 )==false) && (Tutorial.Instance.isActive()==false)) {
			Param_m_tutorial mTutorialFormation = MasterData.getTutorialData(11);
			if(mTutorialFormation != null) {
				Tutorial.Instance.execute(mTutorialFormation.tutorial_id, null);
			}
		}
		//クレーン空に出来るチュートリアル解放
		else if(GetServer_UserDataMng.CheckTutorialPlayed( 8 ) && (GetServer_UserDataMng.CheckTutorialPlayed( 23 )==false) && (Tutorial.Instance.isActive()==false)) {
			Param_m_tutorial mTutorial = MasterData.getTutorialData(23);
			if(mTutorial != null) {
				Tutorial.Instance.execute(mTutorial.tutorial_id, null);
			}
		}


		// Skipped when a quest_id argument has already moved the screen to the quest step.
		if( questStep_ == eQuestStep.SELECT_DUNGEON ){
			menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40013));
		}

		Debug.Log("エリアID:"+userQuestData_.area_id);
		
		//------------------------------イベントエリアの場合、ダンジョンを自動で開く-------------------------
		if( userQuestData_.area_id == EVENT_AREA_ID)
		{
			// isCategoryDirect becomes true only when category_id names a dungeon that also
			// appears in the player's dungeon list. Example: category_id 12 with no matching
			// dungeon_id in userQuestData_.dungeon falls through to the genre list.
			bool isCategoryDirect = false;
			Param_m_dungeon mDungeon = null;

			if(args_.ContainsKey("category_id"))
			{
				int categoryId = (int)args_["category_id"];
				mDungeon = MasterData.getDungeonData(categoryId);
				
				//TutorialをSkipした時などにエラーを防ぐ処理
				//Eventが現在開催中かを確認する
				if( mDungeon != null )
				{
					foreach(Param.Dungeon dungeon in userQuestData_.dungeon)
					{
						if( mDungeon.id == dungeon.dungeon_id)
						{
							isCategoryDirect = true;
							break;
						}
					}
				}
			}
			
			// Opens that category's quest list as if it had been chosen from the genre list, with
			// the back button returning to the genre list. Waits for the list to fill before
			// setting the step.
			if( isCategoryDirect && mDungeon != null)
			{
				Debug.Log("カテゴリ内に直接遷移実行");
				menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40014));
				dungeonName_ = mDungeon.name;
				dungeonId_ = mDungeon.id;
				menuParts_MainUI_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_ShowQuestList_EventArea);
				menuParts_MainUI_.SetSubTitleText(dungeonName_);
				menuParts_QuestList_.gameObject.SetActive(true);
				yield return base.StartCoroutine(menuParts_QuestList_.SettingQuestData(dungeonId_));
				questStep_ = eQuestStep.SELECT_QUEST;
			}
			else
			{
				Debug.Log("カテゴリ内に直接遷移しない");			
				//カテゴリ選択リスト
				eventGenreParts_.gameObject.SetActive(true);
				// Shows the genre list and waits until its data is set. OnButton_EventGenreList
				// continues from there.
				yield return base.StartCoroutine(eventGenreParts_.SettingEventCategoryData());
			}
		}
		//-----------------------------------------------------------------------------------------------
		
		//------------------------------ユニットボックスが溢れていた場合、その旨を表示-------------------------
		enableExtensionRoutine = false;
		// The count is read again on every pass, so the dialog keeps coming back while the unit
		// count exceeds unit_max. Example: 101 units with unit_max 100 shows it; the loop ends
		// only once unit_max, as read here, is 101 or more.
		while(GetServer_UserUnitMng.GetUserUnit().Length > GetServer_UserDataMng.GetUserData().unit_max)
		{
			// Set before the dialog appears. Only the shop-extension handlers clear it; the left
			// and center buttons leave the screen instead.
			enableExtensionRoutine = true;
			// Only the unit dialog calls Set3Button_NormalVersion. The crane dialog below calls
			// Switch2ButtonTypeNoButtonSprite(false) instead.
			menuParts_CommonWindow_.Set3Button_NormalVersion();
			menuParts_CommonWindow_.ChangePatten_3Button();
			menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(3550), string.Empty);
			menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left, TextMessage.Instance.getMessage(3551));
			menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center, TextMessage.Instance.getMessage(3552));
			menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right, TextMessage.Instance.getMessage(3553));
			// In UnitBoxOver, left, center and right lead to power-up, sale and the unit box
			// extension.
			menuParts_CommonWindow_.SetButtonCB(OnButtonCB_UnitBoxOver);
			
			yield return base.StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
			
			// Polls once per frame, and nothing else in execute runs while it waits.
			while(enableExtensionRoutine){
				yield return null;
			} 
		}
		
		// Cleared in case the loop never ran. The shared window is then closed if a dialog left it
		// open.
		enableExtensionRoutine = false;
		
		if(menuParts_CommonWindow_.gameObject.activeSelf){
			yield return base.StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		}
		//-----------------------------------------------------------------------------------------------
		
		//------------------------------クレーンボックスが溢れていた場合、その旨を表示-------------------------
		while(GetServer_UserCraneMng.GetUserCraneInSchedule().Length > GetServer_UserDataMng.GetUserData().crane_max)
		{
			// Same wait pattern for cranes, comparing the number of cranes from
			// GetUserCraneInSchedule with crane_max. CraneBoxOver maps the buttons to crane lab
			// mix, decomposition and the crane box extension.
			enableExtensionRoutine = true;					
			
			menuParts_CommonWindow_.ChangePatten_3Button();
			// CraneBoxOver sets this back to true before the window closes.
			menuParts_CommonWindow_.Switch2ButtonTypeNoButtonSprite(false);
			menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(4450), string.Empty);
			menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left, TextMessage.Instance.getMessage(4453));
			menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center, TextMessage.Instance.getMessage(4451));
			menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right, TextMessage.Instance.getMessage(4452));
			menuParts_CommonWindow_.SetButtonCB(OnButtonCB_CraneBoxOver);
			
			yield return base.StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
			
			while(enableExtensionRoutine){
				yield return null;
			} 
		}
		
		enableExtensionRoutine = false;
		
		if(menuParts_CommonWindow_.gameObject.activeSelf){
			yield return base.StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		}
		//-----------------------------------------------------------------------------------------------
		Debug.Log("MenuScreen SelectDungeon start.");
	}

	/// <summary>
	/// Registered in execute's second tutorial branch. It converts the finished tutorial id to its
	/// master row id and records that id as played in the local save; an unknown id is ignored.
	/// </summary>
	private void OnTutorialEndCB(int tutorialId)
	{
		Param_m_tutorial mTutorial = MasterData.getTutorialDataFromTutorialId(tutorialId);
		if( mTutorial != null )
		{
			LocalSaveData.Instance.UpdateTutorialPlayed(mTutorial.id);
		}
	}

	//==============================================
	//	遷移処理
	//==============================================
	public override IEnumerator FinalizeTween() {
		// イベントカテゴリが表示されている場合、閉じる
		if(userQuestData_ != null && (userQuestData_.area_id == EVENT_AREA_ID)&& eventGenreParts_.gameObject.activeSelf){
			// Waits for the genre list to finish closing, only in the event area while the list is
			// visible. userQuestData_ is checked for null before area_id is read.
			yield return base.StartCoroutine(eventGenreParts_.UnsettingEventCategoryData());
		}
	}
	/// <summary>
	/// Finalizes the parts that may still be visible when leaving. The quest list is finalized
	/// separately in OnButton_SubWindowBack, and the map and monster detail parts are not finalized
	/// here.
	/// </summary>
	public override void FinalizeMenu(bool isFading){
		// メインUIを隠しておく
		menuParts_MainUI_.SetSubTitleWindowQuestActive(false);
		menuParts_FriendList_.FinalizeParts();
		// 画面遷移する際に、表示されているかもしれないので消しておく
		menuParts_BonusChallenge_.FinalizeParts();
		menuParts_DeckSelect_.FinalizeParts();
		craneDetailParts_.FinalizeParts();

		eventGenreParts_.FinalizeParts();
	}

	// ボタンのコールバック 
	public void OnButton_SubWindowBack() {
		// Back at the dungeon step: finalizes the quest list and leaves for SelectArea with no
		// arguments.
		menuParts_QuestList_.FinalizeParts();

		// SelectAreaを呼び出す
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.SelectArea, null, FadeMng.eType.AllMask, false);   
	}

	// ダンジョン選択に戻る
	public void OnButton_SubWindowBack_ShowQuestList(){
		// Back from the quest list outside the event area. Hiding the list is started but not
		// awaited. The subtitle returns to the area name, the back button to leaving the screen,
		// and new-dungeon icon tweens are turned back on.
		StartCoroutine(menuParts_QuestList_.UnsettingQuestData());

		Param_m_area mArea = MasterData.getAreaData(userQuestData_.area_id);
		
		// 文字列の初期化
		menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40013));
		menuParts_MainUI_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);
		menuParts_MainUI_.SetSubTitleText(mArea.name);
		menuParts_DungeonSelect_.SetEnableNewDungeonIconTween(true);
		
		questStep_ = eQuestStep.SELECT_DUNGEON;
	}
	//同上、だがイベント用
	public void OnButton_SubWindowBack_ShowQuestList_EventArea()
	{
		// Event-area version. The routine waits for the quest list to hide, then shows the genre
		// list again.
		StartCoroutine(SubWindowBack_ShowQuestList_EventAreaRoutine());
	}
	private IEnumerator SubWindowBack_ShowQuestList_EventAreaRoutine() {
		yield return base.StartCoroutine(menuParts_QuestList_.UnsettingQuestData());
		
		Param_m_area mArea = MasterData.getAreaData(userQuestData_.area_id);
		
		// 文字列の初期化
		menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40013));
		menuParts_MainUI_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);
		menuParts_MainUI_.SetSubTitleText(mArea.name);

		//カテゴリ画面へ移行
		eventGenreParts_.gameObject.SetActive(true);
		yield return base.StartCoroutine(eventGenreParts_.SettingEventCategoryData());
		
		// Returns to SELECT_DUNGEON, the step used for both the map and the genre list.
		questStep_ = eQuestStep.SELECT_DUNGEON;
	}
	// クエスト選択に戻る
	public void OnButton_SubWindowBack_ShowFriendList() {
		// Back from the friend list to the quest list.
		StartCoroutine(SubWindowBack_ShowFriendList());
	}
	private IEnumerator SubWindowBack_ShowFriendList() {
		yield return base.StartCoroutine(menuParts_FriendList_.UnsettingFriendData());
		
		// 文字列の初期化
		menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40014));
		// The back target depends on the area, so the quest list later returns to the genre list
		// in the event area and to the map elsewhere.
		if(userQuestData_.area_id == EVENT_AREA_ID){
			menuParts_MainUI_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_ShowQuestList_EventArea);
		}else{
			menuParts_MainUI_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_ShowQuestList);
		}
		
		menuParts_QuestList_.gameObject.SetActive(true);
		menuParts_MainUI_.SetSubTitleText(dungeonName_);
		// Refills the list for dungeonId_, which still holds the dungeon chosen earlier.
		yield return base.StartCoroutine(menuParts_QuestList_.SettingQuestData(dungeonId_));
		
		questStep_ = eQuestStep.SELECT_QUEST;
	}
	// クエスト選択に戻る
	public void OnButton_SubWindowBack_ShowBonusPopup() {
		// Back button while the bonus popup is open. Does the same as
		// OnButton_BonusChallengeBackButton except for the sound.
		menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40014));
		StartCoroutine(menuParts_BonusChallenge_.DisapperBonusChallengePopUp());
		if(userQuestData_.area_id == EVENT_AREA_ID){
			menuParts_MainUI_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_ShowQuestList_EventArea);
		}else{
			menuParts_MainUI_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_ShowQuestList);
		}
		questStep_ = eQuestStep.SELECT_QUEST;
	}

	public void OnButton_SubWindow_SelectDeck() {
		// Back from team select to the friend list.
		StartCoroutine(SubWindow_SelectDeck());
	}
	private IEnumerator SubWindow_SelectDeck() {
		// Waits for the crane select to hide before the helper list is rebuilt.
		yield return base.StartCoroutine(menuParts_DeckSelect_.DisapperCraneSelect());
		
		// 文字列の初期化
		menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40016));
		menuParts_MainUI_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_ShowFriendList);
		
		// Unlike changeToSelectFriend, this uses the server list even during a tutorial. The dummy
		// helpers are used only when that list is null or empty.
		Param.HelperList[] helperList = GetServer_BattleHelperMng.GetBattleHelperList();
		if(helperList == null || helperList.Length <= 0)
		{
			helperList = GetTutorialHelper(GetServer_UserDataMng.GetUserData().rank_now);
		}		
		yield return base.StartCoroutine(menuParts_FriendList_.SettingFriendData(helperList));

		questStep_ = eQuestStep.SELECT_FRIEND;
	}

	// ダンジョンアイコンに割り当てたメソッド
	public void OnButton_DungeonIcon(int dungeonIdx) {
		// The icon path plays a sound; execute's quest_id path calls ButtonDungeonFunc without
		// one.
		Sound.Instance.playSe(eSe.c_se1);

		ButtonDungeonFunc(dungeonIdx);
	}
	private void ButtonDungeonFunc(int dungeonIdx)
	{
		Debug.Log("ダンジョンID = " + dungeonIdx);

		// Advances the tutorial on every dungeon pick, whether it comes from an icon or from a
		// quest_id argument.
		Tutorial.Instance.advanceTutorial();
		
		// The id must exist in the dungeon master data, because its name is read straight from the
		// result.
		Param_m_dungeon dungeonData_ = MasterData.getDungeonData(dungeonIdx);
		
		// 文字列の初期化
		menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40014));
		dungeonName_ = dungeonData_.name;
		dungeonId_ = dungeonIdx;
		menuParts_MainUI_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_ShowQuestList);	
		menuParts_MainUI_.SetSubTitleText(dungeonName_);
		
		menuParts_QuestList_.gameObject.SetActive(true);
		
		// Filling the quest list is not awaited; the icon tweens are stopped and the step is set
		// at once.
		StartCoroutine(menuParts_QuestList_.SettingQuestData(dungeonId_));
		menuParts_DungeonSelect_.SetEnableNewDungeonIconTween(false);
		questStep_ = eQuestStep.SELECT_QUEST;
		
	}

	public void OnButton_EventGenreList(int dungeonIdx,bool isEnable){
		// Handler for the genre list. isEnable comes from the list entry.
		StartCoroutine(EventGenreListRoutine(dungeonIdx, isEnable));
	}
	private System.Collections.IEnumerator EventGenreListRoutine(int dungeonIdx, bool isEnable){
		Debug.Log("ダンジョンID = " + dungeonIdx);

		// A disabled category shows a one-button notice that closes on press and leaves the genre
		// list in place.
		if( isEnable == false ){
			Sound.Instance.playSe(eSe.c_se3);
			menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
			menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(2805));
			menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(2804), string.Empty);
			yield return base.StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp(true));//押したら閉じる
			yield break;
		}
		Sound.Instance.playSe(eSe.c_se1);

		// The genre list is hidden and awaited before the quest list is shown for the chosen
		// dungeon. The back button points at the event routine that reverses this.
		Param_m_dungeon mDungeon = MasterData.getDungeonData(dungeonIdx);
		
		yield return base.StartCoroutine(eventGenreParts_.UnsettingEventCategoryData());

		// 文字列の初期化
		menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40014));
		dungeonName_ = mDungeon.name;
		dungeonId_ = dungeonIdx;
		menuParts_MainUI_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_ShowQuestList_EventArea);	
		menuParts_MainUI_.SetSubTitleText(dungeonName_);

		menuParts_QuestList_.gameObject.SetActive(true);

		StartCoroutine(menuParts_QuestList_.SettingQuestData(dungeonId_));

		questStep_ = eQuestStep.SELECT_QUEST;

	}

	// クエスト選択のコールバック
	public void OnButton_QuestChoice(int quest_id) {
		// Stored in the field because QuestChoice and the later steps read questId_.
		questId_ = quest_id;
		StartCoroutine(QuestChoice());
	}
	/// <summary>
	/// Three outcomes. Not enough current stamina leads to a recovery offer or a notice; a cost
	/// above max stamina leads to a confirmation; otherwise the player goes straight to the friend
	/// list.
	/// </summary>
	private IEnumerator QuestChoice() {
		Param_m_quest mQuest = MasterData.getQuestData(questId_);
		
		Tutorial.Instance.advanceTutorial();
		
		int currStamina = StaminaManager.Instance.GetCurrentStamina();
		int maxStamina = StaminaManager.Instance.GetCurrentStaminaMax();
		// 現在スタミナに満たない場合
		if (currStamina < mQuest.consume_stamina)
		{
			// Short case. Example: current 5, max 20, cost 10 passes all three checks below and
			// opens the stamina recovery offer. Current 5, max 3, cost 10 fails the first check
			// and shows the notice.
			Sound.Instance.playSe(eSe.c_se3);
			
			// The recovery offer needs all three: current plus max covers the cost, current is
			// below max, and the recovery shop function is open.
			if(currStamina + maxStamina >= mQuest.consume_stamina
			   && currStamina < maxStamina
			   && ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Shop_Recovery) == false ){
				StartCoroutine(OnButton_ShopLimitDraw(2));
				yield break;
			}
			
			// Otherwise a one-button notice is shown, and OnButtonNoStamina only closes it.
			menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
			menuParts_CommonWindow_.SetButtonCB(OnButtonNoStamina);
			menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(2705));
			menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(2703), string.Empty);
			StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
			yield break;
		}
		
		Sound.Instance.playSe(eSe.c_se1);
		
		//最大スタミナを超える消費の場合の確認ダイアログ
		if(maxStamina < mQuest.consume_stamina)
		{
			// Reached with enough current stamina but a cost above max, for example current 30,
			// max 20, cost 25. Yes continues to the friend list after the window closes; No only
			// closes it.
			menuParts_CommonWindow_.ChangePatten_2Button();
			menuParts_CommonWindow_.SetButtonCB(OnButtonOverRank);
			menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage(2701));
			menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage(2702));
			menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(2704), string.Empty);
			StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
			yield break;
		}
		
		// Not awaited; changeToSelectFriend runs on its own.
		StartCoroutine(changeToSelectFriend());
	}
	
	//最大スタミナを超える消費の場合
	private void OnButtonOverRank(MenuParts_CommonWindow.eCommonWindowButtonType buttonType){
		if(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes == buttonType)
		{
			Sound.Instance.playSe(eSe.c_se1);
			// Waits for the window to close before the friend list is set up.
			StartCoroutine(CloseOverRankAndOpenSelectFriend());
		}
		else
		{
			Sound.Instance.playSe(eSe.c_se2);
			StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		}
	}
	private IEnumerator CloseOverRankAndOpenSelectFriend(){
		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		StartCoroutine(changeToSelectFriend());
		
	}
	//  スタミナ不足フローコールバック
	private void OnButtonNoStamina(MenuParts_CommonWindow.eCommonWindowButtonType buttonType){
		
		// Any button closes the notice, and the player stays on the quest list.
		Sound.Instance.playSe(eSe.c_se1);
		StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		
	}
	
	//フレンド指定画面へ遷移する
	private IEnumerator changeToSelectFriend() {
		// クエストのデータ
		quest_name_ = MasterData.getQuestData(questId_).name;
		
		// quest_name_ is captured above. The quest list is then hidden and awaited before the
		// friend list replaces it.
		yield return base.StartCoroutine(menuParts_QuestList_.UnsettingQuestData());
		
		// 指定のコールバックをさしこむ 戻るボタン
		menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40016));
		menuParts_MainUI_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_ShowFriendList);
		menuParts_MainUI_.SetSubTitleText(quest_name_);
		
		Param.HelperList[] helperList = null;
		// During an active tutorial the server helper list is skipped, so the dummy helpers from
		// GetTutorialHelper are shown. Outside a tutorial the dummies are used only when the
		// server list is null or empty.
		if(Tutorial.Instance.isActive() == false)
		{
			helperList = GetServer_BattleHelperMng.GetBattleHelperList();
		}
		
		if(helperList == null || helperList.Length <= 0)
		{
			helperList = GetTutorialHelper(GetServer_UserDataMng.GetUserData().rank_now);
		}

		// Filling the friend list is not awaited.
		StartCoroutine(menuParts_FriendList_.SettingFriendData(helperList));
		
		
		// どこの段階にいるか保存
		questStep_ = eQuestStep.SELECT_FRIEND;
		yield break;
	}

	//　ボーナスポップアップのコールバック
	public void OnButton_BonusPopup(int quest_id) {
		// Handler for a quest row's bonus button.
		StartCoroutine(BonusPopup(quest_id));
	}
	private IEnumerator BonusPopup(int quest_id) {
			
		Sound.Instance.playSe(eSe.c_se1);
		
		Param.UserBonusItem[] userBonus = null;

		// Input stays off during the request and is turned back on before the error check, so a
		// failed request does not leave input disabled.
		Input.enable = false; // 通信中操作不能

		//通信開始
		menuManager_.EnableLoadingIcon(true);
		
		yield return base.StartCoroutine(
            NetworkUtility.GetUserBonusItem(quest_id, (bonus) => { userBonus = bonus; }));
		
		//通信終了
		menuManager_.EnableLoadingIcon(false);

		Input.enable = true;
		// A negative error code stops here: no popup opens, and the step and back button stay as
		// they were.
		if(WWWManager.Instance.getError() < 0){
			yield break;
		}
		menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40015));

		// Opening the popup is awaited so its icons exist before they are read below.
		yield return base.StartCoroutine(menuParts_BonusChallenge_.AppearBonusChallengePopUp(userBonus));

		MenuParts_Icon[] bonusIcons = menuParts_BonusChallenge_.GetBonusChallengeIcons();
		// Each bonus icon button is set up for click, press and release, with this screen as the
		// target and no argument.
		foreach (MenuParts_Icon icon in bonusIcons) {
			Utility.setupButtonWithArgument(icon.GetButtonObject(), true, eButtonTrigger.Click, this, null); 
			Utility.setupButtonWithArgument(icon.GetButtonObject(), true, eButtonTrigger.Press, this, null); // 押しっぱなしの判定
			Utility.setupButtonWithArgument(icon.GetButtonObject(), true, eButtonTrigger.Release, this, null); // 消去判定
		}

		// Back now closes the popup. The step becomes CONFIRM_BONUS, which MyOnClick requires
		// before it does anything.
		menuParts_MainUI_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_ShowBonusPopup);
		
		questStep_ = eQuestStep.CONFIRM_BONUS;
	}

	// ボーナスアイコンポップアップを閉じるコールバック
	public void OnButton_BonusChallengeBackButton() {
		Sound.Instance.playSe(eSe.c_se2);

		menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40014));

		// Closing is not awaited. The back button and the step return to the quest-list state for
		// this area.
		StartCoroutine(menuParts_BonusChallenge_.DisapperBonusChallengePopUp());
		if(userQuestData_.area_id == EVENT_AREA_ID){
			menuParts_MainUI_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_ShowQuestList_EventArea);
		}else{
			menuParts_MainUI_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack_ShowQuestList);
		}
		questStep_ = eQuestStep.SELECT_QUEST;
	}

	public void OnButton_FriendChoice(Param.UserUnit friendUnit, int friendUserAuid, Param.HelperList friend) {
		// Handler for a friend list row.
		StartCoroutine(FriendChoice(friendUnit, friendUserAuid, friend));
	}
	private IEnumerator FriendChoice(Param.UserUnit friendUnit, int friendUserAuid, Param.HelperList friend) {
		Sound.Instance.playSe(eSe.c_se1);

		Tutorial.Instance.advanceTutorial();

		// The three selection fields are set before any yield, so TransitBattle sees this helper.
		friend_user_id_ = friendUserAuid;
		friendUserUnit_ = friendUnit;
		friendHelperData_ = friend;
			
		Debug.Log("ユーザーID = " + friend_user_id_ + "が選ばれた");
		
		// フレンドリストを終了する
		yield return base.StartCoroutine(menuParts_FriendList_.UnsettingFriendData());
		
		// 文字列の初期化
		menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40017));
		menuParts_MainUI_.SetButtonCB_SubWindowButton(OnButton_SubWindow_SelectDeck);
		
		// Deck select is filled and awaited before the one-time scroll and the friend unit are
		// set.
		yield return base.StartCoroutine(menuParts_DeckSelect_.SettingDeckSelect(userUnitPartyData_, userUnitData_));
		
		// Scrolls to the saved team index only on the first choice after InitializeMenu; later
		// choices keep the current scroll.
		if(isLastSelectTeamScroll_ == false){
			base.StartCoroutine(menuParts_DeckSelect_.SetMoveScrollTeam(LocalSaveData.Instance.lastSelectTeamIdx_, 0.9f));
			isLastSelectTeamScroll_ = true;
		}

		menuParts_DeckSelect_.SetFriendUnitData(friendUserUnit_);
		 
		questStep_ = eQuestStep.SELECT_TEAM;
		
		yield break;
	}

	// フレンドモンスター情報ポップアップを開くのコールバック
	private void OnButton_FriendUnitHold(Param.UserUnit unit) {
		// Holding a helper's unit opens the monster detail overlay, whose back button returns to
		// the friend list.
		StartCoroutine(MonsterDetailStart(unit, OnButton_MonsterDetail_Back_FriendList));
	}

	/// <summary>
	/// Used by execute's resume path. Back goes to the friend list, and deck select is filled
	/// without waiting.
	/// </summary>
	void ResumeDeckSelect() {
		// 文字列の初期化
		menuParts_MainUI_.SetButtonCB_SubWindowButton(OnButton_SubWindow_SelectDeck);
		
		StartCoroutine(menuParts_DeckSelect_.SettingDeckSelect(userUnitPartyData_, userUnitData_));
	}

	// デッキポップアップの挑戦ボタンのコールバック
	public void OnButton_DeckChallengeButton(int crane_id, int unit_party_num) {
		// A party number of zero or below starts nothing.
		if(unit_party_num > 0) {
			StartCoroutine(TransitBattle(crane_id, unit_party_num));
		}
	}

	private IEnumerator TransitBattle(int crane_id, int unit_party_num) {
		// Copies every choice into a hashtable for the next part and into a new PreBattleSaveData
		// in the local save. dungeonId_ must appear in userQuestData_.dungeon, because that
		// entry's quest list is read below.
		Tutorial.Instance.advanceTutorial();
		
		LocalSaveData save = LocalSaveData.Instance;
		// A new PreBattleSaveData replaces any earlier one before it is filled.
		save.pre_battle_ = new PreBattleSaveData();
		
		// データみて Battleに渡す値を整形する	
		System.Collections.Hashtable args = new System.Collections.Hashtable();
		
		args.Add("quest_id",questId_);
		save.pre_battle_.m_quest_id = questId_;

		args.Add("crane_id", crane_id);
		save.pre_battle_.u_crane_id = crane_id;

		args.Add("party_id", unit_party_num);
		save.pre_battle_.party_num = unit_party_num;

		args.Add("friend_unit", friendUserUnit_);
		save.pre_battle_.friend_user_unit = friendUserUnit_;

		args.Add("FriendName", friendHelperData_.friend_name);
		save.pre_battle_.friend_name = friendHelperData_.friend_name;

		args.Add("helper_id", friend_user_id_);
		save.pre_battle_.helper_user_id = friend_user_id_;

		args.Add("friend_type", friendHelperData_.friend_type);
		save.pre_battle_.friend_type = friendHelperData_.friend_type;

		args.Add( "Scene", Part_Battle.eState.Quest );
		save.pre_battle_.scene = Part_Battle.eState.Quest;

		UIBattleAreaInfoController.SetQuestName(quest_name_);
		// Finds the player's entry for the chosen dungeon so the quest's status can be read.
		Param.Dungeon userDungeon = null;
		foreach(Param.Dungeon userDungeonTmp in userQuestData_.dungeon)
		{
			if(userDungeonTmp.dungeon_id == dungeonId_)
			{
				userDungeon = userDungeonTmp;
				break;
			}
		}


		// 最後に選んだデッキ番号を保存	
		LocalSaveData.Instance.lastSelectTeamIdx_ = unit_party_num; 
		// This first save stores the team index together with the fields filled so far. The
		// scenario fields are added and saved again below.
		LocalSaveData.Instance.save();  

		// Stays 0 if the quest is not in the dungeon entry. With 0, the scenario_after check below
		// passes but the scenario_before check does not.
		int questStatus = 0;
		foreach(Param.Quest quest in userDungeon.quest){
			if(quest.quest_id == questId_){
				questStatus = quest.status;
			}
		}


		// スタミナ消費の演出
		Param_m_quest questMData = MasterData.getQuestData(questId_);

		// Input is off while the stamina gauge counts down.
		Input.enable = false; // 通信中操作不能
		float current_stamina = StaminaManager.Instance.GetCurrentStamina();
		float use_stamina =  questMData.consume_stamina;
		float to_stamina = current_stamina - use_stamina;
		// Each frame removes 2 * deltaTime * cost, so the countdown lasts about half a second
		// whatever the cost. Example: current 30, cost 10, target 20; at a deltaTime of 1/60 each
		// step is about 0.33, so about 30 frames. The shown value is clamped between 0 and twice
		// the max, and a cost of 0 skips the loop.
		while(current_stamina > to_stamina){
			StaminaManager.Instance.SetCurrentStamina(Mathf.RoundToInt(Mathf.Clamp(current_stamina, 0f, 2f * StaminaManager.Instance.GetCurrentStaminaMax())));
			current_stamina -= 2f * Time.deltaTime * use_stamina;
			yield return 0;
		}
		// The exact target is set after the loop, because the last value shown inside it can still
		// be above the target.
		StaminaManager.Instance.SetCurrentStamina(Mathf.RoundToInt(to_stamina));
		Input.enable = true;

		// scenario_after is passed when the status is below 3 and the text is not empty.
		if(questStatus < 3 && questMData.scenario_after != string.Empty){
			args.Add("scenario_after", questMData.scenario_after);
			save.pre_battle_.scenario_after = questMData.scenario_after;
		}
		// クエスト開始前のScenarioが存在するかどうか
		if(questStatus == 1 && questMData.scenario_before != string.Empty){ 
			// A before-scenario is used only for status 1. In that case the Scenario part runs
			// first with the same args; otherwise the Battle part starts with its own fade type.
			args.Add("ScenarioName", questMData.scenario_before);
			save.pre_battle_.scenario_before = questMData.scenario_before;
			LocalSaveData.Instance.save();
			
			menuManager_.PartRequestTransition(PartManager.ePart.Scenario, args, FadeMng.eType.AllMask, false);
		}else{
			LocalSaveData.Instance.save();
			
			menuManager_.PartRequestTransition(PartManager.ePart.Battle, args, FadeMng.eType.BattleStart, false);
		}
	}	

    // ユニットポップアップを開くのコールバック
	public void OnButton_SelectUnit(Param.UserUnit unit) {
		// Hashtable.Add throws on an existing key, so each key is removed before it is added again
		// below.
		if(args_.ContainsKey("user_unit"))
		{
			args_.Remove("user_unit");
		}
		
		if(args_.ContainsKey("back_button_method"))
		{
			args_.Remove("back_button_method");
		}
		if(args_.ContainsKey("back_button_method_target"))
		{
			args_.Remove("back_button_method_target");
		}
		if(args_.ContainsKey("HideLockIcon"))
		{
			args_.Remove("HideLockIcon");
		}


		// The back action is passed as a MethodInfo plus a target. GetMethod finds public methods
		// by name only, so renaming OnButton_MonsterDetailBackButton or making it non-public would
		// pass a null method to the detail screen.
		System.Type myType = this.GetType();
		System.Reflection.MethodInfo methodInfo = myType.GetMethod("OnButton_MonsterDetailBackButton");
		
		args_.Add( "user_unit", unit );
		args_.Add( "HideLockIcon", true); //モンスター画面で、鍵アイコンを隠すかどうか
		args_.Add( "back_button_method", methodInfo );
		args_.Add( "back_button_method_target", this );
		
		// Leaves this screen for MonsterDetail with args_, which still holds UserQuestData for the
		// return trip.
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.MonsterDetail, args_, FadeMng.eType.AllMask, false);
	}
	//フォーメーション設定画面からモンスター詳細が戻るボタン
	public void OnButton_MonsterDetailBackButton(){
		
		// Returns to this screen with the shared args_. execute sees ResumeDeckSelect and reopens
		// the team step. Add throws if either key is already present.
		args_.Add("ResumeDeckSelect", true);
		args_.Add("enable_appear_tween", true);
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.SelectDungeon, args_, FadeMng.eType.AllMask, false);
	}
	//===================================================================
	//ボーナスアイコンをタップ、モンスターアイコンをタップしたらその詳細を表示
	void MyOnClick(GameObject args){
		// Reacts only while the bonus popup is the current step.
		switch(questStep_){
		case eQuestStep.CONFIRM_BONUS:
			// Clicks arrive from the icon's BG_Grid child, and the MenuParts_Icon sits on its
			// parent.
			if(args.name == "BG_Grid") {

				MenuParts_Icon clickedIcon = args.transform.parent.GetComponent<MenuParts_Icon>();

				if (clickedIcon != null) {
					switch (clickedIcon.GetIconType()) {
					// Unit icons open the monster detail overlay, which returns to the bonus
					// popup.
					case MenuParts_Icon.eMenuIconType.Icon_Unit:
						Sound.Instance.playSe(eSe.c_se1);

						// モンスター画面への遷移
						menuParts_PressBonusIcon_ = clickedIcon;

						MenuParts_IconUnit bonusIconUnit = menuParts_PressBonusIcon_.GetComponent<MenuParts_IconUnit>();
						Param.UserUnit clickedIconUnitData = bonusIconUnit.GetUserUnitdata();

						StartCoroutine(MonsterDetailStart(clickedIconUnitData, OnButton_MonsterDetail_Back_BonusChallenge));
						break;
						
					// Crane icons open the crane detail overlay in its bonus-popup form.
					case MenuParts_Icon.eMenuIconType.Icon_Clane:
						Sound.Instance.playSe(eSe.c_se1);

						// クレーン画面への遷移
						menuParts_PressBonusIcon_ = clickedIcon;

						MenuParts_IconCrane iconCrane = menuParts_PressBonusIcon_.GetComponent<MenuParts_IconCrane>();
						Param.UserCrane userCraneData = iconCrane.getUserCrane();

						StartCoroutine(craneDetailBonusChallenge(userCraneData));

						break;
					}
				}
			}
			break;
		}
	}
	//   ボーナス上のアイテム押しっぱ版 
	void MyOnPress(GameObject arg){
		// Shows one info popup per press: isPressed_ blocks further presses until MyOnRelease
		// clears it.
		if(isPressed_ == false) {
			menuParts_PressBonusIcon_ = arg.transform.parent.GetComponent<MenuParts_Icon>();

			// Only item icons with incentive data show info; other icon types do nothing on press.
			if(menuParts_PressBonusIcon_.GetIconType() == MenuParts_Icon.eMenuIconType.Icon_Item) {
				Param_m_incentive mIncentiveData = menuParts_BonusChallenge_.GetBonusData(menuParts_PressBonusIcon_);
				if(mIncentiveData != null) {
					menuParts_BonusChallenge_.ResetItemIconPopup();
					TextMessage textMessageInstance = TextMessage.Instance;
					Sound.Instance.playSe(eSe.c_se1);
					switch(mIncentiveData.object_type){
					// The message id is offset by the stone id, so a stone with id 3 uses message
					// 2402.
					case (int)CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
						// 進化素材名称
						Param_m_evolution_stone evoStone = MasterData.getEvoStoneData(mIncentiveData.object_id);
						menuParts_BonusChallenge_.ResetItemIconPopup();
						StartCoroutine((menuParts_PressBonusIcon_ as MenuParts_IconItem).AppearItemInfo(menuParts_BonusChallenge_.GetIconAlign(menuParts_PressBonusIcon_), evoStone.name, TextMessage.Instance.getMessage(2399 + evoStone.id)));
						break;
					case (int)CommonDefine.Object_Type_Data.Object_Type_Bell:
						// The bell index picks both texts. Index 2 gives name 2552 and info 2502,
						// and control code 1 in the info is replaced by the item count.
						int bellIdx = MenuPartsUtility.GetIconBellIdxFromIncentiveId(mIncentiveData.id);
						string bellName = textMessageInstance.getMessage(2550 + bellIdx);
						string bellInfo = textMessageInstance.getMessage(2500 + bellIdx);
						bellInfo = textMessageInstance.castCtrlCode(bellInfo,
						                                            1, mIncentiveData.num.ToString());
						StartCoroutine((menuParts_PressBonusIcon_ as MenuParts_IconItem).AppearItemInfo(menuParts_BonusChallenge_.GetIconAlign(menuParts_PressBonusIcon_), bellName, bellInfo));
						break;
					case (int)CommonDefine.Object_Type_Data.Object_Type_Scrap:
						// Same scheme for scrap, with the bases 2650 and 2600.
						int scrapIdx = MenuPartsUtility.GetIconScrapIdxFromIncentiveId(mIncentiveData.id);
						string scrapName = textMessageInstance.getMessage(2650 + scrapIdx);
						string scrapInfo = textMessageInstance.getMessage(2600 + scrapIdx);
						scrapInfo = textMessageInstance.castCtrlCode(scrapInfo,
						                                             1, mIncentiveData.num.ToString());
						StartCoroutine((menuParts_PressBonusIcon_ as MenuParts_IconItem).AppearItemInfo(menuParts_BonusChallenge_.GetIconAlign(menuParts_PressBonusIcon_), scrapName, scrapInfo));
						break;
						// Other object types show nothing but still set isPressed_.
						default:
						break;
					}
					isPressed_ = true;
				}
			}
		}
	}
	void MyOnRelease(){
		// Hides the popup only if a press opened one.
		if(isPressed_) {
			menuParts_BonusChallenge_.ResetItemIconPopup();
			isPressed_ = false;
		}
	}
	//モンスター画面に移行する coroutine内でつかう
	private IEnumerator MonsterDetailStart(Param.UserUnit unit,MenuParts_MonsterDetail.ButtonCB method) {
		//フェードアウト
		yield return base.StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		// An overlay inside this screen, not a screen change. After fading out, the quest parts
		// are hidden and the detail part is initialized and awaited. Its back callback is then set
		// to the caller's return routine before fading in.
		System.Collections.Hashtable arg = new System.Collections.Hashtable();
		arg.Add("HideLockIcon", true);
		
		// 移動するモンスター詳細画面の表示を切り替える
		menuParts_BonusChallenge_.gameObject.SetActive(false);
		menuParts_DungeonSelect_.gameObject.SetActive(false);
		menuParts_QuestList_.gameObject.SetActive(false);
		menuParts_FriendList_.gameObject.SetActive(false);
		
		menuParts_MainUI_.SetSubTitleWindowQuestActive(false);
		
		menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
		menuParts_MonsterDetail_.gameObject.SetActive(true);

		yield return base.StartCoroutine(menuParts_MonsterDetail_.InitializeParts( arg, unit, false, true));

		// Set after initialization. The two return routines restore either the bonus popup or the
		// friend list.
		menuParts_MonsterDetail_.SetButtonCB_BackButton(method);
		
		//フェードイン
		yield return base.StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));		
		
	}
	// ボーナスポップアップへ戻る
    private void OnButton_MonsterDetail_Back_BonusChallenge() {
		StartCoroutine(MonsterDetail_Back_BonusChallenge());
	}

	private IEnumerator MonsterDetail_Back_BonusChallenge() {
		//フェードアウト
		yield return base.StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		// Restores the state from before the bonus icon was tapped: map, quest list, subtitle and
		// bonus popup are visible again.
		menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40015));

		// ボーナスポップアップ開く前の状態に戻す
		menuParts_DungeonSelect_.gameObject.SetActive(true);
		menuParts_QuestList_.gameObject.SetActive(true);
		menuParts_MainUI_.SetSubTitleWindowQuestActive(true);
		menuParts_BonusChallenge_.gameObject.SetActive(true);
		
		// Monster detail is finalized and hidden while the screen is still faded out.
		menuParts_MonsterDetail_.FinalizeParts();
		menuParts_MonsterDetail_.gameObject.SetActive(false);
				
		yield return base.StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	// フレンドリストへ戻る
	private void OnButton_MonsterDetail_Back_FriendList() {
		StartCoroutine(MonsterDetail_Back_FriendList());
	}

	private IEnumerator MonsterDetail_Back_FriendList() {
		//フェードアウト
		yield return base.StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40016));
		
		menuParts_DungeonSelect_.gameObject.SetActive(true);
		// Returns to the friend list with the quest list and the bonus popup hidden.
		menuParts_QuestList_.gameObject.SetActive(false);
		menuParts_MainUI_.SetSubTitleWindowQuestActive(true);
		menuParts_BonusChallenge_.gameObject.SetActive(false);
		menuParts_FriendList_.gameObject.SetActive(true);
		
		menuParts_MonsterDetail_.FinalizeParts();
		menuParts_MonsterDetail_.gameObject.SetActive(false);
		
		//フェードイン
		yield return base.StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	//＊＊＊＊クレーン
	
	protected IEnumerator craneDetail(Param.UserCrane crane){
		
		//フェードアウト
		
		yield return base.StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		// Crane detail over team select. Fades out, swaps panels, shows the crane and fades in. It
		// then waits for the detail part's wait routine to end before fading out and restoring the
		// panels.
		craneDetailParts_.gameObject.SetActive(true);
		
		menuParts_DungeonSelect_.gameObject.SetActive(false);
		menuParts_MainUI_.SetSubTitleWindowQuestActive(false);
		
		menuParts_DeckSelect_.gameObject.SetActive(false);
		
		
		
		yield return base.StartCoroutine(craneDetailParts_.setDetail(crane, false,false));
		
		
		//フェードイン
		yield return base.StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
		//finishに入るまで待つ
		yield return base.StartCoroutine(craneDetailParts_.wait(false));
		
		//フェードアウト
		yield return base.StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		// Runs only on this path; the bonus-popup version below does not call updateLock.
		yield return base.StartCoroutine(craneDetailParts_.updateLock());

		craneDetailParts_.FinalizeParts();
		menuParts_DungeonSelect_.gameObject.SetActive(true);
		menuParts_DeckSelect_.gameObject.SetActive(true);
		menuParts_MainUI_.SetSubTitleWindowQuestActive(true);
		craneDetailParts_.gameObject.SetActive(false);

		// Called after the deck select object is active again. Unity stops the coroutines of a
		// GameObject when it is deactivated.
		menuParts_DeckSelect_.requestStartCoroutine();

		//フェードイン
		yield return base.StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}
	
	private void OnSelect_CraneHold(Param.UserCrane crane){
		// Crane hold handler from deck select.
		StartCoroutine(craneDetail(crane));
	}
	protected IEnumerator craneDetailBonusChallenge(Param.UserCrane crane) {
		//フェードアウト
		yield return base.StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		// Bonus-popup version. It hides the map, quest list and popup instead of deck select, and
		// restores them afterwards.
		menuParts_DungeonSelect_.gameObject.SetActive(false);
		craneDetailParts_.gameObject.SetActive(true);
		
		menuParts_MainUI_.SetSubTitleWindowQuestActive(false);
		menuParts_QuestList_.gameObject.SetActive(false);
		menuParts_BonusChallenge_.gameObject.SetActive(false);
		
		menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
		
		
		// Passes true for both flags, where the team-select path passes false.
		yield return base.StartCoroutine(craneDetailParts_.setDetail(crane, true,true));
		
		
		//フェードイン
		yield return base.StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
		//finishに入るまで待つ
		yield return base.StartCoroutine(craneDetailParts_.wait(false));
		
		//フェードアウト
		yield return base.StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		menuParts_MainUI_.SetScreenInfo(TextMessage.Instance.getMessage(40015));

		craneDetailParts_.FinalizeParts();
		menuParts_MainUI_.SetSubTitleWindowQuestActive(true);
		craneDetailParts_.gameObject.SetActive(false);
		menuParts_BonusChallenge_.gameObject.SetActive(true);
		menuParts_QuestList_.gameObject.SetActive(true);
		menuParts_DungeonSelect_.gameObject.SetActive(true);
		//フェードイン
		yield return base.StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	//Unitがいっぱいになったときのボタン
	private void OnButtonCB_UnitBoxOver(MenuParts_CommonWindow.eCommonWindowButtonType buttonType) {
		// Handler for the buttons of the unit overflow dialog.
		StartCoroutine(UnitBoxOver(buttonType));
	}
	
	private IEnumerator UnitBoxOver(MenuParts_CommonWindow.eCommonWindowButtonType buttonType){
		
		// The window is closed and awaited before the button is acted on.
		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out") );
		switch(buttonType){
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left:
			// Each button first checks whether its function is closed. If it is, a notice is shown
			// and the player is sent Home instead.
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Team_Upgrade ) ) {
				Sound.Instance.playSe(eSe.c_se2);
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);
			}else{
				Sound.Instance.playSe(eSe.c_se1);
				menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Monster);
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.MonsterPowerUp, null, FadeMng.eType.AllMask, false);
			}
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center:
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Team_Sell ) ) {
				Sound.Instance.playSe(eSe.c_se2);
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);
			}else{
				Sound.Instance.playSe(eSe.c_se1);
				menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Monster);
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.MonsterSale, null, FadeMng.eType.AllMask, false);
			}
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right:
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Shop_Unitbox ) ){
				Sound.Instance.playSe(eSe.c_se2);
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);
			}else{
				Sound.Instance.playSe(eSe.c_se1);
				// Right opens the unit box extension (step 0). Its handlers clear
				// enableExtensionRoutine so execute checks the count again.
				StartCoroutine( OnButton_ShopLimitDraw(0) );
			}
			break;
		// Any other button type sends the player Home.
		default:								//押されなかった場合
			menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);	
			break;
		}
	}

	//CraneBoxがいっぱいになったときのボタン
	private void OnButtonCB_CraneBoxOver(MenuParts_CommonWindow.eCommonWindowButtonType buttonType) {
		// Handler for the buttons of the crane overflow dialog.
		StartCoroutine(CraneBoxOver(buttonType));
	}
	
	private IEnumerator CraneBoxOver(MenuParts_CommonWindow.eCommonWindowButtonType buttonType){
		
		// Undoes the Switch2ButtonTypeNoButtonSprite(false) that execute set for this dialog.
		menuParts_CommonWindow_.Switch2ButtonTypeNoButtonSprite(true);//デフォルト
		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out") );
		
		// There is no default case here, so a button type other than left, center or right only
		// closes the window.
		switch(buttonType){
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left:
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Base_Cranelab_Mix ) ) {
				Sound.Instance.playSe(eSe.c_se2);
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);
			}else{
				Sound.Instance.playSe(eSe.c_se1);
				menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Base);
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.CraneLabMix, null, FadeMng.eType.AllMask, false);
			}
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center:
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Base_Cranelab_Sell ) ) {
				Sound.Instance.playSe(eSe.c_se2);
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);
			}else{
				Sound.Instance.playSe(eSe.c_se1);
				menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().SetUnderIconStartAnimation(MenuParts_MainUI.eButton.Base);
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.CraneLabDecomposition, null, FadeMng.eType.AllMask, false);
			}
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right:
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Shop_Cranebox ) ){
				Sound.Instance.playSe(eSe.c_se2);
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);
			}else{
				Sound.Instance.playSe(eSe.c_se1);
				// Right opens the crane box extension, step 1.
				StartCoroutine( OnButton_ShopLimitDraw(1) );
			}
			break;
		}
	}

	//スタミナショート
	private void OnButtonCB_StaminaShortage(MenuParts_CommonWindow.eCommonWindowButtonType buttonType) {
		// Yes/No handler for a stamina shortage dialog.
		StartCoroutine(StaminaShortage(buttonType));
	}
	
	private IEnumerator StaminaShortage(MenuParts_CommonWindow.eCommonWindowButtonType buttonType){
		
		menuParts_CommonWindow_.Switch2ButtonTypeNoButtonSprite(true);//デフォルト
		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out") );
		
		switch(buttonType){
		// Yes opens the stamina recovery offer (step 2) unless the recovery shop is closed; No
		// closes the window.
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes:
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Shop_Recovery ) ) {
				Sound.Instance.playSe(eSe.c_se2);
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
			}else{
				Sound.Instance.playSe(eSe.c_se1);
				StartCoroutine( OnButton_ShopLimitDraw(2) );
			}
			
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_No:
			Sound.Instance.playSe(eSe.c_se2);
			yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
			break;
		}
	}
	
	//Extend
	// ショップの拡張確認ウィンドウ用	
	private IEnumerator OnButton_ShopLimitDraw( int ExetendType ){
		// Shared entry for all three extensions. It fetches the current limits and closes any open
		// window. It then shows either an at-limit notice or a Yes/No confirmation whose Yes leads
		// to exchangeRoutine.
		int				before				= 0;
		int				after				= 0;
		string			dialogMsg			= string.Empty;			//ダイアログメッセージ
		TextMessage		textMsg				= TextMessage.Instance;
		
		// Stored for the Yes/No handlers and exchangeRoutine, which read it later.
		limitExtendStep_ = ExetendType;
		
		Input.enable = false; // 通信中操作不能
		menuManager_.EnableLoadingIcon(true);
		// The result is kept in shopLimitInfo_, where exchangeRoutine later steps it forward.
		yield return StartCoroutine( NetworkUtility.GetShopLimitInfo((a)=>{shopLimitInfo_ = a;},(b)=>{}) );
		menuManager_.EnableLoadingIcon(false);
		Input.enable = true;
		
		if(menuParts_CommonWindow_.gameObject.activeSelf){
			yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		}
		
		// Steps 0 and 1 read the first entry of their limit list; step 2 leaves before and after
		// at 0.
		switch( limitExtendStep_ ){
		case 0:
			dialogMsg		= textMsg.getMessage(5050);
			before			= shopLimitInfo_.unit_limit[0].before_num;
			after			= shopLimitInfo_.unit_limit[0].after_num;
			break;
			
		case 1:
			dialogMsg		= textMsg.getMessage(5060);
			before			= shopLimitInfo_.cranebox_limit[0].before_num;
			after			= shopLimitInfo_.cranebox_limit[0].after_num;
			break;
			
		case 2:
			dialogMsg		= textMsg.getMessage(2700);
			break;
		}
		
		// before after 置換
		if( before > 0 && after > 0 ){
			// Control codes 1 and 2 are replaced only when both numbers are positive, so the
			// stamina message is used as it is. Example: before 100 and after 110 put 100 and 110
			// into the unit message.
			dialogMsg		= textMsg.castCtrlCode( dialogMsg, 1, before.ToString() );
			dialogMsg		= textMsg.castCtrlCode( dialogMsg, 2, after.ToString() );
		}
		
		// 現在値が上限に達している場合
		if( before == after && limitExtendStep_ != 2 ){
			
			// Equal before and after means no further extension is possible. Stamina is excluded
			// because both of its numbers are 0. Example: 120 and 120 for the unit box shows the
			// limit notice.
			string			limitMsg			= string.Empty;
			
			if( limitExtendStep_ == 0 )
				limitMsg		= TextMessage.Instance.getMessage(5052);
			else
				limitMsg		= TextMessage.Instance.getMessage(5062);
			
			menuParts_CommonWindow_.SetWindowMainText(limitMsg, string.Empty);
			menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
			// No callback is set; the loop below waits for the window to close.
			menuParts_CommonWindow_.SetButtonCB(null);
			menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes,textMsg.getMessage((int)TextMessage.eID.eID_menu_common_ok));
			StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp( true ));
			
			// Waits until the notice is closed before releasing the overflow wait.
			while(menuParts_CommonWindow_.isWindowPopUp_)
			{
				yield return null;
			}
			
			enableExtensionRoutine = false;			//ユニットBOXが溢れたときのウィンドウ表示に関係する
			yield break;
		}
		
		// Otherwise a Yes/No confirmation with the prepared message.
		menuParts_CommonWindow_.SetWindowMainText(dialogMsg, string.Empty);
		menuParts_CommonWindow_.ChangePatten_2Button();
		menuParts_CommonWindow_.SetButtonCB(OnButton_ShopLimit_YesNo);
		menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_yes));
		menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_no));
		StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
	}
	
	private void OnButton_ShopLimit_YesNo(MenuParts_CommonWindow.eCommonWindowButtonType buttonType) {
		StartCoroutine(OnButton_ShopLimit_YesNo_Routine(buttonType));
	}
	private IEnumerator OnButton_ShopLimit_YesNo_Routine(MenuParts_CommonWindow.eCommonWindowButtonType buttonType) {
		// Yes needs at least one core stone. If the player is short, openNotEnoughCoreStone shows
		// its own dialog and nothing is bought.
		if( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes == buttonType ){
			Sound.Instance.playSe( eSe.c_se1 );
			
			//コアストーン足りるか確認する
			if( openNotEnoughCoreStone( 1 ) )
				yield break;
			
			// Not awaited; exchangeRoutine makes the purchase and shows the result.
			StartCoroutine(exchangeRoutine() );
		}
		else{
			Sound.Instance.playSe( eSe.c_se2 );
			
			// No releases the overflow wait in execute. Only the stamina case closes the window
			// here.
			enableExtensionRoutine = false;
			
			if( limitExtendStep_ == 2 ){
				yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
			}
		}
	}
	
	private bool openNotEnoughCoreStone( int need_num ){
		// Free and paid core stones count together. Example: 0 free and 1 paid meet a need of 1; 0
		// and 0 show the prompt and return true.
		Param.UserData	userData	= GetServer_UserDataMng.GetUserData();
		int				corestone		= userData.free_corestone_now + userData.pay_corestone_now;
		
		if( corestone >= need_num )
			return false;
		
		menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage((int)TextMessage.eID.exchange_0), string.Empty);
		menuParts_CommonWindow_.ChangePatten_2Button();
		menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindow_NotEnoughCoreStone);
		menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_yes));
		menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_no));
		StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
		return true;
	}
	
	private void OnButton_CommonWindow_NotEnoughCoreStone( MenuParts_CommonWindow.eCommonWindowButtonType buttonType ){
		// Yes goes to the shop list. If the shop function is closed, Yes instead clears the
		// overflow wait and shows the closed notice. No clears the wait. Only the stamina case
		// closes the window in the closed and No paths.
		if( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes == buttonType ){
			if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Shop ) ) {
				Sound.Instance.playSe(eSe.c_se2);
				enableExtensionRoutine  = false;
				
				if( limitExtendStep_ == 2 )
					StartCoroutine(  menuParts_CommonWindow_.DisapperCommonWindowPopUp("out") );
				
				ClosedFuncWindow.Instance.openAndCloseWait();
			} else {
				StartCoroutine(  menuParts_CommonWindow_.DisapperCommonWindowPopUp("out") );
				Sound.Instance.playSe(eSe.c_se1);		
				menuManager_.MenuRequestTransition(MenuManager.eMenuType.ShopListSelect, null, FadeMng.eType.AllMask, false);
			}
		}
		else{
			Sound.Instance.playSe(eSe.c_se2);
			enableExtensionRoutine  = false;
			
			if( limitExtendStep_ == 2 )
				StartCoroutine(  menuParts_CommonWindow_.DisapperCommonWindowPopUp("out") );
		}
	}
	
	private IEnumerator exchangeRoutine(){
		string			url				= string.Empty;
		TextMessage		textMsg			= TextMessage.Instance;
		
		switch( limitExtendStep_ ){
		// The step picks the request URL; any other value leaves it empty.
		case 0:				url		= URL.SHOP_UNIT_EXTEND;				break;
		case 1:				url		= URL.SHOP_CRANEBOX_EXTEND;			break;
		case 2:				url		= URL.SHOP_STAMINA_RECOVERY;		break;
		}
		
		
		Input.enable = false; // 通信中操作不能
		menuManager_.EnableLoadingIcon(true);
		// Input and the loading icon are turned off for the request and turned back on before the
		// result is checked.
		yield return StartCoroutine( NetworkUtility.shopExtendCommon(url) );

		//通信終了
		menuManager_.EnableLoadingIcon(false);
		Input.enable = true;
		
		// A non-negative error code counts as success.
		if( WWWManager.Instance.getError() >= 0 ){
			//拡張完了を知らせるウィンドウ
			menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
			menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindowCloceShop);
			menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_ok));
			
			int			diff			= 0;
			
			// On success the cached limits move forward by the same increment, so a second
			// purchase shows the next numbers without fetching again. Example: before 100 and
			// after 110 become 110 and 120, and the message shows 110.
			switch( limitExtendStep_ ){
			case 0:				
				diff			= shopLimitInfo_.unit_limit[0].after_num - shopLimitInfo_.unit_limit[0].before_num;
				shopLimitInfo_.unit_limit[0].before_num = shopLimitInfo_.unit_limit[0].after_num;
				shopLimitInfo_.unit_limit[0].after_num	+= diff;
				menuParts_CommonWindow_.SetWindowMainText(textMsg.castCtrlCode(textMsg.getMessage(5051), 1, shopLimitInfo_.unit_limit[0].before_num.ToString() ), string.Empty);
				break;
				
			case 1:				
				diff			= shopLimitInfo_.cranebox_limit[0].after_num - shopLimitInfo_.cranebox_limit[0].before_num;
				shopLimitInfo_.cranebox_limit[0].before_num	= shopLimitInfo_.cranebox_limit[0].after_num;
				shopLimitInfo_.cranebox_limit[0].after_num		+= diff;
				menuParts_CommonWindow_.SetWindowMainText(textMsg.castCtrlCode(textMsg.getMessage(5061), 1, shopLimitInfo_.cranebox_limit[0].before_num.ToString() ), string.Empty);
				break;

			case 2:
				menuParts_CommonWindow_.SetWindowMainText(textMsg.getMessage((int)TextMessage.eID.exchange_Success), string.Empty);
				break;
			}

			// The top status bar and the stamina gauge are refreshed from the user data held by
			// GetServer_UserDataMng.
			Param.UserData		userData		= GetServer_UserDataMng.GetUserData();
			menuManager_.getMainUI().GetComponent<MenuParts_MainUITopStatus>().SetUserParameter(userData);
			StaminaManager.Instance.SetStaminaParameter( userData.stamina_now, userData.stamina_max, userData.next_recovery_sec, SettingData.getInt("stamina_recovery_interval_sec") ); //ここでスタミナのゲージを更新している
			StartCoroutine( menuParts_CommonWindow_.AppearCommonWindowPopUp() );
		}
		else{
			// Failures go to CommErrorWindow's error check.
			yield return CommErrorWindow.Instance.errorCheck( WWWManager.Instance.getError() );
		}
	}
	
	private void OnButton_CommonWindowCloceShop( MenuParts_CommonWindow.eCommonWindowButtonType buttonType ){
		// OK on the success window releases the overflow wait so execute checks the box count
		// again. Only the stamina case closes the window here.
		Sound.Instance.playSe(eSe.c_se1);
		
		enableExtensionRoutine  = false;
		
		if( limitExtendStep_ == 2 )
			StartCoroutine(  menuParts_CommonWindow_.DisapperCommonWindowPopUp("out") );
	}
	
	/// <summary>
	/// チュートリアル専用ヘルプユーザーデータを返す
	/// </summary>
	private Param.HelperList[] GetTutorialHelper(int rank)
	{
		// 決め打ちでダミーユーザー３名を返す
		Param.HelperList[] helperlist = new Param.HelperList[3];
		// Builds three dummy helpers from SettingData keys. friend_type compares the player's rank
		// with each dummy's: equal gives 1, player higher gives 2, player lower gives 3, each with
		// its own helper_point setting. Example: player rank 5 and dummy rank 3 give type 2 and
		// the student quest point.
		helperlist[0] = new Param.HelperList();
		helperlist[0].friend_name = SettingData.getString("tutorial_dummy_user01_name");
		helperlist[0].friend_id = 1;
		helperlist[0].friend_rank = SettingData.getInt("tutorial_dummy_user01_rank");
		helperlist[0].friend_user_auid = SettingData.getInt("tutorial_dummy_user01_auid");
		helperlist[0].friend_m_unit_id = SettingData.getInt("tutorial_dummy_user01_m_unit_id");
		helperlist[0].friend_unit_level = 1;
		// The base attack comes from the master unit data for the dummy's unit id, and the level
		// is fixed at 1.
		helperlist[0].friend_unit_base_attack = MasterData.getUnitData(helperlist[0].friend_m_unit_id).base_attack;
		if(rank == helperlist[0].friend_rank)
		{
			helperlist[0].helper_point = SettingData.getInt("tutorial_friend_type_equal_quest_point");
			helperlist[0].friend_type = 1;
		}
		else if(rank > helperlist[0].friend_rank)
		{
			helperlist[0].helper_point = SettingData.getInt("tutorial_friend_type_student_quest_point");
			helperlist[0].friend_type = 2;
		}
		else
		{
			helperlist[0].helper_point = SettingData.getInt("tutorial_friend_type_teacher_quest_point");
			helperlist[0].friend_type = 3;
		}
		// Same fields and rank rule for the second dummy, with friend_id 2.
		helperlist[1] = new Param.HelperList();
		helperlist[1].friend_name = SettingData.getString("tutorial_dummy_user02_name");
		helperlist[1].friend_id = 2;
		helperlist[1].friend_rank = SettingData.getInt("tutorial_dummy_user02_rank");
		helperlist[1].friend_user_auid = SettingData.getInt("tutorial_dummy_user02_auid");
		helperlist[1].friend_m_unit_id = SettingData.getInt("tutorial_dummy_user02_m_unit_id");
		helperlist[1].friend_unit_level = 1;
		helperlist[1].friend_unit_base_attack = MasterData.getUnitData(helperlist[1].friend_m_unit_id).base_attack;
		if(rank == helperlist[1].friend_rank)
		{
			helperlist[1].helper_point = SettingData.getInt("tutorial_friend_type_equal_quest_point");
			helperlist[1].friend_type = 1;
		}
		else if(rank > helperlist[1].friend_rank)
		{
			helperlist[1].helper_point = SettingData.getInt("tutorial_friend_type_student_quest_point");
			helperlist[1].friend_type = 2;
		}
		else
		{
			helperlist[1].helper_point = SettingData.getInt("tutorial_friend_type_teacher_quest_point");
			helperlist[1].friend_type = 3;
		}
		// Same again for the third dummy, with friend_id 3.
		helperlist[2] = new Param.HelperList();
		helperlist[2].friend_name = SettingData.getString("tutorial_dummy_user03_name");
		helperlist[2].friend_id = 3;
		helperlist[2].friend_rank = SettingData.getInt("tutorial_dummy_user03_rank");
		helperlist[2].friend_user_auid = SettingData.getInt("tutorial_dummy_user03_auid");
		helperlist[2].friend_m_unit_id = SettingData.getInt("tutorial_dummy_user03_m_unit_id");
		helperlist[2].friend_unit_level = 1;
		helperlist[2].friend_unit_base_attack = MasterData.getUnitData(helperlist[2].friend_m_unit_id).base_attack;
		if(rank == helperlist[2].friend_rank)
		{
			helperlist[2].helper_point = SettingData.getInt("tutorial_friend_type_equal_quest_point");
			helperlist[2].friend_type = 1;
		}
		else if(rank > helperlist[2].friend_rank)
		{
			helperlist[2].helper_point = SettingData.getInt("tutorial_friend_type_student_quest_point");
			helperlist[2].friend_type = 2;
		}
		else
		{
			helperlist[2].helper_point = SettingData.getInt("tutorial_friend_type_teacher_quest_point");
			helperlist[2].friend_type = 3;
		}
		// When one of these is chosen, its friend_type reaches the battle args through
		// friendHelperData_.
		return helperlist;
	}
}
