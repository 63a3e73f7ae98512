/*
 * Shows the reward for a cleared mission and records whether the player chose to go to the mission
 * screen. InitializeParts hides the window, resets that choice and, based on the tutorial check,
 * shows either the single OK button or the yes/no pair. ClearBonusRoutine looks the mission up,
 * fills the icon and caption through SetIncentiveItem and plays the "in" tweens. It then waits
 * until a click handler sets isButtonClick_, plays "out" and hides the window.
 * GetIsChoiceGoMission reads the result afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

// ミッションクリア報酬表示ポップアップ
public class MenuParts_ClearBonusWindow : MenuPartsBase
{
	private Transform transform_;				// キャッシュ化用.

	private UITweener[] tweens_ = null;			// ウインドウ全体演出用.
	private UISprite spriteGetItemIcon_ = null;	// 取得アイテムのアイコン.
	private bool isGoMission_;					// ミッション画面に遷移するか？
	/// <summary>
	/// Set by the click handlers; ClearBonusRoutine waits on it between the in and out tweens.
	/// </summary>
	private bool isButtonClick_			= false;

	private UILabel labelCaption_;

	private GameObject _obj_button_2_yes;
	private GameObject _obj_button_2_no;
	private GameObject _obj_button_1_ok;

	// 生成取得.
	public bool GetIsChoiceGoMission() { return isGoMission_; }

	// 初期化.
	public override void Initialize()
	{
		if (isInit_) return;

		transform_ = gameObject.transform;

		//tweener
		tweens_ = NGUITweenUtility.GetTweeners( this.gameObject, string.Empty );

		// スプライト関連.
		spriteGetItemIcon_ = transform_.FindChild( "common_window/Caption/icon" ).GetComponent<UISprite>();
		labelCaption_	   = transform_.FindChild( "common_window/Caption/label_01" ).GetComponent<UILabel>();

		// ボタン取得
		_obj_button_2_yes = transform_.FindChild("common_window/2Button/Button1").gameObject;
		_obj_button_2_no  = transform_.FindChild("common_window/2Button/Button2").gameObject;
		_obj_button_1_ok  = transform_.FindChild( "common_window/1Button/Button3" ).gameObject;

		Utility.setupButton( _obj_button_2_yes, true, eButtonTrigger.Click, this );
		Utility.setupButton( _obj_button_2_no,  true, eButtonTrigger.Click, this );
		Utility.setupButton( _obj_button_1_ok,  true, eButtonTrigger.Click, this );

		isInit_ = true;
	}

	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();

		gameObject.SetActive(false);

		isGoMission_ = false;

		if( !GetServer_UserDataMng.CheckTutorialPlayed(13))
		{
			// 新規登録系
			_obj_button_2_yes.SetActive( false );
			_obj_button_2_no.SetActive ( false );
			_obj_button_1_ok.SetActive ( true );
		}
		else
		{
			// 冒険パートから
			_obj_button_2_yes.SetActive( true );
			_obj_button_2_no.SetActive ( true );
			_obj_button_1_ok.SetActive ( false );
		}

		//tweener
		for (int i = 0; i < tweens_.Length; ++i)
		{
			tweens_[i].enabled = false;
		}

		// 初期化が完了するまでコルーチンで待機.
		while (!Input.enable) yield return 0;
	}


	// 演出付きで表示.
	public IEnumerator ClearBonusRoutine(int mission_id)
	{
		Param.MissionData[] missions = GetServer_UserMissionMng.GetUserMission();
		Param_m_mission mMission = null;
		Param_m_mission_incentive mMissionIncentive = null;
		isGoMission_ = false;
		isButtonClick_ = false;
		// The routine ends without showing anything, leaving isGoMission_ false, if the id is 0,
		// if no user mission matches, if the incentive is missing, or if SetIncentiveItem fails.
		if( mission_id == 0 ) yield break;
		foreach ( Param.MissionData mission in missions)
		{
			if( mission.m_mission_id == mission_id )
			{
				mMission = MasterData.getMissionFromId( mission.m_mission_id );
				// A match without master data does not stop the search, so a later entry with the
				// same id can still supply it.
				if( mMission == null ) continue;
				mMissionIncentive = MasterData.getMissionIncentiveFromId( mMission.id );
				break;
			}
		}
		if( mMissionIncentive == null ) yield break;
		if( SetIncentiveItem( mMissionIncentive ) == false ) yield break;

		gameObject.SetActive(true);

		Sound.Instance.playSe(eSe.r_jg1);

		Input.enable = false;

		NGUITweenUtility.Play( tweens_, "in" );
		while (NGUITweenUtility.IsPlaying( tweens_, "in" ))
		{
			yield return null;
		}
		
		Input.enable = true;

		// MakePixelPerfect sizes the icon to the sprite chosen by SetIncentiveItem.
		spriteGetItemIcon_.MakePixelPerfect();

		// Input is enabled here, so this loop ends only when a click handler sets isButtonClick_.
		// The handler that opens the closed-function window keeps it false.
		while( isButtonClick_ == false )
		{
			yield return null;
		}

		Input.enable = false;

		NGUITweenUtility.Play( tweens_, "out" );
		while (NGUITweenUtility.IsPlaying(tweens_, "out"))
		{
			yield return null;
		}

		this.gameObject.SetActive(false);

		Input.enable = true;
	
		yield break;
	}

	//========================================
	/// <summary>
	/// 報酬に応じて画像の内容を差し替える
	/// インセンティブの報酬受け取り画面と同じ
	/// </summary>
	/// <param name="mMissionIncentive"></param>
	//========================================
	private bool SetIncentiveItem( Param_m_mission_incentive mMissionIncentive )
	{
		// Picks the icon and caption from the incentive's object type. Amount-based types fill
		// control code 1 of their message with num. Evolution stones put the stone name in code 1
		// and num in code 2. Eggs and capsules show a unit name or crane name instead.
		Param_m_incentive mIncentive = MasterData.getIncentiveFromId( mMissionIncentive.m_incentive_id );
		TextMessage tm = TextMessage.Instance;
		switch( (CommonDefine.Object_Type_Data)mIncentive.object_type )
		{
		case CommonDefine.Object_Type_Data.Object_Type_Core_Stone:
			spriteGetItemIcon_.spriteName = "coreIcon_st0501";
			labelCaption_.text = tm.castCtrlCode( tm.getMessage( 550 ), 1, mIncentive.num.ToString() );
			break;
		case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
			Param_m_evolution_stone mStone = MasterData.getEvoStoneData( mIncentive.object_id );
			// The id is padded to two digits, so object_id 3 gives ItemIcon_st03 and 12 gives
			// ItemIcon_st12.
			spriteGetItemIcon_.spriteName = "ItemIcon_st"+mIncentive.object_id.ToString("00");
			labelCaption_.text = tm.castCtrlCode( tm.getMessage( 551 ), 1, mStone.name );
			labelCaption_.text = tm.castCtrlCode( labelCaption_.text, 2, mIncentive.num.ToString() );
			break;
		case CommonDefine.Object_Type_Data.Object_Type_Friend_Point:
			spriteGetItemIcon_.spriteName = "friendIcon_st0501";
			labelCaption_.text = tm.castCtrlCode( tm.getMessage( 552 ), 1, mIncentive.num.ToString() );
			break;
		case CommonDefine.Object_Type_Data.Object_Type_Scrap:
			spriteGetItemIcon_.spriteName = "scrap_icon_01";
			labelCaption_.text = tm.castCtrlCode( tm.getMessage( 554 ), 1, mIncentive.num.ToString() );
			break;
		case CommonDefine.Object_Type_Data.Object_Type_Bell:
			spriteGetItemIcon_.spriteName = "coin_icon_01";
			labelCaption_.text = tm.castCtrlCode( tm.getMessage( 553), 1, mIncentive.num.ToString() );
			break;
		case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
			spriteGetItemIcon_.spriteName = "monster_icon_01";
			Param_m_unit_egg mEgg = MasterData.getUnitEgg( mIncentive.object_id );
			// Only the egg and capsule branches can fail, when their master data is missing; the
			// routine then shows nothing.
			if( mEgg == null ) return false;
			Param_m_unit mUnit = MasterData.getUnitData( mEgg.m_unit_id);
			if( mUnit == null ) return false;
			labelCaption_.text = mUnit.name;
			break;
		case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
			spriteGetItemIcon_.spriteName = "Crane_Icon_01";
			Param_m_crane_capsule mCapsule = MasterData.getCraneCapsule( mIncentive.object_id );
			if( mCapsule == null ) return false;
			Param_m_crane mCrane = MasterData.getCraneData( mCapsule.m_crane_id);
			if( mCrane == null ) return false;
			labelCaption_.text = mCrane.name;
			break;
		}
		// A type outside these cases still returns true and keeps the icon and caption from the
		// previous showing.
		return true;
	}
	
	// 終了ボタン押下.
	private void OnClick_Button1()
	{
		// 時限解放中かどうかチェック.
		if( ClosedFuncWindow.Instance.isClosedFunc( CommonDefine.Function_Manage_Define.Ui_Btn_Mission ) )
		{
			// While the mission function is closed, the click plays a different sound and leaves
			// isButtonClick_ false so the window keeps waiting. It opens the closed-function
			// window instead.
			Sound.Instance.playSe( eSe.c_se2 ) ;
			isButtonClick_	= false;
			isGoMission_	= false;
			ClosedFuncWindow.Instance.openAndCloseWait() ;
			return;
		}

		Sound.Instance.playSe(eSe.c_se1);

		// Only this path reports a choice to go to the mission screen.
		isButtonClick_	= true;
		isGoMission_	= true;
	}

	void OnClick_Button2()
	{	
		// 効果音再生.
		Sound.Instance.playSe(eSe.c_se1);

		// Closes the window without choosing the mission screen.
		isButtonClick_	= true;
		isGoMission_	= false;
	}

	void OnClick_Button3()
	{
		// 効果音再生.
		Sound.Instance.playSe(eSe.c_se1);
		
		// Gives the same result as OnClick_Button2.
		isButtonClick_	= true;
		isGoMission_	= false;
	}

	// ----------------------------------------------------------------------
	// 終了処理.
	public override void FinalizeParts()
	{
		// Rewinds and disables every tweener, then hides the window.
		for (int i = 0; i < tweens_.Length; ++i)
		{
			tweens_[i].ResetToBeginning();
			tweens_[i].enabled = false;
		}
		this.gameObject.SetActive(false);
	}
}
