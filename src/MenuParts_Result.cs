/*
 * Runs a result panel that shows the bell, EXP and scrap gained, a rank-up message and the list of
 * dropped items. InitializeParts reads the amounts and helper panels from args and builds the
 * labels and item objects, then hides all three sections. slideInPoints, countPoints,
 * slideInGetItems and openItems reveal and animate the sections, using the state InitializeParts
 * stored. beforeData_ is the copy shown in the status bar: countPoints moves it step by step
 * toward the gains, then the status bar switches to currentData_. FinalizeParts destroys the item
 * objects and empties the lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Param;

public class MenuParts_Result : MenuPartsBase
{
	/// <summary>
	/// Section roots are found by child name on the first InitializeParts call and cached. Later
	/// calls skip the lookup because obj_01_Points is then non-null.
	/// </summary>
	private GameObject obj_01_Points = null;
	private GameObject obj_02_LankUp = null;
	private GameObject obj_03_GetItems = null;
	
	/// <summary>
	/// One entry per displayed drop, in the same order across all three lists, so index i means the
	/// same drop everywhere. The egg-effect loop and openItems depend on this alignment.
	/// </summary>
	private List<GameObject> itemObjList_ = new List<GameObject>();
	private List<GameObject> hangObjList_ = new List<GameObject>();
	private List<QuestGetItemData> dropItemList_ = new List<QuestGetItemData>();
	
	private MenuParts_MainUITopStatus statusParts_;
	private MenuParts_MainUI mainParts_;
	private MenuParts_MonsterDetail monsterDetail_;
	private MenuParts_CraneDetail craneDetail_;
	private MenuParts_GetScene getSceneParts_;
	private MenuParts_GetScene getSceneCraneParts_;
	
	/// <summary>
	/// beforeData_ is changed in place and fed to the status bar. Its values stand for the state
	/// before the gains and are advanced frame by frame in countPoints.
	/// </summary>
	private UserData beforeData_;
	private UserData currentData_;
	
	/// <summary>
	/// Gained amounts read from args. They are both the starting label values and the per-second
	/// count-down rate in countPoints.
	/// </summary>
	private int bell_;
	private int exp_;
	private int scrap_;
	
	private UILabel bellLabel_;
	private UILabel expLabel_;
	private UILabel scrapLabel_;
	
	/// <summary>
	/// Static so that the static icon helpers can use it without an instance. It is loaded lazily
	/// wherever it is needed.
	/// </summary>
	private static GameObject objRaritySetResource_ = null;

	/// <summary>
	/// Builds the whole panel while its sections are active, then hides them, so the slide-in and
	/// rank-up coroutines reveal each one later. Item objects are created one at a time, each
	/// waiting on setDropItem.
	/// </summary>
	public override IEnumerator InitializeParts(Hashtable args)
	{
		if (objRaritySetResource_ == null)
		{
			objRaritySetResource_ = Resources.Load<GameObject>("Prefabs/GUI/Menu/Rarity_Set");
		}
		
		Utility.setupButtonWithArgument(this.gameObject,
			true,
			eButtonTrigger.Click,
			this,
			null
		);

		if (obj_01_Points == null)
		{
			Transform trans = transform;
			
			obj_01_Points = trans.Find("01_Points").gameObject;
			obj_02_LankUp = trans.Find("02_LankUp").gameObject;
			obj_03_GetItems = trans.Find("03_GetItems").gameObject;
		}
		
		obj_01_Points.SetActive(true);
		obj_02_LankUp.SetActive(true);
		obj_03_GetItems.SetActive(true);

		// StatusParts must be present, because GetComponent is called on it straight away. The
		// other panels are only used later by openItems.
		statusParts_ = (MenuParts_MainUITopStatus)args["StatusParts"];
		mainParts_ = statusParts_.GetComponent<MenuParts_MainUI>();
		monsterDetail_ = (MenuParts_MonsterDetail)args["MonsterDetailParts"];
		craneDetail_ = (MenuParts_CraneDetail)args["CraneDetailParts"];
		getSceneParts_ = (MenuParts_GetScene)args["GetSceneParts"];
		getSceneCraneParts_ = (MenuParts_GetScene)args["GetSceneCraneParts"];
		
		currentData_ = GetServer_UserDataMng.GetUserData();
		beforeData_ = GetServer_UserDataMng.GetUserDataBefore();
		// Statusバーはゲーム終了時のスタミナと同値で表示する(回復時間もリセットされないように)
		// ゲームを始める度に回復するため
		beforeData_.stamina_now = currentData_.stamina_now;
		
		// Keeps the copied stamina within the old maximum, e.g. now 120 with max 100 shows 100.
		if( beforeData_.stamina_max < beforeData_.stamina_now ){
			beforeData_.stamina_now = beforeData_.stamina_max;
		}
		// When the stored threshold is below 1, it is rebuilt from the level table row for the
		// next rank. If that row does not exist, the row for the current rank is used, e.g. rank
		// 10 reads level 11's exp.
		if (beforeData_.exp_next < 1)
		{
			Param_m_user_lv lv = MasterData.getUserLvFromLevel(beforeData_.rank_now + 1);
			if (lv == null)
			{
				lv = MasterData.getUserLvFromLevel(beforeData_.rank_now);
			}
			beforeData_.exp_next = lv.exp;
		}
		// Copied so the status bar keeps the live recovery countdown instead of the stale one.
		beforeData_.next_recovery_sec = currentData_.next_recovery_sec;
		// At rank 9999 or above, both values are zeroed, so the EXP bar has nothing to fill.
		if (beforeData_.rank_now >= 9999)
		{
			beforeData_.exp_now = (beforeData_.exp_next = 0);
		}
		statusParts_.SetUserParameter(beforeData_);
		
		Transform pointsTransform = obj_01_Points.transform;
		
		bellLabel_ = pointsTransform.Find("Value_Money").GetComponent<UILabel>();
		expLabel_ = pointsTransform.Find("Value_EXP").GetComponent<UILabel>();
		scrapLabel_ = pointsTransform.Find("Value_Scrap").GetComponent<UILabel>();
		
		// A missing key counts as a gain of 0, so the label shows "0".
		if (args.ContainsKey("GetBell"))
		{
			bell_ = (int)args["GetBell"];
		}
		else
		{
			bell_ = 0;
		}
		bellLabel_.text = bell_.ToString();

		if (args.ContainsKey("GetExperience"))
		{
			exp_ = (int)args["GetExperience"];
		}
		else
		{
			exp_ = 0;
		}
		expLabel_.text = exp_.ToString();
		
		if (args.ContainsKey("GetScrap"))
		{
			scrap_ = (int)args["GetScrap"];
		}
		else
		{
			scrap_ = 0;
		}
		
		Transform titleScrap = pointsTransform.Find("Title_Scrap");
		scrapLabel_.text = scrap_.ToString();
		// The scrap row is shown only for a positive gain. The IsMine branch below can override
		// this.
		if (scrap_ > 0)
		{
			scrapLabel_.gameObject.SetActive(true);
			titleScrap.gameObject.SetActive(true);
		}
		else
		{
			scrapLabel_.gameObject.SetActive(false);
			titleScrap.gameObject.SetActive(false);
		}
		Vector3 titleScrapPos = titleScrap.localPosition;
		Vector3 valueScrapPos = scrapLabel_.transform.localPosition;
		
		// Only the presence of IsMine matters, not its value. With it, scrap is forced visible and
		// EXP hidden, and the scrap row sits at y -30 instead of -60. The positions are copied,
		// edited and written back because Vector3 is a value type.
		if( args.Contains("IsMine") ){
			scrapLabel_.gameObject.SetActive(true);
			pointsTransform.Find("Title_Scrap").gameObject.SetActive(true);
			expLabel_.gameObject.SetActive(false);
			pointsTransform.Find("Title_EXP").gameObject.SetActive(false);
			titleScrapPos.y = valueScrapPos.y = -30;
		}
		else{
			titleScrapPos.y = valueScrapPos.y = -60;
		}
		titleScrap.localPosition = titleScrapPos;
		scrapLabel_.transform.localPosition = valueScrapPos;
		
		TextMessage textMsg = TextMessage.Instance;
		
		// Control codes 1 to 4 of message 504 are filled with the old and new stamina_max and
		// friend_max. The first UILabel under the rank-up section, inactive ones included, gets
		// the text.
		string lankUpMsg = textMsg.getMessage(504);
		lankUpMsg = textMsg.castCtrlCode(lankUpMsg, 1, beforeData_.stamina_max.ToString());
		lankUpMsg = textMsg.castCtrlCode(lankUpMsg, 2, currentData_.stamina_max.ToString());
		lankUpMsg = textMsg.castCtrlCode(lankUpMsg, 3, beforeData_.friend_max.ToString());
		lankUpMsg = textMsg.castCtrlCode(lankUpMsg, 4, currentData_.friend_max.ToString());

		obj_02_LankUp.GetComponentsInChildren<UILabel>(true)[0].text = lankUpMsg;

		if (args.ContainsKey("DropItem"))
		{
			QuestGetItemData[] drops = (QuestGetItemData[])args["DropItem"];
			if (drops != null && drops.Length > 0)
			{
				GameObject itemObjBase = Resources.Load("Prefabs/GUI/Menu/hang_item_03_hatch_monster") as GameObject;
				GameObject hangObjBase = Resources.Load("Prefabs/GUI/Menu/hang_item_02") as GameObject;
				
				GameObject table = obj_03_GetItems.transform.Find("Table").gameObject;
				Vector3 tablePos = table.transform.localPosition;
				
				// bEgg records whether any egg or capsule was seen, so the effect prefab is loaded
				// only when needed.
				bool bEgg = false;
				
				dropItemList_.Clear();
				// Bell and scrap drops only count in the points section. Every other drop gets an
				// item object under Table and a hang object under that item's hang_item_02_root.
				foreach (QuestGetItemData drop in drops)
				{
					if (drop.type == CommonDefine.Object_Type_Data.Object_Type_Bell)
					{
						//お金はアイテム表示されない
						continue;
					}
					if (drop.type == CommonDefine.Object_Type_Data.Object_Type_Scrap)
					{
						// スクラップはアイテム表示されない
						continue;
					}
					if (drop.type == CommonDefine.Object_Type_Data.Object_Type_Unit_Egg 
						|| drop.type == CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule)
					{
						bEgg = true;
					}
					
					GameObject itemObj = NGUITools.AddChild(table, itemObjBase);
					GameObject hangObj = NGUITools.AddChild(itemObj.transform.Find("hang_item_02_root").gameObject, hangObjBase);
					yield return StartCoroutine(setDropItem(itemObj, hangObj, drop));
					dropItemList_.Add(drop);
				}
				// Lays out the table once, after all children exist.
				table.GetComponent<UITable>().Reposition();

				if (bEgg)
				{
					GameObject effBase = Resources.Load("Prefabs/GUI/Menu/hang_item_03_hatch_Eff") as GameObject;
					Animator anim;
					
					// Indexing itemObjList_ with the dropItemList_ index works because setDropItem
					// and the Add above append in step. The effect is named "Eff" because
					// openItems looks it up by that name. It stays inactive, with its animator
					// off, until that item opens.
					for (int i = 0; i < dropItemList_.Count; i++)
					{
						if (dropItemList_[i].type == CommonDefine.Object_Type_Data.Object_Type_Unit_Egg
							|| dropItemList_[i].type == CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule)
						{
							GameObject eff = NGUITools.AddChild(itemObjList_[i], effBase);
							anim = eff.GetComponent<Animator>();
							anim.enabled = false;
							eff.SetActive(false);
							eff.name = "Eff";
						}
					}
				}
				
				// Puts the table back at the position saved before any children were added.
				table.transform.localPosition = tablePos;
			}
		}
		
		// All sections end hidden, and later coroutines activate them one at a time.
		obj_01_Points.SetActive(false);
		obj_02_LankUp.SetActive(false);
		obj_03_GetItems.SetActive(false);
		
		yield break;
	}

	/// <summary>
	/// Destroying each item object also removes its hang object and effect, since they are its
	/// descendants. InitializeParts clears only dropItemList_, so this must run before the panel is
	/// initialized again, or the item lists will no longer line up with the drops.
	/// </summary>
	public override void FinalizeParts()
	{
		foreach (GameObject obj in itemObjList_)
		{
			Destroy(obj);
		}
		itemObjList_.Clear();
		hangObjList_.Clear();
		dropItemList_.Clear();
	}
	
	/// <summary>
	/// Registers the pair in the parallel lists and stops the item animator so it waits for
	/// openItems. Exactly one of the three roots is shown, chosen by type. The egg sprite is then
	/// set, and the hang object is filled for that type.
	/// </summary>
	IEnumerator setDropItem(GameObject itemObj, GameObject hangObj, QuestGetItemData dropItem)
	{
		itemObjList_.Add(itemObj);
		hangObjList_.Add(hangObj);
		Animator anim = itemObj.GetComponent<Animator>();
		anim.enabled = false;
		Transform itemTrans = itemObj.transform;
		Transform hangTrans = hangObj.transform;
		
		Transform Monster_Root = hangTrans.Find("Monster_Root");
		Transform Crane_Root = hangTrans.Find("Crane_Root");
		Transform Item_Root = hangTrans.Find("Item_Root");

		Monster_Root.gameObject.SetActive(dropItem.type == CommonDefine.Object_Type_Data.Object_Type_Unit_Egg);
		Crane_Root.gameObject.SetActive(dropItem.type == CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule);
		Item_Root.gameObject.SetActive(dropItem.type != CommonDefine.Object_Type_Data.Object_Type_Unit_Egg
										&& dropItem.type != CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule);
		
		UISprite eggSprite = itemTrans.Find("Egg").GetComponent<UISprite>();
		// Sprite names come from type and rarity. For example, a unit of rarity 4 gives "egg_s",
		// and an evolution stone with id 7 gives "item_07".
		switch (dropItem.type)
		{
		case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
			{
				Param_m_unit_egg eggdata = MasterData.getUnitEgg(dropItem.incentive.object_id);
				Param_m_unit unitData = MasterData.getUnitData(eggdata.m_unit_id);
				eggSprite.spriteName = "egg" + rareColorStr(unitData.rarity);
				setUnitIcon(hangTrans, unitData, eggdata.lv);
			}
			break;
		case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
			{
				Param_m_crane_capsule capsule = MasterData.getCraneCapsule(dropItem.incentive.object_id);
				Param_m_crane craneData = MasterData.getCraneData(capsule.m_crane_id);
				eggSprite.spriteName = "capsul" + rareColorStr(craneData.crane_rarity);
				setCraneIcon(hangTrans, craneData, capsule.lv);
			}
			break;
			
		case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
			{
				UISprite itemSprite = Item_Root.GetComponentInChildren<UISprite>();
				itemSprite.spriteName = "item_" + dropItem.incentive.object_id.ToString("00");
				itemSprite.MakePixelPerfect();
				eggSprite.enabled = false;
				// For stones, the egg sprite is hidden and the hang root's parent is reset to the
				// origin at unit scale.
				hangTrans.transform.parent.localPosition = Vector3.zero;
				hangTrans.transform.parent.localScale = Vector3.one;
				hangTrans.Find("Lv").gameObject.SetActive(false);
			}
			break;
		default:
			{
				eggSprite.spriteName = "Capsule_n";
				hangTrans.Find("Lv").gameObject.SetActive(false);
			}
			break;
		}
		eggSprite.MakePixelPerfect();

		
		
		yield break;
	}

	/// <summary>
	/// Maps rarity to a sprite suffix. Anything up to 2, including zero or negative values, gives
	/// "_n"; 3 gives "_c", 4 "_s", 5 "_g", and 6 or more "_gs".
	/// </summary>
	public static string rareColorStr(int rarity)
	{
		if (rarity <= 2)
			return "_n";
		else if (rarity <= 3)
			return "_c";
		else if (rarity <= 4)
			return "_s";
		else if (rarity <= 5)
			return "_g";
		else
			return "_gs";
	}
	
	/// <summary>
	/// Fills a hang object with a unit's icon, element background, level label, rarity stars and
	/// slayer icon. Only the background matching unitData.attribute stays active, and the plain BG
	/// is hidden.
	/// </summary>
	public static void setUnitIcon(Transform hangTrans, Param_m_unit unitData, int lv)
	{
		Transform lvTrans = hangTrans.Find("Lv");
		UISprite unitIconSprite = hangTrans.Find("Monster_Root/Texture").GetComponent<UISprite>();
		MenuManager.unitAtlasManager_.SettingUnitSprite(unitData.id, unitIconSprite);
		unitIconSprite.MakePixelPerfect();
		
		lvTrans.gameObject.SetActive(true);
		lvTrans.Find("BG_fire").gameObject.SetActive(unitData.attribute == (int)CommonDefine.Element.Element_Fire);
		lvTrans.Find("BG_wood").gameObject.SetActive(unitData.attribute == (int)CommonDefine.Element.Element_Wood);
		lvTrans.Find("BG_water").gameObject.SetActive(unitData.attribute == (int)CommonDefine.Element.Element_Water);
		lvTrans.Find("BG_light").gameObject.SetActive(unitData.attribute == (int)CommonDefine.Element.Element_Light);
		lvTrans.Find("BG_dark").gameObject.SetActive(unitData.attribute == (int)CommonDefine.Element.Element_Darkness);
		lvTrans.Find("BG").gameObject.SetActive(false);

		TextMessage textMsg = TextMessage.Instance;
		UILabel lvLabel = lvTrans.Find("Label_Lv").GetComponent<UILabel>();
		int maxLv = GetServer_UserUnitMng.GetUnitMaxLv(unitData.id);
		// Below the unit's maximum level, the label is message 4340 followed by the level. At or
		// above it, the max text is shown, e.g. lv 50 with max 50 shows the max text.
		if (lv < maxLv)
		{
			lvLabel.text = textMsg.getMessage(4340) + lv;
		}
		else
		{
			lvLabel.text = textMsg.getMessage(4341);//MAX
		}
		
		if (objRaritySetResource_ == null)
		{
			objRaritySetResource_ = Resources.Load<GameObject>("Prefabs/GUI/Menu/Rarity_Set");
		}
		// Each call creates a new Rarity_Set under Rarity_Root and shows the rarity with the
		// second argument 2.
		GameObject rarityParts = UnityEngine.Object.Instantiate(objRaritySetResource_) as GameObject;
		Utility.setParent(rarityParts, hangTrans.Find("Rarity_Root"), true);
		MenuParts_Rarity rarityParts_ = rarityParts.AddComponent<MenuParts_Rarity>();
		rarityParts_.Initialize();
		rarityParts_.setRarity(unitData.rarity, 2);
		
		List<Param_m_unit_slayer> unitSlayerDataList_ = MasterData.getUnitSlayerData(unitData.id);
		GameObject slayerIconObj_ = hangTrans.FindChild("Icon_Slayer").gameObject;
		// With slayer data, the icon cycles through the slayer sprites: the first entry starts the
		// changer with 0.2f and the rest are appended in order. With no data, the icon is hidden.
		// Each call adds a new NGUISpriteSyncChanger component.
		if (slayerIconObj_ != null)
		{
			if (unitSlayerDataList_.Count > 0)
			{
				slayerIconObj_.gameObject.SetActive(true);
				NGUISpriteSyncChanger spriteSyncChanger_ = slayerIconObj_.AddComponent<NGUISpriteSyncChanger>();
				spriteSyncChanger_.initialize( GetServer_UserUnitMng.getSlayerIconName(unitSlayerDataList_[0].slayer_type, true), 0.2f );
				for( int i = 1; i < unitSlayerDataList_.Count; i++ ){
					spriteSyncChanger_.addSpriteName( GetServer_UserUnitMng.getSlayerIconName(unitSlayerDataList_[i].slayer_type, true) );
				}	
			}
			else
			{
				slayerIconObj_.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Works like setUnitIcon but for a crane. The icon sprite is "CraneIcon" plus the id padded to
	/// three digits, e.g. 7 gives CraneIcon007. All element backgrounds are off and the plain BG is
	/// on.
	/// </summary>
	public static void setCraneIcon(Transform hangTrans, Param_m_crane craneData, int lv)
	{
		Transform lvTrans = hangTrans.Find("Lv");
		UISprite unitIconSprite = hangTrans.Find("Crane_Root/Texture").GetComponent<UISprite>();
		unitIconSprite.atlas = MenuManager.craneAtlas_;
		unitIconSprite.spriteName = "CraneIcon" + craneData.id.ToString("D3");
		unitIconSprite.MakePixelPerfect();
		
		lvTrans.gameObject.SetActive(true);
		lvTrans.Find("BG_fire").gameObject.SetActive(false);
		lvTrans.Find("BG_wood").gameObject.SetActive(false);
		lvTrans.Find("BG_water").gameObject.SetActive(false);
		lvTrans.Find("BG_light").gameObject.SetActive(false);
		lvTrans.Find("BG_dark").gameObject.SetActive(false);
		lvTrans.Find("BG").gameObject.SetActive(true);

		TextMessage textMsg = TextMessage.Instance;
		UILabel lvLabel = lvTrans.Find("Label_Lv").GetComponent<UILabel>();
		// The level cap comes from the crane rarity table rather than from a per-crane lookup.
		Param_m_crane_rarity rarityData = MasterData.getCraneRarityData(craneData.crane_rarity);
		if (lv < rarityData.max_lv)
		{
			lvLabel.text = textMsg.getMessage(4340) + lv;
		}
		else
		{
			lvLabel.text = textMsg.getMessage(4341);//MAX
		}
		
		if (objRaritySetResource_ == null)
		{
			objRaritySetResource_ = Resources.Load<GameObject>("Prefabs/GUI/Menu/Rarity_Set");
		}
		GameObject rarityParts = UnityEngine.Object.Instantiate(objRaritySetResource_) as GameObject;
		Utility.setParent(rarityParts, hangTrans.Find("Rarity_Root"), true);
		MenuParts_Rarity rarityParts_ = rarityParts.AddComponent<MenuParts_Rarity>();
		rarityParts_.Initialize();
		rarityParts_.setRarity(craneData.crane_rarity, 2);
		
		List<Param_m_crane_slayer> craneSlayerDataList_ = MasterData.getCraneSlayerData(craneData.id);
		GameObject slayerIconObj_ = hangTrans.FindChild("Icon_Slayer").gameObject;
		if (slayerIconObj_ != null)
		{
			if (craneSlayerDataList_.Count > 0)
			{
				slayerIconObj_.gameObject.SetActive(true);
				NGUISpriteSyncChanger spriteSyncChanger_ = slayerIconObj_.AddComponent<NGUISpriteSyncChanger>();
				spriteSyncChanger_.initialize( GetServer_UserCraneMng.getSlayerIconName(craneSlayerDataList_[0].slayer_type, true), 0.2f );
				for( int i = 1; i < craneSlayerDataList_.Count; i++ ){
					spriteSyncChanger_.addSpriteName( GetServer_UserCraneMng.getSlayerIconName(craneSlayerDataList_[i].slayer_type, true) );
				}	
			}
			else
			{
				slayerIconObj_.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Activates the section, starts its "in" tweens, and returns only after every one has stopped,
	/// checked once per frame.
	/// </summary>
	IEnumerator slideIn(GameObject obj)
	{
		obj.SetActive(true);
		UITweener[] tweeners = obj.GetComponentsInChildren<UITweener>();
		NGUITweenUtility.Play(tweeners, "in");
		while (NGUITweenUtility.IsPlaying(tweeners, "in"))
		{
			yield return null;
		}
	}
	
	
	public IEnumerator slideInPoints()
	{
		yield return StartCoroutine(slideIn(obj_01_Points));
	}
	
	public IEnumerator slideInGetItems()
	{
		yield return StartCoroutine(slideIn(obj_03_GetItems));
	}
	
	/// <summary>
	/// Counts the gained amounts down on the panel while adding them into the status bar. Each
	/// frame it moves amount × deltaTime, so a full count takes about one second. Each display
	/// value is truncated to int every frame, so a small gain still drops by at least 1 per frame:
	/// 30 minus 0.48 becomes 29.
	/// </summary>
	public IEnumerator countPoints()
	{
		// Measured before the loop, because the loop increments beforeData_.rank_now.
		bool bRankup = beforeData_.rank_now != currentData_.rank_now;
		
		float bellValue = (float)bell_;
		float expValue = (float)exp_;
		float scrapValue = (float)scrap_;

		float resultBell = (float)bell_;
		float resultExp = (float)exp_;
		float resultScrap = (float)scrap_;

		float statusBell = beforeData_.bell_now;
		float statusExp = beforeData_.exp_now;
		
		beforeData_.next_recovery_sec = statusParts_.GetStaminaHealIntervalCurremtTime();

		// Only bell and EXP decide when the loop ends; scrap just follows along. Releasing the
		// mouse button ends it early, and the final values are then applied below.
		while (resultExp > 0.0f || resultBell > 0.0f)
		{
			float bell = bellValue*Time.deltaTime;
			float exp = expValue*Time.deltaTime;
			float scrap = scrapValue*Time.deltaTime;
			resultBell = Mathf.Clamp((int)(resultBell - bell), 0, beforeData_.bell_max);
			resultExp = Mathf.Clamp((int)(resultExp - exp), 0, beforeData_.exp_next);
			resultScrap = Mathf.Clamp((int)(resultScrap - scrap), 0, currentData_.scrap_now);
			bellLabel_.text = Mathf.RoundToInt(resultBell).ToString();
			expLabel_.text = Mathf.RoundToInt(resultExp).ToString();
			if (scrap_ > 0)
			{
				scrapLabel_.text = Mathf.RoundToInt(resultScrap).ToString();
			}

			int resultStatusBell = Mathf.Clamp((int)(statusBell + bell), 0, beforeData_.bell_max);
			// Crossing the threshold carries the remainder over and raises the rank by one, with
			// the rest taken from currentData_. For example, statusExp 95 plus 10 against exp_next
			// 100 leaves 5. At most one level is gained per frame.
			if (beforeData_.exp_next > 0 && statusExp + exp >= beforeData_.exp_next)
			{
				statusExp = statusExp + exp - beforeData_.exp_next;
				beforeData_.exp_next = currentData_.exp_next;
				++beforeData_.rank_now;

				beforeData_.stamina_max = currentData_.stamina_max;
				beforeData_.stamina_now = currentData_.stamina_now;
			}
			else
			{
				statusExp += exp;
			}
			beforeData_.bell_now =  resultStatusBell;
			beforeData_.exp_now = Mathf.RoundToInt(statusExp);
			if (beforeData_.rank_now >= 9999)
			{
				beforeData_.exp_now = (beforeData_.exp_next = 0);
			}

			statusParts_.SetUserParameter(beforeData_);
			yield return null;
			if (Input.GetMouseButtonUp(0))
			{
				break;
			}
		}

		// Whether the count finished or was skipped, the labels end at 0 and the status bar shows
		// the server values in currentData_.
		bellLabel_.text = "0";
		expLabel_.text = "0";
		if (scrap_ > 0)
		{
			scrapLabel_.text = "0";
		}

		// ステータスのスタミナと行動力回復時間を更新。
		currentData_.next_recovery_sec = statusParts_.GetStaminaHealIntervalCurremtTime();
		// Without a rank-up, currentData_ takes the stamina shown during counting, which was
		// clamped in InitializeParts.
		if (!bRankup)
		{
			currentData_.stamina_now = beforeData_.stamina_now;
			currentData_.stamina_max = beforeData_.stamina_max;
		}
		statusParts_.SetUserParameter(currentData_);
		
		if (bRankup)
		{
			yield return StartCoroutine(rankupRoutine());
		}
	}
	
	/// <summary>
	/// Waits one frame after activation so the animator reports the rank-up clip, waits for that
	/// clip's length, then waits for a click.
	/// </summary>
	private IEnumerator rankupRoutine()
	{
		Sound.Instance.playSe(eSe.r_jg1);
		
		obj_02_LankUp.SetActive(true);
		yield return null;
		yield return new WaitForSeconds(obj_02_LankUp.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
		yield return StartCoroutine(Utility.clickCoroutine());
		obj_02_LankUp.SetActive(false);
	}
	
	/// <summary>
	/// Opens the items in list order. Evolution stones are skipped with no animation. A unit or
	/// crane not seen before, checked against local save data and against earlier drops in this
	/// result, plays its effect and then the get scene and detail panel. Every other item plays a
	/// sound.
	/// </summary>
	public IEnumerator openItems()
	{
		if (itemObjList_.Count < 1)
		{
			yield break;
		}
		
		List<int> displayedUnitList = new List<int>();	//表示済みのモンスターのm_unit_id
		List<int> displayedCraneList = new List<int>();	//表示済みのクレーンのm_crane_id
		
		for (int i = 0; i < itemObjList_.Count; i++)
		{
			if (dropItemList_[i].type == CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone)
			{
				if (i + 1 >= itemObjList_.Count)
				{
					break;
				}
				else
				{
					continue;
				}
			}
			
			bool bDetail = false;
			
			Animator anim = itemObjList_[i].GetComponent<Animator>();
			anim.enabled = true;
			
			GameObject eff = null;
			Animator eff_anim = null;
			switch (dropItemList_[i].type)
			{
			case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
			{
				bDetail = true;
				int unit_id = MasterData.getUnitEgg(dropItemList_[i].incentive.object_id).m_unit_id;
				// A repeated id in the same result never shows the detail again. A new id is
				// marked as got in local save data as soon as it is detected.
				if (displayedUnitList.Contains(unit_id))
				{
					bDetail = false;
				}
				else 
				{
					bDetail = !LocalSaveData.Instance.isGotUnit(unit_id);
					if(bDetail){
						LocalSaveData.Instance.addGotUnitId(unit_id, true);
					}
					displayedUnitList.Add(unit_id);
				}
				
				if (bDetail)
				{
					eff = itemObjList_[i].transform.Find("Eff").gameObject;
					eff.SetActive(true);
					eff_anim = eff.GetComponent<Animator>();
					eff_anim.enabled = true;
				}
			}
			break;
			case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
			{
				bDetail = true;
				int crane_id = MasterData.getCraneCapsule(dropItemList_[i].incentive.object_id).m_crane_id;
				if (displayedCraneList.Contains(crane_id))
				{
					bDetail = false;
				}
				else 
				{
					bDetail = !LocalSaveData.Instance.isGotCrane(crane_id);
					if(bDetail){
						LocalSaveData.Instance.addGotCraneId(crane_id, true);
					}
					displayedCraneList.Add(crane_id);
				}
				
				if (bDetail)
				{
					eff = itemObjList_[i].transform.Find("Eff").gameObject;
					eff.SetActive(true);
					eff_anim = eff.GetComponent<Animator>();
					eff_anim.enabled = true;
				}
			}
				break;
			}
			// Waits one frame after enabling the animators so their state lengths are valid. The
			// wait then lasts as long as the longer of the item and effect animations.
			yield return null;
			
			float animLength = anim.GetCurrentAnimatorStateInfo(0).length;
			
			if (bDetail)
			{
				float eff_animLength = eff_anim.GetCurrentAnimatorStateInfo(0).length;
				if (animLength < eff_animLength)
				{
					animLength = eff_animLength;
				}
			}
			else
			{
				Sound.Instance.playSe(eSe.b_se42);
			}
			
			yield return new WaitForSeconds(animLength);
			
			if (!bDetail)
			{
				continue;
			}
			
			switch (dropItemList_[i].type)
			{
			case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
			{
				Param_m_unit_egg eggdata = MasterData.getUnitEgg(dropItemList_[i].incentive.object_id);
				Param_m_unit unitData = MasterData.getUnitData(eggdata.m_unit_id);
				// A preview UserUnit with id 0, built only for the detail panel.
				UserUnit data = new UserUnit();
				data.id = 0;
				data.m_unit_id = unitData.id;
				data.exp = 0;
				data.level = eggdata.lv;
				data.gauge_lvup = 0;
				data.gauge_bonus = 0;
				data.gauge_over = 0;

				// The get scene starts first, then the main UI is disabled and the effect hidden
				// while it plays. The detail panel opens and the UI is re-enabled, and the loop
				// waits until the back button or back key is pressed.
				getSceneParts_.gameObject.SetActive(true);
				yield return StartCoroutine(getSceneParts_.startScene(eggdata.m_unit_id, true));
				mainParts_.SetEnableUI(false, false);
				eff.SetActive(false);
				yield return StartCoroutine(getSceneParts_.executeScene());
				
				monsterDetail_.gameObject.SetActive(true);
				Hashtable args = new Hashtable();
				args["HideLockIcon"] = 0;
				yield return StartCoroutine(monsterDetail_.InitializeParts(args, data, true, true));
				mainParts_.GetSubTitleWindowObject().SetActive(false);
				mainParts_.SetEnableUI(true, true);
				getSceneParts_.gameObject.SetActive(false);
				while(!monsterDetail_.isBackButtonPressed && !monsterDetail_.isBackKeyPressed)
				{
					yield return 0;
				}
				
				mainParts_.GetSubTitleWindowObject().SetActive(true);
				monsterDetail_.gameObject.SetActive(false);
			}
			break;
			case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
			{
				Param_m_crane_capsule craneCapsule = MasterData.getCraneCapsule(dropItemList_[i].incentive.object_id);
				Param_m_crane craneData = MasterData.getCraneData(craneCapsule.m_crane_id);
				UserCrane u_cData = new UserCrane();
				u_cData.id = 0;
				u_cData.m_crane_id = craneData.id;
				u_cData.lv = craneCapsule.lv;
				u_cData.is_lock = 0;
				u_cData.status = 1;
				u_cData.create_reason_type = 2;
				
				getSceneCraneParts_.gameObject.SetActive(true);
				yield return StartCoroutine(getSceneCraneParts_.startScene(craneCapsule.m_crane_id, false));
				mainParts_.SetEnableUI(false, false);
				eff.SetActive(false);
				yield return StartCoroutine(getSceneCraneParts_.executeScene());
				
				// The crane detail is filled before it is activated. After wait returns, it is
				// finalized and hidden.
				yield return StartCoroutine(craneDetail_.setDetail(u_cData, true, true));
				craneDetail_.gameObject.SetActive(true);
				mainParts_.GetSubTitleWindowObject().SetActive(false);
				
				mainParts_.SetEnableUI(true, true);
				getSceneCraneParts_.gameObject.SetActive(false);
				
				yield return StartCoroutine(craneDetail_.wait(true));

				mainParts_.GetSubTitleWindowObject().SetActive(true);
				craneDetail_.FinalizeParts();
				craneDetail_.gameObject.SetActive(false);
			}
				break;
			}
			
			// Pause between items. It applies only to items that showed a detail scene, because
			// the others continue earlier.
			yield return new WaitForSeconds(0.2f);
		}
		
		// After the last item, waits for a click and then plays the closing sound.
		yield return StartCoroutine(Utility.clickCoroutine());
		
		Sound.Instance.playSe(eSe.c_se1);
	}

	/// <summary>
	/// Only logs the clicked object's name.
	/// </summary>
	private void MyOnClick(GameObject obj)
	{
		Debug.Log(obj.name);
	}
}
