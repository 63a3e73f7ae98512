/*
 * Like PartnerUserData but with disp_ranking where that class has rank_now; the other five fields
 * match it by name and type.
 */
using System;

namespace Param
{
	[Serializable]
	public class PartnerUserDataEv : JsonParamBase
	{
		public int partner_num;         //  対戦相手の人数
		public int auid;                //  auid
        public string name;             //  ユーザ名
        public int disp_ranking;        //  ランキング（表示用）
		public UUnitPartyData[] u_unit_party_data;
		public UCraneData[] u_crane_data;
    }
}
