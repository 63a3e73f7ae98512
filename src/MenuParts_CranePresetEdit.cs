/*
 * Crane preset panel variant that adds a mini crane detail view and a remove button while turning
 * off the base crane status display. Initialize builds these parts once, and InitializeParts runs
 * it before the base setup. Remove clicks go to a callback that the owner sets with
 * setRemoveButtonCB; FinalizeParts clears it.
 */
using System.Collections;
using UnityEngine;

public class MenuParts_CranePresetEdit : MenuParts_CranePresetBase
{
	//=====================================================
	//private
	private System.Action removeButtonCB_;



	public MenuParts_CranePresetEdit()
	{
	}

	public override void Initialize()
	{
		// Returns early on repeat calls, so the mini detail prefab and the button component are
		// not added a second time.
		if (isInit_) return;
		base.Initialize();

		GameObject detailMiniObj = NGUITools.AddChild(transform_.Find("Root_Crane_Detail_Mini").gameObject,
					(GameObject)Resources.Load("Prefabs/GUI/Menu/Crane_Detail_Mini"));
		craneDetailMini_ = detailMiniObj.AddComponent<MenuParts_CraneDetailMini>();
		craneDetailMini_.Initialize();

		removeButton_ = transform_.Find("UI/Top/Remove_Button").gameObject.AddComponent<MenuParts_Button>();
		Utility.setupButton(removeButton_.gameObject, true, eButtonTrigger.Click, this);

		//Hide parent CraneDetail UI
		bDispCraneStatus_ = false;

		isInit_ = true;
	}

	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();
		// Initialize has already run at this point, so the mini detail and remove button exist
		// before the base part setup runs.
		yield return StartCoroutine(base.InitializeParts(args));
	}

	public override void FinalizeParts()
	{
		removeButtonCB_ = null;
		base.FinalizeParts();
	}

	public void setRemoveButtonCB(System.Action cb)
	{
		removeButtonCB_ = cb;
	}

	private void OnClick_Remove_Button()
	{
		// Clicks before setRemoveButtonCB is called, or after FinalizeParts, do nothing.
		if (null != removeButtonCB_)
			removeButtonCB_();
	}
}
