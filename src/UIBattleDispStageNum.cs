/*
 * Shows a stage counter label: Start hides it and keeps its design text, and PlayIn appends the
 * stage numbers and waits for the in-tweens to finish.
 */
using UnityEngine;
using System.Collections;

public class UIBattleDispStageNum : MonoBehaviour 
{
	private UILabel _label;
	private UITweener[] _tweens;
	private SimpleMessageDraw _message;
	private string _baseText;
	private void Start()
	{
		_label = GetComponent<UILabel>();
		_tweens = NGUITweenUtility.GetTweeners(gameObject , "");
		NGUITweenUtility.Stop(_tweens , "");
		_label.enabled = false;
		_baseText = _label.text;
	}

	public IEnumerator PlayIn(int stageNum , int stageMax)
	{
		_label.enabled = true;
		// The saved base text is reused on each call, so stage 3 of 5 gives the base text, a line
		// break, then 3/5.
		_label.text = _baseText + "\r\n" + stageNum + "/" + stageMax;;
		NGUITweenUtility.Play(_tweens,"in");
		while(NGUITweenUtility.IsPlaying(_tweens , "in"))
		{
			yield return 0;
		}
	}
}
