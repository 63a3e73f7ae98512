/*
 * Keeps a box collider spanning two marker transforms. Whenever either marker's local position
 * changes, the collider is centred between their x values, and its width is scaled by their
 * current separation relative to their separation at start.
 */
using UnityEngine;

public class GimmickAdjustScale : MonoBehaviour {
	[SerializeField]
	private BoxCollider2D _collider;
	[SerializeField]
	private Transform _LTrans;
	[SerializeField]
	private Transform _RTrans;

	private float _baseWidth2;
	private float _baseColWidth;
	
	// Use this for initialization
	void Start () {
		_old_LPos = _LTrans.localPosition;
		_ols_Rpos = _RTrans.localPosition;
		
		_baseColWidth = _collider.size.x;
		// The reference separation is L.x − R.x at start, paired with the collider's starting
		// width.
		_baseWidth2 = _old_LPos.x - _ols_Rpos.x;
	}
	
	// Update is called once per frame
	void Update () {
		if (_old_LPos != _LTrans.localPosition || _ols_Rpos != _RTrans.localPosition) {
			_old_LPos = _LTrans.localPosition;
			_ols_Rpos = _RTrans.localPosition;
			
			// Example: at start L.x = 1, R.x = −1 and width 1.5; moving L to x = 2 gives centre
			// 0.5 and width (2 − (−1)) / 2 × 1.5 = 2.25. The centre's y is always set to 0.
			_collider.center = (0.5f * (_old_LPos.x + _ols_Rpos.x)) * Vector2.right;
			var size = _collider.size;
			size.x = (_old_LPos.x - _ols_Rpos.x) / _baseWidth2 * _baseColWidth;
			_collider.size = size;
		}
	}

	private Vector3 _old_LPos;
	private Vector3 _ols_Rpos;
}
