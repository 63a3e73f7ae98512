/*
 * Plays a flip-book animation on a UISprite. Start collects the frame names from the sprite's
 * atlas, and Update moves an index through them by accumulated game time. Play, Pause and
 * ResetToBeginning switch the active_ flag that Update checks.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スプライトアニメーション: steps the UISprite's spriteName through the atlas sprites whose names
/// start with namePrefix, in name order, at framesPerSecond of game time.
/// </summary>
public class UISpriteAnimationEx : MonoBehaviour
{
	[SerializeField]
	protected int framesPerSecond = 30;
	[SerializeField]
	protected string namePrefix = "";
	[SerializeField]
	protected bool loop = true;

	protected UISprite sprite_ = null;
	protected List<string> spriteNames_ = new List<string>();
	protected int index_ = 0;
	protected float delta_ = 0f;
	protected bool active_ = true;

	void Start()
	{
		RebuildSpriteList();
	}

	void Update()
	{
		// With fewer than two frames there is nothing to step to, and a rate of zero or less holds
		// the current frame.
		if (!active_ || spriteNames_.Count < 2 || framesPerSecond <= 0)
			return;
		delta_ += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		// At 30 frames per second the rate is 0.0333 s, so an update of 0.11 s crosses it three
		// times: index_ advances three frames and 0.01 s carries over.
		while (active_ && delta_ >= rate)
		{
			delta_ -= rate;
			if (index_ + 1 < spriteNames_.Count)
				index_++;
			else if (loop)
				index_ = 0;
			else
				active_ = false;
			sprite_.spriteName = spriteNames_[index_];
		}
	}

	/// <summary>
	/// アトラスからコマを取り直す
	/// </summary>
	public void RebuildSpriteList()
	{
		if (sprite_ == null)
			sprite_ = GetComponent<UISprite>();
		spriteNames_.Clear();
		if (sprite_ == null || sprite_.atlas == null)
			return;
		foreach (UISpriteData data in sprite_.atlas.spriteList)
		{
			if (data.name.StartsWith(namePrefix))
				spriteNames_.Add(data.name);
		}
		// Ordinal order puts "walk10" before "walk2", so frame numbers need the same count of
		// digits.
		spriteNames_.Sort(System.StringComparer.Ordinal);
	}

	public void Play()
	{
		active_ = true;
	}

	public void Pause()
	{
		active_ = false;
	}

	/// <summary>
	/// 最初のコマから再生
	/// </summary>
	public void ResetToBeginning()
	{
		active_ = true;
		index_ = 0;
		delta_ = 0f;
		if (sprite_ != null && spriteNames_.Count > 0)
			sprite_.spriteName = spriteNames_[0];
	}
}
