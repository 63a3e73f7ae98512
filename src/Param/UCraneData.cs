/*
 * Serializable JsonParamBase subclass holding a crane's master id, level and six extend_ stat
 * integers.
 */
using System;

namespace Param {
	[Serializable]
	public class UCraneData : JsonParamBase {
		public int m_crane_id;
		public int lv;
		public int extend_hp;
		public int extend_def;
		public int extend_recovery;
		public int extend_catch;
		public int extend_lift_power;
		public int extend_weight;
	}
}
