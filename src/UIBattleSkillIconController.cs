/*
 * Drives one skill icon in the battle HUD: a sprite named after its eSkillIcon, a turn counter
 * label, and up and down marker children. SetIcon places the icon, plays "in" and starts the
 * "move" tween in step with a shared 0.6-second clock. CountTurn and CountToTurn update the
 * counter, and EndIcon plays "out" once it reaches zero. A _turn of -1 marks a free slot. RiseUp
 * slides the icon to a new position and reports progress through _isMoving.
 */
using UnityEngine;
using System.Collections;

public class UIBattleSkillIconController : MonoBehaviour {
	#region CONST
	private const float _MOVE_SPEED = 5f;
	#endregion
	#region PRIVATE_VARIABLE
	private Transform _transform	= null;
	private UILabel _label			= null;	// 表示ターン
	private UITweener[] _tweens		= null;
	private GameObject _up_obj		= null;
	private GameObject _down_obj	= null;
	#endregion
	#region PROPERTY
	public UISprite _sprite{ get; private set; }
	public int _turn { get; private set; }
	public UIBattleSkillIconManager.eSkillIcon _icon { get; private set; }
	public bool _isMoving { get; private set; }
	/// <summary>
	/// 初回変更させない
	/// </summary>
	/// <value><c>true</c> if first no change; otherwise, <c>false</c>.</value>
	public bool _first_no_change{ get; set;}
	#endregion
	#region PUBLIC_METHOD
	public void Initialize(){
		_transform	= transform;
		_sprite		= GetComponent<UISprite>();
		_label		= GetComponentInChildren<UILabel>();

		_tweens = NGUITweenUtility.GetTweeners(
			gameObject,
			string.Empty
			);

		_up_obj		= _transform.FindChild("Up_icon").gameObject;
		// Down_icon is optional, so _down_obj may stay null; Up_icon is required.
		Transform downIcon = _transform.FindChild("Down_icon");
		if (downIcon != null)
		{
			_down_obj	= downIcon.gameObject;
		}
		
		// -1が何もない状態
		_turn		= -1;
	}
	
	public void SetIcon( int turn, Vector3 localPos, UIBattleSkillIconManager.eSkillIcon icon, bool is_upper, bool first_no_change = false){
		// 後から作られるため
		if( _label == null ){
			Initialize();
		}

		_turn = turn;

		if( _label != null ){
			_label.text = _turn.ToString();
		}
		_icon   = icon;
		// The sprite name is the enum member's name, so each eSkillIcon value needs an atlas
		// sprite with the same name.
		_sprite.spriteName = _icon.ToString();
		_transform.localPosition = localPos;
		_first_no_change       = first_no_change;
		
		if( _down_obj != null ){
			_down_obj.SetActive( ! is_upper );
		}
		_up_obj.SetActive( is_upper );
		NGUITweenUtility.Play( _tweens , "in" );
		StartCoroutine( SyncUpMove() );
	}
	
	private IEnumerator SyncUpMove(){
		
		NGUITweenUtility.Pause( _tweens , "move" );

		// 時間を見て再生
		float oldTime = Time.time;
		
		yield return 0;
		while( true ){
			float currTime = Time.time;
			// Waits until Time.time crosses a multiple of 0.6 s, so every icon starts "move" in
			// the same phase. For example, 1.15/0.6 → 1 and 1.21/0.6 → 2, so the tween starts on
			// the frame that reaches 1.21.
			if( (int)( oldTime / 0.6f ) != (int)( currTime / 0.6f ) ){
				NGUITweenUtility.Play( _tweens , "move" );
				break;
			}
			oldTime = currTime;
			yield return 0;
		}
	}
	
	/// <summary>
	/// ターンを数える
	/// Skill_CraneIcon04(パワーダウン)、Skill_CraneIcon05(重さ変更)
	/// </summary>
	public void CountTurn(){
		// Icons 05 and 04 copy their remaining turns from the save data. Other icons count down by
		// one, except on the first count after SetIcon with first_no_change set, which keeps the
		// value once.
		switch( _icon ){
		case UIBattleSkillIconManager.eSkillIcon.Skill_CraneIcon05:
			_turn = Part_Battle.instance._saveData.crane_weight_down_turn;
			break;
		case UIBattleSkillIconManager.eSkillIcon.Skill_CraneIcon04:
			_turn = Part_Battle.instance._saveData.crane_power_down_turn;
			break;
		default:
			if( ! _first_no_change ){
				_turn -- ;
			}
			break;
		}
		
		_first_no_change = false;
		if( _label != null ){
			_label.text = _turn.ToString();
		}
		// A count of 1 that drops to 0 ends the icon; otherwise the number gets a small punch
		// animation.
		if( _turn <= 0 ){
			StartCoroutine( EndIcon( false ) );
		}else{
			iTween.PunchPosition(_label.gameObject,iTween.Hash("y",0.05f,"time",0.6f));
		}
	}

	public void CountToTurn( int toTurn , bool b_jump = false )
	{
		_turn = toTurn;
		if( _label != null ){
			_label.text = _turn.ToString();
		}
		if( _turn <= 0 ){
			StartCoroutine( EndIcon( false ) );
		}
		else if( b_jump )
		{
			iTween.PunchPosition(_label.gameObject,iTween.Hash("y",0.05f,"time",0.6f));
		}
	}

	public IEnumerator EndIcon( bool force_out = false ){
		// A free slot (-1) is left alone unless force_out is set; after "out" finishes, the slot
		// is marked free again.
		if( _turn < 0 && ! force_out )yield break;
		NGUITweenUtility.Play( _tweens  , "out" );
		while ( NGUITweenUtility.IsPlaying( _tweens, "out" ) )
		{
			yield return 0;
		}
		_turn = -1;
	}
	
	public IEnumerator RiseUp( Vector3 targetPos ){
		_isMoving = true;
		while( ( _transform.localPosition - targetPos ).sqrMagnitude > 2f ){
			Vector3 delta = targetPos - _transform.localPosition;
			// Each frame covers deltaTime·5 of the remaining gap, about 8% at 60 fps, so the icon
			// slows as it nears the target. It snaps into place once the squared distance is 2 or
			// less, which is about 1.41 units.
			_transform.localPosition += Time.deltaTime * _MOVE_SPEED * delta;
			yield return 0;
		}
		_transform.localPosition = targetPos;
		_isMoving = false;
		yield break;
	}
	#endregion
}
