/*
 * Serializable helper tally: helpers used, helper points gained, per unit HelperUserUnit results,
 * and helper names in one string.
 */
using System;

namespace Param
{
	[Serializable]
	public class HelperData : JsonParamBase
	{
		public int helper_num;                          //  ヘルパー使用数カウント
		public int helper_point;                            //  ヘルパーポイント獲得数カウント
		public HelperUserUnit[] helper_user_unit;           //  キャラクター覚醒獲得情報
		public string helper_names;                         //  ヘルパーユーザー名
	}
}
