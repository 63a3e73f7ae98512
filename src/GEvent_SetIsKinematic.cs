/*
 * After the start delay, sets isKinematic to setKinematicFlag_ on the 2D rigidbody of the
 * configured object or the passed object, then finishes. Objects without a Rigidbody2D are left
 * untouched.
 */
using UnityEngine;
using System.Collections;

public class GEvent_SetIsKinematic : GEvent {
	// 各値を設定する対象オブジェクト.
	[SerializeField]
	private GameObject targetObject_;

	// Kinematic値設定.
	[SerializeField]
	private bool setKinematicFlag_;

	/// <summary>
	/// クレーントリガーギミックを開始します。
	/// </summary>
	public override IEnumerator StartTriggerAction() {
		yield return StartCoroutine(WaitPausable(eventStartDelayTime_));
		
		if (targetObject_ != null && targetObject_.rigidbody2D != null) {
			targetObject_.rigidbody2D.isKinematic = setKinematicFlag_;
		}

		StartCoroutine(FinishGimmick());
	}

	public override IEnumerator StartTriggerAction(GameObject obj) {
		yield return StartCoroutine(WaitPausable(eventStartDelayTime_));
		
		if (obj != null && obj.rigidbody2D != null) {
			obj.rigidbody2D.isKinematic = setKinematicFlag_;
		}

		StartCoroutine(FinishGimmick());
	}
}
