/*
 * Builds a paged, horizontally scrolling list of colosseum reward tiers and lets the player hold a
 * unit or crane reward icon to preview it. InitializeParts runs Initialize once, then StartUpList,
 * which finds the running event of type 61 and builds one page per event group, one row per
 * incentive set through CreateIncentive, and one page-indicator icon per page. It then opens on
 * the page of the player's own ranking group, positions the scroll view there and sets the arrows.
 * setScrollUp, setScrollDown, setScroll and SetPage keep pageNow_, the centred page and the
 * indicator sprites in step. MyOnPress, MyOnRelease and UpdateCoroutine share pressCurrentTime_
 * and pressObject_ to detect a hold and call the registered unit or crane callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class MenuParts_ColosseumRewardList : MenuPartsBase
{
	/// <summary>
	/// Compared against pressCurrentTime_, which UpdateCoroutine advances by Time.deltaTime, so the
	/// threshold is in seconds.
	/// </summary>
	private const float	ONPRESS_HOLD_ENABLE_TIME = 0.5f;		///< 長押し判定になる時間

	/// <summary>
	/// One page of the list; _ID is the event group id that InitializeParts matches against the
	/// player's ranking group to choose the opening page.
	/// </summary>
	private class RewardList
	{
		public int _ID;

		public GameObject Reward_;
		public UITable listTable_;
		public UIScrollView		scrollViewList_;
	}

	/// <summary>
	/// One entry per unit or crane icon that can be held. flag_ 0 means unit, 1 means crane;
	/// unitNo_ holds the unit id or the crane id accordingly.
	/// </summary>
	private class IconList
	{
		public GameObject	Icon_;
		public int flag_;
		public int unitNo_;
		/// <summary>
		/// Level taken from the unit egg or crane capsule; for units it also scales the gauge value
		/// built in UpdateCoroutine.
		/// </summary>
		public int unuitLv_;
	}

	/// <summary>
	/// Indexed by page number in the same order as colosseum_ev_group_, so pageNow_ indexes both
	/// lists.
	/// </summary>
	private List<RewardList> RewardList_;
	/// <summary>
	/// Collects holdable icons from every page; UpdateCoroutine finds the pressed icon by comparing
	/// GameObject references.
	/// </summary>
	private List<IconList> IconListDatas_;
	private Transform transform_;
	private UITweener[] tweens_;
	private System.Action<string> selectedCB_;

	private GameObject objListResource_;
	private GameObject objListTipResource_01_;
	private GameObject objListTipResource_02_;
	private GameObject objListTipResource_03_;
	private GameObject objListTipResource_04_;
	private GameObject objListTipResource_05_;
	private GameObject objPageIconResource_;

	public UILabel		SubTitle_Label;
	private UICenterOnChild RewardCenterOnChild;
	private UIGrid		uiGrid_;

	private UIScrollView scrollViewList_All;

	/// <summary>
	/// Page indicator icons; StartUpList adds only as many as are missing, so their count follows
	/// pageMax_.
	/// </summary>
	private List<GameObject>	PageObj_;
	private UIGrid uiPageGrid_;

	private GameObject Arrow_Next_;
	private GameObject Arrow_Prev_;
	private GameObject Page_Background_;

	private GameObject rankDrawWindow_;

	/// <summary>
	/// Zero-based index of the page currently shown.
	/// </summary>
	private int				pageNow_;
	/// <summary>
	/// Number of pages built; StartUpList also treats a nonzero value as meaning the list already
	/// exists.
	/// </summary>
	private int				pageMax_;

	private Param.EvRankingInfo	rankingInfo_;
	private Param_m_colosseum_ev_group[]	colosseum_ev_group_	= null;

	/// <summary>
	/// The value -1 means no press is in progress; UpdateCoroutine only advances the timer while it
	/// is above -1.
	/// </summary>
	private float		pressCurrentTime_	= -1;	///< 押下されてからの時間
	private GameObject	pressObject_		= null;	///< 押下された対象のオブジェクト

	private System.Action<Param.UserUnit>	buttonCB_HoldUnit_	= null;
	private System.Action<Param.UserCrane>	buttonCB_HoldCrane_	= null;

	public override void Initialize()
	{
		// Makes Initialize idempotent, so repeated InitializeParts calls do not reload prefabs or
		// reset the lists.
		if (isInit_)
			return;

		//============================================================================================
		// 変数
		//============================================================================================

		transform_ = transform;
		// Kept so FinalizeParts can rewind this panel's tweens.
		tweens_ = gameObject.GetComponents<UITweener>();

		RewardList_		= new List<RewardList>();
		PageObj_		= new List<GameObject>();
		IconListDatas_	= new List<IconList>();

		scrollViewList_All		= transform_.FindChild("ScrollView").GetComponent<UIScrollView>();
		uiGrid_	= transform_.FindChild("ScrollView/Draggable").GetComponent<UIGrid>();
		uiPageGrid_	= transform_.FindChild("Page_Root").GetComponent<UIGrid>();

		RewardCenterOnChild = transform_.FindChild("ScrollView/Draggable").GetComponent<UICenterOnChild>();

		Arrow_Next_ = transform_.FindChild("Arrow_Next").gameObject;
		Arrow_Prev_ = transform_.FindChild("Arrow_Prev").gameObject;
		Page_Background_ = transform_.FindChild("Page_Background").gameObject;

		rankDrawWindow_		= transform_.FindChild("Top/Grade").gameObject;
		SubTitle_Label		= transform_.FindChild("Top/Grade/SubTitle_Label").GetComponent<UILabel>();

		// The five tip prefabs hold one to five reward slots; CreateIncentive picks one by the
		// number of ids in an incentive set.
		objListResource_ = Resources.Load("Prefabs/GUI/Menu/Panel_Colosseum_Reward_List") as GameObject;
		objListTipResource_01_ = Resources.Load("Prefabs/GUI/Menu/Colosseum_Reward_List_Tip_01") as GameObject;
		objListTipResource_02_ = Resources.Load("Prefabs/GUI/Menu/Colosseum_Reward_List_Tip_02") as GameObject;
		objListTipResource_03_ = Resources.Load("Prefabs/GUI/Menu/Colosseum_Reward_List_Tip_03") as GameObject;
		objListTipResource_04_ = Resources.Load("Prefabs/GUI/Menu/Colosseum_Reward_List_Tip_04") as GameObject;
		objListTipResource_05_ = Resources.Load("Prefabs/GUI/Menu/Colosseum_Reward_List_Tip_05") as GameObject;

		objPageIconResource_ = Resources.Load("Prefabs/GUI/Menu/Page_Icon") as GameObject;

		//============================================================================================
		// スタートアップ
		//============================================================================================

		Utility.setupButtonWithArgument(gameObject, true, eButtonTrigger.Click, this, null);

		isInit_ = true;
	}

	//****************************************************
	public override IEnumerator InitializeParts( Hashtable args )
	{
		Initialize();

		//============================================================================================
		// とりらーman初期化
		//============================================================================================

		yield return StartCoroutine( StartUpList() );
		// Read after the list is built; a null result or disp_ranking of zero or less shows the
		// out-of-ranking message, otherwise message 4246 with the rank put into its MY_NUM code.
		rankingInfo_	= GetServer_RankingInfoMng.GetRankingInfo();
		if(rankingInfo_ == null || 0 >= rankingInfo_.disp_ranking)
		{
			//ランキング圏外
			SubTitle_Label.text = TextMessage.Instance.getMessage(4925);
		}
		else
		{
			SubTitle_Label.text =
				TextMessage.Instance.castCtrlCode(
					TextMessage.Instance.getMessage( TextMessageDefine.MESSAGE_DEFINE_MENU_4246 ),
					(int)TextMessage.CastCtrlCodeDefine.MY_NUM,
					rankingInfo_.disp_ranking.ToString() );
		}


		//初期ページを設定する
		pageNow_ = 0;
		// Resets every page's scroll and remembers the page whose group id equals the player's
		// group; with no match pageNow_ stays 0.
		for(int i = 0; i < RewardList_.Count; i++)
		{
			RewardList_[i].scrollViewList_.ResetPosition();

			if( rankingInfo_ != null && RewardList_[i]._ID == rankingInfo_.m_colosseum_ev_group_id )
			{
				pageNow_ = i;
			}
		}

		if( rankingInfo_ == null || 0 == rankingInfo_.m_colosseum_ev_group_id )
		{
			//圏外の場合、開催報酬ウィンドウ（上部のランク帯の枠）の描画をオフにする
			rankDrawWindow_.SetActive( false );
		}

		//画面開放時は現在のページを移動する
		SetTeamCurrent( pageNow_ );
		
			Debug.Log ( pageNow_ + " : " + pageMax_ );
		//ページ送りの矢印の表示
		if(pageNow_ <= 0 && pageMax_ >= 1)
		{
			// On the first page the back arrow is hidden and the next arrow shows only when there
			// is more than one page; with pageMax_ 1 both are hidden.
			Arrow_Prev_.SetActive( false );
			Arrow_Next_.SetActive( pageMax_ > 1 );
		}
		else
		{
			Arrow_Prev_.SetActive( true );

			// Next is shown while a later page exists: with pageMax_ 3, page 1 shows it (2 > 1)
			// and page 2 hides it.
			if(pageMax_-1 > pageNow_)
				Arrow_Next_.SetActive( true );
			else
				Arrow_Next_.SetActive( false );
		}

		Page_Background_.SetActive( true );

	}

	//****************************************************
	public IEnumerator StartUpList()
	{
		// Once pages exist this returns at once, so reopening reuses them; if no event was found
		// pageMax_ stays 0 and the next call searches again.
		if(0 < pageMax_)
			yield break;

		//============================================================================================

		Param_m_colosseum_ev mColosseumEv	= null;
		Param.HomeInfoData evInfo	= GetServer_EventInfoMng.GetEventInfoData();

		if(null != evInfo)
		{
			Param.EventData[] evData	= evInfo.event_data;
			if( null != evData && 0 < evData.Length )
			{
				foreach(Param.EventData ev in evData)
				{
					// Takes the first event of type 61 that is currently running and whose target
					// id resolves to colosseum master data.
					if(61 == ev.event_type && GetServer_EventInfoMng.isinEvent(ev) )
					{
						mColosseumEv	= MasterData.getColosseumEvDataFromId(ev.event_target_id);
						if(null != mColosseumEv)
							break;
					}
				}
			}
		}

		if(null == mColosseumEv)
			yield break;

		// Each group of the chosen event becomes one page.
		colosseum_ev_group_	= MasterData.getColosseumEvGroupDatasFromEvId( mColosseumEv.id );

		int	i	= 0;
		for( i = 0;i < colosseum_ev_group_.Length;i++ )
		{
			RewardList list = new RewardList();

			list.Reward_ = Instantiate(objListResource_) as GameObject;
			// Pages are parented under uiGrid_, whose cellWidth SetTeamCurrent uses to place the
			// view on a page.
			Utility.setParent(list.Reward_, uiGrid_.transform, true);

			list.listTable_ = list.Reward_.transform.FindChild("ScrollView/Draggable").GetComponent<UITable>();
			list.scrollViewList_ = list.Reward_.transform.FindChild("ScrollView").GetComponent<UIScrollView>();

			// All incentive rows for this group come from its incentive set number.
			Param_m_colosseum_ev_incentive[] incentive	= MasterData.getColosseumEvIncentiveDataFromIncentiveSetNo( colosseum_ev_group_[i].incentive_set_no );

			int j	= 0;
			for( j = 0;j < incentive.Length;j++ )
			{
				CreateIncentive(list.listTable_, incentive[j]);
			}

			// Asks the table to lay out the newly added rows again.
			list.listTable_.repositionNow = true;
			list._ID = colosseum_ev_group_[i].id;

			RewardList_.Add(list);
			// Incremented once per page, so pageMax_ ends equal to RewardList_.Count.
			++pageMax_;
		}

		uiGrid_.repositionNow = true;

		// ページ送りのページを生成
		for(i = 0; i < pageMax_; ++i)
		{
			if(PageObj_.Count > i)
				continue;

			GameObject obj = Instantiate(objPageIconResource_) as GameObject;
			Utility.setParent(obj, uiPageGrid_.transform, true);
			PageObj_.Add( obj );
		}

		uiPageGrid_.repositionNow = true;

		//============================================================================================
	}

	/// <summary>
	/// Builds one reward row: chooses the tip prefab by how many comma-separated incentive ids
	/// there are (for example "12,34,56" gives 3 and Tip_03), writes the rank range label, fills
	/// slot i with the icon, name and count of id i, registers unit and crane icons for holding,
	/// and finally parents the row under listTable.
	/// </summary>
	private void CreateIncentive(UITable listTable, Param_m_colosseum_ev_incentive incentive)
	{
		GameObject		rewardListObj_	= null;
		string[]		parseId			= incentive.m_incentive_ids.Split(new char[]{','});

		switch( parseId.Length )
		{
			case 1:
				rewardListObj_ = Instantiate(objListTipResource_01_) as GameObject;
				break;

			case 2:
				rewardListObj_ = Instantiate(objListTipResource_02_) as GameObject;
				break;

			case 3:
				rewardListObj_ = Instantiate(objListTipResource_03_) as GameObject;
				break;

			case 4:
				rewardListObj_ = Instantiate(objListTipResource_04_) as GameObject;
				break;

			case 5:
				rewardListObj_ = Instantiate(objListTipResource_05_) as GameObject;
				break;
		}

		UITweener[] tweens = rewardListObj_.transform.GetComponents<UITweener>();
		NGUITweenUtility.Stop(tweens, string.Empty);

		UILabel RankTie	= rewardListObj_.transform.FindChild("Background/Label_01").GetComponent<UILabel>();
		//Rankingの表示位置
		if(0 < incentive.rank_end)
		{
			// A positive rank_end means a closed range: equal bounds such as 1 and 1 use message
			// 4924 with one number; otherwise message 4247 gets rank_begin in MY_NUM and then
			// rank_end in OTHER_NUM_1, for example 2 and 10.
			if(incentive.rank_begin == incentive.rank_end)
			{
				RankTie.text =
					TextMessage.Instance.castCtrlCode(
						TextMessage.Instance.getMessage( TextMessageDefine.MESSAGE_DEFINE_MENU_4924 ),
						(int)TextMessage.CastCtrlCodeDefine.MY_NUM,
						incentive.rank_begin.ToString() );
			}
			else
			{
				string	temp	=
					TextMessage.Instance.castCtrlCode(
						TextMessage.Instance.getMessage( TextMessageDefine.MESSAGE_DEFINE_MENU_4247 ),
						(int)TextMessage.CastCtrlCodeDefine.MY_NUM,
						incentive.rank_begin.ToString() );
				RankTie.text	=
					TextMessage.Instance.castCtrlCode(
						temp,
						(int)TextMessage.CastCtrlCodeDefine.OTHER_NUM_1,
						incentive.rank_end.ToString() );
			}
		}
		else
		{
			// A rank_end of zero or less marks an open range, labelled as the reward from
			// rank_begin onward.
			RankTie.text	= incentive.rank_begin+"位以降の報酬";
		}

		for(int i = 0;i<parseId.Length;i++)
		{
			UISprite	icon;
			Param_m_incentive	mIncentive	= MasterData.getIncentiveFromId( int.Parse(parseId[i]) );
			// Slots are numbered from 1 with two digits, so i = 0 looks up
			// "Coliseum_Reward_List_Tip_01".
			string		rank		= string.Format("Background/Grid/Coliseum_Reward_List_Tip_{0:D2}", (i+1));

			GameObject Iconobj			= rewardListObj_.transform.FindChild( rank ).gameObject;
			GameObject Crane_obj		= Iconobj.transform.FindChild("Icon_Crane").gameObject;
			GameObject Monster_S_obj	= Iconobj.transform.FindChild("Icon_Monster_S").gameObject;
			GameObject Monster_M_obj	= Iconobj.transform.FindChild("Icon_Monster_M").gameObject;
			GameObject Monster_L_obj	= Iconobj.transform.FindChild("Icon_Monster_L").gameObject;
			GameObject Item_obj			= Iconobj.transform.FindChild("Icon_Item").gameObject;
			GameObject obj_Slayer		= Iconobj.transform.FindChild("Icon_Slayer").gameObject;
			GameObject ItemNum			= Iconobj.transform.FindChild("Label_02_ItemNum").gameObject;
			UILabel	Name				= Iconobj.transform.FindChild("Label_01_ItemName").GetComponent<UILabel>();
			UILabel	Num					= Iconobj.transform.FindChild("Label_02_ItemNum").GetComponent<UILabel>();

			//見えなくする。
			obj_Slayer.SetActive(false);
			Crane_obj.SetActive(false);
			Monster_S_obj.SetActive(false);
			Monster_M_obj.SetActive(false);
			Monster_L_obj.SetActive(false);
			Item_obj.SetActive(false);
			ItemNum.SetActive(false);

			switch(mIncentive.object_type)
			{
			// Object types without a case leave every icon hidden and the name and count labels as
			// the prefab set them.
			case 1:	// ダイナミックカード
				{
					Item_obj.SetActive(true);
					icon			= Item_obj.transform.GetComponent<UISprite>();
					icon.spriteName	= "item_30";

					Name.text =
						TextMessage.Instance.castCtrlCode(
						TextMessage.Instance.getMessage( TextMessageDefine.MESSAGE_DEFINE_MENU_4902 ),
						(int)TextMessage.CastCtrlCodeDefine.MY_NUM,
						mIncentive.num.ToString() );
				}
				break;

			case 2:	// 進化石
				{
					ItemNum.SetActive(true);
					Item_obj.SetActive(true);
					ItemNum.SetActive(true);
					icon			= Item_obj.transform.GetComponent<UISprite>();
					// Sprite name is the object id padded to two digits, for example 7 gives
					// "item_07".
					icon.spriteName	= string.Format("item_{0:D2}", mIncentive.object_id);
					Param_m_evolution_stone	mEvolutionStone	= MasterData.getEvoStoneData( mIncentive.object_id );
					Name.text		= mEvolutionStone.name;
					// Num.text starts as the prefab's template, and its MY_NUM code is replaced
					// with the reward count.
					Num.text		= TextMessage.Instance.castCtrlCode(Num.text, (int)TextMessage.CastCtrlCodeDefine.MY_NUM, mIncentive.num.ToString());
					Debug.Log("mIncentive.num " + mIncentive.num);
				}
				break;

			case 3:	// ベル
				{
					Item_obj.SetActive(true);
					icon			= Item_obj.transform.GetComponent<UISprite>();
					icon.spriteName	= MenuPartsUtility.GetIconBellNameFromIncentiveId(mIncentive.id);
					Name.text =
						TextMessage.Instance.castCtrlCode(
						TextMessage.Instance.getMessage( TextMessageDefine.MESSAGE_DEFINE_MENU_4903 ),
						(int)TextMessage.CastCtrlCodeDefine.MY_NUM,
						mIncentive.num.ToString() );
				}
				break;

			case 4:	// 宝
				{
					Item_obj.SetActive(true);
					icon			= Item_obj.transform.GetComponent<UISprite>();
					icon.spriteName	= "item_31";
					Name.text =
						TextMessage.Instance.castCtrlCode(
						TextMessage.Instance.getMessage( TextMessageDefine.MESSAGE_DEFINE_MENU_4923 ),
						(int)TextMessage.CastCtrlCodeDefine.MY_NUM,
						mIncentive.num.ToString() );
				}
				break;

			case 5:	// スクラップ
				{
					Item_obj.SetActive(true);
					icon			= Item_obj.transform.GetComponent<UISprite>();
					icon.spriteName	= MenuPartsUtility.GetIconScrapNameFromIncentiveId(mIncentive.id);
					Name.text =
						TextMessage.Instance.castCtrlCode(
						TextMessage.Instance.getMessage( TextMessageDefine.MESSAGE_DEFINE_MENU_4904 ),
						(int)TextMessage.CastCtrlCodeDefine.MY_NUM,
						mIncentive.num.ToString() );
				}
				break;

			case 9:	// ユニット
				{
					ItemNum.SetActive(true);

					Param_m_unit_egg	mUnitEgg	= MasterData.getUnitEgg( mIncentive.object_id );
					Param_m_unit		mUnit		= MasterData.getUnitData( mUnitEgg.m_unit_id );

					Name.text	= mUnit.name;
					Num.text	= TextMessage.Instance.castCtrlCode(Num.text, (int)TextMessage.CastCtrlCodeDefine.MY_NUM, mIncentive.num.ToString());

					// Unit size picks the icon frame: 0 small, 1 medium, and any other value
					// large.
					if(0 == mUnit.size)
					{
						Monster_S_obj.SetActive(true);
						icon	= Monster_S_obj.transform.GetComponent<UISprite>();
						MenuManager.unitAtlasManager_.SettingUnitSprite(mUnitEgg.m_unit_id, icon);
					}
					else
					if(1 == mUnit.size)
					{
						Monster_M_obj.SetActive(true);
						icon	= Monster_M_obj.transform.GetComponent<UISprite>();
						MenuManager.unitAtlasManager_.SettingUnitSprite(mUnitEgg.m_unit_id, icon);
					}
					else
					{
						Monster_L_obj.SetActive(true);
						icon	= Monster_L_obj.transform.GetComponent<UISprite>();
						MenuManager.unitAtlasManager_.SettingUnitSprite(mUnitEgg.m_unit_id, icon);
					}

					
					// When the unit has slayer types, a sprite changer is added that starts on the
					// first slayer icon, with 0.2 passed to initialize, and is then given the
					// remaining icons in order.
					List<Param_m_unit_slayer> mUnitSlayerList = MasterData.getUnitSlayerData(mUnitEgg.m_unit_id);
					if (mUnitSlayerList.Count > 0)
					{
						obj_Slayer.SetActive(true);
						NGUISpriteSyncChanger sll = obj_Slayer.AddComponent<NGUISpriteSyncChanger>();
						sll.initialize(GetServer_UserUnitMng.getSlayerIconName(mUnitSlayerList[0].slayer_type, true), 0.2f);
						for (int slayerIdx = 1; slayerIdx < mUnitSlayerList.Count; slayerIdx++)
						{
							sll.addSpriteName(GetServer_UserUnitMng.getSlayerIconName(mUnitSlayerList[slayerIdx].slayer_type, true));
						}
					}

					// Press and Release are registered only on unit and crane slots, since only
					// those can be held.
					Utility.setupButtonWithArgument(Iconobj, true, eButtonTrigger.Press, this, null);
					Utility.setupButtonWithArgument(Iconobj, true, eButtonTrigger.Release, this, null);

					// Records which unit and level this slot shows, so a hold on the slot can be
					// turned into a unit preview.
					IconList Icon = new IconList();
					Icon.Icon_ = Iconobj;
					Icon.flag_ = 0;
					Icon.unitNo_ = mUnitEgg.m_unit_id;
					Icon.unuitLv_ = mUnitEgg.lv;
					IconListDatas_.Add(Icon);
					// MyOnPress starts a hold only for objects with this name, so renaming marks
					// the slot as holdable.
					Iconobj.name = "Icon_transform";
				}
				break;

			case 10:	// クレーン
				{
					Crane_obj.SetActive(true);
					ItemNum.SetActive(true);
					Param_m_crane_capsule	mCraneCapsule	= MasterData.getCraneCapsule( mIncentive.object_id );
					Param_m_crane			mCrane			= MasterData.getCraneData( mCraneCapsule.m_crane_id );
					Name.text		= mCrane.name;
					Num.text		= TextMessage.Instance.castCtrlCode(Num.text, (int)TextMessage.CastCtrlCodeDefine.MY_NUM, mIncentive.num.ToString());
					icon			= Crane_obj.transform.GetComponent<UISprite>();
					icon.atlas		= MenuManager.craneAtlas_;
					// Crane icons come from the crane atlas with a three-digit id, for example id
					// 5 gives "CraneIcon005".
					icon.spriteName = string.Format("CraneIcon{0:D3}", mCraneCapsule.m_crane_id);
					
					List<Param_m_crane_slayer> mCraneSlayerList = MasterData.getCraneSlayerData(mCraneCapsule.m_crane_id);
					if (mCraneSlayerList.Count > 0)
					{
						obj_Slayer.SetActive(true);
						NGUISpriteSyncChanger css = obj_Slayer.AddComponent<NGUISpriteSyncChanger>();
						css.initialize(GetServer_UserCraneMng.getSlayerIconName(mCraneSlayerList[0].slayer_type, true), 0.2f);
						for (int slayerIdx = 1; slayerIdx < mCraneSlayerList.Count; slayerIdx++)
						{
							css.addSpriteName(GetServer_UserCraneMng.getSlayerIconName(mCraneSlayerList[slayerIdx].slayer_type, true));
						}
					}

					Utility.setupButtonWithArgument(Iconobj, true, eButtonTrigger.Press, this, null);
					Utility.setupButtonWithArgument(Iconobj, true, eButtonTrigger.Release, this, null);

					IconList Icon = new IconList();
					Icon.Icon_ = Iconobj;
					Icon.flag_ = 1;
					// Crane entries store the crane id of the capsule here; the hold
					// handler passes it on as m_crane_id.
					Icon.unitNo_ = mCraneCapsule.m_crane_id;
					Icon.unuitLv_ = mCraneCapsule.lv;
					IconListDatas_.Add(Icon);
					Iconobj.name = "Icon_transform";
				}
				break;
			}
		}

		// The row is parented only after all its slots are filled.
		Utility.setParent(rewardListObj_, listTable.transform, true);
	}

	public void setScrollUp()
	{
		// setScroll ignores out-of-range pages; the next arrow is hidden once the last page is
		// reached, for example moving from page 1 to 2 with pageMax_ 3.
		++pageNow_;
		setScroll(pageNow_);

		if(pageNow_ >= pageMax_-1)
			Arrow_Next_.SetActive(false);
        


        Arrow_Prev_.SetActive(true);
	}

	public void setScrollDown()
	{
		// Steps back one page, clamps pageNow_ at 0 and hides the back arrow there; a next page
		// always exists after stepping back, so the next arrow is shown.
		--pageNow_;
		setScroll(pageNow_);

		if(pageNow_ <= 0)
		{
			pageNow_ = 0;
			Arrow_Prev_.SetActive(false);
		}
		Arrow_Next_.SetActive(true);
	}

	public void setScroll(int page)
	{
		// ページ番号の範囲内のみ
		if(0 <= page && page < pageMax_)
		{
			// Centres the grid on the page and then highlights the matching indicator.
			RewardCenterOnChild.CenterOn( RewardList_[page].Reward_.transform );
			SetPage(page);
		}
	}

	public void SetTeamCurrent(int Index)
	{
		// ページ位置を設定
		Vector3 temp = scrollViewList_All.transform.localPosition;
		// Places the scroll view directly on a page: x = -cellWidth × Index, so a cellWidth of 640
		// and Index 2 give -1280, and the clip offset of +1280 keeps the clipped area over that
		// page.
		temp.x = uiGrid_.cellWidth * Index * -1;
		scrollViewList_All.transform.localPosition = temp;


		// クリッピング調整
		UIPanel Panel = scrollViewList_All.GetComponent<UIPanel>();
		Panel.clipOffset = new Vector2(temp.x * -1, 0);

		setScroll(Index);
	}

	public void SetPage(int page)
	{
		// The selected page gets "Page_Icon_01" and every other page "Page_Icon_02"; a page
		// outside the range leaves every icon on "Page_Icon_02".
		for(int i = 0; i < PageObj_.Count; ++i)
		{
			UISprite sp = PageObj_[i].transform.GetComponent<UISprite>();
			if(i == page)
				sp.spriteName = "Page_Icon_01";
			else
				sp.spriteName = "Page_Icon_02";
		}
	}

	public	string	GetGroupName()
	{
		// Depends on StartUpList having loaded the groups, because pageNow_ indexes
		// colosseum_ev_group_ in page order.
		return colosseum_ev_group_[ pageNow_ ].name;
	}

	public	int	GetGroupId()
	{
		return colosseum_ev_group_[ pageNow_ ].id;
	}

	public	void	SetEnableRankDrawWindow( bool bEnable )
	{
		// Returns quietly when called before Initialize has found the grade window.
		if( null == rankDrawWindow_ )
		{
			return;
		}
		rankDrawWindow_.SetActive( bEnable );
	}

    /** 終了処理.*/
    public override void FinalizeParts()
    {
    	// Rewinds this panel's tweens so the next opening starts from their first frame.
    	for(int i = 0; i < tweens_.Length; i++)
    	{
    		tweens_[i].ResetToBeginning();
    	}
    }

    /** ボタンコールバック.*/
    public void SetButtonCB( System.Action<string> cb )
    {
        selectedCB_ = cb;
    }

	// 更新
	void OnEnable()
	{
		// 更新コルーチン開始
		StopCoroutine("UpdateCoroutine");
		// Stopping by name first keeps a single loop running when the object is re-enabled;
		// StopCoroutine with a string stops only coroutines started with that same string.
		StartCoroutine("UpdateCoroutine");
	}

	/** 更新コルーチン.*/
	private IEnumerator UpdateCoroutine()
	{
		// Runs every frame while enabled: it advances the press timer, and once a press on a
		// recorded icon passes the hold time it builds a unit or crane value, calls the matching
		// callback and sets the timer back to -1, so each press fires at most once.
		while(true)
		{
			if(pressCurrentTime_ > -1.0f)
			{
				pressCurrentTime_ += Time.deltaTime;
			}

			// 押下された状態
			if(pressCurrentTime_ > ONPRESS_HOLD_ENABLE_TIME
				&& pressObject_ != null)
			{
				// 押下されたオブジェクトがリストにあるか検査
				foreach(IconList l in IconListDatas_)
				{
					if(l.Icon_ == pressObject_)
					{
						Debug.Log("アイコン長押しした");

						// ユニット
						if(0 == l.flag_)
						{
							// gauge_lvup is the one-level attack gain times (level - 1), so a
							// level 5 unit gets four times that gain.
							Param.UserUnit	UnitData	= new Param.UserUnit{	m_unit_id	= l.unitNo_,
																				level		= l.unuitLv_,
																				gauge_lvup	= GetServer_UserUnitMng.CalcPowerUpUnitOneLevelAttack(new Param.UserUnit{	m_unit_id	= l.unitNo_,
																																											level		= l.unuitLv_ }) * (l.unuitLv_ - 1) };
							if( buttonCB_HoldUnit_ != null )
							{
								buttonCB_HoldUnit_.Invoke( UnitData );
							}
						}
						// クレーン
						else
						{
							Param.UserCrane CraneData = new Param.UserCrane{ m_crane_id = l.unitNo_, lv = l.unuitLv_ };
							if( buttonCB_HoldCrane_ != null )
							{
								buttonCB_HoldCrane_.Invoke( CraneData );
							}
						}

						// 長押し後はリセット
						pressCurrentTime_ = -1;
						break;
					}
				}
			}

			yield return null;
		}
	}

    /** ボタンハンドラ.*/
	private void MyOnClick(GameObject obj)
	{
		if( selectedCB_ == null )
			return;

		// Instantiated objects carry a "(Clone)" suffix; removing it passes the prefab's object
		// name to the callback.
		selectedCB_( obj.name.Replace("(Clone)", string.Empty) );
	}

	// 押下
	private void MyOnPress(GameObject arg)
	{
		// Accepts only holdable icons; the limit of 1.0 admits both the idle value -1 and presses
		// already timing.
		if(arg.name =="Icon_transform" && pressCurrentTime_ <= 1.0f)
		{
			pressObject_ = arg;
			pressCurrentTime_ = 0.0f;
		}
	}

	// オンリリース
	private void MyOnRelease(GameObject arg)
	{
		// Ending the press stops the timer; pressObject_ stays set but cannot fire because a timer
		// at -1 is never advanced.
		pressCurrentTime_ = -1;
	}

	// ユニットアイコン長押しの処理を登録
	public void SetButtonCB_UnitIconHolding( System.Action<Param.UserUnit> cb )
	{
		// A null callback makes unit holds do nothing.
		buttonCB_HoldUnit_	= cb;
	}

	// クレーンアイコン長押しの処理を登録
	public void SetButtonCB_CraneIconHolding( System.Action<Param.UserCrane> cb )
	{
		// A null callback makes crane holds do nothing.
		buttonCB_HoldCrane_	= cb;
	}
}
