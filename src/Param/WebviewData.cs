/*
 * Serializable JsonParamBase subclass holding a single url string.
 */
using System;

namespace Param {
	[Serializable]
	public class WebviewData : JsonParamBase {
		public string url;
	}
}
