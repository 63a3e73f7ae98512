/*
 * Runs the friend-list sort panel and holds the static sorting code that the friend list reads.
 * Each toggle maps by child index to an eSortType. Pressing apply stores the chosen index in the
 * static enumSortType_ and OrderIndex_, then fires the registered callback.
 * ChangeFriendListSorting reads enumSortType_ to reorder an array of friend data, and
 * GetSortNameMessageID reads OrderIndex_ to pick the label. The skill and leader-skill sorts also
 * fill the static availableSortCategoryId_ and set isSortCategory_ for callers that group the list
 * into sections.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class MenuParts_FriendSortPanel : MenuPartsBase
{
	/// <summary>
	/// Raised after apply has stored the new sort type.
	/// </summary>
	public delegate	void	ButtonCB_SortType();
	#region ・ 変数

	Transform		transform_;
	UITweener[]		tweens_;
	/// <summary>
	/// toggleDrawOrder_ and DrawOrderType_ run in parallel: the toggle at child index i selects
	/// DrawOrderType_[i].
	/// </summary>
	UIToggle[]		toggleDrawOrder_;
	eSortType[]		DrawOrderType_;

	//表示順の「名前」のMessageIDが入っている配列
	static int[] sortOrderNameTextId = new int[]
	{
		7051,	//GUISelect_MonsterSortSelectPanel_TextMonsterRank
		7052,	//GUISelect_MonsterSortSelectPanel_TextMonsterPlayTime
		7053,	//GUISelect_MonsterSortSelectPanel_TextMonsterElement
		7054,	//GUISelect_MonsterSortSelectPanel_TextMonsterRarity
		7055,	//GUISelect_MonsterSortSelectPanel_TextMonsterAttack
		7056,	//GUISelect_MonsterSortSelectPanel_TextMonsterLevel
		7057,	//GUISelect_MonsterSortSelectPanel_TextMonsterUnitRace
		7058,	//GUISelect_MonsterSortSelectPanel_TextMonsterWeight
		7059,	//GUISelect_MonsterSortSelectPanel_TextMonsterSize
		7060,	//GUISelect_MonsterSortSelectPanel_TextMonsterLSkill
		7061,	//GUISelect_MonsterSortSelectPanel_TextMonsterSkill
		7062,	//GUISelect_MonsterSortSelectPanel_TextMonsterLock
		7063	//GUISelect_MonsterSortSelectPanel_TextMonsterBonusHp
	};

	/// <summary>
	/// Values 0 to 12 follow the same order as sortOrderNameTextId and DrawOrderType_, so one index
	/// serves all three. Max has no sort of its own, so ChangeFriendListSorting returns the array
	/// unchanged for it.
	/// </summary>
	public enum eSortType
	{
		UserRank = 0,		// ランク
		PlayTime,			// インストール日
		Element,			// 属性
		Rarity,				// レアリティ
		Attack,
		Level,
		UnitRace,			// 人間型から順
		Weight,				// 重量
		Size,				// 体格
		LSkill,				// リーダースキル
		Skill,				// アクティブスキル
		Locked,					// お気に入り外す
		BonusAttack,		// ボーナス攻撃力

		Max,
	}
	/// <summary>
	/// Static, so the chosen sort outlives the panel being hidden and is shared by every caller of
	/// ChangeFriendListSorting.
	/// </summary>
	public static eSortType		enumSortType_ = eSortType.UserRank;

    /// <summary>
    /// Index of the applied toggle; used only to pick the sort label ID.
    /// </summary>
    static int OrderIndex_ = 0;


	/// <summary>
	/// Set only by the skill and leader-skill sorts, and reset to false by each sort call on a
	/// non-empty array.
	/// </summary>
	public static bool  isSortCategory_ = false;
	public static List<int> availableSortCategoryId_ = new List<int>();
	/// <summary>
	/// Kept between apply presses, so if no toggle is on, the earlier choice is used again.
	/// </summary>
	int activeOrderIndex_;

	ButtonCB_SortType	buttonCB_SortType;

	#endregion
	#region ■ 関数
	
	public static int GetSortNameMessageID()
	{
		// OrderIndex_ starts at 0, so the first label ID is returned until apply is pressed.
		return sortOrderNameTextId[OrderIndex_];
	}


    //・ソートする
    public static Param.FriendData[] ChangeFriendListSorting(Param.FriendData[] userFriend)
    {
        // Null or empty input is returned as it is, and the category flag and list keep what the
        // previous sort left.
        if( userFriend != null && userFriend.Length > 0)
        {
			isSortCategory_ = false;
			if(availableSortCategoryId_.Count > 0)
			{
				availableSortCategoryId_.Clear();
			}
            // Each sort builds a new array with LINQ; OrderBy is stable, so friends with equal
            // keys keep their input order.
            switch(enumSortType_)
            {
            case eSortType.Attack:		return Sort_Attack(userFriend);
			case eSortType.BonusAttack: return Sort_BonusAttack(userFriend);
			case eSortType.Element:		return Sort_Element(userFriend);
            case eSortType.Level:		return Sort_Level(userFriend);
            case eSortType.UnitRace:	return Sort_UnitRace(userFriend);			
			case eSortType.Locked:		return Sort_Locked(userFriend);
			case eSortType.LSkill:		return Sort_LSkill(userFriend);
            case eSortType.PlayTime:	return Sort_PlayTime(userFriend);
            case eSortType.Rarity:		return Sort_Rarity(userFriend);
            case eSortType.Size:		return Sort_Size(userFriend);
            case eSortType.Skill:		return Sort_Skill(userFriend);
            case eSortType.UserRank:	return Sort_UserRank(userFriend);
            case eSortType.Weight:		return Sort_Weight(userFriend);
            }
        }
        return userFriend;
    }

    static Param.FriendData[] Sort_Attack(Param.FriendData[] friends)
    {
        // The key is base attack plus gauge level-up, so 100 + 20 = 120 ranks above 110 + 0 = 110.
        return friends.OrderByDescending( n => (n.friend_unit_base_attack + n.friend_unit_gauge_lvup ) ).ToArray();
    }
    static Param.FriendData[] Sort_Element(Param.FriendData[] friends)
    {
		// Each key lookup goes through master unit data; lower attribute values come first.
		return friends.OrderBy(n => MasterData.getUnitData(n.friend_m_unit_id).attribute).ToArray();
	}
    static Param.FriendData[] Sort_Level(Param.FriendData[] friends)
    {
        return friends.OrderByDescending( n => n.friend_unit_level).ToArray();
    }
    static Param.FriendData[] Sort_UnitRace(Param.FriendData[] friends)
    {
		return friends.OrderBy(n => MasterData.getUnitData(n.friend_m_unit_id).race).ToArray();
    }
    static Param.FriendData[] Sort_PlayTime(Param.FriendData[] friends)
    {
        // Ascending, so friends with fewer play minutes come first.
        return friends.OrderBy( n => n.friend_play_minutes).ToArray();
    }
    static Param.FriendData[] Sort_Relationship(Param.FriendData[] friends)
    {
        return friends.OrderByDescending( n => n.friend_type ).ToArray();
    }
    static Param.FriendData[] Sort_UserRank(Param.FriendData[] friends)
    {
        return friends.OrderByDescending( n => n.friend_rank ).ToArray();
    }
    static Param.FriendData[] Sort_Rarity(Param.FriendData[] friends)
    {
        return friends.OrderByDescending( n => MasterData.getUnitData(n.friend_m_unit_id).rarity ).ToArray();
    }
    static Param.FriendData[] Sort_Size(Param.FriendData[] friends)
    {
        return friends.OrderBy( n => MasterData.getUnitData(n.friend_m_unit_id).size ).ToArray();
    }
    static Param.FriendData[] Sort_Weight(Param.FriendData[] friends)
    {
        return friends.OrderBy( n => MasterData.getUnitData(n.friend_m_unit_id).weight ).ToArray();
    }
    static Param.FriendData[] Sort_Locked(Param.FriendData[] friends)
    {
		return friends.OrderByDescending( n => (n.friend_favorite_flag) ).ToArray();
    }
    static Param.FriendData[] Sort_BonusAttack(Param.FriendData[] friends)
    {
		return friends.OrderByDescending( n => (n.friend_unit_gauge_bonus ) ).ToArray();
    }
    static Param.FriendData[] Sort_Skill(Param.FriendData[] friends)
    {
		isSortCategory_ = true;

		// Sorts descending by the type of the unit's normal skill, found through the unit and then
		// the skill master data.
		Param.FriendData[] sorted_user_units = friends.OrderByDescending(n => MasterData.getUnitSkillData(MasterData.getUnitData(n.friend_m_unit_id).normal_skill_no).skill_type ).ToArray();
		Param_m_unit_skill useBufUnitSkill = null;
		Param_m_unit useBufUnit = null;
		foreach(Param.FriendData user_unit in sorted_user_units)
		{
			useBufUnit = MasterData.getUnitData( user_unit.friend_m_unit_id );
			useBufUnitSkill = MasterData.getUnitSkillData( useBufUnit.normal_skill_no );

			// Adds each distinct skill type once. The units are already in descending type order,
			// so types 3, 3, 2, 1 give the list 3, 2, 1.
			if(!availableSortCategoryId_.Contains(useBufUnitSkill.skill_type))
			{
				availableSortCategoryId_.Add(useBufUnitSkill.skill_type);
			}
		}

		//表示するセクションは降順に並び替え
		availableSortCategoryId_.Sort(
			delegate(int a, int b){
			// Comparing b - a puts larger IDs first, matching the order of the friends.
			return (b-a);
		}
		);
		return sorted_user_units;
    }
    static Param.FriendData[] Sort_LSkill(Param.FriendData[] friends)
    {
		isSortCategory_ = true;
		// Same steps as Sort_Skill, but keyed on the type of the unit's leader skill.
		Param.FriendData[] sorted_user_units = friends.OrderByDescending(n => MasterData.getLeaderSkillData(MasterData.getUnitData(n.friend_m_unit_id).leader_skill_no).skill_type ).ToArray();
		Param_m_leader_skill useBufLeaderSkill = null;
		Param_m_unit useBufUnit = null;
		foreach(Param.FriendData user_unit in sorted_user_units)
		{
			useBufUnit = MasterData.getUnitData( user_unit.friend_m_unit_id );
			useBufLeaderSkill = MasterData.getLeaderSkillData( useBufUnit.leader_skill_no );
			
			if(!availableSortCategoryId_.Contains(useBufLeaderSkill.skill_type))
			{
				availableSortCategoryId_.Add(useBufLeaderSkill.skill_type);
			}
		}
		
		//表示するセクションは降順に並び替え
		availableSortCategoryId_.Sort(
			delegate(int a, int b){
			return (b-a);
		}
		);
		return sorted_user_units;
    }
	
	#endregion
	#region ■ MenuPartsBase override

	public override void	Initialize()
	{
		if(isInit_)		return;

		transform_				= transform;
		tweens_					= gameObject.GetComponents<UITweener>();

		// The apply button sends its click to OnClick_apply_Button.
		Utility.setupButton(	transform_.FindChild("Sort/apply_Button").gameObject,	true,	eButtonTrigger.Click,	this );

		InitializeToggleOrder();

		isInit_		= true;
	}

	void	InitializeToggleOrder()
	{
		Transform		buf = transform_.FindChild("Sort/sort_order/pos/Table");
		toggleDrawOrder_	= new UIToggle[buf.childCount];
		DrawOrderType_		= new eSortType[buf.childCount];

		// Needs at least 13 children under the table, or these writes go out of range. Any extra
		// children keep the default value 0, which is UserRank.
		DrawOrderType_[0]	= eSortType.UserRank;
		DrawOrderType_[1]	= eSortType.PlayTime;
		DrawOrderType_[2]	= eSortType.Element;
		DrawOrderType_[3]	= eSortType.Rarity;
		DrawOrderType_[4]	= eSortType.Attack;
		DrawOrderType_[5]	= eSortType.Level;
		DrawOrderType_[6]	= eSortType.UnitRace;
		DrawOrderType_[7]	= eSortType.Weight;
		DrawOrderType_[8]	= eSortType.Size;
		DrawOrderType_[9]	= eSortType.LSkill;
		DrawOrderType_[10]	= eSortType.Skill;
		DrawOrderType_[11]	= eSortType.Locked;
		DrawOrderType_[12]	= eSortType.BonusAttack;

		for(int i = 0; i < buf.childCount; i++)
		{
			toggleDrawOrder_[i] = buf.GetChild(i).GetComponent<UIToggle>();

			// A toggle click only plays a sound; the selection is read when apply is pressed.
			EventDelegate.Add(toggleDrawOrder_[i].GetComponent<UIButton>().onClick, OnToggleOrderClick);
		}

		activeOrderIndex_ = 0;
	}
	void	OnToggleOrderClick()
	{
		Sound.Instance.playSe( eSe.b_se32 );
	}

	public override IEnumerator	InitializeParts( Hashtable args )
	{
		Initialize();
		// The panel starts hidden, and AppearMonsterSortPanel activates it.
		gameObject.SetActive( false );
		yield break;
	}

	public IEnumerator	AppearMonsterSortPanel()
	{
		Sound.Instance.playSe( eSe.s_se5 );
		// Input is blocked while the "in" tween plays and is turned back on afterwards.
		Input.enable	= false;
		gameObject.SetActive( true );
		NGUITweenUtility.Play( tweens_, "in" );
		while( NGUITweenUtility.IsPlaying(tweens_, "in") )		yield return	null;
		Input.enable	= true;
	}
	public IEnumerator	DisapperMonsterSortPanel()
	{
		Input.enable	= false;
		NGUITweenUtility.Play( tweens_, "out" );
		while( NGUITweenUtility.IsPlaying(tweens_, "out") )		yield return	null;
		// Tweens are rewound before the panel is deactivated, so the next appearance plays from
		// the start.
		for(int i = 0; i < tweens_.Length; i++)		tweens_[i].ResetToBeginning();

		Input.enable	= true;
		gameObject.SetActive( false );
	}

	#endregion
	#region ■ Button CB

	void	OnClick_apply_Button()
	{
		// With no callback registered, apply does nothing, and the choice is not stored.
		if(buttonCB_SortType != null)
		{
			// Scans every toggle and keeps the last one that is on.
			for(int i = 0; i < toggleDrawOrder_.Length; i++)
			{
				if(toggleDrawOrder_[i].value)
				{
					activeOrderIndex_ = i;
				}
			}

			enumSortType_ = DrawOrderType_[activeOrderIndex_];

			// Keeps the label index in step with the sort type, since both arrays share the same
			// order.
			OrderIndex_ = activeOrderIndex_;

			Debug.Log("選択された表示順 = " + enumSortType_);
			buttonCB_SortType();
		}
	}
	#endregion
	#region ■ 外部登録型

	public void	SetButtonCB_ApplyButton( ButtonCB_SortType method )
	{
		buttonCB_SortType	= method;
	}
	#endregion
	#region ■ 廃棄関数

	public override void	FinalizeParts()
	{
		// Rewinds the tweens and hides the panel, leaving it as InitializeParts does.
		for(int i = 0; i < tweens_.Length; i++)		tweens_[i].ResetToBeginning();
		gameObject.SetActive( false );
	}
	#endregion
}
