/*
 * Serializable JsonParamBase subclass holding an item's id, name, count and created string.
 */
using System;

namespace Param {
	[Serializable]
	public class UEvolutionItem : JsonParamBase {
		public int id;
		public string name;
		public string created;
		public int num;
	}
}
