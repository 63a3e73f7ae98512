/*
 * Plays the battle time-stop effect as a static coroutine. A static flag drops any call made while
 * one is already running. A countdown panel shows the stop time as seconds and hundredths over a
 * grayscaled battle, with BGM stopped and a looping sound playing. The countdown freezes and touch
 * movement is blocked while a cut-in plays. When time runs out it restores the visuals, removes
 * the panel and restarts BGM through the battle part.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleStopEffect : MonoBehaviour
{
	/// <summary>
	/// Static, so it persists across scenes; initialize clears it if an effect coroutine was
	/// stopped before resetting it.
	/// </summary>
	public static bool _is_playing
	{
		get;
		private set;
	}

	private const float _START_WAIT_TIME = 0.2f;

	private const float _END_WAIT_TIME = 0.3f;

	public static void initialize()
	{
		BattleStopEffect._is_playing = false;
	}

	public static IEnumerator PlayStopEffect(Part_Battle part_battle, GameObject ui_root)
	{
		if (BattleStopEffect._is_playing)
		{
			yield break;
		}
		BattleStopEffect._is_playing = true;
		float stoptime = BattleUnitItem10.getStopTime();
		GameObject time_panel = NGUITools.AddChild(ui_root, (GameObject)Resources.Load("Prefabs/GUI/Battle/Panel_Timer"));
		UITweener[] time_tweens = NGUITweenUtility.GetTweeners(time_panel, string.Empty);
		NGUITweenUtility.Pause(time_tweens, string.Empty);
		UILabel time_label_sec = time_panel.transform.FindChild("CountdownWindow/time_count_text01").GetComponent<UILabel>();
		UILabel time_label_usec = time_panel.transform.FindChild("CountdownWindow/time_count_text02").GetComponent<UILabel>();
		UILabel time_label_dq = time_panel.transform.FindChild("CountdownWindow/time_count_punctuation").GetComponent<UILabel>();
		// Seconds and hundredths are shown separately. Example: 2.37 s gives "02" and (int)237 %
		// 100 = 37, so "37".
		time_label_sec.text = ((int)stoptime).ToString("00");
		time_label_usec.text = ((int)(stoptime * 100f) % 100).ToString("00");
		time_panel.SetActive(false);
		part_battle.ToGrayscale();
		Singleton<Sound>.Instance.stopBgm(true, BattleStopEffect._START_WAIT_TIME);
		time_panel.SetActive(true);
		NGUITweenUtility.Play(time_tweens, "in");
		while (NGUITweenUtility.IsPlaying(time_tweens, string.Empty))
		{
			yield return 0;
		}
		// Short pause after the panel appears, before the countdown and touch movement begin.
		yield return new WaitForSeconds(BattleStopEffect._START_WAIT_TIME);
		part_battle._selecter._touchInput.setTouchMove(true);
		Singleton<Sound>.Instance.playSe(eSe.g_se3, true, 1f);
		while (stoptime > 0f)
		{
			yield return 0;
			// While a cut-in plays, no time is subtracted and touch movement is suspended.
			if (part_battle._cutin._isPlaying)
			{
				part_battle._selecter._touchInput.setTouchMove(false);
				while (part_battle._cutin._isPlaying)
				{
					yield return 0;
				}
				part_battle._selecter._touchInput.setTouchMove(true);
			}
			else
			{
				float oldTime = stoptime;
				// Clamped at 0 so the loop ends with the labels showing "00" and "00".
				stoptime = Mathf.Max(0f, stoptime - Time.deltaTime);
				time_label_sec.text = ((int)stoptime).ToString("00");
				time_label_usec.text = ((int)(stoptime * 100f) % 100).ToString("00");
				// Reacts only when the whole-second part changes. Example: 3.01 to 2.99 gives
				// oldTime 3, so all labels turn red and punch.
				if ((int)oldTime != (int)stoptime)
				{
					if ((int)oldTime == 3)
					{
						time_label_sec.color = Color.red;
						time_label_usec.color = Color.red;
						time_label_dq.color = Color.red;
					}
					// Drops from 3, 2 and 1 each punch-scale the labels. Red is applied only when
					// leaving 3, so a stop time starting under 3 s stays uncoloured.
					if ((int)oldTime <= 3)
					{
						iTween.PunchScale(time_label_sec.gameObject, iTween.Hash(new object[]
						{
							"y",
							0.5f,
							"time",
							0.6f
						}));
						iTween.PunchScale(time_label_usec.gameObject, iTween.Hash(new object[]
						{
							"y",
							0.5f,
							"time",
							0.6f
						}));
						iTween.PunchScale(time_label_dq.gameObject, iTween.Hash(new object[]
						{
							"y",
							0.5f,
							"time",
							0.6f
						}));
					}
				}
			}
		}
		// Effects are undone before the exit tween: touch move off, colours restored, loop sound
		// stopped.
		part_battle._selecter._touchInput.setTouchMove(false);
		part_battle.ResetGrayscale();
		Singleton<Sound>.Instance.stopSe(eSe.g_se3);
		yield return new WaitForSeconds(BattleStopEffect._END_WAIT_TIME);
		NGUITweenUtility.Play(time_tweens, "out");
		while (NGUITweenUtility.IsPlaying(time_tweens, string.Empty))
		{
			yield return 0;
		}
		UnityEngine.Object.Destroy(time_panel);
		// BGM restarts on the battle part because this static method has no MonoBehaviour instance
		// to run coroutines on.
		part_battle.StartCoroutine(part_battle.PlayBgm());
		BattleStopEffect._is_playing = false;
		yield break;
	}

	private static string getTimeUnderSecond(float time)
	{
		return ((int)(time * 100f) % 100).ToString("00");
	}
}
