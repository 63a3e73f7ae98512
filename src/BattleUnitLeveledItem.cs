/*
 * Makes an item with a visible level that can rise. A powerup raises the level at most once per 5
 * seconds. A thrown item with attack power uses the normal throw and attack effects. A thrown item
 * without attack power rises past the crane neck. At the top it turns into a falling physics body
 * with a chain material and a child collider sized by its level. FinalizeThrow then returns it to
 * its resting state. The static _inThrowing counts such throws in progress across all instances,
 * and noRebirth lets a popped item stay removed by recording it in the save data.
 */
using UnityEngine;
using System.Collections;

public class BattleUnitLeveledItem : BattleUnitItemBase
{
	/// <summary>
	/// This is shared by every instance and set back to 0 whenever any instance runs _Initialize.
	/// </summary>
	public static int _inThrowing = 0;

	private const float FLY_OVER_HEIGHT = 1f;
	private const float JUMP_POWER = 4f;
	private const float UNDER_CRANE_DELTA = 2.5f;
	private const float UNDER_AS_AVAILABLE = -10f;
	private const float DOWN_FORCE_AT_FLYING = 1.3f;
	private const float FLYING_X_SWING = -0.05f;
	private const float FLYING_PEAK_VELOCITY_Y_ = 0.2f;
	private const float MOVABLE_WIDTH = 3.7f;

	[SerializeField]
	public bool noRebirth;

	private GameObject _gameobject;
	private Collider2D _childCol;
	private GameObject _childObj;
	private int _baseLayer;
	private PhysicsMaterial2D _unitMat;
	private PhysicsMaterial2D _chainMat;
	private BattleEffectItemFollow _frontTexture;
	private UIBattleItemLevel _item_level;
	protected CommonDefine.Quest_Battle_Item _questBattleItem;
	protected string _item_effect_name;

	/// <summary>
	/// The property reads and writes the level on the UIBattleItemLevel object that _Initialize
	/// creates.
	/// </summary>
	public int item_level{
		get{ return _item_level.level;}
		set{ _item_level.level = value;}
	}

	protected override void _Initialize()
	{
		_is_item_for_box = true;
		_inThrowing = 0;
		_chainOrder = 0;
		_gameobject = gameObject;
		_baseLayer = _gameobject.layer;

		string obj_name = "Item" + ((int)_questBattleItem).ToString("00");
		// The child is found by a name built from the enum value, for example "Item05". Its
		// collider is kept only if it is a CircleCollider2D, and the child stays inactive until
		// the top of a throw.
		Transform trans = transform.FindChild(obj_name);
		_childCol = trans.collider2D as CircleCollider2D;
		_childObj = trans.gameObject;
		_childObj.layer = _baseLayer;
		_childObj.SetActive(false);

		_renderer.sortingLayerName = "Figure";
		_renderer.sortingOrder = _unitData.unitId_;

		_unitMat = Resources.Load<PhysicsMaterial2D>("PhysicMaterial/UnitMonsterPhysMat");
		_chainMat = Resources.Load<PhysicsMaterial2D>("PhysicMaterial/UnitItemPhysMat");

		GameObject obj = Instantiate(Resources.Load<GameObject>("Prefabs/effect/" + _item_effect_name)) as GameObject;
		Utility.setParent(obj, _manager._part_battle._effectController._2dCacheTrans, true);
		_frontTexture = obj.GetComponent<BattleEffectItemFollow>();
		_frontTexture.Initialize();
		_frontTexture.Stop();

		foreach(Collider2D col in _colliders)
		{
			col.sharedMaterial = _unitMat;
		}

		// Level Text
		if (_item_level == null)
		{
			GameObject numObj = Instantiate(Resources.Load<GameObject>("Item/" + obj_name + "_Num")) as GameObject;
			numObj.transform.parent = _transform;
			numObj.transform.localPosition = Vector3.zero;
			numObj.transform.localScale = Vector3.one;
			_item_level = numObj.GetComponent<UIBattleItemLevel>().Initialize();
		}
	}

	protected override IEnumerator FigureThrow(bool skillOn)
	{
		// 攻撃力を持っているときは通常の投擲と攻撃演出
		if(_attack._attack > 0)
		{
			yield return StartCoroutine(base.FigureThrow(skillOn));

			yield return StartCoroutine(AttackAfterFigureThrow(skillOn));
			yield break;
		}
		
		_istoActive = true;
		_inThrowing++;
		_isFlying = true;
		_item_level.Execute();
		_transform.eulerAngles = _transform.eulerAngles.z * Vector3.forward;
		foreach(Collider2D col in _colliders)
		{
			col.enabled = false;
			col.isTrigger = true;
		}
		// The sideways speed is -0.2 times the world x, which pushes the item toward the centre.
		// An item at x = 1.5 moves -0.3 per second while rising 4 per second.
		Vector3 moveness = JUMP_POWER * new Vector3(FLYING_X_SWING * _transform.position.x, 1, 0);	

		while(_transform.position.y < _manager.craneNeckTransform.position.y + FLY_OVER_HEIGHT)
		{
			yield return 0;
			// Each pause loop holds the coroutine, so no movement or state change happens until
			// the pause ends.
			while(_isPause)
			{
				yield return 0;
			}
			_transform.position += Time.deltaTime * moveness;
		}
		
		while(_isPause)
		{
			yield return 0;
		}

		_isFlying = false;
		_chainId = BattleUnitBase._normalManager._connectionManager.GetChainId;
		
		_childObj.SetActive(true);

		// The layer moves seven above the base layer, and FinalizeThrow restores it.
		_gameobject.layer = _baseLayer + 7;
		_rigidbody2d.isKinematic = false;

		_rigidbody2d.velocity = new Vector2(moveness.x, FLYING_PEAK_VELOCITY_Y_);
		_frontTexture.gameObject.SetActive(true);
		_frontTexture.SetNumTexture(_item_level.sprite, item_level == 3);
		_frontTexture.Play(_transform);
		foreach(Collider2D col in _colliders)
		{
			col.sharedMaterial = _chainMat;
			col.enabled = true;
			col.isTrigger = false;
		}

		// ウェイトレベルにより半径を上書き
		CircleCollider2D ccol = _childCol as CircleCollider2D;
		if(ccol != null)
		{
			ccol.radius = _item_level.radius;
		}			
		
		while(_isPause)
		{
			yield return 0;
		}

		// The item falls with extra downward force until it drops 2.5 below the neck or lands on
		// the crane. If _istoActive is cleared, it finalizes at once.
		while(_transform.localPosition.y > _manager.craneNeckTransform.position.y - UNDER_CRANE_DELTA
		      && !_isOnCrane)
		{
			if(!_istoActive)
			{
				StartCoroutine(FinalizeThrow());
				yield break;
			}
			yield return 0;
			_rigidbody2d.AddForce(-DOWN_FORCE_AT_FLYING * Vector2.up);
		}
		
		while(_isPause)
		{
			yield return 0;
		}

		foreach(Collider2D col in _colliders)
		{
			col.isTrigger = true;
		}

		while(_transform.localPosition.y > -5f && _istoActive)
		{
			if(!_istoActive)
			{
				StartCoroutine(FinalizeThrow());
				yield break;
			}
			// The item is held within ±1.85 of its parent's origin, and its horizontal velocity is
			// reversed at each edge so it bounces back.
			if(_transform.localPosition.x < -MOVABLE_WIDTH / 2 
			   || _transform.localPosition.x > MOVABLE_WIDTH / 2)
			{
				Vector3 local = _transform.localPosition;
				local.x = Mathf.Clamp (local.x, -MOVABLE_WIDTH / 2, MOVABLE_WIDTH / 2);
				_transform.localPosition = local;

				Vector2 vel = _rigidbody2d.velocity;
				vel.x *= -1;
				_rigidbody2d.velocity = vel;
			}
			yield return 0;
			_rigidbody2d.AddForce(-DOWN_FORCE_AT_FLYING * Vector2.up);
		}

		StartCoroutine(FinalizeThrow());
		yield break;
	}

	private IEnumerator FinalizeThrow()
	{
		while(_isPause)
		{
			yield return 0;
		}

		// The subclass hook runs first, and the counter is decremented after it.
		_FigureThrowLeveled();
		_inThrowing--;
		_frontTexture.Stop();
		
		BattleUnitBase._normalManager._connectionManager.CheckSingleGrouped(_chainId);
		_gameobject.layer = _baseLayer;
		_chainId = -1;
		// The level resets to 1 before the radius is read again, so the child collider takes the
		// radius that the level object reports after the reset.
		_item_level.level = 1;
		foreach(Collider2D col in _colliders)
		{
			col.isTrigger = false;
			col.sharedMaterial = _unitMat;
		}
		
		// ウェイトレベルをもとに戻す
		CircleCollider2D ccol = _childCol as CircleCollider2D;
		if(ccol != null)
		{
			ccol.radius = _item_level.radius;
		}
		
		_childObj.SetActive(false);
		_item_level.Unexecute();
	}

	protected virtual void _FigureThrowLeveled()
	{
		
	}
	
	public override IEnumerator FigurePopUp()
	{
		// 消滅するオブジェクトを記録して復活を無しに
		if(noRebirth)
		{
			// フィギュアを消す
			_renderer.enabled = false;
			BattleUnitBase._normalManager.RemoveUnit(this);
			
			DestroyGimmicks destorydata = new DestroyGimmicks();
			destorydata.name = gameObject.name;
			destorydata.initial_x = _initial_pos_x;
			// A gimmick is recorded once per name and initial x, so repeated pop-ups add no
			// duplicates.
			if(!_manager._part_battle._saveData.destroy_gimmicks.Exists(a=>a.initial_x == destorydata.initial_x && a.name == destorydata.name))
			{
				_manager._part_battle._saveData.destroy_gimmicks.Add(destorydata);
			}
			
			_manager.RemoveUnit(this);
		}
		else
		{
			yield return StartCoroutine(base.FigurePopUp());
		}
	}

	/// <summary>
	/// Does the same removal and recording as FigurePopUp, but without calling _manager.RemoveUnit.
	/// </summary>
	public void NoRebirth()
	{
		if(noRebirth)
		{
			// フィギュアを消す
			_renderer.enabled = false;
			BattleUnitBase._normalManager.RemoveUnit(this);
			
			DestroyGimmicks destorydata = new DestroyGimmicks();
			destorydata.name = gameObject.name;
			destorydata.initial_x = _initial_pos_x;
			if(!_manager._part_battle._saveData.destroy_gimmicks.Exists(a=>a.initial_x == destorydata.initial_x && a.name == destorydata.name))
			{
				_manager._part_battle._saveData.destroy_gimmicks.Add(destorydata);
			}
		}
	}

	/// <summary>
	/// Seconds left in the powerup cooldown, counted down in _Update.
	/// </summary>
	private float _powerup_now;
	protected override void _Update()
	{
		if(_powerup_now > 0)
		{
			_powerup_now -= Time.deltaTime;
		}
	}

	protected override void _Powerup()
	{
		// A powerup during the 5-second cooldown is ignored. For example, calls 2 seconds apart
		// raise the level only once.
		if(_powerup_now > 0)
			return;

		_powerup_now = 5f;
		_item_level.level++;
	}
}
