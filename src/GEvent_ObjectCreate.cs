/*
 * After the start delay, spawns either the configured prefab or a copy of a passed object at a
 * fixed world position, z rotation and uniform x/y scale, then attaches gimmick sound to the new
 * object. The GameObject overload lets a trigger zone clone the object that entered it.
 */
using UnityEngine;
using System.Collections;

public class GEvent_ObjectCreate : GEvent {
	// タップギミックで生成するオブジェクト.
	[SerializeField]
	private GameObject createObjectPrefab_;

	// タップギミックで生成するオブジェクトの生成座標.
	[SerializeField]
	private Vector3 createObjectPosition_;

	// タップギミックで生成するオブジェクトの生成回転.
	[SerializeField]
	private float createObjectRotationZ_;

	// タップギミックで生成するオブジェクトの生成スケール.
	[SerializeField]
	private float createObjectScale_ = 1;

	/// <summary>
	/// クレーントリガーギミックを開始します。
	/// </summary>
	public override IEnumerator StartTriggerAction() {
		yield return StartCoroutine(WaitPausable(eventStartDelayTime_));
	
		// タップギミックで生成するオブジェクトの生成処理.
		if(createObjectPrefab_ != null) {
			// No parent is given, so the position is in world space; the prefab's own rotation is
			// replaced by the z angle.
			GameObject obj = Instantiate(createObjectPrefab_,
			                             createObjectPosition_,
			                             Quaternion.Euler(new Vector3(0,
			                                                          0,
			                                                          createObjectRotationZ_))) as GameObject;
			// 生成スケールを指定する.
			obj.transform.localScale = new Vector3(createObjectScale_, createObjectScale_, 1f);
			GimmickSound.Attach(obj.transform);
		}

		StartCoroutine(FinishGimmick());
	}

	public override IEnumerator StartTriggerAction(GameObject obj) {
		yield return StartCoroutine(WaitPausable(eventStartDelayTime_));

		if (obj != null) {
			// Copies the whole passed object with its components, using the same placement and
			// scale as the prefab path.
			GameObject copyObj = Instantiate(obj, createObjectPosition_, Quaternion.Euler(new Vector3(0, 0, createObjectRotationZ_))) as GameObject;
			copyObj.transform.localScale = new Vector3(createObjectScale_, createObjectScale_, 1f);
			GimmickSound.Attach(copyObj.transform);
		}
		StartCoroutine(FinishGimmick());
	}
}
