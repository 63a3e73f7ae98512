/*
 * Serializable JsonParamBase subclass pairing an area id and name with its Dungeon array.
 */
using System;

namespace Param {
	[Serializable]
	public class UserQuest : JsonParamBase {
		public int area_id;
		public string name;
		public Dungeon[] dungeon;
	}
}
