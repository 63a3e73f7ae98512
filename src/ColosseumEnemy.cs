/*
 * Drives the opposing side's crane display in a colosseum battle and, when PhotonNetwork is not
 * connected, plays that side as a CPU. Initialize loads a fever crane and a normal crane under the
 * box hierarchy, adds a unit manager and registers itself as the data manager's opposite
 * controller. Each frame, Update copies the shared opponent traffic record onto the cranes: fever
 * state, queued hp changes, poison and item colours. Offline, Update starts a CPU loop that writes
 * crane position, drop state and thrown units into that same record. Update stays idle until
 * Initialize finishes, and the CPU loop waits for BattleStart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ColosseumEnemy : MonoBehaviour
{
	/*-----------------fields and properties--------*/
	#region OppositeIndependentVariables
	public UIColosseumEnemyUI _ui { get; set; }
	public ColosseumOppositeUnitManager _unitMng { get; private set; }
	public ColosseumCraneController _craneCtrl { get; private set; }


	private Part_Battle _part_battle;
	private ColosseumDataManager _data_manager;
	private ColosseumTraffic _oppositeData;
	private Animator _animator;
	/// <summary>
	/// Switched on only after the FeverIn animation ends, and off as soon as FeverOut starts.
	/// </summary>
	private GameObject _feverLight;

	/// <summary>
	/// While true, Update still moves the crane but skips fever switching, damage popups, state
	/// colours and the offline logic.
	/// </summary>
	private bool _isAnimating;
	/// <summary>
	/// Chooses which crane gets SetMove each frame. It is flipped at the start of FeverIn and
	/// FeverOut, so each fever change starts only one coroutine.
	/// </summary>
	private bool _isFeverBox;
	private UITweener[] _tweens;
	private Crane _crane;
	private Crane _feverCrane;
	#endregion

	#region AndroidMode
	private bool _isInitialized;
	/// <summary>
	/// Highest other_dams index already shown as a popup. Entries at or below it are skipped, so
	/// each entry pops once even though the list is never cleared here.
	/// </summary>
	private int _disped_other_dam_id;

	/*independents while battle*/
	private float _o_comboTime;
	/// <summary>
	/// Hit counter passed to the crane controller by UnconnectedDamage, and reset once _o_comboTime
	/// runs out.
	/// </summary>
	private int _o_combo;
	public BattleUnitLeaderSkills _o_leaderSKills{get;private set;}
	public CraneSkill _o_crane_skill { get; private set; }
	/// <summary>
	/// Set by UnconnectedCraneMove on its first step, so Update starts that coroutine only once.
	/// </summary>
	private bool _dummy_started;
	private bool _is_started;
	/// <summary>
	/// Flying orders of CPU units whose Hpabsorb skill fired. It stays null until the CPU loop
	/// runs, so DummyAbsorb does nothing online.
	/// </summary>
	private List<int> _o_absorbList;
	/// <summary>
	/// These two flags keep the last applied item state, so Update can spot changes in the traffic
	/// record.
	/// </summary>
	private bool _item_powerup;
	private bool _item_weightup;
	#endregion




	/*-------------methods------------*/
	/// <summary>
	/// public methods
	/// </summary>

	#region Common

	/// <summary>
	/// アンドロイドも対戦者もこれを呼び出す
	/// </summary>
	public IEnumerator Initialize()
	{
		_part_battle = Part_Battle.instance;
		_data_manager = ColosseumDataManager.instance;
		_animator = GetComponentInChildren<Animator>();
		// Kept off until FeverIn needs it, and turned off again when FeverOut ends.
		_animator.enabled = false;

		_isAnimating = false;
		_isFeverBox = false;
		// Each path lookup relies on the prefab hierarchy; a missing node gives null and the next
		// access throws.
		Transform boxTrans = this.transform.FindChild("transform/EPlayer01/transform_Box");


		#region FeverCrane
		Transform feverBox = boxTrans.FindChild("EPlayer_box00/joint1/joint2");
		GameObject cranePrefab = null;
		// The fever crane always loads crane000 and is initialised with id 0, whatever crane the
		// opponent uses.
		yield return Loader.Instance.load<GameObject>("_Outside/AssetBundle/Crane/" + "crane000", delegate (GameObject t)
		{
			cranePrefab = t;
		});
		if (cranePrefab != null)
		{
			GameObject feverCrane = (GameObject)Instantiate(cranePrefab);
			Utility.setParent(feverCrane, feverBox, true);
			_feverCrane = feverCrane.GetComponent<Crane>();
			_feverCrane.NoPhysicInitialize(0);
			
		}
		#endregion

		#region normalCrane
		Transform normalBox = boxTrans.FindChild("EPlayer_box01/joint1/joint2");
		cranePrefab = null;
		// Without a data manager the coroutine ends here. _isInitialized stays false, so Update
		// never runs its body.
		if (_data_manager == null) yield break;
		// The opponent crane id is padded to three digits, e.g. id 7 loads "crane007".
		yield return Loader.Instance.load<GameObject>("_Outside/AssetBundle/Crane/" + "crane" + _data_manager._oppositeStational._craneData.m_crane_id.ToString("000"), delegate (GameObject t)
		{
			cranePrefab = t;
		});
		if (cranePrefab != null)
		{
			GameObject crane = (GameObject)Instantiate(cranePrefab);
			Utility.setParent(crane, normalBox, true);
			_crane = crane.GetComponent<Crane>();
			if (_data_manager == null) yield break;
			_crane.NoPhysicInitialize(_data_manager._oppositeStational._craneData.m_crane_id);
			// The controller exists only if the prefab loaded. Otherwise _craneCtrl stays null and
			// no CraneSkill is created below.
			_craneCtrl = crane.AddComponent<ColosseumCraneController>();
			_craneCtrl.ColosseumInitialize(_data_manager._oppositeStational._craneData, _crane, this);
		}
		#endregion

		#region fever_ligt_onOff 
		_feverLight = boxTrans.FindChild("EPlayer_box00/light_f01").gameObject;
		_feverLight.SetActive(false);
		#endregion
		#region Tweens

		_tweens = NGUITweenUtility.GetTweeners(gameObject, string.Empty);


		#endregion

		_unitMng = gameObject.AddComponent<ColosseumOppositeUnitManager>();
		// The unit manager must finish initialising before this object is linked to the opponent
		// traffic.
		yield return StartCoroutine(_unitMng.Initialize());
		if (_data_manager == null) yield break;
		_oppositeData = _data_manager._oppositeTraffic;
		_data_manager._oppositeControll = this;

		if (_craneCtrl != null)
		{
			_o_crane_skill = new CraneSkill(_crane._m_crane_id);
			_o_crane_skill._crane_max_hp = _craneCtrl.crane_data.calced_hp;
		}
		// Set last, because Update uses _crane, _oppositeData and _feverLight without null checks.
		_isInitialized = true;
	}
	#endregion
	#region Befor-Battle
	public void BattleStart()
	{
		_is_started = true;
	}
	#endregion
	#region While the battle
	private void Update()
	{
		if (!_isInitialized) return;


		// The visible crane keeps moving even during a fever animation, because this runs before
		// the _isAnimating return.
		if (_isFeverBox)
		{
			_feverCrane.SetMove();
		}
		else
		{
			_crane.SetMove();
		}
		if (_isAnimating) return;

		if (_oppositeData.isInFever && !_isFeverBox)
		{
			StartCoroutine(FeverIn());
		}
		else if (!_oppositeData.isInFever && _isFeverBox)
		{
			StartCoroutine(FeverOut());
		}


		// The list is sorted in place in ascending index order, so _disped_other_dam_id ends at
		// the highest index shown. Example: indices 3 and 5 shown this frame; next frame only a
		// new 6 pops.
		if (_oppositeData.other_dams.Count > 0)
		{
			List<Traffic_OtherHpMove> dam_list = _oppositeData.other_dams;
			dam_list.Sort(delegate (Traffic_OtherHpMove a, Traffic_OtherHpMove b)
			{
				return a.index - b.index;
			});
			for (int i = 0; i < dam_list.Count; i++)
			{
				if (dam_list[i].index <= _disped_other_dam_id) continue;

				// A positive amount pops as crane damage and a negative one as a heal of its
				// magnitude. A zero amount only moves the shown index forward.
				if (dam_list[i].dam > 0)
					_part_battle._popupNumbers.popUpPlay(PopUpCountColor.eColor.PopUpColor_DamageCrane, NGUIPositionConverter.NGUIfromWorld(_part_battle._enemyManager._battleCamera, BattleUnitBase._COLOSSEUM_THROW_POS), new Vector2(10.0f, 10.0f), dam_list[i].dam, false, 0.0f);

				else if (dam_list[i].dam < 0)
					_part_battle._popupNumbers.popUpPlay(PopUpCountColor.eColor.PopUpColor_Heal, NGUIPositionConverter.NGUIfromWorld(_part_battle._enemyManager._battleCamera, BattleUnitBase._COLOSSEUM_THROW_POS), new Vector2(10.0f, 10.0f), dam_list[i].dam * -1, true, 0.0f);
				_disped_other_dam_id = dam_list[i].index;
			}
		}

		// SetStateColor is called only when poison or one of the item flags has changed since the
		// last frame.
		bool update_crane = false;
		if (_oppositeData.is_poison != _crane._is_poison)
		{
			_crane.SetPoison(_oppositeData.is_poison, null);
			update_crane = true;
		}
		if (_item_powerup != _oppositeData.crane_power_up)
		{
			_item_powerup = _oppositeData.crane_power_up;
			update_crane = true;
		}
		if (_item_weightup != _oppositeData.crane_weight_up)
		{
			_item_weightup = _oppositeData.crane_weight_up;
			update_crane = true;
		}
		if (update_crane)
		{
			_crane.SetStateColor(_item_powerup, _item_weightup);
		}


		//CPU戦のみ
		if (!PhotonNetwork.connected)
		{
			// CPU play only. The combo window counts down in real time, e.g. the combo resets 2 s
			// after the last UnconnectedDamage.
			if (!_dummy_started)
				StartCoroutine(UnconnectedCraneMove());

			if (_o_comboTime > 0.0f)
			{
				_o_comboTime -= Time.deltaTime;
				if (_o_comboTime <= 0.0f)
					_o_combo = 0;
			}
			// Offline, the opponent record is advanced every frame against this side's traffic.
			_oppositeData.UpdateOnDisconnected(_data_manager._thisTraffic);
		}
		
	}
	#endregion

	#region AndroidMode
	public void DamageMove()
	{
		// After a 0.2 s delay, plays every tweener found on this object during Initialize.
		StartCoroutine(damageWait());
	}

	private IEnumerator damageWait()
	{
		yield return new WaitForSeconds(0.2f);
		NGUITweenUtility.Play(_tweens, string.Empty);
	}
	#endregion

	#region private_methods

	#region FeverEfects
	private IEnumerator FeverIn()
	{
		_isFeverBox = true;
		_isAnimating = true;
		_animator.enabled = true;
		_animator.SetTrigger("in");
		// Waits one frame so the animator state read next reflects the trigger just set.
		yield return 0;

		yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);
		_feverLight.SetActive(true);
		_isAnimating = false;
	}
	private IEnumerator FeverOut()
	{
		_isFeverBox = false;
		_isAnimating = true;
		_animator.SetTrigger("out");
		// The light goes out at once. The animator is disabled only after the out clip's length
		// has passed.
		_feverLight.SetActive(false);

		yield return 0;

		yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);
		_isAnimating = false;
		_animator.enabled = false;
	}

	#endregion


	#region CPU戦
	private IEnumerator UnconnectedCraneMove()
	{
		_o_absorbList = new List<int>();
		// Set before waiting for BattleStart, so Update cannot start a second copy during the
		// wait.
		_dummy_started = true;
		
		while (!_is_started)
			yield return 0;

		_dummy_started = true;
		// Each thrown unit takes the next number counting up from 10000.
		int flyingOrder = 10000;   //Playerが飛ばすユニットと重ならないように上限値から減らしていく
		Param.UserUnit[] party = _data_manager._oppositeStational._party;

		// Both arrays have one extra slot at the end for a copy of party[0] acting as the friend.
		// arrayedUnits repeats each party index by its size count, so larger units are picked more
		// often.
		Param_m_unit[] mParty = new Param_m_unit[party.Length + 1];
		int[] skillTurn = new int[party.Length + 1];
		List<int> arrayedUnits = new List<int>();
		// party[0] is counted here and again in the loop. Example: five units of 100 attack give
		// 600, and 600 / 6 = 100 average.
		int attack_sum = GetServer_UserUnitMng.GetUnitAttack(party[0]);

		for (int i = 0; i < party.Length; i++)
		{
			mParty[i] = MasterData.getUnitData(party[i].m_unit_id);
			skillTurn[i] = MasterData.getUnitSkillData(mParty[i].normal_skill_no).turn;
			int num = UnitData.UnitNum(mParty[i].size);
			for (int j = 0; j < num; j++)
				arrayedUnits.Add(i);
			attack_sum += GetServer_UserUnitMng.GetUnitAttack(party[i]);
		}
		mParty[mParty.Length - 1] = MasterData.getUnitData(party[0].m_unit_id);
		int attack_ave = attack_sum / 6;
		skillTurn[mParty.Length - 1] = MasterData.getUnitSkillData(mParty[mParty.Length - 1].normal_skill_no).turn;

		// Friend entries store index 0, so picking them throws party[0] and uses skillTurn[0], not
		// the last slot.
		int friend_num = UnitData.UnitNum(mParty[mParty.Length - 1].size);
		for (int j = 0; j < friend_num; j++)
		{
			arrayedUnits.Add(0);
		}

		// Six dummy entries at the end of the pool: three 100001 then three 100002. Multi-unit
		// throws trim the last three, so they never pick 100002.
		for(int j = 0; j < 3; j++)
		{
			arrayedUnits.Add(100001);	//リーダースキル用ダミーユニット
		}
		for (int j = 0; j < 3; j++)
		{
			arrayedUnits.Add(100002);   //リーダースキル用ダミーユニット
		}

		_o_leaderSKills = new BattleUnitLeaderSkills();
		_o_leaderSKills.AddSkill(mParty[0].leader_skill_no);
		// The leader skill is added twice, once for the leader and once for the friend copy.
		_o_leaderSKills.AddSkill(mParty[0].leader_skill_no);

		// The argument is ignored, so every AI value is 1.0.
		_ai_param = new EnemyAI_Parameter(1);	//ゴーレム
		// Starting at 10 sends GetThrowNum to its default branch, so the first turn throws 1, plus
		// 1–2 in fever.
		int preThrewNum = 10;
		while (!_part_battle._isFinish && _oppositeData.hp_real > 0)
		{
			_craneCtrl.CountTurn();
			yield return StartCoroutine(DummyWait(1.5f, 2.5f));
			float toX = UnityEngine.Random.Range(-1.5f, 1.5f);
			_oppositeData.crane_pos_x = toX;
			yield return StartCoroutine(DummyWait(0.1f, 0.2f));
			// Failure chance is 0.1 / catch_sccess, which is 10% with the default 1.0.
			bool isCatchFailed = (UnityEngine.Random.Range(0.0f, 1.0f) < 0.1f / _ai_param.catch_sccess);
			_oppositeData.crane_isDown = true;
			if (isCatchFailed)
				yield return StartCoroutine(DummyWait(2.0f, 2.0f));
			else
				yield return StartCoroutine(DummyWait(1.0f, 1.5f));

			_oppositeData.crane_isDown = false;
			yield return StartCoroutine(DummyWait(0.1f, 0.1f));
			// A failed catch throws nothing and sets the count to 0, so the next turn throws 1–5.
			if (isCatchFailed)
			{
				preThrewNum = 0;
				continue;
			}

			preThrewNum = GetThrowNum(preThrewNum);
			List<Traffic_Unit> toThrow = new List<Traffic_Unit>();
			List<int> usedIndex = new List<int>();

			for (int i = 0; i < preThrewNum; i++)
			{
				int maxArrayUnitsIndex = arrayedUnits.Count;
				if (preThrewNum != 1) maxArrayUnitsIndex -= 3;
				int unitIndex;
				while (usedIndex.Contains(unitIndex = UnityEngine.Random.Range(0, maxArrayUnitsIndex)));
				usedIndex.Add(unitIndex);
				Traffic_Unit unit = new Traffic_Unit();
				// Dummy ids take their attack from the leader skills, based on attack_ave. A
				// positive attack marks the unit -2. Otherwise the unit is marked -1 in
				// multi-throws, and a 100001 also calls Heal(-1, true).
				if (arrayedUnits[unitIndex] >= 100001)
				{
					unit.m_unit_id = arrayedUnits[unitIndex];
					unit.flying_order = flyingOrder++;
					unit.element = (int)CommonDefine.Element.Element_None;
					unit.effective_skill_m_id = 0;
					unit.attack = _o_leaderSKills.GetModefyAttack(arrayedUnits[unitIndex], attack_ave);
					if (unit.attack > 0)
						unit.effective_skill_m_id = -2;     //ダメージを半分死体から持ってくる
					else
					{
						if (preThrewNum > 1)
						{
							unit.effective_skill_m_id = -1;		//1Pを投げていない時の補正をかける
						}
						if(arrayedUnits[unitIndex] == 100001)
							_craneCtrl.Heal(-1, true);
					}
				}
				else
				{
					Param.UserUnit data = party[arrayedUnits[unitIndex]];
					unit.m_unit_id = data.m_unit_id;
					Param_m_unit mUnit = MasterData.getUnitData(unit.m_unit_id);
					unit.flying_order = flyingOrder++;
					unit.element = (int)CommonDefine.Element.Element_None;
					unit.element = mUnit.attribute;
					int nrace = mUnit.race;
					int nsize = mUnit.size;
					unit.attack = GetServer_UserUnitMng.GetUnitAttack(data);

					//スレイダー補正
					Param_m_unit_slayer att_slayer = MasterData.getUnitSlayerData(data.m_unit_id).Find((Param_m_unit_slayer a) => { return a.slayer_type == 1; });
					// slayer_rate is a percentage, e.g. 150 turns 200 attack into 300.
					if (att_slayer != null)
						unit.attack = (int)((float)unit.attack * (float)att_slayer.slayer_rate / 100.0f);

					// Attack is multiplied by the leader-skill power-up and the CPU enhancement
					// power-up, then rounded.
					unit.attack = Mathf.RoundToInt(unit.attack * _o_leaderSKills.GetUnitPowerup((CommonDefine.Element)unit.element, (CommonDefine.Race_Type)nrace, (CommonDefine.Unit_Size)nsize,
																								_oppositeData.hp_real, _oppositeData.isInFever, CommonDefine.Element.Element_None,
																								CommonDefine.Race_Type.Race_Type_None, CommonDefine.Unit_Size.Unit_Size_None)
										* BatlleUnitEnchanceData.getDummyPowerup((CommonDefine.Element)unit.element, (CommonDefine.Race_Type)nrace, (CommonDefine.Unit_Size)nsize));
					if (_oppositeData.isInFever)
						unit.attack = (int)(unit.attack * 1.0f);
					unit.attack = (int)(unit.attack * _o_leaderSKills.GetPowerDownHeal_PowerDown(unit.attack, (CommonDefine.Element)unit.element, (CommonDefine.Race_Type)nrace, (CommonDefine.Unit_Size)nsize));

					unit.effective_skill_m_id = 0;
					// A unit fires its skill when its counter reaches 0 or less. Setting -1 marks
					// it for a reset to the full turn count at the end of the turn.
					if (skillTurn[arrayedUnits[unitIndex]] <= 0)
					{
						unit.effective_skill_m_id = mUnit.normal_skill_no;
						skillTurn[arrayedUnits[unitIndex]] = -1;
						UnitSkillDummy(unit.effective_skill_m_id, unit.flying_order);
						if (!_oppositeData.skilled_m_units.Contains(unit.m_unit_id))
							_oppositeData.skilled_m_units.Add(unit.m_unit_id);
					}

					_o_crane_skill.CheckThrowHeal((CommonDefine.Element)unit.element, (CommonDefine.Race_Type)nrace, (CommonDefine.Unit_Size)nsize);

					if (!_oppositeData.isInFever)
					{
						// The fever gauge is capped at 20. Single throws add 0.25, 0.5 or 1.5 for
						// sizes 1–3. In multi-throws, only the first unit, if size 2 or more, has
						// a 40% chance to add 2.
						float leader_add = _o_leaderSKills.GetAdditiveFever((CommonDefine.Element)mUnit.attribute, (CommonDefine.Race_Type)mUnit.race, (CommonDefine.Unit_Size)mUnit.size, _oppositeData.hp_real);
						if (leader_add > 0.0f)
							_oppositeData.fever_real = Mathf.Min(_oppositeData.fever_real + leader_add, 20.0f);

						if (preThrewNum == 1)
						{
							//queで1ユニットのみ投擲中
							switch (mUnit.size)
							{
								case 1:
									_oppositeData.fever_real = Mathf.Min(_oppositeData.fever_real + 0.25f, 20.0f);
									break;
								case 2:
									_oppositeData.fever_real = Mathf.Min(_oppositeData.fever_real + 0.5f, 20.0f);
									break;
								case 3:
									_oppositeData.fever_real = Mathf.Min(_oppositeData.fever_real + 1.5f, 20.0f);
									break;
								default:
									break;
							}
						}
						else
						{
							//queで2ユニット以上投擲中
							if (i == 0 && mUnit.size >= 2 && UnityEngine.Random.Range(0.0f, 1.0f) < 0.4f)
							{
								//先頭かつ小型以外で確率補正
								_oppositeData.fever_real = Mathf.Min(_oppositeData.fever_real + 2.0f, 20.0f);
							}
						}
					}
				}

				toThrow.Add(unit);

			}

			yield return 0;
			// Thrown units are not released while the battle is paused.
			while (_part_battle._isPause)
				yield return 0;

			// Rolling is signalled for exactly one frame.
			_oppositeData.crane_isRolling = true;
			yield return 0;
			_oppositeData.crane_isRolling = false;

			for (int i = 0; i < toThrow.Count; i++)
			{
				// Each unit stays in threw_units for a 0.125 s window, so the reader must pick it
				// up during that time.
				_oppositeData.threw_units.Add(toThrow[i]);
				yield return StartCoroutine(DummyWait(0.125f, 0.125f));
				_oppositeData.threw_units.Remove(toThrow[i]);
			}

			

			//turn skill
			if(!_oppositeData.isInFever)
			{
				
				// Turn heals apply only outside fever. Each leader-skill heal is spaced 0.2 s
				// apart.
				List<int> pd_heals = _o_leaderSKills.GetTurnheal(_craneCtrl.crane_data.calced_hp);
				foreach (int pd_heal in pd_heals)
				{
					_craneCtrl.Heal(pd_heal,false);
					yield return new WaitForSeconds(0.2f);
				}

				int turn_heal = 0;
				turn_heal += _o_crane_skill.GetTurnheal();
				if (turn_heal > 0)
				{
					_craneCtrl.Heal(turn_heal, false);
				}
			}
			


			if (!_oppositeData.isInFever)
			{
				// Skill counters tick down only outside fever, and entries at -1 reload their
				// master turn count.
				for (int i = 0; i < skillTurn.Length; i++)
				{
					if (skillTurn[i] > 0) skillTurn[i]--;
					else if (skillTurn[i] < 0)
					{
						skillTurn[i] = MasterData.getUnitSkillData(mParty[i].normal_skill_no).turn;
					}
				}
				_oppositeData.skilled_m_units.Clear();
			}

			// A full gauge starts FeverFinish without waiting for it. FeverFinish sets isInFever
			// and drains the gauge in the background.
			if (_oppositeData.fever_real >= 20.0f)
			{
				yield return StartCoroutine(DummyWait(0.5F, 0.5f));
				StartCoroutine(FeverFinish());
			}

			//通電切断トレーニング場等が理由
			if (_oppositeData.fever_real <= 0.0f && _oppositeData.isInFever)
			{
				_oppositeData.isInFever = false;
			}
		}
	}

	private int GetThrowNum(int preThrewNum)
	{
		int ret = 0;
		// Random.Range with int bounds excludes the upper bound. 0 gives 1–5; 1 gives 1–4 with 40%
		// chance and 1 otherwise; any other value gives 1. Fever then adds 1 or 2.
		if (preThrewNum == 0)
		{
			//続けざまキャッチ失敗用
			ret = UnityEngine.Random.Range(1, 6);
		}
		else if (preThrewNum == 1)
		{
			if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.4F)
				ret = UnityEngine.Random.Range(1, 5);
			else
				ret = 1;
		}
		else
		{
			ret = 1;
		}
		if (_oppositeData.isInFever)
			ret += UnityEngine.Random.Range(1, 3);
		return ret;
	}
	private IEnumerator DummyWait(float min, float max)
	{
		// judge_speed shortens only the random spread. Example: min 1.5, max 2.5 and speed 2 give
		// waits of 1.5–2.0 s.
		max = min + (max - min) / _ai_param.judge_speed;
		float waitTime = UnityEngine.Random.Range(min, max);
		while (waitTime > 0)
		{
			//通電切断トレーニング場等が理由
			if (_oppositeData.fever_real <= 0.0f && _oppositeData.isInFever)
			{
				_oppositeData.isInFever = false;
			}
			// The timer does not advance while paused, after the battle finishes, or once hp is 0
			// or less.
			if (!_part_battle._isPause && !_part_battle._isFinish && _oppositeData.hp_real > 0.0f)
				waitTime -= Time.deltaTime;
			yield return 0;
		}
	}

	private IEnumerator FeverFinish()
	{
		// Only one drain runs at a time. After 1 s the gauge drops by 1 every 0.35 s unless
		// paused, so 20 lasts about 7 s.
		if (_oppositeData.isInFever) yield break;
		_oppositeData.isInFever = true;
		yield return new WaitForSeconds(1.0f);
		while (_oppositeData.fever_real > 0.0f)
		{
			if (!_part_battle._isPause)
				_oppositeData.fever_real--;
			yield return new WaitForSeconds(0.35f);
		}
		_oppositeData.isInFever = false;
	}
	#endregion

	#region サーバ未接続時：実装　通信時：仮はダメージ受ける処理
	public void UnconnectedDamage(Traffic_Unit tUnit)
	{
		// Each hit reopens the 2 s window. The combo is incremented first, so the first hit passes
		// 1.
		_o_comboTime = 2.0f;
		_craneCtrl.ColosseumOppositeDamage(tUnit, ++_o_combo);
	}
	private void UnitSkillDummy(int m_skill_id, int flyingOrder)
	{
		// Turns a CPU unit's skill into its effect on the crane controller, the CPU enhancement
		// list or the traffic record.
		Param_m_unit_skill skill = MasterData.getUnitSkillData(m_skill_id);
		switch (skill.skill_type)
		{
			case (int)CommonDefine.Normal_Skill.Battleunitskill_None:
				break;
			case (int)CommonDefine.Normal_Skill.Battleunitskill_Supportelement:
				#region CPUBattleSkill
				BatlleUnitEnchanceData pup = new BatlleUnitEnchanceData();

				// value_1 is the attack boost and value_2 the turn count. Size is left
				// unrestricted.
				pup.attack = skill.value_1;
				pup.turn = (int)skill.value_2;
				pup.elm = (CommonDefine.Element)skill.element_1;
				pup.race = (CommonDefine.Race_Type)skill.race_1;
				pup.size = CommonDefine.Unit_Size.Unit_Size_None;
				BatlleUnitEnchanceData._dummyList.Add(pup);
				#endregion
				break;
			case (int)CommonDefine.Normal_Skill.Battleunitskill_Heal:
				_craneCtrl.Heal((int)skill.value_1, true);
				break;
			case (int)CommonDefine.Normal_Skill.Battleunitskill_Defenseup:
				CraneController.CraneSkillDeffence eve = new CraneController.CraneSkillDeffence();
				eve._deffence = skill.value_1;
				eve._elment = (CommonDefine.Element)skill.element_1;
				eve._turn = (int)skill.value_2;
				_craneCtrl._skillDeffence.Add(eve);
				break;
			case (int)CommonDefine.Normal_Skill.Battleunitskill_Supporthealing:
				CraneController.CraneSkillHeal doku = new CraneController.CraneSkillHeal();
				doku._heal = skill.value_1;
				doku._turn = (int)skill.value_2;
				_craneCtrl._skillHeal.Add(doku);
				break;
			case (int)CommonDefine.Normal_Skill.Battleunitskill_Suicideattack:
				// Hp is set to a tiny positive value rather than 0.
				_oppositeData.hp_real = 0.0001f;
				break;
			case (int)CommonDefine.Normal_Skill.Battleunitskill_Feverpromotion:
				break;
			case (int)CommonDefine.Normal_Skill.Battleunitskill_Hpabsorb:
				// The thrower's flying order is recorded so DummyAbsorb can match the damage it
				// deals later.
				_o_absorbList.Add(flyingOrder);
				break;
			case (int)CommonDefine.Normal_Skill.Battleunitskill_Perfectshield:
				CraneController.CraneSkillDeffence attObf = new CraneController.CraneSkillDeffence();
				// A 100000 defence entry with value_1 used as its turn count.
				attObf._deffence = 100000.0f;
				attObf._elment = (CommonDefine.Element)skill.element_1;
				attObf._turn = (int)skill.value_1;
				_craneCtrl._skillDeffence.Add(attObf);
				break;	
			default:
				break;
		}
	}
	public void DummyAbsorb(ColosseumDamage dam)
	{
		if (_o_absorbList == null) return;
		if (!_o_absorbList.Contains(dam.flying_order)) return;
		if (dam.skill == null) return;
		// Heals by the damage dealt times the skill's value_2, but only for recorded flying
		// orders.
		_craneCtrl.Heal((int)(dam.damage * dam.skill.value_2), true);
	}

	#endregion

	#region AIInitiament
	private EnemyAI_Parameter _ai_param;
	/// <summary>
	/// The constructor ignores the rank, and item_use is not read in this class.
	/// </summary>
	private class EnemyAI_Parameter
	{
		public float judge_speed = 1.0f;
		public float catch_sccess = 1.0f;
		public float item_use = 1.0f;
		public EnemyAI_Parameter(int user_rank)
		{
		}
	}
	#endregion
	#endregion


}
