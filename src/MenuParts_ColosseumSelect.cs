/*
 * Sets up the colosseum select menu: Initialize runs once, switches off the tweens, hides the
 * ranking and shop buttons and shows the cooperation battle button. InitializeParts writes default
 * ranking button labels and disables the ranking buttons, then, when a type 61 event is running
 * and ranking info resolves to a colosseum event, shows that event's name and its start and end
 * dates and enables them again. slideIn and slideOut play the "in" and "out" tweens with input
 * blocked until they finish. Clicks pass the clicked object's name to selectedCB_.
 */
using UnityEngine;
using System.Collections;
using System;

public class MenuParts_ColosseumSelect : MenuPartsBase
{
    private Transform transform_;
	private UITweener[] uiTweens_;

    /** ボタンハンドラ.*/
    private Action<string> selectedCB_ = null;

	private UILabel rankingButtonLabel_ = null;
	private UILabel rankingButtonMiniLabel_ = null;
	private UILabel itemShopMiniLabel_ = null;

	private UIButton[] rankingUIButtons_	= null;
	private Collider[] rankingButtonColliders_	= null;

	public override void Initialize()
	{
		if(isInit_)
			return;

		//============================================================================================
		// 変数
		//============================================================================================

		transform_ = transform;
		uiTweens_=NGUITweenUtility.GetTweeners(transform_);
		foreach (var elem in uiTweens_)
		{
			// The tweens stay disabled until slideIn resumes and plays them, so activating the
			// panel does not start them.
			elem.enabled=false;
		}

		//============================================================================================
		// ボタンのイベント登録
		//============================================================================================

		Utility.setupButtonWithArgument(gameObject, true, eButtonTrigger.Click, this, null);

		//============================================================================================
		// ランキング選択ボタン、ショップボタンを非表示にする
		//============================================================================================

		GameObject ranking_button_obj = transform_.FindChild("Grid/01_Ranking").gameObject;
		GameObject shop_button_obj = transform_.FindChild("Grid/02_Shop").gameObject;

		// Both buttons start hidden.
		ranking_button_obj.SetActive( false );
		shop_button_obj.SetActive( false );

		//============================================================================================
		// 協力バトルボタンを標示する
		//============================================================================================

		GameObject coop_button_obj = transform_.FindChild("Grid/04_CooperationBattle").gameObject;
		coop_button_obj.SetActive( true );

		//============================================================================================
		// スタートアップ
		//============================================================================================

		isInit_ = true;
	}

	/// <summary>
	/// Finds the label at path, removes any SimpleMessageDraw on it at once with DestroyImmediate
	/// before writing the text, and returns the label so callers can keep it for later calls.
	/// </summary>
	UILabel	SetLabelText(string path ,string set_text)
	{
		UILabel label = transform_.FindChild(path).GetComponent<UILabel>();
		if( null != label )
		{
			SimpleMessageDraw simpleMessageDraw = label.GetComponent<SimpleMessageDraw>();
			if( null != simpleMessageDraw )
			{
				DestroyImmediate( simpleMessageDraw );
			}
			label.text = set_text;
		}
		return label;
	}


	//****************************************************
	public override IEnumerator InitializeParts( Hashtable args )
	{
		Initialize();

		TextMessage textMsg	= TextMessage.Instance;

		// ユーザーにセットされたラベルを
		// ここでイベントの名前に置き換える。

		if(rankingButtonLabel_ != null)
		{
			// Once the label is cached it is reset to the default text; the path lookup happens
			// only on the first call.
			rankingButtonLabel_.text = textMsg.getMessage(TextMessageDefine.MESSAGE_DEFINE_MENU_4224);
		}
		else
		{
			rankingButtonLabel_	= SetLabelText("Grid/01_Ranking/pos/Ranking_Label", (TextMessage.Instance.getMessage(TextMessageDefine.MESSAGE_DEFINE_MENU_4224)));
		}
		if(rankingButtonMiniLabel_ != null)
		{
			rankingButtonMiniLabel_.text = string.Empty;
		}
		else
		{
			rankingButtonMiniLabel_	= SetLabelText("Grid/01_Ranking/pos/Whet_Label", "");
		}

		// The ranking buttons start disabled and are enabled again only when a running colosseum
		// event is matched below.
		if( null != rankingButtonColliders_ )
		{
			foreach(Collider coll in rankingButtonColliders_)
			{
				coll.enabled = false;
			}
		}
		if( null != rankingUIButtons_ )
		{
			foreach(UIButton button in rankingUIButtons_)
			{
				button.SetState( UIButtonColor.State.Disabled, true );
			}
		}

		Param.HomeInfoData	evInfo	= GetServer_EventInfoMng.GetEventInfoData();
		if(null != evInfo)
		{
			Param.EventData[]	evData	= evInfo.event_data;
			if( null != evData && 0 < evData.Length )
			{
				foreach(Param.EventData ev in evData)
				{
					// The event must be of type 61 and currently running; the ranking info must
					// also resolve to colosseum master data before the labels change.
					if(61 == ev.event_type
						&& GetServer_EventInfoMng.isinEvent(ev) )
					{
						Param.EvRankingInfo	rankingInfo	= GetServer_RankingInfoMng.GetRankingInfo();
						if( null != rankingInfo )
						{
							Param_m_colosseum_ev	mColosseumEv	= MasterData.getColosseumEvDataFromId(rankingInfo.m_colosseum_ev_id);
							if(null != mColosseumEv)
							{
								DateTime	st_Time		= Utility.unixTimeToDateTime_Japan( ev.event_start );
								DateTime	end_Time	= Utility.unixTimeToDateTime_Japan( ev.event_end );

								if(rankingButtonLabel_ != null)
								{
									rankingButtonLabel_.text		= mColosseumEv.name;
								}

								if(rankingButtonMiniLabel_ != null)
								{
									// Dates appear as month/day, for example a start on the 5th of
									// March gives "3/5" in MY_NUM and the end date goes into
									// OTHER_NUM_1.
									rankingButtonMiniLabel_.text	= textMsg.castCtrlCode(
											textMsg.castCtrlCode(
												textMsg.getMessage(TextMessageDefine.MESSAGE_DEFINE_MENU_4228),
												(int)TextMessage.CastCtrlCodeDefine.MY_NUM,
												st_Time.Month.ToString()+"/"+st_Time.Day.ToString()),
											(int)TextMessage.CastCtrlCodeDefine.OTHER_NUM_1,
											end_Time.Month.ToString()+"/"+end_Time.Day.ToString());
								}
								if( null != rankingButtonColliders_ )
								{
									foreach(Collider coll in rankingButtonColliders_)
									{
										coll.enabled = true;
									}
								}
								if( null != rankingUIButtons_ )
								{
									foreach(UIButton button in rankingUIButtons_)
									{
										button.SetState( UIButtonColor.State.Normal, true );
									}
								}
							}
						}
					}
				}
			}
		}

		// Parks the panel at x 9999 and stops its tweens once the labels are set.
		transform_.localPosition = new Vector3(9999,0,0);
		NGUITweenUtility.Stop(uiTweens_);
		yield break;

	}


	public System.Collections.IEnumerator slideIn()
	{
		gameObject.SetActive(true);
		// Input stays blocked while the "in" tweens run and is restored when they finish.
		Input.enable = false;
		NGUITweenUtility.Resume(uiTweens_, "in");
		NGUITweenUtility.Play(uiTweens_, "in");
		while (NGUITweenUtility.IsPlaying(uiTweens_, "in"))
		{
			yield return null;
		}
		Input.enable = true;
	}
	public System.Collections.IEnumerator slideOut()
	{
		Input.enable = false;
		NGUITweenUtility.Play(uiTweens_, "out");
		while (NGUITweenUtility.IsPlaying(uiTweens_, "out"))
		{
			yield return null;
		}
		Input.enable = true;
		// The panel is deactivated only after the "out" tweens have finished.
		gameObject.SetActive(false);
	}
	/** 終了処理.*/
	public override void FinalizeParts()
	{
		foreach (var elem in uiTweens_)
		{
			elem.ResetToBeginning();
		}
	}

	/** ボタンコールバックを設定.*/
	/// <param name="cb">設定するボタンのハンドラ</param>
	public void setSelectedCB(Action<string> cb)
	{
		selectedCB_ = cb;
	}

	/** ボタンハンドラ.*/
	private void MyOnClick(GameObject obj)
	{
		if(selectedCB_ == null)
			return;
		// Removes the "(Clone)" suffix so the callback gets the prefab's object name.
		selectedCB_(obj.name.Replace("(Clone)",string.Empty));
	}
}
