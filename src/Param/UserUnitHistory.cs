/*
 * Serializable JsonParamBase subclass pairing a record id with a master unit id.
 */
using System;

namespace Param {
	[Serializable]
	public class UserUnitHistory : JsonParamBase {
		public int id;
		public int m_unit_id;
	}
}
