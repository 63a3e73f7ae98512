/*
 * Loads a gimmick pattern prefab by name, places it under the given case transform, and then
 * switches its physics on or off as the battle stage proceeds. LoadGimmiks must run to completion
 * first, because it fills the rigidbody, collider and kinematic-flag arrays that every other
 * method walks. It also picks up an optional ThrowGimmickManager from the prefab, and each setter
 * forwards its call to it. Pause and completion queries go only to that manager; with no manager,
 * IsComplete reports true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Param;

/// <summary>
/// バトルパートに動かすギミックを組み込む
/// </summary>
public class GimmickLoader : MonoBehaviour
{
	private Rigidbody2D[]	_rigidbodies;
	private Collider2D[]	_colliders;
	/// <summary>
	/// Each rigidbody's isKinematic value as it was in the prefab, indexed like _rigidbodies. The
	/// setters never touch bodies that start kinematic, so those stay fixed.
	/// </summary>
	private bool[]			_isKinematics;
	private ThrowGimmickManager	_throwGimmick;

	public IEnumerator LoadGimmiks( Transform case_pos, string gimmick_name, GimmickData[] posdata, BattleEffectController effectManager,
		Part_Battle battle, BattleUnitController units, List<UnitSaveData> unitSave ) {
		GameObject objPrefab = null;
		GimmickBaroon.ResetList();
		// The loader hands the prefab to this callback. If nothing arrives, objPrefab stays null
		// and the coroutine ends before any array is filled.
		yield return Loader.Instance.load<GameObject>( "_Outside/AssetBundle/Gimmicks/Patterns/" + gimmick_name, ( GameObject prefab ) => {
			objPrefab = prefab;
			return;
		} );
		if( objPrefab == null ) {
			Debug.Log( "Gimick is missed ; name : GimmickPattern_" + gimmick_name );
			yield break;
		}
		GameObject obj	= Instantiate( objPrefab )as GameObject;
		Utility.setParent( obj, case_pos, true );

		_throwGimmick	= obj.GetComponent<ThrowGimmickManager >();
		if ( _throwGimmick != null ) {
			yield return StartCoroutine(_throwGimmick.Initialize( posdata, units, unitSave, effectManager ));
		}
		// Waits only when the prefab has a ThrowGimmickManager.
		while ( _throwGimmick != null && !_throwGimmick._isInitialized ) {
			yield return 0;
		}

		_rigidbodies		= obj.GetComponentsInChildren<Rigidbody2D>();
		_colliders			= obj.GetComponentsInChildren<Collider2D>();
		_isKinematics		= new bool[_rigidbodies.Length];
		// The snapshot is taken before SetMoveFalse or SetMove(false) can flip any flags, so it
		// records the prefab's own setting.
		for ( int df = 0; df < _rigidbodies.Length; df++ ) {
			_isKinematics[df]	= _rigidbodies[df].isKinematic;
		}
	}
	/// <summary>
	/// ステージが始まる前にとめとく
	/// </summary>
	public void SetMoveFalse()
	{
		// The null checks cover parts destroyed during the battle.
		for( int df = 0; df < _rigidbodies.Length; df++ ) {
			if( _rigidbodies[df] != null && !_isKinematics[df]){_rigidbodies[df].isKinematic = true;}
		}
		for( int df = 0; df < _colliders.Length; df++ ) {
			if( _colliders[df] != null ){_colliders[df].enabled = false;}
		}
		if ( _throwGimmick != null ) _throwGimmick.	SetMoveFalse();
		
	}
	public void SetRigidbodyisntKinematic()
	{
		for( int df = 0; df < _rigidbodies.Length; df++ ) {
			if( _rigidbodies[df] != null && !_isKinematics[df]){_rigidbodies[df].isKinematic = false;}
		}
		if ( _throwGimmick != null ) _throwGimmick.	SetRigidbodyIsntKinematic();
	}
	public void SetColliderEnable()
	{
		for( int df = 0; df < _colliders.Length; df++ ) {
			if( _colliders[df] != null ){	_colliders[df].enabled	= true;}
		}
		if ( _throwGimmick != null ) _throwGimmick.	SetColliderEnable();
	}
	public void SetMove( bool isMove ) {
		for( int df = 0; df < _rigidbodies.Length; df++ ) {
			// SetMove(true) undoes SetMoveFalse, and SetMove(false) has the same effect as
			// SetMoveFalse.
			if( _rigidbodies[df] != null && !_isKinematics[df]){_rigidbodies[df].isKinematic = !isMove;}
		}
		for( int df = 0; df < _colliders.Length; df++ ) {
			if( _colliders[df] != null ){_colliders[df].enabled = isMove;}
		}
		if ( _throwGimmick != null ) _throwGimmick.	SetMove( isMove );
	}
	public bool IsComplete()
	{
		if ( _throwGimmick != null ) {
			return _throwGimmick.IsComplete();
		}
		return true;
	}
	public void SetPause( bool isPause )
	{
		if ( _throwGimmick != null ) _throwGimmick.SetPause( isPause );
	}
}
