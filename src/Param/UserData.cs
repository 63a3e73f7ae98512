/*
 * Serializable JsonParamBase subclass holding a user's profile as plain fields: ids and name,
 * current rank, experience, stamina and currency amounts, the maximums for stamina, currencies,
 * units, cranes, parties, presets and friends, login counts and seconds to the next recovery.
 */
using System;

namespace Param {
	[Serializable]
	public class UserData : JsonParamBase {
		public int id;
		public int auid;
		public string name;
		public int rank_now;
		public int exp_now;
		public int exp_next;
		public int stamina_now;
		public int friend_point_now;
		public int corestone_now;
		public int free_corestone_now;
		public int pay_corestone_now;
		public int bell_now;
		public int scrap_now;
		public int cost_now;
		public int tutorial_step;
		public int stamina_max;
		public int corestone_max;
		public int bell_max;
		public int unit_max;
		public int crane_max;
		public int unit_party_max;
		public int crane_preset_max;
		public int friend_max;
		public int battle_start;
		public int total_login_count;
		public int continue_login_count;
		public int next_recovery_sec;
	}
}
