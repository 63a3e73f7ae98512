/*
 * Serializable party: a party number and its array of UserUnit entries.
 */
using System;

namespace Param
{
	[Serializable]
	public class RankingUnitPartyData : JsonParamBase
	{
		public int unit_party_no;	//  パーティNo.
		public UserUnit[] user_unit;
	}
}
