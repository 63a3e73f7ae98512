/*
 * Serializable JsonParamBase subclass holding four integer levels: crane_lab, mine, material_lab
 * and colosseum.
 */
using System;

namespace Param {
	[Serializable]
	public class UserBase : JsonParamBase {
		public int crane_lab_lv;
		public int mine_lv;
		public int material_lab_lv;
		public int colosseum_lv;
	}
}
