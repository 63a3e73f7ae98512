using System;

namespace Param
{
	/// <summary>
	/// ev_value means different things depending on ev_type.
	/// </summary>
	[Serializable]
	public class MinePoint : JsonParamBase
	{
		public int m_mine_detail_id;                //	鉱山詳細マスタID
		public int ev_type;                         //	鉱山開放状態 0: 閉じている 1: 開放 2: 実行済
		public int ev_value;					    //	開放状態が解放なら、値は解放予約エンド日付＝公開終了日数　実行済なら、値は実行済変更日付
		public int ev_end;                           //  イベント終了時間

	}
}
