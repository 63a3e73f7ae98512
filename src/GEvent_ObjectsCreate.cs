/*
 * After the start delay, spawns createObjectNum_ copies of a prefab on the z = 0 plane. Each copy
 * gets its own random position inside a rectangle, random z rotation and random uniform x/y scale,
 * and gimmick sound is attached to each.
 */
using UnityEngine;
using System.Collections;

public class GEvent_ObjectsCreate : GEvent {
	// タップギミックで生成するオブジェクト.
	[SerializeField]
	private GameObject createObjectPrefab_;

	// タップギミックで生成するオブジェクトの生成座標下限値.
	[SerializeField]
	private Vector2 createObjectPositionMin_;

	// タップギミックで生成するオブジェクトの生成座標上限値.
	[SerializeField]
	private Vector2 createObjectPositionMax_;

	// タップギミックで生成するオブジェクトの生成回転下限値.
	[SerializeField]
	private float createObjectRotationZMin_;

	// タップギミックで生成するオブジェクトの生成回転上限値.
	[SerializeField]
	private float createObjectRotationZMax_;

	// タップギミックで生成するオブジェクトの生成スケール下限値.
	[SerializeField]
	private float createObjectScaleMin_;

	// タップギミックで生成するオブジェクトの生成スケール上限値.
	[SerializeField]
	private float createObjectScaleMax_;

	// タップギミックで生成するオブジェクトの生成数.
	[SerializeField]
	private int createObjectNum_ = 1;

	/// <summary>
	/// クレーントリガーギミックを開始します。
	/// </summary>
	public override IEnumerator StartTriggerAction() {
		yield return StartCoroutine(WaitPausable(eventStartDelayTime_));
	
		// タップギミックで生成するオブジェクトの生成処理.
		if(createObjectPrefab_ != null && createObjectNum_ > 0) {
			for(int i=0; i<createObjectNum_; i++) {
				// Float Random.Range includes both ends; for example, min (−1, 0) and max (1, 2)
				// place each copy somewhere in that 2×2 box.
				Vector3 initPos = new Vector3(Random.Range(createObjectPositionMin_.x, createObjectPositionMax_.x),
				                              Random.Range(createObjectPositionMin_.y, createObjectPositionMax_.y), 0);
				Vector3 initRot = new Vector3(0, 0, Random.Range(createObjectRotationZMin_, createObjectRotationZMax_));
				            
				// One random value serves both x and y, keeping proportions. With both bounds left
				// at their default 0, the copies get zero scale.
				float scale = Random.Range(createObjectScaleMin_, createObjectScaleMax_);
				Vector3 initScale = new Vector3(scale, scale, 1);
				GameObject obj = Instantiate(createObjectPrefab_,
				                             initPos,
				                             Quaternion.Euler(initRot)) as GameObject;
				// 生成スケールを指定する.
				obj.transform.localScale = initScale;
				GimmickSound.Attach(obj.transform);
			}
		}

		StartCoroutine(FinishGimmick());
	}
}
