/*
 * Builds a paged colosseum ranking view: one scrollable page per event group, each holding a list
 * of ranking tips that show a player's name, rank, attack, score and leader unit icon. StartUpList
 * reads ranking info, event info and master group data, reuses or instantiates pages and tips,
 * fills them, then jumps to the page whose group matches the ranking info's group. Navigation
 * arrows, page dots and the Notice object are kept in step with pageNow_ by setScrollUp,
 * setScrollDown and SetTeamCurrent. Clicks on a tip record its data and forward a name to a string
 * callback, while UpdateCoroutine turns a held unit icon into a UserUnit passed to a second
 * callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MenuParts_ColosseumRankingList : MenuPartsBase
{
	//１アイコンを表示してたらタッチを無効にする時間
	private const float ONPRESS_HOLD_ENABLE_TIME = 0.5f;		// (秒) 

	private Transform transform_;
	/// <summary>
	/// Ranking data supplied through SetColosseumRankingData; StartUpList reads group_data from it,
	/// so that setter must run before StartUpList.
	/// </summary>
	private Param.EvRankingData evrankingdata_;
	private UICenterOnChild RanKingCenterOnChild;
	private System.Action<string> selectedCB_ = null;

	private GameObject Arrow_Next_;
	private GameObject Arrow_Prev_;
	private GameObject Page_Background_;

	private UILabel SortOrder_Label;

	private GameObject Notice_;
	
	/// <summary>
	/// Snapshot of one tip's leader unit, kept so a long press can rebuild a UserUnit without
	/// reading the tip's labels.
	/// </summary>
	private class IconList
	{
		public GameObject Icon_;
		
		public int unitLv_ = 0;
		public int unitNo_ = 0;		// img_no freav画像,uimeshでも可. 0=なし.
		
		public int gauge_lvup;		// 全パラレベルボーナス
		public int gauge_bonus;		// コンプボーナス
		public int gauge_over = 0;	// ゲージ溢れを利用して覚醒できる場合は1
	}
	
	/// <summary>
	/// One page of the ranking view, tied to one event group through groupID_.
	/// </summary>
	private class RanKingList
	{
		public GameObject Ranking_;
		public GameObject Fade_;
		public GameObject None_LabelObj_;
		public UILabel None_Label_;
		public int groupID_ = 0;
		public UIScrollView scrollViewList_;
		public UITable listTable_;
		
		//１つの順位枠の子を保存
		public List<RanKingMenbarList> RanKingMenbarList_;
		
		public List<IconList> IconListDatas_ = null;
		
		/// <summary>
		/// Entries shown when the page is in its own-rank mode; filled only for the page whose
		/// group matches the ranking info's group.
		/// </summary>
		public Param.GroupRankingData[] myRank_ = null;
		/// <summary>
		/// Full ranking entries for this page's group.
		/// </summary>
		public Param.GroupRankingData[] mRank_ = null;
	}
	
	/// <summary>
	/// Cached components of one ranking tip, plus the data last written into it so a click can be
	/// mapped back to an entry.
	/// </summary>
	private class RanKingMenbarList
	{
		public GameObject tipRoot_;
		public Transform tipRootTrans_;
		public UITweener[] tipRootTweens_;
		public UIWidget tipRootWidget_;
		
		public UILabel UseName_;
		public UILabel UseLank_;
		public UISprite RankingIcon_;
		
		public UIButton RankingButtonIcon_;
		public UILabel RankingNo_;
		public UILabel Attack_;
		public UILabel Point_;
		
		public Transform MonsterIcon_;
		public Param.GroupRankingData groupRankingdata_;
	}
	
	private List<RanKingList> RanKingList_;

	private UIGrid uiGrid_;
	private UIScrollView scrollViewList_All;

	private List<GameObject> PageObj_;
	private UIGrid uiPageGrid_;
	
	private UITweener[] tweens_;
	
	/// <summary>
	/// Number of pages, counted as one per master group in StartUpList; it bounds setScroll and the
	/// arrow logic.
	/// </summary>
	private int pageMax_ = 0;
	private int pageNow_ = 0;
	private Param.EvRankingInfo rankingInfo_ = null;

	/// <summary>
	/// Toggled between 0 (own-rank entries) and 1 (full list) by MyRanKingSelect; StartUpList sets
	/// it to -1 so the first toggle lands on 0.
	/// </summary>
	private int isMyRank = 0;
	
	public UILabel RankingLabel_;
	public UILabel TitleLabel_;
	public UILabel BPLabel_;
	
	/// <summary>
	/// Index into RanKingList_ of the page whose groupID_ matches the ranking info's group;
	/// MyRanKingSelect rebuilds only this page.
	/// </summary>
	private int myRank_ = 0;
	
	public Param.GroupRankingData lastChoiceGroupRankingData { get; private set; }
	
	//押されてるオブジェクト
	private GameObject pressObject_;
	
	//押してからの経過時間
	private float pressCurrentTime_ = -1.0f;		// -1=押されていない or キャンセルされた
	
	//アイコン長押しCB
	private System.Action<Param.UserUnit> buttonCB_HoldUnit_ = null;

	private GameObject objListResource_;
	private GameObject objListTipResource_;
	private GameObject objUnitIconResource_;
	private GameObject objPageIconResource_;

	public override void Initialize()
	{
		// Guarded by isInit_, so repeated InitializeParts calls do not look up children or load
		// prefabs again.
		if(isInit_){
			return;
		}
		transform_ = transform;

		tweens_ = gameObject.GetComponents<UITweener>();
		
		RanKingList_ = new List<RanKingList>();
		PageObj_ = new List<GameObject>();
		
		scrollViewList_All = transform_.FindChild("ScrollView").GetComponent<UIScrollView>();
		uiGrid_ = transform_.FindChild("ScrollView/Draggable").GetComponent<UIGrid>();
		uiPageGrid_ = transform_.FindChild("Page_Root").GetComponent<UIGrid>();
		RanKingCenterOnChild = transform_.FindChild("ScrollView/Draggable").GetComponent<UICenterOnChild>();
		
		
		RankingLabel_ = transform_.FindChild("Top/Ranking/Ranking_Label").GetComponent<UILabel>();
		TitleLabel_ = transform_.FindChild("Top/BP/Title_Label").GetComponent<UILabel>();
		BPLabel_ = transform_.FindChild("Top/BP/BP_Label").GetComponent<UILabel>();
		
		Arrow_Next_ = transform_.FindChild("Arrow_Next").gameObject;
		Arrow_Prev_ = transform_.FindChild("Arrow_Prev").gameObject;
		
		Page_Background_ = transform_.FindChild("Page_Background").gameObject;
		
		Notice_ = transform_.FindChild("Top/Notice").gameObject;
		SortOrder_Label = transform_.FindChild("Top/Notice/SortOrder_Label").GetComponent<UILabel>();
		
		// The four prefabs loaded here are the templates for pages, tips, unit icons and page dots
		// instantiated later.
		objListResource_ = Resources.Load("Prefabs/GUI/Menu/Panel_Colosseum_Ranking_List") as GameObject;
		objListTipResource_ = Resources.Load("Prefabs/GUI/Menu/Ranking_List_Tip_01")as GameObject;
		objUnitIconResource_ = Resources.Load<GameObject>("Prefabs/GUI/Menu/hang_item_01");
		objPageIconResource_ = Resources.Load<GameObject>("Prefabs/GUI/Menu/Page_Icon");
		
		// Registers a click on the panel root itself; a click there leaves
		// lastChoiceGroupRankingData null in MyOnClick.
		Utility.setupButtonWithArgument(gameObject, true, eButtonTrigger.Click, this, null);
		
		isInit_ = true;
	}

	//------------------------------------------------------------------------------
	// 						★New★ 	用ダイアログ初期化
	//------------------------------------------------------------------------------
	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();
		yield return StartCoroutine (StartUpList (args));
	}

	//----------------------------------------------------------------------
	// ★New★ 	リストアップ
	//----------------------------------------------------------------------
	public IEnumerator StartUpList(Hashtable args)
	{
		// When the screen is reopened from deck detail, the list built earlier is kept as it is
		// and nothing is reloaded.
		if (args != null && args.ContainsKey("prev_screen_deck_detail"))
		{	///< デッキ詳細から戻ってきた場合
			yield break;
		}
		
		rankingInfo_ = GetServer_RankingInfoMng.GetRankingInfo();
		string updateTimeStr = string.Empty;
		
		if (!string.IsNullOrEmpty(rankingInfo_.last_ranking_updated))
		{
			DateTime rankingUpdateTime = DateTime.Parse(rankingInfo_.last_ranking_updated);
			// Hour is not padded and minutes are padded to two digits, so 9:05 stays "9:05" and
			// 14:30 gives "14:30".
			updateTimeStr = rankingUpdateTime.Hour.ToString() + ":" + rankingUpdateTime.Minute.ToString("00");
			RankingLabel_.text = TextMessage.Instance.castCtrlCode( TextMessage.Instance.getMessage( 4258 ),1,updateTimeStr);
		}
		else
		{
			RankingLabel_.text = TextMessage.Instance.getMessage(4293);
		}
		pageNow_ = 0;
		pageMax_ = 0;
		
		TitleLabel_.text = TextMessage.Instance.getMessage(4298);
		
		BPLabel_.text = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage( 4297 ),1,rankingInfo_.score.ToString());
		
		Param.GroupData[] groupdata = evrankingdata_.group_data;
		
		Param_m_colosseum_ev mColosseumEv = null;
		
		Param.HomeInfoData evInfo = GetServer_EventInfoMng.GetEventInfoData();
		if (evInfo != null) 
		{
			Param.EventData[] evData = evInfo.event_data;
			if (evData != null && evData.Length > 0)
			{
				foreach (Param.EventData ev in evData) 
				{
					// Takes the first colosseum ranking event that is currently active and has
					// master data; later matches are skipped by the break.
					if (ev.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Colosseum_Ranking && (GetServer_EventInfoMng.isinEvent (ev)))
					{
						mColosseumEv = MasterData.getColosseumEvDataFromId (ev.event_target_id);
						if(mColosseumEv != null) break;
					}
				}
			}
		}
		
		//groupIDリストマスタ取得
		Param_m_colosseum_ev_group[] colosseum_ev_group_ = MasterData.getColosseumEvGroupDatasFromEvId(mColosseumEv.id);
		
		int rankingcount = 0;
		int rankingcountALL = RanKingList_.Count;
		
		// Walks the master groups in order; each one becomes one page, so the page order follows
		// the master data, not groupdata.
		for (int i = 0; i < colosseum_ev_group_.Length; i++)
		{
			// Maps the master group id to an index in groupdata; an id not found falls back to
			// index 0.
			int id = GetGroupRankingData(groupdata,colosseum_ev_group_[i].id);
			
			Param.GroupRankingData[] grouprankingdata = groupdata[id].group_ranking_data;
			// Existing pages are reused in order, and only tips beyond the current count are
			// instantiated, so a reopened list keeps its objects.
			if(rankingcount < rankingcountALL)
			{
				for (int j = 0; j < grouprankingdata.Length; j++)
				{
					//不足してる分をインスタンス作る
					if(RanKingList_[rankingcount].RanKingMenbarList_.Count > j) continue;
					
					GameObject obj = Instantiate(objListTipResource_) as GameObject;
					RanKingList_[rankingcount].RanKingMenbarList_.Add(CreateRanKingMenbar(obj,RanKingList_[rankingcount].listTable_));
				}
			
				RanKingList_[rankingcount].groupID_ = groupdata[id].group_id;
				RanKingList_[rankingcount].mRank_ = grouprankingdata;
				
				//Gridのリサイズ
				RanKingList_[rankingcount].listTable_.repositionNow = true;
				
				//表示位置初期化
				RanKingList_[rankingcount].scrollViewList_.ResetPosition();
				
				rankingcount++;
			}
			else
			{
				// No page left to reuse, so a new page is instantiated and its scroll view, table,
				// fade and empty label are cached.
				RanKingList attackinfardata = new RanKingList();
				
				GameObject obj = Instantiate(objListResource_) as GameObject;
				attackinfardata.Ranking_ = CreateRanKingList(obj,null);

				attackinfardata.listTable_ = attackinfardata.Ranking_.transform.FindChild("ScrollView/Draggable").GetComponent<UITable>();
				attackinfardata.scrollViewList_ = attackinfardata.Ranking_.transform.FindChild("ScrollView").GetComponent<UIScrollView>();

				attackinfardata.Fade_ = attackinfardata.Ranking_.transform.FindChild("Fade").gameObject;
	
				attackinfardata.None_LabelObj_ = attackinfardata.Ranking_.transform.FindChild("None_Label").gameObject;
				attackinfardata.None_Label_ = attackinfardata.Ranking_.transform.FindChild("None_Label").GetComponent<UILabel>();

				// IconListDatas_ is created here and cleared before each refill;
				// CreateRanKingMenbarPanel appends one entry per filled tip.
				attackinfardata.IconListDatas_ = new List<IconList>(5);
				attackinfardata.RanKingMenbarList_ = new List<RanKingMenbarList>();

				for (int j = 0; j < grouprankingdata.Length; j++)
				{
					//不足してる分をインスタンス作る
					obj = Instantiate(objListTipResource_) as GameObject;
					attackinfardata.RanKingMenbarList_.Add(CreateRanKingMenbar(obj,attackinfardata.listTable_));
				}
			
				attackinfardata.listTable_.repositionNow = true;
				
				//表示位置初期化
				attackinfardata.scrollViewList_.ResetPosition();
				
				attackinfardata.mRank_ = grouprankingdata;
				attackinfardata.groupID_ = groupdata[id].group_id;
				
				rankingcount++;
				
				RanKingList_.Add(attackinfardata);
			}
			pageMax_++;
		}
		uiGrid_.repositionNow = true;
		Debug.Log("pageMax_ " + pageMax_);
		
		// Finds the page for the ranking info's group and gives it the entries of the groupdata
		// element whose group_id is 0, or the first element if there is none.
		for (int i = 0; i < RanKingList_.Count; i++)
		{
			if(RanKingList_[i].groupID_ == rankingInfo_.m_colosseum_ev_group_id)
			{
				int id = GetGroupRankingData(groupdata,0);
				Param.GroupRankingData[] grouprankingdata = groupdata[id].group_ranking_data;
				RanKingList_[i].myRank_ = grouprankingdata;
				myRank_ = i;
			}
		}
		
		//全順位リストインスタンス作成
		for (int i = 0; i < RanKingList_.Count; i++)
		{
			int count = 0;
			// Clearing first matters because CreateRanKingMenbarPanel appends, so refilling
			// without it would leave stale icon records for the long-press lookup.
			RanKingList_[i].IconListDatas_.Clear();
			
			count = RanKingList_[i].mRank_.Length;
			
			// Tips past the entry count are hidden rather than destroyed, so they can be reused on
			// a later refresh.
			for(int j = count; j < RanKingList_[i].RanKingMenbarList_.Count; j++)
			{
				RanKingList_[i].RanKingMenbarList_[j].tipRoot_.SetActive(false);
			}
			
			for(int j = 0; j < count;j++)
			{
				CreateRanKingMenbarPanel(i,j,RanKingList_[i].mRank_[j]);
			}

			// A page with no entries shows the fade and the empty-list label instead of tips.
			if (count > 0) {
				RanKingList_[i].Fade_.SetActive (false);
				RanKingList_[i].None_LabelObj_.SetActive (false);
			} else {
				RanKingList_[i].Fade_.SetActive (true);
				RanKingList_[i].None_LabelObj_.SetActive (true);
				RanKingList_[i].None_Label_.text = TextMessage.Instance.getMessage (4294);
			}
		}
		
		//isMyRank = 0で自分の順位が中心
		isMyRank = -1;
		// With isMyRank at -1, the toggle inside MyRanKingSelect gives 0, so the own page opens in
		// own-rank mode.
		yield return StartCoroutine(MyRanKingSelect()); 
		
		//Page分のインスタンス作成
		for (int i = 0; i < pageMax_; i++)
		{
			// Page dots are created only beyond those already present, matching the reuse of pages
			// above.
			if(PageObj_.Count > i) continue;
			
			GameObject obj = Instantiate(objPageIconResource_) as GameObject;
			
			Utility.setParent(obj, uiPageGrid_.transform, true );
			
			PageObj_.Add(obj);
		}
		uiPageGrid_.repositionNow = true;
		
		// Starts on the own page found above; if no page matched, myRank_ keeps its previous
		// value.
		pageNow_ = myRank_;
		
		SetTeamCurrent(pageNow_);
		

		//自分には付かないボタン調整
		if (pageNow_ <= 0 && pageMax_ >= 1)
		{
			Arrow_Prev_.SetActive (false);
			Arrow_Next_.SetActive (pageMax_ > 1);
		} 
		else
		{
			Arrow_Prev_.SetActive (true);
			if(pageMax_ - 1 > pageNow_)
			{
				Arrow_Next_.SetActive (true);
			}
			else
			{
				Arrow_Next_.SetActive (false);
			}
		}


		if (RanKingList_[myRank_].myRank_ != null && RanKingList_[myRank_].myRank_.Length > 0)
		{
			Notice_.SetActive(true);
		}
		else
		{
			Notice_.SetActive(false);
		}
		
		// Set to 0 again after MyRanKingSelect, which has already left it at 0, so the next toggle
		// switches to the full list.
		isMyRank = 0;
		
		SortOrder_Label.text = TextMessage.Instance.getMessage(4256);
		
		Page_Background_.SetActive(true);
	}
	
	
	//グループリスト作成
	public GameObject CreateRanKingList(GameObject RootObj,int[] rankingdata)
	{
		// Parents the page under the horizontal grid, which lays out one page per cell.
		Utility.setParent(RootObj, uiGrid_.transform, true );

		return RootObj;
	}
	
	//リストの子供作成
	private RanKingMenbarList CreateRanKingMenbar(GameObject RootObj,UITable listTable)
	{
		// Caches every label, sprite and root needed later so filling a tip needs no child
		// searches.
		RanKingMenbarList createData = new RanKingMenbarList();
		
		createData.tipRoot_ = RootObj;
		createData.tipRootTrans_ = createData.tipRoot_.transform;
		createData.tipRootTweens_ = createData.tipRootTrans_.GetComponents<UITweener>();
		createData.tipRootWidget_ = createData.tipRootTrans_.GetComponent<UIWidget>();
		createData.RankingButtonIcon_ = createData.tipRootTrans_.GetComponent<UIButton>();

		createData.UseName_ = createData.tipRootTrans_.FindChild("Background/Line_01/Label_UseName").GetComponent<UILabel>();
		createData.UseLank_ = createData.tipRootTrans_.FindChild("Background/Line_01/Label_UseLank").GetComponent<UILabel>();
		createData.RankingIcon_ = createData.tipRootTrans_.FindChild("Background/Line_01/Conne_Icon").GetComponent<UISprite>();
		createData.RankingNo_ = createData.tipRootTrans_.FindChild("Background/Line_01/Conne_Icon/Label_Ranking").GetComponent<UILabel>();

		createData.Attack_ = createData.tipRootTrans_.FindChild("Background/Line_02/Label_Attack").GetComponent<UILabel>();
		createData.Point_ = createData.tipRootTrans_.FindChild("Background/Line_02/Label_Point").GetComponent<UILabel>();

		createData.MonsterIcon_ = createData.tipRootTrans_.FindChild("Background/MonsterIcon_Root");

		// Tip tweens are stopped as soon as the tip is created.
		NGUITweenUtility.Stop(createData.tipRootTweens_, string.Empty);
		
		Utility.setParent(createData.tipRootTrans_.gameObject, listTable.transform, true );

		// Click is wired on the tip root and press/release on the unit icon root; MyOnPress tests
		// that icon root's name.
		Utility.setupButtonWithArgument(createData.tipRootTrans_.gameObject, true, eButtonTrigger.Click, this, null);
		Utility.setupButtonWithArgument(createData.MonsterIcon_.gameObject, true, eButtonTrigger.Press, this, null);
		Utility.setupButtonWithArgument(createData.MonsterIcon_.gameObject, true, eButtonTrigger.Release, this, null);
		
		
		
		return createData;
	}
	

	private void CreateRanKingMenbarPanel(int id , int no ,Param.GroupRankingData data)
	{
		// The tip at index no must already exist on page id; callers create missing tips before
		// calling this.
		RanKingMenbarList createData = RanKingList_[id].RanKingMenbarList_[no];
		MenuParts_IconUnit unitIconImage = null;
		
		createData.tipRoot_.SetActive(true);
		createData.groupRankingdata_ = data;
		createData.UseName_.text = data.name;
		createData.UseLank_.text = TextMessage.Instance.castCtrlCode( TextMessage.Instance.getMessage( 4295 ),1,data.rank_now.ToString());
		// Ranks 1 to 3 get their own icon sprite; every other rank, including 0 or negative
		// values, gets the fourth.
		if (data.disp_ranking == 1)
		{
			createData.RankingIcon_.spriteName = "Ranking_RankIcon_01";
		}
		else if (data.disp_ranking == 2)
		{
			createData.RankingIcon_.spriteName = "Ranking_RankIcon_02";
		}
		else if (data.disp_ranking == 3)
		{
			createData.RankingIcon_.spriteName = "Ranking_RankIcon_03";
		}
		else
		{
			createData.RankingIcon_.spriteName = "Ranking_RankIcon_04";
		}
		
		// Displayed attack is the sum of three leader values, e.g. base 1000 + lvup 50 + bonus 20
		// gives 1070.
		int attack_value = data.leader_unit_base_attack + data.leader_unit_gauge_lvup + data.leader_unit_gauge_bonus;
		
		createData.RankingNo_.text = data.disp_ranking.ToString();
		createData.Attack_.text = TextMessage.Instance.castCtrlCode( TextMessage.Instance.getMessage( 4296 ),1,attack_value.ToString());
		createData.Point_.text = TextMessage.Instance.castCtrlCode( TextMessage.Instance.getMessage( 4297 ),1,data.disp_score.ToString());

		// The entry whose auid matches the locally saved auid gets the second tip background,
		// marking it apart from the others.
		if (data.auid.ToString() == LocalSaveData.Instance.auid_)
		{
			createData.RankingButtonIcon_.normalSprite = "Ranking_List_Tip_02";
		}
		else
		{
			createData.RankingButtonIcon_.normalSprite = "Ranking_List_Tip_01";
		}
			
		// Old icons are destroyed before a new one is added; Destroy takes effect at frame end, so
		// childCount stays fixed while this loop runs.
		for (int j = 0; j < createData.MonsterIcon_.childCount; ++j)
		{
			UnityEngine.Object.Destroy(createData.MonsterIcon_.GetChild(j).gameObject);
		}
		
		GameObject obj = Instantiate(objUnitIconResource_) as GameObject;
		
		Utility.setParent( obj, createData.MonsterIcon_, true );
		
		unitIconImage = obj.AddComponent<MenuParts_IconUnit>();
		
		unitIconImage.InitializeParts(null);
		unitIconImage.SetChangeDrawGrid(false);
		unitIconImage.SetDrawPlate(false);
		unitIconImage.SetBoxCollider(false);
		unitIconImage.SetUnitIcon(data.leader_m_unit_id, true);
		
		
		unitIconImage.SetLabelUnitLevel(data.leader_unit_level.ToString());
		
		// Icon_ is the MonsterIcon_Root object, the same object MyOnPress stores, which is how
		// UpdateCoroutine matches a press to this record.
		IconList datanum = new IconList();
		datanum.Icon_ = createData.MonsterIcon_.transform.gameObject;
		datanum.unitNo_ = data.leader_m_unit_id;
		datanum.unitLv_ = data.leader_unit_level;

		datanum.gauge_lvup = data.leader_unit_gauge_lvup;
		datanum.gauge_bonus = data.leader_unit_gauge_bonus;
		datanum.gauge_over = data.leader_unit_gauge_over;
		
		RanKingList_[id].IconListDatas_.Add(datanum);
	}
	
	public override void FinalizeParts()
	{
		// Puts the panel's own tweens back at their start so the next opening plays them from the
		// beginning.
		for (int i = 0; i < tweens_.Length; i++)
		{
			tweens_[i].ResetToBeginning();
		}
	}
	
	private void SetLabel( string path, string setStr ){
		
		UILabel label = transform_.FindChild( path ).GetComponent<UILabel>();
		if( label==null ){
			return;
		}
		if( label != null ){
			
			// Any SimpleMessageDraw on the label is removed right away before the text is set.
			SimpleMessageDraw simpleMessage = label.GetComponent<SimpleMessageDraw>();
			if( simpleMessage != null ){
				DestroyImmediate( simpleMessage );
			}
			
			label.text = setStr;
			
		}
	}
	
	/// <summary>
	/// Linear search returning the array index of the matching group_id; when no group matches it
	/// returns 0, so callers get the first group.
	/// </summary>
	public int GetGroupRankingData(Param.GroupData[] groupdata, int id)
	{
		for (int i = 0; i < groupdata.Length; i++)
		{
			if(groupdata[i].group_id == id)
			{
				return i;
			}
		}
		return 0;
	}
	
	public void setScrollUp()
	{
		// Moves to the next page; setScroll ignores an index at or past pageMax_.
		pageNow_ ++;
		
		setScroll(pageNow_);
		
		if(pageNow_ >= pageMax_ - 1)
		{
			Arrow_Next_.SetActive(false);
		}
		
		Arrow_Prev_.SetActive(true);
		
		// Notice is shown only on the page for the ranking info's group, and only when that page
		// has own-rank entries.
		if (RanKingList_[pageNow_].groupID_ == rankingInfo_.m_colosseum_ev_group_id)
		{
			if ((RanKingList_[pageNow_].myRank_ != null && RanKingList_[pageNow_].myRank_.Length > 0))
			{
				Notice_.SetActive(true);
			}
			else
			{
				Notice_.SetActive(false);
			}
		}
		else
		{
			
			Notice_.SetActive(false);
		}
	}
	
	public void setScrollDown()
	{
		pageNow_ --;
		
		setScroll(pageNow_);
		
		// Clamped after setScroll, which already ignores a negative page, so pageNow_ never stays
		// below 0 here.
		if (pageNow_ <= 0)
		{
			pageNow_ = 0;
			Arrow_Prev_.SetActive (false);
		}
		
		Arrow_Next_.SetActive (true);
		
		if (RanKingList_[pageNow_].groupID_ == rankingInfo_.m_colosseum_ev_group_id)
		{
			if ((RanKingList_[pageNow_].myRank_ != null && RanKingList_[pageNow_].myRank_.Length > 0))
			{
				Notice_.SetActive(true);
			}
			else
			{
				Notice_.SetActive(false);
			}
		}
		else
		{
			
			Notice_.SetActive(false);
		}
	}

	public void setScroll(int page)
	{
		// Out-of-range pages are ignored, leaving view and dots unchanged.
		if(0 <= page && page < pageMax_)
		{
			RanKingCenterOnChild.CenterOn(RanKingList_[page].Ranking_.transform);
			SetPage (page);
		}
	}
	
	public void SetTeamCurrent(int Index)
	{
		// Moves the scroll view left by one cell per page and shifts the clip offset by the
		// opposite amount, so the clipped area covers that page. With cellWidth 640 and Index 2
		// the view sits at x -1280 and clipOffset is (1280, 0).
		Vector3 currentPos = scrollViewList_All.transform.localPosition;

		//チーム切り替え箇所設定
		currentPos.x = uiGrid_.cellWidth * Index * -1;

		scrollViewList_All.transform.localPosition = currentPos;
		
		UIPanel scrollPanel = scrollViewList_All.GetComponent<UIPanel>();

		scrollPanel.clipOffset = new Vector2(currentPos.x * -1, 0);
		
		//切り替えた位置にロック追従
		setScroll(Index);
	}
	
	public void SetPage(int page)
	{
		// The dot at the current page gets the first sprite and all others the second.
		for (int i = 0; i < PageObj_.Count; i++)
		{
			UISprite spritepage = PageObj_[i].transform.GetComponent <UISprite>();
			
			if (i == page)
			{
				spritepage.spriteName = "Page_Icon_01";
			}
			else
			{
				spritepage.spriteName = "Page_Icon_02";
			}
		}
	}
	
	//関数/////////////////////////
	public void SetColosseumRankingData(Param.EvRankingData evrankingdata)
	{
		evrankingdata_ = evrankingdata;
	}
	
	public string GetGroupName()
	{
		// Uses the current page's group; a failed master lookup returns a fixed fallback string
		// instead of null.
		Param_m_colosseum_ev_group param_m_colosseum_ev_group = MasterData.getColosseumEvGroupDataFromId(RanKingList_[pageNow_].groupID_);
		
		if(param_m_colosseum_ev_group == null) return "失敗";
		
		return param_m_colosseum_ev_group.name;
	}
	public string GetGroupName(int groupID)
	{
		Param_m_colosseum_ev_group param_m_colosseum_ev_group = MasterData.getColosseumEvGroupDataFromId(groupID);
		
		if(param_m_colosseum_ev_group == null) return "失敗";
		
		return param_m_colosseum_ev_group.name;
	}
	
	public void SetButtonCB( System.Action<string> cb ){		
		selectedCB_ = cb;
	}
	
	/// <summary>
	/// Nothing is done without a registered callback, and lastChoiceGroupRankingData is not updated
	/// in that case.
	/// </summary>
	private void MyOnClick( GameObject obj ){
		
		if(selectedCB_==null){
			return;
		}
		
		//イベントのウィンドウの順位リストから選んだかどうかの判別と、それからその順位データの取得
		lastChoiceGroupRankingData = null;
		if (RanKingList_ != null) 
		{
			if(RanKingList_.Count > 0)
			{
				// Searches tips on every page for the clicked object; a click on anything other
				// than a tip, such as the panel root, leaves the choice null.
				foreach (var rankingList in RanKingList_) 
				{
					if (rankingList.RanKingMenbarList_ != null) 
					{
						foreach (var rankingMemberList in rankingList.RanKingMenbarList_) 
						{
							if (rankingMemberList.tipRoot_ == obj) 
							{
								lastChoiceGroupRankingData = rankingMemberList.groupRankingdata_;
								break;
							}
						}
					}
					if(lastChoiceGroupRankingData != null) break;           
				}
			}
		}
		
		// Unity names instances with a "(Clone)" suffix, which is removed, so a tip reports
		// "Ranking_List_Tip_01".
		selectedCB_.Invoke( obj.name.Replace("(Clone)",string.Empty) );
	}
	
	public IEnumerator MyRanKingSelect()
	{
		// Works only on the own page. Each call flips isMyRank: -1 becomes 0, 0 becomes 1 and 1
		// becomes 2 % 2 = 0.
		int myRank = myRank_;
		int count = 0;
		
		isMyRank ++;
		isMyRank %= 2;
		
		if(isMyRank == 0)
		{
			SortOrder_Label.text = TextMessage.Instance.getMessage(4256);
		}
		else
		{
			SortOrder_Label.text = TextMessage.Instance.getMessage(4257);
		}
		count = RanKingList_[myRank].RanKingMenbarList_.Count;
		
		// All tips are hidden first; only those refilled below are shown again.
		for(int j = 0; j < count; j++)
		{
			RanKingMenbarList tipData = RanKingList_[myRank].RanKingMenbarList_[j];
			tipData.tipRoot_.SetActive(false);
		}
		
		RanKingList_[myRank].IconListDatas_.Clear();
		
		List<Param.GroupRankingData> rank = new List<Param.GroupRankingData>();
		
		// Mode 0 uses the own-rank entries when there are any, otherwise the full list; mode 1
		// always uses the full list.
		if(isMyRank == 0)
		{
			//自分から探索
			if ((RanKingList_[myRank].myRank_ != null && RanKingList_[myRank].myRank_.Length > 0))
			{
				Notice_.SetActive(true);
				for (int i = 0; i < RanKingList_[myRank].myRank_.Length; i++)
				{
					rank.Add(RanKingList_[myRank].myRank_[i]);
				}
				
			}
			else
			{
				Notice_.SetActive(false);
				if(RanKingList_[myRank].mRank_ != null)
				{
					for (int i = 0; i < RanKingList_[myRank].mRank_.Length; i++)
					{
						rank.Add(RanKingList_[myRank].mRank_[i]);
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < RanKingList_[myRank].mRank_.Length; i++)
			{
				rank.Add(RanKingList_[myRank].mRank_[i]);
			}
		}
		
		count = rank.Count;
		
		for(int j = 0; j < count; j++)
		{
			// Tips that already exist are reused; a missing one is instantiated before being
			// filled.
			if(RanKingList_[myRank].RanKingMenbarList_.Count > j) 
			{	

			}
			else
			{
				GameObject obj = Instantiate(objListTipResource_) as GameObject;
				RanKingList_[myRank].RanKingMenbarList_.Add(CreateRanKingMenbar(obj,RanKingList_[myRank].listTable_));
			}
			CreateRanKingMenbarPanel(myRank,j,rank[j]);
		}

		//Gridのリサイズ
		RanKingList_[myRank].listTable_.repositionNow = true;
		
		//表示位置初期化
		RanKingList_[myRank].scrollViewList_.ResetPosition();
		
		if (count > 0) {
			RanKingList_[myRank].Fade_.SetActive (false);
			RanKingList_[myRank].None_LabelObj_.SetActive (false);
		} else {
			RanKingList_[myRank].Fade_.SetActive (true);
			RanKingList_[myRank].None_LabelObj_.SetActive (true);
			RanKingList_[myRank].None_Label_.text = TextMessage.Instance.getMessage (4294);
		}
		
		// Runs to completion in one frame; it is a coroutine only so StartUpList can yield on it.
		yield break;
	}
	
	/// <summary>
	/// Returns the own entry's index minus 2, floored at 0: index 5 gives 3, index 1 gives 0, and
	/// no match also gives 0.
	/// </summary>
	public int myRankNo(Param.GroupRankingData[] data)
	{
		for (int i = 0; i < data.Length; i++)
		{
			if(data[i].auid.ToString() == LocalSaveData.Instance.auid_)
			{
				if(i - 2 < 0) return 0;
				
				return i - 2;
			}
		}
		return 0;
	}
	
	void OnEnable()
	{
		// Stopping by name before starting keeps a single long-press loop running after the object
		// is enabled again.
		StopCoroutine("UpdateCoroutine");
		
		StartCoroutine("UpdateCoroutine");
	}

	///<summary>長押し更新処理</summary>
	private IEnumerator UpdateCoroutine()
	{
		while(true)
		{
			//ドラッグ時は長押しキャンセル
			if(pressCurrentTime_ > -1.0f && ! RanKingList_[pageNow_].scrollViewList_.isDragging) pressCurrentTime_ += Time.deltaTime;
			
			//1アイコンのボタンを押してたら
			if(pressCurrentTime_ > ONPRESS_HOLD_ENABLE_TIME && pressObject_ != null)
			{
				//誰のアイコンか検索
				foreach (var icon in RanKingList_[pageNow_].IconListDatas_)
				{
					if(icon.Icon_ == pressObject_)
					{
						Debug.Log("アイコン長押しした");
						
						//ここが受け取り側処理だとある意味安心設計(クリックからの長押し解除忘れ)
						Param.UserUnit unit = new Param.UserUnit();
						unit.m_unit_id = icon.unitNo_;
						unit.level = icon.unitLv_;
						unit.gauge_lvup = icon.gauge_lvup;
						unit.gauge_bonus = icon.gauge_bonus;
						unit.gauge_over = icon.gauge_over;
						if (buttonCB_HoldUnit_ != null) buttonCB_HoldUnit_.Invoke (unit);
						
						// Resetting to -1 makes a hold fire once per press; the timer then stays
						// idle until the next press.
						pressCurrentTime_ = -1.0f;
						
						break;	// break is necessary!
					}
				}
			}
			
			yield return null;
		}
	}   

	private void MyOnPress(GameObject arg)
	{
		// Only the unit icon roots start the hold timer; a press while the timer is still at or
		// below 1.0, including the idle -1, restarts it at 0.
		if(arg.name == "MonsterIcon_Root" && pressCurrentTime_ <= 1.0f)
		{
			pressObject_ = arg;
			pressCurrentTime_ = 0.0f;
		}
	}
	
	private void MyOnRelease(GameObject arg)
	{
		// Any release ends the hold, whichever object it came from.
		pressCurrentTime_ = -1.0f;
	}
	
	public void SetButtonCB_UnitIconHolding(System.Action<Param.UserUnit> cb)
	{
		buttonCB_HoldUnit_ = cb;
	}

}
