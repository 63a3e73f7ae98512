/*
 * Serializable opponent record: name, auid, and arrays of unit party data and crane data.
 */
using System;

namespace Param
{
	[Serializable]
	public class EnemyUserData : JsonParamBase
	{
		public string name;                 //  ユーザ名
		public int auid;                    //  auid
		public UUnitPartyData[] u_unit_party_data;
		public UCraneData[] u_crane_data;
	}
}
