/*
 * Shows a tweened marker at the height of a world point and hides it again when the tweens finish;
 * a new Play call restarts any run still in progress.
 */
using System.Collections;
using UnityEngine;

public class UIBattleCatchPointController : MonoBehaviour
{
	private GameObject _gameobject;
	private Transform _transform;
	private UITweener[] _tweens;
	private IEnumerator _play_routine;

	// Use this for initialization
	private void Start()
	{
		_gameobject = gameObject;
		_transform = transform;
		_tweens = NGUITweenUtility.GetTweeners( gameObject, string.Empty );
		NGUITweenUtility.Pause( _tweens, string.Empty );
		_gameobject.SetActive( false );
	}

	public void Play( Vector3 pos )
	{
		// Stopping the previous routine keeps two runs from driving the same tweens at once; the
		// field is cleared again when a run ends normally.
		if (_play_routine != null) {
			StopCoroutine( _play_routine );
		}
		_gameobject.SetActive( true );
		_play_routine = PlayRoutine( pos );
		StartCoroutine( _play_routine );
	}
	private IEnumerator PlayRoutine( Vector3 pos )
	{
		// Only the y of the converted position is used; the marker keeps its current x and z.
		pos = NGUIPositionConverter.NGUIfromWorld( pos );
		var disppos = _transform.position;
		disppos.y = pos.y;
		_transform.position = disppos;
		NGUITweenUtility.Play( _tweens, string.Empty );
		while (NGUITweenUtility.IsPlaying(_tweens, string.Empty)) {
			yield return 0;
		}
		_gameobject.SetActive( false );
		_play_routine = null;
	}
}
