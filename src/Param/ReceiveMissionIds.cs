using UnityEngine;
using System;

namespace Param
{
	/// <summary>
	/// 受取報酬ID 
	/// </summary>
	[System.Serializable]
	public class ReceiveMissionIds : JsonParamBase
	{
		public int id;							//  ミッションID
	}
}
