/*
 * Finds the fade component of a given type among this object's children and forwards activation
 * and fade coroutines to it; callers run the returned IEnumerator themselves.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// フェード管理. Each fade is a child named after its class (Fade_AllMask ...) carrying that
/// component.
/// </summary>
public class FadeMng : MonoBehaviour
{
	public enum eType
	{
		None,
		AllMask,
		BattleStart,
		OPMask,
	}

	/// <summary>
	/// Indexed by (int)eType, so the order must follow the enum: AllMask is 1 and maps to
	/// Fade_AllMask.
	/// </summary>
	private static readonly System.Type[] fadeTypes_ = { typeof(Fade_None), typeof(Fade_AllMask), typeof(Fade_BattleStart), typeof(Fade_OPMask) };

	public FadeBase getFade(eType type)
	{
		Transform t = transform.Find(fadeTypes_[(int)type].Name);
		return t != null ? t.GetComponent(fadeTypes_[(int)type]) as FadeBase : null;
	}

	public void setActive(eType type, bool bActive)
	{
		getFade(type).gameObject.SetActive(bActive);
	}

	public IEnumerator startFadeIn(eType type)
	{
		return getFade(type).startFadeIn();
	}

	public IEnumerator startFadeOut(eType type)
	{
		return getFade(type).startFadeOut();
	}
}
