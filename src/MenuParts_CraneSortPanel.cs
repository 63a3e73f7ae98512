/*
 * Builds and holds the sorted, filtered list of the user's cranes for a crane list screen, and
 * drives the panel whose toggles edit the sort and filter settings. The panel's toggles are read
 * only when its apply button is pressed, which writes the static type mask, arm mask and order
 * index and then calls the registered callback. ChangeCraneIconSorting runs the chosen per-crane
 * helper on every crane; each helper adds one SortCraneData whose string key encodes state, value
 * and id, flags whether the crane passes both masks and counts matches, and the list is then
 * sorted by key. All sort state is static, so it is shared by every panel instance and survives
 * the panel being hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The panel itself is a UI part; the sort logic is static and can be used without an instance.
/// </summary>
public class MenuParts_CraneSortPanel : MenuPartsBase
{
	/// <summary>
	/// アームで並び替えを行う式
	/// </summary>
	public enum eMaskArm
	{
		/// <summary>
		/// Bit flags: a crane's arm kind passes the filter when its bit is set, so DrawMaskAll lets
		/// every arm kind through and DrawMaskNone lets none.
		/// </summary>
		DrawMaskNone = 0,				//!< なし
		DrawMaskN	 = 1 << 0,			//!< N
		DrawMaskL	 = 1 << 1,			//!< L
		DrawMaskW	 = 1 << 2,			//!< W
		DrawMaskAll  = DrawMaskN | DrawMaskL | DrawMaskW,	//!< 全部
	}

	/// <summary>
	/// タイプで並び替えを行う式
	/// </summary>
	public enum eMaskType
	{
		/// <summary>
		/// Bit flags combined with OR; a crane's type passes the filter only when its bit is set in
		/// the current mask.
		/// </summary>
		DrawMaskNone	 = 0,			//!< なし
		DrawMaskBalance	 = 1 << 0,			//!< バランス型
		DrawMaskPower	 = 1 << 1,			//!< 捕獲型
		DrawMaskHP 		 = 1 << 2,			//!< 敵にダメージを与える型
		DrawMaskHeal	 = 1 << 3,			//!< 味方を回復する型
		DrawMaskDefense  = 1 << 4,			//!< 味方を守る型
		DrawMaskWeight 	 = 1 << 5,			//!< お邪魔型
		DrawMaskAll      = DrawMaskBalance | DrawMaskPower | DrawMaskHP | DrawMaskHeal | DrawMaskDefense | DrawMaskWeight,	//!< 全部
	}

	/// <summary>
	/// 並び替え式のindex (orderIndex_): the order of sortActions_ and of the messages from 4320.
	/// </summary>
	public enum eSortIndex
	{
		/// <summary>
		/// Each value is also the child index of its toggle under the sort_order table, because the
		/// apply button stores the checked child's index straight into orderIndex_.
		/// </summary>
		OPERATION_TIME,		//!< レベル
		RARITY,				//!< レア度
		ARM_LENGTH,			//!< アーム
		TOTAL,				//!< タイプ
		HP,					//!< HP
		DEF,				//!< 防御
		HEAL,				//!< 回復
		CATCH,				//!< 捕獲力
		WEIGHT,				//!< 重さ
		SKILL,				//!< スキル
		RECENTLY_GET,		//!< ロック
		UNIT_ID,			//!< 図鑑順
	}

	/// <summary>
	/// One entry per crane, built fresh by the sort helpers on every sort pass.
	/// </summary>
	public class SortCraneData
	{
		/// <summary>
		/// Key compared case-insensitively to order the list; its layout is set by sortName or
		/// sortNameCategory.
		/// </summary>
		public string sortName_;
		public Param.UserCrane userCrane_;
		/// <summary>
		/// True when the crane matched both the type and arm masks at the time the entry was built.
		/// </summary>
		public bool isSortOrderClear_;
		public int status_;
		/// <summary>
		/// Stays -1 unless the type or skill order is in use, where it holds the group the crane
		/// was placed in.
		/// </summary>
		public int categoryNum_;
		
	}

	private Transform transform_;
	/// <summary>
	/// All UITweener components on this object, played by the groups "in" and "out" and rewound
	/// after hiding.
	/// </summary>
	private UITweener[] tweens_;

	private UIToggle toggleTypeAll_;
	private UIToggle toggleTypeBalance_;
	private UIToggle toggleTypePower_;
	private UIToggle toggleTypeHP_;	
	private UIToggle toggleTypeHeal_;
	private UIToggle toggleTypeDefense_;
	private UIToggle toggleTypeWeight_;

	private UIToggle toggleArmAll_;
	private UIToggle toggleArmN_;
	private UIToggle toggleArmL_;
	private UIToggle toggleArmW_;	

	/// <summary>
	/// One toggle per child of the sort_order table, in child order.
	/// </summary>
	private UIToggle[] toggleDrawOrder_;

	/// <summary>
	/// Set by SetButtonCB_ApplyButton; until it is set the apply button does nothing.
	/// </summary>
	private System.Action buttonCB_SortType;

	/// <summary>
	/// Reset to 0 at the start of each sort pass and raised by CheckCraneIconMaskingData for every
	/// crane that passes the masks.
	/// </summary>
	private static int sortOrderCraneNum_ = 0;				//!< クレーン表示数
	public static eMaskType enumMaskType_ = eMaskType.DrawMaskAll;		//!< 絞り込みに使う
	public static eMaskArm enumMaskArm_ = eMaskArm.DrawMaskAll;			//!< 絞り込みに使う
	private static int orderIndex_ = 0;										//!< 並び替え式に使用するindex
	/// <summary>
	/// -1 means no preview is pending; otherwise it holds the index to restore on the next normal
	/// sort.
	/// </summary>
	private static int orderTmpIndex_ = -1;									//!< 並び替え選択でキャンセルが切り替わった場合に使用するindex
	private static List<SortCraneData> sortCraneDatas_ = new List<SortCraneData>();

	/// <summary>
	/// Indexed by orderIndex_, so its order must follow eSortIndex; every helper shares one
	/// signature so a single one can be picked and applied to each crane in turn.
	/// </summary>
	private static System.Action<Param.UserCrane, Param.UserCrane[], int>[] sortActions_ =
	{
		sortLevel,
		sortRarity,
		sortArm,
		sortType,
		sortHP,
		sortDefense,
		sortHeal,
		sortPower,
		sortWeight,
		sortSkill,
		sortLocked,
		sortMasterId
	};

	/// <summary>
	/// Set only in InitializeParts when the args carry the key; nothing in this class sets it back
	/// to false.
	/// </summary>
	private static bool on_tutorial_powercrane_first = false;

	public static SortCraneData[] sortedCraneDatas
	{
		// ToArray returns a new array on each call, but its elements are the same SortCraneData
		// objects held in the list.
		get {return sortCraneDatas_.ToArray();}
	}

	public static System.Action<Param.UserCrane, Param.UserCrane[], int>[] getSortActions
	{
		// Returns the shared array itself, not a copy.
		get {return sortActions_;}
	}

	/// <summary>
	/// 現在絞り込みされているクレーン数
	/// </summary>
	/// <returns></returns>
	public static int GetSortCraneNum(){
		// Only meaningful after a sort pass; it counts the matches from that pass plus any
		// CheckCraneIconMaskingData calls made since.
		return sortOrderCraneNum_;
	}

	/// <summary>
	/// 並び替えに対応するメッセージを渡す
	/// </summary>
	/// <returns></returns>
	public static int GetSortNameMessageID(){
		// 4320 からがメッセージIDの頭になっている
		return 4320 + orderIndex_;
	}

	public static int GetOrderIndex(){
		return orderIndex_;
	}

	/// <summary>
	/// クレーンの並び順を変更
	/// </summary>
	/// <param name="cranes"></param>
	/// <param name="presetCranes"></param>
	/// <param name="targetCraneUid"></param>
	public static void ChangeCraneIconSorting(Param.UserCrane[] cranes, Param.UserCrane[] presetCranes, int targetCraneUid){

		// A null array leaves the previous list, count and index untouched.
		if( cranes != null){
			//何回か呼び出すと始めからやり直す
			sortOrderCraneNum_ = 0;
			sortCraneDatas_.Clear();
			
			//並び替え選択画面からキャンセル選択で切り替わった場合のindex修正
			if( orderTmpIndex_ > -1){
				orderIndex_ = orderTmpIndex_;
				orderTmpIndex_ = -1;
			}
			
			// orderIndex_ is used as is here, so it must already lie between 0 and 11. Each helper
			// call appends one entry, so entries stay in input order until the sort below.
			System.Action<Param.UserCrane, Param.UserCrane[], int> sortAction = getSortActions[orderIndex_];
			foreach(Param.UserCrane crane in cranes)
			{
				sortAction(crane, presetCranes, targetCraneUid);
			}
			/// 優先キューを追加
			if (on_tutorial_powercrane_first) {
				// Cranes whose master id is 5 get "5" put in front of their key; every other key
				// begins with "m", so these form their own group, which ordinary culture ordering
				// places before letters.
				List<SortCraneData> powercrane_list = sortCraneDatas_.FindAll ((a) => {
					return (a.userCrane_.m_crane_id == 5);
				});
				
				foreach (SortCraneData powercrane in powercrane_list) {
					powercrane.sortName_ = "5"+powercrane.sortName_;
				}
			}
			
			// Case-insensitive, culture-aware compare of the keys. The state prefixes m0, m1 and
			// m2 put the target crane first, then preset cranes, then the rest, each group ordered
			// by value and then by id.
			sortCraneDatas_.Sort(
				delegate(SortCraneData a, SortCraneData b)
				{
					return string.Compare(a.sortName_, b.sortName_, true);
				}
			);
		}
	}

	/// <summary>
	/// クレーンの並び順を変更
	/// 並び替え選択の仕様のため、判定処理を直前のものと置き替え
	/// </summary>
	/// <param name="cranes"></param>
	/// <param name="presetCranes"></param>
	/// <param name="targetCraneUid"></param>
	public static void ChangeCraneIconSorting(Param.UserCrane[] cranes, Param.UserCrane[] presetCranes, int targetCraneUid, int tmpOrderIdx){
		// An out-of-range index returns without touching the list, count, masks or saved index.
		if( tmpOrderIdx >= sortActions_.Length || tmpOrderIdx < 0)
			return;
		
		if( cranes != null){
			
			//何回か呼び出すと始めからやり直す
			sortCraneDatas_.Clear();
			sortOrderCraneNum_ = 0;

			//一時的にフィルターを入れない
			eMaskType tmpTypeMask = enumMaskType_;
			eMaskArm tmpArmMask = enumMaskArm_;

			enumMaskType_ = eMaskType.DrawMaskAll;
			enumMaskArm_ = eMaskArm.DrawMaskAll;

			//Indexはキャンセルが押された際の動きとして元に戻すように記録
			orderTmpIndex_ = orderIndex_;
			orderIndex_ = tmpOrderIdx;

			//フィルターをかけていない状態での比較は必要ないので一時的に無効化
			System.Action<Param.UserCrane, Param.UserCrane[], int> sortAction = getSortActions[orderIndex_];
			foreach(Param.UserCrane crane in cranes)
			{
				sortAction(crane, presetCranes, targetCraneUid);
			}
			// Unlike the first overload, no tutorial prefix is added before sorting.
			sortCraneDatas_.Sort(
				delegate(SortCraneData a, SortCraneData b)
				{
					return string.Compare(a.sortName_, b.sortName_, true);
				}
			);

			//フィルターを元に戻すように記録
			enumMaskType_ = tmpTypeMask;
			enumMaskArm_ = tmpArmMask;
		}
	}

	//レベルで並び替え
	private static void sortLevel(Param.UserCrane crane, Param.UserCrane[] usingCranes, int targetUid)
	{
		// Level sorts high to low because sortName inverts the value: within one state, lv 30
		// yields 999969 and lv 5 yields 999994, so the first key sorts ahead.
		SortCraneData sortData = new SortCraneData();
		sortData.userCrane_ = crane;
		sortData.sortName_ = sortName(crane.lv, crane.m_crane_id, getStateUserCrane(crane, usingCranes, targetUid));
		sortData.isSortOrderClear_ = CheckCraneIconMaskingData(crane);
		sortData.categoryNum_ = -1;
		sortCraneDatas_.Add(sortData);
	}

	//クレーンの種類で並び替え
	private static void sortRarity(Param.UserCrane crane, Param.UserCrane[] usingCranes, int targetUid)
	{
		SortCraneData sortData = new SortCraneData();
		sortData.userCrane_ = crane;
		// Rarity comes from master data, highest first; the crane id breaks ties.
		sortData.sortName_ = sortName(MasterData.getCraneData(crane.m_crane_id).crane_rarity, crane.m_crane_id, getStateUserCrane(crane, usingCranes, targetUid));
		sortData.isSortOrderClear_ = CheckCraneIconMaskingData(crane);
		sortData.categoryNum_ = -1;
		sortCraneDatas_.Add(sortData);
	}

	//アーム設定で並び替え
	private static void sortArm(Param.UserCrane crane, Param.UserCrane[] usingCranes, int targetUid)
	{
		SortCraneData sortData = new SortCraneData();
		sortData.userCrane_ = crane;
		// Arm type value from master data, larger value first.
		sortData.sortName_ = sortName(MasterData.getCraneData(crane.m_crane_id).crane_arm_type, crane.m_crane_id, getStateUserCrane(crane, usingCranes, targetUid));
		sortData.isSortOrderClear_ = CheckCraneIconMaskingData(crane);
		sortData.categoryNum_ = -1;
		sortCraneDatas_.Add(sortData);
	}

	//クレーンの属性で並び替え
	private static void sortType(Param.UserCrane crane, Param.UserCrane[] usingCranes, int targetUid)
	{
		SortCraneData sortData = new SortCraneData();
		Param_m_crane data = MasterData.getCraneData(crane.m_crane_id);

		sortData.userCrane_ = crane;
		// Groups by crane_type minus one as a three-digit category placed ahead of the state
		// digit, so cranes are grouped by type before target, preset or other. The value segment
		// equals the category, leaving the id to order cranes within a group. Example: crane_type
		// 3, a preset crane, id 12 gives m0021_00002_00012.
		sortData.sortName_ = sortNameCategory(data.crane_type - 1, crane.m_crane_id, getStateUserCrane(crane, usingCranes, targetUid),(data.crane_type - 1), true);
		sortData.isSortOrderClear_ = CheckCraneIconMaskingData(crane);
		sortData.categoryNum_ = data.crane_type - 1;
		sortCraneDatas_.Add(sortData);
	}

	//クレーンのHPで並び替え
	private static void sortHP(Param.UserCrane crane, Param.UserCrane[] usingCranes, int targetUid)
	{
		SortCraneData sortData = new SortCraneData();
		Param_m_crane data = MasterData.getCraneData(crane.m_crane_id);
		
		sortData.userCrane_ = crane;
		// The stat at the crane's level from CalcUserCraneParam plus the crane's own extend bonus,
		// highest first; the defense, heal, catch and weight helpers follow the same pattern.
		sortData.sortName_ = sortName(GetServer_UserCraneMng.CalcUserCraneParam(crane.lv, data).calced_hp + crane.extend_hp, 
		                              crane.m_crane_id, getStateUserCrane(crane, usingCranes, targetUid));
		sortData.isSortOrderClear_ = CheckCraneIconMaskingData(crane);
		sortData.categoryNum_ = -1;
		sortCraneDatas_.Add(sortData);
	}

	//クレーンの防御で並び替え
	private static void sortDefense(Param.UserCrane crane, Param.UserCrane[] usingCranes, int targetUid)
	{
		SortCraneData sortData = new SortCraneData();
		Param_m_crane data = MasterData.getCraneData(crane.m_crane_id);
		
		sortData.userCrane_ = crane;
		sortData.sortName_ = sortName(GetServer_UserCraneMng.CalcUserCraneParam(crane.lv, data).calced_def + crane.extend_def, 
		                              crane.m_crane_id, getStateUserCrane(crane, usingCranes, targetUid));
		sortData.isSortOrderClear_ = CheckCraneIconMaskingData(crane);
		sortData.categoryNum_ = -1;
		sortCraneDatas_.Add(sortData);
	}

	//クレーンの回復で並び替え
	private static void sortHeal(Param.UserCrane crane, Param.UserCrane[] usingCranes, int targetUid)
	{
		SortCraneData sortData = new SortCraneData();
		Param_m_crane data = MasterData.getCraneData(crane.m_crane_id);
		
		sortData.userCrane_ = crane;
		sortData.sortName_ = sortName(GetServer_UserCraneMng.CalcUserCraneParam(crane.lv, data).calced_recovery + crane.extend_recovery, 
		                              crane.m_crane_id, getStateUserCrane(crane, usingCranes, targetUid));
		sortData.isSortOrderClear_ = CheckCraneIconMaskingData(crane);
		sortData.categoryNum_ = -1;
		sortCraneDatas_.Add(sortData);
	}

	//クレーンの攻撃で並び替え
	private static void sortPower(Param.UserCrane crane, Param.UserCrane[] usingCranes, int targetUid)
	{
		SortCraneData sortData = new SortCraneData();
		Param_m_crane data = MasterData.getCraneData(crane.m_crane_id);
		
		sortData.userCrane_ = crane;
		// Pairs calced_power with extend_catch.
		sortData.sortName_ = sortName(GetServer_UserCraneMng.CalcUserCraneParam(crane.lv, data).calced_power + crane.extend_catch, 
		                              crane.m_crane_id, getStateUserCrane(crane, usingCranes, targetUid));
		sortData.isSortOrderClear_ = CheckCraneIconMaskingData(crane);
		sortData.categoryNum_ = -1;
		sortCraneDatas_.Add(sortData);
	}

	//クレーンの妨害で並び替え
	private static void sortWeight(Param.UserCrane crane, Param.UserCrane[] usingCranes, int targetUid)
	{
		SortCraneData sortData = new SortCraneData();
		Param_m_crane data = MasterData.getCraneData(crane.m_crane_id);
		
		sortData.userCrane_ = crane;
		sortData.sortName_ = sortName(GetServer_UserCraneMng.CalcUserCraneParam(crane.lv, data).calced_weight + crane.extend_weight, 
		                              crane.m_crane_id, getStateUserCrane(crane, usingCranes, targetUid));
		sortData.isSortOrderClear_ = CheckCraneIconMaskingData(crane);
		sortData.categoryNum_ = -1;
		sortCraneDatas_.Add(sortData);
	}

	private static void sortSkill(Param.UserCrane crane, Param.UserCrane[] usingCranes, int targetUid)
	{
		SortCraneData sortData = new SortCraneData();
		Param_m_crane data = MasterData.getCraneData(crane.m_crane_id);
		// The skill type of the crane's skill from master data; 0 is mapped to 999 so those cranes
		// form a category after every lower skill type, since categories compare as three-digit
		// numbers.
		int skillSortType = MasterData.getCraneSkillData(data.m_crane_skill_id).skill_type;
		if( skillSortType == 0)
			skillSortType = 999;

		sortData.userCrane_ = crane;
		sortData.categoryNum_ = skillSortType;
		// Unlike sortType this passes no ascending flag, so the value segment is 999999 minus the
		// skill type; it is the same for the whole category, so the id still decides the order
		// within it.
		sortData.sortName_ = sortNameCategory(skillSortType, crane.m_crane_id, getStateUserCrane(crane, usingCranes, targetUid), sortData.categoryNum_);
		sortData.isSortOrderClear_ = CheckCraneIconMaskingData(crane);
		sortCraneDatas_.Add(sortData);
	}
	//ロックしているか見る
	private static void sortLocked(Param.UserCrane crane, Param.UserCrane[] usingCranes, int targetUid)
	{
		SortCraneData sortData = new SortCraneData();
		sortData.userCrane_ = crane;
		// The lock value is inverted like the other values, so a larger is_lock sorts first.
		sortData.sortName_ = sortName(crane.is_lock, crane.m_crane_id, getStateUserCrane(crane, usingCranes, targetUid));
		sortData.isSortOrderClear_ = CheckCraneIconMaskingData(crane);
		sortData.categoryNum_ = -1;
		sortCraneDatas_.Add(sortData);
	}
	
	//図鑑並び
	private static void sortMasterId(Param.UserCrane crane, Param.UserCrane[] usingCranes, int targetUid)
	{
		SortCraneData sortData = new SortCraneData();
		sortData.userCrane_ = crane;
		// Ascending by master id with the id segment fixed at 00000, so within a state group
		// cranes follow master-data order.
		sortData.sortName_ = sortName(crane.m_crane_id, 0, getStateUserCrane(crane, usingCranes, targetUid), true);
		sortData.isSortOrderClear_ = CheckCraneIconMaskingData(crane);
		sortData.categoryNum_ = -1;
		sortCraneDatas_.Add(sortData);
	}

	/// <summary>
	/// Builds "m" + state + "_" + value + "_" + id, padding value and id to at least five digits so
	/// that numbers of the same width compare in numeric order. Unless ascending, value becomes
	/// 999999 minus value, which reverses the order: state 2, value 120, id 7 gives
	/// m2_999879_00007.
	/// </summary>
	private static string sortName(int value, int id, int state, bool ascendingOrder = false)
	{
		if (!ascendingOrder) {
			value = 999999 - value;
		}
		return "m" + state.ToString() + "_" + value.ToString("D5") + "_" + id.ToString("D5");
	}
	/// <summary>
	/// Same layout, with categoryNum as three digits placed right after "m" and before the state
	/// digit, so the category outranks the state.
	/// </summary>
	private static string sortNameCategory(int value, int id, int state, int categoryNum, bool ascendingOrder = false)
	{
		if (!ascendingOrder) {
			value = 999999 - value;
		}
		return "m"+ categoryNum.ToString("D3") + state.ToString() + "_" + value.ToString("D5") + "_" + id.ToString("D5");
	}

	/// <summary>
	/// Returns 0 for the crane whose id equals a positive targetUid, 1 for a crane found by id in
	/// usingCranes, and 2 otherwise or for a null crane. The target check comes first, so a crane
	/// that is both target and preset gets 0.
	/// </summary>
	private static int getStateUserCrane(Param.UserCrane currentCrane, Param.UserCrane[] usingCranes, int targetUid)
	{
		if( currentCrane == null ){
			return 2;
		}
		if(targetUid > 0 && currentCrane.id == targetUid)
		{
			return 0;
		}
		else if(usingCranes != null && usingCranes.Length > 0)
		{
			foreach(Param.UserCrane usingCrane in usingCranes)
			{
				if(usingCrane.id == currentCrane.id)
				{
					return 1;
				}
			}
		}

		return 2;
	}

	/// <summary>
	/// 現在の条件に沿っているかチェックし、アイコンに付けるべきピン等の情報を返す
	/// </summary>
	/// <param name="crane"></param>
	/// <returns></returns>
	public static bool CheckCraneIconMaskingData( Param.UserCrane crane ){
		// nullが渡されることがあるらしい…？
		if( crane == null ){
			return false;
		}
		// A missing master record makes the crane fail the filter and leaves the count unchanged.
		Param_m_crane m_crane = MasterData.getCraneData(crane.m_crane_id);
		
		bool typeMask = false;
		bool armMask = false;
		if( m_crane == null )
			return false;
		
		// phpでは Enum(0 ~ 5) と Enum(1 ~ 6) で分けられているらしい…
		// C#ではObjectへのキャストが必要になるので()を付けています
		CommonDefine.Crane_Type type = (CommonDefine.Crane_Type)m_crane.crane_type;
		// A crane's type passes when its bit is set in enumMaskType_; a type value outside the six
		// handled kinds never passes.
		if(type == CommonDefine.Crane_Type.Crane_Type_Balance && ((int)enumMaskType_ & (int)eMaskType.DrawMaskBalance) > 0)
			typeMask = true;
		if(type == CommonDefine.Crane_Type.Crane_Type_Power   && ((int)enumMaskType_ & (int)eMaskType.DrawMaskPower) > 0)
			typeMask = true;
		if(type == CommonDefine.Crane_Type.Crane_Type_Hp      && ((int)enumMaskType_ & (int)eMaskType.DrawMaskHP) > 0)
			typeMask = true;
		if(type == CommonDefine.Crane_Type.Crane_Type_Heal    && ((int)enumMaskType_ & (int)eMaskType.DrawMaskHeal) > 0)
			typeMask = true;
		if(type == CommonDefine.Crane_Type.Crane_Type_Defense && ((int)enumMaskType_ & (int)eMaskType.DrawMaskDefense) > 0)
			typeMask = true;
		if(type == CommonDefine.Crane_Type.Crane_Type_Weight  && ((int)enumMaskType_ & (int)eMaskType.DrawMaskWeight) > 0)
			typeMask = true;
		
		CommonDefine.Crane_Arm_Type armtype = (CommonDefine.Crane_Arm_Type)m_crane.crane_arm_type;
		// Same test for arms: only the normal, long and wide kinds can pass, each through its own
		// bit.
		if(armtype == CommonDefine.Crane_Arm_Type.Crane_Arm_Type_Normal && ((int)enumMaskArm_ & (int)eMaskArm.DrawMaskN) > 0)
			armMask = true;
		if(armtype == CommonDefine.Crane_Arm_Type.Crane_Arm_Type_Long   && ((int)enumMaskArm_ & (int)eMaskArm.DrawMaskL) > 0)
			armMask = true;
		if(armtype == CommonDefine.Crane_Arm_Type.Crane_Arm_Type_Wide   && ((int)enumMaskArm_ & (int)eMaskArm.DrawMaskW) > 0)
			armMask = true;
		
		bool matchesFilter = false;
		// Counting happens here, so every call with a matching crane raises sortOrderCraneNum_,
		// whether or not it is part of a sort pass.
		if(typeMask && armMask){
			sortOrderCraneNum_++;
			matchesFilter = true;
		}
		return matchesFilter;
	}

	/// <summary>
	/// Guarded by isInit_, so the lookups and event registrations happen once per instance even
	/// when InitializeParts runs again.
	/// </summary>
	public override void Initialize()
	{
		if(isInit_)
		{
			return;
		}

		transform_ = this.transform;
		tweens_ = this.gameObject.GetComponents<UITweener>();

		Utility.setupButton(transform_.Find("Sort/aplpy_Button").gameObject, true, eButtonTrigger.Click, this);
		
		InitializeToggleType();
		InitializeToggleArm();
		InitializeToggleOrder();

		isInit_ = true;
	}
	
	private void InitializeToggleType()
	{
		toggleTypeAll_ = transform_.Find("Sort/select_Type/All/checkbox").GetComponent<UIToggle>();
		toggleTypeBalance_ = transform_.Find("Sort/select_Type/Balance/checkbox").GetComponent<UIToggle>();
		toggleTypePower_ = transform_.Find("Sort/select_Type/Power/checkbox").GetComponent<UIToggle>();
		toggleTypeHP_ = transform_.Find("Sort/select_Type/HP/checkbox").GetComponent<UIToggle>();
		toggleTypeHeal_ = transform_.Find("Sort/select_Type/Heal/checkbox").GetComponent<UIToggle>();
		toggleTypeDefense_ = transform_.Find("Sort/select_Type/Def/checkbox").GetComponent<UIToggle>();
		toggleTypeWeight_ = transform_.Find("Sort/select_Type/Weight/checkbox").GetComponent<UIToggle>();

		// The change handlers keep All on exactly when no single type is on; the click handlers
		// only play a sound.
		EventDelegate.Add(toggleTypeAll_.onChange, OnChangeTypeAll);
		EventDelegate.Add(toggleTypeBalance_.onChange, OnChangeTypeIndividual);
		EventDelegate.Add(toggleTypePower_.onChange, OnChangeTypeIndividual);
		EventDelegate.Add(toggleTypeHP_.onChange, OnChangeTypeIndividual);
		EventDelegate.Add(toggleTypeHeal_.onChange, OnChangeTypeIndividual);
		EventDelegate.Add(toggleTypeDefense_.onChange, OnChangeTypeIndividual);
		EventDelegate.Add(toggleTypeWeight_.onChange, OnChangeTypeIndividual);
		
		EventDelegate.Add(toggleTypeAll_.GetComponent<UIButton>().onClick, OnToggleClick);
		EventDelegate.Add(toggleTypeBalance_.GetComponent<UIButton>().onClick, OnToggleClick);
		EventDelegate.Add(toggleTypePower_.GetComponent<UIButton>().onClick, OnToggleClick);
		EventDelegate.Add(toggleTypeHP_.GetComponent<UIButton>().onClick, OnToggleClick);
		EventDelegate.Add(toggleTypeHeal_.GetComponent<UIButton>().onClick, OnToggleClick);
		EventDelegate.Add(toggleTypeDefense_.GetComponent<UIButton>().onClick, OnToggleClick);
		EventDelegate.Add(toggleTypeWeight_.GetComponent<UIButton>().onClick, OnToggleClick);
	}

	private void InitializeToggleArm()
	{
		toggleArmAll_ = transform_.Find("Sort/select_size/all/checkbox").GetComponent<UIToggle>();
		toggleArmN_ = transform_.Find("Sort/select_size/N/checkbox").GetComponent<UIToggle>();
		toggleArmL_ = transform_.Find("Sort/select_size/L/checkbox").GetComponent<UIToggle>();
		toggleArmW_ = transform_.Find("Sort/select_size/W/checkbox").GetComponent<UIToggle>();
		EventDelegate.Add(toggleArmAll_.onChange, OnChangeArmAll);
		EventDelegate.Add(toggleArmN_.onChange, OnChangeArmIndividual);
		EventDelegate.Add(toggleArmL_.onChange, OnChangeArmIndividual);
		EventDelegate.Add(toggleArmW_.onChange, OnChangeArmIndividual);
		
		EventDelegate.Add(toggleArmAll_.GetComponent<UIButton>().onClick, OnToggleClick);
		EventDelegate.Add(toggleArmN_.GetComponent<UIButton>().onClick, OnToggleClick);
		EventDelegate.Add(toggleArmL_.GetComponent<UIButton>().onClick, OnToggleClick);
		EventDelegate.Add(toggleArmW_.GetComponent<UIButton>().onClick, OnToggleClick);
	}

	private void InitializeToggleOrder()
	{
		Transform table = transform_.Find("Sort/sort_order/pos/Table");
		// The array is sized from the table's children, and only the toggle whose index equals
		// orderIndex_ starts checked; this happens once, at first initialization.
		toggleDrawOrder_ = new UIToggle[table.childCount];
		for(int i=0;i<table.childCount;++i)
		{
			toggleDrawOrder_[i] = table.GetChild(i).GetComponent<UIToggle>();
			toggleDrawOrder_[i].value = (i == orderIndex_);
			EventDelegate.Add(toggleDrawOrder_[i].GetComponent<UIButton>().onClick, OnToggleTypeClick);
		}
	}
	
	private void OnToggleClick()
	{
		Sound.Instance.playSe(eSe.b_se42);
	}

	private void OnToggleTypeClick()
	{
		Sound.Instance.playSe(eSe.b_se32);
	}

	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();

		// Only the key's presence matters; its value is ignored. The panel is then hidden until
		// AppearMonsterSortPanel shows it.
		if (args.ContainsKey("on_tutorial_powercrane_first"))
			on_tutorial_powercrane_first = true;

		this.gameObject.SetActive(false);		
		yield break;
	}
	
	private void OnChangeTypeAll()
	{
		// Checking All clears every single type, and because this handler also sets All back on,
		// All cannot be unchecked by clicking it directly.
		toggleTypeAll_.value = true;
		toggleTypeBalance_.value = false;
		toggleTypePower_.value = false;
		toggleTypeHP_.value = false;
		toggleTypeHeal_.value = false;
		toggleTypeDefense_.value = false;
		toggleTypeWeight_.value = false;
	}
	
	private void OnChangeTypeIndividual()
	{
		// All turns on when the last single type is cleared and off as soon as any is checked; for
		// example, checking Heal alone leaves All off.
		toggleTypeAll_.value = !(toggleTypeBalance_.value || toggleTypePower_.value || 
		                      toggleTypeHP_.value || toggleTypeHeal_.value || toggleTypeDefense_.value || toggleTypeWeight_.value);
	}
	
	private void OnChangeArmAll()
	{
		toggleArmAll_.value = true;
		toggleArmN_.value = false;
		toggleArmL_.value = false;
		toggleArmW_.value = false;
	}
	
	private void OnChangeArmIndividual()
	{
		// Same rule for arms: All is on only while N, L and W are all off.
		toggleArmAll_.value = !(toggleArmN_.value || toggleArmL_.value || toggleArmW_.value);
	}

	#region Animation
	public IEnumerator AppearMonsterSortPanel()
	{
		Sound.Instance.playSe(eSe.s_se5);
		
		// Input stays disabled while the "in" tweens play, so taps cannot reach the panel
		// mid-animation; it is enabled again once no tween in that group is playing.
		Input.enable = false;
		
		this.gameObject.SetActive(true);
		
		NGUITweenUtility.Play(tweens_, "in");
		
		while(NGUITweenUtility.IsPlaying(tweens_,"in"))
		{
			yield return null;
		}
		
		Input.enable = true;
	}
	
	public IEnumerator DisapperMonsterSortPanel()
	{
		// Returns at once if the panel is already hidden, leaving Input untouched.
		if(!this.gameObject.activeSelf)
		{
			yield break;
		}
		
		Input.enable = false;
		
		NGUITweenUtility.Play(tweens_, "out");
		
		while(NGUITweenUtility.IsPlaying(tweens_,"out"))
		{
			yield return null;
		}
		
		// Tweens are rewound before hiding so the next appear plays from the start.
		foreach(UITweener tween in tweens_)
		{
			tween.ResetToBeginning();
		}
		
		Input.enable = true;
		this.gameObject.SetActive(false);
		
	}
	#endregion

	private void OnClick_aplpy_Button()
	{
		// Without a registered callback the click is ignored entirely, so masks and order stay as
		// they were.
		if(buttonCB_SortType != null)
		{
			Sound.Instance.playSe(eSe.c_se1);

			//並び替え判定
			enumMaskType_ = eMaskType.DrawMaskNone;
			enumMaskArm_ = eMaskArm.DrawMaskNone;

			if(toggleTypeBalance_.value)
				enumMaskType_ |= eMaskType.DrawMaskBalance;
			if(toggleTypePower_.value)
				enumMaskType_ |= eMaskType.DrawMaskPower;
			if(toggleTypeHP_.value)
				enumMaskType_ |= eMaskType.DrawMaskHP;	
			if(toggleTypeHeal_.value)
				enumMaskType_ |= eMaskType.DrawMaskHeal;
			if(toggleTypeDefense_.value)
				enumMaskType_ |= eMaskType.DrawMaskDefense;
			if(toggleTypeWeight_.value)
				enumMaskType_ |= eMaskType.DrawMaskWeight;

			if(toggleTypeAll_.value)
				enumMaskType_ = eMaskType.DrawMaskAll;
			
			// Same for arms; enumMaskArm_ was cleared above.
			if(toggleArmN_.value)
				enumMaskArm_ |= eMaskArm.DrawMaskN;
			if(toggleArmL_.value)
				enumMaskArm_ |= eMaskArm.DrawMaskL;
			if(toggleArmW_.value)
				enumMaskArm_ |= eMaskArm.DrawMaskW;	
			if(toggleArmAll_.value)
				enumMaskArm_ = eMaskArm.DrawMaskAll;

			// If several order toggles are on, the highest index wins; if none is on, orderIndex_
			// keeps its value. Nothing here re-sorts, and the callback runs only after the state
			// is written.
			for(int i=0;i<toggleDrawOrder_.Length;++i)
			{
				if(toggleDrawOrder_[i].value)
				{
					orderIndex_ = i;
				}
			}
			buttonCB_SortType();
		}
	}
	
	/// <summary>
	/// Replaces any earlier callback.
	/// </summary>
	public void SetButtonCB_ApplyButton(System.Action method)
	{
		buttonCB_SortType = method;
	}
	
	public override void FinalizeParts()
	{
		// Rewinds the tweens and hides the panel without playing the out animation.
		foreach(UITweener tween in tweens_)
		{
			tween.ResetToBeginning();
		}
		
		this.gameObject.SetActive(false);
	}
}
