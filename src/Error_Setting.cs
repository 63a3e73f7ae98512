/*
 * Decides how the client reacts to an error number returned by the server. A static table maps
 * each CommonDefine.Error_Code to one eErrorAnswer, and errorAnswer looks the number up in that
 * table, falling back to NoAction. Access, token, database and general feature errors mostly send
 * the player back to the title. Data-version and app-version errors ask for updates, the
 * reboot-order codes ask for a restart, and purchase, consumption, friend and code-entry errors
 * take no action. The table is written only by its initializer, and neither CloseFunction nor Max
 * appears as a value in it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// エラーを処理のセッティング
/// </summary>
public class Error_Setting {
	/// <summary>
	/// 処理の種類
	/// </summary>
	public enum eErrorAnswer {
		/// <summary>
		/// 何もしない
		/// </summary>
		NoAction = 0,

		/// <summary>
		/// タイトルにもどる
		/// </summary>
		GoTitle,

		/// <summary>
		/// 機能を閉じる
		/// </summary>
		CloseFunction,

		/// <summary>
		/// リソース更新
		/// </summary>
		ResouceUpdate,

		/// <summary>
		/// バージョン更新
		/// </summary>
		VirsionUpdate,

		/// <summary>
		/// 再起動
		/// </summary>
		Reboot,

		/// <summary>
		/// メインテナンス
		/// </summary>
		Maintenance,

		/// <summary>
		/// 最大
		/// </summary>
		Max,
	};

	/// <summary>
	/// 設定値
	/// </summary>
	private static Dictionary<CommonDefine.Error_Code,eErrorAnswer> _error_setting =new Dictionary<CommonDefine.Error_Code, eErrorAnswer>(){
		{ CommonDefine.Error_Code.E_Etc, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Access_Maintenance, eErrorAnswer.Maintenance	},
		{ CommonDefine.Error_Code.E_Access_Request_Header, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Access_Db, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Access_Not_Ssl, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Access_Ssl, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Access_Signature, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Access_Get, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Access_Post, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Access_Data_Version, eErrorAnswer.ResouceUpdate	},
		{ CommonDefine.Error_Code.E_Access_User_Id, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Access_App_Version, eErrorAnswer.VirsionUpdate	},
		{ CommonDefine.Error_Code.E_Access_Denied, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Unknown_Api, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Close_Api, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Access_Token_Not_Found, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Access_Token_Is_Wrong, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Transaction_Error, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Missing_Resources_Data, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Missing_Db_Data, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Purchase_Product_Id, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Purchase_Limit_Buys, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Purchase_Monthly_Over, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Purchase_Receipt_Parse, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Purchase_Receipt_Invalid, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Purchase_Receipt_Duplicate, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Purchase_Reward_Get, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Purchase_Receipt_Save, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Purchase_Not_Start, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Consume_Bell_Lack, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Consume_Scrap_Lack, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Consume_Friend_Point_Lack, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Consume_Evolution_Stone_Lack, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Consume_Corestone_Lack, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Consume_Stamina_Lack, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Present_Receive_Failed, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Present_Received, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Tutorial_Step_Finished, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Friend_Request_Own, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Friend_Request_Finished, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Friend_Request_Completed, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Friend_Request_Not_Exist, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Serial_Code_Invalid, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Serial_Code_Used, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Serial_Code_Period_Out, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Invite_Code_Invalid, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Invite_Code_Error_Limit, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Inherit_Code_Invalid, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Inherit_Code_Used, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Inherit_Inherited_Term, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Serial_Code_Used_Mini, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Quest_General_Error, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Mine_General_Error, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Colosseum_General_Error, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Mission_General_Error, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Period_Out, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Pre_App_Regist_Released_Prod_App, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Pre_App_Regist_Released_Ios, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Pre_App_Regist_Invite_Code_Post_Limit, eErrorAnswer.NoAction	},
		{ CommonDefine.Error_Code.E_Order_Reboot, eErrorAnswer.Reboot	},
		{ CommonDefine.Error_Code.E_Order_Reboot_Change_Day, eErrorAnswer.Reboot	},
		{ CommonDefine.Error_Code.E_Order_Reboot_Function_Status, eErrorAnswer.Reboot	},
		{ CommonDefine.Error_Code.E_Service_End, eErrorAnswer.GoTitle	},
		{ CommonDefine.Error_Code.E_Review_Ios, eErrorAnswer.NoAction	},
	};

	/// <summary>
	/// エラーを処理の種類を取得
	/// </summary>
	public static eErrorAnswer errorAnswer( int errorNo ) {
		// Casting an int to an enum never fails in C#, so a number with no named Error_Code still
		// becomes a value here. It simply won't be found in the table. For example, the number
		// that equals E_Access_App_Version maps to VirsionUpdate, while an unlisted number drops
		// to the fallback below.
		CommonDefine.Error_Code error_code = (CommonDefine.Error_Code)errorNo;
		// Checking the key first keeps the indexer from throwing KeyNotFoundException for codes
		// that have no entry. This matters because the cast above accepts any int the server
		// sends.
		if ( _error_setting.ContainsKey( error_code ) ) {
			// The key is known to exist at this point, so the indexer returns that code's
			// configured reaction.
			return _error_setting[error_code];
		}
		// This is the default for every code missing from the table, including codes added to
		// CommonDefine.Error_Code later without a matching entry here. Such codes get no recovery
		// action, so a new error that should send the player to the title or force an update needs
		// its own table row.
		return eErrorAnswer.NoAction;
	}
}
