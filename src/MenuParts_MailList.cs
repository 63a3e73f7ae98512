/*
 * Builds and animates a scrollable list of mail tips from Param.UserMail records, and forwards
 * clicks on a tip or on the receive-all button to callbacks set by the owner. InitializeParts
 * drives the setup: Initialize caches the scroll view, grid and scrollbar, StartMailList makes one
 * tip per mail, and StartMailListSlideInAnimation orders and shows them. All members share
 * userMailData_, which holds each tip's objects next to its mail. The delete, mark-read and lock
 * methods find tips by mail id in that list. While either slide animation runs, Input.enable is
 * false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuParts_MailList : MenuPartsBase
{

	/// <summary>
	/// Called with the chosen mail; MyOnClick always passes an empty string as window_text.
	/// </summary>
	public delegate void ButtonCB(Param.UserMail mail, string window_text);
	private ButtonCB buttonCB_MailChoice = null;

	public delegate void ButtonCB_AllReceive ();
	private ButtonCB_AllReceive buttonCB_AllMailChoice = null;


	private Transform transform_;

	/// <summary>
	/// Path under a Resources folder, loaded with Resources.Load; index 0 is the tip prefab.
	/// </summary>
	private string[] usePartsChildName_ = {
		"Prefabs/GUI/Menu/Mail_list_tip_01"
	};

	
	private GameObject objMailListTipResource_;

	private const int SCROLL_VIEW_ENABLE_NUM = 3;

	/// <summary>
	/// Per-tip cache filled once by CreateMailData so later updates need no FindChild lookups.
	/// </summary>
	private class MailData {
		public GameObject objTipRoot_ = null;
		public Transform transTipRoot_ = null;
		public GameObject objLockIcon_ = null;
		public Param.UserMail mail = null;
		public TweenPosition SlideInTweenPosition_ = null;
		public TweenAlpha SlideInTweenAlpha_ = null;
		public TweenPosition SlideOutTweenPosition_ = null;
		public TweenAlpha SlideOutTweenAlpha_ = null;
		public UILabel labelTitle_ = null;
		public UILabel labelSubTitle_ = null;
		public UILabel labelReceivedDate_ = null;
		public UIButton[] uiButtons_;
		public UIWidget widgetRoot_ = null;
	};

	/// <summary>
	/// Null until StartMailList runs and after FinalizeParts. Its order is also the on-screen order
	/// used by the slide animations.
	/// </summary>
	private List<MailData> userMailData_ = null;

	/// <summary>
	/// Delay between the start of one tip's animation and the next, used by both slide-in and
	/// slide-out.
	/// </summary>
	private const float LIST_SLIDE_IN_INTERVAL_TIME = 0.01875f;

	private GameObject objListDraggable_ = null;
	private UIGrid listDraggbleGrid_ = null;

	private UIScrollView listScrollView_ = null;
	private UISprite[] spriteScrollbar_ = null;

	/// <summary>
	/// Fills a MailData from a freshly made tip. The prefab must hold every child path named here
	/// and both an "in" and an "out" TweenPosition and TweenAlpha, or a null reference is thrown.
	/// The tip is returned inactive, with its tweens disabled, until the slide-in shows it.
	/// </summary>
	private MailData CreateMailData(GameObject tipRoot, Param.UserMail mail)
	{
		MailData returnMailTipData = new MailData();
		Transform tipTransform = tipRoot.transform;

		returnMailTipData.objTipRoot_ = tipRoot;
		returnMailTipData.transTipRoot_ = tipTransform;

		returnMailTipData.objLockIcon_ = tipTransform.FindChild("Background/Line_02/Icon_Lock").gameObject;
		// Only protected mail shows the lock icon; ChangeLockMailListTip can switch it later.
		if (mail.mail_status == (int)CommonDefine.Mail_Status.Mail_Status_Protect) {
			returnMailTipData.objLockIcon_.SetActive(true);
		} else {
			returnMailTipData.objLockIcon_.SetActive(false);
		}

		returnMailTipData.mail = mail;
		
		UISprite imageIcon = tipTransform.FindChild("Background/Line_02/Icon").GetComponent<UISprite>();
		// Message mails hide the reward icon and use Label_NoItem for the subtitle. All other
		// types show the icon and use Label_Attack.
		if(mail.mail_type == (int)CommonDefine.Mail_Type.Mail_Type_Message) {
			imageIcon.gameObject.SetActive(false);
			returnMailTipData.labelSubTitle_ =  tipTransform.FindChild("Background/Line_02/Label_NoItem").GetComponent<UILabel>();
			returnMailTipData.labelSubTitle_.gameObject.SetActive(true);
			tipTransform.FindChild("Background/Line_02/Label_Attack").gameObject.SetActive(false);
		} else {
			imageIcon.gameObject.SetActive(true);
			returnMailTipData.labelSubTitle_ = tipTransform.FindChild("Background/Line_02/Label_Attack").GetComponent<UILabel>();
			returnMailTipData.labelSubTitle_.gameObject.SetActive(true);
			
			Debug.Log("報酬Id" + mail.m_incentive_id);
			Param_m_incentive incentiveData = MasterData.getIncentiveFromId (mail.m_incentive_id);
			// Object types not listed keep the prefab's sprite name.
			switch ((CommonDefine.Object_Type_Data)incentiveData.object_type) {
			case CommonDefine.Object_Type_Data.Object_Type_Bell:
				imageIcon.spriteName = "coin_icon_01";
				break;
			case CommonDefine.Object_Type_Data.Object_Type_Core_Stone:
				imageIcon.spriteName = "coreIcon_st0501";
				break;
			case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
				// Pads the id to two digits, for example object_id 3 gives "ItemIcon_st03".
				imageIcon.spriteName = "ItemIcon_st" + (incentiveData.object_id).ToString("00");
				break;
			case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
				imageIcon.spriteName = "monster_icon_01";
				break;
			case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
				imageIcon.spriteName = "Crane_Icon_01";
				break;
			case CommonDefine.Object_Type_Data.Object_Type_Friend_Point:
				imageIcon.spriteName = "friendIcon_st0501";
				break;
			case CommonDefine.Object_Type_Data.Object_Type_Scrap:
				imageIcon.spriteName = "scrap_icon_01";
				break;
			}
			imageIcon.MakePixelPerfect ();
		}

		returnMailTipData.labelTitle_ = tipTransform.FindChild("Background/Line_01/Label_Title").GetComponent<UILabel>();
		returnMailTipData.labelTitle_.text = returnMailTipData.mail.title;

		returnMailTipData.labelSubTitle_.text = returnMailTipData.mail.subtitle;

		returnMailTipData.labelReceivedDate_ = tipTransform.FindChild("Background/Line_01/Label_Point").GetComponent<UILabel>();
		returnMailTipData.labelReceivedDate_.text = GetReceivedDateConvert(returnMailTipData.mail.mail_date_minutes);

		returnMailTipData.widgetRoot_ = tipTransform.GetComponent<UIWidget>();

		returnMailTipData.uiButtons_ = returnMailTipData.objTipRoot_.GetComponents<UIButton>();

		// Tips whose mail is neither unread nor unreceived start with their buttons disabled;
		// MarkReadMailListTip does the same later.
		if (true == (mail.mail_status != (int)CommonDefine.Mail_Status.Mail_Status_No_Read
		            && mail.mail_status != (int)CommonDefine.Mail_Status.Mail_Status_No_Recieve)) {
			for(int i = 0; i < returnMailTipData.uiButtons_.Length; i++) {
				returnMailTipData.uiButtons_[i].SetState(UIButtonColor.State.Disabled, true);
			}
		}

		TweenPosition[] tweenPos = tipRoot.GetComponents<TweenPosition>();
		foreach (TweenPosition tweenData in tweenPos) {
			if (tweenData.tweenGroupName == "in") {
				returnMailTipData.SlideInTweenPosition_ = tweenData;
			}
			if (tweenData.tweenGroupName == "out") {
				returnMailTipData.SlideOutTweenPosition_ = tweenData;
			}
		}
		
		TweenAlpha[] tweenAlp = tipRoot.GetComponents<TweenAlpha>();
		foreach (TweenAlpha tweenData in tweenAlp) {
			if (tweenData.tweenGroupName == "in") {
				returnMailTipData.SlideInTweenAlpha_ = tweenData;
			}
			if (tweenData.tweenGroupName == "out") {
				returnMailTipData.SlideOutTweenAlpha_ = tweenData;
			}
		}
		
		// Disabled so none of the tweens play when the tip is activated; the slide methods turn
		// them on.
		returnMailTipData.SlideInTweenAlpha_.enabled = false;
		returnMailTipData.SlideInTweenPosition_.enabled = false;
		returnMailTipData.SlideOutTweenAlpha_.enabled = false;
		returnMailTipData.SlideOutTweenPosition_.enabled = false;
		
		returnMailTipData.objTipRoot_.SetActive(false);
		
		return returnMailTipData;
	}

	public override void Initialize()
	{
		// Guard so repeated calls keep the cached references.
		if (isInit_)
			return;
		
		transform_ = this.transform;

		objMailListTipResource_ = Resources.Load(usePartsChildName_[0]) as GameObject;

		listScrollView_ = transform_.FindChild ("ScrollView").GetComponent<UIScrollView> ();

		objListDraggable_ = transform_.FindChild ("ScrollView/Draggable/").gameObject;
		listDraggbleGrid_ = objListDraggable_.GetComponent<UIGrid> ();
		spriteScrollbar_ = transform_.FindChild ("ScrollBar").GetComponentsInChildren<UISprite> ();

		isInit_ = true;
	}

	/// <summary>
	/// Coroutine entry point. Button wiring and sorting happen before the wait for input, so tips
	/// already exist when the slide-in starts.
	/// </summary>
	public IEnumerator InitializeParts (Hashtable args, Param.UserMail[] mail)
	{
		Initialize ();

		yield return StartCoroutine (StartMailList (args, mail));

		foreach (MailData m_data in userMailData_) {
			Utility.setupButtonWithArgument (m_data.objTipRoot_, true, eButtonTrigger.Click, this, null);
		}
		Utility.setupButton (transform_.FindChild ("UI/Under/Receive_Button").gameObject, true, eButtonTrigger.Click, this);


		// Ascending by mail_date_minutes. SortListMarkRead later keeps this order inside its
		// unread group and inside its read group.
		userMailData_.Sort (delegate(MailData a, MailData b) {
			return (a.mail.mail_date_minutes - b.mail.mail_date_minutes);
		});

		// Waits one frame at a time until another part enables input, then takes input over for
		// the animation.
		while (Input.enable == false) {
			yield return 0;
		}

		yield return StartCoroutine(StartMailListSlideInAnimation());
	}
	
	/// <summary>
	/// Makes a new list each call, so earlier tips are no longer tracked. It finishes in one step
	/// because it only ends with yield break.
	/// </summary>
	private IEnumerator StartMailList(Hashtable args, Param.UserMail[] mail)
	{
		objMailListTipResource_ = Resources.Load(usePartsChildName_[0]) as GameObject;
		userMailData_ = new List<MailData>();

		for (int i = 0; i < mail.Length; i++) {
			GameObject data;
			data = Instantiate(objMailListTipResource_) as GameObject;
			Utility.setParent(data, listDraggbleGrid_.transform, true);
			// Strips the suffix Instantiate adds, so the tip keeps the prefab's name.
			data.name = data.name.Replace("(Clone)", string.Empty);
			userMailData_.Add(CreateMailData(data, mail[i]));
			Utility.setupButtonWithArgument(data, true, eButtonTrigger.Click, this, null);
		}

		yield break;
	}

	/// <summary>
	/// Disables input and hides the scrollbar sprites, moves unread and unreceived mail to the
	/// front, and lays tips out top-down. Only tips near the origin animate; the rest are placed at
	/// their end state at once.
	/// </summary>
	private IEnumerator StartMailListSlideInAnimation() 
	{
		Input.enable = false;
		for (int i = 0; i < spriteScrollbar_.Length; i++) {
			spriteScrollbar_[i].enabled = false;
		}

		//　未読のタグを前に持ってくる
		SortListMarkRead ();

		float cellHeight = listDraggbleGrid_.cellHeight;
		Vector3 reposition = new Vector3(0,0,0);
		for (int i = 0; i < userMailData_.Count ; i++) {
			// Rows go downward by one cell each; with cellHeight 100 the third tip (i 2) sits at y
			// -200.
			reposition.y = -cellHeight * i;
			userMailData_[i].objTipRoot_.transform.localPosition = reposition;
		}

		for (int i = 0; i < userMailData_.Count; i++) {
			userMailData_[i].objTipRoot_.SetActive(true);
			
			// Keeps the tween's own x values but pins y to the laid-out row, so the tween only
			// moves the tip sideways.
			userMailData_[i].SlideInTweenPosition_.to = new Vector3(userMailData_[i].SlideInTweenPosition_.to.x, userMailData_[i].transTipRoot_.localPosition.y, 0.0f);
			userMailData_[i].SlideInTweenPosition_.from = new Vector3(userMailData_[i].SlideInTweenPosition_.from.x, userMailData_[i].transTipRoot_.localPosition.y, 0.0f);
			
			userMailData_[i].widgetRoot_.alpha = userMailData_[i].SlideInTweenAlpha_.from;
		}
		
		objListDraggable_.SetActive(true);
		// Resets the scroll view so the world positions tested below match the list's start.
		listScrollView_.ResetPosition();

		for (int i = 0; i < userMailData_.Count; i++) {
			// Tips whose world y is outside -1 to 1 skip the animation and take the tween's end
			// position and alpha directly.
			if (userMailData_[i].transTipRoot_.position.y < -1.0f
			    || 			1.0f < userMailData_[i].transTipRoot_.position.y) {
				userMailData_[i].transTipRoot_.localPosition = userMailData_[i].SlideInTweenPosition_.to;
				userMailData_[i].widgetRoot_.alpha = userMailData_[i].SlideInTweenAlpha_.to;
			} else {
				userMailData_[i].SlideInTweenAlpha_.enabled = true;
				userMailData_[i].SlideInTweenPosition_.enabled = true;
				
				userMailData_[i].SlideInTweenPosition_.worldSpace = false;
				
				userMailData_[i].SlideInTweenAlpha_.ResetToBeginning();
				userMailData_[i].SlideInTweenPosition_.ResetToBeginning();
				
				userMailData_[i].SlideInTweenAlpha_.PlayForward();
				userMailData_[i].SlideInTweenPosition_.PlayForward();
			
				// Staggers the visible tips; an instant tip adds no delay.
				yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
			}
		}
		yield return new WaitForSeconds (0.2f);

		for (int i = 0; i < spriteScrollbar_.Length; i++) {
			spriteScrollbar_[i].enabled = true;
		}
		Input.enable = true;
	}

	/// <summary>
	/// Mirrors the slide-in using the "out" tweens, going from the last tip to the first. Input is
	/// re-enabled at the end; the scrollbar sprites are not.
	/// </summary>
	private IEnumerator StartMailListSlideOutAnimation() 
	{
		Input.enable = false;
		for (int i = 0; i < spriteScrollbar_.Length; i++) {
			spriteScrollbar_[i].enabled = false;
		}

		for (int i = 0; i < userMailData_.Count; i++) {
			userMailData_[i].SlideOutTweenPosition_.to = new Vector3(userMailData_[i].SlideOutTweenPosition_.to.x, userMailData_[i].transTipRoot_.localPosition.y, 0.0f);
			userMailData_[i].SlideOutTweenPosition_.from = new Vector3(userMailData_[i].SlideOutTweenPosition_.from.x, userMailData_[i].transTipRoot_.localPosition.y, 0.0f);
		}
		
		for (int i = userMailData_.Count -1; i > -1; i--) {
			if (userMailData_[i].transTipRoot_.position.y < -1.0f
			    || 			1.0f < userMailData_[i].transTipRoot_.position.y) {
				userMailData_[i].transTipRoot_.localPosition = userMailData_[i].SlideOutTweenPosition_.to;
				userMailData_[i].widgetRoot_.alpha = userMailData_[i].SlideOutTweenAlpha_.to;
			} else {
				userMailData_[i].SlideOutTweenPosition_.worldSpace = false;
				
				userMailData_[i].SlideOutTweenAlpha_.enabled = true;
				userMailData_[i].SlideOutTweenAlpha_.ResetToBeginning();
				userMailData_[i].SlideOutTweenAlpha_.PlayForward();
				
				userMailData_[i].SlideOutTweenPosition_.enabled = true;
				userMailData_[i].SlideOutTweenPosition_.ResetToBeginning();
				userMailData_[i].SlideOutTweenPosition_.PlayForward();
				
				yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
			}
		}

		yield return new WaitForSeconds (0.2f);

		Input.enable = true;
	}

	public IEnumerator EndMissionList() 
	{
		yield return StartCoroutine (StartMailListSlideOutAnimation());		
	}

	/// <summary>
	/// Called for a tip click with the clicked tip object. If no tip matches arg, i stays 0 and the
	/// first mail is passed on.
	/// </summary>
	public void MyOnClick(UnityEngine.Object arg)
	{
		int i = 0;
		for (int k = 0; k < userMailData_.Count; k++) {
			if (userMailData_ [k].objTipRoot_ ==	arg) {
				i = k;
				break;
			}
		}
		Debug.Log ("選択されたメールID = " + userMailData_[i].mail.id);

		if (buttonCB_MailChoice != null) {
			buttonCB_MailChoice(userMailData_[i].mail, string.Empty);
		}
	}

	/// <summary>
	/// Raises the click receive button event.
	/// </summary>
	public void OnClick_Receive_Button()
	{
		if (buttonCB_AllMailChoice != null) {
			buttonCB_AllMailChoice();
		}
	}


	/// <summary>
	/// Counts children of the grid object rather than list entries; DeleteMailListTip detaches a
	/// tip first so this count drops at once.
	/// </summary>
	public int GetMailListNum()
	{
		return 	objListDraggable_.transform.childCount;
	}

	/// <summary>
	/// Turns elapsed minutes into a label in the largest whole unit, using integer division and
	/// 30-day months. For example 90 gives 1 hour, 1500 gives 25 hours and so 1 day, and 50000
	/// gives 34 days and so 1 month.
	/// </summary>
	public string GetReceivedDateConvert(int minutes)
	{
		string result = string.Empty;
		int             time = 0;

		time = (minutes / 60);
		if (time == 0) {
			result = minutes.ToString () + "分前";
			return result;
		}

		time = (minutes / 60) / 24;
		if (time == 0) {
			result = (minutes / 60).ToString () + "時間前";
			return result;
		}

		time = ((minutes / 60) / 24) / 30;
		if (time == 0) {
			result = ((minutes / 60) / 24).ToString() + "日前";
			return result;
		}

		result = ((minutes / 60) / 24 / 30).ToString() + "ヶ月前";
		return result;
	}


	/// <summary>
	/// Removes the first tip with this mail id. It is detached before Destroy because Unity
	/// destroys the object only at the end of the frame, and Reposition would otherwise still lay
	/// it out.
	/// </summary>
	public void DeleteMailListTip(int mail_id)
	{
		if (userMailData_.Count > 0) {
			for (int i = 0; i < userMailData_.Count; i++) {
				if (userMailData_ [i].mail.id == mail_id) {
					userMailData_ [i].transTipRoot_.parent = null;
					Destroy (userMailData_ [i].objTipRoot_);
					userMailData_.Remove (userMailData_ [i]);
					listDraggbleGrid_.Reposition ();
					break;
				}
			}
		}
	}

	/// <summary>
	/// Disables every button on the first tip with this id; the lock icon and list order stay the
	/// same.
	/// </summary>
	public void MarkReadMailListTip(int mail_id)
	{
		if (userMailData_.Count > 0) {
			for(int i= 0; i < userMailData_.Count; i++) {
				if (userMailData_[i].mail.id == mail_id) {
					for(int ii = 0; userMailData_[i].uiButtons_.Length > ii; ii++) {
						userMailData_[i].uiButtons_[ii].SetState(UIButtonColor.State.Disabled, true);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// No break, so every tip with this id is updated. A lock_state of 0 hides the icon and any
	/// other value shows it.
	/// </summary>
	public void ChangeLockMailListTip(int mail_id, int lock_state)
	{
		if (userMailData_.Count > 0) {
			for(int i= 0; i < userMailData_.Count; i++) {
				if (userMailData_[i].mail.id == mail_id) {
					if (lock_state == 0) {
						userMailData_[i].objLockIcon_.SetActive(false);
					} else {
						userMailData_[i].objLockIcon_.SetActive(true);
					}
				}
			}
		}
	}


	/// <summary>
	/// Stable two-pass split: unread or unreceived mail first, then the rest, each group in its
	/// current order. It swaps the field to a new list instead of reordering in place.
	/// </summary>
	private void SortListMarkRead()
	{
		List<MailData> sortedUserMailData = new List<MailData>();
		for (int i = 0; i < userMailData_.Count; i ++) {
			if (userMailData_ [i].mail.mail_status == (int)CommonDefine.Mail_Status.Mail_Status_No_Read
			    || userMailData_ [i].mail.mail_status == (int)CommonDefine.Mail_Status.Mail_Status_No_Recieve) {
				sortedUserMailData.Add(userMailData_ [i]);
			}
		}
		for (int i = 0; i < userMailData_.Count; i ++) {
			if (userMailData_ [i].mail.mail_status != (int)CommonDefine.Mail_Status.Mail_Status_No_Read
			    && userMailData_ [i].mail.mail_status != (int)CommonDefine.Mail_Status.Mail_Status_No_Recieve) {
				sortedUserMailData.Add(userMailData_ [i]);
			}
		}
		userMailData_ = null;
		userMailData_ = sortedUserMailData;
	}


	/// <summary>
	/// Only one callback is kept; a later call replaces the earlier one.
	/// </summary>
	public void SetButtonCB_MailList(ButtonCB method)
	{
		buttonCB_MailChoice = method;
	}

	public void SetButtonCB_AllMailChoice(ButtonCB_AllReceive method)
	{
		buttonCB_AllMailChoice = method;
	}

	/// <summary>
	/// Destroys every tip object and drops the list. If the list is empty it is left as it is.
	/// </summary>
	public override void FinalizeParts()
	{
		if (userMailData_.Count > 0) {
			for (int i = 0; i < userMailData_.Count; i++) {
				Destroy (userMailData_ [i].objTipRoot_);
			}

			for (int i = 0; i < userMailData_.Count; i++) {
				userMailData_.Remove (userMailData_ [i]);
			}
			userMailData_ = null;
		}
	}
}
