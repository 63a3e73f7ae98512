/*
 * After the start delay, plays a sound and destroys either the configured object or the one passed
 * in, then finishes. Unity's Destroy takes effect at the end of the current frame.
 */
using UnityEngine;
using System.Collections;

public class GEvent_ObjectDestroy : GEvent {
	// 破壊するオブジェクト.
	[SerializeField]
	private GameObject destroyObject_;
	
	/// <summary>
	/// クレーントリガーギミックを開始します。
	/// </summary>
	public override IEnumerator StartTriggerAction() {
		yield return StartCoroutine(WaitPausable(eventStartDelayTime_));
	
		// タップギミックで生成するオブジェクトの破壊処理.
		if(destroyObject_ != null) {
			Sound.Instance.playSe(eSe.b_se43, false, 1f);
			Destroy(destroyObject_);
		}

		StartCoroutine(FinishGimmick());
	}

	/// <summary>
	/// GimmickInsideObjectTrigger passes the object that entered its trigger, so this overload
	/// removes that object.
	/// </summary>
	public override IEnumerator StartTriggerAction(GameObject obj) {
		yield return StartCoroutine(WaitPausable(eventStartDelayTime_));

		if (obj != null) {
			Sound.Instance.playSe(eSe.b_se43, false, 1f);
			Destroy(obj);
		}

		StartCoroutine(FinishGimmick());
	}
}
