/*
 * Shows a scrollable list of exchange rows, fills each row from exchange-item master data, and
 * reports purchase clicks and long presses on icons through callbacks the owner registers.
 * Initialize or InitializeParts must run first. StartUpList then fills rows from a pool that grows
 * as needed, sorts the pool and plays a staggered slide-in. EndList slides the rows out and hides
 * the table. StartUpList only runs while the table is hidden, so each shown list has to be closed
 * with EndList before it can be rebuilt. Input is disabled during each transition, and
 * UpdateCoroutine polls every frame to turn a held icon press into a unit or crane callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アイテム交換のリスト
/// </summary>
public class MenuParts_ItemPtExchangeList : MenuPartsBase
{
	/// <summary>
	/// 交換するリストの保存用
	/// </summary>
	private class ExchangeList
	{
		/// <summary>
		/// リストでボタンが表示される箇所のトランスフォーム
		/// </summary>
		public Transform tipRootTrans_ = null;
		/// <summary>
		/// リストでボタンが表示される本体
		/// </summary>
		public UITweener[] tipRootTweens_ = null;
		/// <summary>
		/// リストでボタンが表示される箇所のWidget
		/// </summary>
		public UIWidget tipRootWidget_ = null;

		/// <summary>
		/// 交換ボタン
		/// </summary>
		public GameObject objPurchaseButton_ = null;
		/// <summary>
		/// アイコン
		/// </summary>
		public GameObject objIconButton_ = null;
		/// <summary>
		/// アイテムポイントの数
		/// </summary>
		public UILabel labelNeedItemPoint_ = null;
		/// <summary>
		/// アイテムの数
		/// </summary>
		public UILabel labelItemNum_ = null;
		/// <summary>
		/// アイテムの名前
		/// </summary>
		public UILabel labelItemName_ = null;
		/// <summary>
		/// アイコン画像
		/// </summary>
		public UISprite iconSprite_ = null;
		/// <summary>
		/// 交換できるアイテム
		/// </summary>
		public Param_m_exchange_item mExchangeItem_ = null;
		/// <summary>
		/// 報酬アイテム
		/// </summary>
		public Param_m_incentive mIncentive_ = null;
		/// <summary>
		/// スレイヤーアイコン
		/// </summary>
		public GameObject objSlayerIcon_ = null;
	}

	// 長押ししてから情報を表示するまでにかかる時間
	private const float ONPRESS_HOLD_ENABLE_TIME = 0.5f;

	// リストを表示する時スライドするボタン同士の間隔
	private const float LIST_SLIDE_IN_INTERVAL_TIME = 0.0375f;

	// リストを構成するボタンのPrefab名
	private const string LIST_TIP_PREFAB_NAME = "Prefabs/GUI/Menu/Colosseum_Exchange_Tip_01";

	/// <summary>
	/// パーツの参照
	/// </summary>
	private GameObject objListTipResource_ = null;					// Prefabの参照
	/// <summary>
	/// Cached in Initialize so later lookups do not go through the component property again.
	/// </summary>
	private Transform transform_ = null;							// TrasformのComponenet
	/// <summary>
	/// Parent of every row; setting repositionNow on it lays the rows out, and its active state
	/// marks whether a list is currently shown.
	/// </summary>
	private UITable listTable_ = null;								// リスト表示に使用しているNGUITable
	/// <summary>
	/// Its isDragging flag pauses the long-press timer, and ResetPosition is called before each
	/// slide-in.
	/// </summary>
	private UIScrollView listScrollView_ = null;					// リスト表示に使用しているScrollView
	/// <summary>
	/// Every sprite under the ScrollBar child; they are hidden while rows slide and shown again
	/// afterwards.
	/// </summary>
	private UISprite[] spriteScrollBar_ = null;						// リスト表示に使用しているScrollBar

	/// <summary>
	/// データ
	/// </summary>
	private List<ExchangeList> itemExchangelistDatas_ = null;		// リストに表示する各要素のデータ

	/// <summary>
	/// 表示ラベル
	/// </summary>
	private UILabel haveItemPointDrawLabel_ = null;					// 所持アイテムポイントの表示ラベル
	/// <summary>
	/// Shows which draw mask the sort panel has selected; SetDrawListType refreshes it.
	/// </summary>
	private UILabel drawTypeLabel_ = null;							// 表示種別のラベル

	/// <summary>
	/// Button_Click用のCallBack
	/// </summary>
	private System.Action<Param_m_exchange_item> buttonCB_ItemPurchaes_ = null;	// Button_大の購入ボタンのCallBack
	/// <summary>
	/// Invoked by OnClick_Button_Sort; stays null until SetButtonCB_DrawChange is called.
	/// </summary>
	private System.Action buttonCB_DrawChange_ = null;							// 表示順変更ボタンのCallBack

	/// <summary>
	/// Button_Holding用のCallBack
	/// </summary>
	private System.Action<Param.UserUnit> buttonCB_HoldUnit_ = null;		// ユニット長押しのCallBack
	/// <summary>
	/// The long-press callbacks receive a minimal record built from master data, not the user's own
	/// unit or crane.
	/// </summary>
	private System.Action<Param.UserCrane> buttonCB_HoldCrane_ = null;		// クレーン長押しのCallBack

	/// <summary>
	/// Button_Press用の情報
	/// </summary>
	private float pressCurrentTime_ = -1f;							// 押された時間
	/// <summary>
	/// Holds the last pressed icon; MyOnRelease only resets the timer, so this reference is kept
	/// but ignored while the timer is at -1.
	/// </summary>
	private GameObject pressObject_ = null;							// 押されている対象

	/// <summary>
	/// Coroutines stop when the object is disabled, so polling is restarted here if a list was
	/// showing; stopping first keeps a single instance running.
	/// </summary>
	private void OnEnable()
	{
		if (listTable_ != null && listTable_.gameObject.activeSelf)
		{
			StopCoroutine("UpdateCoroutine");
			StartCoroutine("UpdateCoroutine");
		}
	}

	/// <summary>
	/// データからアイテム交換リストの作成
	/// </summary>
	/// <param name="tipRootObj"></param>
	/// <returns></returns>
	private ExchangeList CreateItemExchangeList(GameObject tipRootObj)
	{
		// Looks up fixed child paths of the row prefab, so the prefab must contain every one of
		// them.
		ExchangeList retList = new ExchangeList();

		retList.tipRootTrans_ = tipRootObj.transform;
		retList.tipRootTweens_ = retList.tipRootTrans_.GetComponents<UITweener>();
		retList.tipRootWidget_ = retList.tipRootTrans_.GetComponent<UIWidget>();
		retList.objPurchaseButton_ = retList.tipRootTrans_.FindChild("BG/Button_01").gameObject;
		retList.objIconButton_ = retList.tipRootTrans_.FindChild("BG/Icon_transform").gameObject;
		// コストのラベル
		retList.labelNeedItemPoint_ = retList.tipRootTrans_.FindChild("BG/Label_transform/Cost_Label").GetComponent<UILabel>();
		// 個数のラベル
		retList.labelItemNum_ = retList.tipRootTrans_.FindChild("BG/Label_transform/Reward_transform/ItemLabel_transform/Label_02_ItemNum").GetComponent<UILabel>();
		// 報酬アイテムの名前
		retList.labelItemName_ = retList.tipRootTrans_.FindChild("BG/Label_transform/Reward_transform/ItemLabel_transform/Label_01_ItemName").GetComponent<UILabel>();
		// スレイヤーアイコンのオブジェクト
		retList.objSlayerIcon_ = retList.tipRootTrans_.FindChild("BG/Icon_transform/Icon_Slayer").gameObject;

		// リストの中にセットして親を自身に設定
		NGUITweenUtility.Stop(retList.tipRootTweens_, string.Empty);
		// Parenting under the table makes the row part of the table layout and scroll area.
		Utility.setParent(retList.tipRootTrans_.gameObject, listTable_.transform, true);

		// The purchase button reports clicks to MyOnClick, and the icon reports press and release
		// to MyOnPress and MyOnRelease, which identify the row by comparing these object
		// references.
		Utility.setupButtonWithArgument(retList.objPurchaseButton_, true, eButtonTrigger.Click, this, null);
		Utility.setupButtonWithArgument(retList.objIconButton_, true, eButtonTrigger.Press, this, null);
		Utility.setupButtonWithArgument(retList.objIconButton_, true, eButtonTrigger.Release, this, null);

		return retList;
	}

	/// <summary>
	/// アイテム交換のリストのデータのセットアップ
	/// </summary>
	/// <param name="exchangeList"></param>
	/// <param name="mExchangeItem"></param>
	/// <returns></returns>
	private IEnumerator SetItemExchangeListData(ExchangeList exchangeList, Param_m_exchange_item mExchangeItem)
	{
		// A null item returns before the row is activated, so that row stays hidden after
		// StartUpList has deactivated it.
		if (mExchangeItem == null) yield break;

		exchangeList.tipRootTrans_.gameObject.SetActive(true);
		exchangeList.mExchangeItem_ = mExchangeItem;
		// Example: order_num 30 gives "order_999970" and order_num 500 gives "order_999500", so a
		// larger order_num gives a name that comes earlier in string order.
		exchangeList.tipRootTrans_.name = "order_" + (1000000 - mExchangeItem.order_num).ToString("000000");

		exchangeList.mIncentive_ = MasterData.getIncentiveFromId(exchangeList.mExchangeItem_.m_incentive_id);
		// Without an incentive, the labels and icon keep whatever an earlier fill left in them.
		if (exchangeList.mIncentive_ == null) yield break;

		// Cleared first because a reused row may still show the slayer icon from its previous
		// item.
		if (exchangeList.objSlayerIcon_ != null)
		{
			exchangeList.objSlayerIcon_.SetActive(false);
		}

		// 名前
		exchangeList.labelItemName_.text = exchangeList.mExchangeItem_.name;
		// レベルの付与
		switch ((CommonDefine.Object_Type_Data)exchangeList.mIncentive_.object_type)
		{
		// For unit eggs and crane capsules, the level from master data is inserted into message
		// 4931 at control code 1 and added after the name.
		case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
			Param_m_unit_egg mUnitEgg = MasterData.getUnitEgg(exchangeList.mIncentive_.object_id);

			if (mUnitEgg != null)
			{
				exchangeList.labelItemName_.text += TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4931), 1,
					mUnitEgg.lv.ToString());
			}
			break;
		case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
			Param_m_crane_capsule mCraneCapsule = MasterData.getCraneCapsule(exchangeList.mIncentive_.object_id);

			if (mCraneCapsule != null)
			{
				exchangeList.labelItemName_.text += TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4931), 1,
					mCraneCapsule.lv.ToString());
			}
			break;
		}

		// 個数（ユニットとクレーンは表示しない）
		if (exchangeList.mIncentive_.num > 1 && exchangeList.mIncentive_.object_type != (int)CommonDefine.Object_Type_Data.Object_Type_Unit &&
			exchangeList.mIncentive_.object_type != (int)CommonDefine.Object_Type_Data.Object_Type_Crane)
		{
			exchangeList.labelItemNum_.enabled = true;
			// Message 4279 receives the count at control code 1.
			exchangeList.labelItemNum_.text = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4279), 1,
				exchangeList.mIncentive_.num.ToString());
		}
		else
		{
			exchangeList.labelItemNum_.enabled = false;
		}

		// コスト
		exchangeList.labelNeedItemPoint_.text = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4277), 1,
			exchangeList.mExchangeItem_.consume_point.ToString());

		// The row starts fully transparent; ListSlideIn later sets the start alpha of the "in"
		// tween.
		exchangeList.tipRootWidget_.alpha = 0f;

		// アイテム交換のリストで使用するアイコンのセットアップ
		if (exchangeList.iconSprite_ != null) exchangeList.iconSprite_.enabled = false;
		// Every icon child is hidden first, including Icon_Slayer, so only the sprite chosen below
		// becomes visible.
		Transform icon_trans = exchangeList.tipRootTrans_.FindChild("BG/Icon_transform");
		if (icon_trans != null)
		{
			// 先にゲームオブジェクト非表示
			for (int i = 0; i < icon_trans.childCount; i++)
			{
				icon_trans.GetChild(i).gameObject.SetActive(false);
			}

			// 種類别にアイコン情報をセットして表示
			if (exchangeList.mIncentive_.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Unit_Egg)
			{
				// ユニット
				Param_m_unit_egg mUnitEgg = MasterData.getUnitEgg(exchangeList.mIncentive_.object_id);
				if (mUnitEgg != null)
				{
					// An egg is drawn with the unit it hatches, and the unit's size picks one of
					// three sprite slots.
					Param_m_unit mUnit = MasterData.getUnitData(mUnitEgg.m_unit_id);
					if (mUnit != null)
					{
						switch ((CommonDefine.Unit_Size)mUnit.size)
						{
						case CommonDefine.Unit_Size.Unit_Size_S:
							exchangeList.iconSprite_ = icon_trans.FindChild("Icon_Monster_S").GetComponent<UISprite>();
							break;
						case CommonDefine.Unit_Size.Unit_Size_M:
							exchangeList.iconSprite_ = icon_trans.FindChild("Icon_Monster_M").GetComponent<UISprite>();
							break;
						case CommonDefine.Unit_Size.Unit_Size_L:
							exchangeList.iconSprite_ = icon_trans.FindChild("Icon_Monster_L").GetComponent<UISprite>();
							break;
						}

						if (exchangeList.iconSprite_ != null)
						{
							exchangeList.iconSprite_.gameObject.SetActive(true);

							// セットアップ
							MenuManager.unitAtlasManager_.SettingUnitSprite(mUnit.id, exchangeList.iconSprite_);
							// SettingUnitSprite loads the sprite for the unit id into the chosen
							// slot before it is enabled.
							exchangeList.iconSprite_.enabled = true;

							List<Param_m_unit_slayer> mUnitSlayer = MasterData.getUnitSlayerData(mUnit.id);
							// The slayer badge appears only when the unit has at least one slayer
							// entry; each entry becomes a frame of the cycling icon.
							if (mUnitSlayer.Count > 0 && exchangeList.objSlayerIcon_ != null)
							{
								exchangeList.objSlayerIcon_.SetActive(true);

								// Any NGUISpriteSyncChanger left from an earlier fill of a reused
								// row is removed before a new one is added. The first sprite name
								// goes to initialize with a 0.2 interval, and the rest are
								// appended in order.
								NGUISpriteSyncChanger old_icon = exchangeList.objSlayerIcon_.GetComponent<NGUISpriteSyncChanger>();
								if (old_icon != null) DestroyImmediate(old_icon);
								NGUISpriteSyncChanger slayer_icon = exchangeList.objSlayerIcon_.AddComponent<NGUISpriteSyncChanger>();
								slayer_icon.initialize(GetServer_UserUnitMng.getSlayerIconName(mUnitSlayer[0].slayer_type, true), 0.2f);
								for (int sprite_idx = 1; sprite_idx < mUnitSlayer.Count; ++sprite_idx)
								{
									slayer_icon.addSpriteName(GetServer_UserUnitMng.getSlayerIconName(mUnitSlayer[sprite_idx].slayer_type, true));
								}
							}
						}
					}
				}
			}
			else if (exchangeList.mIncentive_.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule)
			{
				// クレーン
				Param_m_crane_capsule mCraneCapsule = MasterData.getCraneCapsule(exchangeList.mIncentive_.object_id);
				if (mCraneCapsule != null)
				{
					// Crane capsules use a single slot regardless of size.
					exchangeList.iconSprite_ = icon_trans.FindChild("Icon_Crane").GetComponent<UISprite>();

					if (exchangeList.iconSprite_ != null)
					{
						exchangeList.iconSprite_.gameObject.SetActive(true);

						// セットアップ
						exchangeList.iconSprite_.atlas = MenuManager.craneAtlas_;
						exchangeList.iconSprite_.enabled = true;
						// Example: crane id 7 gives sprite "CraneIcon007".
						exchangeList.iconSprite_.spriteName = "CraneIcon" + mCraneCapsule.m_crane_id.ToString("000");

						// Crane slayer entries feed a cycling icon built the same way as for
						// units.
						List<Param_m_crane_slayer> m_crane_slayer = MasterData.getCraneSlayerData(mCraneCapsule.m_crane_id);
						if (m_crane_slayer.Count > 0)
						{
							exchangeList.objSlayerIcon_.SetActive(true);

							NGUISpriteSyncChanger old_icon = exchangeList.objSlayerIcon_.GetComponent<NGUISpriteSyncChanger>();
							if (old_icon != null) DestroyImmediate(old_icon);
							NGUISpriteSyncChanger slayer_icon = exchangeList.objSlayerIcon_.AddComponent<NGUISpriteSyncChanger>();
							slayer_icon.initialize(GetServer_UserCraneMng.getSlayerIconName(m_crane_slayer[0].slayer_type, true), 0.2f);
							for (int sprite_idx = 1; sprite_idx < m_crane_slayer.Count; ++sprite_idx)
							{
								slayer_icon.addSpriteName(GetServer_UserCraneMng.getSlayerIconName(m_crane_slayer[sprite_idx].slayer_type, true));
							}
						}
					}
				}
			}
			else
			{
				// その他アイテム
				exchangeList.iconSprite_ = icon_trans.FindChild("Icon_Item").GetComponent<UISprite>();

				if (exchangeList.iconSprite_ != null)
				{
					// Scrap and bell sprite names come from the incentive id; an evolution stone
					// uses its object id.
					exchangeList.iconSprite_.gameObject.SetActive(true);
					exchangeList.iconSprite_.enabled = true;

					switch ((CommonDefine.Object_Type_Data)exchangeList.mIncentive_.object_type)
					{
					case CommonDefine.Object_Type_Data.Object_Type_Scrap:
						exchangeList.iconSprite_.spriteName = MenuPartsUtility.GetIconScrapNameFromIncentiveId(exchangeList.mIncentive_.id);
						break;

					case CommonDefine.Object_Type_Data.Object_Type_Bell:
						exchangeList.iconSprite_.spriteName = MenuPartsUtility.GetIconBellNameFromIncentiveId(exchangeList.mIncentive_.id);
						break;

					case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
						// 進化石
						exchangeList.iconSprite_.spriteName = "item_" + exchangeList.mIncentive_.object_id.ToString("00");
						break;
					}
				}
			}
		}

		// Stopping the tweens keeps the row still and transparent until ListSlideIn plays its "in"
		// group.
		NGUITweenUtility.Stop(exchangeList.tipRootTweens_, string.Empty);

		yield break;
	}

	/// <summary>
	/// パーツ初期化
	/// </summary>
	public override void Initialize()
	{
		// isInit_ makes repeated calls harmless, which is why InitializeParts can call this every
		// time.
		if (isInit_) return;
		
		transform_ = this.transform;
		// The row prefab is loaded once here and instantiated each time the pool grows.
		objListTipResource_ = Resources.Load(LIST_TIP_PREFAB_NAME) as GameObject;
		listScrollView_ = transform_.FindChild("ScrollView").GetComponent<UIScrollView>();
		listTable_ = transform_.FindChild("ScrollView/Draggable").GetComponent<UITable>();
		itemExchangelistDatas_ = new List<ExchangeList>();
		spriteScrollBar_ = transform_.FindChild("ScrollBar").GetComponentsInChildren<UISprite>();

		// 表示順ボタン
		Utility.setupButton(transform_.FindChild("Top/Sort_Window/Button_Sort").gameObject, true, eButtonTrigger.Click, this);

		// 所持アイテムポイントの表示ラベル
		haveItemPointDrawLabel_ = transform_.FindChild("Top/BP/IP_Label").GetComponent<UILabel>();
		if (haveItemPointDrawLabel_ != null)
		{
			// NGUIで切り替えても表示内容に影響が無いので、メッセージの方は消しておく
			SimpleMessageDraw simple_draw = haveItemPointDrawLabel_.GetComponent<SimpleMessageDraw>();
			// Text is set directly on these labels later, so SimpleMessageDraw is removed.
			if (simple_draw != null) DestroyImmediate(simple_draw);
		}

		// 表示種別のラベル
		drawTypeLabel_ = transform_.FindChild("Top/Sort_Window/SortOrder_Label").GetComponent<UILabel>();
		if (drawTypeLabel_ != null)
		{
			// NGUIで切り替えても表示内容に影響が無いので、メッセージの方は消しておく
			SimpleMessageDraw simple_draw = drawTypeLabel_.GetComponent<SimpleMessageDraw>();
			if (simple_draw != null) DestroyImmediate(simple_draw);

			// The sort label is filled as soon as it is found, from the sort panel's current mask.
			SetDrawListType();
		}

		isInit_ = true;
	}

	/// <summary>
	/// 所持アイテムポイントの描画
	/// </summary>
	/// <param name="setItemPoint"></param>
	public void SetDrawItemPoint(int setItemPoint)
	{
		// Uses the same message 4277 format as each row's cost label.
		if (haveItemPointDrawLabel_ != null)
		{
			haveItemPointDrawLabel_.text = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4277), 1,
				setItemPoint.ToString());
		}
	}
	/// <summary>
	/// 描画しているListの種類を描画
	/// </summary>
	public void SetDrawListType()
	{
		if (drawTypeLabel_ == null) return;

		// The mask is read from a static field on the sort panel, so it always reflects the most
		// recent choice; a value not listed here leaves the text unchanged.
		switch (MenuParts_ItemExchangeSortPanel.enumDrawMask_)
		{
		case MenuParts_ItemExchangeSortPanel.eMaskDraw.DrawMask_ALL:
			drawTypeLabel_.text = TextMessage.Instance.getMessage(4282);
			break;
		case MenuParts_ItemExchangeSortPanel.eMaskDraw.DrawMask_UNIT:
			drawTypeLabel_.text = TextMessage.Instance.getMessage(4284);
			break;
		case MenuParts_ItemExchangeSortPanel.eMaskDraw.DrawMask_CRANE:
			drawTypeLabel_.text = TextMessage.Instance.getMessage(4283);
			break;
		case MenuParts_ItemExchangeSortPanel.eMaskDraw.DrawMask_ITEM:
			drawTypeLabel_.text = TextMessage.Instance.getMessage(4285);
			break;
		}
	}

	/// <summary>
	/// パーツ初期化
	/// </summary>
	/// <param name="args"></param>
	/// <returns></returns>
	public override IEnumerator InitializeParts(Hashtable args)
	{
		// Activates the panel but hides the table, which is the state StartUpList needs before it
		// will build a list.
		Initialize();
		this.gameObject.SetActive(true);

		listTable_.gameObject.SetActive(false);

		yield break;
	}

	/// <summary>
	/// アイテム交換のリストを再構成して起動する
	/// </summary>
	/// <param name="mExchangeItems"></param>
	/// <returns></returns>
	public IEnumerator StartUpList(Param_m_exchange_item[] mExchangeItems)
	{
		// A null or empty array changes nothing, and neither does a call while the table is
		// already showing; EndList must run first.
		if (mExchangeItems == null || mExchangeItems.Length == 0) yield break;
		if (listTable_.gameObject.activeSelf) yield break;

		// ボタン操作をやめる
		Input.enable = false;

		// 長押し関連の切り替え
		pressCurrentTime_ = -1f;
		// Any hold in progress is dropped so a press made before the rebuild cannot fire on a new
		// row.
		pressObject_ = null;

		listTable_.gameObject.SetActive(true);

		List<ExchangeList> addExchangeList = new List<ExchangeList>();
		// Every pooled row is hidden first; only rows that are refilled become active, so extra
		// rows from a longer earlier list stay hidden.
		foreach (ExchangeList exchangeList in itemExchangelistDatas_)
		{
			// アクティブで表示中のリストは無効に設定しておく
			if (exchangeList.tipRootTrans_.gameObject.activeSelf)
			{
				exchangeList.tipRootTrans_.gameObject.SetActive(false);
			}
		}

		// Example: with 5 pooled rows and 8 items, rows 0 to 4 are refilled and 3 new rows are
		// created.
		for (int i = 0; i < mExchangeItems.Length; i++)
		{
			if (i < itemExchangelistDatas_.Count)
			{
				// 要素数として足りていたら、足りている箇所を使用
				yield return StartCoroutine(SetItemExchangeListData(itemExchangelistDatas_[i], mExchangeItems[i]));
			}
			else
			{
				// 足らない場合は新たに創り出して管理下に移して使用
				GameObject inst_obj = Object.Instantiate(objListTipResource_) as GameObject;
				// New rows are collected separately and joined to the pool after the loop.
				ExchangeList addExchange = CreateItemExchangeList(inst_obj);
				yield return StartCoroutine(SetItemExchangeListData(addExchange, mExchangeItems[i]));

				addExchangeList.Add(addExchange);
			}
		}

		// 足りない分を追加
		if (addExchangeList != null && addExchangeList.Count > 0)
		{
			// After the merge, the whole pool, including hidden rows that keep their earlier item,
			// is sorted by descending order_num, so the slide loops visit rows in display order.
			itemExchangelistDatas_.AddRange(addExchangeList);
		}

		// NGUI上での表示順変更
		// 要素数に無駄が出ていた場合は後ろに同期して置かれて使用されない物として扱う
		// 並べ方は前の物から数が多い順になるように
		itemExchangelistDatas_.Sort((a, b) => {return b.mExchangeItem_.order_num - a.mExchangeItem_.order_num;});

		// アイテム交換のリストのセットアップを行いリストを描画して表示
		yield return StartCoroutine(ListSlideIn());

		// リストのボタンへの長押しを監視する
		StopCoroutine("UpdateCoroutine");
		// Long-press polling restarts only after the slide-in finishes.
		StartCoroutine("UpdateCoroutine");

		// ボタン操作を再開
		Input.enable = true;
	}

	/// <summary>
	/// リストの終了
	/// </summary>
	/// <returns></returns>
	public IEnumerator EndList()
	{
		// Does nothing unless a list is showing, so it is the counterpart of StartUpList's active
		// check.
		if (listTable_.gameObject.activeSelf == false) yield break;

		yield return StartCoroutine(ListSlideOut());

		// 終了したので無効に切り替え
		listTable_.gameObject.SetActive(false);
	}

	/// <summary>
	/// アイテム交換のリストのスライドイン
	/// </summary>
	/// <returns></returns>
	private IEnumerator ListSlideIn()
	{
		// ボタン操作をやめる
		Input.enable = false;

		// Scroll bars are hidden while rows move, then shown again at the end.
		for (int i = 0; i < spriteScrollBar_.Length; i++)
		{
			// 位置がおかしい上にスクロールバーが見えると間抜けなのでとりあえず　非表示にしておく
			spriteScrollBar_[i].enabled = false;
		}

		// 中身のアルファなどの開始時の状態を設定しておく
		foreach (ExchangeList exchangeList in itemExchangelistDatas_)
		{
			if (exchangeList.tipRootTrans_.gameObject.activeSelf == false) continue;

			foreach (UITweener tween in exchangeList.tipRootTweens_)
			{
				if (tween is TweenAlpha)
				{
					TweenAlpha tweenA = tween as TweenAlpha;

					if (tweenA.tweenGroupName == "in")
					{
						// Each active row takes the start alpha of its "in" alpha tween so it is
						// invisible before it slides.
						exchangeList.tipRootWidget_.alpha = tweenA.from;
					}
				}
			}
		}

		// テーブルを強制的に再配置する
		listTable_.repositionNow = true;
		// Waiting one frame lets the table apply the reposition, so the row positions read below
		// are the laid-out ones.
		yield return null;
		
		// Position tweens keep their own x and z but take the row's laid-out y for both ends, so
		// rows slide sideways into their slots. Example: from (-600, 0, 0) on a row at y -240
		// becomes (-600, -240, 0).
		Vector3 tweenPos = Vector3.zero;
		foreach (ExchangeList exchangeList in itemExchangelistDatas_)
		{
			if (exchangeList.tipRootTrans_.gameObject.activeSelf == false) continue;
			
			foreach (UITweener tween in exchangeList.tipRootTweens_)
			{
				if (tween is TweenPosition)
				{
					TweenPosition tweenP = tween as TweenPosition;

					tweenPos.x = tweenP.from.x;
					tweenPos.y = exchangeList.tipRootTrans_.localPosition.y;
					tweenPos.z = tweenP.from.z;
					tweenP.from = tweenPos;

					tweenPos.x = tweenP.to.x;
					tweenPos.y = exchangeList.tipRootTrans_.localPosition.y;
					tweenPos.z = tweenP.to.z;
					tweenP.to = tweenPos;
				}
			}
		}

		// リストを展開する前にポジションを補正しておく
		listScrollView_.ResetPosition();

		// アイテム交換のリストをアニメーション付きで展開する
		foreach (ExchangeList exchangeList in itemExchangelistDatas_)
		{
			// Hidden pool rows are skipped, so only the rows filled for the current list animate.
			if (exchangeList.tipRootTrans_.gameObject.activeSelf == false)
			{
				continue;
			}

			// 表示位置が＋方向−方向共に -1 - 1 以外にいる場合は位置補正をしながら非表示とする
			if (exchangeList.tipRootTrans_.position.y < -1f || 1f < exchangeList.tipRootTrans_.position.y)
			{
				// Rows outside world y -1 to 1 jump straight to the end values of their "in"
				// tweens and add no delay, so only rows in that band animate.
				foreach (UITweener tween in exchangeList.tipRootTweens_)
				{
					if (tween.tweenGroupName == "in")
					{
						// 位置の補正
						if (tween is TweenPosition)
						{
							exchangeList.tipRootTrans_.localPosition = (tween as TweenPosition).to;
						}

						// アルファの補正
						if (tween is TweenAlpha)
						{
							exchangeList.tipRootWidget_.alpha = (tween as TweenAlpha).to;
						}
					}
				}
			}
			else
			{
				// 位置が被る場合は演出有り
				NGUITweenUtility.Play(exchangeList.tipRootTweens_, "in");

				// Each animated row waits 0.0375 s before the next starts; example: 6 animated
				// rows take about 0.225 s, followed by the 0.2 s pause.
				yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
			}
		}

		// 間隔を空ける
		yield return new WaitForSeconds(0.2f);

		// The slide-in is done, so the scroll bars are shown at their settled positions.
		for (int i = 0; i < spriteScrollBar_.Length; i++)
		{
			spriteScrollBar_[i].enabled = true;
		}

		// ボタン操作を再開
		Input.enable = true;
	}

	/// <summary>
	/// アイテム交換のリストのスライドアウト
	/// </summary>
	/// <returns></returns>
	private IEnumerator ListSlideOut()
	{
		// ボタン操作をやめる
		Input.enable = false;

		// Scroll bars are hidden for the slide-out as well.
		for (int i = 0; i < spriteScrollBar_.Length; i++)
		{
			// 位置がおかしい上にスクロールバーが見えると間抜けなのでとりあえず　非表示にしておく
			spriteScrollBar_[i].enabled = false;
		}

		// 上から削除する
		for (int i = itemExchangelistDatas_.Count - 1; i > -1; i--)
		{
			// Rows are walked from the last index down, the reverse of slide-in order.
			ExchangeList exchangeList = itemExchangelistDatas_[i];

			if (exchangeList.tipRootTrans_.gameObject.activeSelf == false) continue;

			// 表示位置が＋方向−方向共に -1 - 1 以外にいる場合は位置補正をしながら非表示とする
			if (exchangeList.tipRootTrans_.position.y < -1f || 1f < exchangeList.tipRootTrans_.position.y)
			{
				// Rows outside world y -1 to 1 snap to the end values of their "out" tweens
				// without waiting.
				foreach (UITweener tween in exchangeList.tipRootTweens_)
				{
					if (tween.tweenGroupName == "out")
					{
						// 位置の補正
						if (tween is TweenPosition)
						{
							exchangeList.tipRootTrans_.localPosition = (tween as TweenPosition).to;
						}

						// アルファの補正
						if (tween is TweenAlpha)
						{
							exchangeList.tipRootWidget_.alpha = (tween as TweenAlpha).to;
						}
					}
				}
			}
			else
			{
				// 位置が被る場合は演出有り
				NGUITweenUtility.Play(exchangeList.tipRootTweens_, "out");

				// Animated rows leave at the same 0.0375 s stagger used for slide-in.
				yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
			}
		}

		// 間隔を空ける
		yield return new WaitForSeconds(0.2f);

		// ボタン操作を再開
		Input.enable = true;
	}

	/// <summary>
	/// アイテム交換ボタンのCallBackを設定する
	/// </summary>
	/// <param name="cb"></param>
	/// <returns></returns>
	public void SetButtonCB_ItemPurchaes(System.Action<Param_m_exchange_item> cb)
	{
		// Replaces any earlier callback; passing null makes purchase clicks do nothing.
		buttonCB_ItemPurchaes_ = cb;
	}

	/// <summary>
	/// ボタンイベント
	/// </summary>
	/// <param name="arg"></param>
	private void MyOnClick(Object arg)
	{
		// Only the purchase buttons, named "Button_01" in every row, are handled here; the sort
		// button is handled by OnClick_Button_Sort.
		switch (arg.name)
		{
		case "Button_01":

			// The clicked object is matched by reference against active rows. The loop stops only
			// after a callback runs; with none registered, scanning continues.
			foreach (ExchangeList exchangeList in itemExchangelistDatas_)
			{
				if (exchangeList.tipRootTrans_.gameObject.activeSelf && exchangeList.objPurchaseButton_ == arg)
				{
					Debug.Log("購入ボタン押した");
					if (buttonCB_ItemPurchaes_ != null)
					{
						buttonCB_ItemPurchaes_(exchangeList.mExchangeItem_);
						break;
					}
				}
			}

			break;
		}
	}

	/// <summary>
	/// 長押しの監視
	/// </summary>
	/// <returns></returns>
	private IEnumerator UpdateCoroutine()
	{
		// Runs once per frame until it is stopped by StopCoroutine or the component is disabled.
		while (true)
		{
			// 押された時間をカウントアップする場合はリストをドラッグ中では無い時
			if (pressCurrentTime_ > -1f && listScrollView_.isDragging == false)
			{
				// Time counts only while a press is active and the list is not being dragged, so
				// scrolling pauses the hold.
				pressCurrentTime_ += Time.deltaTime;
			}

			// 無効の場合は動作しない
			if (pressCurrentTime_ > MenuParts_ItemPtExchangeList.ONPRESS_HOLD_ENABLE_TIME && pressObject_ != null)
			{
				foreach (ExchangeList exchangeList in itemExchangelistDatas_)
				{
					// Matching is by reference to each row's icon object; if no row matches,
					// nothing fires and the timer keeps counting until release.
					if (exchangeList.objIconButton_ == pressObject_)
					{
						Debug.Log("アイコン長押しした");
						// ユニットとクレーンをコールバックする
						if (exchangeList.mIncentive_.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Unit_Egg)
						{
							Param_m_unit_egg mUnitEgg = MasterData.getUnitEgg(exchangeList.mIncentive_.object_id);

							if (mUnitEgg != null)
							{
								// ユニット情報を簡易生成する
								Param.UserUnit unit = new Param.UserUnit();
								// The unit record carries only the hatched unit id and the egg's
								// level.
								unit.m_unit_id = mUnitEgg.m_unit_id;
								unit.level = mUnitEgg.lv;

								if (buttonCB_HoldUnit_ != null)
								{
									buttonCB_HoldUnit_(unit);
								}
							}
						}
						else if (exchangeList.mIncentive_.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule)
						{
							Param_m_crane_capsule mCraneCapsule = MasterData.getCraneCapsule(exchangeList.mIncentive_.object_id);

							if (mCraneCapsule != null)
							{
								// The crane record carries only the crane id and the capsule's
								// level.
								Param.UserCrane crane = new Param.UserCrane();
								crane.m_crane_id = mCraneCapsule.m_crane_id;

								crane.lv = mCraneCapsule.lv;

								if (buttonCB_HoldCrane_ != null)
								{
									buttonCB_HoldCrane_(crane);
								}
							}
						}

						// 長押しをリセットしておく
						pressCurrentTime_ = -1f;

						// Resetting the timer to -1 means one hold fires a single callback;
						// another press is needed to fire again.
						break;
					}
				}
			}

			// Yields one frame between checks.
			yield return null;
		}
	}

	/// <summary>
	/// 長押しを検出して時間と対象の記録をする
	/// </summary>
	/// <param name="arg"></param>
	private void MyOnPress(GameObject arg)
	{
		// Only icon objects start a hold, and only while the timer is -1 or has counted at most 1
		// s. Example: an idle state of -1 or a count of 0.3 lets the press restart the timer at 0.
		if (arg.name == "Icon_transform" && pressCurrentTime_ <= 1f)
		{
			pressObject_ = arg;
			pressCurrentTime_ = 0f;
		}
	}

	/// <summary>
	/// リリースを検出して時間をリセットする
	/// </summary>
	/// <param name="arg"></param>
	private void MyOnRelease(GameObject arg)
	{
		// Any release, on any object, cancels the hold by returning the timer to the idle value.
		pressCurrentTime_ = -1f;
	}

	/// <summary>
	/// 表示順変更ボタンのCallBackを登録する
	/// </summary>
	/// <param name="cb"></param>
	public void SetButtonCB_DrawChange(System.Action cb)
	{
		// Replaces any earlier callback; with null the sort button only logs.
		buttonCB_DrawChange_ = cb;
	}

	/// <summary>
	/// ボタンをクリック( NGUISharp：UICamera用 )
	/// </summary>
	private void OnClick_Button_Sort()
	{
		// Only forwards the press; any changes to sorting and the list itself come from the
		// registered callback.
		Debug.Log("表示順変更ボタン押された");
		if (buttonCB_DrawChange_ != null)
		{
			buttonCB_DrawChange_();
		}
	}

	/// <summary>
	/// Called when a held icon belongs to a unit egg; with no callback set, the hold is still used
	/// up.
	/// </summary>
	public void SetButtonCB_UnitIconHolding(System.Action<Param.UserUnit> cb)
	{
		buttonCB_HoldUnit_ = cb;
	}
	/// <summary>
	/// Called when a held icon belongs to a crane capsule; rows of other types fire neither
	/// callback.
	/// </summary>
	public void SetButtonCB_CraneIconHolding(System.Action<Param.UserCrane> cb)
	{
		buttonCB_HoldCrane_ = cb;
	}
}
