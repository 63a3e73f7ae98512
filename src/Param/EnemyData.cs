/*
 * Serializable enemy entry linking a stage number to a quest enemy id and an incentive id.
 */
using UnityEngine;

namespace Param
{
	[System.Serializable]
	public class EnemyData : JsonParamBase
	{
		// エネミー情報

		public int stage;			// ステージ
		public int m_quest_enemy_id;		// クエストエネミーID
		public int m_incentive_id;			// インセンティブＩＤ
	}

}
