/*
 * Runs the shop menu panel. Initialize disables the tweeners, sets up every button under the
 * panel, and wraps the stamina tip. InitializeParts moves the panel out of view and stops the
 * tweens. slideIn plays the in tweens and starts a one-second check of the core stone bonus event
 * icon, and FinalizeParts stops that check and rewinds the tweens.
 */
using Param;
using System.Collections;
using UnityEngine;

/// <summary>
/// ショップ一覧
/// </summary>
public class MenuParts_ShopList : MenuPartsBase
{
	private Transform transform_;
	private UITweener[] uiTweens_;
	private System.Action<string> selectedCB_;

	private MenuParts_Button staminaButton_;

	// 琥珀のタマゴ(課金変換)
	private GameObject eventIcon_;

	private IEnumerator eventIconsRoutine_;

    public override void Initialize()
    {
        if(isInit_)
        {
            return;
        }

        transform_ = base.transform;
         
        // UITweenComponent取得
        uiTweens_ = NGUITweenUtility.GetTweeners(transform_, string.Empty);
		foreach (UITweener ui in uiTweens_)
		{
			// Disabled so no tween plays before slideIn.
			ui.enabled = false;
		}
		UIEventTrigger[] eventTriggers = Utility.setupButtonWithArgument(base.gameObject,
				                                                         true,
				                                                         eButtonTrigger.Click,
				                                                         this,
				                                                         null);


		// 体力ボタン
        foreach (UIEventTrigger eventTrigger in eventTriggers)
        {
			// Only the trigger named 02_Stamina_tip gets a wrapper; if none matches,
			// staminaButton_ stays null and updateStaminaButton cannot run.
			if (eventTrigger.gameObject.name != "02_Stamina_tip")
			{
				continue;
			}

			// 取得
			staminaButton_ = eventTrigger.gameObject.AddComponent<MenuParts_Button>();
			break;
        }

		eventIcon_ = transform_.FindChild("ScrollView/Draggable/01_Buy_CoreStone_tip/pos/new").gameObject;

        isInit_ = true;
    }

	public override IEnumerator InitializeParts(Hashtable args)
	{
        Initialize();

        transform_.localPosition = new Vector3(9999.0f, 0, 0);

		NGUITweenUtility.Stop(uiTweens_, string.Empty);

		updateStaminaButton();
        yield break;
	}

	IEnumerator updateEventIcons()
	{
		// The event list is read once when the loop starts; only each event's in-period state is
		// re-evaluated every second.
		EventData[] eventData = GetServer_EventInfoMng.GetEventInfoData().event_data;
		while (true)
		{
			if (System.Array.Exists(eventData, a =>
			                        a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Shop_Corestone_Bonus &&
			                        GetServer_EventInfoMng.isinEvent(a)))
			{
				eventIcon_.SetActive(true);
			}
			else
			{
				eventIcon_.SetActive(false);
			}

			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// The stamina button is enabled only below the maximum, e.g. 49 of 50 enables it and 50 of 50
	/// disables it.
	/// </summary>
	public void updateStaminaButton()
	{
		// 最大値Check
		staminaButton_.setEnable(StaminaManager.Instance.GetCurrentStamina() < StaminaManager.Instance.GetCurrentStaminaMax(), false);
		staminaButton_.setStateColor();
	}

    public IEnumerator slideIn()
    {
		eventIconsRoutine_ = updateEventIcons();
		// The enumerator is kept in eventIconsRoutine_ so FinalizeParts can stop this exact loop.
		StartCoroutine(eventIconsRoutine_);
		NGUITweenUtility.Resume(uiTweens_, "in");
		NGUITweenUtility.Play(uiTweens_, "in");
        while (NGUITweenUtility.IsPlaying(uiTweens_, "in"))
        {
            yield return null;
        }
    }

    public IEnumerator slideOut()
    {
        // AOUT注意項目より追加
        Input.enable = false;
		// Input stays off while the out tweens play and is turned back on once they finish.
		NGUITweenUtility.Play(uiTweens_, "out");
		while (NGUITweenUtility.IsPlaying(uiTweens_, "out"))
		{
			yield return null;
		}
        Input.enable = true;
    }

	public override void FinalizeParts()
	{
		if (eventIconsRoutine_ != null)
		{
			StopCoroutine(eventIconsRoutine_);
			eventIconsRoutine_ = null;
		}
		foreach (UITweener ui in uiTweens_)
		{
			ui.ResetToBeginning();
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

		// The clone suffix is stripped so created objects report their prefab name, e.g.
		// 01_Buy_CoreStone_tip(Clone) becomes 01_Buy_CoreStone_tip.
		selectedCB_(obj.name.Replace("(Clone)", string.Empty));
	}
}
