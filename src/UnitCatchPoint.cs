/*
 * Catch point on a unit that the crane can grab. Initialize records the base local position,
 * copies the parent's layer and spawns a line effect and a point effect under the effect cache. A
 * collider tagged CraneCatchPoint touching it, while the unit is catchable and no joint exists,
 * ties the parent to the crane with a DistanceJoint2D, plays the effects and adds fever.
 * CheckIsThrow removes the joint to release the unit. DisplaySkillCatchpoint toggles the point
 * effect.
 */
using CommonDefine;
using UnityEngine;

public class UnitCatchPoint : MonoBehaviour {

    private BattleUnitBase _unit;
	private GameObject _parent;
	private DistanceJoint2D _joint;
	private Vector2 _basePos;
    private BattleEffectFollow3d _effectPoint;
    private BattleEffectFollow3d _effectLine;
    private UIBattleCatchPointController _catchUI;
    private CraneSelecter _fever;

    public bool _skillAppear { get; set; }
    public bool _render_enable { get; set; }
    public void Initialize(BattleEffectController effectManager, BattleUnitBase bub,
                            UIBattleCatchPointController catchUI, CraneSelecter fever)
    {
        _unit = bub;
        var tran = transform;
        _parent = tran.parent.gameObject;
		// Kept so the joint anchor uses this offset in the parent's local space.
		_basePos = new Vector2(tran.localPosition.x, tran.localPosition.y);

        // collideを親と共通にして当たり判定を受けるようにする
		gameObject.layer = _parent.gameObject.layer;

        GameObject obj = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/effect/" + CommonDefine.Effect.Ef_Catch.ToString()));
        Utility.setParent(obj, effectManager._2dCacheTrans, true);
        _effectLine = obj.AddComponent<BattleEffectFollow3d>();
        _effectLine.Initialize();

        obj = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/effect/" + CommonDefine.Effect.Ef_Catch_Stay.ToString()));
        Utility.setParent(obj, effectManager._2dCacheTrans, true);
        _effectPoint = obj.AddComponent<BattleEffectFollow3d>();
        _effectPoint.Initialize();
        
        _catchUI = catchUI;
        _fever = fever;

        _render_enable = true;
    }
	
	private void OnTriggerStay2D(Collider2D collider)
	{
        // Crane にアタッチしてきたら
		if (_joint == null && _unit._isCatchable && collider.tag == "CraneCatchPoint")
		{
			Sound.Instance.playSe(eSe.b_se34, false, 1f);
			// The null check limits the unit to one joint. maxDistanceOnly makes the joint act
			// like a rope: it enforces only the 0.1 maximum. collideConnected false stops the unit
			// from colliding with the crane body.
			_joint = _parent.gameObject.AddComponent<DistanceJoint2D>();
			_joint.connectedBody = collider.rigidbody2D;
			_joint.collideConnected = false;
			_joint.distance = 0.1f;

			_joint.maxDistanceOnly = true;
			_joint.anchor = new Vector2(_basePos.x, _basePos.y);

            _effectPoint.Stop();
            _effectLine.gameObject.SetActive(true);
            _effectLine.Play(transform);
            _catchUI.Play(transform.position);
            _fever.AddFever(2.0f);
        }
	}

    /// <summary>
    /// Returns true only when a held unit is released by this call. Otherwise it hides the line
    /// effect, unless a skill display is on.
    /// </summary>
    public bool CheckIsThrow()
    {
        if (_joint != null)
        {
            _effectLine.Stop();
            Destroy(_joint);
            _joint = null;
            return true;
        }
        else
        {
            if(!_skillAppear)
                _effectLine.Stop();
            return false;
        }
    }

    //  スキルにより表示を切り替え
    public void DisplaySkillCatchpoint(bool disp)
    {
        // Shows the point effect only when rendering is enabled; a false value of either disp or
        // _render_enable hides it and clears _skillAppear.
        if (disp && _render_enable)
        {
            if (_effectPoint != null)
            {
                _effectPoint.gameObject.SetActive(true);
                _effectPoint.Play(transform);
            }
            _skillAppear = true;
        }
        else
        {
            _skillAppear = false;
            _effectPoint.Stop();
        }
    }
}
