/*
 * Implements a shuffle-request item: each throw sets a static flag, and CheckToShuffle reads the
 * flag and clears it. When chained, it plays the light sound and effect, shows the empty sprite
 * and runs the base throw. Otherwise it rises past the crane neck while fading out, plays the
 * sound and effect once on crossing DISAPPEAR_HEIGHT, and then hides and removes its connection.
 * Either way, the base sprite and a black tint are restored at the end.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BattleUnitItem09 : BattleUnitItemBase
{
    // エレファンティアイテム

    /// <summary>飛んでいく先の高さ</summary>
    private const float FLY_OVER_HEIGHT = 1f;
    private const float DISAPPEAR_HEIGHT = 0.6f;
    private const float JUMP_POWER = 3f;
    private const float FLYING_X_SWING = 0.1f;

    /// <summary>
    /// Static, so it is shared by every instance; several throws before a check still yield a
    /// single true.
    /// </summary>
    private static bool _is_to_shuffle = false;

    private Sprite _baseSprite;
    private Sprite _emptySprite;

    void Awake()
    {
        this._baseSprite  = GetComponent <SpriteRenderer>().sprite;
        this._emptySprite = GetComponent<BattleUnitItemHealEmpty>().empty;

        _unitDataId = 100009;
    }

    /// <summary>クレーンの持つ"ヘソ"までパシューンと飛んでいくアニメーション</summary>
    protected override System.Collections.IEnumerator FigureThrow(bool skillOn)
    {
        // Set before either branch runs, so chained and unchained throws both request a shuffle.
        _is_to_shuffle = true;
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
    /// Consumes the flag: it returns true once after one or more throws, and false on later calls
    /// until the next throw.
    /// </summary>
    public static bool CheckToShuffle()
    {
        bool toRet = _is_to_shuffle;

        _is_to_shuffle = false;
        return toRet;
    }
}
