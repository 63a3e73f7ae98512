/*
 * Builds and switches between up to three crane-and-box sets (normal, fever, gimmick) for a
 * battle, and sends player input, damage, heal and pause to the right set. Initialize must run
 * first: it builds the normal set, then the fever set, then the gauge UI and touch input. Update
 * does nothing until CraneStartFromInitialize sets _isInitialized. The fever gauge is kept in
 * _part_battle._codedData.crane_fever and clamped to 0..20. StartFeverMode swaps to the fever box
 * at 20, and FeverCoroutine drains the gauge and swaps back, with _controllCrane null and
 * _isChangingBox true during each swap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class CraneSelecter : MonoBehaviour
{
	#region const
	/// <summary>
	/// CreateCraneSet appends the box id as three digits, so box id 2 loads Prefabs/Box/Box_002.
	/// </summary>
	private const string BOX_PATH_ = "Prefabs/Box/Box_";
	private static readonly string UNIT_PREFAB = "Prefabs/Units/Normal";
	#endregion
	
	public static int s_craneId = 1;
	
	private Part_Battle _part_battle;
	private Transform _uiRoot;
	private Transform _root;
	
	/// <summary>
	/// The set that gets input and box damage actions. It points at _normal, _fever or _gimmick,
	/// and is null while boxes swap.
	/// </summary>
	public CraneSet _controllCrane { get; private set; }
	/// <summary>
	/// HP, heal, damage and status calls go to _normal._crane even while the fever or gimmick set
	/// is in control.
	/// </summary>
	private CraneSet _normal, _fever, _gimmick;
	
	public GimmickLoader _gimmickLoader { get; private set; }
	
	public BattleUnitLeaderSkills _leaderSkills { get; set; }
	public CraneSkill _craneSkill { get; set; }
	
	/// <summary>
	/// When true, FeverCoroutine stops draining the gauge, except in Colosseum and GroupBattle,
	/// where it drains anyway.
	/// </summary>
	public bool _feverStop { get; set; }
	private GameObject _feverStart;
	
	private BGController _bg;
	
	//UI操作系
	public bool _isInitialized { get; private set; }
	public TouchInput _touchInput { get; private set; }
	/// <summary>
	/// Recomputed in every Update. _Down_isControllable also needs _pressDownCenter false, no
	/// background animation playing and _lock_down_button clear.
	/// </summary>
	public bool _LR_isControllable { get; private set; }
	public bool _Down_isControllable { get; private set; }
	private bool _isPause;
	public bool _pressDownCenter = true;
	/// <summary>
	/// True during a box swap. It makes IsPauseAvairable false, blocks left/right control in
	/// Update, and makes StartBonus wait.
	/// </summary>
	private bool _isChangingBox;
	
	//捕獲フィーバー状態
	private float _dispFeverLevel;
	private UIBattleFeverStar[] _feverStars;
	private UITexture _feverEffect;

	/// <summary>
	/// Colosseum combo count. Each damage call resets the timer below to one second, and Update
	/// zeroes the count when the timer runs out.
	/// </summary>
	private int _colosseumCombonum = 0;
	private float _colosseumComboResetTime = 0f;


	/// <summary>
	/// Colosseum damage computed per attack, matched by flying_order, so repeated calls for one
	/// attack return the same damage and advance the combo only once.
	/// </summary>
	private List<ColosseumDamage> _damageList = new List<ColosseumDamage>();

	public Vector3 crane_neck_pos{ get; private set; }

	/// <summary>
	/// True while a WaitAndSetPause coroutine is waiting. SetPause clears it instead of starting
	/// another, which makes the waiting coroutine quit.
	/// </summary>
	private bool _on_WatiAndSetPause = false;
	
	public bool isLive
	{
		get{ return _normal._crane.isLive; }
	}
	
	public bool isLiveGauge
	{
		get{ return _normal._crane.isLiveGauge; }
	}
	
	public bool IsPauseAvairable {
		get {
			if (_isChangingBox) return false;
			if (_controllCrane == null) return false;
			if (! _controllCrane._crane.canPause) return false;
			return true;
		}
	}
	
	public bool _lock_down_button{ get; private set; }
	
	/// <summary>
	/// Current HP over the calculated max of the normal crane, e.g. 300 of 1200 gives 0.25.
	/// CatchDown passes it to the leader-skill rates.
	/// </summary>
	public float craneHpRate
	{get{return (float)_normal._crane.hp_current / (float)_normal._crane.crane_data.calced_hp;}}

	public bool isPopUping{get{return _controllCrane._units.is_popuping;}}

	public bool _is_in_feverdamaging{get; private set;}

	/// <summary>
	/// Coroutine that must finish before StartGame. Leader skills come from the first user unit,
	/// the friend unit in Quest or Colosseum, and the first party unit of each friend station in
	/// GroupBattle. Crane skill id 1 is used in Mine or when no user crane is found. Then the
	/// normal set is built and awaited, and after it the fever set.
	/// </summary>
	public IEnumerator Initialize(Transform root,Transform uiRoot, Part_Battle part_battle)
	{
		_root = root;
		_uiRoot = uiRoot;
		_part_battle = part_battle;

		_leaderSkills = new BattleUnitLeaderSkills ();
		if (_part_battle._user_units != null && _part_battle._user_units.Length > 0) {
			Param_m_unit mLeaderUnit = MasterData.getUnitData (_part_battle._user_units [0].m_unit_id);
			_leaderSkills.AddSkill (mLeaderUnit.leader_skill_no);
		}

		if (_part_battle._saveData.friendUnit != null) {
			if (_part_battle._saveData.state == Part_Battle.eState.Quest ||
			    _part_battle._saveData.state == Part_Battle.eState.Colosseum) {
				Param_m_unit mFriend = MasterData.getUnitData (_part_battle._saveData.friendUnit.m_unit_id);
				if (mFriend != null) {
					_leaderSkills.AddSkill (mFriend.leader_skill_no);
				}
			}
		}

		if (_part_battle._saveData.state == Part_Battle.eState.GroupBattle) {
			GroupBattleDataManager data_mgr = GroupBattleDataManager.instance;
			if (data_mgr != null) {
				foreach (GroupBattleDataManager.Stational stational in data_mgr._friend_stationals) {
					if (stational._party.Length > 0) {
						Param_m_unit mFriend = MasterData.getUnitData (stational._party [0].m_unit_id);
						if (mFriend != null) {
							_leaderSkills.AddSkill (mFriend.leader_skill_no);
						}
					}
				}
			}
		}
		
		Param.UserCrane uCrane = GetServer_UserCraneMng.GetUserCrane (_part_battle._saveData.u_crane_id);
		if (_part_battle._saveData.state != Part_Battle.eState.Mine &&
		    uCrane != null) {
			_craneSkill = new CraneSkill (uCrane.m_crane_id);
		} else {
			// skilless
			_craneSkill = new CraneSkill (1);
		}
		
		// The battle opens in a gimmick box for a Quest already in gimmick, the gimmick editor, or
		// Mine. The normal set then gets the save's gimmick id and a party size of 0.
		bool firstGimmick = false;
		if( (_part_battle._saveData.state == Part_Battle.eState.Quest &&
		     _part_battle._codedData.is_in_gimmick) ||
		   _part_battle._saveData.state == Part_Battle.eState.GimmickEditor ||
		   _part_battle._saveData.state == Part_Battle.eState.Mine){
			firstGimmick = true;
		}
		
		List<UnitSaveData> normal_savedata = _part_battle._saveData.normal_units;
		int normal_box_id = 1;
		int normal_crane_id = _part_battle._saveData.u_crane_id;
		
		// Only a Quest that resumes in gimmick switches to box 2, crane id -1 and no saved units.
		// GimmickEditor and Mine keep box 1 and the save's crane and units.
		if (firstGimmick && _part_battle._saveData.state == Part_Battle.eState.Quest) {
			normal_savedata = null;
			normal_box_id = 2;
			normal_crane_id = -1;
		}
		
		int normal_gimmick_id = 0;
		if (firstGimmick) {
			normal_gimmick_id = _part_battle._saveData.gimmick_id;
		}
		
		int normal_paty_num = _part_battle._saveData.party_num;

		if (firstGimmick) {
			normal_paty_num = 0;
		}
		
		_normal = new CraneSet();
		// The normal set is awaited before InitialSkill and the max HP read below, so both see an
		// initialized crane.
		yield return StartCoroutine (CreateCraneSet(_normal, normal_box_id, normal_crane_id, normal_gimmick_id, normal_paty_num, normal_savedata, false));
		_controllCrane = _normal;
		_normal._crane.InitialSkill ();

		_craneSkill._crane_max_hp = _normal._crane.crane_data.calced_hp;
		
		//フィーバー
		_fever = new CraneSet();
		// Box id 0 also reaches the unit controller as its fever flag (box_id == 0). Crane id 0,
		// no gimmick and the same party size are used, with downPlace true while the normal set
		// passed false.
		yield return StartCoroutine (CreateCraneSet(_fever, 0, 0, 0, normal_paty_num, _part_battle._saveData.fever_units, true));
		
		_dispFeverLevel = 0;
		Transform feverGaugeTrans = uiRoot.FindChild("gauge/Fever_gauge");
		// 20 stars match the 0..20 gauge range. Children are named 01 to 20, so star index i
		// stands for level i+1.
		_feverStars = new UIBattleFeverStar[20];
		for(int i=0; i < 20; ++i){
			GameObject obj = feverGaugeTrans.FindChild((i+1).ToString("00")).gameObject;
			obj.SetActive (true);
			_feverStars[i] = obj.AddComponent<UIBattleFeverStar>();
		}
		_feverEffect = uiRoot.FindChild("gauge/trans_fever/fever_eff").GetComponent<UITexture>();
		
		//切り替え系演出
		_feverStart = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/GUI/Battle/Panel_fever_start"));
		Utility.setParent (_feverStart, uiRoot);
		_feverStart.SetActive (false);
		
		//入力受付
		_touchInput = gameObject.AddComponent<TouchInput>();
		_touchInput.Initialize(this, part_battle._monsterInfo);
		
		//BG背景
		_bg = part_battle._bgController;
		// Only x is restored from the save. y and z stay as the crane controller placed them.
		Vector3 pos = _controllCrane._crane.craneTransform.position;
		pos.x = _part_battle._saveData.crane_x;
		_controllCrane._crane._transform.position = pos;
		while (_fever == null || _fever._units == null) {
			yield return 0;
		}
		StartCoroutine(_fever._units.InitialAppear_Line_Out());
	}
	
	//ボックス生成
	private IEnumerator CreateCraneSet(CraneSet set, int box_id, int u_crane_id, int gimmick_id, int paty_num, List<UnitSaveData> unitSaveData, bool downPlace = true)
	{
		set._obj = (GameObject)Instantiate(Resources.Load(BOX_PATH_ + box_id.ToString ("000")), Vector3.zero, Quaternion.identity);
		Utility.setParent(set._obj, _root);
		
		set._box = set._obj.AddComponent<BoxAnimationController>();
		
		var casePos = set._obj.transform.Find("case_pos");
		
		GameObject craneObj = (GameObject)Instantiate(Resources.Load("Prefabs/CraneController"));
		set._crane = craneObj.GetComponent<CraneController>();
		
		GameObject unitsSelecter = new GameObject("UnitsSelecter");;
		Utility.setParent(unitsSelecter, casePos);
		
		GameObject unitsObj = (GameObject)Instantiate(Resources.Load(UNIT_PREFAB));
		Utility.setParent(unitsObj, unitsSelecter.transform);
		set._units = unitsObj.GetComponent<BattleUnitController>();
		
		set._box.Initialize(!downPlace, set._units);
		
		yield return StartCoroutine(set._units.Initialize(set._crane, _part_battle, paty_num, unitSaveData, box_id == 0));
		
		yield return StartCoroutine(set._crane.Initialize(casePos, _uiRoot, _part_battle, set._units, set._box, u_crane_id, _part_battle._codedData.crane_hp.Value));
		
		// An existing object named GimmickLoader is reused. Otherwise one is created beside this
		// object, so the normal and gimmick sets share one loader.
		if(gimmick_id != 0){
			GEvent.setRootCraneBoxPosObject = casePos.gameObject;
			GimmickRewardPop.SetCasePosObject(casePos.gameObject);
			
			GameObject objLoader = GameObject.Find ("GimmickLoader");
			if (objLoader == null) {
				GameObject obj = Instantiate (Resources.Load ("Gimmick/GimmickLoader")) as GameObject;
				objLoader = obj;
				objLoader.name = "GimmickLoader";
				objLoader.transform.parent = this.transform.parent;
			}
			
			_gimmickLoader = objLoader.GetComponent<GimmickLoader>();

			string gimmick_name = MasterData.getGimmickFilename (gimmick_id);

			yield return StartCoroutine(_gimmickLoader.LoadGimmiks(casePos, gimmick_name, _part_battle._saveData.gimmick_data, _part_battle._effectController, _part_battle, set._units, unitSaveData));
			_part_battle._gimickManager.Initialize();
		}
	}
	
	//ゲームスタート
	public IEnumerator StartGame()
	{
		yield return StartCoroutine(_normal._units.InitialAppear_Fall());
		GimmickSound.isInitialized = true;
	}
	
	/// <summary>
	/// Acts only while the normal crane is still in its initial state. It starts both cranes and
	/// sets _isInitialized, which Update waits for.
	/// </summary>
	public void CraneStartFromInitialize()
	{
		if(_normal._crane.enumCraneState_ == CraneController.eCraneState.CraneState_INITIAL)
		{
			_normal._crane.StartFromInitial();
			_fever._crane.StartFromInitial();

			_isInitialized = true;
			_fever._box.SetInitializedOff();
		}
	}
	
	/// <summary>
	/// Gain is skipped while fever_stop_turn is positive. Otherwise the result is clamped, so 19.5
	/// + 1 gives exactly 20, the value StartFeverMode checks for.
	/// </summary>
	public void AddFever(float add = 1f)
	{
		if (_part_battle._saveData.fever_stop_turn > 0) {
			return;
		}
		_part_battle._codedData.crane_fever = Mathf.Clamp (_part_battle._codedData.crane_fever+add, 0, 20);
	}
	public void FeverDamage(int damage){
		StartCoroutine (FeverDamageRoutine (damage));
	}

	/// <summary>
	/// Removes one gauge point per damage point, each with an explosion at the top lit star and a
	/// restarted sound, 0.15 s apart in unpaused time. Inside the loop the stored gauge gets the
	/// level from before each decrement. The final value is written after a further 0.15 s.
	/// Example: gauge 5 and damage 3 end at 2; damage above the gauge stops at 0.
	/// </summary>
	public IEnumerator FeverDamageRoutine(int damage){
		_is_in_feverdamaging = true;
		float current_fever = _part_battle._codedData.crane_fever;
		var sound_mgr = Sound.Instance;
		while (true) {
			if (damage <= 0)
				break;
			if (current_fever <= 0)
				break;

			// Top lit star: level 5 gives (int)4.99 = 4, the fifth star, and level 0.5 gives 0.
			// The result is clamped to 0..19.
			var eff_pos_idx = Mathf.Clamp ((int)(current_fever - 0.01f), 0, _feverStars.Length-1);
			var eff_pos = _feverStars [eff_pos_idx].transform.position;
			_part_battle._effectController.play2D (CommonDefine.Effect.Ef_Fever_Explosion, eff_pos);

			// Stopping first restarts the sound on each step instead of layering it.
			if (sound_mgr.isPlayingSe (eSe.b_se20)) {
				sound_mgr.stopSe (eSe.b_se20);
			}
			sound_mgr.playSe (eSe.b_se20);

			float wait = 0.15f;
			while (wait > 0) {
				yield return 0;
				if (!_isPause)
					wait -= Time.deltaTime;
			}
			_part_battle._codedData.crane_fever = current_fever;
			damage--;
			current_fever = Mathf.Clamp(current_fever-1, 0f, 20);
		}
		yield return new WaitForSeconds (0.15f);
		_part_battle._codedData.crane_fever = current_fever;
		_is_in_feverdamaging = false;
	}

	/// <summary>
	/// Without isFirstFever, it starts only when the gauge is exactly 20 and fever is not already
	/// on. It locks the down button and waits 2 s of unpaused time if a leveled item is being
	/// thrown. Then it blocks input, sets is_fever, shows the start panel for 0.3 s and waits out
	/// any pause before the swap.
	/// </summary>
	public IEnumerator StartFeverMode(bool isFirstFever = false)
	{
		//フィーバー状態でなければ、フィーバーは発動しない
		if(!isFirstFever){
			if(_part_battle._codedData.crane_fever != 20 || _part_battle._codedData.is_fever) {
				yield break;
			} 
		}
		_lock_down_button = true;
		
		//気絶管理は、フィーバーに入る入らない関係なく気絶カウントを減らしたい
		//オーラインジェクタブル中は待って強制フィーバー
		if (BattleUnitLeveledItem._inThrowing > 0)
		{
			float wait_time = 2.0f;
			while (wait_time > 0.0f)
			{
				yield return 0;
				if (! _isPause)
					wait_time -= Time.deltaTime;
			}
		}

		_isChangingBox = true;
		Sound.Instance.stopBgm (true, 0.5f);
		_touchInput.SetPause (true);
		SetInputButtonRightFlag (false);
		SetInputButtonLeftFlag (false);
		
		_part_battle._codedData.is_fever = true;
		_feverStart.SetActive (true);
		Sound.Instance.playSe (eSe.b_se3);
		
		float restTime = 0.3f;
		while (restTime > 0) {
			if (! _isPause)
				restTime -= Time.deltaTime;
			yield return 0;
		}
		while (_isPause) {
			yield return 0;
		}

		// With _controllCrane null, the input setters and the neck-position read in Update skip.
		// It is set again only after both boxes finish changing.
		_controllCrane = null;
		yield return StartCoroutine (_normal._box.DisappearTrigger ());
		yield return StartCoroutine (_fever._box.AppearTrigger (true));
		while (_fever._box._is_changing || _normal._box._is_changing) {
			yield return 0;
		}
		_controllCrane = _fever;

		_isChangingBox = false;
		_feverStart.SetActive (false);
		_lock_down_button = false;
		_touchInput.SetPause (false);
		SetInputButtonRightFlag (false);
		SetInputButtonLeftFlag (false);
		StartCoroutine(_part_battle.PlayBgm());
		// Draining runs in its own coroutine, so this one ends once the swap is done.
		StartCoroutine(FeverCoroutine());
	}
	
	/// <summary>
	/// Rounds the gauge, then removes one point every 0.35 s of unpaused time until it hits 0. From
	/// 20 that takes 21 ticks, about 7.35 s. If either box object has been destroyed, as StartBonus
	/// does, it exits without swapping back.
	/// </summary>
	private IEnumerator FeverCoroutine()
	{
		_part_battle._codedData.crane_fever = Mathf.Round (_part_battle._codedData.crane_fever);
		while(_part_battle._codedData.is_fever)
		{
			if (_fever._obj == null || _normal._obj == null) {
				yield break;
			}
			//フィーバーを減らす
			float restTime = 0.35f;
			while (restTime > 0) {
				if (! _isPause)
					restTime -= Time.deltaTime;
				yield return 0;
			}
			
			// Empty branch: with _feverStop set outside Colosseum and GroupBattle, the gauge holds
			// and the loop keeps waiting.
			if(this._feverStop && _part_battle._saveData.state != Part_Battle.eState.Colosseum && _part_battle._saveData.state != Part_Battle.eState.GroupBattle){}
			else {
				if(_part_battle._codedData.crane_fever <= 0){
					_part_battle._codedData.crane_fever = 0;
					break;
				}
				_part_battle._codedData.crane_fever--;
			}
		}
		
		//入力禁止
		_lock_down_button = true;
		
		//掴んで戻り中は待機
		while (_fever._obj != null && _fever._crane._is_on_crane_turn) {
			yield return 0;
		}
		
		//気絶管理の、処理の途中は待て
		if (BattleUnitLeveledItem._inThrowing > 0)
		{
			float wait_time = 2.0f;
			while (wait_time > 0.0f)
			{
				yield return 0;
				if (! _isPause)
					wait_time -= Time.deltaTime;
			}
		}
		
		//設置やら戻りの演出中ならば、戻りが終わるまで待機
		while (_fever._obj != null && _fever._crane._is_on_crane_turn) {
			yield return 0;
		}
		
		//切り替え開始に向けて入力禁止
		_isChangingBox = true;
		_touchInput.SetPause (true);
		SetInputButtonRightFlag (false);
		SetInputButtonLeftFlag (false);
		Sound.Instance.stopBgm (true, 0.5f);
		
		//ボックス切り替え
		if(_fever._obj != null && _normal._obj != null){
			while (_isPause) {
				yield return 0;
			}

			_controllCrane = null;
			yield return StartCoroutine (_fever._box.DisappearTrigger ());
			yield return StartCoroutine (_normal._box.AppearTrigger (true));
			while (_fever._box._is_changing || _normal._box._is_changing) {
				yield return 0;
			}
			_controllCrane = _normal;
			_part_battle._codedData.is_fever = false;
		}
		
		//生アームの入力を再開
		_lock_down_button = false;
		_isChangingBox = false;
		_touchInput.SetPause (false);
		SetInputButtonRightFlag (false);
		SetInputButtonLeftFlag (false);
		// アーム配置が変わるので、BGMを変える
		StartCoroutine( _part_battle.PlayBgm() );
		_part_battle.FeverFinishCB();
	}
	
	//入力
	public IEnumerator CatchDown()
	{
		_touchInput._is_first_down_locked = false;
		if(_controllCrane != null)
		{
			float crane_power = 1f;
			float crane_weight = 1f;

			if(! _part_battle._saveData.is_fever)
			{
				crane_power = _part_battle._codedData.item_power;
				_part_battle._codedData.item_power = 1f;

				crane_weight = _part_battle._codedData.item_weight;
				_part_battle._codedData.item_weight = 1f;
			}

			crane_power *= _leaderSkills.GetArmPowerupRate (craneHpRate);
			crane_weight *= _leaderSkills.GetCraneWeightupRate(craneHpRate);

			if (_part_battle._saveData.crane_power_down_turn > 0) {
				crane_power *= _part_battle._saveData.crane_power_down_rate;
			}
			if (_part_battle._saveData.crane_weight_down_turn > 0) {
				crane_weight *= _part_battle._saveData.crane_weight_down_rate;
			}

			yield return StartCoroutine( _controllCrane._crane.CatchDown( crane_power, crane_weight ) );

			// The down turns count down only while the saved gauge is below 20. They can go below
			// 0, which the > 0 checks above treat as inactive.
			if(! _part_battle._saveData.is_fever)
			{
				int turn_heal = 0;
				turn_heal += _craneSkill.GetTurnheal ();

				if(turn_heal > 0)
				{
					//回復を発動し、なおかつ敵が回復以外を行わない様にする
					_normal._crane.Heal(turn_heal, false, false, false);
				}
				
				//残り turn 数を減らす
				if( _part_battle._saveData.crane_fever < 20 ){
					_part_battle._saveData.crane_power_down_turn --;
					_part_battle._saveData.crane_weight_down_turn --;
					Debug.LogWarning( "crane_power_down rest_trun is " + _part_battle._saveData.crane_weight_down_turn );
				}
			}
		}
	}
	
	public void HealPowerdownHeal(){
		StartCoroutine (HealPowerdownHeal_routine ());
	}
	/// <summary>
	/// Heals each leader-skill amount in turn, 0.2 s apart. An empty list does nothing.
	/// </summary>
	private IEnumerator HealPowerdownHeal_routine(){
		List<int> pd_heals = _leaderSkills.GetTurnheal(_normal._crane.crane_data.calced_hp);
		foreach(int pd_heal in pd_heals){
			_normal._crane.Heal(pd_heal, false, false, false);
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	//左右キーが押下されてるか否か
	public void SetInputButtonRightFlag(bool flg)
	{
		if(_LR_isControllable && _controllCrane != null) _controllCrane._crane.SetInputButtonRightFlag(flg);
	}
	
	public void SetInputButtonLeftFlag(bool flg)
	{
		if(_LR_isControllable && _controllCrane != null) _controllCrane._crane.SetInputButtonLeftFlag(flg);
	}
	
	public void RetryFromContinue()
	{
		_controllCrane._crane.RetryFromContinue ();
	}

	public int Heal(int heal = -1)
	{
		return _normal._crane.Heal( heal, false, true, false );
	}
	
	/// <summary>
	/// In group battle, each friend AI first gets the same damage unless group_battle_ai_no_damage
	/// is set. Then the normal crane takes it and its result is returned.
	/// </summary>
	public int Damage(int damage, CommonDefine.Element elm = CommonDefine.Element.Element_None, CommonDefine.Race_Type race = CommonDefine.Race_Type.Race_Type_None, CommonDefine.Unit_Size size = CommonDefine.Unit_Size.Unit_Size_None, bool group_battle_ai_no_damage = false)
	{
		if(GroupBattleDataManager.instance != null && ! group_battle_ai_no_damage)
		{
			foreach(var ai in GroupBattleDataManager.instance._friend_ai_list)
			{
				ai.Damage(damage, elm, race, size);
			}
		}

		return _normal._crane.Damage(damage, elm, race, size);
	}

	public int DamageRate(float damage, CommonDefine.Element elm = CommonDefine.Element.Element_None, CommonDefine.Race_Type race = CommonDefine.Race_Type.Race_Type_None, CommonDefine.Unit_Size size = CommonDefine.Unit_Size.Unit_Size_None)
	{
		return _normal._crane.DamageRate(damage, elm, race, size);
	}
	
	public void DamageNoEnemy(int dam, bool is_groupbattle_others = false)
	{
		_normal._crane.DamageNoEnemy (dam, is_groupbattle_others);
	}
	
	/// <summary>
	/// A nonpositive turn does nothing. A rate applies only strictly between 0 and 1, replacing any
	/// current down state and its turn count. Example: turn 3, power_down 0.7 and weight_down 1 set
	/// only the power-down, for 3 turns.
	/// </summary>
	public IEnumerator AttackCraneState(int turn, float power_down, float weight_down)
	{
		if(turn <= 0){
			yield break;
		}
		
		if(power_down > 0 && power_down < 1){
			//現在のターンを初期化
			_part_battle._saveData.crane_power_down_rate = power_down;
			_part_battle._saveData.crane_power_down_turn = turn;
			_part_battle._mainPanel._skillIcons.AddState (UIBattleSkillIconManager.eSkillIcon.Skill_CraneIcon04, turn, true);
		}
		if(weight_down > 0 && weight_down < 1){
			//現在のターンを初期化
			_part_battle._saveData.crane_weight_down_rate = weight_down;
			_part_battle._saveData.crane_weight_down_turn = turn;
			_part_battle._mainPanel._skillIcons.AddState (UIBattleSkillIconManager.eSkillIcon.Skill_CraneIcon05, turn, true);
		}
	}

	/// <summary>
	/// Looks up the damage for the attack and applies that entry to the normal crane. Box and panel
	/// damage animations play only when the crane reports the hit as applicable.
	/// </summary>
	public int ExecuteColosseumDamage (Traffic_Unit attack)
	{
		_colosseumComboResetTime = 1;

		int damage = PresetColosseumDamage (attack);

		var dam_data = _damageList.Find (item => item.flying_order == attack.flying_order);
		if (dam_data == null)
			return 0;

		// damage
		bool is_applicalble_core = _normal._crane.ExecuteColosseumDamage (dam_data);
		
		if (is_applicalble_core) {
			// action
			if (_controllCrane != null)
				StartCoroutine (_controllCrane._box.DamageAction ());
			StartCoroutine (_part_battle._mainPanel.PlayDamage ());
		}

		return damage;
	}

	/// <summary>
	/// The first call for a flying_order advances the combo and computes the damage with combo
	/// power; later calls return the stored value. Offline, it also updates the opponent: 0.5 fever
	/// (capped at 20) when the opponent is not in fever and the combo count is additive, plus an HP
	/// absorb for absorb skills.
	/// </summary>
	public int PresetColosseumDamage (Traffic_Unit attack)
	{
		_colosseumComboResetTime = 1;

		foreach (var item in _damageList) {
			if (item.flying_order == attack.flying_order) {
				return item.damage;
			}
		}

		var comboPower = ComboManager.GetComboPower (++_colosseumCombonum, _part_battle._colosseumEnemy._o_crane_skill.GetComboPowerup ());
		var damage = _normal._crane.CalculateColosseumDamage (attack, comboPower);
		if (! PhotonNetwork.connected) {
			if (! ColosseumDataManager.instance._oppositeTraffic.isInFever && ComboManager.isAdditive (_colosseumCombonum)) {
				ColosseumDataManager.instance._oppositeTraffic.fever_real += 0.5f;
				ColosseumDataManager.instance._oppositeTraffic.fever_real = Mathf.Min (ColosseumDataManager.instance._oppositeTraffic.fever_real, 20.0f);
			}

			if (damage.skill.skill_type == (int)CommonDefine.Normal_Skill.Battleunitskill_Hpabsorb) {
				_part_battle._colosseumEnemy.DummyAbsorb (damage);
			}
		}

		_damageList.Add (damage);
		return damage.damage;
	}

	/// <summary>
	/// flying_order values of friend HP moves already applied. It is replaced each frame with the
	/// current list, so each move applies once while it stays listed.
	/// </summary>
	private List<int> _groupbattle_reached_other_hpmoves = new List<int> ();
	/// <summary>
	/// Does nothing until _isInitialized. Each frame it recomputes controllability, animates the
	/// gauge display, and syncs state for Colosseum or GroupBattle.
	/// </summary>
	void Update()
	{
		if(_isInitialized == false) return;
		
		//座標取得
		if(_controllCrane != null && _controllCrane._crane != null)crane_neck_pos = _controllCrane._crane.neckTransform.position;

		//入力操作
		_LR_isControllable = !_isChangingBox && _controllCrane != null && _controllCrane._crane.isControllEnabled_ && !_part_battle._isFinish && !BattleStopEffect._is_playing;
		_Down_isControllable = _LR_isControllable && !_pressDownCenter && !_bg._isPlay && !_lock_down_button;
		
		//フィーバーメーター変化
		if(_part_battle._codedData.crane_fever > _dispFeverLevel){
			// The display climbs 20 per second, so empty to full takes one second.
			_dispFeverLevel = Mathf.Min (_dispFeverLevel + Time.deltaTime*20, _part_battle._codedData.crane_fever);
		}else if(_part_battle._codedData.crane_fever < _dispFeverLevel){
			_dispFeverLevel = _part_battle._codedData.crane_fever;
		}
		if (! this._isPause) {
			float eff_alpha = 0f;
			eff_alpha = UIBattleFeverStar.GetEffectAlpha (_dispFeverLevel, _part_battle._codedData.is_fever, false);
			// The glow shows only in fever or when the display is full, and keeps its last alpha
			// while paused.
			if (_part_battle._codedData.is_fever || _dispFeverLevel == 20) {
				_feverEffect.alpha = eff_alpha;
			} else {
				_feverEffect.alpha = 0f;
			}
		}

		if (_part_battle._saveData.state == Part_Battle.eState.Colosseum) {
			var mgr = ColosseumDataManager.instance;
			if (mgr != null) {
				mgr._thisTraffic.fever_real = _part_battle._codedData.crane_fever;
				mgr._thisTraffic.isInFever = _part_battle._codedData.is_fever;
				
				if (_part_battle._codedData.is_fever) {
					_fever._crane.ColosseumTrafficUpdate();
				} else {
					_normal._crane.ColosseumTrafficUpdate();
				}
			}

			if (_colosseumComboResetTime > 0) {
				_colosseumComboResetTime -= Time.deltaTime;
				if (_colosseumComboResetTime <= 0) {
					_colosseumCombonum = 0;
				}
			}
		} else if (_part_battle._saveData.state == Part_Battle.eState.GroupBattle) {
			_Update_GroupBattle ();
		}
	}
	
	/// <summary>
	/// Applies HP moves sent by friend sides once each: positive dam as damage, negative as heal,
	/// and records each flying_order as reached. Then drops this side's outgoing moves once every
	/// friend side has reached them. Master or offline publishes its own HP; other clients take the
	/// master's.
	/// </summary>
	private void _Update_GroupBattle()
	{
		var data_mgr = GroupBattleDataManager.instance;
		if (data_mgr == null)
			return;
		
		List<int> reached = new List<int> ();
		foreach (var side in data_mgr._friend_sides) {
			if (side == null)
				continue;
			foreach (var dam in side._traffic.other_dams) {
				reached.Add (dam.flying_order);
				
				if (_groupbattle_reached_other_hpmoves.Contains (dam.flying_order))
					continue;
				data_mgr._this_side._traffic.reached_flying_order.Add (dam.flying_order);
				if (dam.dam > 0) {
					DamageNoEnemy (dam.dam, true);
				} else if (dam.dam < 0) {
					_normal._crane.Heal (-dam.dam, false, true, true);
				}
			}
		}
		_groupbattle_reached_other_hpmoves = reached;

		// support_1 で acton が残ってるか
		foreach (var dam in data_mgr._this_side._traffic.other_dams) {
			var remove_flg = true;
			foreach (var side in data_mgr._friend_sides) {
				if (side == null)
					continue;
				if (! side._traffic.reached_flying_order.Contains (dam.flying_order)) {
					remove_flg = false;
				}
			}

			if (remove_flg) {
				// Marked -1 so RemoveAll deletes them after the loops, because a list can't be
				// changed while it is being enumerated.
				dam.flying_order = -1;
			}
		}
		data_mgr._this_side._traffic.other_dams.RemoveAll (a => a.flying_order < 0);

		// 自分の HP
		if (PhotonNetwork.isMasterClient || ! PhotonNetwork.connected) {
			data_mgr._this_side._traffic.hp_real = _normal._crane.hp_current_.Value;
		} else {
			var side = data_mgr.getMasterDataSet ();
			if (side != null) {
				data_mgr._this_side._traffic.hp_real = side._traffic.hp_real;
				_normal._crane.hp_current_.Value = data_mgr._this_side._traffic.hp_real;
			}
		}

		// fever
		data_mgr._this_side._traffic.isInFever = _part_battle._codedData.is_fever;
	}
	
	//BOXガシャの結果演出
	public IEnumerator StartBonus()
	{
		while(_isChangingBox) {
			yield return 0;
		}
		_isChangingBox = true;
		_leaderSkills.Clear ();
		_craneSkill.Clear ();
		_touchInput.SetPause (true);
		SetInputButtonRightFlag (false);
		SetInputButtonLeftFlag (false);
		
		//使い終わったボックスを削除
		CraneSet loser, winner;
		if (_part_battle._codedData.is_fever) {
			loser = _normal;
			winner = _fever;
		} else {
			loser = _fever;
			winner = _normal;
		}
		
		Destroy(loser._obj);
		loser._obj = null;
		
		_gimmick = new CraneSet();
		yield return StartCoroutine(CreateCraneSet(_gimmick, 2, -1, _part_battle._saveData.gimmick_id, 0, null));
		_gimmickLoader.SetMoveFalse();
		
		yield return StartCoroutine (winner._box.DisappearTrigger ());
		yield return StartCoroutine(_gimmick._box.AppearTrigger(false));
		
		while (_gimmick._box._is_changing)
			yield return 0;
		
		_gimmickLoader.SetColliderEnable();

		while (winner._box._is_changing)
			yield return 0;

		_controllCrane = _gimmick;
		_gimmick._crane.StartFromInitial();
		
		Destroy(winner._obj);
		winner._obj = null;
		
		_touchInput.SetPause (false);
		SetInputButtonRightFlag(false);
		SetInputButtonLeftFlag(false);
		
		yield return 0;
		
		_gimmickLoader.SetRigidbodyisntKinematic();
		
		GimmickSound.isInitialized = true;
		
		_isChangingBox = false;
		
		yield return 0;
	}


	/// <summary>
	/// Repeats of the current state are ignored, and _isPause changes at once. Pausing boxes, units
	/// and cranes waits until no box is changing. A call that reverses a still-pending one cancels
	/// it, so the components stay in their earlier state, which again matches _isPause.
	/// </summary>
	public void SetPause(bool isPause)
	{
		if (_isPause == isPause)
			return;

		if (isPause) {
			SetInputButtonRightFlag (false);
			SetInputButtonLeftFlag (false);
		}

		if (_touchInput != null)
			_touchInput.SetPause(isPause);

		//箱内ユニットが跳ねてる時に止めると、強制終了になる緊急対応
		if (! _on_WatiAndSetPause)
			StartCoroutine(WaitAndSetPause(isPause));
		else
			_on_WatiAndSetPause = false;

		_isPause = isPause;
	}
	
	private IEnumerator WaitAndSetPause(bool isPause)
	{
		_on_WatiAndSetPause = true;
		while ((_normal != null && _normal._box != null && _normal._box._is_changing) ||
		       (_fever != null && _fever._box != null && _fever._box._is_changing) ||
		       (_gimmick != null && _gimmick._box != null && _gimmick._box._is_changing))
		{
			if (! _on_WatiAndSetPause)
				yield break;
			yield return 0;
		}

		_on_WatiAndSetPause = false;

		if (_normal != null)
		{
			if (_normal._units != null) _normal._units.SetPause(isPause);
			if (_normal._box != null) _normal._box.SetPause(isPause);
			if (_normal._crane != null) _normal._crane.SetPause(isPause);
		}

		if (_fever != null)
		{
			if (_fever._units != null) _fever._units.SetPause(isPause);
			if (_fever._box != null) _fever._box.SetPause(isPause);
			if (_fever._crane != null) _fever._crane.SetPause(isPause);
		}

		if (_gimmick != null)
		{
			if (_gimmick._units != null) _gimmick._units.SetPause(isPause);
			if (_gimmick._box != null) _gimmick._box.SetPause(isPause);
			if (_gimmick._crane != null) _gimmick._crane.SetPause(isPause);
		}

		if (_gimmickLoader != null) _gimmickLoader.SetPause(isPause);
	}
	
	/// <summary>
	/// Writes HP (1 if there is no normal crane), the controlled crane's x, and the normal crane's
	/// skill and poison state. normal_units is saved from the gimmick set when it is in control,
	/// otherwise from the normal set. Fever units are saved without skill state.
	/// </summary>
	public void Save()
	{
		_part_battle._codedData.crane_hp.Value = 1;
		if (_normal != null && _normal._crane != null) {
			_part_battle._codedData.crane_hp.Value = _normal._crane.hp_current;
		}

		if (_controllCrane != null && _controllCrane._crane != null) {
			_part_battle._saveData.crane_x = _controllCrane._crane.craneTransform.position.x;
		}

		_part_battle._saveData.skill_Deffence = _normal._crane._skillDeffence;
		_part_battle._saveData.skill_Heal = _normal._crane._skillHeal;
		_part_battle._codedData.poison_turn.Value = _normal._crane._poisonTurn;
		_part_battle._saveData.poison_damage = _normal._crane._poisonDamage;
		
		if (_controllCrane == _gimmick && _gimmick != null && _gimmick._units != null) {
			_gimmick._units.Save(_part_battle._saveData.normal_units, _part_battle._saveData.skill_state);
		}else if(_normal != null && _normal._units != null){
			_normal._units.Save(_part_battle._saveData.normal_units, _part_battle._saveData.skill_state);
		}
		
		if (_fever != null && _fever._units != null) {
			_fever._units.Save (_part_battle._saveData.fever_units, null);
		}
	}
	
	/// <summary>
	/// One box with its crane and units, all filled by CreateCraneSet. _obj is set to null when the
	/// box is destroyed, and FeverCoroutine checks for that.
	/// </summary>
	public class CraneSet
	{
		public GameObject _obj;
		public BoxAnimationController _box;
		public CraneController _crane;
		public BattleUnitController _units;
	}
}
