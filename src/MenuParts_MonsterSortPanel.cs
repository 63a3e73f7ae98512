/*
 * Sorts and filters the player's owned unit list for the icon grid, and drives the sort/filter
 * panel that picks how. ChangeUnitIconSorting reads the shared static settings (sort type, element
 * mask, size mask) and dispatches to one Sort_ method. Each Sort_ method builds a string key per
 * unit and sorts by it case-insensitively, marking each unit as passing the filter or not. The
 * panel must be set up through Initialize or InitializeParts before use. While shown it mirrors
 * the static settings into its checkboxes, and the apply button writes the checkboxes back into
 * those statics before calling the registered callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ユニットモンスター並べ替えパーツ
public class MenuParts_MonsterSortPanel : MenuPartsBase
{
	/// <summary>
	/// Parameterless callback run by the apply button once the new sort and filter settings have
	/// been stored in the static fields.
	/// </summary>
	public delegate void ButtonCB_SortType();

	/// <summary>
	/// The enum's declared order matches the panel row table built in InitializeToggleOrder for its
	/// first twelve values, and SetupCheckBoxMark casts an enum value straight to a row index. Keep
	/// the two in step when adding a value.
	/// </summary>
	public enum eSortType
	{
		Element,
		Rarity,
		Attack,
		Level,
		UnitRace,
		Weight,
		Size,
		LSkill,
		Skill,
		Receive,
		Locked,
		BonusAttack,
		MasterId,
	}


	/////////////////////////////
	// デフォルト設定の値
	/////////////////////////////
	private static int sortOrderUnitNum_ = 0;
   
	/// <summary>
	/// Message text IDs listed in the same row order as DrawOrderType_, indexed by OrderIndex_ (the
	/// panel row), not by the eSortType value.
	/// </summary>
	private static int[] sortOrderNameTextId = new int[]
	{
		3258, //ソート順：属性
		3259, //ソート順：レア度
		3260, //ソート順：攻撃力
		3261, //ソート順：レベル
		3262, //ソート順：種族
		3263, //ソート順：重さ
		3264, //ソート順：大きさ
		3265, //ソート順：リーダースキル
		3266, //ソート順：スキル
		3267, //ソート順：取得順
  		3268, //ソート順：ロック順
		3269, //ソート順：バーボーナス
	};

	/// <summary>
	/// Current sort type, static so it persists between panel openings and is read by
	/// ChangeUnitIconSorting.
	/// </summary>
	public static eSortType enumSortType_ = eSortType.Element;

	/// <summary>
	/// Bit flags, one per element, so any combination can be shown; DrawMaskAll is 31.
	/// </summary>
	[System.Flags]
	public enum eMaskElement
	{
		DrawMaskNone = 0,	// 無し
		DrawMaskFire = 1,	// 火
		DrawMaskWood = 2,	// 木
		DrawMaskWater = 4,	// 水
		DrawMaskLight = 8,	// 光
		DrawMaskDark = 16,	// 闇
		DrawMaskAll = DrawMaskFire | DrawMaskWood | DrawMaskWater | DrawMaskLight | DrawMaskDark,	// 全て
	}
	/// <summary>
	/// Element filter applied by CheckUnitIconMaskingData; starts with every element shown.
	/// </summary>
	public static eMaskElement enumMaskElement_ = eMaskElement.DrawMaskAll;

	[System.Flags]
	public enum eMaskSize
	{
		DrawMaskNone = 0,	// 無し
		DrawMask_S = 1,		// 小
		DrawMask_M = 2,		// 中
		DrawMask_L = 4,		// 大
		DrawMaskAll = DrawMask_S | DrawMask_M | DrawMask_L,	// 全て
	}
	/// <summary>
	/// Size filter with bits 1, 2 and 4 for master size values 0, 1 and 2; DrawMaskAll is 7.
	/// </summary>
	public static eMaskSize enumMaskSize_ = eMaskSize.DrawMaskAll;

	////////////////////////////////
	// 終了後に保持しておく値
	/////////////////////////////////
	private static int OrderIndex_ = 0;

	// スキル系ソートで出現したカテゴリの番号を格納する
	public static System.Collections.Generic.List<int> availableSortCateGoryId_ = new System.Collections.Generic.List<int>();

	// ソート順がスキルやリーダースキルだった時に true になる
	public static bool isCategorySort_ = false;


	////////////////////////
	// UIの各パーツ
	///////////////////////
	private Transform transform_ = null;
	/// <summary>
	/// Every UITweener on this object; played with the "in" and "out" groups and rewound after
	/// hiding.
	/// </summary>
	private UITweener[] tweens_ = null;

	private UIToggle toggleElementAll_ = null;
	private UIToggle toggleElementFire_ = null;
	private UIToggle toggleElementWood_ = null;
	private UIToggle toggleElementWater_ = null;
	private UIToggle toggleElementLight_ = null;
	private UIToggle toggleElementDark_ = null;

	private UIToggle toggleSizeAll_ = null;
	private UIToggle toggleSize_S = null;
	private UIToggle toggleSize_M = null;
	private UIToggle toggleSize_L = null;

	/// <summary>
	/// One toggle per child row of the sort-order table, in child order; DrawOrderType_ maps the
	/// same index to a sort type.
	/// </summary>
	private UIToggle[] toggleDrawOrder_ = null;


	///////////////////////////////
	// 対応したソートのUIチェック状態を得るのに必要
	///////////////////////////////

	private eSortType[] DrawOrderType_ = null;//パーツの順番 = ソートID のテーブル
	private int activeOrderIndex_ = 0;			// チェックが入っているソート順の index
	private bool isPanelAppeared_ = false;		// ソート順 Window が表示中かどうか Sound クリック防止に使用

	/// <summary>
	/// Count of units that passed the element and size filter in the most recent
	/// ChangeUnitIconSorting call with a non-null list.
	/// </summary>
	public static int GetSortUnitNum()
	{
		return sortOrderUnitNum_;
	}

	/// <summary>
	/// Text ID for the sort name of the row chosen at the last apply.
	/// </summary>
	public static int GetSortNameMessageID()
	{
		return sortOrderNameTextId[OrderIndex_];
	}

	//enumで指定された並び順に合わせて、属性・サイズで指定されたソート条件に合ったユニットIconを抽出するソートをする
	public static MenuParts_MonsterSortPanel.SortInfo[] ChangeUnitIconSorting(Param.UserUnit[] units, int targetUnitUid, Param.UserUnit[] usingUnits)
	{
		// 並び替えに err が出たら null を返す
		MenuParts_MonsterSortPanel.SortInfo[] sortResult = null;

		// Reset before dispatch so stale categories from an earlier skill sort never leak into
		// another sort type. Only Sort_Skill and Sort_LSkill refill these.
		availableSortCateGoryId_.Clear();
		isCategorySort_ = false;

		// With a null list nothing is sorted, null is returned and the filtered count keeps its
		// previous value.
		if (units != null)
		{
			// Zeroed here because CheckUnitIconMaskingData increments it once per unit that passes
			// the filter.
			sortOrderUnitNum_ = 0;
			// Each case hands the current static masks to its Sort_ method. Every non-null unit is
			// returned, and passing the filter only sets SortInfo.isSortOrderClear_.
			switch (enumSortType_)
			{
			case eSortType.Attack:
				sortResult = Sort_Attack (units, enumMaskElement_, enumMaskSize_, targetUnitUid, usingUnits);
				break;
			case eSortType.Element:
				sortResult = Sort_Element (units, enumMaskElement_, enumMaskSize_, targetUnitUid, usingUnits);
				break;
			case eSortType.Level:
				sortResult = Sort_Level (units, enumMaskElement_, enumMaskSize_, targetUnitUid, usingUnits);
				break;
			case eSortType.Rarity:
				sortResult = Sort_Rarity (units, enumMaskElement_, enumMaskSize_, targetUnitUid, usingUnits);
				break;
			case eSortType.UnitRace:
				sortResult = Sort_UnitRace (units, enumMaskElement_, enumMaskSize_, targetUnitUid, usingUnits);
				break;
			case eSortType.Size:
				sortResult = Sort_UnitSize (units, enumMaskElement_, enumMaskSize_, targetUnitUid, usingUnits);
				break;
			case eSortType.Weight:
				sortResult = Sort_Weight (units, enumMaskElement_, enumMaskSize_, targetUnitUid, usingUnits);
				break;
			case eSortType.BonusAttack:
				sortResult = Sort_BonusAttack (units, enumMaskElement_, enumMaskSize_, targetUnitUid, usingUnits);
				break;
			case eSortType.Locked:
				sortResult = Sort_Locked (units, enumMaskElement_, enumMaskSize_, targetUnitUid, usingUnits);
				break;
			case eSortType.MasterId:
				sortResult = Sort_MasterId (units, enumMaskElement_, enumMaskSize_, targetUnitUid, usingUnits);
				break;
			case eSortType.Skill:
				sortResult = Sort_Skill (units, enumMaskElement_, enumMaskSize_, targetUnitUid, usingUnits);
				break;
			case eSortType.LSkill:
				sortResult = Sort_LSkill (units, enumMaskElement_, enumMaskSize_, targetUnitUid, usingUnits);
				break;
			case eSortType.Receive:
				sortResult = Sort_Receive (units, enumMaskElement_, enumMaskSize_, targetUnitUid, usingUnits);
				break;
			}
		}
		// Stays null if enumSortType_ matched no case.
		return sortResult;
	}

	/// <summary>
	/// Orders by attack, highest first. Null entries in units are skipped, as in every Sort_
	/// method.
	/// </summary>
	static private SortInfo[] Sort_Attack (Param.UserUnit[] units, eMaskElement maskElement, eMaskSize maskSize, int targetUid, Param.UserUnit[] usingUnits)
	{
		Param.UserUnit temp = null;
		List<SortInfo> sortList = new System.Collections.Generic.List<SortInfo>();
		for (int count = 0; count < units.Length; count++)
		{
			temp = units [count];
			if (temp != null)
			{
				Param_m_unit m_unit = MasterData.getUnitData(temp.m_unit_id);
				SortInfo sortElement = new SortInfo();
                // Key fields, in order: dummy flag (0 for tutorial dummies, so they come first),
                // target/using flag (0 target, 1 using, 2 other), the sort value, and the
                // five-digit master ID as a tiebreak. Attack is inverted: base 1200 plus gauge 300
                // gives 10000 - 1500 = 8500, so stronger units get smaller numbers.
                sortElement.sortName_ = "m_" + IsTutorialDummyUnit(temp).ToString()
                    + "_" + IsTragetOrUsingUnit(temp, targetUid, usingUnits).ToString() + "_" + (10000 - (m_unit.base_attack + temp.gauge_lvup)).ToString() + "_" + temp.m_unit_id.ToString("00000");
                
				// Also counts the unit into sortOrderUnitNum_ when it passes.
				sortElement.isSortOrderClear_ = CheckUnitIconMaskingData(temp, maskElement, maskSize);
				sortElement.userUnit_ = temp;
				sortList.Add(sortElement);
			}
		}
		
		// ソート名の昇順ソート
		sortList.Sort((SortInfo a, SortInfo b) => {
			// Case-insensitive ordinal-style string compare of the keys, giving ascending order;
			// the key layout alone decides the result.
			return string.Compare(a.sortName_, b.sortName_, true);
		});
		
		return sortList.ToArray();
	}

	/// <summary>
	/// Groups units by the master attribute value, ascending.
	/// </summary>
	static private SortInfo[] Sort_Element (Param.UserUnit[] units, eMaskElement maskElement, eMaskSize maskSize, int targetUid, Param.UserUnit[] usingUnits)
	{
		Param.UserUnit temp = null;
		Param_m_unit m_unit = null;
		List<SortInfo> sortList = new System.Collections.Generic.List<SortInfo>();
		for (int count = 0; count < units.Length; count++)
		{
			temp = units [count];
			if (temp != null)
			{
				SortInfo sortElement = new SortInfo();
				m_unit = MasterData.getUnitData(temp.m_unit_id);
                // The attribute is written without padding, so it is compared as text.
                sortElement.sortName_ = "m_" + IsTutorialDummyUnit(temp).ToString()
                    + "_" + IsTragetOrUsingUnit(temp, targetUid, usingUnits).ToString() + "_" + m_unit.attribute + "_" + temp.m_unit_id.ToString("00000");

				sortElement.isSortOrderClear_ = CheckUnitIconMaskingData(temp, maskElement, maskSize);
				sortElement.userUnit_ = temp;
				sortList.Add(sortElement);
			}
		}
		
		// ソート名の昇順ソート
		sortList.Sort((SortInfo a, SortInfo b) => {
			return string.Compare(a.sortName_, b.sortName_, true);
		});
		
		return sortList.ToArray();
	}

	/// <summary>
	/// Orders by level, highest first.
	/// </summary>
	static private SortInfo[] Sort_Level (Param.UserUnit[] units, eMaskElement maskElement, eMaskSize maskSize, int targetUid, Param.UserUnit[] usingUnits)
	{
		Param.UserUnit temp = null;
		List<SortInfo> sortList = new System.Collections.Generic.List<SortInfo>();
		for (int count = 0; count < units.Length; count++)
		{
			temp = units [count];
			if (temp != null)
			{
				SortInfo sortElement = new SortInfo();
                // Level is inverted and padded to three digits: level 99 gives "001", level 1
                // gives "099", so higher levels sort earlier.
                sortElement.sortName_ = "m_" + IsTutorialDummyUnit(temp).ToString()
                    + "_" + IsTragetOrUsingUnit(temp, targetUid, usingUnits).ToString() + "_" + (100 - temp.level).ToString("000") + "_" + temp.m_unit_id.ToString("00000");

				sortElement.isSortOrderClear_ = CheckUnitIconMaskingData(temp, maskElement, maskSize);
				sortElement.userUnit_ = temp;

				sortList.Add(sortElement);
			}
		}
		
		// ソート名の昇順ソート
		sortList.Sort((SortInfo a, SortInfo b) => {
			return string.Compare(a.sortName_, b.sortName_, true);
		});
		
		return sortList.ToArray();
	}


	/// <summary>
	/// Orders by rarity, highest first.
	/// </summary>
	static private SortInfo[] Sort_Rarity (Param.UserUnit[] units, eMaskElement maskElement, eMaskSize maskSize, int targetUid, Param.UserUnit[] usingUnits)
	{
		Param.UserUnit temp = null;
		Param_m_unit m_unit = null;
		List<SortInfo> sortList = new System.Collections.Generic.List<SortInfo>();
		for (int count = 0; count < units.Length; count++)
		{
			temp = units [count];
			if (temp != null)
			{
				SortInfo sortElement = new SortInfo();
				m_unit = MasterData.getUnitData(temp.m_unit_id);

                // Inverts rarity as 100 - rarity with no padding. For example, rarity 5 gives "95"
                // and rarity 3 gives "97", so the rarer unit comes first.
                sortElement.sortName_ = "m_" + IsTutorialDummyUnit(temp).ToString()
                    + "_" + IsTragetOrUsingUnit(temp, targetUid, usingUnits).ToString() + "_" + (100 - m_unit.rarity) + "_" + temp.m_unit_id.ToString("00000");

				sortElement.isSortOrderClear_ = CheckUnitIconMaskingData(temp, maskElement, maskSize);
				sortElement.userUnit_ = temp;
				sortList.Add(sortElement);
			}
		}
		
		// ソート名の昇順ソート
		sortList.Sort((SortInfo a, SortInfo b) => {
			return string.Compare(a.sortName_, b.sortName_, true);
		});
		
		return sortList.ToArray();
	}

	/// <summary>
	/// Groups units by master race, ascending.
	/// </summary>
	static private SortInfo[] Sort_UnitRace(Param.UserUnit[] units, eMaskElement maskElement, eMaskSize maskSize, int targetUid, Param.UserUnit[] usingUnits)
	{
		Param.UserUnit temp = null;
		Param_m_unit m_unit = null;
		List<SortInfo> sortList = new System.Collections.Generic.List<SortInfo>();
		for (int count = 0; count < units.Length; count++)
		{
			temp = units [count];
			if (temp != null)
			{
				SortInfo sortElement = new SortInfo();
				m_unit = MasterData.getUnitData(temp.m_unit_id);
                // Race is padded to two digits so that race 2 ("02") sorts before race 10 ("10").
                sortElement.sortName_ = "m_" + IsTutorialDummyUnit(temp).ToString()
                    + "_" + IsTragetOrUsingUnit(temp, targetUid, usingUnits).ToString() + "_" + (m_unit.race.ToString("00")) + "_" + temp.m_unit_id.ToString("00000");

				sortElement.isSortOrderClear_ = CheckUnitIconMaskingData(temp, maskElement, maskSize);
				sortElement.userUnit_ = temp;
				sortList.Add(sortElement);
			}
		}
		
		// ソート名の昇順ソート
		sortList.Sort((SortInfo a, SortInfo b) => {
			return string.Compare(a.sortName_, b.sortName_, true);
		});
		
		return sortList.ToArray();
	}

	/// <summary>
	/// Groups units by master size value, ascending.
	/// </summary>
	static private SortInfo[] Sort_UnitSize(Param.UserUnit[] units, eMaskElement maskElement, eMaskSize maskSize, int targetUid, Param.UserUnit[] usingUnits)
	{
		Param.UserUnit temp = null;
		Param_m_unit m_unit = null;
		List<SortInfo> sortList = new System.Collections.Generic.List<SortInfo>();
		for (int count = 0; count < units.Length; count++)
		{
			temp = units [count];
			if (temp != null)
			{
				SortInfo sortElement = new SortInfo();
				m_unit = MasterData.getUnitData(temp.m_unit_id);

                // Size is written unpadded. The filter treats values 0, 1 and 2 as S, M and L.
                sortElement.sortName_ = "m_" + IsTutorialDummyUnit(temp).ToString()
                    + "_" + IsTragetOrUsingUnit(temp, targetUid, usingUnits).ToString() + "_" + (m_unit.size) + "_" + temp.m_unit_id.ToString("00000");

				sortElement.isSortOrderClear_ = CheckUnitIconMaskingData(temp, maskElement, maskSize);
				sortElement.userUnit_ = temp;
				sortList.Add(sortElement);
			}
		}
		
		// ソート名の昇順ソート
		sortList.Sort((SortInfo a, SortInfo b) => {
			return string.Compare(a.sortName_, b.sortName_, true);
		});
		
		return sortList.ToArray();
	}

	/// <summary>
	/// Orders by weight, lightest first, since the value is not inverted.
	/// </summary>
	static private SortInfo[] Sort_Weight (Param.UserUnit[] units, eMaskElement maskElement, eMaskSize maskSize, int targetUid, Param.UserUnit[] usingUnits)
	{
		Param.UserUnit temp = null;
		Param_m_unit m_unit = null;
		List<SortInfo> sortList = new System.Collections.Generic.List<SortInfo>();
		for (int count = 0; count < units.Length; count++)
		{
			temp = units [count];
			if (temp != null)
			{
				SortInfo sortElement = new SortInfo();
				m_unit = MasterData.getUnitData(temp.m_unit_id);

                // Weight padded to five digits, e.g. 850 becomes "00850", which sorts before
                // "01200".
                sortElement.sortName_ = "m_" + IsTutorialDummyUnit(temp).ToString()
                    + "_" + IsTragetOrUsingUnit(temp, targetUid, usingUnits).ToString() + "_" + (m_unit.weight.ToString("00000")) + "_" + temp.m_unit_id.ToString("00000");

				sortElement.isSortOrderClear_ = CheckUnitIconMaskingData(temp, maskElement, maskSize);
				sortElement.userUnit_ = temp;
				sortList.Add(sortElement);
			}
		}
		
		// ソート名の昇順ソート
		sortList.Sort((SortInfo a, SortInfo b) => {
			return string.Compare(a.sortName_, b.sortName_, true);
		});
		
		return sortList.ToArray();
	}

	/// <summary>
	/// Orders by bonus gauge, largest first.
	/// </summary>
	static private SortInfo[] Sort_BonusAttack (Param.UserUnit[] units, eMaskElement maskElement, eMaskSize maskSize, int targetUid, Param.UserUnit[] usingUnits)
	{
		Param.UserUnit temp = null;
		List<SortInfo> sortList = new System.Collections.Generic.List<SortInfo>();
		for (int count = 0; count < units.Length; count++)
		{
			temp = units [count];
			if (temp != null)
			{
				SortInfo sortElement = new SortInfo();

                // 100000 - gauge_bonus padded to six digits: a bonus of 250 gives "099750", which
                // sorts before a bonus of 100 giving "099900".
                sortElement.sortName_ = "m_" + IsTutorialDummyUnit(temp).ToString()
                    + "_" + IsTragetOrUsingUnit(temp, targetUid, usingUnits).ToString() + "_" + ((100000 - temp.gauge_bonus).ToString("000000")) + "_" + temp.m_unit_id.ToString("00000");

				sortElement.isSortOrderClear_ = CheckUnitIconMaskingData(temp, maskElement, maskSize);
				sortElement.userUnit_ = temp;
				sortList.Add(sortElement);
			}
		}
		
		// ソート名の昇順ソート
		sortList.Sort((SortInfo a, SortInfo b) => {
			return string.Compare(a.sortName_, b.sortName_, true);
		});
		
		return sortList.ToArray();
	}

	/// <summary>
	/// Puts locked units first.
	/// </summary>
	static private SortInfo[] Sort_Locked (Param.UserUnit[] units, eMaskElement maskElement, eMaskSize maskSize, int targetUid, Param.UserUnit[] usingUnits)
	{
		Param.UserUnit temp = null;
		List<SortInfo> sortList = new System.Collections.Generic.List<SortInfo>();

		for (int count = 0; count < units.Length; count++)
		{
			temp = units [count];
			if (temp != null)
			{
				SortInfo sortElement = new SortInfo();

                // is_lock 1 gives "0" and is_lock 0 gives "1", so locked units sort ahead within
                // each dummy/target group.
                sortElement.sortName_ = "m_" + IsTutorialDummyUnit(temp).ToString()
                    + "_" + IsTragetOrUsingUnit(temp, targetUid, usingUnits).ToString() + "_" + (1 - temp.is_lock) + "_" + temp.m_unit_id.ToString("00000");

				sortElement.isSortOrderClear_ = CheckUnitIconMaskingData(temp, maskElement, maskSize);
				sortElement.userUnit_ = temp;
				sortList.Add(sortElement);
			}
		}
		
		// ソート名の昇順ソート
		sortList.Sort((SortInfo a, SortInfo b) => {
			return string.Compare(a.sortName_, b.sortName_, true);
		});
		
		return sortList.ToArray();
	}

	/// <summary>
	/// Groups by the category of the unit's normal skill and records which categories occur, for
	/// use by the caller.
	/// </summary>
	static private SortInfo[] Sort_Skill(Param.UserUnit[] units, eMaskElement maskElement, eMaskSize maskSize, int targetUid, Param.UserUnit[] usingUnits)
	{
		Param.UserUnit temp = null;
		List<SortInfo> sortList = new System.Collections.Generic.List<SortInfo>();
		for (int count = 0; count < units.Length; count++)
		{
			temp = units [count];
			if (temp != null)
			{
				Param_m_unit m_unit = MasterData.getUnitData(temp.m_unit_id);
				Param_m_unit_skill unitSkill = MasterData.getUnitSkillData(m_unit.normal_skill_no);
				SortInfo sortElement = new SortInfo();
				// Skill type 0 is mapped to 999 so those units fall after every real category.
				int UnitCategory = unitSkill.skill_type == 0 ? 999 : unitSkill.skill_type;
				if (!availableSortCateGoryId_.Contains(UnitCategory))
				{
					availableSortCateGoryId_.Add(UnitCategory);
				}

				// Here the category comes before the target/using flag. Grouping by category
				// therefore outranks putting the target or in-use units first, unlike the
				// non-skill sorts. The three-digit padding keeps 999 after, for example, 012.
				sortElement.sortName_ = "m_" + IsTutorialDummyUnit(temp).ToString() + "_" + UnitCategory.ToString("000")
                    + "_" + IsTragetOrUsingUnit(temp, targetUid, usingUnits).ToString() + "_" + temp.m_unit_id.ToString("00000");

				sortElement.isSortOrderClear_ = CheckUnitIconMaskingData(temp, maskElement, maskSize);
				sortElement.userUnit_ = temp;
				// Stored so the caller can find category boundaries in the sorted list.
				sortElement.CategoryNum_ = UnitCategory;
				sortList.Add(sortElement);
			}
		}

		// Ascending numeric order of the distinct categories found, matching the order of groups
		// in the sorted result.
		availableSortCateGoryId_.Sort(delegate(int a, int b) {
			return a - b;
		});
		// Signals that the result is grouped by category; it is reset at the start of every
		// ChangeUnitIconSorting call.
		isCategorySort_ = true;
		// ソート名の昇順ソート
		sortList.Sort((SortInfo a, SortInfo b) => {
			return string.Compare(a.sortName_, b.sortName_, true);
		});
		
		return sortList.ToArray();
	}

	/// <summary>
	/// Same scheme as Sort_Skill, but the category comes from the leader skill referenced by the
	/// master unit.
	/// </summary>
	static private SortInfo[] Sort_LSkill(Param.UserUnit[] units, eMaskElement maskElement, eMaskSize maskSize, int targetUid, Param.UserUnit[] usingUnits)
	{
		Param.UserUnit temp = null;
		List<SortInfo> sortList = new System.Collections.Generic.List<SortInfo>();
		for (int count = 0; count < units.Length; count++)
		{
			temp = units [count];
			if (temp != null)
			{
				Param_m_unit m_unit = MasterData.getUnitData(temp.m_unit_id);
				SortInfo sortElement = new SortInfo();
				Param_m_leader_skill LeaderSkill = MasterData.getLeaderSkillData(m_unit.leader_skill_no);
				// Leader skill type 0 also maps to 999 so it sorts last.
				int UnitCategory = LeaderSkill.skill_type == 0 ? 999 : LeaderSkill.skill_type;
				if (!availableSortCateGoryId_.Contains(UnitCategory))
				{
					availableSortCateGoryId_.Add(UnitCategory);
				}

				sortElement.sortName_ = "m_" + IsTutorialDummyUnit(temp).ToString() + "_" + UnitCategory.ToString("000")
                    + "_" + IsTragetOrUsingUnit(temp, targetUid, usingUnits).ToString() + "_" + temp.m_unit_id.ToString("00000");

				sortElement.isSortOrderClear_ = CheckUnitIconMaskingData(temp, maskElement, maskSize);
				sortElement.userUnit_ = temp;
				sortElement.CategoryNum_ = UnitCategory;
				sortList.Add(sortElement);
			}
		}
		
		isCategorySort_ = true;
		availableSortCateGoryId_.Sort(delegate(int a, int b) {
			return a - b;
		});
		// ソート名の昇順ソート
		sortList.Sort((SortInfo a, SortInfo b) => {
			return string.Compare(a.sortName_, b.sortName_, true);
		});
		
		return sortList.ToArray();
	}

	/// <summary>
	/// Orders by acquisition, newest first, on the basis that a larger user unit id means a later
	/// unit.
	/// </summary>
	static private SortInfo[] Sort_Receive (Param.UserUnit[] units, eMaskElement maskElement, eMaskSize maskSize, int targetUid, Param.UserUnit[] usingUnits)
	{
		Param.UserUnit temp = null;
		List<SortInfo> sortList = new System.Collections.Generic.List<SortInfo>();
		for (int count = 0; count < units.Length; count++)
		{
			temp = units [count];
			if (temp != null)
			{
				SortInfo sortElement = new SortInfo();

				// 100000000 - id padded to eight digits: id 1500 gives "99998500", which sorts
				// before id 20 giving "99999980".
				sortElement.sortName_ = "m_" + IsTutorialDummyUnit(temp).ToString() + "_" 
                    + IsTragetOrUsingUnit(temp, targetUid, usingUnits).ToString() + "_" + ((100000000 - temp.id).ToString("00000000")) + "_" + temp.m_unit_id.ToString("00000");
				
				sortElement.isSortOrderClear_ = CheckUnitIconMaskingData(temp, maskElement, maskSize);
				sortElement.userUnit_ = temp;
				sortList.Add(sortElement);
			}
		}
		
		// ソート名の昇順ソート
		sortList.Sort((SortInfo a, SortInfo b) => {
			return string.Compare(a.sortName_, b.sortName_, true);
		});
		
		return sortList.ToArray();
	}

    /// <summary>
    /// Orders by master ID only, after the dummy and target/using flags; it is reachable by setting
    /// enumSortType_ directly.
    /// </summary>
    static private SortInfo[] Sort_MasterId(Param.UserUnit[] units, eMaskElement maskElement, eMaskSize maskSize, int targetUid, Param.UserUnit[] usingUnits)
    {
        Param.UserUnit temp = null;
        List<SortInfo> sortList = new System.Collections.Generic.List<SortInfo>();
        for (int count = 0; count < units.Length; count++)
        {
            temp = units[count];
            if (temp != null)
            {
                SortInfo sortElement = new SortInfo();

                // This key has no separate value field; the five-digit master ID is the sort value
                // itself.
                sortElement.sortName_ = "m_" + IsTutorialDummyUnit(temp).ToString() + "_"
                    + IsTragetOrUsingUnit(temp, targetUid, usingUnits).ToString() + "_" + temp.m_unit_id.ToString("00000");

                sortElement.isSortOrderClear_ = CheckUnitIconMaskingData(temp, maskElement, maskSize);
                sortElement.userUnit_ = temp;
                sortList.Add(sortElement);
            }
        }

        // ソート名の昇順ソート
        sortList.Sort((SortInfo a, SortInfo b) =>
        {
            return string.Compare(a.sortName_, b.sortName_, true);
        });

        return sortList.ToArray();

    }


	/// <summary>
	/// Returns 0 for a unit with a negative id and 1 otherwise. Used as the first key field so
	/// those units sort first, and in CheckUnitIconMaskingData so they always pass the filter.
	/// </summary>
	public static int IsTutorialDummyUnit(Param.UserUnit unit)
	{
		if(unit.id < 0)
		{
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// ソートしたいユニットがターゲットユニットか強化合成もしくは売却対象ユニットかを調べる関数
	/// </summary>
	/// <returns>0:ターゲットユニット 1:強化合成or売却対象ユニット 2:なんでもないユニット</returns>
	/// <param name="currentUnit">ソート判別を実施したいユニット</param>
	/// <param name="targetUid">対象ユニットのユニットUID(ない場合は 0 を格納しておく)</param>
	/// <param name="usingUnits">使用しているユニットの配列</param>
	private static int IsTragetOrUsingUnit(Param.UserUnit currentUnit, int targetUid, Param.UserUnit[] usingUnits)
	{
		// A targetUid of 0 means there is no target, so no unit can match it even if its id is 0.
		if (targetUid != 0
		    && currentUnit.id == targetUid)
		{
			return 0;
		}
		// Linear scan that skips null slots; the first id match returns 1.
		if (usingUnits != null)
		{
			foreach (var using_unit in usingUnits)
			{
				if (using_unit != null
				    && currentUnit.id == using_unit.id)
				{
					return 1;
				}
			}
		}
		return 2;
	}

	// 属性・サイズの抽出条件に合っているかどうかを判定する
	private static bool CheckUnitIconMaskingData(Param.UserUnit unit, eMaskElement maskElement, eMaskSize maskSize)
	{
		// Looks up master data to read attribute and size. A unit passes only if both its element
		// bit and its size bit are set in the masks.
		Param_m_unit m_unit = MasterData.getUnitData(unit.m_unit_id);
		bool bFlagElement = false;
		bool bFlagSize = false;


		// element
		if (m_unit.attribute == (int)CommonDefine.Element.Element_Fire && !bFlagElement && ((int)maskElement & (int)eMaskElement.DrawMaskFire) > 0)
		{
			bFlagElement = true;
		}
        if (m_unit.attribute == (int)CommonDefine.Element.Element_Wood && !bFlagElement && ((int)maskElement & (int)eMaskElement.DrawMaskWood) > 0)
		{
			bFlagElement = true;
		}
        if (m_unit.attribute == (int)CommonDefine.Element.Element_Water && !bFlagElement && ((int)maskElement & (int)eMaskElement.DrawMaskWater) > 0)
		{
			bFlagElement = true;
		}
        if (m_unit.attribute == (int)CommonDefine.Element.Element_Light && !bFlagElement && ((int)maskElement & (int)eMaskElement.DrawMaskLight) > 0)
		{
			bFlagElement = true;
		}
        if (m_unit.attribute == (int)CommonDefine.Element.Element_Darkness && !bFlagElement && ((int)maskElement & (int)eMaskElement.DrawMaskDark) > 0)
		{
			bFlagElement = true;
		}

		// size
		if (m_unit.size == 0 && !bFlagSize && ((int)maskSize & (int)eMaskSize.DrawMask_S) > 0)
		{
			bFlagSize = true;
		}
		if (m_unit.size == 1 && !bFlagSize && ((int)maskSize & (int)eMaskSize.DrawMask_M) > 0)
		{
			bFlagSize = true;
		}
		if (m_unit.size == 2 && !bFlagSize && ((int)maskSize & (int)eMaskSize.DrawMask_L) > 0)
		{
			bFlagSize = true;
		}

		// Units with a negative id bypass both filters.
		if (IsTutorialDummyUnit(unit) == 0)
		{
            bFlagElement = true;
			bFlagSize = true;
		}

        // Counting happens here as a side effect, so calling this outside ChangeUnitIconSorting
        // would inflate GetSortUnitNum.
        if (bFlagElement && bFlagSize)
		{
			sortOrderUnitNum_++;
			return true;
		}
		return false;
	}

	// パーツ初期化
	public override void Initialize()
	{
		// isInit_ guards against looking up children and adding event handlers a second time.
		if(isInit_) { return; }

		transform_ = this.transform;

		tweens_ = this.gameObject.GetComponents<UITweener>();
		// Registers the apply button for click events with this component as the receiver.
		Utility.setupButton(transform_.FindChild("Sort/aplpy_Button").gameObject, true, eButtonTrigger.Click, this);
		InitializeToggleElement();
		InitializeToggleSize();
		InitializeToggleOrder();

		isInit_ = true;
	}

	// 属性のボタンを初期化
	private void InitializeToggleElement()
	{
		toggleElementAll_ = transform_.FindChild("Sort/select_element/all/checkbox").GetComponent<UIToggle>();
		toggleElementFire_ = transform_.FindChild("Sort/select_element/fire/checkbox").GetComponent<UIToggle>();
		toggleElementWood_ = transform_.FindChild("Sort/select_element/wood/checkbox").GetComponent<UIToggle>();
		toggleElementWater_ = transform_.FindChild("Sort/select_element/water/checkbox").GetComponent<UIToggle>();
		toggleElementLight_ = transform_.FindChild("Sort/select_element/light/checkbox").GetComponent<UIToggle>();
		toggleElementDark_ = transform_.FindChild("Sort/select_element/dark/checkbox").GetComponent<UIToggle>();
		EventDelegate.Add(toggleElementAll_.onChange, OnChangeElementAll);
		EventDelegate.Add(toggleElementFire_.onChange, OnChangeElementIndividual);
		EventDelegate.Add(toggleElementWood_.onChange, OnChangeElementIndividual);
		EventDelegate.Add(toggleElementWater_.onChange, OnChangeElementIndividual);
		EventDelegate.Add(toggleElementLight_.onChange, OnChangeElementIndividual);
		EventDelegate.Add(toggleElementDark_.onChange, OnChangeElementIndividual);
		
	}

	// サイズのボタンを初期化
	private void InitializeToggleSize()
	{
		toggleSizeAll_ = transform_.FindChild("Sort/select_size/all/checkbox").GetComponent<UIToggle>();
		toggleSize_S = transform_.FindChild("Sort/select_size/s/checkbox").GetComponent<UIToggle>();
		toggleSize_M = transform_.FindChild("Sort/select_size/m/checkbox").GetComponent<UIToggle>();
		toggleSize_L = transform_.FindChild("Sort/select_size/l/checkbox").GetComponent<UIToggle>();
		
		EventDelegate.Add(toggleSizeAll_.onChange, OnChangeSizeAll);
		EventDelegate.Add(toggleSize_S.onChange, OnChangeSizeIndividual);
		EventDelegate.Add(toggleSize_M.onChange, OnChangeSizeIndividual);
		EventDelegate.Add(toggleSize_L.onChange, OnChangeSizeIndividual);
	}

	
	// 名前のエレメントを取得しソート順のボタンを初期化する
	private void InitializeToggleOrder()
	{
		var parentTransform = transform_.FindChild("Sort/sort_order/pos/Table");
		// Both arrays are sized by the number of child rows, and the table below writes indices 0
		// to 11, so the row table needs at least twelve children.
		toggleDrawOrder_ = new UIToggle[parentTransform.childCount];
		DrawOrderType_ = new eSortType[parentTransform.childCount];
		//新しいソートを追加する場合、描画順にソートIDを振り直す
		DrawOrderType_[0] = eSortType.Element;
		// The row index fixes the sort type, so reordering the rows in the scene requires
		// reassigning these entries.
		DrawOrderType_[1] = eSortType.Rarity;
		DrawOrderType_[2] = eSortType.Attack;
		DrawOrderType_[3] = eSortType.Level;
		DrawOrderType_[4] = eSortType.UnitRace;
		DrawOrderType_[5] = eSortType.Weight;
		DrawOrderType_[6] = eSortType.Size;
		DrawOrderType_[7] = eSortType.LSkill;
		DrawOrderType_[8] = eSortType.Skill;
		DrawOrderType_[9] = eSortType.Receive;
		DrawOrderType_[10] = eSortType.Locked;
		DrawOrderType_[11] = eSortType.BonusAttack;

		// Every row's toggle reports changes to OnChangeOrder, which only plays a sound.
		for (int count = 0; count < parentTransform.childCount; count++)
		{
			toggleDrawOrder_[count] = parentTransform.GetChild(count).GetComponent<UIToggle>();
			EventDelegate.Add(toggleDrawOrder_[count].onChange, OnChangeOrder);
		}
		activeOrderIndex_ = 0;
	}

	/// <summary>
	/// Initializes and then hides the panel until AppearMonsterSortPanel shows it.
	/// </summary>
	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();
		gameObject.SetActive(false);
		yield break;
	}

	// 並べ替えボタンを押したとき（ソートをかける順番を変更する）
	private void OnChangeOrder()
	{
		// The sound is gated so that toggles set in code while the panel is opening stay silent.
		if (isPanelAppeared_)
		{
			Sound.Instance.playSe(eSe.b_se32);
		}
	}

	// 属性の「すべて」ボタンが押された時
	private void OnChangeElementAll()
	{
		if (isPanelAppeared_)
		{
			Sound.Instance.playSe(eSe.b_se42);
		}
		
		// Clicking "all" while it is on would turn it off, so it is forced back on; "all" can only
		// be cleared by checking an individual element.
		if(!toggleElementAll_.value) 
		{
			toggleElementAll_.value = true;
		}
		// Checking "all" clears every individual element, so the two states never overlap.
		toggleElementFire_.value = false;
		toggleElementWood_.value = false;
		toggleElementWater_.value = false;
		toggleElementLight_.value = false;
		toggleElementDark_.value = false;				
	}
	
	// 属性の個別ボタンが押された時
	private void OnChangeElementIndividual()
	{
		if( isPanelAppeared_ )
		{
			Sound.Instance.playSe(eSe.b_se42);
		}
		// "All" is on exactly when no individual element is; unchecking the last element re-checks
		// "all".
		toggleElementAll_.value = !(toggleElementFire_.value || 
									toggleElementWood_.value || 
									toggleElementWater_.value || 
									toggleElementLight_.value || 
									toggleElementDark_.value);
	}

	// サイズの「すべて」ボタンが押された時
	private void OnChangeSizeAll()
	{
		if (isPanelAppeared_)
		{
			Sound.Instance.playSe(eSe.b_se42);
		}

		// Same rule as for elements: "all" cannot be switched off directly.
		if(!toggleSizeAll_.value) 
		{
			toggleSizeAll_.value = true;
		}
		toggleSize_S.value = false;
		toggleSize_M.value = false;
		toggleSize_L.value = false;		
		
	}
	
	// サイズの個別ボタンが押された時
	private void OnChangeSizeIndividual()
	{
		if( isPanelAppeared_ )
		{
			Sound.Instance.playSe(eSe.b_se42);
		}

		// "All" turns on when no individual size remains checked.
		toggleSizeAll_.value = !(toggleSize_S.value || toggleSize_M.value || toggleSize_L.value);
	}

	// パネル表示
	public IEnumerator AppearMonsterSortPanel()
	{
		// Plays the open sound directly, because isPanelAppeared_ is still false and the toggle
		// handlers stay silent.
		Sound.Instance.playSe(eSe.s_se5);

		// Input is blocked for the length of the "in" tween.
		Input.enable = false;
		gameObject.SetActive(true);
		
		NGUITweenUtility.Play(tweens_, "in");
		// Runs alongside the tween, so checkbox changes made during opening happen while
		// isPanelAppeared_ is false and play no sound.
		StartCoroutine(SetupCheckBoxMark());
		for (; NGUITweenUtility.IsPlaying(tweens_, "in"); )
		{
			yield return null;
		}
		Input.enable = true;

		// Set only after the tween ends; DisapperMonsterSortPanel and the toggle sounds depend on
		// it.
		isPanelAppeared_ = true;
	}

	// ソートパネルで使うチェックボックスにチェックを入れる。
	private IEnumerator SetupCheckBoxMark()
	{
		// Waits one frame, then turns toggles on to reflect the static masks and sort type. It
		// only ever sets toggles to true. The sort-order row is chosen by casting enumSortType_ to
		// an index, which relies on the enum order matching DrawOrderType_.
		yield return null;
		
		// For example, enumMaskElement_ = 5 (Fire | Water) checks just Fire and Water.
		if ( (enumMaskElement_ & eMaskElement.DrawMaskFire) == eMaskElement.DrawMaskFire )
		{
			toggleElementFire_.value = true;
		}
		if ( (enumMaskElement_ & eMaskElement.DrawMaskWood) == eMaskElement.DrawMaskWood )
		{
			toggleElementWood_.value = true;
		}
		if ( (enumMaskElement_ & eMaskElement.DrawMaskWater) == eMaskElement.DrawMaskWater )
		{
			toggleElementWater_.value = true;
		}
		if ( (enumMaskElement_ & eMaskElement.DrawMaskLight) == eMaskElement.DrawMaskLight )
		{
			toggleElementLight_.value = true;
		}
		if ( (enumMaskElement_ & eMaskElement.DrawMaskDark) == eMaskElement.DrawMaskDark )
		{
			toggleElementDark_.value = true;
		}
		// All five checked is shown as "all" alone, matching what OnChangeElementAll would
		// produce.
		if(toggleElementFire_.value && toggleElementWood_.value && toggleElementWater_.value && toggleElementLight_.value && toggleElementDark_.value)
		{
			toggleElementFire_.value = false;
			toggleElementWood_.value = false;
			toggleElementWater_.value = false;
			toggleElementLight_.value = false;
			toggleElementDark_.value = false;
			toggleElementAll_.value = true;
		}
		
		if ( (enumMaskSize_ & eMaskSize.DrawMask_S) == eMaskSize.DrawMask_S ) 
		{
			toggleSize_S.value = true;
		} 
		if ( (enumMaskSize_ & eMaskSize.DrawMask_M) == eMaskSize.DrawMask_M ) 
		{
			toggleSize_M.value = true;
		} 
		if ( (enumMaskSize_ & eMaskSize.DrawMask_L) == eMaskSize.DrawMask_L ) 
		{
			toggleSize_L.value = true;
		}

		// Likewise, S, M and L together collapse to "all".
		if(toggleSize_S.value && toggleSize_M.value && toggleSize_L.value)
		{
			toggleSize_S.value = false;
			toggleSize_M.value = false;
			toggleSize_L.value = false;
			toggleSizeAll_.value = true;
		}
		
		// 並び順で有効になるチェックボックス
		toggleDrawOrder_[(int)enumSortType_].value = true;		
	}

	// パネル終了
	public IEnumerator DisapperMonsterSortPanel()
	{
		// If the panel is not shown there is nothing to play, and the tweens are not rewound.
		if( !isPanelAppeared_ )
		{
			yield break;
		}

		Input.enable = false;

		// Input stays blocked until the "out" tween finishes.
		NGUITweenUtility.Play(tweens_, "out");
		for (;NGUITweenUtility.IsPlaying(tweens_, "out");)
		{
			yield return null;
		}
		// Rewinding the tweens lets the next "in" play start from its first frame.
		for (int i = 0; i < tweens_.Length; i++)
		{
			tweens_[i].ResetToBeginning();
		}
		Input.enable = true;

		gameObject.SetActive(false);

		isPanelAppeared_ = false;
	}

	// 適用ボタン
	private void OnClick_aplpy_Button()
	{
		// Without a callback the click does nothing, and the static settings stay unchanged.
		if (buttonCB_SortType != null)
		{
			// チェック状態から抽出属性・サイズを組み立てる
			enumMaskElement_ = eMaskElement.DrawMaskNone;
			// Masks are rebuilt from scratch, so only currently checked boxes count.
			enumMaskSize_ = eMaskSize.DrawMaskNone;

			if (toggleElementFire_.value)
			{
				enumMaskElement_ |= eMaskElement.DrawMaskFire;
			}
			if (toggleElementWood_.value)
			{
				enumMaskElement_ |= eMaskElement.DrawMaskWood;
			}
			if (toggleElementWater_.value)
			{
				enumMaskElement_ |= eMaskElement.DrawMaskWater;
			}
			if (toggleElementLight_.value)
			{
				enumMaskElement_ |= eMaskElement.DrawMaskLight;
			}
			if (toggleElementDark_.value)
			{
				enumMaskElement_ |= eMaskElement.DrawMaskDark;
			}
			// "All" overrides the individual bits, for example giving 31 rather than the OR of
			// whatever was checked.
			if (toggleElementAll_.value)
			{
				enumMaskElement_ = eMaskElement.DrawMaskAll;
			}

			if (toggleSize_S.value)
			{
				enumMaskSize_ |= eMaskSize.DrawMask_S;
			}
			if (toggleSize_M.value)
			{
				enumMaskSize_ |= eMaskSize.DrawMask_M;
			}
			if (toggleSize_L.value)
			{
				enumMaskSize_ |= eMaskSize.DrawMask_L;
			}
			if (toggleSizeAll_.value)
			{
				// Same override for size, giving 7.
				enumMaskSize_ = eMaskSize.DrawMaskAll;
			}

			// チェックが入っているソート順を探す
			for (int count = 0; count < toggleDrawOrder_.Length; count++)
			{
				// If several rows report checked the last one wins; if none does, the previous
				// activeOrderIndex_ is kept.
				if (toggleDrawOrder_[count].value)
				{
					activeOrderIndex_ = count;
				}
			}
			// The row index becomes the sort type through the table built in
			// InitializeToggleOrder.
			enumSortType_ = DrawOrderType_[activeOrderIndex_];
			// Stored separately because GetSortNameMessageID indexes the text table by row, not by
			// sort type.
			OrderIndex_ = activeOrderIndex_;

			// Runs after all statics are updated, so the callback sees the new settings.
			buttonCB_SortType.Invoke();
		}
	}

    /// <summary>
    /// 適用ボタンを押した時に実行するメソッドを指定する。
    /// </summary>
    /// <param name="method"></param>
    public void SetButtonCB_ApplyButton(ButtonCB_SortType method)
    {
    	// Replaces any earlier callback; passing null disables the apply button.
    	this.buttonCB_SortType = method;
    }
    /// <summary>
    /// Set through SetButtonCB_ApplyButton and invoked by OnClick_aplpy_Button.
    /// </summary>
    private ButtonCB_SortType buttonCB_SortType = null;
  
	/// <summary>
	/// One entry of a sort result: the key used for ordering, the unit, whether it passed the
	/// filter, and its skill category.
	/// </summary>
	public class SortInfo
	{
		/// <summary>
		/// Concatenated key; only its case-insensitive string order matters.
		/// </summary>
		public string sortName_;
		/// <summary>
		/// The original unit object taken from the input array.
		/// </summary>
		public Param.UserUnit userUnit_;
		/// <summary>
		/// True when the unit passed the element and size filter or is a dummy unit.
		/// </summary>
		public bool isSortOrderClear_;
		/// <summary>
		/// Set only by Sort_Skill and Sort_LSkill; it stays at its default value of 0 for every
		/// other sort.
		/// </summary>
		public int CategoryNum_;
	}

	// 終了
	public override void FinalizeParts()
	{
		// Relies on tweens_ having been filled by Initialize; rewinds every tween and hides the
		// panel without playing the "out" tween.
		for (int i = 0; i < tweens_.Length; i++)
		{
			tweens_[i].ResetToBeginning();
		}
		gameObject.SetActive(false);
	}

}
