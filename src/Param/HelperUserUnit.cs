/*
 * Serializable per unit result: level before and after, experience, and the unit's master id.
 */
using System;

namespace Param
{
	[Serializable]
	public class HelperUserUnit : JsonParamBase
	{
		public int lvup_before;                             //  レベルアップ前
		public int lvup_after; 					            //  レベルアップ後
		public int exp;							            //  経験値
		public int m_unit_id;					            //  入手したユニットのマスターID
	}
}
