/*
 * Filters item-exchange entries by category and provides the panel that chooses that category. The
 * static enumDrawMask_ is shared by all instances and survives between openings. ChangeDrawfilter
 * keeps the entries for which CheckMaskingDrawData matches the incentive's object type against
 * that mask. The panel's four toggles are read only when the apply button is pressed; that sets
 * the mask and closes the panel with its "out" tween. Toggle clicks play a sound only while the
 * panel is fully shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuParts_ItemExchangeSortPanel : MenuPartsBase
{
	/// <summary>
	/// The values are bit flags, but the code only assigns one value at a time and compares with
	/// ==, so the mask always names a single category. DrawMaskNone matches no entry.
	/// </summary>
	public enum eMaskDraw
	{
		DrawMaskNone = 0,
		DrawMask_UNIT	 = (1 << 0),
		DrawMask_CRANE	 = (1 << 1),
		DrawMask_ITEM	 = (1 << 2),
		DrawMask_ALL	 = (1 << 3),
	}

	/// <summary>
	/// Defaults to ALL, and being static, it keeps its last applied value across panels.
	/// </summary>
	static public eMaskDraw enumDrawMask_ = eMaskDraw.DrawMask_ALL;

	/// <summary>
	/// Returns null for null or empty input; otherwise it returns a new array, possibly empty, in
	/// input order. Example: with mask CRANE, entries whose incentives are [unit egg, crane
	/// capsule, bell] yield only the capsule entry.
	/// </summary>
	public static Param_m_exchange_item[] ChangeDrawfilter(Param_m_exchange_item[] mExchangeItems)
	{
		if(mExchangeItems == null || mExchangeItems.Length == 0)
		{
			return null;
		}

		List<Param_m_exchange_item> filterItems = new List<Param_m_exchange_item>();

		foreach(Param_m_exchange_item mItem in mExchangeItems)
		{
			if(CheckMaskingDrawData(enumDrawMask_, mItem))
			{
				filterItems.Add(mItem);
			}
		}

		return filterItems.ToArray();
	}

	/// <summary>
	/// Order of checks: a null entry or an unknown incentive id gives false even under ALL. Then
	/// ALL accepts everything. Otherwise the type group must equal the static enumDrawMask_:
	/// evolution stone, bell and scrap match ITEM, unit egg matches UNIT, and crane capsule matches
	/// CRANE. Any other type appears only under ALL.
	/// </summary>
	private static bool CheckMaskingDrawData(eMaskDraw drawMask, Param_m_exchange_item mExchangeItem)
	{
		if(mExchangeItem == null)
		{
			return false;
		}

		Param_m_incentive mIncentive = MasterData.getIncentiveFromId(mExchangeItem.m_incentive_id);

		if(mIncentive == null)
		{
			return false;
		}

		if(enumDrawMask_ == eMaskDraw.DrawMask_ALL)
		{
			return true;
		}
		else if(
			mIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone ||
			mIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Bell ||
			mIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Scrap
		)
		{
			if(enumDrawMask_ == eMaskDraw.DrawMask_ITEM)
			{
				return true;
			}
			else return false;
		}
		else if(mIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Unit_Egg)
		{
			if(enumDrawMask_ == eMaskDraw.DrawMask_UNIT)
			{
				return true;
			}
			else return false;
		}
		else if(mIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule)
		{
			if(enumDrawMask_ == eMaskDraw.DrawMask_CRANE)
			{
				return true;
			}
			else return false;
		}

		return false;
	}

    private Transform transform_;
    private UITweener[] tweens_;

	private UIToggle toggleAll_;
	private UIToggle toggleUnit_;
	private UIToggle toggleCrane_;
	private UIToggle toggleItems_;
	private UIToggle[] toggleDrawOrder_;

	private bool isPanelAppeared_ = false;

    //-----------------------------------------------------
    //  初期化処理
    //-----------------------------------------------------
	public override void Initialize()
	{
        if (isInit_ == true)
        {
            return;
        }

        transform_ = transform;

		// Only tweeners on this GameObject itself are collected, not those on its children.
		tweens_ = gameObject.GetComponents<UITweener>();

		Utility.setupButton(transform_.FindChild("Sort/aplpy_Button").gameObject, true, eButtonTrigger.Click, this);

		InitializeToggle();

        isInit_ = true;
	}
	
	private void InitializeToggle()
	{
		// The child names do not follow the categories: "L" is the unit checkbox, "N" the crane
		// one and "W" the item one, matching the labels set below.
		toggleAll_ =  transform_.FindChild("Sort/Type_size/all/checkbox").GetComponent<UIToggle>();
		toggleUnit_ = transform_.FindChild("Sort/Type_size/L/checkbox").GetComponent<UIToggle>();
		toggleCrane_ =  transform_.FindChild("Sort/Type_size/N/checkbox").GetComponent<UIToggle>();
		toggleItems_ = transform_.FindChild("Sort/Type_size/W/checkbox").GetComponent<UIToggle>();

		// Clicks only route to the sound handler; the toggle values are read later by
		// OnClick_aplpy_Button.
		EventDelegate.Add(toggleAll_.GetComponent<UIButton>().onClick, new EventDelegate.Callback(OnChangeToggle));
		EventDelegate.Add(toggleUnit_.GetComponent<UIButton>().onClick,  new EventDelegate.Callback(OnChangeToggle));
		EventDelegate.Add(toggleCrane_.GetComponent<UIButton>().onClick, new EventDelegate.Callback(OnChangeToggle));
		EventDelegate.Add(toggleItems_.GetComponent<UIButton>().onClick, new EventDelegate.Callback(OnChangeToggle));

		TextMessage textMessage = TextMessage.Instance;
		SetLabel("Sort/Type_size/all/TypeAll_label",	textMessage.getMessage(4282));
		SetLabel("Sort/Type_size/N/TypeCrane_label",	textMessage.getMessage(4283));
		SetLabel("Sort/Type_size/L/TypeMonster_label",	textMessage.getMessage(4284));
		SetLabel("Sort/Type_size/W/TypeItem_label",		textMessage.getMessage(4285));
		SetLabel("Sort/Sort_label",						textMessage.getMessage(4280));
		SetLabel("Sort/aplpy_Button/apply_label",		textMessage.getMessage(4281));
	}

	private void SetLabel(string path, string setStr)
	{
		// Any SimpleMessageDraw on the label is removed before the label text is set.
		UILabel label = transform_.FindChild(path).GetComponent<UILabel>();

		if(label == null)
		{
			return;
		}

		if(label != null)
		{
			SimpleMessageDraw simpleMessageDraw = label.GetComponent<SimpleMessageDraw>();
			if(simpleMessageDraw != null)
			{
				GameObject.DestroyImmediate(simpleMessageDraw);
			}

			label.text = setStr;
		}
	}

    //-----------------------------------------------------
    //  Partsの生成（起動時）
    //-----------------------------------------------------
    public override IEnumerator InitializeParts(Hashtable args)
    {
        Initialize();
        gameObject.SetActive(false);
        yield break;
    }

	//-----------------------------------------------------
	//  トグルの切り替わりによる音
	//-----------------------------------------------------    
	private void OnChangeToggle()
	{
		// Silent until AppearPanel has finished its "in" tween and again once DisapperPanel
		// completes.
		if(isPanelAppeared_)
		{
			Sound.Instance.playSe(eSe.b_se42, false, 1f);
		}
	}

    //-----------------------------------------------------
    //  生成ポップアップを表示
    //-----------------------------------------------------
    public IEnumerator AppearPanel()
    {
        Sound.Instance.playSe(eSe.s_se5, false, 1f);
        Input.enable = false;
        gameObject.SetActive(true);
        NGUITweenUtility.Play(tweens_, "in");
        while (NGUITweenUtility.IsPlaying(tweens_, "in"))
        {
            yield return null;
        }
        Input.enable = true;

		isPanelAppeared_ = true;
	}

    //-----------------------------------------------------
    //  生成ポップアップを非表示
    //-----------------------------------------------------
    public IEnumerator DisapperPanel()
    {
        Input.enable = false;
        NGUITweenUtility.Play(tweens_, "out");
        while (NGUITweenUtility.IsPlaying(tweens_, "out"))
        {
            yield return null;
        }

		// Resetting after the "out" tween puts the tweens back at their start for the next
		// AppearPanel.
		for(int i = 0; i < tweens_.Length; i++)
		{
			tweens_[i].ResetToBeginning();
		}

        Input.enable = true;
        gameObject.SetActive(false);

		isPanelAppeared_ = false;
	}

    //-----------------------------------------------------
    //  ボタンの挙動設定
    //-----------------------------------------------------
	void OnClick_aplpy_Button()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		// The toggles are checked in the order unit, crane, items, all, and the last checked one
		// wins. For example, unit plus items gives ITEM, and "all" overrides everything. With none
		// checked the mask stays DrawMaskNone, so ChangeDrawfilter then returns an empty array.
		enumDrawMask_ = eMaskDraw.DrawMaskNone;
		if(toggleUnit_.value)  enumDrawMask_ = eMaskDraw.DrawMask_UNIT;
		if(toggleCrane_.value) enumDrawMask_ = eMaskDraw.DrawMask_CRANE;
		if(toggleItems_.value) enumDrawMask_ = eMaskDraw.DrawMask_ITEM;
		if(toggleAll_.value)   enumDrawMask_ = eMaskDraw.DrawMask_ALL;

		// Only the mask is stored here; re-filtering a list is left to whoever calls
		// ChangeDrawfilter.
		StartCoroutine(DisapperPanel());
	}

    //-----------------------------------------------------
    //  終了処理
    //-----------------------------------------------------
    public override void FinalizeParts()
    {
        // Unlike the other parts, tweens are reset but not disabled here.
        for (int i = 0; i < tweens_.Length; ++i)
        {
            tweens_[i].ResetToBeginning();
        }
        gameObject.SetActive(false);
    }
}
