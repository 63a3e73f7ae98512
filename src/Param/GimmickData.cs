/*
 * Serializable pairing of a position id with an incentive id.
 */
using System;

namespace Param
{
	[Serializable]
	public class GimmickData : JsonParamBase
	{
		public int pos_id;
		public int m_incentive_id;
	}

}
