using UnityEngine;

namespace Param
{
	/// <summary>
	/// Mine result; friend points are sent only as the current value.
	/// </summary>
	[System.Serializable]
	public class MineResult : JsonParamBase
	{
		public int friend_point_now;	// フレンドポイント（ 現在値）

		public int bell_now;			// ベル（ 現在値）
		public int bell_before;			// ベル（ 前回値）

		public int scrap_now;           // スクラップ（ 現在値）
		public int scrap_before;        // スクラップ（ 前回値）

	}
}
