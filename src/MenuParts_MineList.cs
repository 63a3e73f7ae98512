/*
 * Shows a scrollable list of mine entries built from a prefab, slides them in and out, and reports
 * the chosen entry through a callback. Initialize caches scene references, InitializeParts stores
 * the friend point total and the argument table, and SettingMineData then reads the mine point
 * list from that table, fills one row per entry, greys out rows the player cannot afford and
 * starts the slide-in. Row objects are pooled in mineListData_ and only grow, so surplus rows are
 * hidden rather than destroyed. UnsettingMineData plays the slide-out and hides the panel, and
 * MyOnClick marks the clicked mine as seen and forwards its values to the registered callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MenuParts_MineList : MenuPartsBase
{
	/// <summary>
	/// Gets the clicked row's id, title text, consume point total as shown on the row, and mine
	/// type.
	/// </summary>
	public delegate void ButtonCB (int mine_id, string mine_name, int need_point,int mine_type);


	/// <summary>
	/// Delay between starting one row's tween and the next; it is used for both slide-in and
	/// slide-out.
	/// </summary>
	const float LIST_SLIDE_IN_INTERVAL_TIME = 0.0375f;
	const int SCROLL_VIEW_ENABLE_NUM = 4;

	const string STAMINA_NGUI_COLOR_CODE = "ffe220";						//!< NGUI用のスタミナ表示色コード

	/// <summary>
	/// Resources path of the row prefab; the row name it loads is also the name MyOnClick matches
	/// on.
	/// </summary>
	private string[] usePartsChildName_ = new string[]{"Prefabs/GUI/Menu/Dig_list_tip_01"};
	private Transform 			transform_;
	private Hashtable			args_;
	private GameObject          objMineListTipResource_;
	private GameObject			objListDraggable_;
	private UIGrid				listDraggableGrid_;
	private UIScrollView		listScrollView_;
	/// <summary>
	/// Pool of row objects; indexes 0 to drawMineListNum_ - 1 line up with the sorted mine point
	/// list.
	/// </summary>
	private List<MineData>		mineListData_;	
	/// <summary>
	/// Number of rows shown by the last SettingMineData call; both slide animations walk this many
	/// rows.
	/// </summary>
	private int 				drawMineListNum_        = 1;
	/// <summary>
	/// Cleared when a slide-out starts and set by the last row's slide-out finish callback.
	/// </summary>
	private bool				isTweenSlideOutAllFinish_;
	private ButtonCB			buttonCB_MineChoice;
	private GameObject			mineListScrollBar_;
	/// <summary>
	/// Friend point total from the argument table, compared against each row's cost to choose the
	/// greyed style.
	/// </summary>
	int							friendPoint_;

	/// <summary>
	/// References into one row's hierarchy, found once in CreateMineData so later updates skip
	/// hierarchy lookups.
	/// </summary>
	private class MineData
	{
		public	GameObject		objMineDataRoot_;
		public	int				mineId;
		public	UILabel			mineTitleLabel_;
		public	UILabel			mineConsumePointLabel_;
		public	UILabel  		mineEventLabel_;
		public	UISprite StatusIcon;
		public TweenPosition SlideInTweenPosition;
		public TweenAlpha    SlideInTweenAlpha;
		public TweenPosition SlideOutTweenPosition;
		public TweenAlpha    SlideOutTweenAlpha;
		public	Collider		ListTipButtonCollider_;
		public	UIButton[]		TipButtons_;
		public  TweenScale		TipBackGroundButtonScale_;
		public Param.MinePoint data_;
		public UISprite					tipSprite_;
		public int						mineType_;
	}


	//! ダミークエストボード作成
	/*!
	    ダミーのクエストボードを作成して、変数の参照を保持しておく
	 */
	private MineData CreateMineData( UnityEngine.GameObject mineRootObj )
	{
		// Child paths are fixed by the row prefab; if a path is renamed there, FindChild returns
		// null and the GetComponent call throws.
		Transform       trans = mineRootObj.transform;
		MineData		data  = new MineData();

		data.objMineDataRoot_   = mineRootObj;
		data.mineTitleLabel_           = trans.FindChild( "Background/Label_DigTitle" ).GetComponent<UILabel>();
		data.mineConsumePointLabel_           = trans.FindChild( "Background/Point/Point_Label_01" ).GetComponent<UILabel>();
		data.mineEventLabel_      = trans.FindChild("Background/Event_Type").GetComponent<UILabel>();
		data.StatusIcon = trans.FindChild ("Background/Icon_Status").GetComponent<UISprite> ();
		data.TipBackGroundButtonScale_ = null;
		data.tipSprite_  = trans.FindChild ("Background").GetComponent<UISprite> ();
		// Slide-in and slide-out tweens share one object and differ only by tweenGroupName, so
		// each is picked out by that name.
		TweenPosition[] tweenPositionList = mineRootObj.GetComponents<TweenPosition>();
		foreach (TweenPosition value in tweenPositionList)
		{
			if( value.tweenGroupName == "slide_in")
			{
				data.SlideInTweenPosition = value;
			}
			if( value.tweenGroupName == "slide_out")
			{
				data.SlideOutTweenPosition = value;
			}
		}
		TweenAlpha[] tweenAlphaList = mineRootObj.GetComponents<TweenAlpha>();
		foreach (TweenAlpha value in tweenAlphaList)
		{
			if( value.tweenGroupName == "slide_in")
			{
				data.SlideInTweenAlpha = value;
			}
			if( value.tweenGroupName == "slide_out")
			{
				data.SlideOutTweenAlpha = value;
			}
		}
		// The prefab must carry position and alpha tweens for both groups. All four start disabled
		// so none plays until a slide coroutine enables it.
		data.SlideInTweenAlpha.enabled  = false;
		data.SlideInTweenPosition.enabled = false;
		data.SlideOutTweenAlpha.enabled = false;
		data.SlideOutTweenPosition.enabled = false;
		data.ListTipButtonCollider_ = mineRootObj.GetComponent<Collider>();
		data.TipButtons_ = mineRootObj.GetComponents<UIButton>();
		return data;
	}


	//! 初期化
	public override void Initialize()
	{
		// Repeated calls keep the cached references and the existing row pool.
		if( isInit_ == true )
		{
			return;
		}
		transform_         	 = this.transform;
        objMineListTipResource_ = Resources.Load(usePartsChildName_[0]) as GameObject;
		objListDraggable_	 = transform_.FindChild( "ScrollView/Draggable" ).gameObject;
		listDraggableGrid_ 	 = objListDraggable_.GetComponent<UIGrid>();
		listScrollView_		 = transform_.FindChild( "ScrollView" ).GetComponent<UIScrollView>();
		mineListData_ 		 = new List<MineData>();
		mineListScrollBar_   = transform_.FindChild( "ScrollBar" ).gameObject;
		isInit_              = true;
	}


	//! 他のメニューパーツ使用。
	public override IEnumerator InitializeParts( Hashtable args )
	{
		Initialize();
		// Must run before SettingMineData, which reads "MinePointList" from the table stored here.
		friendPoint_ = (int)args["FriendPoint"];

		UILabel pointLabel = transform_.FindChild("UI/Top/Point_Window/SortOrder_Label").GetComponent<UILabel>();

		TextMessage messageText = TextMessage.Instance;
		// Message 4103 has its control code replaced by the friend point total.
		pointLabel.text = messageText.castCtrlCode( messageText.getMessage( 4103 ), 1, friendPoint_.ToString() );

		args_ = args;
		yield break;
	}


	//! クエストデータの設定
	public IEnumerator SettingMineData( bool isListGrayOutTutorialConsideration = false)
	{
		base.gameObject.SetActive(true);
		
		// The filter below builds a new array, so the stored list itself is not changed.
		Param.MinePoint[] questList = (Param.MinePoint[])args_["MinePointList"];

		// Points whose detail id has no master data are dropped, which lets the sort and fill
		// below dereference the lookup without a null check.
		questList = Array.FindAll(questList
		                              ,delegate(Param.MinePoint minePoint)
		                              {
			return (MasterData.getMineDetailData(minePoint.m_mine_detail_id) != null);
		}
		);

		// Ascending by the master order_num, so a smaller order_num takes a lower row index.
		Array.Sort(questList
		           ,delegate(Param.MinePoint x, Param.MinePoint y)
		           {
			return MasterData.getMineDetailData(x.m_mine_detail_id).order_num.CompareTo(MasterData.getMineDetailData(y.m_mine_detail_id).order_num);
		}
		);

		int questArrayLength = questList.Length;

		// クエスト数に合わせて、クエスト掲示板の表示数を増減
		// マウントされる前の情報も保持しておく
		objListDraggable_.SetActive(true);
		// Rows beyond the new count are hidden but kept for later calls. For example, with 5
		// pooled rows and 3 points, rows 3 and 4 are hidden.
		for (int i = 0; i < mineListData_.Count; i++)
		{
			if (i < questArrayLength)
			{
				// 表示
				mineListData_[i].objMineDataRoot_.SetActive(true);
			}
			else
			{
				// 非表示
				mineListData_[i].objMineDataRoot_.SetActive(false);
			}
		}
		//表示クエスト数が現在の掲示板の数より多い
		int addListNum = questArrayLength - mineListData_.Count;
		// New rows are inserted at index 0, so older rows shift to higher indexes. Every index
		// below the point count still refers to a row made active by the loop above.
		if (0 < addListNum)
		{
			for (int i = 0; i < addListNum; ++i)
			{
				GameObject listObj = Instantiate(objMineListTipResource_) as GameObject;
				//名前の修正
				listObj.name = listObj.name.Replace("(Clone)", string.Empty);
				//親の設定
				Utility.setParent(listObj, objListDraggable_.transform, true);
				//座標の初期化
				listObj.transform.localPosition = Vector3.zero;
				//スケールの初期化
				listObj.transform.localScale = Vector3.one;
				//挿入
				mineListData_.Insert(0, CreateMineData(listObj));
			}
		}

		// クエストデータ入れ替え
		for (int i = 0; i < questArrayLength; ++i)
		{
			// Rows hidden above are skipped, so stale data stays only on rows that are not shown.
			if (mineListData_[i].objMineDataRoot_.activeSelf == true)
			{
				Param_m_mine_detail questData = MasterData.getMineDetailData(questList[i].m_mine_detail_id);
				if (questData == null)
				{
					continue;
				}

				mineListData_[i].mineTitleLabel_.text = questData.name;
				mineListData_[i].mineId	 = questData.id;
				mineListData_[i].ListTipButtonCollider_.enabled = true;
				mineListData_[i].StatusIcon.gameObject.SetActive(false);
				mineListData_[i].mineEventLabel_.gameObject.SetActive(false);
				mineListData_[i].data_ = questList[i];
				// Mine type 2 takes the second tip sprite; any other type takes the first.
				mineListData_[i].tipSprite_.spriteName = (questData.mine_type != 2) ? "Dig_List_Tip_01" : "Dig_List_Tip_02";
				mineListData_[i].mineType_ = questData.mine_type;

				//ボタンの対応する画像の変更
				foreach (var v in mineListData_[i].TipButtons_)
				{
					// Only button sprites whose names start with "Dig_List_Tip" are switched, so
					// the hover and press sprites follow the row's background.
					if( v.normalSprite == null )
					{
						continue;
					}
					if( v.normalSprite.StartsWith("Dig_List_Tip")==false)
					{
						continue;
					}
					v.normalSprite = mineListData_[i].tipSprite_.spriteName;
				}

				// Shown cost is the per-play cost times the minimum play count. For example, 50
				// per play with a minimum of 3 shows 150.
				int minimum_playcount = SettingData.getInt("mine_minimum_playcount");
				int one_play_point = questData.play_consume_friend_point;
				// Event type 3 replaces the master per-play cost with the point's own ev_value.
				if( questList[i].ev_type == 3 )
				{
					one_play_point = questList[i].ev_value;
				}
				mineListData_[i].mineConsumePointLabel_.text = (one_play_point * minimum_playcount).ToString();

				//フレンドポイントで作成できるかを検査
				bool isNoConsiderationTutrial = true;
				// When the flag is off, affordability alone decides the grey style. When it is on,
				// a row is greyed only if the mine tutorial check also returns true.
				if(isListGrayOutTutorialConsideration)
				{
					isNoConsiderationTutrial = GetServer_UserDataMng.CheckTutorialPlayed((int)MasterData.Tutorial_Ids.MINE);
				}
				//フレンドポイントがなければグレー表示
				if( (one_play_point * minimum_playcount) > friendPoint_ 
				 && isNoConsiderationTutrial )
				{
					// Unaffordable row: every button, inactive ones included, is set to Disabled.
					// The rows still take clicks, because their colliders were enabled above.
					foreach( var button in mineListData_[i].objMineDataRoot_.GetComponentsInChildren<UIButton>( true ) )
					{
						button.SetState(UIButtonColor.State.Disabled, true);
					}
					foreach( var label in mineListData_[i].objMineDataRoot_.GetComponentsInChildren<UILabel>( true ) )
					{
						// The event label gets its own gradient and outline. Other labels are
						// recoloured only when their outline is not black.
						if (label == mineListData_[i].mineEventLabel_)
						{
							label.gradientTop = new Color(0.392f, 0.392f, 0.392f);
							label.gradientBottom = new Color(0.211f, 0.392f, 0.392f);
							label.effectColor = new Color(0.000f, 0.188f, 0.425f);
                        }
						else if (label.effectColor != Color.black)
						{
							label.effectColor = new Color(0.392f, 0.3804f, 0.168f);
						}
					}
					// Button scale effects are enabled in both branches.
					foreach( var button in mineListData_[i].objMineDataRoot_.GetComponentsInChildren<UIButtonScale>( true ) )
					{
						button.enabled = true;
					}
				}
				else
				{
					// Affordable row: buttons and label colours are set back to their normal look,
					// since a pooled row may have been greyed by an earlier call.
					foreach( var button in mineListData_[i].objMineDataRoot_.GetComponentsInChildren<UIButton>( true ) )
					{
						button.SetState(UIButtonColor.State.Normal, true);
					}
					foreach( var label in mineListData_[i].objMineDataRoot_.GetComponentsInChildren<UILabel>( true ) )
					{
						if (label == mineListData_[i].mineEventLabel_)
						{
							label.gradientTop = Color.white;
							label.gradientBottom = new Color(0.541f, 1, 0.988f);
							label.effectColor = new Color(0.000f, 0.478f, 0.425f);
                        }
						else if (label.effectColor != Color.black)
						{
							label.effectColor = new Color(0.9765f, 0.945f, 0.9294f);
						}
					}
					foreach( var button in mineListData_[i].objMineDataRoot_.GetComponentsInChildren<UIButtonScale>( true ) )
					{
						button.enabled = true;
					}
				}
			}
		}

		
		// Only the last active entry's slide-out end is hooked; because entries slide out in index
		// order at fixed intervals, its finish stands for all of them. An empty filtered list
		// hooks nothing.
		if (questArrayLength > 0)
		{
			mineListData_[questArrayLength - 1].SlideOutTweenPosition.AddOnFinished( OnTweenSlideOutFinish );
		}

		// スクロールパネルのリセット
		listScrollView_.transform.localPosition = Vector3.zero;
		// Resets the clipping offset together with the panel position so the list opens scrolled
		// to the top.
		listScrollView_.gameObject.GetComponent<UIPanel>().clipOffset = Vector2.zero;

		// スクロールバーのリセット
		mineListScrollBar_.GetComponent<UIScrollBar>().value = 0.0f;
		// The scroll bar stays hidden until the slide-in coroutine turns it back on.
		mineListScrollBar_.SetActive(false);

		//イベント表示
		foreach( var data in mineListData_ )
		{
			// Pooled rows that never received point data are skipped. Hidden rows that still hold
			// data from an earlier call are not skipped.
			if( data == null
			 || data.data_ == null)
			{
				continue;
			}

			// Event types 1 to 4 show the event label, whose message id is EVENT_NAME_00 plus the
			// type. Any other type instead shows the new icon if the mine id is not in the saved
			// seen list.
			switch( data.data_.ev_type )
			{
				case 3:
				case 2:
				case 1:
				case 4:
					data.mineEventLabel_.gameObject.SetActive(true);
					data.mineEventLabel_.text = TextMessage.Instance.getMessage((int)TextMessage.eID.EVENT_NAME_00 + data.data_.ev_type);
					break;
				default:
					if (LocalSaveData.Instance.mineIdNotNewList_.Contains(data.mineId) == false)
					{
						data.StatusIcon.gameObject.SetActive(true);
						data.StatusIcon.spriteName = "map_icon_new";
						data.StatusIcon.MakePixelPerfect();
					}
					break;
			}

			// Sends the row's click to this component; MyOnClick then matches the row by its
			// object name.
			Utility.setupButtonWithArgument(data.objMineDataRoot_, true, eButtonTrigger.Click, this, null);
		}

		// The slide animations read this count, so it must be set before the slide-in starts.
		drawMineListNum_ = questArrayLength;
		yield return StartCoroutine(StartMineListSlideInAnimation());
	}


	private void OnTweenSlideOutFinish () {
		isTweenSlideOutAllFinish_ = true;
	}


	IEnumerator CoroutineUpdate()
	{
		for( ; ; )
		{
			// While the list is being dragged, each row's background scale tween is played in
			// reverse so a row pressed before the drag does not stay enlarged.
			if ( (true == listScrollView_.enabled) && (true == listScrollView_.isDragging) )
			{
				for (int i = 0; i < mineListData_.Count; i++)	
				{
					if (null != mineListData_[i].TipBackGroundButtonScale_)
					{
						mineListData_[i].TipBackGroundButtonScale_.PlayReverse();
					}
					else
					{
						// The first drag frame for each row only caches its TweenScale; the
						// reverse play begins on the next frame.
						mineListData_[i].TipBackGroundButtonScale_ = mineListData_[i].objMineDataRoot_.transform.Find("Background").GetComponent<TweenScale>();
					}
				}
			}

			yield return null;
		}
	}


	

	//! クエスト掲示板 表示/ダミー掲示板 再配置
	/*!
	    クエスト掲示板を表示ON OFFして、
	    ダミー掲示板を再配置する
	 */
	private IEnumerator StartMineListSlideInAnimation()
	{
		// Input stays off during the staggered slide-in and is turned back on at the end.
		Input.enable = false;

		listScrollView_.ResetPosition();

		float cellHeight = listDraggableGrid_.cellHeight;
		Vector3 reposition = new Vector3( 0.0f, 0.0f, 0.0f );

		// 表示数だけクエスト掲示板を用意する
		for (int i = 0; i < drawMineListNum_; i++)
		{
			// Rows are stacked downward from the grid origin with the last index on top. For
			// example, with 3 rows and a cell height of 100, rows 0, 1 and 2 sit at y = -200, -100
			// and 0.
			reposition.y = (-cellHeight) * ( drawMineListNum_ - 1 - i );
			mineListData_[i].objMineDataRoot_.transform.localPosition = reposition;
		}

		for (int i = 0; i < drawMineListNum_; i++)
		{
			Transform rootTrans = mineListData_[i].objMineDataRoot_.transform;
			// Each slide tween keeps its prefab x values but takes the row's new y, so the row
			// moves only horizontally.
			mineListData_[i].SlideInTweenPosition.to = new Vector3( mineListData_[i].SlideInTweenPosition.to.x, rootTrans.localPosition.y, 0.0f );
			mineListData_[i].SlideInTweenPosition.from = new Vector3( mineListData_[i].SlideInTweenPosition.from.x, rootTrans.localPosition.y, 0.0f );
			mineListData_[i].objMineDataRoot_.SetActive( false );
		}

		// 表示数順に
		objListDraggable_.SetActive( true );
		// Rows start from the highest index, so the top row appears first and each lower row
		// follows one interval later.
		for (int i = (drawMineListNum_ - 1); i > (-1); --i)
		{
			mineListData_[i].objMineDataRoot_.SetActive( true );
			mineListData_[i].SlideInTweenAlpha.enabled = true;
			mineListData_[i].SlideInTweenPosition.enabled = true;
			mineListData_[i].SlideInTweenPosition.worldSpace = false;

			mineListData_[i].SlideInTweenAlpha.ResetToBeginning();
			mineListData_[i].SlideInTweenPosition.ResetToBeginning();
			mineListData_[i].SlideInTweenAlpha.PlayForward();
			mineListData_[i].SlideInTweenPosition.PlayForward();
			yield return new WaitForSeconds( LIST_SLIDE_IN_INTERVAL_TIME );
		}

		// Waits a short extra time for the last tweens before showing the scroll bar and starting
		// the drag watcher.
		yield return new WaitForSeconds(0.2f);
		mineListScrollBar_.SetActive(true);
		Input.enable = true;
		StartCoroutine( CoroutineUpdate() );
	}


	private IEnumerator StartMineListSlideOutAnimation()
	{
		Input.enable = false;
		mineListScrollBar_.SetActive(false);
		// Slide-out y values are set from the row positions given during the slide-in.
		for( int i = 0; i < drawMineListNum_; ++ i )
		{
			Transform rootTrans = mineListData_[i].objMineDataRoot_.transform;
			mineListData_[i].SlideOutTweenPosition.to = new Vector3 ( mineListData_[i].SlideOutTweenPosition.to.x, rootTrans.localPosition.y, 0.0f );
			mineListData_[i].SlideOutTweenPosition.from = new Vector3 ( mineListData_[i].SlideOutTweenPosition.from.x, rootTrans.localPosition.y, 0.0f );

		}


		// Must be cleared before any tween starts, or a finish from an earlier run could end the
		// wait at once.
		isTweenSlideOutAllFinish_ = false;

		// 表示数順に
		for( int i = 0; i < drawMineListNum_; ++ i )
		{
			mineListData_[i].SlideOutTweenPosition.worldSpace = false;
			mineListData_[i].SlideOutTweenAlpha.enabled = true;
			mineListData_[i].SlideOutTweenAlpha.ResetToBeginning();
			mineListData_[i].SlideOutTweenAlpha.PlayForward();

			mineListData_[i].SlideOutTweenPosition.enabled = true;
			mineListData_[i].SlideOutTweenPosition.ResetToBeginning();
			mineListData_[i].SlideOutTweenPosition.PlayForward();
			yield return new WaitForSeconds( LIST_SLIDE_IN_INTERVAL_TIME );
		}
		// With zero rows no finish callback was added, so the count check keeps this loop from
		// waiting forever.
		while( isTweenSlideOutAllFinish_ == false && drawMineListNum_ > 0 )
		{
			yield return null;
		}
		Input.enable = true;
		StopCoroutine( CoroutineUpdate() );
	}


	public IEnumerator UnsettingMineData()
	{
		// The panel is hidden only after every row has finished sliding out.
		yield return StartCoroutine( StartMineListSlideOutAnimation() );
		base.gameObject.SetActive(false);
	}


	public void MyOnClick( UnityEngine.Object arg )
	{
		Debug.Log (arg.name);
		// These defaults are used if no pooled row matches the clicked object.
		int mine_id = 1;
		string	mine_name = null;
		int		need_point = 0;
		int		mine_type = 1;
		switch( arg.name )
		{
			case "Dig_list_tip_01"	:
				if (arg != null )
				{
					for( int i=0; i<mineListData_.Count; ++i )
					{
						// Rows are matched by object reference, because every row has the same
						// name.
						if( mineListData_[i].objMineDataRoot_ == arg )
						{
							mine_id = mineListData_[i].mineId;
							mine_name = mineListData_[i].mineTitleLabel_.text;
							// Parses the row's cost label, which SettingMineData filled with an
							// integer string.
							need_point = int.Parse( mineListData_[i].mineConsumePointLabel_.text );
							mine_type = mineListData_[i].mineType_;
							break;
						}
					}
				}

				Debug.Log("採掘ID " + mine_id + " の採掘押された");
				if( buttonCB_MineChoice != null ){
					// Removing any earlier copy before adding keeps the id in the list once, at
					// the end. For example, clicking 5 on [5, 7] gives [7, 5].
					if (LocalSaveData.Instance.mineIdNotNewList_.Contains(mine_id))
					{
						LocalSaveData.Instance.mineIdNotNewList_.RemoveAll(delegate(int a)
						                                                    {
							return (a == mine_id);
						}
						);
					}
					// The seen list is saved before the callback runs, so the new icon stays
					// hidden from then on.
					LocalSaveData.Instance.mineIdNotNewList_.Add(mine_id);
					LocalSaveData.Instance.save();
					buttonCB_MineChoice( mine_id, mine_name, need_point, mine_type );
				}
			break;
		}
	}


	public void SetButtonCB_MineList( ButtonCB method )
	{
		// Replaces any earlier callback. If no callback is set, clicks do nothing beyond logging.
		buttonCB_MineChoice = method;
	}
}
