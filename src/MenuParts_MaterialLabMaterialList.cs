/*
 * Builds the evolution-stone material list. Initialize runs once: it finds each stone row under
 * the Diamond, Opal and Quartz grids and the single Fluorite and Tourmaline rows, then fills in
 * icon sprites and names from MasterData by evo-stone ID. InitializeParts calls Initialize first,
 * then writes the player's held counts from GetServer_UserItemMng into each row's count label and
 * turns that label's tweener on or off. Each grid's row arrays are sized by its child count, so
 * adding or removing grid children changes how many IDs are read.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_MaterialLabMaterialList : MenuPartsBase
{
	Transform transform_;

	/// <summary>
	/// Per-grid arrays are indexed by child order under the grid, and index i of the sprite, name,
	/// count and tween arrays always refers to the same row.
	/// </summary>
	UISprite[] spriteDiamond_;
	UISprite[] spriteOpal_;
	UISprite[] spriteQuartz_;
	UISprite spriteFluorite_;
	UISprite spriteTourmaline_;

	UILabel[] labelNameDiamond_;
	UILabel[] labelNameOpal_;
	UILabel[] labelNameQuartz_;
	UILabel labelNameFlourite_;
	UILabel labelNameTourmaline_;

	UILabel[] labelHaveNumDiamond_;
	UILabel[] labelHaveNumOpal_;
	UILabel[] labelHaveNumQuartz_;
	UILabel labelHaveNumFlourite_;
	UILabel labelHaveNumTourmaline_;

	UITweener[] tweenDiamond_;
	UITweener[] tweenOpal_;
	UITweener[] tweenQuartz_;
	UITweener tweenFlourite_;
	UITweener tweenTourmaline_;

	#region virtual void method
	public override void Initialize()
	{
		// The guard lets InitializeParts call this on every visit while the lookups and
		// master-data reads run only the first time.
		if (isInit_)
			return;

		transform_ = base.transform;

		//ダイヤモンド
		Transform tHolder = transform_.FindChild("Diamond/Grid");
		spriteDiamond_ = new UISprite[tHolder.childCount];
		labelNameDiamond_ = new UILabel[tHolder.childCount];
		labelHaveNumDiamond_ = new UILabel[tHolder.childCount];
		tweenDiamond_ = new UITweener[tHolder.childCount];
		for (int i = 0; i < tHolder.childCount; ++i)
		{
			spriteDiamond_[i] = tHolder.GetChild(i).FindChild("BG_Grid/Hang/Item_Root/Sprite").GetComponent<UISprite>();
			// Diamond row i shows evo stone i + 13, so the sprites are item_13, item_14 and so on
			// ("00" pads to two digits), and the name comes from the same ID, which keeps icon and
			// name paired.
			spriteDiamond_[i].spriteName = "item_" + (i + 13).ToString("00");
			spriteDiamond_[i].MakePixelPerfect();
			labelNameDiamond_[i] = tHolder.GetChild(i).FindChild("BG_Grid/Item_Name").GetComponent<UILabel>();
			labelNameDiamond_[i].text = MasterData.getEvoStoneData(i + 13).name;
			labelHaveNumDiamond_[i] = tHolder.GetChild(i).FindChild("BG_Grid/Lv/Label_Lv").GetComponent<UILabel>();
			// The tweener sits on the count label itself, and InitializeParts switches it per
			// count.
			tweenDiamond_[i] = labelHaveNumDiamond_[i].GetComponent<UITweener>();
		}

		//オパール
		tHolder = transform_.FindChild("Opal/Grid");
		spriteOpal_ = new UISprite[tHolder.childCount];
		labelNameOpal_ = new UILabel[tHolder.childCount];
		labelHaveNumOpal_ = new UILabel[tHolder.childCount];
		tweenOpal_ = new UITweener[tHolder.childCount];
		for (int i = 0; i < tHolder.childCount; ++i)
		{
			spriteOpal_[i] = tHolder.GetChild(i).FindChild("BG_Grid/Hang/Item_Root/Sprite").GetComponent<UISprite>();
			// Opal rows start at ID 8, so five rows cover 8 to 12, just below Diamond's 13.
			spriteOpal_[i].spriteName = "item_" + (i + 8).ToString("00");
			spriteOpal_[i].MakePixelPerfect();
			labelNameOpal_[i] = tHolder.GetChild(i).FindChild("BG_Grid/Item_Name").GetComponent<UILabel>();
			labelNameOpal_[i].text = MasterData.getEvoStoneData(i + 8).name;
			labelHaveNumOpal_[i] = tHolder.GetChild(i).FindChild("BG_Grid/Lv/Label_Lv").GetComponent<UILabel>();
			tweenOpal_[i] = labelHaveNumOpal_[i].GetComponent<UITweener>();
		}

		//クォーツ
		tHolder = transform_.FindChild("Quartz/Grid");
		spriteQuartz_ = new UISprite[tHolder.childCount];
		labelNameQuartz_ = new UILabel[tHolder.childCount];
		labelHaveNumQuartz_ = new UILabel[tHolder.childCount];
		tweenQuartz_ = new UITweener[tHolder.childCount];
		for (int i = 0; i < tHolder.childCount; ++i)
		{
			spriteQuartz_[i] = tHolder.GetChild(i).FindChild("BG_Grid/Hang/Item_Root/Sprite").GetComponent<UISprite>();
			spriteQuartz_[i].spriteName = "item_" + (i + 3).ToString("00");
			spriteQuartz_[i].MakePixelPerfect();
			labelNameQuartz_[i] = tHolder.GetChild(i).FindChild("BG_Grid/Item_Name").GetComponent<UILabel>();
			labelNameQuartz_[i].text = MasterData.getEvoStoneData(i + 3).name;
			labelHaveNumQuartz_[i] = tHolder.GetChild(i).FindChild("BG_Grid/Lv/Label_Lv").GetComponent<UILabel>();
			tweenQuartz_[i] = labelHaveNumQuartz_[i].GetComponent<UITweener>();
		}

		//フローライト
		spriteFluorite_ = transform_.FindChild("Fluorite/BG_Grid/Hang/Item_Root/Sprite").GetComponent<UISprite>();
		// The single rows use fixed IDs: Fluorite is 2 (item_02) and Tourmaline below is 1
		// (item_01).
		spriteFluorite_.spriteName = "item_" + 2.ToString("00");
		spriteFluorite_.MakePixelPerfect();
		labelNameFlourite_ = transform_.FindChild("Fluorite/BG_Grid/Item_Name").GetComponent<UILabel>();
		labelNameFlourite_.text = MasterData.getEvoStoneData(2).name;
		labelHaveNumFlourite_ = transform_.FindChild("Fluorite/BG_Grid/Lv/Label_Lv").GetComponent<UILabel>();
		tweenFlourite_ = labelHaveNumFlourite_.GetComponent<UITweener>();

		//トルマリン
		spriteTourmaline_ = transform_.FindChild("Tourmaline/BG_Grid/Hang/Item_Root/Sprite").GetComponent<UISprite>();
		spriteTourmaline_.spriteName = "item_" + 1.ToString("00");
		spriteTourmaline_.MakePixelPerfect();
		labelNameTourmaline_ = transform_.FindChild("Tourmaline/BG_Grid/Item_Name").GetComponent<UILabel>();
		labelNameTourmaline_.text = MasterData.getEvoStoneData(1).name;
		labelHaveNumTourmaline_ = transform_.FindChild("Tourmaline/BG_Grid/Lv/Label_Lv").GetComponent<UILabel>();
		tweenTourmaline_ = labelHaveNumTourmaline_.GetComponent<UITweener>();

		InitializeButton();

		isInit_ = true;
	}

	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();

		// IDs come from one counter walked in the order Tourmaline, Fluorite, Quartz, Opal,
		// Diamond, so the ID each count row gets depends on the lengths of the earlier arrays.
		// They match the icons set in Initialize (Quartz from 3, Opal from 8, Diamond from 13)
		// only when Quartz and Opal each have exactly five rows.
		int evoStoneID = 1;
		int haveNum = GetServer_UserItemMng.GetUserItemEvolutionFromId(evoStoneID).num;
		labelHaveNumTourmaline_.text = haveNum.ToString();
		// A count of 999 or more enables the count label's tween. Any lower count disables it
		// explicitly, so a label left animating from an earlier call stops.
		if (haveNum >= 999)
			tweenTourmaline_.enabled = true;
		else
			tweenTourmaline_.enabled = false;

		evoStoneID++;
		haveNum = GetServer_UserItemMng.GetUserItemEvolutionFromId(evoStoneID).num;
		labelHaveNumFlourite_.text = haveNum.ToString();
		if (haveNum >= 999)
			tweenFlourite_.enabled = true;
		else
			tweenFlourite_.enabled = false;

		for (int i = 0; i < labelHaveNumQuartz_.Length; ++i)
		{
			evoStoneID++;
			haveNum = GetServer_UserItemMng.GetUserItemEvolutionFromId(evoStoneID).num;
			labelHaveNumQuartz_[i].text = haveNum.ToString();
			if (haveNum >= 999)
				tweenQuartz_[i].enabled = true;
			else
				tweenQuartz_[i].enabled = false;
		}

		for (int i = 0; i < labelHaveNumOpal_.Length; ++i)
		{
			evoStoneID++;
			haveNum = GetServer_UserItemMng.GetUserItemEvolutionFromId(evoStoneID).num;
			labelHaveNumOpal_[i].text = haveNum.ToString();
			if (haveNum >= 999)
				tweenOpal_[i].enabled = true;
			else
				tweenOpal_[i].enabled = false;
		}

		for (int i = 0; i < labelHaveNumDiamond_.Length; ++i)
		{
			evoStoneID++;
			haveNum = GetServer_UserItemMng.GetUserItemEvolutionFromId(evoStoneID).num;
			labelHaveNumDiamond_[i].text = haveNum.ToString();
			if (haveNum >= 999)
				tweenDiamond_[i].enabled = true;
			else
				tweenDiamond_[i].enabled = false;
		}

		// The coroutine does not finish until Input.enable is true, so a caller yielding on it
		// waits out any input lock.
		while (!Input.enable)
			yield return 0;
	}

	void InitializeButton()
	{
	}

	public override void FinalizeParts()
	{
	}
	#endregion
}
