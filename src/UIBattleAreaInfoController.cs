/*
 * Shows the quest name in a label, playing its tweens forward to bring it in and in reverse to
 * take it out. Each coroutine yields until all tweens stop. The name is static and set through
 * SetQuestName, so it must be set before StartCoroutine runs.
 */
using System.Collections;
using UnityEngine;

public class UIBattleAreaInfoController : MonoBehaviour
{
	[SerializeField] private UILabel _label;

	private UITweener[] _tweens;

	public static string _QUEST_NAME { get; private set; }

	public static void SetQuestName(string questName)
	{
		_QUEST_NAME = (string)questName.Clone();
	}

	// Use this for initialization
	private void Start ()
	{
		_tweens = NGUITweenUtility.GetTweeners( gameObject, string.Empty );
		NGUITweenUtility.Pause( _tweens, string.Empty );
	}

	public IEnumerator StartCoroutine()
	{
		_label.text = _QUEST_NAME;
		NGUITweenUtility.Play( _tweens, string.Empty );
		while( NGUITweenUtility.IsPlaying( _tweens, string.Empty) )	{
			yield return 0;
		}
	}

	public IEnumerator FinalizeCoroutine()
	{
		NGUITweenUtility.PlayReverse( _tweens, string.Empty );
		while (NGUITweenUtility.IsPlaying( _tweens, string.Empty)) {
			yield return 0;
		}
	}
}
