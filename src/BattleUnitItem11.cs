/*
 * Implements a giant-ball item. On a throw it rises above the crane neck, then turns into a live
 * physics body with the chain material and a follow effect, and falls back. While it is active,
 * the first suitable monster it touches in a trigger stay is enlarged; the ball then fades out and
 * is moved aside. The throw coroutine waits until the ball drops 2.5 below the neck or lands on
 * the crane. It then makes the colliders triggers, bounces the ball between side walls, and calls
 * FinalizeThrow when the ball falls out, is deactivated, or finishes fading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleUnitItem11 : BattleUnitItemBase
{
    /// <summary>飛んでいく先の高さ</summary>
    private const float FLY_OVER_HEIGHT    = 1f;
    private const float DISAPPEAR_HEIGHT   = 0.6f;
    private const float JUMP_POWER         = 3f;
    /// <summary>
    /// How far below the crane neck the ball falls before its colliders become triggers.
    /// </summary>
    private const float UNDER_CRANE_DELTA  = 2.5f;
    private const float UNDER_AS_AVAILABLE = -10f;
    /// <summary>
    /// Negative, so the drift points toward the centre: at x = 2 the x speed is 3 × -0.1 × 2 =
    /// -0.6.
    /// </summary>
    private const float FLYING_X_SWING     = -0.1f;
    /// <summary>
    /// Small upward speed given when physics takes over.
    /// </summary>
    private const float FLYING_PEAK_VELOCITY_Y_ = 0.2f;
    /// <summary>
    /// Side walls sit at ±1.85 in local x.
    /// </summary>
    private const float MOVABLE_WIDTH = 3.7f;
    public  const float _ATTACKUP_RATE     = 2f;

    private SpriteRenderer _sprite_renderer;
    private GameObject _gameobject;
    private GameObject _childObj;//アタリ判定
    private int _baseLayer;
    private PhysicsMaterial2D _unitMat;
    private PhysicsMaterial2D _chainMat;
    /// <summary>
    /// Target scale for each monster size; sizes missing from this table are never enlarged.
    /// </summary>
    private readonly Dictionary<CommonDefine.Unit_Size, float> _UP_SCALE = new Dictionary<CommonDefine.Unit_Size, float>{
        {CommonDefine.Unit_Size.Unit_Size_S, 1.35f},
        {CommonDefine.Unit_Size.Unit_Size_M, 1.35f},
        {CommonDefine.Unit_Size.Unit_Size_L, 1.5f},
    };
    /// <summary>
    /// Used instead of _UP_SCALE when the crane skill's giant-ball grade-up rate is above 1; its
    /// entries as shown equal _UP_SCALE.
    /// </summary>
    private readonly Dictionary<CommonDefine.Unit_Size, float> _UP_UP_SCALE = new Dictionary<CommonDefine.Unit_Size, float>{
        {CommonDefine.Unit_Size.Unit_Size_S, 1.35f},
        {CommonDefine.Unit_Size.Unit_Size_M, 1.35f},
        {CommonDefine.Unit_Size.Unit_Size_L, 1.5f},
    };
    /// <summary>
    /// Follow effect drawn with the ball from release until the fade begins.
    /// </summary>
    private BattleEffectFollow3d _frontTexture;

    /// <summary>
    /// True only from release until the first enlargement or FinalizeThrow.
    /// </summary>
    private bool _enble_affect = false;
    /// <summary>
    /// True while FadeOut runs; the throw loop waits on it before finalizing.
    /// </summary>
    private bool _on_fadeout_routine = false;

    void Awake()
    {
        _unitDataId = 100011;
    }

    protected override void _Initialize()
    {
        // Marks the item for the box and resets its chain order; the child "Item11" starts hidden
        // on the base layer.
        _is_item_for_box  = true;
        _chainOrder       = 0;
        _gameobject       = gameObject;
        _baseLayer        = _gameobject.layer;
        _childObj         = transform.FindChild("Item11").gameObject;
        _childObj.layer   = _baseLayer;
        _childObj.SetActive(false);
        _renderer.sortingLayerName = "Figure";
        // The sorting order places it above the "Figure" layer's ordinary sprites.
        _renderer.sortingOrder = 10000;
        // Monster material while idle; item material while the ball is in play.
        _unitMat = (PhysicsMaterial2D)Resources.Load("PhysicMaterial/UnitMonsterPhysMat");
        _chainMat = (PhysicsMaterial2D)Resources.Load("PhysicMaterial/UnitItemPhysMat");

        // The follow effect is created once per item under the effect cache and kept stopped until
        // release.
        GameObject front_effect_obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/effect/Ef_Giantball"));
        Utility.setParent(front_effect_obj, _manager._part_battle._effectController._2dCacheTrans, true);
        _frontTexture = front_effect_obj.GetComponent<BattleEffectFollow3d>();
        _frontTexture.Initialize();
        _frontTexture.Stop();

        foreach (Collider2D part_collider in _colliders)
        {
            // Colliders start with the monster material.
            part_collider.sharedMaterial = _unitMat;
        }
    }

    protected override IEnumerator FigureThrow(bool skillOn)
    {
        _istoActive = true;
        _isFlying = true;
        // Keeps only the z rotation.
        _transform.eulerAngles = (_transform.eulerAngles.z * Vector3.forward);
        // Interfaceがあるやろうから、flyingならやれやれ
        foreach (Collider2D col in this._colliders)
        {
            col.enabled = false;
            col.isTrigger = true;
        }

        // The x drift depends on the current x, so balls thrown from the sides head toward the
        // centre.
        Vector3 moveness = JUMP_POWER * new Vector3(FLYING_X_SWING*_transform.position.x, 1.0f, 0.0f);
        // そしてトコトコ出てくる
        while (this._transform.position.y < _manager.craneNeckTransform.position.y + FLY_OVER_HEIGHT)
        {
            // Moves in world space, not local space, until 1 unit above the neck.
            this._transform.position += Time.deltaTime * moveness;
            yield return 0;
        }
        _isFlying = false;
        // Takes a fresh chain id; FinalizeThrow checks grouping for it and then sets it back to
        // -1.
        _chainId = _normalManager._connectionManager.GetChainId;
        _childObj.SetActive (true);
        // Moves to the layer seven above the base; FinalizeThrow restores the base layer.
        _gameobject.layer = _baseLayer + 7;
        _rigidbody2d.isKinematic = false;
        _rigidbody2d.velocity = new Vector2 (moveness.x, FLYING_PEAK_VELOCITY_Y_);
        _frontTexture.gameObject.SetActive(true);
        _frontTexture.Play(_transform);

        foreach (Collider2D col in _colliders)
        {
            // Colliders become solid again with the item material while the ball falls back.
            col.sharedMaterial = _chainMat;
            col.enabled        = true;
            col.isTrigger      = false;
        }
        _enble_affect = true;

        // First phase: waits until 2.5 below the neck or on the crane; deactivation finalizes and
        // exits at once.
        while(this._transform.localPosition.y > _manager.craneNeckTransform.position.y - UNDER_CRANE_DELTA && !_isOnCrane){
            if (!_istoActive) {
                this.FinalizeThrow();
                yield break;
            }
            yield return 0;
        }

        foreach (Collider2D col in this._colliders) {
            // Triggers let the ball pass through units while still receiving trigger stays.
            col.isTrigger = true;
        }

        // Second phase: runs until local y ≤ -5 or deactivation.
        while (this._transform.localPosition.y > -5f && _istoActive){
            if (!_istoActive) {
                this.FinalizeThrow();
                yield break;
            }
            // Clamps x and reverses the x speed; for example, x = 1.9 becomes 1.85 and an x speed
            // of 0.4 becomes -0.4.
            if (this._transform.localPosition.x < -MOVABLE_WIDTH/2.0f || this._transform.localPosition.x > MOVABLE_WIDTH/2.0f) {
                Vector3 local = this._transform.localPosition;
                local.x = Mathf.Clamp(local.x, -MOVABLE_WIDTH/2.0f, MOVABLE_WIDTH/2.0f);
                this._transform.localPosition = local;
                Vector2 vel = this._rigidbody2d.velocity;
                vel.x = vel.x * -1;
                this._rigidbody2d.velocity = vel;
            }
            // After an enlargement, waits for FadeOut to finish and then leaves to finalize.
            if (!_enble_affect) {
                while (_on_fadeout_routine) {
                    yield return 0;
                }
                break;
            }
            yield return 0;
        }

        this.FinalizeThrow();
        yield break;
    }

    protected override void _OnTriggerStay2D(Collider2D collider)
    {
        // Acts only while the ball is active, and only on a BattleUnitMonstor.
        if (!_enble_affect) {
            return;
        }
        BattleUnitBase unit = collider.GetComponent<BattleUnitBase>();
        if (unit == null) {
            return;
        }
        if (!(unit is BattleUnitMonstor)) {
            return;
        }
        // Skips units whose target scale is above 1, so no unit is enlarged twice.
        if (unit._tobeScale.x > 1.0f) {
            return;
        }
        if (!_UP_SCALE.ContainsKey (unit.eSize)) {
            return;
        }
        // The effect plays at the midpoint between the ball and the unit.
        Vector3 buf_pos = (_transform.position + unit._transform.position) * 0.5f;
        Vector3 buf_localpos = NGUIPositionConverter.NGUIfromWorld (buf_pos);
        _manager._part_battle._effectController.play2D(CommonDefine.Effect.Ef_Item_Light, (buf_localpos), true, true);
        float gbrate = _manager._craneSelecter._craneSkill.GetGradeupRateGiantBall ();
        if (gbrate > 1.0f) {
            unit._tobeScale = new Vector3(_UP_UP_SCALE [unit.eSize], _UP_UP_SCALE [unit.eSize], 1f);
        } else {
            unit._tobeScale = new Vector3(_UP_SCALE [unit.eSize], _UP_SCALE [unit.eSize], 1f);
        }
        Sound.Instance.playSe(eSe.b_se26, false, 1.0f);

        // Only one monster per throw; kinematic holds the ball still while it fades.
        _enble_affect = false;
        _on_fadeout_routine = true;
        _rigidbody2d.isKinematic = true;
        StartCoroutine (FadeOut());
    }

    private IEnumerator FadeOut() {
        while (true) {
            // A non-null _sprite_renderer means a fade is already running, so this call does
            // nothing.
            if (_sprite_renderer != null) {
                yield break;
            }
            _sprite_renderer = renderer as SpriteRenderer;
            if (_sprite_renderer == null) {
                yield break;
            }
            _frontTexture.Stop ();
            float maxTime = 0.3f;
            float outTime = maxTime;
            // Alpha follows sin over 0.3 s; with 0.15 s left it is sin(0.785), about 0.71.
            while (outTime > 0.0f) {
                yield return 0;
                outTime -= Time.deltaTime;
                Color rc = _sprite_renderer.color;
                rc.a = Mathf.Max (0.0f, Mathf.Sin (1.57f * outTime / maxTime));
                _sprite_renderer.color = rc;
            }
            _on_fadeout_routine = false;
            _sprite_renderer = null;
            // Physics resumes and the ball is moved 30 units right, away from the play area.
            _rigidbody2d.isKinematic = false;
            _transform.localPosition += 30f * Vector3.right;
            break;
        }
    }

    /// <summary>
    /// Closes the throw: checks grouping for its chain id, restores the base layer, sets the id to
    /// -1, makes colliders solid with the monster material and hides the child.
    /// </summary>
    private void FinalizeThrow(){
        _enble_affect = false;
        _normalManager._connectionManager.CheckSingleGrouped (_chainId);
        _gameobject.layer = _baseLayer;
        _chainId = -1;
        foreach (Collider2D col in this._colliders)
        {
            col.isTrigger = false;
            col.sharedMaterial = _unitMat;
        }
        _childObj.SetActive (false);
    }
}
