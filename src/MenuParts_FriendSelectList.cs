/*
 * Drives the friend menu's selection list: three tappable entries whose clicks are passed to
 * callbacks set by the owning screen, plus "new" badges showing unchecked counts from local save
 * data. Initialize caches child objects and must run first. InitializeParts calls it, sets the
 * badges, moves the panel to x = 9999 and waits for input to be enabled. StartFriendListSelect and
 * EndFriendListSelect then play the "in" and "out" tween groups, hiding the scroll bar sprites
 * while they run. FinalizeParts rewinds the tweens.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_FriendSelectList : MenuPartsBase
{
	/// <summary>
	/// Parameterless callback type for the three entries; while a callback is null, a click only
	/// writes its log line.
	/// </summary>
	public delegate	void	ButtonCB();

	#region ・ 変数

	Transform		transform_;
	UIScrollView	listScrollView_;
	UISprite[]		spriteScrollBar_;
	ButtonCB		buttonCB_FriendList;
	ButtonCB		buttonCB_FriendApprovalList;
	ButtonCB		buttonCB_FriendSearch;
	UITweener[]		uiTweens_;
	GameObject		objButton_FriendList_;
	GameObject		objButton_FriendApprovalList_;
	GameObject		objButton_FriendSearch_;
	GameObject		objFriendListIconNew_;
	GameObject		objFriendApprovalIconNew_;
	UILabel			labelFriendListIconNew_;
	UILabel			labelFriendApprovalIconNew_;

	#endregion
	#region ■ MenuPartsBase override

	public override void	Initialize()
	{
		// Runs once; later calls, including the one from InitializeParts, return before any lookup
		// is repeated.
		if(isInit_)		return;

		transform_				= transform;
		listScrollView_			= transform_.FindChild("ScrollView").GetComponent<UIScrollView>();
		spriteScrollBar_		= transform_.FindChild("ScrollBar").GetComponentsInChildren<UISprite>();

		uiTweens_				= NGUITweenUtility.GetTweeners( transform_ );
		// Tweens start disabled so nothing animates before StartFriendListSelect plays the "in"
		// group.
		for(int i = 0;  i < uiTweens_.Length; i++)	uiTweens_[i].enabled	= false;
		
		InitializeButton();

		// The badges sit under the same button children that InitializeButton looks up, so these
		// paths must match that hierarchy.
		objFriendListIconNew_ = transform_.FindChild("ScrollView/Draggable/01_List_tip/new").gameObject;
		labelFriendListIconNew_ = objFriendListIconNew_.transform.FindChild("Label").GetComponent<UILabel>();

		objFriendApprovalIconNew_ = transform_.FindChild("ScrollView/Draggable/02_Request_tip/new").gameObject;
		labelFriendApprovalIconNew_ = objFriendApprovalIconNew_.transform.FindChild("Label").GetComponent<UILabel>();
		isInit_		= true;
	}

	public override IEnumerator	InitializeParts( Hashtable args )
	{
		Initialize();
        // A count above zero shows the badge with the number (3 shows "3"); zero or a negative
        // count hides it.
        int new_friend_num = LocalSaveData.Instance.no_checked_friend_num_;
        if (0 < new_friend_num)
        {
            objFriendListIconNew_.SetActive(true);
            labelFriendListIconNew_.text = new_friend_num.ToString();
        }
        else
        {
            objFriendListIconNew_.SetActive(false);
        }

        int new_approval_num = LocalSaveData.Instance.no_checked_approval_friend_num;
        if (0 < new_approval_num)
        {
            objFriendApprovalIconNew_.SetActive(true);
            labelFriendApprovalIconNew_.text = new_approval_num.ToString();
        }
        else
        {
            objFriendApprovalIconNew_.SetActive(false);
        }

		// Moves the panel to x = 9999 and halts its tweens, so it stays there until the slide-in
		// plays.
		transform_.localPosition	= new Vector3( 9999.0f, 0.0f, 0.0f );
		NGUITweenUtility.Stop( uiTweens_ );

		while( !Input.enable )		yield return	0;
	}

	void	InitializeButton()
	{
		objButton_FriendList_			= transform_.FindChild("ScrollView/Draggable/01_List_tip").gameObject;
		objButton_FriendApprovalList_	= transform_.FindChild("ScrollView/Draggable/02_Request_tip").gameObject;
		objButton_FriendSearch_			= transform_.FindChild("ScrollView/Draggable/03_Search_tip").gameObject;

		// Each button sends its click to this component; the OnClick_ handlers below carry the
		// same child object names.
		Utility.setupButton(	objButton_FriendList_,				true,	eButtonTrigger.Click,	this );
		Utility.setupButton(	objButton_FriendApprovalList_,		true,	eButtonTrigger.Click,	this );
		Utility.setupButton(	objButton_FriendSearch_,			true,	eButtonTrigger.Click,	this );
	}

	#endregion
	#region ■ 汎用関数
	// ●スライドイン
	IEnumerator	StartFriendSelectListSlideInAnimation()
	{
		// Scrolls the list back to its start so every slide-in shows the first entry.
		listScrollView_.ResetPosition();
		for(int i = 0; i < spriteScrollBar_.Length; i++)	spriteScrollBar_[i].enabled	= false;

		// Resume undoes the Stop issued in InitializeParts before the "in" group plays; the
		// coroutine waits for it to finish before the scroll bar is shown again.
		NGUITweenUtility.Resume( uiTweens_, "in" );
		NGUITweenUtility.Play( uiTweens_, "in" );

		while( NGUITweenUtility.IsPlaying( uiTweens_, "in" ) )		yield return	null;
		for(int i = 0; i < spriteScrollBar_.Length; i++)	spriteScrollBar_[i].enabled	= true;
	}

	IEnumerator	EndFriendListSelectSlideOutAnimation()
	{
		for(int i = 0; i < spriteScrollBar_.Length; i++)	spriteScrollBar_[i].enabled	= false;
		// Input stays disabled for the whole "out" tween; the scroll bar sprites stay hidden until
		// the next slide-in turns them back on.
		Input.enable = false;
		NGUITweenUtility.Play( uiTweens_, "out" );
		while( NGUITweenUtility.IsPlaying( uiTweens_, "out" ) )		yield return	null;

		Input.enable = true;
	}
	#endregion
	#region ■ 呼び出し用

	// ●画面開始している
	public IEnumerator	StartFriendListSelect()
	{
		yield return	StartCoroutine( StartFriendSelectListSlideInAnimation() );
	}

	// ●終了する
	public IEnumerator	EndFriendListSelect()
	{
		yield return	StartCoroutine( EndFriendListSelectSlideOutAnimation() );
	}
	#endregion
	#region ■ Button CallBack

	/// <summary>
	/// Each handler logs, then calls its registered callback only if one is set.
	/// </summary>
	void	OnClick_01_List_tip()
	{
		Debug.Log("師弟リスト 押された");
		if(buttonCB_FriendList != null)		buttonCB_FriendList();
	}
	void	OnClick_02_Request_tip()
	{
		Debug.Log("承認待ち 押された");
		if(buttonCB_FriendApprovalList != null)		buttonCB_FriendApprovalList();
	}

	void	OnClick_03_Search_tip()
	{
		Debug.Log("友達検索 押された");
		if(buttonCB_FriendSearch != null)		buttonCB_FriendSearch();
	}
	#endregion
	#region ■ 外部登録用関数

	/// <summary>
	/// Each setter replaces any earlier callback; passing null makes the entry do nothing beyond
	/// logging.
	/// </summary>
	public void	SetButtonCB_FriendList(ButtonCB method)
	{
		buttonCB_FriendList		= method;
	}
	public void	SetButtonCB_FriendApproval(ButtonCB method)
	{
		buttonCB_FriendApprovalList		= method;
	}
	public void	SetButtonCB_FriendSearch(ButtonCB method)
	{
		buttonCB_FriendSearch			= method;
	}
	#endregion
	#region ■ 廃棄する
	// ●廃棄する
	public override void	FinalizeParts()
	{
		// Rewinds every tween so the next slide-in starts from its first frame.
		for(int i = 0; i < uiTweens_.Length; i++)	uiTweens_[i].ResetToBeginning();
	}
	#endregion
}
