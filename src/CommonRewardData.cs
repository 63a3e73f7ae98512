/// <summary>
/// Reward kinds, compared with Param_m_incentive.object_type; the values are those of
/// CommonDefine.Object_Type_Data.
/// </summary>
public class CommonRewardData
{
	public enum Type
	{
		Jewel		= 2,	// 進化石
		Coin		= 3,	// ベル
		Item		= 5,	// スクラップ
		Egg			= 9,	// たまご
		CommonItem	= 10,	// クレーンカプセル
	}
}
