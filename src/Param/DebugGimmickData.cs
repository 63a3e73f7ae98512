/*
 * Serializable wrapper whose only field is an array of BonusData entries.
 */
using System;

namespace Param
{
	[Serializable]
	public class DebugGimmickData : JsonParamBase
	{
		// ボーナス

		public BonusData[] bonus_data;
	}
}
