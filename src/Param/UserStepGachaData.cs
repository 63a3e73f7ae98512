/*
 * Serializable JsonParamBase subclass holding a gacha's StepGachaSetting array and its current
 * step.
 */
using System;

namespace Param {
	[Serializable]
	public class UserStepGachaData : JsonParamBase {
		public int id;
		public int gacha_type;
		public StepGachaSetting[] step_gacha_setting;
		public int now_step;
	}
}
