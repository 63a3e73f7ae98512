/*
 * Serializable JsonParamBase subclass holding a party number and five user unit id slots.
 */
using System;

namespace Param {
	[Serializable]
	public class UserUnitParty : JsonParamBase {
		public int party_num;
		public int u_unit_id_1;
		public int u_unit_id_2;
		public int u_unit_id_3;
		public int u_unit_id_4;
		public int u_unit_id_5;
	}
}
