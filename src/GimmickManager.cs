/*
 * Collects, by tag, every scene object that limits where units may pop and every object that gives
 * a reward, then corrects pop positions against the limiting areas. Initialize must run before
 * IsUnitPopLimitInside. It fills the limit array and makes each component fetch its BoxCollider2D,
 * whose bounds the correction reads. Each reward point is also given the Item/Item01 resource as
 * its reward object.
 */
using UnityEngine;

/// <summary>
/// ギミック管理マネージャー
/// </summary>
public class GimmickManager : MonoBehaviour
{
	private GimmickLimitUnitPop[] gimmickLimitPops_;                                  //GimmickLimitUnitPop[] ギミックユニット制限Pops
	private GimmickRewardPop[] gimmickRewardPops_;									  //GimmickRewardPop[] ギミックご褒美Pops
	[SerializeField] private string gimmickLimitPopTagName_ = "TagLimitUnitPop";      //string ギミック制限Pop用のタグ文字列
	[SerializeField] private string gimmickRewardPoptagName_ = "TagRewardPop";  	  //string ギミックご褒美Pop用のタグ文字列

	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Initialize()
	{
		GameObject[] gimmickLimitPops = GameObject.FindGameObjectsWithTag ( this.gimmickLimitPopTagName_ );
		if (gimmickLimitPops != null && gimmickLimitPops.Length > 0)
		{
			this.gimmickLimitPops_ = new GimmickLimitUnitPop[gimmickLimitPops.Length];
			for(int i = 0;i < gimmickLimitPops.Length;i++)
			{
				this.gimmickLimitPops_[i] = gimmickLimitPops[i].GetComponent<GimmickLimitUnitPop>();
				this.gimmickLimitPops_[i].Initialize();
			}
		}

		GameObject[] gimmickRewardPops = GameObject.FindGameObjectsWithTag ( this.gimmickRewardPoptagName_ );
		if (gimmickRewardPops != null && gimmickRewardPops.Length > 0)
		{
			this.gimmickRewardPops_ = new GimmickRewardPop[gimmickRewardPops.Length];
			for(int i = 0;i < gimmickRewardPops.Length;i++)
			{
				this.gimmickRewardPops_[i] = gimmickRewardPops[i].GetComponent<GimmickRewardPop>();
				this.gimmickRewardPops_[i].Initialize();
				// SetRewardObject only instantiates when the point has no reward yet. A prefab set
				// on the point itself, created in its Initialize, therefore takes precedence over
				// this resource.
				this.gimmickRewardPops_[i].SetRewardObject( Resources.Load("Item/Item01")as GameObject );
					
			}
		}
	}

	/// <summary>
	/// UnitのPop場所がギミックの領域内に侵入している場合の補正処理
	/// </summary>
	/// <returns>補正されたPop位置</returns>
	/// <param name="result">リアウト:FALSEだったら補正されてない</param>
	/// <param name="popPosWorld">プレイヤーが触れた座標</param>
	/// <param name="popIsLower">下からの当たり判定か true:下 false:上</param>
	public Vector3 IsUnitPopLimitInside(out bool result , Vector3 popPosWorld, bool popIsLower )
	{
		if (this.gimmickLimitPops_ == null || this.gimmickLimitPops_.Length == 0) {
			result = false;
			return popPosWorld;
		}

		Vector3 center = Vector3.zero;
		Vector3 max = Vector3.zero;
		Vector3 min = Vector3.zero;
		// Gimmicks are checked in array order and the first match decides the result, so
		// overlapping areas resolve to the earliest one found.
		foreach (GimmickLimitUnitPop gimmick in this.gimmickLimitPops_)
		{
			if (gimmick.GetIsLimitLowerPop || gimmick.GetIsLimitHigherPop) {
				center = gimmick.boxCollider_.bounds.center;
				max = gimmick.boxCollider_.bounds.max;
				min = gimmick.boxCollider_.bounds.min;
				
				// Only the x range is tested, with strict bounds: a pop exactly on min.x or max.x
				// is returned unchanged.
				if (((gimmick.GetIsLimitLowerPop && popIsLower) || 
					 (gimmick.GetIsLimitHigherPop && !popIsLower)) && 
					(max.x > popPosWorld.x && popPosWorld.x > min.x )
				) {
					result = true;
					// The pop is pushed out to the nearer side. Example: with bounds from x 2 to 6
					// and centre 4, a pop at x 3 returns x 2 and a pop at x 5 returns x 6, with y
					// and z unchanged.
					if (center.x > popPosWorld.x){
						return new Vector3 (min.x, popPosWorld.y, popPosWorld.z);							
					}
					else
					{
						return new Vector3 (max.x, popPosWorld.y, popPosWorld.z);														
					}
				}
			}
		}
		result = false;
		return popPosWorld;
	}
}
