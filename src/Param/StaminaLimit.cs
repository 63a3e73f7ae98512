/*
 * Serializable JsonParamBase subclass holding a before and an after count as integers.
 */
using System;

namespace Param {
	[Serializable]
	public class StaminaLimit : JsonParamBase {
		public int before_num;
		public int after_num;
	}
}
