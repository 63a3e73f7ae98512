using UnityEngine;
using System;

namespace Param
{
	/// <summary>
	/// クレーン（初期所持数）
	/// </summary>
	[System.Serializable]
	public class CraneLimit : JsonParamBase
	{
		public int before_num;							//  所持数(前回値)
		public int after_num;							//  所持数(現在値)

	}
}
