/*
 * Shows a result popup for the helper unit used in a stage. InitializeParts fills the window from
 * an args Hashtable and picks a one-button or two-button layout depending on whether the unit's
 * owner counts as a friend. friendRoutine plays the "in" tweens, waits until OnClick_Button1 or
 * OnClick_Button2 sets result_, may post a friend request, and then plays the "out" tweens.
 * Holding the unit tip starts a timer that Update advances; after half a second it runs
 * FriendUnitDetailRoutine, which hides this window behind a fade and shows the detail panel.
 * InitializeParts must run before either coroutine, because both use the references it stores.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_ResultFriend : MenuPartsBase
{
	/// <summary>
	/// Seconds the tip must be held before the unit detail opens; Update compares
	/// onPressEnableTimeCurrent_ against it.
	/// </summary>
	private const float ONPRESS_ENABLE_TIME_ = 0.5f;

	private MenuManager	menuManager_ = null;
	private MenuParts_MonsterDetail		partsDetail_ = null;
	private MenuParts_MainUI			partsMainUI_ = null;
	private UIPanel						ui_panel_ = null;

	protected Transform	commonWindow_   = null;
	/// <summary>
	/// When true, only 1Button is shown and no friend request is ever sent; when false, text_label
	/// and 2Button are shown instead.
	/// </summary>
	private	bool		bFriend_ = true;
	/// <summary>
	/// Answer chosen in the window: -1 while waiting, and 1 or 2 once a button handler runs;
	/// friendRoutine polls it every frame.
	/// </summary>
	private	int			result_ = -1;
	/// <summary>
	/// Account id posted with the friend request; it is 1 when no id was supplied, and
	/// friendRoutine only sends a request when it is above 1.
	/// </summary>
	private int			friend_auid_ = 1;
	private	bool		isColosseumResult_ = false;
	/// <summary>
	/// Icon instance created once under MonsterIcon_Root and reused if InitializeParts runs again.
	/// </summary>
	private Transform	hangTrans_ = null;
	/// <summary>
	/// Every BoxCollider under this window, captured at init so the detail routine can switch them
	/// all off and back on.
	/// </summary>
	private BoxCollider[] buttonCollder_ = null;
	private	UIPanel		prefabPanel_ = null;
	/// <summary>
	/// Long-press timer: a negative value means idle, and a positive value counts seconds since the
	/// press began.
	/// </summary>
	private	float		onPressEnableTimeCurrent_		=	-1.0f;

	private Param.UserUnit      friendUnit_ = null;
	/// <summary>
	/// Optional other menu part that is hidden while the detail panel is open and then restored to
	/// its earlier active state.
	/// </summary>
	private MenuPartsBase		disableParts_ = null;

	public override IEnumerator InitializeParts( Hashtable args )
	{
		// Vector3.back is (0,0,-1), so this places the window at local z = -1.
		transform.localPosition = Vector3.back;

		commonWindow_ = transform.Find("common_window");
		ui_panel_ = GetComponent<UIPanel>();

		// friend_unit is read without a key check, and later lines dereference it, so callers must
		// supply it.
		friendUnit_ = args["friend_unit"] as Param.UserUnit;
		TextMessage textMsg = TextMessage.Instance;
		
		// This value goes into the title when FriendPoint is absent.
		int friendPoint = 5;
		if( args.ContainsKey("FriendPoint") )
		{
			friendPoint = (int)args["FriendPoint"];	
		}
		else
		{
			bFriend_ = true;
		}
		int exp = 0;
		if( args.ContainsKey("Exp") )
		{
			exp = (int)args["Exp"];
		}
		
		// With an id, friend status comes from the local friend list. Ids at or above the
		// configured tutorial dummy threshold are treated as friends, so they never get the
		// request prompt.
		if( args.ContainsKey("friend_auid") )
		{
			friend_auid_ = (int)args["friend_auid"];
			bFriend_ = GetServer_UserFriendMng.IsFriend(friend_auid_);

			if( friend_auid_ >= SettingData.getInt("tutorial_dummy_user01_auid") )
			{
				bFriend_ = true;
			}
		}
		else
		{
			friend_auid_ = 1;
		}

		if( args.ContainsKey("is_colosseum_result") )
		{
			isColosseumResult_ = true;
		}
		
		UILabel title_label = commonWindow_.Find("title_label").GetComponent<UILabel>();

		// The title message depends on whether experience was gained. Either text then has control
		// code 1 replaced by the friend point value; for example, FriendPoint 10 inserts "10".
		if( exp==0 )
		{
			title_label.text = textMsg.getMessage(506);
		}
		else
		{
			title_label.text =textMsg.getMessage(512);
		}

		title_label.text = textMsg.castCtrlCode(title_label.text,1,friendPoint.ToString());

		// These three objects toggle on bFriend_: text_label and 2Button appear together, and
		// 1Button appears in the opposite case.
		commonWindow_.Find("text_label").gameObject.SetActive(!bFriend_);
		commonWindow_.Find("1Button").gameObject.SetActive(bFriend_);
		commonWindow_.Find("2Button").gameObject.SetActive(!bFriend_);
		
		Transform tip = commonWindow_.Find("friend_root/Quest_friend_list_tip_02");

		// The icon prefab is loaded and attached only once, so repeated initialisation does not
		// stack icons.
		if( hangTrans_==null )
		{
			GameObject hangObjBase = Resources.Load("Prefabs/GUI/Menu/hang_item_02")as GameObject;
			GameObject hangObj = NGUITools.AddChild(tip.Find("MonsterIcon_Root").gameObject,hangObjBase);
			hangTrans_ = hangObj.transform;
		}

		Param_m_unit unitData = MasterData.getUnitData(friendUnit_.m_unit_id );
		MenuParts_Result.setUnitIcon(hangTrans_,unitData,friendUnit_.level);

		// The unit's master-data name is the fallback when no FriendName is passed.
		string friendName = unitData.name;
		if( args.ContainsKey("FriendName") )
		{
			friendName = (string)args["FriendName"];
		}

		tip.Find("Line_01/Label_FriendName").GetComponent<UILabel>().text = friendName;

		int attack = GetServer_UserUnitMng.GetUnitAttack(friendUnit_);
		
		tip.Find("Line_02/Label_Attack").GetComponent<UILabel>().text = textMsg.castCtrlCode(textMsg.getMessage(510),1,attack.ToString());
		tip.Find("Line_02/Label_Weinght").GetComponent<UILabel>().text = textMsg.castCtrlCode(textMsg.getMessage(511),1,unitData.weight.ToString());
		
		// Registers this component for clicks on the window and for press/release on the tip; the
		// OnClick_, OnPress_ and OnRelease_ methods below carry the matching object names.
		Utility.setupButton(commonWindow_.gameObject,true,eButtonTrigger.Click,this);
		Utility.setupButton(tip.gameObject,true,eButtonTrigger.Press,this);
		Utility.setupButton(tip.gameObject,true,eButtonTrigger.Release,this);
		
		if( hangTrans_!=null )
		{
			// The rarity display is only updated if the icon prefab contains this cloned child.
			Transform	rareTrans = hangTrans_.FindChild("Rarity_Root/Rarity_Set(Clone)");
			if( rareTrans!=null )
			{
				MenuParts_Rarity	rarityParts_ =  rareTrans.GetComponent<MenuParts_Rarity>();
				if( rarityParts_ != null )
				{
					rarityParts_.setRarity(unitData.rarity, friendUnit_.create_reason_type);
				}
			}
		}
		
		prefabPanel_ = gameObject.GetComponent<UIPanel>();

		menuManager_ = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();
		partsMainUI_ = menuManager_.getMainUI().GetComponent<MenuParts_MainUI>();

		// A caller can share its own detail panel; otherwise one is fetched from the menu manager
		// by prefab path. In either case it starts hidden.
		if( args.ContainsKey("MonsterDetailParts") )
		{
			partsDetail_ = (MenuParts_MonsterDetail)args["MonsterDetailParts"];
		}
		else
		{
			partsDetail_ = menuManager_.GetMenuPartsComponent<MenuParts_MonsterDetail>("Prefabs/GUI/Menu/Panel_monster_detail");
		}

		partsDetail_.gameObject.SetActive(false);
		buttonCollder_ = gameObject.GetComponentsInChildren<BoxCollider>();

		disableParts_ = null;
		if( args.ContainsKey("disableParts") )
		{
			disableParts_ = args["disableParts"] as MenuPartsBase;
		}
		yield break;
	}

	public IEnumerator friendRoutine()
	{
		gameObject.SetActive(true);

		UITweener[] tweeners = gameObject.GetComponentsInChildren<UITweener>();
		NGUITweenUtility.Play( tweeners, "in" );
		
		Sound.Instance.playSe(eSe.s_se5);
		
		// Input is disabled while tweens play, so taps cannot land mid-animation.
		Input.enable = false;
		while( NGUITweenUtility.IsPlaying( tweeners, "in" ) )
		{
			yield return null;
		}
		Input.enable = true;
		
		// Marks the panel for rebuild and waits one frame before accepting an answer.
		UIPanel panel = GetComponent<UIPanel>();
		if( panel != null )
		{
			panel.SetDirty();
			yield return null;
		}

		// The reset stops a previous answer from ending the wait at once; the loop ends when a
		// click handler stores 1 or 2.
		result_ = -1;
		while( result_<0 )
		{
			yield return null;
		}

		// A request is sent only for a non-friend who chose button 1 and has a real id above the
		// default 1.
		if( bFriend_ == false && result_==1 && friend_auid_>1 )
		{
			Debug.Log(friend_auid_);
			Input.enable = false;
			menuManager_.EnableLoadingIcon(true);

			WWWManager	mng = WWWManager.Instance;
			mng.initRequest();
			mng.addPostParameter("friend_user_auid", friend_auid_.ToString());
			mng.sendRequest(URL.FRIEND_REQUEST);

			// The request is polled each frame, with the loading icon shown and input disabled
			// during the wait.
			while( mng.isDone()==false )
			{
				yield return null;   
			}
			menuManager_.EnableLoadingIcon(false);
			Input.enable = true;

			// Negative error codes are passed to the error window, and that window is awaited
			// before the closing tweens play.
			if( 0 > mng.getError())
			{
				yield return CommErrorWindow.Instance.errorCheck(mng.getError());
			}
		}
		
		NGUITweenUtility.Play( tweeners, "out" );
		
		Input.enable = false;
		while( NGUITweenUtility.IsPlaying( tweeners, "out" ) )
		{
			yield return null;
		}
		Input.enable = true;
	}

	void OnClick_Button1()
	{
		Sound.Instance.playSe(eSe.c_se1);
		result_ = 1;
	}
	
	void OnClick_Button2()
	{
		Sound.Instance.playSe(eSe.c_se2);
		result_ = 2;
	}

	void OnClick_Quest_friend_list_tip_02()
	{
	}

	/// <summary>
	/// Virtual so subclasses can extend it. While a press is timed, it adds frame time and, once
	/// the total passes 0.5 s, resets to -1 and opens the detail view. At 60 fps, a press seeds
	/// about 0.016, and roughly 30 frames later the total exceeds 0.5.
	/// </summary>
	protected virtual void Update()
	{
		if( onPressEnableTimeCurrent_ > 0.0f)

		{
			onPressEnableTimeCurrent_ += Time.deltaTime;
			
			if( onPressEnableTimeCurrent_ > ONPRESS_ENABLE_TIME_ )
			{
				onPressEnableTimeCurrent_ = -1.0f;
				StartCoroutine(FriendUnitDetailRoutine());
			}
		}
	}
	
	
	void OnPress_Quest_friend_list_tip_02(GameObject arg)
	{
		// Timing starts only when idle, seeded with the frame delta so the value is positive for
		// Update. Repeated press events during a hold do not restart it.
		if( onPressEnableTimeCurrent_ < 0.0f)
		{
			onPressEnableTimeCurrent_ = Time.deltaTime;
			Debug.Log("長押し開始");
		}
	}
	
	/// <summary>
	/// Releasing before the threshold cancels the pending detail view.
	/// </summary>
	void OnRelease_Quest_friend_list_tip_02(){
		onPressEnableTimeCurrent_ = -1.0f;
	}

	/// <summary>
	/// Hides this popup and the surrounding UI under a full fade, runs the detail panel for
	/// friendUnit_ until it returns, then restores everything and fades back in.
	/// </summary>
	private IEnumerator FriendUnitDetailRoutine()
	{
		// The depth is lowered during the detail view and restored at the end.
		int defaultDepth = prefabPanel_.depth;
		prefabPanel_.depth = -1;
		
		yield return StartCoroutine( menuManager_.RequestFadeOut( FadeMng.eType.AllMask ) );

		// Alpha 0 and disabled colliders make the popup invisible and untouchable while it stays
		// active.
		ui_panel_.alpha = 0.0f;

		for( int i=0;i<buttonCollder_.Length;i++ )
		{
			buttonCollder_[i].enabled = false;
		}

		// Colosseum results hide the main UI sub window, and other results hide the sub title
		// window; the same choice re-enables it afterwards.
		if( isColosseumResult_ == true )
		{
			partsMainUI_.GetSubWindowObject().SetActive(false);
		}
		else
		{
			partsMainUI_.GetSubTitleWindowObject().SetActive(false);
		}

		// Remembers whether the extra part was active, so it is reactivated only if it was visible
		// before.
		bool	disablePartsActiveState = false; 
		if( disableParts_ != null )
		{
			disablePartsActiveState = disableParts_.gameObject.activeSelf;
			disableParts_.gameObject.SetActive(false);
		}

		yield return StartCoroutine(partsDetail_.MonsterDetailRoutine(friendUnit_, true));

		if( isColosseumResult_ == true )
		{
			partsMainUI_.GetSubWindowObject().SetActive(true);
		}
		else
		{
			partsMainUI_.GetSubTitleWindowObject().SetActive(true);
		}

 		for( int i=0;i<buttonCollder_.Length;i++ )
		{
			buttonCollder_[i].enabled = true;
		}

		ui_panel_.alpha = 1.0f;

		if( disableParts_ != null )
		{
			disableParts_.gameObject.SetActive(disablePartsActiveState);
		}

		yield return StartCoroutine( menuManager_.RequestFadeIn( FadeMng.eType.AllMask ) );

		prefabPanel_.depth = defaultDepth;
	}
}
