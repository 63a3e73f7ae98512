/*
 * Serializable ranking data for a colosseum event. GroupData names one group and holds its
 * GroupRankingData rows, and each row gives one player's scores, rank, and the level, attack and
 * gauge values of that player's leader unit. EvRankingData carries an array of GroupData, so a
 * full ranking nests from event to group to player.
 */
using System;

namespace Param
{
    [Serializable]
    public class GroupData : JsonParamBase
    {
        //コロシアムイベントグループランキング情報
        public int                  group_id;             //  グループID
        public string                 group_name;           //  グループ名
        /// <summary>
        /// Nothing in this class limits the array length; it holds whatever the data fills in.
        /// </summary>
        public GroupRankingData[]     group_ranking_data;   //  グループに含まれるランキング情報(上位6位まで)
    }


    /// <summary>
    /// One player's row within a group, repeating the event and group ids so that a row can be read
    /// on its own.
    /// </summary>
    [Serializable]
    public class GroupRankingData : JsonParamBase
    {
        //コロシアムイベントランキング情報詳細
        public int                  m_colosseum_ev_id;            //  コロシアムイベン ID
        public int                  m_colosseum_ev_group_id;      //  コロシアムイベントグループ ID
        public int                  score;                  //  スコア（表示用）
        public int                  disp_score;             //  スコア（内部用）
        public int                  disp_ranking;           //  ランキング（表示用）
        public string               name;                   //  ユーザ名
        /// <summary>
        /// The player's own rank, which is separate from disp_ranking, the position within the
        /// ranking.
        /// </summary>
        public int                  rank_now;               //  自身のユーザランク
        public int                  auid;                   //  auid
        public int                  leader_u_unit_id;       //  編成ユニットのuunit_id
        public int                  leader_m_unit_id;       //  編成ユニットのmunit_id
        public int                  leader_unit_level;      //  編成ユニットのレベル
        public int                  leader_unit_base_attack;        //  編成ユニットの基準攻撃力
        public int                  leader_unit_gauge_lvup;         //  編成ユニットのレベルアップゲージ挑戦中
        public int                  leader_unit_gauge_bonus;        //  編成ユニットのボーナスゲージ
        public int                  leader_unit_lvup_buffer;        //  編成ユニットのレベルアップゲージチャージ量
        public int                  leader_unit_gauge_over;         //  編成ユニットのオーバードライブゲージ
        public int                  leader_unit_gauge_over_buffer;  //  編成ユニットのオーバードライブゲージチャージ量
        public int                  leader_unit_create_reason_type;          //  編成ユニットの入手経緯

    }
}
