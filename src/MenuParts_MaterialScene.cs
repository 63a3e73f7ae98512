/*
 * Plays the material-combine result animation. InitializeParts hides the panel, and
 * StartMaterialScene fills up to ten source icons and the result icon from MasterData, shows the
 * panel and a skip button, then starts two named coroutines. One hides the skip button after the
 * object's animation clip length. The other waits for Utility.clickCoroutine and then runs the
 * skip callback the owner set. EndMaterialScene stops both by name and hides the panel again.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_MaterialScene : MenuPartsBase
{
	Transform transform_;

	public delegate void ButtonCB();
	ButtonCB buttonCB_SkipButton = null;

	UISprite[] spriteMatSrc_;
	UISprite spriteMatDest_;
	UISprite[] spriteMatResultEff_;

	UILabel labelButton_;

	GameObject objButton_;

	#region virtual void method
	public override void Initialize()
	{
		if (isInit_)
			return;

		transform_ = base.transform;
		spriteMatSrc_ = new UISprite[10];
		for (int i = 0; i < spriteMatSrc_.Length; ++i)
			spriteMatSrc_[i] = transform_.FindChild("Item/"+(i+1).ToString("00")).GetComponent<UISprite>();

		spriteMatDest_ = transform_.FindChild("Item/Result").GetComponent<UISprite>();
		spriteMatResultEff_ = new UISprite[2];
		spriteMatResultEff_[0] = transform_.FindChild("Eff/Result_Eff_01").GetComponent<UISprite>();
		spriteMatResultEff_[1] = transform_.FindChild("Eff/Result_Eff_03").GetComponent<UISprite>();

		labelButton_ = transform_.FindChild("Front/Skip_Button/BackGround/Label").GetComponent<UILabel>();

		objButton_ = this.transform_.FindChild("Front/Skip_Button").gameObject;
		Utility.setupButton(objButton_, true, eButtonTrigger.Click, this);

		isInit_ = true;
	}

	public override IEnumerator InitializeParts(Hashtable args)
	{
		this.Initialize();

		//アニメーション開始時まで非表示
		this.gameObject.SetActive(false);

		while (!Input.enable)
			yield return 0;
	}

	/// <summary>
	/// アニメーション開始
	/// </summary>
	public IEnumerator StartMaterialScene(Param_m_material_combine_list_detail ditail, Param_m_material_combine_recipe recipe)
	{
		Input.enable = false;

		//素材のアイコン抽出
		for (int i = 0; i < spriteMatSrc_.Length; i++)
		{
			// Slot i is shown only while i < recipe.num, and every shown slot gets the same recipe
			// icon. For example, num 3 shows slots 0 to 2 and hides 3 to 9, while a num above ten
			// still shows only the ten slots.
			if (recipe.num > i)
			{
				spriteMatSrc_[i].gameObject.SetActive(true);
				int index = MasterData.getEvoStoneData(recipe.object_id).id;
				spriteMatSrc_[i].spriteName = "item_" + index.ToString("00");
				spriteMatSrc_[i].MakePixelPerfect();
			}
			else
			{
				spriteMatSrc_[i].gameObject.SetActive(false);
			}
		}

		//結果アイコン抽出
		int destIndex = MasterData.getEvoStoneData(MasterData.getIncentiveFromId(ditail.m_incentive_id).object_id).id;
		spriteMatDest_.spriteName = "item_" + destIndex.ToString("00");
		spriteMatDest_.MakePixelPerfect();

		//結果エフェクトアイコン反映
		for (int i = 0; i < spriteMatResultEff_.Length; ++i)
		{
			spriteMatResultEff_[i].spriteName = spriteMatDest_.spriteName;
			spriteMatResultEff_[i].MakePixelPerfect();
		}

		//演出表示
		this.gameObject.SetActive(true);

		//スキップ表示
		objButton_.SetActive(true);
		labelButton_.text = TextMessage.Instance.getMessage(3350);

		Input.enable = true;

		// The panel is activated before these calls because Unity cannot start a coroutine on an
		// inactive GameObject. String names are used so EndMaterialScene can stop them with
		// StopCoroutine(string).
		StartCoroutine("WaitAnimationEndRoutine");
		StartCoroutine("SkipRoutine");
		yield break;
	}

	IEnumerator SkipRoutine()
	{
		yield return StartCoroutine(Utility.clickCoroutine());
		OnClick_Skip_Button();
	}

	IEnumerator WaitAnimationEndRoutine()
	{
		yield return new WaitForSeconds(this.gameObject.animation.clip.length);
		objButton_.SetActive(false);
	}

	/// <summary>
	/// アニメーション終了
	/// </summary>
	public IEnumerator EndMaterialScene()
	{
		Input.enable = false;

		StopCoroutine("SkipRoutine");
		StopCoroutine("WaitAnimationEndRoutine");

		this.gameObject.SetActive(false);

		Input.enable = true;
		yield break;
	}

	void OnClick_Skip_Button()
	{
		if (buttonCB_SkipButton != null)
			buttonCB_SkipButton();
	}

	public void SetButtonCB_SkipButton(ButtonCB method)
	{
		buttonCB_SkipButton = method;
	}

	public override void FinalizeParts()
	{
	}
	#endregion
}
