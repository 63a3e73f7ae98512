/*
 * Drives a physics-backed prize or garbage item that the crane can carry off the play area and
 * throw toward a target point. Start registers the item with the shared throw manager, or removes
 * it, and hands it to the unit manager with its mass. FigureThrow then animates an arc that may
 * fade, ThrowEnd credits the item to the battle's save data and top menu, and FigurePopUp or
 * GimmickRemove record its loss or removal and destroy it. The battle state (Quest or Mine)
 * decides which rewards, fades and save entries apply, and only _pos_id values above 0 are
 * appended to get_gimmick_pos_id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleUnitGimmickThrow : BattleUnitBase {
	/// <summary>
	/// Fraction of the throw after which a removable item starts to fade; FigureThrow uses it in
	/// its alpha formula.
	/// </summary>
	private const float _REMOVE_TIME = 0.85f;
	
	public eThrowType throwType;
	public QuestGetItemData itemData;
	public int _pos_id;

	public bool _allow_init;

	/// <summary>
	/// Target point of the throw. Start adds a random offset for garbage and FigureThrow adds
	/// GetJuelPos for Mine prizes; both change this field in place.
	/// </summary>
	public Vector3 _throwPos = new Vector3(0f, 4f, 16f);
	
	public enum eThrowType {
		Prize,
		RandomPrize,
		garbage,
	};

	/// <summary>
	/// Both are static, so every instance shares them. _part_battle is dereferenced without a null
	/// check in FigureThrow, ThrowEnd and FigurePopUp, so it must be set before those run; when
	/// _throwManager is null, Start skips all manager handling.
	/// </summary>
	public static Part_Battle _part_battle { get; set; }
	public static ThrowGimmickManager _throwManager { get; set; }
	/// <summary>
	/// True from the end of Start until the item is thrown or popped up; FigurePopUp reports a lost
	/// prize only while it is still true.
	/// </summary>
	public bool _isStillOnPlayArea { get; private set; }

	void Start () {
		// Defers setup for a non-garbage item while an existing throw manager is not yet
		// initialized, unless _allow_init is set.
		if (throwType != eThrowType.garbage && !_allow_init && _throwManager != null && !_throwManager._isInitialized) {
			return;
		}
		
		_transform = transform;
		if (_throwManager != null) {
			// A non-garbage item whose incentive id is 0 is either left for the manager to reset
			// or deleted at once, together with the balloons recorded against its rigidbody.
			if (itemData.incentive.id == 0 && throwType != eThrowType.garbage) {
				if (_throwManager.IsToReset(this)) {
					return;
				}
				
				var list = GimmickBaroon.GetConnecterBaroon(rigidbody2D);
				foreach (var baroon in list) {
					baroon.gameObject.SetActive(false);
				}
				// DestroyImmediate removes the object this frame, so the rest of Start is skipped.
				DestroyImmediate(gameObject);
				return;
			}
			
			// Only items that pass the checks above are registered with the throw manager.
			_throwManager.AddItem(this);

		}
		_isStillOnPlayArea = true;
		if (throwType == eThrowType.garbage) {
			// Picks a direction d between 0 and 2π and a radius r between 2 and 3.5, then adds
			// r·(sin d, 0.5·cos d, cos d). For d = 0 and r = 2 this adds (0, 1, 2), moving the
			// default target to (0, 5, 18).
			var d = Random.Range(0, 2 * Mathf.PI);

			_throwPos += Random.Range(2f, 3.5f) * new Vector3(Mathf.Sin(d), 0.5f * Mathf.Cos(d), Mathf.Cos(d));
		}
		// Registers the unit with the unit manager only once, copying its rigidbody mass into the
		// unit data.
		if (!_isInitialized && _normalManager != null) {
			var datas = new UnitData();
			datas.mass_ = rigidbody2D.mass;
			StartCoroutine(_normalManager.AddUnit(this, datas, true));
		}
	}

	/// <summary>
	/// Puts the child renderer on the Figure sorting layer, ordered by unit id, and moves the
	/// object to the Battle physics layer.
	/// </summary>
	protected override void _Initialize() {
		if (_renderer == null) {
			_renderer = GetComponentInChildren<Renderer>();
			_renderer.sortingLayerName = "Figure";
			_renderer.sortingOrder = _unitData.unitId_;
		}
		gameObject.layer = LayerMask.NameToLayer("Battle");
		DisplaySkillCatchpoint(999999);
	}
	
	/// <summary>
	/// true makes the body dynamic with its colliders on; false makes it kinematic with its
	/// colliders off, which matches SetMoveFalse.
	/// </summary>
	public void SetMove(bool isMove) {
		_rigidbody2d.isKinematic = !isMove;
		foreach (var collider in _colliders) {
			collider.enabled = isMove;
		}
	}

	// 衝突回避の無効化
	public void SetMoveFalse() {
		_rigidbody2d.isKinematic = true;
		foreach (var col in _colliders) {
			col.enabled = false;
		}
	}
	public void SetRigidBodyIsntKinematic() {
		_rigidbody2d.isKinematic = false;
	}
	public void SetColliderEnable() {
		foreach (var col in _colliders) {
			col.enabled = true;
		}
	}

	/// <summary>
	/// Coroutine that flies the item from its current position to _throwPos along a sine arc, then
	/// credits it through ThrowEnd and drops its connection by _index. Physics and colliders are
	/// switched off first so the body follows the scripted path.
	/// </summary>
	protected override IEnumerator FigureThrow(bool skillOn) {
		DisplaySkillCatchpoint(0);

		if (_part_battle._saveData.state == Part_Battle.eState.Mine
			&& throwType != eThrowType.garbage) {
			_throwPos += _throwManager.GetJuelPos();
		}
		
		_isStillOnPlayArea = false;

		_rigidbody2d.isKinematic = true;
		foreach (var col in _colliders) {
			col.enabled = false;
		}
		
		Vector3 startPos = _transform.position;
		// Clears any x and y rotation and keeps only the z angle.
		_transform.eulerAngles = new Vector3(0f, 0f, _transform.eulerAngles.z);
		
		float t = 0;
		float parabolaAngle = 0;

		
		var render = _renderer as SpriteRenderer;

		// && binds before ||, so this removes (fades and hides) a Quest item with id ≥ 0, or
		// garbage in Mine.
		var to_remove = _part_battle._saveData.state == Part_Battle.eState.Quest && itemData.id >= 0 ||
		                _part_battle._saveData.state == Part_Battle.eState.Mine && throwType == eThrowType.garbage;
		
		while (t < 1) {
			// Blends linearly from start to target and adds a lift of sin(t·π)·THROW_HEIGHT, which
			// is 0 at both ends and peaks at t = 0.5.
			_transform.position = (1-t) * startPos + t * _throwPos; 
			parabolaAngle = t * Mathf.PI;
			_transform.position += Vector3.up * (Mathf.Sin(parabolaAngle) * THROW_HEIGHT);

			// Progress stops while paused, so the item holds its place on the arc; a full throw
			// takes THROW_TIME_LENGTH seconds of unpaused time.
			if (!_isPause) {
				t += Time.deltaTime / THROW_TIME_LENGTH;
			}

			if (t > _REMOVE_TIME && render != null && to_remove) {
				var col = render.color;
				// (t − 0.85)/0.15 runs from 0 to 1, and 1.57 is about π/2, so alpha falls from 1
				// to about 0. At t = 0.925 the alpha is cos(0.785) ≈ 0.71.
				col.a = Mathf.Cos(Mathf.Max(t - _REMOVE_TIME, 0) / (1 - _REMOVE_TIME) * 1.57f);
				render.color = col;
			}
			
				yield return null;
		}

		// Hides the item once the arc ends, because the last fade step can leave a small nonzero
		// alpha.
		if (to_remove && render != null) {
			render.enabled = false;
		}
		
		ThrowEnd();
		_manager._connectionManager.RemoveConnection(_index);
	}
	
	/// <summary>
	/// Credits the thrown item according to battle state. Outside Mine, garbage is hidden, while
	/// Quest prizes play the sound and bonus box animation, record _pos_id and add the item to both
	/// top menu counts. In Mine, garbage is hidden and parked at local y −10, and prizes get the
	/// same credit without the bonus box animation.
	/// </summary>
	private void ThrowEnd() {
		if (_part_battle._saveData.state != Part_Battle.eState.Mine) {
			if (throwType == eThrowType.garbage) {
				_renderer.enabled = false;
			}

			if (_part_battle._saveData.state == Part_Battle.eState.Quest && throwType != eThrowType.garbage) {
				//景品獲得演出
				Sound.Instance.playSe(eSe.b_se30, false, 1f);
				_part_battle._bonusBox.PlayAnimation();

				if (_pos_id > 0) {
					_part_battle._saveData.get_gimmick_pos_id.Add(_pos_id);
				}
				
				_part_battle._topMenu.AddNum(itemData);
				_part_battle._topMenu.AddDispNum(itemData);
			}
		} else {
			if (_part_battle._saveData.state == Part_Battle.eState.Mine) {
				if (throwType == eThrowType.garbage) {
					_renderer.enabled = false;
					// Parking at exactly −10 keeps _Update from pushing it further, since that
					// push applies only while y is above −10.
					_transform.localPosition = new Vector3(0, -10f);
				}

				if (throwType != eThrowType.garbage) {
					Sound.Instance.playSe(eSe.b_se30, false, 1f);
					if (_pos_id > 0) {
						_part_battle._saveData.get_gimmick_pos_id.Add(_pos_id);
					}
					_part_battle._topMenu.AddNum(itemData);
					_part_battle._topMenu.AddDispNum(itemData);
				}
			}
		}
	}
	
	/// <summary>
	/// Once the item drops below local y −4 while still above −10, it is shoved 6 units down and
	/// stopped; for example, y = −5 becomes −11. Any y in that band ends below −10, so the push
	/// happens once per fall.
	/// </summary>
	protected override void _Update() {
		if (_transform.localPosition.y < -4f) {
			if (_transform.localPosition.y > -10) {
				_transform.localPosition += 6f * Vector3.down;
				_rigidbody2d.velocity = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// In Mine, prizes are only placed at the throw target and shown. In every other case the
	/// item's pos id is saved at once and its name and initial x are added to destroy_gimmicks. If
	/// it was never thrown and its item id is ≥ 0, it is reported as a lost prize. It is then
	/// removed from the unit manager and destroyed.
	/// </summary>
	public override IEnumerator FigurePopUp() {
		if (_part_battle._saveData.state == Part_Battle.eState.Mine
		    && throwType != eThrowType.garbage) {
			_transform.position = _throwPos;
			_renderer.enabled = true;
			_isStillOnPlayArea = false;
			yield break;
		}


		if (_pos_id > 0) {
			_part_battle._saveData.get_gimmick_pos_id.Add(_pos_id);
			_part_battle.Save(false);
		}

		_renderer.enabled = false;
		if (_isStillOnPlayArea && itemData.id >= 0) {
			_part_battle.LostPriseItem();
		}
		
		_isStillOnPlayArea = false;
		_normalManager.RemoveUnit(this);
		var destorydata = new DestroyGimmicks();
		destorydata.name = this.gameObject.name;
		destorydata.initial_x = _initial_pos_x;
		_part_battle._saveData.destroy_gimmicks.Add(destorydata);
		Destroy(gameObject);
	}

	/// <summary>
	/// Removes the item without crediting it and saves its _pos_id when that is above 0;
	/// GimmickBaroon calls this when its balloon floats too high.
	/// </summary>
	public void GimmickRemove() {
			_normalManager.RemoveUnit(this);
			if (_pos_id > 0) {
				_part_battle._saveData.get_gimmick_pos_id.Add(_pos_id);
				_part_battle.Save(false);
			}

			Destroy(gameObject);
	}
}
