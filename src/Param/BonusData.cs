/*
 * Serializable pairing of one gimmick id with an array of GimmickData entries.
 */
using System;

namespace Param
{
	[Serializable]
	public class BonusData : JsonParamBase
	{
		// ボーナス

		public int m_gimmick_id;
		public GimmickData[] gimmick_data;
	}
}
