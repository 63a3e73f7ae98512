/*
 * Plays the flight of one dropped item from where it appeared to the battle's top bar, then adds
 * the item to the top bar's counters. Initialize stores the manager and top controller, finds the
 * child objects and hides the item root. Play picks a sprite through getSpriteName, triggers the
 * animator and follows one of two paths. Stones, scrap and capsules wait for the animation event
 * flag and then fade out. Every other type also moves sideways toward its top icon. _isPlay stays
 * true from the start of Play until the item has been counted.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class UIBattleItemDropController : MonoBehaviour{

	/// <summary>
	/// True only while Play is running, so callers can tell whether this controller is free.
	/// </summary>
	public bool _isPlay {get; private set;}
	
	private GameObject _switchObj;
	private Transform _switchTrans;
	private UISprite _dropSprite;
	
	private Animator _animator;
	/// <summary>
	/// Index 0 is the effect shown on appearing and index 1 is the effect on leaving.
	/// </summary>
	private ParticleSystem[] _particle = new ParticleSystem[2];
	
	private UIBattleDropItemManager _manager;
	private UIBattleTopController _topController;
	/// <summary>
	/// Its _moveToTop flag is set from the animation and is cleared here at the end of Play.
	/// </summary>
	private UIBattleDropAnimationEvent _dropEvent;
	
	private UITweener[] _tweens;
	
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="manager"></param>
	/// <param name="top"></param>
	public void Initialize(UIBattleDropItemManager manager,UIBattleTopController top){
		_manager = manager;
		_topController = top;
		
		_switchTrans = transform.FindChild("Item_transform");
		_switchObj = _switchTrans.gameObject;
		
		var baseTrans = _switchTrans.FindChild("Item_base");
		_dropSprite = baseTrans.FindChild("sprite").GetComponent<UISprite>();
		_animator = baseTrans.GetComponent<Animator>();
		_particle[0] = _switchTrans.FindChild("Ef_ItemIn").particleSystem;
		_particle[1] = baseTrans.FindChild("Ef_ItemOut").particleSystem;
		
		_dropEvent = baseTrans.GetComponent<UIBattleDropAnimationEvent>();
		
		_tweens = NGUITweenUtility.GetTweeners(gameObject,string.Empty);
		NGUITweenUtility.Pause(_tweens,string.Empty);
		
		_switchObj.SetActive(false);
	}
	
	public IEnumerator Play(QuestGetItemData item,Vector3 pos){
		var dispSprite = getSpriteName(item);
		
		// When no sprite name is found, for example a unit egg with no master data, the animation
		// still plays with the sprite hidden.
		if(dispSprite != string.Empty){
			_dropSprite.enabled = true;
			_dropSprite.alpha = 1.0f;
			_dropSprite.spriteName = dispSprite;
			_dropSprite.MakePixelPerfect();
		}else{
			_dropSprite.enabled = false;
		}
		
		_isPlay = true;
		_switchObj.SetActive(true);
		_switchTrans.localPosition = pos;
		
		UIBattleTopController.eTopLabel lab = UIBattleTopController.GetTopLabel(item);
		
		_animator.enabled = true;
		_animator.SetTrigger("Drop");
		
		//ボンド、スクラップの場合
		if(item.type == CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone ||
			item.type == CommonDefine.Object_Type_Data.Object_Type_Scrap ||
			item.type == CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule){
			
			//エフェクト
			_particle[0].enableEmission = true;
			// Only the appear effect is used on this path.
			_particle[1].enableEmission = false;
			
			//トップ到達を待機
			while(_dropEvent._moveToTop == false)
				yield return 0;
			
			//アニメ終了
			_animator.enabled = false;
			
			NGUITweenUtility.Play(_tweens,"out");
			while(NGUITweenUtility.IsPlaying(_tweens,string.Empty))
				yield return 0;
		}
		//ベルの場合
		else
		{
			//エフェクト
			_particle[0].enableEmission = true;
			// Both effects are used on this path. Despite the comment above, this path handles
			// every type not named in the first branch.
			_particle[1].enableEmission = true;
			
			//トップアイコンに飛ばす値を計算する
			float deltaX = _manager.LAST_X_MOVE_SPEED * 
							(_topController.GetIconPosition(lab).x - _switchTrans.localPosition.x);
			
			//アニメ本体
			yield return 0; //1frame開始を遅らせる.でないとAnimator.GetCurrentAnimatorStateInfoが機能しない
			// The loop runs for the length of the current animation state and moves the item only
			// after the event flag is set.
			float restTime = _animator.GetCurrentAnimatorStateInfo(0).length;
			while(restTime > 0f){
				restTime -= Time.deltaTime;
				
				if(_dropEvent._moveToTop){
					Vector3 toPos = _switchTrans.localPosition;
					// deltaX is the full horizontal distance multiplied by the speed, so the item
					// covers that distance in 1/LAST_X_MOVE_SPEED seconds: 300 units at speed 2
					// gives 600 units per second, which arrives in 0.5 s.
					toPos.x += Time.deltaTime * deltaX;
					_switchTrans.localPosition = toPos;
				}
				
				yield return 0;
			}
		}
		
		_dropSprite.enabled = false;
		_isPlay = false;
		_switchObj.SetActive(false);
		// Clearing the flag makes the next Play wait for a fresh animation event instead of
		// passing straight through.
		_dropEvent._moveToTop = false;
		
		// Counting happens only after the flight, so the top number rises when the item arrives.
		_topController.AddDispNum(item);
	}
	
	private string getSpriteName(QuestGetItemData item){
		switch(item.type){
		case CommonDefine.Object_Type_Data.Object_Type_Bell:
			// The bell id is treated as an amount and mapped to size tiers: 2500 gives "coin_02"
			// and 10000 or more gives "coin_04".
			if(item.id >= 10000){
				return "coin_04";
			}else
			if(item.id >= 5000){
				return "coin_03";
			}else
			if(item.id >= 2000){
				return "coin_02";
			}else{
				return "coin_01";
			}
		case CommonDefine.Object_Type_Data.Object_Type_Scrap:
			// Scrap uses lower thresholds than bells: 1500 gives "scrap_02" and 5000 or more gives
			// "scrap_04".
			if(item.id >= 5000){
				return "scrap_04";
			}else
			if(item.id >= 2000){
				return "scrap_03";
			}else
			if(item.id >= 1000){
				return "scrap_02";
			}else{
				return "scrap_01";
			}
		case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
			Param_m_unit mUnit = MasterData.getUnitData(item.id);
			if(mUnit == null)
				return string.Empty;
			else
			if(mUnit.rarity >= 6)
				return "egg_gs";
			else
			if(mUnit.rarity >= 5)
				return "egg_g";
			else
			if(mUnit.rarity >= 4)
				return "egg_s";
			else
			if(mUnit.rarity >= 3)
				return "egg_c";
			else
				return "egg_n";
		case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
			Param_m_crane mCrane = MasterData.getCraneData(item.id);
			if(mCrane == null)
				return string.Empty;
			else
			if(mCrane.crane_rarity >= 6)
				return "capsul_gs";
			else
			if(mCrane.crane_rarity >= 5)
				return "capsul_g";
			else
			if(mCrane.crane_rarity >= 4)
				return "capsul_s";
			else
			if(mCrane.crane_rarity >= 3)
				return "capsul_c";
			else
				return "capsul_n";
		case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
			// The id is zero-padded to two digits, so 7 becomes "material_07".
			return "material_" + item.id.ToString("00");
		}
		return string.Empty;
	}
}
