/*
 * Hides itself and its first two children at Start; PlayAnimation shows the children, fires the
 * Appear trigger, waits for the state's length and destroys the object.
 */
using System.Collections;
using UnityEngine;

public class UIBattleBossAppearingController : MonoBehaviour {

	Animator _anim;

	readonly string TRIGGER_NAME = "Appear";
	GameObject[] _childObj;

	// Use this for initialization
	void Start () {
		_anim = GetComponent<Animator>();
		_anim.enabled = false;
		_childObj = new []{ transform.GetChild(0).gameObject, transform.GetChild(1).gameObject };
		foreach (var obj in _childObj) {
			obj.SetActive( false );
		}
		gameObject.SetActive(false);
	}

	public IEnumerator PlayAnimation(){

		foreach (var obj in _childObj) {
			obj.SetActive( true );
		}
		
		_anim.enabled = true;
		_anim.SetTrigger( TRIGGER_NAME );

		// Waits one frame so the trigger has moved the Animator into the appear state before its
		// length is read.
		yield return 0;
		yield return new WaitForSeconds( _anim.GetCurrentAnimatorStateInfo(0).length );
		Destroy( gameObject );
	}
}
