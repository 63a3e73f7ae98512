/*
 * Drives a menu panel with a competition button and a shop button. Initialize runs once: it caches
 * labels, sprites and colliders at fixed child paths and strips their SimpleMessageDraw components
 * so the text set here is kept. InitializeParts then fills the competition label, the cost label
 * and the icon from the ranking info and master data, and sets the shop label from the exchange
 * schedule. It also parks the panel at a far x offset with its tweens stopped. slideIn and
 * slideOut play the "in" and "out" tween groups, and clicks reach the callback given to
 * setSelectedCB. While enabled, a coroutine refreshes the time-limited event labels once a second.
 */
using System.Collections;
using System;

using UnityEngine;

public class MenuParts_SelectRanking : MenuPartsBase
{
	private Transform transform_;

	/// <summary>
	/// Every tweener under the panel; disabled in Initialize so nothing animates until slideIn
	/// plays the "in" group, and rewound in FinalizeParts.
	/// </summary>
	private UITweener[] uiTweens_;

	/// <summary>
	/// Receives the clicked object's name with "(Clone)" removed; while it is null, clicks are
	/// ignored.
	/// </summary>
	private System.Action<string> selectedCB_;

	private UILabel matchingButtonLabel_;
	private UILabel matchingButtonStaminaLabel_;
	/// <summary>
	/// Gets the same text as matchingButtonLabel_ at the end of InitializeParts; setGuerillaText
	/// shows either this label or the normal one, depending on whether a guerrilla-type ranking
	/// event is running.
	/// </summary>
	private UILabel matchingButtonGuerrillaLabel_;
	private UILabel guerrillaTextLabel_;

	private UISprite matchingButtonIcon_;
	/// <summary>
	/// Its active state also gates setGuerillaText, which leaves the labels untouched while this
	/// icon's object is active.
	/// </summary>
	private UISprite matchingButtonDoNotEnterIcon_;
	private Collider[] matchingUIColliders_;

	private UILabel itemShopMiniLabel_;


	#region ライフサイクル

	void OnEnable()
	{
		// Runs while the component is enabled; the routine itself waits until isInit_ is set
		// before touching any label.
		StartCoroutine(UpdateEventRoutine());
	}
	
	void OnDisable()
	{
		StopCoroutine(UpdateEventRoutine());
	}

	#endregion

	public override void Initialize()
	{
		// Makes Initialize run once; InitializeParts calls it each time the part is opened.
		if(isInit_ )
		{
			return;
		}

		transform_ = transform;
		// The empty filter collects all tweeners under the panel; disabling them stops the panel
		// from animating on its own.
		uiTweens_ = NGUITweenUtility.GetTweeners(transform_, string.Empty);
		foreach ( UITweener weener in uiTweens_ ){
			weener.enabled = false;
		}

		// Sets up click handling for the panel, with this component as the receiver.
		Utility.setupButtonWithArgument(gameObject, true, eButtonTrigger.Click, this, null);

		// Removing SimpleMessageDraw keeps the text assigned by this class; the label stays empty
		// until InitializeParts fills it.
		matchingButtonLabel_ = transform_.FindChild("Grid/01_Competition/pos/Competition_Label").GetComponent<UILabel>();
		if (matchingButtonLabel_ != null)
		{
			SimpleMessageDraw simpleMessage = matchingButtonLabel_.GetComponent<SimpleMessageDraw>();
			if (simpleMessage != null)
			{
				GameObject.DestroyImmediate(simpleMessage);
			}
			matchingButtonLabel_.text = string.Empty;
		}

		matchingButtonGuerrillaLabel_ = transform_.FindChild("Grid/01_Competition/pos/Label_Point_Double/Competition_Label").GetComponent<UILabel>();
		if (matchingButtonGuerrillaLabel_ != null)
		{
			SimpleMessageDraw simpleMessage = matchingButtonGuerrillaLabel_.GetComponent<SimpleMessageDraw>();
			if (simpleMessage != null)
			{
				GameObject.Destroy(simpleMessage);
			}
			matchingButtonGuerrillaLabel_.text = string.Empty;
		}
		guerrillaTextLabel_ = transform_.FindChild("Grid/01_Competition/pos/Label_Point_Double/Limit_Label").GetComponent<UILabel>();
		if (guerrillaTextLabel_ != null)
		{
			SimpleMessageDraw simpleMessage = guerrillaTextLabel_.GetComponent<SimpleMessageDraw>();
			if (simpleMessage != null)
			{
				GameObject.Destroy(simpleMessage);
			}
			guerrillaTextLabel_.text = string.Empty;
			// The limit label starts disabled while its parent group is activated; setGuerillaText
			// later switches the child objects on or off.
			guerrillaTextLabel_.enabled = false;
		}
		var ll = transform_.FindChild("Grid/01_Competition/pos/Label_Point_Double");
		if (ll != null)
		{
			ll.gameObject.SetActive(true);
		}

		matchingButtonStaminaLabel_ = transform_.FindChild("Grid/01_Competition/pos/Label_Stamina").GetComponent<UILabel>();
		if (matchingButtonStaminaLabel_ != null)
		{
			SimpleMessageDraw simpleMessage = matchingButtonStaminaLabel_.GetComponent<SimpleMessageDraw>();
			if (simpleMessage != null)
			{
				GameObject.DestroyImmediate(simpleMessage);
			}
			matchingButtonStaminaLabel_.text = string.Empty;
		}

		itemShopMiniLabel_ = SetLabelText("Grid/02_Shop/pos/Whet_Label", TextMessage.Instance.getMessage(4930));

		matchingButtonIcon_ = transform_.FindChild("Grid/01_Competition/pos/Icon").GetComponent<UISprite>();
		matchingButtonDoNotEnterIcon_ = transform_.FindChild("Grid/01_Competition/pos/Icon_DoNotEnter").GetComponent<UISprite>();
		matchingUIColliders_ = transform_.FindChild("Grid/01_Competition").GetComponentsInChildren<Collider>();

		isInit_ = true;
	}

	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();

		// Defaults come first: a count of 0 in the cost text, the standard label text and the
		// standard icon, so the panel reads sensibly when no event is joinable.
		if (matchingButtonStaminaLabel_ != null)
		{
			matchingButtonStaminaLabel_.text = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4243), 1, 0.ToString());
		}

		if (matchingButtonLabel_ != null)
		{
			matchingButtonLabel_.text = TextMessage.Instance.getMessage(4240);
		}


		if (matchingButtonIcon_ != null)
		{
			matchingButtonIcon_.spriteName = "Col_Menu_Icon_03";
		}

		Param.EvRankingInfo rankingInfo = GetServer_RankingInfoMng.GetRankingInfo();

		// An event is open only when its group id is above zero and joining is enabled; otherwise
		// the else branch shows a zero count and clears the label.
		if (rankingInfo != null && rankingInfo.m_colosseum_ev_group_id > 0 
			&& GetServer_RankingInfoMng.enableJoin == GetServer_RankingInfoMng.eJoin.Enabled)
		{
			Param_m_colosseum_ev mColosseumEv = MasterData.getColosseumEvDataFromId(rankingInfo.m_colosseum_ev_id);

			//開催中のイベントに基づいて開催名を決める
			if (mColosseumEv != null && matchingButtonLabel_ != null)
			{
				// The PvP ranking type keeps the default text; every other type gets a different
				// message.
				if (mColosseumEv.ranking_type == (int)CommonDefine.Ev_Ranking_Define.Ev_Ranking_Type_Colosseum_Pvp)
				{
					matchingButtonLabel_.text = TextMessage.Instance.getMessage(4240);
				}
				else
				{
					matchingButtonLabel_.text = TextMessage.Instance.getMessage(4241);
				}
			}

			// With free plays left, the count goes into control code 1, so today_free_play_count 3
			// shows "3". At 0 or below, the group's cost is shown instead, but only for the
			// stamina cost type; any other type keeps the default text set above.
			if (rankingInfo.today_free_play_count <= 0)
			{
				Param_m_colosseum_ev_group mColosseumEvGroup = MasterData.getColosseumEvGroupDataFromId(rankingInfo.m_colosseum_ev_group_id);
				if (mColosseumEvGroup != null)
				{
					CommonDefine.Ev_Consume_Cost_Type type = (CommonDefine.Ev_Consume_Cost_Type)mColosseumEvGroup.consume_cost_type;
					switch (type)
					{
						case CommonDefine.Ev_Consume_Cost_Type.Ev_Consume_Cost_Type_Stamina:
							matchingButtonStaminaLabel_.text = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4244), 1, mColosseumEvGroup.consume_cost_value.ToString());
							break;
						default:
							break;
					}
				}
			}
			else
			{
				matchingButtonStaminaLabel_.text = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4243), 1, rankingInfo.today_free_play_count.ToString());
			}

			if (matchingButtonIcon_ != null && mColosseumEv != null)
			{
				//イベント種別によってアイコンを切り替え
				if(mColosseumEv.ranking_type == (int)CommonDefine.Ev_Ranking_Define.Ev_Ranking_Type_Colosseum_Pvp)
				{
					matchingButtonIcon_.spriteName = "Col_Menu_Icon_03";
				}
				else
				{
					matchingButtonIcon_.spriteName = "Col_Menu_Icon_02";
				}

			}

		}
		else
		{
			// No open event: the cost text shows 0 and the competition label is emptied.
			matchingButtonStaminaLabel_.text = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(4243), 1, 0.ToString());
			matchingButtonLabel_.text = string.Empty;
		}

		// Copied after every branch, so the guerrilla label matches the normal label, including
		// the empty text when no event is open.
		matchingButtonGuerrillaLabel_.text = matchingButtonLabel_.text;

		// SetLabelText retries the lookup if Initialize did not find the shop label.
		if (itemShopMiniLabel_ == null)
		{
			itemShopMiniLabel_ = SetLabelText("Grid/02_Shop/pos/Whet_Label", TextMessage.Instance.getMessage(4930));
		}

		if (itemShopMiniLabel_ != null)
		{
			itemShopMiniLabel_.text = TextMessage.Instance.getMessage(4930);

			Param.ExchangeInfo exchamgeInfo = GetServer_UserExchangeItemMng.GetUserItemExchange();

			// A schedule id above zero means an exchange period is set; control codes 1 and 2 of
			// the message take its start and end as month/day strings.
			if (exchamgeInfo != null && exchamgeInfo.m_exchange_schedule_id > 0)
			{
				itemShopMiniLabel_.text = TextMessage.Instance.getMessage(4229);
				itemShopMiniLabel_.text = TextMessage.Instance.castCtrlCode(itemShopMiniLabel_.text, 1, GetServer_UserExchangeItemMng.GetItemExchangeStartTimeStampConvert_MM_DD());
				itemShopMiniLabel_.text = TextMessage.Instance.castCtrlCode(itemShopMiniLabel_.text, 2, GetServer_UserExchangeItemMng.GetItemExchangeEndTimeStampConvert_MM_DD());
			}
		}

		// Parks the panel at a far x offset and stops its tweens, so it stays put until slideIn
		// plays.
		transform_.localPosition = new Vector3(9999, 0, 0);

		NGUITweenUtility.Stop(uiTweens_, string.Empty);

		yield break;
	}

	public IEnumerator slideIn()
	{
		gameObject.SetActive(true);

		// Resume comes before Play so that the "in" tweens stopped by InitializeParts can run
		// again; the coroutine ends once none of them is playing.
		NGUITweenUtility.Resume(uiTweens_, "in");
		NGUITweenUtility.Play(uiTweens_, "in");

		while(NGUITweenUtility.IsPlaying(uiTweens_, "in") )
		{
			yield return null;
		}
	}

	public IEnumerator slideOut()
	{
		// Input stays blocked while the "out" tweens play, so no tap lands mid-animation; it is
		// re-enabled only if the coroutine runs to its end.
		Input.enable = false;

		NGUITweenUtility.Play(uiTweens_, "out");
		
		while(NGUITweenUtility.IsPlaying(uiTweens_, "out") )
		{
			yield return null;
		}
		Input.enable = true;
	}

	public override void FinalizeParts()
	{

		// Rewinding the tweeners lets the next slideIn start from the first frame.
		foreach ( UITweener weener in uiTweens_ ){
			weener.ResetToBeginning();
		}
	}
	
	public void setSelectedCB(System.Action<string> cb)
	{
		selectedCB_ = cb;
	}

	void MyOnClick(GameObject obj)
	{
		if (selectedCB_ == null)
		{
			return;
		}
		// Clone names end in "(Clone)", so stripping it passes the plain name; for example,
		// "01_Competition(Clone)" becomes "01_Competition".
		selectedCB_(obj.name.Replace("(Clone)", string.Empty));
	}

	/// <summary>
	/// 参加不可アイコンの表示切替
	/// </summary>
	/// <param name="enableNoEnter">参加不可アイコンを表示するか</param>
	public void SetDrawBattleDoNotEnter(bool enableNoEnter)
	{
		if (matchingButtonDoNotEnterIcon_ != null)
		{
			// Toggles both the object and the sprite; while the object is active, setGuerillaText
			// makes no changes.
			matchingButtonDoNotEnterIcon_.gameObject.SetActive(enableNoEnter);
			matchingButtonDoNotEnterIcon_.enabled = enableNoEnter;
		}
	}

	/// <summary>
	/// Strips SimpleMessageDraw so the given text is kept. Returns the label, or null when the
	/// child has no UILabel, which lets callers retry.
	/// </summary>
	private UILabel SetLabelText( string path, string set_text )
	{
		UILabel label = transform_.FindChild(path).GetComponent<UILabel>();
		
		if( label != null ){
			SimpleMessageDraw smd = label.GetComponent<SimpleMessageDraw>();
			if (smd != null){
				GameObject.DestroyImmediate(smd);
			}
			label.text = set_text;
		}
		return label;
	}


	private IEnumerator UpdateEventRoutine()
	{
		// Checks every frame until Initialize has run, then refreshes the event labels once a
		// second for as long as the coroutine lives.
		while(true)
		{
			if(isInit_ == false)
			{
				yield return null;
				continue;
			}

			setGuerillaText();

			yield return new WaitForSeconds(1.0f);
		}
	}

	private void setGuerillaText()
	{
		if(matchingButtonDoNotEnterIcon_ != null && matchingButtonDoNotEnterIcon_.gameObject.activeSelf)
		{
			return;
		}

		//ゲリラ開催中か調べる
		Param.HomeInfoData _data = GetServer_EventInfoMng.GetEventInfoData();

		if(_data == null)
		{
			return;
		}

		Param.EventData[] eventInfo = _data.event_data;

		if (eventInfo == null)
		{
			return;
		}

		// Picks the first event with the guerrilla ranking type that isinEvent reports as current;
		// null means there is none.
		var guerilla = Array.Find(eventInfo, eventData => eventData.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Colosseum_Ranking_Guerrilla && GetServer_EventInfoMng.isinEvent(eventData));

		if(guerilla == null)
		{
			//ゲリラなし
			if(matchingButtonGuerrillaLabel_.gameObject.activeSelf)
			{
				matchingButtonGuerrillaLabel_.gameObject.SetActive(false);
			}
			if(guerrillaTextLabel_.gameObject.activeSelf)
			{
				guerrillaTextLabel_.gameObject.SetActive(false);
			}
			if(! matchingButtonLabel_.gameObject.activeSelf)
			{
				matchingButtonLabel_.gameObject.SetActive(true);
			}
		}
		else
		{
			//ゲリラ表示
			if (!matchingButtonGuerrillaLabel_.gameObject.activeSelf)
			{
				matchingButtonGuerrillaLabel_.gameObject.SetActive(true);
			}
			if (!guerrillaTextLabel_.gameObject.activeSelf)
			{
				guerrillaTextLabel_.gameObject.SetActive(true);
			}
			if (matchingButtonLabel_.gameObject.activeSelf)
			{
				matchingButtonLabel_.gameObject.SetActive(false);
			}

			guerrillaTextLabel_.enabled = true;
			guerrillaTextLabel_.text = TextMessage.Instance.getMessage(4950);
			System.DateTime endTime = Utility.unixTimeToDateTime_Japan(guerilla.event_end);	// 日本時間
			// Control codes 1 and 2 get the end hour and minute after conversion from Unix time;
			// an end of 21:05 gives "21" and "5", with no zero padding.
			guerrillaTextLabel_.text = TextMessage.Instance.castCtrlCode(guerrillaTextLabel_.text, 1, endTime.Hour.ToString());
			guerrillaTextLabel_.text = TextMessage.Instance.castCtrlCode(guerrillaTextLabel_.text, 2, endTime.Minute.ToString());
		}
	}
}
