/*
 * Serializable JsonParamBase subclass holding a user's identifiers and current counters, such as
 * rank, experience, stamina, cost and the corestone, bell and friend point amounts, plus maximums,
 * tutorial step and a created string.
 */
using System;
using Param;

namespace Param {
	[Serializable]
	public class UserBeforeData : JsonParamBase {
		public int        id;
		public string     uuid;
		public int        auid;
		public int        rank_now;
		public int        exp_now;
		public int        stamina_now;
		public int        cost_now;
		public int        corestone_now;
		public int        free_corestone_now;
		public int        pay_corestone_now;
		public int        bell_now;
		public int        friend_point_now;
		public int        stamina_max;
		public int        friend_max;
		public int        tutorial_step;
		public string     created;
	}
}
