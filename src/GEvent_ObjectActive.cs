/*
 * Hides a configured object when initialized and shows it again after the event's start delay when
 * triggered.
 */
using UnityEngine;
using System.Collections;

public class GEvent_ObjectActive : GEvent {
	// アクティブにするオブジェクト.
	[SerializeField]
	private GameObject triggerRootObject_;

	/// <summary>
	/// 初期化を行います。
	/// </summary>
	public override void Initialize(){
		// ギミック非表示にするオブジェクトの非表示状態チェック.
		if(triggerRootObject_ != null) {
			// GimmickButton calls Initialize from its Start, so under a button the object starts
			// hidden.
			triggerRootObject_.SetActive(false);
		} else {
			Debug.LogWarning( "[GEvent_ObjectActive] -> Initialize() : アクティブにするオブジェクトの指定がありません" );
		}
	}
	
	/// <summary>
	/// クレーントリガーギミックを開始します。
	/// </summary>
	public override IEnumerator StartTriggerAction() {
		yield return StartCoroutine(WaitPausable(eventStartDelayTime_));
	
		// ギミック非表示にするオブジェクトをアクティブ表示にする.
		if(triggerRootObject_ != null) {
			triggerRootObject_.SetActive(true);
		}

		// FinishGimmick is started rather than awaited, so this coroutine ends before _isFinished
		// is set.
		StartCoroutine(FinishGimmick());
	}
}
