/*
 * Builds and animates a scrollable list of quest helper entries, and reports which entry the
 * player picks or which unit icon they hold down. Initialize loads the two prefabs and finds the
 * scene parts once. SettingFriendData then builds one entry per helper through CreateFriendData
 * and plays the slide-in. UnsettingFriendData plays the slide-out, destroys the entries and hides
 * the object. Clicks, icon presses and releases come back through MyOnClick, MyOnPress and
 * MyOnRelease, and the frame loop in CoroutineUpdate turns a press into a long-press callback.
 * Input.enable is switched off while either animation runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuParts_QuestFriendList : MenuPartsBase
{
	public delegate void ButtonCB_Friend(Param.UserUnit unit, int friend_user_auid, Param.HelperList friend);
	public delegate void ButtonCB_UnitHoliding (Param.UserUnit unit);

	private const float ONPRESS_ENABLE_TIME_ = 0.5f;	// これ以上長押しするとコールバックを反応させる

	/// <summary>
	/// Stagger between entries, 1.5 / 40 = 0.0375 s, so a 40-entry list takes about 1.5 s to slide
	/// in.
	/// </summary>
	const float LIST_SLIDE_IN_INTERVAL_TIME = 1.5f / 40.0f;
	const int SCROLL_VIEW_ENABLE_NUM = 4;

	Transform transform_;
	GameObject[]	objFriendListTipResources_;		// フレンド情報プレハブ
	GameObject objListDraggable_;
	UIGrid	listDraggableGrid_;
	UIScrollView listScrollView_ ;
	/// <summary>
	/// Static, so every instance of this class shares one list; each Initialize call replaces it
	/// with a new empty list.
	/// </summary>
	static List<FriendListData> friendListData_;		// 表示中のフレンドリスト一覧
	GameObject objFade_ ;
	TweenAlpha tweenListFade_;
	bool isFadeFinish_;
	bool isTweenSlideOutAllFinish_;

	const int PARTS_FRIEND_LIST_TIP = 0;
	const int PARTS_HANG_ITEM_ICON = 1;
	string[] usePartsChildName_ = {"Prefabs/GUI/Quest/Quest_friend_list_tip_01",
									"Prefabs/GUI/Menu/hang_item_01"};
	private ButtonCB_Friend buttonCB_FriendChoice;	// 選択項目
	private ButtonCB_UnitHoliding buttonCB_LeaderHoldChoice;	// xxリーダーユニット長押し
	private Param.UserUnit holdUnitData_;				// 現在長押し中ユニット情報
	/// <summary>
	/// Negative means no press is being timed; any positive value is the seconds the current icon
	/// press has lasted.
	/// </summary>
	private float onPressEnableTimeCurrent_ = -1.0f;
	private UISprite[] spriteScrollBar_;	// スクロールバー

	/// <summary>
	/// Stop before Start so there is only one CoroutineUpdate loop at a time, whether it is started
	/// here or by SettingFriendData.
	/// </summary>
	private void OnEnable()
	{
		onPressEnableTimeCurrent_ = -1;
		StopCoroutine("CoroutineUpdate");
		StartCoroutine("CoroutineUpdate");
	}

	/// <summary>
	/// Fills a FriendListData from one helper record and its master unit, and attaches a unit icon
	/// under the tip's MonsterIcon_Root. All four tweens are returned disabled, so nothing moves
	/// until StartFriendListSlideInAnimation sets them up. The tip prefab must have a TweenPosition
	/// and a TweenAlpha in both the "in" and "out" groups, or the disable calls at the end have
	/// nothing to work on.
	/// </summary>
	FriendListData CreateFriendData(Param.HelperList friend, GameObject objFriendTipRoot, Param_m_unit mUnit)
	{
		FriendListData wkData = new FriendListData();

		// 生成
		wkData.objFriendTipRoot_ = objFriendTipRoot;
		Transform listTransTip = wkData.objFriendTipRoot_.transform;
		wkData.objFigureUnitRoot_ = Instantiate(objFriendListTipResources_[PARTS_HANG_ITEM_ICON]) as GameObject;

		Utility.setParent(wkData.objFigureUnitRoot_,
						  wkData.objFriendTipRoot_.transform.FindChild("Background/MonsterIcon_Root"));

		// パラメータ設定
		wkData.helperData_ = friend;
		wkData.name_ = friend.friend_name;
		wkData.rank_ = friend.friend_rank;
		// A helper is treated as a friend only when friend_id is positive; zero or negative means
		// a non-friend helper.
		wkData.isFriend_ = (friend.friend_id > 0)? true : false;
		wkData.friendUserAuId_ = friend.friend_user_auid;
		wkData.line1Label_FriendName_ = listTransTip.FindChild("Background/Line_01/Label_FriendName").GetComponent<UILabel>();
		wkData.line1Label_FriendRank_ = listTransTip.FindChild("Background/Line_01/Label_FriendLank").GetComponent<UILabel>();
		wkData.line2Label_FriendPoint_ = listTransTip.FindChild("Background/Line_02/Label_Point").GetComponent<UILabel>();
		wkData.line2Label_UnitAttack_ = listTransTip.FindChild("Background/Line_02/Label_Attack").GetComponent<UILabel>();
		wkData.line2Label_UnitWeight_ = listTransTip.FindChild("Background/Line_02/Label_Weinght").GetComponent<UILabel>();
		wkData.isFriendIconSprite_ = listTransTip.FindChild("Background/Point_Icon").GetComponent<UISprite>();
		wkData.rootWidget_ = listTransTip.GetComponent<UIWidget>();

		// 表示情報セット
		wkData.line1Label_FriendName_.text = wkData.name_;
		wkData.line1Label_FriendRank_.text = "ランク：" + wkData.rank_;
		// Shown attack is the master base plus the helper's two gauge values, e.g. 100 + 5 + 3
		// shows 108.
		wkData.line2Label_UnitAttack_.text = "攻撃:" + (mUnit.base_attack + friend.friend_unit_gauge_lvup + friend.friend_unit_gauge_bonus);
		wkData.line2Label_UnitWeight_.text = "重量:" + mUnit.weight;
		int pointWk = friend.helper_point;
		wkData.line2Label_FriendPoint_.text = "[ffe220]" + pointWk + "ポイント[-]";

		// Builds a UserUnit copy from the helper fields so the click and long-press callbacks can
		// receive a unit object.
		wkData.friendUnit_ = new Param.UserUnit();
		wkData.friendUnit_.id 					= friend.friend_u_unit_id;
		wkData.friendUnit_.m_unit_id  			= friend.friend_m_unit_id;
		wkData.friendUnit_.gauge_bonus  		= friend.friend_unit_gauge_bonus;
		wkData.friendUnit_.gauge_lvup			= friend.friend_unit_gauge_lvup;
		wkData.friendUnit_.gauge_over			= friend.friend_unit_gauge_over;
		wkData.friendUnit_.level				= friend.friend_unit_level;
		wkData.friendUnit_.create_reason_type	= friend.friend_unit_create_reason_type;

		wkData.iconUnit_ = wkData.objFigureUnitRoot_.AddComponent<MenuParts_IconUnit>();
		wkData.iconUnit_.InitializeParts(null);
		wkData.iconUnit_.SetUnitIcon(mUnit.id);
		wkData.iconUnit_.SetLabelUnitLevel(friend.friend_unit_level.ToString());
		wkData.iconUnit_.SetLabelUnitActivate(true);
		// The icon reports both Press and Release, which start and cancel the long-press timer in
		// MyOnPress and MyOnRelease.
		Utility.setupButtonWithArgument(wkData.iconUnit_.GetButtonObject(), true, eButtonTrigger.Press, this, null);
		Utility.setupButtonWithArgument(wkData.iconUnit_.GetButtonObject(), true, eButtonTrigger.Release, this, null);
		wkData.iconUnit_.SetRarity(wkData.friendUnit_.create_reason_type);


		// フレンドかどうか
		if(!wkData.isFriend_)
		{
			wkData.isFriendIconSprite_.spriteName = "PointIcon_02";
			wkData.isFriendIconSprite_.MakePixelPerfect();
		}

		// エンブレム設定
		wkData.spriteConneIcon_ = listTransTip.FindChild("Background/Line_01/Conne_Icon").GetComponent<UISprite>();
		if(wkData.isFriend_)
		{
			//	Friend_Type
			switch((CommonDefine.Friend_Type)wkData.helperData_.friend_type)
			{
			case CommonDefine.Friend_Type.Friend_Type_Equal:	// 1:対等
				wkData.spriteConneIcon_.spriteName = "Friend_Conne_Icon_03";
				break;
			case CommonDefine.Friend_Type.Friend_Type_Teacher:	// 2:教師
				wkData.spriteConneIcon_.spriteName = "Friend_Conne_Icon_01";
				break;
			case CommonDefine.Friend_Type.Friend_Type_Student:	// 3:生徒
				wkData.spriteConneIcon_.spriteName = "Friend_Conne_Icon_02";
				break;
			}
		}
		else
		{
			wkData.spriteConneIcon_.enabled = false;
		}
		

		// スライド・透明度の各コンポーネント取得
		TweenPosition[] wkTweenArray = wkData.objFriendTipRoot_.GetComponents<TweenPosition>();
		// If several tweens share a group name, the last one found is kept.
		foreach(TweenPosition wkTween in wkTweenArray)
		{
			if(wkTween.tweenGroupName == "in")
			{
				wkData.tweenSlideInPos_ = wkTween;
			}
			if(wkTween.tweenGroupName == "out")
			{
				wkData.tweenSlideOutPos_ = wkTween;
			}
		}
		TweenAlpha[] wkTweenArrayAlpha = wkData.objFriendTipRoot_.GetComponents<TweenAlpha>();
		foreach(TweenAlpha wkTween in wkTweenArrayAlpha)
		{
			if(wkTween.tweenGroupName == "in")
			{
				wkData.tweenSlideInAlpha_ = wkTween;
			}
			if(wkTween.tweenGroupName == "out")
			{
				wkData.tweenSlideOutAlpha_ = wkTween;
			}
		}

		wkData.tweenSlideInAlpha_.enabled = false;
		wkData.tweenSlideInPos_.enabled = false;
		wkData.tweenSlideOutAlpha_.enabled = false;
		wkData.tweenSlideOutPos_.enabled = false;

		return wkData;
	}


	/// <summary>
	/// ライフサイクル:初期化(一回のみ)
	/// </summary>
	public override void Initialize(){

		// Runs only once; later calls return here, so InitializeParts can call it every time the
		// list is shown.
		if (isInit_ == true) {
			return;
		}

		transform_ = this.transform;

		objFriendListTipResources_ = new GameObject[usePartsChildName_.Length];

		for(int cnt = 0; cnt < usePartsChildName_.Length; cnt++)
		{
			// リソースをアサインする
			objFriendListTipResources_[cnt] =  Resources.Load(usePartsChildName_[cnt]) as GameObject;
		}

		// カウントは最下段、天頂へ向かい増える
		objListDraggable_ = transform_.FindChild("ScrollView/Draggable").gameObject;
		listDraggableGrid_ = objListDraggable_.GetComponent<UIGrid>();
		listScrollView_ = transform_.FindChild("ScrollView").GetComponent<UIScrollView>();
		// Replaces the shared static list, so entries that another instance still holds are no
		// longer tracked here.
		friendListData_ = new List<FriendListData>();
		spriteScrollBar_ = transform_.FindChild("ScrollBar").GetComponentsInChildren<UISprite>();

		objFade_ = transform_.FindChild("Fade").gameObject;
		tweenListFade_ = objFade_.GetComponent<TweenAlpha>();
		tweenListFade_.AddOnFinished(OnFadeFinish);
		isFadeFinish_ = false;

		// 基本スクリプトアサイン完了
		isInit_ = true;

		// リストは止めておく
		this.gameObject.SetActive(false);

	}

	/// <summary>
	/// ライフサイクル:初期化(表示ごとに必要な初期化)
	/// </summary>
	public IEnumerator InitializeParts(Hashtable args, Param.UserData userData)
	{
		// Every time the list is shown: hide the entries and the fade, then wait until
		// Input.enable is true before finishing.
		Initialize();

		objListDraggable_.SetActive(false);
		objFade_.SetActive(false);

		// 中身が表示されるまで待ち
		while(Input.enable != true)
		{
			yield return 0;
		}

		yield break;
	}

	/// <summary>
	/// リストデータアサイン
	/// </summary>
	public IEnumerator SettingFriendData(Param.HelperList[] friends)
	{
		// このパーツはホームへ戻っても残存するため表示
		this.gameObject.SetActive(true);

		StopCoroutine("CoroutineUpdate");
		StartCoroutine("CoroutineUpdate");

		// もしフレンドデータが存在すれば表示を消す
		if(friendListData_.Count > 0)
		{
			DestroyFriendTip();
		}

		// フレンドチップ生成
		objListDraggable_.SetActive(true);
		// Each entry goes in at index 0, so the list ends up in reverse order. With helpers A, B,
		// C the list is C, B, A, and A, the first helper, sits at the top row.
		for(int cnt = 0; cnt < friends.Length; cnt++)
		{
			// 不正な助っ人情報だった場合はリストに含めない
			var mUnit = MasterData.getUnitData(friends[cnt].friend_m_unit_id);
			if(mUnit == null)
			{
				Debug.Log("不正な助っ人:" + friends[cnt].friend_name + " unitID:" + friends[cnt].friend_m_unit_id);
				continue;
			}

			GameObject wkObjTipRoot =  MonoBehaviour.Instantiate(objFriendListTipResources_[PARTS_FRIEND_LIST_TIP]) as GameObject;
			// The "(Clone)" suffix is removed so that MyOnClick's name check on
			// "Quest_friend_list_tip_01" matches.
			wkObjTipRoot.name = wkObjTipRoot.name.Replace("(Clone)", string.Empty);
			Utility.setParent(wkObjTipRoot, objListDraggable_.transform);

			friendListData_.Insert(0, CreateFriendData(friends[cnt], wkObjTipRoot, mUnit));
		}
		// Kept inactive until the fade has finished, so no entry shows at the wrong place.
		objListDraggable_.SetActive(false);

		// Only the last list entry's slide-out tween sets the all-finished flag; its slide-out
		// starts last because slide-out runs forward through the list. If every helper was skipped
		// for missing master data, the list is empty and no callback is registered.
		if(friendListData_.Count > 0)
		{
			friendListData_[friendListData_.Count-1].tweenSlideOutPos_.AddOnFinished(OnTweenSlideOutFinish);
		}

		foreach(FriendListData wkData in friendListData_)
		{
			// Each entry root sends Click to MyOnClick, which finds the entry by comparing
			// objects.
			Utility.setupButtonWithArgument(wkData.objFriendTipRoot_, true, eButtonTrigger.Click, this, null);
		}

		yield return StartCoroutine(StartFriendListSlideInAnimation());
	}

	/// <summary>
	/// Called by the fade tween when it finishes in either direction; both animations clear the
	/// flag and then poll it.
	/// </summary>
	void OnFadeFinish()
	{
		isFadeFinish_ = true;
	}

	void OnTweenSlideOutFinish()
	{
		isTweenSlideOutAllFinish_ = true;
	}

	/// <summary>
	/// Fades in the overlay, places each entry in its grid row, then slides the entries in one
	/// after another. Input and the scroll bar stay off until all of this is done.
	/// </summary>
	IEnumerator StartFriendListSlideInAnimation()
	{
		Input.enable = false;

		isFadeFinish_ = false;

		objFade_.SetActive(true);

		// 1フレーム送れるのでスクロールバーはここで止める
		for(int scrollBarCnt = 0; scrollBarCnt < spriteScrollBar_.Length; scrollBarCnt++)
		{
			spriteScrollBar_[scrollBarCnt].enabled = false;
		}

		// Starts again from the fade's first value and plays forward, so each showing fades the
		// same way.
		tweenListFade_.PlayForward();
		tweenListFade_.ResetToBeginning();
		tweenListFade_.PlayForward();
		
		// Resetだと完了タイミングがわからないので完了にまつ
		while(isFadeFinish_ == false)
		{
			yield return null;
		}

		// チップをせり上がる前に表示。
		// 表示だけだと見えなくなるので
		float cellHeight = listDraggableGrid_.cellHeight;
		Vector3 reposition = new Vector3(0, 0, 0);
		for(int cnt = 0; cnt < friendListData_.Count; cnt++)
		{
			// 配置整理
			reposition.y = -(cellHeight) * (friendListData_.Count - 1 - cnt);
			friendListData_[cnt].objFriendTipRoot_.transform.localPosition = reposition;
		}

		for(int cnt = 0; cnt < friendListData_.Count; cnt++)
		{
			// 表示
			friendListData_[cnt].objFriendTipRoot_.SetActive(true);

			// アニメーションのからをとってセットしていく
			Transform rootTrans = friendListData_[cnt].objFriendTipRoot_.transform;

			// スライドイン
			friendListData_[cnt].tweenSlideInPos_.to = new Vector3(friendListData_[cnt].tweenSlideInPos_.to.x,
				rootTrans.localPosition.y,
				0);
			friendListData_[cnt].tweenSlideInPos_.from = new Vector3(friendListData_[cnt].tweenSlideInPos_.from.x,
				rootTrans.localPosition.y,
				0);
			// Starts at the slide-in alpha's first value so the entry does not show fully before
			// its turn.
			friendListData_[cnt].rootWidget_.alpha = friendListData_[cnt].tweenSlideInAlpha_.from;
		}

		// 位置設定時にUIScrollViewが更新されないので、ここで設定し、有効化する
		objListDraggable_.SetActive(true);
		listScrollView_.ResetPosition();

		// 順次表示開始
		for(int cnt = friendListData_.Count-1; cnt > -1; cnt--)
		{
			// 表示
			friendListData_[cnt].objFriendTipRoot_.SetActive(true);

			// スライドイン
			friendListData_[cnt].tweenSlideInAlpha_.enabled = true;
			friendListData_[cnt].tweenSlideInPos_.enabled = true;
			friendListData_[cnt].tweenSlideInPos_.worldSpace = false;
			friendListData_[cnt].tweenSlideInAlpha_.ResetToBeginning();
			friendListData_[cnt].tweenSlideInPos_.ResetToBeginning();
			friendListData_[cnt].tweenSlideInAlpha_.PlayForward();
			friendListData_[cnt].tweenSlideInPos_.PlayForward();

			yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
		}

		// A short pause after the last entry starts, so its slide-in can play out before input
		// comes back.
		yield return new WaitForSeconds(0.2f);

		// リストが表示されるのでスクロールバーここで有効化
		for(int scrollBarCnt = 0; scrollBarCnt < spriteScrollBar_.Length; scrollBarCnt++)
		{
			spriteScrollBar_[scrollBarCnt].enabled = true;
		}

		// 最上部へ
		listScrollView_.ResetPosition();
		
		Input.enable = true;

		yield break;
	}


	/// <summary>
	/// Slides entries out from index 0, the bottom row, upward. It reverses the fade, waits for the
	/// fade and for the last entry's slide-out to end, then hides and destroys every entry.
	/// </summary>
	IEnumerator StartFriendListSlideOutAnimation()
	{
		Input.enable = false;

		// スクロールバー止める
		for(int scrollBarCnt = 0; scrollBarCnt < spriteScrollBar_.Length; scrollBarCnt++)
		{
			spriteScrollBar_[scrollBarCnt].enabled = false;
		}

		// リストアニメーションをここで設置
		for(int cnt = 0; cnt < friendListData_.Count; cnt++)
		{
			// アニメーションのからをとってセットしていく
			Transform rootTrans = friendListData_[cnt].objFriendTipRoot_.transform;

			// スライドアウト
			friendListData_[cnt].tweenSlideOutPos_.to = new Vector3(friendListData_[cnt].tweenSlideOutPos_.to.x,
				rootTrans.localPosition.y,
				0);
			friendListData_[cnt].tweenSlideOutPos_.from = new Vector3(friendListData_[cnt].tweenSlideOutPos_.from.x,
				rootTrans.localPosition.y,
				0);				
		}

		// リスト終了開始
		isTweenSlideOutAllFinish_ = (friendListData_.Count == 0);
		for(int cnt = 0; cnt < friendListData_.Count; cnt++)
		{
			// スライドアウト
			friendListData_[cnt].tweenSlideOutPos_.worldSpace = false;
			friendListData_[cnt].tweenSlideOutAlpha_.enabled = true;
			friendListData_[cnt].tweenSlideOutAlpha_.ResetToBeginning();
			friendListData_[cnt].tweenSlideOutAlpha_.PlayForward();
			friendListData_[cnt].tweenSlideOutPos_.enabled = true;
			friendListData_[cnt].tweenSlideOutPos_.ResetToBeginning();
			friendListData_[cnt].tweenSlideOutPos_.PlayForward();

			yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
		}

		isFadeFinish_ = false;
		tweenListFade_.PlayReverse();
		
		// Resetだと完了タイミングがわからないので完了にまつ
		while(isFadeFinish_ == false)
		{
			yield return null;
		}

		// The flag comes from OnTweenSlideOutFinish, which was registered only on the last index,
		// the last entry to start sliding out.
		while(isTweenSlideOutAllFinish_ == false)
		{
			yield return null;
		}

		// 表示を無くしておく
		for(int cnt = 0; cnt < friendListData_.Count; cnt++)
		{
			friendListData_[cnt].tweenSlideOutAlpha_.enabled = false;
			friendListData_[cnt].tweenSlideOutPos_.enabled = false;
			friendListData_[cnt].objFriendTipRoot_.SetActive(false);

		}

		DestroyFriendTip();

		Input.enable = true;

		yield break;
	}

	/// <summary>
	/// リストデータアンセット
	/// </summary>
	public IEnumerator UnsettingFriendData()
	{

		yield return StartCoroutine(StartFriendListSlideOutAnimation());

		yield return null;

		this.gameObject.SetActive(false);

	}

	/// <summary>
	/// DestroyImmediate removes each entry root together with its child icon at once, and then the
	/// list is emptied. An empty or null list is left as it is.
	/// </summary>
	void DestroyFriendTip()
	{
		if(friendListData_ != null)
		{
			if(friendListData_.Count > 0)
			{
				for(int cnt = 0; cnt < friendListData_.Count; cnt++)
				{
					DestroyImmediate(friendListData_[cnt].objFriendTipRoot_);
				}
			
				friendListData_.Clear();

			}
		}

	}

	/// <summary>
	/// フレンド選択ボタンクリック時コールバック
	/// </summary>
	public void MyOnClick(Object arg)
	{
			// フレンドリストセレクト
			if(arg.name == "Quest_friend_list_tip_01")
			{
				int friend_index = -1;

				for(int cnt = 0; cnt < friendListData_.Count; cnt++)
				{
					if(friendListData_[cnt].objFriendTipRoot_ == arg)
					{
						friend_index = cnt;
						break;
					}
				}

				// 伝達するデータパック
				if(buttonCB_FriendChoice != null && friend_index > -1)
				{
					buttonCB_FriendChoice(friendListData_[friend_index].friendUnit_, friendListData_[friend_index].friendUserAuId_,
						friendListData_[friend_index].helperData_);
				}
			}
	}

	/// <summary>
	/// Runs every frame while the object is active. A press timer only counts up while the scroll
	/// view is not dragging, so a drag pauses it without resetting it. After more than 0.5 s the
	/// timer resets to -1 and the hold callback receives the unit recorded by MyOnPress, so it
	/// fires once per press.
	/// </summary>
	protected IEnumerator CoroutineUpdate()
	{
		while(true)
		{
			// タイマーが生きている時間か、スクロールが反応中ならタイマー停止
			if((onPressEnableTimeCurrent_ > 0.0f) &&
        	   (listScrollView_.isDragging != true))
			{
				onPressEnableTimeCurrent_ += Time.deltaTime;
				// 指定時間以上押され続けたら長押し確定とする
				if(onPressEnableTimeCurrent_ > ONPRESS_ENABLE_TIME_)
				{
					onPressEnableTimeCurrent_ = -1;
				
					if(buttonCB_LeaderHoldChoice != null)
					{
						Debug.Log("リーダーユニット長押しされた");
						buttonCB_LeaderHoldChoice(holdUnitData_);
					}
				}
			}
			yield return null;
		}
	}
	private void MyOnPress(GameObject arg)
	{
		// アイテム長押し情報がクリアされていれば
		if(onPressEnableTimeCurrent_ < 0.0f)
		{
			// 長押し情報記録開始
			onPressEnableTimeCurrent_ = Time.deltaTime;

			// 押されたゲームオブジェクトからユニットデータを取得する
			for(int listCnt = 0; listCnt < friendListData_.Count; listCnt++)
			{
				if(friendListData_[listCnt].iconUnit_.GetButtonObject() == arg)
				{
					holdUnitData_ = friendListData_[listCnt].friendUnit_;
					Debug.Log("ユニット長押し開始 ユニットM_ID=" + holdUnitData_.m_unit_id);
					return;
				}
			}
		}
	}
	private void MyOnRelease()
	{
		// 長押し情報クリア
		onPressEnableTimeCurrent_ = -1.0f;
	}

	public void SetButtonCB_FriendList(ButtonCB_Friend method)
	{
		buttonCB_FriendChoice = method;
	}
	public void SetButtonCB_HoldUnit(ButtonCB_UnitHoliding method)
	{
		buttonCB_LeaderHoldChoice = method;
	}


	/// <summary>
	/// Tears down with no animation: the scroll bar is turned off and the entries are destroyed at
	/// once.
	/// </summary>
	public override void FinalizeParts(){
		// スクロールバー止める
		for(int scrollBarCnt = 0; scrollBarCnt < spriteScrollBar_.Length; scrollBarCnt++)
		{
			spriteScrollBar_[scrollBarCnt].enabled = false;
		}

		DestroyFriendTip();
	}

	/// <summary>
	/// Holds what each entry needs: its scene objects, cached labels and tweens, the helper record
	/// and the UserUnit built from it.
	/// </summary>
	class FriendListData 
	{
		public GameObject objFriendTipRoot_;		// フレンドチップルートゲームオブジェクト
		public GameObject objFigureUnitRoot_;		// ユニットプレハブルートゲームオブジェクト（今回追加）

														// キャラクターIcon
		public MenuParts_IconUnit iconUnit_;
		public UILabel line1Label_FriendName_;
		public UILabel line1Label_FriendRank_;
		public UILabel line2Label_FriendPoint_;
		public UILabel line2Label_UnitAttack_;
		public UILabel line2Label_UnitWeight_;
		public UISprite isFriendIconSprite_;

		public bool isFriend_;		// フレンドかどうか
		public string name_;		// プレイヤーの名前
		public int rank_;			// プレイヤーのランク
		public int friendUserAuId_;

		public TweenPosition tweenSlideInPos_;
		public TweenAlpha tweenSlideInAlpha_;
		public TweenPosition tweenSlideOutPos_;
		public TweenAlpha tweenSlideOutAlpha_;
		public UISprite spriteConneIcon_;

		public UIWidget rootWidget_;

		public Param.UserUnit friendUnit_;
		public Param.HelperList helperData_;
	}

}
