/*
 * After the start delay, moves a target by _byPosition in the chosen space with iTween, waits
 * until that tween's component is gone, then finishes. With _roop set, successive triggers
 * alternate direction, so the target shuttles between two positions.
 */
using UnityEngine;
using System.Collections;

public class GEvent_ObjectTranslate : GEvent {
	[SerializeField]
	private GameObject _tagetObject;
	[SerializeField]
	private Vector3 _byPosition;
	[SerializeField]
	private bool _roop;
	[SerializeField]
	private float _translateTime = 1f;
	[SerializeField]
	private iTween.EaseType easeType = iTween.EaseType.easeInOutCubic;
	[SerializeField]
	private Space _space = Space.Self;

	/// <summary>
	/// Direction for the next looping trigger: +_byPosition first, then −_byPosition, and so on.
	/// </summary>
	private bool _roopForward = true;

	/// <summary>
	/// クレーントリガーギミックを開始します。
	/// </summary>
	public override IEnumerator StartTriggerAction() {
		yield return StartCoroutine(WaitPausable(eventStartDelayTime_));
		
		// 指定のオブジェクトを移動する
		if(_tagetObject != null) {
			
			if (!_roop) {
				iTween.MoveBy(_tagetObject, iTween.Hash("amount", _byPosition, "time" , _translateTime, "easeType", easeType, "space", _space));
			} else {
				if (_roopForward) {
					iTween.MoveBy(_tagetObject, iTween.Hash("amount", _byPosition, "time" , _translateTime, "easeType", easeType, "space", _space));
				} else {
					iTween.MoveBy(_tagetObject, iTween.Hash("amount", -_byPosition, "time" , _translateTime, "easeType", easeType, "space", _space));
				}
				_roopForward = !_roopForward;
			}
		}
		yield return 0;
		// The component is looked up one frame after MoveBy. The loop runs until it is destroyed,
		// which Unity's null comparison reports as null; without a target it is skipped.
		var using_itween = _tagetObject != null ? _tagetObject.GetComponent<iTween>() : null;
		while (using_itween != null) {
			yield return 0;
		}

		StartCoroutine(FinishGimmick());
	}
}
