/*
 * Serializable opponent record like EnemyUserData, with an added colosseum event group id and
 * display ranking.
 */
using System;

namespace Param
{
	[Serializable]
	public class EnemyUserDataEv : JsonParamBase
	{
		public string name;                 //  ユーザ名
		public int auid;                    //  auid
        public int m_colosseum_ev_group_id;
        public int disp_ranking;
		public UUnitPartyData[] u_unit_party_data;
		public UCraneData[] u_crane_data;
	}
}
