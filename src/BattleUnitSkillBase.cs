/*
 * Base class for skills that use units. SetTargets stores the static references shared by every
 * skill. Initialize sets up each instance from master skill data and an optional save, then calls
 * the _Initialize hook. CountTurn counts _restTurn down. Once it reaches 0 or below, Execute runs
 * _Execute, resets the counter to the skill's turn count and sets _isOnExecute. That flag stops
 * the countdown and is not cleared in this class. Registered units all share one attack data
 * object, whose _restTurn mirrors the counter.
 */
using UnityEngine;
using System.Collections.Generic;
using HeroStructs;

// ユニットを使用したスキルすべてのオーバーライド元

public class BattleUnitSkillBase : MonoBehaviour {

    protected static CraneController        _crane;
    protected static EnemyMonstorManager    _enemy;
    protected static UnitData[]             _unitData;
    protected static BattleEffectController _effects;        
    protected static UIBattleSkillIconManager _icons;

    protected BattleUnitSkillManager _manager;
    protected int _slot_id;
    protected UnitData _data;

    public Param_m_unit_skill _skilldata;

    public EntangledInt _restTurn { get; set; }
    
    protected bool _isOnExecute;
    bool _isCurrentExecute = false;
	public int _skillTurn { get; set; }

    protected bool _finishDispCatchpoint = false;

    protected List<BattleUnitBase> _unitBase = new List<BattleUnitBase>();
    public List<BattleUnitBase> resiteredUnits {
        get { return _unitBase; }
    }

    protected BattleUnitAttackData _skillAttack = null;

    public UnitData getData {
        get { return _data; }
    }
    /// <summary>
    /// True once the countdown has reached 0 or below.
    /// </summary>
    public bool IsToExecute { 
        get { return _restTurn.Value <= 0; }
    }

    public static void SetTargets(
        CraneController crane, EnemyMonstorManager enemy,
        BattleEffectController effects,
        UIBattleSkillIconManager icons,
        UnitData[] unitData)
    {
        _crane  = crane;
        _enemy  = enemy;
        _unitData = unitData;
        _effects = effects;
        _icons = icons;
    }

    public void Initialize(
        BattleUnitSkillManager manager,
        int slot_id,
        UnitData data,
        SkillSaveData save = null
        ) {
        _manager   = manager;
        _slot_id   = slot_id;
        _data = data;

        // The master turn count is the default, and a save overrides it with rest_turn.
        // rest_execute_turn is used only when it is >= 0; otherwise _skillTurn stays -1.
        _skilldata = MasterData.getUnitSkillData(_data.skillId_);
        _restTurn = new EntangledInt();
        _restTurn.Value = _skilldata.turn;
        _skillTurn = -1;
        if (save != null)
        {
            if (save.rest_execute_turn >= 0)
            {
                _skillTurn = save.rest_execute_turn;
            }
            
            _restTurn.Value = save.rest_turn;
        }
        // The effect is picked by offset from Ef_Fire: element value n selects the effect n-1
        // steps after it.
        _skillAttack = new BattleUnitAttackData(
                (int)_data.attackPower_,
                _data.elementId_,
                _data.tribal_,
                _data.size_,
                // 炎属性なら相手方にアタックすると炎のアウトなので、ここで属性を指定する
                CommonDefine.Effect.Ef_Fire + (int)data.elementId_ - 1,
                false
            );
        // Starts the shared attack data in sync with the counter; CountTurn and ResetTurn keep it
        // updated afterwards.
        _skillAttack._restTurn = _restTurn.Value;
        _skillAttack._name = _skilldata.name;

        _Initialize();
    }

    public void Resister(BattleUnitBase bub) {
        _unitBase.Add(bub);
        // Every registered unit receives the same _skillAttack reference, so one turn update is
        // seen by all of them.
        bub._skillAttack = _skillAttack;
    }

    //  ユニットの色の設定
    public void UpdateColor(float falshPower)
    {
        // When ready, the color blends from the state color toward the flash color by falshPower
        // (0 gives the state color, 1 the flash color). Otherwise each call moves the current
        // color 70% back toward the state color, so a flash fades out over successive calls.
        if(_restTurn.Value <= 0)
        {
            foreach (var bub in _unitBase) 
            {
                if (bub != null && bub._renderer != null && bub._renderer is SpriteRenderer)
                    ((SpriteRenderer)bub._renderer).color = Color.Lerp(bub._stateColor, bub._flashColor, falshPower);
            }
        }
        else
        {
            foreach (var bub in _unitBase) 
            {
                if (bub != null && bub._renderer != null && bub._renderer is SpriteRenderer)
                    ((SpriteRenderer)bub._renderer).color = Color.Lerp(bub._stateColor, ((SpriteRenderer)bub._renderer).color, 0.3f);
            }
        }
    }

    public bool Execute(BattleUnitBase bub) {
        // Runs when the skill is ready and not already executing. It also runs again while
        // _isCurrentExecute is set, so further calls before the next CountTurn also run _Execute
        // and return true.
        if ((_restTurn.Value <= 0 && !_isOnExecute) || _isCurrentExecute )
        {
            _isCurrentExecute = true;
            _restTurn.Value = _skilldata.turn;
            _isOnExecute = true;
            _Execute(bub);
            return true;
        }
        else
        {
            return false;
        }
    }
    public virtual void _BeforeUnitThrow(BattleUnitBase bub) {}
    public void OnUnitThrown(BattleUnitBase bub) {
        _OnUnitThrown(bub);
    }
    public void OnUnitBox(BattleUnitBase bub) {
        _OnUnitBox(bub);
    }
    public void CountTurn(bool is_to_start_fever) {
        _CountTurn(is_to_start_fever);
        // While executing, the counter freezes. Otherwise it drops by one and can go below zero,
        // since nothing clamps it. The ready sound plays only at exactly 0, and only if it is not
        // already playing.
        if (!_isOnExecute)
        {
            _restTurn.Value --;
        }

        if (_restTurn.Value == 0)
        {
            if (!Sound.Instance.isPlayingSe(eSe.b_se1))
                Sound.Instance.playSe(eSe.b_se1, false, 1.0f);
        }
        
        if (_isCurrentExecute)
        {
            _isCurrentExecute = false;
        }

        _skillAttack._restTurn = _restTurn.Value;
    }
	public void ResetTurn()
	{
		_restTurn.Value = _skilldata.turn;
        _skillAttack._restTurn = _restTurn.Value;
	}

    /// <summary>
    /// Releases the EntangledInt when the component is destroyed.
    /// </summary>
    private void OnDestroy() {
        if (_restTurn != null) {
            _restTurn.Delete();
        }
    }

    //
    // ここからオーバーライド
    //
    protected virtual void _Execute(BattleUnitBase bub) {}
    protected virtual void _OnUnitThrown(BattleUnitBase bub) {}
    protected virtual void _OnUnitBox(BattleUnitBase bub) {}
    protected virtual void _CountTurn(bool is_to_start_fever) {}
    protected virtual void _Initialize() {}
}
