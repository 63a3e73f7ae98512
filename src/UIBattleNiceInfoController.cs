/*
 * Pauses all its tweens at Start, and Play moves the object to the given x position, keeping y and
 * z, before replaying every tween.
 */
using UnityEngine;

public class UIBattleNiceInfoController : MonoBehaviour {

	private UITweener[] _tweens	= null;
	private Transform _transform = null;

	private void Start() {
		_transform = transform;
		_tweens = NGUITweenUtility.GetTweeners(
				gameObject,
				string.Empty
			);
		NGUITweenUtility.Pause( _tweens, string.Empty );
	}
	
	public void Play( float posX )
	{
		Vector3 pos = _transform.localPosition;
		pos.x = posX;

		_transform.localPosition = pos;
		NGUITweenUtility.Play( _tweens , string.Empty );
	}
}
