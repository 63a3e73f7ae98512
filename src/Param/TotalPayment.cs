/*
 * Serializable JsonParamBase subclass holding a single integer, payment_num.
 */
using System;

namespace Param {
	[Serializable]
	public class TotalPayment : JsonParamBase {
		public int payment_num;
	}
}
