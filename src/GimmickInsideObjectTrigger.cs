/*
 * Trigger zone that starts every GEvent on the same object, passing the entering object as
 * argument, when that object is on one of the selected layers. Initialize turns the flag-enum mask
 * into layer names, which are then compared with the entering object's layer.
 */
using UnityEngine;
using System.Collections.Generic;

public class GimmickInsideObjectTrigger : MonoBehaviour {
	public eCollisionLayerMask enumLayerMask_;

	private string[] layerMaskNames_;
	private GEvent[] gimmickTriggerActions_;

	/// <summary>
	/// 初期化を行います。
	/// </summary>
	void Start() {
		Initialize();
	}
	
	public void Initialize() {
		
		List<string> layerNames = new List<string>();
		int index = 0;
		// GetValues and GetNames both list members in value order, so index pairs each value with
		// its name; for example, mask 0x05 selects Battle and Gimmick. The names must match Unity
		// layer names for NameToLayer to resolve them.
		foreach(var value in System.Enum.GetValues(typeof(eCollisionLayerMask))) {
			if((((int)value) & (int)enumLayerMask_) > 0) {
				layerNames.Add(System.Enum.GetNames(typeof(eCollisionLayerMask))[index]);
			}
			++index;
		}
		layerMaskNames_ = layerNames.ToArray();
		
		gimmickTriggerActions_ = null;
		
		// ギミック処理を取得
		gimmickTriggerActions_ = GetComponents<GEvent>();

	}
	
	/// <summary>
	/// バトルキャラクターとクレーンオブジェクトが衝突した場合に呼ばれます。
	/// </summary>
	/// <param name="coll">Coll.</param>
	void OnTriggerEnter2D(Collider2D coll) {
		if(gimmickTriggerActions_ != null && gimmickTriggerActions_.Length > 0) {
			// break stops at the first matching layer, so each action starts only once per entry.
			foreach(var layerName in layerMaskNames_) {
				if(coll.gameObject.layer == LayerMask.NameToLayer(layerName)) {
					// クレーンとのトリガー処理画作動したら、
					// ギミックによって決DEされている処理を開始する。
					foreach(var gimmickAction in gimmickTriggerActions_) {
						StartCoroutine(gimmickAction.StartTriggerAction(coll.gameObject));
					}
					break;
				}
			}
		}
		return;
	}
	
	/// <summary>
	/// レイヤー.
	/// </summary>
	public enum eCollisionLayerMask {
		Battle = 0x01,
		Crane = 0x02,
		Gimmick = 0x04,
	}
}
