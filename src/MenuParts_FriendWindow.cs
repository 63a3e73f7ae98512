/*
 * Drives a popup window that offers four button layouts (one, two, three or four buttons, ten
 * buttons in all) and reports clicks as an eFriendWindowButtonType through one callback.
 * Initialize caches the ten button objects, their labels and the four layout roots once, guarded
 * by isInit_. InitializeParts then disables the tweens, hands every button to
 * Utility.setupButtonWithArgument with this component as target, and hides the window. Callers
 * pick a layout with a ChangePatten_ method, set texts and the callback, then run the Appear and
 * Disapper coroutines, which play the "in" and "out" tween groups with Input.enable cleared.
 */
using System.Collections;
using UnityEngine;

public class MenuParts_FriendWindow : MenuPartsBase
{
	/// <summary>
	/// The first ten values follow the path order in Initialize: Button_Ok is the 1-button layout,
	/// Yes and No the 2-button, Left, Center and Right the 3-button, and 4Button1 to 4Button4 the
	/// 4-button layout. Button_Max (10) equals the array size.
	/// </summary>
	public enum eFriendWindowButtonType
	{
		Button_Ok,
		Button_Yes,
		Button_No,
		Button_Left,
		Button_Center,
		Button_Right,
		Button_4Button1,
		Button_4Button2,
		Button_4Button3,
		Button_4Button4,
		Button_Max
	}

	public delegate void ButtonCB(eFriendWindowButtonType button_type);

	protected Transform transform_;

	protected ButtonCB buttonCB;

	protected UITweener[] tweens_;

	protected UITweener[] tweenFade_;

	protected UILabel[] labelButton_;

	protected GameObject[] buttonObject_;

	protected GameObject objRoot_1Button_;

	protected GameObject objRoot_2Button_;

	protected GameObject objRoot_3Button_;

	protected GameObject objRoot_4Button_;

	/// <summary>
	/// Cached from buttonObject_[8], which is Button_4Button3, so Set4Button3Enable can toggle it
	/// without another lookup.
	/// </summary>
	protected Collider collider4Button3_;

	protected UIButton[] ui4Button3_;

	public override void Initialize()
	{
		if (!isInit_)
		{
			transform_ = base.transform;
			buttonObject_ = new GameObject[10];
			tweens_ = NGUITweenUtility.GetTweeners(base.gameObject);
			// The position of each path is its enum value, so reordering this array changes which
			// type MyOnClick reports and which label SetButtonText writes.
			string[] array = new string[10] { "common_window/1Button/Button1", "common_window/2Button/Button1", "common_window/2Button/Button2", "common_window/3Button/Button1", "common_window/3Button/Button2", "common_window/3Button/Button3", "common_window/4Button/Button1", "common_window/4Button/Button2", "common_window/4Button/Button3", "common_window/4Button/Button4" };
			for (int i = 0; i < 10; i++)
			{
				buttonObject_[i] = transform_.FindChild(array[i]).gameObject;
			}
			labelButton_ = new UILabel[10];
			for (int j = 0; j < 10; j++)
			{
				labelButton_[j] = buttonObject_[j].transform.FindChild("back_text").GetComponent<UILabel>();
			}
			collider4Button3_ = buttonObject_[8].GetComponent<Collider>();
			ui4Button3_ = buttonObject_[8].GetComponents<UIButton>();
			objRoot_1Button_ = transform_.FindChild("common_window/1Button").gameObject;
			objRoot_2Button_ = transform_.FindChild("common_window/2Button").gameObject;
			objRoot_3Button_ = transform_.FindChild("common_window/3Button").gameObject;
			objRoot_4Button_ = transform_.FindChild("common_window/4Button").gameObject;
			isInit_ = true;
		}
	}

	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();
		int i = 0;
		// Disabled so no tween runs until NGUITweenUtility.Play starts a group in the Appear or
		// Disapper coroutine.
		while (i < tweens_.Length)
		{
			tweens_[i].enabled = false;
			int num = i + 1;
			i = num;
		}
		Utility.setupButtonWithArgument(transform_.FindChild("common_window/1Button/Button1").gameObject, true, eButtonTrigger.Click, this, null);
		Utility.setupButtonWithArgument(transform_.FindChild("common_window/2Button/Button1").gameObject, true, eButtonTrigger.Click, this, null);
		Utility.setupButtonWithArgument(transform_.FindChild("common_window/2Button/Button2").gameObject, true, eButtonTrigger.Click, this, null);
		Utility.setupButtonWithArgument(transform_.FindChild("common_window/3Button/Button1").gameObject, true, eButtonTrigger.Click, this, null);
		Utility.setupButtonWithArgument(transform_.FindChild("common_window/3Button/Button2").gameObject, true, eButtonTrigger.Click, this, null);
		Utility.setupButtonWithArgument(transform_.FindChild("common_window/3Button/Button3").gameObject, true, eButtonTrigger.Click, this, null);
		Utility.setupButtonWithArgument(transform_.FindChild("common_window/4Button/Button1").gameObject, true, eButtonTrigger.Click, this, null);
		Utility.setupButtonWithArgument(transform_.FindChild("common_window/4Button/Button2").gameObject, true, eButtonTrigger.Click, this, null);
		Utility.setupButtonWithArgument(transform_.FindChild("common_window/4Button/Button3").gameObject, true, eButtonTrigger.Click, this, null);
		Utility.setupButtonWithArgument(transform_.FindChild("common_window/4Button/Button4").gameObject, true, eButtonTrigger.Click, this, null);
		// The window starts hidden, and AppearCommonWindowPopUp activates it again.
		base.gameObject.SetActive(false);
		yield break;
	}

	public IEnumerator AppearCommonWindowPopUp()
	{
		Sound.Instance.playSe(eSe.s_se5);
		// Input stays off until IsPlaying reports the "in" group finished, so no click lands while
		// the window is still animating.
		Input.enable = false;
		base.gameObject.SetActive(true);
		NGUITweenUtility.Play(tweens_, "in");
		while (NGUITweenUtility.IsPlaying(tweens_, "in"))
		{
			yield return null;
		}
		Input.enable = true;
	}

	public IEnumerator DisapperCommonWindowPopUp()
	{
		Input.enable = false;
		NGUITweenUtility.Play(tweens_, "out");
		while (NGUITweenUtility.IsPlaying(tweens_, "out"))
		{
			yield return null;
		}
		// Deactivated only after the "out" tweens finish, so the exit animation stays visible;
		// input is then enabled again.
		base.gameObject.SetActive(false);
		Input.enable = true;
	}

	public virtual void SetButtonText(eFriendWindowButtonType button_type, string text)
	{
		// This only checks that Initialize ran. The enum value is used directly as an index, so
		// passing Button_Max (10) throws IndexOutOfRangeException.
		if (labelButton_ != null && labelButton_.Length > 0)
		{
			labelButton_[(int)button_type].text = text;
		}
	}

	private void MyOnClick(GameObject arg)
	{
		// Matches the clicked object against the cached buttons, and the matching index becomes
		// the reported type. For example, common_window/3Button/Button2 sits at index 4 and
		// reports Button_Center. Without a callback nothing is reported.
		for (int i = 0; i < 10; i++)
		{
			if (buttonObject_[i] == arg && buttonCB != null)
			{
				Debug.Log((eFriendWindowButtonType)i);
				buttonCB((eFriendWindowButtonType)i);
				break;
			}
		}
	}

	public void Set4Button3Enable(bool flg)
	{
		// The collider and the UIButton state are switched together, so the button both stops
		// taking clicks and shows the Disabled or Normal look.
		if (flg)
		{
			collider4Button3_.enabled = true;
			UIButton[] array = ui4Button3_;
			foreach (UIButton obj in array)
			{
				obj.SetState(UIButtonColor.State.Normal, true);
			}
		}
		else
		{
			collider4Button3_.enabled = false;
			UIButton[] array2 = ui4Button3_;
			foreach (UIButton obj2 in array2)
			{
				obj2.SetState(UIButtonColor.State.Disabled, true);
			}
		}
	}

	public void SetButtonCB(ButtonCB method)
	{
		buttonCB = method;
	}

	/// <summary>
	/// Each ChangePatten_ method leaves exactly one layout root active.
	/// </summary>
	public void ChangePatten_1Button()
	{
		objRoot_1Button_.SetActive(true);
		objRoot_2Button_.SetActive(false);
		objRoot_3Button_.SetActive(false);
		objRoot_4Button_.SetActive(false);
	}

	public void ChangePatten_2Button()
	{
		objRoot_1Button_.SetActive(false);
		objRoot_2Button_.SetActive(true);
		objRoot_3Button_.SetActive(false);
		objRoot_4Button_.SetActive(false);
	}

	public void ChangePatten_3Button()
	{
		objRoot_1Button_.SetActive(false);
		objRoot_2Button_.SetActive(false);
		objRoot_3Button_.SetActive(true);
		objRoot_4Button_.SetActive(false);
	}

	public void ChangePatten_4Button()
	{
		objRoot_1Button_.SetActive(false);
		objRoot_2Button_.SetActive(false);
		objRoot_3Button_.SetActive(false);
		objRoot_4Button_.SetActive(true);
	}

	public override void FinalizeParts()
	{
		// Rewinding the tweens makes the next Appear play from the start rather than from where
		// the last animation stopped.
		for (int i = 0; i < tweens_.Length; i++)
		{
			tweens_[i].ResetToBeginning();
			tweens_[i].enabled = false;
		}
		base.gameObject.SetActive(false);
	}
}
