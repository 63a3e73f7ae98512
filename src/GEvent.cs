/*
 * Base class for trigger actions that buttons and trigger zones start as coroutines. Subclasses
 * wait through WaitPausable, which sets _is_playing, do their work, then start FinishGimmick,
 * which after five frames sets _isFinished and clears _is_playing. GimmickButton reads _is_playing
 * to hold its reset timer, and the pause flag is per instance, set through SetPause.
 */
using UnityEngine;
using System.Collections;

public class GEvent : MonoBehaviour {

	// クレーントリガーギミックスライスの位置指定オブジェクト.
	// ランタイム中変更不可.
	private static GameObject rootCraneBoxPosObject_ = null;
	public static GameObject setRootCraneBoxPosObject {
		set { rootCraneBoxPosObject_ = value; }
	}
	/// <summary>
	/// Finds the object tagged GimmickEditorCraneBoxPos on first use and caches it. A value set
	/// through the setter is used instead, and a destroyed cached object compares equal to null, so
	/// it is looked up again.
	/// </summary>
	protected static GameObject getRootCraneBoxPosObject {
		get {
			if(rootCraneBoxPosObject_ == null) {
				var gimmickEditorCraneBoxPos = GameObject.FindGameObjectWithTag("GimmickEditorCraneBoxPos");
				rootCraneBoxPosObject_ = gimmickEditorCraneBoxPos;
			}
			return rootCraneBoxPosObject_;
		}
	}

	public bool _isFinished { get; private set; }
	public bool _is_playing { get; private set; }

	[SerializeField]
	protected float eventStartDelayTime_;

	private bool _isPaused;
	
	private ThrowGimmickManager throwGimmManager_;

	public virtual IEnumerator StartTriggerAction() { yield break; }

	public virtual IEnumerator StartTriggerAction(GameObject obj) { yield break; }
	public virtual void Initialize() { }

	/// <summary>
	/// Counts down only on unpaused frames, so a 0.5 s wait at 60 fps takes about 30 frames plus
	/// any paused ones. A wait of 0 or less returns without yielding.
	/// </summary>
	protected IEnumerator WaitPausable(float wait) {
		_is_playing = true;
		float waitTime = wait;
		while(waitTime > 0) {
			if (!_isPaused) {
				waitTime -= Time.deltaTime;
			}
			yield return 0;
		}
	}

	public void SetPause(bool isPause) {
		_isPaused = isPause;
	}

	public IEnumerator FinishGimmick() {
		// それぞれのギミックのフレーム待ちが終わるまで、待つ。
		yield return 0;yield return 0;yield return 0;yield return 0;yield return 0;
		_isFinished = true;
		_is_playing = false;
	}
}
