/*
 * Serializable JsonParamBase subclass for a user crane record: ids, level, an integer lock flag,
 * six extend_ stats, a create reason and a status.
 */
using System;

namespace Param {
	[Serializable]
	public class UserCrane : JsonParamBase {
		public int id;
		public int m_crane_id;
		public int lv;
		public int create_reason_type;
		public int is_lock;
		public int extend_hp;
		public int extend_def;
		public int extend_recovery;
		public int extend_catch;
		public int extend_lift_power;
		public int extend_weight;
		public int status;
	}
}
