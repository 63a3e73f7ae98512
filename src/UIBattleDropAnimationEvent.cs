/*
 * Raises the public _moveToTop flag when MoveToTop is invoked; nothing here clears it.
 */
using UnityEngine;

public class UIBattleDropAnimationEvent : MonoBehaviour 
{
	public bool _moveToTop;
	private void MoveToTop()
	{
		_moveToTop = true;
	}
}
