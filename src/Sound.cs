using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// サウンド管理. Nothing is heard here (the engine stand-in has no audio): it keeps what is playing,
/// in game time, for the code that reads it. A BGM plays until stopped; a one-shot SE has no clip
/// length, so it counts as playing only in the frame it started; a looping SE plays until stopped.
/// </summary>
public class Sound : Singleton<Sound>
{
	private eBgm currentBgm_ = eBgm.Max;	// 再生中のBGM（Max は無し）
	private bool bgmLoop_ = false;
	private float bgmStartTime_ = 0f;		// 再生位置0のゲーム時間
	private float bgmStopTime_ = -1f;		// フェードアウトが終わるゲーム時間（-1 は無し）
	private bool bgmPause_ = false;
	private float bgmPausePos_ = 0f;		// 一時停止した再生位置
	private float bgmVolume_ = 1f;
	private float bgmMasterVolume_ = 1f;
	private float seMasterVolume_ = 1f;

	private HashSet<eSe> loopSe_ = new HashSet<eSe>();				// ループ再生中のSE
	private Dictionary<eSe, int> oneShotSe_ = new Dictionary<eSe, int>();	// SE -> 再生したフレーム

	/// <summary>
	/// The BGM last played, or Max when none plays.
	/// </summary>
	public eBgm currentBgm
	{
		get { return isPlayingBgm() || bgmPause_ ? currentBgm_ : eBgm.Max; }
	}

	/// <summary>
	/// Starts bgm from its beginning, replacing any BGM. fadeTime is the fade-in, which nobody hears.
	/// </summary>
	public void playBgm(eBgm bgm, bool loop = true, float fadeTime = 0f, float volumeFactor = 1f)
	{
		currentBgm_ = bgm;
		bgmLoop_ = loop;
		bgmStartTime_ = Time.time;
		bgmStopTime_ = -1f;
		bgmPause_ = false;
		bgmVolume_ = volumeFactor;
	}

	/// <summary>
	/// With bFade the BGM plays on for fadeTime seconds, then stops.
	/// </summary>
	public void stopBgm(bool bFade = false, float fadeTime = 0.5f)
	{
		if (!isPlayingBgm() && !bgmPause_)
			return;
		if (bFade && !bgmPause_)
		{
			if (bgmStopTime_ < 0f || Time.time + fadeTime < bgmStopTime_)
				bgmStopTime_ = Time.time + fadeTime;
		}
		else
		{
			currentBgm_ = eBgm.Max;
			bgmPause_ = false;
		}
	}

	public void pauseBgm(bool bPause)
	{
		if (bPause && isPlayingBgm())
		{
			bgmPausePos_ = timeBgm();
			bgmPause_ = true;
		}
		else if (!bPause && bgmPause_)
		{
			bgmPause_ = false;
			bgmStartTime_ = Time.time - bgmPausePos_;
		}
	}

	public bool isPlayingBgm()
	{
		return currentBgm_ != eBgm.Max && !bgmPause_ && (bgmStopTime_ < 0f || Time.time < bgmStopTime_);
	}

	public bool isBgmLoop()
	{
		return bgmLoop_;
	}

	/// <summary>
	/// 再生位置（秒）
	/// </summary>
	public float timeBgm()
	{
		return bgmPause_ ? bgmPausePos_ : Time.time - bgmStartTime_;
	}

	public void setBGMTime(float time)
	{
		if (bgmPause_)
			bgmPausePos_ = time;
		else
			bgmStartTime_ = Time.time - time;
	}

	public void setBgmVolume(float volume)
	{
		bgmVolume_ = volume;
	}

	public float getBgmMasterVolume()
	{
		return bgmMasterVolume_;
	}

	public void setBgmMasterVolume(float volume)
	{
		bgmMasterVolume_ = Mathf.Clamp01(volume);
	}

	public float getSeMasterVolume()
	{
		return seMasterVolume_;
	}

	public void setSeMasterVolume(float volume)
	{
		seMasterVolume_ = Mathf.Clamp01(volume);
	}

	public void playSe(eSe se, bool loop = false, float volumeFactor = 1f)
	{
		if (loop)
			loopSe_.Add(se);
		else
			oneShotSe_[se] = Time.frameCount;
	}

	public void stopSe(eSe se)
	{
		loopSe_.Remove(se);
		oneShotSe_.Remove(se);
	}

	/// <summary>
	/// 全SE停止
	/// </summary>
	public void stopSe()
	{
		loopSe_.Clear();
		oneShotSe_.Clear();
	}

	public bool isPlayingSe(eSe se)
	{
		int frame;
		return loopSe_.Contains(se) || (oneShotSe_.TryGetValue(se, out frame) && frame == Time.frameCount);
	}
}
