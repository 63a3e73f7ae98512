/*
 * Drives one claw-crane unit made of a neck transform (joint1/joint2) carrying two CraneArm
 * components, in three modes: menu display, a physics-driven battle turn, and a physics-free copy
 * of an opponent's crane. In battle, SetupStart, Falldown, CatchWait, Rise, BeforeThrow and
 * ThrowFinish move the arms through standby, down, catch, rise-up and throw states, and TurnEnd
 * returns height and arm state to standby. Falldown starts UnderChecker and Rise stops it. Timings
 * and forces come from the static CraneActionParameter, whose SetState switches one value set for
 * every crane at once. Pause is a shared flag checked by each timer loop, plus a KeepPause
 * coroutine that pins the neck's position and velocity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Crane : MonoBehaviour
{
	/// <summary>
	/// Child arm objects are found by this prefix plus the crane id padded to three digits, e.g. id
	/// 7 gives "L_arm007".
	/// </summary>
	private const string CRANE_LEFT_ARM_ = "L_arm";
	private const string CRANE_RIGHT_ARM_ = "R_arm";

	/// <summary>
	/// The left arm receives these angles as given and the right arm receives them negated, so the
	/// two move as mirror images; SetMove also uses openAngle_ and initialAngle_ as the lower and
	/// upper bounds of _currentArmAngle.
	/// </summary>
	public float openAngle_;
	public float closeAngle_ = 40;
	public float initialAngle_ = 40;
	public float width_ = 0.7f;

	/// <summary>
	/// Tilt in degrees that BeforeThrow eases toward and that ThrowFinish starts from.
	/// </summary>
	private const float THROW_REACTION_ANGLE = 30;

	/// <summary>
	/// Extra delay in seconds added to a copied throw in SetMove; the rotation begins only after
	/// this much of _rollingRestTime has run down.
	/// </summary>
	private const float _COLOSSEUM_THROW_WAIT = 0.2f;

	//<summary> クレーン本体 </summary>
	public Transform neckTransform_ { get; private set; }
	/// <summary>
	/// Set only by Initialize and NoPhysicInitialize, so methods that move the crane need one of
	/// them to have run first.
	/// </summary>
	public Transform transform_ { get; private set; }
	private Rigidbody2D neckRigidbody_;
	private Collider2D neckCollider_;
	private CraneArm l_arm;
	private CraneArm r_arm;
	/// <summary>
	/// Neck local position captured in Initialize; Rise and TurnEnd bring the neck back to its y.
	/// </summary>
	private Vector3 baseNeckLocalPosition;
	//<summary> クレーンID </summary>
	public int _m_crane_id { get; private set; }
	//<summary> クレーンパラメタ </summary>
	public CalcedUserCraneParam data_ { get; private set; }
	/// <summary>
	/// Last rates applied by SetParameter; mass and grip are pushed to the arms only when a rate
	/// differs from these. CatchWait can multiply _power_rate further.
	/// </summary>
	private float _weight_rate = 1.0f;
	private float _power_rate = 1.0f;
	private int _arm_type = (int)CommonDefine.Crane_Arm_Type.Crane_Arm_Type_Normal;
	//<summary> 毒中フラグ </summary>
	public bool _is_poison { get; private set; }
	private List<Renderer> _renderer_list;

	private static readonly Color _COLOR_B_NORMAL = Color.white;
	private static readonly Color _COLOR_B_POISON = new Color(0.8f, 0.4f, 0.75f);
	private static readonly Color _COLOR_F_POWERED = new Color(1.0f, 0.6902f, 0.6902f);
	private static readonly Color _COLOR_F_WEIGHT = new Color(0.737f, 0.765f, 0.827f);
	/// <summary>
	/// Color each flash starts and ends on: purple while poisoned, white otherwise, chosen in
	/// SetStateColor.
	/// </summary>
	private Color _base_color = _COLOR_B_NORMAL;

	private CraneSkill _crane_skill;
	private BattleUnitController _unit_controller;

	// クレーンメニュー回転フラグ
	public bool selectedInMenu = false;
	/// <summary>
	/// Countdown between automatic open/close toggles in MenuUpdate.
	/// </summary>
	private float _timeInMenu = 0.0f;

	//<summary> 落下中フラグ </summary>
	private bool _isDown = false;
	//<summary> 落下操作残り時間 </summary>
	private float _rollingRestTime = 0.0f;
	//<summary> 現在のアーム角度 </summary>
	private float _currentArmAngle = 0.0f;

	private BattleEffectController _effectManager;
	private bool _is_paused;

	/// <summary>
	/// _stop_color_change asks a running flashRoutine to finish after its current cycle;
	/// _on_flash_routine stays true while one runs, so flashColor can wait for it.
	/// </summary>
	private bool _stop_color_change = false;
	private bool _on_flash_routine = false;
	private const float _COLOR_CHANGE_TIME = 0.65f;


	/// <summary>
	/// Upward neck speed above which Rise clears its stalled-lift timer.
	/// </summary>
	private const float GIVE_UP_CANSSEL_SPEED_LIFTING_ = 0.8f;
	// メニュー画面の設定
	public void SetSelectedInMenu(bool flg)
	{
		// Arms go back to the menu pose before the flag changes, so a newly selected crane starts
		// its open/close cycle from the initial angle.
		l_arm.InitializeArmAngleInMenu();
		r_arm.InitializeArmAngleInMenu();
		selectedInMenu = flg;
	}

	// メニュー画面での初期化
	public void MenuInitialize(int craneId)
	{
		// Both arms get the same values, mirrored: the right arm receives negated angles and the
		// opposite sign on its second and third arguments.
		neckTransform_ = transform.FindChild ("joint1/joint2");
		l_arm = neckTransform_.FindChild (CRANE_LEFT_ARM_ + craneId.ToString ("000")).gameObject.AddComponent<CraneArm> ();
		l_arm.Initialize (1.0f, -100.0f, -1.0f, openAngle_, closeAngle_, initialAngle_ , 1);
		r_arm = neckTransform_.FindChild (CRANE_RIGHT_ARM_ + craneId.ToString ("000")).gameObject.AddComponent<CraneArm> ();
		r_arm.Initialize (1.0f, 100.0f, 1.0f, -openAngle_, -closeAngle_, -initialAngle_ , 1);
		// Switches the shared CraneActionParameter values to the menu set, which affects every
		// crane that reads them.
		CraneActionParameter.SetState(CraneActionParameter.eCraneStyle.Menu);

		SetMenuEffect();
	}

	public void SetMenuEffect()
	{
		// Exactly one of the three sparkle children is left active, so switching between menu and
		// scene never leaves two showing.
		setKira("Ef_kira_menu", true);
		setKira("Ef_kira_battle", false);
		setKira("Ef_kira_scene", false);
	}

	public void SetSceneEffect()
	{
		setKira("Ef_kira_scene", true);
		setKira("Ef_kira_menu", false);
		setKira("Ef_kira_battle", false);
	}

	private void setKira(string kiraName, bool bEnagle)
	{
		// The neck is looked up lazily so these toggles work before any initializer ran; a missing
		// effect child is skipped.
		if (neckTransform_ == null)
		{
			neckTransform_ = transform.FindChild("joint1/joint2");
		}
		if (neckTransform_.Find(kiraName) != null)
		{
			neckTransform_.Find(kiraName).gameObject.SetActive(bEnagle);
		}
	}

	// メニュー画面でのUpdate
	public IEnumerator MenuUpdate()
	{
		//最初の挙動までの待ち時間
		_timeInMenu = 1.5f;
		//メニュー画面中はひたすらループ
		while (true)
		{
			// Ends the loop once either arm is missing.
			if (l_arm == null || r_arm == null)
			{
				yield break;
			}
			if (selectedInMenu)
			{
				//もしアームがまだ動いていなければ
				if (!l_arm.isRotatingInMenu && !r_arm.isRotatingInMenu)
				{
					// The countdown only runs while both arms are idle, so each toggle comes 1.5 s
					// after the previous motion finished.
					_timeInMenu -= Time.deltaTime;
					if (_timeInMenu < 0)
					{
						_timeInMenu = 1.5f;
						//アームが開いていたら閉じ、
						if (l_arm.toOpeningInMenu)
						{
							// The left arm's flag picks the direction for both arms so they always
							// move together.
							StartCoroutine(l_arm.OpenArmInMenu(1.0f));
							StartCoroutine(r_arm.OpenArmInMenu(1.0f));
						}
						//逆も同様に
						else
						{
							StartCoroutine(l_arm.CloseArmInMenu(1.0f));
							StartCoroutine(r_arm.CloseArmInMenu(1.0f));
						}
					}
				}
			}
			else
			{
				// An unselected crane holds its arms at the menu pose every frame.
				l_arm.InitializeArmAngleInMenu();
				r_arm.InitializeArmAngleInMenu();
			}
			yield return null;
		}
	}

	// 物理演算なしでの初期化
	public void NoPhysicInitialize(int crane_id)
	{
		_m_crane_id = crane_id;

		// Unlike Initialize, this reads Part_Battle.instance with no null check, so a battle scene
		// must be active.
		_effectManager = Part_Battle.instance._effectController;

		transform_ = transform;
		transform_.localEulerAngles = new Vector3(0.0f,180.0f,0.0f);

		neckTransform_ = transform_.FindChild("joint1/joint2");

		// All child 2D colliders are removed so this crane touches nothing; neckRigidbody_,
		// neckCollider_ and data_ stay unassigned, so the physics coroutines need Initialize
		// instead.
		Collider2D[] components = this.GetComponentsInChildren<Collider2D>();
		foreach (Collider2D c in components)
		{
			Destroy(c);
		}

		l_arm = neckTransform_.FindChild(CRANE_LEFT_ARM_ + crane_id.ToString("000")).gameObject.AddComponent<CraneArm>();
		l_arm.NoPhysicInitialize();
		r_arm = neckTransform_.FindChild(CRANE_RIGHT_ARM_ + crane_id.ToString("000")).gameObject.AddComponent<CraneArm>();
		r_arm.NoPhysicInitialize();

		// Skinned and plain mesh renderers are gathered into one list for SetStateColor to tint.
		_renderer_list = new List<Renderer>();
		foreach (SkinnedMeshRenderer sREnd in this.GetComponentsInChildren<SkinnedMeshRenderer>())
		{
			_renderer_list.Add(sREnd);
		}
		foreach (MeshRenderer mREnd in this.GetComponentsInChildren<MeshRenderer>())
		{
			_renderer_list.Add(mREnd);
		}
	}

	// クレーンの初期化
	public void Initialize(int m_crane_id, CalcedUserCraneParam data, Transform parent, CraneSkill crane_skill = null, BattleUnitController unit_controller = null)
	{
		if (Part_Battle.instance != null)
		{
			_effectManager = Part_Battle.instance._effectController;
		}

		_m_crane_id = m_crane_id;	// マスターデータのクレーンID
		data_ = data;
		Utility.setParent(this.gameObject, parent, true);

		transform_ = transform;

		// Arm type falls back to 0 when master data has no entry for this id.
		_arm_type = 0;
		if (MasterData.getCraneData(m_crane_id) != null)
		{
			_arm_type = MasterData.getCraneData(m_crane_id).crane_arm_type;
		}

		neckTransform_ = transform_.FindChild("joint1/joint2");
		neckRigidbody_ = neckTransform_.rigidbody2D;
		// Neck mass is 0.005 × calced_weight and each arm gets half of that, e.g. weight 200 gives
		// 1.0 for the neck and 0.5 per arm; SetParameter rescales both by weight_rate.
		neckRigidbody_.mass = 0.005f * data_.calced_weight;
		// The neck starts kinematic and as a trigger, so it neither falls nor pushes anything
		// until SetupStart and Falldown change this.
		neckRigidbody_.isKinematic = true;
		neckCollider_ = neckTransform_.collider2D;
		neckCollider_.isTrigger = true;

		baseNeckLocalPosition = neckTransform_.localPosition;

		l_arm = neckTransform_.FindChild (CRANE_LEFT_ARM_ + _m_crane_id.ToString ("000")).gameObject.AddComponent<CraneArm> ();
		l_arm.Initialize (0.0025f * data_.calced_weight, -100.0f, data_.calced_catch, openAngle_, closeAngle_, initialAngle_,_arm_type);
		r_arm = neckTransform_.FindChild (CRANE_RIGHT_ARM_ + _m_crane_id.ToString ("000")).gameObject.AddComponent<CraneArm> ();
		r_arm.Initialize (0.0025f * data_.calced_weight, 100.0f, data_.calced_catch, -openAngle_, -closeAngle_, -initialAngle_,_arm_type);

		_renderer_list = new List<Renderer>();
		foreach (SkinnedMeshRenderer sREnd in this.GetComponentsInChildren<SkinnedMeshRenderer>())
		{
			_renderer_list.Add(sREnd);
		}
		foreach (MeshRenderer mREnd in this.GetComponentsInChildren<MeshRenderer>())
		{
			_renderer_list.Add(mREnd);
		}

		// Both may be null, in which case CatchWait skips the skill check.
		_crane_skill = crane_skill;
		_unit_controller = unit_controller;
	}

	//<summary> アームのパラメータ変更 </summary>
	public void SetParameter(float pow_rate, float weight_rate)
	{
		// Exact float comparison: passing the same rates again changes nothing.
		if (_weight_rate != weight_rate)
		{
			_weight_rate = weight_rate;

			// 重量
			neckRigidbody_.mass = 0.005f * weight_rate * data_.calced_weight;
			l_arm.ChangeMass(0.0025f * weight_rate * data_.calced_weight);
			r_arm.ChangeMass(0.0025f * weight_rate * data_.calced_weight);
		}

		if (_power_rate != pow_rate)
		{
			_power_rate = pow_rate;

			// 捕捉力
			l_arm.SetGrip(data_.calced_catch * pow_rate);
			r_arm.SetGrip(data_.calced_catch * pow_rate);
		}
	}

	//<summary> クレーンの開始準備 </summary>
	public void SetupStart(Vector3 position)
	{
		// Makes the neck solid but kinematic, so it blocks other bodies while held in place for
		// the next drop.
		l_arm.SetStandByState();
		r_arm.SetStandByState();

		neckRigidbody_.isKinematic = true;
		neckCollider_.isTrigger = false;

		transform_.position = position;
	}

	//<summary> クレーンの開始準備 </summary>
	public void SetupStart()
	{
		l_arm.SetStandByState();
		r_arm.SetStandByState();

		neckRigidbody_.isKinematic = true;
		neckCollider_.isTrigger = false;
	}

	//<summary> クレーンの落下の処理 </summary>
	public IEnumerator Falldown()
	{
		// Marks the crane as descending for ColosseumTrafficUpdate; cleared by BeforeThrow and
		// TurnEnd.
		_isDown = true;

		// アーム展開信号
		l_arm.OpenArm();
		r_arm.OpenArm();

		yield return new WaitForSeconds(CraneActionParameter.wait_open_arm);

		// 落下開始
		neckRigidbody_.isKinematic = false;
		// The drop starts by making the neck dynamic with a fixed downward speed, 10 units per
		// second in the normal set.
		neckRigidbody_.velocity = -CraneActionParameter.speed_down * Vector2.up;

		// 下降中ステータスに以降
		l_arm.SetDownState();
		r_arm.SetDownState();

		// The descent lasts at most 1.5 s of unpaused time.
		const float maxDownTime = 1.5f;
		float downtimer = maxDownTime;

		Vector3 paused_vel = neckRigidbody_.velocity;

		bool old_pause = _is_paused;

		while (downtimer > 0.0f)
		{
			// Each frame the crane root follows the neck horizontally, since physics may push the
			// neck sideways.
			yield return (0);
			Vector3 cranePos = transform_.position;
			cranePos.x = neckTransform_.position.x;
			transform_.position = cranePos;

			// On pause the current velocity is saved with x cleared; on resume it is written back,
			// so the drop continues straight down at the speed it had.
			if (old_pause != _is_paused)
			{
				if (_is_paused)
				{
					paused_vel = neckRigidbody_.velocity;
					paused_vel.x = 0;
				}
				else
				{
					neckRigidbody_.velocity = paused_vel;
				}
				old_pause = _is_paused;
			}

			if (_is_paused)
			{

			}
			else
			{
				downtimer -= Time.deltaTime;

				// The descent ends early when the neck slows to less than 0.5 downward (it hit
				// something), is knocked sideways faster than 1.0, or goes below y = -2.
				if (neckRigidbody_.velocity.y > -0.5f || Mathf.Abs(neckRigidbody_.velocity.x) > 1.0f || neckTransform_.position.y < -2.0f)
				{
					break;
				}
			}
		}

		// 上下移動を停止(スロー効果を想定)
		neckRigidbody_.velocity = Vector2.zero;

		// Started by name so Rise can stop it with the same string.
		StartCoroutine("UnderChecker");

		Vector3 _keepPos = transform_.position;
		// The root is held where it stopped while the arms finish lowering; long arms use their
		// own wait, and paused frames do not count.
		float restTime = CraneActionParameter.wait_before_catch;	// 爪が下がりきるまでの待ち時間
		if (_arm_type == (int)CommonDefine.Crane_Arm_Type.Crane_Arm_Type_Long)
		{
			restTime = CraneActionParameter.wait_before_catch_long;
		}
		while (restTime > 0.0f)
		{
			transform_.position = _keepPos;
			if (!_is_paused)
			{
				restTime -= Time.deltaTime;
			}
			yield return (0);
		}

		yield break;
	}

	public IEnumerator CatchWait()
	{
		// 圧倒スキル判定
		if(_crane_skill != null && _unit_controller != null)
		{
			// A skill rate other than 1 multiplies the stored power rate and regrips both arms,
			// e.g. rate 1.5 with catch 10 and power 1 gives grip 15; the raised rate also feeds
			// the force in Rise.
			float pow_rate = _crane_skill.GetArmPowerupRate(_unit_controller.unit_list);
			if (pow_rate != 1.0f)
			{
				_power_rate *= pow_rate;
				l_arm.SetGrip(data_.calced_catch * _power_rate);
				r_arm.SetGrip(data_.calced_catch * _power_rate);
			}
		}

		Vector3 _keepPos = transform_.position;
		// 捕捉フラグ
		l_arm.SetCatchState();
		// Arms close now; the loop below keeps the root fixed until they have had time to grip.
		r_arm.SetCatchState();

		float restTime = CraneActionParameter.wait_after_catch;	// 爪が上がるまでの待ち時間
		if (_arm_type == (int)CommonDefine.Crane_Arm_Type.Crane_Arm_Type_Long)
		{
			restTime = CraneActionParameter.wait_after_catch_long;
		}
		// アーム強化状態の場合はアクションまで待機時間を追加
		if (_power_rate > 1.0f)
		{
			// A powered-up crane waits an extra CRANE_POWERUP_WAIT_DELAY seconds before lifting.
			restTime += (float)SettingData.CRANE_POWERUP_WAIT_DELAY;
		}
		while (restTime > 0.0f)
		{
			transform_.position = _keepPos;
			if (!_is_paused)
			{
				restTime -= Time.deltaTime;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Runs until Rise stops it, keeping the neck from going below world y = -2 by zeroing its
	/// velocity and snapping it back.
	/// </summary>
	private IEnumerator UnderChecker()
	{
		while (true)
		{
			if (neckTransform_.position.y < -2.0f)
			{
				neckRigidbody_.velocity = Vector3.zero;
				Vector3 pos = neckTransform_.position;
				pos.y = -2.0f;
				neckTransform_.position = pos;
			}
			yield return null;
		}
	}

	//<summary> 上昇の処理 </summary>
	public IEnumerator Rise()
	{
		// Two give-up timers: craneLiftUpGiveupTimeCurrent counts all unpaused lifting time;
		// craneLiftingGiveupTimeCurrent counts only frames whose upward speed is at or below
		// limit_giveup_liftup.
		float craneLiftingGiveupTimeCurrent = 0.0f;
		float craneLiftUpGiveupTimeCurrent = 0.0f;
		// アーム状態
		l_arm.SetRiseUpState();
		r_arm.SetRiseUpState();

		float giveup_wait_time = 0.0f;//ギブアップのエフェクト時間
		// Upward force per second scales with both rates, e.g. lift power 2 × 120 × weight 1.5 ×
		// power 1 = 360; after a give-up it falls back to lift power × rise_power, here 240.
		float rize_power = data_.calced_lift_power * CraneActionParameter.rise_power * _weight_rate * _power_rate;


		// 元の位置に戻るまで
		while (neckTransform_.localPosition.y < baseNeckLocalPosition.y)
		{
			// giveup_wait_time is 0 before any give-up, positive during the 2 s give-up pause when
			// no force is applied, and negative after it, when force resumes but the give-up
			// checks below are skipped.
			if (giveup_wait_time <= 0.0f)
			{
				// 上昇させる処理
				neckRigidbody_.AddForce(new Vector2(0, rize_power * Time.deltaTime));

				if (giveup_wait_time < 0.0f)
				{
					yield return null;
					continue;
				}
			}
			else
			{
				if (!_is_paused)
				{
					giveup_wait_time -= Time.deltaTime;
				}
				// When the give-up pause ends the neck becomes a trigger so it passes through what
				// it held, and the arms switch to give-up state.
				if (giveup_wait_time <= 0.0f)
				{
					neckCollider_.isTrigger = true;
					// アーム状態
					l_arm.SetGiveUpState();
					r_arm.SetGiveUpState();
				}
				yield return null;
				continue;
			}

			if (!_is_paused)
			{
				craneLiftUpGiveupTimeCurrent += Time.deltaTime;
			}
			// Lifting longer than limit_giveup in total (1.5 s in every set) starts a give-up:
			// sweat effect, sound and a 2 s pause.
			if (craneLiftUpGiveupTimeCurrent >= CraneActionParameter.limit_giveup)
			{
				_effectManager.play(CommonDefine.Effect.Ef_Sweat01, neckTransform_.position + 0.5f * Vector3.down, true);
				giveup_wait_time = 2.0f;
				rize_power = data_.calced_lift_power * CraneActionParameter.rise_power;
				Sound.Instance.playSe(eSe.b_se6);
			}

			else if (neckRigidbody_.velocity.y <= CraneActionParameter.limit_giveup_liftup)
			{
				if (!_is_paused)
				{
					craneLiftingGiveupTimeCurrent += Time.deltaTime;
				}
				// The stall timer has to exceed the same limit_giveup_liftup value the speed is
				// compared with, e.g. 0.6 s of slow rising in the normal set.
				if (craneLiftingGiveupTimeCurrent > CraneActionParameter.limit_giveup_liftup)
				{
					_effectManager.play(CommonDefine.Effect.Ef_Sweat01, neckTransform_.position + 0.5f * Vector3.down, true);
					giveup_wait_time = 2.0f;
					rize_power = data_.calced_lift_power * CraneActionParameter.rise_power;
					Sound.Instance.playSe(eSe.b_se6);
				}
			}
			else if (GIVE_UP_CANSSEL_SPEED_LIFTING_ < neckRigidbody_.velocity.y)
			{
				// Only the stall timer resets; the total lift timer keeps running.
				craneLiftingGiveupTimeCurrent = 0.0f;
			}
			yield return null;
		}
		// 位置を修正
		Vector3 neck_pos = neckTransform_.localPosition;
		// The loop exits on the first frame at or above the base height, possibly past it, so the
		// neck is snapped to it exactly.
		neck_pos.y = baseNeckLocalPosition.y;
		neckTransform_.localPosition = neck_pos;

		// Wrap-up waits for any pause to end before touching physics.
		while (_is_paused)
		{
			yield return (0);
		}

		// The neck turns solid again, the floor clamp stops, and velocity is cleared and the body
		// made kinematic before any scripted movement.
		neckCollider_.isTrigger = false;
		StopCoroutine("UnderChecker");

		//物体を移動する前に物理演算を止める（物理的調整のため）
		neckRigidbody_.velocity = Vector2.zero;
		neckRigidbody_.isKinematic = true;

		yield break;
	}

	//<summary> 投げる前の処理 </summary>
	public IEnumerator BeforeThrow()
	{
		// 落下中フラグを折る
		_isDown = false;

		// 爪をロック状態に
		l_arm.SetThrowState();
		// Arms are locked so the held object stays put during the tilt.
		r_arm.SetThrowState();

		//フレームごとに回転させる
		float rotTime = CraneActionParameter.time_preliminary_action;
		float rotAngle = 0.0f;
		while (rotTime > 0.0f)
		{
			if (!_is_paused)
			{
				rotTime -= Time.deltaTime;
			}
			// Eases 10% of the remaining gap per frame toward 30°, e.g. 3, 5.7, 8.13 degrees; the
			// angle keeps easing while paused even though the timer does not run.
			rotAngle += 0.1f * (THROW_REACTION_ANGLE - rotAngle);
			transform_.eulerAngles = new Vector3(rotAngle, 0.0f, 0.0f);
			yield return null;
		}

		yield break;
	}

	//<summary> 投げ終わった後の処理 </summary>
	public IEnumerator ThrowFinish()
	{
		// _rollingRestTime also serves as the rolling flag that ColosseumTrafficUpdate reports.
		_rollingRestTime = CraneActionParameter.time_throwing_action;
		while (_rollingRestTime > 0.0f)
		{
			if (!_is_paused)
			{
				_rollingRestTime -= Time.deltaTime;
			}
			// Angle runs linearly from 30 to 30 − 390 = −360 degrees over the throw time, e.g.
			// halfway gives −165.
			float rotAngle = THROW_REACTION_ANGLE + ((CraneActionParameter.time_throwing_action - _rollingRestTime) / CraneActionParameter.time_throwing_action) * -390.0f;
			transform_.eulerAngles = new Vector3(rotAngle, 0.0f, 0.0f);
			yield return null;
		}

		_rollingRestTime = 0.0f;
		// Tilt is cleared so the next turn starts upright.
		transform_.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
		yield break;
	}

	//<summary> ターン終了時処理 </summary>
	public void TurnEnd()
	{
		// 落下中フラグを折る
		_isDown = false;
		// もとの高さに戻す
		neckTransform_.localPosition = new Vector3(neckTransform_.localPosition.x, baseNeckLocalPosition.y, 0.0f);
		// 待機状態に
		l_arm.SetStandByState();
		// Height goes back to base with local z forced to 0, and the collider turns solid even if
		// a give-up had made it a trigger.
		r_arm.SetStandByState();
		//アームステータスを戻すとき(遅延して戻すことも想定)トリガーを戻しておく
		neckCollider_.isTrigger = false;
	}

	//<summary> 自クレーンの状態を通信データに反映 </summary>
	public void ColosseumTrafficUpdate()
	{
		// With no colosseum manager nothing is written.
		ColosseumDataManager manager = ColosseumDataManager.instance;
		if (manager == null)
		{
			return;
		}
		// Publishes local x, the descending flag and whether a throw rotation is running, for the
		// other side to copy through SetMove.
		manager._thisTraffic.crane_pos_x = transform_.localPosition.x;
		manager._thisTraffic.crane_isDown = _isDown;
		manager._thisTraffic.crane_isRolling = _rollingRestTime > 0.0f;
	}

	//<summary>闘技場で相手の動きを真似する </summary>
	public void SetMove()
	{
		ColosseumDataManager manager = ColosseumDataManager.instance;
		// While paused the copied crane does not move at all.
		if (manager == null || _is_paused)
		{
			return;
		}
		ColosseumTraffic target = manager._oppositeTraffic;

		// A copied throw starts only when the opponent reports rolling and no local rotation is
		// running; it lasts the throw time plus _COLOSSEUM_THROW_WAIT.
		if ( target.crane_isRolling && _rollingRestTime <= 0.0f )
		{
			_rollingRestTime = CraneActionParameter.time_throwing_action + _COLOSSEUM_THROW_WAIT;
		}

		//横移動
		Vector3 posCurrent = transform_.localPosition;
		float disHorizontal = target.crane_pos_x - posCurrent.x;
		float moveByFrame = 9.0f * Time.deltaTime;
		// Moves toward the opponent's x at 9 units per second; when the gap is within one frame's
		// step it stays put rather than snapping, so a small offset can remain.
		if (Mathf.Abs(disHorizontal) > moveByFrame)
		{
			posCurrent.x += Mathf.Sign(disHorizontal) * moveByFrame;
		}
		transform_.localPosition = posCurrent;
		//降下(転がし中は強制的に変更)
		Vector3 localpos = Vector3.zero;
		// Descends at 4.5 per second down to local y −1.5 and lowers the arm angle by 1 per frame
		// toward openAngle_; otherwise rises at 7.5 per second up to 0 and raises it toward
		// initialAngle_. Rolling forces the rising branch.
		if (!target.crane_isRolling && target.crane_isDown)
		{
			localpos.y = Mathf.Max(-1.5f, neckTransform_.localPosition.y - 4.5f * Time.deltaTime);
			_currentArmAngle = Mathf.Max(_currentArmAngle - 1, openAngle_);
		}
		else
		{
			localpos.y = Mathf.Min(0.0f, neckTransform_.localPosition.y + 7.5f * Time.deltaTime);
			_currentArmAngle = Mathf.Min(_currentArmAngle + 1, initialAngle_);
		}
		// localpos starts from zero, so the neck's local x and z are reset every frame.
		neckTransform_.localPosition = localpos;

		//転がし中は回転
		if (_rollingRestTime > 0.0f)
		{
			_rollingRestTime = Mathf.Max(_rollingRestTime - Time.deltaTime, 0.0f);
			// Rotation waits out the extra 0.2 s, then the x angle goes from −10 to 350 degrees,
			// e.g. throw time 0.5 with 0.25 left gives rotAngle −180 and x angle 170.
			if (_rollingRestTime < CraneActionParameter.time_throwing_action)
			{
				float rotAngle = -360.0f * ((CraneActionParameter.time_throwing_action - _rollingRestTime) / CraneActionParameter.time_throwing_action);
				transform_.eulerAngles = new Vector3(-rotAngle-10, 0.0f, 0.0f);
			}
		}

		// アーム角度の更新
		l_arm.RotateAroundAnchor(_currentArmAngle);
		// The right arm gets the negated angle to mirror the left.
		r_arm.RotateAroundAnchor(-_currentArmAngle);
	}

	// ポーズ状態を変更
	//
	// isPause:
	// : trueの時ポーズ状態、falseの時ポーズが終わった状態
	public void SetPause(bool isPause)
	{
		_is_paused = isPause;

		// Arms exist only after an initializer; before that only the flag and KeepPause change.
		if (l_arm != null)
		{
			l_arm.SetPause(_is_paused);
			r_arm.SetPause(_is_paused);
		}

		if (_is_paused)
		{
			StartCoroutine("KeepPause");
		}
		else
		{
			StopCoroutine("KeepPause");
		}
	}

	private IEnumerator KeepPause()
	{
		// Position and velocity are captured once and written back every frame, so physics cannot
		// move the neck while paused.
		Vector3 PausedNeckPos = neckTransform_.position;
		Vector3 PasusedNeckVel = neckRigidbody_.velocity;

		while (true)
		{
			neckTransform_.position = PausedNeckPos;
			neckRigidbody_.velocity = PasusedNeckVel;

			yield return 0;
		}
	}

	public void SetPoison(bool isPoison, BattleCodedData data = null)
	{
		if (isPoison)
		{
			// The poison effect is spawned only on the change from not poisoned to poisoned, so
			// repeated calls do not stack effects.
			if (!_is_poison)
			{
				Part_Battle.instance._effectController.playOnParent(CommonDefine.Effect.Ef_Poison, neckTransform_, true);
			}
		}
		else
		{
			// Curing finds the spawned effect under the neck by its instance name and hides it;
			// the data argument is not read.
			var obj = neckTransform_.FindChild("Ef_Poison(Clone)");
			if (obj != null)
			{
				obj.gameObject.SetActive(false);
			}
		}
		_is_poison = isPoison;
	}

	// クレーンのステートによって色変換
	public void SetStateColor(bool item_pow, bool item_weight)
	{
		// Crane id 0 and cranes without collected renderers are never tinted.
		if (_m_crane_id == 0) return;
		if (_renderer_list == null) return;

		// 個性による色
		if (_is_poison)
		{
			_base_color = _COLOR_B_POISON;
		}
		else
		{
			_base_color = _COLOR_B_NORMAL;
		}

		// アイテムによる色
		List<Color> flash_cols = new List<Color>();
		// Each active item adds one flash color; with none, flashRoutine just applies the base
		// color and ends.
		if (item_pow)
		{
			flash_cols.Add(_COLOR_F_POWERED);
		}
		if (item_weight)
		{
			flash_cols.Add(_COLOR_F_WEIGHT);
		}

		StartCoroutine(flashColor(flash_cols));
	}

	// 点滅開始
	private IEnumerator flashColor(List<Color> flash_cols)
	{
		if (_renderer_list == null)
		{
			yield break;
		}

		// Asks any running flashRoutine to end and waits until it has, so two routines never write
		// colors at once.
		_stop_color_change = true;	// 強制停止

		while(_on_flash_routine)
		{
			yield return 0;
		}

		_stop_color_change = false;
		StartCoroutine(flashRoutine(flash_cols));
	}

	// 点滅中
	private IEnumerator flashRoutine(List<Color> flash_cols)
	{
		_on_flash_routine = true;

		foreach (Renderer rend in _renderer_list)
		{
			rend.material.color = _base_color;
		}

		int i = 0;
		// The stop flag is checked only between full cycles, so ending a flash can take up to 2 ×
		// 0.65 s.
		while ( ! _stop_color_change && flash_cols.Count > 0)
		{
			// The base is darkened by how far the item color is below white, e.g. poison base
			// (0.8, 0.4, 0.75) with the power color gives about (0.8, 0.09, 0.44); alpha is
			// unchanged.
			Color flash_col = _base_color - (Color.white - flash_cols[i % flash_cols.Count]);

			float change_time = _COLOR_CHANGE_TIME;
			while (change_time > 0)
			{
				yield return 0;
				if ( ! _is_paused )
				{
					change_time -= Time.deltaTime;
				}
				// Fades base to flash over 0.65 s as change_time falls to 0; the second loop fades
				// back, and i alternates the colors when both items are active.
				Color col = Color.Lerp(flash_col, _base_color, change_time / _COLOR_CHANGE_TIME);
				foreach (Renderer rend in _renderer_list)
				{
					rend.material.color = col;
				}
			}

			change_time = _COLOR_CHANGE_TIME;
			while (change_time > 0)
			{
				yield return 0;
				if (!_is_paused)
				{
					change_time -= Time.deltaTime;
				}
				Color col = Color.Lerp(_base_color, flash_col, change_time / _COLOR_CHANGE_TIME);
				foreach (Renderer rend in _renderer_list)
				{
					rend.material.color = col;
				}
			}
			++i;
		}

		_on_flash_routine = false;
	}
}

/// <summary>
/// Holds the timing, speed and force values cranes read; SetState overwrites all of them at once
/// from one of three constant sets, and they read 0 until it is first called.
/// </summary>
public static class CraneActionParameter
{
	public static float wait_open_arm			{ get; private set; }//アーム展開待ち時間
	public static float limit_giveup			{ get; private set; }//ギブアップまでの猶予時間
	public static float limit_giveup_liftup		{ get; private set; }//ギブアップまでの猶予時間(引き上げ中)
	public static float wait_before_catch		{ get; private set; }//挟む(掴む)までの待ち時間
	public static float wait_before_catch_long	{ get; private set; }//挟む(掴む)までの待ち時間		(アーム種別：長)
	public static float wait_after_catch		{ get; private set; }//挟んで(掴んで)から持ち上げるまでの待ち時間
	public static float wait_after_catch_long	{ get; private set; }//持ち上げるまでの待ち時間			(アーム種別：長)
	public static float time_preliminary_action	{ get; private set; }//予備動作時間
	public static float time_throwing_action	{ get; private set; }//投げる動作
	public static float speed_down				{ get; private set; }//落下速度
	public static float speed_horizontal_touch	{ get; private set; }//クレーンの横移動速度
	public static float rise_power				{ get; private set; }//上昇速度
	public static float time_no_arm_collision	{ get; private set; }//衝突しない状態に保つ時間
	public static float speed_arm_open			{ get; private set; }//アーム開閉速度
	public static float speed_arm_close			{ get; private set; }//アーム開閉速度
	public static float torque_arm				{ get; private set; }//アームを中央に戻すときの力

	private const float WAIT_OPEN_ARM = 0.08f;
	private const float LIMIT_GIVEUP = 1.5f;
	private const float LIMIT_GIVEUP_LIFTING = 0.6f;
	private const float TIME_PRILIMINARY_ACTION = 0.2f;
	private const float TIME_THROWING_ACTION = 0.5f;
	private const float WAIT_BEFORE_CATCHING = 0.06f;
	private const float WAIT_AFTER_CATCHING = 0.2f;
	private const float SPEED_DOWN = 10f;
	private const float RISE_POWER = 120f;
	private const float TIME_NO_ARM_COLLISION = 1f;
	private const float SPEED_ARM_OPEN = 4f;
	private const float SPEED_ARM_CLOSE = 3f;
	private const float TORQUE_ARM = 2f;
	private const float SPEED_HORIZONTAL_TOUCH = 3f;
	private const float WAIT_BEFORE_CATCHING_LONG = 0.2f;
	private const float WAIT_AFTER_CATCHING_LONG = 0.2f;

	private const float WAIT_OPEN_ARM_G = 0.08f;
	private const float LIMIT_GIVEUP_G = 1.5f;
	private const float LIMIT_GIVEUP_LIFTING_G = 0.7f;
	private const float TIME_PRILIMINARY_ACTION_G = 0.2f;
	private const float TIME_THROWING_ACTION_G = 0.5f;
	private const float WAIT_BEFORE_CATCHING_G = 0.4f;
	private const float WAIT_AFTER_CATCHING_G = 0.6f;
	private const float SPEED_DOWN_G = 3f;
	private const float RISE_POWER_G = 60f;
	private const float TIME_NO_ARM_COLLISION_G = 1f;
	private const float SPEED_ARM_OPEN_G = 2f;
	private const float SPEED_ARM_CLOSE_G = 2f;
	private const float TORQUE_ARM_G = 1f;
	private const float SPEED_HORIZONTAL_TOUCH_G = 2;
	private const float WAIT_BEFORE_CATCHING_LONG_G = 0.4f;
	private const float WAIT_AFTER_CATCHING_LONG_G = 0.6f;

	private const float WAIT_OPEN_ARM_M = 0.2f;
	private const float LIMIT_GIVEUP_M = 1.5f;
	private const float LIMIT_GIVEUP_LIFTING_M = 0.7f;
	private const float TIME_PRILIMINARY_ACTION_M = 0.2f;
	private const float TIME_THROWING_ACTION_M = 0.5f;
	private const float WAIT_BEFORE_CATCHING_M = 0.6f;
	private const float WAIT_AFTER_CATCHING_M = 0.6f;
	/// <summary>
	/// The menu set has no drop speed.
	/// </summary>
	private const float SPEED_DOWN_M = 0f;
	private const float RISE_POWER_M = 60f;
	private const float TIME_NO_ARM_COLLISION_M = 1f;
	private const float SPEED_ARM_OPEN_M = 2f;
	private const float SPEED_ARM_CLOSE_M = 2f;
	private const float TORQUE_ARM_M = 1f;
	private const float SPEED_HORIZONTAL_TOUCH_M = 2;
	private const float WAIT_BEFORE_CATCHING_LONG_M = 0.4f;
	private const float WAIT_AFTER_CATCHING_LONG_M = 0.6f;

	public enum eCraneStyle
	{
		/// <summary>
		/// AutoDefine becomes Gimmick in Mine state or inside a Quest gimmick; otherwise it falls
		/// through to the default values, as Normal and Max do.
		/// </summary>
		AutoDefine = -1,
		Normal,
		Gimmick,
		Menu,

		Max,
	}

	public static void SetState(eCraneStyle style)
	{
		if (style == eCraneStyle.AutoDefine)
		{
			// Reads Part_Battle.instance with no null check, so AutoDefine needs an active battle.
			if (Part_Battle.instance._saveData.state == Part_Battle.eState.Mine)
			{
				style = eCraneStyle.Gimmick;
			}
			else if (Part_Battle.instance._saveData.state == Part_Battle.eState.Quest && Part_Battle.instance._saveData.is_in_gimmick)
			{
				style = eCraneStyle.Gimmick;
			}
		}
		switch (style)
		{
			case eCraneStyle.Menu:
				wait_open_arm = WAIT_OPEN_ARM_M;
				limit_giveup = LIMIT_GIVEUP_M;
				limit_giveup_liftup = LIMIT_GIVEUP_LIFTING_M;
				time_preliminary_action = TIME_PRILIMINARY_ACTION_M;
				time_throwing_action = TIME_THROWING_ACTION_M;
				wait_before_catch = WAIT_BEFORE_CATCHING_M;
				wait_after_catch = WAIT_AFTER_CATCHING_M;
				speed_down = SPEED_DOWN_M;
				rise_power = RISE_POWER_M;
				time_no_arm_collision = TIME_NO_ARM_COLLISION_M;
				speed_arm_open = SPEED_ARM_OPEN_M;
				speed_arm_close = SPEED_ARM_CLOSE_M;
				torque_arm = TORQUE_ARM_M;
				speed_horizontal_touch = SPEED_HORIZONTAL_TOUCH_M;
				wait_before_catch_long = WAIT_BEFORE_CATCHING_LONG_M;
				wait_after_catch_long = WAIT_AFTER_CATCHING_LONG_M;
				break;
			case eCraneStyle.Gimmick:
				wait_open_arm = WAIT_OPEN_ARM_G;
				limit_giveup = LIMIT_GIVEUP_G;
				limit_giveup_liftup = LIMIT_GIVEUP_LIFTING_G;
				time_preliminary_action = TIME_PRILIMINARY_ACTION_G;
				time_throwing_action = TIME_THROWING_ACTION_G;
				wait_before_catch = WAIT_BEFORE_CATCHING_G;
				wait_after_catch = WAIT_AFTER_CATCHING_G;
				speed_down = SPEED_DOWN_G;
				rise_power = RISE_POWER_G;
				time_no_arm_collision = TIME_NO_ARM_COLLISION_G;
				speed_arm_open = SPEED_ARM_OPEN_G;
				speed_arm_close = SPEED_ARM_CLOSE_G;
				torque_arm = TORQUE_ARM_G;
				speed_horizontal_touch = SPEED_HORIZONTAL_TOUCH_G;
				wait_before_catch_long = WAIT_BEFORE_CATCHING_LONG_G;
				wait_after_catch_long = WAIT_AFTER_CATCHING_LONG_G;
				break;
			default:
				wait_open_arm = WAIT_OPEN_ARM;
				limit_giveup = LIMIT_GIVEUP;
				limit_giveup_liftup = LIMIT_GIVEUP_LIFTING;
				time_preliminary_action = TIME_PRILIMINARY_ACTION;
				time_throwing_action = TIME_THROWING_ACTION;
				wait_before_catch = WAIT_BEFORE_CATCHING;
				wait_after_catch = WAIT_AFTER_CATCHING;
				speed_down = SPEED_DOWN;
				rise_power = RISE_POWER;
				time_no_arm_collision = TIME_NO_ARM_COLLISION;
				speed_arm_open = SPEED_ARM_OPEN;
				speed_arm_close = SPEED_ARM_CLOSE;
				torque_arm = TORQUE_ARM;
				speed_horizontal_touch = SPEED_HORIZONTAL_TOUCH;
				wait_before_catch_long = WAIT_BEFORE_CATCHING_LONG;
				wait_after_catch_long = WAIT_AFTER_CATCHING_LONG;
				break;
		}
	}
};
