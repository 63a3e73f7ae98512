/*
 * Pressable button that starts every GEvent on its object while something stays in its trigger. A
 * rebirth timer, reset to 1 s on every trigger-stay call, holds the button in its pressed position
 * and blocks retriggering. The timer counts down only while no action is playing; with _ONE_ACTION
 * it never counts down, so the button stays pressed and fires once.
 */
using UnityEngine;


public class GimmickButton : MonoBehaviour {
	private const float _DOWN_LENGTH = 0.14f;
	private const float _MOVE_SPEED = 10f;
	private const float _REBIRTH_TIME = 1f;
	
	public bool _ONE_ACTION = false;
	private GEvent[] gimmickTriggerActions_;

	private Vector3 _basePos;
	private Vector3 _downPos;

	[SerializeField]
	private Transform _transform;

	private float _rebirthTime;
	
	void Start () {
		_basePos = _transform.localPosition;
		// The pressed position is 0.14 units below the rest position in local space.
		_downPos = _basePos - _DOWN_LENGTH * Vector3.up;
		
		// ギミック処理を取得
		gimmickTriggerActions_ = GetComponents<GEvent>();
		if(gimmickTriggerActions_ != null && gimmickTriggerActions_.Length != 0) {
			foreach (var gimmickAction in gimmickTriggerActions_) {
				gimmickAction.Initialize();
			}
		}

		_rebirthTime = 0;
	}
	
	void Update () {
		if(_rebirthTime > 0) {
			if (!_ONE_ACTION) {
				if (!System.Array.Exists(gimmickTriggerActions_, a => a._is_playing)) {
					_rebirthTime -= Time.deltaTime;
				}
			}
			// Each frame covers 10·Δt of the remaining gap, an exponential ease; at 60 fps that is
			// about a sixth of the distance per frame.
			_transform.localPosition += _MOVE_SPEED * Time.deltaTime * (_downPos - _transform.localPosition);
		} else {
			_transform.localPosition += _MOVE_SPEED * Time.deltaTime * (_basePos - _transform.localPosition);
		}
	}
	
	void OnTriggerStay2D(Collider2D coll) {
		if(_rebirthTime <= 0) {
			if (gimmickTriggerActions_ != null && gimmickTriggerActions_.Length != 0) {
				Sound.Instance.playSe(eSe.b_se42, false, 1f);
				foreach (var action in gimmickTriggerActions_) {
					StartCoroutine(action.StartTriggerAction());
				}
			}
		}

		// This is set on every stay call, even while the button is already pressed, so the
		// countdown starts only after contact ends.
		_rebirthTime = _REBIRTH_TIME;
	}
}
