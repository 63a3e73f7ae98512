/*
 * Serializable summary of the player's standing in one colosseum event group: two score fields, a
 * display ranking, today's free play count, a ranking status, a reward condition and string
 * timestamps.
 */
using System;

namespace Param
{
    [Serializable]
    public class EvRankingInfo : JsonParamBase
    {
        public int          m_colosseum_ev_id;              //  コロシアムイベント ID
        public int          m_colosseum_ev_group_id;        //  コロシアムグループ ID
        public int          score;                  //  スコア（表示用）
        public int          disp_score;             //  スコア（内部用）
        public int          disp_ranking;           //  ランキング（表示用）
        public int          today_free_play_count;  //  本日の無料挑戦回数
        /// <summary>
        /// Kept as a string rather than a number or flag, so any parsing is left to the code that
        /// reads it.
        /// </summary>
        public string       incentive_received;     //  報酬受取条件
        public int          status;                 //  ランキング状態
        /// <summary>
        /// A timestamp held as a string; nothing in this class converts it to a DateTime.
        /// </summary>
        public string       last_ranking_updated;   //  ランキング最終更新日時
        public string       info_url;               //  ランキング情報LP
    }
}
