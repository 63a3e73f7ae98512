/*
 * Runs one battle enemy. It loads the enemy's texture and HP gauge, queues and applies damage,
 * handles poison, shield and element absorb, and chooses actions from its patterns. Initialize
 * must run first. It starts UpdateUI, which eases the gauge toward real HP each frame and plays
 * the defeat sequence once real and predicted HP both reach 0. PresetDamage lowers predicted HP at
 * once and queues the hit; DamageDisplay later applies queued hits in order. In group battle a
 * real-time countdown replaces turns: the master or an offline client picks actions and publishes
 * them in shared traffic, and connected non-master clients replay them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyMonstor : MonoBehaviour
{
	public const float SPEED_IN_APPEAR = 0.5f;
	
	/// <summary>
	/// The unit id is appended as a five-digit zero-padded number, so unit 123 loads from the path
	/// ending in "m00123".
	/// </summary>
	private const string FILE_PATH = "_Outside/Texture/MonsterImage/m";	// "m%05d"

	
    /// <summary>
    /// Fraction of the full HP bar the gauge can move per second; with 2.0 the gauge crosses the
    /// whole bar in half a second.
    /// </summary>
    private const float SPEED_OF_GUAGE_MOVE = 2.0f;

    private static readonly Color _TURN_COLOR_RED = Color.red;
    private static readonly Color _TURN_COLOR_YELLOW = new Color(1.0f, 0.9843137f, 0.39607844f);
	
    /// <summary>
    /// Seconds one turn-number color and scale transition takes in ChangeTurnColor_Routine.
    /// </summary>
    private const float _TIME_TURN_COLOR_CHANGE = 0.4f;
    private const float _TIME_TURN_SCALE_SWING = 0.2f;
    private const float _TIME_TURN_SCALE_SWING_0 = 0.3f;
    /// <summary>
    /// Target label scales picked by PlayTurnNumber: the largest for 0 and 1 turns left, smaller
    /// ones for 2 and 3; any other count goes back to scale 1.
    /// </summary>
    private const float _TURN_SCALE_1 = 1.5f;
    private const float _TURN_SCALE_2 = 1.25f;
    private const float _TURN_SCALE_3 = 1.15f;
	
    private EnemyMonstorManager _manager;
    public Transform _transform { get; set; }		// own/set/get
	
    public Vector2 _pixelSize { get; private set; }	// own/get

    public UITexture _texture { get; private set; }	// own/get
    public EnemyStateData _data { get; private set; }	// own/get

    /// <summary>
    /// Predicted HP after every hit queued by PresetDamage. It drops before the hit is shown, while
    /// _data._hp drops only when DamageDisplay applies the hit. Most alive checks in this class
    /// read this value.
    /// </summary>
    public EntangledInt _hp_tobe { get; private set; }		// own/get
    /// <summary>
    /// Turns left before the next normal action; CountTurn moves it by its argument and AddTurn
    /// raises it once per action cycle.
    /// </summary>
    public EntangledInt _currentSkillTurn { get; set; }	// own/set/get

    public bool isInitilize_ { get; private set; }		// own/get
    public bool isEnable_ { get; private set; }			// own/get
    public bool _isDamaging { get; private set; }			// own/get

    /// <summary>
    /// Resting Y position, read in Initialize before the enemy is moved up and restored by
    /// MonstorAppear.
    /// </summary>
    private float _basePosY;						// set
    public Vector3 _3dpos;							// others
    private UISlider _gauge;						// own/set
    private UITweener[] _tweens;					// own/set
    private Animator _anim;							// own/set
    /// <summary>
    /// Defeat effect object, switched on by UpdateUI when the enemy dies.
    /// </summary>
    private GameObject _outPart;					// own/set
    private GameObject _targetSight;				// own/set
    private Shader _gray_shader;					// own/set
    private Shader _normal_shader;					// own/set
    private UILabel _turnLabel;						// own/set
    private Transform _turn_label_transform;		// own/set
    private int _round;                                 // set
    private int _index;                                 // set
    /// <summary>
    /// HP value the gauge currently draws; UpdateUI moves it toward _data._hp by one step per
    /// frame.
    /// </summary>
    private float _hp_gauge;							// own

    /// <summary>
    /// Id of the last action pattern that ran; At_Next_Action conditions compare against it.
    /// </summary>
    private int _old_action_ptn_id;		// own
    private QuestGetItemData _drop;		// own
    private UnitDetailEffect _unit_effect;		// set

    /// <summary>
    /// Hits queued by PresetDamage and consumed oldest first by DamageDisplay.
    /// </summary>
    public List<Damage> _presetDamages = new List<Damage>();		// quote
    /// <summary>
    /// Effect objects hidden together when the enemy dies.
    /// </summary>
    private List<GameObject> _effectList = new List<GameObject>();	// set

    /// <summary>
    /// Set by AddTurn so the turn count can be raised only once, until PlayAction or
    /// PlayAction_GroupBattle clears it.
    /// </summary>
    private bool _turn_added;                   // single
    private GameObject _turn_add_effect_obj;    // own/single
    /// <summary>
    /// Running turn-number animation, kept so it can be stopped before a new one starts or on
    /// defeat.
    /// </summary>
    private IEnumerator _turn_color_routine;    // single

    /// <summary>
    /// The tweens SetPause actually paused, resumed later as that same set.
    /// </summary>
    private UITweener[] _pauseTweens;           // single
    private bool _is_pause;                     // single

    /// <summary>
    /// Shield and absorb exclude each other: each setter ignores its call while the other still has
    /// turns left.
    /// </summary>
    private int _shield_turn = 0;                   // single
    private UIBattleSkillIconController _skill_icon; // single
    private GameObject _poison_eff_obj;             // single

    private int _absorb_turn = 0;                   // single
    private int _absorb_elm = 0;                    // single
    private int _absorb_rate = 0;                   // single

    /// <summary>
    /// Cooldown in seconds for the shield's guard effect on poison. setPoison sets it to 6 after
    /// playing the effect, UpdateUI lowers it each frame, and the guard branch in setPoison runs
    /// only while it is 0 or below.
    /// </summary>
    private float _poison_reflect = 0;              // single

    #region for GroupBattle
    private UITweener[] _groupbattle_attack_icons;                 // single
    private UISlider _groupbattle_attack_time;                     // single
    private UISprite _groupbattle_attack_sprite;                   // single
    #endregion

    /// <summary>
    /// True while the shield still has turns left.
    /// </summary>
    public bool is_shielded { get { return _shield_turn > 0; } }
    /// <summary>
    /// Reads the applied HP, not _hp_tobe, so an enemy with lethal damage still queued counts as
    /// alive here.
    /// </summary>
    public bool IsLive { get { return _data._hp > 0; } }

    /// <summary>
    /// Sets up the enemy as a coroutine. It creates state data, waits for the texture loader, picks
    /// the HP gauge variant and turn label, restores saved state, builds the drop item and starts
    /// the UI loop. Group battle uses a separate HP gauge plus an attack-time slider instead of the
    /// turn label, and seeds the shared enemy traffic with the starting HP and countdown.
    /// </summary>
    public IEnumerator Initialize(EnemyMonstorManager manager, int quest_enemy_id,int index, int m_incentive_id, EnemySaveData saveData)
    {
        _index = index;
        _manager = manager;
        _transform = this.transform;
        // Read before the Y position is overwritten below, so MonstorAppear can bring the enemy
        // back here.
        _basePosY = _transform.localPosition.y;
        bool is_group_battle = _manager._part_battle._saveData.state == Part_Battle.eState.GroupBattle;
        if(is_group_battle)
        {
            _data = new EnemyStateData();
            _data.GroupBattleInitialize(quest_enemy_id, this);

            GroupBattleDataManager.instance._this_side._traffic.enemy.curr_hp = _data._hp;
            GroupBattleDataManager.instance._this_side._traffic.enemy.next_action_rest_time = _data._group_battle_turn;
            GroupBattleDataManager.instance._this_side._traffic.enemy.round = 0;
        }
        else
        {
            _data = new EnemyStateData();
            _data.Initialize(quest_enemy_id, this);
        }

        _texture = _transform.FindChild("monster_base/monster").GetComponent<UITexture>();
        // The texture is assigned in the callback, so _pixelSize below is taken only after the
        // load has finished.
        yield return Loader.Instance.load<Texture2D>(FILE_PATH + _data._data.m_unit_id.ToString("00000"),
                                                (Texture2D t) => { _texture.mainTexture = t; });			
        _pixelSize = new Vector2(_texture.width, _texture.height);

        _gray_shader = (Shader)Resources.Load("Shaders/Grayscale_transparent");
        // Keeps the texture's own shader so RevirtGrayscale can swap back after SetGrayscale.
        _normal_shader = _normal_shader = _texture.shader;

        Transform gaugeTrns = null;
        if(is_group_battle)
        {
            transform.FindChild("turn").gameObject.SetActive(false);

            Transform normal_gauge = _transform.FindChild("HP_transform");
            if(normal_gauge != null)
            {
                normal_gauge.gameObject.SetActive(false);
            }
            Transform groupbattle_trans = _transform.FindChild("RaidHP_transform");
            groupbattle_trans.gameObject.SetActive(true);

            // The gauge child is chosen by element number, e.g. element 3 selects "HP_03".
            gaugeTrns = groupbattle_trans.FindChild("HP_" + ((int)_data._element).ToString("00"));
            gaugeTrns.gameObject.SetActive(true);
            Transform gaugeslidertrans = gaugeTrns.FindChild("Gauge");
            _gauge = gaugeslidertrans.GetComponent<UISlider>();

            Transform attack_trans = groupbattle_trans.FindChild("Attack_gauge");
            _groupbattle_attack_time = attack_trans.GetComponentInChildren<UISlider>();
            _groupbattle_attack_time.value = 0;

            _groupbattle_attack_sprite = attack_trans.FindChild("Attack_icon").GetComponent<UISprite>();
            // The attack icon starts hidden with its tweens paused until setAttackIcon_GroupBattle
            // shows it.
            _groupbattle_attack_icons = NGUITweenUtility.GetTweeners(_groupbattle_attack_sprite.transform);
            NGUITweenUtility.Pause(_groupbattle_attack_icons);
            _groupbattle_attack_sprite.enabled = false;
        }
        else
        {
            gaugeTrns = _transform.FindChild("HP_transform/HP_" + ((int)_data._element).ToString("00"));
            _turn_label_transform = _transform.FindChild("turn/number");
            _turnLabel = _turn_label_transform.GetComponent<UILabel>();
            gaugeTrns.gameObject.SetActive(true);
            _gauge = gaugeTrns.FindChild("Gauge").GetComponentInChildren<UISlider>();
        }

        Vector3 pos = _transform.localPosition;
        // Parks the enemy at the UI root's manual height until MonstorAppear drops it to
        // _basePosY.
        pos.y = _manager._uiRoot.manualHeight;
        _transform.localPosition = pos;

        _round = 0;
        _currentSkillTurn = new EntangledInt();
        _currentSkillTurn.Value = _data._data.turn;

        //復帰 保存データあり
        if(null != saveData)
        {
            // Restoring from save copies back poison, HP (capped at the fresh value), per-pattern
            // use counts, turn count, the added-turn flag, round, shield and absorb.
            if(saveData.poison_damage > 0)
            {
                _data._poison = saveData.poison_damage;
            }

            //HP
            _data._hp = Mathf.Min(_data._hp,saveData.hp);

            //アクションの状態
            for(int i = 0; i < _data._ptns.Count; ++i)
            {
                // saveData.action_times must hold at least one entry per pattern, in the pattern
                // order that getSaveData writes.
                _data._ptns[i].actionTime = saveData.action_times[i];
            }

            //ターン
            _currentSkillTurn.Value = Mathf.Min(_data._hp, saveData.rest_turn);

            _turn_added = saveData.turn_added;

            _round = saveData.round;

            if(saveData.shield_turn > 0)
            {
                // SetShieldSkill and SetAbsorbSkill also create the skill icon; absorb is restored
                // only when its turn, element and rate are all positive.
                SetShieldSkill(saveData.shield_turn);
            }

            if(saveData.absorb_turn > 0 && saveData.absorb_elm > 0 && saveData.absorb_rate > 0)
            {
                SetAbsorbSkill(saveData.absorb_turn,saveData.absorb_elm,saveData.absorb_rate);
            }
        }

        // Predicted HP starts equal to real HP, so no damage is pending after setup.
        _hp_tobe = new EntangledInt();
        _hp_tobe.Value = _data._hp;

        _hp_gauge = _hp_tobe.Value;
        // Gauge fill is the HP fraction, e.g. 250 of 1000 max HP gives 0.25.
        _gauge.value = _hp_gauge / (float)_data._data.hp;

        if(null != _turnLabel)
        {
            _turnLabel.text = string.Empty + _currentSkillTurn.Value;
        }
        _tweens = NGUITweenUtility.GetTweeners(_transform);
        _anim = GetComponentInChildren<Animator>();
        _outPart = _transform.FindChild("Ef_MonsterOut").gameObject;
        _targetSight = _transform.FindChild("target").gameObject;
        // Tweens are collected and paused so nothing plays until MonstorAppear starts the "in"
        // group.
        NGUITweenUtility.Pause(_tweens);
        isEnable_ = true;
        if(is_group_battle == false)
        {
            PlayTurnNumber(_currentSkillTurn.Value);
        }

        _drop = null;
        // An incentive id of 0 or less means the enemy has no drop.
        if(m_incentive_id > 0)
        {
            Param_m_incentive incent = MasterData.getIncentiveFromId(m_incentive_id);
            if(incent != null)
            {
                _drop = new QuestGetItemData();
                _drop.incentive = incent;
                _drop.isquest = true;
                _drop.type = (CommonDefine.Object_Type_Data)_drop.incentive.object_type;
                _drop.id = _drop.incentive.object_id;
                // For bell and scrap drops the id field carries the amount; capsule and egg drops
                // are mapped through master data to a crane id or a unit id.
                if(_drop.type == CommonDefine.Object_Type_Data.Object_Type_Bell)
                {
                    _drop.id = _drop.incentive.num;
                }
                else if(_drop.type == CommonDefine.Object_Type_Data.Object_Type_Scrap)
                {
                    _drop.id = _drop.incentive.num;
                }
                else if(_drop.incentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule)
                {
                    _drop.id = MasterData.getCraneCapsule(_drop.incentive.object_id).m_crane_id;
                }
                else if(_drop.incentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Unit_Egg)
                {
                    _drop.id = MasterData.getUnitEgg(_drop.incentive.object_id).m_unit_id;
                }
            }
        }

        // Started before the dead check below. With real HP and the gauge at the same value the
        // loop stays idle, so an enemy restored with 0 HP does not start its defeat sequence from
        // here.
        StartCoroutine(UpdateUI());

        // An enemy restored with no HP is hidden at once: labels, sprites, animator and texture
        // are disabled, and no unit effect is attached.
        if (_hp_tobe.Value <= 0)
        {
            _isDamaging = false;
            isEnable_ = false;
            if(_turnLabel != null)
            {
                _turnLabel.enabled = false;
            }
            _anim.enabled = false;
            UILabel[] labels = GetComponentsInChildren<UILabel>();
            foreach(UILabel lb in labels)
            {
                lb.enabled = false;
            }
            UISprite[] sprites = GetComponentsInChildren<UISprite>();
            foreach(UISprite sp in sprites)
            {
                sp.enabled = false;
            }
            _texture.enabled = false;
        }
        else
        {
            // Only living enemies get the unit detail effect; UpdateUI stops its loop and destroys
            // it on defeat.
            UnitDetailEffect.AttachUnitDetailEffect(transform.FindChild("monster_base").gameObject, _data._data.m_unit_id,false);
            _unit_effect = GetComponentInChildren<UnitDetailEffect>();
        }
    }

    /// <summary>
    /// Moves the enemy back to its resting height and plays the "in" tweens; isInitilize_ is set
    /// only after they stop.
    /// </summary>
    public IEnumerator MonstorAppear()
    {
        Vector3 pos = _transform.localPosition;
        pos.y = _basePosY;
        _transform.localPosition = pos;
        NGUITweenUtility.Play(_tweens, "in");

        while (NGUITweenUtility.IsPlaying(_tweens, "in"))
        {
            yield return null;
        }
        isInitilize_ = true;
    }

    /// <summary>
    /// Re-creates the time-stop effect for a turn added earlier, e.g. restored from save, when none
    /// exists yet and predicted HP is above 0.
    /// </summary>
    public void AfterAppearCB()
    {
        if (_turn_added == true && _turn_add_effect_obj == null && _hp_tobe.Value > 0)
        {
            _turn_add_effect_obj = _manager._part_battle._effectController.play(CommonDefine.Effect.Ef_Time_Stop, _3dpos + 0.5f * Vector3.up, true);
            foreach (var p in _turn_add_effect_obj.GetComponentsInChildren<ParticleSystem>())
            {
                p.enableEmission = true;
            }
        }
    }

    /// <summary>
    /// Drops all queued hits and resets predicted HP to real HP, undoing what PresetDamage
    /// subtracted.
    /// </summary>
    public void ClearDamageList()
    {
        {
            _presetDamages.Clear();
            _hp_tobe.Value = _data._hp;
        }
    }

    /// <summary>
    /// Moves the turn counter by turn (-1 by default) and skips dead or disabled enemies. Shield
    /// and absorb counters move by the same amount but stop at 0. A count below 0 wraps to the base
    /// turn, e.g. 0 with -1 becomes _data._data.turn.
    /// </summary>
    public void CountTurn(int turn = -1)
    {
        if (_hp_tobe.Value <= 0 || isEnable_ == false || _data._hp <= 0 || _hp_gauge <= 0)
        {
            return;
        }

        SetShieldSkill(Mathf.Max(0,_shield_turn + turn));
        SetAbsorbSkill(Mathf.Max(0,_absorb_turn + turn),_absorb_elm,_absorb_rate);

        int v = _currentSkillTurn.Value;
        v += turn;
        if (v < 0)
        {
            v = _data._data.turn;
        }
        _currentSkillTurn.Value = v;
        _turnLabel.text = v.ToString();
        PlayTurnNumber(v);
    }

    /// <summary>
    /// Per-frame loop started by Initialize. When real HP differs from the drawn gauge, it clamps
    /// real HP to 0..max and steps the gauge toward it. Once the gauge lands under 1 with predicted
    /// HP at 0, it plays the defeat sequence and ends.
    /// </summary>
    private IEnumerator UpdateUI()
    {
        while(true)
        {
            if (_data._hp != _hp_gauge)
            {
                _isDamaging = true;
                _data._hp = Mathf.Clamp(_data._hp, 0, _data._data.hp);
                // Step size per frame is max HP × frame time × speed, e.g. 1000 × 0.016 × 2 = 32
                // HP per frame.
                float hp_moveness = _data._data.hp * Time.deltaTime * SPEED_OF_GUAGE_MOVE;
                // Within one step the gauge snaps to the exact HP instead of overshooting it.
                if (Mathf.Abs(_data._hp - _hp_gauge) <= hp_moveness)
                {
                    _hp_gauge = _data._hp;
                    if (_hp_gauge < 1.0f && _hp_tobe.Value <= 0)
                    {
                        // Waits as long as the manager's IsLastInStage returns true for this
                        // index.
                        while(_manager.IsLastInStage(_index))
                        {
                            yield return 0;
                        }

                        _targetSight.SetActive(false);
                        // Stops the turn-number animation before the defeat effects play.
                        if (_turn_color_routine != null)
                        {
                            StopCoroutine(_turn_color_routine);
                        }
                        _gauge.foregroundWidget.alpha = 0;
                        _outPart.SetActive(true);
                        Sound.Instance.playSe(eSe.b_se18,false,1.0f);		// monster break
                        _unit_effect.effectloopFalse();
                        if (_skill_icon != null)
                        {
                            StartCoroutine(_skill_icon.EndIcon(true));
                        }
						if(_turn_add_effect_obj != null)
						{
							foreach (var p in _turn_add_effect_obj.GetComponentsInChildren<ParticleSystem>())
							{
								p.enableEmission = false;
							}
							_turn_add_effect_obj = null;
						}
						
                        // Both branches start the "out" tweens. A boss also enables its animator,
                        // waits one frame so the state info is current, then waits for that
                        // state's length.
                        if (_manager._isBoss == false)
                        {
                            NGUITweenUtility.Play(_tweens, "out");
                        }
                        else
                        {
                            NGUITweenUtility.Play(_tweens, "out");
                            _anim.enabled = true;	yield return 0;
                            yield return new WaitForSeconds(_anim.GetCurrentAnimatorStateInfo(0).length);

                            if (_turnLabel != null)
                            {
                                _turnLabel.text = string.Empty;
                            }
                        }

                        if(_groupbattle_attack_time != null)
                        {
                            _groupbattle_attack_time.alpha = 0;
                        }

                        if (_drop != null)
                        {
                            // The drop animation is awaited, so the rewards below are added after
                            // it ends.
                            yield return StartCoroutine(_manager._part_battle._dropManager.Play(_drop, _transform.localPosition));
                        }

                        // Bell and experience rewards go into the save data and the top menu's
                        // bell count only in normal quests.
                        if (_manager._part_battle._saveData.state == Part_Battle.eState.Quest)
                        {
                            _manager._part_battle._saveData.get_bell_enemy += _data._data.reward_bell;
                            _manager._part_battle._saveData.get_exp += _data._data.reward_exp;
                            QuestGetItemData bell = new QuestGetItemData();
                            bell.id = _data._data.reward_bell;
                            bell.type = CommonDefine.Object_Type_Data.Object_Type_Bell;
                            _manager._part_battle._topMenu.AddDispNum(bell);
                        }

                        foreach (var e in _effectList)
                        {
                            e.SetActive(false);
                        }
                        // Waits for the "out" tweens before destroying the unit effect and marking
                        // the enemy disabled.
                        while (NGUITweenUtility.IsPlaying(_tweens, "out"))
                        {
                            yield return 0;
                        }

                        Destroy(transform.GetComponentInChildren<UnitDetailEffect>().gameObject);
                        _isDamaging = false;
                        isEnable_ = false;
                        if(_turnLabel != null)
                        {
                            _turnLabel.enabled = false;
                        }
                        yield break;
                    }
                    else
                    {
                        _isDamaging = false;
                    }
                }
                else
                {
                    _hp_gauge += Mathf.Sign(_data._hp - _hp_gauge) * hp_moveness;
                }
                _gauge.value = _hp_gauge / (float)_data._data.hp;
            }
            // Lowered every frame, including frames with no gauge change pending.
            _poison_reflect -= Time.deltaTime;
            yield return 0;
        }
    }

    /// <summary>
    /// Applies one poison tick through EnemyStateData.PoisonDamage when the enemy is alive and
    /// poisoned. On a connected non-master client in group battle, predicted HP is not updated
    /// here.
    /// </summary>
    public void PoisonDamage()
    {
        if(_data._hp > 0)
        {
            if(_data._poison > 0)
            {
                Sound.Instance.playSe(eSe.b_se37,false,1.0f);		// Monstor damage
                _data.PoisonDamage();

                if((_manager._part_battle._saveData.state == Part_Battle.eState.GroupBattle)
                && PhotonNetwork.isMasterClient == false
                && PhotonNetwork.connected == true)
                {
                    Debug.Log( "this is NOT! master-client." );
                    return;
                }

                _hp_tobe.Value = _data._hp;
            }

        }
    }

    /// <summary>
    /// Restarts the turn-number animation for a new count, stopping any previous one first. At 0
    /// the label grows large and turns red; at 1 it loops a red and yellow flash. At 2 and 3 it
    /// turns yellow at smaller scales; any other count turns it red at normal scale.
    /// </summary>
    private void PlayTurnNumber(int to)
    {
        if (_turn_color_routine != null)
        {
            StopCoroutine(_turn_color_routine);
        }
        switch (to)
        {
            case 0:
                _turn_color_routine = ChangeTurnColor_Routine(_TURN_COLOR_RED,_TURN_SCALE_1,_TIME_TURN_SCALE_SWING_0,_TIME_TURN_COLOR_CHANGE,true);
                break;
            case 1:
                _turn_color_routine = FlashTurnColor_Routine();
                break;
            case 2:
                _turn_color_routine = ChangeTurnColor_Routine(_TURN_COLOR_YELLOW,_TURN_SCALE_2,_TIME_TURN_SCALE_SWING,_TIME_TURN_COLOR_CHANGE,true);
                break;
            case 3:
                _turn_color_routine = ChangeTurnColor_Routine(_TURN_COLOR_YELLOW,_TURN_SCALE_3,_TIME_TURN_SCALE_SWING,_TIME_TURN_COLOR_CHANGE,true);
                break;
            default:
                _turn_color_routine = ChangeTurnColor_Routine(_TURN_COLOR_RED,1.0f,_TIME_TURN_SCALE_SWING,_TIME_TURN_COLOR_CHANGE,true);
                break;
        }
        StartCoroutine(_turn_color_routine);
    }

    /// <summary>
    /// Eases the turn label from its current color and scale to the targets over duration seconds.
    /// Each frame t is the elapsed fraction, e.g. 0.1 s into 0.4 s gives t = 0.25.
    /// </summary>
    private IEnumerator ChangeTurnColor_Routine(Color to_color,float f_to_scale,float swing = 0.2f,float duration = 0.4f,bool sin_func = true)
    {
        float change_time = duration;
        Color from_color = _turnLabel.color;
        Vector3 from_scale = _turn_label_transform.localScale;
        Vector3 to_scale = new Vector3(f_to_scale,f_to_scale,1.0f);

        while(change_time > 0)
        {
            yield return 0;

            change_time -= Time.deltaTime;
            float t = Mathf.Clamp(1 - (change_time / duration), 0, 1);
            
            float color_t = 0.0f;
            if (sin_func)
            {
                // Sine moves the color toward to_color. Cosine runs from 1 to 0, so the color
                // starts at to_color and eases back toward from_color.
                color_t = Mathf.Sin((Mathf.PI / 2) * t);
            }
            else
            {
                color_t = Mathf.Cos((Mathf.PI / 2) * t);
            }            
            _turnLabel.color = Color.Lerp(from_color,to_color,color_t);

            // Adds a bump that peaks at t = 0.5: with swing 0.2 the scale overshoots by 0.2 × the
            // target scale, then settles on the target at t = 1.
            float size_swing = swing * Mathf.Sin(Mathf.PI * t);
            float size_base = Mathf.Sin((Mathf.PI / 2.0f) * t);
            _turn_label_transform.localScale = size_swing * to_scale + Vector3.Lerp(from_scale,to_scale,size_base);
        }
        // Sets the target color at the end even for the cosine curve, whose last frame sits at the
        // starting color.
        _turnLabel.color = to_color;
        _turn_label_transform.localScale = to_scale;
    }

    /// <summary>
    /// Alternates red and yellow at the largest scale in an endless loop; it runs until stopped
    /// through _turn_color_routine.
    /// </summary>
    private IEnumerator FlashTurnColor_Routine()
    {
        while(true)
        {
            yield return StartCoroutine(ChangeTurnColor_Routine(_TURN_COLOR_RED,_TURN_SCALE_1,_TIME_TURN_SCALE_SWING,_TIME_TURN_COLOR_CHANGE,true));
            yield return StartCoroutine(ChangeTurnColor_Routine(_TURN_COLOR_YELLOW,_TURN_SCALE_1,_TIME_TURN_SCALE_SWING,_TIME_TURN_COLOR_CHANGE,false));
        }
    }

    /// <summary>
    /// Adds turns to the count once per action cycle. A shield blocks this and plays the guard
    /// effect and sound instead; in group battle nothing happens. Otherwise it updates the label
    /// and animation, plays the time-seal sound, and starts the time-stop effect if none exists.
    /// </summary>
    public void AddTurn(int turn)
    {
        if (_turn_added == true)
        {
            return;
        }

        //盾中は止まる演出を再生
        if (_shield_turn > 0)
        {
            _manager._part_battle._effectController.play(CommonDefine.Effect.Ef_Guard02, _3dpos, true);
            
            // Stopping the sound first restarts it instead of layering a second copy.
            if(Sound.Instance.isPlayingSe (eSe.b_se40)) {
                Sound.Instance.stopSe (eSe.b_se40);
            }
            Sound.Instance.playSe(eSe.b_se40,false,1.0f);		// guard seal
            return;
        }

        if(_manager._part_battle._saveData.state == Part_Battle.eState.GroupBattle)
        {
            //向こうのミッションでついた場合はターンの情報が無い
            return;
        }

        int v = _currentSkillTurn.Value;
        v += turn;
        _turn_added = true;    
        _turnLabel.text = v.ToString();
        _currentSkillTurn.Value = v;
        PlayTurnNumber(v);
        if(Sound.Instance.isPlayingSe (eSe.b_se39)) {
            Sound.Instance.stopSe (eSe.b_se39);
        }
        Sound.Instance.playSe(eSe.b_se39,false,1.0f);		// time seal
        if (_turn_add_effect_obj == null)
        {
            _turn_add_effect_obj = _manager._part_battle._effectController.play(CommonDefine.Effect.Ef_Time_Stop, _3dpos + 0.5f * Vector3.up, true);
            foreach (var p in _turn_add_effect_obj.GetComponentsInChildren<ParticleSystem>())
            {
                p.enableEmission = true;
            }
        }	
    }

    /// <summary>
    /// Computes one attack's damage against this enemy and queues it. Predicted HP and absorb
    /// element and rate are copied into _data first, since the calculation reads them there; the
    /// rate is a percent turned into a fraction, e.g. 30 becomes 0.3. Predicted HP then drops,
    /// clamped to 0..max, and the attack's poison is tried last.
    /// </summary>
    public Damage PresetDamage(BattleUnitAttackData attack)
    {
        CraneSelecter selecter = _manager._part_battle._selecter;
        _data._hp_tobe = _hp_tobe.Value;
        _data._absorb_elm = _absorb_elm;
        _data._absorb_rate = (((float)_absorb_rate) / 100.0f);
        Damage damage = attack.GetDamageQuantity(_data, -1, selecter.craneHpRate, selecter._leaderSkills, selecter._craneSkill);
        if(damage.add_fever > 0) {
            selecter.AddFever(damage.add_fever);
        }
        _presetDamages.Add(damage);
        // A connected non-master client in group battle queues the hit but leaves predicted HP
        // unchanged.
        if((_manager._part_battle._saveData.state == Part_Battle.eState.GroupBattle)
        && PhotonNetwork.isMasterClient == false
        && PhotonNetwork.connected == true)
        {
            Debug.Log( "this is NOT! master-client." );
        }
        else
        {
            _hp_tobe.Value = Mathf.Clamp(_hp_tobe.Value - damage.damage, 0, _data._data.hp);
        }

        setPoison(attack._poison);

        return damage;
    }

    /// <summary>
    /// Tries to poison the enemy and returns whether it did. It refuses an amount of 0 or less, and
    /// refuses while _data._poison is 0 or above. Only a negative value, such as the -1 set by
    /// SetShieldSkill, lets new poison in.
    /// </summary>
    public bool setPoison(int poison_damage)
    {
        //毒が0はもらえない
        if(poison_damage <= 0)
        {
            return false;
        }

        //既に毒を持っている
        if(_data._poison >= 0)
        {
            return false;
        }

        //盾中は止まる演出を再生
        if (_shield_turn > 0 && _poison_reflect <= 0)
        {
            _manager._part_battle._effectController.play(CommonDefine.Effect.Ef_Guard02, _3dpos, true);
            
            if(Sound.Instance.isPlayingSe (eSe.b_se40)) {
                Sound.Instance.stopSe (eSe.b_se40);
            }
            Sound.Instance.playSe(eSe.b_se40,false,1.0f);		// guard seal
            _poison_reflect = 6.0f;
            return false;
        }
        
        _data._poison = poison_damage;
        // Listed in _effectList so it is hidden on defeat, and kept in _poison_eff_obj so
        // SetShieldSkill can remove it.
        _poison_eff_obj = _manager._part_battle._effectController.play(CommonDefine.Effect.Ef_Poison, _3dpos, true);
        _effectList.Add(_poison_eff_obj);
        
        // Group battle shares the poison amount through the enemy traffic.
        if(_manager._part_battle._saveData.state == Part_Battle.eState.GroupBattle)
        {
            GroupBattleDataManager.instance._this_side._traffic.enemy.poison_damage = poison_damage;
        }
        return true;
    }

    /// <summary>
    /// Shows and applies the oldest queued hit. A positive amount plays the damage tween and a
    /// popup above the enemy; a negative amount starts Heal with its magnitude. A connected
    /// non-master client in group battle skips the HP change. A combo accepted by
    /// ComboManager.isAdditive adds 0.5 fever outside fever mode, and the combo is shown either
    /// way.
    /// </summary>
    public void DamageDisplay()
    {
        if (_presetDamages.Count <= 0)
        {
            return;
        }

        Damage dm = _presetDamages[0];
        _presetDamages.RemoveAt(0);
        if (dm.damage > 0)
        {
            NGUITweenUtility.Play(_tweens, "damage");
            _isDamaging = true;
            Vector3 pos = _transform.localPosition;
            pos = new Vector3(pos.x, pos.y + _pixelSize.y * 0.5f, pos.z);
            Vector2 randomRange = new Vector3(50, 20);
            // Popup colors follow element numbers shifted by one, e.g. element 1 uses the first
            // color; Element_None uses the crane damage color.
            PopUpCountColor.eColor col = (PopUpCountColor.eColor)((int)dm.element - 1);
            if (dm.element == CommonDefine.Element.Element_None)
            {
                col = PopUpCountColor.eColor.PopUpColor_DamageCrane;
            }
            _manager._part_battle._popupNumbers.PlayEnemy(col, pos, randomRange, dm.damage_before, dm.damage, false,0);
        }
        else if(dm.damage < 0)
        {
            StartCoroutine(Heal(-dm.damage));
        }

        if((_manager._part_battle._saveData.state == Part_Battle.eState.GroupBattle)
        && PhotonNetwork.isMasterClient == false
        && PhotonNetwork.connected == true)
        {
            Debug.Log( "this is NOT! master-client." );
        }
        else
        {
            _data._hp = Mathf.Clamp(_data._hp - dm.damage, 0, _data._data.hp);
        }
        if (ComboManager.isAdditive(dm.combo) && _manager._part_battle._codedData.is_fever == false)
        {
            _manager._part_battle._selecter.AddFever(0.5f);
        }
        _manager._part_battle._comboManager.DispCombo(_transform.localPosition.x, CommonDefine.Unit_Size.Unit_Size_S, dm.combo);
    }

    /// <summary>
    /// Applies damage outside the queue with sound and popup, and returns whether real HP is still
    /// above 0. Zero or negative damage changes nothing and returns true. Only _data._hp changes
    /// here; _hp_tobe is left as it is.
    /// </summary>
    public bool DamageEnemyDirect(int attack)
    {
        if (attack > 0)
        {
            Sound.Instance.playSe(eSe.b_se37,false,1.0f);		// Monstor damage
            NGUITweenUtility.Play(_tweens, "damage");
            _isDamaging = true;
            Vector3 pos = _transform.localPosition;
            pos = new Vector3(pos.x, pos.y + _pixelSize.y * 0.5f, pos.z);
            Vector2 randomRange = new Vector3(50, 50);
            _manager._part_battle._popupNumbers.popUpPlay(PopUpCountColor.eColor.PopUpColor_DamageCrane, pos, randomRange, attack, false,0);

            if((_manager._part_battle._saveData.state == Part_Battle.eState.GroupBattle)
            && PhotonNetwork.isMasterClient == false
            && PhotonNetwork.connected == true)
            {
                Debug.Log( "this is NOT! master-client." );
                return (_data._hp > 0);
            }
            _data._hp = Mathf.Clamp(_data._hp - attack, 0, _data._data.hp);
            return (_data._hp > 0);
        }
        return true;
    }

    /// <summary>
    /// Applies damage from another group battle participant, only in group battle and only on the
    /// master or offline; real and predicted HP both drop. For a positive hit with an element, the
    /// sound and effect are offset from the first element's, e.g. element 1 uses b_se11 and
    /// Ef_Fire, element 2 the next entry of each.
    /// </summary>
    public void Damage_GroupBattleFriend(int attack, int element, Vector3 disp_pos)
    {
        if(_manager._part_battle._saveData.state == Part_Battle.eState.GroupBattle)
        {
            if(PhotonNetwork.isMasterClient == true
            || PhotonNetwork.connected == false)
            {
                NGUITweenUtility.Play(_tweens, "damage");
                _isDamaging = true;
                _data._hp = Mathf.Clamp(_data._hp - attack, 0, _data._data.hp);
                _hp_tobe.Value = _data._hp;

                if(attack > 0 && element > 0)
                {
                    Sound sound_inst = Sound.Instance;
                    eSe se_index = eSe.b_se11 + (element - 1);
                    if(sound_inst.isPlayingSe(se_index))
                    {
                        sound_inst.stopSe(se_index);
                    }
                    sound_inst.playSe(se_index, false,1.0f);

                    _manager._effects.play((CommonDefine.Effect)((int)CommonDefine.Effect.Ef_Fire + (element - 1)), disp_pos,true);
                }
            }
        }
    }

    /// <summary>
    /// Stores the pause flag that Heal and the group battle countdown read. Outside group battle it
    /// also pauses the tweens and later resumes the exact set that Pause returned.
    /// </summary>
    public void SetPause(bool isPause)
    {
        _is_pause = isPause;

        //GB
        if(_manager._part_battle._saveData.state == Part_Battle.eState.GroupBattle)
        {
            return;
        }

        if (_is_pause)
        {
            _pauseTweens = NGUITweenUtility.Pause(_tweens);
        }
        else
        {
            NGUITweenUtility.Resume(_pauseTweens);
        }
    }

    /// <summary>
    /// Only enemies with predicted HP above 0 pass their index and the sight's current state to the
    /// manager.
    /// </summary>
    public void SetTarget()
    {
        if (_hp_tobe.Value > 0)
        {
            _manager.SetTarget(_index, _targetSight.activeSelf);
        }
    }

    public void SetSight(bool isSet)
    {
        _targetSight.SetActive(isSet);

    }
    /// <summary>
    /// Runs the enemy's next action. It clears the added-turn state and its effect and advances the
    /// round. It then takes the first pattern in list order whose use limit isn't reached (limit 0
    /// means no limit) and whose condition holds, recording that pattern's use count and id. With
    /// no match, action 1 runs.
    /// </summary>
    public IEnumerator PlayAction()
    {
        _turn_added = false;
        if (_turn_add_effect_obj != null)
        {
            foreach (var p in _turn_add_effect_obj.GetComponentsInChildren<ParticleSystem>())
            {
                p.enableEmission = false;
            }
            _turn_add_effect_obj = null;
        }

        _round++;

        int action_id = 0;
        for (int i = 0; i < _data._ptns.Count; ++i)
        {
            EnemyStateData.ActionPtn ptn = _data._ptns[i];
            if (ptn.condition.action_time == 0 || ptn.actionTime < ptn.condition.action_time)
            {
                switch ((CommonDefine.Enemy_Condition_Type)ptn.condition.enemy_condition_type)
                {
                    case CommonDefine.Enemy_Condition_Type.Enemy_Condition_None:
                        action_id = ptn.action.id;
                        break;
                    case CommonDefine.Enemy_Condition_Type.Enemy_Condition_Under_Enmy_Hp:
                        // HP condition in percent, e.g. value 30 matches 250 of 1000 HP, since
                        // 0.25 < 0.30.
                        if (((float)_data._hp / (float)_data._data.hp) < ptn.condition.condition_value / 100.0f)
                        {
                            action_id = ptn.action.id;
                        }
                        break;
                    case CommonDefine.Enemy_Condition_Type.Enemy_Condition_At_Turn:
                        // Matches every condition_value rounds, e.g. 3 matches rounds 3, 6 and 9.
                        if (_round % ptn.condition.condition_value == 0)
                        {
                            action_id = ptn.action.id;
                        }
                        break;

                    case CommonDefine.Enemy_Condition_Type.Enemy_Condition_At_Next_Action:
                        // Chains this pattern right after the pattern whose id ran last.
                        if (ptn.condition.condition_value == _old_action_ptn_id)
                        {
                            action_id = ptn.action.id;
                        }
                        break;
                }
            }
            if (action_id > 0)
            {
                ptn.actionTime++;
                _old_action_ptn_id = ptn.id;

                break;
            }
        }

        if (action_id == 0)
        {
            action_id = 1;
        }

        yield return StartCoroutine(EnemyActionBase.GetAction(action_id, this).Action());
    }

    /// <summary>
    /// Runs the first-attack pattern once, if one exists and predicted HP is above 0; its use count
    /// blocks a second run, also after a restore.
    /// </summary>
    public IEnumerator FirstAttack()
    {
        EnemyStateData.ActionPtn fptn = _data._ptns.Find(a => a.condition.enemy_condition_type == (int)CommonDefine.Enemy_Condition_Type.Enemy_Condition_First_Attack);
        
        if(fptn == null)
        {
            yield break;
        }
        if (_hp_tobe.Value <= 0)
        {
            yield break;
        }

        if(fptn.actionTime == 0)
        {
            fptn.actionTime++;
            _old_action_ptn_id = fptn.id;
            yield return StartCoroutine(EnemyActionBase.GetAction(fptn.action.id, this).Action());
        }
    }

    /// <summary>
    /// Captures resume state. HP is the predicted value, so damage that is queued but not yet shown
    /// is kept, and action_times follows pattern order as Initialize reads it back.
    /// </summary>
    public EnemySaveData getSaveData()
    {
        EnemySaveData data = new EnemySaveData();

        //HP
        data.hp = _hp_tobe.Value;

        //アクションの状態
        for(int i = 0;i < _data._ptns.Count;++ i)
        {
            data.action_times.Add(_data._ptns[i].actionTime);
        }

        //ターン
        data.rest_turn = _currentSkillTurn.Value;

        data.turn_added = _turn_added;

        data.round = _round;

        data.poison_damage = _data._poison;

        data.shield_turn = _shield_turn;

        data.absorb_turn = _absorb_turn;
        data.absorb_elm = _absorb_elm;
        data.absorb_rate = _absorb_rate;

        return data;
    }

    /// <summary>
    /// Shows the poison effect for an enemy that starts poisoned, e.g. after a restore, since
    /// Initialize only copies the amount.
    /// </summary>
    public void firstPoisonCheck()
    {
        if(_data._hp > 0 && _data._poison > 0)
        {
            _poison_eff_obj = _manager._part_battle._effectController.play(CommonDefine.Effect.Ef_Poison, _3dpos, true);
            _effectList.Add(_poison_eff_obj);
        }
    }

    /// <summary>
    /// Releases both EntangledInt values, which are null if Initialize never created them.
    /// </summary>
    void OnDestroy()
    {
        if (_hp_tobe != null)
        {
            _hp_tobe.Delete();
        }
        if (_currentSkillTurn != null)
        {
            _currentSkillTurn.Delete();
        }
    }

    /// <summary>
    /// Swaps to the grayscale shader and pauses tweens; RevirtGrayscale restores the shader and
    /// tweens but not the label color set here.
    /// </summary>
    public void SetGrayscale()
    {
        _texture.shader = _gray_shader;
        SetPause(true);
        _turnLabel.color = Color.white;
    }

    public void RevirtGrayscale()
    {
        _texture.shader = _normal_shader;
        SetPause(false);
    }
#region for GroupBattle

    /// <summary>
    /// Group battle action loop. A connected non-master client follows the master each frame: it
    /// copies the published countdown and round, finds the pattern whose published use count grew,
    /// and plays that action. The master or an offline client counts down while unpaused, publishes
    /// the rest time, plays the action, applies poison and lowers shield and absorb by one. It ends
    /// once hp_real or the enemy's curr_hp in the traffic is 0 or less.
    /// </summary>
    public IEnumerator Turn_GroupBattle()
    {
        GroupBattleDataManager gbdm = GroupBattleDataManager.instance;

        float rest_time = -1.0f;

        while(true)
        {
            if(PhotonNetwork.isMasterClient == false && PhotonNetwork.connected == true)
            {
                GroupBattleTraffic_Enemy enemy_traffic = gbdm._this_side._traffic.enemy;
                rest_time = enemy_traffic.next_action_rest_time;

                setRestTime_GroupBattle(rest_time);

                //round,action_time,old_action_ptn
                _round = enemy_traffic.round;
                if(enemy_traffic.old_action_ptn_list.Count > 0)
                {
                    _old_action_ptn_id = enemy_traffic.old_action_ptn_list[enemy_traffic.old_action_ptn_list.Count - 1];
                }

                //アクション条件をMasterから持ってくる
                int action_id = -1;
                foreach (EnemyStateData.ActionPtn_GroupBattle ptn in _data._ptns_groupbattle)
                {
                    // Counts how often the master has used this pattern; a count that differs from
                    // the local one means the master just ran it, and the local count is synced
                    // either way.
                    int used_action_ptn_num = enemy_traffic.old_action_ptn_list.FindAll( a => {
                                                                            return (a == ptn.id);
                                                                            }).Count;
                    if (used_action_ptn_num != ptn.actionTime)
                    {
                        action_id = ptn.action.id;
                    }
                    ptn.actionTime = used_action_ptn_num;
                }

                if(action_id > 0)
                {
                    setRestTime_GroupBattle(0);

                    StartCoroutine(setAttackIcon_GroupBattle(true));
                    yield return StartCoroutine(EnemyActionBase.GetAction_GroupBattle(action_id, this).Action());
                    StartCoroutine(setAttackIcon_GroupBattle(false));

                    SetShieldSkill(Mathf.Max(0, _shield_turn - 1));
                    SetAbsorbSkill(Mathf.Max(0, _absorb_turn - 1), _absorb_elm, _absorb_rate);
                    _data._absorb_elm = _absorb_elm;
                    _data._absorb_rate = ((float)_absorb_rate) / 100.0f;
                }

                yield return 0;
            }
            else
            if(PhotonNetwork.isMasterClient == true || PhotonNetwork.connected == false)
            {
                // A negative rest time starts a new countdown; the loop below always exits with
                // rest_time under 0, so each pass restarts from _data._group_battle_turn.
                if(rest_time < 0.0f)
                {
                    rest_time = _data._group_battle_turn;
                }

                while(rest_time >= 0)
                {
                    if(gbdm._this_side._traffic.hp_real <= 0 || gbdm._this_side._traffic.enemy.curr_hp <= 0)
                    {
                        yield break;
                    }

                    gbdm._this_side._traffic.enemy.next_action_rest_time = rest_time;

                    // A frame passes between publishing and decrementing, so the traffic holds the
                    // value from before this frame's decrease.
                    yield return 0;

                    if(_is_pause == false)
                    {
                        rest_time -= Time.deltaTime;

                        setRestTime_GroupBattle(rest_time);
                    }
                }

                gbdm._this_side._traffic.enemy.next_action_rest_time = 0.0f;

                if(gbdm._this_side._traffic.hp_real <= 0 || gbdm._this_side._traffic.enemy.curr_hp <= 0)
                {
                    yield break;
                }

                StartCoroutine(setAttackIcon_GroupBattle(true));

                yield return StartCoroutine(PlayAction_GroupBattle());

                PoisonDamage();
                StartCoroutine(setAttackIcon_GroupBattle(false));

                SetShieldSkill(Mathf.Max(0, _shield_turn - 1));
                SetAbsorbSkill(Mathf.Max(0, _absorb_turn - 1), _absorb_elm, _absorb_rate);
                _data._absorb_elm = _absorb_elm;
                _data._absorb_rate = ((float)_absorb_rate) / 100.0f;
            }
        }
    }

    /// <summary>
    /// Moves the attack-time slider toward the elapsed fraction. When the target is higher it
    /// closes 10% of the gap per call; otherwise it snaps. E.g. a 10 s turn with 4 s left gives a
    /// target of 0.6, and from 0.5 the slider moves to 0.51.
    /// </summary>
    private void setRestTime_GroupBattle(float resttime)
    {
        float current_time = _groupbattle_attack_time.value;

        float to_time = 1.0f - (resttime / _data._group_battle_turn);

        if(current_time < to_time)
        {
            _groupbattle_attack_time.value += 0.1f * (to_time - current_time);
        }
        else
        {
            _groupbattle_attack_time.value = to_time;
        }
    }

    /// <summary>
    /// Waits for any running icon tween first so "in" and "out" never overlap, then either shows
    /// the icon and plays "in", or plays "out" and hides it.
    /// </summary>
    private IEnumerator setAttackIcon_GroupBattle( bool start )
    {
        while(NGUITweenUtility.IsPlaying(_groupbattle_attack_icons))
        {
            yield return 0;
        }

        if(start == true)
        {
            _groupbattle_attack_sprite.enabled = true;

            NGUITweenUtility.Play(_groupbattle_attack_icons, "in");
            while (NGUITweenUtility.IsPlaying(_groupbattle_attack_icons))
            {
                yield return null;
            }
        }
        else
        {
            NGUITweenUtility.Play(_groupbattle_attack_icons, "out");
            while (NGUITweenUtility.IsPlaying(_groupbattle_attack_icons))
            {
                yield return null;
            }

            _groupbattle_attack_sprite.enabled = false;
        }
    }

    /// <summary>
    /// Uses the same pattern selection as PlayAction, over the group battle patterns. On the master
    /// or offline it also publishes the round and each chosen pattern id, which non-master clients
    /// count in Turn_GroupBattle.
    /// </summary>
    private IEnumerator PlayAction_GroupBattle()
    {
        _turn_added = false;
        if (_turn_add_effect_obj != null)
        {
            foreach (var p in _turn_add_effect_obj.GetComponentsInChildren<ParticleSystem>())
            {
                p.enableEmission = false;
            }
            _turn_add_effect_obj = null;
        }

        _round++;

        if(PhotonNetwork.isMasterClient == true || PhotonNetwork.connected == false)
        {
            GroupBattleDataManager.instance._this_side._traffic.enemy.round = _round;
        }

        int action_id = 0;
        for (int i = 0; i < _data._ptns_groupbattle.Count; ++i)
        {
            EnemyStateData.ActionPtn_GroupBattle ptn = _data._ptns_groupbattle[i];
            if (ptn.condition.action_time == 0 || ptn.actionTime < ptn.condition.action_time)
            {
                switch ((CommonDefine.Enemy_Condition_Type)ptn.condition.enemy_condition_type)
                {
                    case CommonDefine.Enemy_Condition_Type.Enemy_Condition_None:
                        action_id = ptn.action.id;
                        break;
                    case CommonDefine.Enemy_Condition_Type.Enemy_Condition_Under_Enmy_Hp:
                        if (((float)_data._hp / (float)_data._data.hp) < ptn.condition.condition_value / 100.0f)
                        {
                            action_id = ptn.action.id;
                        }
                        break;
                    case CommonDefine.Enemy_Condition_Type.Enemy_Condition_At_Turn:
                        if (_round % ptn.condition.condition_value == 0)
                        {
                            action_id = ptn.action.id;
                        }
                        break;

                    case CommonDefine.Enemy_Condition_Type.Enemy_Condition_At_Next_Action:
                        if (ptn.condition.condition_value == _old_action_ptn_id)
                        {
                            action_id = ptn.action.id;
                        }
                        break;
                }
            }
            if (action_id > 0)
            {
                ptn.actionTime++;
                _old_action_ptn_id = ptn.id;
                if(PhotonNetwork.isMasterClient == true || PhotonNetwork.connected == false)
                {
                    GroupBattleDataManager.instance._this_side._traffic.enemy.old_action_ptn_list.Add(ptn.id);
                }

                break;
            }
        }

        if (action_id == 0)
        {
            action_id = 1;
        }

        yield return StartCoroutine(EnemyActionBase.GetAction_GroupBattle(action_id, this).Action());
    }
#endregion
    /// <summary>
    /// Heals after a 0.5 s pause-aware delay, doing nothing when predicted HP is 0 or less. HP
    /// becomes the predicted HP captured at the start plus heal, clamped to max (e.g. 800 + 300
    /// with 1000 max gives 1000), and predicted HP is synced to it. It returns only after the
    /// healing effect object deactivates.
    /// </summary>
    public IEnumerator Heal(int heal)
    {
        int current_hp_tobe = _hp_tobe.Value;
        if (current_hp_tobe <= 0)
        {
            yield break;
        }

        if (Sound.Instance.isPlayingSe(eSe.b_se29)) {
            Sound.Instance.stopSe(eSe.b_se29);
        }
        Sound.Instance.playSe(eSe.b_se29,false,1.0f);		// heal
        GameObject eff_obj = _manager._effects.play2D(CommonDefine.Effect.Ef_Healing01, _3dpos,false,true);

        float wait = 0.5f;
        while(wait > 0)
        {
            yield return 0;
            if(_is_pause == false)
            {
                wait -= Time.deltaTime;
            }
        }

        _data._hp = Mathf.Clamp(current_hp_tobe + heal, 0, _data._data.hp);
        _hp_tobe.Value = _data._hp;

        Vector3 enemyNguiPos = _transform.localPosition;
        enemyNguiPos = new Vector3(enemyNguiPos.x, enemyNguiPos.y + (_pixelSize.y * 0.5f), enemyNguiPos.z);
        Vector2 randomRange = new Vector3(50, 50);
        _manager._part_battle._popupNumbers.popUpPlay(PopUpCountColor.eColor.PopUpColor_Heal, enemyNguiPos, randomRange, heal, true,0);

        //一応、再生が終わるまでここで待たせる
        while(eff_obj.activeSelf)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Sets the shield's remaining turns and updates the shared skill icon, which is created under
    /// "Skill_pos" on first use. It does nothing while absorb is active or when the count is
    /// unchanged. Starting a shield shows the icon; changing an active shield clears poison to -1,
    /// hides its effect, and counts the icon down.
    /// </summary>
    public void SetShieldSkill(int turn_to_disp)
    {
        if(_absorb_turn > 0)
        {
            //吸収が入っている場合は動作しない。
            return;
        }

        if(_shield_turn == turn_to_disp)
        {
            return;
        }
        
        if(_skill_icon == null)
        {
            GameObject icon_res = _manager._part_battle._mainPanel._skillIcons._iconObj;
            GameObject icon_work = Instantiate(icon_res) as GameObject;
            Transform icon_trans = icon_work.transform;
            icon_trans.parent = _transform.FindChild("Skill_pos");
            icon_trans.localScale = Vector3.one;

            _skill_icon = icon_work.GetComponent<UIBattleSkillIconController>();
            _skill_icon.Initialize();
        }

        if(_shield_turn <= 0)
        {
            _skill_icon.SetIcon(turn_to_disp,Vector3.zero,UIBattleSkillIconManager.eSkillIcon.icon_debuff, true, false);
        }
        else
        {
            _data._poison = -1;
            if(_poison_eff_obj && _effectList.Remove(_poison_eff_obj))
            {
                _poison_eff_obj.SetActive(false);
            }
            if(_manager._part_battle._saveData.state == Part_Battle.eState.GroupBattle)
            {
                GroupBattleDataManager.instance._this_side._traffic.enemy.poison_damage = 0;
            }

            _skill_icon.CountToTurn(turn_to_disp);
        }

        _shield_turn = turn_to_disp;
    }

    /// <summary>
    /// Sets absorb turns, element and rate. It is skipped while a shield is active, when the turns
    /// are unchanged, or when element or rate is 0 or less. A new or different element picks the
    /// icon offset from the fire icon by element minus one; otherwise the icon counts down. At 0
    /// turns, element and rate reset to 0.
    /// </summary>
    public void SetAbsorbSkill(int turn_to_disp, int absorb_elm, int absorb_rate)
    {
        if(_shield_turn > 0)
        {
            //盾が入っている場合は動作しない。
            return;
        }
        if(_absorb_turn == turn_to_disp || absorb_elm <= 0 || absorb_rate <= 0)
        {
            return;
        }
        
        if(_skill_icon == null)
        {
            GameObject icon_res = _manager._part_battle._mainPanel._skillIcons._iconObj;
            GameObject icon_work = Instantiate(icon_res) as GameObject;
            Transform icon_trans = icon_work.transform;
            icon_trans.parent = _transform.FindChild("Skill_pos");
            icon_trans.localScale = Vector3.one;

            _skill_icon = icon_work.GetComponent<UIBattleSkillIconController>();
            _skill_icon.Initialize();
        }

        if(_absorb_turn <= 0 || _absorb_elm != absorb_elm)
        {
            _skill_icon.SetIcon(turn_to_disp,Vector3.zero,UIBattleSkillIconManager.eSkillIcon.icon_element_d_fire + (absorb_elm - 1), true, false);
        }
        else
        {
            _skill_icon.CountToTurn(turn_to_disp);
        }

        _absorb_turn = turn_to_disp;
        _absorb_elm = absorb_elm;
        _absorb_rate = absorb_rate;

        if(_absorb_turn <= 0)
        {
            _absorb_elm = 0;
            _absorb_rate = 0;
        }
    }

    /// <summary>
    /// Result of one hit as computed by PresetDamage; DamageDisplay treats a negative damage as a
    /// heal and passes damage_before to the popup alongside damage.
    /// </summary>
    public class Damage
    {
        public int damage_before;
        public int damage;
        public int combo;

        public CommonDefine.Element element;
        public float add_fever;
        public Damage(int dam, int dam_before, int cmb, CommonDefine.Element elm, float fever)
        {
            damage = dam;
            damage_before = dam_before;
            combo = cmb;
            element = elm;
            add_fever = fever;
        }
    }
}
