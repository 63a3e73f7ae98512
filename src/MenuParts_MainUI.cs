/*
 * Builds and runs the main menu's top and bottom bars: it loads the menu prefab, finds its sub
 * windows, navigation buttons, badge icons and scrolling info label, and routes each button press
 * through a replaceable callback. The default callbacks ask the MenuManager for a menu transition.
 * Each press first checks whether the feature is closed, then animates the bottom button, plays a
 * sound and invokes the callback. Initialize must run before any other member because it fills
 * every field they read. It also starts two endless coroutines: one polls Escape every frame, and
 * one refreshes event badges and closed marks once a second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuParts_MainUI : MenuPartsBase
{
	/// <summary>
	/// Parameterless callback type; one per button is stored in the buttonCB_ fields, replaced
	/// through the SetButtonCB_ methods and invoked by the OnClick_ handlers.
	/// </summary>
	public delegate	void	ButtonCB();

	/// <summary>
	/// Marquee pacing for the info label, in local units per second (negative values move left) and
	/// in seconds of pause. The fast slide-in is followed by a 2.0 s pause, and the slow scroll-out
	/// by a 1.5 s pause before the loop repeats.
	/// </summary>
	const float	SCREEN_INFO_SLIDE_IN_SPEED = -1500.0f;
	const float	SCREEN_INFO_SLIDE_IN_START_TIME = 1.5f;
	const float	SCREEN_INFO_SLIDE_OUT_SPEED = -40.0f;
	const float	SCREEN_INFO_SLIDE_OUT_START_TIME = 2.0f;

	/// <summary>
	/// The values double as indices into ButtonName, buttonList_, uiButtonTweener_ and
	/// event_icon_objs, so the order must match the ButtonName array in Initialize; Max is the
	/// button count and also means "no button" for nowButtonTweener_.
	/// </summary>
	public enum eButton
	{
		Home = 0,
		Quest,
		Monster,
		Base,
		Shop,
		Gacha,
		Friend,

		SubWindowBack,
		SubWindowBackQuest,
		SubWindowBackDig,

		Max
	};

	private	MenuManager		menuManager_;

	private ButtonCB buttonCB_HomeButton;
	private ButtonCB buttonCB_QuestButton;	
	private ButtonCB buttonCB_MonsterButton;	
	private ButtonCB buttonCB_BaseButton;	
	private ButtonCB buttonCB_ShopButton;	
	private ButtonCB buttonCB_GachaButton;	
	private ButtonCB buttonCB_FriendButton;
	private ButtonCB buttonCB_SubWondowBackButton;

	private GameObject objSubWindow_;
	private UILabel SubWindowLabel_;

	private GameObject objSubTitleWindow_;
	private UILabel SubTitleWindowLabel_;

	private GameObject objSubDigWindow_;
	private UILabel SubDigWindowLabel_;

	private GameObject objRankingGroupWindow_;
	private UILabel rankingGroupWindowlabel_;

	private GameObject objSubWindowQuest_;
	private UILabel SubTitleQuestLabel_;

	private GameObject	objUITopRoot_;
	private GameObject	objUIUnderRoot_;

	/// <summary>
	/// One tweener array per button index, from Home (0) through SubWindowBackQuest (8), indexed by
	/// (int)eButton.
	/// </summary>
	private UITweener[][] uiButtonTweener_;
	/// <summary>
	/// Bottom button whose "active" tween was last resumed; Max means none, and OnMenuChange resets
	/// it to Max on returning Home.
	/// </summary>
	eButton nowButtonTweener_ = eButton.Max;

	private GameObject	objHomeButton_HomeIcon_;
	private GameObject	objHomeButton_MenuIcon_;
	private GameObject	objHomeButton_HomeIconBG_;
	private GameObject	objHomeButton_MenuIconBG_;

	private UITweener[] tweenHomeIcon_;
	private UITweener[] tweenMenuIcon_;
	private UITweener[]	tweenHomeIconBG_;
	private UITweener[]	tweenMenuIconBG_;

	private GameObject baseIconRankinglabelObj_ = null;		// ランキング受け取り済み表示(最前線基地アイコン)用

	/// <summary>
	/// Only element 0 is used afterwards: its transform is the root for every FindChild path in
	/// Initialize.
	/// </summary>
	private string[] useMenuParts_ =	new string[] {
											"Prefabs/GUI/Menu/panel_MainMenu",
										};

	
	private Transform transIncentiveGet_;

	private UILabel		labelScreenInfo_;
	private Transform	transScreenInfo_;

	private Vector3	screenInfoInitPos_;

	/// <summary>
	/// Pixel width of the info label, cached by SetScreenInfo; UpdateScreenInfoLastPart uses it to
	/// decide when the text has scrolled fully past the left edge.
	/// </summary>
	int		screenInfotextWidthLength;

	/// <summary>
	/// Child object names looked up under each button; SetEventIconEnable shows at most one of them
	/// per button.
	/// </summary>
	readonly string[] EventIconName = new string[]
	{
		"new",
		"Event_bg",
		"Guerilla_bg",
	};
	
	/// <summary>
	/// Keyed by (int)eButton for Home through SubWindowBack (0–7); each inner dictionary holds only
	/// the badge children actually found under that button.
	/// </summary>
	private Dictionary<int, Dictionary<string, GameObject>> event_icon_objs = new Dictionary<int, Dictionary<string, GameObject>>();

	List<UIButton> buttonList_ = new List<UIButton>( 10 );

	/// <summary>
	/// Set when the first UpdateIcons starts, so any later start exits at once and only one polling
	/// loop runs.
	/// </summary>
	bool on_update_icons = false;

	public ButtonCB getButtonCB_SubWondowBackButton { get { return buttonCB_SubWondowBackButton; } }

	public void Initialize( MenuManager mManager )
	{
		menuManager_ = mManager;

		//メニューパーツをインスタンス化してトランスフォームを設定
		GameObject[] allObj = new GameObject[useMenuParts_.Length];	
		for( int i=0; i<useMenuParts_.Length ; i++ ) {
			// The "(Clone)" suffix is stripped so the instance keeps the prefab's name.
			allObj[i] = Instantiate (Resources.Load( useMenuParts_[i] )) as GameObject;
			Utility.setParent(allObj[i], this.transform, true);
			allObj[i].name = allObj[i].name.Replace("(Clone)", string.Empty);
		}

		Transform rootTrans = allObj[0].transform;

		// Each window is switched on only while its label is fetched and then switched off, so
		// every sub window starts hidden.
		objSubWindow_ = rootTrans.FindChild("Top/Sub_Window").gameObject;
		objSubWindow_.SetActive(true);
		SubWindowLabel_ = objSubWindow_.transform.FindChild ("SubTitle_Label").gameObject.GetComponent<UILabel>();
		objSubWindow_.SetActive(false);

		objSubTitleWindow_ = rootTrans.FindChild("Top/Sub_Title_Window").gameObject;
		objSubTitleWindow_.SetActive(true);
		SubTitleWindowLabel_ = objSubTitleWindow_.transform.FindChild ("SubTitle_Label").gameObject.GetComponent<UILabel>();
		objSubTitleWindow_.SetActive(false);

		objSubDigWindow_ = rootTrans.FindChild("Top/Sub_Dig_Window").gameObject;
		SubDigWindowLabel_ = objSubDigWindow_.transform.FindChild ("SubTitle_Label").gameObject.GetComponent<UILabel>();
		objSubDigWindow_.SetActive(false);

		objSubWindowQuest_ = rootTrans.FindChild("Top/Sub_Quest_Window").gameObject;
		objSubWindowQuest_.SetActive(true);
		SubTitleQuestLabel_ = objSubWindowQuest_.transform.FindChild ("SubTitle_Label").GetComponent<UILabel> ();
		objSubWindowQuest_.SetActive(false);

		objRankingGroupWindow_ = rootTrans.FindChild("Top/Sub_Group_Window").gameObject;
		objRankingGroupWindow_.gameObject.SetActive(true);
		rankingGroupWindowlabel_ = objRankingGroupWindow_.transform.FindChild ("Rank_Window/MyRank_Label").GetComponent<UILabel> ();
		objRankingGroupWindow_.gameObject.SetActive(false);

		// Ranking badge on the base button starts hidden; other code can show it.
		baseIconRankinglabelObj_ = rootTrans.FindChild( "Under/BaseButton/Icon_Base/Icon_Ranking" ).gameObject;
		if( baseIconRankinglabelObj_ != null ){
			baseIconRankinglabelObj_.SetActive( false );
		}

		objUITopRoot_ = rootTrans.FindChild( "Top" ).gameObject;
		objUIUnderRoot_ = rootTrans.FindChild( "Under" ).gameObject;
		
		// ボタンの初期化
		string[] ButtonName = new string[] {
											"Top/HomeButton",					// eButton.Home,
		 									"Under/QuestButton",				// eButton.Quest,
											"Under/MonsterButton",				// eButton.Monster,
											"Under/BaseButton",					// eButton.Base,
											"Under/ShopButton",					// eButton.Shop,
											"Under/GachaButton",				// eButton.Gacha,
											"Under/MissionButton",				// eButton.Friend
											"Top/Sub_Window/BackButton",		// eButton.SubWindowBack,
											"Top/Sub_Quest_Window/BackButton",	// eButton.SubWindowBackQuest,
											"Top/Sub_Dig_Window/BackButton",	// eButton.SubWindowBackDig,
											};
		
		// Relies on ButtonName[i] naming the object for eButton value i; there are exactly 10
		// paths for the 10 values below Max.
		for ( int i=0; i<(int)eButton.Max; ++i )
		{
			buttonList_.Add(rootTrans.FindChild( ButtonName[i] ).gameObject.GetComponent<UIButton>() );
			Utility.setupButton( buttonList_[i].gameObject, true, eButtonTrigger.Click, this );
		}

		//------------------------------------
		//アニメーション
		uiButtonTweener_ = new UITweener[ButtonName.Length-1][]; //戻るボタン分は-1しとく
		for ( int i=0; i<uiButtonTweener_.Length; ++i )
		{
			uiButtonTweener_[i] = NGUITweenUtility.GetTweeners( buttonList_[i].transform, "" );
		}

		//homeボタンのみ別処理
		objHomeButton_HomeIcon_ = buttonList_[(int)eButton.Home].transform.FindChild( "Icon_Home" ).gameObject;		
		objHomeButton_MenuIcon_ = buttonList_[(int)eButton.Home].transform.FindChild( "Icon_menu" ).gameObject;	
		objHomeButton_HomeIconBG_ = buttonList_[(int)eButton.Home].transform.FindChild("Background").gameObject;
		objHomeButton_MenuIconBG_ = buttonList_[(int)eButton.Home].transform.FindChild ("Background_m").gameObject;

		// The menu icon is on only while its tweeners are fetched, then hidden, so the home icon
		// shows first; all four tween sets are disabled so nothing moves until
		// StartHomeIconAnimation plays them.
		objHomeButton_MenuIcon_.SetActive(true);
		tweenMenuIcon_ = NGUITweenUtility.GetTweeners(objHomeButton_MenuIcon_, "");
		tweenHomeIcon_ = NGUITweenUtility.GetTweeners( objHomeButton_HomeIcon_, "");
		tweenMenuIconBG_ = NGUITweenUtility.GetTweeners(objHomeButton_MenuIconBG_, "");
		tweenHomeIconBG_ = NGUITweenUtility.GetTweeners(objHomeButton_HomeIconBG_, "");

		//HomeBtn のアニメーションを停止
		objHomeButton_MenuIcon_.SetActive(false);
		for(int i=0; i<tweenHomeIcon_.Length; i++ ) {
			tweenHomeIcon_[i].enabled = false;
		}
		for(int i=0; i<tweenMenuIcon_.Length; i++ ) {
			tweenMenuIcon_[i].enabled = false;
		}
		for(int i=0; i<tweenHomeIconBG_.Length; i++ ) {
			tweenHomeIconBG_[i].enabled = false;
		}
		for(int i=0; i<tweenMenuIconBG_.Length; i++ ) {
			tweenMenuIconBG_[i].enabled = false;
		}
		//------------------------------------

		transIncentiveGet_ = rootTrans.FindChild("Top/Up_Background/Anchor_Get");

		SetTransitionThrough( true );

		// Default behaviours; OnMenuChange later swaps the Home callback between the home
		// transition and the menu-list transition.
		SetButtonCB_HomeButton( new ButtonCB( Button_HomeDefaultFunc ) );
		SetButtonCB_QuestButton( new ButtonCB( Button_QuestDefaultFunc ) );
		SetButtonCB_MonsterButton( new ButtonCB( Button_MonsterDefaultFunc ) );
		SetButtonCB_BaseButton( new ButtonCB( Button_BaseDefaultFunc ) );
		SetButtonCB_ShopButton( new ButtonCB( Button_ShopDefaultFunc ) );
		SetButtonCB_GachaButton( new ButtonCB( Button_GachaDefaultFunc ) );
		SetButtonCB_FriendButton( new ButtonCB( Button_FriendDefaultFunc ) );
		SetButtonCB_SubWindowButton( new ButtonCB( Button_SubWindowBackDefaultFunc ) );

		//--------------------
		//画面下部のスクリーンインフォ

		labelScreenInfo_ = rootTrans.FindChild("Under/Info_Panel/Info_Label").GetComponent<UILabel>();

		transScreenInfo_ = this.labelScreenInfo_.transform;

		// Only y and z of this start position are reused by the marquee; x is recomputed from the
		// panel width on every pass.
		screenInfoInitPos_ = transScreenInfo_.localPosition;

		//--------
		//ボタンごとのイベントアイコンを取得
		for( int i=0; i<ButtonName.Length-2; ++i )
		{
			var obj_list = new Dictionary<string, GameObject>();

			//--------
			for( int k=0; k<EventIconName.Length; ++k )
			{
				var trans = rootTrans.FindChild( ButtonName[i] + "/" + EventIconName[k] );

				// A button without a given badge child just lacks that key, so its dictionary may
				// be empty.
				if( trans == null )
				{
					continue;
				}

				obj_list.Add( EventIconName[k], trans.gameObject );
			}

			event_icon_objs.Add( i, obj_list );
		}

		// Closed marks are applied once here and then again on every pass of UpdateIcons.
		this.ResetClosedMark();
		//--------

		StartCoroutine( CoroutineUpdate() );

		//--------
		StartCoroutine( this.UpdateIcons() );
	}

	//--------------------
	IEnumerator UpdateIcons()
	{
		// Guard so that repeated starts cannot run parallel polling loops.
		if( on_update_icons )
		{
			yield break;
		}
		
		on_update_icons = true;

		while( true )
		{
			//--------
			var home_data	= GetServer_EventInfoMng.GetEventInfoData();

			// When the event info or its event_data is null, badges keep their previous state for
			// this pass; only ResetClosedMark still runs.
			if( home_data != null )
			{
				var event_data = home_data.event_data;

				if( event_data != null )
				{
					// ギルド バトル
					if( System.Array.Exists( event_data, a => ( a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Quest_Guerrilla ) && GetServer_EventInfoMng.isinEvent( a ) ) )
					{
						SetEventIconEnable( eButton.Quest, "Guerilla_bg" );
					}
					else if( System.Array.Exists( event_data, a => ( a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Quest_Dropup || a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Quest_Present || a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Quest_Spaned ) && GetServer_EventInfoMng.isinEvent( a ) ) )
					{
						SetEventIconEnable( eButton.Quest, "new" );
					}
					else
					{
						// An empty name matches no key, so SetEventIconEnable hides every badge on
						// the button.
						SetEventIconEnable( eButton.Quest, string.Empty );
					}

					// スペシャルルーム
					if( System.Array.Exists( event_data, a => ( a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Powerup_Greatsccess ) && GetServer_EventInfoMng.isinEvent( a ) ) )
					{
						SetEventIconEnable( eButton.Monster, "new" );
					}
					else
					{
						SetEventIconEnable( eButton.Monster, string.Empty );
					}

					// 闘技場バトル
					if( System.Array.Exists( event_data, a => ( a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Colosseum_Ranking_Guerrilla ) && GetServer_EventInfoMng.isinEvent( a ) ) )
					{
						SetEventIconEnable( eButton.Base, "Guerilla_bg" );
					}
					else if( System.Array.Exists( event_data, a => ( a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Cranelab_Belldown || a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Cranelab_Scrapdown || a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Cranelab_Mix_Belldown || a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Mine_Costdown || a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Mine_Dropup || a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Mine_Present || a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Mine_Spaned || a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Colosseum_Ranking || a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Mine_Daily ) && GetServer_EventInfoMng.isinEvent( a ) ) )
					{
						SetEventIconEnable( eButton.Base, "new" );
					}
					else
					{
						SetEventIconEnable( eButton.Base, string.Empty );
					}

					// コインガシャ
					if( System.Array.Exists( event_data, a => ( a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Shop_Corestone_Bonus ) && GetServer_EventInfoMng.isinEvent( a ) ) )
					{
						SetEventIconEnable( eButton.Shop, "new" );
					}
					else
					{
						SetEventIconEnable( eButton.Shop, string.Empty );
					}

					// ガシャ
					if( System.Array.Exists( event_data, a => ( a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Gacha_Crane_Special || a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Gacha_Unit_Special ) && GetServer_EventInfoMng.isinEvent( a ) ) )
					{
						SetEventIconEnable( eButton.Gacha, "new" );
					}
					else
					{
						SetEventIconEnable( eButton.Gacha, string.Empty );
					}

				}
			}

			//--------
			this.ResetClosedMark();

			// Polls once per second with no exit condition; the loop lasts as long as this
			// component's coroutines run.
			yield return new WaitForSeconds( 1f );
		}
	}

	/// <summary>
	/// Yields first, so the Escape check runs once per frame. Every listed condition must pass
	/// before the back callback fires.
	/// </summary>
	IEnumerator CoroutineUpdate()
	{
		while (true)
		{
			yield return null;

			// ESC で前の画面に戻ります
			if (!Input.GetKeyDown(KeyCode.Escape))
			{
				continue;
			}
			if ( !Input.enable )
			{
				continue;
			}
			// Escape acts only while one of the three windows with a back button is open; the
			// plain title window does not count.
			if (!objSubWindow_.activeSelf && !objSubWindowQuest_.activeSelf && !objSubDigWindow_.activeSelf )
			{
				continue;
			}
			if ( Tutorial.Instance.isActive() )
			{
				continue;
			}
			// 通信エラーウィンドウが出ているならそっちを閉じることを優先する.
			if( CommErrorWindow.Instance.isOpen() == true && CommErrorWindow.Instance.closeWindowFromOutside() == false )
			{
				continue;
			}

			// Same sound and callback as a tap on the on-screen back button.
			if (buttonCB_SubWondowBackButton != null)
			{
				Sound.Instance.playSe( eSe.c_se2 );
				buttonCB_SubWondowBackButton.Invoke();
			}
		}
	}

	//====================
	public GameObject GetSubWindowObject()
	{
		return objSubWindow_;
	}
	public UILabel GetSubWindowLabel()
	{
		return SubWindowLabel_;
	}

	//==========
	public GameObject GetSubTitleWindowObject()
	{
		return objSubTitleWindow_;
	}
	/// <summary>
	/// Toggles the plain sub window and always hides the quest window, so at most one of the two
	/// stays visible.
	/// </summary>
	public void SetSubTitleWindowActive(bool flg)
	{
		objSubWindow_.SetActive(flg);
		objSubWindowQuest_.SetActive(false);
	}
	/// <summary>
	/// Mirror of SetSubTitleWindowActive: it hides the plain sub window and toggles the quest
	/// window.
	/// </summary>
	public void SetSubTitleWindowQuestActive(bool flg)
	{
		objSubWindow_.SetActive(false);
		objSubWindowQuest_.SetActive(flg);
	}
	public UILabel GetSubTitleWindowLabel()
	{
		return SubTitleWindowLabel_;
	}
	public void SetSubTitleText(int messageID){
		SetSubTitleText(TextMessage.Instance.getMessage(messageID));
	}
	/// <summary>
	/// The text goes into every currently active title window; if none is active it is dropped. The
	/// dig window is never written here, because ShowSubDigWindowObject sets its text.
	/// </summary>
	public void SetSubTitleText(string str)
	{
		if( objSubWindow_.activeSelf )
		{
			SubWindowLabel_.text = str;
		}

		if( objSubWindowQuest_.activeSelf )
		{
			SubTitleQuestLabel_.text = str;
		}

		if( objSubTitleWindow_.activeSelf )
		{
			SubTitleWindowLabel_.text = str;
		}		
	}

	//==========
	public void ShowSubDigWindowObject(bool bShow, string msg)
	{
		objSubDigWindow_.SetActive(bShow);

		// A null or empty message keeps whatever text the dig label already had.
		if (bShow == true && !string.IsNullOrEmpty(msg)) {
			SubDigWindowLabel_.text = msg;
		}
	}

	//==========
	public void SetEnableRankingGroupWindow( bool flg )
	{
		// Both ranking setters are no-ops when Initialize has not assigned their target.
		if( objRankingGroupWindow_ == null){
			return;
		}
		objRankingGroupWindow_.SetActive(flg);
	}
	public void SetRankingGroupText(string str)
	{
		if( rankingGroupWindowlabel_ == null)
		{
			return;
		}
		rankingGroupWindowlabel_.text = str;
	}

	//============================
	// 標準のボタンの挙動定義
	//============================
	//==========
	void Button_HomeDefaultFunc()
	{
		// The home, quest and base defaults also close the plain sub window before requesting the
		// transition.
		objSubWindow_.SetActive(false);
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask );
	}
	void Button_HomeButtonMenuDefaultFunc()
	{
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuListSelect, null, FadeMng.eType.AllMask);
	}

	//==========
	void Button_QuestDefaultFunc()
	{
		objSubWindow_.SetActive(false);
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.SelectArea, null, FadeMng.eType.AllMask );
	}

	//==========
	void Button_MonsterDefaultFunc()
	{
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.MonsterListSelect, null, FadeMng.eType.AllMask );
	}

	//==========
	void Button_BaseDefaultFunc()
	{
		objSubWindow_.SetActive(false);
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.SelectBaseArea, null, FadeMng.eType.AllMask );
	}

	//==========
	void Button_ShopDefaultFunc()
	{
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.ShopListSelect, null, FadeMng.eType.AllMask );
	}

	//==========
	void Button_GachaDefaultFunc()
	{
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.GachaListSelect, null, FadeMng.eType.AllMask );
	}

	//==========
	void Button_FriendDefaultFunc()
	{
		StartCoroutine( OnButton_MissionRoutine() );

	}

	/// <summary>
	/// Mission data is fetched before the mission list opens, unless that list is already the
	/// current menu.
	/// </summary>
	IEnumerator OnButton_MissionRoutine()
	{
		if( menuManager_.GetNowMenu() != MenuManager.eMenuType.MissionList )
		{
			// Input is disabled for the whole server request so no other button can start a
			// transition meanwhile.
			Input.enable = false;
			yield return StartCoroutine( GetServer_UserMissionMng.GetServer_UserMIssion( false ) );
			Input.enable = true;
		}
		
		// The transition is requested even when the current menu is already MissionList.
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.MissionList, null, FadeMng.eType.AllMask );
	}

	//==========
	void Button_SubWindowBackDefaultFunc()
	{
		objSubWindow_.SetActive(false);
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask );
	}

	//============================
	// ボタンコールバック(trigger setting できないボタンはD&Dで設定)
	//============================
	//==========
	public void OnClick_HomeButton()
	{
		if (buttonCB_HomeButton != null)
		{
			Sound.Instance.playSe( eSe.c_se1 );
			buttonCB_HomeButton.Invoke();			
		}
	}

	//==========
	public void OnClick_QuestButton()
	{
		// A closed feature gets the error sound and the closed-function window, and its callback
		// and tween are skipped; the other bottom buttons follow the same pattern.
		if( ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Quest) ){
			Sound.Instance.playSe( eSe.c_se2 );
			ClosedFuncWindow.Instance.openAndCloseWait();
		}
		else if (buttonCB_QuestButton != null)
		{
			EnableButtonTweenAnimation(eButton.Quest);
			Sound.Instance.playSe( eSe.c_se1 );
			buttonCB_QuestButton.Invoke();
		
		}
	}

	//==========
	public void OnClick_MonsterButton()
	{
		if( ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Team) ){
			Sound.Instance.playSe( eSe.c_se2 );
			ClosedFuncWindow.Instance.openAndCloseWait();
		}
		else if (buttonCB_MonsterButton != null)
		{
			Sound.Instance.playSe( eSe.c_se1 );
			EnableButtonTweenAnimation(eButton.Monster);
			buttonCB_MonsterButton.Invoke();
		}
	}

	//==========
	public void OnClick_BaseButton()
	{
		if( ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Base) ){
			Sound.Instance.playSe( eSe.c_se2 );
			ClosedFuncWindow.Instance.openAndCloseWait();
		}
		else if (buttonCB_BaseButton != null)
		{
			Sound.Instance.playSe( eSe.c_se1 );
			EnableButtonTweenAnimation(eButton.Base);
			buttonCB_BaseButton.Invoke();
		}
	}

	//==========
	public void OnClick_ShopButton()
	{
		if( ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Shop) ){
			Sound.Instance.playSe( eSe.c_se2 );
			ClosedFuncWindow.Instance.openAndCloseWait();
		}
		else if (buttonCB_ShopButton != null)
		{
			Sound.Instance.playSe( eSe.c_se1 );
			EnableButtonTweenAnimation(eButton.Shop);
			buttonCB_ShopButton.Invoke();
		}
	}

	//==========
	public void OnClick_GachaButton()
	{	
		if( ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Gacha) ){
			Sound.Instance.playSe( eSe.c_se2 );
			ClosedFuncWindow.Instance.openAndCloseWait();
		}
		else if (buttonCB_GachaButton != null)
		{
			Sound.Instance.playSe( eSe.c_se1 );
			EnableButtonTweenAnimation(eButton.Gacha);
			buttonCB_GachaButton.Invoke();
		}
	}

	//==========
	public void OnClick_MissionButton()
	{
		if( ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Friend) ){
			Sound.Instance.playSe( eSe.c_se2 );
			ClosedFuncWindow.Instance.openAndCloseWait();
		}
		else if (buttonCB_FriendButton != null)
		{
			Sound.Instance.playSe( eSe.c_se1 );
			EnableButtonTweenAnimation( eButton.Friend );
			buttonCB_FriendButton.Invoke();
		}
	}

	//==========
	public void OnClick_BackButton()
	{
		if (buttonCB_SubWondowBackButton != null)
		{
			Sound.Instance.playSe( eSe.c_se2 );
			buttonCB_SubWondowBackButton.Invoke();
		}
	}

	//==========
	public void SetButtonCB_HomeButton( ButtonCB method ) 
	{
		buttonCB_HomeButton = method;
	}
	public void SetButtonCB_QuestButton( ButtonCB method ) 
	{
		buttonCB_QuestButton = method;
	}
	public void SetButtonCB_MonsterButton( ButtonCB method ) 
	{
		buttonCB_MonsterButton = method;
	}
	public void SetButtonCB_BaseButton( ButtonCB method ) 
	{
		buttonCB_BaseButton = method; 
	}
	public void SetButtonCB_ShopButton( ButtonCB method )
	{
		buttonCB_ShopButton = method;
	}
	public void SetButtonCB_GachaButton( ButtonCB method ) 
	{
		buttonCB_GachaButton = method;
	}
	public void SetButtonCB_FriendButton( ButtonCB method ) 
	{
		buttonCB_FriendButton = method;
	}
	public void SetButtonCB_SubWindowButton( ButtonCB method )
	{
		buttonCB_SubWondowBackButton = method; 
	}

	/// <summary>
	/// Turning off the collider stops clicks; each UIButton component on the object is also set to
	/// Normal or Disabled, passing bImmediate through to the state change.
	/// </summary>
	public void setButtonEnable(bool bEnable, bool bImmediate) {
		foreach(UIButton b in buttonList_) {
			b.collider.enabled = bEnable;

			foreach(var buttonColor in b.GetComponents<UIButton>()) {
				buttonColor.SetState(bEnable ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, bImmediate);
			}
		}
	}


	//========================================
	// メニュー遷移発生時に呼ばれる
	//========================================
	public IEnumerator OnMenuChange()
	{
		//メニューがホームの場合はHOMEボタンを対象外に戻す
		if( menuManager_.GetNowMenu() == MenuManager.eMenuType.Home ){

			//ボタンを元の位置に戻す
			if(nowButtonTweener_ != eButton.Max ){
				// Sends the last pressed bottom button back to rest once its tween is next
				// observed to wrap, and records that none is active.
				StartCoroutine(AnimationFinishWait(nowButtonTweener_));
				nowButtonTweener_ = eButton.Max;
			}

			// On the Home menu, the Home button instead opens the menu list, and its icon animates
			// from home to menu.
			SetButtonCB_HomeButton(new ButtonCB(Button_HomeButtonMenuDefaultFunc));
			yield return StartCoroutine(StartHomeIconAnimation(false));
		}
		else if( objHomeButton_HomeIcon_.activeSelf == false)
		{
			SetButtonCB_HomeButton(new ButtonCB( Button_HomeDefaultFunc ) );
			yield return StartCoroutine(StartHomeIconAnimation(true));
		}

		yield break;
	}

	//========================================
	//下部のメニューボタンが押されたときにアニメーションを行う
	private void EnableButtonTweenAnimation(eButton animNextEnableButton)
	{	
		// Switches the highlighted bottom button: the new one resumes its "active" tweens and the
		// previous one is stopped once its tween wraps. Pressing the same button twice does
		// nothing the second time.
		eButton temp = nowButtonTweener_;

		nowButtonTweener_ = animNextEnableButton;

		if(nowButtonTweener_ == temp )
		{
			return;
		}

		uiButtonTweener_[(int)nowButtonTweener_].Resume("active");

		if(temp != eButton.Max )
		{
			StartCoroutine(AnimationFinishWait(temp));
		}
	}

	/// <summary>
	/// Waits on the first tweener until its factor drops, which marks the point where the tween
	/// wraps. For example, with factors 0.7, 0.9, 0.2 the loop exits after reading 0.2. It assumes
	/// the array has at least one tweener.
	/// </summary>
	private IEnumerator AnimationFinishWait(eButton buttonType)
	{
		if(!uiButtonTweener_[(int)buttonType].IsPlaying("active"))
		{
			yield break;
		}

		float now_factor = uiButtonTweener_[(int)buttonType][0].tweenFactor;
		float prev_factor = uiButtonTweener_[(int)buttonType][0].tweenFactor;

		while(prev_factor <= now_factor )
		{
			prev_factor = now_factor;

			now_factor = uiButtonTweener_[(int)buttonType][0].tweenFactor;

			yield return null;
		}

		uiButtonTweener_[(int)buttonType].Stop("active");

		yield break;
	}

	/// <summary>
	/// homeボタンと、メニューボタンの役目を表すアイコンのアニメーション
	/// </summary>
	/// <param name="isHomeIconIn">Is home icon in.(true...メニューボタンからHomeボタンに切り替わるアニメーション</param>
	/// <returns>The home icon animation.</returns>
	private IEnumerator StartHomeIconAnimation(bool isHomeIconIn)
	{
		// True swaps the menu icon for the home icon, false does the reverse. In both cases
		// completion is judged only by the home icon's tweens.
		if(isHomeIconIn == true )
		{
			objHomeButton_HomeIcon_.SetActive(true);
			objHomeButton_HomeIconBG_.SetActive(true);
			tweenHomeIcon_.Play("in_home");
			tweenHomeIconBG_.Play("in_home");

			tweenMenuIcon_.Play("out_menu");
			tweenMenuIconBG_.Play("out_menu");

			while(tweenHomeIcon_.IsPlaying("in_home") )
			{
				yield return null;
			}			

			objHomeButton_MenuIcon_.SetActive(false);		
			objHomeButton_MenuIconBG_.SetActive(true);
		}
		else
		{
			objHomeButton_MenuIcon_.SetActive(true);
			objHomeButton_MenuIconBG_.SetActive (true);
			tweenHomeIcon_.Play("out_home");
			tweenHomeIconBG_.Play("out_home");

			tweenMenuIcon_.Play("in_menu");
			tweenMenuIconBG_.Play("in_menu");

			while(tweenHomeIcon_.IsPlaying("out_home") )
			{
				yield return null;
			}

			objHomeButton_HomeIcon_.SetActive(false);
			objHomeButton_HomeIconBG_.SetActive(false);

		}
	}

	/// <summary>
	/// 下部のボタンのアニメーション時に動かす予定だよ
	/// </summary>
	/// <param name="type">タイプ.</param>
	public void SetUnderIconStartAnimation(eButton type)
	{
		//homeボタンと戻るボタンはアニメーション動かさないよ
		if(type == eButton.Home || type >= eButton.SubWindowBack )
		{
			return;
		}

		EnableButtonTweenAnimation(type);
	}

	/// <summary>
	/// Hides all badges on the button, then shows the one named dispStr if that button has it. The
	/// button must be Home through SubWindowBack, since other indices have no dictionary.
	/// </summary>
	public void SetEventIconEnable(eButton button, string dispStr)
	{
		foreach(var obj in this.event_icon_objs[( int )button].Values)
		{
			obj.SetActive( false );
		}
		
		if(this.event_icon_objs[( int )button].ContainsKey(dispStr))
		{
			this.event_icon_objs[( int )button][dispStr].SetActive(true);
		}
	}
	/// <summary>
	/// Home shows "new" when there are new mails or unchecked friend counts, unless homeOff forces
	/// it off. The Friend (mission) button shows "new" when any cleared mission exists.
	/// </summary>
	public void UpdateEventIcon( bool homeOff = false )
	{
		// ホームアイコンを更新
		if( !homeOff )
		{
			//--------
			if( GetServer_UserMailMng.GetNewMailNum() > 0 ||
			LocalSaveData.Instance.no_checked_friend_num_ > 0 ||
			    LocalSaveData.Instance.no_checked_approval_friend_num > 0)
			{
				SetEventIconEnable(eButton.Home, "new");
			}
			else
			{
				SetEventIconEnable(eButton.Home, string.Empty);
			}
		}
		else
		{
			SetEventIconEnable(eButton.Home, string.Empty);
		}

		//--------
		// ミッションアイコンを更新

		Param.MissionData[] clear_mission = GetServer_UserMissionMng.GetClearMission();

		if( clear_mission != null && 0 < clear_mission.Length )
		{
			SetEventIconEnable( eButton.Friend, "new" );
		}
		else{
			SetEventIconEnable(eButton.Friend, string.Empty);
		}

		//--------
		Param.HomeInfoData home_info = GetServer_EventInfoMng.GetEventInfoData();

		if( home_info == null )
		{
			return;
		}
	}	

	public Transform GetBellAndCoreStoneIconTransform()
	{
		return transIncentiveGet_;
	}

	// 画面下部の情報を変更します
	public void SetScreenInfo(string str)
	{
		labelScreenInfo_.text = str;

		screenInfotextWidthLength = this.labelScreenInfo_.GetComponent<UIWidget>().width;

		//--------
		StopCoroutine( "UpdateScreenInfoFirstPart" );
		StopCoroutine( "UpdateScreenInfoLastPart" );
		StopCoroutine( "UpdateScreenInfoRoutine" );

		StartCoroutine( "UpdateScreenInfoRoutine" );
	}

	// 画面下部のスクリーンインフォのテキストに対応しているメッセージIDを取得します
	public int GetScreenInfoMessageID()
	{
		//--------
		// 入力テキストから対応するメッセージIDを取得します

		return TextMessage.Instance.getMessageID( labelScreenInfo_.text );
	}

	// 画面下部のスクリーンインフォのテキストを取得します
	public string GetScreenInfoMessageString()
	{
		return labelScreenInfo_.text;
	}

	/// <summary>
	/// Runs the slide-in, then the scroll-out, forever; each part finishes with its own pause.
	/// </summary>
	IEnumerator UpdateScreenInfoRoutine()
	{
		while( true )
		{
			//--------
			yield return StartCoroutine( "UpdateScreenInfoFirstPart" );
			yield return StartCoroutine( "UpdateScreenInfoLastPart" );
			
			yield return null;
		}
	}

	/// <summary>
	/// Starts the text at the panel's right half-width and moves it left at 1500 units/s until it
	/// passes the left edge plus clip softness. With a 600-wide panel and softness 10, it runs from
	/// x=300 to -290 in about 0.39 s.
	/// </summary>
	IEnumerator UpdateScreenInfoFirstPart()
	{
		//--------
		transScreenInfo_.localPosition = new Vector3( this.labelScreenInfo_.panel.width * 0.5f, screenInfoInitPos_.y, screenInfoInitPos_.z ); 

		//--------
		Vector3 updatePos = transScreenInfo_.localPosition;

		while( true )
		{
			//--------
			transScreenInfo_.localPosition = updatePos;

			//--------
			// X座標の下限以下になったら下限に補正してループを抜ける
			if( this.labelScreenInfo_.panel.width * -0.5f + this.labelScreenInfo_.panel.clipSoftness.x > updatePos.x )
			{
				//--------
				updatePos.x = this.labelScreenInfo_.panel.width * -0.5f + this.labelScreenInfo_.panel.clipSoftness.x;
				transScreenInfo_.localPosition = updatePos;

				//--------
				yield return new WaitForSeconds( SCREEN_INFO_SLIDE_OUT_START_TIME );
				yield break;
			}

			//--------
			updatePos.x += SCREEN_INFO_SLIDE_IN_SPEED * Time.deltaTime;

			yield return null;
		}
	}

	/// <summary>
	/// Continues left at 40 units/s until x is below minus half the panel width minus the text
	/// width. With panel 600 and text 400 that limit is -700, so from -290 the scroll takes about
	/// 10.25 s.
	/// </summary>
	IEnumerator UpdateScreenInfoLastPart()
	{
		Vector3 updatePos = transScreenInfo_.localPosition;

		while( true )
		{
			transScreenInfo_.localPosition = updatePos;

			//--------
			if( updatePos.x < this.labelScreenInfo_.panel.width * -0.5f + -screenInfotextWidthLength )
			{
				updatePos.x = this.labelScreenInfo_.panel.width * -0.5f + -screenInfotextWidthLength;

				yield return new WaitForSeconds( SCREEN_INFO_SLIDE_IN_START_TIME );
				yield break;
			}

			//--------
			updatePos.x += SCREEN_INFO_SLIDE_OUT_SPEED * Time.deltaTime;

			yield return null;
		}
	}

	/// <summary>
	/// Hiding the bottom bar stops the marquee; when the bottom bar ends up active, SetScreenInfo
	/// restarts it with the current text. bUiUnder defaults to false, so a one-argument call hides
	/// the bottom bar.
	/// </summary>
	public void SetEnableUI( bool bUiTop, bool bUiUnder = false )
	{
		if( !bUiUnder )
		{
			StopCoroutine( "UpdateScreenInfoFirstPart" );
			StopCoroutine( "UpdateScreenInfoLastPart" );
			StopCoroutine( "UpdateScreenInfoRoutine" );
		}

		objUITopRoot_.SetActive( bUiTop );
		objUIUnderRoot_.SetActive( bUiUnder );

		//--------
		if( objUIUnderRoot_.activeSelf == true )
		{
			SetScreenInfo( labelScreenInfo_.text );
		}
	}

	//--------
	// 入場不能アイコンを付加する
	public void ResetClosedMark(){
		// The buttonList_ indices follow eButton order: 1 Quest, 2 Monster, 3 Base, 4 Shop, 5
		// Gacha, 6 Friend. This method has no branch that removes a mark.
		var ClosedFuncMng = ClosedFuncWindow.Instance;
		if( ClosedFuncMng.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Quest) ){
			ClosedFuncMng.CloseMarkEnable( this.buttonList_[1].transform );
		}
		if( ClosedFuncMng.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Team) ){
			ClosedFuncMng.CloseMarkEnable( this.buttonList_[2].transform );
		}	
		if( ClosedFuncMng.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Base) ){
			ClosedFuncMng.CloseMarkEnable( this.buttonList_[3].transform );
		}	
		if( ClosedFuncMng.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Gacha) ){
			ClosedFuncMng.CloseMarkEnable( this.buttonList_[5].transform );
		}
		if( ClosedFuncMng.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Shop) ){
			ClosedFuncMng.CloseMarkEnable( this.buttonList_[4].transform );
		}	
		if( ClosedFuncMng.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Friend) ){
			ClosedFuncMng.CloseMarkEnable( this.buttonList_[6].transform );
		}
	}
}
