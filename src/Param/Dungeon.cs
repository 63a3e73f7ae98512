using UnityEngine;
using System ;

namespace Param
{
	/// <summary>
	/// 	ダンジョン情報
	/// </summary>
	[System.Serializable]
	public class Dungeon : JsonParamBase
	{
		/// <summary>
		/// The quest array is null or empty when no quests are sent.
		/// </summary>
		public int dungeon_id;	            // ダンジョンID
		public string name;					// ダンジョン名
		public int status;					// ダンジョン開放状態

		public Quest[] quest;				// クエスト情報
	}
}
