/*
 * Drives a menu panel that pairs the inherited crane picker with a horizontally scrolling list of
 * unit parties, one page per party up to the user's party limit. SettingDeckSelect builds or
 * refreshes a tip object per page, each holding six icons (five party slots and a friend slot),
 * plus a row of page dots, then starts a per-frame coroutine. That coroutine finds the page under
 * the scroll panel's clip offset, updates the page label, dots and arrows, and enables the
 * challenge button only when that page holds a full party and a crane is chosen. Holding a unit
 * icon for over half a second fires the unit callback, and the challenge button passes the crane
 * id and party number to the other callback. The arrow buttons and the party-number overload ease
 * the scroll view toward a page while Input is disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuParts_CraneAndDeckSelect : MenuParts_CranePresetBase
{
	/// <summary>
	/// Called by OnClick_Challenge_Button with currentUserCraneId_ and currentUserUnitPartyNum_;
	/// the party number is -1 when the centered page has no complete party.
	/// </summary>
	public delegate void ButtonCB(int select_user_crane_id, int select_unit_party_num);

	/// <summary>
	/// Called from CoroutineUpdateUnit once a press on a unit icon has been held past the
	/// threshold.
	/// </summary>
	public delegate void ButtonCB_Unit(Param.UserUnit unit);

	/// <summary>
	/// View state for one page: its instantiated tip root, the party and units shown, and six icons
	/// where index 0 is the leader slot, 1 to 4 the other members and 5 the friend slot.
	/// </summary>
	protected class UserDeckUnitPartyData
	{
		public GameObject objUnitTipRoot_;

		public Param.UserUnitParty userUnitParty_;

		public Param.UserUnit[] userUnit_;

		public MenuParts_IconUnit[] unitIcons_;

		public UILabel friendLabel_;

		public UILabel friendSkillLabel_;

		public UILabel friendSkilNameLabel_;

		public UILabel leaderSkillLabel_;

		public UILabel leaderSkillNameLabel_;
	}

	private const int CURSOR_SPRITE_UNIT_L = 0;

	private const int CURSOR_SPRITE_UNIT_R = 1;

	/// <summary>
	/// Loaded in Initialize: index 0 is the page tip prefab, index 1 the icon prefab that is cloned
	/// six times per page.
	/// </summary>
	private string[] usePartsChildName2_ = new string[]
	{
		"Prefabs/GUI/Quest/Deck_Teamselect_tip",
		"Prefabs/GUI/Menu/hang_item_01"
	};

	private GameObject objUnitSelectGrid_;

	private UIGrid unitSelectGrid_;

	private UICenterOnChild unitCenterOnChild_;

	private UIScrollView unitSelectScrollView_;

	private UIPanel unitSelectScrollPanal_;

	private UISprite[] spriteTeamSelectButton_;

	/// <summary>
	/// Overwritten in Initialize and SettingDeckSelect with the server's unit_party_max; sets how
	/// many pages and dots exist and the label's denominator.
	/// </summary>
	private int selectUnitMaxNum_ = 5;

	/// <summary>
	/// 1-based number of the page currently under the clip offset, written by CheckCurrentUnit.
	/// </summary>
	private int selectUnitCurrentNum_ = 1;

	/// <summary>
	/// party_num of the centered page, or -1 when that page has no party or any empty slot.
	/// </summary>
	private int currentUserUnitPartyNum_ = 1;

	protected List<MenuParts_CraneAndDeckSelect.UserDeckUnitPartyData> unitDeckData_;

	protected UILabel labelUnitPageNum_;

	private List<UISprite> spritesUnitPageIcon_;

	protected UIGrid pageUnitIconGrid_;

	private MenuParts_CraneAndDeckSelect.ButtonCB buttonCB_ChoiceChallenge;

	private MenuParts_CraneAndDeckSelect.ButtonCB_Unit buttonCB_ChoiceUnit;

	protected UIButton[] buttonChallenge_;

	private BoxCollider buttonChallengeCollider_;

	private GameObject objButtonEffect_;

	private GameObject objUnitRootResource_;

	private GameObject objUnitIconResource_;

	/// <summary>
	/// Long-press timer: -1 means idle, MyOnPress sets a small positive value, CoroutineUpdateUnit
	/// adds frame time, and MyOnRelease resets it.
	/// </summary>
	private float onPressEnableTimeCurrentUnit_ = -1f;

	/// <summary>
	/// Unit captured at press time; it is null when the pressed icon carries no unit data.
	/// </summary>
	private Param.UserUnit onPressUserUnit_;

	private GameObject winsWindow_;

	/// <summary>
	/// Instantiates the tip root and six icons and caches the label references, then hands
	/// parenting and content to ChangeDeckUnitData so creating and refreshing a page run through
	/// the same code.
	/// </summary>
	protected MenuParts_CraneAndDeckSelect.UserDeckUnitPartyData CreateDeckUnitData(Param.UserUnitParty param_user_unit_party, Param.UserUnit[] units, bool isRegisterButtonClick = false)
	{
		MenuParts_CraneAndDeckSelect.UserDeckUnitPartyData deckUnit = new MenuParts_CraneAndDeckSelect.UserDeckUnitPartyData
		{
			objUnitTipRoot_ = (UnityEngine.Object.Instantiate(objUnitRootResource_) as GameObject),
			unitIcons_ = new MenuParts_IconUnit[6]
		};
		for (int i = 0; i < deckUnit.unitIcons_.Length; i++)
		{
			GameObject iconObj = UnityEngine.Object.Instantiate(objUnitIconResource_) as GameObject;
			deckUnit.unitIcons_[i] = iconObj.AddComponent<MenuParts_IconUnit>();
			deckUnit.unitIcons_[i].InitializeParts(null);
		}
		// The label paths are relative to the tip prefab; a missing child makes Find return null
		// and GetComponent throw.
		Transform root = deckUnit.objUnitTipRoot_.transform;
		deckUnit.leaderSkillLabel_ = root.Find("Leader_skill/Caption_Label").GetComponent<UILabel>();
		deckUnit.leaderSkillNameLabel_ = root.Find("Leader_skill/Leader_skillname_Label").GetComponent<UILabel>();
		deckUnit.friendLabel_ = root.Find("Friend_skill/Friend_Label").GetComponent<UILabel>();
		deckUnit.friendSkillLabel_ = root.Find("Friend_skill/Friend_Label").GetComponent<UILabel>();
		deckUnit.friendSkilNameLabel_ = root.Find("Friend_skill/Friend_skillname_Label").GetComponent<UILabel>();
		ChangeDeckUnitData(deckUnit, param_user_unit_party, units, isRegisterButtonClick);
		return deckUnit;
	}

	/// <summary>
	/// Fills one party slot; the slot index doubles as the index into units. An id of -1 hides the
	/// icon, while a null units array or entry leaves the icon untouched. Slot 0 also writes the
	/// leader skill text taken from that unit's master data.
	/// </summary>
	private void SetUnitSlot(MenuParts_CraneAndDeckSelect.UserDeckUnitPartyData deckUnit, int slot, int userUnitId, Param.UserUnit[] units, bool isRegisterButtonClick)
	{
		MenuParts_IconUnit icon = deckUnit.unitIcons_[slot];
		if (userUnitId == -1)
		{
			icon.SetDrawIcon(false);
			icon.SetDrawLevel(false);
			icon.DrawRaritySet(false);
			return;
		}
		if (units == null || units[slot] == null)
		{
			return;
		}
		icon.SetUnitIcon(units[slot].m_unit_id, true);
		icon.SetLabelUnitLevel(units[slot].level.ToString());
		icon.SetUserUnitData(units[slot]);
		icon.SetDrawIcon(true);
		icon.SetDrawLevel(true);
		// Registers either a click handler or press and release handlers on the icon's button,
		// depending on the caller's flag.
		SetButtonIcon(icon.GetButtonObject(), isRegisterButtonClick);
		if (slot == 0)
		{
			Param_m_leader_skill leaderSkill = MasterData.getLeaderSkillData(MasterData.getUnitData(deckUnit.userUnit_[0].m_unit_id).leader_skill_no);
			deckUnit.leaderSkillLabel_.text = leaderSkill.description;
			deckUnit.leaderSkillNameLabel_.text = leaderSkill.name;
		}
	}

	/// <summary>
	/// Reparents the tip under the scroll grid, strips the clone suffix from its name, attaches the
	/// six icons to their named anchors, resets the leader skill labels to the entry for -1, then
	/// fills the five slots. The reset comes first so a page whose leader slot is empty keeps the
	/// -1 entry.
	/// </summary>
	protected void ChangeDeckUnitData(MenuParts_CraneAndDeckSelect.UserDeckUnitPartyData deckUnit, Param.UserUnitParty param_user_unit_party, Param.UserUnit[] units, bool isRegisterButtonClick = false)
	{
		deckUnit.userUnitParty_ = param_user_unit_party;
		deckUnit.userUnit_ = units;
		Utility.setParent(deckUnit.objUnitTipRoot_, objUnitSelectGrid_.transform, true);
		deckUnit.objUnitTipRoot_.name = deckUnit.objUnitTipRoot_.name.Replace("(Clone)", string.Empty);
		Transform root = deckUnit.objUnitTipRoot_.transform;
		Utility.setParent(deckUnit.unitIcons_[0].gameObject, root.FindChild("MonsterIcon_Root_L"), true);
		Utility.setParent(deckUnit.unitIcons_[1].gameObject, root.FindChild("MonsterIcon_Root_1"), true);
		Utility.setParent(deckUnit.unitIcons_[2].gameObject, root.FindChild("MonsterIcon_Root_2"), true);
		Utility.setParent(deckUnit.unitIcons_[3].gameObject, root.FindChild("MonsterIcon_Root_3"), true);
		Utility.setParent(deckUnit.unitIcons_[4].gameObject, root.FindChild("MonsterIcon_Root_4"), true);
		Utility.setParent(deckUnit.unitIcons_[5].gameObject, root.FindChild("MonsterIcon_Root_F"), true);
		Param_m_leader_skill emptySkill = MasterData.getLeaderSkillData(-1);
		deckUnit.leaderSkillLabel_.text = emptySkill.description;
		deckUnit.leaderSkillNameLabel_.text = emptySkill.name;
		// The bound stops one short, so the friend icon at index 5 is left out.
		for (int i = 0; i < deckUnit.unitIcons_.Length - 1; i++)
		{
			deckUnit.unitIcons_[i].SetChangeDrawGrid(false);
		}
		// The friend icon's button is registered whether or not a party is present.
		SetButtonIcon(deckUnit.unitIcons_[5].GetButtonObject(), isRegisterButtonClick);
		// With no party, the five slot icons are hidden and the friend slot keeps whatever it
		// showed.
		if (deckUnit.userUnitParty_ == null)
		{
			for (int i = 0; i < deckUnit.unitIcons_.Length - 1; i++)
			{
				deckUnit.unitIcons_[i].SetDrawIcon(false);
				deckUnit.unitIcons_[i].SetDrawLevel(false);
			}
			return;
		}
		SetUnitSlot(deckUnit, 0, deckUnit.userUnitParty_.u_unit_id_1, units, isRegisterButtonClick);
		SetUnitSlot(deckUnit, 1, deckUnit.userUnitParty_.u_unit_id_2, units, isRegisterButtonClick);
		SetUnitSlot(deckUnit, 2, deckUnit.userUnitParty_.u_unit_id_3, units, isRegisterButtonClick);
		SetUnitSlot(deckUnit, 3, deckUnit.userUnitParty_.u_unit_id_4, units, isRegisterButtonClick);
		SetUnitSlot(deckUnit, 4, deckUnit.userUnitParty_.u_unit_id_5, units, isRegisterButtonClick);
	}

	private void SetButtonIcon(GameObject obj, bool isRegisterButtonClick)
	{
		if (isRegisterButtonClick)
		{
			Utility.setupButtonWithArgument(obj, true, eButtonTrigger.Click, this, null);
		}
		else
		{
			Utility.setupButtonWithArgument(obj, true, eButtonTrigger.Press, this, null);
			Utility.setupButtonWithArgument(obj, true, eButtonTrigger.Release, this, null);
		}
	}

	/// <summary>
	/// Guarded by isInit_, so repeated calls from InitializeParts only resolve the child objects
	/// once.
	/// </summary>
	public override void Initialize()
	{
		if (isInit_)
		{
			return;
		}
		base.Initialize();
		unitDeckData_ = new List<MenuParts_CraneAndDeckSelect.UserDeckUnitPartyData>();
		spritesUnitPageIcon_ = new List<UISprite>();
		objUnitRootResource_ = Resources.Load(usePartsChildName2_[0]) as GameObject;
		objUnitIconResource_ = Resources.Load(usePartsChildName2_[1]) as GameObject;
		objUnitSelectGrid_ = transform_.FindChild("Team_scroll/Grid").gameObject;
		unitSelectGrid_ = objUnitSelectGrid_.GetComponent<UIGrid>();
		unitCenterOnChild_ = objUnitSelectGrid_.GetComponent<UICenterOnChild>();
		// Makes the end of a center-snap update the current page state.
		unitCenterOnChild_.onFinished = new SpringPanel.OnFinished(ScrollFinishCB_Unit);
		unitSelectScrollView_ = transform_.FindChild("Team_scroll").GetComponent<UIScrollView>();
		unitSelectScrollPanal_ = unitSelectScrollView_.GetComponent<UIPanel>();
		labelUnitPageNum_ = transform_.FindChild("Team_Select/Team_page/Page_Label").GetComponent<UILabel>();
		Utility.setupButton(transform_.FindChild("Challenge_Button").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButton(transform_.FindChild("Team_Select/Team_right_Button").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButton(transform_.FindChild("Team_Select/Team_left_Button").gameObject, true, eButtonTrigger.Click, this);
		spriteTeamSelectButton_ = new UISprite[2];
		spriteTeamSelectButton_[CURSOR_SPRITE_UNIT_L] = transform_.FindChild("Team_Select/Team_left_Button/Background").GetComponent<UISprite>();
		spriteTeamSelectButton_[CURSOR_SPRITE_UNIT_R] = transform_.FindChild("Team_Select/Team_right_Button/Background").GetComponent<UISprite>();
		// The label starts on page 1 of the server's party limit.
		selectUnitMaxNum_ = GetServer_UserDataMng.GetUserData().unit_party_max;
		labelUnitPageNum_.text = "1/" + selectUnitMaxNum_;
		pageUnitIconGrid_ = transform_.FindChild("Team_Select/Team_page/Team_Page_Root").GetComponent<UIGrid>();
		// GetComponents collects every UIButton on the challenge button so
		// SetChallengeButtonEnable can set the state on each.
		buttonChallenge_ = transform_.FindChild("Challenge_Button").GetComponents<UIButton>();
		buttonChallengeCollider_ = transform_.FindChild("Challenge_Button").GetComponent<BoxCollider>();
		objButtonEffect_ = transform_.FindChild("Challenge_Button/Eff").gameObject;
		isInit_ = true;
	}

	/// <summary>
	/// The object is activated before the base coroutine starts because Unity cannot start a
	/// coroutine on an inactive object; afterwards the arrows are hidden and the object is
	/// deactivated until SettingDeckSelect shows it.
	/// </summary>
	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();
		winsWindow_ = transform_.Find("Wins_Window").gameObject;
		winsWindow_.SetActive(false);
		gameObject.SetActive(true);
		yield return StartCoroutine(base.InitializeParts(args));
		for (int i = 0; i < spriteTeamSelectButton_.Length; i++)
		{
			spriteTeamSelectButton_[i].enabled = false;
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Clones the page dot prefab from objPageIconResource_, parents it under the dot grid and
	/// keeps its sprite for highlighting.
	/// </summary>
	private void AddPageIcon()
	{
		GameObject pageIcon = UnityEngine.Object.Instantiate(objPageIconResource_) as GameObject;
		Utility.setParent(pageIcon, pageUnitIconGrid_.transform, true);
		spritesUnitPageIcon_.Add(pageIcon.GetComponent<UISprite>());
	}

	/// <summary>
	/// Runs only while no pages exist and creates exactly selectUnitMaxNum_ pages and dots, padding
	/// with null when the arrays are shorter. With a limit of 5 and three parties, pages 4 and 5
	/// get a null party and show empty slots.
	/// </summary>
	public void SetUserUnitParty(Param.UserUnitParty[] userUnitParty, Param.UserUnit[][] userUnits)
	{
		if (unitDeckData_.Count != 0)
		{
			return;
		}
		for (int i = 0; i < selectUnitMaxNum_; i++)
		{
			Param.UserUnitParty party = (userUnitParty.Length > i) ? userUnitParty[i] : null;
			Param.UserUnit[] units = (userUnits.Length > i) ? userUnits[i] : null;
			unitDeckData_.Add(CreateDeckUnitData(party, units, false));
		}
		for (int i = 0; i < selectUnitMaxNum_; i++)
		{
			AddPageIcon();
		}
	}

	/// <summary>
	/// Reuses existing pages and appends new ones only when the limit has grown; pages beyond the
	/// current limit are neither removed nor refreshed.
	/// </summary>
	public void ChangeUserUnitParty(Param.UserUnitParty[] userUnitParty, Param.UserUnit[][] userUnits)
	{
		if (unitDeckData_.Count == 0)
		{
			SetUserUnitParty(userUnitParty, userUnits);
			return;
		}
		for (int i = 0; i < selectUnitMaxNum_; i++)
		{
			Param.UserUnitParty party = (userUnitParty.Length > i) ? userUnitParty[i] : null;
			Param.UserUnit[] units = (userUnits.Length > i) ? userUnits[i] : null;
			if (i >= unitDeckData_.Count)
			{
				unitDeckData_.Add(CreateDeckUnitData(party, units, false));
			}
			else
			{
				ChangeDeckUnitData(unitDeckData_[i], party, units, false);
			}
		}
		while (spritesUnitPageIcon_.Count < selectUnitMaxNum_)
		{
			AddPageIcon();
		}
	}

	/// <summary>
	/// The limit is re-read before pages are built so a raised limit adds pages. Every dot is reset
	/// to the unselected sprite here, and the running coroutine then highlights the current one
	/// through CheckCurrentUnit.
	/// </summary>
	public IEnumerator SettingDeckSelect(Param.UserUnitParty[] userParty, Param.UserUnit[][] units_)
	{
		gameObject.SetActive(true);
		yield return StartCoroutine(base.SettingDeckSelect());
		selectUnitMaxNum_ = GetServer_UserDataMng.GetUserData().unit_party_max;
		if (unitDeckData_.Count == 0)
		{
			SetUserUnitParty(userParty, units_);
		}
		else
		{
			ChangeUserUnitParty(userParty, units_);
		}
		pageUnitIconGrid_.Reposition();
		foreach (UISprite pageIcon in spritesUnitPageIcon_)
		{
			pageIcon.spriteName = "deck_select_page_02";
			pageIcon.MakePixelPerfect();
		}
		unitSelectGrid_.Reposition();
		StartCoroutine(CoroutineUpdateUnit());
		unitCenterOnChild_.Recenter();
	}

	/// <summary>
	/// Restarts the page-tracking coroutine by name after the base restarts its own.
	/// </summary>
	public override void requestStartCoroutine()
	{
		base.requestStartCoroutine();
		StopCoroutine("CoroutineUpdateUnit");
		StartCoroutine("CoroutineUpdateUnit");
	}

	/// <summary>
	/// Loops every frame until stopped, tracking the current page and the long press.
	/// </summary>
	private IEnumerator CoroutineUpdateUnit()
	{
		for (;;)
		{
			CheckCurrentUnit();
			// The timer only advances while the list is not being dragged, so a drag pauses the
			// press instead of cancelling it.
			if (onPressEnableTimeCurrentUnit_ > 0f && !unitSelectScrollView_.isDragging)
			{
				onPressEnableTimeCurrentUnit_ += Time.deltaTime;
				// The 0.5 second threshold; the timer is reset to -1 before the callback so it
				// fires once per press. Without a callback set, the timer keeps running until
				// release.
				if (onPressEnableTimeCurrentUnit_ > 0.5f && buttonCB_ChoiceUnit != null)
				{
					onPressEnableTimeCurrentUnit_ = -1f;
					if (onPressUserUnit_ != null)
					{
						Sound.Instance.playSe(eSe.c_se1, false, 1f);
						buttonCB_ChoiceUnit(onPressUserUnit_);
					}
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Callback for the center-snap spring finishing.
	/// </summary>
	private void ScrollFinishCB_Unit()
	{
		CheckCurrentUnit();
	}

	/// <summary>
	/// Sets every challenge UIButton to Normal or Disabled; the collider and the glow effect are
	/// toggled only when the collider's state actually changes.
	/// </summary>
	private void SetChallengeButtonEnable(bool enable)
	{
		UIButtonColor.State state = enable ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled;
		for (int i = 0; i < buttonChallenge_.Length; i++)
		{
			buttonChallenge_[i].SetState(state, false);
		}
		if (buttonChallengeCollider_.enabled != enable)
		{
			buttonChallengeCollider_.enabled = enable;
			objButtonEffect_.SetActive(enable);
		}
	}

	/// <summary>
	/// A page counts as current when the panel's clip offset x lies strictly within half a cell of
	/// the page's local x. With cellWidth 400, a page at x 800 and clip x 900, 600 &lt; 900 &lt;
	/// 1000, so idx 2 becomes page 3. If no page matches, the previous state stays.
	/// </summary>
	private void CheckCurrentUnit()
	{
		if (unitDeckData_ == null || unitDeckData_.Count <= 0)
		{
			return;
		}
		float halfCell = unitSelectGrid_.cellWidth * 0.5f;
		for (int idx = 0; idx < unitDeckData_.Count; idx++)
		{
			Transform tipRoot = unitDeckData_[idx].objUnitTipRoot_.transform;
			float clipX = unitSelectScrollPanal_.clipOffset.x;
			if (!(clipX > tipRoot.localPosition.x - halfCell && tipRoot.localPosition.x + halfCell > clipX))
			{
				continue;
			}
			selectUnitCurrentNum_ = idx + 1;
			int partyNum = -1;
			// A party number is kept only when a party exists and none of its slots is empty.
			if (unitDeckData_[idx].userUnitParty_ != null && !IsUnitDeckSpace(idx))
			{
				partyNum = unitDeckData_[idx].userUnitParty_.party_num;
			}
			currentUserUnitPartyNum_ = partyNum;
			// The challenge button needs both a full party and a non-zero crane id, matching
			// CheckCurrentCrane.
			SetChallengeButtonEnable(currentUserUnitPartyNum_ != -1 && currentUserCraneId_ != 0);
			for (int i = 0; i < spritesUnitPageIcon_.Count; i++)
			{
				spritesUnitPageIcon_[i].spriteName = (selectUnitCurrentNum_ - 1 == i) ? "deck_select_page_01" : "deck_select_page_02";
				spritesUnitPageIcon_[i].MakePixelPerfect();
			}
			labelUnitPageNum_.text = selectUnitCurrentNum_.ToString() + "/" + selectUnitMaxNum_;
			// Each arrow's sprite is hidden at its end of the range, so on a single-page list both
			// are hidden.
			spriteTeamSelectButton_[CURSOR_SPRITE_UNIT_R].enabled = selectUnitCurrentNum_ != selectUnitMaxNum_;
			spriteTeamSelectButton_[CURSOR_SPRITE_UNIT_L].enabled = selectUnitCurrentNum_ != 1;
		}
	}

	/// <summary>
	/// True when any of the five slot ids is -1; callers must check that the party is not null
	/// first.
	/// </summary>
	private bool IsUnitDeckSpace(int unit_deck_data_idx)
	{
		Param.UserUnitParty party = unitDeckData_[unit_deck_data_idx].userUnitParty_;
		return party.u_unit_id_1 == -1
			|| party.u_unit_id_2 == -1
			|| party.u_unit_id_3 == -1
			|| party.u_unit_id_4 == -1
			|| party.u_unit_id_5 == -1;
	}

	/// <summary>
	/// Puts the same friend unit into slot 5 of every page, hides each page's placeholder under the
	/// friend anchor and fills the friend skill labels. Does nothing before pages exist.
	/// </summary>
	public void SetFriendUnitData(Param.UserUnit friendUnit)
	{
		if (unitDeckData_ == null || unitDeckData_.Count <= 0)
		{
			return;
		}
		Debug.Log("フレンドのユニットの設定");
		Param_m_leader_skill friendSkill = MasterData.getLeaderSkillData(MasterData.getUnitData(friendUnit.m_unit_id).leader_skill_no);
		foreach (MenuParts_CraneAndDeckSelect.UserDeckUnitPartyData deckUnit in unitDeckData_)
		{
			MenuParts_IconUnit friendIcon = deckUnit.unitIcons_[deckUnit.unitIcons_.Length - 1];
			friendIcon.SetUnitIcon(friendUnit.m_unit_id, true);
			friendIcon.SetLabelUnitLevel(friendUnit.level.ToString());
			friendIcon.SetUserUnitData(friendUnit);
			friendIcon.SetDrawIcon(true);
			friendIcon.SetDrawLevel(true);
			friendIcon.SetRarity(friendUnit.create_reason_type);
			deckUnit.objUnitTipRoot_.transform.Find("MonsterIcon_Root_F/None").gameObject.SetActive(false);
			deckUnit.friendSkillLabel_.text = friendSkill.description;
			deckUnit.friendSkilNameLabel_.text = friendSkill.name;
		}
	}

	private void OnClick_Challenge_Button()
	{
		Debug.Log("挑戦ボタン押した");
		if (buttonCB_ChoiceChallenge != null)
		{
			Sound.Instance.playSe(eSe.c_se1, false, 1f);
			buttonCB_ChoiceChallenge(currentUserCraneId_, currentUserUnitPartyNum_);
		}
	}

	/// <summary>
	/// Moves one page right only while not already on the last page.
	/// </summary>
	private void OnClick_Team_right_Button()
	{
		if (selectUnitCurrentNum_ < selectUnitMaxNum_)
		{
			Sound.Instance.playSe(eSe.c_se1, false, 1f);
			StartCoroutine(SetMoveScrollTeam(false, 0.333f));
		}
	}

	/// <summary>
	/// Moves one page left only while not already on the first page.
	/// </summary>
	private void OnClick_Team_left_Button()
	{
		if (selectUnitCurrentNum_ > 1)
		{
			Sound.Instance.playSe(eSe.c_se1, false, 1f);
			StartCoroutine(SetMoveScrollTeam(true, 0.333f));
		}
	}

	/// <summary>
	/// The target is one cellWidth from the current position; moving right lowers x because the
	/// content slides left, so x -400 becomes -800.
	/// </summary>
	private IEnumerator SetMoveScrollTeam(bool isMoveLeft, float scrollSpeed)
	{
		float direction = isMoveLeft ? -1f : 1f;
		Vector3 startPos = unitSelectScrollView_.transform.localPosition;
		Vector3 targetPos = new Vector3(startPos.x - unitSelectGrid_.cellWidth * direction, startPos.y, startPos.z);
		yield return StartCoroutine(MoveScrollTo(targetPos, scrollSpeed));
	}

	/// <summary>
	/// Looks up the index of the party number in the server's party list, falling back to index 0
	/// when none matches, and targets x = -cellWidth times that index.
	/// </summary>
	public IEnumerator SetMoveScrollTeam(int partyNum, float scrollSpeed)
	{
		Param.UserUnitParty[] unitParty = GetServer_UserUnitMng.GetUserUnitParty();
		int partyIdx = 0;
		for (int i = 0; i < unitParty.Length; i++)
		{
			if (unitParty[i].party_num == partyNum)
			{
				partyIdx = i;
				break;
			}
		}
		Vector3 startPos = unitSelectScrollView_.transform.localPosition;
		Vector3 targetPos = new Vector3(-unitSelectGrid_.cellWidth * partyIdx, startPos.y, startPos.z);
		yield return StartCoroutine(MoveScrollTo(targetPos, scrollSpeed));
	}

	/// <summary>
	/// Each frame moves a fraction scrollSpeed of the remaining distance and keeps the clip offset
	/// at minus x so the clip follows. From 0 to -400 at 0.333 the steps are about -133, -222,
	/// -282, and it snaps once within 0.1. Input stays disabled until the page state is updated and
	/// recentered.
	/// </summary>
	private IEnumerator MoveScrollTo(Vector3 targetPos, float scrollSpeed)
	{
		Transform scrollTransform = unitSelectScrollView_.transform;
		UIPanel scrollPanel = unitSelectScrollPanal_;
		UICenterOnChild centerOnChild = unitCenterOnChild_;
		Vector3 movingPos = scrollTransform.localPosition;
		Input.enable = false;
		for (;;)
		{
			movingPos += (targetPos - movingPos) * scrollSpeed;
			scrollTransform.localPosition = movingPos;
			scrollPanel.clipOffset = new Vector2(-movingPos.x, 0f);
			if (Mathf.Abs(targetPos.x - movingPos.x) < 0.1f)
			{
				scrollTransform.localPosition = targetPos;
				scrollPanel.clipOffset = new Vector2(-targetPos.x, 0f);
				break;
			}
			yield return null;
		}
		ScrollFinishCB_Unit();
		centerOnChild.Recenter();
		Input.enable = true;
	}

	/// <summary>
	/// Only objects named BG_Grid start the timer, and only while it is idle, so a second press
	/// cannot restart it. Time.deltaTime is used as a small positive start value, and the pressed
	/// icon's unit is found by matching its button object.
	/// </summary>
	public override void MyOnPress(GameObject arg)
	{
		base.MyOnPress(arg);
		if (arg.name != "BG_Grid" || onPressEnableTimeCurrentUnit_ >= 0f)
		{
			return;
		}
		onPressEnableTimeCurrentUnit_ = Time.deltaTime;
		foreach (MenuParts_CraneAndDeckSelect.UserDeckUnitPartyData deckUnit in unitDeckData_)
		{
			foreach (MenuParts_IconUnit icon in deckUnit.unitIcons_)
			{
				if (icon.GetButtonObject() == arg)
				{
					onPressUserUnit_ = icon.GetUserUnitdata();
					return;
				}
			}
		}
	}

	/// <summary>
	/// Any release cancels a pending long press.
	/// </summary>
	public override void MyOnRelease(GameObject arg)
	{
		base.MyOnRelease(arg);
		onPressEnableTimeCurrentUnit_ = -1f;
	}

	public void SetButtonCB_ChallengeButton(MenuParts_CraneAndDeckSelect.ButtonCB method)
	{
		buttonCB_ChoiceChallenge = method;
	}

	public void SetButtonCB_ChoiceUnit(MenuParts_CraneAndDeckSelect.ButtonCB_Unit method)
	{
		buttonCB_ChoiceUnit = method;
	}

	/// <summary>
	/// Clears the friend unit data on every page, and stores the current party number in local save
	/// data when IsTeamNoSpace reports it true, before the base cleanup.
	/// </summary>
	public override void FinalizeParts()
	{
		Debug.Log("FinalizeParts");
		foreach (MenuParts_CraneAndDeckSelect.UserDeckUnitPartyData deckUnit in unitDeckData_)
		{
			deckUnit.unitIcons_[deckUnit.unitIcons_.Length - 1].SetUserUnitData(null);
		}
		if (GetServer_UserUnitMng.IsTeamNoSpace(currentUserUnitPartyNum_))
		{
			LocalSaveData.Instance.lastSelectTeamIdx_ = currentUserUnitPartyNum_;
			LocalSaveData.Instance.save();
		}
		base.FinalizeParts();
	}

	/// <summary>
	/// Hides the friend slot on every page and swaps its text for a message chosen by the
	/// group-battle flag, then relabels the challenge button. The counter window shows the free
	/// play count if it is 0 or more, else the win count if it is 0 or more, and is hidden
	/// otherwise.
	/// </summary>
	public void colosseumSetting(int winCount, int challenge_txt, int freePlayCount = -1, bool is_groupbattle = false)
	{
		TextMessage textMessage = TextMessage.Instance;
		if (unitDeckData_ != null && unitDeckData_.Count > 0)
		{
			foreach (MenuParts_CraneAndDeckSelect.UserDeckUnitPartyData deckUnit in unitDeckData_)
			{
				MenuParts_IconUnit friendIcon = deckUnit.unitIcons_[deckUnit.unitIcons_.Length - 1];
				friendIcon.SetDrawIcon(false);
				friendIcon.SetDrawLevel(false);
				friendIcon.DrawRaritySet(false);
				deckUnit.friendLabel_.text = string.Empty;
				deckUnit.friendSkillLabel_.text = textMessage.getMessage(is_groupbattle ? 4939 : 4201);
				deckUnit.friendSkilNameLabel_.text = string.Empty;
				deckUnit.objUnitTipRoot_.transform.Find("MonsterIcon_Root_F/None").gameObject.SetActive(true);
			}
		}
		transform_.Find("Challenge_Button/Challenge_Label").GetComponent<UILabel>().text = textMessage.getMessage(challenge_txt);
		if (freePlayCount >= 0)
		{
			winsWindow_.SetActive(true);
			// The clamp keeps the number shown between 0 and 999999999.
			freePlayCount = Mathf.Clamp(freePlayCount, 0, 999999999);
			int messageId = is_groupbattle ? 4938 : 4237;
			winsWindow_.GetComponentInChildren<UILabel>().text = textMessage.castCtrlCode(textMessage.getMessage(messageId), 1, freePlayCount.ToString());
		}
		else if (winCount >= 0)
		{
			winsWindow_.SetActive(true);
			winCount = Mathf.Clamp(winCount, 0, 999999999);
			winsWindow_.GetComponentInChildren<UILabel>().text = textMessage.castCtrlCode(textMessage.getMessage(4212), 1, winCount.ToString());
		}
		else
		{
			winsWindow_.SetActive(false);
		}
	}

	/// <summary>
	/// A negative count is ignored and leaves the window as it was; this path always uses the
	/// non-group message.
	/// </summary>
	public void setFreePlayCount(int freePlayCount)
	{
		if (freePlayCount < 0)
		{
			return;
		}
		TextMessage textMessage = TextMessage.Instance;
		winsWindow_.SetActive(true);
		freePlayCount = Mathf.Clamp(freePlayCount, 0, 999999999);
		winsWindow_.GetComponentInChildren<UILabel>().text = textMessage.castCtrlCode(textMessage.getMessage(4237), 1, freePlayCount.ToString());
	}

	/// <summary>
	/// Toggles the TweenPosition under each arrow sprite along with the challenge button effect.
	/// </summary>
	public void setButtonAnimationEnable(bool bEnable)
	{
		foreach (UISprite sprite in spriteTeamSelectButton_)
		{
			sprite.GetComponentInChildren<TweenPosition>().enabled = bEnable;
		}
		objButtonEffect_.SetActive(bEnable);
	}

	/// <summary>
	/// Re-evaluates the challenge button whenever the base picks a new crane, using the same rule
	/// as CheckCurrentUnit.
	/// </summary>
	protected override void CheckCurrentCrane()
	{
		base.CheckCurrentCrane();
		SetChallengeButtonEnable(currentUserCraneId_ != 0 && currentUserUnitPartyNum_ != -1);
	}

	/// <summary>
	/// D6 zero-pads the value to six digits, so 42 is shown as 000042.
	/// </summary>
	public void setPrivateWord(int matchingValue)
	{
		transform.Find("Password/Background_right/Password_Number_Label").GetComponent<UILabel>().text = matchingValue.ToString("D6");
	}
}
