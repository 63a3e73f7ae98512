/*
 * Serializable row keyed by id, crane rarity and level, holding bell and scrap consumption
 * amounts.
 */
using UnityEngine;

namespace Param
{
	[System.Serializable]
	public class CraneUpgradeCostList : JsonParamBase
	{
        public int id;
        public int crane_rarity;
        public int lv;
        public int consume_bell;
        public int consume_scrap;
	}
}
