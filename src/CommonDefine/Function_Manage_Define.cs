/*
 * Assigns management IDs to UI buttons in a decimal hierarchy. Each top-level screen has a
 * multiple of 10000, its buttons add multiples of 100, and sub-buttons add single units. For
 * example, Ui_Btn_Base is 70000, Ui_Btn_Base_Cranelab is 70200 and Ui_Btn_Base_Cranelab_Mix is
 * 70205. Integer division recovers a parent: 70205 / 100 * 100 = 70200 and 70205 / 10000 * 10000 =
 * 70000. Top-level screens run from 10000 to 100000 in steps of 10000.
 */
namespace CommonDefine
{
    /// <summary>
    /// 機能管理ID
    /// </summary>
    public enum Function_Manage_Define
    {
        /// <summary>
        /// Menu entries step by 100 from 10100 to 11700. Two of them carry sub-items numbered from
        /// 01: user info (10701–10702) and inherit (10901–10903).
        /// </summary>
        Ui_Btn_Menu                                 = 10000
        ,Ui_Btn_Menu_Official                       = 10100
        ,Ui_Btn_Menu_Scenario                       = 10200
        ,Ui_Btn_Menu_Monsterlist                    = 10300
        ,Ui_Btn_Menu_Cranelist                      = 10400
        ,Ui_Btn_Menu_Option                         = 10500
        ,Ui_Btn_Menu_Help                           = 10600
        ,Ui_Btn_Menu_Userinfo                       = 10700
        ,Ui_Btn_Menu_Userinfo_Payment               = 10701
        ,Ui_Btn_Menu_Userinfo_Changename            = 10702
        ,Ui_Btn_Menu_Serialcode                     = 10800
        ,Ui_Btn_Menu_Inherit                        = 10900
        ,Ui_Btn_Menu_Inherit_Makecode               = 10901
        ,Ui_Btn_Menu_Inherit_Postcode               = 10902
        ,Ui_Btn_Menu_Ihnerit_Description            = 10903
        ,Ui_Btn_Menu_Support                        = 11000
        ,Ui_Btn_Menu_Terms                          = 11100
        ,Ui_Btn_Menu_Policy                         = 11200
        ,Ui_Btn_Menu_Settlement                     = 11300
        ,Ui_Btn_Menu_Law                            = 11400
        ,Ui_Btn_Menu_Credit                         = 11500
        ,Ui_Btn_Menu_Copyright                      = 11600
        ,Ui_Btn_Menu_Backtotitle                    = 11700
        ,Ui_Btn_Mission                             = 20000
        ,Ui_Btn_Mission_Allrecieve                  = 20100
        ,Ui_Btn_Mission_Recieve                     = 20200
        ,Ui_Btn_Info                                = 30000
        ,Ui_Btn_Mail                                = 40000
        ,Ui_Btn_Mail_Allrecieve                     = 40100
        ,Ui_Btn_Mail_Recieve                        = 40200
        ,Ui_Btn_Quest                               = 50000
        ,Ui_Btn_Team                                = 60000
        ,Ui_Btn_Team_Edit                           = 60100
        ,Ui_Btn_Team_Cranelab                       = 60200
        ,Ui_Btn_Team_Upgrade                        = 60300
        ,Ui_Btn_Team_Evolution                      = 60400
        ,Ui_Btn_Team_Sell                           = 60500
        ,Ui_Btn_Team_List                           = 60600
        ,Ui_Btn_Base                                = 70000
        ,Ui_Btn_Base_Hq                             = 70100
        ,Ui_Btn_Base_Cranelab                       = 70200
        ,Ui_Btn_Base_Cranelab_Edit                  = 70201
        ,Ui_Btn_Base_Cranelab_Upgrade               = 70202
        ,Ui_Btn_Base_Cranelab_Sell                  = 70203
        ,Ui_Btn_Base_Cranelab_List                  = 70204
        ,Ui_Btn_Base_Cranelab_Mix                   = 70205
        ,Ui_Btn_Base_Colosseum                      = 70300
        ,Ui_Btn_Base_Colosseum_Friend               = 70301
        ,Ui_Btn_Base_Colosseum_Random               = 70302
        ,Ui_Btn_Base_Mine                           = 70400
        ,Ui_Btn_Base_Materiallab                    = 70500
        ,Ui_Btn_Base_Materiallab_Combine            = 70501
        ,Ui_Btn_Base_Materiallab_List               = 70502
        ,Ui_Btn_Shop                                = 80000
        ,Ui_Btn_Shop_Paycorestone                   = 80100
        ,Ui_Btn_Shop_Recovery                       = 80200
        ,Ui_Btn_Shop_Unitbox                        = 80300
        ,Ui_Btn_Shop_Cranebox                       = 80400
        ,Ui_Btn_Shop_Team                           = 80500
        ,Ui_Btn_Shop_Cranepreset                    = 80600
        ,Ui_Btn_Shop_Friend                         = 80700
        ,Ui_Btn_Gacha                               = 90000
        ,Ui_Btn_Friend                              = 100000
        ,Ui_Btn_Friend_List                         = 100100
        ,Ui_Btn_Friend_Approval                     = 100200
        ,Ui_Btn_Friend_Serach                       = 100300
        ,Ui_Btn_Friend_Invite                       = 100400
        ,Ui_Btn_Friend_Invite_Facebook              = 100401
        ,Ui_Btn_Friend_Invite_Tiwtter               = 100402
        ,Ui_Btn_Friend_Invite_Line                  = 100403
        ,Ui_Btn_Friend_Postinvitecode               = 100500
    }
}
