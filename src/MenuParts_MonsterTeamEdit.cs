/*
 * Builds and drives a horizontally scrolling strip of team cards: one card per user party, each
 * with five unit slots showing icon, level, attack and weight, plus leader skill and total attack.
 * Initialize (called via InitializeParts) loads the three prefabs, creates one card and one page
 * dot per party, and wires the scroll view; StartMonsterTeamEdit grows the strip to the user's
 * party limit, refreshes every card and shows it. While shown, CoroutineUpdate runs each frame to
 * derive the current page from the scroll position, update cursors, page label and dots, and flip
 * attack labels between normal and slayer values. Cursor buttons and SetMovingTeamTip animate the
 * strip one cell at a time or to a given party, and taps or holds on icons are routed to callbacks
 * registered by the owning menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuParts_MonsterTeamEdit : MenuPartsBase
{
	private const int PARTS_USE_CHILD_TEAM_TIP = 0;

	private const int PARTS_USE_CHILD_HANG_ITEM = 1;

	private const int PARTS_USE_CHILD_ICON_ORANGE = 2;

	private const float CURSOR_SCROLL_SPEED = 0.2f;

	private static readonly Color NORMAL_ATTACK_STRCOLOR = new Color(0.25490198f, 0.20392157f, 0.11764706f);

	private static readonly Color SLAYER_ATTACK_STRCOLOR = new Color(0.9843137f, 0.41960785f, 0.34901962f);

	/// <summary>
	/// Prefab paths indexed by the PARTS_USE_CHILD_* constants: 0 is the team card, 1 the unit
	/// icon, 2 the page dot; _resource_obj_array keeps the same order.
	/// </summary>
	private string[] usePartsChildName_ = new string[3]
	{
		"Prefabs/GUI/Menu/Team_Edit_tip_01",
		"Prefabs/GUI/Menu/hang_item_01",
		"Prefabs/GUI/Menu/Page_Icon_orange"
	};

	/// <summary>
	/// Must be assigned (InitializeParts does this) before Initialize runs, because one card is
	/// built per entry.
	/// </summary>
	private Param.UserUnitParty[] userUnitParty_;

	private GameObject[] _resource_obj_array;

	private Transform transform_;

	private List<UserTeamData> userTeamData_;

	private GameObject objListDraggable_;

	private UIGrid gridListDraggble_;

	private UIScrollView scrollViewList_;

	private UIPanel panelScrollView_;

	private UICenterOnChild centerOnChildListDraggble_;

	private UIGrid gridPageIcon_;

	/// <summary>
	/// One page dot per card, kept in the same order as userTeamData_, so index i highlights card
	/// i.
	/// </summary>
	private List<UISprite> spriteIconOrange_;

	/// <summary>
	/// Zero-based index of the card currently centered; currentPartyNum and the sort callback
	/// expose it as a 1-based number.
	/// </summary>
	private int numCurrentParty_;

	private UILabel labelPageNumber_;

	private UISprite spriteLeftCursor_;

	private UISprite spriteRightCursor_;

	private ButtonCB_UnitChoice buttonCB_UnitChoice;

	private BUttonCB_Cursor buttonCB_CursorRight;

	private BUttonCB_Cursor buttonCB_CursorLeft;

	private ButtonCB buttonCB_AllAtOneSelect;

	/// <summary>
	/// False from the moment a drag or button scroll starts until onScrollFinish runs; it gates
	/// page recomputation and blocks overlapping SetMovingTeamTip animations.
	/// </summary>
	private bool isScrollEnd_ = true;

	/// <summary>
	/// Upper bound for page clamping and cursor visibility; replaced by the user's unit_party_max
	/// in Initialize and StartMonsterTeamEdit.
	/// </summary>
	private int numMaxParty_ = 5;

	private System.Action<Param.UserUnit> onHoldCB_;

	/// <summary>
	/// Untouched page label template captured in Initialize, so each frame substitutes into the
	/// template rather than into already filled text.
	/// </summary>
	private string messageSource_PageNum_ = string.Empty;

	public int currentPartyNum
	{
		get
		{
			return numCurrentParty_ + 1;
		}
	}

	/// <summary>
	/// Runs once thanks to isInit_; later calls return immediately, so cards added afterwards come
	/// only from StartMonsterTeamEdit.
	/// </summary>
	public override void Initialize()
	{
		if (isInit_)
		{
			return;
		}
		transform_ = base.transform;
		_resource_obj_array = new GameObject[usePartsChildName_.Length];
		for (int i = 0; i < usePartsChildName_.Length; i++)
		{
			_resource_obj_array[i] = Resources.Load(usePartsChildName_[i]) as GameObject;
		}
		objListDraggable_ = transform_.FindChild("ScrollView/Draggable").gameObject;
		gridListDraggble_ = objListDraggable_.GetComponent<UIGrid>();
		centerOnChildListDraggble_ = objListDraggable_.GetComponent<UICenterOnChild>();
		scrollViewList_ = transform_.FindChild("ScrollView").GetComponent<UIScrollView>();
		panelScrollView_ = scrollViewList_.GetComponent<UIPanel>();
		// The center-on-child finish callback is the path that clears the scrolling state after a
		// drag or recenter.
		centerOnChildListDraggble_.onFinished = onScrollFinish;
		userTeamData_ = new List<UserTeamData>();
		for (int j = 0; j < userUnitParty_.Length; j++)
		{
			// Each card gets the party's units looked up by party_num from the server unit
			// manager.
			userTeamData_.Add(CreateUserTeamData(Object.Instantiate(_resource_obj_array[0]) as GameObject, userUnitParty_[j], GetServer_UserUnitMng.GetPartyNumUnits(userUnitParty_[j].party_num)));
		}
		gridPageIcon_ = transform_.FindChild("UI/Front/Team_page/Team_Page_Root").GetComponent<UIGrid>();
		spriteIconOrange_ = new List<UISprite>();
		// Page dots are created to match the number of cards just built.
		for (int k = 0; k < userTeamData_.Count; k++)
		{
			GameObject gameObject = Object.Instantiate(_resource_obj_array[2]) as GameObject;
			Utility.setParent(gameObject, gridPageIcon_.transform);
			spriteIconOrange_.Add(gameObject.GetComponent<UISprite>());
		}
		numMaxParty_ = GetServer_UserDataMng.GetUserData().unit_party_max;
		spriteLeftCursor_ = transform_.FindChild("UI/Front/Team_left_Button/Background").GetComponent<UISprite>();
		spriteRightCursor_ = transform_.FindChild("UI/Front/Team_right_Button/Background").GetComponent<UISprite>();
		Utility.setupButton(transform_.FindChild("UI/Front/Team_right_Button").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButton(transform_.FindChild("UI/Front/Team_left_Button").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButton(transform_.FindChild("UI/Top/Button_Sort").gameObject, true, eButtonTrigger.Click, this);
		labelPageNumber_ = transform_.FindChild("UI/Front/Team_page/Page_Label").GetComponent<UILabel>();
		// Read after the label is found and before any frame overwrites its text.
		messageSource_PageNum_ = labelPageNumber_.text;
		isInit_ = true;
	}

	/// <summary>
	/// Restarting by name keeps a single CoroutineUpdate instance per enable when the object is
	/// reactivated.
	/// </summary>
	private void OnEnable()
	{
		StopCoroutine("CoroutineUpdate");
		StartCoroutine("CoroutineUpdate");
	}

	/// <summary>
	/// Parents the new card under the draggable grid before filling it, so the grid can lay it out
	/// on the next Reposition.
	/// </summary>
	private UserTeamData CreateUserTeamData(GameObject objTipRoot, Param.UserUnitParty party, Param.UserUnit[] partyUnits)
	{
		UserTeamData userTeamData = new UserTeamData();
		userTeamData.objTipRoot_ = objTipRoot;
		Utility.setParent(userTeamData.objTipRoot_, objListDraggable_.transform);
		ChangeUserTeamData(userTeamData, objTipRoot, party, partyUnits);
		return userTeamData;
	}

	/// <summary>
	/// Binds a card's prefab children into the UserTeamData: five slot roots (leader first), one
	/// freshly instantiated icon per slot, and the attack, weight, team name, leader skill and
	/// total labels; finally fills them via SetUserTeamData.
	/// </summary>
	private void ChangeUserTeamData(UserTeamData newTeam, GameObject objTipRoot, Param.UserUnitParty party, Param.UserUnit[] partyUnits)
	{
		Transform transform = objTipRoot.transform;
		newTeam.unitParty_ = party;
		newTeam.partyUnits_ = partyUnits;
		string[] array = new string[5]
		{
			"01_Leader",
			"02_Member",
			"03_Member",
			"04_Member",
			"05_Member"
		};
		newTeam.objUnitIconRoots_ = new GameObject[array.Length];
		for (int i = 0; i < array.Length; i++)
		{
			newTeam.objUnitIconRoots_[i] = transform.FindChild(array[i]).gameObject;
		}
		newTeam.unitIcons_ = new MenuParts_IconUnit[array.Length];
		for (int j = 0; j < array.Length; j++)
		{
			// Every slot gets a new icon instance each time this runs, parented under that slot's
			// root.
			GameObject iconRoot = Object.Instantiate(_resource_obj_array[1]) as GameObject;
			newTeam.unitIcons_[j] = iconRoot.AddComponent<MenuParts_IconUnit>();
			newTeam.unitIcons_[j].InitializeParts(null);
			newTeam.unitIcons_[j].SetDrawPlate(true);
			Utility.setParent(iconRoot, newTeam.objUnitIconRoots_[j].transform);
			// The icon's button is wired back to this component; MyOnClick later identifies the
			// tapped slot by comparing against GetButtonObject.
			Utility.setupButtonWithArgument(newTeam.unitIcons_[j].GetButtonObject(), true, eButtonTrigger.Click, this, null);
		}
		newTeam.labelUnitAttack_ = new UILabel[newTeam.unitIcons_.Length];
		// Base and slayer attack arrays run parallel to unitIcons_, one entry per slot.
		newTeam.unit_attacks = new int[newTeam.unitIcons_.Length];
		newTeam.slayer_attacks = new int[newTeam.unitIcons_.Length];
		newTeam.labelUnitWeight_ = new UILabel[newTeam.unitIcons_.Length];
		for (int k = 0; k < newTeam.unitIcons_.Length; k++)
		{
			newTeam.labelUnitAttack_[k] = transform.FindChild(array[k] + "/Info/Label_Attack").GetComponent<UILabel>();
			newTeam.labelUnitWeight_[k] = transform.FindChild(array[k] + "/Info/Label_Weight").GetComponent<UILabel>();
		}
		newTeam.labelTeamName_ = transform.FindChild("Total_Attack/Label_TeamName").GetComponent<UILabel>();
		newTeam.labelTeamName_.text = "チーム" + party.party_num;
		newTeam.labelLeaderSkillDetail_ = transform.FindChild("Leader_skill_info/Leader_skill/Caption_Label").GetComponent<UILabel>();
		newTeam.labelLeaderSkillName_ = transform.FindChild("Leader_skill_info/Leader_skill/Leader_skillname_Label").GetComponent<UILabel>();
		newTeam.labelUnitTotalAttack_ = transform.FindChild("Total_Attack/Label_TotalNum").GetComponent<UILabel>();
		SetUserTeamData(newTeam, party, partyUnits);
	}

	/// <summary>
	/// Refreshes a card's contents; partyUnits must hold at least one entry per slot (five), with
	/// null meaning an empty slot and index 0 being the leader.
	/// </summary>
	private void SetUserTeamData(UserTeamData teamData, Param.UserUnitParty party, Param.UserUnit[] partyUnits)
	{
		teamData.unitParty_ = party;
		teamData.partyUnits_ = partyUnits;
		TextMessage instance = TextMessage.Instance;
		// With no leader, both leader skill labels are hidden instead of cleared.
		if (teamData.partyUnits_[0] != null)
		{
			Param_m_leader_skill leaderSkillData = MasterData.getLeaderSkillData(MasterData.getUnitData(teamData.partyUnits_[0].m_unit_id).leader_skill_no);
			teamData.labelLeaderSkillDetail_.text = leaderSkillData.description;
			teamData.labelLeaderSkillName_.text = leaderSkillData.name;
			teamData.labelLeaderSkillDetail_.enabled = true;
			teamData.labelLeaderSkillName_.enabled = true;
		}
		else
		{
			teamData.labelLeaderSkillDetail_.enabled = false;
			teamData.labelLeaderSkillName_.enabled = false;
		}
		int num = 0;
		for (int i = 0; i < teamData.unitIcons_.Length; i++)
		{
			MenuParts_IconUnit menuParts_IconUnit = teamData.unitIcons_[i];
			menuParts_IconUnit.SetDrawBack(false);
			menuParts_IconUnit.SetDrawLevel(false);
			Param.UserUnit userUnit = teamData.partyUnits_[i];
			if (userUnit != null)
			{
				Param_m_unit unitData = MasterData.getUnitData(userUnit.m_unit_id);
				List<Param_m_unit_slayer> unitSlayerData = MasterData.getUnitSlayerData(unitData.id);
				// Example: base_attack 100, gauge_lvup 20, gauge_bonus 5 gives 125.
				teamData.unit_attacks[i] = unitData.base_attack + userUnit.gauge_lvup + userUnit.gauge_bonus;
				teamData.slayer_attacks[i] = teamData.unit_attacks[i];
				// Only the first slayer row with slayer_type 1 is used; without one the slayer
				// value equals the base value.
				Param_m_unit_slayer param_m_unit_slayer = unitSlayerData.Find((Param_m_unit_slayer a) => a.slayer_type == 1);
				if (param_m_unit_slayer != null)
				{
					// Rate is a percentage and the result truncates: 125 at rate 150 gives 187.
					teamData.slayer_attacks[i] = (int)((float)teamData.unit_attacks[i] * (float)param_m_unit_slayer.slayer_rate / 100f);
				}
				// The card total sums base attacks only; slayer totals are computed later in
				// changeAttackDisp.
				num += teamData.unit_attacks[i];
				menuParts_IconUnit.SetUnitIcon(userUnit.m_unit_id);
				menuParts_IconUnit.SetLabelUnitLevel(userUnit.level.ToString());
				menuParts_IconUnit.SetDrawLevel(true);
				menuParts_IconUnit.SetDrawIcon(true);
				teamData.labelUnitAttack_[i].text = instance.castCtrlCode(instance.getMessage(3103), 1, teamData.unit_attacks[i].ToString());
				teamData.labelUnitWeight_[i].text = instance.castCtrlCode(instance.getMessage(3104), 1, unitData.weight.ToString());
				teamData.labelUnitAttack_[i].enabled = true;
				teamData.labelUnitWeight_[i].enabled = true;
				menuParts_IconUnit.SetUserUnitData(userUnit);
				menuParts_IconUnit.SetButtonCB_OnHold(OnHoldCB_UnitIcon);
			}
			else
			{
				// Empty slots hide icon, level and both labels and drop the hold callback, so
				// holding an empty slot does nothing.
				menuParts_IconUnit.SetDrawIcon(false);
				menuParts_IconUnit.SetDrawLevel(false);
				menuParts_IconUnit.SetButtonCB_OnHold(null);
				teamData.labelUnitAttack_[i].enabled = false;
				teamData.labelUnitWeight_[i].enabled = false;
			}
		}
		teamData.labelUnitTotalAttack_.text = "総攻撃力:" + num;
	}

	/// <summary>
	/// Rewrites the attack labels and totals of every card from the values cached by
	/// SetUserTeamData, without touching master data.
	/// </summary>
	private void changeAttackDisp(bool as_slayer)
	{
		TextMessage instance = TextMessage.Instance;
		// Normal mode resets every slot to the base value, default color and no outline.
		if (!as_slayer)
		{
			foreach (UserTeamData userTeamData in userTeamData_)
			{
				int num = 0;
				for (int i = 0; i < userTeamData.unitIcons_.Length; i++)
				{
					userTeamData.labelUnitAttack_[i].text = instance.castCtrlCode(instance.getMessage(3103), 1, userTeamData.unit_attacks[i].ToString());
					num += userTeamData.unit_attacks[i];
					userTeamData.labelUnitAttack_[i].color = NORMAL_ATTACK_STRCOLOR;
					userTeamData.labelUnitAttack_[i].effectStyle = UILabel.Effect.None;
					userTeamData.labelUnitWeight_[i].color = NORMAL_ATTACK_STRCOLOR;
					userTeamData.labelUnitWeight_[i].effectStyle = UILabel.Effect.None;
				}
				userTeamData.labelUnitTotalAttack_.text = instance.castCtrlCode(instance.getMessage(3205), 1, num.ToString());
			}
			return;
		}
		foreach (UserTeamData userTeamData2 in userTeamData_)
		{
			int num2 = 0;
			int num3 = 0;
			for (int j = 0; j < userTeamData2.unitIcons_.Length; j++)
			{
				// A slot is highlighted only when its slayer value differs from its base value;
				// unaffected slots keep the normal style even in slayer mode.
				if (userTeamData2.unit_attacks[j] != userTeamData2.slayer_attacks[j])
				{
					userTeamData2.labelUnitAttack_[j].text = instance.castCtrlCode(instance.getMessage(3203), 1, userTeamData2.slayer_attacks[j].ToString());
					userTeamData2.labelUnitAttack_[j].color = SLAYER_ATTACK_STRCOLOR;
					userTeamData2.labelUnitAttack_[j].effectStyle = UILabel.Effect.Outline;
					userTeamData2.labelUnitWeight_[j].color = SLAYER_ATTACK_STRCOLOR;
					userTeamData2.labelUnitWeight_[j].effectStyle = UILabel.Effect.Outline;
				}
				else
				{
					userTeamData2.labelUnitAttack_[j].text = instance.castCtrlCode(instance.getMessage(3103), 1, userTeamData2.unit_attacks[j].ToString());
					userTeamData2.labelUnitAttack_[j].color = NORMAL_ATTACK_STRCOLOR;
					userTeamData2.labelUnitAttack_[j].effectStyle = UILabel.Effect.None;
					userTeamData2.labelUnitWeight_[j].color = NORMAL_ATTACK_STRCOLOR;
					userTeamData2.labelUnitWeight_[j].effectStyle = UILabel.Effect.None;
				}
				num2 += userTeamData2.unit_attacks[j];
				num3 += userTeamData2.slayer_attacks[j];
			}
			// The slayer total message is used only when the slayer sum differs from the base sum;
			// otherwise the normal total message shows the base sum.
			if (num2 != num3)
			{
				userTeamData2.labelUnitTotalAttack_.text = instance.castCtrlCode(instance.getMessage(3204), 1, num3.ToString());
			}
			else
			{
				userTeamData2.labelUnitTotalAttack_.text = instance.castCtrlCode(instance.getMessage(3205), 1, num2.ToString());
			}
		}
	}

	/// <summary>
	/// Entry point for the owning menu: stores the parties, builds everything, hides the strip,
	/// then keeps the caller waiting until Input.enable is true.
	/// </summary>
	public IEnumerator InitializeParts(Hashtable args, Param.UserUnit[] units, Param.UserUnitParty[] party)
	{
		userUnitParty_ = party;
		Initialize();
		base.gameObject.SetActive(value: false);
		while (!Input.enable)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Per-frame loop; it idles until initialization is done and otherwise recomputes page state
	/// every frame.
	/// </summary>
	private IEnumerator CoroutineUpdate()
	{
		while (true)
		{
			if (!isInit_)
			{
				yield return 0;
				continue;
			}
			// A positive result triggers a display switch: even values show slayer attack, odd
			// values normal attack, so successive changes alternate the two.
			int num = SyncTimeManager.instance.isChanged(SyncTimeManager.eTime.Icon_data_update);
			if (num > 0)
			{
				if (num % 2 == 0)
				{
					changeAttackDisp(as_slayer: true);
				}
				else
				{
					changeAttackDisp(as_slayer: false);
				}
			}
			// Marks a drag as an unfinished scroll so the page keeps updating after the finger
			// lifts, until the centering finishes.
			if (scrollViewList_.isDragging && isScrollEnd_)
			{
				isScrollEnd_ = false;
			}
			if (scrollViewList_.isDragging || !isScrollEnd_)
			{
				// Position to page: with cellWidth 600 and x at -700, (300 + 700) / 600 = 1.67,
				// truncated to page 1; the half-cell offset switches pages at the midpoint between
				// cards.
				numCurrentParty_ = (int)((gridListDraggble_.cellWidth * 0.5f - scrollViewList_.transform.localPosition.x) / (int)gridListDraggble_.cellWidth);
				// Takes the absolute value, then clamps into 0..numMaxParty_-1, so overscrolling
				// past either end stays on the first or last page.
				numCurrentParty_ *= ((numCurrentParty_ < 0) ? (-1) : 1);
				numCurrentParty_ = Mathf.Min(numMaxParty_ - 1, numCurrentParty_);
				numCurrentParty_ = Mathf.Max(0, numCurrentParty_);
			}
			// Left cursor hides on the first page and the right one on the last, matching the
			// guards in the cursor click handlers.
			if (numCurrentParty_ == 0)
			{
				spriteLeftCursor_.enabled = false;
			}
			else
			{
				spriteLeftCursor_.enabled = true;
			}
			if (numMaxParty_ == numCurrentParty_ + 1)
			{
				spriteRightCursor_.enabled = false;
			}
			else
			{
				spriteRightCursor_.enabled = true;
			}
			// Control code 1 takes the 1-based current page and code 2 the page count, filled in
			// two passes.
			labelPageNumber_.text = TextMessage.Instance.castCtrlCode(messageSource_PageNum_, 1, (numCurrentParty_ + 1).ToString());
			labelPageNumber_.text = TextMessage.Instance.castCtrlCode(labelPageNumber_.text, 2, numMaxParty_.ToString());
			for (int i = 0; i < userTeamData_.Count; i++)
			{
				if (i == numCurrentParty_)
				{
					spriteIconOrange_[i].spriteName = "deck_select_page_01";
				}
				else
				{
					spriteIconOrange_[i].spriteName = "deck_select_page_02";
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Grows the strip to the user's current party limit, then refreshes every card from server
	/// data; userUnitParty_ must have at least unit_party_max entries. Cards are never removed when
	/// the limit drops.
	/// </summary>
	public IEnumerator StartMonsterTeamEdit()
	{
		numMaxParty_ = GetServer_UserDataMng.GetUserData().unit_party_max;
		for (int i = 0; i < GetServer_UserDataMng.GetUserData().unit_party_max; i++)
		{
			// Only indices past the existing cards create a new card and matching page dot.
			if (i > userTeamData_.Count - 1)
			{
				userTeamData_.Add(CreateUserTeamData(Object.Instantiate(_resource_obj_array[0]) as GameObject, userUnitParty_[i], GetServer_UserUnitMng.GetPartyNumUnits(userUnitParty_[i].party_num)));
				GameObject gameObject = Object.Instantiate(_resource_obj_array[2]) as GameObject;
				Utility.setParent(gameObject, gridPageIcon_.transform);
				spriteIconOrange_.Add(gameObject.GetComponent<UISprite>());
			}
		}
		for (int j = 0; j < userTeamData_.Count; j++)
		{
			SetUserTeamData(userTeamData_[j], userUnitParty_[j], GetServer_UserUnitMng.GetPartyNumUnits(userUnitParty_[j].party_num));
		}
		// Resets the scroll state before showing, then repositions both grids so newly added cards
		// and dots are laid out.
		isScrollEnd_ = true;
		base.gameObject.SetActive(value: true);
		gridListDraggble_.Reposition();
		gridPageIcon_.Reposition();
		StartCoroutine("CoroutineUpdate");
		yield break;
	}

	/// <summary>
	/// Hides the strip; deactivating also stops any running coroutines on this object.
	/// </summary>
	public IEnumerator EndMonsterTeamEdit()
	{
		StopCoroutine("CoroutineUpdate");
		base.gameObject.SetActive(value: false);
		yield break;
	}

	/// <summary>
	/// Animates the strip one cell left or right; ignored while another scroll or drag is still
	/// settling.
	/// </summary>
	private IEnumerator SetMovingTeamTip(float scrollSpeed, bool isMoveLeft)
	{
		if (!isScrollEnd_)
		{
			yield break;
		}
		Sound.Instance.playSe(eSe.c_se1);
		float num = 1f;
		if (isMoveLeft)
		{
			num *= -1f;
		}
		Vector3 movingPos = scrollViewList_.transform.localPosition;
		// Moving right shifts content left by one cellWidth (x decreases); moving left shifts it
		// right.
		Vector3 targetPos = new Vector3(movingPos.x + -1f * gridListDraggble_.cellWidth * num, movingPos.y, movingPos.z);
		// Input stays disabled for the whole animation and is re-enabled only after the final
		// snap.
		Input.enable = false;
		isScrollEnd_ = false;
		while (true)
		{
			Vector3 vector = targetPos - movingPos;
			// Each frame covers a fixed fraction of the remaining distance: at 0.2 a 600-unit move
			// covers 120, then 96, then 76.8, easing out.
			vector *= scrollSpeed;
			movingPos += vector;
			scrollViewList_.transform.localPosition = movingPos;
			// Shifting the clip offset opposite to the panel position keeps the visible window
			// fixed while content slides.
			panelScrollView_.clipOffset = new Vector2(movingPos.x * -1f, 0f);
			// Stops once within 0.1 units of the target; the position is then snapped exactly.
			if (targetPos.x + 0.1f > movingPos.x && movingPos.x > targetPos.x - 0.1f)
			{
				break;
			}
			yield return null;
		}
		scrollViewList_.transform.localPosition = targetPos;
		panelScrollView_.clipOffset = new Vector2(targetPos.x * -1f, 0f);
		// Recentering hands control to the center-on-child component; isScrollEnd_ stays false
		// until its finish callback runs onScrollFinish.
		centerOnChildListDraggble_.Recenter();
		Input.enable = true;
	}

	/// <summary>
	/// Scrolls to the card of a given party_num using an absolute target, with the same easing and
	/// input lock as the relative version.
	/// </summary>
	public IEnumerator SetMovingTeamTip(int partyNum, float scrollSpeed)
	{
		if (!isScrollEnd_)
		{
			yield break;
		}
		Param.UserUnitParty[] userUnitParty = GetServer_UserUnitMng.GetUserUnitParty();
		int num = 0;
		// Looks up the index in the server's party list; an unknown party_num falls back to index
		// 0, the first card.
		for (int i = 0; i < userUnitParty.Length; i++)
		{
			if (userUnitParty[i].party_num == partyNum)
			{
				num = i;
				break;
			}
		}
		Vector3 movingPos = scrollViewList_.transform.localPosition;
		// Absolute target: index 2 with cellWidth 600 gives x = -1200.
		Vector3 targetPos = new Vector3(-1f * gridListDraggble_.cellWidth * (float)num, movingPos.y, movingPos.z);
		Input.enable = false;
		isScrollEnd_ = false;
		while (true)
		{
			Vector3 vector = targetPos - movingPos;
			vector *= scrollSpeed;
			movingPos += vector;
			scrollViewList_.transform.localPosition = movingPos;
			panelScrollView_.clipOffset = new Vector2(movingPos.x * -1f, 0f);
			if (targetPos.x + 0.1f > movingPos.x && movingPos.x > targetPos.x - 0.1f)
			{
				break;
			}
			yield return null;
		}
		scrollViewList_.transform.localPosition = targetPos;
		panelScrollView_.clipOffset = new Vector2(targetPos.x * -1f, 0f);
		centerOnChildListDraggble_.Recenter();
		Input.enable = true;
	}

	private void onScrollFinish()
	{
		isScrollEnd_ = true;
	}

	/// <summary>
	/// Finds which card and slot own the tapped icon's button, then reports the slot's unit (null
	/// for an empty slot), its party and the slot index (0 is leader).
	/// </summary>
	private void MyOnClick(GameObject arg)
	{
		Param.UserUnit unit = null;
		Param.UserUnitParty party = null;
		int index = 0;
		for (int i = 0; i < userTeamData_.Count; i++)
		{
			bool flag = false;
			for (int j = 0; j < userTeamData_[i].unitIcons_.Length; j++)
			{
				if (userTeamData_[i].unitIcons_[j].GetButtonObject() == arg)
				{
					unit = userTeamData_[i].partyUnits_[j];
					party = userTeamData_[i].unitParty_;
					index = j;
					flag = true;
					break;
				}
			}
			if (flag)
			{
				break;
			}
		}
		if (buttonCB_UnitChoice != null)
		{
			Debug.Log("交換対象party番号=" + party.party_num);
			buttonCB_UnitChoice(unit, party, index);
		}
	}

	public void SetButtonCB_UnitChoice(ButtonCB_UnitChoice method)
	{
		buttonCB_UnitChoice = method;
	}

	/// <summary>
	/// The right cursor scrolls only when not on the last page, but the registered callback fires
	/// on every click.
	/// </summary>
	private void OnClick_Team_right_Button()
	{
		if (numCurrentParty_ < numMaxParty_ - 1)
		{
			StartCoroutine(SetMovingTeamTip(0.2f, isMoveLeft: false));
		}
		if (buttonCB_CursorRight != null)
		{
			buttonCB_CursorRight();
		}
	}

	public void SetButtonCB_RightButton(BUttonCB_Cursor method)
	{
		buttonCB_CursorRight = method;
	}

	/// <summary>
	/// Scrolls only when not on the first page; the callback still fires regardless.
	/// </summary>
	private void OnClick_Team_left_Button()
	{
		if (numCurrentParty_ > 0)
		{
			StartCoroutine(SetMovingTeamTip(0.2f, isMoveLeft: true));
		}
		if (buttonCB_CursorLeft != null)
		{
			buttonCB_CursorLeft();
		}
	}

	public void SetButtonCB_LeftButton(BUttonCB_Cursor method)
	{
		buttonCB_CursorLeft = method;
	}

	/// <summary>
	/// Passes the 1-based number of the centered card to the registered callback.
	/// </summary>
	private void OnClick_Button_Sort()
	{
		if (buttonCB_AllAtOneSelect != null)
		{
			buttonCB_AllAtOneSelect(numCurrentParty_ + 1);
		}
	}

	public void SetButtonCB_AllAtOneSelectButton(ButtonCB method)
	{
		buttonCB_AllAtOneSelect = method;
	}

	/// <summary>
	/// Holds are ignored during a drag so scrolling over an icon does not open unit details.
	/// </summary>
	private void OnHoldCB_UnitIcon(GameObject arg)
	{
		if (scrollViewList_.isDragging)
		{
			return;
		}
		for (int i = 0; i < userTeamData_.Count; i++)
		{
			for (int j = 0; j < userTeamData_[i].unitIcons_.Length; j++)
			{
				if (userTeamData_[i].unitIcons_[j].GetButtonObject() == arg && onHoldCB_ != null)
				{
					onHoldCB_(userTeamData_[i].unitIcons_[j].GetUserUnitdata());
					// This exits only the inner slot loop; the outer loop continues over the
					// remaining cards.
					break;
				}
			}
		}
	}

	/// <summary>
	/// A null argument is ignored, so an already registered hold callback cannot be cleared through
	/// this method.
	/// </summary>
	public void SetCB_UnitHold(System.Action<Param.UserUnit> cb)
	{
		if (cb != null)
		{
			onHoldCB_ = cb;
		}
	}

	public override void FinalizeParts()
	{
		base.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Per-card state; the arrays run parallel by slot index, with index 0 being the leader.
	/// </summary>
	private class UserTeamData
	{
		public GameObject objTipRoot_;

		public GameObject[] objUnitIconRoots_;

		public MenuParts_IconUnit[] unitIcons_;

		public Param.UserUnitParty unitParty_;

		public Param.UserUnit[] partyUnits_;

		public UILabel[] labelUnitAttack_;

		public UILabel[] labelUnitWeight_;

		public UILabel labelLeaderSkillName_;

		public UILabel labelLeaderSkillDetail_;

		public UILabel labelUnitTotalAttack_;

		public UILabel labelTeamName_;

		public int[] slayer_attacks;

		public int[] unit_attacks;
	}

	public delegate void BUttonCB_Cursor();

	public delegate void ButtonCB(int party_num);

	public delegate void ButtonCB_UnitChoice(Param.UserUnit unit, Param.UserUnitParty party, int index);
}
