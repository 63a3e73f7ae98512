/*
 * Makes a poison item that deals damage with no enemy target through the crane selecter. The
 * damage comes from its summon value or a default of 100. A thrown item in a chain deals its
 * damage right away and shows the empty sprite during the base throw. An item outside a chain
 * rises past the crane neck, poisons once on the way, fades out and removes its connection. Both
 * paths end by restoring the original sprite. No damage or effect is played while the manager is
 * in fever.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleUnitItem13 : BattleUnitItemBase
{
	private const float FLY_OVER_HEIGHT = 1.0f;
	private const float DISAPPEAR_HEIGHT = 0.6f;
	private const float JUMP_POWER = 3.0f;
	private const float FLYING_X_SWING = 0.1f;
	private Sprite _baseSprite;
	private Sprite _emptySprite;
	private int _poison_dam = 100;
	
	private void Awake()
	{
		_baseSprite = GetComponent<SpriteRenderer>().sprite;
		// This needs a BattleUnitItemHealEmpty component on the same object.
		_emptySprite = GetComponent<BattleUnitItemHealEmpty>().empty;

		_unitDataId = 100013;
	}

	protected override void _SetParameter()
	{
		base._SetParameter();

		// Only values above 1 replace the default, so a summon value of 0 or 1 keeps 100, and
		// 250.4 becomes 250.
		if(_summon_value > 1)
		{
			_poison_dam = Mathf.RoundToInt(_summon_value);
		}
	}

	protected override IEnumerator FigureThrow(bool skillOn)
	{
		// 連鎖に加わったら毒投げ
		if(_chainOrder > 0)
		{
			if(!_manager._isFever)
			{
				Sound.Instance.playSe(eSe.b_se36);

				_manager._craneSelecter.DamageNoEnemy(_poison_dam, false);
				_manager._part_battle._effectController.play2D(CommonDefine.Effect.Ef_Poisonitem, NGUIPositionConverter.NGUIfromWorld(_transform.position), true, true);
			}
			((SpriteRenderer)_renderer).sprite = _emptySprite;
			yield return StartCoroutine(base.FigureThrow(skillOn));
		}
		// 連鎖外なら上昇してフェードアウト
		else
		{
			_isFlying = true;
			// The throw moves 3 units per second upward and drifts sideways by between -0.3 and
			// 0.3 units per second.
			float rndx = Random.Range(-FLYING_X_SWING, FLYING_X_SWING);
			foreach(Collider2D col in _colliders)
			{
				col.enabled = false;
				col.isTrigger = true;
			}
			_rigidbody2d.isKinematic = true;
			Vector3 moveness = JUMP_POWER * new Vector3(rndx, 1, 0);
			bool effect_used = false;

			while(_transform.localPosition.y < _manager.craneNeckTransform.position.y + FLY_OVER_HEIGHT)
			{
				_transform.localPosition += Time.deltaTime * moveness;

				// 上昇しきったら消える
				float height = _transform.localPosition.y - _manager.craneNeckTransform.position.y;
				// Once the item is more than 0.6 above the neck, the poison fires a single time,
				// guarded by effect_used, and the fade begins.
				if(height > DISAPPEAR_HEIGHT)
				{
					// 毒エフェクトを出す
					if(!effect_used)
					{
						if(!_manager._isFever)
						{
							Sound.Instance.playSe(eSe.b_se36);
							
							_manager._part_battle._effectController.play2D(CommonDefine.Effect.Ef_Poisonitem, NGUIPositionConverter.NGUIfromWorld(_transform.position), true, true);

							_manager._craneSelecter.DamageNoEnemy(_poison_dam, false);
						}

						effect_used = true;
					}

					// The rate goes from 0 at 0.6 above the neck to 1 at 1.0, and the alpha falls
					// along a cosine from 1 to about 0. For example, a height of 0.8 gives rate
					// 0.5 and alpha about 0.71.
					float rate = (height - DISAPPEAR_HEIGHT) / (FLY_OVER_HEIGHT - DISAPPEAR_HEIGHT);
					Color rc = ((SpriteRenderer)_renderer).color;
					rc.a = Mathf.Cos(1.57f * rate);
					((SpriteRenderer)_renderer).color = rc;
				}

				yield return 0;
			}

			_renderer.enabled = false;
			Vector3 localPos = _transform.localPosition;
			localPos.z = 0;
			_transform.localPosition = localPos;
			_isFlying = false;

			foreach(Collider2D col in _colliders)
			{
				// Only the trigger flag is restored here, and the colliders keep the enabled state
				// set before the rise.
				col.isTrigger = false;
			}
			_manager._connectionManager.RemoveConnection(_index);
		}

		((SpriteRenderer)_renderer).sprite = _baseSprite;
		((SpriteRenderer)_renderer).color = Color.black;
		yield break;
	}
}
