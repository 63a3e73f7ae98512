/*
 * Lists error codes, all negative, grouped by range. Small values from -1 to -23 cover access and
 * API failures. Beyond that, each area takes a block of hundreds of thousands: missing data
 * (-100000s), purchases (-200000s), consumption, presents, tutorial and friends (-300000s),
 * serial, invite and inherit codes (-400000s), game modes, periods, connection and ranking entry
 * (-500000s), pre-registration (-700000s), reboot orders (-800000s) and service end (-900000s).
 */
namespace CommonDefine
{
    /// <summary>
    /// エラーコード
    /// </summary>
    public enum Error_Code
    {
        /// <summary>
        /// No member is 0, so default(Error_Code) matches no name. The small access codes also skip
        /// -2, -9, -13, -15 and -20, so a cast from an unlisted number still compiles but has no
        /// name.
        /// </summary>
        E_Etc                                       = -1
        ,E_Access_Maintenance                       = -3
        ,E_Access_Request_Header                    = -4
        ,E_Access_Db                                = -5
        ,E_Access_Not_Ssl                           = -6
        ,E_Access_Ssl                               = -7
        ,E_Access_Signature                         = -8
        ,E_Access_Get                               = -10
        ,E_Access_Post                              = -11
        ,E_Access_Data_Version                      = -12
        ,E_Access_User_Id                           = -14
        ,E_Access_App_Version                       = -16
        ,E_Access_Denied                            = -17
        ,E_Unknown_Api                              = -18
        ,E_Close_Api                                = -19
        ,E_Access_Token_Not_Found                   = -21
        ,E_Access_Token_Is_Wrong                    = -22
        ,E_Transaction_Error                        = -23
        ,E_Access_Data_Version_Client               = -1012
        ,E_Missing_Resources_Data                   = -100001
        ,E_Missing_Db_Data                          = -100002
        ,E_Purchase_Product_Id                      = -200001
        ,E_Purchase_Limit_Buys                      = -200002
        ,E_Purchase_Monthly_Over                    = -200003
        ,E_Purchase_Receipt_Parse                   = -200004
        ,E_Purchase_Receipt_Invalid                 = -200005
        ,E_Purchase_Receipt_Duplicate               = -200006
        ,E_Purchase_Reward_Get                      = -200007
        ,E_Purchase_Receipt_Save                    = -200008
        ,E_Purchase_Not_Start                       = -200009
        ,E_Consume_Bell_Lack                        = -300001
        ,E_Consume_Scrap_Lack                       = -300002
        ,E_Consume_Friend_Point_Lack                = -300003
        ,E_Consume_Evolution_Stone_Lack             = -300004
        ,E_Consume_Corestone_Lack                   = -300005
        ,E_Consume_Stamina_Lack                     = -300006
        ,E_Consume_Item_Point_Lack                  = -300007
        ,E_Present_Receive_Failed                   = -310001
        ,E_Present_Received                         = -310002
        ,E_Tutorial_Step_Finished                   = -320001
        ,E_Friend_Request_Own                       = -330001
        ,E_Friend_Request_Finished                  = -330002
        ,E_Friend_Request_Completed                 = -330003
        ,E_Friend_Request_Not_Exist                 = -330004
        ,E_Friend_Other_Limit_Over                  = -330005
        ,E_Friend_Own_Limit_Over                    = -330006
        ,E_Serial_Code_Invalid                      = -400001
        ,E_Serial_Code_Used                         = -400002
        ,E_Serial_Code_Period_Out                   = -400003
        ,E_Invite_Code_Invalid                      = -410001
        ,E_Invite_Code_Error_Limit                  = -410002
        ,E_Inherit_Code_Invalid                     = -420001
        ,E_Inherit_Code_Used                        = -420002
        ,E_Inherit_Inherited_Term                   = -420003
        ,E_Serial_Code_Used_Mini                    = -430001
        ,E_Quest_General_Error                      = -500001
        ,E_Mine_General_Error                       = -500002
        ,E_Colosseum_General_Error                  = -500003
        ,E_Mission_General_Error                    = -500004
        ,E_Period_Out                               = -510001
        ,E_Ranking_Period_Out                       = -510002
        ,E_Exchange_Item_Period_Out                 = -510003
        ,E_Photon_Disconnected                      = -520001
        ,E_Cannot_Join_Ranking_By_Period            = -530001
        ,E_Cannot_Join_Ranking_By_Achieve           = -530002
        ,E_Pre_App_Regist_Released_Prod_App         = -700001
        ,E_Pre_App_Regist_Released_Ios              = -700002
        ,E_Pre_App_Regist_Invite_Code_Post_Limit    = -700003
        ,E_Order_Reboot                             = -800001
        ,E_Order_Reboot_Change_Day                  = -800002
        ,E_Order_Reboot_Function_Status             = -810001
        ,E_Service_End                              = -900001
        ,E_Review_Ios                               = -999999
    }
}
