/*
 * Shows the user's units as a scrollable grid of icons and lets the player pick one or several of
 * them. StartMonsterSelect works out which units sit in a party, gets a sorted SortInfo array from
 * MenuParts_MonsterSortPanel and, in category mode, stacks one section per category.
 * InitializeUnitIcon then builds a first batch of about thirty icons, and the DeferredIconLoad
 * coroutine adds the rest one at a time. CoroutineUpdate runs every frame: it detects long
 * presses, applies gray-outs and moves the bottom anchor while icons are still loading. MyOnClick
 * keeps selectedUnitInfoList_ with 1-based pick numbers and fires the callbacks. EndMonsterSelect
 * or FinalizeParts destroys the icons; Initialize, which InitializeParts calls, must run before
 * any StartMonsterSelect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Param;
using UnityEngine;

/// <summary>
/// The selection lives in selectedUnitInfoList_ and is separate from the icons, so an entry can
/// exist before its icon is created and is linked to it later. StartMonsterSelect and MyOnClick are
/// virtual so that derived screens can extend the flow.
/// </summary>
public class MenuParts_MonsterSelect : MenuPartsBase
{
	/// <summary>
	/// Number of units to pick (StartMonsterSelect's selectMaxNum): one to swap a slot, a whole
	/// party of five (u_unit_id_1..5) at once.
	/// </summary>
	public static class eMonsterSelectMode
	{
		public const int Change = 1;
		public const int AllAtOne = 5;
	}

	public delegate void ButtonCB();

	/// <summary>
	/// Receives the unit under a held icon once CoroutineUpdate sees the hold time between 0.5 and
	/// 1 second.
	/// </summary>
	public delegate void ButtonCB_UnitHoliding(UserUnit unit);

	/// <summary>
	/// Invoked by MyOnClick only on the click that brings the selection count up to
	/// selectUnitMaxNum_.
	/// </summary>
	public delegate void SelectMaxCB();

	/// <summary>
	/// Invoked at the end of every MyOnClick that does not return early on the target unit, whether
	/// the click selected, deselected or was refused.
	/// </summary>
	public delegate void SelectUnitCB();

	/// <summary>
	/// Invoked by MyOnClick when the clicked unit's id equals the nonzero target id; that click
	/// then selects nothing.
	/// </summary>
	public delegate void SelectUnitTargetCB(UserUnit unit);

	/// <summary>
	/// One picked unit. selectNum_ is its 1-based pick order shown on the icon badge. selectIcon_
	/// stays null while the unit's icon has not been created, and SelectedUnitIcon fills it in when
	/// the icon appears.
	/// </summary>
	public class SelectedUnitInfo
	{
		public UserUnit selectUnit_;

		public MenuParts_IconUnit selectIcon_;

		public int selectNum_;
	}

	/// <summary>
	/// One section of the category layout: a header prefab instance (trans_) with its own UITable
	/// of icons. Sections are kept and reused across StartMonsterSelect calls, which resets their
	/// counters and lists before each build.
	/// </summary>
	public class SortCategoryInfo
	{
		public Transform trans_;

		public Transform uiTableTrans_;

		public UITable uiTable_;

		public UILabel label_;

		/// <summary>
		/// Sort entries whose CategoryNum_ matches this section, added in sortInfo_ order.
		/// </summary>
		public List<MenuParts_MonsterSortPanel.SortInfo> sortInfoList_;

		/// <summary>
		/// Set to -1 when a section is reset; otherwise holds an id taken from
		/// availableSortCateGoryId_.
		/// </summary>
		public int CategoryNum_;

		/// <summary>
		/// Height of the header background widget, used to space the sections and to place the
		/// bottom anchor.
		/// </summary>
		public int spriteSizeY_;

		/// <summary>
		/// Icons placed in this section so far; it picks the grid cell in
		/// IconReposirtionEnableCategory.
		/// </summary>
		public int repositionCountNum_;

		/// <summary>
		/// Entries with isSortOrderClear_ set, counted by CategoryRepostion. When it is zero the
		/// section is hidden and its header is left out of the scroll objects.
		/// </summary>
		public int orderClearInfoNum_;

		public List<MenuParts_IconUnit> iconList_;
	}

	/// <summary>
	/// Index 0 of usePartsChildName_, the unit icon prefab; the code indexes
	/// objPartsChildResource_[0] directly.
	/// </summary>
	protected const int PARTS_USE_CHILD_HANG_ITEM = 0;

	/// <summary>
	/// Same value as the literal 30 that bounds the first batch in InitializeUnitIcon.
	/// </summary>
	protected const int INIT_ICON_STRAT_LOAD_NUM = 30;

	/// <summary>
	/// Same value as the single inner pass per step in DeferredIconLoad.
	/// </summary>
	protected const int INIT_ICON_DEFERRED_LOAD_NUM = 1;

	private const float DRAW_PARAMETER_INTERVAL_SEC = 2f;

	/// <summary>
	/// Together with the 1-second maximum below, this is the window in which CoroutineUpdate fires
	/// the hold callback; CoroutineUpdate uses the literals.
	/// </summary>
	protected const float ONPRESS_ENABLE_TIME_MIN_ = 0.5f;

	protected const float ONPRESS_ENABLE_TIME_MAX_ = 1f;

	/// <summary>
	/// Pointer travel, in screen-normalized units (0 to 1 on each axis), that cancels a hold.
	/// </summary>
	protected const float HOLD_DISABLE_MAGUNITUDE_ = 0.05f;

	protected GameObject[] objPartsChildResource_;

	protected Transform transform_;

	protected List<MenuParts_IconUnit> menuParts_Icons_;

	protected UserUnit[] userUnits_;

	protected UserUnitParty[] userParty_;

	protected UserUnit[] userUsingUnits_;

	protected GameObject objScrollDraggable_;

	protected GameObject objScrollSkillDraggable_;

	protected UIDraggableCameraExtend scrollUnitList_;

	protected UIPanel panelUnitList_;

	protected UITable tableUnit_;

	protected UITable tableUnitskill_;

	/// <summary>
	/// Row count that CoroutineUpdate derives from the loaded icons to place the bottom anchor.
	/// </summary>
	protected int tableUnitLow_;

	/// <summary>
	/// Unit id whose icon gets State_Target. MyOnClick treats 0 as "no target".
	/// </summary>
	protected int unitUid_Target_;

	/// <summary>
	/// Units found in a party slot or in the usingUnits array. MyOnClick refuses them unless
	/// isEnableUsingAndLockUnitSelect_ is set. A unit is added once for each matching slot, so
	/// entries can repeat.
	/// </summary>
	protected List<UserUnit> unitData_UsingUnits_;

	protected UserUnit unitData_MostRecentUnit_;

	protected MenuParts_IconUnit unitData_MostRecentIcon_;

	/// <summary>
	/// Cap on selectedUnitInfoList_. Above 1 it also turns on number badges and the gray tint used
	/// when the selection is full.
	/// </summary>
	protected int selectUnitMaxNum_;

	protected bool isEnableUsingAndLockUnitSelect_;

	protected bool isEnableLimitBreakUnitGrayOut_;

	/// <summary>
	/// The user's unit_max, shown as the second value in the count label.
	/// </summary>
	protected int maxUnitPossessionNum_;

	/// <summary>
	/// Count shown as the first value in the count label, taken from GetSortUnitNum.
	/// </summary>
	private int unitDrawNum_;

	/// <summary>
	/// Unit whose icon was last pressed; it is passed to the hold callback.
	/// </summary>
	protected UserUnit unitButtonHolding_;

	protected SelectMaxCB selectMaxCB_ChoiceUnits;

	protected SelectUnitCB selectUnitCB_ChoiceUnit;

	protected SelectUnitTargetCB selectUnitCB_ChoiceUnitTarget;

	protected ButtonCB_UnitHoliding buttonCB_UnitHolding;

	protected ButtonCB buttonCB_choiceSort;

	protected UITweener[] tweens_;

	protected UITweener[] scrollTweens_;

	protected UILabel labelPossessionNum_;

	protected UILabel labelSortOrderName_;

	protected MonsterSelect_Sort monsterSort_;

	public GameObject objUIRoot_;

	public UIWidget unitTopAnchor_;

	public UIWidget unitButtomAnchor_;

	protected GameObject[] objRepositionIconRoot_;

	/// <summary>
	/// Icons added by DeferredIconLoad. OnEnable restarts that coroutine only when this is above
	/// zero and loading has not finished.
	/// </summary>
	protected int deferredIconLoadedNum_;

	/// <summary>
	/// Serves two purposes. In the flat layout it is the grid cell index of the next icon. In
	/// category mode CategoryRepostion uses it as the running, decreasing y offset for the next
	/// section. StartMonsterSelect resets it to 0.
	/// </summary>
	protected int repositionNum_;

	/// <summary>
	/// Index in sortInfo_ of the last entry that produced an icon; DeferredIconLoad resumes from
	/// the index after it.
	/// </summary>
	private int lastLoadidx_;

	protected bool isDeferredLoadEnd_;

	/// <summary>
	/// Target position of the bottom anchor, recomputed by CoroutineUpdate while loading runs.
	/// DeferredIconLoad also compares section headers against its y value.
	/// </summary>
	protected Vector3 nowDeferredButtomAnchorPos_ = Vector3.zero;

	/// <summary>
	/// -1 means no hold is in progress. A positive value is the seconds since the press. A value of
	/// 100 means the hold was cancelled by pointer movement and lies outside the firing window.
	/// </summary>
	protected float onPressEnableTimeCurrent_ = -1f;

	/// <summary>
	/// Index 0 is the unit icon prefab and index 1 the category section prefab; Initialize loads
	/// them into objPartsChildResource_ in the same order.
	/// </summary>
	protected string[] usePartsChildName_ = new string[2]
	{
		"Prefabs/GUI/Menu/hang_item_01",
		"Prefabs/GUI/Menu/monster_list_sort_skill"
	};

	protected MenuParts_MonsterSortPanel.SortInfo[] sortInfo_;

	protected List<SelectedUnitInfo> selectedUnitInfoList_;

	/// <summary>
	/// Selection count snapshot taken on each pass of CoroutineUpdate; MyOnClick compares against
	/// it to tell whether a click crossed the maximum.
	/// </summary>
	protected int prevSelectedUnitNum_;

	protected Color selectUnitMaxColor_ = Color.gray;

	/// <summary>
	/// The count label's original text, captured in Initialize. Placeholders 1 and 2 are filled
	/// from this template each time, so the template is never overwritten.
	/// </summary>
	protected string messeageSource_Info_ = string.Empty;

	/// <summary>
	/// When true, FinalizeParts marks every server-side unit as checked and saves, which clears
	/// their New markers. StartMonsterSelect sets it back to true.
	/// </summary>
	public bool isFinalizeNewCheck_ = true;

	protected List<SortCategoryInfo> sortCategoryInfoList_;

	private bool isNoSelectIconGrayOut_;

	private bool isSpecialUnitIconGrayOut_;

	/// <summary>
	/// Pointer positions divided by the screen size, so they range 0 to 1 and work with the 0.05
	/// movement threshold. prevMousePos_ is the press point.
	/// </summary>
	private Vector3 prevMousePos_ = Vector3.zero;

	private Vector3 nowMousePos_ = Vector3.zero;

	/// <summary>
	/// Units treated as in use while the sort runs; StartMonsterSelect rebuilds it on every call.
	/// </summary>
	private List<UserUnit> useUnitList = new List<UserUnit>();

	public void SetIsNoSelectIconGrayOut(bool flg)
	{
		isNoSelectIconGrayOut_ = flg;
	}

	public void SetIsLimitBreakUnitGrayOut(bool flg)
	{
		isEnableLimitBreakUnitGrayOut_ = flg;
	}

	public void SetIsSpecialUnitIconGrayOut(bool flg)
	{
		isSpecialUnitIconGrayOut_ = flg;
	}

	public UILabel GetSortOrderNameLabel()
	{
		return labelSortOrderName_;
	}

	public int GetSelectUnitMaxNum()
	{
		return selectUnitMaxNum_;
	}

	/// <summary>
	/// The coroutines are started by name so that StopCoroutine by the same name can stop them
	/// first, which avoids running two copies. Deferred loading resumes only if it had started and
	/// not finished. The hold timer is reset so that a press interrupted by deactivation cannot
	/// fire later.
	/// </summary>
	private void OnEnable()
	{
		onPressEnableTimeCurrent_ = -1f;
		StopCoroutine("CoroutineUpdate");
		StartCoroutine("CoroutineUpdate");
		if ((deferredIconLoadedNum_ > 0) && (!isDeferredLoadEnd_))
		{
			StopCoroutine("DeferredIconLoad");
			StartCoroutine("DeferredIconLoad");
		}
	}

	/// <summary>
	/// Returns a new array each call. It returns null before the first StartMonsterSelect and after
	/// EndMonsterSelectObject.
	/// </summary>
	public MenuParts_IconUnit[] GetIconUnit()
	{
		if (menuParts_Icons_ != null)
		{
			return menuParts_Icons_.ToArray();
		}
		return null;
	}

	/// <summary>
	/// The second castCtrlCode call works on the result of the first, so both placeholders end up
	/// filled. For example, with num 120 the label reads the template with 120 in slot 1 and
	/// unit_max in slot 2.
	/// </summary>
	public void SetIconNum(int num)
	{
		labelPossessionNum_.text = TextMessage.Instance.castCtrlCode(messeageSource_Info_, 1, num.ToString());
		labelPossessionNum_.text = TextMessage.Instance.castCtrlCode(labelPossessionNum_.text, 2, maxUnitPossessionNum_.ToString());
	}

	/// <summary>
	/// Runs only once, guarded by isInit_. It looks up children by fixed paths, loads both prefabs
	/// and creates two 1x1 anchor widgets under the scroll panel. Everything later relies on these
	/// references and lists, so this must run before StartMonsterSelect.
	/// </summary>
	public override void Initialize()
	{
		if (!isInit_)
		{
			transform_ = base.transform;
			monsterSort_ = base.gameObject.AddComponent<MonsterSelect_Sort>();
			monsterSort_.Init();
			objPartsChildResource_ = new GameObject[usePartsChildName_.Length];
			for (int i = 0; i < usePartsChildName_.Length; i++)
			{
				objPartsChildResource_[i] = Resources.Load(usePartsChildName_[i]) as GameObject;
			}
			objScrollDraggable_ = transform_.FindChild("ScrollCameraPanel/Draggable").gameObject;
			objScrollSkillDraggable_ = transform_.FindChild("ScrollCameraPanel/Draggable_Skill").gameObject;
			tableUnit_ = objScrollDraggable_.GetComponent<UITable>();
			tableUnitskill_ = objScrollSkillDraggable_.GetComponent<UITable>();
			scrollUnitList_ = transform_.FindChild("View_Camera").GetComponent<UIDraggableCameraExtend>();
			panelUnitList_ = transform_.FindChild("ScrollCameraPanel").GetComponent<UIPanelCameraScroll>();
			scrollUnitList_.Init();
			unitData_UsingUnits_ = new List<UserUnit>();
			selectedUnitInfoList_ = new List<SelectedUnitInfo>();
			tweens_ = NGUITweenUtility.GetTweeners(transform_);
			scrollTweens_ = scrollUnitList_.GetComponents<UITweener>();
			labelPossessionNum_ = transform_.FindChild("UI/Under/Num/Info_Label").GetComponent<UILabel>();
			// Stores the label text before it is first filled; SetIconNum and StartMonsterSelect
			// rebuild the label from this template.
			messeageSource_Info_ = labelPossessionNum_.text;
			labelSortOrderName_ = transform_.FindChild("UI/Top/Sort_Window/SortOrder_Label").GetComponent<UILabel>();
			Utility.setupButton(transform_.FindChild("UI/Top/Sort_Window/Button_Sort").gameObject, true, eButtonTrigger.Click, this);
			objUIRoot_ = transform_.FindChild("UI").gameObject;
			// The anchors sit on the scroll view layer under the list panel. CoroutineUpdate moves
			// the bottom anchor down as icons load.
			GameObject gameObject = new GameObject("a_UnitTopAnchor");
			GameObject gameObject2 = new GameObject("z_UnitButtomAnchor");
			gameObject.layer = LayerMask.NameToLayer("NGUIFrontUI_ViewScroll");
			gameObject2.layer = LayerMask.NameToLayer("NGUIFrontUI_ViewScroll");
			Utility.setParent(gameObject, panelUnitList_.transform);
			Utility.setParent(gameObject2, panelUnitList_.transform);
			unitTopAnchor_ = gameObject.AddComponent<UIWidget>();
			unitButtomAnchor_ = gameObject2.AddComponent<UIWidget>();
			unitTopAnchor_.width = 1;
			unitTopAnchor_.height = 1;
			unitButtomAnchor_.width = 1;
			unitButtomAnchor_.height = 1;
			sortCategoryInfoList_ = new List<SortCategoryInfo>();
			isInit_ = true;
		}
	}

	/// <summary>
	/// Builds the first batch of icons. Each entry that is skipped, either because
	/// isSortOrderClear_ is false or because its category has no section, raises num and so pushes
	/// the loop bound one index further. This lets the batch reach 30 icons when enough entries
	/// exist. It returns without touching menuParts_Icons_ when sortInfo_ is null.
	/// </summary>
	protected void InitializeUnitIcon()
	{
		if (sortInfo_ == null)
		{
			return;
		}
		menuParts_Icons_ = new List<MenuParts_IconUnit>();
		MenuParts_IconUnit menuParts_IconUnit = null;
		int num = 0;
		lastLoadidx_ = 0;
		prevSelectedUnitNum_ = 0;
		SortCategoryInfo sortCategoryInfo = null;
		// Example: if entries 0 to 4 are skipped, num becomes 5 and the loop runs through index
		// 34, creating icons for indexes 5 to 34 (30 icons), provided sortInfo_ is that long.
		for (int i = 0; i < Mathf.Min(30 + num, sortInfo_.Length); i++)
		{
			if (!sortInfo_[i].isSortOrderClear_)
			{
				num++;
				continue;
			}
			// In category mode an entry whose CategoryNum_ matches no section is skipped and
			// counted, just like an uncleared entry.
			if (MenuParts_MonsterSortPanel.isCategorySort_)
			{
				sortCategoryInfo = GetCategoryInfoFromCategoryNum(sortInfo_[i].CategoryNum_);
			}
			if (MenuParts_MonsterSortPanel.isCategorySort_ && sortCategoryInfo == null)
			{
				num++;
				continue;
			}
			if (!MenuParts_MonsterSortPanel.isCategorySort_)
			{
				menuParts_IconUnit = CreateIcon();
			}
			else
			{
				menuParts_IconUnit = CreateIconEnableCategory(sortCategoryInfo.uiTableTrans_);
				sortCategoryInfo.iconList_.Add(menuParts_IconUnit);
			}
			menuParts_IconUnit.SetUnitIcon(sortInfo_[i].userUnit_.m_unit_id, true);
			menuParts_IconUnit.SetUnitUniqueID(sortInfo_[i].userUnit_.id);
			menuParts_IconUnit.SetChangeDrawGrid(false);
			menuParts_IconUnit.SetDrawPlate(true);
			menuParts_IconUnit.SetDrawIcon(true);
			menuParts_IconUnit.SetObjectName(sortInfo_[i].sortName_);
			menuParts_IconUnit.isSortOrderClear_ = sortInfo_[i].isSortOrderClear_;
			menuParts_IconUnit.SetUserUnitData(sortInfo_[i].userUnit_);
			if (!MenuParts_MonsterSortPanel.isCategorySort_)
			{
				IconReposirtion(menuParts_IconUnit);
			}
			else
			{
				IconReposirtionEnableCategory(menuParts_IconUnit, sortCategoryInfo);
			}
			if (sortInfo_[i].userUnit_.is_lock == 1)
			{
				menuParts_IconUnit.SetIcon_Lock(true);
			}
			else
			{
				menuParts_IconUnit.SetIcon_Lock(false);
			}
			SetUnitState(menuParts_IconUnit, sortInfo_[i].userUnit_);
			// When a multi-select is already full, new icons are tinted gray so they match the
			// icons tinted when the maximum was reached.
			if ((selectUnitMaxNum_ > 1) && (selectUnitMaxNum_ == selectedUnitInfoList_.Count))
			{
				menuParts_IconUnit.SetIconSpriteColor(selectUnitMaxColor_);
			}
			else
			{
				menuParts_IconUnit.SetIconSpriteColor(Color.white);
			}
			// Links any existing selection entry for this unit to its new icon, so
			// ChangeSelectUnitNumber can draw the badge.
			SelectedUnitIcon(menuParts_IconUnit, sortInfo_[i].userUnit_, i);
			SetIconLabel(menuParts_IconUnit);
			menuParts_Icons_.Add(menuParts_IconUnit);
			lastLoadidx_ = i;
		}
		// Draws the badges and numbers for every selection entry that now has an icon.
		ChangeSelectUnitNumber();
		List<GameObject> list = new List<GameObject>();
		// The scroll bounds come from this object list: the header backgrounds of sections that
		// have visible entries first, then every icon.
		if (MenuParts_MonsterSortPanel.isCategorySort_)
		{
			foreach (SortCategoryInfo item in sortCategoryInfoList_)
			{
				if ((item.orderClearInfoNum_ > 0) && item.trans_.gameObject.activeSelf)
				{
					list.Add(item.trans_.FindChild("Skill_Name/Background").gameObject);
				}
			}
		}
		foreach (MenuParts_IconUnit menuParts_Icon in menuParts_Icons_)
		{
			list.Add(menuParts_Icon.gameObject);
		}
		scrollUnitList_.UpdateScrollObj(list.ToArray());
		scrollUnitList_.UpdateContentSize();
	}

	/// <summary>
	/// Gives the first selection entry with the same unit id a reference to this icon; entries for
	/// other units are left unchanged.
	/// </summary>
	private void SelectedUnitIcon(MenuParts_IconUnit icon, UserUnit unit, int selectIdx)
	{
		if ((selectedUnitInfoList_ != null) && (selectedUnitInfoList_.Count > 0))
		{
			for (int i = 0; i < selectedUnitInfoList_.Count; i++)
			{
				if (unit.id == selectedUnitInfoList_[i].selectUnit_.id)
				{
					selectedUnitInfoList_[i].selectIcon_ = icon;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Creates one unit icon under the flat-list draggable. The icon and its children are put on
	/// the scroll view layer so the list camera renders them. UIDragCamera is bound to
	/// scrollUnitList_ so that dragging an icon scrolls the list, and any UIDragScrollView is
	/// removed at once. Click, Press and Release on the button are routed to this component, which
	/// reaches MyOnClick, MyOnPress and MyOnRelease.
	/// </summary>
	private MenuParts_IconUnit CreateIcon()
	{
		MenuParts_IconUnit menuParts_IconUnit = null;
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(objPartsChildResource_[0]);
		Utility.setParent(gameObject, objScrollDraggable_.transform, false);
		menuParts_IconUnit = gameObject.AddComponent<MenuParts_IconUnit>();
		menuParts_IconUnit.InitializeParts(null);
		menuParts_IconUnit.isSortOrderClear_ = true;
		gameObject.layer = LayerMask.NameToLayer("NGUIFrontUI_ViewScroll");
		Utility.setLayerChildAll(gameObject, "NGUIFrontUI_ViewScroll");
		UIDragCamera uIDragCamera = menuParts_IconUnit.GetButtonObject().GetComponent<UIDragCamera>();
		if (uIDragCamera == null)
		{
			uIDragCamera = menuParts_IconUnit.GetButtonObject().AddComponent<UIDragCamera>();
			uIDragCamera.draggableCamera = scrollUnitList_;
		}
		UIDragScrollView component = menuParts_IconUnit.GetButtonObject().GetComponent<UIDragScrollView>();
		if (component != null)
		{
			UnityEngine.Object.DestroyImmediate(component);
		}
		Utility.setupButtonWithArgument(menuParts_IconUnit.GetButtonObject(), true, eButtonTrigger.Click, this);
		Utility.setupButtonWithArgument(menuParts_IconUnit.GetButtonObject(), true, eButtonTrigger.Press, this);
		Utility.setupButtonWithArgument(menuParts_IconUnit.GetButtonObject(), true, eButtonTrigger.Release, this);
		return menuParts_IconUnit;
	}

	/// <summary>
	/// Same setup as CreateIcon, except that the icon is parented under a category section's table.
	/// </summary>
	private MenuParts_IconUnit CreateIconEnableCategory(Transform draggableTableTrans)
	{
		MenuParts_IconUnit menuParts_IconUnit = null;
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(objPartsChildResource_[0]);
		Utility.setParent(gameObject, draggableTableTrans, false);
		menuParts_IconUnit = gameObject.AddComponent<MenuParts_IconUnit>();
		menuParts_IconUnit.InitializeParts(null);
		menuParts_IconUnit.isSortOrderClear_ = true;
		gameObject.layer = LayerMask.NameToLayer("NGUIFrontUI_ViewScroll");
		Utility.setLayerChildAll(gameObject, "NGUIFrontUI_ViewScroll");
		UIDragCamera uIDragCamera = menuParts_IconUnit.GetButtonObject().GetComponent<UIDragCamera>();
		if (uIDragCamera == null)
		{
			uIDragCamera = menuParts_IconUnit.GetButtonObject().AddComponent<UIDragCamera>();
			uIDragCamera.draggableCamera = scrollUnitList_;
		}
		UIDragScrollView component = menuParts_IconUnit.GetButtonObject().GetComponent<UIDragScrollView>();
		if (component != null)
		{
			UnityEngine.Object.DestroyImmediate(component);
		}
		Utility.setupButtonWithArgument(menuParts_IconUnit.GetButtonObject(), true, eButtonTrigger.Click, this);
		Utility.setupButtonWithArgument(menuParts_IconUnit.GetButtonObject(), true, eButtonTrigger.Press, this);
		Utility.setupButtonWithArgument(menuParts_IconUnit.GetButtonObject(), true, eButtonTrigger.Release, this);
		return menuParts_IconUnit;
	}

	/// <summary>
	/// Places the icon by cell index: column = n % columns, row = n / columns. Example: 5 columns,
	/// width 100, padding.x 4, n = 7 gives column 2 and row 1, so x = 2 × 104 + 50 = 258 and y =
	/// -(height + padding.y) minus the draggable's local y. Subtracting the draggable's y cancels
	/// its offset.
	/// </summary>
	private void IconReposirtion(MenuParts_IconUnit icon)
	{
		Transform transform = icon.transform;
		Vector3 vector = new Vector3();
		UIWidget component = icon.GetComponent<UIWidget>();
		vector.x = (float)(repositionNum_ % tableUnit_.columns) * ((float)component.width + tableUnit_.padding.x) + (float)component.width * 0.5f;
		vector.y = (float)(repositionNum_ / tableUnit_.columns) * ((float)component.height + tableUnit_.padding.y) * -1f + objScrollDraggable_.transform.localPosition.y * -1f;
		vector.z = 0f;
		transform.localPosition = vector;
		repositionNum_++;
	}

	/// <summary>
	/// Same grid formula, counted per section and with no draggable offset, because the section's
	/// transform already carries its vertical position.
	/// </summary>
	private void IconReposirtionEnableCategory(MenuParts_IconUnit icon, SortCategoryInfo categoryInfo)
	{
		Transform transform = icon.transform;
		Vector3 vector = new Vector3();
		UIWidget component = icon.GetComponent<UIWidget>();
		vector.x = (float)(categoryInfo.repositionCountNum_ % categoryInfo.uiTable_.columns) * ((float)component.width + categoryInfo.uiTable_.padding.x) + (float)component.width * 0.5f;
		vector.y = (float)(categoryInfo.repositionCountNum_ / categoryInfo.uiTable_.columns) * ((float)component.height + categoryInfo.uiTable_.padding.y) * -1f;
		vector.z = 0f;
		transform.localPosition = vector;
		categoryInfo.repositionCountNum_++;
	}

	/// <summary>
	/// Counts the visible entries of a section and hides the section when there are none. Otherwise
	/// it places the section at the running offset and moves the offset down by the header height
	/// plus 113 per row. Example: 7 entries, 5 columns and a header of 40 give 2 rows, so
	/// repositionNum_ drops by 40 + 226 = 266. Sections must be passed in stacking order, and
	/// repositionNum_ must start at 0.
	/// </summary>
	private void CategoryRepostion(SortCategoryInfo categoryInfo)
	{
		MenuParts_MonsterSortPanel.SortInfo[] array = categoryInfo.sortInfoList_.ToArray();
		foreach (MenuParts_MonsterSortPanel.SortInfo sortInfo in array)
		{
			if (sortInfo.isSortOrderClear_)
			{
				categoryInfo.orderClearInfoNum_++;
			}
		}
		if ((categoryInfo.orderClearInfoNum_ == 0) && categoryInfo.trans_.gameObject.activeSelf)
		{
			categoryInfo.trans_.gameObject.SetActive(false);
			return;
		}
		Vector3 vector = new Vector3();
		vector.x = 0f;
		vector.y = repositionNum_ + tableUnitskill_.padding.y;
		vector.z = 0f;
		categoryInfo.trans_.localPosition = vector;
		int num = categoryInfo.orderClearInfoNum_ / categoryInfo.uiTable_.columns;
		num += ((categoryInfo.orderClearInfoNum_ % categoryInfo.uiTable_.columns != 0) ? 1 : 0);
		repositionNum_ += -categoryInfo.spriteSizeY_ + -(num * 113);
	}

	/// <summary>
	/// Creates the remaining icons one per step after the first batch and waits 0.02 seconds after
	/// each icon it creates. Skipped entries move on at once, with no wait and no scroll update. It
	/// stops when menuParts_Icons_ becomes null, for example when EndMonsterSelectObject runs
	/// during loading. When it finishes, CoroutineUpdate stops moving the bottom anchor.
	/// </summary>
	private IEnumerator DeferredIconLoad()
	{
		MenuParts_IconUnit icon = null;
		if (sortInfo_ == null)
		{
			yield break;
		}
		SortCategoryInfo cateInfo = null;
		bool isLastSkipIcon = false;
		// Resumes past the last sort index that produced an icon, so re-entering from OnEnable
		// continues rather than reloads.
		int i = lastLoadidx_ + 1;
		while (i < userUnits_.Length)
		{
			if (menuParts_Icons_ == null)
			{
				yield break;
			}
			// The inner loop makes one pass per outer step. A continue inside it leaves the inner
			// loop, and isLastSkipIcon then makes the outer loop skip the wait.
			for (int j = 0; j < 1; j++)
			{
				int idx = i;
				if (idx >= userUnits_.Length)
				{
					break;
				}
				isLastSkipIcon = false;
				if (!sortInfo_[idx].isSortOrderClear_)
				{
					i++;
					isLastSkipIcon = true;
					continue;
				}
				if (MenuParts_MonsterSortPanel.isCategorySort_)
				{
					cateInfo = GetCategoryInfoFromCategoryNum(sortInfo_[i].CategoryNum_);
				}
				if (MenuParts_MonsterSortPanel.isCategorySort_ && cateInfo == null)
				{
					i++;
					isLastSkipIcon = true;
					continue;
				}
				if (!MenuParts_MonsterSortPanel.isCategorySort_)
				{
					icon = CreateIcon();
				}
				else if (cateInfo != null)
				{
					icon = CreateIconEnableCategory(cateInfo.uiTableTrans_);
					cateInfo.iconList_.Add(icon);
				}
				// Entries with no matching category are skipped above, so icon here is the one
				// just created.
				if (!(icon == null))
				{
					icon.SetUnitIcon(sortInfo_[idx].userUnit_.m_unit_id, true);
					icon.SetUnitUniqueID(sortInfo_[idx].userUnit_.id);
					icon.SetChangeDrawGrid(false);
					icon.SetDrawPlate(true);
					icon.SetObjectName(sortInfo_[idx].sortName_);
					icon.isSortOrderClear_ = sortInfo_[idx].isSortOrderClear_;
					icon.SetUserUnitData(sortInfo_[idx].userUnit_);
					if (sortInfo_[idx].userUnit_.is_lock == 1)
					{
						icon.SetIcon_Lock(true);
					}
					else
					{
						icon.SetIcon_Lock(false);
					}
					SetUnitState(icon, sortInfo_[idx].userUnit_);
					SetIconLabel(icon);
					if ((selectUnitMaxNum_ > 1) && (selectUnitMaxNum_ == selectedUnitInfoList_.Count))
					{
						icon.SetIconSpriteColor(selectUnitMaxColor_);
					}
					else
					{
						icon.SetIconSpriteColor(Color.white);
					}
					SelectedUnitIcon(icon, sortInfo_[idx].userUnit_, i + lastLoadidx_);
					if (!MenuParts_MonsterSortPanel.isCategorySort_)
					{
						IconReposirtion(icon);
					}
					else if (cateInfo != null)
					{
						IconReposirtionEnableCategory(icon, cateInfo);
					}
					deferredIconLoadedNum_++;
					menuParts_Icons_.Add(icon);
					lastLoadidx_ = idx;
					i++;
				}
			}
			// Badges are refreshed after every step, so a selection entry linked to a newly
			// created icon shows its number at once.
			ChangeSelectUnitNumber();
			if (isLastSkipIcon)
			{
				continue;
			}
			List<GameObject> obj = new List<GameObject>();
			// Only section headers above the current bottom anchor are added, which keeps sections
			// that have no icons yet out of the scroll bounds.
			if (MenuParts_MonsterSortPanel.isCategorySort_)
			{
				foreach (SortCategoryInfo info in sortCategoryInfoList_)
				{
					if ((info.orderClearInfoNum_ > 0) && info.trans_.gameObject.activeSelf && info.trans_.localPosition.y > nowDeferredButtomAnchorPos_.y)
					{
						obj.Add(info.trans_.FindChild("Skill_Name/Background").gameObject);
					}
				}
			}
			foreach (MenuParts_IconUnit iconObj in menuParts_Icons_)
			{
				obj.Add(iconObj.gameObject);
			}
			scrollUnitList_.UpdateScrollObj(obj.ToArray());
			scrollUnitList_.UpdateContentSize();
			// Waiting between icons spreads the instantiation over many frames instead of stalling
			// one frame.
			yield return new WaitForSeconds(0.02f);
		}
		isDeferredLoadEnd_ = true;
	}

	/// <summary>
	/// Stores the unit and party arrays, runs Initialize, clears the three gray-out flags and then
	/// deactivates the whole object until StartMonsterSelect turns it back on.
	/// </summary>
	public virtual IEnumerator InitializeParts(Hashtable args, UserUnit[] units, UserUnitParty[] unitParty)
	{
		SetUnitAndParty(units, unitParty);
		Initialize();
		isNoSelectIconGrayOut_ = false;
		isEnableLimitBreakUnitGrayOut_ = false;
		isSpecialUnitIconGrayOut_ = false;
		objUIRoot_.SetActive(true);
		base.gameObject.SetActive(false);
		yield break;
	}

	public void SetUnitAndParty(UserUnit[] units, UserUnitParty[] unitParty)
	{
		userUnits_ = units;
		userParty_ = unitParty;
	}

	/// <summary>
	/// Returns the first section whose CategoryNum_ equals the argument, or null. Sections reset
	/// for reuse hold -1.
	/// </summary>
	private SortCategoryInfo GetCategoryInfoFromCategoryNum(int categoryNum)
	{
		return sortCategoryInfoList_.Find((SortCategoryInfo list) => list.CategoryNum_ == categoryNum);
	}

	/// <summary>
	/// Runs the whole open sequence. It activates the object, waits one frame and blocks input. It
	/// then picks the unit source: drawUnits first, otherwise the existing userUnits_, otherwise
	/// the server. Next it builds the in-use list, sorts, lays out the sections, creates the first
	/// icons, fills the labels and starts deferred loading. Finally it plays the "in" tween, starts
	/// CoroutineUpdate and unblocks input.
	/// </summary>
	public virtual IEnumerator StartMonsterSelect(int selectMaxNum, int targetUnitUid, bool isEnableUsingAndLockUnitSelect, UserUnit[] drawUnits = null, UserUnit[] usingUnits = null, MenuParts_MonsterSortPanel.eSortType sortType = MenuParts_MonsterSortPanel.eSortType.Attack, MenuParts_MonsterSortPanel.eMaskElement maskElement = MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll, MenuParts_MonsterSortPanel.eMaskSize maskSize = MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll)
	{
		base.gameObject.SetActive(true);
		isFinalizeNewCheck_ = true;
		unitUid_Target_ = targetUnitUid;
		userUsingUnits_ = usingUnits;
		// With the UITables disabled they do not lay out their children, so icon positions come
		// only from the reposition methods.
		tableUnit_.enabled = false;
		tableUnitskill_.enabled = false;
		objScrollDraggable_.SetActive(true);
		yield return null;
		Input.enable = false;
		// Clears the layout and loading counters from any earlier run before new icons are placed.
		repositionNum_ = 0;
		deferredIconLoadedNum_ = 0;
		isDeferredLoadEnd_ = false;
		unitButtomAnchor_.transform.localPosition = Vector3.zero;
		if (drawUnits != null)
		{
			userUnits_ = drawUnits;
		}
		else if (userUnits_ == null)
		{
			userUnits_ = GetServer_UserUnitMng.GetUserUnit();
		}
		useUnitList.Clear();
		// Without an explicit usingUnits array, in-use units come from the party slots. A unit
		// that sits in two slots or two parties is added twice.
		if (userUsingUnits_ == null)
		{
			UserUnit[] array = userUnits_;
			foreach (UserUnit userUnit in array)
			{
				for (int j = 0; j < userParty_.Length; j++)
				{
					if (userParty_[j].u_unit_id_1 == userUnit.id)
					{
						useUnitList.Add(userUnit);
					}
					if (userParty_[j].u_unit_id_2 == userUnit.id)
					{
						useUnitList.Add(userUnit);
					}
					if (userParty_[j].u_unit_id_3 == userUnit.id)
					{
						useUnitList.Add(userUnit);
					}
					if (userParty_[j].u_unit_id_4 == userUnit.id)
					{
						useUnitList.Add(userUnit);
					}
					if (userParty_[j].u_unit_id_5 == userUnit.id)
					{
						useUnitList.Add(userUnit);
					}
				}
			}
		}
		else
		{
			useUnitList.AddRange(userUsingUnits_);
		}
		// The target id and the in-use list are passed to the sorter, which returns the entries
		// with their sort names, categories and visibility flags.
		sortInfo_ = MenuParts_MonsterSortPanel.ChangeUnitIconSorting(userUnits_, targetUnitUid, useUnitList.ToArray());
		labelSortOrderName_.text = TextMessage.Instance.getMessage(MenuParts_MonsterSortPanel.GetSortNameMessageID());
		scrollUnitList_.ResetPosition(true);
		// useUnitList above was built from the party passed to SetUnitAndParty; from here on,
		// SetUnitState reads the party list fetched from the server.
		userParty_ = GetServer_UserUnitMng.GetUserUnitParty();
		if (MenuParts_MonsterSortPanel.isCategorySort_)
		{
			objScrollSkillDraggable_.SetActive(true);
			objScrollDraggable_.SetActive(false);
			Transform draggableTrans = objScrollSkillDraggable_.transform;
			draggableTrans.localPosition = Vector3.zero;
			// Reused sections are hidden and emptied before they are reassigned, so an earlier run
			// leaves no entries or icon references behind.
			if (sortCategoryInfoList_.Count > 0)
			{
				for (int j = 0; j < sortCategoryInfoList_.Count; j++)
				{
					sortCategoryInfoList_[j].trans_.gameObject.SetActive(false);
					sortCategoryInfoList_[j].repositionCountNum_ = 0;
					sortCategoryInfoList_[j].orderClearInfoNum_ = 0;
					sortCategoryInfoList_[j].CategoryNum_ = -1;
					sortCategoryInfoList_[j].sortInfoList_.Clear();
					sortCategoryInfoList_[j].iconList_.Clear();
				}
			}
			for (int j = 0; j < MenuParts_MonsterSortPanel.availableSortCateGoryId_.Count; j++)
			{
				// Sections are created only when more are needed than exist; existing ones are
				// reused by position.
				if (sortCategoryInfoList_.Count <= j)
				{
					GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(objPartsChildResource_[1]);
					SortCategoryInfo sortInfo = new SortCategoryInfo();
					sortInfo.trans_ = gameObject.transform;
					sortInfo.uiTable_ = sortInfo.trans_.FindChild("Draggable").GetComponent<UITable>();
					sortInfo.label_ = sortInfo.trans_.FindChild("Skill_Name/Skill_Name_Label").GetComponent<UILabel>();
					sortInfo.sortInfoList_ = new List<MenuParts_MonsterSortPanel.SortInfo>();
					sortInfo.iconList_ = new List<MenuParts_IconUnit>();
					sortInfo.spriteSizeY_ = sortInfo.trans_.FindChild("Skill_Name/Background").GetComponent<UIWidget>().height;
					sortInfo.uiTableTrans_ = sortInfo.uiTable_.transform;
					Utility.setLayer(sortInfo.trans_.gameObject, "NGUIFrontUI_ViewScroll");
					Utility.setLayerChildAll(sortInfo.trans_.gameObject, "NGUIFrontUI_ViewScroll");
					Utility.setParent(sortInfo.trans_.gameObject, draggableTrans);
					sortCategoryInfoList_.Add(sortInfo);
				}
				if (!sortCategoryInfoList_[j].trans_.gameObject.activeSelf)
				{
					sortCategoryInfoList_[j].trans_.gameObject.SetActive(true);
				}
				sortCategoryInfoList_[j].CategoryNum_ = MenuParts_MonsterSortPanel.availableSortCateGoryId_[j];
				// The section object is named by its id with three digits, so id 7 gives "007".
				sortCategoryInfoList_[j].trans_.name = MenuParts_MonsterSortPanel.availableSortCateGoryId_[j].ToString("000");
				sortCategoryInfoList_[j].uiTable_.enabled = false;
				int num = 0;
				switch (MenuParts_MonsterSortPanel.enumSortType_)
				{
				case MenuParts_MonsterSortPanel.eSortType.Skill:
					// Example: under Skill, category 12 shows message 3712 and category 999 shows
					// 3700. LSkill uses the same mapping from 3850.
					num = ((sortCategoryInfoList_[j].CategoryNum_ != 999) ? sortCategoryInfoList_[j].CategoryNum_ : 0);
					sortCategoryInfoList_[j].label_.text = TextMessage.Instance.getMessage(3700 + num);
					break;
				case MenuParts_MonsterSortPanel.eSortType.LSkill:
					num = ((sortCategoryInfoList_[j].CategoryNum_ != 999) ? sortCategoryInfoList_[j].CategoryNum_ : 0);
					sortCategoryInfoList_[j].label_.text = TextMessage.Instance.getMessage(3850 + num);
					break;
				}
			}
			// Each entry is added to every section with the same CategoryNum_. Entries that match
			// no section belong to none and are later skipped.
			MenuParts_MonsterSortPanel.SortInfo[] array = sortInfo_;
			foreach (MenuParts_MonsterSortPanel.SortInfo sortInfo2 in array)
			{
				foreach (SortCategoryInfo item in sortCategoryInfoList_)
				{
					if (item.CategoryNum_ == sortInfo2.CategoryNum_)
					{
						item.sortInfoList_.Add(sortInfo2);
					}
				}
			}
			// Sections are stacked in list order, with each one placed below the last.
			foreach (SortCategoryInfo item2 in sortCategoryInfoList_)
			{
				CategoryRepostion(item2);
			}
		}
		else
		{
			objScrollSkillDraggable_.SetActive(false);
			objScrollDraggable_.SetActive(true);
		}
		InitializeUnitIcon();
		// Fills the count label from the stored template: the sorted unit count first, then the
		// user's maximum.
		unitDrawNum_ = MenuParts_MonsterSortPanel.GetSortUnitNum();
		maxUnitPossessionNum_ = GetServer_UserDataMng.GetUserData().unit_max;
		labelPossessionNum_.text = TextMessage.Instance.castCtrlCode(messeageSource_Info_, 1, unitDrawNum_.ToString());
		labelPossessionNum_.text = TextMessage.Instance.castCtrlCode(labelPossessionNum_.text, 2, maxUnitPossessionNum_.ToString());
		selectUnitMaxNum_ = selectMaxNum;
		isEnableUsingAndLockUnitSelect_ = isEnableUsingAndLockUnitSelect;
		// Deferred loading starts before the tween wait, so icons keep arriving while the screen
		// animates in.
		StartCoroutine("DeferredIconLoad");
		if (tweens_ != null)
		{
			NGUITweenUtility.Play(tweens_, "in");
			while (NGUITweenUtility.IsPlaying(tweens_, "in"))
			{
				yield return null;
			}
		}
		StopCoroutine("CoroutineUpdate");
		StartCoroutine("CoroutineUpdate");
		Input.enable = true;
	}

	/// <summary>
	/// Chooses the icon's caption from the current sort type; any type not listed shows the unit's
	/// level.
	/// </summary>
	private void SetIconLabel(MenuParts_IconUnit icon)
	{
		switch (MenuParts_MonsterSortPanel.enumSortType_)
		{
		case MenuParts_MonsterSortPanel.eSortType.Attack:
		case MenuParts_MonsterSortPanel.eSortType.BonusAttack:
			icon.SetLabelUnitAttack();
			break;
		case MenuParts_MonsterSortPanel.eSortType.Weight:
			icon.SetLabelUnitWeight();
			break;
		case MenuParts_MonsterSortPanel.eSortType.UnitRace:
			icon.SetLabelUnitRace();
			break;
		case MenuParts_MonsterSortPanel.eSortType.MasterId:
			icon.SetLabelUnitMasterId();
			break;
		default:
			icon.SetLabelUnitLevel(icon.GetUserUnitdata().level.ToString());
			break;
		}
	}

	/// <summary>
	/// Blocks input while the "out" tween plays, then destroys the icons and deactivates the
	/// object.
	/// </summary>
	public IEnumerator EndMonsterSelect()
	{
		Input.enable = false;
		if (tweens_ != null)
		{
			NGUITweenUtility.Play(tweens_, "out");
			while (NGUITweenUtility.IsPlaying(tweens_, "out"))
			{
				yield return null;
			}
		}
		EndMonsterSelectObject();
		Input.enable = true;
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clears the selection and in-use lists and destroys every icon. menuParts_Icons_ is set to
	/// null, which makes a running DeferredIconLoad exit and makes CoroutineUpdate skip its icon
	/// work. Category sections are kept for reuse.
	/// </summary>
	protected void EndMonsterSelectObject()
	{
		if (monsterSort_ != null)
		{
			monsterSort_.EndListSort();
		}
		selectedUnitInfoList_.Clear();
		unitData_UsingUnits_.Clear();
		if (menuParts_Icons_ != null)
		{
			for (int i = 0; i < menuParts_Icons_.Count; i++)
			{
				UnityEngine.Object.Destroy(menuParts_Icons_[i].gameObject);
				menuParts_Icons_[i] = null;
			}
			menuParts_Icons_ = null;
		}
		StopCoroutine("DeferredIconLoad");
		StopCoroutine("CoroutineUpdate");
		onPressEnableTimeCurrent_ = -1f;
		scrollUnitList_.ResetWidgets();
	}

	/// <summary>
	/// Plays the scroll view's "out" tween with input blocked until it ends; EndScrollTween does
	/// the same with "in".
	/// </summary>
	public IEnumerator StartScrollTween()
	{
		Input.enable = false;
		NGUITweenUtility.Play(scrollTweens_, "out");
		while (NGUITweenUtility.IsPlaying(scrollTweens_, "out"))
		{
			yield return null;
		}
		Input.enable = true;
	}

	public IEnumerator EndScrollTween()
	{
		Input.enable = false;
		NGUITweenUtility.Play(scrollTweens_, "in");
		while (NGUITweenUtility.IsPlaying(scrollTweens_, "in"))
		{
			yield return null;
		}
		Input.enable = true;
	}

	/// <summary>
	/// Runs once per frame for as long as the object is active. It snapshots the selection count,
	/// advances the hold timer, applies gray-outs and, until deferred loading ends, places the
	/// bottom anchor below the loaded rows.
	/// </summary>
	protected IEnumerator CoroutineUpdate()
	{
		float iconH = 0f;
		Transform uiUnitButtonAnchorTrans = null;
		if (unitButtomAnchor_ != null)
		{
			uiUnitButtonAnchorTrans = unitButtomAnchor_.transform;
		}
		nowDeferredButtomAnchorPos_ = Vector3.zero;
		while (true)
		{
			if (selectedUnitInfoList_ != null)
			{
				prevSelectedUnitNum_ = selectedUnitInfoList_.Count;
			}
			// Hold example: the press sets the timer to one frame's deltaTime, and each pass adds
			// another. When the timer lies strictly between 0.5 and 1 second, the callback fires
			// once and the timer returns to -1. The movement check compares the press point with
			// the position read on the previous pass. Travel beyond 0.05 sets the timer to 100,
			// which stays outside the window until release resets it.
			if (0f < onPressEnableTimeCurrent_)
			{
				if ((prevMousePos_ - nowMousePos_).magnitude > 0.05f)
				{
					onPressEnableTimeCurrent_ = 100f;
				}
				nowMousePos_ = Input.mousePosition;
				nowMousePos_.x /= Screen.width;
				nowMousePos_.y /= Screen.height;
				onPressEnableTimeCurrent_ += Time.deltaTime;
				if (1f > onPressEnableTimeCurrent_ && 0.5f < onPressEnableTimeCurrent_)
				{
					onPressEnableTimeCurrent_ = -1f;
					if (buttonCB_UnitHolding != null)
					{
						Sound.Instance.playSe(eSe.c_se1);
						buttonCB_UnitHolding(unitButtonHolding_);
					}
				}
			}
			if (menuParts_Icons_ != null && menuParts_Icons_.Count > 0)
			{
				foreach (MenuParts_IconUnit icon in menuParts_Icons_)
				{
					if (icon.gameObject.activeSelf && icon.isSortOrderClear_)
					{
						// These checks only tint icons gray; nothing in this loop sets an icon
						// back to white.
						if (isNoSelectIconGrayOut_ && (icon.GetIconState() == MenuParts_IconUnit.eIconUnit_State.State_Target || icon.GetIconState() == MenuParts_IconUnit.eIconUnit_State.State_Using || icon.GetUserUnitdata().is_lock == 1))
						{
							icon.SetIconSpriteColor(Color.gray);
						}
						if (isEnableLimitBreakUnitGrayOut_)
						{
							Param_m_unit unitData = MasterData.getUnitData(icon.GetUnitId());
							// Icons whose master data has unit_kind 4 are grayed while that flag
							// is set.
							if (unitData != null && unitData.unit_kind == 4)
							{
								icon.SetIconSpriteColor(Color.gray);
							}
						}
						if (isSpecialUnitIconGrayOut_)
						{
							Param_m_unit unitData2 = MasterData.getUnitData(icon.GetUnitId());
							// Under this flag, any unit_kind other than 0 is grayed.
							if (unitData2 != null && unitData2.unit_kind != 0)
							{
								icon.SetIconSpriteColor(Color.gray);
							}
						}
					}
				}
			}
			// Once loading has finished the anchor stays where it is, and the pass just waits for
			// the next frame.
			if (isDeferredLoadEnd_ || menuParts_Icons_ == null)
			{
				yield return null;
				continue;
			}
			// Icon height is read once, from the first loaded icon.
			if (0 == iconH && 0 < menuParts_Icons_.Count)
			{
				iconH = (float)menuParts_Icons_[0].GetComponent<UIWidget>().height;
			}
			if (!MenuParts_MonsterSortPanel.isCategorySort_)
			{
				// Rows = ceiling(icons / columns). Example: 32 icons in 5 columns give 7 rows, so
				// with a height of 100 the anchor y is -700.
				tableUnitLow_ = menuParts_Icons_.Count / tableUnit_.columns;
				tableUnitLow_ += ((menuParts_Icons_.Count % tableUnit_.columns <= 0) ? 0 : 1);
				nowDeferredButtomAnchorPos_.y = 0f - iconH * (float)tableUnitLow_;
			}
			else
			{
				// Rows are summed over the active sections, and the header heights are subtracted
				// as header height × enableCount + 1, using the height of the last active section.
				// Example: sections with 7 and 3 icons in 5 columns give 2 + 1 = 3 rows. With a
				// height of 100 and a header of 40 across 2 sections, y = -300 - 81 = -381.
				tableUnitLow_ = 0;
				int enableCount = 0;
				foreach (SortCategoryInfo trans in sortCategoryInfoList_)
				{
					if (trans.trans_.gameObject.activeSelf && trans.orderClearInfoNum_ > 0)
					{
						enableCount++;
					}
				}
				foreach (SortCategoryInfo info in sortCategoryInfoList_)
				{
					if (info.trans_.gameObject.activeSelf)
					{
						tableUnitLow_ += info.iconList_.Count / info.uiTable_.columns;
						tableUnitLow_ += ((info.iconList_.Count % info.uiTable_.columns <= 0) ? 0 : 1);
						nowDeferredButtomAnchorPos_.y = 0f - iconH * (float)tableUnitLow_ + (0f - (float)(info.spriteSizeY_ * enableCount + 1));
					}
				}
			}
			uiUnitButtonAnchorTrans.localPosition = nowDeferredButtomAnchorPos_;
			yield return null;
		}
	}

	/// <summary>
	/// The target unit gets State_Target and returns before the New check, so it never shows the
	/// New marker. Other units are marked as in use either from the party slots or from the
	/// explicit usingUnits array, and are added to unitData_UsingUnits_ once per match. The New
	/// marker then depends on LocalSaveData.
	/// </summary>
	public void SetUnitState(MenuParts_IconUnit icon, UserUnit unit)
	{
		if (unit.id == unitUid_Target_)
		{
			icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Target);
			return;
		}
		else if (userUsingUnits_ == null)
		{
			for (int i = 0; i < userParty_.Length; i++)
			{
				if (userParty_[i].u_unit_id_1 == unit.id)
				{
					icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Using);
					unitData_UsingUnits_.Add(unit);
				}
				if (userParty_[i].u_unit_id_2 == unit.id)
				{
					icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Using);
					unitData_UsingUnits_.Add(unit);
				}
				if (userParty_[i].u_unit_id_3 == unit.id)
				{
					icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Using);
					unitData_UsingUnits_.Add(unit);
				}
				if (userParty_[i].u_unit_id_4 == unit.id)
				{
					icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Using);
					unitData_UsingUnits_.Add(unit);
				}
				if (userParty_[i].u_unit_id_5 == unit.id)
				{
					icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Using);
					unitData_UsingUnits_.Add(unit);
				}
			}
		}
		else
		{
			for (int j = 0; j < userUsingUnits_.Length; j++)
			{
				if (userUsingUnits_[j] != null)
				{
					if (icon.GetUnitUniqueID() == userUsingUnits_[j].id)
					{
						icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Using);
						unitData_UsingUnits_.Add(userUsingUnits_[j]);
						continue;
					}
				}
			}
		}
		icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New, LocalSaveData.Instance.checkNewUnitId(unit.id));
	}

	/// <summary>
	/// Applies the same sprite color to every loaded icon; icons created later pick their color in
	/// InitializeUnitIcon or DeferredIconLoad.
	/// </summary>
	public void SetAllUnitIconChangeColor(Color color)
	{
		if (menuParts_Icons_ != null && menuParts_Icons_.Count > 0)
		{
			foreach (MenuParts_IconUnit menuParts_Icon in menuParts_Icons_)
			{
				menuParts_Icon.SetIconSpriteColor(color);
			}
		}
	}

	/// <summary>
	/// Marks loaded icons as in use, in the same way as SetUnitState, either from party slots or
	/// from a given array. It affects only icons that exist when it is called.
	/// </summary>
	protected void SetUsingUnit(UserUnit[] usingUnits = null)
	{
		if (usingUnits == null)
		{
			// Each loaded icon's own unit is checked against every party slot.
			for (int i = 0; i < menuParts_Icons_.Count; i++)
			{
				for (int j = 0; j < userParty_.Length; j++)
				{
					if (userParty_[j].u_unit_id_1 == menuParts_Icons_[i].GetUserUnitdata().id)
					{
						menuParts_Icons_[i].SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Using);
						unitData_UsingUnits_.Add(menuParts_Icons_[i].GetUserUnitdata());
					}
					if (userParty_[j].u_unit_id_2 == menuParts_Icons_[i].GetUserUnitdata().id)
					{
						menuParts_Icons_[i].SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Using);
						unitData_UsingUnits_.Add(menuParts_Icons_[i].GetUserUnitdata());
					}
					if (userParty_[j].u_unit_id_3 == menuParts_Icons_[i].GetUserUnitdata().id)
					{
						menuParts_Icons_[i].SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Using);
						unitData_UsingUnits_.Add(menuParts_Icons_[i].GetUserUnitdata());
					}
					if (userParty_[j].u_unit_id_4 == menuParts_Icons_[i].GetUserUnitdata().id)
					{
						menuParts_Icons_[i].SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Using);
						unitData_UsingUnits_.Add(menuParts_Icons_[i].GetUserUnitdata());
					}
					if (userParty_[j].u_unit_id_5 == menuParts_Icons_[i].GetUserUnitdata().id)
					{
						menuParts_Icons_[i].SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Using);
						unitData_UsingUnits_.Add(menuParts_Icons_[i].GetUserUnitdata());
					}
				}
			}
			return;
		}
		Debug.Log(usingUnits.Length);
		for (int i = 0; i < menuParts_Icons_.Count; i++)
		{
			for (int j = 0; j < usingUnits.Length; j++)
			{
				if (usingUnits[j] != null)
				{
					if (menuParts_Icons_[i].GetUnitUniqueID() == usingUnits[j].id)
					{
						menuParts_Icons_[i].SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Using);
						unitData_UsingUnits_.Add(usingUnits[j]);
						continue;
					}
				}
			}
		}
	}

	/// <summary>
	/// Finds the clicked icon by its button object and records it as the most recent click. The
	/// target unit goes to its callback and the method returns. Units that are in use or locked are
	/// refused unless isEnableUsingAndLockUnitSelect_ is set. A unit that is already picked is
	/// deselected. Otherwise the unit is added while the count is below the maximum and refused
	/// when the selection is full.
	/// </summary>
	protected virtual void MyOnClick(GameObject arg)
	{
		for (int i = 0; i < menuParts_Icons_.Count; i++)
		{
			if (!(menuParts_Icons_[i].GetButtonObject() == arg))
			{
				continue;
			}
			UserUnit userUnitdata = menuParts_Icons_[i].GetUserUnitdata();
			unitData_MostRecentUnit_ = userUnitdata;
			unitData_MostRecentIcon_ = menuParts_Icons_[i];
			Debug.Log("直近ユニットID:" + unitData_MostRecentUnit_.id);
			if (unitUid_Target_ != 0 && unitUid_Target_ == userUnitdata.id)
			{
				if (selectUnitCB_ChoiceUnitTarget != null)
				{
					selectUnitCB_ChoiceUnitTarget(userUnitdata);
					return;
				}
				continue;
			}
			if (!isEnableUsingAndLockUnitSelect_)
			{
				bool flag = false;
				foreach (UserUnit unitData_UsingUnit in unitData_UsingUnits_)
				{
					if (unitData_UsingUnit.id == userUnitdata.id)
					{
						flag = true;
						break;
					}
				}
				if (userUnitdata.is_lock == 1)
				{
					flag = true;
				}
				if (flag)
				{
					Sound.Instance.playSe(eSe.c_se3);
					continue;
				}
			}
			bool flag2 = false;
			for (int j = 0; j < selectedUnitInfoList_.Count; j++)
			{
				if (userUnitdata.id != selectedUnitInfoList_[j].selectUnit_.id)
				{
					continue;
				}
				if (selectedUnitInfoList_[j].selectIcon_ != null)
				{
					Sound.Instance.playSe(eSe.c_se2);
					SwitchUnitSelect(selectedUnitInfoList_[j].selectIcon_, false);
					// Deselecting closes the gap in the numbering. Example: with A=1, B=2 and C=3,
					// removing B leaves C as 2, so the numbers stay 1..Count.
					for (int k = 0; k < selectedUnitInfoList_.Count; k++)
					{
						if (selectedUnitInfoList_[j].selectNum_ < selectedUnitInfoList_[k].selectNum_)
						{
							selectedUnitInfoList_[k].selectNum_--;
						}
					}
					selectedUnitInfoList_.Remove(selectedUnitInfoList_[j]);
					flag2 = true;
					Debug.Log("ユニットID =" + userUnitdata.id + "の選択解除");
					break;
				}
				continue;
			}
			if (!flag2 && selectedUnitInfoList_.Count == selectUnitMaxNum_)
			{
				Sound.Instance.playSe(eSe.c_se3);
				break;
			}
			if (!flag2 && selectedUnitInfoList_.Count < selectUnitMaxNum_)
			{
				Sound.Instance.playSe(eSe.c_se1);
				SelectedUnitInfo selectedUnitInfo = new SelectedUnitInfo();
				selectedUnitInfo.selectIcon_ = menuParts_Icons_[i];
				selectedUnitInfo.selectUnit_ = userUnitdata;
				// A new pick always takes the next number, Count + 1.
				selectedUnitInfo.selectNum_ = selectedUnitInfoList_.Count + 1;
				SwitchUnitSelect(selectedUnitInfo.selectIcon_, true);
				selectedUnitInfoList_.Add(selectedUnitInfo);
				Debug.Log("ユニットID =" + userUnitdata.id + "を選択した");
				break;
			}
			break;
		}
		// The max callback and the gray tint happen only on the click that raised the count up to
		// the maximum. The white tint is restored only when a full multi-select drops below it.
		if (selectedUnitInfoList_.Count == selectUnitMaxNum_ && prevSelectedUnitNum_ < selectedUnitInfoList_.Count)
		{
			Debug.Log("選択数最大に到達");
			if (selectUnitMaxNum_ > 1)
			{
				SetAllUnitIconChangeColor(selectUnitMaxColor_);
			}
			if (selectMaxCB_ChoiceUnits != null)
			{
				selectMaxCB_ChoiceUnits();
			}
		}
		else if (selectUnitMaxNum_ > 1 && prevSelectedUnitNum_ == selectUnitMaxNum_ && prevSelectedUnitNum_ > selectedUnitInfoList_.Count)
		{
			SetAllUnitIconChangeColor(Color.white);
		}
		ChangeSelectUnitNumber();
		if (selectUnitCB_ChoiceUnit != null)
		{
			selectUnitCB_ChoiceUnit();
		}
	}

	/// <summary>
	/// Starts a hold only when none is in progress. It stores the normalized press point and sets
	/// the timer to one positive frame time, so that CoroutineUpdate begins counting. It also
	/// remembers the unit under the pressed icon.
	/// </summary>
	protected void MyOnPress(GameObject arg)
	{
		if (onPressEnableTimeCurrent_ < 0f)
		{
			nowMousePos_ = Input.mousePosition;
			nowMousePos_.x /= Screen.width;
			nowMousePos_.y /= Screen.height;
			prevMousePos_ = nowMousePos_;
			onPressEnableTimeCurrent_ = Time.deltaTime;
			for (int i = 0; i < menuParts_Icons_.Count; i++)
			{
				if (menuParts_Icons_[i].GetButtonObject() == arg)
				{
					unitButtonHolding_ = menuParts_Icons_[i].GetUserUnitdata();
					Debug.Log("ユニット長押し開始 ユニットM_ID=" + unitButtonHolding_.m_unit_id);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Releasing before 0.5 seconds cancels the hold, so the hold callback never fires for that
	/// press.
	/// </summary>
	protected void MyOnRelease()
	{
		onPressEnableTimeCurrent_ = -1f;
	}

	/// <summary>
	/// Badges are used only in multi-select, so with a maximum of 1 this does nothing.
	/// </summary>
	protected void SwitchUnitSelect(int idx, bool isSelect)
	{
		if (selectUnitMaxNum_ > 1)
		{
			menuParts_Icons_[idx].SetSelectNumActivate(isSelect);
		}
	}

	public void SwitchUnitSelect(MenuParts_IconUnit icon, bool isSelect)
	{
		if (selectUnitMaxNum_ > 1 && icon != null)
		{
			icon.SetSelectNumActivate(isSelect);
		}
	}

	/// <summary>
	/// Matches by unit id on a copy of the list.
	/// </summary>
	public bool IsUnitSelected(UserUnit userUnit)
	{
		SelectedUnitInfo[] array = selectedUnitInfoList_.ToArray();
		foreach (SelectedUnitInfo selectedUnitInfo in array)
		{
			if (selectedUnitInfo.selectUnit_.id == userUnit.id)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Adds or removes a selection from outside the click flow. Adding ignores a unit that is
	/// already selected. Unlike MyOnClick, it does not check selectUnitMaxNum_, play sounds or call
	/// callbacks. Removal renumbers the later picks in the same way as MyOnClick.
	/// </summary>
	public void SetSelectUnit(UserUnit unit, bool enableSelect)
	{
		if (enableSelect)
		{
			for (int i = 0; i < selectedUnitInfoList_.Count; i++)
			{
				if (selectedUnitInfoList_[i].selectUnit_.id == unit.id)
				{
					return;
				}
			}
			SelectedUnitInfo selectedUnitInfo = new SelectedUnitInfo();
			// The icon is found by unit ID; it is null if not loaded yet and is linked when created.
			selectedUnitInfo.selectIcon_ = GetIconFromUserUnit(unit);
			selectedUnitInfo.selectUnit_ = unit;
			selectedUnitInfo.selectNum_ = selectedUnitInfoList_.Count + 1;
			SwitchUnitSelect(selectedUnitInfo.selectIcon_, true);
			selectedUnitInfoList_.Add(selectedUnitInfo);
			return;
		}
		for (int j = 0; j < selectedUnitInfoList_.Count; j++)
		{
			if (selectedUnitInfoList_[j].selectUnit_.id == unit.id)
			{
				SwitchUnitSelect(selectedUnitInfoList_[j].selectIcon_, false);
				for (int k = 0; k < selectedUnitInfoList_.Count; k++)
				{
					if (selectedUnitInfoList_[j].selectNum_ < selectedUnitInfoList_[k].selectNum_)
					{
						selectedUnitInfoList_[k].selectNum_--;
					}
				}
				selectedUnitInfoList_.Remove(selectedUnitInfoList_[j]);
			}
		}
	}

	/// <summary>
	/// Shows the badge and writes the pick number for every entry that has an icon; entries still
	/// waiting for their icon are skipped until it is created.
	/// </summary>
	public void ChangeSelectUnitNumber()
	{
		for (int i = 0; i < selectedUnitInfoList_.Count; i++)
		{
			if (selectedUnitInfoList_[i].selectIcon_ != null)
			{
				SwitchUnitSelect(selectedUnitInfoList_[i].selectIcon_, true);
				selectedUnitInfoList_[i].selectIcon_.SetSelectNumNumber(selectedUnitInfoList_[i].selectNum_);
			}
		}
	}

	/// <summary>
	/// Returns the position in sortInfo_, which counts entries that have no icon, or -1 when the
	/// unit is absent. It is not an index into menuParts_Icons_.
	/// </summary>
	public int GetIdxFromUserUnit(UserUnit userUnit)
	{
		int num = 0;
		bool flag = false;
		MenuParts_MonsterSortPanel.SortInfo[] array = sortInfo_;
		foreach (MenuParts_MonsterSortPanel.SortInfo sortInfo in array)
		{
			if (sortInfo.userUnit_.id == userUnit.id)
			{
				flag = true;
				break;
			}
			num++;
		}
		if (flag)
		{
			return num;
		}
		return -1;
	}

	public void SetSelectMaxCB_ChoiceUnits(SelectMaxCB method)
	{
		selectMaxCB_ChoiceUnits = method;
	}

	public void SetSelectUnitCB_ChoiceUnit(SelectUnitCB method)
	{
		selectUnitCB_ChoiceUnit = method;
	}

	public void SetSelectUnitCB_ChoiceUnitTarget(SelectUnitTargetCB method)
	{
		selectUnitCB_ChoiceUnitTarget = method;
	}

	/// <summary>
	/// Returns the units in the order they were added, which matches their pick numbers, or null
	/// rather than an empty array when nothing is selected.
	/// </summary>
	public UserUnit[] GetSelectedUserUnit()
	{
		List<UserUnit> list = new List<UserUnit>();
		if (selectedUnitInfoList_ != null && selectedUnitInfoList_.Count > 0)
		{
			for (int i = 0; i < selectedUnitInfoList_.Count; i++)
			{
				list.Add(selectedUnitInfoList_[i].selectUnit_);
			}
			return list.ToArray();
		}
		return null;
	}

	public void SetButtonCB_UnitHolding(ButtonCB_UnitHoliding method)
	{
		buttonCB_UnitHolding = method;
	}

	/// <summary>
	/// Holds the unit from the last click, even a click that was refused, because it is stored
	/// before any check. EndMonsterSelectObject does not clear it.
	/// </summary>
	public UserUnit GetMostRecentUserUnit()
	{
		if (unitData_MostRecentUnit_ != null)
		{
			return unitData_MostRecentUnit_;
		}
		return null;
	}

	/// <summary>
	/// Once the icon has been destroyed, Unity's overloaded null check treats it as null, so this
	/// returns null.
	/// </summary>
	public MenuParts_IconUnit GetMostRecentUnitIcon()
	{
		if (unitData_MostRecentIcon_ != null)
		{
			return unitData_MostRecentIcon_;
		}
		return null;
	}

	/// <summary>
	/// Returns the first loaded icon with the same unit id, or null when that unit's icon has not
	/// been created yet.
	/// </summary>
	public MenuParts_IconUnit GetIconFromUserUnit(UserUnit userUnit)
	{
		int num = 0;
		bool flag = false;
		foreach (MenuParts_IconUnit menuParts_Icon in menuParts_Icons_)
		{
			if (menuParts_Icon.GetUserUnitdata().id == userUnit.id)
			{
				flag = true;
				break;
			}
			num++;
		}
		if (flag)
		{
			return menuParts_Icons_[num];
		}
		return null;
	}

	private void OnClick_Button_Sort()
	{
		if (buttonCB_choiceSort != null)
		{
			buttonCB_choiceSort();
		}
	}

	public void OnButtonCB_SortButton(ButtonCB method)
	{
		buttonCB_choiceSort = method;
	}

	/// <summary>
	/// Drops every pick, hides all badges and restores white, but leaves the in-use and target
	/// states as they are.
	/// </summary>
	public void ResetSelectedUnit()
	{
		selectedUnitInfoList_.Clear();
		if (menuParts_Icons_ != null && menuParts_Icons_.Count > 0)
		{
			foreach (MenuParts_IconUnit menuParts_Icon in menuParts_Icons_)
			{
				menuParts_Icon.SetSelectNumActivate(false);
			}
		}
		SetAllUnitIconChangeColor(Color.white);
	}

	public void SetEnableUI(bool flg)
	{
		objUIRoot_.SetActive(flg);
	}

	/// <summary>
	/// Drops every callback so no caller is invoked after teardown, then destroys the icons. When
	/// isFinalizeNewCheck_ is set, it records every server-side unit id as checked and saves, so
	/// the New markers are cleared on the next opening.
	/// </summary>
	public override void FinalizeParts()
	{
		buttonCB_choiceSort = null;
		selectMaxCB_ChoiceUnits = null;
		selectUnitCB_ChoiceUnit = null;
		selectUnitCB_ChoiceUnitTarget = null;
		buttonCB_UnitHolding = null;
		buttonCB_choiceSort = null;
		scrollUnitList_.ResetWidgets();
		EndMonsterSelectObject();
		if (isFinalizeNewCheck_)
		{
			UserUnit[] userUnit = GetServer_UserUnitMng.GetUserUnit();
			UserUnit[] array = userUnit;
			foreach (UserUnit userUnit2 in array)
			{
				LocalSaveData.Instance.updateCheckedUnitIdAdd(userUnit2.id);
			}
			LocalSaveData.Instance.save();
		}
	}
}
