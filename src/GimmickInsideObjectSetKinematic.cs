/*
 * Freezes any body that enters its trigger by making it kinematic and disabling the entering
 * object's Collider2D, then starts the parameterless action of every GEvent on the same object.
 */
using UnityEngine;

public class GimmickInsideObjectSetKinematic : MonoBehaviour {
	private GEvent[] gimmickTriggerActions_;
	
	/// <summary>
	/// 初期化を行います。
	/// </summary>
	void Start() {
		Initialize();
	}

	public void Initialize() {
		gimmickTriggerActions_ = null;
		
		// ギミック処理を取得
		gimmickTriggerActions_ = GetComponents<GEvent>();
	}

	/// <summary>
	/// バトルキャラクターとクレーンオブジェクトが衝突した場合に呼ばれます。
	/// </summary>
	/// <param name="coll">Coll.</param>
	void OnTriggerEnter2D(Collider2D coll) {

		// Colliders without an attached Rigidbody2D are ignored, and no action starts for them.
		if (coll.rigidbody2D != null) {
			coll.rigidbody2D.isKinematic = true;
			coll.collider2D.enabled = false;
			// クレーンとのトリガー処理画作動したら、
			// ギミックによって決DEされている処理を開始する。
			if (gimmickTriggerActions_ != null && gimmickTriggerActions_.Length != 0) {
				foreach (var gimmickAction in gimmickTriggerActions_) {
					StartCoroutine(gimmickAction.StartTriggerAction());
				}
			}
		}

		return;
	}
}
