/*
 * Base class for item units that join the battle as ordinary units. Start registers the unit with
 * the normal manager once, using the _unitDataId that subclasses assign in Awake. SummonItem
 * builds a summoned item from a prefab and passes its element, value and summoned flag through
 * SetParameter into the _SetParameter hook. AttackAfterFigureThrow plays the attack's element
 * sound and effects after a throw.
 */
using UnityEngine;
using System.Collections;

public class BattleUnitItemBase : BattleUnitBase
{
	protected int _unitDataId;
	protected int _summon_element;
	protected float _summon_value;
	private bool _is_summoned;

	protected void Start()
	{
		// Registration happens only when the manager already exists and is initialized, and only
		// for a unit that is not yet initialized.
		if (!_isInitialized && _normalManager != null && _normalManager._is_initialized)
		{
			Vector3 pos = transform.localPosition;
			if(_is_summoned)
			{
				// A summoned item is placed at the manager's pop-up position at height 5, and its
				// initial x is read after that move.
				pos = _normalManager.GetPopUpPosition();
				pos.y = 5.0f;
				transform.position = pos;
			}
			float x = transform.position.x;
			UnitData udata = new UnitData();
			udata.mass_ = 1.0f;
			udata.unitId_ = _unitDataId;
			StartCoroutine(_normalManager.AddUnit(this, udata, true));
			_initial_pos_x = x;
			_rest_avairable_turn = 1;
		}
	}
	private void SetParameter(int elem, float value, bool is_summoned)
	{
		_summon_element = elem;
		_summon_value = value;
		_is_summoned = is_summoned;

		_SetParameter();
	}

	protected virtual void _SetParameter()
	{

	}

	static public void SummonItem(int item, int elem = 0, float value = 0.0f)
	{
		// The id is padded to two digits, so item 7 loads "Item/Item07". Unity runs Awake inside
		// Instantiate and Start later, so the subclass id and the summon parameters are both set
		// before Start reads them.
		GameObject obj = Instantiate(Resources.Load("Item/Item" + item.ToString("00"))) as GameObject;		
		BattleUnitItemBase bui = obj.GetComponent<BattleUnitItemBase>();
		bui.SetParameter(elem, value, true);
	}

	protected virtual IEnumerator AttackAfterFigureThrow(bool skillOn)
	{
		// エフェクトのみ担当
		if (_normalManager._part_battle._effectController != null)
		{
			// A nonzero counter position ends the coroutine here and leaves _counter_pos
			// unchanged.
			if(_counter_pos != Vector3.zero)
				yield break;

			Sound sound_mgr = Sound.Instance;
			if((int)_attack._element > 0)
			{
				if(!skillOn)
				{
					// The sound index is offset by the element, so element 2 plays b_se12, or
					// b_se17 when a skill is on. Elements of 0 or less use b_se17 in both cases.
					eSe play_se = eSe.b_se11 + (int)_attack._element - 1;
					
					// 鳴っていたら一度とめてシームレスに次の音を鳴らす
					if(sound_mgr.isPlayingSe(play_se))
						sound_mgr.stopSe(play_se);
					
					sound_mgr.playSe(play_se);
				}
				else
				{
					eSe play_se = eSe.b_se16 + (int)_attack._element - 1;
					
					// 鳴っていたら一度とめてシームレスに次の音を鳴らす
					if(sound_mgr.isPlayingSe(play_se))
						sound_mgr.stopSe(play_se);
					
					sound_mgr.playSe(play_se);
				}
			}
			else
			{
				// 鳴っていたら一度とめてシームレスに次の音を鳴らす
				if(sound_mgr.isPlayingSe(eSe.b_se17))
					sound_mgr.stopSe(eSe.b_se17);
				
				sound_mgr.playSe(eSe.b_se17);
			}
			
			foreach (var effect in _attack._effect)
			{
				// Effect entries with a negative enum value are skipped.
				if ((int)effect >= 0)
				{
					_normalManager._part_battle._effectController.play (effect, _attackPos, true);
				}
			}
		}

		_counter_pos = Vector3.zero;
		yield break;
	}
}
