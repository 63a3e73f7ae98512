using System;

namespace Param
{
	/// <summary>
	/// 拡張クレーンボックス行数
	/// </summary>
	[System.Serializable]
	public class CraneboxLimit : JsonParamBase
	{
		public int before_num;							//  行数(前回値)
		public int after_num;							//  行数(現在値)
	}
}
