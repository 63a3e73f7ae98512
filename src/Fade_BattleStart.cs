/*
 * Fades a sprite in or out while driving an area-info panel that Awake adds under spriteObject_. A
 * fade-in starts the panel's StartCoroutine and uses FadeInTime. A fade-out uses FadeOutTime and
 * runs the panel's FinalizeCoroutine after the alpha settles.
 */
using UnityEngine;
using System.Collections;

public class Fade_BattleStart : FadeBase
{
	[SerializeField]
	private UI2DSprite sprite_;

	[SerializeField]
	private GameObject spriteObject_;

	[SerializeField]
	private float FadeInTime = 1.0f;
	[SerializeField]
	private float FadeOutTime = 2.0f;

	private UIBattleAreaInfoController  _areaInfo;

	void Awake()
	{
		GameObject go = NGUITools.AddChild(this.spriteObject_,(GameObject)Resources.Load("Prefabs/GUI/Battle/Panel_AreaInfo"));
		this._areaInfo = go.GetComponent<UIBattleAreaInfoController>();
	}

	protected override IEnumerator updateFade()
	{
		float fadeTime = this.FadeOutTime;
		Color color = this.sprite_.color;
		// The alpha is forced to fromAlpha_ before the object is shown, so the first visible frame
		// starts at the fade's origin.
		color.a = this.fromAlpha_;
		this.sprite_.color = color;

		if(this.toAlpha_ > this.fromAlpha_)
		{
			this.StartCoroutine(this._areaInfo.StartCoroutine());
			fadeTime = this.FadeInTime;
		}

		this.spriteObject_.SetActive(true);
		bFade_ = true;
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

		// Only a falling alpha finalizes the panel; an equal from and to does neither.
		if(this.toAlpha_ < this.fromAlpha_)
		{
			this.StartCoroutine(this._areaInfo.FinalizeCoroutine());
		}

		bFade_ = false;
	}

	/// <summary>
	/// Clears the busy flag without stopping any running coroutine.
	/// </summary>
	public void ResetFade()
	{
		bFade_ = false;
	}
}
