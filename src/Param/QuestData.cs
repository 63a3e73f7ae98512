/*
 * Serializable container of EnemyData and BonusData arrays for a quest.
 */
using UnityEngine;

namespace Param
{
	[System.Serializable]
	public class QuestData : JsonParamBase
	{
		// エネミー情報

		public EnemyData[] enemy_data;
		public BonusData[] bonus_data;
	}

}
