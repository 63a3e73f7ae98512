/*
 * Plays a one-shot animation prefab added under a UI root, sets animationFinished after the
 * current Animator state's length, then destroys itself unless _dontDestroy is set.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// レア演出とか確率演出とかそんなん
/// </summary>
public class UIAnimationPanel : MonoBehaviour
{
	[SerializeField]
	private bool _dontDestroy;
	public bool triggered { get; private set; }
	public bool animationFinished { get; private set; }
	public GameObject _gameobject { get; private set; }

	private void AnimationPanelTrigger() {
		triggered = true;
	}

	void Start()
	{
		_gameobject = gameObject;
		StartCoroutine( OneTimePlay() );
	}

	private IEnumerator OneTimePlay(){
		var anim = GetComponentInChildren<Animator>();
		// The one-frame wait lets the Animator enter its state, so the length read next belongs to
		// that state.
		yield return 0;
		yield return new WaitForSeconds( anim.GetCurrentAnimatorStateInfo( 0 ).length );
		animationFinished = true;
		if( _dontDestroy == false )
		{
			Destroy( gameObject );
		}
	}

	public static GameObject CreateAnimationPanel(GameObject uiRoot , string prefabPath)
	{
		return NGUITools.AddChild(uiRoot, (GameObject)Resources.Load( prefabPath ));
	}
}
