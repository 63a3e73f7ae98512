/*
 * Serializable matching state: the last matching type, its search range as a string, the current
 * win streak and the last opponent's auid.
 */
using System;

namespace Param
{
    [Serializable]
    public class MatchingInfo : JsonParamBase
    {
        public int matching_type;        //  最終マッチングタイプ
        public string matching_range;    //  マッチング実行範囲（各マッチングタイプにおける最終の探索範囲）
        public int win_count_num;        //  現在進行中の連勝数
        public int last_battle_auid;     //  コロシアム戦最終対戦相手のauid
    }

}
