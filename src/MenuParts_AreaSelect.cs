/*
 * Drives an area-selection screen of side-by-side region maps, each holding clickable area icons,
 * scrolled horizontally one map at a time. InitializeFirst runs once: it loads one prefab per
 * region, builds the per-map MapAreaIcon lists and wires the buttons. InitializeParts runs on
 * every open and reapplies unlock and status display from the server quest list and the locally
 * saved list of checked area IDs. It also starts the event-polling and input-wait coroutines.
 * UnlockAreaIcon then plays the unlock sequence, one area at a time, for areas not yet recorded
 * locally. Update derives mapCurrentIdx_ from the scroll position, and the click, arrow and
 * scaling handlers all read that index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Param;

public class MenuParts_AreaSelect : MenuPartsBase
{
	private Transform transform_;
	/// <summary>
	/// Instantiated region maps, in region order. This can be shorter than the region master list,
	/// because loading stops at the first region whose prefab does not come back; a null or empty
	/// array is what lets InitializeFirst build everything.
	/// </summary>
	private GameObject[] childMapsObj_ = null;
	/// <summary>
	/// Count of leading maps the player can reach. Maps at an index equal to or above this are
	/// deactivated, and the arrows and page icons only cover this range.
	/// </summary>
	private int unLockMapNum_ = 0;
	/// <summary>
	/// One list per map. Index 0 holds the Icon_dimensional entry when that child exists, followed
	/// by the numbered icons in the order they were found.
	/// </summary>
	private List<MapAreaIcon>[] childMapIcons_ = null;
	/// <summary>
	/// Per-map click callbacks for icon slot 01, indexed by map index. Each of these arrays is
	/// sized to the map count in InitializeFirst and filled through the matching SetButtonCB_
	/// method.
	/// </summary>
	private ButtonCB_AreaChoice[] buttonCB_Icon01;
	private ButtonCB_AreaChoice[] buttonCB_Icon02;
	private ButtonCB_AreaChoice[] buttonCB_Icon03;
	private ButtonCB_AreaChoice[] buttonCB_Icon04;
	private ButtonCB_AreaChoice[] buttonCB_Icon05;
	private ButtonCB_AreaChoice[] buttonCB_Icon06;
	private ButtonCB_AreaChoice[] buttonCB_Icon07;
	private ButtonCB_AreaChoice[] buttonCB_Dimensional;
	private UIScrollView mapScrollView_;
	private UIPanel mapScrollViewPanel_;
	private UICenterOnChild mapCenterOnChild_;
	private UIGrid mapGrid_;
	/// <summary>
	/// Icons registered per map, incremented each time an icon is added, so each entry matches the
	/// size of the corresponding list in childMapIcons_.
	/// </summary>
	private int[] mapIconNum_;
	private GameObject objArrowNext_;
	private GameObject objArrowPrev_;
	private TweenPosition arrowNextTweenPos_;
	private TweenPosition arrowPrevTweenPos_;
	private UISprite arrowNextSprite_;
	private UISprite arrowPrevSprite_;
	private GameObject objMapPageIconRoot_;
	private GameObject objMapPageIconResource_;
	/// <summary>
	/// Page indicator sprites in creation order; Update shows the one whose index equals
	/// mapCurrentIdx_ at full alpha and dims the rest.
	/// </summary>
	private List<UISprite> MapPageIconSprites_;
	private UIGrid mapPageIconGrid_;
	private UserQuest[] userQuest_;
	/// <summary>
	/// Gates the index and arrow logic at the end of Update. It is cleared at the start of
	/// InitializeParts and set again by exec once input is enabled.
	/// </summary>
	private bool enableUpdate_;
	private MenuParts_CommonWindow partsCommon_;
	private bool bCommonWindowClose_;
	/// <summary>
	/// Last icon accepted by a click handler; EnterAreaScaling zooms toward it.
	/// </summary>
	private MapAreaIcon choiceIcon_;
	private Transform rankingBannerTrans_;
	private System.Action onButton_RankingBanner_;
	private Transform rankingGuerrillaIconTrans_;
	/// <summary>
	/// Goes false when a drag starts and back to true when UICenterOnChild reports that recentring
	/// has finished; the arrows stay hidden while it is false.
	/// </summary>
	private bool isScrollEnd = true;
    /// <summary>
    /// Path prefix joined with each region's prefab_name to load that region's map.
    /// </summary>
    private string[] usePartsChildName_ = new string[] {
        "_Outside/AssetBundle/Maps/"
    };

	/// <summary>
	/// Scene references and unlock state for one map icon, filled by SettingMapIcon.
	/// </summary>
	private class MapAreaIcon
	{
		public GameObject IconObj_;								//アイテムオブジェクト
		public Collider IconButtonCollider_;						//アイテムのコライダー
		public GameObject IconPlaceNameObj_;						//場所名オブジェクト
		public UIButton[] IconUiButton_;							//エリア開放ボタン
		public Animator IconUnlockAnim_;							//エリア開放アニメ
		public UILabel labelAreaName_;										//エリアネーム
		public int MapIdx_;										//マップ位置
		public int IconIdx_;										//アイコン位置
		public int areaId_;											//アクセスするエリアのＩＤ
		/// <summary>
		/// Set true at startup for the first entry of each map and for each area that is unlocked.
		/// Update disables all buttons of any icon where this is false, every frame.
		/// </summary>
		public bool isUnlock_;										//このアイコンが表示されているか
		public UISprite areaStatusSprite_;							//エリアのステータスを示めすスプライケータ
		public TweenPosition statusTween_;							//ステータスアイコンのトゥイーンポジション
		public UISpriteAnimationEx spriteAnim_;							//待機アニメーション
	}

	public delegate void ButtonCB_AreaChoice( int areaIdx, int iconIdx );
	/// <summary>
	/// Static, so the value outlives this instance; InitializeParts scrolls straight back to it.
	/// Update recomputes it from the scroll position once enableUpdate_ is set.
	/// </summary>
	public static int mapCurrentIdx_ { get; private set; }		//どの地域マップが表示されているか
	public int GetMapNum(){ return childMapsObj_.Length; }
	public int GetMapIconNum( int mapIdx ){ return mapIconNum_[ mapIdx ]; }
	public int GetMapCurrentIdx(){ return mapCurrentIdx_; }
	/// <summary>
	/// Adds one to each map's icon count minus one, then adds a single extra one. For example,
	/// counts {3, 5} give 1 + 2 + 4 = 7. A map with zero icons adds nothing, and the method returns
	/// 0 before init, when mapIconNum_ is null.
	/// </summary>
	public int GetAreaMaxNum()
	{
		int maxNum = 1;
		if( mapIconNum_ == null ) {return 0;}
		for( int i = 0; i < mapIconNum_.Length; i++ )
		{
			for( int j = 1; j < mapIconNum_[i]; j++ )
			{
				maxNum += 1;
			}
		}
		return maxNum;
	}

	/// <summary>
	/// Builds a MapAreaIcon from an icon object. The "PlaceName", "PlaceName/Label" and "Sprite"
	/// children are looked up without null checks, so each icon prefab must contain them;
	/// "Icon_Size" is optional. The sprite animation starts paused, and the status sprite and tween
	/// start hidden until InitializeParts or StartAreaUnlock decide what to show.
	/// </summary>
	private MapAreaIcon SettingMapIcon( GameObject iconRoot, int mapIdx, int iconIdx, int areaId )
	{
		MapAreaIcon icon = new MapAreaIcon();
		icon.IconObj_ = iconRoot;
		icon.IconPlaceNameObj_ = icon.IconObj_.transform.FindChild( "PlaceName" ).gameObject;
		icon.IconButtonCollider_ = icon.IconObj_.GetComponent<Collider>();
		icon.IconUiButton_ = icon.IconObj_.GetComponentsInChildren<UIButton>();
		icon.IconUnlockAnim_ = icon.IconObj_.GetComponent<Animator>();
		icon.labelAreaName_ = icon.IconPlaceNameObj_.transform.FindChild("Label").GetComponent<UILabel>();

		icon.IconIdx_ = iconIdx;
		icon.areaId_ = areaId;
		icon.MapIdx_ = mapIdx;
		icon.spriteAnim_ = icon.IconObj_.transform.FindChild("Sprite").GetComponent<UISpriteAnimationEx>();
		if( icon.spriteAnim_ != null )
		{
			icon.spriteAnim_.enabled = true;
			icon.spriteAnim_.Pause();
		}

		Transform iconCollider = icon.IconObj_.transform.FindChild("Icon_Size");
		if( iconCollider != null )
		{
			iconCollider.gameObject.SetActive( true );
			icon.areaStatusSprite_ = icon.IconObj_.transform.FindChild("Icon_Size/Icon_Status").GetComponent<UISprite>();
			icon.statusTween_ = icon.IconObj_.transform.FindChild("Icon_Size/Icon_Status").GetComponent<TweenPosition>();
			icon.areaStatusSprite_.enabled = false;
			icon.statusTween_.enabled = false;
		}else{
			icon.areaStatusSprite_ = null;
		}

		// Any SimpleMessageDraw on the label is destroyed immediately, before the label text is
		// assigned from master data below.
		SimpleMessageDraw messageDraw = icon.labelAreaName_.GetComponent<SimpleMessageDraw>();
		if( messageDraw != null ){ GameObject.DestroyImmediate( messageDraw ); }

		// If the area ID has no master record, the label keeps whatever text the prefab had.
		Param_m_area mArea = MasterData.getAreaData(icon.areaId_);
		if(mArea != null){icon.labelAreaName_.text = mArea.name;}
		// The log is written only when the lookup above found the area.
		if(mArea != null){Debug.Log("エリアID:"+ mArea.id +" エリアネーム:"+ mArea.name);}
		return icon;
	}

	/// <summary>
	/// One-time setup, skipped once isInit_ is set. It must finish before InitializeParts touches
	/// any of the arrays, which is why InitializeParts yields on it.
	/// </summary>
	public IEnumerator InitializeFirst()
	{
		if( isInit_ ){ yield break; }
		transform_ = this.transform;
		
		unLockMapNum_ = 1;			//解除地域数の初期化
		Transform transDraggable = transform_.FindChild("ScrollView/Draggable");

		Param_m_region[] mRegion = MasterData.getRegionAllData();

		// Maps are only loaded and icon lists only built when nothing is loaded yet; the lookups
		// of arrows, scroll view and banner below run on every call that passes the isInit_ guard.
		if(childMapsObj_ == null || childMapsObj_.Length == 0)
		{
			List<GameObject> objResourceList = new List<GameObject>();
			GameObject obj = null;
			Debug.Log("マップ数 "+ mRegion.Length );
			for( int i = 0; i < mRegion.Length; i++ )
			{
				//ここで、実質やってるのはResources.loadとほぼ同じを行っています、ただ、すべてのリソースを前もって用意してロードしているわけではないので
				//一瞬ロードで止まる場面がある。　どっちもどっち
				yield return Loader.Instance.load<GameObject>(usePartsChildName_[0] + mRegion[i].prefab_name,
															(GameObject objResource) =>
															{
																obj = objResource;
															} );


				// obj is whatever the load callback last stored. When it is null after a load, no
				// further regions are loaded, so later regions get no map.
				if( obj != null )
				{
					GameObject instObj = Instantiate( obj ) as GameObject;
					objResourceList.Add( instObj ); 
					Utility.setParent( instObj, transDraggable, true );
				}else{
					break;
				}
			}
			childMapsObj_ = objResourceList.ToArray();

			// The map loop below indexes mRegion by map index; this works because at most one map
			// exists per region.
			childMapIcons_ = new List<MapAreaIcon>[childMapsObj_.Length];
			mapIconNum_ = new int[ childMapsObj_.Length ];
			// Area numbers handed out by the fallback branch begin at 2, since area ID 1 is given
			// to each map's Icon_dimensional icon. The counter also advances for icons found
			// through master data, so fallback numbering continues after them. For example, map 0
			// with three master-data icons leaves areaNum at 5 for a later fallback map.
			int areaNum = 2;
			for( int mapIdx = 0; mapIdx < childMapsObj_.Length; mapIdx++ )
			{
				int iconIdx = 1;
				childMapIcons_[ mapIdx ] = new List<MapAreaIcon>();
				// The dimensional icon is always entered at icon index 0 with area ID 1, on every
				// map that has one.
				Transform iconTrans = childMapsObj_[ mapIdx ].transform.FindChild( "Icon_dimensional" );
				if( iconTrans != null )
				{
					childMapIcons_[ mapIdx ].Add( SettingMapIcon( iconTrans.gameObject, mapIdx, 0, 1 ) );
					mapIconNum_[ mapIdx ]++;
				}
				Debug.Log( "地域ID:"+mRegion[mapIdx].id);
				Param_m_area[] regionArea = MasterData.getAreaDataFromRegionId(mRegion[mapIdx].id);
				Debug.Log( "地域エリア:"+regionArea.Length);
				// If the region has area records, icons are found by name as "Icon_" plus the
				// two-digit icon_no, for example icon_no 3 gives "Icon_03"; missing children are
				// skipped. Otherwise the else branch below probes Icon_01, Icon_02 and so on until
				// the first gap.
				if(regionArea.Length> 0)
				{
					for(int i = 0; i < regionArea.Length; i++)
					{
						iconTrans = childMapsObj_[ mapIdx ].transform.FindChild( "Icon_" + regionArea[i].icon_no.ToString( "00" ) );
						if( iconTrans != null )
						{
							Debug.Log( "アイコンID:"+regionArea[i].icon_no);
							childMapIcons_[ mapIdx ].Add( SettingMapIcon( iconTrans.gameObject, mapIdx, regionArea[i].icon_no, regionArea[i].id ) );
							mapIconNum_[ mapIdx ] += 1;
							areaNum ++;
						}
					}
				}
				else
				{
					while( true )
					{
						iconTrans = childMapsObj_[ mapIdx ].transform.FindChild( "Icon_" + iconIdx.ToString( "00" ) );
						if( iconTrans != null )
						{
							childMapIcons_[ mapIdx ].Add( SettingMapIcon( iconTrans.gameObject, mapIdx, iconIdx, areaNum ) );
							mapIconNum_[ mapIdx ] += 1;
							areaNum ++;
						}else{
							break;
						}
						iconIdx++;
					}
				}
			}

			// Every callback array is sized to the number of maps actually loaded, so SetButtonCB_
			// calls must use a map index below GetMapNum().
			buttonCB_Icon01 = new ButtonCB_AreaChoice[ childMapsObj_.Length ];
			buttonCB_Icon02 = new ButtonCB_AreaChoice[ childMapsObj_.Length ];
			buttonCB_Icon03 = new ButtonCB_AreaChoice[ childMapsObj_.Length ];
			buttonCB_Icon04 = new ButtonCB_AreaChoice[ childMapsObj_.Length ];
			buttonCB_Icon05 = new ButtonCB_AreaChoice[ childMapsObj_.Length ];
			buttonCB_Icon06 = new ButtonCB_AreaChoice[ childMapsObj_.Length ];
			buttonCB_Icon07 = new ButtonCB_AreaChoice[ childMapsObj_.Length ];
			buttonCB_Dimensional = new ButtonCB_AreaChoice[ childMapsObj_.Length ];
		}

		objArrowNext_ = transform_.FindChild( "Arrow_Next" ).gameObject;			//地域移動の矢印
		objArrowPrev_ = transform_.FindChild( "Arrow_Prev" ).gameObject;
		arrowNextTweenPos_ = objArrowNext_.GetComponent<TweenPosition>();
		arrowPrevTweenPos_ = objArrowPrev_.GetComponent<TweenPosition>();
		arrowNextSprite_ = objArrowNext_.GetComponent<UISprite>();
		arrowPrevSprite_ = objArrowPrev_.GetComponent<UISprite>();

		objMapPageIconRoot_ = transform_.FindChild( "Page_Root" ).gameObject;		//地域のページアイコン
		MapPageIconSprites_ = new List<UISprite>();
		objMapPageIconResource_ = Resources.Load("Prefabs/GUI/Menu/Page_Icon") as GameObject;
		mapPageIconGrid_ = objMapPageIconRoot_.GetComponent<UIGrid>();

		mapScrollView_ = transform_.FindChild("ScrollView").gameObject.GetComponent<UIScrollView>();
		mapScrollViewPanel_ = transform_.FindChild("ScrollView").gameObject.GetComponent<UIPanel>();
		mapCenterOnChild_ = transform_.FindChild("ScrollView/Draggable").gameObject.GetComponent<UICenterOnChild>();
		// UICenterOnChild calls OnMapScrollFinish when recentring finishes, which is what sets
		// isScrollEnd back to true.
		mapCenterOnChild_.onFinished = OnMapScrollFinish;
		mapGrid_ = transform_.FindChild("ScrollView/Draggable").gameObject.GetComponent<UIGrid>();

		// Each icon gets a click trigger, and each arrow gets press, release and click triggers;
		// the handlers are the OnClick_, OnPress_ and OnRelease_ methods further down.
		foreach( List<MapAreaIcon> iconObj in childMapIcons_ )
		{
			foreach( MapAreaIcon icon in iconObj.ToArray() )
			{
				Utility.setupButton( icon.IconObj_, true, eButtonTrigger.Click, this );
			}
		}
		Utility.setupButton( objArrowNext_, true, eButtonTrigger.Press, this );
		Utility.setupButton( objArrowNext_, true, eButtonTrigger.Release, this );
		Utility.setupButton( objArrowNext_, true, eButtonTrigger.Click, this );
		Utility.setupButton( objArrowPrev_, true, eButtonTrigger.Press, this );
		Utility.setupButton( objArrowPrev_, true, eButtonTrigger.Release, this );
		Utility.setupButton( objArrowPrev_, true, eButtonTrigger.Click, this );

		// Every button starts disabled. Only the first entry of each map is marked unlocked here;
		// InitializeParts then unlocks the real areas.
		for( int i = 0; i < GetMapNum(); i++ )
		{
			for( int j = 0; j < childMapIcons_[ i ].Count; j++ )
			{
				foreach( UIButton button in childMapIcons_[ i ][ j ].IconUiButton_ )
				{
					button.SetState( UIButtonColor.State.Disabled, true );
				}
				if( j > 0 )
				{
					childMapIcons_[ i ][ j ].isUnlock_ = false;
					childMapIcons_[ i ][ j ].IconPlaceNameObj_.SetActive( false );
				}else{
					childMapIcons_[ i ][ j ].isUnlock_ = true;
				}
			}
		}
		// The ranking banner and its double-point icon are optional children; the icon starts
		// hidden and updateEventEffect toggles it.
		rankingBannerTrans_ = transform_.FindChild( "UI/Top/Button_Event_Col_01" );
		if( rankingBannerTrans_ != null )
		{
			Utility.setupButton( rankingBannerTrans_.gameObject, true, eButtonTrigger.Click, this );
		}
		rankingGuerrillaIconTrans_ = transform_.FindChild( "UI/Top/Button_Event_Col_01/Texture/Icon_Point_Double" );
		if( rankingGuerrillaIconTrans_ != null )
		{
			rankingGuerrillaIconTrans_.gameObject.SetActive( false );
		}
		isInit_ = true;
	}

	/// <summary>
	/// Per-open setup. The order matters: the structures must exist before the saved-ID merge, and
	/// the merge before the icons are unlocked. Update's index logic stays off until exec sees
	/// input enabled.
	/// </summary>
	public override IEnumerator InitializeParts( Hashtable args )
	{
		enableUpdate_ = false;
		yield return StartCoroutine(InitializeFirst());
		if( args != null && args.ContainsKey( "partsCommon" ) ){ partsCommon_ = (MenuParts_CommonWindow)args[ "partsCommon" ]; }

		//全エリア、ダンジョンごとのクエスト情報を取得
		userQuest_ = GetServer_UserQuestMng.GetUserQuest();
		// With speed 1.0 the first step of SetScrollMap lands exactly on the target and breaks
		// before yielding, so the view is placed on mapCurrentIdx_ within this call.
		StartCoroutine( SetScrollMap( mapCurrentIdx_, 1.0f, true ) );
		objArrowNext_.SetActive( false );			//とりあえず
		objArrowPrev_.SetActive( false );			//非表示
		for( int i = 0; i < GetMapNum(); i++ )
		{
			// Leftover iTween components are removed before each map is put back at x = cellWidth
			// * map index with unit scale. For example, cellWidth 1000 puts map 2 at x 2000.
			iTween[] itweens = childMapsObj_[ i ].GetComponents<iTween>();
			if( itweens != null )
			{
				for( int j = 0; j < itweens.Length; j++ )
				{
					DestroyImmediate( itweens[ j ] );
				}
			}
		}
		for( int i = 0; i < GetMapNum(); i++ )
		{
			childMapsObj_[ i ].transform.localPosition = new Vector3( mapGrid_.cellWidth * i, 0.0f, 0.0f );
			childMapsObj_[ i ].transform.localScale = Vector3.one;
		}
		foreach( List<MapAreaIcon> areaIcon in childMapIcons_ )
		{
			for( int i = 0; i < areaIcon.Count; i++ )
			{
				if( areaIcon[ i ].spriteAnim_ != null ){ areaIcon[ i ].spriteAnim_.Pause(); }
			}
		}
		arrowNextSprite_.enabled = false;
		arrowPrevSprite_.enabled = false;

		// unlockAreaID refers to the saved list itself, so the IDs added below go into the local
		// save data, which is then saved. An area is added when any of its dungeons has a quest
		// whose status is not 1.
		List<int> unlockAreaID = new List<int>( );
		unlockAreaID = LocalSaveData.Instance.checkedAreaIdList;
		foreach( UserQuest area in userQuest_ )
		{
			if( unlockAreaID.Contains( area.area_id ) ){ continue; }
			foreach( Dungeon dungeon in area.dungeon )
			{
				if( System.Array.Exists( dungeon.quest, a => a.status != 1 ) )
				{
					unlockAreaID.Add( area.area_id );
					break;						//このエリア内のいずか一つのダンジョンにてどれかのクエストが挑戦可能なら開放。
				}
			}
		}
		LocalSaveData.Instance.save(  );


		// Applies unlock display to every area in the merged list. Areas whose ID is not found on
		// any map's icons are skipped.
		UserQuest[] userQuest = GetServer_UserQuestMng.GetUserQuest();
		int mapNumMin = -1;
		for( int i = 0; i < userQuest.Length; i++ )
		{
			int mapIdx = 0;
			int iconIdx = 0;
			if( !unlockAreaID.Contains( userQuest[ i ].area_id ) ){ continue; }//開放していないアイコンは無視

			Param_m_area mArea = MasterData.getAreaData( userQuest[ i ].area_id );
			// The expected map is region ID minus one, clamped at 0. For example, region 3 gives
			// map 2.
			mapIdx = Mathf.Max( 0, mArea.m_region_id - 1 );
			iconIdx = mArea.icon_no;
			Debug.Log( "マップ:" + mapIdx + " アイコン:" + iconIdx + " エリア:" + mArea.id);
			MapAreaIcon currentIcon = null;
			for( int arrayMapIdx = 0; arrayMapIdx < childMapIcons_.Length; arrayMapIdx++ )
			{
				currentIcon = childMapIcons_[ arrayMapIdx ].Find( ( MapAreaIcon iconData ) => iconData.areaId_ == mArea.id );
				if( currentIcon != null ){ break; }
			}
			if( currentIcon == null ){ continue; }
			// A negative icon_no in master data falls back to working out the position from the
			// area ID through ChangeAreaIdx_To_MapIdxAndIconIdx.
			if( iconIdx < 0 )
			{
				int iconId = 0;
				int mapId = 0;
				ChangeAreaIdx_To_MapIdxAndIconIdx( out mapId, out iconId, mArea.id );
				currentIcon = childMapIcons_[ mapId ][ iconId ];
				mapIdx = mapId;
				iconIdx = iconId;
			}
			currentIcon.IconButtonCollider_.enabled = true;
			currentIcon.IconPlaceNameObj_.SetActive( true );
			// The unlock animator is turned off so an area that was unlocked earlier is shown in
			// its final state and does not replay the animation.
			currentIcon.IconUnlockAnim_.enabled = false;
			currentIcon.isUnlock_ = true;
			if( currentIcon.areaStatusSprite_ != null  )
			{
				// Numbered icons show a status badge. "map_icon_new" is shown with a bouncing
				// tween when any dungeon has New status, and "map_icon_clear" replaces it when the
				// check below passes.
				if( iconIdx > 0 )
				{
					currentIcon.areaStatusSprite_.enabled = true;

					
					UserQuest quest = GetServer_UserQuestMng.GetUserQuestFromAreaId( currentIcon.areaId_ );
					Param_m_dungeon[] mDungeon = MasterData.getDungeonDataFromAreaId(currentIcon.areaId_);

					if(quest != null)
					{
						bool dungeonNewHit = false;
						foreach(Dungeon dungeon in quest.dungeon)
						{
							//dungeonのステータスが新規
							if(dungeon.status == (int)CommonDefine.Quest_Status.Quest_Status_New)
							{
								currentIcon.areaStatusSprite_.spriteName = "map_icon_new";
								currentIcon.statusTween_.enabled = true;
								currentIcon.statusTween_.ResetToBeginning();
								currentIcon.statusTween_.PlayForward();
								dungeonNewHit = true;
								break;
							}
						}
						//新規のダンジョンがないか、最後のダンジョンが完全クリアならクリア表示
						if(mDungeon != null && mDungeon.Length > 0 && quest.dungeon.Length > 0)
						{
							// && binds tighter than ||, so Clear is shown when no dungeon is New,
							// or when the area's last master dungeon is the user's last dungeon
							// and that dungeon is Complete. The sprite is moved to the tween's
							// start point because the tween is stopped there.
							if(!dungeonNewHit ||
								mDungeon[mDungeon.Length - 1].id == quest.dungeon[quest.dungeon.Length - 1].dungeon_id &&
								quest.dungeon[quest.dungeon.Length - 1].status == (int)CommonDefine.Quest_Status.Quest_Status_Complete)
							{
								currentIcon.statusTween_.enabled = false;
								currentIcon.areaStatusSprite_.spriteName = "map_icon_clear";
								currentIcon.areaStatusSprite_.transform.localPosition = currentIcon.statusTween_.from;	// 1/8 TweenPositionの最初だけずれて表示される対策
							}
							currentIcon.areaStatusSprite_.MakePixelPerfect();
						}
					}
				}
				else
				{
					// Icons at index 0 or below hide the badge but still start its tween.
					currentIcon.areaStatusSprite_.enabled = false;
					if( currentIcon.statusTween_ != null ){ currentIcon.statusTween_.enabled = true; currentIcon.statusTween_.ResetToBeginning(); currentIcon.statusTween_.PlayForward(); }
				}
			}
			// Despite its name, mapNumMin ends up holding the highest map index among the unlocked
			// areas.
			if( mapNumMin == -1 || mapNumMin < mapIdx ){ mapNumMin = mapIdx; }
		}
		// For example, unlocked areas on maps 0 and 2 give 3, so maps 0 to 2 are active. With no
		// unlocked areas the value is 0, and every map is deactivated.
		unLockMapNum_ = mapNumMin+1;
		for( int i = 0; i < GetMapNum(); i++ )
		{
			if( unLockMapNum_ <= i )
			{
				childMapsObj_[ i ].SetActive( false );
			}else{
				childMapsObj_[ i ].SetActive( true );
			}
		}
		if( unLockMapNum_ > 1 )
		{
			// Only enough page icons are added to reach one per unlocked map. For example, 3 maps
			// with 1 existing child adds 2.
			int needPegeIcon = unLockMapNum_ - objMapPageIconRoot_.transform.childCount;
			for( int i = 0; i < needPegeIcon; i++ )
			{
				CreateMapPageIcon();
			}
		}
		// Area ID 1 belongs to the dimensional icons; if it is not unlocked, the first entry of
		// every map loses its collider and name.
		if( !unlockAreaID.Contains( 1 ) )
		{
			for( int i = 0; i < GetMapNum(); i++ )
			{
				childMapIcons_[ i ][ 0 ].IconButtonCollider_.enabled = false;
				childMapIcons_[ i ][ 0 ].IconPlaceNameObj_.SetActive( false );
			}
		}
		transform_.FindChild("ScrollView/Draggable").gameObject.GetComponent<UICenterOnChild>().Recenter();
		
		// With a single unlocked map, dragging is turned off entirely.
		if( unLockMapNum_ == 1 )
		{
			mapScrollView_.enabled = false;
		}else{
			mapScrollView_.enabled = true;
		}
		objMapPageIconRoot_.SetActive( false );
		
		StartCoroutine(updateEventEffect());

		// The banner is only offered after tutorial 7 has been played and while a colosseum event
		// is both known and open. ranking_type 1 picks the first banner texture and any other
		// value the second.
		bool openedTutorial = GetServer_UserDataMng.CheckTutorialPlayed(7);
		if(openedTutorial)
		{
			Param.EvRankingInfo rankingInfo = GetServer_RankingInfoMng.GetRankingInfo();
			if(rankingInfo == null || rankingInfo.m_colosseum_ev_id < 0 || !MasterData.isColossumEvPeriodOfOpen(rankingInfo.m_colosseum_ev_id))
			{
				rankingBannerTrans_.gameObject.SetActive( false );
			}
			else
			{
				UITexture tex = rankingBannerTrans_.FindChild("Texture").GetComponent<UITexture>();
				Param_m_colosseum_ev mColosseumEv = MasterData.getColosseumEvDataFromId(rankingInfo.m_colosseum_ev_id);
				if( tex != null && mColosseumEv != null )
				{
					if( mColosseumEv.ranking_type == 1 )
					{
						yield return Loader.Instance.load<Texture2D>("_Outside/Texture/Event_Banner/home_colosseum_0001", (Texture2D t) => { tex.mainTexture = t; } );
					}
					else
					{
						yield return Loader.Instance.load<Texture2D>("_Outside/Texture/Event_Banner/home_colosseum_0002", (Texture2D t) => { tex.mainTexture = t; } );
					}
					rankingBannerTrans_.gameObject.SetActive( true );
				}
				else
				{
					rankingBannerTrans_.gameObject.SetActive( false );
				}
			}
		}
		else
		{
			rankingBannerTrans_.gameObject.SetActive( false );
		}

		// exec is started last so that Update's index and arrow logic waits until input is enabled
		// again.
		StartCoroutine(exec());
	}

	/// <summary>
	/// Polls each frame until Input.enable is true, then enables Update's scroll-dependent logic.
	/// </summary>
	private IEnumerator exec()
	{
		//Zooming等の処理が完了するまで待機
		while(!Input.enable)
		{
			yield return 0;
		}
		enableUpdate_ = true;
	}

	/// <summary>
	/// First rewrites the saved ID list without duplicates. Then, for each server area that is not
	/// yet in the list, it records the ID, saves, and waits for that area's unlock sequence before
	/// starting the next. The inner Contains check skips a second quest entry with an area ID
	/// already added in this run.
	/// </summary>
	public IEnumerator UnlockAreaIcon()
	{
		List<int> dispedAreaIds = new List<int>();

		//表示済みIDを保存し直す型、保存時に重複が削除されるので、再保存することで重複を消す
		//保存済みのIDを重複なしで再保存
		foreach(int area_id in LocalSaveData.Instance.checkedAreaIdList)
		{
			if(!dispedAreaIds.Contains(area_id))
			{
				dispedAreaIds.Add(area_id);
			}
		}
		LocalSaveData.Instance.checkedAreaIdList = dispedAreaIds;
		foreach(UserQuest addDisp in System.Array.FindAll( userQuest_, a => !dispedAreaIds.Contains(a.area_id)))
		{
			if(!dispedAreaIds.Contains(addDisp.area_id))
			{
				//表示していなければ保存して新たにアレアを開放し、アニメーション
				dispedAreaIds.Add(addDisp.area_id);
				LocalSaveData.Instance.save(  );
				yield return StartCoroutine(StartAreaUnlock(addDisp.area_id));
			}
		}
		// Sprite animations only start after every pending unlock sequence has finished.
		StartAreaIconSpriteAnimation();
	}

	/// <summary>
	/// Restarts the idle sprite animation on every unlocked icon that has one.
	/// </summary>
	private void StartAreaIconSpriteAnimation()
	{
		foreach( List<MapAreaIcon> mapIcons in childMapIcons_ )
		{
			for( int iconIdx = 0; iconIdx < mapIcons.Count; iconIdx++ )
			{
				if( mapIcons[ iconIdx ].isUnlock_ && mapIcons[ iconIdx ].spriteAnim_ != null )
				{
					mapIcons[ iconIdx ].spriteAnim_.ResetToBeginning();
					mapIcons[ iconIdx ].spriteAnim_.Play();
				}
			}
		}
	}
	
	/// <summary>
	/// Plays one area's unlock: it scrolls to the area's map, runs the icon animation, effect and
	/// sound, extends the reachable maps if needed, then shows a popup and waits for its button.
	/// Input stays disabled from the start until the animation ends.
	/// </summary>
	private IEnumerator StartAreaUnlock( int unlockAreaId )
	{
		Input.enable = false;
		Param_m_area mArea = MasterData.getAreaData( unlockAreaId );
		int unlockMapIdx = Mathf.Max( 0, mArea.m_region_id - 1 );
		MapAreaIcon unlockIcon = null;
		for( int i = 0; i < childMapIcons_.Length; i++ )
		{
			unlockIcon = childMapIcons_[ i ].Find( ( MapAreaIcon iconData ) => iconData.areaId_ == mArea.id );
			if( unlockIcon != null ){ break; }
		}
		// If no icon has this area ID, input is restored and nothing else happens.
		if( unlockIcon == null ) { Input.enable = true; yield break; }

		// When the area is on a map beyond the reachable ones, that map is activated and the view
		// is snapped to the last reachable map, so the scroll below moves on from there.
		if( ( unLockMapNum_ - 1 ) < unlockMapIdx )
		{
			if( childMapsObj_[ unlockMapIdx ] == null ) { Input.enable = true; yield break; }
			childMapsObj_[ unlockMapIdx ].SetActive( true );
			mapScrollViewPanel_.clipOffset = new Vector2( Mathf.Abs( mapScrollView_.transform.localPosition.x), 0.0f);
			mapScrollView_.transform.localPosition = new Vector3( -mapGrid_.cellWidth * ( unLockMapNum_ - 1 ), 0.0f, 0.0f );
		}
		// Speed 0.1 covers a tenth of the remaining distance each frame. Passing false keeps
		// Input.enable off, because this method manages it itself.
		yield return StartCoroutine( SetScrollMap( unlockMapIdx, 0.1f, false ) );
		yield return new WaitForSeconds( 0.5f );
		MapAreaIcon newOpen = unlockIcon;
		newOpen.IconPlaceNameObj_.SetActive( true );
		newOpen.IconUnlockAnim_.enabled = true;
		newOpen.IconObj_.GetComponent<UIButton>().isEnabled = true;
		newOpen.IconButtonCollider_.enabled = true;
		newOpen.isUnlock_ = true;
		if( newOpen.areaStatusSprite_ != null )
		{
			newOpen.areaStatusSprite_.enabled = true;
			newOpen.statusTween_.enabled = true;
		}
		// The unlock effect is parented under the icon's "UnlockAnim_Root" and destroyed once the
		// animation has finished.
		GameObject unlockEffectObj = Instantiate(Resources.Load("Prefabs/effect/Ef_AreaUnlock")  ) as GameObject;
		unlockEffectObj.transform.parent = newOpen.IconObj_.transform.FindChild("UnlockAnim_Root");
		unlockEffectObj.transform.localPosition = Vector3.zero;
		unlockEffectObj.transform.localScale = Vector3.one;
		//開放SEを再生
		Sound.Instance.playSe(eSe.c_jg1);

		// Waits one frame after enabling the animator before reading the length of its current
		// state.
		yield return null;
		yield return new WaitForSeconds( newOpen.IconUnlockAnim_.GetCurrentAnimatorStateInfo( 0 ).length );
		newOpen.IconUnlockAnim_.enabled = false;
		objMapPageIconRoot_.SetActive( true );
		// Extends the page icons for a newly reached map. When only one map was reachable, the
		// first map had no page icon yet, so two are created. For example, unLockMapNum_ 1 and an
		// area on map 1 gives 2 page icons and unLockMapNum_ 2.
		if( ( unLockMapNum_ - 1 ) < unlockMapIdx )
		{
			if( unLockMapNum_ == 1 )
			{
				CreateMapPageIcon();
			}
			CreateMapPageIcon();
			unLockMapNum_ = unlockMapIdx + 1;
			mapPageIconGrid_.Reposition();
			mapScrollView_.enabled = true;
		}
		Destroy( unlockEffectObj );
		Input.enable = true;

		// Without a common window the sequence ends here. Otherwise the popup stays up until
		// OnButton_CommonWindow_AreaUnlock sets bCommonWindowClose_.
		if( partsCommon_ == null ){ yield break; }

		bCommonWindowClose_ = false;
		partsCommon_.ChangePatten_1Button( "common_button_02" );
		partsCommon_.SetButtonCB( OnButton_CommonWindow_AreaUnlock ); 
		partsCommon_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage( 2151 ) );
		partsCommon_.SetWindowMainText( TextMessage.Instance.castCtrlCode( TextMessage.Instance.getMessage( 2150 ), 1, mArea.name ), string.Empty );

		yield return StartCoroutine( partsCommon_.AppearCommonWindowPopUp() );
		while( !bCommonWindowClose_ )
		{
			yield return null;
		}
		yield return StartCoroutine( partsCommon_.DisapperCommonWindowPopUp( "out" ) );
	}
	
	/// <summary>
	/// Shows or hides both arrows and the page indicator row together.
	/// </summary>
	public void EnableArrowAndPageIcon( bool flg )
	{
		objArrowNext_.SetActive( flg );
		objArrowPrev_.SetActive( flg );
		objMapPageIconRoot_.SetActive( flg );
	}

	/// <summary>
	/// Turns off the unlock animators of every icon past each map's first entry.
	/// </summary>
	public override void FinalizeParts()
	{
		for( int i = 0; i < GetMapNum(); i++ )
		{
			for( int j = 1; j < childMapIcons_[ i ].Count; j++ )
			{
				childMapIcons_[ i ][ j ].IconUnlockAnim_.enabled = false;
			}
		}
	}

	/// <summary>
	/// Called by UICenterOnChild when recentring ends.
	/// </summary>
	public void OnMapScrollFinish()
	{
		isScrollEnd = true;
	}

	#region 地域のアイコン、暗転など

	/// <summary>
	/// 地域のページアイコンの作成
	/// </summary>
	private void CreateMapPageIcon()
	{
		// Adds one page indicator under the page root and re-lays out the grid; a sprite is added
		// to MapPageIconSprites_ in the same order.
		GameObject newObject = Instantiate( objMapPageIconResource_ ) as GameObject;
		Utility.setParent( newObject, objMapPageIconRoot_.transform, true );
		MapPageIconSprites_.Add( newObject.GetComponent<UISprite>() );
		mapPageIconGrid_.Reposition();
	}

	/// <summary>
	/// 画面をスクロールする
	/// </summary>
	/// <param name="nextMapIdx">Next map index.</param>
	private IEnumerator SetScrollMap( int nextMapIdx, float scrollSpeed, bool isNoInputSubstitute = true )
	{
		// Eases the scroll view toward x = -cellWidth * nextMapIdx, covering scrollSpeed of the
		// remaining gap each frame. Within 0.1 of the target it sets the clip offset and snaps
		// exactly. For example, cellWidth 1000, going from 0 to map 1 at 0.2, gives -200, -360,
		// -488 and so on. A speed of 0 never moves, so it loops forever unless already within 0.1.
		Vector3 movingPos = mapScrollView_.transform.localPosition;
		Vector3 targetPos = new Vector3( -mapGrid_.cellWidth * nextMapIdx, movingPos.y, movingPos.z );
		if( isNoInputSubstitute ){ Input.enable = false; }
		while( true )
		{
			Vector3 diffPos = targetPos - movingPos;
			diffPos *= scrollSpeed;
			movingPos = movingPos + diffPos;
			mapScrollView_.transform.localPosition = movingPos;
			if( ( -mapGrid_.cellWidth * nextMapIdx + 0.1f ) >=  mapScrollView_.transform.localPosition.x ) 
			{
				if( mapScrollView_.transform.localPosition.x >= (-mapGrid_.cellWidth * nextMapIdx - 0.1f )) 
				{
					mapScrollViewPanel_.clipOffset = new Vector2( Mathf.Abs( mapScrollView_.transform.localPosition.x), 0.0f);
					mapScrollView_.transform.localPosition = new Vector3( -mapGrid_.cellWidth * nextMapIdx, 0.0f, 0.0f );
					break;
				}
			}
			yield return null;
		}
		if( isNoInputSubstitute ){ Input.enable = true; }
	}

	/// <summary>
	/// 各ケースの更新
	/// </summary>
	private void Update()
	{
		// Each frame, buttons of locked icons are forced to Disabled and those of unlocked icons
		// are put back to Normal; this runs even before enableUpdate_ is set.
		if( childMapIcons_ == null ) { return; }
		for( int i = 0; i < GetMapNum(); i++ )
		{
			for( int j = 0; j < childMapIcons_[ i ].Count; j++ )
			{
				if( !childMapIcons_[ i ][ j ].isUnlock_ )
				{
					//未解放アイコンの操作を不能
					foreach( UIButton button in childMapIcons_[ i ][ j ].IconUiButton_ )
					{
						button.SetState( UIButtonColor.State.Disabled, true );
					}
				}else{
					foreach( UIButton button in childMapIcons_[ i ][ j ].IconUiButton_ )
					{
						if( button.state != UIButtonColor.State.Normal )
						{
							button.SetState( UIButtonColor.State.Normal, true );
						}
					}
				}
			}
		}
		if( !enableUpdate_ ) { return; }
		// Integer division truncates toward zero, and the sign is then dropped, so the index
		// changes halfway between maps. With cellWidth 1000: x -1400 gives -1900/1000 = -1, so map
		// 1; x -1600 gives -2; x 0 gives 0. The result is then clamped to the loaded maps.
		mapCurrentIdx_ = ( int )( mapScrollView_.transform.localPosition.x - mapGrid_.cellWidth * .5f ) / ( int )mapGrid_.cellWidth;
		mapCurrentIdx_ = mapCurrentIdx_ * ( mapCurrentIdx_ < 0 ? -1 : 1 );
		mapCurrentIdx_ = Mathf.Min( ( GetMapNum() - 1 ), mapCurrentIdx_ );
		mapCurrentIdx_ = Mathf.Max( 0, mapCurrentIdx_ );
		
		if( mapScrollView_.isDragging )
		{
			if( isScrollEnd )
			{
				isScrollEnd = false;
			}
		}
		// Arrows show only when input is enabled, more than one map is reachable and no drag or
		// recentring is in progress. Prev is hidden on the first map and Next on the last
		// reachable one.
		if( ( Input.enable && unLockMapNum_ > 1 ) && isScrollEnd )
		{
			if( mapCurrentIdx_ == 0 )
			{
				arrowPrevSprite_.enabled = false;
			}else{
				arrowPrevSprite_.enabled = true;
			}
			if( mapCurrentIdx_ == unLockMapNum_ - 1 )
			{
				arrowNextSprite_.enabled = false;
			}else{
				arrowNextSprite_.enabled = true;
			}
		}else{
			arrowPrevSprite_.enabled = false;
			arrowNextSprite_.enabled = false;
		}
		// The current page is shown at full alpha and the others at one third.
		if( unLockMapNum_ > 1 )
		{
			for( int i = 0; i < MapPageIconSprites_.Count; i++ )
			{
				if( mapCurrentIdx_ == i )
				{
					MapPageIconSprites_[ i ].alpha = 1.0f;
				}else{
					MapPageIconSprites_[ i ].alpha = 0.333333f;
				}
			}
		}
	}
	
	/// <summary>
	/// エリアの拡大（選択したエリアが中心に来るように移動して画像を拡大）
	/// <param name="iconIdx">アイコンのインデックス</param>
	/// </summary>
	public IEnumerator EnterAreaScaling( int iconIdx )
	{
		// Does nothing until a click handler has set choiceIcon_. It zooms the current map toward
		// that icon, offset by the current map's scroll position.
		if( choiceIcon_ == null ){ yield break; }
		Vector3 targetPos = choiceIcon_.IconObj_.transform.localPosition;
		Vector3 targetOffset = new Vector3( -mapGrid_.cellWidth * mapCurrentIdx_, 0.0f, 0.0f );
		yield return StartCoroutine( MenuPartsUtility.EnterAreaScaling( targetPos, targetOffset, childMapsObj_[ mapCurrentIdx_ ] ) );
	}

	/// <summary>
	/// areaIDからmapIDとiconIDに変換
	/// </summary>
	public void ChangeAreaIdx_To_MapIdxAndIconIdx( out int mapIdx, out int iconIdx, int areaID )
	{
		// Treats area IDs as running on from map to map, with each map contributing its icon count
		// minus one. For example, counts {4, 6} and area ID 6: search index 5 does not fit map 0
		// (limit 3), so it drops to 2 and fits map 1, giving map 1, icon 2. An ID beyond the total
		// returns the map count as mapIdx.
		int searchIconIdx = areaID - 1;
		int searchMapIdx = 0;
		for( int i = 0; i < GetMapNum(); i++ )
		{
			if( searchIconIdx <= childMapIcons_[ i ].Count - 1 ) { break; }
			searchIconIdx -= childMapIcons_[ i ].Count - 1;
			searchMapIdx++;
		}
		mapIdx = searchMapIdx;
		iconIdx = searchIconIdx;
	}
	#endregion

	#region ステージをアンロックするためのメソッド、ボタンなど

	/// <summary>
	/// ボタンコールバック1
	/// </summary>
	/// <param name="method">バンドするメソッド</param>
	public void SetButtonCB_Icon01( ButtonCB_AreaChoice method, int mapIdx )
	{
		// Stores the slot-01 handler for one map; a later call for the same map replaces it.
		buttonCB_Icon01[ mapIdx ] = method;
	}

	/// <summary>
	/// ボタンが押されたイベント
	/// </summary>
	public void OnClick_Icon_01()
	{
		// Looks up icon number 1 on the current map. A missing or locked icon plays the reject
		// sound; otherwise the icon becomes choiceIcon_ and the map's handler gets its area ID and
		// icon number. Slots 02 to 07 below behave the same way.
		MapAreaIcon icon = GetMapIconFromMapIdxAndIconId( mapCurrentIdx_, 1 );
		if( icon == null || !icon.isUnlock_ )
		{
			Sound.Instance.playSe(eSe.c_se3);
			return;
		}//エリア未解放、拒否
		choiceIcon_ = icon;
		Debug.Log( "マップ"+(mapCurrentIdx_+1)+"のアイコン01が押されました" );
		if( buttonCB_Icon01 != null )
		{
			if( buttonCB_Icon01[ mapCurrentIdx_ ] != null )
			{
				buttonCB_Icon01[ mapCurrentIdx_ ].Invoke( icon.areaId_, icon.IconIdx_ );
			}
		}
	}


	/// <summary>
	/// ボタンコールバック2
	/// </summary>
	/// <param name="method">バンドするメソッド</param>
	public void SetButtonCB_Icon02( ButtonCB_AreaChoice method, int mapIdx )
	{
		buttonCB_Icon02[ mapIdx ] = method;
	}
	
	/// <summary>
	/// ボタンが押されたイベント
	/// </summary>
	public void OnClick_Icon_02()
	{
		MapAreaIcon icon = GetMapIconFromMapIdxAndIconId ( mapCurrentIdx_, 2 );
		if( icon == null || !icon.isUnlock_ )
		{
			Sound.Instance.playSe(eSe.c_se3);
			return;
		}//エリア未解放、拒否
		choiceIcon_ = icon;
		Debug.Log( "マップ"+(mapCurrentIdx_+1)+"のアイコン02が押されました" );
		Debug.Log( buttonCB_Icon02[ mapCurrentIdx_ ] );
		if( buttonCB_Icon02 != null )
		{
			if( buttonCB_Icon02[ mapCurrentIdx_ ] != null )
			{
				buttonCB_Icon02[ mapCurrentIdx_ ].Invoke( icon.areaId_, icon.IconIdx_ );
			}
		}
	}

	/// <summary>
	/// ボタンコールバック3
	/// </summary>
	/// <param name="method">バンドするメソッド</param>
	public void SetButtonCB_Icon03( ButtonCB_AreaChoice method, int mapIdx )
	{
		buttonCB_Icon03[ mapIdx ] = method;
	}
	
	/// <summary>
	/// ボタンが押されたイベント
	/// </summary>
	public void OnClick_Icon_03()
	{
		MapAreaIcon icon = GetMapIconFromMapIdxAndIconId ( mapCurrentIdx_, 3 );
		if( icon == null || !icon.isUnlock_ )
		{
			Sound.Instance.playSe(eSe.c_se3);
			return;
		}//エリア未解放、拒否
		choiceIcon_ = icon;
		Debug.Log( "マップ"+(mapCurrentIdx_+1)+"のアイコン03が押されました" );
		if( buttonCB_Icon03 != null )
		{
			if( buttonCB_Icon03[ mapCurrentIdx_ ] != null )
			{
				buttonCB_Icon03[ mapCurrentIdx_ ].Invoke( icon.areaId_, icon.IconIdx_ );
			}
		}
	}
	
	/// <summary>
	/// ボタンコールバック4
	/// </summary>
	/// <param name="method">バンドするメソッド</param>
	public void SetButtonCB_Icon04( ButtonCB_AreaChoice method, int mapIdx )
	{
		buttonCB_Icon04[ mapIdx ] = method;
	}
	
	/// <summary>
	/// ボタンが押されたイベント
	/// </summary>
	public void OnClick_Icon_04()
	{
		MapAreaIcon icon = GetMapIconFromMapIdxAndIconId ( mapCurrentIdx_, 4 );
		if( icon == null || !icon.isUnlock_ )
		{
			Sound.Instance.playSe(eSe.c_se3);
			return;
		}//エリア未解放、拒否
		choiceIcon_ = icon;
		Debug.Log( "マップ"+(mapCurrentIdx_+1)+"のアイコン04が押されました" );
		if( buttonCB_Icon04 != null )
		{
			if( buttonCB_Icon04[ mapCurrentIdx_ ] != null )
			{
				buttonCB_Icon04[ mapCurrentIdx_ ].Invoke( icon.areaId_, icon.IconIdx_ );
			}
		}
	}
	
	/// <summary>
	/// ボタンコールバック5
	/// </summary>
	/// <param name="method">バンドするメソッド</param>
	public void SetButtonCB_Icon05( ButtonCB_AreaChoice method, int mapIdx )
	{
		buttonCB_Icon05[ mapIdx ] = method;
	}
	
	/// <summary>
	/// ボタンが押されたイベント
	/// </summary>
	public void OnClick_Icon_05()
	{
		MapAreaIcon icon = GetMapIconFromMapIdxAndIconId ( mapCurrentIdx_, 5 );
		if( icon == null || !icon.isUnlock_ )
		{
			Sound.Instance.playSe(eSe.c_se3);
			return;
		}//エリア未解放、拒否
		choiceIcon_ = icon;
		Debug.Log( "マップ"+(mapCurrentIdx_+1)+"のアイコン05が押されました" );
		if( buttonCB_Icon05 != null )
		{
			if( buttonCB_Icon05[ mapCurrentIdx_ ] != null )
			{
				buttonCB_Icon05[ mapCurrentIdx_ ].Invoke( icon.areaId_, icon.IconIdx_ );
			}
		}
	}
	
	/// <summary>
	/// ボタンコールバック6
	/// </summary>
	/// <param name="method">バンドするメソッド</param>
	public void SetButtonCB_Icon06( ButtonCB_AreaChoice method, int mapIdx )
	{
		buttonCB_Icon06[ mapIdx ] = method;
	}
	
	/// <summary>
	/// ボタンが押されたイベント
	/// </summary>
	public void OnClick_Icon_06()
	{
		MapAreaIcon icon = GetMapIconFromMapIdxAndIconId ( mapCurrentIdx_, 6 );
		if( icon == null || !icon.isUnlock_ )
		{
			Sound.Instance.playSe(eSe.c_se3);
			return;
		}//エリア未解放、拒否
		choiceIcon_ = icon;
		Debug.Log( "マップ"+(mapCurrentIdx_+1)+"のアイコン06が押されました" );
		if( buttonCB_Icon06 != null )
		{
			if( buttonCB_Icon06[ mapCurrentIdx_ ] != null )
			{
				buttonCB_Icon06[ mapCurrentIdx_ ].Invoke( icon.areaId_, icon.IconIdx_ );
			}
		}
	}
	
	/// <summary>
	/// ボタンコールバック7
	/// </summary>
	/// <param name="method">バンドするメソッド</param>
	public void SetButtonCB_Icon07( ButtonCB_AreaChoice method, int mapIdx )
	{
		buttonCB_Icon07[ mapIdx ] = method;
	}
	
	/// <summary>
	/// ボタンが押されたイベント
	/// </summary>
	public void OnClick_Icon_07()
	{
		MapAreaIcon icon = GetMapIconFromMapIdxAndIconId ( mapCurrentIdx_, 7 );
		if( icon == null || !icon.isUnlock_ )
		{
			Sound.Instance.playSe(eSe.c_se3);
			return;
		}//エリア未解放、拒否
		choiceIcon_ = icon;
		Debug.Log( "マップ"+(mapCurrentIdx_+1)+"のアイコン07が押されました" );
		if( buttonCB_Icon07 != null )
		{
			if( buttonCB_Icon07[ mapCurrentIdx_ ] != null )
			{
				buttonCB_Icon07[ mapCurrentIdx_ ].Invoke( icon.areaId_, icon.IconIdx_ );
			}
		}
	}

	/// <summary>
	/// ボタンコールバック( Dimensional: 路地裏 )
	/// </summary>
	/// <param name="method">バンドするメソッド</param>
	public void SetButtonCB_Dimensional( ButtonCB_AreaChoice method, int mapIdx )
	{
		buttonCB_Dimensional[ mapIdx ] = method;
	}
	
	/// <summary>
	/// ボタンが押されたイベント
	/// </summary>
	public void OnClick_Icon_dimensional()
	{
		// The dimensional handler uses list entry 0 directly, and its callback receives the
		// current map index and 0 rather than an area ID.
		if( !childMapIcons_[ mapCurrentIdx_ ][ 0 ].isUnlock_ )
		{
			Sound.Instance.playSe(eSe.c_se3);
			return;
		}//エリア未解放、拒否
		choiceIcon_ = childMapIcons_[ mapCurrentIdx_ ][ 0 ];
		Debug.Log( "マップ"+(mapCurrentIdx_+1)+"のイベントクエスト用アイコンがおされました" );
		if( buttonCB_Dimensional != null )
		{
			if( buttonCB_Dimensional[ mapCurrentIdx_ ] != null )
			{
				buttonCB_Dimensional[ mapCurrentIdx_ ].Invoke( mapCurrentIdx_, 0 );
			}
		}
	}

	/// <summary>
	/// MapIdxとIconIdから、エリア情報をまとめた物（MapAreaIcon）を返す。
	/// </summary>
	private MapAreaIcon GetMapIconFromMapIdxAndIconId( int mapIdx, int icon_no )
	{
		// Matches on IconIdx_, that is the icon number from the object name, not the list
		// position; it returns null when the current map has no such icon.
		MapAreaIcon returnValue = null;
		returnValue = childMapIcons_[ mapIdx ].Find( ( MapAreaIcon iconData ) => iconData.IconIdx_ == icon_no );
		if( returnValue != null ){ return returnValue; }
		return null;
	}

	/// <summary>
	/// 矢印を氷らせる
	/// </summary>
	public void OnPress_Arrow_Next()
	{
		// While an arrow is held, both arrow bounce tweens are frozen; releasing either arrow
		// resumes both.
		arrowPrevTweenPos_.enabled = false;
		arrowNextTweenPos_.enabled = false;
	}

	/// <summary>
	/// 矢印を氷結、解除
	/// </summary>
	public void OnRelease_Arrow_Next()
	{
		arrowPrevTweenPos_.enabled = true;
		arrowNextTweenPos_.enabled = true;
	}

	/// <summary>
	/// 次の地図に進む矢印がクリックされたイベント
	/// </summary>
	public void OnClick_Arrow_Next()
	{
		// The sound plays on every click, but the scroll only starts when the arrow is visible and
		// no drag is under way.
		Sound.Instance.playSe(eSe.c_se1);
		if( arrowNextSprite_.enabled && !mapScrollView_.isDragging )
		{
			StartCoroutine( SetScrollMap( mapCurrentIdx_ + 1, 0.2f ) );
		}
	}
	
	/// <summary>
	/// 前の地図に進む矢印が押された
	/// </summary>
	public void OnPress_Arrow_Prev()
	{
		arrowPrevTweenPos_.enabled = false;
		arrowNextTweenPos_.enabled = false;
	}

	/// <summary>
	/// 前の地図に進む矢印が離された
	/// </summary>
	public void OnRelease_Arrow_Prev()
	{
		arrowPrevTweenPos_.enabled = true;
		arrowNextTweenPos_.enabled = true;
	}
	
	/// <summary>
	/// 前の地図に進む矢印をクリックされた
	/// </summary>
	public void OnClick_Arrow_Prev()
	{
		Sound.Instance.playSe(eSe.c_se1);
		if( arrowPrevSprite_.enabled && !mapScrollView_.isDragging )
		{
			StartCoroutine( SetScrollMap( mapCurrentIdx_ - 1, 0.2f ) );
		}
	}

	//エリアの解除表示の後に表示されるメッセージのボタン
	private void OnButton_CommonWindow_AreaUnlock( MenuParts_CommonWindow.eCommonWindowButtonType buttonType )
	{
		// Releases the wait loop in StartAreaUnlock.
		bCommonWindowClose_ = true;
	}
	

	#endregion

	/// <summary>
	/// Once a second, re-reads event data and toggles the event markers; this coroutine never exits
	/// on its own. A missing event info record or event list leaves the markers unchanged.
	/// </summary>
	private IEnumerator updateEventEffect()
	{
		while(true)
		{
			HomeInfoData homeData = GetServer_EventInfoMng.GetEventInfoData();
			if( homeData != null )
			{
				EventData[] eventData = homeData.event_data;
				if( eventData != null )
				{
					// A guerrilla quest event in progress lights the "light" child of each map's
					// first icon; a drop-up, spawn or present quest event shows that icon's status
					// sprite.
					bool bGuerrilla = System.Array.Exists(eventData, a => (a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Quest_Guerrilla) && GetServer_EventInfoMng.isinEvent(a));
					bool bQuestEvent = System.Array.Exists(eventData, a => ( (a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Quest_Dropup) || (a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Quest_Spaned) ||  (a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Quest_Present)) && GetServer_EventInfoMng.isinEvent(a));

					foreach( List<MapAreaIcon> areaIcon in childMapIcons_ )
					{
						Transform lightTrans = areaIcon[ 0 ].IconObj_.transform.Find( "light" );
						if( lightTrans != null )
						{
							lightTrans.gameObject.SetActive( bGuerrilla );
						}
						if( areaIcon[ 0 ].areaStatusSprite_ != null )
						{
							areaIcon[ 0 ].areaStatusSprite_.enabled = bQuestEvent;
						}
					}


					// Shows the banner's double-point icon while a colosseum ranking guerrilla
					// event is in progress.
					bool bRankingGuerrilla = System.Array.Exists(eventData, a => (a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Colosseum_Ranking_Guerrilla) && GetServer_EventInfoMng.isinEvent(a));
					if( rankingGuerrillaIconTrans_ != null )
					{
						rankingGuerrillaIconTrans_.gameObject.SetActive( bRankingGuerrilla );
					}
				}
			}
			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// Forwards a banner click to the registered callback, if there is one.
	/// </summary>
	private void OnClick_Button_Event_Col_01()
	{
		if( onButton_RankingBanner_ != null )
		{
			onButton_RankingBanner_();
		}
	}

	public void SetButtonCB_RankingBanner( System.Action cb )
	{
		// A null argument is ignored, so once a callback is set it can be replaced but not
		// cleared.
		if( cb != null )
		{
			onButton_RankingBanner_ = cb;
		}
	}
}
