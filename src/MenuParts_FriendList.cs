/*
 * Builds and animates a scrolling list of friend entries ("tips") from an array of friend records.
 * It also forwards taps, long presses and two header buttons to callbacks that the owner
 * registers. Initialize caches prefabs and scene components once, and InitializeParts sets up the
 * buttons and the friend-count label. StartFriendList then creates one tip per friend, files them
 * under a grid or under category headings in a table, and slides the on-screen ones in one after
 * another. EndFriendList slides them out in reverse, and FinalizeParts destroys them. Input.enable
 * is held false while either animation runs.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// The panel's layout comes from child paths fixed in Initialize. A game object whose name contains
/// "Request" is treated as the receive-screen variant, which has no sort label and uses a receive
/// button instead of a sort button.
/// </summary>
public class MenuParts_FriendList : MenuPartsBase {
	public delegate void ButtonCB();

	/// <summary>
	/// Signature for callbacks that receive the friend record behind a tapped or long-pressed tip.
	/// </summary>
	public delegate void ButtonCB_FriendList (Param.FriendData userFriendData);

	/// <summary>
	/// Per-entry bundle of the instantiated tip object, its labels, icons, tweens and buttons, plus
	/// the friend record it shows; CreateFriendListTipData fills it.
	/// </summary>
	public class FriendTipData
	{
		public GameObject objFriendTipRoot_;          //一覧のルートのゲームオブジェクト
		public TweenPosition tweenPosIn_;	          //開始Tweenコンポーネント
		public TweenPosition tweenPosOut_;	          //終了Tweenコンポーネント
		public TweenAlpha tweenAlphaIn_;	          //開始Tween(α値)コンポーネント
		public TweenAlpha tweenAlphaOut_;	          //終了Tween(α値)コンポーネント
		public UILabel labelFriendName_;              //フレンド名ラベル
		public UILabel labelFriendRank_;              //フレンドランクラベル
		public UILabel labelFriendPlayTime_;          //フレンドプレイ時間ラベル
		public UILabel labelUnitAttack_;              //フレンドユニットの攻撃力ラベル
		public UILabel labelUnitWeight_;              //フレンドユニットの体重ラベル
		public UISprite spriteConneIcon_;             //フレンド（絆）種類アイコン
		public UISprite spriteLocked_;                //'フレンド削除不可'アイコン
		public MenuParts_IconUnit friendUnitIcon_;    //ゲストユニットアイコン
		public Param.FriendData userFriendData_;      //ゲストデータを保持
		public UIButton[] buttons_;                   //一覧に含まれるボタンコンポーネント
		public UIWidget widgetRoot_;				  //一覧についている範囲のコンポーネント

		/// <summary>
		/// Shallow copy: the copy refers to the same game object, components and friend record as
		/// the original.
		/// </summary>
		public FriendTipData Clone()
		{
			return (FriendTipData)MemberwiseClone(); 
		}
	};

	/// <summary>
	/// A category heading placed in the skill table between groups of tips, with the label that
	/// shows the category name.
	/// </summary>
	public class SortFriendSkillInfo
	{
		public Transform rootTrans_;
		public UILabel nameLabel_;
	}

	/// <summary> 一覧画面へスライドインしていくアニメーションのTweenPositionの遷移間隔時間 </summary>
	private const float LIST_SLIDE_IN_INTERVAL_TIME = 0.0375f;
	/// <summary> フレンド一覧のパネルを押しっぱなしのときに呼ばれるまでの時間 </summary>
	private const float ONPRESS_ENABLE_TIME_ = 0.500f;
	/// <summary>
	/// Cached in Initialize; FindChild lookups below all start from here.
	/// </summary>
	private Transform transform_;
	/// <summary>
	/// Initialize points this at the plain scroll view; the slide-in replaces it with whichever
	/// scroll view it activates, and Update reads its drag state.
	/// </summary>
	private UIScrollView listScrollView_;			//フレンド一覧内容のスクロールビュー
	private UIScrollBar listScrollBar_;				//フレンド一覧内容のスクロールバー
	private UIGrid gridScrollDraggable_;			//フレンド一覧ドラッグ区域リポジション（通常プレイヤー・スタンプ一覧用）
	private UITable tableScrollDraggableSkill_;		//フレンド一覧ドラッグ区域リポジション（スキル一覧用）
	/// <summary>
	/// Fired from MyOnClick with the tapped tip's friend record.
	/// </summary>
	private ButtonCB_FriendList buttonCB_FriendChoice;			//フレンドを選んだときに呼ばれるコールバック
	/// <summary>
	/// Fired once from Update after a tip has been held for longer than ONPRESS_ENABLE_TIME_.
	/// </summary>
	private ButtonCB_FriendList buttonCB_FriendSelecting;		//選択中のフレンドで呼ばれるコールバック
	private ButtonCB buttonCB_SortButtonChoice;		//ソートボタンを押した時に呼ばれるコールバック
	private System.Action buttonCB_BulkDeleteButton;	//受け取りボタンを押した時に呼ばれるコールバック
	private GameObject objFriendListTipResource_;	//フレンドリストTipのプレハブ
	private GameObject objUnitIconResource_;		//フレンドユニットアイコンのプレハブ
	private GameObject objCategorySortRibbon_;		//フレンドをスキルで分類するときのカテゴリー
	private GameObject objFriendNumLabelBG_;		//フレンドの数を示すラベルの背景オブジェクト
	private UILabel labelSortOrder_;				//ソートからくるフレンド一覧の並び替えラベル
	private UILabel labelFriendNum_;				//受け取り画面からきたときのフレンド数を示すラベル
	/// <summary>
	/// Unfilled template text read from the label in Initialize, so each refill substitutes into
	/// fresh placeholders instead of already-replaced text.
	/// </summary>
	private string msgSrc_FriendNum_;               //'受け取り'画面からくる時のフレンドが0では無いときのメッセージ
	private UISprite[] spriteScrollBar_;            //フレンド一覧スクロールバーのUISpriteたち
	/// <summary>
	/// Negative means no press is being timed; a positive value is the seconds accumulated since
	/// MyOnPress.
	/// </summary>
	private float selectingTime = -1.0f;            //選択中のフレンドTipに押し続けている時間
	private FriendTipData selectingTipData_;		//オンプレスが呼ばれたときのTipデータを一時保存する
	/// <summary>
	/// Tips are appended by each slide-in; only FinalizeParts empties this list and destroys their
	/// objects.
	/// </summary>
	private List<FriendTipData> friendListTipData_;	//生成したフレンドの情報
	/// <summary>
	/// Headings are reused across slide-ins, and more are created only when more categories are
	/// needed than already exist.
	/// </summary>
	private List<SortFriendSkillInfo> sortCategoryInfoList_;	//生成したフレンドスキルの情報
	/// <summary>
	/// Set in Initialize from the game object's name, then used to pick the sort or receive layout.
	/// </summary>
	private bool isRequest_ = false;				//'受け取り'画面からきたものかどうか

	public void SetButtonCB_ChoiceFriendList (ButtonCB_FriendList method)
	{
		buttonCB_FriendChoice = method;
	}

	public void SetButtonCB_SelectingTip (ButtonCB_FriendList method)
	{
		buttonCB_FriendSelecting = method;
	}

	public void SetButtonCB_SortButton (ButtonCB method)
	{
		buttonCB_SortButtonChoice = method;
	}

	public void SetButtonCB_BulkDeleteButton (System.Action method)
	{
		buttonCB_BulkDeleteButton = method;
	}

	/**
	 * 引数からフレンドリストTipデータを生成して返す
	 */ 
	private FriendTipData CreateFriendListTipData(GameObject objTipRoot, Param.FriendData userFriendData)
	{
		// The tip prefab must contain every child path used below and carry TweenPosition and
		// TweenAlpha components in both the "in" and "out" groups, because all four tweens are
		// dereferenced at the end. The friend's unit id is assumed to be present in master data,
		// since its weight is read without a check.
		FriendTipData friendTipData = new FriendTipData();
		Transform rootTrans = objTipRoot.transform;
		Param_m_unit mUnitData = MasterData.getUnitData (userFriendData.friend_m_unit_id);
		TextMessage textMessage = TextMessage.Instance;

		friendTipData.objFriendTipRoot_ = objTipRoot;
		friendTipData.labelFriendName_ = rootTrans.FindChild ("Background/Line_01/Label_FriendName").GetComponent<UILabel> ();
		friendTipData.labelFriendRank_ = rootTrans.FindChild ("Background/Line_01/Label_FriendLank").GetComponent<UILabel> ();
		friendTipData.labelFriendPlayTime_ = rootTrans.FindChild ("Background/Line_02/Label_Time_02").GetComponent<UILabel> ();
		friendTipData.labelUnitAttack_ = rootTrans.FindChild ("Background/Line_02/Label_Attack").GetComponent<UILabel> ();
		friendTipData.labelUnitWeight_ = rootTrans.FindChild ("Background/Line_02/Label_Weinght").GetComponent<UILabel> ();
		friendTipData.labelFriendName_.text = userFriendData.friend_name;
		// castCtrlCode substitutes the value for placeholder 1 in the label's existing prefab
		// text, so the label text is the template.
		friendTipData.labelFriendRank_.text = textMessage.castCtrlCode(friendTipData.labelFriendRank_.text, 1, userFriendData.friend_rank.ToString());
		// The shown attack is the sum of base attack, level-up gauge and bonus gauge; for example
		// 100 + 20 + 5 shows 125.
		friendTipData.labelUnitAttack_.text = textMessage.castCtrlCode(friendTipData.labelUnitAttack_.text, 1, (userFriendData.friend_unit_base_attack + userFriendData.friend_unit_gauge_lvup + userFriendData.friend_unit_gauge_bonus).ToString ());
		friendTipData.labelUnitWeight_.text = textMessage.castCtrlCode(friendTipData.labelUnitWeight_.text, 1, mUnitData.weight.ToString());
		
		int slideNum = 0;
		int getReceivedTypeNum = 0;
		// Converts the play-minutes value into a unit type (1 to 4) and a count. Each type selects
		// its own message template with the count filled in; any other type leaves the prefab text
		// untouched.
		MenuPartsUtility.GetReceivedDateConvert (userFriendData.friend_play_minutes, out getReceivedTypeNum, out slideNum);
		
		switch (getReceivedTypeNum) {
			case 1:
				friendTipData.labelFriendPlayTime_.text = textMessage.castCtrlCode (textMessage.getMessage (7105), 1, slideNum.ToString ());
				break;
			
			case 2:
				friendTipData.labelFriendPlayTime_.text = textMessage.castCtrlCode (textMessage.getMessage (7106), 1, slideNum.ToString ());
				break;
			
			case 3:
				friendTipData.labelFriendPlayTime_.text = textMessage.castCtrlCode (textMessage.getMessage (7107), 1, slideNum.ToString ());
				break;
			
			case 4:
				friendTipData.labelFriendPlayTime_.text = textMessage.castCtrlCode (textMessage.getMessage (7108), 1, slideNum.ToString ());
				break;
		}

		// The unit icon is instantiated under the tip's icon root, so destroying the tip also
		// removes it. Its collider is turned off so taps reach the tip itself.
		GameObject objLevelIcon = Instantiate (objUnitIconResource_) as GameObject;
		Utility.setParent (objLevelIcon, rootTrans.FindChild ("Background/MonsterIcon_Root"), true);
		friendTipData.friendUnitIcon_ = objLevelIcon.AddComponent<MenuParts_IconUnit> ();
		friendTipData.friendUnitIcon_.InitializeParts (null);
		friendTipData.friendUnitIcon_.SetUnitIcon(userFriendData.friend_m_unit_id, true);
		friendTipData.friendUnitIcon_.SetLabelUnitLevel (userFriendData.friend_unit_level.ToString ());
		friendTipData.friendUnitIcon_.EnableButtonCollider (false);
		friendTipData.friendUnitIcon_.SetChangeDrawGrid (false);
		friendTipData.friendUnitIcon_.SetRarity (userFriendData.friend_unit_create_reason_type);

		friendTipData.spriteLocked_ = rootTrans.FindChild ("Background/Icon_Lock").GetComponent<UISprite> ();
		// The lock icon stays visible for any nonzero favorite flag and is hidden only for zero.
		if (userFriendData.friend_favorite_flag == 0) {
			friendTipData.spriteLocked_.enabled = false;
		}

		friendTipData.spriteConneIcon_ = rootTrans.FindChild("Background/Line_01/Conne_Icon").GetComponent<UISprite>();

		// Teacher, student and equal each get their own icon sprite resized to its native size,
		// and None hides the icon. Other values leave the prefab sprite as it is.
		switch ((CommonDefine.Friend_Type)userFriendData.friend_type) {

		case CommonDefine.Friend_Type.Friend_Type_Teacher:
			friendTipData.spriteConneIcon_.spriteName = "Friend_Conne_Icon_01";
			friendTipData.spriteConneIcon_.MakePixelPerfect();
			break;

		case CommonDefine.Friend_Type.Friend_Type_Student:
			friendTipData.spriteConneIcon_.spriteName = "Friend_Conne_Icon_02";
			friendTipData.spriteConneIcon_.MakePixelPerfect();
			break;

		case CommonDefine.Friend_Type.Friend_Type_Equal:
			friendTipData.spriteConneIcon_.spriteName = "Friend_Conne_Icon_03";
			friendTipData.spriteConneIcon_.MakePixelPerfect();
			break;

		case CommonDefine.Friend_Type.Friend_Type_None:
			friendTipData.spriteConneIcon_.enabled = false;
			break;
		}

		friendTipData.buttons_ = rootTrans.GetComponentsInChildren<UIButton> ();
		friendTipData.userFriendData_ = userFriendData;
		friendTipData.widgetRoot_ = rootTrans.GetComponent<UIWidget> ();
		
		// Tweens are told apart by group name. If several share a group, the last one found wins.
		TweenPosition[] tweenPos = objTipRoot.GetComponents<TweenPosition> ();
		foreach(TweenPosition item in tweenPos){
			if(item.tweenGroupName == "in"){
				friendTipData.tweenPosIn_ = item;
			}
			if (item.tweenGroupName == "out") {
				friendTipData.tweenPosOut_ = item;
			}
		}
		
		TweenAlpha[] tweenAlpha = objTipRoot.GetComponents<TweenAlpha> ();
		foreach(TweenAlpha item in tweenAlpha)
		{
			if (item.tweenGroupName == "in") {
				friendTipData.tweenAlphaIn_ = item;
			}
			if (item.tweenGroupName == "out") {
				friendTipData.tweenAlphaOut_ = item;
			}
		}

		// The tip starts at the "in" tween's starting alpha with every tween disabled, so nothing
		// moves or shows until the slide-in enables it.
		friendTipData.widgetRoot_.alpha = friendTipData.tweenAlphaIn_.from;
		friendTipData.tweenAlphaIn_.enabled = false;
		friendTipData.tweenAlphaOut_.enabled	= false;
		friendTipData.tweenPosIn_.enabled 	= false;
		friendTipData.tweenPosOut_.enabled = false;

		return friendTipData;
	}

	public override void Initialize ()
	{
		// Guards against repeated setup, since InitializeParts calls this on every use.
		if (isInit_)
		{
			return;
		}
		isRequest_ = gameObject.name.Contains("Request");

		/* Panel */
		transform_ = this.transform;

		//モデルの読み込み
		objFriendListTipResource_ = Resources.Load<GameObject> ("Prefabs/GUI/Menu/Friend_List_Tip_01");
		objUnitIconResource_ = Resources.Load<GameObject> ("Prefabs/GUI/Menu/hang_item_01");
		objCategorySortRibbon_ = Resources.Load<GameObject> ("Prefabs/GUI/Menu/Friend_List_Sort_Skill");

		//コンポーネントを取得
		listScrollView_ = transform_.FindChild ("ScrollView").GetComponent<UIScrollView> ();
		listScrollBar_ = transform_.FindChild ("ScrollBar").GetComponent<UIScrollBar> ();
		gridScrollDraggable_ = transform_.FindChild ("ScrollView/Draggable").GetComponent<UIGrid> ();

		/// UIGridを使用している場合スキルが付けられている状態の番号による並び替えに失敗するので、
		/// スキル分類別用に新しく Table用ドラグ区域と ScrollViewを作成して、そちらを使用する
		GameObject skillDraggableObj = transform_.FindChild("ScrollView_Skill/Draggable").gameObject;
		// The skill draggable's active state is saved and restored so fetching its UITable leaves
		// the object as it was found.
		bool activeState = skillDraggableObj.activeSelf;
		skillDraggableObj.SetActive(true);
		tableScrollDraggableSkill_ = skillDraggableObj.GetComponent<UITable> ();
		skillDraggableObj.SetActive (activeState);
		spriteScrollBar_ = listScrollBar_.GetComponentsInChildren<UISprite> ();

		// Only the sort variant has the sort-order label; in the receive variant labelSortOrder_
		// stays null and every use of it is guarded by the same check.
		if (!isRequest_) {
			labelSortOrder_ = transform_.FindChild ("UI/Top/Sort_Window/SortOrder_Label").GetComponent<UILabel> ();
		}
		labelFriendNum_ = transform_.FindChild ("UI/Under/Num/Info_Label").GetComponent<UILabel> ();
		msgSrc_FriendNum_ = labelFriendNum_.text;

		objFriendNumLabelBG_ = transform_.FindChild ("UI/Under/Num/Base").gameObject;
		friendListTipData_ = new List<FriendTipData> ();
		sortCategoryInfoList_ = new List<SortFriendSkillInfo> ();
		isInit_ = true;
	}

	public override IEnumerator InitializeParts (Hashtable args)
	{
		Initialize ();

		int friendNum;
		// A missing or non-positive "friendNum" is shown as 0. A present value must be a boxed
		// int, or the cast throws.
		if (args.ContainsKey ("friendNum") && ((int)args ["friendNum"]) > 0) {
			friendNum = (int)args ["friendNum"];
		} else {
			friendNum = 0;
		}

		if (!isRequest_) {
			Utility.setupButton (transform_.FindChild ("UI/Top/Sort_Window/Button_Sort").gameObject, true, eButtonTrigger.Click, this);
		} else {
			Utility.setupButton (transform_.FindChild ("UI/Top/Receive_Button").gameObject, true, eButtonTrigger.Click, this);
		}
		// Scroll bar sprites stay hidden until a slide-in finishes.
		for (int i = 0; i < spriteScrollBar_.Length; i ++) {
			spriteScrollBar_ [i].enabled = false;
		}

		// The mere presence of the "HideFriendNumLabel" key hides the count, whatever its value.
		if (args.ContainsKey ("HideFriendNumLabel")) {
			labelFriendNum_.gameObject.SetActive (false);
			objFriendNumLabelBG_.SetActive (false);
		} else {
			objFriendNumLabelBG_.SetActive (true);
			labelFriendNum_.gameObject.SetActive (true);
			// Fills placeholder 1 with the friend count and placeholder 2 with the user's friend
			// limit; for example 12 and 50 fill the template's two slots.
			labelFriendNum_.text = TextMessage.Instance.castCtrlCode (msgSrc_FriendNum_, 1, friendNum.ToString ());
			labelFriendNum_.text = TextMessage.Instance.castCtrlCode (labelFriendNum_.text, 2, GetServer_UserDataMng.GetUserData().friend_max.ToString());
		}

		if (!isRequest_) {
			labelSortOrder_.text = TextMessage.Instance.getMessage (MenuParts_FriendSortPanel.GetSortNameMessageID ());
		}

		//メッセージ稼動待ち
		while(!Input.enable)
			yield return 0;
	}

	/**
	 * 渡された情報でフレンドリストのスライドインアニメーションをしていくコルーチン
	 */ 
	private IEnumerator StartFriendListSlideInAnimation(Param.FriendData[] userFriend)
	{
		// Does nothing for null or empty input and in that case never disables input. Otherwise
		// input stays disabled until the final step, so taps and presses cannot reach half-built
		// tips.
		if (userFriend == null || userFriend.Length == 0)
			yield break;

		Input.enable = false;
		// The array is reordered by the sort panel's current setting before tips are created, so
		// the loop index reflects display order.
		userFriend = MenuParts_FriendSortPanel.ChangeFriendListSorting (userFriend);

		if (!isRequest_) {
			labelSortOrder_.text = TextMessage.Instance.getMessage (MenuParts_FriendSortPanel.GetSortNameMessageID ());
		}

		//ドラグ区域リポジションのTransformを取得
		Transform gridTrans = gridScrollDraggable_.transform;
		Transform skillTrans = tableScrollDraggableSkill_.transform;

		for (int i = 0; i < userFriend.Length; i ++) {

			Param_m_unit mUnit = MasterData.getUnitData(userFriend[i].friend_m_unit_id);
			// Friends whose unit id is missing from master data are logged and skipped, so no tip
			// exists for them.
			if (mUnit == null) {
				Debug.Log("不正なユニットIDをもつユーザーがいる。ユーザー名は:" + userFriend[i].friend_name + " auid:" + userFriend[i].friend_user_auid);
				continue;
			}

			GameObject objTipRoot = Instantiate (objFriendListTipResource_) as GameObject;
			friendListTipData_.Add (CreateFriendListTipData (objTipRoot, userFriend[i]));
			// The whole tip is wired for click, press and release, which feed MyOnClick, MyOnPress
			// and MyOnRelease.
			Utility.setupButtonWithArgument (objTipRoot, true, eButtonTrigger.Click, this, null);
			Utility.setupButtonWithArgument (objTipRoot, true, eButtonTrigger.Press, this, null);
			Utility.setupButtonWithArgument (objTipRoot, true, eButtonTrigger.Release, this, null);

			// フレンド一覧表示の並びをセットアップする
			if (!MenuParts_FriendSortPanel.isSortCategory_) {
				//フレンドの絆タイプによる並び替え（絆タイプ別区分なし)
				Utility.setParent (objTipRoot, gridTrans, true);
				// In grid mode the name is the zero-padded index, for example friend 7 becomes
				// "007", keeping names in display order.
				objTipRoot.name = i.ToString ("000");
			} else {
				//スキル分類別用の処理
				Utility.setParent (objTipRoot, skillTrans, true);
				string strCategoryDigitNum = string.Empty;

				int skill_type_id = 0;
				switch (MenuParts_FriendSortPanel.enumSortType_)
				{
				case MenuParts_FriendSortPanel.eSortType.Skill:
					Param_m_unit_skill mSkill = MasterData.getUnitSkillData(MasterData.getUnitData(mUnit.id).normal_skill_no);
					// A skill type of 0 is filed under 999, so those tips share a prefix with the
					// heading named "999" and come after the other three-digit categories.
					skill_type_id = (mSkill.skill_type == 0) ? 999 : mSkill.skill_type;
					break;
				case MenuParts_FriendSortPanel.eSortType.LSkill:
					Param_m_leader_skill mLSkill = MasterData.getLeaderSkillData(MasterData.getUnitData(mUnit.id).leader_skill_no);
					skill_type_id = (mLSkill.skill_type == 0) ? 999 : mLSkill.skill_type;
					break;
				}

				// 表示する並び順に守ってソートするのでユニットIDとソート前の順番番号にも反映させる
				strCategoryDigitNum = skill_type_id.ToString("000");
				// The name is category, unit id, then 1-based position. For example skill type 5,
				// unit 12 and index 2 give "005_0012_003", so ordering by name groups tips by
				// category, then unit, then original order.
				objTipRoot.name = strCategoryDigitNum + "_" + mUnit.id.ToString("0000") + "_" + (i + 1).ToString("000");
			}
		}

		/// UIScrollViewの有効状態を切り替える
		if (listScrollView_ != null && listScrollView_.gameObject.activeSelf)
			listScrollView_.gameObject.SetActive (false);

		// Both draggable areas are deactivated first, so only the one for the current mode ends up
		// active.
		gridScrollDraggable_.gameObject.SetActive (false);
		tableScrollDraggableSkill_.gameObject.SetActive (false);

		GameObject objScroll = null;
		if (!MenuParts_FriendSortPanel.isSortCategory_) {
			//フレンドの絆タイプによる並び替え（絆タイプ別区分なし)
			objScroll = transform_.FindChild ("ScrollView").gameObject;
			gridScrollDraggable_.gameObject.SetActive (true);
		} else {
			//スキル分類別用の処理
			objScroll = transform_.FindChild ("ScrollView_Skill").gameObject;
			tableScrollDraggableSkill_.gameObject.SetActive (true);
		}

		//スクロールビューを有効化
		objScroll.SetActive (true);
		// From here on, listScrollView_ refers to whichever scroll view is active, and Update uses
		// it for drag checks.
		listScrollView_ = objScroll.GetComponent<UIScrollView> ();

		// スキル分類別にて、並び替える可能区分の数を取得してUIに反映させる
		if (MenuParts_FriendSortPanel.isSortCategory_ && sortCategoryInfoList_ != null) {
			// Every existing heading is hidden first; only as many as there are available
			// categories are shown again below.
			if (sortCategoryInfoList_.Count > 0) {
				foreach(SortFriendSkillInfo tmp in sortCategoryInfoList_) {
					if (tmp.rootTrans_.gameObject.activeSelf) {
						tmp.rootTrans_.gameObject.SetActive (false);
					}
				}
			}

			Transform tableTrans = tableScrollDraggableSkill_.gameObject.transform;
			for (int i = 0; i < MenuParts_FriendSortPanel.availableSortCategoryId_.Count; i ++) {
				if (sortCategoryInfoList_.Count <= i) {
					SortFriendSkillInfo cateInfo = new SortFriendSkillInfo ();
					GameObject objTmp = Instantiate (objCategorySortRibbon_) as GameObject;
					cateInfo.rootTrans_ = objTmp.transform;
					cateInfo.nameLabel_ = cateInfo.rootTrans_.FindChild ("Skill_Name/Skill_Name_Label").GetComponent<UILabel> ();
					Utility.setParent(objTmp, tableTrans, true);
					sortCategoryInfoList_.Add (cateInfo);
				}

				// 各分類の見出しが非表示のときは表示する
				if (!sortCategoryInfoList_[i].rootTrans_.gameObject.activeSelf) {
					sortCategoryInfoList_[i].rootTrans_.gameObject.SetActive(true);
				}

				// The heading takes its category's prefix with "_0000_000" appended. For example
				// category 5 gives "005_0000_000", which orders ahead of tips like "005_0012_003".
				// Category 0 maps to "999", the same prefix its tips use.
				sortCategoryInfoList_[i].rootTrans_.name = ((MenuParts_FriendSortPanel.availableSortCategoryId_[i] == 0) ? "999" : MenuParts_FriendSortPanel.availableSortCategoryId_[i].ToString("000")) + "_0000_000";

				switch (MenuParts_FriendSortPanel.enumSortType_)
				{
				case MenuParts_FriendSortPanel.eSortType.Skill:
					// The heading text is a message looked up at the category id plus a fixed
					// base, with separate bases for skill and leader skill.
					sortCategoryInfoList_[i].nameLabel_.text = TextMessage.Instance.getMessage (MenuParts_FriendSortPanel.availableSortCategoryId_[i] + 3700);
					break;
				case MenuParts_FriendSortPanel.eSortType.LSkill:
					sortCategoryInfoList_[i].nameLabel_.text = TextMessage.Instance.getMessage (MenuParts_FriendSortPanel.availableSortCategoryId_[i] + 3850);
					break;
				}
			}
		}

		// ドラグ区域を再配置
		if (!MenuParts_FriendSortPanel.isSortCategory_) {
			if (gridScrollDraggable_ != null) {
				gridScrollDraggable_.Reposition ();
			}
		} else {
			if (tableScrollDraggableSkill_ != null) {
				tableScrollDraggableSkill_.Reposition ();
			}
		}

		// Waits one frame after repositioning, so the positions read below reflect the new layout.
		yield return null;

		// スキル分類のときの並び替えは、オブジェクト名に切り替わった状態の並びからIDの並びに変更して一から並び替える
		if (MenuParts_FriendSortPanel.isSortCategory_) {
			// In category mode the list is reordered by the tip names (case-insensitive), so the
			// staggered animation runs in the same order as the layout.
			friendListTipData_.Sort (delegate(FriendTipData a, FriendTipData b) {
            return string.Compare(a.objFriendTipRoot_.name, b.objFriendTipRoot_.name, true); } );
		}

		// フレンド一覧データの表示状態切り替え、表示位置、アニメーション時間などの初期化
		for (int i = 0; i < friendListTipData_.Count; i ++) {
			Transform rootTrans = friendListTipData_[i].objFriendTipRoot_.transform;
			// The "in" tween keeps its prefab x values but takes the tip's laid-out y, so it
			// slides only horizontally.
			friendListTipData_[i].tweenPosIn_.to = new Vector3 (friendListTipData_[i].tweenPosIn_.to.x, rootTrans.localPosition.y, 0.0f);
			friendListTipData_[i].tweenPosIn_.from = new Vector3 (friendListTipData_[i].tweenPosIn_.from.x, rootTrans.localPosition.y, 0.0f);
			friendListTipData_[i].objFriendTipRoot_.SetActive (true);
		}

		listScrollView_.ResetPosition ();

		Vector3 tipPos = new Vector3();
		for (int i = 0; i < friendListTipData_.Count; i ++) {
			friendListTipData_[i].objFriendTipRoot_.SetActive (true);
			Debug.Log(friendListTipData_[i].objFriendTipRoot_.name);
			Transform rootTrans = friendListTipData_[i].objFriendTipRoot_.transform;

			//y方向に画面外にならないようにスクロールアニメーションをさせて画面内の範囲を指定している
			if (rootTrans.position.y < -1.0f || 1.0f < rootTrans.position.y){
				tipPos = rootTrans.localPosition;
				tipPos.x = friendListTipData_[i].tweenPosIn_.to.x;
				rootTrans.localPosition = tipPos;

				friendListTipData_[i].widgetRoot_.alpha = friendListTipData_[i].tweenAlphaIn_.to;
			}else{
				friendListTipData_[i].tweenAlphaIn_.enabled = true;
				friendListTipData_[i].tweenPosIn_.enabled 	= true;

				friendListTipData_[i].tweenAlphaIn_.ResetToBeginning();
				friendListTipData_[i].tweenPosIn_.ResetToBeginning();

				friendListTipData_[i].tweenAlphaIn_.PlayForward();
				friendListTipData_[i].tweenPosIn_.PlayForward();

				//少しの間隔をあけて左から右へ流れるアニメーション
				yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
			}
		}

		yield return new WaitForSeconds(0.2f);

		for (int i = 0; i < spriteScrollBar_.Length; i ++) {
			spriteScrollBar_ [i].enabled = true;
		}

		Input.enable = true;
		yield break;
	}

	/**
	 * フレンドリストをスライドアウトするアニメーションをするコルーチン
	 */ 
	private IEnumerator EndFriendListSlideOutAnimation()
	{
		// Does nothing if no tips exist, and in that case leaves input untouched.
		if (friendListTipData_ == null || friendListTipData_.Count == 0)
			yield break;

		Input.enable = false;

		for (int i = 0; i < spriteScrollBar_.Length; i ++) {
			spriteScrollBar_ [i].enabled = false;
		}

		for (int i = 0; i < friendListTipData_.Count; i ++) {
			Transform rootTrans = friendListTipData_[i].objFriendTipRoot_.transform;

			// Like the slide-in, the "out" tween keeps its x values and takes the tip's current y.
			friendListTipData_[i].tweenPosOut_.to = new Vector3(friendListTipData_[i].tweenPosOut_.to.x, rootTrans.localPosition.y, 0.0f);
			friendListTipData_[i].tweenPosOut_.from = new Vector3(friendListTipData_[i].tweenPosOut_.from.x, rootTrans.localPosition.y, 0.0f);
			friendListTipData_[i].tweenPosOut_.ResetToBeginning();
			friendListTipData_[i].tweenAlphaOut_.ResetToBeginning();
			friendListTipData_[i].tweenAlphaIn_.enabled = false;
			friendListTipData_[i].tweenPosIn_.enabled = false;

			// Buttons are disabled so departing tips cannot be tapped or pressed.
			for (int j = 0; j < friendListTipData_[i].buttons_.Length; j ++) {
				friendListTipData_[i].buttons_[j].enabled = false;
			}
		}
		Vector3 tipPos = new Vector3();
		// Runs from the last tip to the first, so the bottom of the list leaves first. Off-screen
		// tips are snapped to their end state without waiting.
		for (int i = friendListTipData_.Count - 1; i > -1; i --) {
			Transform rootTrans = friendListTipData_[i].objFriendTipRoot_.transform;

			//y方向に画面外にならないようにスクロールアニメーションをさせて画面内の範囲を指定している
			if (rootTrans.position.y < -1.0f || 1.0f < rootTrans.position.y){
				tipPos = rootTrans.localPosition;
				tipPos.x = friendListTipData_[i].tweenPosOut_.to.x;
				rootTrans.localPosition = tipPos;

				friendListTipData_[i].widgetRoot_.alpha = friendListTipData_[i].tweenAlphaOut_.to;
			}else{
				friendListTipData_[i].tweenPosOut_.enabled = true;
				friendListTipData_[i].tweenAlphaOut_.enabled = true;

				friendListTipData_[i].tweenPosOut_.PlayForward();
				friendListTipData_[i].tweenAlphaOut_.PlayForward();

				//アニメーションの終了
				yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
			}
		}

		yield return new WaitForSeconds(0.2f);

		// 以下はスキル分類のときに作成した補助見出しを非表示にする処理
		if (sortCategoryInfoList_ != null && sortCategoryInfoList_.Count > 0) {
			foreach(SortFriendSkillInfo tmp in sortCategoryInfoList_) {
				Transform tmpTransform = tmp.rootTrans_;
				if (tmpTransform.gameObject.activeSelf) {
					tmpTransform.gameObject.SetActive (false);
				}
			}
		}

		Input.enable = true;
	}

	void Update()
	{
		/**
		 * 押しっぱなしをシミュレートする
		 */ 
		if (friendListTipData_ != null && selectingTime > 0.0f && !listScrollView_.isDragging) {
			selectingTime += UnityEngine.Time.deltaTime;

			//条件を満たしたので押しっぱなしの処理を呼び出してタイムを変数を初期化
			if (selectingTime > ONPRESS_ENABLE_TIME_) {
				// Resetting to -1 before calling back means one press fires the selecting callback
				// at most once.
				selectingTime = -1.0f;

				if (buttonCB_FriendSelecting != null) {
					buttonCB_FriendSelecting (selectingTipData_.userFriendData_);
				}
			}
		}
	}

	/// <summary>
	/// Finds the tapped tip among active tips by object identity and passes its friend record to
	/// the choice callback; an unknown object triggers nothing.
	/// </summary>
	private void MyOnClick(GameObject arg)
	{
		int selectNum = -1;
		for (int i = 0; i < friendListTipData_.Count; i ++) {
			if (friendListTipData_[i].objFriendTipRoot_.activeSelf && friendListTipData_[i].objFriendTipRoot_ == arg) {
				selectNum = i;
				break;
			}
		}
		
		if (buttonCB_FriendChoice != null && selectNum > -1) {
			buttonCB_FriendChoice (friendListTipData_[selectNum].userFriendData_);
		}
	}

	/**
	 * 選んだ時に押しっぱなしの情報を初期化する
	 */ 
	private void MyOnRelease()
	{
		// Any release cancels a pending long press, so the hold must stay unbroken for more than
		// 0.5 s.
		selectingTime = -1.0f;
	}

	private void MyOnPress (GameObject arg)
	{
		// A press that arrives while another is already being timed is ignored.
		if (selectingTime < 0.0f) {
			int selectNum = -1;
			for (int i = 0; i < friendListTipData_.Count; i ++) {
				if (friendListTipData_[i].objFriendTipRoot_.activeSelf && friendListTipData_[i].objFriendTipRoot_ == arg) {
					selectNum = i;
					break;
				}
			}

			selectingTipData_ = friendListTipData_ [selectNum];
			// Starting at this frame's deltaTime makes the value positive, which is what Update
			// treats as "timing".
			selectingTime = UnityEngine.Time.deltaTime;
		}
	}

	private void OnClick_Button_Sort()
	{
		if (buttonCB_SortButtonChoice != null) {
			buttonCB_SortButtonChoice ();
		}
	}

	private void OnClick_Receive_Button()
	{
		if (buttonCB_BulkDeleteButton != null) {
			buttonCB_BulkDeleteButton ();
		}
	}

	/// <summary>
	/// Wraps the slide-in so callers can yield on it until every tip has finished appearing.
	/// </summary>
	public IEnumerator StartFriendList(Param.FriendData[] userFriend)
	{
		yield return StartCoroutine (StartFriendListSlideInAnimation (userFriend));
	}	

	/// <summary>
	/// Wraps the slide-out so callers can yield on it until the tips have left and input is
	/// restored.
	/// </summary>
	public IEnumerator EndFriendList()
	{
		yield return StartCoroutine (EndFriendListSlideOutAnimation ());
	}

	/// <summary>
	/// Destroys every tip object, along with the unit icons beneath them, and empties the list.
	/// Category headings are left in place.
	/// </summary>
	public override void FinalizeParts ()
	{
		if (friendListTipData_ != null && friendListTipData_.Count > 0) {
			for (int i = 0; i < friendListTipData_.Count; i ++) {
				DestroyImmediate (friendListTipData_[i].objFriendTipRoot_);
			}

			friendListTipData_.Clear ();
		}
	}

	/// <summary>
	/// Shows the count label and refills both placeholders from the cached template, even if
	/// InitializeParts had hidden it.
	/// </summary>
	public void setFriendNum ( int friendNum )
	{
		objFriendNumLabelBG_.SetActive (true);
		labelFriendNum_.gameObject.SetActive (true);
		labelFriendNum_.text = TextMessage.Instance.castCtrlCode (msgSrc_FriendNum_, 1, friendNum.ToString ());
		labelFriendNum_.text = TextMessage.Instance.castCtrlCode (labelFriendNum_.text, 2, GetServer_UserDataMng.GetUserData().friend_max.ToString());
	}
}
