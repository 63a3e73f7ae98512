/*
 * Serializable JsonParamBase subclass wrapping an array of UserCranePreset records.
 */
using System;

namespace Param {
	[Serializable]
	public class UserCranePresets : JsonParamBase {
		public UserCranePreset[] user_crane_preset;
	}
}
