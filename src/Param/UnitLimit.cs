/*
 * Serializable JsonParamBase subclass holding before and after counts; ShopLimitInfo keeps an
 * array of these.
 */
using System;

namespace Param {
	[Serializable]
	public class UnitLimit : JsonParamBase {
		public int before_num;
		public int after_num;
	}
}
