/*
 * Serializable JsonParamBase subclass pairing a party number with an array of UserUnit records.
 */
using System;

namespace Param {
	[Serializable]
	public class UUnitPartyData : JsonParamBase {
		public int party_num;
		public UserUnit[] user_unit;
	}
}
