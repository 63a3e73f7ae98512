/*
 * Implements a counter bomb whose element, set in the inspector, picks its unit data id.
 * _Initialize and _SetParameter each compute an attack value from _summon_value and the manager's
 * average attack, then build counter attack data with the bomb's element. FigureThrow runs the
 * base throw and then plays the counter sound and effect at _attackPos, unless a counter position
 * is pending. The static helpers map unit ids back to "is a bomb" and to an element.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleUnitItem06 : BattleUnitItemBase
{
    // カウンター爆弾

    // 火爆弾 = 100_014
    // 樹爆弾 = 100_015
    // 水爆弾 = 100_016
    // 光爆弾 = 100_017
    // 闇爆弾 = 100_018

    /// <summary>飛んでいく先の高さ</summary>
    private const float FLY_OVER_HEIGHT = 1f;
    private const float DISAPPEAR_HEIGHT = 0.6f;
    private const float JUMP_POWER = 3f;
    private const float FLYING_X_SWING = 0.1f;

    [SerializeField]
    private CommonDefine.Element bomb_element;

    void Awake()
    {
        // Each handled element maps to its own id; an element with no case leaves _unitDataId
        // unchanged.
        switch (this.bomb_element)
        {
        case CommonDefine.Element.Element_None:
            _unitDataId = 100006;
            break;
        case CommonDefine.Element.Element_Fire:
            _unitDataId = 100014;
            break;
        case CommonDefine.Element.Element_Wood:
            _unitDataId = 100015;
            break;
        case CommonDefine.Element.Element_Water:
            _unitDataId = 100016;
            break;
        case CommonDefine.Element.Element_Light:
            _unitDataId = 100017;
            break;
        case CommonDefine.Element.Element_Darkness:
            _unitDataId = 100018;
            break;
        }
    }

    protected override void _Initialize()
    {
        base._Initialize ();
        // A positive summon value scales the average attack (1.5 × 200 → 300), a negative one is
        // used as a fixed value (-250 → 250), and zero uses the average itself.
        int attack = 0;
        if (_summon_value > 0){
            attack = Mathf.RoundToInt(_normalManager._average_attack * _summon_value);
        }else if(_summon_value < 0){
            attack = Mathf.RoundToInt(-_summon_value);
        }else{
            attack = Mathf.RoundToInt(_normalManager._average_attack);
        }
        _normalAttack = new BattleUnitAttackData(attack, bomb_element, CommonDefine.Race_Type.Race_Type_None, CommonDefine.Unit_Size.Unit_Size_None, CommonDefine.Effect.Ef_Counter, false);
    }

    protected override void _SetParameter()
    {
        base._SetParameter();
        // Same attack rule as _Initialize, applied after the base parameters are set.
        int attack = 0;
        if (_summon_value > 0){
            attack = Mathf.RoundToInt(_normalManager._average_attack * _summon_value);
        }else if(_summon_value < 0){
            attack = Mathf.RoundToInt(-_summon_value);
        }else{
            attack = Mathf.RoundToInt(_normalManager._average_attack);
        }
        _normalAttack = new BattleUnitAttackData(attack, bomb_element, CommonDefine.Race_Type.Race_Type_None, CommonDefine.Unit_Size.Unit_Size_None, CommonDefine.Effect.Ef_Counter, false);
    }

    protected override System.Collections.IEnumerator FigureThrow(bool skillOn)
    {
        yield return StartCoroutine(base.FigureThrow(skillOn));

        // Sound and effect are played only when an effect controller exists.
        if (_normalManager._part_battle._effectController != null)
        {
            // A pending counter position ends the coroutine here, which also skips the reset to
            // zero at the bottom.
            if(_counter_pos != Vector3.zero){
                yield break;
            }else if(Sound.Instance.isPlayingSe(eSe.b_se17)){
                Sound.Instance.stopSe(eSe.b_se17);
            }
            Sound.Instance.playSe(eSe.b_se17, false, 1.0f);
            _normalManager._part_battle._effectController.play(CommonDefine.Effect.Ef_Counter, _attackPos, true);
        }

        // Clears the counter position for the next throw.
        _counter_pos = Vector3.zero;
        yield break;
    }

    /// <summary>
    /// True for the six ids that Awake can assign.
    /// </summary>
    public static bool isBomb(int unit_id){
        switch (unit_id){
        case 100014:
        case 100015:
        case 100016:
        case 100017:
        case 100018:
        case 100006:
            return true;
        default:
            return false;
        }
    }
    /// <summary>
    /// Inverse of the Awake mapping; 100006 and any unknown id both give Element_None.
    /// </summary>
    public static CommonDefine.Element getBombElem(int unit_id){
        switch (unit_id){
        case 100014:
            return CommonDefine.Element.Element_Fire;
        case 100015:
            return CommonDefine.Element.Element_Wood;
        case 100016:
            return CommonDefine.Element.Element_Water;
        case 100017:
            return CommonDefine.Element.Element_Light;
        case 100018:
            return CommonDefine.Element.Element_Darkness;
        default:
            return CommonDefine.Element.Element_None;
        }
    }
}
