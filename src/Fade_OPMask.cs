/*
 * Fades a sprite's alpha. A rising alpha uses FadeOutTime. A falling alpha first waits WaitTime,
 * then fades over FadeInTime.
 */
using UnityEngine;
using System.Collections;

public class Fade_OPMask : FadeBase
{
	[SerializeField]
	private UI2DSprite sprite_;

	[SerializeField]
	private GameObject spriteObject_;

	[SerializeField]
	private float FadeInTime = 0.5f;
	[SerializeField]
	private float FadeOutTime = 2.0f;
	[SerializeField]
	private float WaitTime = 1.0f;

	protected override IEnumerator updateFade()
	{
		float fadeTime = this.FadeOutTime;
		if(this.fromAlpha_ > this.toAlpha_)
		{
			yield return new WaitForSeconds(this.WaitTime);
			// Shifting startTime_ by the wait keeps the lerp starting at zero progress. For
			// example, with a start of 10, the defaults fade from 11 to 11.5.
			startTime_ += this.WaitTime;
			fadeTime = this.FadeInTime;
		}

		this.spriteObject_.SetActive(true);
		bFade_ = true;
		Color color = this.sprite_.color;
		while (Time.time - startTime_ < fadeTime) {
			color.a = Mathf.Lerp (this.fromAlpha_, this.toAlpha_, (Time.time - this.startTime_) / fadeTime);
			this.sprite_.color = color;
			yield return null;
		}

		color.a = this.toAlpha_;
		this.sprite_.color = color;

		if (color.a <= 0)
		{
			this.spriteObject_.SetActive(false);
		}

		bFade_ = false;
	}
}
