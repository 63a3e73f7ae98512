/*
 * Shows a bonus-challenge popup of up to 15 reward icons in three rows of five, marks each
 * collected reward, and shows a complete badge when every reward is collected. Initialize caches
 * the popup's children, loads the icon prefab and builds the 15 slot objects once.
 * AppearBonusChallengePopUp fills the slots from incentive master data and waits for the "in"
 * tweens. DisapperBonusChallengePopUp plays the "out" tweens, then destroys and rebuilds the
 * slots, so the next showing starts from objects with no icon components added. iconParts_ maps
 * each icon back to its bonus index for GetIconAlign and GetBonusData.
 */
using System.Collections;

using UnityEngine;

using System.Collections.Generic;

public class MenuParts_BonusChallenge : MenuPartsBase
{
	public delegate void ButtonCB();
	private ButtonCB buttonCB_Back;

	private GameObject objItemLocator_        = null;
	private GameObject objComplete_           = null;
	private UITweener[] tweens_               = null;

	private GameObject objFade_               = null;
	private UITweener[] tweenFade_            = null;

	private GameObject[] objItemArray         = null;
	private MenuParts_Icon[] iconParts_       = null;
	
	/// <summary>
	/// bonusMax_ is set to the length of bonusItem_ when the popup appears.
	/// </summary>
	private class BonusChallengeData
	{
		public int bonusMax_;
		public Param.UserBonusItem[] bonusItem_;
	}
	private BonusChallengeData[] bonusData_;
	private BonusChallengeData currentBonus_;

	/// <summary>
	/// Prefab path loaded in Initialize and cloned once for each slot.
	/// </summary>
	private string[] usePartsChildName_ = new string[]
	{
		"Prefabs/GUI/Menu/hang_item_01",
	};
	/// <summary>
	/// One grid and one row object per row, taken from children Line_01 to Line_03.
	/// </summary>
	private UIGrid[] itemLocaterLineGrid_       = new UIGrid[3];
	private GameObject[] objItemLocaterLines    = new GameObject[3]; 
	private GameObject objIconResource_         = null;

	private void CreateObjectArray()
	{
		// Fifteen slots: indexes 0–4 go to row 1, 5–9 to row 2 and 10–14 to row 3. Each clone
		// loses its "(Clone)" suffix and has its scale and position reset after being parented.
		objItemArray = new GameObject[15];

		for(int i = 0; i < objItemArray.Length; ++i)
		{
			// ひな形から作る
			objItemArray[i] = Instantiate(objIconResource_) as GameObject;
			objItemArray[i].name = objItemArray[i].name.Replace("(Clone)", string.Empty);
		}

		for(int i = 0; i < 5; i++)
		{
			objItemArray[i].transform.parent 		 = objItemLocaterLines[0].transform;
			objItemArray[i].transform.localScale 	 = Vector3.one;
			objItemArray[i].transform.localPosition  = Vector3.zero;
		}
		for(int i = 5; i < 10; i++)
		{
			objItemArray[i].transform.parent 		 = objItemLocaterLines[1].transform;
			objItemArray[i].transform.localScale 	 = Vector3.one;
			objItemArray[i].transform.localPosition  = Vector3.zero;
		}
		for(int i = 10; i < objItemArray.Length; i++)
		{
			objItemArray[i].transform.parent 		 = objItemLocaterLines[2].transform;
			objItemArray[i].transform.localScale 	 = Vector3.one;
			objItemArray[i].transform.localPosition  = Vector3.zero;
		}
	}

	public override void Initialize()
	{
		// Runs only once. InitializeParts calls it every time, so later calls return here.
		if(isInit_)
			return;

		objFade_    = transform.FindChild("Fade").gameObject;

		objItemLocator_ = transform.FindChild("Item_Locator").gameObject;
		objIconResource_ = Resources.Load<GameObject>(usePartsChildName_[0]);

		// このポップアップを構成するオブジェクト
		objComplete_    = transform.FindChild("Window/Icon_comp").gameObject;
		tweens_         = NGUITweenUtility.GetTweeners(this.gameObject, string.Empty);
		tweenFade_      = NGUITweenUtility.GetTweeners(objFade_, string.Empty);

		for(int i = 0; i < objItemLocaterLines.Length; ++i)
		{
			// (i + 1).ToString("00") gives Line_01, Line_02 and Line_03.
			objItemLocaterLines[i] = objItemLocator_.transform.FindChild("Line_" + (i + 1).ToString("00")).gameObject;
			itemLocaterLineGrid_[i] = objItemLocaterLines[i].GetComponent<UIGrid>();
		}

		// オブジェクト生成
		CreateObjectArray();

		// データ
		currentBonus_  = new BonusChallengeData();
		// ボタンのコールバックを登録
		Utility.setupButton(transform.FindChild("Window/BackButton").gameObject, true, eButtonTrigger.Click, this);

		isInit_ = true;
	}

	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();

		// The popup starts hidden with all tweens disabled. The slots are rebuilt if FinalizeParts
		// cleared them.
		this.gameObject.SetActive(false);
		objFade_.SetActive(false);
		for(int i = 0; i < tweens_.Length; ++i)
		{
			tweens_[i].enabled = false;
		}
		for(int i = 0; i < tweenFade_.Length; ++i)
		{
			tweenFade_[i].enabled = false;
		}

		if(objItemArray == null)
		{
			CreateObjectArray();
		}

		// 入力を待つ
		while(!Input.enable)
		{
			yield return 0;
		}
	}

	public IEnumerator AppearBonusChallengePopUp(Param.UserBonusItem[] userBonus)
	{
		// SE
		Sound.Instance.playSe(eSe.s_se5);

		this.gameObject.SetActive(true);
		objFade_.SetActive(true);
		objComplete_.SetActive(false);

		// 数
		currentBonus_.bonusItem_ = userBonus;
		currentBonus_.bonusMax_  = currentBonus_.bonusItem_.Length;

		// グリッドリポジション
		for(int i = 0; i < itemLocaterLineGrid_.Length; ++i)
		{
			itemLocaterLineGrid_[i].Reposition();
		}

		// コンプリートかどうか調べる
		var getNum = 0;
		// Counts the items with num above 0. The complete badge shows when that count equals the
		// item count; an empty array therefore also shows it.
		foreach (var item in currentBonus_.bonusItem_)
		{
			if (item.num > 0)
			{
				getNum++;
				continue;
			}
		}
		if (currentBonus_.bonusMax_ == getNum)
		{
			objComplete_.SetActive(true);
		}

		// アイコン取得を確認のため比較用配列を作る
		iconParts_ = new MenuParts_Icon[currentBonus_.bonusMax_];

		// ボーナスを配列の中にチェンジ
		for(int i = 0; i < objItemArray.Length; ++i)
		{
			if(i < currentBonus_.bonusMax_)
			{
				// オブジェクトをアクティブ化
				objItemArray[i].SetActive(true);

				Param_m_incentive mIncentive =  MasterData.getIncentiveFromId(currentBonus_.bonusItem_[i].m_incentive_id);

				MenuParts_IconItem  iconItem;

				// The icon component is chosen by the incentive's object type. Types not listed
				// get no icon component, so their iconParts_ entry is null.
				switch((CommonDefine.Object_Type_Data)mIncentive.object_type)
				{
				case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
					Param.UserUnit unit = new Param.UserUnit();

					Param_m_unit_egg mUnitEgg = MasterData.getUnitEgg(mIncentive.object_id);

					MenuParts_IconUnit iconUnit = objItemArray[i].AddComponent<MenuParts_IconUnit>();
					iconUnit.InitializeParts(null);
					iconUnit.SetUnitIcon(mUnitEgg.m_unit_id);
					iconUnit.SetDrawLevel(false);

					unit.id = (int)CommonDefine.Icon_Sort_Type.Egg;
					unit.m_unit_id = mUnitEgg.m_unit_id;
					unit.level = mUnitEgg.lv;
					// Example: a one-level attack gain of 5 at level 3 gives 5 × (3 − 1) = 10.
					unit.gauge_lvup = GetServer_UserUnitMng.CalcPowerUpUnitOneLevelAttack(unit) * (unit.level - 1);

					iconUnit.SetUserUnitData(unit);

					// 取ったかどうかチェック。
					if(currentBonus_.bonusItem_[i].num > 0)
					{
						iconUnit.SetIconGetActive(true);
					}

					break;
				case CommonDefine.Object_Type_Data.Object_Type_Bell:
					iconItem = objItemArray[i].AddComponent<MenuParts_IconItem>();
					iconItem.InitializeParts(null);
					iconItem.SetDrawLevel(false);
					iconItem.SetItemSprite(MenuPartsUtility.GetIconBellNameFromIncentiveId(mIncentive.id));

					// 取ったかどうかチェック。
					if(currentBonus_.bonusItem_[i].num > 0)
					{
						iconItem.SetIconGetActive(true);
					}

					break;
				case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
					iconItem = objItemArray[i].AddComponent<MenuParts_IconItem>();
					iconItem.InitializeParts(null);
					iconItem.SetDrawLevel(false);
					// For example, object_id 7 gives the sprite name "item_07".
					iconItem.SetItemSprite("item_" + mIncentive.object_id.ToString("00"));

					// 取ったかどうかチェック。
					if(currentBonus_.bonusItem_[i].num > 0)
					{
						iconItem.SetIconGetActive(true);
					}

					break;
				case CommonDefine.Object_Type_Data.Object_Type_Scrap:
					iconItem = objItemArray[i].AddComponent<MenuParts_IconItem>();
					iconItem.InitializeParts(null);
					iconItem.SetDrawLevel(false);
					iconItem.SetItemSprite(MenuPartsUtility.GetIconScrapNameFromIncentiveId(mIncentive.id));

					// 取ったかどうかチェック。
					if(currentBonus_.bonusItem_[i].num > 0)
					{
						iconItem.SetIconGetActive(true);
					}

					break;
				case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
					Hashtable arg = new Hashtable();
					
					Param_m_crane_capsule mCapsule = MasterData.getCraneCapsule(mIncentive.object_id);
					
					Param.UserCrane crane = new Param.UserCrane();
					crane.m_crane_id = mCapsule.m_crane_id;
					crane.lv = mCapsule.lv;
					
					// The crane data reaches MenuParts_IconCrane.InitializeParts under the key
					// "UserCrane".
					arg.Add("UserCrane", crane);
					
					MenuParts_IconCrane iconCrane = objItemArray[i].AddComponent<MenuParts_IconCrane>();
					iconCrane.InitializeParts(arg);
					iconCrane.SetDrawPlate(false);
					iconCrane.SetDrawLevel(false);
					iconCrane.SetChangeDrawGrid(true);
					
					// 取ったかどうかチェック
					if(currentBonus_.bonusItem_[i].num > 0)
					{
						iconCrane.SetIconGetActive(true);
					}
					break;
				}

				// 各アイコンを控えておく
				iconParts_[i] = objItemArray[i].GetComponent<MenuParts_Icon>();

			}
			else
			{
				// Slots beyond the bonus count are hidden.
				objItemArray[i].SetActive(false);
			}
		}

		// in演出
		// フェイドを先行でいれとく
		NGUITweenUtility.Play(tweenFade_, string.Empty);
		// 演出終了まで待つ
		NGUITweenUtility.Play(tweens_, "in");
		while(NGUITweenUtility.IsPlaying(tweens_, "in"))
		{
			yield return null;
		}
	}
	
	public IEnumerator DisapperBonusChallengePopUp()
	{
		// 演出終了まで待つ
		NGUITweenUtility.Play(tweens_, "out");
		while(NGUITweenUtility.IsPlaying(tweens_, "out"))
		{
			yield return null;
		}

		// オブジェクトを消して、もう１回作る
		for(int i = 0; i < objItemArray.Length; ++i)
		{
			// オブジェクトを消す
			Destroy(objItemArray[i]);
		}
		objItemArray = null;

		// オブジェクト作成
		CreateObjectArray();

		this.gameObject.SetActive(false);
		objFade_.SetActive(false);
	}

	public MenuParts_IconItem.eInfoPopUpAlign GetIconAlign(MenuParts_Icon icon)
	{
		int index = -1;
		for(int i = 0; i < iconParts_.Length; ++i)
		{
			if(iconParts_[i] == icon)
			{
				index = i;
				break;
			}
		}

		// index % 5 is the column within a row: column 0 aligns left, column 4 aligns right, and
		// the rest center. For example, index 9 aligns right. An icon that isn't found keeps index
		// -1, and -1 % 5 is -1 in C#, so it gets Center.
		if(index % 5 == 0)
		{
			return MenuParts_IconItem.eInfoPopUpAlign.Left;
		}
		else if(index % 5 == 4)
		{
			return MenuParts_IconItem.eInfoPopUpAlign.Right;
		}

		return MenuParts_IconItem.eInfoPopUpAlign.Center;
	}

	public void ResetItemIconPopup()
	{
		// アイテムだけのため下記できめうち
		for(int i = 0; i < iconParts_.Length; ++i)
		{
			// Only item-type icons have their info popup closed.
			if(iconParts_[i].GetIconType() == MenuParts_Icon.eMenuIconType.Icon_Item)
			{
				(iconParts_[i] as MenuParts_IconItem).DisapperItemInfo();
			}
		}
	}

	public void OnClick_BackButton()
	{
		if (buttonCB_Back != null)
		{
			buttonCB_Back();
		}
	}

	public void SetButtonCB_BackButton(ButtonCB method)
	{
		buttonCB_Back = method;
	}

	// 外部から取得
	public MenuParts_Icon[] GetBonusChallengeIcons()
	{
		return iconParts_;
	}

	public Param_m_incentive GetBonusData(MenuParts_Icon icon)
	{
		// Returns the master incentive for the icon's slot, or null when the icon is not in
		// iconParts_.
		for(int i = 0; i < iconParts_.Length; ++i)
		{
			if(iconParts_[i] == icon)
			{
				return MasterData.getIncentiveFromId(currentBonus_.bonusItem_[i].m_incentive_id);
			}
		}

		return null;
	}

	public override void FinalizeParts()
	{
		// Tweens are reset to their start so the next showing plays from the beginning.
		for(int i = 0; i < tweens_.Length; ++i)
		{
			tweens_[i].ResetToBeginning();
			tweens_[i].enabled = false;
		}

		for(int i = 0; i < tweenFade_.Length; ++i)
		{
			tweenFade_[i].ResetToBeginning();
			tweenFade_[i].enabled = false;
		}

		// 破棄
		for(int i = 0; i < objItemArray.Length; ++i)
		{
			Destroy(objItemArray[i]);
		}
		// Cleared so that the next InitializeParts rebuilds the slots.
		objItemArray = null;

		objFade_.SetActive(false);
		this.gameObject.SetActive(false);
	}
}
