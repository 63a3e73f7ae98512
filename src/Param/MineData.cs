/*
 * Serializable mine play state: friend points now, play cost, a gimmick id and its GimmickData
 * array.
 */
using System;

namespace Param
{
	[Serializable]
	public class MineData : JsonParamBase
	{
		public int friend_point_now;            //	現在のフレンドポイント数	
		public int play_cost;			        //	消費フレンドポイント数	
		public int m_gimmick_id;                //	ギミックID

		public GimmickData[] gimmick_data;		// ギミック情報
	}

}
