/*
 * Mirrors the pause flag of the ThrowGimmickManager instance onto every child Rigidbody2D, making
 * them kinematic while paused. Start polls each frame until that instance exists, and Update does
 * nothing until the manager reports it is initialized.
 */
using UnityEngine;
using System.Collections;

public class GimmickPauseObject : MonoBehaviour
{
	private ThrowGimmickManager	_gimmick_manager;
	private Rigidbody2D[]	_rigidbodies;
	private bool			_is_pause;

	private IEnumerator Start()
	{
		_rigidbodies		= this.transform.GetComponentsInChildren<Rigidbody2D>();
		while ( _gimmick_manager == null ) {
			_gimmick_manager				= ThrowGimmickManager.instance;
			yield return 0;
		}
	}
	private void Update()
	{
		if ( _gimmick_manager == null ) return;
		if ( !_gimmick_manager._isInitialized ) return;

		if ( _is_pause != _gimmick_manager._is_pause ) {
			_is_pause					= _gimmick_manager._is_pause;
			foreach ( Rigidbody2D rigidbody in _rigidbodies ) {
				rigidbody.isKinematic	= _is_pause;
			}
		}
	}
}
