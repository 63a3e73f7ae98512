/*
 * Serializable JsonParamBase subclass holding an item record's id, master id, name and count.
 */
using System;

namespace Param {
	[Serializable]
	public class UserItem : JsonParamBase {
		public int id;
		public int m_item_id;
		public string name;
		public int num;
	}
}
