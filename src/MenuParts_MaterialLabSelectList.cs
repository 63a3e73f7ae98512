/*
 * Drives a two-button menu panel and its slide tweens. Initialize collects the tweeners under the
 * panel, disables them and registers the two buttons. InitializeParts moves the panel to x 9999
 * and stops the tweens. The slide-in and end coroutines play the "in" and "out" groups and wait
 * for them to finish. The click handlers forward to callbacks the owner sets and do nothing when
 * none is set.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_MaterialLabSelectList : MenuPartsBase
{
	Transform transform_;
	public delegate void ButtonCB();
	ButtonCB buttonCB_EvoStoneCreate = null;
	ButtonCB buttonCB_EvoStoneList = null;

	UITweener[] uiTweens_;

	GameObject objButton_EvoStoneCreate_;
	GameObject objButton_EvoStoneList_;

	public override void Initialize()
	{
		if (isInit_)
			return;

		transform_ = base.transform;

		uiTweens_ = NGUITweenUtility.GetTweeners(transform_, string.Empty);

		foreach(UITweener tweener in uiTweens_)
			tweener.enabled = false;

		InitializeButton();

		isInit_ = true;
	}

	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();

		transform_.localPosition = new Vector3(9999, 0, 0);
		NGUITweenUtility.Stop(uiTweens_, string.Empty);

		while (!Input.enable)
			yield return 0;
	}

	void InitializeButton()
	{
		//マテリアル生成　ボタン
		objButton_EvoStoneCreate_ = transform_.FindChild("01_Team_tip").gameObject;
		//マテリアル一覧　ボタン
		objButton_EvoStoneList_ = transform_.FindChild("02_PowerUp_tip").gameObject;

		//ボタンイベント設定
		Utility.setupButton(objButton_EvoStoneCreate_, true, eButtonTrigger.Click, this);
		Utility.setupButton(objButton_EvoStoneList_, true, eButtonTrigger.Click, this);
	}

	public IEnumerator StartMatLabSelectListSlideInAnimation()
	{
		// The "in" group is resumed and then played, and the loop yields one frame at a time until
		// NGUITweenUtility reports it is no longer playing.
		NGUITweenUtility.Resume(uiTweens_, "in");
		NGUITweenUtility.Play(uiTweens_, "in");
		while (NGUITweenUtility.IsPlaying(uiTweens_, "in"))
			yield return null;
	}

	IEnumerator EndMatLabListSelectSlideOutAnimation()
	{
		// Input is switched off for the whole slide-out and switched back on only after the "out"
		// tweens stop playing.
		Input.enable = false;
		NGUITweenUtility.Play(uiTweens_, "out");
		while (NGUITweenUtility.IsPlaying(uiTweens_, "out"))
			yield return null;
		Input.enable = true;
	}

	public IEnumerator EndMatlabListSelect()
	{
		yield return StartCoroutine(EndMatLabListSelectSlideOutAnimation());
	}

	void OnClick_01_Team_tip()
	{
		Debug.Log("マテリアル生成 押された");
		if (buttonCB_EvoStoneCreate != null)
		{
			buttonCB_EvoStoneCreate();
		}
	}

	void OnClick_02_PowerUp_tip()
	{
		Debug.Log("マテリアル一覧 押された");
		if (buttonCB_EvoStoneList != null)
		{
			buttonCB_EvoStoneList();
		}
	}


	//ButtonEvent
	public void SetButtonCB_MaterialCreate(ButtonCB method)
	{
		buttonCB_EvoStoneCreate = method;
	}
	public void SetButtonCB_MaterialList(ButtonCB method)
	{
		buttonCB_EvoStoneList = method;
	}

	/// <summary>
	/// Rewinds every tweener so the next slide-in starts from its first frame.
	/// </summary>
	public override void FinalizeParts()
	{
		//開始位置に
		foreach(UITweener tweener in uiTweens_)
			tweener.ResetToBeginning();
	}

}
