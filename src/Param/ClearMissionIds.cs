using UnityEngine;
using System;

namespace Param
{
	/// <summary>
	/// 達成報酬ID 
	/// </summary>
	[System.Serializable]
	public class ClearMissionIds : JsonParamBase
	{
		public int id;							//  ミッションID
	}
}
