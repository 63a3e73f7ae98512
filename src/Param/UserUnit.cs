/*
 * Serializable JsonParamBase subclass for a user unit; UnitData reads m_unit_id, gauge_lvup and
 * gauge_bonus from it.
 */
using System;

namespace Param {
	[Serializable]
	public class UserUnit : JsonParamBase {
		public int id;
		public int m_unit_id;
		public int exp;
		public int level;
		public int is_lock;
		public int gauge_lvup;
		public int gauge_bonus;
		public int gauge_over;
		public int sale_price;
		public int create_reason_type;
	}
}
