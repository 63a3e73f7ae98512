/*
 * Builds the base-area menu: five facility icons drawn at a tier set by their level, lock marks on
 * functions not yet opened, a ranking button whose labels and tween follow the current colosseum
 * ranking event, and a coroutine that checks events once a second to toggle badges.
 * InitializeParts must run first, because it caches root_, light_ and the ranking references that
 * updateEvent and EnterAreaScaling read. FinalizeParts stops the checking coroutine. MyOnClick
 * maps a clicked icon to an eFacility for the callback and stores its name, which EnterAreaScaling
 * later uses as the zoom target.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MenuParts_BaseAreaSelect : MenuPartsBase
{
	/// <summary>
	/// Level thresholds used by setIconFromLevel: levels below 3 show tier 1, 3 to 6 show tier 2, 7
	/// to 9 show tier 3, and 10 or more show tier 4.
	/// </summary>
	public const int LV2_BOADER = 3;
	public const int LV3_BOADER = 7;
	public const int LV4_BOADER = 10;

	/// <summary>
	/// Child names of the facility icons under root_. MyOnClick compares the clicked object's name
	/// against these, so they must match the hierarchy names exactly.
	/// </summary>
	private const string HEADQUARTERS = "Icon_01";
	private const string COLOSSEUM    = "Icon_02";
	private const string CRANE_LAB    = "Icon_03";
	private const string MINE         = "Icon_04";
	private const string MATERIAL_LAB = "Icon_05";

	private Transform transform_;
	private Transform root_;
	private string selectedFacilityName_;
	private GameObject light_;
	private UILabel rankingButtonLabel_;
	private UILabel rankingButtonMiniLabel_;
	private UIButton[] rankingUIButtons_;
	private Collider[] rankingButtonColliders_;
	private Transform rankingGuerrillaIconTrans_;
	private UITweener[] rankingButtonTweener_;
	/// <summary>
	/// Kept so that FinalizeParts can stop this exact coroutine instance.
	/// </summary>
	private IEnumerator updateEventCoroutine_;

	private Action<eFacility> selectedFacilityCB_;
	private Action selectRankingCB_;

	public void setSelectedFacilityCB(Action<eFacility> cb) { selectedFacilityCB_ = cb; }
	public void setSelectedRankingCB(Action cb)             { selectRankingCB_ = cb; }

	public override IEnumerator InitializeParts(Hashtable args)
	{
		transform_ = base.transform;
		root_ = transform_.Find("Transform");
		light_ = root_.Find("Icon_04/light").gameObject;

		// マイページ情報かベースから、施設レベルを取ってくる
		Param.UserBase userBase = GetServer_UserBaseMng.GetUserBase();
		// The headquarters level is the integer average of the four facility levels. For example,
		// 3+4+5+6 = 18, and 18/4 truncates to 4, which is tier 2.
		int headquartersLebel = userBase.crane_lab_lv + userBase.mine_lv + userBase.material_lab_lv + userBase.colosseum_lv;
		headquartersLebel /= 4;

		// アイコンに反映
		setIconFromLevel(root_.Find(HEADQUARTERS), headquartersLebel);
		setIconFromLevel(root_.Find(CRANE_LAB), userBase.crane_lab_lv);
		setIconFromLevel(root_.Find(MINE), userBase.mine_lv);
		setIconFromLevel(root_.Find(MATERIAL_LAB), userBase.material_lab_lv);
		setIconFromLevel(root_.Find(COLOSSEUM), userBase.colosseum_lv);

		//開放経過に応じて表示を切り替え
		if (ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Base_Hq))
		{
			ClosedFuncWindow.Instance.CloseMarkEnable(root_.Find(HEADQUARTERS));			
		}
		if (ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Base_Cranelab))
		{
			ClosedFuncWindow.Instance.CloseMarkEnable(root_.Find(CRANE_LAB));
		}
		if (ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Base_Mine))
		{
			ClosedFuncWindow.Instance.CloseMarkEnable(root_.Find(MINE));
		}
		if (ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Base_Materiallab))
		{
			ClosedFuncWindow.Instance.CloseMarkEnable(root_.Find(MATERIAL_LAB));
		}
		if (ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Base_Colosseum))
		{
			ClosedFuncWindow.Instance.CloseMarkEnable(root_.Find(COLOSSEUM));
		}

		// Click setup for this object with this component as the target. The argument form fits
		// MyOnClick, which receives the clicked GameObject.
		Utility.setupButtonWithArgument(gameObject, true, eButtonTrigger.Click, this, null);

		TextMessage textMsg = TextMessage.Instance;

		// The labels stay cached across repeated InitializeParts calls. On the first run,
		// SetLabelText finds them; later runs only reset the text. These defaults (message 4224
		// and an empty mini label) stay unless a matching ranking event below overwrites them.
		if(rankingButtonLabel_ != null)
		{
			rankingButtonLabel_.text = textMsg.getMessage(4224);
		}
		else
		{
			rankingButtonLabel_ = SetLabelText("01_Ranking/pos/Ranking_Label", TextMessage.Instance.getMessage(4224));
		}

		if(rankingButtonMiniLabel_ != null)
		{
			rankingButtonMiniLabel_.text = string.Empty;
		}
		else
		{
			rankingButtonMiniLabel_ = SetLabelText("01_Ranking/pos/Whet_Label", string.Empty);
		}

		// The button and collider arrays are looked up once and then reused on later
		// initializations.
		if(rankingUIButtons_ == null)
		{
			rankingUIButtons_ = transform_.FindChild("01_Ranking").GetComponentsInChildren<UIButton>();
		}

		if(rankingButtonColliders_ == null)
		{
			rankingButtonColliders_ = transform_.FindChild("01_Ranking").GetComponentsInChildren<Collider>();
		}

		// The guerrilla icon starts hidden. Only updateEvent turns it on.
		rankingGuerrillaIconTrans_ = transform_.FindChild("01_Ranking/pos/Icon_Point_Double");

		if(rankingGuerrillaIconTrans_ != null)
		{
			rankingGuerrillaIconTrans_.gameObject.SetActive(false);
		}

		rankingButtonTweener_ = transform_.FindChild("01_Ranking").GetComponentsInChildren<UITweener>();

		// All ranking tweens are stopped, so the "active" tween plays only when the event branch
		// below chooses it.
		NGUITweenUtility.Stop(rankingButtonTweener_, string.Empty);

		// "ランキング"ボタンのコライダー
		if(rankingButtonColliders_ != null)
		{
			Utility.setupButton(transform_.FindChild("01_Ranking").gameObject, true, eButtonTrigger.Click, this);
		}

		// コロシアムキャンペーン

		Param.HomeInfoData evInfo = GetServer_EventInfoMng.GetEventInfoData();
		Param.EvRankingInfo rankingInfo = GetServer_RankingInfoMng.GetRankingInfo();

		if(evInfo != null)
		{
			Param.EventData[] evData = evInfo.event_data;
			
			if (evData != null && evData.Length > 0)
			{
				foreach (Param.EventData ev in evData)
				{
					// Only colosseum ranking events that are currently in period, have master data
					// and have ranking info with a positive m_colosseum_ev_id change the button.
					// If several match, each one overwrites the labels in turn, so the last one
					// processed is what shows.
					if (ev.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Colosseum_Ranking
					    && GetServer_EventInfoMng.isinEvent(ev))
					{
						Param_m_colosseum_ev mColosseumEv = MasterData.getColosseumEvDataFromId(ev.event_target_id);
						
						if(mColosseumEv != null && rankingInfo != null && rankingInfo.m_colosseum_ev_id > 0)
						{
							bool isIncentiveReceived = false;
							DateTime incentiveReceiveTime = new DateTime();
							
							// The incentive counts as received only when incentive_received parses
							// as a date. An empty or unparsable value means not received.
							isIncentiveReceived = DateTime.TryParse(rankingInfo.incentive_received, out incentiveReceiveTime);
							
							// Status 1 or 2 plays the "active" tween and shows the event name
							// together with its start and end dates. Any other status shows the
							// name, and shows message 4957 only for status 3 or 4.
							if(rankingInfo.status == 1
							   || rankingInfo.status == 2)
							{
								NGUITweenUtility.Play(rankingButtonTweener_, "active");
								
								DateTime st_Time = new DateTime();
								
								// The master data's stamp strings take priority. If they don't
								// parse, the event's unix start and end times are converted
								// through unixTimeToDateTime_Japan instead.
								if(!DateTime.TryParse(mColosseumEv.event_start_stamp, out st_Time))
								{
									st_Time = Utility.unixTimeToDateTime_Japan((double)ev.event_start);
								}
								
								DateTime end_Time = new DateTime();
								
								if(!DateTime.TryParse(mColosseumEv.event_end_stamp, out end_Time))
								{
									end_Time = Utility.unixTimeToDateTime_Japan((double)ev.event_end);
								}

								if(rankingButtonLabel_ != null)
								{
									rankingButtonLabel_.text = mColosseumEv.name;
								}
								
								if(rankingButtonMiniLabel_ != null)
								{
									// Control codes 1 and 2 in message 4228 are replaced with the
									// start and end dates as month/day without zero padding, for
									// example "3/5" and "3/12".
									rankingButtonMiniLabel_.text = textMsg.castCtrlCode(textMsg.castCtrlCode(textMsg.getMessage(4228), 1 ,st_Time.Month + "/" + st_Time.Day), 2 ,end_Time.Month + "/" + end_Time.Day);
								}
							}
							else if(rankingInfo.score > 0)
							{
								// The two flags split status 4 by whether the incentive was
								// received, but together they are true for exactly status 3 or 4,
								// the same condition as the zero-score branch below.
								bool isLastUpdate = ((rankingInfo.status == 3)
							                     || (rankingInfo.status == 4 && !isIncentiveReceived));
								bool isResult = (rankingInfo.status == 4 && isIncentiveReceived);
								                  
								if(rankingButtonLabel_ != null)
								{
									rankingButtonLabel_.text = mColosseumEv.name;
								}
								
								if(isLastUpdate || isResult)
								{
									rankingButtonMiniLabel_.text = textMsg.getMessage(4957);
								}
							}
							else
							{
								bool isLastUpdate = (rankingInfo.status == 3);
								bool isResult = (rankingInfo.status == 4);
								
								if(rankingButtonLabel_ != null)
								{
									rankingButtonLabel_.text = mColosseumEv.name;
								}
								
								if(isLastUpdate || isResult)
								{
									rankingButtonMiniLabel_.text = textMsg.getMessage(4957);
								}
							}

						}
					}
				}
			}
		}

		// Polling starts only after rankingGuerrillaIconTrans_ has been set above, because
		// updateEvent reads it.
		updateEventCoroutine_ = updateEvent();
		StartCoroutine(updateEventCoroutine_);

		// iTweenが残っているようなら消す。
		while(GetComponent<iTween>()){
			DestroyImmediate(GetComponent<iTween>());
		}

		transform_.localPosition = Vector3.zero;
		transform_.localScale    = Vector3.one;

		yield break;		
	}

	public override void FinalizeParts()
	{
		if (updateEventCoroutine_ != null)
		{
			StopCoroutine(updateEventCoroutine_);
			updateEventCoroutine_ = null;
		}
	}

	private void setIconFromLevel(Transform iconParent, int level)
	{
		// Exactly one tier sprite is active for any level. Negative levels fall into tier 1.
		iconParent.Find("Sprite_Lv01").gameObject.SetActive(level < LV2_BOADER);
		iconParent.Find("Sprite_Lv02").gameObject.SetActive(level >= LV2_BOADER && level < LV3_BOADER);
		iconParent.Find("Sprite_Lv03").gameObject.SetActive(level >= LV3_BOADER && level < LV4_BOADER);
		iconParent.Find("Sprite_Lv04").gameObject.SetActive(level >= LV4_BOADER);
	}

	void MyOnClick(GameObject obj)
	{
		Debug.Log(obj.name);
		// With no callback set, clicks do nothing and selectedFacilityName_ is not updated. A name
		// that matches no constant is stored but fires no callback.
		if (selectedFacilityCB_ == null) return;

		selectedFacilityName_ = obj.name;

		switch (selectedFacilityName_)
		{
		case HEADQUARTERS: selectedFacilityCB_(eFacility.Headquarters); break;
		case COLOSSEUM:    selectedFacilityCB_(eFacility.Colosseum);    break;
		case CRANE_LAB:    selectedFacilityCB_(eFacility.CraneLab);       break;
		case MINE:         selectedFacilityCB_(eFacility.Mine);         break;
		case MATERIAL_LAB: selectedFacilityCB_(eFacility.MaterialLab);        break;
		}
	}

	/// <summary>
	/// 選択された施設詳細へ進めるよう、画面をズームしていく演出
	/// </summary>
	/// <returns></returns>
	public IEnumerator EnterAreaScaling()
	{
		// The target is the icon's position in this object's space, found by adding the root
		// offset to the icon offset. It depends on MyOnClick having set selectedFacilityName_
		// first.
		Vector3 targetPos = root_.localPosition + root_.Find(selectedFacilityName_).localPosition;
		yield return StartCoroutine(MenuPartsUtility.EnterAreaScaling(targetPos, Vector3.zero, gameObject));
	}

	/// <summary>
	/// Runs until FinalizeParts stops it, once a second, and depends on root_ and light_ from
	/// InitializeParts. When the event data is null, every badge keeps its previous state.
	/// </summary>
	IEnumerator updateEvent()
	{
		GameObject craneEvIcon  = root_.Find(CRANE_LAB). FindChild("event_new").gameObject;
		GameObject minEvIcon    = root_.Find(MINE).      FindChild("event_new").gameObject;

		while (true)
		{
			Param.HomeInfoData homeData = GetServer_EventInfoMng.GetEventInfoData();
			if (homeData != null)
			{
				// A null event list is treated as empty, so each Array.Exists check is false and
				// the badges hide.
				Param.EventData[] eventData = homeData.event_data ?? new Param.EventData[0];

				// クレーン系のイベント
				if (Array.Exists(eventData,  (Param.EventData a) => (a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Cranelab_Scrapdown || 
				                                                    a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Cranelab_Belldown ||
				                                                    a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Cranelab_Mix_Belldown)&&
				                                                     GetServer_EventInfoMng.isinEvent(a))
					)
				{
					craneEvIcon.SetActive(true);
				}
				else
				{
					craneEvIcon.SetActive(false);
				}

				// 採掘系のイベント
				if (Array.Exists(eventData, (Param.EventData a) => (a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Mine_Costdown ||
				                                                    a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Mine_Spaned ||
				                                                    a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Mine_Present ||
				                                                    a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Mine_Daily ||
				                                                    a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Mine_Dropup) &&
				                                                     GetServer_EventInfoMng.isinEvent(a))
					)
				{
					// The light turns on only for an in-period Mine_Dropup event. It is checked
					// only when some mine event is active; otherwise it is switched off below.
					light_.SetActive(Array.Exists(eventData, (Param.EventData a) => (a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Mine_Dropup && GetServer_EventInfoMng.isinEvent(a))));
					minEvIcon.SetActive(true);
				}
				else
				{
					light_.SetActive(false);
					minEvIcon.SetActive(false);
				}

				if (Array.Exists(eventData, (Param.EventData a) => (a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Colosseum_Ranking_Guerrilla) && GetServer_EventInfoMng.isinEvent(a)))
				{
					Param.EvRankingInfo rankingInfo = GetServer_RankingInfoMng.GetRankingInfo();
					
					// If a guerrilla event is active but there is no qualifying ranking info, the
					// icon keeps whatever state it had.
					if(rankingInfo != null && rankingInfo.m_colosseum_ev_id > 0 && rankingGuerrillaIconTrans_ != null)
					{
						rankingGuerrillaIconTrans_.gameObject.SetActive(true);
					}
				}
				else if (rankingGuerrillaIconTrans_ != null)
				{
					rankingGuerrillaIconTrans_.gameObject.SetActive(false);
				}
			}
			yield return new WaitForSeconds(1f);
		}
	}

	void OnClick_01_Ranking()
	{
		if (selectRankingCB_ != null)
		{
			selectRankingCB_();
		}
	}

	private UILabel SetLabelText(string path, string set_text)
	{
		// Removes any SimpleMessageDraw component from the label before setting its text. Returns
		// null when the object has no UILabel.
		UILabel label = transform_.FindChild(path).GetComponent<UILabel>();
		
		if(label != null)
		{
			SimpleMessageDraw simpleMessageDraw = label.GetComponent<SimpleMessageDraw>();
			
			if(simpleMessageDraw != null)
			{
				DestroyImmediate(simpleMessageDraw);
			}
			
			label.text = set_text;
		}
		
		return label;	
	}
}
