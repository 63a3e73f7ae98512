/*
 * Declares friend request states (cancel 0, wait 1, complete 2) and friend relation kinds, with
 * None as 0.
 */
namespace CommonDefine
{
    /// <summary>
    /// フレンド申請状態
    /// </summary>
    public enum Friend_Status
    {
        Frined_Status_Cancel        = 0
        ,Frined_Status_Wait         = 1
        ,Frined_Status_Complete     = 2
    }

    /// <summary>
    /// フレンド種類
    /// </summary>
    public enum Friend_Type
    {
        Friend_Type_None            = 0
        ,Friend_Type_Equal          = 1
        ,Friend_Type_Student        = 2
        ,Friend_Type_Teacher        = 3
    }
}
