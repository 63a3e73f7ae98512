/*
 * Shows a crane-selection screen with a challenge button and a row of reward item slots.
 * Initialize caches the button and each Item_NN slot with its icon, caption labels and slayer
 * icon. InitializeParts fills the friend-point label and takes the other parts from args.
 * setIncentiveIds must precede SettingDeckSelect, which fills the slots from the comma-separated
 * incentive ids using master data. Pressing a plain slot shows its caption, while clicking a
 * monster or crane slot opens a detail view between fades. The challenge button is usable only
 * while currentUserCraneId_ is non-zero.
 */
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuParts_MineCraneSelect : MenuParts_CranePresetBase
{
	/// <summary>
	/// The callback receives the user crane id that is selected at the moment of the click.
	/// </summary>
	public	delegate	void	ButtonCB( int select_user_crane_id );

	// インセンティブ種別
	const int	IncentiveType_EvoStone	= 2;
	/// <summary>
	/// These values are compared with Param_m_incentive.object_type; for any other type, the slot
	/// keeps whatever sprite name it already had.
	/// </summary>
	const int	IncentiveType_Bell		= 3;
	const int	IncentiveType_Scrap		= 5;
	const int	IncentiveType_Monster	= 9;
	const int	IncentiveType_Crane		= 10;

	//メンバ変数 =================================================
	ButtonCB		buttonCB_ChoiceChallenge	= null;	//「チャレンジボタンを押した時」の設定ルーチン

	/// <summary>
	/// One entry per child of Item_Root, in Item_01, Item_02, ... order.
	/// </summary>
	ItemDetail[]	itemDetails_;
	/// <summary>
	/// This is the atlas of the first slot at init time. SettingDeckSelect restores it on every
	/// slot, because crane slots switch to MenuManager.craneAtlas_.
	/// </summary>
	UIAtlas			iconAtlas_;

	/// <summary>
	/// All UIButton components on the challenge object, so that each one can be set to Disabled or
	/// Normal together.
	/// </summary>
	UIButton[]		buttonChallenge_;
	Collider		buttonChallengeCollider_;
	GameObject		objButtonEffect_;

	MenuParts_MonsterDetail	monsterDetail_;
	MenuParts_CraneDetail	craneDetail_;
	MenuParts_MainUI		mainParts_;

	/// <summary>
	/// Comma-separated incentive ids, set by setIncentiveIds; SettingDeckSelect splits it, so it
	/// must be set first.
	/// </summary>
	string					m_incentive_ids_;

	class ItemDetail {
		public UISprite sprite;
		public GameObject caption;
		public UILabel title;
		public UILabel detail;
		public Param_m_incentive incentive;
		public GameObject slayerIcon;
	};


	// メソッド ===========================================================
	//初期化
	public override void Initialize()
	{
		if(isInit_) return;

		base.Initialize();

		Transform buttonChallengeTransform	= transform_.Find("UI/Challenge_Button");
		Utility.setupButton(buttonChallengeTransform.gameObject, true, eButtonTrigger.Click, this);
		buttonChallenge_		= buttonChallengeTransform.GetComponents<UIButton>();
		buttonChallengeCollider_ = buttonChallengeTransform.GetComponent<Collider>();
		objButtonEffect_		= buttonChallengeTransform.Find("Eff").gameObject;

		Transform itemRoot = transform_.Find("Item_Preview/Item_Root");
		// The array is sized by childCount, but children are looked up by name, so they must be
		// named Item_01 up to Item_NN without gaps; for example, 3 children gives Item_01, Item_02
		// and Item_03.
		itemDetails_ = new ItemDetail[itemRoot.childCount];
		for(int i=0; i<itemRoot.childCount ; i++)
		{
			itemDetails_[i] = new ItemDetail();
			Transform itemTransform = itemRoot.Find(string.Format("Item_{0:D2}", i + 1));
			itemDetails_[i].sprite = itemTransform.FindChild("Item_01").GetComponent<UISprite>();

			// Press, Release and Click are all registered; the handlers below find the slot by
			// matching arg against the parent of each slot's sprite.
			Utility.setupButtonWithArgument(itemTransform.gameObject, true, eButtonTrigger.Press, this);
			Utility.setupButtonWithArgument(itemTransform.gameObject, true, eButtonTrigger.Release, this);
			Utility.setupButtonWithArgument(itemTransform.gameObject, true, eButtonTrigger.Click, this);

			// The caption may be anchored left, center or right, and the names are tried in that
			// order.
			Transform captionTransform = itemTransform.FindChild("Caption_L");
			if(captionTransform == null) captionTransform = itemTransform.transform.FindChild("Caption_C");
			if(captionTransform == null) captionTransform = itemTransform.transform.FindChild("Caption_R");
			itemDetails_[i].caption = captionTransform.gameObject;
			// The caption is turned on only while its labels are looked up, and is then hidden
			// until a slot is pressed.
			itemDetails_[i].caption.SetActive(true);
			itemDetails_[i].title = captionTransform.FindChild("Label_Title").GetComponent<UILabel>();
			// Label_Caption sits under the title label, not under the caption root.
			itemDetails_[i].detail = itemDetails_[i].title.transform.FindChild("Label_Caption").GetComponent<UILabel>();
			itemDetails_[i].caption.SetActive(false);
			itemDetails_[i].slayerIcon = itemTransform.FindChild("Slayer").gameObject;
			if(itemDetails_[i].slayerIcon != null)
				itemDetails_[i].slayerIcon.SetActive(false);
		}
		// Needs at least one slot, since the base atlas is taken from the first slot.
		iconAtlas_ = itemDetails_[0].sprite.atlas;

		isInit_ = true;
	}

	//パーツセットアップ
	public override IEnumerator InitializeParts(Hashtable args)
	{
		//初期化
		Initialize();

		// The part is placed at the origin and set up by the base, then deactivated at the end;
		// SettingDeckSelect activates it again.
		transform.localPosition = Vector3.zero;
		yield return StartCoroutine(base.InitializeParts(args));

		UILabel label = transform_.Find("UI/Top/Point_Window/SortOrder_Label").GetComponent<UILabel>();
		TextMessage textMsg = TextMessage.Instance;
		// The (int) unboxing requires args["FriendPoint"] to be a boxed int; its text replaces
		// control code 1 in message 4103.
		label.text = textMsg.castCtrlCode(textMsg.getMessage(4103), 1, ((int)args["FriendPoint"]).ToString());

		// These parts are kept for the detail routines, which hide and restore them around each
		// detail view.
		monsterDetail_ = (MenuParts_MonsterDetail)args["MonsterDetailParts"];
		craneDetail_ = (MenuParts_CraneDetail)args["CraneDetailParts"];
		mainParts_ = (MenuParts_MainUI)args["MainUIParts"];
		gameObject.SetActive(false);
	}

	public void setIncentiveIds(string m_incentive_ids) {
		m_incentive_ids_ = m_incentive_ids;
	}

	public override IEnumerator SettingDeckSelect()
	{
		// Activated before the base coroutine, because StartCoroutine cannot run on an inactive
		// GameObject.
		gameObject.SetActive(true);

		yield return StartCoroutine(base.SettingDeckSelect());

		TextMessage textMng = TextMessage.Instance;

		// For example, "12,7" fills slots 0 and 1, and every later slot has its sprite disabled;
		// each entry must parse as an int.
		string[] itemIds = m_incentive_ids_.Split(',');
		for(int i=0; i < itemDetails_.Length; i++) {
			ItemDetail itemDetail = itemDetails_[i];
			// Slayer icons are reset on every setup, so a slot that showed a monster before does
			// not keep its icon.
			if(itemDetail.slayerIcon != null)
				itemDetail.slayerIcon.SetActive(false);
			if(i >= itemIds.Length) {
				itemDetail.sprite.enabled = false;
				continue;
			}
			int incentive_id = int.Parse(itemIds[i]);
			Param_m_incentive mIncentive = MasterData.getIncentiveFromId(incentive_id);
			itemDetail.incentive = mIncentive;
			itemDetail.sprite.enabled = true;
			// Size and atlas are reset on each pass, because monster and crane slots change them
			// to 70×70 or to the crane atlas.
			itemDetail.sprite.SetDimensions(58, 58);
			itemDetail.sprite.atlas = iconAtlas_;
			switch(mIncentive.object_type) {
			case IncentiveType_EvoStone :
				// For example, incentive id 5 gives the sprite name "item_05".
				itemDetail.sprite.spriteName = "item_" + incentive_id.ToString("D2");
				Param_m_evolution_stone mEvostone = MasterData.getEvoStoneData(mIncentive.object_id);
				itemDetail.title.text = mEvostone.name;
				// The detail message id is 2399 plus the stone id, so stone id 1 uses message
				// 2400.
				itemDetail.detail.text = textMng.getMessage(2399 + mEvostone.id);
				break;
			case IncentiveType_Bell :
				itemDetail.sprite.spriteName = MenuPartsUtility.GetIconBellNameFromIncentiveId(incentive_id);
				int bellIdx = MenuPartsUtility.GetIconBellIdxFromIncentiveId(mIncentive.id);
				// The title comes from 2550 + index and the detail from 2500 + index, with the
				// reward count replacing control code 1.
				itemDetail.title.text = textMng.getMessage(2550 + bellIdx);
				itemDetail.detail.text = textMng.castCtrlCode(textMng.getMessage(2500 + bellIdx), 1, mIncentive.num.ToString());
				break;
			case IncentiveType_Scrap :
				itemDetail.sprite.spriteName = MenuPartsUtility.GetIconScrapNameFromIncentiveId(incentive_id);
				int scrapIdx = MenuPartsUtility.GetIconScrapIdxFromIncentiveId(mIncentive.id);
				// Same scheme as bells, using 2650 + index for the title and 2600 + index for the
				// detail.
				itemDetail.title.text = textMng.getMessage(2650 + scrapIdx);
				itemDetail.detail.text = textMng.castCtrlCode(textMng.getMessage(2600 + scrapIdx), 1, mIncentive.num.ToString());
				break;
			case IncentiveType_Monster :
				itemDetail.sprite.SetDimensions(70, 70);
				Param_m_unit_egg mUnitEgg = MasterData.getUnitEgg(mIncentive.object_id);
				// A monster icon is drawn from the unit atlas through the unit atlas manager; it
				// has no caption text of its own, since pressing it opens the detail view instead.
				MenuManager.unitAtlasManager_.SettingUnitSprite(mUnitEgg.m_unit_id, itemDetail.sprite);
				List<Param_m_unit_slayer> mUnitSlayer = MasterData.getUnitSlayerData(mUnitEgg.m_unit_id);
				if(mUnitSlayer.Count > 0 && itemDetail.slayerIcon != null)
				{
					itemDetail.slayerIcon.SetActive(true);
					// Any sync changer left from an earlier setup is removed before a new one is
					// added, so setting up again does not stack components on the same icon.
					NGUISpriteSyncChanger old_icon = itemDetail.slayerIcon.GetComponent<NGUISpriteSyncChanger>();
					if(old_icon != null) DestroyImmediate(old_icon);
					NGUISpriteSyncChanger slayer_icon = itemDetail.slayerIcon.AddComponent<NGUISpriteSyncChanger>();
					// The first slayer type starts the changer, and the remaining types are
					// appended in list order.
					slayer_icon.initialize(GetServer_UserUnitMng.getSlayerIconName(mUnitSlayer[0].slayer_type, true), 0.2f);
					int slyer_count = 1;
					while(slyer_count < mUnitSlayer.Count) {
						slayer_icon.addSpriteName(GetServer_UserUnitMng.getSlayerIconName(mUnitSlayer[slyer_count].slayer_type, true));
						slyer_count++;
					}
				}
				break;
			case IncentiveType_Crane :
				itemDetail.sprite.SetDimensions(70, 70);
				Param_m_crane_capsule mCraneCapsule = MasterData.getCraneCapsule(mIncentive.object_id);
				itemDetail.sprite.atlas = MenuManager.craneAtlas_;
				// For example, crane id 7 gives "CraneIcon007".
				itemDetail.sprite.spriteName = "CraneIcon" + mCraneCapsule.m_crane_id.ToString("D3");
				break;
			}
		}
	}

	//何かを押した時の処理=======================================================
	void OnClick_Challenge_Button()
	{
		Debug.Log("挑戦ボタン押した");

		//「チャレンジボタンを押した時」の設定ルーチンが登録されていればCallする
		if (buttonCB_ChoiceChallenge != null) {
			// The callback receives currentUserCraneId_; when that is 0, CheckCurrentCrane has
			// already disabled the collider, so no click arrives.
			buttonCB_ChoiceChallenge(currentUserCraneId_);
		}
	}

	//各種`押した時'の設定関数===================================================
	//「チャレンジボタンを押した時」の設定ルーチンを登録する
	public void SetButtonCB_ChallengeButton( ButtonCB method )		{ buttonCB_ChoiceChallenge = method; }

	protected override void CheckCurrentCrane()
	{
		// After the base processing, the button state follows currentUserCraneId_, where 0 means
		// no crane is selected.
		base.CheckCurrentCrane();

		if(currentUserCraneId_ == 0){
			for(int i=0; i<buttonChallenge_.Length; i++)
				buttonChallenge_[i].SetState( UIButtonColor.State.Disabled, false );
			// The collider check makes the effect toggle only when the state actually changes.
			if( buttonChallengeCollider_.enabled == true )
			{
				buttonChallengeCollider_.enabled = false;
				objButtonEffect_.SetActive(false);
			}
		}
		else{
			for(int i=0; i<buttonChallenge_.Length; i++)
				buttonChallenge_[i].SetState( UIButtonColor.State.Normal, false );
			if( buttonChallengeCollider_.enabled == false )
			{
				buttonChallengeCollider_.enabled = true;
				objButtonEffect_.SetActive(true);
			}
		}
	}

	// ボタン入力
	public override void MyOnPress(GameObject arg)
	{
		base.MyOnPress(arg);
		int detailIndex = getItemDetailIndex(arg);
		// Presses are ignored outside a slot, on hidden slots, and while the caption is already
		// shown.
		if(detailIndex < 0 || !itemDetails_[detailIndex].sprite.enabled || itemDetails_[detailIndex].caption.activeSelf) {
			return;
		}
		// Monster and crane slots never show a caption; a click opens their detail view instead.
		if(checkDetail(itemDetails_[detailIndex])) {
			return;
		}
		
		Sound.Instance.playSe( eSe.c_se1, false, 1.0f );
		itemDetails_[detailIndex].caption.SetActive(true);
		NGUITweenUtility.Play( NGUITweenUtility.GetTweeners( arg, string.Empty ), string.Empty );
	}

	// ボタンを離す
	public override void MyOnRelease(GameObject arg)
	{
		base.MyOnRelease(arg);
		int detailIndex = getItemDetailIndex(arg);
		// Release hides the caption of any plain slot, without checking whether the sprite is
		// shown.
		if(detailIndex < 0) {
			return;
		}
		if(checkDetail(itemDetails_[detailIndex])) {
			return;
		}
		itemDetails_[detailIndex].caption.SetActive(false);
	}

	// ボタン入力 + 離した場合に呼ばれる
	public override void MyOnClick(GameObject arg)
	{
		base.MyOnClick(arg);
		int detailIndex = getItemDetailIndex(arg);
		if(detailIndex < 0 || !itemDetails_[detailIndex].sprite.enabled) {
			return;
		}
		ItemDetail itemDetail = itemDetails_[detailIndex];

		// Hidden slots beyond the id list are ignored above, so the incentive is the one set up
		// for this slot.
		if(itemDetail.incentive.object_type == IncentiveType_Monster) {
			Param.UserUnit unit = new Param.UserUnit();
			Param_m_unit_egg mUnitEgg = MasterData.getUnitEgg(itemDetail.incentive.object_id);
			unit.m_unit_id = mUnitEgg.m_unit_id;
			unit.level = mUnitEgg.lv;
			// The power-up gauge is the one-level attack gain times (level - 1), so a level 1 egg
			// gets 0.
			unit.gauge_lvup = GetServer_UserUnitMng.CalcPowerUpUnitOneLevelAttack(unit) * (unit.level - 1);
			StartCoroutine(monsterDetailRoutine(unit));
		}
		if(itemDetail.incentive.object_type == IncentiveType_Crane) {
			Param_m_crane_capsule mCraneCapsule = MasterData.getCraneCapsule(itemDetail.incentive.object_id);
			Param.UserCrane crane = new Param.UserCrane();
			crane.m_crane_id = mCraneCapsule.m_crane_id;
			crane.lv = mCraneCapsule.lv;

			StartCoroutine(craneDetailRoutine(crane));
		}
	}

	int getItemDetailIndex(GameObject arg)
	{
		// FindIndex returns -1 when arg is not a slot, which every caller checks for.
		return Array.FindIndex(itemDetails_, a => {
			return ((a.sprite.transform.parent).gameObject == arg);
		});
	}

	bool checkDetail(ItemDetail itemDetail)
	{
		// A slot that has never been filled has a null incentive and is treated as a plain item.
		if(itemDetail.incentive == null) {
			return false;
		}
		if(itemDetail.incentive.object_type == IncentiveType_Monster) {
			return true;
		}
		if(itemDetail.incentive.object_type == IncentiveType_Crane) {
			return true;
		}
		return false;
	}

	IEnumerator monsterDetailRoutine(Param.UserUnit unit)
	{
		MenuManager menuManager = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();
		Input.enable = false;
		// Input stays off across the fade out; this screen is then moved to y = 10000 and the main
		// sub-window is hidden while the detail view is shown.
		yield return StartCoroutine(menuManager.RequestFadeOut(FadeMng.eType.AllMask));

		mainParts_.ShowSubDigWindowObject(false, string.Empty);
		monsterDetail_.gameObject.SetActive(true);
		transform.localPosition = new Vector3(0, 10000, 0);

		Hashtable args = new Hashtable();
		args["HideLockIcon"] = 0;
		yield return StartCoroutine(monsterDetail_.InitializeParts(args, unit, true, true));

		yield return StartCoroutine(menuManager.RequestFadeIn(FadeMng.eType.AllMask));
		Input.enable = true;
		// Input is re-enabled only for the click wait; the reverse steps below undo the earlier
		// ones in order.
		yield return StartCoroutine(Utility.clickCoroutine());

		Input.enable = false;
		yield return StartCoroutine(menuManager.RequestFadeOut(FadeMng.eType.AllMask));
		
		transform.localPosition = Vector3.zero;
		monsterDetail_.gameObject.SetActive(false);
		
		mainParts_.ShowSubDigWindowObject(true, string.Empty);
		yield return StartCoroutine(menuManager.RequestFadeIn(FadeMng.eType.AllMask));
		Input.enable = true;
	}
	
	IEnumerator craneDetailRoutine(Param.UserCrane crane)
	{
		MenuManager menuManager = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();
		Input.enable = false;
		yield return StartCoroutine(menuManager.RequestFadeOut(FadeMng.eType.AllMask));
		
		mainParts_.ShowSubDigWindowObject(false, string.Empty);
		transform.localPosition = new Vector3(0, 10000, 0);
		// The crane detail is filled in before it is activated, whereas the monster detail is
		// activated before its InitializeParts runs.
		yield return StartCoroutine(craneDetail_.setDetail(crane, true, true));
		craneDetail_.gameObject.SetActive(true);
		
		yield return StartCoroutine(menuManager.RequestFadeIn(FadeMng.eType.AllMask));
		Input.enable = true;

		// Control returns here once craneDetail_.wait has finished; then the screen fades out and
		// is restored.
		yield return StartCoroutine(craneDetail_.wait(true));

		Input.enable = false;
		yield return StartCoroutine(menuManager.RequestFadeOut(FadeMng.eType.AllMask));
		
		// The detail part is finalized before it is deactivated, and only then does this screen
		// come back to the origin.
		craneDetail_.FinalizeParts();
		craneDetail_.gameObject.SetActive(false);
		
		transform.localPosition = Vector3.zero;
		mainParts_.ShowSubDigWindowObject(true, string.Empty);
		yield return StartCoroutine(menuManager.RequestFadeIn(FadeMng.eType.AllMask));
		Input.enable = true;
	}
}
