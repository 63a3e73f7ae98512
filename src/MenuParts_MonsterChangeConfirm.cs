/*
 * Shows a confirmation panel that puts two monsters side by side: the "After" unit beside the left
 * icon root and the "Before" unit beside the right one. Initialize runs once and loads the
 * hang_item prefab. It then builds one UnitChangeData per side, which finds that side's labels and
 * creates its icon, and sets up the two buttons under 2Button. StartMonsterChangeConfirm shows the
 * panel, fills both sides (a null unit hides its side) and loads catch points. It then starts a
 * per-frame Escape watcher that leads to the back callback. EndMonsterChangeConfirm stops that
 * watcher and hides the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Param;

public class MenuParts_MonsterChangeConfirm : MenuPartsBase
{
	/// <summary>
	/// Holds the widgets for one side of the comparison. Init must run before SetUnit, because
	/// SetUnit uses every field without null checks.
	/// </summary>
	private class UnitChangeData
	{
		public GameObject						objAttackGaugeRoot_;
		public UILabel							labelSkillDetail_;
		public UILabel							labelSkillName_;
		public UILabel							labelLSkillDetail_;
		public UILabel							labelLSkillName_;
		public UILabel							labelWeight_;
		public UILabel							labelAttack_;
		public UILabel							labelLevel_;
		public string                           messageSource_Attack_;
		public string							messageSource_Weight_;
		public string							messageSource_Level_;
		public UISprite							spriteElementIcon_;
		public MenuParts_IconUnit				iconUnit_;

		public UnitChangeData()
		{
		}

		public void Init(string labelRootPath, string iconRootPath, Transform rootTrans, GameObject unitIconResource )
		{
			// ラベルを取得
			this.labelLSkillDetail_					= rootTrans.FindChild("Monster/" + labelRootPath + "/Leader_skill/Caption_Label").GetComponent<UILabel>();
			this.labelLSkillName_					= rootTrans.FindChild("Monster/" + labelRootPath + "/Leader_skill/Leader_skillname_Label").GetComponent<UILabel>();
			this.labelSkillDetail_					= rootTrans.FindChild("Monster/" + labelRootPath + "/skill/Caption_Label").GetComponent<UILabel>();
			this.labelSkillName_					= rootTrans.FindChild("Monster/" + labelRootPath + "/skill/Leader_skillname_Label").GetComponent<UILabel>();
			this.labelAttack_						= rootTrans.FindChild("Monster/" + labelRootPath + "/Attack_Gauge/status/Attack_Label").GetComponent<UILabel>();
			this.labelLevel_						= rootTrans.FindChild("Monster/" + labelRootPath + "/Attack_Gauge/status/LV_Label").GetComponent<UILabel>();
			this.labelWeight_						= rootTrans.FindChild("Monster/" + labelRootPath + "/Attack_Gauge/status/Weight_Label").GetComponent<UILabel>();
			// The label texts in the prefab are kept as templates, since SetUnit overwrites the
			// labels. Each SetUnit starts again from these templates, so calling it repeatedly
			// never works on text that was already filled in.
			this.messageSource_Attack_				= labelAttack_.text;
			this.messageSource_Weight_				= labelWeight_.text;
			this.messageSource_Level_				= labelLevel_.text;

			this.objAttackGaugeRoot_				= rootTrans.FindChild("Monster/" + labelRootPath + "/Attack_Gauge/Attack_Gauge").gameObject;

			// アイコンを生成し配置
			GameObject obj = Instantiate( unitIconResource ) as GameObject;
			Utility.setParent( obj, rootTrans.FindChild("Monster/" + iconRootPath), true );
			
			iconUnit_ = obj.AddComponent<MenuParts_IconUnit>();
			iconUnit_.InitializeParts (null);
			iconUnit_.SetDrawLevel(false);
			iconUnit_.SetChangeDrawGrid(false);

			// 属性アイコン
			this.spriteElementIcon_					= rootTrans.FindChild("Monster/" + labelRootPath + "/Attack_Gauge/status/element_icon").GetComponent<UISprite>();
		}
		public void SetUnit( UserUnit unit )
		{
			// A null unit disables every widget on this side and returns before any master data
			// lookup. The old label text is left in place but hidden.
			if( unit == null )
			{
				this.labelAttack_.enabled = false;
				this.labelLevel_.enabled = false;
				this.labelLSkillDetail_.enabled = false;
				this.labelLSkillName_.enabled = false;
				this.labelSkillDetail_.enabled = false;
				this.labelSkillName_.enabled = false;
				this.labelWeight_.enabled = false;
				this.spriteElementIcon_.enabled = false;
				this.iconUnit_.SetDrawIcon( false );
				this.iconUnit_.DisableSlayerIcon();
				this.iconUnit_.DrawRaritySet( false );
				this.objAttackGaugeRoot_.SetActive( false );
				return;
			}

			// Everything is re-enabled, because an earlier call with a null unit may have hidden
			// this side.
			this.labelAttack_.enabled = true;
			this.labelLevel_.enabled = true;
			this.labelLSkillDetail_.enabled = true;
			this.labelLSkillName_.enabled = true;
			this.labelSkillDetail_.enabled = true;
			this.labelSkillName_.enabled = true;
			this.labelWeight_.enabled = true;
			this.spriteElementIcon_.enabled = true;
			this.iconUnit_.SetDrawIcon( true );
			this.iconUnit_.SetUnitIcon( unit.m_unit_id, true );
			this.iconUnit_.SetDrawCatchPoint(true);
			this.iconUnit_.SetUserUnitData(unit);
			this.objAttackGaugeRoot_.SetActive( true );

			MenuPartsUtility.SetUnitAttackGauge(this.objAttackGaugeRoot_.transform, unit);

			// モンスターステータス
			// ----------------------------------------------
			Param_m_unit	unitData		= MasterData.getUnitData( unit.m_unit_id );

			// 属性セット
			MenuPartsUtility.SetUnitElementIcon(unitData.id, spriteElementIcon_);

			
			//	ステータス表示
			Debug.Log("--------------------- " + GetServer_UserUnitMng.GetUnitMaxLv(unit.m_unit_id).ToString());
			// ATK反映
			labelAttack_.text		= TextMessage.Instance.castCtrlCode(	messageSource_Attack_, 1, (unitData.base_attack + unit.gauge_lvup).ToString()	);
			// The second substitution runs on the text that already holds slot 1, so these two
			// lines must stay in order. For example, base_attack 100, gauge_lvup 20 and
			// gauge_bonus 5 fill slot 1 with "120" and slot 2 with "5".
			labelAttack_.text		= TextMessage.Instance.castCtrlCode(	labelAttack_.text, 2, ( unit.gauge_bonus ).ToString()	);
			// Weight反映
			labelWeight_.text		= TextMessage.Instance.castCtrlCode(	messageSource_Weight_, 1, unitData.weight.ToString() );
			// Level反映
			labelLevel_.text		= TextMessage.Instance.castCtrlCode(	messageSource_Level_, 1, unit.level.ToString()	);
			// Slot 2 of the level template takes the unit's maximum level from
			// GetServer_UserUnitMng, next to the current level in slot 1.
			labelLevel_.text		= TextMessage.Instance.castCtrlCode(	labelLevel_.text, 2, ( GetServer_UserUnitMng.GetUnitMaxLv( unit.m_unit_id ) ).ToString()	);

			// スキル
			// ----------------------------------------------
			// スキルデータ取得
			Param_m_unit_skill			skillData = MasterData.getUnitSkillData( unitData.normal_skill_no );
			// The skill names and descriptions come from master data through the normal and leader
			// skill numbers of the unit's master entry.
			Param_m_leader_skill		lskillData = MasterData.getLeaderSkillData( unitData.leader_skill_no );

			// 表示
			labelLSkillName_.text		= lskillData.name;
			labelLSkillDetail_.text	= lskillData.description;
			labelSkillName_.text		= skillData.name;
			labelSkillDetail_.text		= skillData.description;

		}
	}


	

	// Data
	private string[]		usePartsChildName_ = new string[]{
		"Prefabs/GUI/Menu/hang_item_01",
	};
	
	/// <summary>
	/// Index of the hang_item prefab in both usePartsChildName_ and objPartsChildResource_.
	/// </summary>
	private const int		PARTS_USE_CHILD_HANG_ITEM = 0;

	/// <summary>
	/// Receives the held icon's UserUnit. It stays null until SetCB_IconUnit is called, and until
	/// then holds are ignored.
	/// </summary>
	private Action<UserUnit>	onHoldCB_;


	// BaseData
	private GameObject[]	objPartsChildResource_;
	private Transform		transform_;

	private UnitChangeData	afterUnitData_;
	private UnitChangeData	beforeUnitData_;

	// Delegate
	// ---------------------------
	public delegate void ButtonCB();

	private ButtonCB		buttonCB_Back;
	private ButtonCB		buttonCB_Ok;


	/// <summary>
	/// Handle to the running Escape watcher. It is kept so the watcher can be stopped, and so no
	/// more than one runs at a time.
	/// </summary>
	private IEnumerator _checkBackButtonRoutine;



	public override void Initialize()
	{
		// The isInit_ guard makes repeated calls, including the one from InitializeParts, do
		// nothing after the first.
		if( isInit_ ){ return; }

		transform_ = this.transform;


		// プレハブ準備
		objPartsChildResource_ = new GameObject[usePartsChildName_.Length];
		for( int i=0; i<usePartsChildName_.Length; i++ )
		{
			objPartsChildResource_[i] = Resources.Load( usePartsChildName_[i] ) as GameObject;
		}
	
		// Monsterデータ
		{
			this.afterUnitData_					= new UnitChangeData();
			// The "After" labels pair with the left icon root and the "Before" labels with the
			// right one. Both icons share one hold handler, which tells them apart by button
			// object.
			this.afterUnitData_.Init( "After", "MonsterIcon_Root_L", transform_, objPartsChildResource_[PARTS_USE_CHILD_HANG_ITEM] );
			this.afterUnitData_.iconUnit_.SetButtonCB_OnHold( onHoldCB_IconUnit );
			
			this.beforeUnitData_				= new UnitChangeData();
			this.beforeUnitData_.Init( "Before", "MonsterIcon_Root_R", transform_, objPartsChildResource_[PARTS_USE_CHILD_HANG_ITEM] );
			this.beforeUnitData_.iconUnit_.SetButtonCB_OnHold( onHoldCB_IconUnit );
		}


		// ボタン
		Utility.setupButton( transform_.FindChild("2Button/Button1").gameObject, true, eButtonTrigger.Click, this );
		Utility.setupButton( transform_.FindChild("2Button/Button2").gameObject, true, eButtonTrigger.Click, this );

		isInit_ = true;
	}
	
	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();

		// The panel stays hidden until StartMonsterChangeConfirm turns it on.
		this.gameObject.SetActive( false );

		// 操作禁止の場合は解除されるまで待機
		while( !Input.enable )
		{
			// Finishes only after input is enabled, so a caller that waits on this coroutine
			// cannot go on while input is locked.
			yield return 0;
		}
	}

	public IEnumerator StartMonsterChangeConfirm( UserUnit afterUnit, UserUnit beforeUnit )
	{
		this.gameObject.SetActive( true );

		afterUnitData_.SetUnit( afterUnit );
		beforeUnitData_.SetUnit( beforeUnit );

		// Catch points load one after the other, first After and then Before. A side with a null
		// unit skips loading.
		if( afterUnit != null )
		{
			yield return StartCoroutine( afterUnitData_.iconUnit_.LoadCatchPoint() );
			afterUnitData_.iconUnit_.SetDrawCatchPoint( true );
		}

		if( beforeUnit != null )
		{
			yield return StartCoroutine( beforeUnitData_.iconUnit_.LoadCatchPoint() );
			beforeUnitData_.iconUnit_.SetDrawCatchPoint( true );
		}

		// Any earlier watcher is stopped before a new one starts, so calling Start twice does not
		// stack Escape handlers.
		if( _checkBackButtonRoutine != null )
		{
			StopCoroutine( _checkBackButtonRoutine );
			_checkBackButtonRoutine = null;
		}
		_checkBackButtonRoutine = checkBackButtonRoutine();
		StartCoroutine( _checkBackButtonRoutine );

		yield break;
	}


	public IEnumerator EndMonsterChangeConfirm()
	{
		if( _checkBackButtonRoutine != null )
		{
			StopCoroutine( _checkBackButtonRoutine );
			_checkBackButtonRoutine = null;
		}


		FinalizeParts();

		yield break;
	}


	/// <summary>
	/// もどる入力待機
	/// </summary>
	private IEnumerator checkBackButtonRoutine()
	{
		while( true )
		{
			// Yields first, so the first Escape check happens one frame after the watcher starts.
			yield return null;

			// An Escape press is ignored while input is disabled, while a tutorial is active or
			// while the communication error window is open.
			if( !Input.GetKeyDown( KeyCode.Escape ) ){ continue; }

			if( !Input.enable ){ continue; }

			if( Tutorial.Instance.isActive() ){ continue; }

			if( CommErrorWindow.Instance.isOpen() ){ continue; }


			// もどる
			if( buttonCB_Back != null )
			{
				// OnClick_Button1 stops this same coroutine before it calls back. One Escape press
				// therefore fires back only once, until StartMonsterChangeConfirm runs again.
				OnClick_Button1();
			}
		}
	}

	/// <summary>
	/// キャンセルボタン
	/// </summary>
	void OnClick_Button1()
	{
		// When no back callback is set, nothing happens and the Escape watcher keeps running.
		if( buttonCB_Back != null )
		{
			// もどる入力を解除
			if( _checkBackButtonRoutine != null )
			{
				StopCoroutine( _checkBackButtonRoutine );
				_checkBackButtonRoutine = null;
			}

			buttonCB_Back();
		}
	}

	public void SetOnButtonCB_BackButton( ButtonCB method )
	{
		buttonCB_Back = method;
	}


	/// <summary>
	/// OKボタン
	/// </summary>
	void OnClick_Button2()
	{
		// Unlike back, OK does not stop the Escape watcher. It keeps running until
		// EndMonsterChangeConfirm or a back press stops it.
		if( buttonCB_Ok != null )
		{
			buttonCB_Ok();
		}
	}

	public void SetOnButtonCB_OkButton( ButtonCB method )
	{
		buttonCB_Ok = method;
	}

	public override void FinalizeParts()
	{
		// Only deactivates the panel. The views built in Initialize are kept for the next
		// StartMonsterChangeConfirm.
		this.gameObject.SetActive( false );
	}

	private void onHoldCB_IconUnit( GameObject arg )
	{
		// Forwards the held icon's UserUnit only when the hold callback is set and
		// IsDrawIconActive reports true for that icon. A hold on any other object is ignored.
		if( arg == this.afterUnitData_.iconUnit_.GetButtonObject() && this.onHoldCB_ != null && afterUnitData_.iconUnit_.IsDrawIconActive() )
		{
			this.onHoldCB_( afterUnitData_.iconUnit_.GetUserUnitdata() );
			return;
		}
		else if( arg == this.beforeUnitData_.iconUnit_.GetButtonObject() && this.onHoldCB_ != null && beforeUnitData_.iconUnit_.IsDrawIconActive() )
		{
			this.onHoldCB_( beforeUnitData_.iconUnit_.GetUserUnitdata() );
			return;
		}
	}

	public void SetCB_IconUnit( Action<UserUnit> cb )
	{
		// A null argument is ignored, so this setter cannot clear a callback that is already set.
		if( cb != null )
		{
			this.onHoldCB_ = cb;
		}
	}
}
