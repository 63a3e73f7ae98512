using UnityEngine;

namespace Param
{
	/// <summary>
	/// Arena result; each before and now pair lets the screen animate the change.
	/// </summary>
	[System.Serializable]
	public class ColosseumResult : JsonParamBase
	{
		public int friend_point_now;	// フレンドポイント（ 現在値）
		public int friend_point_before;	// フレンドポイント（ 前回値）
        public int battle_point_now;	            // 連勝ポイント（ 現在値）
		public int battle_point_before;	// 連勝ポイント（ 前回値）
        public int item_point_now;	    // アイテムポイント（ 現在値）
		public int item_point_before;	// アイテムポイント（ 前回値）
        public int is_point_bonus;
	}
}
