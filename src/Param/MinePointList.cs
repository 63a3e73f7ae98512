using UnityEngine;
using System ;

namespace Param
{
	/// <summary>
	/// 	鉱山ポイント一覧情報
	/// </summary>
	[System.Serializable]
	public class MinePointList : JsonParamBase
	{
		public MinePoint[] mine_point;			// 鉱山情報

	}
}
