/*
 * Implements the weight-up item, which records its _summon_value into _codedData.item_weight and
 * keeps the larger of the stored value and its own. _SetParameter and FigureThrow both replace a
 * value of 1 or less with 5. When chained, it plays the light sound and effect at once, saves the
 * weight, shows the empty sprite and runs the base throw. Otherwise it rises past the crane neck
 * while fading out; the sound, effect and save fire once, when it first crosses DISAPPEAR_HEIGHT.
 * After that it is hidden and its connection is removed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BattleUnitItem08 : BattleUnitItemBase
{
    // 重量アップ
    // summonで使う

    /// <summary>飛んでいく先の高さ</summary>
    private const float FLY_OVER_HEIGHT    = 1f;
    private const float DISAPPEAR_HEIGHT   = 0.6f;
    private const float JUMP_POWER         = 3f;
    private const float FLYING_X_SWING     = 0.1f;
	/// <summary>
	/// Weight value used when the summon value is 1 or less.
	/// </summary>
	private const float _WEIGHTUP_BASE = 5f;

    private Sprite _baseSprite;
    private Sprite _emptySprite;

    void Awake()
    {
        this._baseSprite  = GetComponent <SpriteRenderer>().sprite;
        this._emptySprite = GetComponent<BattleUnitItemHealEmpty>().empty;

        _unitDataId = 100008;
    }

    protected override void _SetParameter()
    {
        // Example: 0.8, 0 or -2 become 5, while 3 stays 3.
        if(_summon_value <= 1.0f){
            _summon_value = _WEIGHTUP_BASE;
        }
    }

    protected override IEnumerator FigureThrow(bool skillOn)
    {
        // Applies the same rule again before the value is saved below.
        if(_summon_value <= 1.0f){
            _summon_value = _WEIGHTUP_BASE;
        }

        if (_chainOrder > 0){
            // Chained path: sound and light effect at the item's screen position, then Max keeps
            // the largest weight (stored 3, this 5 → 5).
            Sound.Instance.playSe(eSe.b_se36, false, 1.0f);
            _manager._part_battle._effectController.play2D(CommonDefine.Effect.Ef_Item_Light, (NGUIPositionConverter.NGUIfromWorld(_transform.position)), true, true);

            // せーぶ
            this._manager._part_battle._codedData.item_weight = Mathf.Max(_manager._part_battle._codedData.item_weight, _summon_value);
            ((SpriteRenderer)_renderer).sprite = this._emptySprite;
            yield return StartCoroutine(base.FigureThrow(skillOn));
        }else{
            _isFlying = true;
            // Random sideways drift of up to ±0.1 for the flight.
            float rndx = UnityEngine.Random.Range(-FLYING_X_SWING, FLYING_X_SWING);
            // Interfaceがあるやろうから、flyingならやれやれ
            foreach (Collider2D col in this._colliders)
            {
                // Colliders are disabled and made triggers so the rising item hits nothing.
                col.enabled   = false;
                col.isTrigger = true;
            }

            // Kinematic stops gravity while the position is set by script.
            _rigidbody2d.isKinematic = true;
            Vector3 moveness = JUMP_POWER * new Vector3(rndx, 1f, 0f);
            // Makes sure the sound, effect and save happen once per flight, not once per frame.
            bool effect_used = false;

            // そしてトコトコ出てくる
            while (this._transform.localPosition.y < _manager.craneNeckTransform.position.y + FLY_OVER_HEIGHT)
            {
                // Rises at 3 units per second until 1 unit above the crane neck.
                this._transform.localPosition += Time.deltaTime * moveness;
                float height = this._transform.localPosition.y - _manager.craneNeckTransform.position.y;

                if (height > DISAPPEAR_HEIGHT)
                {
                    if(!effect_used){
                        Sound.Instance.playSe(eSe.b_se36, false, 1.0f);
                        _manager._part_battle._effectController.play2D(CommonDefine.Effect.Ef_Item_Light, (NGUIPositionConverter.NGUIfromWorld(_transform.position)), true, true);

                        // せーぶ
                        this._manager._part_battle._codedData.item_weight = Mathf.Max(_manager._part_battle._codedData.item_weight, _summon_value);
                        effect_used = true;
                    }

                    // Fade from 0.6 to 1.0 above the neck: at 0.8 the alpha is cos(0.785), about
                    // 0.71.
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
}
