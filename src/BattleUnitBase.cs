/*
 * A Unity component for a unit in a crane-style battle. It is wired by Initialize to the normal or
 * fever BattleUnitController that SetTargets stored, and it lives in a box until thrown. While
 * _isOnBox is set, Update eases its scale toward _tobeScale and fires the box callbacks. Trigger
 * contacts with the crane keep _isOnCrane true for a short time. PresetDamage must run before
 * ThrowCoroutine, because it chooses _attack and _skillOn and fills _attackPos and _damage_list.
 * ThrowCoroutine then flies the unit through FigureThrow, reports the result, and either deletes
 * the unit or queues it for FigurePopUp to raise back into the box.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Subclasses hook in through _Initialize, _Update, _Powerup, _OnTriggerStay2D and
/// _OnCollisionStay2D, and may override Initialize, FigureThrow and FigurePopUp.
/// </summary>
public class BattleUnitBase : MonoBehaviour {
  // 変数定義 ////////////////////////////////////
  
  public Rigidbody2D _rigidbody2d { get; set; }
  public Transform _transform { get; set; }

  public Renderer _renderer { get; set; }
  public Collider2D[] _colliders { get; set; }

  /// <summary>
  /// Set only in Initialize, so eSize reads null data until Initialize has run.
  /// </summary>
  public UnitData _unitData { get; private set; }

  /// <summary>
  /// Key used with the connection manager in CollisionWithChainBall and RemoveConnection.
  /// </summary>
  public int _index { get; private set; }

  /// <summary>
  /// -1 means the unit is in no chain; Initialize and RemoveConnection reset it to -1.
  /// </summary>
  public int _chainId { get; set; }
  public int _chainOrder { get; set; }

  /// <summary>
  /// Three masses work together: _baseMass is the scaled data mass, _change_base_mass is the target
  /// that ChangeMass() falls back to, and _mass is what the rigidbody currently has. IsChangedMass
  /// is true while a temporary mass such as the 25 used in FigurePopUp is applied.
  /// </summary>
  public float _baseMass { get; set; }
  public float _change_base_mass {get; private set;}
  public float _mass { get; private set;}
  
  public int _connectedIdx { get; set; }
  public CommonDefine.Unit_Size eSize { get{ return _unitData.size_; } }
  
  public Color _flashColor { get; set; }
  public Color _stateColor { get; set; }
  public Vector3 _tobeScale { get; set; }
  /// <summary>
  /// Turn counter for catch point display; the points show only while it is above zero, and
  /// CountTurn can drive it below zero.
  /// </summary>
  public int _catchpoint_disp_turn { get; private set; }
  
  public bool _isFlying { get; set; }
  public bool _isInitialized { get; private set; }
  public bool _isInitialAppeared { get; private set; }
  public bool _isInThrowRoutin { get; set; }
  public bool _isOnCrane{ get{ return (_isOnCraneTime > 0); } }
  /// <summary>
  /// Refreshed to _COLLISION_TIME (0.05) on each CatchCollision contact and lowered in Update by at
  /// most 0.020000001 per frame. It therefore stays positive for three frames after the last
  /// contact (0.03, 0.01, then below zero). ThrowCoroutine sets it to -1 to clear the crane state
  /// at once.
  /// </summary>
  private float _isOnCraneTime = 0 ;
  public bool _isToThrow {get; set;}
  public bool _isCatchable { get; private set; }
  public bool _SelfCatchable { get; set; }
  public bool _isOnBox { get; private set; }
  /// <summary>
  /// Goes from 1 down to 0 over a flight in FigureThrow and is reset to 0 afterwards.
  /// </summary>
  public float _flying_rest_rate { get; private set; }
  public int _flying_order { get; private set; }
  public bool _reach_end { get; set; }
  public bool _istoCounter { get; private set; }
  public int _effective_skill_m_id { get; private set; }
  public int _effective_skill_type { get; private set; }
  public float _initial_pos_x { get; set; }
  public bool _to_enable { get; set; }
  public bool _isPause { get; set; }
  public BattleUnitAttackData _attack { get; private set; }
  public bool CheckForThrow { get{ return _isOnCrane & !_isFlying; } }
  public bool IsChangedMass { get{ return _mass != _change_base_mass; } }
  
  // const
  public const float SAVED_MASS = 0.1f;
  public const float THROW_HEIGHT = 1.7f;
  protected const float COLOSSEUM_THROW_HEIGHT = 4f;
  public const float THROW_TIME_LENGTH = 0.7f;
  public const float COLOSSEUM_THROW_TIME_LENGTH = 1.5f;
  private const float INIT_FALLDOWN_WAIT_Y_POS_TIME_SCALE = 2f;
  /// <summary>
  /// FigurePopUp raises the unit until its local y reaches this value.
  /// </summary>
  private const float _APPEAR_Y = -2.5f;
  /// <summary>
  /// Per-second step along the scale-difference vector that Update uses while the unit is in the
  /// box.
  /// </summary>
  private const float _SCALE_CHANGE_SPEED = 0.5f;
  private const float _CHAIN_POWER = 2f;
  private const float _COLLISION_TIME = 0.05f;
  private const float _POP_UP_SPEED = 1f;
  private const float _MONSTER_SIZE_DOWN_RATE = 0.9f;
  /// <summary>
  /// Every unit except BattleUnitGimmickThrow gets this share of its data mass; for example mass_
  /// 10 gives a _baseMass of 3.
  /// </summary>
  private const float _QUEST_UNIT_WEIGHT = 0.3f;
  private const float _WEIGHTDOWN_BALLED_MASS = 0.1f;
  
  public static readonly Color _UNIT_BASE_COLOR = Color.gray ;
  public static readonly Color _UNIT_WEIGHTDOWN_COLOR = new Color(0.5f, 0.6f, 0.7f) ;
  public static readonly Color _UNIT_CONNECTIVE_COLOR = new Color(0.5f, 0.75f, 0.6f);
  public static readonly Color _UNIT_DARK_COLOR = new Color(0.35f ,0.35f, 0.35f) ;
  private static readonly Color _UNIT_CHARGE_COLOR = new Color(0.7f, 0.7f, 0.7F, 1f);
  private static readonly Color _UNIT_CHARGE_DARK_COLOR = new Color(0.35f ,0.35f, 0.35f, 1f) ;
  
  public static readonly Vector3 _COLOSSEUM_THROW_POS = new Vector3(0, 10f, 38f);
  public static readonly Vector3 _COLOSSEUM_COUNTER_POS = new Vector3(0, 5.5f, 22f);
  
  /// <summary>
  /// Static, so every unit shares them; SetTargets fills them and Initialize copies one into
  /// _manager.
  /// </summary>
  protected static BattleUnitController _normalManager;  
  protected static BattleUnitController _feverManager;
  protected BattleUnitController _manager;
  
  /// <summary>
  /// _joint is added disabled in Initialize and used for chain links. _skillJoint is created only
  /// in OnTriggerStay2D for a self-catchable unit and is destroyed by ChekCatchPoint.
  /// </summary>
  private SpringJoint2D _joint;
  private SpringJoint2D _skillJoint;
  
  public int _slot_id;
  private UnitCatchPoint[] _catcher;
  /// <summary>
  /// This unit's half of a chain link distance; SetConnection adds both units' values.
  /// </summary>
  protected float _jointLength;
  
  private Color _oldFlashColor;
  private Color _oldStateColor;
  
  protected Vector3 _attackPos;

  protected Vector3 _counter_pos;

  private float _base_scale = 1f;
  
  /// <summary>
  /// -1 means no limit; a positive value counts down once per throw, and the unit is deleted when
  /// it reaches 0.
  /// </summary>
  public int _rest_avairable_turn = -1;
  
  protected bool _istoActive = true;
  
  private bool _skillOn;
  
  public int throw_item_id = 0;
  protected bool _is_item_for_box = false;

  /// <summary>
  /// Snapshot taken by SetPause(true) and restored by SetPause(false).
  /// </summary>
  private Vector3 _pausePos;
  private Vector2 _pauseVel;
  private bool _pauseIsKinematic;

  public BattleUnitAttackData _normalAttack;
  /// <summary>
  /// PresetDamage uses this instead of _normalAttack when the skill manager reports the skill
  /// fired.
  /// </summary>
  public BattleUnitAttackData _skillAttack;
  
  /// <summary>
  /// Listener lists; AddOnThrown and AddOnBox skip duplicates, so each delegate runs once per
  /// event.
  /// </summary>
  List<OnUnitEvent> _onThrown = new List<OnUnitEvent>();
  List<OnUnitEvent> _onBox = new List<OnUnitEvent>();
  /// <summary>
  /// Filled by PresetDamage and read by SendGroupBattleData, so PresetDamage must come first.
  /// </summary>
  private List<EnemyMonstor.Damage> _damage_list = new List<EnemyMonstor.Damage>();
  
  public delegate void OnUnitEvent(BattleUnitBase bub);
  
  private void Awake(){
    _initial_pos_x = transform.position.x;
  }

  /// <summary>
  /// Must run for a mode before any unit of that mode is initialized, because Initialize
  /// dereferences the chosen manager.
  /// </summary>
  public static void SetTargets(BattleUnitController manager, bool isFever)
  {
    if(isFever == false)
    {
      _normalManager = manager;
	}
	else
	{
	  _feverManager = manager;
    }
  }

  /// <summary>
  /// Coroutine that sets up data, physics, tag, layer, joint and catch points, then waits for skill
  /// registration. Unless fromSelf is true, it leaves the object inactive.
  /// </summary>
  public virtual IEnumerator Initialize(UnitData unitData, int index, int same_index, bool isFever, bool fromSelf = false) {
  	_unitData = unitData;
  	// The effect is derived by subtracting one from the element id and casting the result to
  	// CommonDefine.Effect.
  	_normalAttack = new BattleUnitAttackData((int)_unitData.attackPower_, _unitData.elementId_, _unitData.tribal_, _unitData.size_, (CommonDefine.Effect)((int)_unitData.elementId_ - 1), isFever);

  	_rigidbody2d = GetComponentInChildren<Rigidbody2D>();
    _transform = transform;
    _renderer = GetComponent<SpriteRenderer>();
  	_colliders = GetComponents<Collider2D>();

    _manager = isFever? _feverManager:_normalManager;
    Utility.setParent(gameObject, _manager.transform, false);
    
  	
  	// Monsters are drawn at 0.9 of their data scale.
  	if(this is BattleUnitMonstor){
  	  _base_scale = _MONSTER_SIZE_DOWN_RATE;
  	}

    if(unitData.scale_ != 0f){
      // Example: a monster with scale_ 1.2 gets localScale 1.08, while _tobeScale below stays 1.2
      // because the base factor is divided out. With scale_ 0 the prefab scale is kept.
      _transform.localScale = _base_scale * new Vector3(unitData.scale_, unitData.scale_, unitData.scale_);
    }
    
    
    _tobeScale = (1/_base_scale) * _transform.localScale;
    
    if (this is BattleUnitGimmickThrow)
    {
      _baseMass = unitData.mass_ ;
    }
    else
    {
      _baseMass = _QUEST_UNIT_WEIGHT * unitData.mass_ ;
    }

    _change_base_mass = _baseMass;
    _mass = _baseMass;
    _rigidbody2d.mass = _mass;

    var gameobject = gameObject ;
    // Chain units keep their tag; any other unit is tagged "Units".
    if(gameobject.tag != "ChainUnit")
    {
      gameobject.tag = "Units";
    }
    // Gimmick layers are kept; every other unit is moved to the fever or normal battle layer.
    if (gameobject.layer != LayerMask.NameToLayer("Gimmick") &&  
       gameobject.layer != LayerMask.NameToLayer("GimmickLimitUnitPop") && 
       gameobject.layer != LayerMask.NameToLayer("GimmickDummyColider")
    )
    {
      gameObject.layer = LayerMask.NameToLayer(isFever ? "BattleFever" : "Battle");
    }

    if (_renderer != null)
    {
      _renderer.sortingLayerName = "Figure";
      // Draw order follows the unit id within the Figure sorting layer.
      _renderer.sortingOrder = _unitData.unitId_ ;
    }
    
    _isInitialAppeared = false;
    
    _isFlying = false;

    _joint = gameObject.AddComponent<SpringJoint2D>();
    _joint.enabled = false;
    
    _catcher = GetComponentsInChildren<UnitCatchPoint>();
    if(_catcher != null) {
    	foreach(UnitCatchPoint uc in _catcher) { 
    		uc.Initialize(_manager._part_battle._effectController, this, _manager._part_battle._mainPanel._catchInfo, _manager._part_battle._selecter);
    	}
  	}
  	
    _index = index;
    _chainId = -1;
    _chainOrder = -1;
    _connectedIdx = -1;
    _slot_id = same_index;

    if(_manager._skillManager != null) {
    	// Waits for skill registration before colors are set and the rest of setup runs.
    	yield return StartCoroutine(_manager._skillManager.Resister(_slot_id, _unitData, this));
  	}
    
    _stateColor = _UNIT_BASE_COLOR ;
    _flashColor = _UNIT_CHARGE_COLOR;

    
    // Parked far to the side until InitialAppearPosition places it.
    _transform.localPosition = new Vector3(100f, 0f, 0f);
    
    // Starts at 0.1 × (size enum value + 2), so size value 1 gives 0.3. It is then raised to half
    // the smaller box side or half a circle radius if either is larger.
    _jointLength = 0.1f * ((int)_unitData.size_ + 2);
    foreach(Collider2D col in _colliders) {
      BoxCollider2D bc = col as BoxCollider2D;
      if(bc != null) {
        _jointLength = Mathf.Max(_jointLength, Mathf.Min(bc.size.x/2, bc.size.y/2));
      }
      CircleCollider2D cc = col as CircleCollider2D;
      if(cc != null) {
        _jointLength = Mathf.Max(_jointLength, cc.radius/2);
      }
    }
    
    _flying_order = -1 ;
    
    _Initialize();
    
    _isInitialized = true ;

    if(fromSelf == false) {
      gameObject.SetActive(false);
    }

    _to_enable = true;
  }

  
  /// <summary>
  /// Puts the unit in the box at z 0. With stop true, the rigidbody and colliders are left as they
  /// are.
  /// </summary>
  public void InitialAppearPosition(Vector3 initLocalPos, bool stop = false) {
    initLocalPos.z = 0f;
    _transform.localPosition = initLocalPos ;
    if(!stop) {
      _rigidbody2d.isKinematic = false;
      // Gives an initial downward speed of 1 so the unit settles.
      _rigidbody2d.velocity = - Vector2.up;
      foreach(Collider2D col in _colliders) {
        col.enabled = true;
      }
    }
    if(_renderer is SpriteRenderer) {
      ((SpriteRenderer) _renderer).color = _stateColor;
    }
    _rigidbody2d.WakeUp();
    _isInitialAppeared = true;

    // Enables the box logic in Update.
    _isOnBox = true;
  }

  /// <summary>
  /// Clears box state, marks the unit as flying, and asks the skill manager whether the skill
  /// fires. It then picks the attack and pre-registers the damage with the enemy manager, which
  /// returns the hit list and the target position through out.
  /// </summary>
  public void PresetDamage()
  {
    _isOnBox = false;
    _reach_end = false;
    _isFlying = true;
    _isInThrowRoutin = true ;
    _skillOn = false;
    if(_manager._skillManager != null) {
      _skillOn = _manager._skillManager.Execute(_slot_id, this);
  	}
  	var enemymanager = _normalManager._part_battle._enemyManager ;

    _attack = _normalAttack;
    if(_skillOn) _attack = _skillAttack ;
    
    // A positive value from the leader skills replaces the attack power and reduces the effects to
    // Ef_Counter only. These writes change the attack object selected just above.
    int attack = _normalManager._craneSelecter._leaderSkills.GetModefyAttack(_unitData.unitId_ , (int)_manager._average_attack);
    
    if(attack > 0)
    {
      _attack._attack = attack ;
      _attack._effect.Clear();
      _attack._effect.Add(CommonDefine.Effect.Ef_Counter);
    }
    
    // Enlarged units pass their scale to the attack as a rate.
    if(_tobeScale.x > 1)
    {
      _attack._scale_rate = _tobeScale.x ;
    }
    
    _damage_list = new List<EnemyMonstor.Damage>();
    _damage_list = enemymanager.PresetDamage(out _attackPos, _attack, _attack._spread);    
    
  }
  
  /// <summary>
  /// Runs the whole throw: skill hooks, Colosseum bookkeeping, fever gain, group battle report, the
  /// flight, the thrown callbacks, and then deletion or requeue.
  /// </summary>
  public IEnumerator ThrowCoroutine() {
    if(_manager._skillManager != null) {
      _manager._skillManager.BeforeUnitThrow(_slot_id, this);
  	}
    _isOnBox = false;
    
    if(_manager._part_battle._saveData.state == Part_Battle.eState.Colosseum)
    {
      _reach_end = false;
      _isFlying = true;
      
      // In Colosseum each throw takes a flying order from ColosseumDataManager.
      _flying_order = ColosseumDataManager.instance.getFlyingOrder ;
      
      _effective_skill_m_id = _skillOn ? _unitData.skillId_ : 0;

  	  _effective_skill_type = MasterData.getUnitSkillData(_effective_skill_m_id).skill_type ;
      
      // For unit ids at or above 100001 the skill id is overridden: -2 when the attack is
      // positive, otherwise -1 when chained or when the unit is a bomb.
      if(_unitData.unitId_ >= 100001)
      {
        if(_attack._attack > 0)
        {
          _effective_skill_m_id = -2 ;
        }
        else if (_chainId > 0)
        {
          _effective_skill_m_id = -1 ;
        }
        else if (BattleUnitItem06.isBomb(_unitData.unitId_))
        {
          _effective_skill_m_id = -1 ;
        }        
      }
    }
    _transform.parent = _manager.transform;
    
    _manager._craneSelecter.AddFever(
      _manager._craneSelecter._leaderSkills.GetAdditiveFever(_attack._element, _attack._tribal, _attack._size, _manager._craneSelecter.craneHpRate));
    
  	// Sent before the flight so the group battle report uses the damage list from PresetDamage.
  	SendGroupBattleData();
    yield return StartCoroutine(FigureThrow(_skillOn));
    
    _manager.DisplayEnemyDamage();

    BattleEffect followEffect = GetComponentInChildren<BattleEffect>();
    if(followEffect != null)followEffect.Stop();
      
    if(_manager._skillManager != null) {
      _manager._skillManager.OnUnitThrown(_slot_id, this);
  	}
  	
  	foreach(OnUnitEvent eve in _onThrown)
    {
      eve(this);
    }

    // After landing, the attack traffic entries for this throw are removed by matching the flying
    // order.
    if(_manager._part_battle._saveData.state == Part_Battle.eState.GroupBattle)
    {
      if (GroupBattleDataManager.instance._this_side != null)
      {
        GroupBattleDataManager.instance._this_side._traffic.attack_unit.RemoveAll
          (a => a.flying_order == _flying_order);
      }
    }

    _isOnCraneTime = -1;
    _isToThrow = false;

    
    _isFlying = false;
    _SelfCatchable = false;

    
    // Example: a value of 2 requeues after the first throw (now 1) and deletes after the second
    // (now 0). A value of -1 or 0 always goes back to the pop-up list.
    if(_rest_avairable_turn > 0) {
      _rest_avairable_turn-- ;
      if(_rest_avairable_turn <= 0){
        if(this is BattleUnitLeveledItem){
          ((BattleUnitLeveledItem)this).NoRebirth();
        }
        _manager.DeleteUnit(this);
      }
    }
    else
    {
      _manager.IntoPopupList(this);
    }
    
  }
  
  /// <summary>
  /// Does nothing until Initialize finishes and keeps the body awake every frame.
  /// </summary>
  private void Update() {
    if(_isInitialized == false)
    {
      return;
    }
    _rigidbody2d.WakeUp();
    
    if(_isOnCraneTime > 0)
    {
      // The step is capped so a long frame cannot clear crane contact in one go.
      _isOnCraneTime -= Mathf.Min(Time.deltaTime, 0.020000001f);
    }   


    if(_isOnBox)
    {
      // Moves scale a fixed distance per second and snaps when close to avoid overshoot. Example:
      // shrinking from 1.0 to 0.8 on all axes is a vector about 0.35 long, which takes about 0.7 s
      // at 0.5 per second.
      if(_base_scale * _tobeScale != _transform.localScale) {
        Vector3 increase = (_base_scale * _tobeScale) - _transform.localScale;
        if(increase.magnitude <= _SCALE_CHANGE_SPEED * Time.deltaTime) {
          _transform.localScale = _base_scale * _tobeScale;
        }
  	    else {
          _transform.localScale += increase.normalized * _SCALE_CHANGE_SPEED * Time.deltaTime;
  	    }
      }
      
      if(_manager._skillManager != null) {
        _manager._skillManager.OnUnitBox(_slot_id, this);
      }
      foreach(OnUnitEvent eve in _onBox)
      {
        eve(this);
      }
    }


    // Only units without a skill, or units under the fever manager, are repainted with _stateColor
    // here each frame.
    if((_unitData != null && _unitData.skillId_ <= 0) || _manager._isFever) {
      if(_renderer is SpriteRenderer) {
        ((SpriteRenderer) _renderer).color = _stateColor;
      }
    }
    
    
    _Update();
  }
  
  protected virtual void _Update() {
  }
      
  /// <summary>
  /// Flies the unit from its current world position to _attackPos, or to _COLOSSEUM_THROW_POS in
  /// Colosseum. In Colosseum it also computes damage locally when offline. It ends hidden and
  /// removed from its chain.
  /// </summary>
  protected virtual IEnumerator FigureThrow(bool skillOn) {
  	if(this is BattleUnitMonstor){
  	  _manager._craneSelecter._craneSkill.CheckThrowHeal(
  	    _unitData.elementId_,
  	    _unitData.tribal_,
  	    _unitData.size_);
  	}
  	
  	if(_catcher != null) {
  	  foreach(UnitCatchPoint uc in _catcher) { 
  	    uc.DisplaySkillCatchpoint(false);
  	  }
    }
 
    // 移動先をロック
    _rigidbody2d.isKinematic = true;
    // Turning off the colliders together with kinematic mode keeps physics from pushing the unit
    // off its scripted path.
    foreach(Collider2D col in _colliders) {
      col.enabled = false;
    }

    Vector3 startPos = _transform.position;
    Vector3 endPos = _attackPos;
    
    _transform.localPosition = Vector3.zero;
    _transform.eulerAngles = new Vector3(0, 0, _transform.eulerAngles.z) ;
    
    float maxTime = THROW_TIME_LENGTH;
    float throwHeight = THROW_HEIGHT;
    bool isColosseum = false;
    if(_manager._part_battle._saveData.state == Part_Battle.eState.Colosseum)
    {
      isColosseum = true;
      endPos = _COLOSSEUM_THROW_POS;
      maxTime = COLOSSEUM_THROW_TIME_LENGTH;
      throwHeight = COLOSSEUM_THROW_HEIGHT;
    }

    float restTime = maxTime;
    float parabolaAngle = 0;

    _flying_rest_rate = 0f;
    
    // The position is a straight blend as _flying_rest_rate falls from 1 to 0, plus a sine arc
    // unless the skill fired. Halfway through, the rate is 0.5 and sin(π/2) is 1, so the unit is a
    // full throwHeight above the midpoint. While paused, time stops counting but frames still
    // yield.
    while(restTime > 0f) {
      if(_istoCounter)
      {
        // A pending counter eases the target toward _counter_pos by five times the frame time each
        // frame.
        endPos += Time.deltaTime * 5f * (_counter_pos - endPos) ;
      }
      _flying_rest_rate = restTime / maxTime;
      
      _transform.position = _flying_rest_rate * startPos + (1f - _flying_rest_rate) * endPos;
      if(!skillOn){
        parabolaAngle = _flying_rest_rate * Mathf.PI;
        _transform.position += Vector3.up * Mathf.Sin(parabolaAngle) * throwHeight;
      }
      if(!_isPause) restTime -= Time.deltaTime;
      yield return null;
    }
    if(isColosseum)
    {
      // コロシアム用攻撃ダメージの発行
      if(!PhotonNetwork.connected && !_istoCounter)
      {
        Traffic_Unit tu = new Traffic_Unit();
        tu.flying_order = _flying_order;
        // Base attack times the leader-skill powerup times the self powerup, truncated to int.
        tu.attack = (int)(_attack._attack *
            _manager._craneSelecter._leaderSkills.GetUnitPowerup(
              _attack._element, _attack._tribal, _attack._size,
              _manager._craneSelecter.craneHpRate,
              _manager._part_battle._codedData.is_fever) *
            BatlleUnitEnchanceData.getSelfPowerup(
              _attack._element, _attack._tribal, _attack._size)
        );
        
        // Enlarged units double the attack, scale it by the crane skill giant-ball rate, and round
        // the result.
        if(_tobeScale.x > 1)
        {
         // 巨大ボ:乗算修正
         tu.attack = Mathf.RoundToInt(tu.attack * 2f * _manager._craneSelecter._craneSkill.GetGradeupRateGiantBall()) ;
        }
        if (_manager._part_battle._codedData.is_fever) {
        	tu.attack = (int)(tu.attack * 1f);
      	}
        
        // パワーダウン乗算修正
        tu.attack = (int) (tu.attack * _manager._craneSelecter._leaderSkills.GetPowerDownHeal_PowerDown_OnlyCalc(tu.attack, _attack._element, _attack._tribal, _attack._size) );

        tu.effective_skill_m_id = _effective_skill_m_id ;

        tu.element = (int)_attack._element;
        tu.m_unit_id = _unitData.unitId_ ;
        tu.scale = _tobeScale.x;

        ColosseumDataManager.instance.UnconnectedReachUnit(tu);
      }
      
      _reach_end = true;
    }

    // Scale changes last one flight; the unit returns at normal size.
    _tobeScale = Vector3.one ;

    _istoCounter = false;
    
    _flying_rest_rate = 0f;

    // Hidden until FigurePopUp re-enables the renderer.
    _renderer.enabled = false;
    Vector3 localPos = _transform.localPosition;
    localPos.z = 0;
    _transform.localPosition = localPos;

    _manager._connectionManager.RemoveConnection(_index);
  }
  /// <summary>
  /// Puts the unit at the manager's pop-up position with base color, colliders on and a kinematic
  /// mass of 25. It rises at _POP_UP_SPEED until y reaches _APPEAR_Y, then restores the base mass
  /// and physics and marks the unit as in the box.
  /// </summary>
  public virtual IEnumerator FigurePopUp() {
    _stateColor = _UNIT_BASE_COLOR ;
    ((SpriteRenderer)_renderer).color = _stateColor ;
    _transform.localPosition = _manager.GetPopUpPosition();
	
    _transform.eulerAngles = Vector3.zero ;

    foreach(Collider2D col in _colliders) {
      col.enabled = true;
    }
   
    _renderer.enabled = true;
    _rigidbody2d.velocity = Vector2.zero;

    ChangeMass(25f);

    _rigidbody2d.isKinematic = true;

    CraneSelecter selecter = _manager._craneSelecter ; 
    // The XOR is true when this manager's fever flag matches the coded fever state, so only the
    // active side plays the sound.
    if(_manager._isFever ^ (!_manager._part_battle._codedData.is_fever) && 
        selecter.IsPauseAvairable && !_manager._part_battle._isFinish) {
        if(Sound.Instance.isPlayingSe(eSe.b_se33))
        {
          Sound.Instance.stopSe(eSe.b_se33);
        }
        Sound.Instance.playSe(eSe.b_se33, false, 1f);
    }
    while(_transform.localPosition.y < _APPEAR_Y) {
      if(!_isPause) _transform.localPosition += _POP_UP_SPEED * Time.deltaTime * Vector3.up ;
      // The rise pauses with _isPause but keeps yielding.
      yield return 0;
    }


    // Restoring to _baseMass drops any weight-down mass applied before the throw.
    _change_base_mass = _baseMass;
    ChangeMass();
    
    _rigidbody2d.isKinematic = false;
    
    _isInThrowRoutin = false;
    _isInitialAppeared = true;
    _isOnBox = true;

  }

  /// <summary>
  /// Called once per turn; catch points stay visible only while the counter is positive.
  /// </summary>
  public void CountTurn() {
    _catchpoint_disp_turn--;
    if(_catcher != null) {
      foreach(UnitCatchPoint uc in _catcher) { 
        uc.DisplaySkillCatchpoint(_catchpoint_disp_turn > 0);
      }
    }
  }

  /// <summary>
  /// Does nothing before Initialize finishes.
  /// </summary>
  void OnTriggerEnter2D (Collider2D collider) {
    if(_isInitialized == false)
    {
      return;
    }
	if(collider.tag == "SafetyBottom" && _manager._isFever == _manager._part_battle._saveData.is_fever) {
      _manager.IntoPopupList(this);
	}

    // Touching a chain unit whose name is contained in this object's name triggers _Powerup.
    if(gameObject.name.Contains(collider.name) && collider.tag == "ChainUnit") {
      _Powerup();
    }
    
    
    // Chain items change only ordinary units that are not mid-throw and not box items. Item02
    // joins the chain, Item03 lightens the unit, Item04 shrinks it, and Item05 makes it
    // self-catchable.
    if(_manager != null && gameObject.tag != "ChainUnit" && collider.tag == "ChainUnit" 
        && !_isInThrowRoutin && !_is_item_for_box) {
      BattleUnitBase bub  = collider.transform.parent.GetComponent<BattleUnitBase>() ;

      if(bub is BattleUnitItem02) {
        _manager._connectionManager.CollisionWithChainBall(_index, bub._chainId);  
      }
      else if(bub is BattleUnitItem03) {
        _stateColor = _UNIT_WEIGHTDOWN_COLOR ;
        _change_base_mass = _WEIGHTDOWN_BALLED_MASS;
        ChangeMass();

        // Plays b_se27 unless b_se54 is already playing.
        if(!Sound.Instance.isPlayingSe(eSe.b_se54)){
          Sound.Instance.playSe(eSe.b_se27, false, 1f);
        }
      }
      else if(bub is BattleUnitItem04) {
        _tobeScale = new Vector3(0.8f, 0.8f, 0.8f);
        if(!Sound.Instance.isPlayingSe(eSe.b_se27)){
          Sound.Instance.playSe(eSe.b_se27, false, 1f);
        }
      }
      else if(bub is BattleUnitItem05) {
      	//リコネクト
        _SelfCatchable = true ;
        _stateColor = _UNIT_CONNECTIVE_COLOR ;
        Sound.Instance.playSe(eSe.b_se24, false, 1f);
      }
    }
    
    // Crane contact counts only after the unit has appeared in the box.
    if (collider.tag == "CatchCollision" && _isInitialAppeared) 
    {
      _isOnCraneTime = _COLLISION_TIME ;
    }
  }
  
  void OnTriggerStay2D(Collider2D collider) {
    if(_isInitialized == false)
    {
      return;
    }
	// Unlike the enter handler, this requeues on any stay with SafetyBottom, whatever the fever
	// state.
	if(collider.tag == "SafetyBottom") {
      _manager.IntoPopupList(this);
	}
    if (collider.tag == "CatchCollision" && _isInitialAppeared) 
    {
      _isOnCraneTime = _COLLISION_TIME ;
    }

    // A self-catchable unit touching a crane catch point is hung from it by a stiff spring at the
    // current distance. The flag is consumed, so only one such joint exists at a time.
    if(_skillJoint == null && _SelfCatchable && collider.tag == "CraneCatchPoint")
    {
      //重ねる
      _SelfCatchable = false;
      Sound.Instance.playSe(eSe.b_se24, false, 1f);
      
      _skillJoint = gameObject.AddComponent<SpringJoint2D>() ;
      _skillJoint.connectedBody = collider.rigidbody2D ;
      _skillJoint.collideConnected = true;
      _skillJoint.distance = (collider.transform.position - _transform.position).magnitude;
      _skillJoint.frequency = 10.0f;
      _skillJoint.anchor = Vector2.zero;
    }
    _OnTriggerStay2D(collider);
  }
  protected virtual void _OnTriggerStay2D(Collider2D collider) {
  }
  
  public void CraneRising() {
    _isCatchable = true;
  }
  
  /// <summary>
  /// Returns true if any catch point reports a throw or a skill joint exists; the skill joint is
  /// destroyed here, and catchability is cleared.
  /// </summary>
  public bool ChekCatchPoint() {
  	_isCatchable = false;
  	bool isThrow = false;
  	if(_catcher != null) {
    	foreach(UnitCatchPoint uc in _catcher) { 
      		if(uc.CheckIsThrow()){
      			isThrow = true;
      		}
    	}
  	}
    
    if(_skillJoint != null){
      Destroy(_skillJoint) ;
      _skillJoint = null ;

      isThrow = true;
    }
    
    return isThrow;
  }
  
  /// <summary>
  /// Link distance is the sum of both units' joint lengths, so 0.3 and 0.4 give 0.7, with a soft
  /// spring frequency of 2.
  /// </summary>
  public void SetConnection(Rigidbody2D childRigidbody2D, Transform childTransform, BattleUnitBase battleUnit) {
    _joint.enabled = true ;
    
    _joint.connectedBody = childRigidbody2D ;
    _joint.collideConnected = true;
    _joint.distance = _jointLength + battleUnit._jointLength;
    _joint.frequency = 2f ;
  }
  public void RemoveConnection() {
    _joint.enabled = false ;
    _joint.connectedBody = null ;
    _chainId = -1 ;
    // Box items keep their chain order after disconnecting.
    if(!_is_item_for_box)
    {
      _chainOrder = -1;
    }
  }
  
  /// <summary>
  /// A negative argument means "use _change_base_mass"; the rigidbody is touched only when the
  /// value changes.
  /// </summary>
  public void ChangeMass(float toMass = -1f)
  {
    if(toMass < 0)
    {
      toMass = _change_base_mass ;
    }
    
    if(_mass != toMass)
    {
      _mass = toMass ;
      _rigidbody2d.mass = _mass ;
    }
  }


  /// <summary>
  /// Pausing stores position, velocity and kinematic state and pins the unit; unpausing restores
  /// that snapshot, so calls must be paired.
  /// </summary>
  public void SetPause(bool isPause) {
    _isPause = isPause;
    if(_isPause) {
      _pausePos = _transform.position;
      _pauseVel = _rigidbody2d.velocity;
      _pauseIsKinematic = _rigidbody2d.isKinematic;
      _rigidbody2d.velocity = Vector2.zero;
      _rigidbody2d.isKinematic = true;
      StartCoroutine(PausePositioning());
    }
    else {
      _transform.position = _pausePos;
      _rigidbody2d.velocity = _pauseVel;
      _rigidbody2d.isKinematic = _pauseIsKinematic;
    }
  }
  
  private IEnumerator PausePositioning() {
    while(_isPause) {
      _transform.position = _pausePos;
      yield return 0;
    }
  }

  public void SetEnableTrue() {
    if(_catcher != null)
    {
      foreach(UnitCatchPoint uc in _catcher)
      {
        uc._render_enable = true ;
        uc.DisplaySkillCatchpoint(_catchpoint_disp_turn > 0);
      }
    }
    
    
  }
  
  /// <summary>
  /// Waits until the unit is unpaused, has appeared, is not being thrown and has its target mass.
  /// It then deactivates the object and hides the catch points, unless _to_enable was set true
  /// again during the wait.
  /// </summary>
  public IEnumerator SetEnableFalse() {
    _to_enable = false ;
    _istoActive = false ;

    while(_isPause || !_isInitialAppeared || _isInThrowRoutin || _mass != _change_base_mass)
    {
      yield return 0;
    }
    
    if(_to_enable)
    {
      yield break ;
    }
    
    _istoActive = true ;       

    gameObject.SetActive(false);

    if(_catcher != null) {
      foreach(UnitCatchPoint uc in _catcher) { 
        uc._render_enable = false ;
        uc.DisplaySkillCatchpoint(_catchpoint_disp_turn > 0);
      }
    }



  }

  /// <summary>
  /// Only ever raises the counter, so a shorter request never cuts an existing display short.
  /// </summary>
  public void DisplaySkillCatchpoint(int dispTurn)
  {
    if(_catchpoint_disp_turn < dispTurn)
    {
      _catchpoint_disp_turn = dispTurn ;
    }
    if(_catcher != null) {
      foreach(UnitCatchPoint uc in _catcher) { 
        uc.DisplaySkillCatchpoint(_catchpoint_disp_turn > 0);
      }
    }
  }

  public void AddOnThrown(OnUnitEvent onthrown)
  {
    if(!_onThrown.Contains(onthrown))   
    {
      _onThrown.Add(onthrown);
    }
  }
  public void AddOnBox(OnUnitEvent onbox)
  { 
	if(!_onBox.Contains(onbox))
	{
	  _onBox.Add(onbox);
	}
  }


  private IEnumerator _set_color_dark_routine;
  /// <summary>
  /// The routine is kept so ResetDarkColor can stop it midway.
  /// </summary>
  public void SetDarkColor(Color color, float time)
  {
    _set_color_dark_routine = SetDarkColorRoutine(color, time);
    StartCoroutine(_set_color_dark_routine);
    
  }
  /// <summary>
  /// Saves the current colors for ResetDarkColor and blends toward the dark colors over time
  /// seconds. With time 0 or less the loop never runs, but the colors are still saved.
  /// </summary>
  private IEnumerator SetDarkColorRoutine(Color color, float time)
  {
    _oldStateColor = _stateColor ;
    _oldFlashColor = _flashColor ;

    float restTime = time ;
    while(restTime > 0)
    {
      restTime -= Time.deltaTime ;
      if(restTime <= 0)
      {
        restTime = 0 ;
      }
      _stateColor = Color.Lerp(_oldStateColor, color , (time - restTime) / time) ;
      _flashColor = Color.Lerp(_oldFlashColor, _UNIT_CHARGE_DARK_COLOR, (time - restTime) / time);
      yield return null;
    }
    
    _set_color_dark_routine = null ;
    
  }
  /// <summary>
  /// Blends from the current colors back to those saved by the last SetDarkColor over time seconds.
  /// </summary>
  public IEnumerator ResetDarkColor(float time)
  {
    if(_set_color_dark_routine != null)
    {
      StopCoroutine(_set_color_dark_routine);
      _set_color_dark_routine = null;
    }
    
    
    Color currentColor = _stateColor ;
    Color currentFlashColor = _flashColor ;
    float restTime = time ;
    while(restTime > 0)
    {
      restTime -= Time.deltaTime ;
      if(restTime <= 0)
      {
        restTime = 0 ;
      }
      _stateColor = Color.Lerp(currentColor, _oldStateColor , (time - restTime) / time) ;
      _flashColor = Color.Lerp(currentFlashColor, _oldFlashColor, (time - restTime) / time);
      yield return null;
    }
  }

  /// <summary>
  /// The manager receives this unit's slot id along with the dark color.
  /// </summary>
  public void SetOtherDark(float time)
  {
    _manager.SetColor(_UNIT_DARK_COLOR, time, _slot_id) ; 
  }
  public void ResetOtherDark(float time)
  {
    _manager.ResetColor(time, _slot_id) ; 
  }

  public void SetCounterPos(Vector3 counterPos)
  {
    _istoCounter = true ;
    _counter_pos = counterPos ;
  }


  /// <summary>
  /// Restores a saved unit: either straight into the pop-up queue with only its turn count, or
  /// placed in the box with scale, catchability, mass, chain and item level.
  /// </summary>
  public void SetSaveData(UnitSaveData save)
  {
    if(save.is_popList) {  
      _manager.IntoPopupList(this);
      
      
      _rest_avairable_turn = save.rest_avairable_turn ;
      
    } else {

      InitialAppearPosition(save.pos);
      DisplaySkillCatchpoint(save.catch_point);
      _tobeScale = new Vector3(save.scale_change, save.scale_change, 1f);

      _SelfCatchable = save.self_cathable ;
      if(_SelfCatchable) _stateColor = _UNIT_CONNECTIVE_COLOR ;
      
      // A saved mass that differs from the base is treated as weight-down and tinted to match.
      if(save.mass != _baseMass)
      {
        _change_base_mass = save.mass ;
        ChangeMass();
        _stateColor = _UNIT_WEIGHTDOWN_COLOR ;
      }
      
      _chainId = save.chain_id;
      _chainOrder = save.chain_order ;

      
      BattleUnitLeveledItem springLeafItem = this as BattleUnitLeveledItem;
      if(springLeafItem != null) {
        springLeafItem.item_level = save.item_level;
      }

      _rest_avairable_turn = save.rest_avairable_turn ;
      
    }
  }

  /// <summary>
  /// Like the placed branch of SetSaveData, but it sets only the local position without enabling
  /// physics and always applies the saved mass.
  /// </summary>
  public void SetGimmickData(UnitSaveData save)
  {
    _transform.localPosition = save.pos;
    DisplaySkillCatchpoint(save.catch_point);
    _tobeScale = new Vector3(save.scale_change, save.scale_change, 1f);

    _SelfCatchable = save.self_cathable ;
    if(_SelfCatchable) _stateColor = _UNIT_CONNECTIVE_COLOR ;
    
    _change_base_mass = save.mass ;
    ChangeMass();

    _chainId = save.chain_id;
    _chainOrder = save.chain_order ;

    
    BattleUnitLeveledItem leveled_item = this as BattleUnitLeveledItem;
    if(leveled_item != null) 
    {
      leveled_item.item_level = save.item_level;
    }
  }

  /// <summary>
  /// Group battle only: takes a flying order, then adds one attack entry per damage record and adds
  /// each non-negative damage to the score.
  /// </summary>
  public void SendGroupBattleData()
  {
    if(_manager._part_battle._saveData.state != Part_Battle.eState.GroupBattle)
    {
      return;
    }
    
    var gbDM = GroupBattleDataManager.instance;
    
    _flying_order = gbDM.getFlyingOrder ;

    foreach(var d in _damage_list)
    {
      GroupBattleTraffic_Attack attackTraffic = new GroupBattleTraffic_Attack();
      attackTraffic.m_unit_id = _unitData.unitId_ ;
      attackTraffic.flying_order = _flying_order;
      attackTraffic.element = (int)d.element ;
      attackTraffic.scale = _tobeScale.x ;
      attackTraffic.attack = d.damage;

      gbDM._this_side._traffic.attack_unit.Add(attackTraffic) ;
      gbDM._this_side._traffic.score += Mathf.Max(0, attackTraffic.attack);
    }

  }
  
  protected virtual void _Initialize() {
  }
  protected virtual void _Powerup() {
  }
  
  void OnCollisionStay2D(Collision2D collision) {
    
    if(_unitData != null && _unitData.unitId_ >= 100001)
    {
      // Units with ids at or above 100001 get a push on every contact frame: up 6 and sideways by
      // a random amount between -2 and 2, both times _baseMass.
      Vector2 force = new Vector2(UnityEngine.Random.Range(-2f, 2f), 6f) * _baseMass;
      _rigidbody2d.AddForce(force);
    }
    
    _OnCollisionStay2D(collision);
  }
  protected virtual void _OnCollisionStay2D(Collision2D collision) {

  }
  
}
