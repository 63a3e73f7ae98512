/*
 * Forwards an animation event to the MenuParts_Rebuild on the parent, when present.
 */
using UnityEngine;

public class MenuParts_RebuildAnimationEvent : MonoBehaviour
{
	private void levelUpAnimationEvent()
	{
		MenuParts_Rebuild parts = transform.parent.GetComponent<MenuParts_Rebuild>();
		if (null == parts) { return; }
		parts.levelUpAnimationEvent();
	}
}
