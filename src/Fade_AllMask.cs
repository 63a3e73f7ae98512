/*
 * Animates one sprite's alpha from fromAlpha_ to toAlpha_ over fadeDuration_, counted from
 * startTime_, keeping bFade_ true while it runs and hiding the sprite object if the fade ends
 * fully transparent.
 */
using UnityEngine;
using System.Collections;

public class Fade_AllMask : FadeBase
{
	[SerializeField]
	private UI2DSprite sprite_;

	[SerializeField]
	private GameObject spriteObject_;

	protected override IEnumerator updateFade()
	{
		this.spriteObject_.SetActive(true);
		bFade_ = true;
		Color color = this.sprite_.color;

		while (Time.time - startTime_ < fadeDuration_) {
			color.a = Mathf.Lerp (this.fromAlpha_, this.toAlpha_, (Time.time - this.startTime_) / this.fadeDuration_);
			this.sprite_.color = color;
			yield return null;
		}
		
		color.a = toAlpha_;
		this.sprite_.color = color;

		if (color.a <= 0)
		{
			this.spriteObject_.SetActive(false);
		}

		bFade_ = false;
	}

	public override void setColor(Color color)
	{
		// Keeps the current alpha, so only the tint changes, even during a fade.
		color.a = this.sprite_.color.a;
		this.sprite_.color = color;
	}
}
