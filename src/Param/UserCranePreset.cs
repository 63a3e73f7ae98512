/*
 * Serializable JsonParamBase subclass linking a preset number to a user crane id.
 */
using System;

namespace Param {
	[Serializable]
	public class UserCranePreset : JsonParamBase {
		public int preset_num;
		public int u_crane_id;
	}
}
