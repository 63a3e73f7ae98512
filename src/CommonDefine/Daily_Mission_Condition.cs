/*
 * Mission condition codes: 1 for a quest clear, 2 for ranking play.
 */
namespace CommonDefine
{
    /// <summary>
    /// デイリーミッション条件
    /// </summary>
    public enum Daily_Mission_Condition
    {
        Daily_Mission_Quest_Clear       = 1
        ,Daily_Mission_Ranking_Play     = 2
    }
}
