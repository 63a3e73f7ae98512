/*
 * Tracks unit skills for group battle attacks. The executeSkill methods queue a skill for a slot
 * for the current turn, and the four listed duration types also become effectables with a turn
 * counter. getUnitPowerup applies the slot's queued skill to a copy of the attack data and to the
 * shared traffic (other_dams, fever, poison). It then applies the strongest matching POSITIVE_HP
 * effectable, computes the damage and returns it as a GroupBattleTraffic_Attack.
 * resetExecutingSkill clears the per-turn queue and heal total, while countTurn ages the
 * effectables; the rate getters read the effectables.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroupBattleUnitSkills
{
    /// <summary>
    /// Lookups use List.Find, so if one slot has several entries only the first is applied.
    /// </summary>
    public class ExecutingSkill
    {
        public int _slot_num;

        public Param_m_unit_skill _m_unit_skill;
    }

    public class EffectableSkill
    {
        public Param_m_unit_skill _m_unit_skill;

        public int _turn;
    }

    /// <summary>
    /// These skill types last beyond the turn they were used in.
    /// </summary>
    private readonly List<int> _EFFECTABLE_SKILLS = new List<int> { 
        (int)eSkillType.DULATION_DEFENCE_UP,
        (int)eSkillType.POSITIVE_HP,
        (int)eSkillType.DULATION_HEAL_UP,
        (int)eSkillType.DELAY_ATTACK,
    };

    private List<ExecutingSkill> _executings = new List<ExecutingSkill>();

    private List<EffectableSkill> _effectables = new List<EffectableSkill>();

    public void executeSkill_from_unitId(int slot_num, int m_unit_id)
    {
        var unit_p = MasterData.getUnitData(m_unit_id);
        if (unit_p == null)
            return;
        // Uses the unit's normal skill.
        executeSkill_from_skill_id(slot_num, unit_p.normal_skill_no);
    }

    public void executeSkill_from_skill_id(int slot_num, int m_unit_skill_id)
    {
        var exec_s = new ExecutingSkill();
        // The result is dereferenced right away, so the skill id must exist in the master data.
        exec_s._m_unit_skill = MasterData.getUnitSkillData(m_unit_skill_id);
        exec_s._slot_num = slot_num;

        _executings.Add(exec_s);

        if (_EFFECTABLE_SKILLS.Contains(exec_s._m_unit_skill.skill_type))
        {
            var eff_s = new EffectableSkill();
            eff_s._m_unit_skill = exec_s._m_unit_skill;

            // DELAY_ATTACK takes its duration from value_1, the others from value_2. Example: a
            // duration of 3 is removed on the third countTurn call.
            if (exec_s._m_unit_skill.skill_type == (int)eSkillType.DELAY_ATTACK)
                eff_s._turn = (int)exec_s._m_unit_skill.value_1;
            else
                eff_s._turn = (int)exec_s._m_unit_skill.value_2;

            _effectables.Add(eff_s);
        }
    }

    #region Executings

    /// <summary>
    /// Builds up from POSITIVE_HP_CHASE_SP hits as damage × value_2, for example 1000 × 0.1 = 100.
    /// It is reset only by resetExecutingSkill.
    /// </summary>
    public int _turn_heal { get; private set; }

    public void resetExecutingSkill()
    {
        _turn_heal = 0;
        _executings.Clear();
    }

    public void countTurn(bool is_in_fever = false)
    {
        // Effect durations do not count down during fever.
        if (is_in_fever)
            return;

        _effectables.ForEach(eff => eff._turn--);

        _effectables.RemoveAll(eff => eff._turn <= 0);
    }

    public GroupBattleTraffic_Attack getUnitPowerup(GroupBattleTraffic traffic, int m_unit_id, int slot_num, int combo_num, BattleUnitAttackData unit_attack, EnemyMonstor enemy, CraneSkill crane_skills, BattleUnitLeaderSkills leader_skills, float crane_hp_rate, bool is_fever, bool fever_addable)
    {
        // Works on a copy, so the caller's unit_attack is never changed; the copy's effect is
        // fixed to Ef_Fire.
        BattleUnitAttackData cpy_attack = new BattleUnitAttackData(unit_attack._attack, unit_attack._element, unit_attack._tribal, unit_attack._size, CommonDefine.Effect.Ef_Fire, is_fever);

        var exec = _executings.Find(execute => execute._slot_num == slot_num);
        if (exec != null)
        {
            switch ((eSkillType)exec._m_unit_skill.skill_type)
            {
            case eSkillType.IMMEDIATE_ATTACK_UP:
            case eSkillType.POSITIVE_HP_CHASE_SP:
            case eSkillType.POSITIVE_HP_POISONED:
                // Scales the attack and truncates, for example 1200 × 1.5 = 1800. A nonzero
                // element_1 also replaces the element.
                cpy_attack._attack = (int)(cpy_attack._attack * exec._m_unit_skill.value_1);
                if(exec._m_unit_skill.element_1 != 0)
                    cpy_attack._element = (CommonDefine.Element)exec._m_unit_skill.element_1;
                break;
            case eSkillType.ABNORMAL_CONDITION:
                // Applies when either the enemy's element or its race matches.
                if (enemy._data._element == (CommonDefine.Element)exec._m_unit_skill.element_1 || enemy._data._tribe == (CommonDefine.Race_Type)exec._m_unit_skill.race_1)
                    cpy_attack._attack = (int)(cpy_attack._attack * exec._m_unit_skill.value_1);
                break;
            case eSkillType.POSITIVE_HP_SP_ATTACK_UP:
                cpy_attack._attack = (int)(cpy_attack._attack * exec._m_unit_skill.value_1);
                if(exec._m_unit_skill.element_1 != 0)
                    cpy_attack._element = (CommonDefine.Element)exec._m_unit_skill.element_1;
                if (traffic.hp_real > 0)
                    traffic.other_dams.Add(new GroupBattleTraffic_OtherHpMove(traffic.hp_real - 1));
                break;
            case eSkillType.POSITIVE_HP_LOWER_ATTACK_UP:
                // Mathf.Lerp clamps its rate, so the multiplier goes from value_1 at 0 HP rate to
                // 1 at full. Example: value_1 3 and rate 0.5 give 2, so an attack of 1000 becomes
                // 2000.
                cpy_attack._attack = (int)(cpy_attack._attack * Mathf.Lerp(exec._m_unit_skill.value_1, 1, crane_hp_rate));
                break;
            case eSkillType.TRASH:
                cpy_attack._gravity = exec._m_unit_skill.value_1;
                break;
            case eSkillType.HP_OTHER:
                traffic.other_dams.Add(new GroupBattleTraffic_OtherHpMove(-(int)exec._m_unit_skill.value_1));
                break;
            case eSkillType.FEVER:
                // Both the fever gain and the multiplier depend on fever_addable.
                if (fever_addable)
                {
                    traffic.fever_real += exec._m_unit_skill.value_1;

                    cpy_attack._attack = (int)(cpy_attack._attack * exec._m_unit_skill.value_2);
                    if (exec._m_unit_skill.element_1 != 0)
                        cpy_attack._element = (CommonDefine.Element)exec._m_unit_skill.element_1;
                }
                break;
            case eSkillType.PENETRATION_LASER:
                cpy_attack._penetrate = true; // 貫通
                cpy_attack._attack = (int)(cpy_attack._attack * exec._m_unit_skill.value_1);
                if (exec._m_unit_skill.element_1 != 0)
                    cpy_attack._element = (CommonDefine.Element)exec._m_unit_skill.element_1;
                break;
            case eSkillType.TURN_DURATION_POISON:
                if(!enemy.is_shielded)
                    traffic.enemy.poison_damage = (int)(exec._m_unit_skill.value_1 * unit_attack._attack + exec._m_unit_skill.value_2);
                break;
            case eSkillType.POSITIVE_HP_TRASH:
                cpy_attack._gravity = exec._m_unit_skill.value_2;
                if (traffic.hp_real > 0)
                {
                    // Clamped to [0, hp_real − 1]. Example with hp 950: value_1 0.5 gives 475,
                    // while value_1 2 gives 1900, which is cut to 949.
                    int heal = Mathf.Clamp((int)(traffic.hp_real * exec._m_unit_skill.value_1), 0, traffic.hp_real - 1);
                    traffic.other_dams.Add(new GroupBattleTraffic_OtherHpMove(heal));
                }
                break;
            }
        }

        // The largest qualifying POSITIVE_HP value is used rather than a product. && binds before
        // ||, so an effect qualifies when it has no element and no race set, or when either
        // matches the copy.
        float defence_up = 1f;
        foreach (var eff in _effectables)
        {
            if (eff._m_unit_skill.skill_type == (int)eSkillType.POSITIVE_HP)
            {
                if (eff._m_unit_skill.element_1 == 0 && eff._m_unit_skill.race_1 == 0 || 
                    eff._m_unit_skill.element_1 == (int)cpy_attack._element || eff._m_unit_skill.race_1 == (int)cpy_attack._tribal)
                    defence_up = Mathf.Max(defence_up, eff._m_unit_skill.value_1);
            }
        }
        cpy_attack._attack = (int)(cpy_attack._attack * defence_up);

        var dmg = cpy_attack.GetDamageQuantity(enemy._data, combo_num, crane_hp_rate, leader_skills, crane_skills);

        var dmg_info = new GroupBattleTraffic_Attack();
        dmg_info.attack = dmg.damage;
        dmg_info.element = (int)dmg.element;
        // Reads the manager's flying order at the moment of the call.
        dmg_info.flying_order = GroupBattleDataManager.instance.getFlyingOrder;
        dmg_info.m_unit_id = m_unit_id;

        dmg_info.scale = 1f;
        // The chase heal uses the final damage returned by GetDamageQuantity.
        if(exec != null && exec._m_unit_skill.skill_type == (int)eSkillType.POSITIVE_HP_CHASE_SP)
            _turn_heal += (int)(dmg_info.attack * exec._m_unit_skill.value_2);

        return dmg_info;
    }

    /// <summary>
    /// Returns the largest DULATION_DEFENCE_UP value whose element is 0 or matches, and 1 if none
    /// applies. If a matching DELAY_ATTACK is reached first in list order, 100000 is returned at
    /// once instead.
    /// </summary>
    public float getDeffenceUpRate(int enemy_element)
    {
        float defence_up = 1f;
        foreach (var eff in _effectables)
        {
            if (eff._m_unit_skill.skill_type == (int)eSkillType.DULATION_DEFENCE_UP)
            {
                if (eff._m_unit_skill.element_1 == 0 ||
                    eff._m_unit_skill.element_1 == enemy_element)
                {
                    if (eff._m_unit_skill.value_1 > defence_up)
                    {
                        defence_up = eff._m_unit_skill.value_1;
                    }
                }
            }

            if (eff._m_unit_skill.skill_type == (int)eSkillType.DELAY_ATTACK)
            {
                if (eff._m_unit_skill.element_1 == 0 ||
                    eff._m_unit_skill.element_1 == enemy_element)
                {
                    return 100000;
                }

            }
        }
        return defence_up;
    }

    /// <summary>
    /// Returns the largest DULATION_HEAL_UP value without any element filter, and never less than
    /// 1.
    /// </summary>
    public float getHealUpRate()
    {
        float heal_up = 1f;
        foreach (var eff in _effectables)
        {
            if (eff._m_unit_skill.skill_type == (int)eSkillType.DULATION_HEAL_UP)
            {
                if (eff._m_unit_skill.value_1 > heal_up)
                {
                    heal_up = eff._m_unit_skill.value_1;
                }
            }
        }
        return heal_up;
    }

    #endregion Executings
}
