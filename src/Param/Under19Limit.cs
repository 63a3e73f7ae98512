/*
 * Serializable JsonParamBase subclass holding a single integer, total_price.
 */
using System;

namespace Param {
	[Serializable]
	public class Under19Limit : JsonParamBase {
		public int total_price;
	}
}
