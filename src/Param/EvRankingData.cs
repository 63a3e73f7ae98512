/*
 * Serializable ranking snapshot for one event id, with its last update time as a string and an
 * array of GroupData.
 */
using System;

namespace Param
{
    [Serializable]
    public class EvRankingData : JsonParamBase
    {
        //コロシアムイベントランキング情報
		public int                  event_id;                  //  イベントID
		public string               last_ranking_updated;      //  ランキング最終更新日時
        public GroupData[]          group_data;                //  グループデータ
    }
}
