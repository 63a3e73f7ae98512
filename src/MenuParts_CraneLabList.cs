/*
 * Drives a scrolling list menu that shows a "new" badge and two event texts. InitializeParts parks
 * the menu off-screen, stops its tweens and counts the user's cranes that local save data still
 * flags as new. slideIn plays the tweens tagged "in" and restarts a coroutine that rebuilds both
 * event labels from server event data once a second. FinalizeParts rewinds every tween and stops
 * that coroutine. MyOnClick passes a clicked object's name to the callback given to setSelectedCB.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_CraneLabList : MenuPartsBase
{
	private Transform transform_;
	private UITweener[] uiTweens_ = null;

	private UILabel eventLabel_ = null;
	private UILabel mixEventLabel_ = null;
	private UILabel newLabel_ = null;

	private System.Action<string> selectedCB_;

	private IEnumerator updateEventRoutine_ = null;

	public override void Initialize()
	{
		// The lookups below run once; after isInit_ is set, later calls return at once.
		if (isInit_) {
			return;
		}
		transform_ = base.transform;
		uiTweens_ = NGUITweenUtility.GetTweeners(transform_, "");
		// Each tween is disabled right after lookup so that none of them runs before slideIn plays
		// it.
		foreach (var tween in uiTweens_) {
			tween.enabled = false;
		}
		Transform draggable = transform_.Find ("ScrollView/Draggable");
		eventLabel_ = draggable.Find ("02_PowerUp_tip/pos/event_Label").GetComponent<UILabel> ();
		mixEventLabel_ = draggable.Find ("021_Mix_tip/pos/event_Label").GetComponent<UILabel> ();
		newLabel_ = draggable.Find ("04_List_tip/pos/new/Label").GetComponent<UILabel> ();
		Utility.setupButtonWithArgument (gameObject, true, eButtonTrigger.Click, this, null);
		isInit_ = true;
	}

	public override IEnumerator InitializeParts( Hashtable args )
	{ 
		Initialize();

		// Parks the menu far off-screen at x 9999 until a later step moves it into view.
		transform_.localPosition = new Vector3( 9999f, 0, 0 );
		NGUITweenUtility.Stop (uiTweens_, "");
		eventLabel_.text = mixEventLabel_.text =  "";

		int newCount = 0;
		Param.UserCrane[] cranes = GetServer_UserCraneMng.GetUserCrane ();
		foreach (Param.UserCrane c in cranes) {
			// For example, 3 flagged ids show the badge with "3", while 0 hides the badge's parent
			// object.
			if (LocalSaveData.Instance.checkNewCraneId (c.id)) {
				newCount++;
			}
		}
		newLabel_.transform.parent.gameObject.SetActive (newCount > 0);
		newLabel_.text = newCount.ToString ();
		transform.Find ("ScrollView").GetComponent<UIScrollView>().ResetPosition();
		yield break;
	}

	public IEnumerator slideIn()
	{
		// 回すtweenを指定する場合
		NGUITweenUtility.Resume( uiTweens_, "in" );
		NGUITweenUtility.Play ( uiTweens_, "in" );
		// Stopping the earlier loop first leaves only one updateEvent loop writing the labels when
		// slideIn is called again.
		if (updateEventRoutine_ != null) {
			StopCoroutine (updateEventRoutine_);
		}
		updateEventRoutine_ = updateEvent ();
		StartCoroutine (updateEventRoutine_);
		// slideIn returns once the "in" tweens finish, but the event loop keeps running until
		// FinalizeParts stops it.
		while ( NGUITweenUtility.IsPlaying( uiTweens_, "in" ) )
		{
			yield return null;
		}
	}

	IEnumerator slideOut()
	{
		// Input stays blocked for as long as the "out" tweens play.
		Input.enable = false;
		NGUITweenUtility.Play ( uiTweens_, "out" );
		while ( NGUITweenUtility.IsPlaying( uiTweens_, "out" ) )
		{
			yield return null;
		}
		Input.enable = true;
	}

	public override void FinalizeParts()
	{
		foreach (var tween in uiTweens_) {
			tween.ResetToBeginning();
		}
		if (updateEventRoutine_ != null) {
			StopCoroutine (updateEventRoutine_);
			updateEventRoutine_ = null;
		}
	}

	public void setSelectedCB(System.Action<string> cb)
	{
		selectedCB_ = cb;
	}

	void MyOnClick(GameObject obj)
	{
		if (selectedCB_ == null) {
			return;
		}
		// For example, an object named "Item(Clone)" is reported as "Item".
		selectedCB_ (obj.name.Replace("(Clone)", ""));
	}

	/// <summary>
	/// Loops forever: it keeps events of types 32 and 31 that isinEvent reports active and takes
	/// the largest event_value of each type, or 0 if there are none. The mix label uses type 33
	/// with a scrapdown value of 0, so it gets the belldown-only text or an empty string.
	/// </summary>
	IEnumerator updateEvent()
	{
		int EventTypeBelldown = 32;
		int EventTypeScrapdown = 31;
		int EventTypeMixBelldown = 33;
		// 常にイベントの文字を表示しておく
		while (true) {
			Param.HomeInfoData homeData = GetServer_EventInfoMng.GetEventInfoData ();
			// If there is no home data, the labels keep their last text until a later pass finds
			// data.
			if ( homeData != null ) {
				// ベルダウンイベント
				Param.EventData[] belldownEvs = System.Array.FindAll( 
					homeData.event_data, (Param.EventData a) => { return a.event_type == EventTypeBelldown && GetServer_EventInfoMng.isinEvent(a); } 
				);
				// スクラップダウンイベント
				Param.EventData[] scrapdownEvs = System.Array.FindAll( 
					homeData.event_data, (Param.EventData a) => { return a.event_type == EventTypeScrapdown && GetServer_EventInfoMng.isinEvent(a); } 
				);
				int belldown_max = 0;
				int scrapdown_max = 0;
				if (belldownEvs.Length > 0) {
					foreach (Param.EventData ev in belldownEvs) {
						if (ev.event_value > belldown_max) {
							belldown_max = ev.event_value;
						}
					}
				}
				if (scrapdownEvs.Length > 0) {
					foreach (Param.EventData ev in scrapdownEvs) {
						if (ev.event_value > scrapdown_max) {
							scrapdown_max = ev.event_value;
						}
					}
				}
				eventLabel_.text = DispEventPowerup (belldown_max, scrapdown_max);
				// ベルダウンイベント(ミックス)
				belldownEvs = System.Array.FindAll( 
					homeData.event_data, (Param.EventData a) => { return a.event_type == EventTypeMixBelldown && GetServer_EventInfoMng.isinEvent(a); } 
				);
				belldown_max = 0;
				scrapdown_max = 0;
				if (belldownEvs.Length > 0) {
					foreach (Param.EventData ev in belldownEvs) {
						if (ev.event_value > belldown_max) {
							belldown_max = ev.event_value;
						}
					}
				}
				mixEventLabel_.text = DispEventPowerup (belldown_max , scrapdown_max);
			}
			yield return new WaitForSeconds (1.0f);
		}
	}

	/// <summary>
	/// Picks the message by which maximum is positive. For example, (10, 20) gives message 4306
	/// with slot 1 = "20" and slot 2 = "10", (0, 20) gives 4304 with "20", and (0, 0) gives "".
	/// </summary>
	public string DispEventPowerup(int belldown_max, int scrapdown_max ){
		string ret = "";
		// スクラップダウンイベント中
		if (belldown_max > 0 && scrapdown_max > 0) {
			// ベル，スクラップともにダウン中
			ret = TextMessage.Instance.getMessage (4306);
			ret = TextMessage.Instance.castCtrlCode (ret, 1, scrapdown_max.ToString ());
			ret = TextMessage.Instance.castCtrlCode (ret, 2, belldown_max.ToString ());
		} else if (scrapdown_max > 0) {
			// スクラップのみダウン中
			ret = TextMessage.Instance.getMessage (4304);
			ret = TextMessage.Instance.castCtrlCode (ret, 1, scrapdown_max.ToString ());
		} else if (belldown_max > 0) {
			// ベルのみダウン中
			ret = TextMessage.Instance.getMessage (4305);
			ret = TextMessage.Instance.castCtrlCode (ret, 1, belldown_max.ToString ());
		}
		return ret;
	}
}
