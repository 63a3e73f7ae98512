/*
 * Shop list screen built on the shop base. After the base setup it shows the option list. One
 * option opens the age popup for buying core stones. The others confirm, then call an exchange API
 * picked by the last pressed button name, which lastButtonName_ carries from listButtonCB through
 * OnButton_CommonWindow to exchangeRoutine. toCoreStone and toShopList swap between the list and
 * core stone panels with Input disabled during the slide, and switch the back button between going
 * Home and returning to the list.
 */
using UnityEngine;
using System.Collections;

public class MenuScreen_ShopListSelect : MenuScreen_ShopBase
{
	//パーツ
	private MenuParts_ShopList shopListParts_ = null;			/* ショップ一覧 */
	/*MenuParts_ShopCoreStoneはベースに定義済み */
	/*MenuParts_ShopAgeはベースに定義済み */
	
	//メッセージ系
	private string api_ = null;
	private string lastButtonName_ = null;
	
	/// <summary>
	/// On pause the offer button is disabled; the base polling routine sets it again on its next
	/// frame.
	/// </summary>
	private void OnApplicationPause( bool flag ) {

		if (flag==true){
			if(shopCoreStoneParts_ != null){
				shopCoreStoneParts_.SetNoahOfferButtonEnable(false);
			}
		}
	}
	
	/**
	 * Initialize
	 * */
	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args){
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));
		
		mainParts_.GetSubWindowLabel().text = textMsg_.getMessage(5000);
		mainParts_.SetScreenInfo(textMsg_.getMessage(40040));
		
		// ショップメニュー
		shopListParts_ = menuManager.GetMenuPartsComponent<MenuParts_ShopList>("Prefabs/GUI/Menu/Panel_Shop");
		yield return StartCoroutine(shopListParts_.InitializeParts(args));
		shopListParts_.gameObject.SetActive(true);
		shopListParts_.setSelectedCB(listButtonCB);
		
		StartCoroutine( shopListParts_.slideIn() );

		//その他なんかいろいろ (^ö^)/
		StartCoroutine( execute(args) );
	}
	
	/// <summary>
	/// Started without waiting from InitializeMenu. It waits until Input is enabled, then opens the
	/// age popup only when args contains init_bay_corestore_list.
	/// </summary>
	IEnumerator execute(Hashtable args)
	{
		while(!Input.enable){
			yield return null;
		}
		if(args != null && args.ContainsKey("init_bay_corestore_list")){
			
			StartCoroutine( shopAgeParts_.AppearPopUp(true) );
		}

	}

	/**
	 * Finalize
	 * */
	public override void FinalizeMenu(bool isFading) {
		base.FinalizeMenu(isFading);

		
		shopListParts_.FinalizeParts();
	}
	
	
	
	//-------------------------------------
	//	ボタンハンドリング(^ö^)/
	//	戻るボタン
	//-------------------------------------
	public void OnButtonCB_SubWindowBack_CoreStone ()
	{
		// Used as the back button while the core stone panel is shown, so back returns to the list
		// instead of going Home.
		StartCoroutine( toShopList() );
	}
	
	
	//-------------------------------------
	//	ボタンハンドリング(^õ^)/
	//	ショップメニュー
	//-------------------------------------
	public void listButtonCB(string buttonName)
	{
		Sound.Instance.playSe (eSe.c_se1);
		
		if(buttonName == "01_Buy_CoreStone_tip"){
			StartCoroutine( shopAgeParts_.AppearPopUp(true) );
		}else{
			lastButtonName_ = buttonName;
			// curr and next stay 0 for stamina. For the expansion buttons they come from the first
			// entry of the matching limit list.
			int curr = 0;
			int next = 0;
			int textId = 0;
			switch(buttonName){
			case "02_Stamina_tip":
				textId = 5040;
				break;
			case "03_MonsBox_tip":
				textId = 5050;
				curr = shopLimitInfo_.unit_limit[0].before_num;
				next = shopLimitInfo_.unit_limit[0].after_num;
				break;
			case "04_CraneBox_tip":
				textId = 5060;
				curr = shopLimitInfo_.cranebox_limit[0].before_num;
				next = shopLimitInfo_.cranebox_limit[0].after_num;
				break;
			case "05_Team_Set_tip":
				textId = 5070;
				curr = shopLimitInfo_.party_limit[0].before_num;
				next = shopLimitInfo_.party_limit[0].after_num;
				break;
			case "06_Crane_Set_tip":
				textId = 5080;
				curr = shopLimitInfo_.crane_limit[0].before_num;
				next = shopLimitInfo_.crane_limit[0].after_num;
				break;
			case "07_Friend_Set_tip":
				textId = 5090;
				curr = shopLimitInfo_.friend_limit[0].before_num;
				next = shopLimitInfo_.friend_limit[0].after_num;
				break;
			}
			// Equal counts on an expansion button show message textId + 2 in a one-button notice,
			// e.g. 5052 for 03_MonsBox_tip. A name not in the switch also lands here with textId
			// 0, so message 2 is shown.
			if(buttonName != "02_Stamina_tip" && curr == next){
				commonWindow_.SetWindowMainText(textMsg_.getMessage(textId+2), string.Empty);
				commonWindow_.ChangePatten_1Button("common_button_02");
				commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg_.getMessage((int)TextMessage.eID.eID_menu_common_ok));
				StartCoroutine( commonWindow_.AppearCommonWindowPopUp(true) );
				
			}else{
				string txt = textMsg_.getMessage(textId);
				// The codes are filled only when both counts are positive, e.g. before 100 and
				// after 105 put 100 in code 1 and 105 in code 2; stamina keeps the raw text.
				if(curr > 0 && next > 0){
					txt = textMsg_.castCtrlCode(textMsg_.castCtrlCode(txt, 1, curr.ToString()), 2, next.ToString());
				}
				
				commonWindow_.SetWindowMainText(txt, string.Empty);
				commonWindow_.ChangePatten_2Button();
				commonWindow_.SetButtonCB(OnButton_CommonWindow);
				commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg_.getMessage((int)TextMessage.eID.eID_menu_common_yes));
				commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg_.getMessage((int)TextMessage.eID.eID_menu_common_no));
				StartCoroutine( commonWindow_.AppearCommonWindowPopUp() );
			}
		}
	}
	
	private IEnumerator toShopList()
	{
		Input.enable = false;
		
		yield return StartCoroutine( shopCoreStoneParts_.slideOut() );
		
		shopCoreStoneParts_.gameObject.SetActive(false);
		mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButtonCB_SubWindowBack));
		mainParts_.SetScreenInfo(textMsg_.getMessage(40040));
		
		shopListParts_.gameObject.SetActive(true);
		yield return StartCoroutine( shopListParts_.slideIn() );

		Input.enable = true;
	}
	
	
	//-------------------------------------
	//	ボタンハンドリング(^@^)/
	//-------------------------------------
	public void OnButton_CommonWindow(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		// The callback is cleared, so further presses no longer reach this handler.
		commonWindow_.SetButtonCB(null);
		if(buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes){
			Sound.Instance.playSe (eSe.c_se1);

			// The stone check uses a need of one. When the user is short, the not-enough popup
			// takes over the common window and no request is sent.
			int need_num = 1;
			
			if(openNotEnoughCoreStone(need_num)){
				return;
			}
			StartCoroutine( exchangeRoutine() );
			
		}else{
			Sound.Instance.playSe (eSe.c_se2);
			StartCoroutine( commonWindow_.DisapperCommonWindowPopUp("out") );
		}
	}

	IEnumerator exchangeRoutine(){
		// url stays empty for a name not listed here.
		string url = string.Empty;
		switch(lastButtonName_) {
		case "02_Stamina_tip":
			url = URL.SHOP_STAMINA_RECOVERY;
			break;
		case "03_MonsBox_tip":
			url = URL.SHOP_UNIT_EXTEND;
			break;
		case "04_CraneBox_tip":
			url = URL.SHOP_CRANEBOX_EXTEND;
			break;
		case "05_Team_Set_tip":
			url = URL.SHOP_PARTY_EXTEND;
			break;
		case "06_Crane_Set_tip":
			url = URL.SHOP_CRANE_EXTEND;
			break;
		case "07_Friend_Set_tip":
			url = URL.SHOP_FRIEND_EXTEND;
			break;
		}

		int err;

		//画面の通信インジケータを出す
		menuManager_.EnableLoadingIcon(true);
		// The shared extend request is awaited, and its outcome is then read from WWWManager's
		// error code.
		yield return StartCoroutine(NetworkUtility.shopExtendCommon(url));
		//画面の通信インジケータを消す
		menuManager_.EnableLoadingIcon(false);

		err = WWWManager.Instance.getError();

		if(err >= 0){
			//通信に成功した時だけこれやんぞ (^â^)/
			if(lastButtonName_ != "02_Stamina_tip"){
				// Limit info and the payment total are fetched again so the success messages below
				// read the refreshed before_num.
				yield return StartCoroutine(
					NetworkUtility.GetShopLimitInfo(
						(sli) => { shopLimitInfo_ = sli; },
						(tp) => { totalPayment_ = tp.payment_num; }
					)
				);
			}
			
			// The confirmation window is switched to one OK button and shown again. Its text is
			// set by the switch below, for party and crane only after another server fetch.
			commonWindow_.ChangePatten_1Button("common_button_02");
			commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg_.getMessage((int)TextMessage.eID.eID_menu_common_ok));
			StartCoroutine( commonWindow_.AppearCommonWindowPopUp(true) );
			//ユーザ情報の反映
			Param.UserData userData = GetServer_UserDataMng.GetUserData();
			// The refreshed user data updates the top status. It also resets the stamina manager
			// with next_recovery_sec and the stamina_recovery_interval_sec setting, because
			// stamina recovers over time.
			mainParts_.GetComponent<MenuParts_MainUITopStatus>().SetUserParameter(userData);
			//ステミナは回復計算必要なので修正 (^â^)/
			StaminaManager.Instance.SetStaminaParameter(userData.stamina_now,userData.stamina_max,userData.next_recovery_sec,SettingData.getInt("stamina_recovery_interval_sec"));
			
			//購入数関わる番はここで表示みたいな感じ (^â^)/
			switch(lastButtonName_){
			case "02_Stamina_tip":
				commonWindow_.SetWindowMainText(textMsg_.getMessage((int)TextMessage.eID.exchange_Success), string.Empty);
				shopListParts_.updateStaminaButton();
				break;
			case "03_MonsBox_tip":
				commonWindow_.SetWindowMainText(textMsg_.castCtrlCode(textMsg_.getMessage(5051), 1, shopLimitInfo_.unit_limit[0].before_num.ToString()), string.Empty);
				break;
			case "04_CraneBox_tip":
				commonWindow_.SetWindowMainText(textMsg_.castCtrlCode(textMsg_.getMessage(5061), 1, shopLimitInfo_.cranebox_limit[0].before_num.ToString()), string.Empty);
				break;
			case "05_Team_Set_tip":
				yield return StartCoroutine( GetServer_UserUnitMng.GetServer_UserUnitParty() );
				commonWindow_.SetWindowMainText(textMsg_.castCtrlCode(textMsg_.getMessage(5071), 1, shopLimitInfo_.party_limit[0].before_num.ToString()), string.Empty);
				break;
			case "06_Crane_Set_tip":
				yield return StartCoroutine( GetServer_UserCraneMng.GetServer_UserCrane(false,true,false) );
				commonWindow_.SetWindowMainText(textMsg_.castCtrlCode(textMsg_.getMessage(5081), 1, shopLimitInfo_.crane_limit[0].before_num.ToString()), string.Empty);
				break;
			case "07_Friend_Set_tip":
				commonWindow_.SetWindowMainText(textMsg_.castCtrlCode(textMsg_.getMessage(5091), 1, shopLimitInfo_.friend_limit[0].before_num.ToString()), string.Empty);
				break;
			}
		}else{
            // On failure the error window is awaited, then the confirmation window is closed.
            yield return CommErrorWindow.Instance.errorCheck(err);
			
			StartCoroutine( commonWindow_.DisapperCommonWindowPopUp("out") );
			
		}
	}

	override protected IEnumerator toCoreStone()
	{
		// Input stays off while the list slides out and the stone panel slides in, using the
		// payment total and the cap chosen in the age popup.
		Input.enable = false;
		
		yield return StartCoroutine( shopListParts_.slideOut() );
		
		shopListParts_.gameObject.SetActive(false);
		mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButtonCB_SubWindowBack_CoreStone));
		mainParts_.SetScreenInfo(textMsg_.getMessage(40041));
		
		shopCoreStoneParts_.gameObject.SetActive(true);
		yield return StartCoroutine( shopCoreStoneParts_.slideIn(totalPayment_, limitPayment_) );
	
		Input.enable = true;
	}
	
}
