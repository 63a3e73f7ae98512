/// <summary>
/// 施設の種類
/// </summary>
public enum eFacility
{
	/// <summary>
	/// Implicit values 0..4 in declaration order, unlike Base_Define which starts at 1 and orders
	/// these differently.
	/// </summary>
	Headquarters = 0,	// 本部
	Colosseum,	// コロシアム
	CraneLab,	// クレーンラボ
	Mine,	// クレーンマイン
	MaterialLab,	// マテリアアルラボ
}

/// <summary>
/// マテリアルラボ失敗種類
/// </summary>
public enum eMaterialLab_FailedType
{
	/// <summary>
	/// Type_None is 0, so a default value means no failure.
	/// </summary>
	Type_None = 0,
	Type_IncentiveItemMax,
	Type_BellShortage,
	Type_SrcItemShortage,
}
