/*
 * Plays impact and movement sounds for physics gimmicks. The static Initialize walks a root
 * transform, including inactive children. For each object, Attach adds a component whose type is
 * chosen by a substring of the object's name, and keeps it in a shared list. Each component's
 * Update watches its Rigidbody2D: a sudden velocity change plays a one-shot sound, while rolling
 * or seesaw motion only sets flags. UpdateIronSound then reads those flags across the list to
 * start or stop the shared rolling and seesaw sounds, and FinalizeUsing drops the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GimmickSound : MonoBehaviour
{
	public enum eGimmickSound
	{
		None = 0,
		Seesaw,	// シーソー
		Ironball,	// 鉄球
		Ironplate,	// 鉄板
		Woodplate,	// 木のプラットフォーム
		Rock, // 石
		Max,
	}

	private static List<GimmickSound>	_sound_gimmicks;
	/// <summary>
	/// Initialize resets this to false, and Update stays idle until it is set true.
	/// </summary>
	public static bool	isInitialized							= false;

	public float		SEESAW_ROT		= 25.0f;
	public float		FALL_RATE		= 5.0f;
	public float		COLLIED_TIME	= 0.2f;
	public float		SEESAW_TIME		= 0.3f;
	public float		GROUND_ROLL_F	= 0.2f;
	public float		GROUND_ROLL_C	= 0.05f;

	private Part_Battle	_part_battle;
	private Sound		_sound_inst;
	private Rigidbody2D	_rigidbody;
	public eGimmickSound	_type;
	private float		_old_rotation;
	private Vector2		_old_velocity = Vector3.zero;
	private float		_collied_time;
	public bool			_iron_rolling;
	private float		_seesaw_time;

	/// <summary>
	/// Polls each frame until a Rigidbody2D is found; Update skips its work until then.
	/// </summary>
	private IEnumerator Start()
	{
		_part_battle	= Part_Battle.instance;
		_sound_inst		= Sound.Instance;
		while ( _rigidbody == null ) {
			_rigidbody	= this.rigidbody2D;
			yield return 0;
		}
		_old_velocity	= _rigidbody.velocity;
		_old_rotation	= _rigidbody.rotation;
	}
	private void Update()
	{
		// While idle, the previous values still follow the body, so when motion resumes the first
		// comparison is not made against stale data.
		if ( _part_battle == null || _part_battle._isFinish || !isInitialized || _rigidbody == null || _rigidbody.isKinematic ) {
			if ( _rigidbody != null ) {
				_old_rotation	= _rigidbody.rotation;
				_old_velocity	= _rigidbody.velocity;
			}
			return;
		}
		float delta_time	= Time.deltaTime;

		// 接触直後は最新のvelocityと、一つ前のvelocityが同じになるので２分の１で時間を減らして、
		// 倍の時間を持続して判定を確実に取る
		_collied_time		-= Mathf.Min( delta_time, COLLIED_TIME / 2 );
		_seesaw_time		-= Mathf.Min( delta_time, SEESAW_TIME / 2 );
		switch ( _type ) {
		case eGimmickSound.Seesaw:
			// This is an angular speed test whose threshold grows with frame time. With SEESAW_ROT
			// 25 and a 0.02 s frame, a change of more than 0.5 degrees counts as moving and
			// refreshes the seesaw timer.
			if ( Mathf.Abs( _rigidbody.rotation - _old_rotation ) > delta_time * SEESAW_ROT ) {
				_seesaw_time	= SEESAW_TIME;
			}
			break;
		case eGimmickSound.Ironball:
			// This is an impact test: the velocity change in one frame must exceed FALL_RATE times
			// gravity over that frame. With gravity 9.81 and a 0.02 s frame, that threshold is
			// 0.981. The sound is not restarted while it is still playing.
			if ( ( _old_velocity - _rigidbody.velocity ).magnitude > delta_time * FALL_RATE * Physics2D.gravity.magnitude &&  
				 !_sound_inst.isPlayingSe(eSe.b_se49) ) {
				_sound_inst.playSe( eSe.b_se49, false, 1f );
			}
			// Rolling starts only while touching something and moving faster than GROUND_ROLL_F.
			// It stops at or below GROUND_ROLL_C or when contact lapses, so speeds between the two
			// keep the previous state.
			if ( _collied_time > 0.0f && _rigidbody.velocity.magnitude > GROUND_ROLL_F ) {
				_iron_rolling		= true;
			}
			else if ( _rigidbody.velocity.magnitude <= GROUND_ROLL_C || _collied_time <= 0.0f ) {
				_iron_rolling		= false;
			}
			break;
		case eGimmickSound.Woodplate:
			if ( ( _old_velocity - _rigidbody.velocity ).magnitude > delta_time * FALL_RATE * Physics2D.gravity.magnitude ) {
				if ( !_sound_inst.isPlayingSe(eSe.b_se48) ) {
					_sound_inst.playSe( eSe.b_se48, false, 1f );
				}
			}
			break;
		case eGimmickSound.Ironplate:
			if ( ( _old_velocity - _rigidbody.velocity ).magnitude > delta_time * FALL_RATE * Physics2D.gravity.magnitude ) {
				if ( !_sound_inst.isPlayingSe(eSe.b_se50) ) {
					_sound_inst.playSe( eSe.b_se50, false, 1f );
				}
			}
			break;
		case eGimmickSound.Rock:
			if ( ( _old_velocity - _rigidbody.velocity ).magnitude > delta_time * FALL_RATE * Physics2D.gravity.magnitude ) {
				if ( !_sound_inst.isPlayingSe(eSe.b_se51) ) {
					_sound_inst.playSe( eSe.b_se51, false, 1f );
				}
			}
			break;
		}
		_old_rotation	= _rigidbody.rotation;
		_old_velocity	= _rigidbody.velocity;
	}
	private void OnCollisionStay2D( Collision2D coll )
	{
		// Refreshed on every physics step of contact, so _collied_time stays positive only while
		// touching or shortly after.
		_collied_time	= COLLIED_TIME;
	}
	/// <summary>
	/// 所持しているギミックが破棄用
	/// </summary>
	private void OnDestroy()
	{
		if ( _sound_gimmicks != null && _sound_gimmicks.Contains( this ) ) {
			_sound_gimmicks.Remove( this );
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="rootTrans">ギミックのルートの位置</param>
	public static void Initialize( Transform rootTrans )
	{
		_sound_gimmicks		= new List<GimmickSound>();
		isInitialized		= false;

		Transform[] transs	= rootTrans.GetComponentsInChildren<Transform>( true );
		foreach ( Transform trans in transs ) {
			Attach( trans );
		}
	}
	/// <summary>
	/// 任意のギミックにアタッチ
	/// </summary>
	/// <param name="trans">ギミックのルート</param>
	public static void Attach( Transform trans )
	{
		// The checks run in this order and the first matching substring wins. Contains is
		// case-sensitive, so names must match exactly as written here.
		if ( trans.name.Contains( "seesaw01_Scale" ) ) {
			GimmickSound gimmick_sound	= trans.gameObject.AddComponent<GimmickSound>();
			gimmick_sound._type			= eGimmickSound.Seesaw;
			_sound_gimmicks.Add( gimmick_sound );
		} else if ( trans.name.Contains( "Ball01_Position" ) ) {
			GimmickSound gimmick_sound	= trans.gameObject.AddComponent<GimmickSound>();
			gimmick_sound._type			= eGimmickSound.Ironball;
			_sound_gimmicks.Add( gimmick_sound );
		} else if ( trans.name.Contains( "block01_Position" ) || 
					trans.name.Contains( "lift01_position" ) || 
					trans.name.Contains( "Lid01_position" )
				) {
			GimmickSound gimmick_sound	= trans.gameObject.AddComponent<GimmickSound>();
			gimmick_sound._type			= eGimmickSound.Woodplate;
			_sound_gimmicks.Add( gimmick_sound );
		} else if ( trans.name.Contains( "Plate01_Position" ) || 
					trans.name.Contains( "Plate02_Position" ) || 
					trans.name.Contains( "Plate03_Position" ) 
					) {
			GimmickSound gimmick_sound	= trans.gameObject.AddComponent<GimmickSound>();
			gimmick_sound._type			= eGimmickSound.Ironplate;
			_sound_gimmicks.Add( gimmick_sound );
		} else if ( trans.name.Contains( "Stone" ) ) {
			GimmickSound gimmick_sound	= trans.gameObject.AddComponent<GimmickSound>();
			gimmick_sound._type			= eGimmickSound.Rock;
			_sound_gimmicks.Add( gimmick_sound );
		}
	}
	/// <summary>
	/// 鉄球の音の更新処理
	/// シーソーのギミックは音と同時に可動ギミックなので、シーソー動作音の更新処理もここにする
	/// </summary>
	/// <param name="isPause">ポーズ中はギミックの動作音を止める</param>
	public static void UpdateIronSound( bool isPause )
	{
		if ( _sound_gimmicks == null ) return;

		// One shared rolling sound plays while any iron ball rolls. It is stopped when none is
		// rolling or the game is paused.
		if ( !isPause && _sound_gimmicks.Exists( a => { return a._iron_rolling; } ) ) {
			if ( Sound.Instance.isPlayingSe ( eSe.b_se45 ) ) {
			} else {
				Sound.Instance.playSe( eSe.b_se45, false, 1f );
			}
		}
		else if ( Sound.Instance.isPlayingSe( eSe.b_se45 ) ) {
			Sound.Instance.stopSe( eSe.b_se45 );
		}
		if ( !isPause && _sound_gimmicks.Exists( a => { return ( a._seesaw_time > 0.0f ); } ) ) {
			if ( Sound.Instance.isPlayingSe ( eSe.b_se46 ) ) {
			} else {
				Sound.Instance.playSe( eSe.b_se46, false, 1f );
			}
		}
		else if ( Sound.Instance.isPlayingSe( eSe.b_se46 ) ) {
			Sound.Instance.stopSe( eSe.b_se46 );
		}
	}
	/// <summary>
	/// 終了処理
	/// </summary>
	public static void FinalizeUsing()
	{
		_sound_gimmicks.Clear();
		_sound_gimmicks		= null;
	}
}
