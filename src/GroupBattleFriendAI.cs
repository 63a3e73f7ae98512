/*
 * Runs an AI-controlled friend in a group battle. It builds its party's attack data, pools crane
 * HP from every side, and every few seconds throws units at the first current enemy, writing
 * attacks, heals and HP changes into its GroupBattleTraffic. initialize must run first: it
 * registers the traffic and starts initialize_wait, which sets _enemy last, so Update only mirrors
 * the master client's state until setup is done. After that, Update prunes entries that all other
 * sides have acknowledged and counts down to throwUnitRoutine, which re-arms the countdown when it
 * ends. Damage, setPoison, setFeverdown, setFeverStop and resetSkills apply incoming effects from
 * outside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



public class GroupBattleFriendAI : MonoBehaviour
{
	/// <summary>
	/// Per-slot runtime state. skill_turn is 0 when the skill is ready and above 0 while it counts
	/// down. It is -1 for a skill fired in the current throw, until the end-of-throw tick restores
	/// it to the skill's full turn count.
	/// </summary>
	class PartyUnit
	{
		public BattleUnitAttackData attack;
		public Param_m_unit m_unit;
		public Param_m_unit_skill m_skill;
		public int slot_idx;// 0-5
		public int skill_turn;
		public int flying_order;
	}

	private GroupBattleTraffic _traffic;
	private GroupBattleDataManager _dataMgr;
	private Part_Battle _battle_mgr;
	public int auid;

	private GroupBattleDataManager.Stational _statinal;
	private CalcedUserCraneParam _crane_param;
	private CraneSkill _crane_skill;
	private List<PartyUnit> _unit_data_list;
	private BattleUnitLeaderSkills _leader_skills;
	private GroupBattleUnitSkills _unit_skills;

	private EnemyMonstor _enemy;
	/// <summary>
	/// Integer mean of the party's attack values, used by the leader skills as the base for the two
	/// item throws.
	/// </summary>
	private int _attack_ave;

	/// <summary>
	/// Seconds left before the next throw. Update counts it down only while it is positive and
	/// after _enemy is set, and throwUnitRoutine re-arms it to between 3 and 4.5 seconds.
	/// </summary>
	private float _wait_for_throw = 3f;
	private const float _WAIT_BETWEEN_THROW_BASE = 3f;		// 投げ終了後次まで待機の最低値(秒)
	private const float _WAIT_BETWEEN_THROW_SWING = 1.5f;	// どれだけ待つかのランダム項の最大値(秒)

	/// <summary>
	/// Update reads _traffic and _dataMgr, so this must run before the first Update.
	/// </summary>
	public void initialize(GroupBattleDataManager.Stational statinal, GroupBattleTraffic traffic)
	{
		_dataMgr = GroupBattleDataManager.instance;

		_statinal = statinal;

		auid = _statinal._auid;
		_crane_skill = new CraneSkill(_statinal._craneData.m_crane_id);

		_unit_data_list = new List<PartyUnit>();
		Debug.Log("friend ai party unit num = " + _statinal._party.Length);
		int work_attack = 0;
		for (int i = 0; i < _statinal._party.Length; i++)
		{
			Param_m_unit m_unit = MasterData.getUnitData(_statinal._party[i].m_unit_id);
			if (m_unit == null) continue;

			// Slayer rates are percentages: a type-1 row with rate 150 gives 1.5, so a unit attack
			// of 1000 becomes 1500. Without the row the attack is unchanged.
			Param_m_unit_slayer slayer_data = MasterData.getUnitSlayerData(m_unit.id).Find((Param_m_unit_slayer a) => { return a.slayer_type == 1; });
			float slayer = 1f;
			if (slayer_data != null) slayer = slayer_data.slayer_rate / 100f;
			int m_attack = (int)(slayer * GetServer_UserUnitMng.GetUnitAttack(_statinal._party[i]));
			Param_m_unit_skill m_skill = MasterData.getUnitSkillData(m_unit.normal_skill_no);
			PartyUnit add_unit = new PartyUnit();
			add_unit.m_unit = m_unit;
			add_unit.m_skill = m_skill;
			// slot_idx keeps the party index even when earlier entries were skipped, so the slot
			// numbers used by resetSkills match party positions.
			add_unit.slot_idx = i;
			add_unit.skill_turn = m_skill.turn;
			add_unit.flying_order = 0;
			add_unit.attack = new BattleUnitAttackData(m_attack, (CommonDefine.Element)add_unit.m_unit.attribute,
					(CommonDefine.Race_Type)add_unit.m_unit.race, (CommonDefine.Unit_Size)add_unit.m_unit.size,
					CommonDefine.Effect.Ef_Destruct, false);
			_unit_data_list.Add(add_unit);
			work_attack += add_unit.attack._attack;
		}
		// Integer division; the party must resolve to at least one unit or this divides by zero.
		_attack_ave = work_attack / _unit_data_list.Count;

		// With no traffic passed in, a new one is created and tagged with this AI's auid so it can
		// be matched to its friend side.
		if (traffic == null)
		{
			_traffic = new GroupBattleTraffic();
			_traffic.auid = auid;
		}
		else
		{
			_traffic = traffic;
		}

		// A friend side with this auid must already exist, or Find returns null and this line
		// throws. The Contains check keeps the traffic from being queued for sending twice.
		_dataMgr._friend_sides.Find((GroupBattleDataManager.GroupBattleDataSet a) => { return a._auid == auid; })._traffic = _traffic;
		if (_dataMgr._this_side._transciever != null && !_dataMgr._this_side._transciever._other_traffics_send.Contains(_traffic)) _dataMgr._this_side._transciever._other_traffics_send.Add(_traffic);

		StartCoroutine(initialize_wait());
	}

	/// <summary>
	/// Waits across frames for the battle manager, save data, selector and enemies, computing crane
	/// values and leader skills in between.
	/// </summary>
	private IEnumerator initialize_wait()
	{
		while (Part_Battle.instance == null) yield return 0;
		_battle_mgr = Part_Battle.instance;
		while (_battle_mgr._saveData == null) yield return 0;
		_crane_param = GetServer_UserCraneMng.CalcUserCraneParam(_statinal._craneData.lv,
				MasterData.getCraneData(_statinal._craneData.m_crane_id), _statinal._craneData);
		Param_m_crane_slayer hp_slayer = MasterData.getCraneSlayerData(_statinal._craneData.m_crane_id).Find((Param_m_crane_slayer a) => { return a.slayer_type == 1; });
		// Type 1 scales HP and type 2 scales defense; a rate of 120 raises the value by a fifth.
		if (hp_slayer != null) _crane_param.calced_hp = (int)(_crane_param.calced_hp * hp_slayer.slayer_rate / 100f);
		Param_m_crane_slayer deff_slayer = MasterData.getCraneSlayerData(_statinal._craneData.m_crane_id).Find((Param_m_crane_slayer a) => { return a.slayer_type == 2; });
		if (deff_slayer != null) _crane_param.calced_def = (int)(_crane_param.calced_def * deff_slayer.slayer_rate / 100f);
		// From the client's crane and every other friend crane, only HP (with its type-1 slayer)
		// is gathered. It is added onto this AI's own HP, so calced_hp becomes the pooled maximum
		// used for the HP ratios in heals, turn heals and defense.
		List<CalcedUserCraneParam> other_params = new List<CalcedUserCraneParam>();
		Param.UserCrane client_crane = GetServer_UserCraneMng.GetUserCrane(_battle_mgr._saveData.u_crane_id);
		CalcedUserCraneParam client_param = GetServer_UserCraneMng.CalcUserCraneParam(client_crane.lv,
				MasterData.getCraneData(client_crane.m_crane_id), client_crane);
		Param_m_crane_slayer c_hp_slayer = MasterData.getCraneSlayerData(client_crane.m_crane_id).Find((Param_m_crane_slayer a) => { return a.slayer_type == 1; });
		if (c_hp_slayer != null) client_param.calced_hp = (int)(client_param.calced_hp * c_hp_slayer.slayer_rate / 100f);
		other_params.Add(client_param);
		foreach (GroupBattleDataManager.Stational st in _dataMgr._friend_stationals.FindAll((GroupBattleDataManager.Stational a) => { return a._auid != auid; }))
		{
			CalcedUserCraneParam f_param = GetServer_UserCraneMng.CalcUserCraneParam(st._craneData.lv,
					MasterData.getCraneData(st._craneData.m_crane_id), st._craneData);
			Param_m_crane_slayer f_hp_slayer = MasterData.getCraneSlayerData(st._craneData.m_crane_id).Find((Param_m_crane_slayer a) => { return a.slayer_type == 1; });
			if (f_hp_slayer != null) f_param.calced_hp = (int)(f_param.calced_hp * f_hp_slayer.slayer_rate / 100f);
			other_params.Add(f_param);
		}
		foreach (CalcedUserCraneParam add_param in other_params) _crane_param.calced_hp += add_param.calced_hp;
		_unit_skills = new GroupBattleUnitSkills();
		_leader_skills = new BattleUnitLeaderSkills();
		while (_battle_mgr._selecter == null || !_battle_mgr._selecter._isInitialized) yield return 0;
		foreach (int m_leader_skill_id in _battle_mgr._selecter._leaderSkills.getSkillIds())
		{
			_leader_skills.AddSkill(m_leader_skill_id);
		}

		while (_battle_mgr._enemyManager == null) yield return 0;
		while (_battle_mgr._enemyManager._currentEnemies == null || _battle_mgr._enemyManager._currentEnemies.Length <= 0) yield return 0;
		// Assigned last, so Update's null check keeps throws from starting before the leader
		// skills and crane values exist.
		_enemy = _battle_mgr._enemyManager._currentEnemies[0];
		_wait_for_throw = _WAIT_BETWEEN_THROW_BASE + UnityEngine.Random.Range(0f, _WAIT_BETWEEN_THROW_SWING);
		
	}

	void Update()
	{		
		// Copied before the _enemy check so this traffic follows the battle state even while setup
		// is still waiting.
		_traffic.state = _dataMgr.master_client_traffic.state;

		if (_enemy == null) return;

		GroupBattleTraffic client_traffic = _dataMgr.master_client_traffic;
		_traffic.enemy = client_traffic.enemy;
		_traffic.state = client_traffic.state;
		_traffic.time_display = client_traffic.time_display;
		_traffic.hp_real = client_traffic.hp_real;

		// all_sides holds the client traffic and every other friend's traffic, but not this AI's
		// own.
		List<GroupBattleTraffic> all_sides = new List<GroupBattleTraffic>();
		all_sides.Add(client_traffic);
		foreach (GroupBattleDataManager.GroupBattleDataSet set in _dataMgr._friend_sides.FindAll((GroupBattleDataManager.GroupBattleDataSet a) => { return a._auid != auid; }))
		{
			if (set._traffic != null)
			{
				all_sides.Add(set._traffic);
			}
		}

		// Rebuilt each frame as the union of flying orders seen in the other sides' attacks and HP
		// moves; other sides read it as this side's acknowledgement list.
		_traffic.reached_flying_order.Clear();
		foreach (GroupBattleTraffic reached in all_sides)
		{
			foreach (GroupBattleTraffic_Attack reached_traffic in reached.attack_unit)
			{
				if (!_traffic.reached_flying_order.Contains(reached_traffic.flying_order))
				{
					_traffic.reached_flying_order.Add(reached_traffic.flying_order);
				}
			}
			foreach (GroupBattleTraffic_OtherHpMove reached_traffic in reached.other_dams)
			{
				if (!_traffic.reached_flying_order.Contains(reached_traffic.flying_order))
				{
					_traffic.reached_flying_order.Add(reached_traffic.flying_order);
				}
			}
		}

		// An own attack is dropped once every side in all_sides lists its flying order as reached.
		List<GroupBattleTraffic_Attack> delete_attaks = new List<GroupBattleTraffic_Attack>();
		foreach (GroupBattleTraffic_Attack attack_traffic in _traffic.attack_unit)
		{
			bool is_attenced = true;
			foreach (GroupBattleTraffic reached in all_sides)
			{
				if (!reached.reached_flying_order.Contains(attack_traffic.flying_order))
				{
					is_attenced = false;
				}
			}
			if (is_attenced) delete_attaks.Add(attack_traffic);
		}
		foreach (GroupBattleTraffic_Attack delete_attak in delete_attaks)
		{
			_traffic.attack_unit.Remove(delete_attak);
		}

		// Same pruning for queued HP moves.
		List<GroupBattleTraffic_OtherHpMove> delete_dams = new List<GroupBattleTraffic_OtherHpMove>();
		foreach (GroupBattleTraffic_OtherHpMove attack_traffic in _traffic.other_dams)
		{
			bool is_attenced = true;
			foreach (GroupBattleTraffic reached in all_sides)
			{
				if (!reached.reached_flying_order.Contains(attack_traffic.flying_order))
				{
					is_attenced = false;
				}
			}
			if (is_attenced) delete_dams.Add(attack_traffic);
		}
		foreach (GroupBattleTraffic_OtherHpMove delete_dam in delete_dams)
		{
			_traffic.other_dams.Remove(delete_dam);
		}

		// Mirroring and pruning continue while paused or finished; only the throw countdown stops.
		if (_battle_mgr._isPause || _battle_mgr._isFinish) return;
		// The routine starts only on the frame the timer crosses zero. The timer then stays
		// non-positive until the routine re-arms it, so throws do not overlap. If the routine
		// exits early on zero HP, it is not re-armed and throwing stops.
		if (_wait_for_throw > 0f)
		{
			_wait_for_throw -= Time.deltaTime;
			if (_wait_for_throw <= 0f)
			{
				StartCoroutine( throwUnitRoutine());
			}
		}
	}


	/// <summary>
	/// One throw: chooses how many units and which ones, fires ready skills, sends attacks or heals
	/// 0.2 seconds apart, applies turn heals and skill countdowns, handles fever entry, then
	/// re-arms the timer.
	/// </summary>
	private IEnumerator throwUnitRoutine()
	{
		if (_traffic.hp_real <= 0) yield break;
		_unit_skills.resetExecutingSkill();
		_unit_skills.countTurn(_traffic.isInFever);
		// Fever ends here, at the start of a throw, once the drain has emptied the gauge. Clearing
		// the routine reference lets a later fever start a new drain.
		if (_traffic.isInFever && _traffic.fever_real <= 0f)
		{
			_traffic.isInFever = false;
			_traffic.fever_real = 0f;
			_fever_value_down_routine = null;
			yield return new WaitForSeconds(1f);
		}

		// Integer Random.Range excludes its upper bound. The base is 0 to 2, plus 0 to 3 more when
		// the previous throw had at most 1, plus 2 in fever. Example: previous count 1 and draws
		// of 2 and 3 give 5, or 7 in fever.
		int throw_num = UnityEngine.Random.Range(0, 3);
		if (_old_throw_num <= 1)
		{
			throw_num += UnityEngine.Random.Range(0, 4);
		}
		if (_traffic.isInFever) throw_num += 2;
		_old_throw_num = throw_num;

		List<int> to_throw_unit_list = new List<int>();
		for (int i = 0; i < throw_num; i++)
		{
			int select_unit = -1;
			for (int n = 0; n < 10; n++)
			{
				// An index equal to Count stands for an item throw. Up to ten draws try to keep
				// every index under four picks; after ten failures the last draw is used anyway.
				select_unit = UnityEngine.Random.Range(0, _unit_data_list.Count + 1);
				if (to_throw_unit_list.FindAll((int a) => { return a == select_unit; }).Count < 4) break;
			}
			to_throw_unit_list.Add(select_unit);
		}

		List<PartyUnit> skilled_units = new List<PartyUnit>();
		for (int fl_no = 0; fl_no < to_throw_unit_list.Count; fl_no++)
		{
			if (to_throw_unit_list[fl_no] >= _unit_data_list.Count) continue;
			PartyUnit selected = _unit_data_list[to_throw_unit_list[fl_no]];
			// Skills fire only outside fever. The -1 marker keeps a second pick of the same unit
			// in this throw from firing it again.
			if (!_traffic.isInFever && selected.skill_turn == 0)
			{
				skilled_units.Add(selected);
				_traffic.skilled_m_units.Add(selected.m_unit.id);
				selected.skill_turn = -1;
				_unit_skills.executeSkill_from_skill_id(selected.slot_idx, selected.m_skill.id);
			}
		}
		// skilled_m_units stays visible for one second, then is cleared.
		if (_traffic.skilled_m_units.Count > 0)
		{
			yield return new WaitForSeconds(1f);
			_traffic.skilled_m_units.Clear();
		}

		// A value of 0 or less means the leader skills grant no such item, and that item throw
		// turns into a heal.
		int heal_attack = _leader_skills.GetModefyAttack(100001, _attack_ave);
		int chain_attack = _leader_skills.GetModefyAttack(100002, _attack_ave);

		int combo_num = 0;
		for (int fl_no = 0; fl_no < to_throw_unit_list.Count; fl_no++)
		{
			bool is_attacking = true;
			PartyUnit item_unit = null;
			if (to_throw_unit_list[fl_no] >= _unit_data_list.Count)
			{
				// Even chance between 100001 and 100002. Either becomes a pseudo-unit in slot 7
				// with its leader-derived attack.
				int unit_id = (UnityEngine.Random.Range(0, 2) == 0) ? 100001 : 100002;
				if (unit_id == 100001 && heal_attack > 0)
				{
					item_unit = new PartyUnit();
					item_unit.m_unit = new Param_m_unit();
					item_unit.m_unit.id = 100001;
					item_unit.slot_idx = 7;
					item_unit.attack = new BattleUnitAttackData(heal_attack, CommonDefine.Element.Element_None, CommonDefine.Race_Type.Race_Type_None, 
						CommonDefine.Unit_Size.Unit_Size_None, CommonDefine.Effect.Ef_Counter, false);
				}
				else if (unit_id == 100002 && chain_attack > 0)
				{
					item_unit = new PartyUnit();
					item_unit.m_unit = new Param_m_unit();
					item_unit.m_unit.id = 100002;
					item_unit.slot_idx = 7;
					item_unit.attack = new BattleUnitAttackData(chain_attack, CommonDefine.Element.Element_None, CommonDefine.Race_Type.Race_Type_None,
						CommonDefine.Unit_Size.Unit_Size_None, CommonDefine.Effect.Ef_Counter, false);
				}
				else
				{
					// Heal = crane recovery × leader heal-up for the current HP ratio × unit-skill
					// heal rate, sent as a negative HP move. Heals do not raise combo_num.
					int heal = (int)(_crane_param.calced_recovery * _leader_skills.GetCraneHealup((float)_traffic.hp_real / (float)_crane_param.calced_hp) * _unit_skills.getHealUpRate());
					_traffic.other_dams.Add(new GroupBattleTraffic_OtherHpMove(-heal));
					_traffic.score += Mathf.Max(0, (int)(heal * SettingData.GROUPBATTLE_HEAL_SCORE_RATE));
					is_attacking = false;
				}
			}

			if (is_attacking)
			{
				// combo_num counts only attacking throws, while the fever gain below uses the
				// throw position fl_no + 1, which also counts heals.
				combo_num++;
				PartyUnit selected = null;
				if (item_unit != null) selected = item_unit;
				else selected = _unit_data_list[to_throw_unit_list[fl_no]];
				// Syncs the enemy data's pending HP before the power-up calculation reads the
				// enemy.
				_enemy._data._hp_tobe = _enemy._hp_tobe.Value;
				GroupBattleTraffic_Attack attack = _unit_skills.getUnitPowerup(_traffic, selected.m_unit.id,
						selected.slot_idx, combo_num, selected.attack, _enemy, _crane_skill, _leader_skills, Part_Battle.instance._selecter.craneHpRate, _traffic.isInFever, (_fever_stop <= 0));
				_traffic.attack_unit.Add(attack);
				_traffic.score += Mathf.Max(0, attack.attack);
				_crane_skill.CheckThrowHeal((CommonDefine.Element)attack.element, selected.attack._tribal, selected.attack._size);
				// Outside fever and with no fever stop in effect, each additive position adds 0.5,
				// so 40 such throws fill the gauge to 20.
				if (!_traffic.isInFever && _fever_stop <= 0)
				{
					_traffic.fever_real += ComboManager.isAdditive(fl_no + 1) ? 0.5f : 0f;
				}
			}
			
			yield return new WaitForSeconds(0.2f);
		}

		// Leader turn heals are queued 0.2 seconds apart, followed by one combined crane and
		// unit-skill turn heal.
		List<int> pd_heals = _leader_skills.GetTurnheal(_crane_param.calced_hp);
		foreach (int pd_heal in pd_heals)
		{
			_traffic.other_dams.Add(new GroupBattleTraffic_OtherHpMove(-pd_heal));
			yield return new WaitForSeconds(0.2f);
		}

		int turn_heal = _crane_skill.GetTurnheal() + _unit_skills._turn_heal;
		if (turn_heal > 0)
		{
			_traffic.other_dams.Add(new GroupBattleTraffic_OtherHpMove(-turn_heal));
		}

		// Skill countdown only advances outside fever. Ready units stay at 0, counting units drop
		// by one, and units that fired this throw restart at their full turn count.
		if (!_traffic.isInFever)
		{
			foreach (PartyUnit unit_data in _unit_data_list)
			{
				if (unit_data.skill_turn > 0) unit_data.skill_turn--;
				if (unit_data.skill_turn < 0) unit_data.skill_turn = unit_data.m_skill.turn;
			}
		}

		Debug.Log("freid's fever = " + _traffic.fever_real);
		// Entering fever clamps the gauge to 20. The drain then lowers it by 1 every 0.35 seconds,
		// so a full gauge drains in about 7 seconds.
		if (_traffic.fever_real >= 20f && !_traffic.isInFever)
		{
			_traffic.fever_real = 20f;
			_traffic.isInFever = true;
			yield return new WaitForSeconds(1f);
		}

		if (_traffic.isInFever && _fever_value_down_routine == null)
		{
			_fever_value_down_routine = feverValueDown_Routine();
			StartCoroutine(_fever_value_down_routine);
		}

		_wait_for_throw = _WAIT_BETWEEN_THROW_BASE + UnityEngine.Random.Range(0f, _WAIT_BETWEEN_THROW_SWING);
		// Poison adds its damage as a positive HP move once per throw until its turns run out.
		if (_poison_damage > 0 && _poison_turn > 0)
		{
			_traffic.other_dams.Add(new GroupBattleTraffic_OtherHpMove(_poison_damage));
				_poison_turn--;
		}
		// Counts down on every throw and may go negative; only values above 0 block fever gain.
		_fever_stop--;
		yield break;
	}



	private IEnumerator _fever_value_down_routine;
	IEnumerator feverValueDown_Routine()
	{
		while (_traffic.fever_real > 0f)
		{
			yield return new WaitForSeconds(0.35f);
			_traffic.fever_real--;
		}
	}




	/// <summary>
	/// Count from the previous throw, read by the next throw to decide the bonus draw.
	/// </summary>
	private int _old_throw_num;
	private int _poison_damage;
	private int _poison_turn;
	private int _fever_stop;

	/// <summary>
	/// Scales incoming damage by crane-skill resistance, then subtracts defense scaled by leader
	/// skills for the current HP ratio. A unit-skill rate of 100000 or more blocks the hit
	/// entirely, and a rate above 1 multiplies defense. Apart from a full block, at least 1 damage
	/// gets through. Example: 500 damage, defense 100 and rate 2 give 500 − 200 = 300, queued as a
	/// positive HP move.
	/// </summary>
	public void Damage(int damage, CommonDefine.Element elm, CommonDefine.Race_Type race, CommonDefine.Unit_Size size)
	{
		damage = (int)Mathf.Round(damage * _crane_skill.DamageDown(elm, race, size));
		float backstep_rate = _unit_skills.getDeffenceUpRate((int)elm);
		int calced_deff = (int)(_crane_param.calced_def * _leader_skills.GetCraneDeffenceup(elm, race, size, (float)_traffic.hp_real / (float)_crane_param.calced_hp));
		if (backstep_rate >= 100000f)
		{
			Sound.Instance.playSe(eSe.b_se40, false, 1f);
			damage = 0;
		}
		else if (backstep_rate > 1f)
		{
			Sound.Instance.playSe(eSe.b_se40, false, 1f);
			calced_deff = (int)(calced_deff * backstep_rate);
			damage = Mathf.Max(damage - calced_deff, 1);
		}
		else
		{
			damage = Mathf.Max(damage - calced_deff, 1);
		}
		_traffic.other_dams.Add(new GroupBattleTraffic_OtherHpMove(damage));
	}

	public void setPoison(int damage, int turn)
	{
		// Ignored under a poison shield. Otherwise a new poison replaces the current damage and
		// turn count.
		if (_crane_skill.IsShield((int)CommonDefine.Crane_Skill.Skillsheild_Flag_Poison)) return;
		_poison_damage = damage;
		_poison_turn = turn;
	}

	/// <summary>
	/// fever_real -= down (fever_real < 0 => 0)
	/// </summary>
	/// <param name="down"></param>
	public void setFeverdown(int down)
	{
		if (_crane_skill.IsShield((int)CommonDefine.Crane_Skill.Skillsheild_Flag_Feverdamage)) return;
		_traffic.fever_real = Mathf.Clamp(_traffic.fever_real - down, 0f, 20f);
	}

	/// <summary>
	/// _fever_stop = turn
	/// </summary>
	/// <param name="turn"></param>
	public void setFeverStop(int turn)
	{
		// Ignored under a fever-stop shield; the new turn count replaces any remaining one.
		if (_crane_skill.IsShield((int)CommonDefine.Crane_Skill.Skillsheild_Flag_Feverstop)) return;
		_fever_stop = turn;
	}


	/// <summary>
	/// reset_data selects slots: 1 to 6 picks that many distinct random slots from 0 to 5. 10 picks
	/// slot 0, 11 picks slot 5, and 12 picks both. 101 to 104 picks 1 to 4 random slots from 1 to
	/// 4. 105 to 1000 picks every unit whose skill is ready. Any other value selects nothing.
	/// </summary>
	public void resetSkills(int reset_data, int damage, CommonDefine.Element elm, CommonDefine.Race_Type race, CommonDefine.Unit_Size size)
	{
		List<int> not_rested = new List<int> { 0, 1, 2, 3, 4, 5 };
		List<int> slot_nums = new List<int>();
		if (reset_data <= 6)
		{
			for (int i = 0; i < reset_data; i++)
			{
				int rand = not_rested[UnityEngine.Random.Range(0, not_rested.Count)];
				not_rested.Remove(rand);
				slot_nums.Add(rand);
			}
		}
		else if (reset_data <= 12)
		{
			if (reset_data == 10 || reset_data == 12) slot_nums.Add(0);
			if (reset_data == 11 || reset_data == 12) slot_nums.Add(5);
		}
		else if (reset_data <= 104)
		{
			int num = reset_data - 100;
			not_rested.Remove(0);
			not_rested.Remove(5);
			for (int i = 0; i < num; i++)
			{
				int rand = not_rested[UnityEngine.Random.Range(0, not_rested.Count)];
				not_rested.Remove(rand);
				slot_nums.Add(rand);
			}
		}
		else if (reset_data <= 1000)
		{
			foreach (PartyUnit unit_data in _unit_data_list)
			{
				if (unit_data.skill_turn == 0) slot_nums.Add(unit_data.slot_idx);
			}
		}

		// With no slot chosen and positive damage, the call becomes a normal hit. Otherwise,
		// unless a skill-reset shield applies, the chosen slots go back to their full skill turn
		// count; slot numbers with no party unit match nothing.
		if (slot_nums.Count == 0 && damage > 0)
		{
			Damage(damage, elm, race, size);
		}
		else
		{
			PartyUnit pu;
			if (_crane_skill.IsShield((int)CommonDefine.Crane_Skill.Skillsheild_Flag_Skillreset)) return;
			foreach (PartyUnit unit_data in _unit_data_list)
			{
				pu = unit_data;
				if (slot_nums.Exists(a => a == pu.slot_idx))  pu.skill_turn = pu.m_skill.turn;
			}
		}
	}
}
