/*
 * Counts down a battle time limit on a UI label and keeps it in step with the traffic data
 * exchanged between players. TimeStart must run first, as a coroutine. It picks the colosseum or
 * group battle data source, shows the starting time and plays the parent's "in" tweens. It keeps
 * the countdown stopped until those tweens end, plus one second. Update then lowers the remaining
 * time while the battle is not paused, shows the lowest of the local and received seconds, and
 * writes the local whole seconds back into this side's traffic. Finish plays the "out" tweens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ColosseumTimeDisplay : MonoBehaviour
{
	UILabel _timelabel;
	float _restTime;
	float _maxTime;
	int _oldSeconds;
	UITweener[] _tweens;

	string _str;
	ColosseumDataManager _trafficManager;
	Part_Battle _part_battle;
	private static readonly int _STR_ID = 30;
	GroupBattleDataManager _group_battle_datas;

	public float _playTime { get { return _maxTime - _restTime; } }

	public bool _stop
	{
		get;
		set;
	}

	public IEnumerator TimeStart(float restTime)
	{
		_part_battle = Part_Battle.instance;

		if (_part_battle._saveData.state == Part_Battle.eState.Colosseum)
		{
			_trafficManager = ColosseumDataManager.instance;
		}
		else if (_part_battle._saveData.state == Part_Battle.eState.GroupBattle)
		{
			_group_battle_datas = GroupBattleDataManager.instance;
		}
		_restTime = restTime;
		_maxTime = restTime;

		_str = TextMessage.Instance.getMessage(_STR_ID);
		_timelabel = GetComponent<UILabel>();
		_stop = true;

		// Truncates to whole seconds and splits them into minutes and seconds; for example 125.7
		// becomes 125, shown as "02:05".
		int allSeconds = (int)_restTime;
		int minutes = allSeconds/60;
		int seconds = allSeconds % 60;
		_timelabel.text = _str + minutes.ToString("00") + ":" + seconds.ToString("00");
		_oldSeconds = (int)_restTime;

		_tweens = NGUITweenUtility.GetTweeners(transform.parent.parent, string.Empty);
		NGUITweenUtility.Pause(_tweens, string.Empty);
		NGUITweenUtility.Play(_tweens, "in");
		while (NGUITweenUtility.IsPlaying(_tweens, string.Empty))
			yield return 0;

		yield return new WaitForSeconds(1.0f);
		_stop = false;
		yield break;
	}

	void Update()
	{
		// _part_battle is only set by TimeStart, so Update does nothing until that coroutine has
		// started.
		if (_stop || _part_battle == null)
			return;

		if (_restTime > 0 && !_part_battle._isPause)
		{
			_restTime = Mathf.Max(0, _restTime - Time.deltaTime);
		}

		int allSeconds = (int)_restTime;

		if (_part_battle._saveData.state == Part_Battle.eState.Colosseum)
		{
			// Taking the minimum keeps both players on the lower clock; the 9999999 default in
			// ColosseumTraffic leaves the local value unchanged until a real time arrives.
			allSeconds = Mathf.Min(_trafficManager._oppositeTraffic.time_display, allSeconds);
		}
		else if (_part_battle._saveData.state == Part_Battle.eState.GroupBattle)
		{
			foreach (var _dataset in _group_battle_datas._friend_sides)
			{
				allSeconds = Mathf.Min(_dataset._traffic.time_display, allSeconds);
			}
		}

		if (allSeconds != _oldSeconds)
		{
			int minutes = allSeconds/60;
			int seconds = allSeconds % 60;
			_timelabel.text = _str + minutes.ToString("00") + ":" + seconds.ToString("00");

			// From ten seconds down, each change of the shown second turns the label red and
			// punches its scale.
			if (allSeconds <= 10)
				_timelabel.gradientTop = Color.red;
			if (allSeconds <= 10)
				iTween.PunchScale(gameObject, iTween.Hash("y", 0.6f, "time", 0.4f));
		}

		_oldSeconds = allSeconds;

		if (_part_battle._saveData.state == Part_Battle.eState.Colosseum)
		{
			// Writes this side's own truncated time, not the minimum shown on the label.
			_trafficManager._thisTraffic.time_display = (int)_restTime;
		}
		else if (_part_battle._saveData.state == Part_Battle.eState.GroupBattle)
		{
			_group_battle_datas._this_side._traffic.time_display = (int)_restTime;
		}

	}

	public void Finish()
	{
		NGUITweenUtility.Play(_tweens, "out");
	}
}
