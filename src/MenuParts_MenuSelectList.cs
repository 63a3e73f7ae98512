/*
 * Builds a scrolling menu whose child items are each wired as click buttons, and forwards each
 * click to a callback the owner registers through the matching SetButtonCB_ setter. Initialize
 * runs once and caches the tweeners, the scrollbar sprites and the scroll panel. InitializeParts
 * then parks the menu off to the side and stops its tweens. StartFriendListSelect and
 * EndFriendListSelect play the "in" and "out" tween groups with input disabled. Several handlers
 * first ask ClosedFuncWindow whether their function is closed, and if it is they show that window
 * instead of calling the callback.
 */
using System.Collections;
using UnityEngine;

//----------------------------------------------------------
//	メニュー項目選択リストパーツスクリプト
//----------------------------------------------------------
public class MenuParts_MenuSelectList : MenuPartsBase
{
	// 通常ボタンデリゲート
	public delegate	void	ButtonCB();

	//変数宣言
	//---------------------------------------------------

	// 参照している
	Transform	transform_;			//メニュー項目のトランスフォーム

	/// <summary>
	/// Filled in Initialize with every UISprite under the ScrollBar child, nested ones included;
	/// they are hidden while the slide-in plays.
	/// </summary>
	UISprite[]	spriteScrollBar_ = null;		//スクロールバーの数字スプライト

	// 通常ボタンデリゲート管理
	ButtonCB	buttonCB_OfficialHP			= null;
	/// <summary>
	/// Each callback stays null until its setter is called, and while it is null the matching
	/// OnClick_ handler does nothing.
	/// </summary>
	ButtonCB	buttonCB_ScenarioList		= null;
	ButtonCB	buttonCB_MonsterList		= null;
	ButtonCB	buttonCB_CraneList			= null;
	ButtonCB	buttonCB_Option				= null;
	ButtonCB	buttonCB_HelpList			= null;
	ButtonCB	buttonCB_UserInfo			= null;
	ButtonCB	buttonCB_SerialCode			= null;
	ButtonCB	buttonCB_ChangeKind			= null;
	ButtonCB	buttonCB_Support			= null;
	ButtonCB	buttonCB_Policy				= null;
	ButtonCB	buttonCB_PrivacyPolicy		= null;
	ButtonCB	buttonCB_ActonSettlement	= null;
	ButtonCB	buttonCB_ActOnSTC			= null;
	ButtonCB	buttonCB_Credit				= null;
	ButtonCB	buttonCB_Copyright			= null;
	ButtonCB	buttonCB_BackTitle			= null;

	// アニメーション
	UITweener[]	uiTweens_;

	// カクカク対策
	UIPanel		scrollPanel_	= null;

	//メソッド =====================================================

	////////////////////////////////
	//----------------------------------------------------------
	//パーツ初期化関数
	//----------------------------------------------------------
	public override void Initialize()
	{
		// InitializeParts calls Initialize on every setup, so this guard keeps buttons from being
		// registered twice and keeps the cached references unchanged.
		if(isInit_ == true)
		{
			return;
		}

		transform_ = transform;

		Transform scrollBarTransform = transform_.FindChild("ScrollBar");
		spriteScrollBar_ = scrollBarTransform.GetComponentsInChildren<UISprite>();

		// アニメーション取得・初期化
		uiTweens_ = NGUITweenUtility.GetTweeners( transform_, string.Empty );
		// Every tweener found under the part is disabled so that nothing animates until a group is
		// explicitly played.
		for( int i = 0 ; i < uiTweens_.Length ; ++ i )
		{
			uiTweens_[ i ].enabled = false;
		}

		//ボタンの初期化
		InitializeButton();

		// パネル検索
		UIScrollView scrollView = transform_.GetComponentInChildren< UIScrollView >();
		// The scroll view is optional; without one, scrollPanel_ stays null and the slide-in skips
		// its SetDirty frame.
		if( scrollView != null )
		{
			scrollPanel_ = scrollView.panel;
		}

		// Set only after every lookup above has succeeded.
		isInit_ = true;
	}

	//パーツセットアップ
	public override System.Collections.IEnumerator InitializeParts( System.Collections.Hashtable args )
	{
		//初期化
		Initialize();

		// Moving the part to x = 9999 takes it out of view while keeping it active, so coroutines
		// can still run on it.
		transform_.localPosition = new Vector3( 9999.0f, 0, 0 );

		NGUITweenUtility.Stop( uiTweens_, string.Empty );

		// The setup is synchronous, so the coroutine ends as soon as it is started.
		yield break;
	}

	//ボタンの初期化
	void InitializeButton()
	{
		// Every direct child of Draggable becomes a Click button; handlers below such as
		// OnClick_08_Code_tip carry the same names as these children.
		Transform buttonTransform = transform_.FindChild("ScrollView/Draggable");
		for(int childCounter = 0 ; childCounter < buttonTransform.childCount ; childCounter++)
		{
			Utility.setupButton(buttonTransform.GetChild(childCounter).gameObject, true, eButtonTrigger.Click, this);
		}

		// Appleのレビュー対策
		if( GetServer_FunctionStatusMng.iOSReview() == true )
		{
			// シリアルコードは非表示にしておく
			Transform objSerialCode = buttonTransform.FindChild("08_Code_tip");
			// If the serial-code item is not present nothing is hidden; otherwise the grid is
			// re-laid out after the item is turned off.
			if( objSerialCode != null )
			{
				objSerialCode.gameObject.SetActive( false );	
				buttonTransform.GetComponent<UIGrid>().Reposition();
			}
		}
		
		//クローズド系の処理
		if ( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Menu_Inherit ) )
		{
			// This only marks the item when the menu is built; OnClick_09_ModelChange_tip checks
			// the same closed state again when it is clicked.
			ClosedFuncWindow.Instance.CloseMarkEnable( buttonTransform.FindChild("09_ModelChange_tip") ) ;
		}
	}

	// フレンド選択リストを開始
	IEnumerator StartFriendSelectListSlideInAnimation()
	{
		// Input stays blocked from here until the "in" tweens finish; it is re-enabled at the end
		// of this coroutine.
		Input.enable = false;
		for( int i = 0 ; i < spriteScrollBar_.Length ; i++ )
		{
			spriteScrollBar_[i].enabled = false;
		}

		// カクカク対策
		if( scrollPanel_ != null )
		{
			// The panel is marked dirty and one frame passes before the tween starts, so the first
			// animated frame does not also pay for the rebuild.
			scrollPanel_.SetDirty();
			yield return null;
		}
		
		//左から右にスライド削除アニメーション開始
		NGUITweenUtility.Resume( uiTweens_, "in" );
		// Resume runs before Play on the "in" group; the "out" path only calls Play.
		NGUITweenUtility.Play( uiTweens_, "in" );

		// アニメーションが終わるまで待つ
		while(NGUITweenUtility.IsPlaying(uiTweens_, "in"))
		{
			yield return null;
		}


		// The scrollbar sprites come back only after the "in" animation has stopped playing.
		for( int i = 0 ; i < spriteScrollBar_.Length ; i++ )
		{
			spriteScrollBar_[i].enabled = true;
		}
		
		Input.enable = true;
	}

	// フレンド選択リストを終了
	IEnumerator EndFriendListSelectSlideOutAnimation()
	{
		// Input is blocked from here until every "out" tween has finished playing.
		Input.enable = false;

		NGUITweenUtility.Play( uiTweens_, "out" );

		// アニメーションが終わるまで待つ
		while(NGUITweenUtility.IsPlaying(uiTweens_, "out"))
		{
			yield return null;
		}

		Input.enable = true;
	}

	/// <summary>
	/// Caller can yield on this to wait for the whole slide-in, because the nested coroutine is
	/// awaited.
	/// </summary>
	public IEnumerator StartFriendListSelect()
	{
		yield return StartCoroutine(StartFriendSelectListSlideInAnimation());
	}

	public IEnumerator EndFriendListSelect()
	{
		yield return StartCoroutine(EndFriendListSelectSlideOutAnimation());
	}

	// 各ボタン
	void OnClick_01_Web_tip()
	{
		if( buttonCB_OfficialHP != null )
		{
			buttonCB_OfficialHP();
		}
	}

	void OnClick_02_Scenario_tip()
	{
		// When the scenario function is closed, the error sound plays and the closed window opens,
		// and the callback is not called; the monster, crane, serial-code and model-change
		// handlers follow the same pattern.
		if(ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Menu_Scenario ) == true)
		{
			// Closed中
			Sound.Instance.playSe( eSe.c_se2, false, 1.0f ) ;
			ClosedFuncWindow.Instance.openAndCloseWait() ;
		}
		else
		{
			if( buttonCB_ScenarioList != null )
			{
				buttonCB_ScenarioList();
			}
		}
	}

	void OnClick_03_MonsBook_tip()
	{
		if(ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Menu_Monsterlist ) == true)
		{
			// Closed中
			Sound.Instance.playSe( eSe.c_se2, false, 1.0f ) ;
			ClosedFuncWindow.Instance.openAndCloseWait() ;
		}
		else
		{
			if( buttonCB_MonsterList != null )
			{
				buttonCB_MonsterList();
			}
		}
	}

	void OnClick_04_CraneBook_tip()
	{
		if(ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Menu_Cranelist ) == true)
		{
			// Closed中
			Sound.Instance.playSe( eSe.c_se2, false, 1.0f ) ;
			ClosedFuncWindow.Instance.openAndCloseWait() ;
		}
		else
		{
			if( buttonCB_CraneList != null )
			{
				buttonCB_CraneList();
			}
		}
	}

	void OnClick_05_Option_tip()
	{
		if( buttonCB_Option != null )
		{
			buttonCB_Option();
		}
	}

	void OnClick_06_Help_tip()
	{
		if( buttonCB_HelpList != null )
		{
			buttonCB_HelpList();
		}
	}

	void OnClick_07_UserData_tip()
	{
		if( buttonCB_UserInfo != null )
		{
			buttonCB_UserInfo();
		}
	}

	void OnClick_08_Code_tip()
	{
		// This can still be reached when the iOS-review branch in InitializeButton has left the
		// serial-code item visible.
		if(ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Menu_Serialcode ) == true)
		{
			// Closed中
			Sound.Instance.playSe( eSe.c_se2, false, 1.0f ) ;
			ClosedFuncWindow.Instance.openAndCloseWait() ;
		}
		else
		{
			if( buttonCB_SerialCode != null )
			{
				buttonCB_SerialCode();
			}
		}
	}

	void OnClick_09_ModelChange_tip()
	{
		if(ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Menu_Inherit ) == true)
		{
			// Closed中
			Sound.Instance.playSe( eSe.c_se2, false, 1.0f ) ;
			ClosedFuncWindow.Instance.openAndCloseWait() ;
		}
		else
		{
			if( buttonCB_ChangeKind != null )
			{
				buttonCB_ChangeKind();
			}
		}
	}

	void OnClick_10_Support_tip()
	{
		if( buttonCB_Support != null )
		{
			buttonCB_Support();
		}
	}

	void OnClick_11_Terms_01_tip()
	{
		if( buttonCB_Policy != null )
		{
			buttonCB_Policy();
		}
	}

	void OnClick_12_PrivacyPolicy_tip()
	{
		if( buttonCB_PrivacyPolicy != null )
		{
			buttonCB_PrivacyPolicy();
		}
	}

	void OnClick_13_Terms_02_tip()
	{
		if( buttonCB_ActonSettlement != null )
		{
			buttonCB_ActonSettlement();
		}
	}

	void OnClick_14_Terms_03_tip()
	{
		if( buttonCB_ActOnSTC != null )
		{
			buttonCB_ActOnSTC();
		}
	}

	void OnClick_15_Credit_tip()
	{
		if( buttonCB_Credit != null )
		{
			buttonCB_Credit();
		}
	}

	void OnClick_16_Copyright_tip()
	{
		if( buttonCB_Copyright != null )
		{
			buttonCB_Copyright();
		}
	}

	void OnClick_17_Title_tip()
	{
		if( buttonCB_BackTitle != null )
		{
			buttonCB_BackTitle();
		}
	}

	/// <summary>
	/// Each setter replaces any earlier callback; passing null turns that button into a no-op.
	/// </summary>
	public void SetButtonCB_OfficialHP( ButtonCB method )		{ buttonCB_OfficialHP = method; }
	public void SetButtonCB_ScenarioList( ButtonCB method )		{ buttonCB_ScenarioList = method; }
	public void SetButtonCB_MonsterList( ButtonCB method )		{ buttonCB_MonsterList = method; }
	public void SetButtonCB_CraneList( ButtonCB method )		{ buttonCB_CraneList = method; }
	public void SetButtonCB_Option( ButtonCB method )			{ buttonCB_Option = method; }
	public void SetButtonCB_HelpList( ButtonCB method )			{ buttonCB_HelpList = method; }
	public void SetButtonCB_UserInfo( ButtonCB method )			{ buttonCB_UserInfo = method; }
	public void SetButtonCB_SerialCode( ButtonCB method )		{ buttonCB_SerialCode = method; }
	public void SetButtonCB_ChangeKind( ButtonCB method )		{ buttonCB_ChangeKind = method; }
	public void SetButtonCB_Support( ButtonCB method )			{ buttonCB_Support = method; }
	public void SetButtonCB_Policy( ButtonCB method )			{ buttonCB_Policy = method; }
	public void SetButtonCB_PrivacyPolicy( ButtonCB method )	{ buttonCB_PrivacyPolicy = method; }
	public void SetButtonCB_ActOnSettlement( ButtonCB method )	{ buttonCB_ActonSettlement = method; }
	public void SetButtonCB_ActOnSTC( ButtonCB method )			{ buttonCB_ActOnSTC = method; }
	public void SetButtonCB_Credit( ButtonCB method )			{ buttonCB_Credit = method; }
	public void SetButtonCB_Copyright( ButtonCB method )		{ buttonCB_Copyright = method; }
	public void SetButtonCB_BackTitle( ButtonCB method )		{ buttonCB_BackTitle = method; }

	////////////////////////////////
	// 終了処理
	////////////////////////////////
	public override void FinalizeParts()
	{
		// Rewinds every cached tween; uiTweens_ is set only by Initialize, so it must have run
		// before this.
		for( int i = 0 ; i < uiTweens_.Length; i++ )
		{
			uiTweens_[i].ResetToBeginning();
		}
	}
}
