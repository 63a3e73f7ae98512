/*
 * Serializable quest entry: id, name, stamina cost, next type and next id, bonus and status codes,
 * and a stage count; Dungeon lists these in its quest array.
 */
using UnityEngine;
using System ;

namespace Param
{
	/// <summary>
	/// 	クエスト情報
	/// </summary>
	[System.Serializable]
	public class Quest : JsonParamBase
	{
        public int	quest_id;              //  クエストID
        public string	name;              //  クエスト名
        public int	consume_stamina;       //  開始時消費スタミナ
        public int	next_type;             //  次ステータス種別
        public int	next_id;
        public int	bonus_quest;           //  ボーナスクエスト
        public int	status;                //  クエスト状態
        public int	max_stage_num;

	}
}
