using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// NGUIトゥイーンのまとめ操作. name picks the tweens of that tweenGroupName; an empty name picks
/// them all.
/// </summary>
public static class NGUITweenUtility
{
	private static bool match(UITweener tween, string name)
	{
		return tween != null && (string.IsNullOrEmpty(name) || tween.tweenGroupName == name);
	}

	/// <summary>
	/// obj と子（アクティブなもの）のトゥイーン
	/// </summary>
	public static UITweener[] GetTweeners(GameObject obj, string name = "")
	{
		return System.Array.FindAll(obj.GetComponentsInChildren<UITweener>(), t => match(t, name));
	}

	public static UITweener[] GetTweeners(Transform trans, string name = "")
	{
		return GetTweeners(trans.gameObject, name);
	}

	/// <summary>
	/// 先頭から再生
	/// </summary>
	public static void Play(this UITweener[] tweens, string name = "")
	{
		foreach (UITweener tween in tweens)
		{
			if (!match(tween, name)) continue;
			// Forward first: the beginning that ResetToBeginning goes to depends on the direction.
			tween.PlayForward();
			tween.ResetToBeginning();
		}
	}

	/// <summary>
	/// 今の位置から逆再生
	/// </summary>
	public static void PlayReverse(this UITweener[] tweens, string name = "")
	{
		foreach (UITweener tween in tweens)
		{
			if (match(tween, name)) tween.PlayReverse();
		}
	}

	/// <summary>
	/// 再生して終わるまで待つ
	/// </summary>
	public static IEnumerator PlayRoutine(this UITweener[] tweens, string name = "")
	{
		Play(tweens, name);
		while (IsPlaying(tweens, name))
		{
			yield return null;
		}
	}

	/// <summary>
	/// 一時停止. Returns the tweens that were playing, for Resume.
	/// </summary>
	public static UITweener[] Pause(this UITweener[] tweens, string name = "")
	{
		List<UITweener> paused = new List<UITweener>();
		foreach (UITweener tween in tweens)
		{
			if (!match(tween, name) || !tween.enabled) continue;
			tween.enabled = false;
			paused.Add(tween);
		}
		return paused.ToArray();
	}

	/// <summary>
	/// 止めた位置から再開
	/// </summary>
	public static void Resume(this UITweener[] tweens, string name = "")
	{
		foreach (UITweener tween in tweens)
		{
			if (match(tween, name)) tween.enabled = true;
		}
	}

	/// <summary>
	/// 停止（位置はそのまま）
	/// </summary>
	public static void Stop(this UITweener[] tweens, string name = "")
	{
		foreach (UITweener tween in tweens)
		{
			if (match(tween, name)) tween.enabled = false;
		}
	}

	public static bool IsPlaying(this UITweener[] tweens, string name = "")
	{
		foreach (UITweener tween in tweens)
		{
			if (match(tween, name) && tween.enabled) return true;
		}
		return false;
	}
}
