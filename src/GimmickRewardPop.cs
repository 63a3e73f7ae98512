/*
 * Places a reward object at this point's position, either from its own serialized prefab during
 * Initialize or from an object passed to SetRewardObject, and can show it later. Initialize must
 * run first, since it caches the transform that SetRewardObject reads.
 */
using UnityEngine;

/// <summary>
/// ギミックによる報酬出し
/// </summary>
public class GimmickRewardPop : MonoBehaviour
{
	[SerializeField]	private GameObject rewardObjectPrefab_;			//GameObject リ報酬ギミック雛形情報
	private GameObject rewardObject_;									//GameObject リ報酬ギミック
	/// <summary>
	/// This field is static, so one parent is shared by every reward point. SetCasePosObject must
	/// be called before rewards are created, or they stay unparented.
	/// </summary>
	private static GameObject rootCasePosObject_ = null;				//GameObject rootオブジェクトの座標情報
	private Transform transform_;										//Transform トランスフォームコンポーネント

	void Start()
	{
	}
	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Initialize()
	{
		this.transform_ = this.transform;

		if(rewardObjectPrefab_ != null)
		{
			GameObject tmp = Instantiate (rewardObjectPrefab_) as GameObject;
			rewardObject_ = tmp;
			if (rootCasePosObject_ != null)
			{
				rewardObject_.transform.parent = rootCasePosObject_.transform;
			}
			rewardObject_.transform.position = this.transform_.position;
		}
	}
	/// <summary>
	/// 報酬オブジェクト生成
	/// </summary>
	/// <param name="objReard">生成するオブジェクト</param>
	/// <param name="isPopNow">生成後すぐにオブジェクト自体を表示</param>
	public void SetRewardObject(GameObject objReard, bool isPopNow = true)
	{
		if (this.rewardObject_ == null && objReard != null) {
			GameObject tmp = Instantiate (objReard) as GameObject;
			rewardObject_ = tmp;
			if (rootCasePosObject_ != null) {
				rewardObject_.transform.parent = rootCasePosObject_.transform;
			} else {
				Debug.LogWarning ("[GimmickRewardPop] -> SetRewardObject() : クレーンボックスの座標を持つオブジェクトが指定されていません");
			}
			rewardObject_.transform.position = this.transform_.position;
			// With isPopNow false, the reward stays hidden until SetRewardObjectActive is called.
			if (!isPopNow) {
				rewardObject_.SetActive (false);
			}
		}
	}
	/// <summary>
	/// 報酬オブジェクトの表示
	/// </summary>
	/// <returns>TRUE:報酬オブジェクトが生成前</returns>
	public bool SetRewardObjectActive(){
		// Returns true only when this call switched a hidden reward on; a reward that is already
		// shown, or absent, gives false.
		if (this.rewardObject_ != null && this.rewardObject_.activeSelf == false) {
			this.rewardObject_.SetActive (true);
			return true;
		}
		return false;
	}
	/// <summary>
	/// 彼らのrootオブジェクトの座標情報を記録する
	/// </summary>
	/// <param name="obj">Caseposのオブジェクト情報</param>
	public static void SetCasePosObject( GameObject obj ) {
		// A null argument keeps the previous parent.
		if (obj != null) {
			rootCasePosObject_ = obj;
		}
	}
}
