/*
 * Runs the monster evolution menu as a chain of coroutines. Each step swaps one panel for another
 * under an all-mask fade. The player picks a base unit from the evolvable list. The flow then goes
 * straight to a confirm panel when the master data gives one evolution target, or to a policy
 * panel to choose among several. The evolution is then sent to the server (or played out locally
 * during the tutorial), an evolution scene plays, and a detail view of the result is shown before
 * returning to selection. The shared fields baseUnit_, nextUnits_ and nextUnit_ are filled in that
 * order as the flow advances, and the back handlers read nextUnits_ to decide which panel to
 * return to.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// MenuScreen_MonsterEvo.
/// </summary>
public class MenuScreen_MonsterEvo : MenuScreenBase
{
	
	/// <summary>
	/// MenuParts_MainUI.
	/// </summary>
	private MenuParts_MainUI menuParts_MainUi_;
	
	/// <summary>
	/// The menu parts top status.
	/// </summary>
	private MenuParts_MainUITopStatus menuParts_TopStatus_;
	
	/// <summary>
	/// MenuParts_MonsterSelect.
	/// </summary>
	private MenuParts_MonsterSelect menuParts_MonsterSelect_;
	
	/// <summary>
	/// MenuParts_MonsterEvoConfirm.
	/// </summary>
	private MenuParts_MonsterEvoConfirm menuParts_EvoConfirm_;
	
	/// <summary>
	/// The menu parts menu bg.
	/// </summary>
	private MenuParts_MenuBG menuParts_MenuBG_;
	
	/// <summary>
	/// MenuParts_MonsterDitail.
	/// </summary>
	private MenuParts_MonsterDetail menuParts_MonsterDitail_;
	
	/// <summary>
	/// The menu parts monster evo scene.
	/// </summary>
	private MenuParts_MonsterEvoScene menuParts_MonsterEvoScene_;
	
	/// <summary>
	/// MenuParts_MonsterSort.
	/// </summary>
	private MenuParts_MonsterSortPanel menuParts_MonsterSort_;
	
	/// <summary>
	/// MenuParts_MonsterEvoPolicy.
	/// </summary>
	private MenuParts_MonsterEvoPolicy menuParts_MonsterEvoPolicy_;
	
	/// <summary>
	/// Set once the selection panel reports its maximum of one chosen unit. Read by the confirm,
	/// policy and evolution steps, and removed from the unit list in OnEndTutorialRoutine.
	/// </summary>
	private Param.UserUnit baseUnit_;
	/// <summary>
	/// First holds the unit handed over by the confirm panel. After a successful server evolution
	/// it is replaced by the manager's most recent evolved unit, and that is what the detail view
	/// shows.
	/// </summary>
	private Param.UserUnit nextUnit_;
	/// <summary>
	/// Evolution targets of baseUnit_ from master data. A length of exactly 1 skips the policy
	/// panel, both going forward and going back.
	/// </summary>
	private Param_m_unit[] nextUnits_;
	
	/// <summary>
	/// Read by index in InitializeMenu, so each path must stay at the index of the part type
	/// fetched with it. Reordering hands a prefab to the wrong GetMenuPartsComponent call.
	/// </summary>
	private string[] useMenuParts_ = new string[]
	{
		"Prefabs/GUI/Menu/Panel_monster_list_camera_scroll",
		"Prefabs/GUI/Menu/Panel_MenuBg",
		"Prefabs/GUI/Menu/Panel_evo_Confirm",
		"Prefabs/GUI/Menu/Panel_monster_detail",
		"Prefabs/GUI/Menu/Panel_EvoScene",
		"Prefabs/GUI/Menu/Panel_Sort",
		"Prefabs/GUI/Menu/Panel_monster_list"
	};
	
	/// <summary>
	/// Cached singleton. Some methods still call Tutorial.Instance directly, and both refer to the
	/// same object.
	/// </summary>
	private Tutorial tutorial_;
	
	/// <summary>
	/// Threshold in screen-normalised units, because Update divides positions by screen size. On a
	/// 1000x500 screen, a 60 px horizontal drag gives 0.06, which exceeds 0.05 and cancels the
	/// hold. A 40 px drag gives 0.04 and does not.
	/// </summary>
	private	const float HOLD_DISABLE_MAGUNITUDE_ = 0.05f;
	/// <summary>
	/// Only UnitDetail_EvoPolicy_Routine reads this flag. The other detail holds ignore it.
	/// </summary>
	private	bool			detail_viewable = false;//長押しで詳細を表示できるか?
	private	bool			is_touching = false;//前回のフレームでタッチしていたか?
	Vector2					first_touch_pos = Vector2.zero;//触れた座標



	/// <summary>
	/// Initializes the menu.
	/// </summary>
	/// <returns>The menu.</returns>
	/// <param name="menuManager">Menu manager.</param>
	/// <param name="args">Arguments.</param>
	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		
		// Awaited so the base setup completes before any parts are looked up or started.
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));
		
		this.tutorial_ = Tutorial.Instance;
		
		// Parts are fetched by prefab path from the menu manager. The two main UI parts below come
		// instead from the shared main UI object.
		this.menuParts_MonsterSelect_	= menuManager.GetMenuPartsComponent<MenuParts_MonsterSelect>(this.useMenuParts_[0]);
		this.menuParts_MainUi_			= menuManager.getMainUI().GetComponent<MenuParts_MainUI>();
		this.menuParts_TopStatus_		= menuManager.getMainUI().GetComponent<MenuParts_MainUITopStatus>();
		this.menuParts_MenuBG_			= menuManager.GetMenuPartsComponent<MenuParts_MenuBG>(this.useMenuParts_[1]);
		this.menuParts_EvoConfirm_		= menuManager.GetMenuPartsComponent<MenuParts_MonsterEvoConfirm>(this.useMenuParts_[2]);
		this.menuParts_MonsterDitail_	= menuManager.GetMenuPartsComponent<MenuParts_MonsterDetail>(this.useMenuParts_[3]);
		this.menuParts_MonsterEvoScene_	= menuManager.GetMenuPartsComponent<MenuParts_MonsterEvoScene>(this.useMenuParts_[4]);
		this.menuParts_MonsterSort_		= menuManager.GetMenuPartsComponent<MenuParts_MonsterSortPanel>(this.useMenuParts_[5]);
		this.menuParts_MonsterEvoPolicy_ = menuManager.GetMenuPartsComponent<MenuParts_MonsterEvoPolicy>(this.useMenuParts_[6]);
		
		// Part initialisers are started but not awaited, so they run alongside the rest of this
		// method. The selection part also receives the current user units and parties. The detail
		// part is not initialised here; EvoSceneEnd does that once a result unit exists.
		StartCoroutine(this.menuParts_MonsterSelect_.InitializeParts(args, GetServer_UserUnitMng.GetUserUnit(), GetServer_UserUnitMng.GetUserUnitParty()));
		StartCoroutine(this.menuParts_EvoConfirm_.InitializeParts(args));
		StartCoroutine(this.menuParts_MenuBG_.InitializeParts(args));
		StartCoroutine(this.menuParts_MonsterEvoScene_.InitializeParts(args));
		StartCoroutine(this.menuParts_MonsterSort_.InitializeParts(args));
		StartCoroutine(this.menuParts_MonsterEvoPolicy_.InitializeParts(args));

		// チュートリアル用の仮ユニットと進化素材を用意する
		if(!GetServer_UserDataMng.CheckTutorialPlayed(11))
		{
			// These sort and mask settings are static fields on the sort panel type, so they are
			// set for every user of that panel, not just this screen.
			MenuParts_MonsterSortPanel.enumSortType_ = MenuParts_MonsterSortPanel.eSortType.Element;
			MenuParts_MonsterSortPanel.enumMaskSize_ = MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll;
			MenuParts_MonsterSortPanel.enumMaskElement_ = MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll;
			
			// Builds a single placeholder unit with id -2 from a settings-defined master id. Its
			// level is set to its rarity's max_lv and its gauge to lvup_attack before it is added
			// to the unit manager's list.
			Param.UserUnit[] dummyUnit = new Param.UserUnit[1];
			dummyUnit[0] = new Param.UserUnit();
			dummyUnit[0].id = -2;
			dummyUnit[0].m_unit_id = SettingData.getInt("tutorial_unit_evo_base_m_unit_id");
			Param_m_unit mUnit = MasterData.getUnitData(dummyUnit[0].m_unit_id);
			Param_m_unit_rarity mRarity = MasterData.getUnitRarityData(mUnit.rarity);
			dummyUnit[0].level = mRarity.max_lv;
			dummyUnit[0].gauge_lvup = mUnit.lvup_attack;
			GetServer_UserUnitMng.AddUserUnit(dummyUnit);
			
			// Element 0 is assumed to exist. Its rarity and attribute choose which evolution
			// stones to grant below.
			Param_m_unit[] mEvoUnit = MasterData.getUnitPrevEvoFromId(mUnit.id);
			// Adds the evolution bell cost for this unit. StartEvo's tutorial branch subtracts the
			// same cost (GetUnitEvolutionBell on the base unit's master id), so an evolution
			// completed within the tutorial leaves the bell balance where it started.
			GetServer_UserDataMng.GetUserData().bell_now += GetServer_UserUnitMng.GetUnitEvolutionBell(mUnit.id);
			menuParts_TopStatus_.SetUserParameterWithoutStamina(GetServer_UserDataMng.GetUserData());
			
			// For each stone type the target needs, the held count is raised by the required
			// number. Stone types the user has no item entry for (null) get nothing.
			Param_m_evolution_rarity[] mEvoStone = MasterData.getEvolutionRarityData(GetServer_UserUnitMng.GetUnitEvolutionRarity(mEvoUnit[0].rarity), mEvoUnit[0].attribute);
			for(int i = 0; i < mEvoStone.Length; i++)
			{
				Param.UEvolutionItem userEvoItem = GetServer_UserItemMng.GetUserItemEvolutionFromId(mEvoStone[i].m_evolution_stone_id);
				if(userEvoItem != null)
				{
					userEvoItem.num += mEvoStone[i].num;
				}
			}
		}

		// The detail part stays hidden until a hold or the post-evolution result needs it.
		this.menuParts_MonsterDitail_.gameObject.SetActive(false);
		
		// ボタンコールバックの設定
		this.menuParts_MonsterSelect_.SetSelectMaxCB_ChoiceUnits(this.OnSelectMax_MonsterSelectUnitMax);
		this.menuParts_MonsterSelect_.OnButtonCB_SortButton(this.OnButton_MonsterSelectSortButton);
		this.menuParts_MonsterSelect_.SetButtonCB_UnitHolding(this.OnHoldCB_UnitDetail_SelectUnit);
		this.menuParts_EvoConfirm_.SetButtonCB_StartEvo(this.OnButtonCB_StartEvo);
		this.menuParts_EvoConfirm_.SetCB_IconHold(this.OnHoldCB_UnitDetail_EvoConfirm);
		this.menuParts_MonsterEvoScene_.SetButtonCB_SkipButton(this.OnButton_EvoSceneEnd);
		this.menuParts_MonsterSort_.SetButtonCB_ApplyButton(this.OnButton_MonsterSortApplyButton);
		this.menuParts_MonsterEvoPolicy_.SetButtonCB_ChoiceNextUnit(this.OnButton_MonsterEvoPolicy_ChoiceNextUnit);
		this.menuParts_MonsterEvoPolicy_.SetCB_IconUnit(this.OnHoldCB_UnitDetail_EvoPolicy);
		this.menuParts_MonsterEvoPolicy_.SetButtonCB_ChoiceBaseUnit(this.OnButton_MonsterEvoPlicy_BaseUnit);
		
		this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40025));
		
		// IEnumerator のメソッドをセット
		StartCoroutine(this.execute());
	}
	
	protected override IEnumerator execute()
	{
		// With a tutorial running, this screen advances it and registers for its end. Otherwise
		// tutorial 6 is launched if it has not been played and its master data exists.
		if (Tutorial.Instance.isActive())
		{
			Tutorial.Instance.advanceTutorial();
			Tutorial.Instance.SetTutorialOnDisable(this.OnEndTutorial);
			
		}
		else
		if(!GetServer_UserDataMng.CheckTutorialPlayed(6))
		{
			Param_m_tutorial m_tuto = MasterData.getTutorialData(6);
			if(m_tuto!=null)
			{
				Tutorial.Instance.execute(m_tuto.tutorial_id, null);
			}
		}
		// The selection routine never ends (see its final loop), so it is started without waiting.
		// Base execute is awaited afterwards.
		StartCoroutine(this.EvoMonsterSelectRoutine());
		yield return StartCoroutine(base.execute());
	}
	
	private void OnEndTutorial(int tutorialid)
	{
		// Started on the Tutorial object rather than this screen, so the routine is driven by that
		// object's lifetime and not by this menu's.
		Tutorial.Instance.StartCoroutine(OnEndTutorialRoutine(tutorialid));
	}
	
	private IEnumerator OnEndTutorialRoutine(int tutorialid)
	{
		Param_m_tutorial m_tutorial = MasterData.getTutorialDataFromTutorialId(tutorialid);
		if(m_tutorial!=null)
		{
			// Input stays locked while the step flag is posted and the unit list is reloaded, then
			// the top status is refreshed.
			Input.enable = false;
			yield return Tutorial.Instance.StartCoroutine(NetworkUtility.PostTutorialStep(m_tutorial.bit_flag));
			yield return StartCoroutine(GetServer_UserUnitMng.GetServer_UserUnits());
			Input.enable = true;
			menuParts_TopStatus_.SetUserParameter();
		}
		// Deletes the unit recorded as baseUnit_ from the unit list by id. This runs after the
		// reload, whether or not the tutorial data was found.
		Param.DelUUnitIds[] delUnit = new Param.DelUUnitIds[1];
		delUnit[0] = new Param.DelUUnitIds();
		delUnit[0].id = this.baseUnit_.id;
		GetServer_UserUnitMng.DeleteUserUnit(delUnit);
		// Chains into tutorial 6 if it is still unplayed, the same check execute makes when no
		// tutorial is active.
		if(!GetServer_UserDataMng.CheckTutorialPlayed(6))
		{
			Param_m_tutorial m_tuto = MasterData.getTutorialData(6);
			if(m_tuto!=null)
			{
				Tutorial.Instance.execute(m_tuto.tutorial_id, null);
			}
		}
	}
	
	private IEnumerator EvoMonsterSelectRoutine()
	{
		// The background is hidden during selection. MonsterSelectUnitMax turns it back on for the
		// confirm and policy panels.
		this.menuParts_MenuBG_.gameObject.SetActive(false);
		
		this.menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		this.menuParts_MainUi_.GetSubWindowLabel().text = "進化元選択";
		this.menuParts_MainUi_.SetButtonCB_SubWindowButton(this.OnButton_MonsterSelect_Back);
		
		// The list is GetUserEvoUnit, sorted by Attack with no element or size masks. This same
		// call is repeated in five other routines and must be kept in step with them.
		yield return StartCoroutine(this.menuParts_MonsterSelect_.StartMonsterSelect(
			1,
			0,
			true,
			GetServer_UserUnitMng.GetUserEvoUnit(),
			null,
			MenuParts_MonsterSortPanel.eSortType.Attack,
			MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll,
			MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));
		
		// While tutorial 11 is unplayed, the sort-order label gets a fixed message instead of the
		// panel's own text.
		if(!GetServer_UserDataMng.CheckTutorialPlayed(11))
		{
			this.menuParts_MonsterSelect_.GetSortOrderNameLabel().text = TextMessage.Instance.getMessage(3258);
		}
		
		while(true)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Ons the select max_ monster select unit max.
	/// </summary>
	private void OnSelectMax_MonsterSelectUnitMax()
	{
		StartCoroutine(this.MonsterSelectUnitMax());
	}
	
	/// <summary>
	/// Monsters the select unit max.
	/// </summary>
	/// <returns>The select unit max.</returns>
	private IEnumerator MonsterSelectUnitMax()
	{
		// The selection is limited to one unit, so the most recent pick is the base unit.
		this.baseUnit_ = this.menuParts_MonsterSelect_.GetMostRecentUserUnit();
		Debug.Log("選択したユニットのID");
		
		// Every panel swap in this class follows the same order: fade out, end the old panel,
		// relabel the sub-window and back button, start the new panel, then fade in.
		yield return StartCoroutine(this.menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		yield return StartCoroutine(this.menuParts_MonsterSelect_.EndMonsterSelect());
		
		this.menuParts_MenuBG_.gameObject.SetActive(true);
		
		// If this returns one target, confirm opens with nextUnits_[0].id. If it returns three,
		// the policy panel lists all three. Any length other than 1, including 0, takes the policy
		// branch.
		this.nextUnits_ = MasterData.getUnitPrevEvoFromId(this.baseUnit_.m_unit_id);
		
		if(this.nextUnits_.Length == 1)
		{
			// The tutorial is advanced only on the single-target path.
			this.tutorial_.advanceTutorial();
			this.menuParts_MainUi_.GetSubWindowLabel().text = "進化確認";
			this.menuParts_MainUi_.SetButtonCB_SubWindowButton(this.OnButton_MonsterEvoConfirm_Back);
			this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40027));
			
			yield return StartCoroutine(this.menuParts_EvoConfirm_.StartMonsterEvoConfirm(this.baseUnit_, this.nextUnits_[0].id));
		}
		else
		{
			this.menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(3407);
			this.menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_MonsterEvoPolicy_Back);
			this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40026));
			
			yield return StartCoroutine(this.menuParts_MonsterEvoPolicy_.StartMonsterEvoPolicy(this.baseUnit_, this.nextUnits_));
		}
		
		yield return StartCoroutine(this.menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
		yield break;
	}
	
	/// <summary>
	/// Ons the button_ monster select_ back.
	/// </summary>
	private void OnButton_MonsterSelect_Back()
	{
		StartCoroutine(this.OnButton_MonsterSelect_BackRoutine());
	}
	
	/// <summary>
	/// Ons the button_ monster select_ back routine.
	/// </summary>
	/// <returns>The button_ monster select_ back routine.</returns>
	private IEnumerator OnButton_MonsterSelect_BackRoutine()
	{
		// When the sort panel is open, back only closes it. Otherwise the whole screen transitions
		// to the monster list menu.
		if(this.menuParts_MonsterSort_.isActiveAndEnabled == true)
		{
			yield return StartCoroutine(this.menuParts_MonsterSort_.DisapperMonsterSortPanel());
		}
		else
		{
			this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.MonsterListSelect,
			                                 null,
			                                 FadeMng.eType.AllMask,
			                                 true);
		}
		
		yield break;
	}
	
	/// <summary>
	/// nextMID is the master id chosen on the policy panel. It is passed to the confirm panel
	/// unchanged.
	/// </summary>
	private void OnButton_MonsterEvoPolicy_ChoiceNextUnit(int nextMID)
	{
		StartCoroutine(this.MonsterEvoPolicy_ChoiceNextUnit(nextMID));
	}
	
	private IEnumerator MonsterEvoPolicy_ChoiceNextUnit(int nextMID)
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		
		yield return StartCoroutine(this.menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		yield return StartCoroutine(this.menuParts_MonsterEvoPolicy_.EndMonsterEvoPolicy());
		
		this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40027));
		
		this.menuParts_MainUi_.GetSubWindowLabel().text = "進化確認";
		this.menuParts_MainUi_.SetButtonCB_SubWindowButton(this.OnButton_MonsterEvoConfirm_Back);
		
		yield return StartCoroutine(this.menuParts_EvoConfirm_.StartMonsterEvoConfirm(this.baseUnit_, nextMID));
		
		yield return StartCoroutine(this.menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
		yield break;
	}
	
	/// <summary>
	/// Ons the button_ monster evo policy_ back.
	/// </summary>
	private void OnButton_MonsterEvoPolicy_Back()
	{
		StartCoroutine(this.MonsterEvoPolicy_Back());
	}
	
	/// <summary>
	/// Monsters the evo policy_ back.
	/// </summary>
	/// <returns>The evo policy_ back.</returns>
	private IEnumerator MonsterEvoPolicy_Back()
	{
		// Returns from the policy panel to base selection. The background is hidden again to match
		// EvoMonsterSelectRoutine.
		yield return StartCoroutine(this.menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		yield return StartCoroutine(this.menuParts_MonsterEvoPolicy_.EndMonsterEvoPolicy());
		
		this.menuParts_MenuBG_.gameObject.SetActive(false);
		
		this.menuParts_MainUi_.GetSubWindowLabel().text = "進化元選択";
		this.menuParts_MainUi_.SetButtonCB_SubWindowButton(this.OnButton_MonsterSelect_Back);
		this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40025));
		
		yield return StartCoroutine(this.menuParts_MonsterSelect_.StartMonsterSelect(
			1,
			0,
			true,
			GetServer_UserUnitMng.GetUserEvoUnit(),
			null,
			MenuParts_MonsterSortPanel.eSortType.Attack,
			MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll,
			MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));
		
		yield return StartCoroutine(this.menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
		yield break;
	}
	
	private void OnButton_MonsterEvoPlicy_BaseUnit()
	{
		StartCoroutine(this.MonsterEvoPlicy_BaseUnit());
	}
	
	/// <summary>
	/// Has the same effect as OnButton_MonsterEvoPolicy_Back, except that it plays the click sound
	/// first.
	/// </summary>
	private IEnumerator MonsterEvoPlicy_BaseUnit()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		
		yield return StartCoroutine(this.menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		yield return StartCoroutine(this.menuParts_MonsterEvoPolicy_.EndMonsterEvoPolicy());
		
		this.menuParts_MainUi_.GetSubWindowLabel().text = "進化元選択";
		this.menuParts_MainUi_.SetButtonCB_SubWindowButton(this.OnButton_MonsterSelect_Back);
		this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40025));
		
		yield return StartCoroutine(this.menuParts_MonsterSelect_.StartMonsterSelect(
			1,
			0,
			true,
			GetServer_UserUnitMng.GetUserEvoUnit(),
			null,
			MenuParts_MonsterSortPanel.eSortType.Attack,
			MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll,
			MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));
		
		yield return StartCoroutine(this.menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
		yield break;
	}
	
	/// <summary>
	/// Ons the button_ monster evo confirm.
	/// </summary>
	private void OnButton_MonsterEvoConfirm_Back()
	{
		StartCoroutine(this.MonsterEvoConfirm_Back());
	}
	
	/// <summary>
	/// Monsters the evo confirm routine.
	/// </summary>
	/// <returns>The evo confirm routine.</returns>
	private IEnumerator MonsterEvoConfirm_Back()
	{
		yield return StartCoroutine(this.menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		yield return StartCoroutine(this.menuParts_EvoConfirm_.EndMonsterEvoConfirm());
		
		// Mirrors the branch in MonsterSelectUnitMax. A single target returns to base selection,
		// because no policy panel was shown; otherwise it returns to the policy panel with the
		// same baseUnit_ and nextUnits_.
		if(this.nextUnits_.Length==1)
		{
			this.menuParts_MainUi_.GetSubWindowLabel().text = "進化元選択";
			this.menuParts_MainUi_.SetButtonCB_SubWindowButton(this.OnButton_MonsterSelect_Back);
			this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40025));
			this.menuParts_MenuBG_.gameObject.SetActive(false);
			
			
			yield return StartCoroutine(this.menuParts_MonsterSelect_.StartMonsterSelect(
				1,
				0,
				true,
				GetServer_UserUnitMng.GetUserEvoUnit(),
				null,
				MenuParts_MonsterSortPanel.eSortType.Attack,
				MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll,
				MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));
		}
		else
		{
			this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40026));
			this.menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(3407);
			this.menuParts_MainUi_.SetButtonCB_SubWindowButton(this.OnButton_MonsterEvoPolicy_Back);
			
			yield return StartCoroutine(this.menuParts_MonsterEvoPolicy_.StartMonsterEvoPolicy(baseUnit_, this.nextUnits_));
		}
		
		yield return StartCoroutine(this.menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
		yield break;
	}
	
	/// <summary>
	/// Ons the button_ start evo.
	/// </summary>
	private void OnButtonCB_StartEvo(Param.UserUnit nextUnit)
	{
		StartCoroutine(this.StartEvo(nextUnit));
	}
	
	/// <summary>
	/// Starts the evo.
	/// </summary>
	/// <returns>The evo.</returns>
	private IEnumerator StartEvo(Param.UserUnit nextUnit)
	{
		this.nextUnit_ = nextUnit;
		int baseUnitMID = this.baseUnit_.m_unit_id;
		int baseUnitUID = this.baseUnit_.id;
		// Stays -1 unless the base unit is found in a party.
		int baseUnitTeamNumIdx = -1;
		
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		
		Param.UserUnit[] partyUnits = null;
		Param.UserUnitParty[] unitParty = GetServer_UserUnitMng.GetUserUnitParty();
		// The inner break only ends that party's scan, so if the unit sat in several parties, the
		// last one checked wins. Entries in partyUnits can be null for empty slots.
		for(int i = 0; i < unitParty.Length; i++)
		{
			partyUnits = GetServer_UserUnitMng.GetPartyNumUnits(unitParty[i].party_num);
			
			for(int j = 0; j < partyUnits.Length; j++)
			{
				if(partyUnits[j] != null && partyUnits[j].id == baseUnitUID)
				{
					baseUnitTeamNumIdx = unitParty[i].party_num;
					break;
				}
			}
		}
		
		// The real path sends the evolution to the server with input locked and the loading icon
		// shown.
		if(!this.tutorial_.isActive())
		{
			Input.enable = false;
			this.menuManager_.EnableLoadingIcon(true);
			yield return StartCoroutine(NetworkUtility.EvolutionUnit(this.baseUnit_, this.nextUnit_.m_unit_id));
			this.menuManager_.EnableLoadingIcon(false);
			Input.enable = true;
			
			// A negative error code shows the error window and ends the routine before any fade,
			// so the confirm panel stays on screen.
			if(WWWManager.Instance.getError() < 0)
			{
				yield return CommErrorWindow.Instance.errorCheck(WWWManager.Instance.getError());
				yield break;
			}
			// The new master id is recorded in the local save.
			LocalSaveData.Instance.addGotUnitId( nextUnit_.m_unit_id, true);
			
			// The server-created unit replaces the one passed in, so later steps use its new id.
			this.nextUnit_ = GetServer_UserUnitMng.GetMostRecentEvoUnit();
			
			// Every one of the five slots holding the old id is rewritten. For example, if party 2
			// slot 3 held unit 500 and the new unit is 812, slot 3 becomes 812. The party's units
			// are then read again and posted to the server.
			if(baseUnitTeamNumIdx > -1)
			{
				Param.UserUnitParty m_party = GetServer_UserUnitMng.GetUserUnitParty(baseUnitTeamNumIdx);
				if(m_party.u_unit_id_1 == baseUnitUID)
				{
					m_party.u_unit_id_1 = this.nextUnit_.id;
				}
				if(m_party.u_unit_id_2 == baseUnitUID)
				{
					m_party.u_unit_id_2 = this.nextUnit_.id;
				}
				if(m_party.u_unit_id_3 == baseUnitUID)
				{
					m_party.u_unit_id_3 = this.nextUnit_.id;
				}
				if(m_party.u_unit_id_4 == baseUnitUID)
				{
					m_party.u_unit_id_4 = this.nextUnit_.id;
				}	
				if(m_party.u_unit_id_5 == baseUnitUID)
				{
					m_party.u_unit_id_5 = this.nextUnit_.id;
				}
				partyUnits = GetServer_UserUnitMng.GetPartyNumUnits(baseUnitTeamNumIdx);
				Input.enable = false;
				yield return StartCoroutine(NetworkUtility.SetUserUnitParty(baseUnitTeamNumIdx, partyUnits));
				Input.enable = true;	
			}
		}
		else 
		{
			// Tutorial path: no evolution request is sent. The bell cost granted in InitializeMenu
			// is taken back, and items are reloaded from the server.
			GetServer_UserDataMng.GetUserData().bell_now -= GetServer_UserUnitMng.GetUnitEvolutionBell(baseUnitMID);
			this.menuParts_TopStatus_.SetUserParameterWithoutStamina(GetServer_UserDataMng.GetUserData());
			
			Input.enable = false;
			this.menuManager_.EnableLoadingIcon(true);
			yield return StartCoroutine(GetServer_UserItemMng.GetServer_UserItem());
			this.menuManager_.EnableLoadingIcon(false);
			Input.enable = true;
		}
		
		
		// The BGM stops here and is restarted in EvoSceneEnd.
		Sound.Instance.stopBgm(true, 0.5f);
		
		yield return StartCoroutine(this.menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		yield return StartCoroutine(this.menuParts_EvoConfirm_.EndMonsterEvoConfirm());
		// The main UI and sub-window are hidden for the scene. EvoSceneEnd re-enables the UI.
		this.menuParts_MainUi_.SetEnableUI(false, false);
		this.menuParts_MainUi_.GetSubWindowObject().SetActive(false);
		this.tutorial_.advanceTutorial();
		Param_m_unit m_unit = MasterData.getUnitData(this.nextUnit_.m_unit_id);
		// The stones passed to the scene come from the result unit's rarity and attribute.
		Param_m_evolution_rarity[] evoRarity = MasterData.getEvolutionRarityData(GetServer_UserUnitMng.GetUnitEvolutionRarity(m_unit), m_unit.attribute);
		this.nextUnit_.create_reason_type = 3;
		// The scene keeps running until its skip button calls OnButton_EvoSceneEnd.
		yield return StartCoroutine(this.menuParts_MonsterEvoScene_.StartEvoScene(baseUnitMID, this.nextUnit_.m_unit_id, GetServer_UserItemMng.GetUserItemEvolution(evoRarity)));
		
		// EvoSceneEnd stops this sound effect when the scene ends.
		Sound.Instance.playSe(eSe.h_jg3, false, 1f);
		
		yield return StartCoroutine(this.menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
		yield break;
	}
	
	/// <summary>
	/// Ons the button_ evo scene end.
	/// </summary>
	private void OnButton_EvoSceneEnd()
	{
		StartCoroutine(EvoSceneEnd());
	}
	
	/// <summary>
	/// Evoes the scene end.
	/// </summary>
	/// <returns>The scene end.</returns>
	private IEnumerator EvoSceneEnd()
	{
		Sound.Instance.stopSe(eSe.h_jg3);
		
		yield return StartCoroutine(this.menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		yield return StartCoroutine(this.menuParts_MonsterEvoScene_.EndEvoScene());
		this.menuParts_MainUi_.SetEnableUI(true, true);
		Sound.Instance.playBgm(eBgm.m_bgm1, true, 0f, 1f);
		
		this.tutorial_.advanceTutorial();
		
		this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
		Hashtable args = new Hashtable();
		// Passed to the detail part when it is shown after an evolution.
		args.Add("HideLockIcon", true);
		this.menuParts_MonsterDitail_.gameObject.SetActive(true);
		// Shows nextUnit_. After a server evolution this is the server's unit; in the tutorial it
		// is the unit handed over by the confirm panel.
		StartCoroutine(this.menuParts_MonsterDitail_.InitializeParts(args, this.nextUnit_, false, true));
		this.menuParts_MonsterDitail_.SetButtonCB_BackButton(this.OnButtonCB_MonsterDitail_Back);
		
		yield return StartCoroutine(this.menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		// The bell counter routine is started only after the fade in.
		StartCoroutine(this.menuParts_TopStatus_.CounterBellRoutine());
		yield break;
	}
	
	/// <summary>
	/// Ons the button_ monster ditail_ back.
	/// </summary>
	private void OnButtonCB_MonsterDitail_Back()
	{
		StartCoroutine(this.MonsterDitail_Back());
	}
	
	/// <summary>
	/// Monsters the ditail_ back.
	/// </summary>
	/// <returns>The ditail_ back.</returns>
	private IEnumerator MonsterDitail_Back()
	{
		yield return StartCoroutine(this.menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		// The detail part is finalised and hidden before base selection restarts. Its back button
		// leads only here.
		this.menuParts_MonsterDitail_.FinalizeParts();
        this.menuParts_MonsterDitail_.gameObject.SetActive(false);
		
		this.menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		this.menuParts_MainUi_.GetSubWindowLabel().text = "進化元選択";
		this.menuParts_MainUi_.SetButtonCB_SubWindowButton(this.OnButton_MonsterSelect_Back);
		this.menuParts_MenuBG_.gameObject.SetActive(false);
		this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40025));
		
		yield return StartCoroutine(this.menuParts_MonsterSelect_.StartMonsterSelect(
			1,
			0,
			true,
			GetServer_UserUnitMng.GetUserEvoUnit(),
			null,
			MenuParts_MonsterSortPanel.eSortType.Attack,
			MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll,
			MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));
		yield return StartCoroutine(this.menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
		yield break;
	}
	
	/// <summary>
	/// Ons the button_ monster select sort button.
	/// </summary>
	private void OnButton_MonsterSelectSortButton()
	{
		StartCoroutine(this.MonsterSelectSortButton());
	}
	
	/// <summary>
	/// Monsters the select sort button.
	/// </summary>
	/// <returns>The select sort button.</returns>
	private IEnumerator MonsterSelectSortButton()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		
		// The selection panel stays in place underneath; MonsterSortApplyButton restarts it.
		this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
		yield return StartCoroutine(this.menuParts_MonsterSort_.AppearMonsterSortPanel());
		
		yield break;
	}
	
	/// <summary>
	/// Ons the button_ monster sort apply button.
	/// </summary>
	private void OnButton_MonsterSortApplyButton()
	{
		StartCoroutine(this.MonsterSortApplyButton());
	}
	
	/// <summary>
	/// Monsters the sort apply button.
	/// </summary>
	/// <returns>The sort apply button.</returns>
	private IEnumerator MonsterSortApplyButton()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		
		// Applying the sort closes the panel, then ends and restarts the selection list.
		yield return StartCoroutine(this.menuParts_MonsterSort_.DisapperMonsterSortPanel());
		
		yield return StartCoroutine(this.menuParts_MonsterSelect_.EndMonsterSelect());
		
		this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40025));
		
		yield return StartCoroutine(this.menuParts_MonsterSelect_.StartMonsterSelect(
			1,
			0,
			true,
			GetServer_UserUnitMng.GetUserEvoUnit(),
			null,
			MenuParts_MonsterSortPanel.eSortType.Attack,
			MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll,
			MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));
		yield break;
	}
	
	/// <summary>
	/// Finalizes the menu.
	/// </summary>
	/// <param name="isFading">If set to <c>true</c> is fading.</param>
	public override void FinalizeMenu(bool isFading)
	{
		// コンポーネントのファイナライズ
		this.menuParts_MonsterSelect_.FinalizeParts();
		// Only the selection and policy parts are finalised here.
		this.menuParts_MonsterEvoPolicy_.FinalizeParts();
	}
	
	private void OnHoldCB_UnitDetail_SelectUnit(Param.UserUnit unit)
	{
		StartCoroutine(this.UnitDetail_SelectUnit_Routine(unit));
	}
	
	private IEnumerator UnitDetail_SelectUnit_Routine(Param.UserUnit unit)
	{
		// Holding an icon during a tutorial does nothing.
		if(Tutorial.Instance.isActive())
		{
			yield break;
		}
		
		yield return StartCoroutine(this.menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		// The list is hidden while the detail routine runs and is shown again once it returns.
		this.menuParts_MonsterSelect_.gameObject.SetActive(false);
		
		yield return StartCoroutine(this.menuParts_MonsterDitail_.MonsterDetailRoutine(unit, false));
		
		this.menuParts_MonsterSelect_.gameObject.SetActive(true);
		
		// The lock icon is refreshed from unit.is_lock after the detail closes: 1 shows the lock,
		// and any other value clears it. The New mark is also cleared. A null icon skips both
		// updates.
		MenuParts_IconUnit icon = this.menuParts_MonsterSelect_.GetIconFromUserUnit(unit);
		if(unit.is_lock == 1)
		{
			if(icon != null)
			{
				icon.SetIcon_Lock(true);
			}
		}
		else
		{
			if(icon != null)
			{
				icon.SetIcon_Lock(false);
			}
		}
		
		if(icon != null)
		{
			icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New, false);
		}
		
		yield return StartCoroutine(this.menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
		yield break;
	}
	
	private void OnHoldCB_UnitDetail_EvoConfirm(Param.UserUnit unit)
	{
		StartCoroutine(this.UnitDetail_EvoConfirm_Routine(unit));
	}
	
	private IEnumerator UnitDetail_EvoConfirm_Routine(Param.UserUnit unit)
	{
		if(Tutorial.Instance.isActive())
		{
			yield break;
		}
		
		yield return StartCoroutine(this.menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		// Same pattern as the selection hold, but with the confirm panel hidden and the second
		// detail argument set to true.
		this.menuParts_EvoConfirm_.gameObject.SetActive(false);
		
		yield return StartCoroutine(this.menuParts_MonsterDitail_.MonsterDetailRoutine(unit, true));
		
		this.menuParts_EvoConfirm_.gameObject.SetActive(true);
		
		yield return StartCoroutine(this.menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
		yield break;
	}
	
	private void OnHoldCB_UnitDetail_EvoPolicy(Param.UserUnit unit)
	{
		StartCoroutine(this.UnitDetail_EvoPolicy_Routine(unit));
	}
	
	private IEnumerator UnitDetail_EvoPolicy_Routine(Param.UserUnit unit)
	{
		if(Tutorial.Instance.isActive())
		{
			yield break;
		}
		
		// Opens the detail only if the current press has not moved past the hold threshold (see
		// Update).
		if(!detail_viewable)
		{
			yield break;
		}
		
		yield return StartCoroutine(this.menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		
		this.menuParts_MonsterEvoPolicy_.gameObject.SetActive(false);
		
		yield return StartCoroutine(this.menuParts_MonsterDitail_.MonsterDetailRoutine(unit, true));
		
		this.menuParts_MonsterEvoPolicy_.gameObject.SetActive(true);
		
		yield return StartCoroutine(this.menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
		
		yield break;
	}
	
	/// <summary>
	/// A new press of mouse button 0 records its normalised start point and re-enables detail
	/// viewing. Each later frame of the same press compares the current point against the start and
	/// disables viewing once the distance exceeds the threshold. Releasing the button clears only
	/// is_touching, so detail_viewable keeps its last value until the next press.
	/// </summary>
	void Update ()
	{
		//指の長押しを判定する
		if(Input.GetMouseButton(0)==true)
		{
			if(is_touching==false)
			{
				//触れた座標を保存する
				first_touch_pos = (Vector2)Input.mousePosition;
				// Dividing by screen size keeps the threshold independent of resolution. A press
				// at (540, 960) on a 1080x1920 screen is stored as (0.5, 0.5).
				first_touch_pos.x /= Screen.width;
				first_touch_pos.y /= Screen.height;

				detail_viewable = true;
				is_touching = true;
			}
			else
			{
				is_touching = true;
				//現在の座標を取得する
				Vector2 current_touch_pos = (Vector2)Input.mousePosition;
				current_touch_pos.x /= Screen.width;
				current_touch_pos.y /= Screen.height;
				if((current_touch_pos-first_touch_pos).magnitude > HOLD_DISABLE_MAGUNITUDE_)
				{
					//指が動いたら詳細を見ない
					detail_viewable = false;
				}
			}
		}
		else
		{
			is_touching = false;
		}
	}
}
