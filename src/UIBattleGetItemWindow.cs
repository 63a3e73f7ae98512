/*
 * Shows the end-of-battle reward window: it totals bells, scrap and experience from the battle
 * save data and fills a fixed grid of item icons. Initialize must run first, because it caches the
 * tweeners, labels and grid sprites and hides every grid sprite. Display then fills the window,
 * plays the "in" tweens and waits in a loop until OnClick_Button1 sets the shared pressed flag.
 * After that it plays the "out" tweens and deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIBattleGetItemWindow : MonoBehaviour {
	
	private UITweener[] _tweens;
	private bool _button_pressed;
	
	private UILabel _label_bell;
	private UILabel _label_exp;
	private UILabel _label_scrap;
	/// <summary>
	/// Taken from the children of Get_02/Grid, in hierarchy order; their count caps how many
	/// dropped items can be shown.
	/// </summary>
	private UISprite[] _sprite_get_items;
	
	public IEnumerator Initialize(){
		
		Utility.setupButton(gameObject,true, eButtonTrigger.Click, this);
		
		_tweens = NGUITweenUtility.GetTweeners(gameObject,string.Empty);
		// Paused at once, so nothing animates until Display plays the "in" group.
		NGUITweenUtility.Pause(_tweens,string.Empty);
		
		Transform trans = transform.FindChild("common_window");
		Transform get_01 = trans.FindChild("Get_01");
		
		_label_bell = get_01.FindChild("Num_Bell").GetComponent<UILabel>();
		_label_exp = get_01.FindChild("Num_EXP").GetComponent<UILabel>();
		_label_scrap = get_01.FindChild("Num_Scrap").GetComponent<UILabel>();
		
		Transform gridTransform = trans.FindChild("Get_02/Grid");
		_sprite_get_items = gridTransform.GetComponentsInChildren<UISprite>();
		foreach(UISprite sp in _sprite_get_items){
			sp.enabled = false;
		}
		
		yield break;
	}
	
	
	public IEnumerator Display(){
		
		var save = Part_Battle.instance._saveData;
		
		Sound.Instance.playSe(eSe.s_se5);
		
		// Bells from defeated enemies form the base of the total, and bell drops are added to it.
		int getBell = save.get_bell_enemy;
		int getScrap = 0;
		int itemIdx = 0;
		
		foreach(QuestGetItemData drop in save.get_drops){
			if(drop.type == CommonDefine.Object_Type_Data.Object_Type_Bell){
				// For bell and scrap drops the id field carries the amount, so it is summed rather
				// than looked up.
				getBell += drop.id;
			}
			else
			if(drop.type == CommonDefine.Object_Type_Data.Object_Type_Scrap){
				getScrap += drop.id;
			}
			else
			if(itemIdx < _sprite_get_items.Length){
				if(drop.type == CommonDefine.Object_Type_Data.Object_Type_Unit_Egg){
					Param_m_unit mUnit = MasterData.getUnitData(drop.id);
					if(mUnit != null){
						_sprite_get_items[itemIdx].enabled = true;
						// Rarity picks the egg art through an ascending ladder: for example,
						// rarity 3 fails "<= 2" and matches "<= 3", giving "egg_c", and anything
						// above 5 gets "egg_gs".
						if(mUnit.rarity <= 2)
							_sprite_get_items[itemIdx].spriteName = "egg_n";
						else
						if(mUnit.rarity <= 3)
							_sprite_get_items[itemIdx].spriteName = "egg_c";
						else
						if(mUnit.rarity <= 4)
							_sprite_get_items[itemIdx].spriteName = "egg_s";
						else
						if(mUnit.rarity <= 5)
							_sprite_get_items[itemIdx].spriteName = "egg_g";
						else
							_sprite_get_items[itemIdx].spriteName = "egg_gs";
					}
					// The slot is used up even when the master data is missing, which leaves that
					// sprite disabled as an empty gap.
					itemIdx++;
				}
				else
				if(drop.type == CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule){
					Param_m_crane mCrane = MasterData.getCraneData(drop.id);
					if(mCrane != null){
						_sprite_get_items[itemIdx].enabled = true;
						if(mCrane.m_crane_rarity_id <= 2)
							_sprite_get_items[itemIdx].spriteName = "capsul_n";
						else
						if(mCrane.m_crane_rarity_id <= 3)
							_sprite_get_items[itemIdx].spriteName = "capsul_c";
						else
						if(mCrane.m_crane_rarity_id <= 4)
							_sprite_get_items[itemIdx].spriteName = "capsul_s";
						else
						if(mCrane.m_crane_rarity_id <= 5)
							_sprite_get_items[itemIdx].spriteName = "capsul_g";
						else
							_sprite_get_items[itemIdx].spriteName = "capsul_gs";
					}
					itemIdx++;
				}
				else
				if(drop.type == CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone){
					_sprite_get_items[itemIdx].enabled = true;
					// The icon name comes from the incentive's object id through a custom numeric
					// format string, not from drop.id.
					_sprite_get_items[itemIdx].spriteName = drop.incentive.object_id.ToString("item_00");
					itemIdx++;
				}
			}
		}
		
		// Leader-skill rates scale the totals, and the int cast truncates: 101 bells at a 1.5 rate
		// give 151.5, shown as 151.
		getBell = (int)(getBell * Part_Battle.instance._selecter._leaderSkills.GetBellupRate());
		int getExp = (int)(save.get_exp * Part_Battle.instance._selecter._leaderSkills.GetExpupRate());
		
		_label_bell.text = getBell.ToString();
		_label_scrap.text = getScrap.ToString();
		_label_exp.text = getExp.ToString();
		
		NGUITweenUtility.Play(_tweens,"in");
		
		while(NGUITweenUtility.IsPlaying(_tweens,string.Empty))
			yield return 0;
		
		// Reset only after the "in" tweens finish, so a click made during the opening animation
		// does not close the window.
		_button_pressed = false;
		while(_button_pressed==false)
			yield return 0;
		
		NGUITweenUtility.Play(_tweens,"out");
		while(NGUITweenUtility.IsPlaying(_tweens,string.Empty))
			yield return 0;
		
		gameObject.SetActive(false);
	}
	
	public void OnClick_Button1(){
		Sound.Instance.playSe(eSe.c_se1);
		// Read by Display's wait loop, and has no effect while Display is not waiting.
		_button_pressed = true;
	}
}
