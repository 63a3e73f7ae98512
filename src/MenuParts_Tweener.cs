/*
 * Drives the NGUI tweeners on its own GameObject by group name: Awake collects and stops them,
 * reset rewinds one group, setHeight pins every TweenPosition to one y, and play runs a group
 * until it ends.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_Tweener : MonoBehaviour
{

	public	const	float	INTERVAL_TIME = 0.0375f;

	UITweener[] uiTweens_;

	void Awake()
	{
		uiTweens_ = GetComponents<UITweener>();
		NGUITweenUtility.Stop( uiTweens_, string.Empty );
	}

	public void reset( string name )
	{
		foreach( UITweener tween in uiTweens_ ){
			if( tween.tweenGroupName != name ){
				continue;
			}
			tween.ResetToBeginning();
		}
	}

	public void setHeight( float y )
	{
		// Awake is called here and in play when the array is still null, so both work if used
		// before Unity has run Awake.
		if( uiTweens_ == null ){
			Awake();
		}
		for( int i = 0; i < uiTweens_.Length; i++ ){
			if( uiTweens_[i] is TweenPosition ){
				TweenPosition tePos = uiTweens_[i] as TweenPosition;
				tePos.to   = new Vector3( tePos.to.x, y ,0.0f );
				tePos.from = new Vector3( tePos.from.x, y ,0.0f );
			}
		}
	}

	public IEnumerator play( string name )
	{
		if( uiTweens_ == null ){
			Awake();
		}
		NGUITweenUtility.Play( uiTweens_, name );
		while( NGUITweenUtility.IsPlaying( uiTweens_, name ) )
		{
			yield return null;
		}
	}
}
