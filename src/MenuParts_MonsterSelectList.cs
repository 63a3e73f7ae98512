/*
 * Runs a scrolling panel of six feature tiles (party editing, power-up, evolution, sale, the
 * monster list and crane selection), plus a badge that counts new monsters and a live label for
 * the power-up event. Initialize runs only once and caches the child objects, tweens and labels
 * that every later method reads. InitializeParts then parks the panel out of view, hides the
 * scroll bar and restarts a one-second polling coroutine for the event label.
 * StartMonsuterSelectListSlideInAnimation plays the "in" tweens and then shows the scroll bar.
 * Each tile click passes a ClosedFuncWindow check before it calls the delegate the owner
 * registered through a SetButtonCB_ method, and FinalizeParts rewinds the tweens, stops the
 * polling and hides the bar again.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// モンスター一覧パーツ.
/// </summary>
public class MenuParts_MonsterSelectList : MenuPartsBase {

	/// <summary>
	/// ボタン押下時デリゲート譲渡クラス.
	/// </summary>
	public delegate void ButtonCB();

	/// <summary>
	/// パーツ格納のTransform.
	/// </summary>
	private Transform transform_ = null;


	/// <summary>
	/// While the tutorial is active, scrolling is switched off through both this view and the bar's
	/// collider. The bar itself is shown only after the slide-in finishes.
	/// </summary>
	private UIScrollView listScrollView_ = null;
	private UIScrollBar listScrollBar_ = null;
	/// <summary>
	/// Bar collider, enabled or disabled together with the scroll view depending on the tutorial
	/// state.
	/// </summary>
	private BoxCollider _scroll_bar_collider = null;


	//	ボタンデリゲート.
	
	ButtonCB	buttonCB_EditParty = null;				//!<パーティ編成メソッド格納.
	/// <summary>
	/// Each callback stays null until its setter is called. A click then does nothing beyond the
	/// closed-function check.
	/// </summary>
	ButtonCB	buttonCB_SelectCrane = null;			//!<クレーン選択メソッド格納.
	ButtonCB	buttonCB_PowerUpUnit = null;			//!<強化合成メソッド格納.
	ButtonCB	buttonCB_EvolutionUnit = null;			//!<進化合成メソッド格納.
	ButtonCB	buttonCB_SaleUnit = null;				//!<売却メソッド格納.
	ButtonCB	buttonCB_UnitTable	= null;				//!<モンスター図鑑メソッド格納.
	ButtonCB	buttonCB_CraneList = null;				//!<クレーン保管所メソッド格納.

	//	モーション.
	private UITweener[]	uiTweens_ = null;

	/// <summary>
	/// イベント情報更新処理.
	/// </summary>
	private IEnumerator updateEventRoutine_ = null;



	/// <summary>
	/// 各ボタン用オブジェクトリソース
	/// </summary>
	/// <remarks>
	/// ほぼ使われない可能性はあるが、念のためリソースを持っておくためのメンバ.
	/// ボタンが少ない場合は特に用事ないという話.
	/// </remarks>
	private GameObject objButton_EditParty			= null;
	private GameObject objButton_SelectCrane		= null;
	private GameObject objButton_PowerUpUnit		= null;
	private GameObject objButton_EvolutionUnit		= null;
	private GameObject objButton_SaleUnit			= null;
	private GameObject objButton_UnitTable			= null; //<! モンスター一覧


	/// <summary>
	/// モンスター一覧画面_未チェックモンスター数情報表示ラベル
	/// </summary>
	UILabel labelNewUnitNum_	= null;

	/// <summary>
	/// Shows the remaining time of the power-up event with the highest value. updateEvent switches
	/// its GameObject on or off each second.
	/// </summary>
	UILabel labelPowerUpGreatSuccessInfo_ = null;

	/// <summary>
	/// モンスターのNewのまま表示ってGameObject
	/// </summary>
	private GameObject objUnitNew_    = null;


	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Initialize()
	{
		// Later calls return at once, so the FindChild lookups and tween disabling run only on the
		// first call even though InitializeParts calls this every time.
		if(isInit_){ return; }

		transform_ = this.transform;

		//	リソースのロード.
		listScrollView_ = transform_.FindChild("ScrollView").GetComponent<UIScrollView>();
		listScrollBar_ = transform_.FindChild ("ScrollBar").GetComponent<UIScrollBar> ();
		_scroll_bar_collider = (BoxCollider)this.listScrollBar_.collider;


		// Every tweener under the panel is collected and disabled so that none starts on its own.
		// The slide-in resumes and plays the "in" group explicitly.
		uiTweens_ = NGUITweenUtility.GetTweeners(transform_);
		for(int i=0; i<uiTweens_.Length; ++i)
		{
			uiTweens_[i].enabled = false;
		}

		// Badge object switched on or off by the new-monster count. Its label child is cached in
		// InitializeLabel.
		objUnitNew_ = this.transform_.FindChild ("ScrollView/Draggable/05_List_tip/new").gameObject;

		// Order matters: InitializeLabel reads objButton_UnitTable and objButton_PowerUpUnit,
		// which InitializeButton assigns.
		InitializeButton();
		InitializeLabel();

		isInit_ = true;
	}

	/// <summary>
	/// パーツの初期化.
	/// </summary>
	public override IEnumerator InitializeParts( Hashtable args )
	{
		Initialize();

		// Parks the panel at x = 9999, out of view.
		transform_.localPosition = new Vector3(9999.0f, 0f, 0f);


		this.listScrollBar_.gameObject.SetActive (false);


		NGUITweenUtility.Stop(uiTweens_);

		// Stopping the old routine first keeps a repeated InitializeParts from leaving two polling
		// loops writing to the same label.
		if(updateEventRoutine_ != null)
		{
			this.StopCoroutine(updateEventRoutine_);
		}
		updateEventRoutine_ = updateEvent();
		this.StartCoroutine(updateEventRoutine_);

		// Both branches set the flags explicitly, because an earlier call during the tutorial may
		// have left dragging and the bar collider disabled.
		if (Tutorial.Instance.isActive())
		{
			this.listScrollView_.enabled = false;

			this._scroll_bar_collider.enabled = false;
		}
		else
		{
			this.listScrollView_.enabled = true;

			this._scroll_bar_collider.enabled = true;
		}

		// The coroutine ends only once global input is enabled, so a caller yielding on it resumes
		// after that.
		while(!Input.enable){ yield return 0; }
	}

	/// <summary>
	/// ボタン類を初期化します
	/// </summary>
	private void InitializeButton()
	{
		//ボタンゲームオブジェクトの取得
		this.objButton_EditParty		= this.transform_.FindChild("ScrollView/Draggable/01_Team_tip").gameObject;
		this.objButton_PowerUpUnit		= this.transform_.FindChild("ScrollView/Draggable/02_PowerUp_tip").gameObject;
		this.objButton_EvolutionUnit	= this.transform_.FindChild("ScrollView/Draggable/03_Evo_tip").gameObject;
		this.objButton_SaleUnit			= this.transform_.FindChild("ScrollView/Draggable/04_Sale_tip").gameObject;
		this.objButton_UnitTable		= this.transform_.FindChild("ScrollView/Draggable/05_List_tip").gameObject;
		this.objButton_SelectCrane		= this.transform_.FindChild("ScrollView/Draggable/012_Crane_tip").gameObject;

		//ボタンの初期化
		Utility.setupButton (this.objButton_EditParty, true, eButtonTrigger.Click, this);
		Utility.setupButton (this.objButton_PowerUpUnit, true, eButtonTrigger.Click, this);
		Utility.setupButton (this.objButton_EvolutionUnit, true, eButtonTrigger.Click, this);
		Utility.setupButton (this.objButton_SaleUnit, true, eButtonTrigger.Click, this);
		Utility.setupButton (this.objButton_UnitTable, true, eButtonTrigger.Click, this);
		Utility.setupButton (this.objButton_SelectCrane, true, eButtonTrigger.Click, this);
	}

	private void InitializeLabel()
	{
		this.labelNewUnitNum_ = this.objButton_UnitTable.transform.FindChild("new/Label").GetComponent<UILabel>();

		this.labelPowerUpGreatSuccessInfo_ = this.objButton_PowerUpUnit.transform.FindChild("pos/event_Label").GetComponent<UILabel> ();
	}

	/// <summary>
	/// Motion_03_14.
	/// </summary>
	public IEnumerator StartMonsuterSelectListSlideInAnimation()
	{
		//スクロールバーを一番上にもっていく
		this.listScrollView_.SetDragAmount (0f, 0f, true);

		// Count comes from local save data. Zero or less hides the badge, the same rule
		// SetNewUnitNum applies.
		int newUnitNum = LocalSaveData.Instance.getNewUnitNum ();
		if (newUnitNum > 0)
		{
			objUnitNew_.SetActive(true);
			labelNewUnitNum_.text = newUnitNum.ToString ();
		}
		else
		{
			objUnitNew_.SetActive(false);
		}

		if ( listScrollView_ != null )
		{
//			render_queue値書き換え対策.
			listScrollView_.panel.SetDirty();
			// Waits one frame after marking the panel dirty so it is rebuilt before the tweens
			// start.
			yield return null;
		}

		// Resume then Play the "in" group. The loop checks every frame until none of those tweens
		// is still playing.
		NGUITweenUtility.Resume(uiTweens_, "in");
		NGUITweenUtility.Play  (uiTweens_, "in");
		while ( NGUITweenUtility.IsPlaying(uiTweens_, "in") ) { yield return null; }

		listScrollBar_.gameObject.SetActive (true);

		yield break;
	}



	//-- コールバック先 --

	/// <summary>
	/// パーティ編成ボタン.
	/// </summary>
	void OnClick_01_Team_tip()
	{
		Debug.Log("チーム編成 押された");
		// If the function is closed, a sound effect plays, the closed-function window opens and
		// the registered callback is skipped. The other tile handlers follow the same pattern,
		// each with its own function id.
		if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Team_Edit))
		{
			Sound.Instance.playSe(eSe.c_se2);
			ClosedFuncWindow.Instance.openAndCloseWait();
			return;
		}
		if( buttonCB_EditParty != null ){ buttonCB_EditParty(); }
	}

	/// <summary>
	/// 強化合成ボタンを押したら.
	/// </summary>
	void OnClick_02_PowerUp_tip()
	{
		Debug.Log("強化合成 押された");
		if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Team_Upgrade))
		{
			Sound.Instance.playSe(eSe.c_se2);
			ClosedFuncWindow.Instance.openAndCloseWait();
			return;
		}
		if( buttonCB_PowerUpUnit != null ){ buttonCB_PowerUpUnit(); }
	}

	/// <summary>
	/// 進化合成ボタン.
	/// </summary>
	void OnClick_03_Evo_tip()
	{
		Debug.Log("進化合成 押された");
		if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Team_Evolution))
		{
			Sound.Instance.playSe(eSe.c_se2);
			ClosedFuncWindow.Instance.openAndCloseWait();
			return;
		}
		if( buttonCB_EvolutionUnit != null ){ buttonCB_EvolutionUnit(); }
	}

	/// <summary>
	/// 売却ボタン.
	/// </summary>
	void OnClick_04_Sale_tip()
	{
		Debug.Log("モンスター売却 押された");
		if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Team_Sell))
		{
			Sound.Instance.playSe(eSe.c_se2);
			ClosedFuncWindow.Instance.openAndCloseWait();
			return;
		}
		if( buttonCB_SaleUnit != null ){ buttonCB_SaleUnit(); }
	}


	/// <summary>
	/// 図鑑ボタン.
	/// </summary>
	void OnClick_05_List_tip()
	{
		Debug.Log("モンスター一覧 押された");
		if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Team_List))
		{
			Sound.Instance.playSe(eSe.c_se2);
			ClosedFuncWindow.Instance.openAndCloseWait();
			return;
		}
		if( buttonCB_UnitTable != null ){ buttonCB_UnitTable(); }
	}



	/// <summary>
	/// クレーン選択ボタン.
	/// </summary>
	void OnClick_012_Crane_tip()
	{
		Debug.Log("クレーン選択 押された");
		// Crane selection needs both function ids open; if either is closed, the click is blocked.
		if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Team_Cranelab)
		   || ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Base_Cranelab) )
		{
			Sound.Instance.playSe(eSe.c_se2);
			ClosedFuncWindow.Instance.openAndCloseWait();
			return;
		}
		if( buttonCB_SelectCrane != null ){ buttonCB_SelectCrane(); }
	}

	//-- 外部設定系 --

	/// <summary>
	/// パーティ編成ボタン押した時の設定.
	/// </summary>
	public void SetButtonCB_EditParty(ButtonCB method)
	{
		buttonCB_EditParty = method;
	}

	/// <summary>
	/// 強化合成ボタンを押した時の設定.
	/// </summary>
	public void SetButtonCB_PowerUpUnit( ButtonCB method )
	{
		buttonCB_PowerUpUnit = method;
	}

	/// <summary>
	/// 進化合成ボタン押した時の設定.
	/// </summary>
	public void SetButtonCB_EvolutionUnit(ButtonCB method)
	{
		buttonCB_EvolutionUnit = method;
	}

	/// <summary>
	/// 売却ボタン押した時の設定.
	/// </summary>
	public void SetButtonCB_SaleUnit(ButtonCB method)
	{
		buttonCB_SaleUnit = method;
	}

	/// <summary>
	/// 図鑑ボタン押した時の設定.
	/// </summary>
	public void SetButtonCB_UnitTable(ButtonCB method)
	{
		buttonCB_UnitTable = method;
	}

	/// <summary>
	/// クレーン選択ボタン押した時の設定.
	/// </summary>
	public void SetButtonCB_SelectCrane(ButtonCB method)
	{
		buttonCB_SelectCrane = method;
	}

	/// <summary>
	/// モンスター未チェック数セット
	/// </summary>
	public void SetNewUnitNum( int new_num )
	{
		// Zero or a negative count hides the badge and leaves the label text as it was.
		if( new_num > 0 )
		{
			objUnitNew_.SetActive(true);
			labelNewUnitNum_.text = new_num.ToString();
		}
		else
		{
			objUnitNew_.SetActive(false);
		}

	}


	/// <summary>
	/// 非表示化前の後始末処理等.
	/// </summary>
	public override void FinalizeParts()
	{
		// Rewinding every tween makes the next slide-in start from its beginning pose.
		for (int i = 0; i < this.uiTweens_.Length; ++i)
		{
			this.uiTweens_[i].ResetToBeginning();
		}

		if(updateEventRoutine_ != null)
		{
			this.StopCoroutine(updateEventRoutine_);
			// Clearing the reference lets the next InitializeParts skip the stop and start a fresh
			// routine.
			updateEventRoutine_ = null;
		}

		//スクロールバーを非表示にする
		this.listScrollBar_.gameObject.SetActive (false);
	}

	private IEnumerator updateEvent()
	{
		// Cached once. The loop below runs until InitializeParts or FinalizeParts stops the
		// routine.
		GameObject powerupObj = this.labelPowerUpGreatSuccessInfo_.gameObject;
		while(true)
		{
			// With no home info, the label keeps its previous visibility and text until the next
			// poll.
			Param.HomeInfoData homeData = GetServer_EventInfoMng.GetEventInfoData();
			if(homeData != null)
			{
				Param.EventData[] eventData = homeData.event_data;
				// Keeps only power-up great-success events that GetServer_EventInfoMng.isinEvent
				// accepts as currently running.
				Param.EventData[] powerupEvs = Array.FindAll(eventData, a => { 
					return a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Powerup_Greatsccess && GetServer_EventInfoMng.isinEvent(a);
				});

				if(powerupEvs.Length > 0)
				{
					powerupObj.SetActive(true);

					// Picks the event with the largest event_value, and on a tie the first one is
					// kept. restTime is that event's end minus the current server time, and
					// DispEventPowerup treats it as seconds. If no value exceeds 0, both max and
					// restTime stay 0. Example: values 2 and 3 ending 600 and 7200 seconds from
					// now give max 3 and restTime 7200.
					int max = 0;
					int restTime = 0;
					foreach(Param.EventData pe in powerupEvs)
					{
						if(pe.event_value > max)
						{
							max = pe.event_value;
							restTime = pe.event_end - WWWManager.Instance.getNowTime();
						}
					}

					DispEventPowerup(max, restTime);
				}
				else
				{
					powerupObj.SetActive(false);
				}
			}
	
			// Polls once per second, so the countdown text refreshes at that rate.
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Shows the coarsest fitting unit. Under 60 minutes it uses message 3007 with the minutes
	/// rounded up, under 24 hours message 3006 with hours rounded up, and otherwise message 3005
	/// with days rounded up. Examples: 3000 s is 50 min and shows "50"; 7200 s is 120 min, which is
	/// 2 h and shows "2"; 90000 s is 25 h, which is about 1.04 days and shows "2". A negative
	/// restTime falls into the minutes branch.
	/// </summary>
	public void DispEventPowerup(int powerUp, int restTime)
	{
		float restSec = restTime;
		float restMin = restSec / 60f;

		// 60分未満
		if(restMin < 60f){
			this.labelPowerUpGreatSuccessInfo_.text = TextMessage.Instance.getMessage(3007);
			// castCtrlCode puts the rounded-up count into control code 1 of the fetched message.
			this.labelPowerUpGreatSuccessInfo_.text = TextMessage.Instance.castCtrlCode(this.labelPowerUpGreatSuccessInfo_.text, 1, ((int)Mathf.Ceil(restMin)).ToString() );
			return;
		}

		float restHour = restMin / 60f;

		// 24時間未満
		if(restHour < 24f){
			this.labelPowerUpGreatSuccessInfo_.text = TextMessage.Instance.getMessage(3006);
			this.labelPowerUpGreatSuccessInfo_.text = TextMessage.Instance.castCtrlCode(this.labelPowerUpGreatSuccessInfo_.text, 1, ((int)Mathf.Ceil(restHour)).ToString() );
			return;
		}

		float restDay = restHour / 24f;

		// それ以上
		this.labelPowerUpGreatSuccessInfo_.text = TextMessage.Instance.getMessage(3005);
		this.labelPowerUpGreatSuccessInfo_.text = TextMessage.Instance.castCtrlCode(this.labelPowerUpGreatSuccessInfo_.text, 1, ((int)Mathf.Ceil(restDay)).ToString() );

		return;
	}

}
