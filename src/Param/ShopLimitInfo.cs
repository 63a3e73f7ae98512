/*
 * Serializable JsonParamBase subclass grouping five arrays of limit records: unit, cranebox,
 * party, crane and friend.
 */
using System;

namespace Param {
	[Serializable]
	public class ShopLimitInfo : JsonParamBase {
		public UnitLimit[] unit_limit;
		public CraneboxLimit[] cranebox_limit;
		public PartyLimit[] party_limit;
		public CraneLimit[] crane_limit;
		public FriendLimit[] friend_limit;
	}
}
