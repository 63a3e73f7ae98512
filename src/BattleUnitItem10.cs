/*
 * Implements a time-stop item. Each throw adds its own stop time to a static total that is shared
 * by every instance; getStopTime returns that total and drains it, and is_to_stop reports whether
 * any time is pending. _SetParameter replaces the default 5 seconds with _summon_value when that
 * value is positive. The chained and flying branches match the other items: a light sound and
 * effect, then either the base throw with the empty sprite, or a fading rise past the crane neck
 * followed by hiding and removing the connection.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BattleUnitItem10 : BattleUnitItemBase
{
    // 時間経過嫌いだよユニット

    /// <summary>飛んでいく先の高さ</summary>
    private const float FLY_OVER_HEIGHT    = 1f;
    private const float DISAPPEAR_HEIGHT   = 0.6f;
    private const float JUMP_POWER         = 3f;
    private const float FLYING_X_SWING     = 0.1f;

    private Sprite _baseSprite;
    private Sprite _emptySprite;

    /// <summary>
    /// Static total of stop time accumulated from every throw since the last drain or Initialize.
    /// </summary>
    private static float _stop_sam_time = 0.0f;

    /// <summary>
    /// Per-item stop time; keeps 5 unless a positive summon value replaces it.
    /// </summary>
    private float _stop_time  = 5.0f;

    protected override void _SetParameter(){
        // Zero or negative summon values keep the default.
        if(_summon_value > 0){
            _stop_time = _summon_value;
        }
    }

    void Awake()
    {
        this._baseSprite  = GetComponent <SpriteRenderer>().sprite;
        this._emptySprite = GetComponent<BattleUnitItemHealEmpty>().empty;

        _unitDataId = 100010;
    }

    /// <summary>クレーンの持つ"ヘソ"までパシューンと飛んでいくアニメーション</summary>
    protected override System.Collections.IEnumerator FigureThrow(bool skillOn)
    {
        // Added at the start of every throw; items with 5 and 3 seconds give a total of 8.
        _stop_sam_time += _stop_time;
        if (_chainOrder > 0)
        {
            Sound.Instance.playSe(eSe.b_se36, false, 1.0f);
            _manager._part_battle._effectController.play2D(CommonDefine.Effect.Ef_Item_Light, (NGUIPositionConverter.NGUIfromWorld(_transform.position)), true, true);
            ((SpriteRenderer)_renderer).sprite = this._emptySprite;
            yield return StartCoroutine(base.FigureThrow(skillOn));
        }
        else
        {
            _isFlying = true;
            // Random sideways drift of up to ±0.1 for the flight.
            float rndx = UnityEngine.Random.Range(-FLYING_X_SWING, FLYING_X_SWING);
            // Interfaceがあるやろうから、flyingならやれやれ
            foreach (Collider2D col in this._colliders)
            {
                // Colliders are disabled and made triggers so the rising item hits nothing.
                col.enabled = false;
                col.isTrigger = true;
            }

            // Kinematic stops gravity while the position is set by script.
            _rigidbody2d.isKinematic = true;
            Vector3 moveness = JUMP_POWER * new Vector3(rndx, 1f, 0f);
            // Makes sure the sound and effect fire once per flight.
            bool effect_used = false;

            // そしてトコトコ出てくる
            while (this._transform.localPosition.y < _manager.craneNeckTransform.position.y + FLY_OVER_HEIGHT)
            {
                // Rises at 3 units per second until 1 unit above the crane neck.
                this._transform.localPosition += Time.deltaTime * moveness;
                float height = this._transform.localPosition.y - _manager.craneNeckTransform.position.y;

                if (height > DISAPPEAR_HEIGHT)
                {
                    if (!effect_used)
                    {
                        Sound.Instance.playSe(eSe.b_se36, false, 1.0f);
                        _manager._part_battle._effectController.play2D(CommonDefine.Effect.Ef_Item_Light, (NGUIPositionConverter.NGUIfromWorld(_transform.position)), true, true);
                        effect_used = true;
                    }


                    // Fade from 0.6 to 1.0 above the neck: at 0.8 the alpha is about 0.71.
                    float rate = (height - DISAPPEAR_HEIGHT) / (FLY_OVER_HEIGHT - DISAPPEAR_HEIGHT);
                    Color rc = ((SpriteRenderer)_renderer).color;
                    rc.a = Mathf.Cos(1.57f * rate);
                    ((SpriteRenderer)_renderer).color = rc;
                }

                yield return 0;
            }

            // Hidden on arrival; z is reset to 0.
            _renderer.enabled = false;
            Vector3 localPos = this._transform.localPosition;
            localPos.z = 0;
            this._transform.localPosition = localPos;
            _isFlying = false;

            // Triggerに戻す
            foreach (Collider2D col in this._colliders)
            {
                // isTrigger is switched off again; enabled keeps its state from before the flight.
                col.isTrigger = false;
            }

            // 追加したコネクションは削除
            _manager._connectionManager.RemoveConnection(_index);
        }

        ((SpriteRenderer)_renderer).sprite = this._baseSprite;
        ((SpriteRenderer)_renderer).color = Color.black;
    }

    /// <summary>
    /// Clears any pending stop time without returning it.
    /// </summary>
    public static void Initialize()
    {
        _stop_sam_time = 0.0f;
    }

    public static float getStopTime()
    {
        // A zero or negative total returns 0 and is left as it is.
        if(_stop_sam_time <= 0.0f){
            return 0.0f;
        }
        // Returns the whole total and resets it, so a second call right after returns 0.
        float time = _stop_sam_time;
        _stop_sam_time = 0.0f;
        return time;
    }
    /// <summary>
    /// True while any accumulated stop time has not yet been drained.
    /// </summary>
    public static bool is_to_stop{get{ return (_stop_sam_time > 0.0f);} }
}
