/*
 * Runs the player's crane in battle. It builds the crane's stats and HP, loads and places the
 * crane model, moves it sideways from button or touch input, and runs the drop, catch, rise and
 * throw sequence. It also applies healing, damage, poison and timed skills to HP. Initialize must
 * finish as a coroutine first and leaves the state at INITIAL; StartFromInitial then switches to
 * NORMAL, where input takes effect. Each physics step, FixedUpdate eases the HP gauge toward the
 * real HP and, unless paused, advances the catch cooldown and applies held buttons. HP changes are
 * also written to Colosseum or group battle traffic, depending on the battle state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CraneController : MonoBehaviour {

    /// <summary>
    /// Cooldown threshold. timeBetweenChanging_ grows only in NORMAL state and is reset to 0 after
    /// each throw. CatchDown waits until it is strictly above this value, while canPause only needs
    /// it to be equal or above.
    /// </summary>
    private const float DELTATIME_OF_CATHING_ = 0.5f;   // キャッチする間を挟むための時間
    private const float GUAGE_MOVE_SPEED_ = 0.85f;        // ゲージの動く速度

    /// <summary>
    /// A three-digit crane id is appended to this prefix, so id 5 loads "crane005".
    /// </summary>
    private const string CRANE_PATH_ = "_Outside/AssetBundle/Crane/crane";
	/// <summary>
	/// Local position under the case transform that Initialize parents this object to.
	/// </summary>
	public static readonly Vector3 BASE_POSITION_ = new Vector3( 0, 1, 0);
	public const string	CATCH_COLLISION_NAME_ = "catch_collision";

    public CalcedUserCraneParam crane_data { get { return _crane_data; } }
	/// <summary>
	/// A crane id of 0 marks the fever crane. Many methods check this to skip HP display, skill
	/// counting and poison.
	/// </summary>
	private Param.UserCrane _u_crane;
	protected CalcedUserCraneParam _crane_data;

    public Transform _transform { get; private set; }
    public Transform craneTransform { get { return crane_.transform_; } }
    public Transform neckTransform { get { return crane_.neckTransform_; } }

	/// <summary>
	/// Horizontal speed in units per second: 7.5 for the fever crane, SPEED_HORIZONTAL_ otherwise.
	/// </summary>
	private float	_crane_speed;
	#region 横移動速度
	private const float		SPEED_HORIZONTAL_ = 3.0f;
	private const float		SPEED_HORIZONTAL_QUEST_TOUCH_RATE = 3.0f;
	#endregion

    #region HP
    [SerializeField]
	private CalcedUserCraneParam	_fever_crane_data;

    public int hp_current { get { return hp_current_.Value; } }
    #endregion

    #region 左右の壁の位置
    /// <summary>
    /// Movement limits subtract the crane's width from these, so a width of 0.4 gives a right limit
    /// of 1.75 and a left limit of -1.75.
    /// </summary>
    private const float		leftWallPosX  = -2.15f;
    private const float		rightWallPosX = 2.15f;
    #endregion

    #region タッチ操作
    public bool isTouchMove	{ get; set; }
    public bool isSelectedDown	{ get; set; } 
    #endregion

    #region 状態
    public eCraneState enumCraneState_ { get; private set; } 
    public enum eCraneState : int
    {
        CraneState_NULL = 0,
        CraneState_INITIAL, // 初期演出
        CraneState_NORMAL,  // 操作可能
        CraneState_DOWN,    // 落下中
        CraneState_CATCH,   // キャッチ中
        CraneState_UP,      // 上昇中
		CraneState_THROW,	// 投擲中

        CraneState_FINISH,  // ゲーム終了
    }

    public bool isControllEnabled_ // 操作可能か
    {
        get { return enumCraneState_ == eCraneState.CraneState_NORMAL; }
    }
    public bool isCatchingDown_ // キャッチ中か
    {
        get { return enumCraneState_ == eCraneState.CraneState_CATCH; }
    }
    public bool isLive
    {
        get { return hp_current_.Value > 0; }
    }
    public bool isLiveGauge
    {
        get { return hp_gauge_ > 0; }
    }
    #endregion

    /// <summary>
    /// True once the cooldown reaches the threshold. Right after Initialize it is already equal, so
    /// this is true at once.
    /// </summary>
    public bool canPause
    {
        get { return timeBetweenChanging_ >= DELTATIME_OF_CATHING_; }
    }
    /// <summary>
    /// Set when a catch sequence begins and cleared when CatchDown ends.
    /// </summary>
    public bool _is_on_crane_turn { get; private set; }

    #region メンバ変数
    /// <summary>
    /// Holds every Crane instantiated so far, so ChangeCrane can reactivate one instead of creating
    /// it again.
    /// </summary>
    private ArrayList craneList_;
    protected Crane		crane_;
    protected Part_Battle _part_battle;
    private CraneSelecter _craneSelecter;
    private BattleUnitController unitManager_;
    private Animator _feverBallAnimator;
    private ParticleSystem[] _feverParticles;
    protected BoxAnimationController		_boxController;
	/// <summary>
	/// HP gauge local position with x forced to 0. All heal and damage number popups are anchored
	/// here.
	/// </summary>
	public Vector3 _guagePos;

	#region HPゲージ
	private UISlider		uiCraneHPGaugeSllider_;
    private UILabel         uiCraneHPLabel_;
    private UISprite        uiCraneHPForeGround_;
    /// <summary>
    /// The real HP. hp_gauge_ is the displayed value and trails it a step at a time in
    /// UpdateCraneUI.
    /// </summary>
    public EntangledInt hp_current_;
    private int				hp_gauge_;
	#endregion
	protected PopUpCountController		_popupNumbers;

    private bool isMoveButtonLeftPress_;
    private bool isMoveButtonRightPress_;
    private bool _isPause;
    private float timeBetweenChanging_;
	/// <summary>
	/// While true, both move methods refuse to move and clear their button flag. CatchDown sets it
	/// for the whole sequence.
	/// </summary>
	public  bool _is_locking_horizontal_move;

	public List<CraneSkillHeal>		_skillHeal { get; set; }
	public List<CraneSkillDeffence>	_skillDeffence { get; set; }
	#endregion

	#region playerスキル
	/// <summary>
	/// A timed heal boost. _turn counts down in CountSkillTurn, and Heal applies only the largest
	/// _heal above 1.
	/// </summary>
	public class CraneSkillHeal
	{
		public int		_turn;
		public float	_heal;
	}
	/// <summary>
	/// A timed defense boost. An _elment of 0 matches every element in Damage; otherwise it must
	/// equal the attack's element.
	/// </summary>
	public class CraneSkillDeffence
	{
		public int		_turn;
		public float	_deffence;
		public CommonDefine.Element	_elment;
	}
	#endregion

	#region 毒
	/// <summary>
	/// Poison damage per turn and turns left, both applied in UpdateCraneState.
	/// </summary>
	public int		_poisonDamage;
	public int		_poisonTurn;
	#endregion

	#region パワーウエイトアップ
	/// <summary>
	/// True when the matching item value is above 1. They drive the crane's color and are copied
	/// into Colosseum traffic.
	/// </summary>
	private bool 			_crane_poweruped;
	private bool 			_crane_weightuped;
	#endregion

	#region 初期化

	/// <summary>
	/// Three branches pick the stats. Id 0 uses the fever data at speed 7.5. A negative id builds
	/// master crane 1 at level 1. A positive id loads the user's crane with its level and applies
	/// slayer rates. The leader skill HP multiplier then applies in every branch. An initial_hp
	/// below 0 means start at full HP. After the model loads, the state becomes INITIAL.
	/// </summary>
	public IEnumerator	Initialize( Transform case_posTransform, Transform uiMain, Part_Battle part_battle, BattleUnitController unitController, BoxAnimationController boxController, int u_crane_id = 1, int initial_hp = -1 )
	{
        _part_battle = part_battle;
        _craneSelecter = _part_battle._selecter;
		if ( u_crane_id == 0 )
		{
			// FeverCrane
			_u_crane = new Param.UserCrane();
			_u_crane.m_crane_id = 0;
			_crane_data = _fever_crane_data;
			_crane_speed = 7.5f;
		}
		else if ( u_crane_id < 0 )
		{
			_u_crane = new Param.UserCrane();
			_u_crane.m_crane_id = 1;
			Param_m_crane crane_param = MasterData.getCraneData( _u_crane.m_crane_id );
			_crane_data = GetServer_UserCraneMng.CalcUserCraneParam( 1, crane_param );
			_crane_speed = SPEED_HORIZONTAL_;
		}
		else
		{
			_u_crane = GetServer_UserCraneMng.GetUserCrane( u_crane_id );
			Param_m_crane crane_param = MasterData.getCraneData( _u_crane.m_crane_id );
			_crane_data = GetServer_UserCraneMng.CalcUserCraneParam( _u_crane.lv, crane_param, _u_crane );
			Param_m_crane_slayer hp_slayer = MasterData.getCraneSlayerData( _u_crane.m_crane_id ).Find( (Param_m_crane_slayer a) =>
			                                                                                { return a.slayer_type == (int)CommonDefine.Slayer_Define.Slayer_Define_Type_Crane_Hp; });
			if ( hp_slayer != null )
			{
				// Slayer rates are percentages: a calced_hp of 1000 with a rate of 120 gives 1200.
				_crane_data.calced_hp = (int)( (float)_crane_data.calced_hp * (float)hp_slayer.slayer_rate / 100.0f );
			}
			Param_m_crane_slayer deff_slayer = MasterData.getCraneSlayerData( _u_crane.m_crane_id ).Find( (Param_m_crane_slayer a) =>
			                                                                                              { return a.slayer_type == (int)CommonDefine.Slayer_Define.Slayer_Define_Type_Crane_Deff; });
			if ( deff_slayer != null )
			{
				_crane_data.calced_def = (int)( (float)_crane_data.calced_def * (float)deff_slayer.slayer_rate / 100.0f );
			}
			if ( _part_battle._saveData.state == Part_Battle.eState.GroupBattle )
			{
				// Group battle HP needs the friends' data, so the coroutine yields frames until
				// the manager exists.
				while ( GroupBattleDataManager.instance == null )
				{
					yield return 0;
				}
				foreach ( GroupBattleDataManager.Stational frined_data in GroupBattleDataManager.instance._friend_stationals )
				{
					CalcedUserCraneParam friend_crane = GetServer_UserCraneMng.CalcUserCraneParam( frined_data._craneData.lv, MasterData.getCraneData( frined_data._craneData.m_crane_id ), frined_data._craneData );
					Param_m_crane_slayer hp_slayer_f = MasterData.getCraneSlayerData( frined_data._craneData.m_crane_id ).Find( (Param_m_crane_slayer a) =>
					                                                                                                {return a.slayer_type == (int)CommonDefine.Slayer_Define.Slayer_Define_Type_Crane_Hp;});
					if ( hp_slayer_f != null )
					{
						friend_crane.calced_hp = (int)( (float)friend_crane.calced_hp * (float)hp_slayer_f.slayer_rate / 100.0f );
					}
					// Each friend's crane HP, after its own HP slayer rate, is added to this
					// crane's maximum.
					_crane_data.calced_hp += friend_crane.calced_hp;
				}
			}
			_crane_speed = SPEED_HORIZONTAL_;
		}
		// Applied after the friend HP is added, so the multiplier also scales the friends' share.
		_crane_data.calced_hp = (int)(_crane_data.calced_hp * _craneSelecter._leaderSkills.GetCraneHpup( ));
		unitManager_ = unitController;
		_boxController = boxController;


		Utility.setParent( this.gameObject, case_posTransform, true );
        _transform = this.transform;
		_transform.localPosition = BASE_POSITION_;
        hp_current_ = new EntangledInt();
        // Starting the gauge equal to the HP means no gauge animation on the first update.
        hp_current_.Value = initial_hp >= 0 ? initial_hp : _crane_data.calced_hp;
        hp_gauge_ = hp_current_.Value;

        Transform uiHpGaugeTrans_ = uiMain.FindChild("gauge/PlayerHP");
		_guagePos = uiHpGaugeTrans_.localPosition;
		_guagePos.x = 0f;
        uiCraneHPGaugeSllider_  = uiHpGaugeTrans_.gameObject.GetComponent<UISlider>();
        uiCraneHPLabel_			= uiHpGaugeTrans_.FindChild("Label").gameObject.GetComponent<UILabel>();
        uiCraneHPForeGround_	= uiHpGaugeTrans_.FindChild("Foreground").gameObject.GetComponent<UISprite>();
		// The fever crane never writes its HP to the gauge here or in UpdateCraneUI.
		if ( _u_crane.m_crane_id != 0 )
		{
			uiCraneHPLabel_.text			= "" + hp_gauge_ + "/" + _crane_data.calced_hp;
			uiCraneHPGaugeSllider_.value	= (float)hp_gauge_ / (float)_crane_data.calced_hp;
		}


        _popupNumbers							= _part_battle._popupNumbers;

        craneList_ = new ArrayList();
        GameObject prefab = null;
		yield return 0;
		yield return Loader.Instance.load<GameObject>( CRANE_PATH_ + _u_crane.m_crane_id.ToString( "000" ), (GameObject t) => { prefab = t; } );
		// Falls back to crane001 from Resources when the bundle load returns null.
		if ( prefab == null )
		{
			prefab = (GameObject)Resources.Load( "_Outside/AssetBundle/Crane/crane001" );
		}
        GameObject craneObject = (GameObject)Object.Instantiate( prefab, _transform.position, Quaternion.identity );
        crane_ = craneObject.GetComponent<Crane>();
        craneList_.Add( crane_ );
		crane_.Initialize( _u_crane.m_crane_id, _crane_data, _transform, _craneSelecter._craneSkill, unitManager_ );

        // Setting the cooldown equal to the threshold lets pausing work at once. CatchDown still
        // needs at least one NORMAL FixedUpdate to push it strictly above.
        timeBetweenChanging_ = DELTATIME_OF_CATHING_;
        enumCraneState_ = eCraneState.CraneState_INITIAL;

		if ( _u_crane.m_crane_id == 0 )
		{
			_feverBallAnimator = GetComponentInChildren<Animator>();
			_feverParticles = GetComponentsInChildren<ParticleSystem>();
		}

		_skillHeal = new List<CraneSkillHeal>();
		_skillDeffence = new List<CraneSkillDeffence>();

		// Registers every renderer under this object with the battle's shared material handling.
		foreach ( Renderer rend in GetComponentsInChildren<Renderer>() )
		{
			_part_battle.AddSharedMaterial( rend );
		}

		// The fever crane and gimmick stages skip the power and weight color.
		if ( u_crane_id != 0 && !_part_battle._codedData.is_in_gimmick )
		{
			_crane_poweruped = _part_battle._codedData.item_power > 1f;
			_crane_weightuped = _part_battle._codedData.item_weight > 1f;
			crane_.SetStateColor( _crane_poweruped, _crane_weightuped );
		}
	}

	/// <summary>
	/// Restores heal and defense skills and poison from save data. This replaces the empty lists
	/// Initialize created, so call it afterwards. Poison is only restored when the saved damage is
	/// above 0.
	/// </summary>
	public void		InitialSkill( )
	{
		_part_battle = Part_Battle.instance;
		if ( _part_battle._saveData.skill_Heal != null )
		{
			_skillHeal = _part_battle._saveData.skill_Heal;
		}
		if ( _part_battle._saveData.skill_Deffence != null )
		{
			_skillDeffence = _part_battle._saveData.skill_Deffence;
		}

		if ( _part_battle._saveData.poison_damage > 0 )
		{
			SetPoison( _part_battle._saveData.poison_damage, _part_battle._codedData.poison_turn.Value, true );
		}
	}

	/// <summary>
	/// Leaves the INITIAL state. Until this runs, button presses still move the crane, but
	/// CatchDown never gets past its cooldown wait.
	/// </summary>
	public void StartFromInitial()
	{
        crane_.SetupStart();
		enumCraneState_ = eCraneState.CraneState_NORMAL;
	}

	#endregion

	#region 戦闘中

    void FixedUpdate()
    {
        // NULL is the state before Initialize sets INITIAL, so nothing runs until the crane
        // exists.
        if (enumCraneState_ == eCraneState.CraneState_NULL)
		{
			return;
		}

		// The gauge keeps animating while paused; only input handling stops.
		UpdateCraneUI();

		if (_isPause)
		{
			return;
		}

		UpdateButton();

        // The neck's local x is reset to 0 every step so it stays centered under the crane.
        Vector3 localPosAxis = crane_.neckTransform_.localPosition;
        localPosAxis.x = 0f;
        crane_.neckTransform_.localPosition = localPosAxis;
    }

    /// <summary>
    /// Called each physics step. A held button moves the crane one speed step per call and cancels
    /// any touch-driven movement.
    /// </summary>
    void UpdateButton()
	{
		//キャッチボタンが押せる状態か
		if (enumCraneState_ == eCraneState.CraneState_NORMAL)
		{
			timeBetweenChanging_ += Time.fixedDeltaTime;
		}

		if ( isMoveButtonRightPress_ )
		{
            isSelectedDown = false;
            isTouchMove = false;
			// -100f is the "no target" value, so the crane moves toward the wall limit.
			SetCraneMoveRight( -100f );
		}
		if ( isMoveButtonLeftPress_ )
		{
            isSelectedDown = false;
            isTouchMove = false;
		    SetCraneMoveLeft( -100f );
		}
	}
		
	public void SetInputButtonRightFlag( bool flg )
	{
        if ( flg )
        {
			Sound.Instance.playSe( eSe.b_se4 );
        }
		else
		{
			Sound.Instance.stopSe( eSe.b_se4 );
		}
		// A press only registers when not paused and not locked. It always clears the opposite
		// button, so only one direction is ever held. It also moves one step immediately.
		isMoveButtonRightPress_ = ( flg && !_isPause && !_is_locking_horizontal_move );
		isMoveButtonLeftPress_ = false;
		if ( isMoveButtonRightPress_ )
		{
			SetCraneMoveRight( -100f );
		}
	}

	public void SetInputButtonLeftFlag( bool flg )
	{
        if (flg)
        {
			Sound.Instance.playSe( eSe.b_se4 );
        }
        else
        {
			Sound.Instance.stopSe( eSe.b_se4 );
        }
		isMoveButtonLeftPress_ = ( flg && !_isPause && !_is_locking_horizontal_move );
		isMoveButtonRightPress_ = false;
		if ( isMoveButtonLeftPress_ )
		{
		    SetCraneMoveLeft( -100f );
		}
	}

	/// <summary>
	/// Returns false when locked or when this step reached the limit. A toPosX of -100f means use
	/// only the wall limit; otherwise the lesser of the target and the wall limit is used. Example:
	/// speed 3 and a delta of 0.02 move 0.06 per call.
	/// </summary>
	public bool SetCraneMoveRight( float toPosX = -100f, bool from_touch = false )
    {
		if ( _is_locking_horizontal_move )
		{
			isMoveButtonRightPress_ = false;
			return false;
		}
        float maxPosX;

        if (toPosX != -100f)
        {
            maxPosX = Mathf.Min(toPosX, rightWallPosX - crane_.width_);
        }
        else
        {
            maxPosX = rightWallPosX - crane_.width_;
        }

        bool flg = true; // 最大値になったらfalse
        
		Vector3 posAxis = crane_.transform_.position;
		float crane_speed = _crane_speed;
		if ( from_touch )
		{
			// Touch input scales the speed by a shared parameter.
			crane_speed *= CraneActionParameter.speed_horizontal_touch;
		}
		posAxis.x += crane_speed * Time.deltaTime;

        if (posAxis.x < maxPosX)
        {
            crane_.transform_.position = posAxis;
        }
        else
        {
            // Clamps to the limit and stops the move sound, so the sound ends at the wall or the
            // target.
            posAxis.x = maxPosX;
            crane_.transform_.position = posAxis;
            flg = false;

            Sound.Instance.stopSe( eSe.b_se4 );
        }

        return flg;
    }

    /// <summary>
    /// Mirrors SetCraneMoveRight. Any target is raised to at least the left wall plus the crane's
    /// width, and reaching the limit returns false.
    /// </summary>
    public bool SetCraneMoveLeft( float toPosX = -100f, bool from_touch = false )
    {
		if ( _is_locking_horizontal_move )
		{
			isMoveButtonLeftPress_ = false;
			return false;
		}
        float maxPosX;

        if (toPosX != -100f)
        {
            // Max, not Min, because moving left the nearer limit is the larger x.
            maxPosX = Mathf.Max(toPosX, leftWallPosX + crane_.width_);
        }
        else
        {
            maxPosX = leftWallPosX + crane_.width_;
        }

        bool flg = true; // 最大値になったらfalse
		Vector3 posAxis = crane_.transform_.position;
		float crane_speed = _crane_speed;
		if ( from_touch )
		{
			crane_speed *= CraneActionParameter.speed_horizontal_touch;
		}
		posAxis.x -= crane_speed * Time.deltaTime;

        if (posAxis.x > maxPosX)
        {
            crane_.transform_.position = posAxis;
        }
        else
        {
            posAxis.x = maxPosX;
            crane_.transform_.position = posAxis;
            flg = false;

            Sound.Instance.stopSe( eSe.b_se4 );
        }

        return flg;
    }

	/// <summary>
	/// Waits out the cooldown, then locks movement and runs the crane's fall, catch wait and rise
	/// in order, updating the state before each. After the unit controller's cut-in, ThrowFinish
	/// runs alongside CountTurn. ThrowFinish puts the state back to NORMAL and resets the cooldown.
	/// Skill turns and poison are counted after CountTurn finishes.
	/// </summary>
	public IEnumerator	CatchDown( float pow_rate, float weight_rate )
	{
        while (timeBetweenChanging_ <= DELTATIME_OF_CATHING_)
		{
			yield return 0;
		}

		if ( timeBetweenChanging_ > DELTATIME_OF_CATHING_ )
		{
			if ( _part_battle._saveData.state == Part_Battle.eState.Colosseum && ColosseumDataManager.instance != null )
			{
				// In Colosseum, the opponent's queued HP changes are cleared when this crane
				// starts a catch.
				ColosseumDataManager.instance._oppositeTraffic.other_dams.Clear( );
			}
			crane_.SetParameter( pow_rate, weight_rate );
			isMoveButtonLeftPress_ = false;
			isMoveButtonRightPress_ = false;
            isTouchMove = false;
            _is_locking_horizontal_move = true;
            _is_on_crane_turn = true;

            Sound.Instance.playSe( eSe.b_se4 );
            
            // falling
            enumCraneState_ = eCraneState.CraneState_DOWN;
            yield return StartCoroutine(crane_.Falldown());

            // catch
			enumCraneState_ = eCraneState.CraneState_CATCH;
			yield return StartCoroutine( crane_.CatchWait( ) );

			Sound.Instance.playSe( eSe.b_se5 );
            
            // rising
            enumCraneState_ = eCraneState.CraneState_UP;
            unitManager_.CraneRising();
            yield return StartCoroutine( crane_.Rise( ) );
            unitManager_.AfterCraneRise();

            Sound.Instance.stopSe( eSe.b_se5 );

			unitManager_.BeforeThrow();
			// Read after BeforeThrow, which decides whether units are thrown. Without a throw, the
			// crane's throw animation and sound are skipped.
			bool istothrow = unitManager_.IsToThrow;
			enumCraneState_ = eCraneState.CraneState_THROW;
            if ( istothrow )
            {
				yield return StartCoroutine( crane_.BeforeThrow() );
			}
			yield return StartCoroutine( unitManager_.Cutin() );

			// Only picks which throw sound ThrowFinish plays.
			bool isPowerUped = pow_rate > 1f || weight_rate > 1f;
			// Not awaited, so turn counting can overlap the throw animation.
			StartCoroutine( ThrowFinish( istothrow, isPowerUped ) );
			yield return StartCoroutine( unitManager_.CountTurn( _u_crane.m_crane_id == 0 ) );
			// Skill durations are not counted down while _codedData.crane_fever is 20 or more.
			if ( _part_battle._codedData.crane_fever < 20 )
			{
				CountSkillTurn( );
			}
			// The fever crane skips poison ticks and the color refresh.
			if ( _u_crane.m_crane_id != 0 ) //クレーンスキップ
			{
				UpdateCraneState( );
			}
        }
		_is_on_crane_turn = false;
		_is_locking_horizontal_move = false;

		yield return 0;
	}
	/// <summary>
	/// Decrements each positive _turn and removes entries that reach 0. A turn of 1 is removed in
	/// the same call, and an entry already at 0 is removed without a decrement. Negative turns are
	/// neither decremented nor removed. Entries are collected first and removed afterwards because
	/// a List can't be changed while a foreach walks it.
	/// </summary>
	protected void CountSkillTurn( )
	{
		List<CraneSkillHeal> delete = new List<CraneSkillHeal>( );
		foreach ( CraneSkillHeal prm in _skillHeal )
		{
			if ( prm._turn > 0 )
			{
				--prm._turn;
			}
			if ( prm._turn == 0 )
			{
				delete.Add( prm );
			}
		}
		foreach ( CraneSkillHeal dlt in delete )
		{
			_skillHeal.Remove( dlt );
		}
		List<CraneSkillDeffence> delete2 = new List<CraneSkillDeffence>( );
		foreach ( CraneSkillDeffence prm in _skillDeffence )
		{
			if ( prm._turn > 0 )
			{
				--prm._turn;
			}
			if ( prm._turn == 0 )
			{
				delete2.Add( prm );
			}
		}
		foreach ( CraneSkillDeffence dlt in delete2 )
		{
			_skillDeffence.Remove( dlt );
		}
	}

	/// <summary>
	/// Plays the throw sound and animation only when a throw happens, then ends the turn. This is
	/// what returns control to the player after CatchDown.
	/// </summary>
	private IEnumerator	ThrowFinish( bool isToThrow, bool poweruped )
	{
		if ( isToThrow )
		{
			if ( !poweruped )
			{
            	Sound.Instance.playSe( eSe.b_se22 );
			}
			else
			{
            	Sound.Instance.playSe( eSe.b_se23 );
			}
			yield return StartCoroutine( crane_.ThrowFinish( ) );
		}
        crane_.TurnEnd( );
        enumCraneState_ = eCraneState.CraneState_NORMAL;
        // Restarting the cooldown at 0 forces DELTATIME_OF_CATHING_ seconds in NORMAL before the
        // next catch.
        timeBetweenChanging_ = 0f;
		_is_locking_horizontal_move = false;
	}
	#endregion

	#region UI関連
	/// <summary>
	/// Clamps the real HP, then moves the gauge by max(1, maxHP × deltaTime) per call, so a full
	/// bar takes about one second. Example: max 1000 and a delta of 0.02 give 20 per step, and a
	/// remaining gap of 15 snaps straight to the target.
	/// </summary>
	private void UpdateCraneUI()
	{
		if ( _u_crane.m_crane_id == 0 )
		{
			return;
		}
        hp_current_.Value = Mathf.Clamp(hp_current_.Value, 0, _crane_data.calced_hp);

        if (hp_current_.Value == hp_gauge_)
        {
            return;
        }

        int gaugeDelta = Mathf.Max(1, (int)(_crane_data.calced_hp * Time.deltaTime)); // ゲージ1フレームの可変値
        if (Mathf.Abs(hp_current_.Value - hp_gauge_) < gaugeDelta)
        {
            hp_gauge_ = hp_current_.Value;
        }
        else
        {
            hp_gauge_ += (int)Mathf.Sign(hp_current_.Value - hp_gauge_) * gaugeDelta;
        }

        if (hp_gauge_ == 0)
        {
            // The foreground is hidden at 0 so an empty bar shows no sliver.
            uiCraneHPForeGround_.alpha = 0;
        }
        else
        {
            uiCraneHPForeGround_.alpha = 1;
        }

		uiCraneHPGaugeSllider_.value = (float)hp_gauge_ / (float)( _crane_data.calced_hp );
        uiCraneHPLabel_.text = "" + hp_gauge_ + "/" + _crane_data.calced_hp;


		if ( _part_battle._saveData != null && _part_battle._saveData.state == Part_Battle.eState.Colosseum )
		{
			ColosseumDataManager instance = ColosseumDataManager.instance;
			// Colosseum gets the real HP fraction, not the animated gauge value.
			instance._thisTraffic.hp_real = (float)hp_current_.Value / (float)( _crane_data.calced_hp );
		}
    }
    #endregion

    /// <summary>
    /// Reactivates a cached crane with this id at the current position and deactivates all others.
    /// If none exists, it instantiates one from Resources. Master data at the user's level then
    /// replaces _crane_data, which also changes the maximum HP the gauge uses. The new crane is
    /// initialized without skills or a unit controller.
    /// </summary>
    public void ChangeCrane( int m_crane_id )
    {
        Vector3 posBuf = crane_.transform_.position;
        
        bool bufFlg = false;
        for ( int i = 0; i < craneList_.Count; ++i )
        {
            Crane bufCrane = (Crane)craneList_[i];
            if ( bufCrane._m_crane_id == m_crane_id )
            {
                bufCrane.gameObject.SetActive( true );
                crane_ = bufCrane;
                crane_.SetupStart( posBuf );

                bufFlg = true;
            }
            else
            {
                bufCrane.gameObject.SetActive( false );
            }
        }
        if ( bufFlg )
        {
            return;
        }

        GameObject craneObject = (GameObject)Object.Instantiate(Resources.Load<GameObject>(CRANE_PATH_ + m_crane_id.ToString( "000" )), _transform.position, Quaternion.identity);
        crane_ = craneObject.GetComponent<Crane>();
        craneList_.Add( crane_ );
		Param_m_crane crane_param = MasterData.getCraneData( m_crane_id );
		if ( crane_param != null )
		{
			_crane_data = GetServer_UserCraneMng.CalcUserCraneParam( _u_crane.lv, crane_param );
		}
		crane_.Initialize( m_crane_id, _crane_data, _transform, null, null );
        crane_.SetupStart( posBuf );
    }

	/// <summary>
	/// A heal below 0 means use calced_recovery. The leader heal-up depends on the HP fraction, and
	/// the largest heal skill above 1 multiplies the result and forces the large effect. Example:
	/// recovery 100, leader ×1.0 and skill ×1.5 give 150. The boosted amount is returned and shown
	/// even when HP is not allowed to change.
	/// </summary>
	public int Heal( int heal = -1, bool Leffect = false, bool skill_effective = true, bool is_groupbattle_others = false )
	{
		if ( heal < 0 )
		{
			heal = _crane_data.calced_recovery;
		}

		if ( skill_effective && !is_groupbattle_others )
		{
			heal = (int)( heal * _craneSelecter._leaderSkills.GetCraneHealup( (float)hp_current_.Value / (float)_crane_data.calced_hp ) );
			float healrate = 1.0f;
			foreach ( CraneSkillHeal prm in _skillHeal )
			{
				if ( prm._heal > healrate )
				{
					healrate = prm._heal;
				}
			}
			if ( healrate > 1.0f )
			{
				heal = (int)(heal * healrate);
				Leffect = true;
			}
		}

		Part_Battle.eState state = _part_battle._saveData.state;
		// HP stays unchanged after a Colosseum or group battle has finished, or when this side's
		// Colosseum state is past in_battle. Effects and traffic still go out.
		bool isPermitFinishHeal = true;
		if ( state == Part_Battle.eState.Colosseum )
		{
			if ( _part_battle._isFinish )
			{
				isPermitFinishHeal = false;
			}
			if ( ColosseumDataManager.instance != null && ColosseumDataManager.instance._thisTraffic != null)
			{
				if ( ColosseumDataManager.instance._thisTraffic.state > (int)ColosseumTraffic.eState.in_battle )
				{
					isPermitFinishHeal = false;
				}
			}
		}
		else if ( state == Part_Battle.eState.GroupBattle )
		{
			// グループバトルはPhotonNetwork.connectedではダメ
			if ( _part_battle._isFinish )
			{
				isPermitFinishHeal = false;
			}
		}

		if ( isPermitFinishHeal )
		{
        	hp_current_.Value = Mathf.Clamp( hp_current_.Value + heal, 0, _crane_data.calced_hp );
		}

		if ( heal > 0 )
		{
			Sound.Instance.playSe( eSe.b_se29 );

			if ( !Leffect )
			{
                _part_battle._effectController.play2D(CommonDefine.Effect.Ef_Healing01, crane_.neckTransform_.position, false);
			}
			else
			{
                _part_battle._effectController.play2D(CommonDefine.Effect.Ef_Healing02, crane_.neckTransform_.position, false);
			}
			
            _part_battle._effectController.play2D(CommonDefine.Effect.Ef_Healing_Gauge, Vector3.zero, false, false);

			Vector3 posAxis = _guagePos;

            _popupNumbers.popUpPlay(PopUpCountColor.eColor.PopUpColor_Heal, posAxis, new Vector2(30, 15), heal, true);

			if ( state == Part_Battle.eState.Colosseum )
			{
				if ( ColosseumDataManager.instance != null )
				{
					// Heals go into the same queue as damage, as negative values.
					ColosseumDataManager.instance._thisTraffic.other_dams.Add( new Traffic_OtherHpMove( -heal ) );
				}
			}
			else if ( !is_groupbattle_others && state == Part_Battle.eState.GroupBattle )
			{
				if ( GroupBattleDataManager.instance != null )
				{
					GroupBattleDataManager.instance._this_side._traffic.other_dams.Add( new GroupBattleTraffic_OtherHpMove( -heal ) );
					// Group battle score grows by heal × rate, never by a negative amount.
					GroupBattleDataManager.instance._this_side._traffic.score += Mathf.Max( 0, (int)((float)heal * SettingData.GROUPBATTLE_HEAL_SCORE_RATE) );
				}
			}
		}
		return heal;
	}

	/// <summary>
	/// Scales the damage by the crane skill DamageDown and rounds it. It subtracts defense:
	/// calced_def times the leader multiplier, times the largest matching defense skill. Example:
	/// 500 × 0.8 = 400, and defense 100 × 1.5 = 150, so 250 is dealt. A normal hit deals at least
	/// 1. The result is also sent to group battle traffic when connected.
	/// </summary>
	public int Damage( int damage, CommonDefine.Element elm, CommonDefine.Race_Type race, CommonDefine.Unit_Size size )
	{
		Debug.Log( "ダメージ = " + damage + ":クレーンスキルダメージ低下=" + _craneSelecter._craneSkill.DamageDown( elm, race, size ) );
		damage = (int)Mathf.Round( damage * _craneSelecter._craneSkill.DamageDown( elm, race, size ) );
		Debug.Log( "ダメージ = " + damage );

		float def_rate = 1f;
		foreach ( CraneSkillDeffence prm in _skillDeffence )
		{
			if ( prm._deffence > def_rate )
			{
				if ( prm._elment == 0 || prm._elment == elm )
				{
					def_rate = prm._deffence;
				}
			}
		}
		Debug.Log( "防御力 = " + _crane_data.calced_def + " :リーダースキル防御倍率 = " + _craneSelecter._leaderSkills.GetCraneDeffenceup( elm, race, size, (float)hp_current_.Value / (float)_crane_data.calced_hp ) + ": 防御スキル= " + def_rate );
		int		def = (int)(_crane_data.calced_def * _craneSelecter._leaderSkills.GetCraneDeffenceup( elm, race, size, (float)hp_current_.Value / (float)_crane_data.calced_hp ));
		Debug.Log( "防御力 = " + def );
		// A defense rate of 100000 or more cancels the damage entirely and plays the stronger
		// guard effect.
		if ( def_rate >= 100000f )
		{
			damage = 0;
			ShieldAction( true );
		}
		else if ( def_rate > 1.0f )
		{
			ShieldAction( false );
			def = (int)(def * def_rate);
			damage = Mathf.Max( damage - def, 1 );
		}
		else
		{
			damage = Mathf.Max( damage - def, 1 );
		}
			
		Debug.Log( "ダメージ = " + damage );
        hp_current_.Value = Mathf.Clamp( hp_current_.Value - damage, 0, _crane_data.calced_hp );
        _popupNumbers.popUpPlay( PopUpCountColor.eColor.PopUpColor_DamageCrane, _guagePos, new Vector2( 25f, 25f ), -damage, true );
		// After a full block the damage is 0, so no box shake or panel flash plays.
		if ( damage > 0)
        {
			StartCoroutine( _boxController.DamageAction() );
			StartCoroutine( _part_battle._mainPanel.PlayDamage( ) );
        }
		if ( _part_battle._saveData.state == Part_Battle.eState.GroupBattle && GroupBattleDataManager.instance != null && PhotonNetwork.connected )
		{
			GroupBattleDataManager.instance._this_side._traffic.other_dams.Add( new GroupBattleTraffic_OtherHpMove( damage ) );
		}
		return damage;
	}

    /// <summary>
    /// Does nothing once this side's Colosseum state is past in_battle. Percentage damage can't
    /// take HP below 1, but plain damage can reach 0. The popup always shows damage.damage, even
    /// when the percentage path was used. Returns true only when damage.damage is above 0.
    /// </summary>
    public bool ExecuteColosseumDamage( ColosseumDamage damage )
	{
		if ( ColosseumDataManager.instance != null && ColosseumDataManager.instance._thisTraffic != null && ColosseumDataManager.instance._thisTraffic.state > (int)ColosseumTraffic.eState.in_battle )
		{
			// 鎮火弾になっていたら何もしない
			return false;
		}
		int maxHpDamage = damage.PercentageDamage( hp_current_.Value );
		if ( maxHpDamage > 0 )
		{
			hp_current_.Value = Mathf.Clamp( hp_current_.Value - maxHpDamage, 1, _crane_data.calced_hp );
		}
		else
		{
			hp_current_.Value = Mathf.Clamp( hp_current_.Value - damage.damage, 0, _crane_data.calced_hp );
		}
		_popupNumbers.popUpPlay(PopUpCountColor.eColor.PopUpColor_DamageCrane, _guagePos, new Vector2(75f, 75f), -damage.damage, true);

		if ( damage.damage > 0 )
		{
			eSe boom_se = eSe.b_se17;
			if ( damage.elem != CommonDefine.Element.Element_None )
			{
				// Element hit sounds run in element order from b_se11, as for enemy damage.
				boom_se = eSe.b_se11 + (int)damage.elem - 1;
			}
			// Stopping before replaying restarts the sound when hits overlap.
			if ( Sound.Instance.isPlayingSe( boom_se ) )
			{
				Sound.Instance.stopSe( boom_se );
			}
			Sound.Instance.playSe( boom_se );

			foreach ( CommonDefine.Effect effNo in damage.effectList.Keys )
			{
				// Each effect plays at the neck when its flag is true, otherwise at the origin.
				_part_battle._effectController.play( effNo, damage.effectList[effNo] ? neckTransform.position : Vector3.zero );
			}
			return true;
		}
		return false;
	}

    /// <summary>
    /// Takes element, race and size from the unit's master data, or just the element for a bomb
    /// item. It scales attack.attack by DamageDown on the passed object itself, then has
    /// ColosseumDamage compute the result with the leader defense multiplier.
    /// </summary>
    public ColosseumDamage CalculateColosseumDamage( Traffic_Unit attack, float comboPow = 1.0f)
	{
		CommonDefine.Element elem = CommonDefine.Element.Element_None;
		CommonDefine.Race_Type race = CommonDefine.Race_Type.Race_Type_None;
		CommonDefine.Unit_Size size = CommonDefine.Unit_Size.Unit_Size_None;
		Param_m_unit unit = MasterData.getUnitData( attack.m_unit_id );
		if ( unit != null )
		{
			elem = (CommonDefine.Element)unit.attribute;
			race = (CommonDefine.Race_Type)unit.race;
			size = (CommonDefine.Unit_Size)unit.size;
		}
		else if ( BattleUnitItem06.isBomb( attack.m_unit_id ) )
		{
			elem = BattleUnitItem06.getBombElem( attack.m_unit_id );
		}

		attack.attack = (int)( attack.attack * _craneSelecter._craneSkill.DamageDown( elem, race, size ) );
		ColosseumDamage		damage = new ColosseumDamage( attack );
		damage.Calcurate( comboPow, this, _craneSelecter._craneSkill, _craneSelecter._leaderSkills.GetCraneDeffenceup( elem, race, size, (float)hp_current_.Value / (float)_crane_data.calced_hp ), true );
		return damage;
	}

	/// <summary>
	/// Removes a fraction of the current HP, never going below 1. Example: HP 800, rate 0.25 and
	/// DamageDown 1 leave 600, and 200 is returned. At 0 HP nothing changes and 0 is returned.
	/// </summary>
	public int	DamageRate( float damageRate, CommonDefine.Element elm, CommonDefine.Race_Type race, CommonDefine.Unit_Size size )
	{
		int before_hp = hp_current_.Value;
		if ( before_hp > 0 )
		{
			damageRate *= _craneSelecter._craneSkill.DamageDown( elm, race, size );
			hp_current_.Value = Mathf.Clamp( (int)(hp_current_.Value * (1.0f - damageRate)), 1, before_hp );

		}
		int		dam = before_hp - hp_current_.Value;
		_popupNumbers.popUpPlay( PopUpCountColor.eColor.PopUpColor_DamageCrane, _guagePos, Vector2.zero, -dam, true );
		if ( dam > 0 )
		{
			StartCoroutine( _boxController.DamageAction() );
			StartCoroutine( _part_battle._mainPanel.PlayDamage() );
		}
		if ( _part_battle._saveData.state == Part_Battle.eState.GroupBattle && GroupBattleDataManager.instance != null && PhotonNetwork.connected )
		{
			GroupBattleDataManager.instance._this_side._traffic.other_dams.Add( new GroupBattleTraffic_OtherHpMove( dam ) );
		}
		return dam;
	}

	/// <summary>
	/// Applies flat damage with no defense or skills, clamped at 0. Values of 0 or less are
	/// ignored. Group battle traffic is only written when this client is connected and not the
	/// master client.
	/// </summary>
	public void		DamageNoEnemy( int dam, bool is_groupbattle_others = false )
	{
		if ( dam <= 0 )
		{
			return;
		}
		_popupNumbers.popUpPlay( PopUpCountColor.eColor.PopUpColor_DamageCrane, _guagePos, new Vector2( 30f, 30f ), -dam, true );
		int		after_hp = hp_current_.Value;

		after_hp = Mathf.Clamp( after_hp - dam, 0, after_hp );

		hp_current_.Value = after_hp;

		StartCoroutine( _boxController.DamageAction() );
		StartCoroutine( _part_battle._mainPanel.PlayDamage() );
		if ( _part_battle._saveData.state == Part_Battle.eState.Colosseum && ColosseumDataManager.instance != null )
		{
			ColosseumDataManager.instance._thisTraffic.other_dams.Add( new Traffic_OtherHpMove( dam ) );
		}
		else if ( !is_groupbattle_others && _part_battle._saveData.state == Part_Battle.eState.GroupBattle && GroupBattleDataManager.instance != null && !PhotonNetwork.isMasterClient && PhotonNetwork.connected )
		{
			GroupBattleDataManager.instance._this_side._traffic.other_dams.Add( new GroupBattleTraffic_OtherHpMove( dam ) );
		}
	}
    
	/// <summary>
	/// Heals by the maximum HP, with heal multipliers, and sets the gauge to 1 so the bar visibly
	/// refills from empty. It then returns control to the player.
	/// </summary>
	public void	RetryFromContinue()
	{
		Heal( _crane_data.calced_hp , false, true );
        hp_gauge_ = 1;
        uiCraneHPForeGround_.alpha = 1;
        enumCraneState_ = eCraneState.CraneState_NORMAL;
        isTouchMove = false;
	}
	#region ポーズ関連
	/// <summary>
	/// Forwards the pause to the crane. It returns early before Initialize has set _u_crane.
	/// Held-button flags are cleared on resume only for the fever crane.
	/// </summary>
	public void	SetPause( bool isPause )
	{
		_isPause = isPause;
		if ( crane_ != null )
		{
			crane_.SetPause( _isPause );
		}

		if ( _u_crane == null)
		{
			return;
		}

		if ( _isPause )
		{
			isTouchMove = false;

			if ( _u_crane.m_crane_id == 0 )
			{
				if ( _feverBallAnimator != null )
				{
					_feverBallAnimator.StartPlayback();
				}

				foreach ( ParticleSystem seq in _feverParticles )
				{
					if ( seq != null )
					{
						seq.Play();
					}
				}
			}
		}
		else
		{
			if ( _u_crane.m_crane_id == 0 )
			{
				if ( _feverBallAnimator != null )
				{
					_feverBallAnimator.StopPlayback();
				}
				foreach ( ParticleSystem seq in _feverParticles )
				{
					if ( seq != null )
					{
						seq.Pause();
					}
				}

				isMoveButtonRightPress_ = false;
				isMoveButtonLeftPress_ = false;
			}
		}
	}
	#endregion

	#region 交通量スリム
	/// <summary>
	/// Lets the crane and the unit controller write their state, and copies the power and weight
	/// flags into this side's traffic.
	/// </summary>
	public void		ColosseumTrafficUpdate( )
	{
		crane_.ColosseumTrafficUpdate( );
		ColosseumDataManager instance = ColosseumDataManager.instance;
		if ( instance != null )
		{
			instance._thisTraffic.crane_power_up = _crane_poweruped;
			instance._thisTraffic.crane_weight_up = _crane_weightuped;
		}
		unitManager_.ColosseumUpdate( );
	}
	#endregion

	#region ポイズン
	/// <summary>
	/// Ignores non-positive damage or turns. Otherwise it replaces any current poison outright,
	/// marks the right side as poisoned in Colosseum, and refreshes the power and weight colors.
	/// </summary>
	public void		SetPoison( int damage, int turn, bool is_this_side )
	{
		if ( damage <= 0 || turn <= 0 )
		{
			return;
		}
		_poisonDamage = damage;
		_poisonTurn = turn;
		crane_.SetPoison( true, _part_battle._codedData );
		if ( _part_battle._saveData.state == Part_Battle.eState.Colosseum && ColosseumDataManager.instance != null )
		{
			if ( is_this_side )
			{
				ColosseumDataManager.instance._thisTraffic.is_poison = true;
			}
			else
			{
				ColosseumDataManager.instance._oppositeTraffic.is_poison = true;
			}
		}
		if ( !_part_battle._codedData.is_in_gimmick )
		{
			_crane_poweruped = _part_battle._codedData.item_power > 1f;
			_crane_weightuped = _part_battle._codedData.item_weight > 1f;
			crane_.SetStateColor( _crane_poweruped, _crane_weightuped );
		}
	}
	public void		ResetPoison( )
	{
		crane_.SetPoison( false, _part_battle._codedData );
	}
	/// <summary>
	/// Runs once per non-fever turn from CatchDown. Each turn, poison deals its fixed damage and
	/// counts down, and the visual is reset at 0. Example: damage 50 for 3 turns ticks three times
	/// for 150 in total.
	/// </summary>
	private void		UpdateCraneState( )
	{
		if ( crane_._m_crane_id == 0 )
		{
			return;
		}

		if ( _poisonTurn > 0 && _poisonDamage > 0 )
		{
			hp_current_.Value = Mathf.Clamp( hp_current_.Value - _poisonDamage, 0, _crane_data.calced_hp );
			_popupNumbers.popUpPlay(PopUpCountColor.eColor.PopUpColor_DamageCrane, _guagePos, new Vector2(75f, 75f), -_poisonDamage, true);

			StartCoroutine( _boxController.DamageAction() );
			StartCoroutine( _part_battle._mainPanel.PlayDamage() );
			Sound.Instance.playSe( eSe.b_se37 );
			if ( _part_battle._saveData.state == Part_Battle.eState.Colosseum && ColosseumDataManager.instance != null )
			{
				ColosseumDataManager.instance._thisTraffic.other_dams.Add( new Traffic_OtherHpMove( _poisonDamage ) );
			}
			--_poisonTurn;
			if ( _poisonTurn <= 0 )
			{
				ResetPoison( );
			}
		}
		if ( !_part_battle._codedData.is_in_gimmick )
		{
			_crane_poweruped = _part_battle._codedData.item_power > 1f;
			_crane_weightuped = _part_battle._codedData.item_weight > 1f;
			crane_.SetStateColor( _crane_poweruped, _crane_weightuped );
		}
	}
	#endregion

    #region Unity

    void OnDestroy()
    {
        // Releases the HP holder, which is null if Initialize never reached its creation.
        if ( hp_current_ != null )
        {
            hp_current_.Delete( );
        }
    }

    #endregion

	/// <summary>
	/// A perfect block uses the second guard effect. The guard sound is restarted so back-to-back
	/// blocks each play it.
	/// </summary>
	public void ShieldAction(bool as_perfect)
	{
		CommonDefine.Effect eff = CommonDefine.Effect.Ef_Guard01;
		if ( as_perfect )
		{
			eff = CommonDefine.Effect.Ef_Guard02;
		}
		_part_battle._effectController.play( eff, crane_.transform_.position );
		if ( Sound.Instance.isPlayingSe( eSe.b_se40 ) )
		{
			Sound.Instance.stopSe( eSe.b_se40 );
		}
		Sound.Instance.playSe( eSe.b_se40 );
	}

}
