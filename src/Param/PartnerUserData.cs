/*
 * Serializable opponent record with partner count, auid, name, current rank, and arrays of unit
 * party and crane data.
 */
using System;

namespace Param
{
	[Serializable]
	public class PartnerUserData : JsonParamBase
	{
		public int partner_num;       //  対戦相手の人数
		public int auid;              //  auid
        public string name;           //  プレイヤー名
        public int rank_now;                //  プレイヤーの現ランク
		public UUnitPartyData[] u_unit_party_data;
		public UCraneData[] u_crane_data;
    }
}
