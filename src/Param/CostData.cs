/*
 * Serializable record carrying a single int level field and nothing else.
 */
using UnityEngine;

namespace Param
{
	[System.Serializable]
	public class CostData : JsonParamBase
	{
		public int lv;
	}
}
