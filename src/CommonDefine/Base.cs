/*
 * Holds base facility kind IDs, numbered from 1 with no zero member, and device type IDs where 0
 * is Common, 1 Ios and 2 Android.
 */
namespace CommonDefine
{
    /// <summary>
    /// 拠点種類
    /// </summary>
    public enum Base_Define
    {
        Base_Type_Hq                = 1
        ,Base_Type_Colosseum        = 2
        ,Base_Type_Crane_Lab        = 3
        ,Base_Type_Material_Lab     = 4
        ,Base_Type_Mine             = 5
    }

    /// <summary>
    /// 端末種類
    /// </summary>
    public enum Device_Type
    {
        Common          = 0
        ,Ios            = 1
        ,Android        = 2
    }
}
