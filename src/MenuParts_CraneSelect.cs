/*
 * Builds and drives a scrollable crane picker. Icons for the user's cranes are pooled, laid out in
 * a plain grid or under category headers, and tapped to select up to a configured number of
 * cranes. SetIconRepotison is the entry point after a sort change: it filters and name-sorts the
 * sort panel's data, loads the first batch through initIconRoutine and positions it, then hands
 * the rest to DeferrdIconLoadRoutine, which adds one icon every 0.02 seconds. CoroutineUpdate runs
 * every frame to detect long presses, refresh icon displays, alternate stat labels and track how
 * far category headers have filled. Taps go through MyOnClick, which keeps
 * craneData_SelectedCranes_ in pick order and reports through callbacks set with the Set methods.
 * Initialize must run first, since it creates the lists, tables and headers that most members use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// クレーン選択
public class MenuParts_CraneSelect : MenuPartsBase
{
	// セレクトボタン
    public delegate void ButtonCB();
	/// <summary>
	/// Receives the icon that was held long enough to enter hold mode; CoroutineUpdate fires it.
	/// </summary>
	public delegate void ButtonCB_CraneHoliding(MenuParts_IconCrane crane);
    // クレーン選択コールバック
	public delegate void SelectCraneCB();
	/// <summary>
	/// Fired instead of normal selection when the tapped crane's id equals the target uid set by
	/// SetTargetCrane.
	/// </summary>
	public delegate void SelectCraneTargetCB(Param.UserCrane crane);

	/// <summary>
	/// Fired from MyOnClick each time a tap ends with the selection count equal to
	/// selectCraneMaxNum_.
	/// </summary>
	public delegate void SelectMaxCB();

	/// <summary>
	/// Per-category state for the header-grouped layouts. Initialize builds one instance per
	/// header, SetIconRepotison resets them, and both loaders fill them as icons are created.
	/// </summary>
	public class SortCategoryInfo
	{
		public Transform	trans_;
		/// <summary>
		/// Transform of the inner table that icons are parented to; positions set by
		/// IconReposirtionEnableCategory are local to it.
		/// </summary>
		public Transform	uiTableTrans_;
		public UITable		uiTable_;
		/// <summary>
		/// Number of filtered cranes in this category, counted from the sort data before any icon
		/// exists; zero makes CategoryRepostion hide the header.
		/// </summary>
		public int			categoryDataNum_;
		/// <summary>
		/// Key matched against SortCraneData.categoryNum_: 0 to 5 for the TOTAL headers, 1 to 9
		/// plus 999 for the SKILL headers.
		/// </summary>
		public int			categoryNum_;
		/// <summary>
		/// Height of the header background widget, used when stacking categories vertically.
		/// </summary>
		public int			spriteSizeY_;
		/// <summary>
		/// Running grid index inside this category; the next icon goes to column index % columns
		/// and row index / columns.
		/// </summary>
		public int			repositionCountNum_;
		/// <summary>
		/// Icons actually loaded into this category so far, which can be fewer than
		/// categoryDataNum_ while deferred loading runs.
		/// </summary>
		public List<MenuParts_IconUnit>	iconList_;
	}

	/// <summary>
	/// One entry per selected crane, kept in pick order in craneData_SelectedCranes_.
	/// </summary>
	public class SelectedCraneInfo
	{
		public Param.UserCrane userCrane_;       // ユーザークレーン情報
		public MenuParts_IconCrane iconCrane_;   // クレーンのアイコン
		/// <summary>
		/// 1-based; ChangeSelectCraneNumber rewrites it so the numbers stay contiguous after a
		/// removal.
		/// </summary>
		public int selectNum_;                   // 何番目に選択されたか
	}

    // 長押し編集モードへの移行の限界時間
    private const float ONPRESS_ENABLE_TIME_MIN_ = 0.5f;
    /// <summary>
    /// A hold fires only while the accumulated press time is strictly between the minimum and this
    /// maximum, so it fires once, shortly after half a second.
    /// </summary>
    private const float ONPRESS_ENABLE_TIME_MAX_ = 1.0f;
	/// <summary>
	/// Movement limit in screen-normalized units, because positions are divided by screen width and
	/// height; 0.05 is five percent of the screen, and moving further cancels the hold.
	/// </summary>
	protected const float HOLD_DISABLE_MAGUNITUDE_ = 0.05f;

	/// <summary>
	/// Number of icons initIconRoutine creates before the remainder is left to
	/// DeferrdIconLoadRoutine.
	/// </summary>
	private const int  FIRST_LOAD_CRANE_NUM = 30;

	/// <summary>
	/// Period for refreshing icon displays and for switching stat labels between their two forms in
	/// CoroutineUpdate.
	/// </summary>
	private const float DRAW_PARAMETER_INTERVAL_SEC = 2f;

	protected Transform transform_ = null;
	/// <summary>
	/// Prefab that every crane icon is instantiated from; Initialize loads it once.
	/// </summary>
	private UnityEngine.Object hangItemBase_ = null;
    /// <summary>
    /// Pool of icon GameObjects, grown on demand and never shrunk; between sorts the entries are
    /// hidden rather than destroyed, so they can be reused by index.
    /// </summary>
    protected List<GameObject> iconObjects_;
	/// <summary>
	/// Icons currently in use, in load order; during loading, index i of this list corresponds to
	/// pooled object i.
	/// </summary>
	protected List<MenuParts_IconCrane> craneIcons_;

	protected UIDraggableCameraExtend	scrollView_;
	protected UIPanelCameraScroll		scrollPanel_;

	protected UITable defaultTable_;
	/// <summary>
	/// Header-grouped table for the TOTAL sort; Initialize creates it as a copy of skillTable_.
	/// </summary>
	protected UITable typeTable_;
	protected UITable skillTable_;
	protected List< SortCategoryInfo > categoryTypeList_;
	protected List< SortCategoryInfo > categorySkillList_;
	/// <summary>
	/// Local position of a category's inner table, taken from the first TOTAL header and used to
	/// reset inner tables after layout.
	/// </summary>
	private Vector3 tableLocalPosition_ = new Vector3();

	/// <summary>
	/// Zero or below means no target; MyOnClick and SetIconStatus compare crane ids against it.
	/// </summary>
	protected int craneUid_Target_;						// ターゲットのクレーンのuid
	/// <summary>
	/// Unless isEnableUsingCraneSelect_ is set, MyOnClick ignores taps on cranes in this list.
	/// </summary>
	protected List<Param.UserCrane> craneData_UsingCranes_;    // 使用中のクレーンのID
	protected List<SelectedCraneInfo> craneData_SelectedCranes_;   // 選択したクレーンのデータ
	protected Param.UserCrane craneData_MostRecentCrane_;      // 直近に選択したクレーンのデータ（コールバック用）
	protected MenuParts_IconCrane craneData_MostRecentIconCrane_;  // 直近に選択したアイコン（コールバック用）

	/// <summary>
	/// Values above 1 turn on numbered badges and graying; with exactly 1 the picker acts as a
	/// single choice.
	/// </summary>
	protected int selectCraneMaxNum_;                    // 選択クレーン可能な数
	protected bool isEnableUsingCraneSelect_ = false;    // 使用中のクレーンの選択が可能であるか
	protected int maxCranePossessionNum_;                // クレーンの最大所持者数
	protected MenuParts_IconCrane craneButtonHolding_;     // 長押しされているボタン
	/// <summary>
	/// Negative means no press is being tracked; MyOnPress starts it at one frame's delta time, and
	/// CoroutineUpdate adds time each frame.
	/// </summary>
	private float onPressEnableTimeCurrent_ = -1.0f;   // 長押しモードであるかの判定　押し下げられている間は経過時間を毎フレーム加算

	protected SelectMaxCB selectMaxCB_ChoiceCranes;            // 選択数最大到達時コールバック（アニメーション）
	protected SelectCraneCB selectCraneCB_ChoiceCrane;          // クレーン選択コールバック（選択処理）
	protected SelectCraneTargetCB selectCraneCB_ChoiceCraneTarget;    // クレーン拡張支援先選択コールバック
	protected ButtonCB_CraneHoliding buttonCB_CraneHolding;       // 長押し編集モードへの移行
	/// <summary>
	/// Set by OnButtonCB_SortButton and called from OnClick_Button_Sort.
	/// </summary>
	protected ButtonCB buttonCB_choiceSort;

	protected UITweener[]		scrollTweens_;

	protected UILabel			labelPossessionNum_;
	protected UILabel			labelSortOrderName_;

	protected TextMessage textMsg_ = null;

	public GameObject objUIRoot_;

	/// <summary>
	/// Set from the OmitLvMax argument in initIconRoutine; when true, max-level cranes are grayed
	/// and MyOnClick refuses them.
	/// </summary>
	private bool bCantSelectLvMax_;
	/// <summary>
	/// Filtered, name-sorted crane data for the current sort; DeferrdIconLoadRoutine continues
	/// through it from loadedCraneNum_.
	/// </summary>
	private MenuParts_CraneSortPanel.SortCraneData[] loadUserCrane_;
	/// <summary>
	/// Used two ways: as the next grid index for the default table in IconReposition, and as the
	/// running vertical offset while CategoryRepostion stacks headers.
	/// </summary>
	private int repositionNum_;
	/// <summary>
	/// Count of icons already created from loadUserCrane_, so the deferred loader resumes where
	/// initIconRoutine stopped.
	/// </summary>
	private int loadedCraneNum_;
	/// <summary>
	/// Header Y threshold computed by CoroutineUpdate; DeferrdIconLoadRoutine adds only headers
	/// above it to the scroll object list.
	/// </summary>
	private float categoryDeferrdLoadUnitLowPosY_;
	/// <summary>
	/// False while deferred loading is pending or running; OnEnable uses it to decide whether to
	/// restart the loader.
	/// </summary>
	private bool isDeferredLoadEnd_ = true;
	/// <summary>
	/// When true, FinalizeParts marks every owned crane as checked and saves; SetIconRepotison sets
	/// it back to true.
	/// </summary>
	public bool isFinalizeNewCheck_ = true;
	/// <summary>
	/// Pointer position normalized to 0..1 of the screen, captured at press time and compared with
	/// nowMousePos_ to cancel a hold.
	/// </summary>
	private Vector3 prevMousePos_ = Vector3.zero;
	private Vector3 nowMousePos_ = Vector3.zero;

    public MenuParts_CraneSelect()
    {
    }

	public int targetCraneUid
	{
		get { return craneUid_Target_; }
	}

	/// <summary>
	/// Unity stops a GameObject's coroutines when it is deactivated. Re-enabling therefore restarts
	/// the deferred loader if it had not finished, and always restarts the per-frame update loop.
	/// </summary>
	protected virtual void OnEnable()
	{
		if (!isDeferredLoadEnd_)
		{
			StopCoroutine("DeferrdIconLoadRoutine");
			StartCoroutine("DeferrdIconLoadRoutine");
		}
		requestStartCoroutine();
	}

	// 選択可能なクレーンの最大数に到達しているか
	public bool IsSelectedCraneMax()
	{
		if (null == craneData_SelectedCranes_)
			return false;
		// Returns false when the list does not exist; otherwise true only when the count equals
		// selectCraneMaxNum_.
		return craneData_SelectedCranes_.Count == selectCraneMaxNum_;
	}

    public override void Initialize()
    {
        // Guarded by isInit_, so repeated InitializeParts calls reuse the same tables, headers and
        // lists.
        if(isInit_ == true) { return; }

        textMsg_ = TextMessage.Instance;
		transform_ = base.transform;
		hangItemBase_ = Resources.Load ("Prefabs/GUI/Menu/hang_item_01");

        // カウンター初期化
		iconObjects_ = new List<GameObject>();

        craneIcons_ = new List<MenuParts_IconCrane>();

		scrollView_ = transform_.Find("View_Camera").GetComponent<UIDraggableCameraExtend>();
		scrollPanel_ = transform_.Find("ScrollCameraPanel").GetComponent<UIPanelCameraScroll>();

		defaultTable_ = transform_.Find("ScrollCameraPanel/Draggable").GetComponent<UITable>();
		skillTable_ = transform_.Find("ScrollCameraPanel/Draggable_Skill").GetComponent<UITable>();
		// Cloned before the SKILL headers are added below, so the copy starts with only what
		// skillTable_ held at this point; it is then placed at the same local position.
		typeTable_ = NGUITools.AddChild(defaultTable_.transform.parent.gameObject, skillTable_.gameObject).GetComponent<UITable>();
		typeTable_.transform.localPosition = skillTable_.transform.localPosition;

		scrollView_.Init();

		categoryTypeList_ = new List<SortCategoryInfo>();
		categorySkillList_ = new List<SortCategoryInfo>();
		{
			// One header prefab serves both layouts; each instance holds a title label, a
			// background widget and an inner Draggable table.
			var objSortCategory = Resources.Load ("Prefabs/GUI/Menu/monster_list_sort_skill") as GameObject;

			// 総合力用スプライトの生成.
			for( int i = 0; i < 6; ++i )
			{
				// Six headers for the TOTAL sort, with category numbers 0 to 5 and titles from
				// messages 4361 to 4366.
				GameObject obj = NGUITools.AddChild( typeTable_.gameObject, objSortCategory );
				SortCategoryInfo categoryInfo = new SortCategoryInfo();
				categoryInfo.trans_				= obj.transform;
				categoryInfo.uiTable_			= obj.transform.Find("Draggable").GetComponent<UITable>();
				categoryInfo.uiTableTrans_		= categoryInfo.uiTable_.transform;
				categoryInfo.categoryNum_		= i;
				categoryInfo.categoryDataNum_	= 0;
				categoryInfo.iconList_			= new List<MenuParts_IconUnit>();
				categoryInfo.repositionCountNum_= 0;
				categoryInfo.spriteSizeY_		= obj.transform.Find("Skill_Name/Background").GetComponent<UIWidget>().height;
				// Names are zero-padded to three digits, so 3 becomes 003 and ordering by name
				// matches numeric order.
				obj.name = i.ToString("D3");
				obj.transform.Find("Skill_Name/Skill_Name_Label").GetComponent<UILabel>().text = textMsg_.getMessage( 4361 + i );
				categoryTypeList_.Add( categoryInfo );				
			}
			tableLocalPosition_ = categoryTypeList_[ 0 ].uiTableTrans_.localPosition;

			Utility.setLayerChildAll( typeTable_.gameObject, GUICollider.eUI_PanelList.NGUIFrontUI_ViewScroll.ToString( ));

			// HABET用スプライトの生成.
			for( int i = 0; i <= 9; ++i )
			{
				// Ten SKILL headers. i = 0 becomes category 999 with message 4400; i = 1 to 9
				// become categories 1 to 9 with messages 4401 to 4409.
				GameObject obj = NGUITools.AddChild( skillTable_.gameObject, objSortCategory );
				SortCategoryInfo categoryInfo = new SortCategoryInfo();
				categoryInfo.trans_				= obj.transform;
				categoryInfo.uiTable_			= obj.transform.Find("Draggable").GetComponent<UITable>();
				categoryInfo.uiTableTrans_		= categoryInfo.uiTable_.transform;
				categoryInfo.categoryDataNum_	= 0;
				categoryInfo.iconList_			= new List<MenuParts_IconUnit>();
				categoryInfo.repositionCountNum_= 0;
				categoryInfo.spriteSizeY_		= obj.transform.Find("Skill_Name/Background").GetComponent<UIWidget>().height;

				// HABET表記はソートに関係ないので最初からアクティブにしておく。
				if (i == 0)
				{
					categoryInfo.categoryNum_ = 999;
					obj.name = "999";
					obj.transform.Find("Skill_Name/Skill_Name_Label").GetComponent<UILabel>().text = textMsg_.getMessage( 4400 );
				}
				else
				{
					categoryInfo.categoryNum_ = i;
					obj.name = i.ToString("D3");
					obj.transform.Find("Skill_Name/Skill_Name_Label").GetComponent<UILabel>().text = textMsg_.getMessage( 4400 + i );
				}
				categorySkillList_.Add( categoryInfo );
			}
			// Sorting by category number moves the 999 header from first to last, which is the
			// order CategoryRepostion stacks the headers in.
			categorySkillList_.Sort((a, b) => { return a.categoryNum_ - b.categoryNum_; });
			Utility.setLayerChildAll( skillTable_.gameObject, GUICollider.eUI_PanelList.NGUIFrontUI_ViewScroll.ToString( ));
		}

		craneData_SelectedCranes_ = new List<SelectedCraneInfo>();
		craneData_UsingCranes_ = new List<Param.UserCrane>();
		
		// All tweeners on the scroll panel; StartScrollTween and EndScrollTween play them by group
		// name.
		scrollTweens_ = transform_.Find( "ScrollCameraPanel" ).GetComponents<UITweener>();
		labelPossessionNum_ = transform_.Find("UI/Under/Num/Info_Label").GetComponent<UILabel>();
		labelSortOrderName_ = transform_.Find("UI/Top/Sort_Window/SortOrder_Label").GetComponent<UILabel>();

		Utility.setupButton(transform_.Find("UI/Top/Sort_Window/Button_Sort").gameObject, true, eButtonTrigger.Click, this);

		objUIRoot_ = transform_.FindChild("UI").gameObject;

		isInit_ = true;
    }

	public List<MenuParts_IconCrane> getCraneIcons()
	{
		return craneIcons_;
	}

	/// <summary>
	/// Rebuilds the whole list for a sort order. It shows only the table for orderIndex and
	/// deactivates all pooled icons. It stops both coroutines, resets the category counters, and
	/// filters and name-sorts the data. It then loads the first batch, places it, and waits one
	/// frame. Finally it shows the icons, refreshes labels and status, rebuilds the scroll object
	/// list, and starts the deferred loader for the rest.
	/// </summary>
	public IEnumerator SetIconRepotison(int orderIndex = 0)
	{
		MenuParts_CraneSortPanel.SortCraneData[] userCraneDatas = MenuParts_CraneSortPanel.sortedCraneDatas;
		List<MenuParts_CraneSortPanel.SortCraneData> userCranes_ = new List<MenuParts_CraneSortPanel.SortCraneData>();
		Hashtable args = new Hashtable();
		isFinalizeNewCheck_ = true;

		typeTable_.gameObject.SetActive(orderIndex == (int)MenuParts_CraneSortPanel.eSortIndex.TOTAL);
		skillTable_.gameObject.SetActive(orderIndex == (int)MenuParts_CraneSortPanel.eSortIndex.SKILL);
		defaultTable_.gameObject.SetActive(orderIndex != (int)MenuParts_CraneSortPanel.eSortIndex.TOTAL && orderIndex != (int)MenuParts_CraneSortPanel.eSortIndex.SKILL);

		foreach(MenuParts_IconCrane ic in craneIcons_)
		{
			ic.SetDrawIcon(false);
		}

		repositionNum_ = 0;
		categoryDeferrdLoadUnitLowPosY_ = 0f;

		isDeferredLoadEnd_ = false;
		StopCoroutine("DeferrdIconLoadRoutine");
		StopCoroutine("CoroutineUpdate");
		ResetScrollIcon();
		// Clearing here makes initIconRoutine rebuild the list from index 0, matching pooled
		// object i.
		craneIcons_.Clear();

		// Category counters are reset only for the grouped layouts; the default grid relies on
		// repositionNum_ alone.
		if (orderIndex == (int)MenuParts_CraneSortPanel.eSortIndex.TOTAL
			|| orderIndex == (int)MenuParts_CraneSortPanel.eSortIndex.SKILL)
		{
			foreach (SortCategoryInfo categoryInfo in categoryTypeList_)
			{
				categoryInfo.iconList_.Clear();
				categoryInfo.categoryDataNum_ = 0;
				categoryInfo.repositionCountNum_ = 0;
			}
			foreach (SortCategoryInfo categoryInfo in categorySkillList_)
			{
				categoryInfo.iconList_.Clear();
				categoryInfo.categoryDataNum_ = 0;
				categoryInfo.repositionCountNum_ = 0;
			}
		}

		// Sorted in place by sortName_ using string.Compare, which is culture-sensitive.
		System.Array.Sort(userCraneDatas, (a, b) => { return string.Compare( a.sortName_, b.sortName_ );});	// 名前でソート

		// Only entries flagged isSortOrderClear_ are kept. For each kept entry with a non-negative
		// category that matches a header, that header's categoryDataNum_ grows by one.
		foreach (MenuParts_CraneSortPanel.SortCraneData userCraneData in userCraneDatas)
		{
			if (userCraneData.isSortOrderClear_)
			{
				userCranes_.Add(userCraneData);

				if (0 <= userCraneData.categoryNum_)
				{
					List< SortCategoryInfo > categoryList = getCategoryInfoList(orderIndex);
					SortCategoryInfo info = categoryList.Find(a => a.categoryNum_ == userCraneData.categoryNum_);
					if (info != null)
					{
						info.categoryDataNum_++;
					}
				}
			}
		}

		// Kept for the deferred loader, which continues from loadedCraneNum_ after
		// initIconRoutine.
		loadUserCrane_ = userCranes_.ToArray();

		args.Add("UserCranes", userCranes_.ToArray());	// クレーン一覧

		// The object is forced active for the nested coroutine, since Unity will not start a
		// coroutine on an inactive GameObject, and its previous state is restored afterward.
		bool isActiveSelf = gameObject.activeSelf;	
		gameObject.SetActive(true);
		yield return StartCoroutine(initIconRoutine(args));
		gameObject.SetActive(isActiveSelf);
		if (orderIndex == (int)MenuParts_CraneSortPanel.eSortIndex.TOTAL
			|| orderIndex == (int)MenuParts_CraneSortPanel.eSortIndex.SKILL)
		{
			List<SortCategoryInfo> categoryList = getCategoryInfoList(orderIndex);

			// Icons loaded so far are moved into their category's inner table and laid out in that
			// category's grid.
			foreach(SortCategoryInfo info in categoryList)
			{
				if (info.iconList_ == null || info.iconList_.Count == 0)
				{
					continue;
				}

				for(int i = 0; i < info.iconList_.Count; i++)
				{
					Utility.setParent( info.iconList_[ i ].gameObject, info.uiTableTrans_, false );
					IconReposirtionEnableCategory(info.iconList_[i], info);
				}
			}

			// Headers are stacked only after all icons are placed; repositionNum_ was reset to 0
			// above and now accumulates the vertical offset.
			foreach (SortCategoryInfo info in categoryList)
			{
				CategoryRepostion(info, getCategoryInfoRootTable(orderIndex));
			}
		}
		else
		{
			// Default layout: every loaded icon goes into one grid, indexed by repositionNum_.
			foreach (MenuParts_IconCrane icon in craneIcons_)
			{
				Utility.setParent( icon.gameObject, defaultTable_.transform, false );
				IconReposition(icon);
			}

			Utility.setLayerChildAll( defaultTable_.gameObject, GUICollider.eUI_PanelList.NGUIFrontUI_ViewScroll.ToString( ));
		}

		yield return null;

		foreach (MenuParts_IconCrane ic in craneIcons_)
		{
			ic.SetDrawIcon(true);
			SetIconLabel( ic, orderIndex );
			SetIconStatus( ic );
		}

		{
			// The scroll view receives every visible, non-empty header background and every loaded
			// icon, then resets to its start position.
			List<GameObject> activeObj = new List<GameObject>();

			if (orderIndex == (int)MenuParts_CraneSortPanel.eSortIndex.TOTAL
				|| orderIndex == (int)MenuParts_CraneSortPanel.eSortIndex.SKILL)
			{
				List<SortCategoryInfo> categoryList = getCategoryInfoList(orderIndex);
				foreach (SortCategoryInfo category in categoryList)
				{
					if (category.trans_.gameObject.activeSelf && 0 < category.categoryDataNum_)
					{
						GameObject obj = category.trans_.FindChild("Skill_Name/Background").gameObject;
						activeObj.Add(obj);
					}
				}
			}

			foreach (MenuParts_IconCrane iconObj in craneIcons_)
			{
				activeObj.Add(iconObj.gameObject);
			}

			scrollView_.UpdateScrollObj(activeObj.ToArray());
			scrollView_.ResetPosition(true);
			scrollPanel_.SetDirty();	// SortButtonを押してもViewportが正しい位置に移動しないので追加
		}

		labelSortOrderName_.text = textMsg_.getMessage( MenuParts_CraneSortPanel.GetSortNameMessageID() );

		// The remaining cranes, from loadedCraneNum_ onward, load in the background; the update
		// loop is restarted because it reads the sort order only when it starts.
		isDeferredLoadEnd_ = false;
		StopCoroutine("DeferrdIconLoadRoutine");
		StartCoroutine("DeferrdIconLoadRoutine");
		requestStartCoroutine();
	}

	/// <summary>
	/// Shows only the inner tables that have at least one active child and asks those to
	/// reposition. It then waits one frame, resets every inner table to tableLocalPosition_, and
	/// repositions the outer table.
	/// </summary>
	private IEnumerator repositionTable(UITable table, List<UITable> tableList)
	{
		foreach( UITable t in tableList )
		{
			bool	activeChild = false;

			foreach (Transform it in t.transform)
			{
				if( it.gameObject.activeSelf)
				{
					activeChild = true;
					break;
				}
			}

			t.transform.parent.gameObject.SetActive( activeChild );
			t.repositionNow = activeChild;
		}

		yield return null;

		foreach( UITable t in tableList )
		{
			t.transform.localPosition = tableLocalPosition_;
		}

		table.repositionNow = true;
	}

	/// <summary>
	/// Places the icon in the default table's grid at index repositionNum_, then advances the
	/// index. Example with 5 columns, width 100 and padding.x 10: index 7 gives column 2 and row 1,
	/// so x = 2 * 110 + 50 = 270 and y = -(height + padding.y).
	/// </summary>
	private void IconReposition(MenuParts_IconCrane icon)
	{
		Transform	t		= icon.transform;
		Vector3		pos		= Vector3.zero;
		UIWidget	widget	= icon.GetComponent<UIWidget>();

		pos.x = ( repositionNum_ % defaultTable_.columns ) * ( widget.width + defaultTable_.padding.x ) + widget.width * 0.5f;
		pos.y = ( repositionNum_ / defaultTable_.columns ) * ( widget.height + defaultTable_.padding.y ) * -1f;
		pos.z = 0.0f;

		t.localPosition	= pos;

		++repositionNum_;
	}

	/// <summary>
	/// Same grid formula as IconReposition, but indexed by the category's own repositionCountNum_
	/// and using its inner table's columns and padding.
	/// </summary>
	private void IconReposirtionEnableCategory(MenuParts_IconUnit icon, SortCategoryInfo categoryInfo)
	{
		Transform	t		= icon.transform;
		Vector3		pos		= new Vector3();
		UIWidget	widget	= icon.GetComponent<UIWidget>();

		pos.x = ( categoryInfo.repositionCountNum_ % categoryInfo.uiTable_.columns ) * ( widget.width + categoryInfo.uiTable_.padding.x ) + widget.width * 0.5f;
		pos.y = ( categoryInfo.repositionCountNum_ / categoryInfo.uiTable_.columns ) * ( widget.height + categoryInfo.uiTable_.padding.y ) * -1f;
		pos.z = 0.0f;

		t.localPosition = pos;
		
		categoryInfo.repositionCountNum_++;
	}

	/// <summary>
	/// Hides a category with no data and returns without moving repositionNum_. Otherwise it puts
	/// the header at y = repositionNum_ + padding.y and lowers repositionNum_ by the header height
	/// plus 113 per row of icons.
	/// </summary>
	private void CategoryRepostion(SortCategoryInfo categoryInfo, UITable categoryRootTable)
	{
		if( categoryInfo.categoryDataNum_ == 0)
		{
			if (categoryInfo.trans_.gameObject.activeSelf)
			{
				categoryInfo.trans_.gameObject.SetActive(false);
			}
			return;
		}
		else if ( !categoryInfo.trans_.gameObject.activeSelf)
		{
			categoryInfo.trans_.gameObject.SetActive(true);
		}

		Vector3			pos		= Vector3.zero;
		pos.x = categoryInfo.trans_.localPosition.x;
		pos.y = repositionNum_ + categoryRootTable.padding.y;
		
		categoryInfo.trans_.localPosition	= pos;
		categoryInfo.uiTableTrans_.localPosition = tableLocalPosition_;

		// 縦方向に必要なアイコンユニットの数 / 一行のユニット数
		// 1ユニット余っている場合に 1 を足してユニットの総数を算出ー＞なるべく定数の値を小さくしてパフォーマンス向上
		int heightUnitNum = (categoryInfo.categoryDataNum_ / categoryInfo.uiTable_.columns);
		// Rounds up: 7 icons in 5 columns give 7 / 5 = 1, plus 1 for the remainder, so 2 rows.
		heightUnitNum += (categoryInfo.categoryDataNum_ % categoryInfo.uiTable_.columns) == 0 ? 0 : 1;

		// Example: a header height of 40 with 2 rows lowers repositionNum_ by 40 + 226 = 266, so
		// the next header starts that far below.
		repositionNum_ += -categoryInfo.spriteSizeY_ + ( -(heightUnitNum * 113) );
	}

///////////////////////
	private IEnumerator DeferrdIconLoadRoutine()
	{
		// Creates the icons initIconRoutine did not, one per iteration with a 0.02 second pause,
		// reusing pooled objects by index. Each icon is set up like the first batch but placed
		// immediately: into its category grid for TOTAL and SKILL, or the default grid otherwise.
		// The sort order is read once at start, so a new order needs a restart, as
		// SetIconRepotison does.
		int sortOrder = MenuParts_CraneSortPanel.GetOrderIndex();

		List<GameObject> activeObj = new List<GameObject>();
		// Capacity is reserved for one entry per crane; the list is cleared and refilled on every
		// iteration below.
		activeObj.Capacity = loadUserCrane_.Length;
		if(sortOrder == (int)MenuParts_CraneSortPanel.eSortIndex.TOTAL
			|| sortOrder == (int)MenuParts_CraneSortPanel.eSortIndex.SKILL)
		{
			List<SortCategoryInfo> categoryList = getCategoryInfoList(sortOrder);
			foreach (SortCategoryInfo info in categoryList)
			{
				if (info.trans_.gameObject.activeSelf
					&& 0 < info.categoryDataNum_)
				{
					GameObject obj = info.trans_.FindChild("Skill_Name/Background").gameObject;
					activeObj.Add(obj);
				}
			}
		}

		for(int i = loadedCraneNum_; i < loadUserCrane_.Length; i++)
		{
			// Past the pool's end a new object is instantiated and appended; otherwise the pooled
			// object at index i is reactivated and drawn again.
			GameObject obj = null;
			MenuParts_IconCrane icon = null;
			activeObj.Clear();
			
			// オブジェクトが存在しない場合は新たに生成
			if(i >= iconObjects_.Count)
			{
				// アイコンをつくる
				obj = Instantiate (hangItemBase_) as GameObject;
				icon = obj.AddComponent<MenuParts_IconCrane>();
				iconObjects_.Add(obj);
			}
			// オブジェクトが存在する場合は参照する
			else
			{
				obj = iconObjects_[i];
				icon = obj.GetComponent<MenuParts_IconCrane>();
				obj.SetActive(true);

				icon.SetDrawIcon(true);
			}
			icon.EnableButtonCollider(true);

			Hashtable args = new Hashtable();
			args.Add("UserCrane", loadUserCrane_[i].userCrane_); // 引数１：クレーン情報

			icon.InitializeParts(args);

			// レイヤー再設定
			if( obj.layer != LayerMask.NameToLayer( GUICollider.eUI_PanelList.NGUIFrontUI_ViewScroll.ToString( ) ) )
			{
				// The root and all its children are moved to the scroll layer only when the root
				// is on another layer.
				Utility.setLayer( obj, GUICollider.eUI_PanelList.NGUIFrontUI_ViewScroll.ToString( ) );
				Utility.setLayerChildAll(obj, GUICollider.eUI_PanelList.NGUIFrontUI_ViewScroll.ToString());
			}


			// ドラッグ禁止されていることがあるので付け直す
			UIDragCamera dc = icon.GetButtonObject().GetComponent<UIDragCamera>();
			// A UIDragCamera bound to scrollView_ is added if missing, and any UIDragScrollView is
			// destroyed immediately, so dragging an icon goes to the camera-based scroll view.
			if (dc == null)
			{
				dc = icon.GetButtonObject().AddComponent<UIDragCamera>();
				dc.draggableCamera = scrollView_;
			}
			DestroyImmediate(icon.GetButtonObject().GetComponent<UIDragScrollView>());

			// The button is registered for click, press and release, with this component as the
			// receiver.
			Utility.setupButtonWithArgument( icon.GetButtonObject(), true, eButtonTrigger.Click, this, null );
			Utility.setupButtonWithArgument( icon.GetButtonObject(), true, eButtonTrigger.Press, this, null );
			Utility.setupButtonWithArgument( icon.GetButtonObject(), true, eButtonTrigger.Release, this, null );

			// The New badge comes from local save data, and the Using badge from the preset check
			// in the crane manager.
			icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New, LocalSaveData.Instance.checkNewCraneId(loadUserCrane_[i].userCrane_.id));
			icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Using, GetServer_UserCraneMng.IsPrisetCrane(loadUserCrane_[i].userCrane_.id));

			if (sortOrder == (int)MenuParts_CraneSortPanel.eSortIndex.TOTAL
				|| sortOrder == (int)MenuParts_CraneSortPanel.eSortIndex.SKILL)
			{
				List<SortCategoryInfo> categoryList = getCategoryInfoList(sortOrder);
				// Icons whose category number matches no header are neither parented nor
				// positioned here.
				SortCategoryInfo info = categoryList.Find(a => a.categoryNum_ == loadUserCrane_[i].categoryNum_);

				if (info != null)
				{
					Utility.setParent( icon.gameObject, info.uiTableTrans_, false );
					IconReposirtionEnableCategory(icon, info);
					info.iconList_.Add(icon);

					// Only headers above categoryDeferrdLoadUnitLowPosY_ are collected; in local
					// Y, higher values are further up the list.
					foreach (SortCategoryInfo category in categoryList)
					{
						if (category.trans_.gameObject.activeSelf
							&& 0 < category.categoryDataNum_)
						{
							if(category.trans_.localPosition.y > categoryDeferrdLoadUnitLowPosY_)
							{
								GameObject objCategory = category.trans_.FindChild("Skill_Name/Background").gameObject;
								activeObj.Add(objCategory);

							}
						}
					}
				}
			}
			else
			{
				Utility.setParent( obj, defaultTable_.transform, false );
				IconReposition(icon);
			}
			SetIconLabel( icon, sortOrder, false );
			SetIconStatus( icon );
			SetIconSelectMaxCalcColor( icon );

			// クレーンが必要な場合のみ表示
			if (selectCraneMaxNum_ > 1)
			{
				// 選択番号表示設定
				SelectedCraneInfo selectInfo = craneData_SelectedCranes_.Find(a => a.userCrane_.id == icon.getUserCrane().id);
				// A crane already selected gets its badge back, and its selection entry is
				// re-pointed at this icon, because icons are rebuilt on each sort.
				if (null != selectInfo)
				{
					icon.SetSelectNumActivate( true );
					icon.SetSelectNumNumber(selectInfo.selectNum_);
					// 選択番号とアイコンの紐付け
					selectInfo.iconCrane_ = icon;
					selectInfo.userCrane_ = icon.getUserCrane();
				}
				else
				{
					icon.SetSelectNumActivate( false );
				}
			}
			// In multi-select mode, target, in-use and locked cranes are grayed after
			// SetIconSelectMaxCalcColor has set the base color.
			if (selectCraneMaxNum_ > 1)
			{
				if (icon.IsStateTarget() || icon.IsStateUsing() || icon.getUserCrane().is_lock == 1)
				{
					icon.SetIconSpriteColor(Color.gray);
				}
			}
			craneIcons_.Add(icon);

			// The scroll object list is rebuilt from the qualifying headers and all icons loaded
			// so far, and the content size is recomputed, so the scrollable range grows with each
			// icon.
			foreach (MenuParts_IconCrane iconObj in craneIcons_)
			{
				activeObj.Add(iconObj.gameObject);
			}
			loadedCraneNum_++;

			activeObj.Add(icon.gameObject);

			scrollView_.UpdateScrollObj(activeObj.ToArray());
			scrollView_.UpdateContentSize( true );
			scrollPanel_.SetDirty();    // SortButtonを押してもViewportが正しい位置に移動しないので追加

			yield return new WaitForSeconds(0.02f); // アイコン位置調整の為リポジションを挟む
		}
		// Set only when the loop finishes; if the coroutine is stopped early, the flag stays false
		// and OnEnable resumes loading.
		isDeferredLoadEnd_ = true;
		Debug.Log("========遅延読込終了!========");
		yield break;
	}
///////////////////////
	// 選択クレーンのリセット
	public virtual void ResetSelectedCrane()
	{
		// クレーン選択数をクリア
		craneData_SelectedCranes_.Clear();

		// Hides the badge on every loaded icon, then returns all colors to white, with the usual
		// gray overrides from SetAllUnitIconChangeColor.
		for (int i = 0; i < craneIcons_.Count; ++i )
		{
			SwitchCraneSelect(craneIcons_[i], false, 0);
		}

		SetAllUnitIconChangeColor( Color.white );
	}

	// クレーンの表示数設定
	public void SetIconNum(int num)
	{
		// Message 3101 has two control codes: 1 becomes the shown count and 2 the possession limit
		// read in initIconRoutine.
		string tmpMessage = textMsg_.getMessage(3101);
		labelPossessionNum_.text = textMsg_.castCtrlCode( textMsg_.castCtrlCode(tmpMessage, 1, num.ToString()), 2, maxCranePossessionNum_.ToString() );
	}

	// @param args 引数
	public override IEnumerator InitializeParts(Hashtable args)
	{
        // Only prepares the component; no icons exist until SetIconRepotison runs.
        Initialize();

		yield break;
	}

	// 終了処理
	public override void FinalizeParts()
	{
		// コールバックのリリース
		buttonCB_choiceSort = null;
		buttonCB_CraneHolding = null;
		selectCraneCB_ChoiceCraneTarget = null;
		selectCraneCB_ChoiceCrane = null;
		selectMaxCB_ChoiceCranes = null;

		// Pooled objects are moved back under the default table and hidden rather than destroyed,
		// so a later SetIconRepotison can reuse them.
		foreach (GameObject obj in iconObjects_)
		{
			Utility.setParent( obj, defaultTable_.transform, false );

			// 非表示にする
			obj.SetActive(false);
		}

		craneUid_Target_ = 0;

		craneIcons_.Clear();

        scrollView_.ResetWidgets();

		// Marks every crane the user owns as checked through LocalSaveData, then saves once after
		// the loop.
		if (isFinalizeNewCheck_)
		{
			Param.UserCrane[] userCraneList = GetServer_UserCraneMng.GetUserCrane( );
			
			foreach (Param.UserCrane userCrane in userCraneList)
			{
				LocalSaveData.Instance.updateCheckedCraneIdAdd( userCrane.id, false );
			}
			LocalSaveData.Instance.save();
        }
	}

	/// <summary>
	/// Creates or reuses pooled icons for the first FIRST_LOAD_CRANE_NUM entries of the UserCranes
	/// array, or fewer if the array is shorter, yielding a frame after every fifth icon. It does
	/// not position icons; SetIconRepotison does that afterward. A missing UserCranes key ends the
	/// routine before anything changes.
	/// </summary>
	private IEnumerator initIconRoutine(Hashtable args)
	{
		if (args == null)
        {
			args = new Hashtable();
        }

		MenuParts_CraneSortPanel.SortCraneData[] userCranes_;

        // 引数から取得
        if (args.ContainsKey("UserCranes"))
        {
			userCranes_ = (MenuParts_CraneSortPanel.SortCraneData[])args["UserCranes"];
        }
		else
		{
			yield break;
		}

		int sortOrder = MenuParts_CraneSortPanel.GetOrderIndex();

		bCantSelectLvMax_ = false;
		// Only the presence of the key matters; its value is never read.
		if (args.ContainsKey("OmitLvMax"))
		{
			bCantSelectLvMax_ = true;
		}

		objUIRoot_.SetActive(true);

		int yieldCount = 0;
		// Reset here so DeferrdIconLoadRoutine later starts right after this batch.
		loadedCraneNum_ = 0;

		// Example: with 12 cranes all 12 load here; with 80 cranes 30 load here and 50 are left
		// for the deferred loader.
		int loopNum = FIRST_LOAD_CRANE_NUM > userCranes_.Length ? userCranes_.Length : FIRST_LOAD_CRANE_NUM;

		for (int i = 0; i < loopNum; i++)
		{
			GameObject obj = null;
			MenuParts_IconCrane icon = null;
			// オブジェクトが存在しない場合は新たに生成
			if (i >= iconObjects_.Count)
			{
				// アイコンをつくる
				obj = Instantiate (hangItemBase_) as GameObject;
				Utility.setParent( obj, defaultTable_.transform, false );
				icon = obj.AddComponent<MenuParts_IconCrane>();
				iconObjects_.Add(obj);
			}
			// オブジェクトが存在する場合は参照する
			else
			{
				obj = iconObjects_[i];
				icon = obj.GetComponent<MenuParts_IconCrane>();
			}
			obj.SetActive(true);
			// Added in index order, so craneIcons_[i] is this icon when the state badges are set
			// below.
			craneIcons_.Add(icon);

			icon.EnableButtonCollider(true);

			// The same Hashtable is passed to every icon, with UserCrane overwritten each time.
			args["UserCrane"] = userCranes_[i].userCrane_; // 引数１：クレーン情報

			icon.InitializeParts(args);

			// クレーンが必要な場合のみ表示
			if (selectCraneMaxNum_ > 1)
			{
				// 選択番号表示設定
				SelectedCraneInfo selectInfo = craneData_SelectedCranes_.Find(a => a.userCrane_.id == icon.getUserCrane().id);
				if (null != selectInfo)
				{
					icon.SetSelectNumActivate( true );
					icon.SetSelectNumNumber(selectInfo.selectNum_);
					// 選択番号とアイコンの紐付け
					selectInfo.iconCrane_ = icon;
					selectInfo.userCrane_ = icon.getUserCrane();
				}
			}

			// レイヤー再設定
			if (obj.layer != LayerMask.NameToLayer(GUICollider.eUI_PanelList.NGUIFrontUI_ViewScroll.ToString()))
			{
				// Moves the whole default table's subtree, not just this icon, onto the scroll
				// layer.
				Utility.setLayerChildAll(defaultTable_.gameObject, GUICollider.eUI_PanelList.NGUIFrontUI_ViewScroll.ToString());
			}

			// ドラッグ禁止されていることがあるので付け直す
			UIDragCamera dc = icon.GetButtonObject().GetComponent<UIDragCamera>();
			if (dc == null)
			{
				dc = icon.GetButtonObject().AddComponent<UIDragCamera>();
				dc.draggableCamera = scrollView_;
			}
			DestroyImmediate(icon.GetButtonObject().GetComponent<UIDragScrollView>());

			// Each icon object is named after its crane's sortName_.
			icon.name = userCranes_[i].sortName_;

   			Utility.setupButtonWithArgument(icon.GetButtonObject(), true, eButtonTrigger.Click, this, null);
			Utility.setupButtonWithArgument(icon.GetButtonObject(), true, eButtonTrigger.Press, this, null );
			Utility.setupButtonWithArgument(icon.GetButtonObject(), true, eButtonTrigger.Release, this, null );

			craneIcons_[i].SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New, LocalSaveData.Instance.checkNewCraneId(userCranes_[i].userCrane_.id));
			craneIcons_[i].SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Using, GetServer_UserCraneMng.IsPrisetCrane(userCranes_[i].userCrane_.id));

			if (sortOrder == (int)MenuParts_CraneSortPanel.eSortIndex.TOTAL
				|| sortOrder == (int)MenuParts_CraneSortPanel.eSortIndex.SKILL)
			{
				List<SortCategoryInfo> categoryList = getCategoryInfoList(sortOrder);
				SortCategoryInfo info = categoryList.Find(a => a.categoryNum_ == userCranes_[i].categoryNum_);
				// In grouped layouts the icon is only recorded in its category list here;
				// parenting and positioning happen later in SetIconRepotison.
				if (info != null)
				{
					info.iconList_.Add(icon);
				}
			}

			loadedCraneNum_++;
			++yieldCount;
			// Yields after icons 5, 10, 15 and so on, spreading creation over several frames.
			if (0 == yieldCount % 5)
				yield return null;
		}

		// The possession label counts every crane in the list, including those loaded later.
		int craneNum = userCranes_.Length;
		maxCranePossessionNum_ = GetServer_UserDataMng.GetUserData().crane_max;

		SetIconNum( craneNum );
	}

	//
	// 表示演出開始
	//
	public IEnumerator StartScrollTween()
	{
		// Input stays blocked from the first frame until every out tweener has stopped playing.
		Input.enable = false;
		NGUITweenUtility.Play( scrollTweens_, "out" );

		while( NGUITweenUtility.IsPlaying( scrollTweens_, "out" ) )
		{
			yield return null;
		}

		Input.enable = true;
	}

	//
	// 非表示演出開始
	//
	public IEnumerator EndScrollTween()
	{
		// Same as StartScrollTween, but plays the in group.
		Input.enable = false;
		NGUITweenUtility.Play( scrollTweens_, "in" );

		while( NGUITweenUtility.IsPlaying( scrollTweens_, "in" ) )
		{
			yield return null;
		}

		Input.enable = true;
	}

///////////////////////////////////////////////////////////////////////////////////
	public void requestStartCoroutine()
	{
		// Stopping first keeps a single update loop running; both calls use the string form
		// because StopCoroutine by name only stops coroutines started by name.
		StopCoroutine("CoroutineUpdate");
		StartCoroutine("CoroutineUpdate");
	}

	protected IEnumerator CoroutineUpdate()
	{
		// Runs every frame until stopped. In order, it times long presses, refreshes displays
		// every DRAW_PARAMETER_INTERVAL_SEC, alternates labels for sort indices 4 to 8, and, while
		// deferred loading runs in a grouped layout, computes the header threshold.
		float	iconH = 0f;
		int		sortOrder	= MenuParts_CraneSortPanel.GetOrderIndex();
		List<SortCategoryInfo> categoryList = null;	// 総合力ソート以外のときはnull
///////////// 中央にあるアイコンのアップデート/////////////////
		float nowTime = WWWManager.Instance.GetAppStartUpElapseSec();
		float prevTime = nowTime;
		float accumulateTime = 0;
		while (true)
		{
			float old_accumulateTime = accumulateTime;
			prevTime = nowTime;
			nowTime = WWWManager.Instance.GetAppStartUpElapseSec();
			accumulateTime += nowTime - prevTime;

			// 長押し編集判定処理
			if (0 < onPressEnableTimeCurrent_)
			{
				// The pointer is compared with its press position using the previous frame's
				// reading. Moving more than HOLD_DISABLE_MAGUNITUDE_ sets the timer to 100, past
				// the window, so no hold fires until release and a new press.
				if ((prevMousePos_ - nowMousePos_).magnitude > HOLD_DISABLE_MAGUNITUDE_)
				{
					onPressEnableTimeCurrent_ = 100;
				}
                nowMousePos_ = Input.mousePosition;
				nowMousePos_.x /= Screen.width;
				nowMousePos_.y /= Screen.height;
				onPressEnableTimeCurrent_ += Time.deltaTime;
				// Example: a press held to 0.52 seconds fires once and sets the timer to -1, which
				// stops tracking until the next press; a frame gap that jumps past 1.0 skips the
				// window entirely.
				if (ONPRESS_ENABLE_TIME_MAX_ > onPressEnableTimeCurrent_ && ONPRESS_ENABLE_TIME_MIN_ < onPressEnableTimeCurrent_)
				{
					onPressEnableTimeCurrent_ = -1.0f;
					if (buttonCB_CraneHolding != null)
					{
						Sound.Instance.playSe(eSe.c_se1, false, 1f);
						buttonCB_CraneHolding( craneButtonHolding_ );
					}
				}
			}

			// アイコンの更新
			if ((int)(accumulateTime / DRAW_PARAMETER_INTERVAL_SEC) != (int)(old_accumulateTime / DRAW_PARAMETER_INTERVAL_SEC))
			{
				// The refresh runs when accumulateTime crosses a multiple of the interval: going
				// from 1.98 to 2.01 changes the integer part of t / 2 from 0 to 1.
				foreach (MenuParts_IconCrane icon in craneIcons_)
				{
					if( icon.gameObject.activeSelf )
						icon.updateIconDisplay_crane( );
				}
			}

			// Sort indices 4 through 8 show the plain value during the first interval and the
			// extended value during the second, so at 2.5 seconds labels use the extended form.
			// Once accumulateTime reaches twice the interval it resets to 0 and the cycle
			// restarts.
			if (4 <= sortOrder && sortOrder <= 8
				&& null != craneIcons_ 
				&& craneIcons_.Count > 0)
			{
				foreach (MenuParts_IconCrane icon in craneIcons_)
				{
					if( icon.gameObject.activeSelf )
					{
							if (accumulateTime < DRAW_PARAMETER_INTERVAL_SEC)
							{
								SetIconLabel(icon, sortOrder);
							}
							else if (accumulateTime < DRAW_PARAMETER_INTERVAL_SEC * 2)
							{
								SetIconLabel(icon, sortOrder, true);
							}
							else
							{
								accumulateTime = 0;
							}
					}
				}
			}

			// 遅延読み込みをスクロールさせた時需要な位置を算出する
			if(isDeferredLoadEnd_ == false)
			{
				if (sortOrder == (int)MenuParts_CraneSortPanel.eSortIndex.TOTAL
					|| sortOrder == (int)MenuParts_CraneSortPanel.eSortIndex.SKILL)
				{
					if (null != craneIcons_)
					{
						// Icon height is read once, from the first loaded icon, and reused for the
						// rest of this loop.
						if (iconH == 0f && craneIcons_.Count > 0)
						{
							iconH = craneIcons_[0].GetComponent<UIWidget>().height;
						}

						if (null == categoryList)
						{
							categoryList = getCategoryInfoList(sortOrder);
						}

						if (categoryList != null && categoryList.Count > 0)
						{
							int tableUnitLow = 0;
							int enableCount = 0;

							foreach (SortCategoryInfo info in categoryList)
							{
								if (info.trans_.gameObject.activeSelf
									&& 0 < info.categoryDataNum_)
								{
									enableCount++;
								}
							}

							// For each active header, tableUnitLow adds that header's rows of
							// loaded icons, rounded up. The threshold is rewritten each time, so
							// the value left is the one computed at the last active header.
							foreach (SortCategoryInfo info in categoryList)
							{
								if (info.trans_.gameObject.activeSelf)
								{
									// アクティブ時の高さが判定用ユニットの位置
									tableUnitLow += (info.iconList_.Count / info.uiTable_.columns);
									tableUnitLow += (info.iconList_.Count % info.uiTable_.columns) > 0 ? 1 : 0;

									// Example: an icon height of 100, 3 rows, a header height of
									// 40 and 2 enabled headers give -300 - 81 = -381.
									categoryDeferrdLoadUnitLowPosY_ = -iconH * tableUnitLow + -(info.spriteSizeY_ * enableCount + 1);
								}
							}
						}
					}
				}
			}

			yield return null;
		}
	}
///////////////////////////////////////////////////////////////////////////////////
	
	// クレーン選択時の振舞い
	protected virtual void MyOnClick(GameObject arg)
	{
		// Finds the icon whose button is arg and applies the first rule that matches. Target icons
		// are ignored, and max-level cranes are refused when bCantSelectLvMax_ is set. The target
		// crane goes to the target callback, and in-use cranes are skipped unless allowed. A
		// selected crane is deselected, a full multi-select plays an error sound, and otherwise
		// the crane is appended. Every path without an early return then updates colors, renumbers
		// and fires callbacks.
		for (int i = 0; i < craneIcons_.Count; i++)
		{
            // クリックされたアイコンに対しての処理
			if (craneIcons_[i].GetButtonObject() == arg)
			{
				if (craneIcons_[i].IsStateTarget())
				{
					return;
				}

				Param.UserCrane userCrane = craneIcons_[i].getUserCrane();	// アイコンに設定されている情報
				// Recorded before any rule is checked, so a refused tap still becomes the most
				// recent crane.
				craneData_MostRecentCrane_ = userCrane;
				craneData_MostRecentIconCrane_ = craneIcons_[i];

				if (bCantSelectLvMax_)
				{
					Param_m_crane mCrane = craneIcons_[i].getMCrane();
					Param_m_crane_rarity rarityData = MasterData.getCraneRarityData( mCrane.crane_rarity );
					if (userCrane.lv == rarityData.max_lv)
					{
						Sound.Instance.playSe(eSe.c_se3, false, 1f);
						return;
					}
				}

				// 変更先クレーンと同じクレーンなら選択数をカウントせずにコールバック
				if (0 < craneUid_Target_ && craneUid_Target_ == userCrane.id)
				{
					// Without a target callback, the loop moves on to the next icon and the
					// selection stays unchanged.
					if (null != selectCraneCB_ChoiceCraneTarget)
					{
						Sound.Instance.playSe(eSe.c_se1, false, 1f);
						selectCraneCB_ChoiceCraneTarget(userCrane);
						return;
					}
					continue;
				}

				// 使用中クレーン選択可能か
				if (!isEnableUsingCraneSelect_)
				{
					bool isSettingUser = false;
					foreach (Param.UserCrane crane in craneData_UsingCranes_)
					{
						if (crane.id == userCrane.id)
						{
							isSettingUser = true;
							break;
						}
					}

					if (isSettingUser)
						continue;
				}

				// 選択番号カウント
				bool isAlreadySelect = false; // すでに選択されたか

				{
					// Example: with A(1), B(2) and C(3) selected, tapping B removes it here, and
					// ChangeSelectCraneNumber after the loop turns C into 2.
					for (int j = 0; j < craneData_SelectedCranes_.Count; ++j)
					{
						// 選択されたかどうか
						if (userCrane.id == craneData_SelectedCranes_[j].userCrane_.id)
						{
							Sound.Instance.playSe(eSe.c_se2, false, 1f);
							// 選択状態を解除
							SwitchCraneSelect(craneData_SelectedCranes_[j].iconCrane_, false, 0);
							craneData_SelectedCranes_.Remove(craneData_SelectedCranes_[j]);

							isAlreadySelect = true;
							break;
						}
					}
				}
				// In single-choice mode this branch is skipped and the next check fails too, so
				// tapping another crane while one is chosen leaves the choice unchanged.
				if (false == isAlreadySelect && selectCraneMaxNum_ > 1 && craneData_SelectedCranes_.Count == selectCraneMaxNum_)
				{
					Sound.Instance.playSe(eSe.c_se3, false, 1f);
					break;
				}
				// 選択可能数を超えていないか
				if (!isAlreadySelect && craneData_SelectedCranes_.Count < selectCraneMaxNum_)
				{
					Sound.Instance.playSe(eSe.c_se1, false, 1f);
					SelectedCraneInfo info = new SelectedCraneInfo();
					info.userCrane_ = craneIcons_[i].getUserCrane();
					info.iconCrane_ = craneIcons_[i];
					// 1-based, so the first pick shows 1.
					info.selectNum_ = craneData_SelectedCranes_.Count + 1;

					SwitchCraneSelect(info.iconCrane_, true, craneData_SelectedCranes_.Count + 1);

					craneData_SelectedCranes_.Add(info);
					break;
				}
			}
		}

        // アイコンの拡大アニメーション
		if (craneData_SelectedCranes_.Count == selectCraneMaxNum_)
		{
			// Reaching the maximum grays every icon in multi-select mode; in single-choice mode
			// colors are left as they are.
			Debug.Log("選択数最大に到達");
			if (null != selectMaxCB_ChoiceCranes)
				selectMaxCB_ChoiceCranes();

			if (selectCraneMaxNum_ > 1)
			{
				SetAllUnitIconChangeColor(Color.gray);
			}
		}
		// 選択可能クレーンの最大数になっていない時は拡大アニメーション終了
		else if (selectCraneMaxNum_ > 1)
		{
			SetAllUnitIconChangeColor(Color.white);
		}
		// Renumbering always runs, so badge numbers stay 1 to n in pick order after any removal.
		ChangeSelectCraneNumber();

		if (null != selectCraneCB_ChoiceCrane)
		{
			Sound.Instance.playSe(eSe.c_se1, false, 1f);

			selectCraneCB_ChoiceCrane();	// クレーン選択処理
		}
	}

	// クレーン押下処理
	protected void MyOnPress(GameObject arg)
	{
		// Starts tracking only if no press is active; the normalized press position is stored in
		// both fields, so the first movement check sees zero distance.
		if(onPressEnableTimeCurrent_ < 0)
		{
            nowMousePos_ = Input.mousePosition;
            nowMousePos_.x /= Screen.width;
            nowMousePos_.y /= Screen.height;
            prevMousePos_ = nowMousePos_;
            onPressEnableTimeCurrent_ = Time.deltaTime;
			// The held icon is looked up by button object; if none matches, craneButtonHolding_
			// keeps its previous value.
			for (int i = 0; i < craneIcons_.Count; i++)
			{
				if (craneIcons_[i].GetButtonObject() == arg)
				{
					craneButtonHolding_ = craneIcons_[i];
					break;
				}
			}
		}
	}

	// クレーン解除処理
	protected void MyOnRelease()
	{
		// Any release ends tracking, including a hold already cancelled by movement.
		onPressEnableTimeCurrent_ = -1.0f;
	}

	protected void SwitchCraneSelect(MenuParts_IconCrane icon, bool isSelect, int num)
	{
		// Badges exist only in multi-select mode; with a maximum of 1 this does nothing.
		if (selectCraneMaxNum_ > 1)
		{
			icon.SetSelectNumActivate( isSelect );
			if (isSelect)
			{
				// 選択番号表示
				icon.SetSelectNumNumber(num);
			}
		}
	}

	protected void ChangeSelectCraneNumber()
	{
		// Rewrites each entry's number from its list position, so removing the first of three
		// leaves the other two as 1 and 2.
		for (int i = 0; i < craneData_SelectedCranes_.Count; ++i)
		{
			craneData_SelectedCranes_[i].selectNum_ = i + 1;
			craneData_SelectedCranes_[i].iconCrane_.SetSelectNumNumber(craneData_SelectedCranes_[i].selectNum_);
		}
	}

	// コールバック編集
	// 選択肢最大到達時アニメーション
	public void SetSelectMaxCB_ChoiceCranes(SelectMaxCB method)
	{
		selectMaxCB_ChoiceCranes = method;
	}

	// クレーン選択時コールバック
	public void SetSelectCraneCB_ChoiceCrane( SelectCraneCB method)
	{
		selectCraneCB_ChoiceCrane = method;
	}

	// クレーン拡張支援先選択
	public void SetSelectCraneCB_ChoiceCraneTarget ( SelectCraneTargetCB method)
	{
		selectCraneCB_ChoiceCraneTarget = method;
	}

	// 選択中クレーン情報を返す
	public Param.UserCrane[] GetSelectedUserCrane2()
	{
		// Returns null rather than an empty array when nothing is selected; otherwise the user
		// cranes in pick order.
		if (null != craneData_SelectedCranes_ 
			&& craneData_SelectedCranes_.Count > 0)
		{
			List<Param.UserCrane> crane = new List<Param.UserCrane>();

			foreach (SelectedCraneInfo info in craneData_SelectedCranes_)
			{
				crane.Add(info.userCrane_);
			}

			return crane.ToArray();
		}
		return null;
	}

	public void SetButtonCB_CraneHolding(ButtonCB_CraneHoliding method)
	{
		buttonCB_CraneHolding = method;
	}

	// 直近に選択されたクレーンを返す
	public Param.UserCrane GetMostRecentUserCrane()
	{
		if (null != craneData_MostRecentCrane_)
		{
			return craneData_MostRecentCrane_;
		}
		return null;
	}

    public Param.UserCrane getUserCrane(int id)
    {
        // Linear search over the sort panel's data by id; returns null when the data is missing or
        // empty, or when no entry matches.
        if( MenuParts_CraneSortPanel.sortedCraneDatas == null || MenuParts_CraneSortPanel.sortedCraneDatas.Length == 0 )
        {
            return null;
        }

        foreach( MenuParts_CraneSortPanel.SortCraneData d in MenuParts_CraneSortPanel.sortedCraneDatas )
        {
            if( d.userCrane_.id == id )
            {
                return d.userCrane_;
            }
        }

        return null;
    }

	// 直近で選択されたクレーンのアイコンを返す
	public MenuParts_IconCrane GetMostRecentCraneIcon()
	{
		if (craneData_MostRecentIconCrane_ != null)
		{
			return craneData_MostRecentIconCrane_;
		}
		return null;
	}

	private void OnClick_Button_Sort( )
	{
		// With no sort callback set, nothing happens, not even the sound.
		if( buttonCB_choiceSort != null )
		{
			Sound.Instance.playSe(eSe.c_se1, false, 1f);
			buttonCB_choiceSort( );
		}
	}

	public void OnButtonCB_SortButton(ButtonCB method)
	{
		buttonCB_choiceSort = method;
	}

	public void SetEnableUI(bool flg)
	{
		objUIRoot_.SetActive(flg);
	}

	public void SetTargetCrane(int targetCraneUid)
	{
		craneUid_Target_ = targetCraneUid;
	}

	public virtual void updateLockIcon(int u_crane_id)
	{
		// Refreshes one icon from the crane manager after a lock change. Locking a selected crane
		// removes it from the selection and renumbers the rest; colors are not updated here.
		for (int i = 0; i < craneIcons_.Count; ++i)
		{
			if (craneIcons_[i].getUserCrane().id == u_crane_id)
			{
				Param.UserCrane userCrane = GetServer_UserCraneMng.GetUserCrane(u_crane_id);
				craneIcons_[i].setUserCrane(userCrane);

				craneIcons_[i].SetIcon_Lock(userCrane.is_lock == 1);

				if (userCrane.is_lock == 1)
				{
					for (int j = 0; j < craneData_SelectedCranes_.Count; ++j)
					{
						if (userCrane.id == craneData_SelectedCranes_[j].userCrane_.id)
						{
							SwitchCraneSelect(craneData_SelectedCranes_[j].iconCrane_, false, 0);
							craneData_SelectedCranes_.Remove(craneData_SelectedCranes_[j]);

							ChangeSelectCraneNumber();
							break;
						}
					}
				}

				break;
			}
		}
	}

	public void SetAllUnitIconChangeColor(Color color)
	{
		// Each icon first takes the given color, then may be overridden to gray: max-level cranes
		// when bCantSelectLvMax_ is set, and, in multi-select mode, target, in-use or locked
		// cranes.
		foreach (MenuParts_IconCrane icon in craneIcons_)
		{
			scrollPanel_.ForceMatrixUpdateEnabled();
			icon.SetIconSpriteColor(color);

			if(bCantSelectLvMax_)
			{
				Param.UserCrane		userCrane		= icon.getUserCrane();
				Param_m_crane		mCrane			= icon.getMCrane();
				Param_m_crane_rarity rarityData 	= MasterData.getCraneRarityData( mCrane.crane_rarity );

				if(userCrane.lv == rarityData.max_lv)
				{
			        icon.SetIconSpriteColor(Color.gray);
				}
			}

			if(selectCraneMaxNum_ > 1)
			{
				if(icon.IsStateTarget() || icon.IsStateUsing() || icon.getUserCrane().is_lock == 1)
				{
					icon.SetIconSpriteColor(Color.gray);
				}
			}
		}
	}

	public void ResetScrollIcon()
	{
		scrollView_.ResetWidgets();

		// Pooled objects are only deactivated, so the loaders can reuse them.
		if(iconObjects_ != null && iconObjects_.Count > 0)
		{
			foreach (GameObject obj in iconObjects_)
			{
				obj.SetActive(false);
			}
		}
	}

	public void setCanNotSelectIconColor2()
	{
		// Single-choice mode never grays by count. In multi-select mode a full selection grays all
		// icons and any other count whitens them, with the same per-icon overrides.
		if(selectCraneMaxNum_ <= 1)
		{
			return;
		}

		if(craneData_SelectedCranes_ == null) { return; }

		SetAllUnitIconChangeColor( craneData_SelectedCranes_.Count == selectCraneMaxNum_ ? Color.gray : Color.white );
	}
	
	private void SetIconLabel(MenuParts_IconCrane icon, int sortOrderIdx, bool isExtendDraw = false)
	{
		if (icon == null)	return;

		// Sort indices not listed leave the label as it was. For the five stat sorts, isExtendDraw
		// switches from the calculated value to message 4455, with control code 1 replaced by the
		// crane's extend value.
		switch (sortOrderIdx)
		{

		case (int)MenuParts_CraneSortPanel.eSortIndex.OPERATION_TIME:
		case (int)MenuParts_CraneSortPanel.eSortIndex.RARITY:
		case (int)MenuParts_CraneSortPanel.eSortIndex.TOTAL:
		case (int)MenuParts_CraneSortPanel.eSortIndex.SKILL:
		case (int)MenuParts_CraneSortPanel.eSortIndex.RECENTLY_GET:
			icon.SetLabelCraneLevel();
			break;
		case (int)MenuParts_CraneSortPanel.eSortIndex.ARM_LENGTH:
			icon.SetLabelCraneArm();
			break;
			
		case (int)MenuParts_CraneSortPanel.eSortIndex.HP:
			if(!isExtendDraw)
			{
				icon.SetLabel(icon.getCalcedParam().calced_hp);
			}
			else
			{
				icon.SetLabelStr(TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4455), 1, icon.getUserCrane().extend_hp.ToString()));
			}
			break;
		case (int)MenuParts_CraneSortPanel.eSortIndex.DEF:
			if(!isExtendDraw)
			{
				icon.SetLabel(icon.getCalcedParam().calced_def);
			}
			else
			{
				icon.SetLabelStr(TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4455), 1, icon.getUserCrane().extend_def.ToString()));
			}
			break;
		case (int)MenuParts_CraneSortPanel.eSortIndex.HEAL:
			if(!isExtendDraw)
			{
				icon.SetLabel(icon.getCalcedParam().calced_recovery);
			}
			else
			{
				icon.SetLabelStr(TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4455), 1, icon.getUserCrane().extend_recovery.ToString()));
			}
			break;
		case (int)MenuParts_CraneSortPanel.eSortIndex.CATCH:
			if(!isExtendDraw)
			{
				icon.SetLabel(icon.getCalcedParam().calced_power);
			}
			else
			{
				icon.SetLabelStr(TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4455), 1, icon.getUserCrane().extend_catch.ToString()));
			}
			break;
		case (int)MenuParts_CraneSortPanel.eSortIndex.WEIGHT:
			if(!isExtendDraw)
			{
				icon.SetLabel(icon.getCalcedParam().calced_weight);
			}
			else
			{
				icon.SetLabelStr(TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4455), 1, icon.getUserCrane().extend_weight.ToString()));
			}
			break;
		case (int)MenuParts_CraneSortPanel.eSortIndex.UNIT_ID:
			icon.SetLabelUnitMasterId();
			break;
		}
	}

	private void SetIconStatus(MenuParts_IconCrane icon )
	{
		if ( icon == null )
		{
			return;
		}

		// With a target set, the target icon gets the Target badge and its Using badge is left
		// untouched; every other icon loses Target and gets Using from the preset check.
		if (0 < craneUid_Target_)
		{
			int userCraneId = icon.getUserCrane().id;
			if (userCraneId == targetCraneUid)
			{
				icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Target, true);
			}
			else
			{
				icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Target, false);
				icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Using, GetServer_UserCraneMng.IsPrisetCrane(userCraneId));
			}
		}
		else
		{
			icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Target, false);
			icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_Using, GetServer_UserCraneMng.IsPrisetCrane(icon.getUserCrane().id));
		}
	}

	private void SetIconSelectMaxCalcColor(MenuParts_IconCrane icon)
	{
		if ( icon == null )
		{
			return;
		}

		if (craneData_SelectedCranes_ != null)
		{
			// Grays only when at least two cranes are selected and the selection is full; every
			// other state sets white.
			if (craneData_SelectedCranes_.Count > 1
				&& selectCraneMaxNum_ > 1
				&& craneData_SelectedCranes_.Count == selectCraneMaxNum_)
			{
				icon.SetIconSpriteColor(Color.gray);
			}
			else
			{
				icon.SetIconSpriteColor(Color.white);
			}
		}
	}

	private List<SortCategoryInfo> getCategoryInfoList(int sortOrderNum)
	{
		// Only TOTAL and SKILL have category lists; every other order returns null.
		switch (sortOrderNum)
		{
			case (int)MenuParts_CraneSortPanel.eSortIndex.TOTAL:
				return categoryTypeList_;
			case (int)MenuParts_CraneSortPanel.eSortIndex.SKILL:
				return categorySkillList_;
			default:
				return null;
		}
	}

	private UITable getCategoryInfoRootTable(int sortOrderNum)
	{
		// Outer table for the grouped layouts, or null for other orders; CategoryRepostion reads
		// its padding.
		switch (sortOrderNum)
		{
			case (int)MenuParts_CraneSortPanel.eSortIndex.TOTAL:
				return typeTable_;
			case (int)MenuParts_CraneSortPanel.eSortIndex.SKILL:
				return skillTable_;
			default:
				return null;
		}
	}
}
