/*
 * Implements the first item unit, whose throw takes one of three paths. If its attack value is
 * positive, it runs the base throw and then AttackAfterFigureThrow. If it belongs to a chain
 * (_chainOrder above zero), it heals the crane, shows the empty sprite and runs the base throw.
 * Otherwise it drifts up past the crane neck while fading out, then heals the crane and removes
 * its own connection. Whichever branch ran, the base sprite and a black tint are restored at the
 * end.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BattleUnitItem01 : BattleUnitItemBase
{
    // 最初のアイテム

    /// <summary>飛んでいく先の高さ</summary>
    private const float FLY_OVER_HEIGHT = 1f;
    /// <summary>
    /// Height above the crane neck where fading begins; alpha falls from 1 at 0.6 to about 0 at
    /// FLY_OVER_HEIGHT.
    /// </summary>
    private const float DISAPPEAR_HEIGHT = 0.6f;
    private const float JUMP_POWER = 3f;
    private const float FLYING_X_SWING = 0.1f;

    private Sprite _baseSprite;
    private Sprite _emptySprite;

    void Awake()
    {
        // Caches the resting sprite, and the empty sprite from a BattleUnitItemHealEmpty component
        // that must sit on the same object.
        this._baseSprite  = GetComponent <SpriteRenderer>().sprite;
        this._emptySprite = GetComponent<BattleUnitItemHealEmpty>().empty;

        _unitDataId = 100001;
    }

    /// <summary>クレーンの持つ"ヘソ"までパシューンと飛んでいくアニメーション</summary>
    protected override System.Collections.IEnumerator FigureThrow(bool skillOn)
    {
        if (this._attack._attack > 0)
        {
            yield return StartCoroutine(base.FigureThrow(skillOn));
            yield return StartCoroutine(AttackAfterFigureThrow(skillOn));
        }
        else if (_chainOrder > 0)
        {
            // このユニットが1体でも召喚されたらクレーンが回復する
            Heal();

            ((SpriteRenderer)_renderer).sprite = this._emptySprite;
            yield return StartCoroutine(base.FigureThrow(skillOn));
        }
        else
        {
            _isFlying = true;
            // Random sideways drift in the range -0.1 to 0.1, so each flight leans a little
            // differently.
            float rndx = UnityEngine.Random.Range(-FLYING_X_SWING, FLYING_X_SWING);
            // Interfaceがあるやろうから、flyingならやれやれ
            foreach (Collider2D col in this._colliders)
            {
                // Colliders are switched off and made triggers so the rising item pushes nothing
                // on its way up.
                col.enabled = false;
                col.isTrigger = true;
            }

            // Kinematic stops gravity from fighting the scripted movement below.
            _rigidbody2d.isKinematic = true;
            // Moves at 3 units per second upward, with at most 0.3 per second sideways.
            Vector3 moveness = JUMP_POWER * new Vector3(rndx, 1f, 0f);

            // そしてトコトコ出てくる
            while (this._transform.localPosition.y < _manager.craneNeckTransform.position.y + FLY_OVER_HEIGHT)
            {
                // Advances each frame until the item is 1 unit above the crane neck.
                this._transform.localPosition += Time.deltaTime * moveness;
                float height = this._transform.localPosition.y - _manager.craneNeckTransform.position.y;

                if (height > DISAPPEAR_HEIGHT)
                {
                    // Example: at a height of 0.8, rate is 0.5 and alpha is cos(0.785), about
                    // 0.71.
                    float rate = (height - DISAPPEAR_HEIGHT) / (FLY_OVER_HEIGHT - DISAPPEAR_HEIGHT);
                    Color rc = ((SpriteRenderer)_renderer).color;
                    rc.a = Mathf.Cos(1.57f * rate);
                    ((SpriteRenderer)_renderer).color = rc;
                }

                yield return 0;
            }

            // Hidden once it arrives; z is reset to 0.
            _renderer.enabled = false;
            Vector3 localPos = this._transform.localPosition;
            localPos.z = 0;
            this._transform.localPosition = localPos;

            // このユニットが1体でも召喚されたらクレーンが回復する
            Heal();
            _isFlying = false;

            // Triggerに戻す
            foreach (Collider2D col in this._colliders)
            {
                // Only isTrigger is switched back off; enabled stays as it was set before the
                // flight.
                col.isTrigger = false;
            }

            // 追加したコネクションは削除
            _manager._connectionManager.RemoveConnection(_index);
        }

        ((SpriteRenderer)_renderer).sprite = this._baseSprite;
        ((SpriteRenderer)_renderer).color = Color.black;
    }

    void Heal()
    {
        // Heals the crane through its controller, with fixed arguments.
        _normalManager.craneController_.Heal(-1, false, true, false);
    }
}
