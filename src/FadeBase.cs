using System.Collections;
using UnityEngine;

/// <summary>
/// フェードの基底. startFade sets the alphas, duration and start (game time), runs the subclass's
/// updateFade on this object and waits until it clears bFade_.
/// </summary>
public abstract class FadeBase : MonoBehaviour
{
	[SerializeField]
	protected float fadeTime_ = 0.5f;	// startFadeIn / startFadeOut の時間（秒）

	protected bool bFade_ = false;		// フェード中
	protected float fadeDuration_;
	protected float fromAlpha_;
	protected float toAlpha_;
	protected float startTime_;

	/// <summary>
	/// フェードイン: the mask goes from opaque to clear.
	/// </summary>
	public IEnumerator startFadeIn()
	{
		return startFade(1f, 0f, fadeTime_);
	}

	/// <summary>
	/// フェードアウト: the mask goes from clear to opaque.
	/// </summary>
	public IEnumerator startFadeOut()
	{
		return startFade(0f, 1f, fadeTime_);
	}

	public IEnumerator startFade(float fromAlpha, float toAlpha, float duration)
	{
		fromAlpha_ = fromAlpha;
		toAlpha_ = toAlpha;
		fadeDuration_ = duration;
		startTime_ = Time.time;
		bFade_ = true;
		StartCoroutine(updateFade());
		while (bFade_)
		{
			yield return null;
		}
	}

	protected abstract IEnumerator updateFade();

	/// <summary>
	/// 色設定（アルファ以外）
	/// </summary>
	public virtual void setColor(Color color)
	{
	}
}
