/*
 * Serializable JsonParamBase subclass pairing an incentive id with a count.
 */
using System;

namespace Param {
	[Serializable]
	public class UserBonusItem : JsonParamBase {
		public int m_incentive_id;
		public int num;
	}
}
