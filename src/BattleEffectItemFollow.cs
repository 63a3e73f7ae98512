/*
 * Follow effect carrying a number sprite kept at zero rotation; an empty sprite name hides it, and
 * bling makes the child punch in scale once per second.
 */
using UnityEngine;

public class BattleEffectItemFollow : BattleEffectFollow3d
{
	[SerializeField] private UISprite render;
	[SerializeField] private Transform numTrans;
	[SerializeField] private GameObject childObj;

	public void SetNumTexture(string sprite, bool bling = false)
	{
		if (sprite == string.Empty)
		{
			render.enabled = false;
		}
		else
		{
			render.enabled = true;
			render.spriteName = sprite;
		}

		_bling = bling;
		_oldTime = Time.time;
	}

	protected override void _Update()
	{
		numTrans.eulerAngles = Vector3.zero;

		if (_bling)
		{
			float nowTime = Time.time;
			// Fires when the whole second changes, for example from 2.9 to 3.05.
			if ((int)_oldTime != (int)nowTime)
			{
				iTween.PunchScale(childObj, iTween.Hash("x", 0.25f, "y", 0.25f, "time", 0.5f));
			}
			_oldTime = nowTime;
		}
	}

	bool _bling = false;
	float _oldTime = 0;
}
