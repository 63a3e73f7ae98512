using UnityEngine;

/// <summary>
/// ギミックによるユニットの出現位置制―
/// </summary>
public class GimmickLimitUnitPop : MonoBehaviour {
	/// <summary>
	/// Stays null until Initialize runs, so callers reading the bounds before Start or
	/// GimmickManager.Initialize get null.
	/// </summary>
	public BoxCollider2D boxCollider_{get; private set;}										//BoxCollider2D コライダー情報

	[SerializeField]	private bool isLimitLowerPop_;											//bool 下側のユニットを制限するかどうか
	[SerializeField]	private bool isLimitHigherPop_;											//bool 上側のユニットを制限するかどうか
	public bool GetIsLimitLowerPop															//bool 下側のユニットを制限するかどうか__get
	{
		get{
			return isLimitLowerPop_;
		}
	}
	public bool GetIsLimitHigherPop															//bool 上側のユニットを制限するかどうか__get
	{
		get{
			return isLimitHigherPop_;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		this.Initialize();
	}
	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		// Safe to call twice; GimmickManager calls this directly and Start calls it again.
		boxCollider_ = this.gameObject.GetComponent<BoxCollider2D>();
	}
}
