// MenuScreen_ShopBase.cs
// Shop系MenuSceneのベースクラス也

using UnityEngine;
using System.Collections;

public class MenuScreen_ShopBase : MenuScreenBase
{
	/// <summary>
	/// Defaults for the two age-band spending caps. InitializeMenu overwrites each with the first
	/// entry's total_price when the response carries under16_limit or under19_limit.
	/// </summary>
	public int						PAY_LIMIT_1		= 5000;							/* リミット１ */
	public int						PAY_LIMIT_2		= 20000;						/* リミット２ */
	
	//メイン
	protected MenuParts_MainUI			mainParts_ = null;
	protected MenuParts_MenuBG			bgParts_ = null;
	private MenuParts_WebViewWindow	webViewParts_ = null;			/* webView */
	
	//小物
	protected MenuParts_ShopCoreStone	shopCoreStoneParts_ = null;		/* [コアストーン購入]へのシーン推移用 */
	protected MenuParts_ShopAge			shopAgeParts_		= null;		/* 年齢選択 */
	protected MenuParts_CommonWindow	commonWindow_		= null;		/* CommonWindow */
	
	//汎用系
	protected TextMessage			textMsg_ = null;				/* TextMessage.Instance */
	protected Param.ShopBuyData[]	shopBuyDatas_ = null;			/* ShopBuyData */
	protected Param.ShopLimitInfo	shopLimitInfo_ = null;			/* ショップの上限情報 */
	/// <summary>
	/// Loaded from GetShopLimitInfo, then raised locally by each item's price after a purchase that
	/// buyRoutine counts as successful.
	/// </summary>
	protected int					totalPayment_;					/* 累計課金額	*/
	/// <summary>
	/// Set by the age popup to PAY_LIMIT_1, PAY_LIMIT_2, -1 for no cap, or 0 when Back is pressed;
	/// buyButtonCB treats any value of 0 or more as a cap.
	/// </summary>
	protected int					limitPayment_;					/* どのリミットか（グローバル） */
	/// <summary>
	/// Set by openNotEnoughCoreStone to the free plus paid stones held.
	/// </summary>
	protected int					coreStoneNum_;					/* 購入文言：コアストーン数 */
	
	
	
	
	/**
	 * Noahのボタンをアクティブにするかどうか 切り分け (^á^)/
	 * 
	 * */
	IEnumerator UpdateNoahRelevanceRoutine(){

		if(shopCoreStoneParts_ != null){
			shopCoreStoneParts_.SetNoahOfferButtonEnable(false);
		}

		// Runs every frame for as long as the coroutine lives, copying NoahEnableOpenOfferList
		// onto the offer button each time.
		while(true){


			if(shopCoreStoneParts_ != null){
				if(NoahHandler.Instance.NoahEnableOpenOfferList()){
					shopCoreStoneParts_.SetNoahOfferButtonEnable(true);
				}else{
					shopCoreStoneParts_.SetNoahOfferButtonEnable(false);
				}
			}

			yield return null;
		}
	}
	
	/**
	 * Initialize
	 * */
	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args){
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));
		
		WWWManager wwwMng = WWWManager.Instance;
		
		// ショップ情報
		do {
			//画面の通信インジケータを出す
			menuManager_.EnableLoadingIcon(true);
			wwwMng.initRequest();
			wwwMng.sendRequest(URL.GET_SHOP_BUY_INFO);
			while(!wwwMng.isDone()){
				yield return null;
			}
			//画面の通信インジケータを消す
			menuManager_.EnableLoadingIcon(false);

			
			// A negative error code shows the error window, and once it is done the whole request
			// is sent again; the loop ends only on a non-negative code.
			if (wwwMng.getError() < 0) {
				yield return CommErrorWindow.Instance.errorCheck(wwwMng.getError());
			}
		} while (wwwMng.getError() < 0);
		
		//ショップ情報
		JsonParamBase.parce_basic(out shopBuyDatas_, wwwMng.getResponseBody(), "shop_buy_data");
		// Stored in args so the parts initialized below with the same table, such as the core
		// stone panel, receive the purchase list.
		args["ShopBuyData"] = shopBuyDatas_;
		
		//未成年情報
		Param.Under16Limit[] under16_limit;
		JsonParamBase.parce_basic(out under16_limit, wwwMng.getResponseBody(), "under16_limit");
		if(under16_limit != null){
			// Only the first entry is read. For example, a total_price of 3000 makes both the
			// first age label and the first cap 3000 instead of 5000.
			PAY_LIMIT_1 = under16_limit[0].total_price;
		}
		
		Param.Under19Limit[] under19_limit;
		JsonParamBase.parce_basic(out under19_limit, wwwMng.getResponseBody(), "under19_limit");
		if(under19_limit != null){
			PAY_LIMIT_2 = under19_limit[0].total_price;
		}
		
		//ここから課金額系の話
		Param.TotalPayment totalPayment = null;
		// The two callbacks deliver the limit info into shopLimitInfo_ and the payment record into
		// a local. The next line reads payment_num from that local, so it relies on the callback
		// having run.
		yield return StartCoroutine(
			NetworkUtility.GetShopLimitInfo(
				(sli) => { shopLimitInfo_ = sli; },
				(tp) => { totalPayment = tp; }
			)
		);
		totalPayment_ = totalPayment.payment_num;
		
		// メッセージ取得
		textMsg_ = TextMessage.Instance;
		
		
		// メイン
		GameObject MainUI = menuManager.getMainUI();
		mainParts_ = MainUI.GetComponent<MenuParts_MainUI>();
		// Shows the sub window and routes its button to leaving for Home; the web view handlers
		// swap this callback while a page is open and restore it on close.
		mainParts_.GetSubWindowObject().SetActive(true);
		
		mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButtonCB_SubWindowBack));
		
		// 背景
		bgParts_ = menuManager.GetMenuPartsComponent<MenuParts_MenuBG>("Prefabs/GUI/Menu/Panel_MenuBg");
		bgParts_.gameObject.SetActive(true);
		
		//共通ウィンドウ
		commonWindow_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindow>("Prefabs/GUI/Battle/Panel_common_window");
		// The common window and web view initialize without being awaited. The age and core stone
		// parts below are awaited before their callbacks and labels are set.
		StartCoroutine(commonWindow_.InitializeParts(args));
		
		//webパーツ
		webViewParts_ = menuManager.GetMenuPartsComponent<MenuParts_WebViewWindow>("Prefabs/GUI/Menu/Panel_WebView");
		StartCoroutine(webViewParts_.InitializeParts(args));	
		
		//年齢確認
		shopAgeParts_ = menuManager.GetMenuPartsComponent<MenuParts_ShopAge>("Prefabs/GUI/Menu/Panel_Shop_Age");
		yield return StartCoroutine(shopAgeParts_.InitializeParts(args));
		shopAgeParts_.SetButtonCB(new MenuParts_ShopAge.ButtonCB(OnButton_ShopAge));
		
		// Both labels use message 5014 with control code 1 replaced by a cap formatted with N0
		// group separators, e.g. 20000 becomes 20,000 under a culture that uses commas.
		shopAgeParts_.SetLabel01Text( textMsg_.castCtrlCode(textMsg_.getMessage(5014), 1, PAY_LIMIT_1.ToString("N0")) );
		shopAgeParts_.SetLabel02Text( textMsg_.castCtrlCode(textMsg_.getMessage(5014), 1, PAY_LIMIT_2.ToString("N0")) );
		
		//コアストーン
		shopCoreStoneParts_ = menuManager.GetMenuPartsComponent<MenuParts_ShopCoreStone>("Prefabs/GUI/Menu/Panel_Shop_Buy");
		yield return StartCoroutine(shopCoreStoneParts_.InitializeParts(args));
		// The core stone panel starts hidden with the offer button off; a subclass's toCoreStone
		// is what shows it.
		shopCoreStoneParts_.gameObject.SetActive(false);
		shopCoreStoneParts_.setSelectedCB(buyButtonCB);
		shopCoreStoneParts_.setSelectedWebViewCB(webViewButtonCB);
		shopCoreStoneParts_.setNoahOfferButtonCB(OnButton_OpenNoahOffer);
		shopCoreStoneParts_.SetNoahOfferButtonEnable(false);



		//noah
		NoahHandler.Instance.NoahConnect();
		// Started by string name so FinalizeMenu can stop it with the same name.
		StartCoroutine("UpdateNoahRelevanceRoutine");

	}
	
	/**
	 * Finalize
	 * */
	public override void FinalizeMenu(bool isFading) {
		// Stops the polling before the parts it touches are finalized, then returns the shared
		// common window to its normal text and three-button layout.
		StopCoroutine("UpdateNoahRelevanceRoutine");
		
		commonWindow_.SetWindowText_NormalVertion();
		commonWindow_.Set3Button_NormalVersion();
		mainParts_.GetSubWindowObject().SetActive(false);
		shopCoreStoneParts_.FinalizeParts();
	}
	
	
	//-------------------------------------
	//	ボタンハンドリング(^ö^)/
	//	戻るボタン
	//-------------------------------------
	public void OnButtonCB_SubWindowBack ()
	{
		menuManager_.MenuRequestTransition(
			MenuManager.eMenuType.Home,
			null,
			FadeMng.eType.AllMask,
			false
		);
	}
	
	//-------------------------------------
	//	ボタンハンドリング(^Á^)/
	//	年齢制限選択ボタン
	//-------------------------------------
	public void OnButton_ShopAge(MenuParts_ShopAge.eButtonType buttonType)
	{
		// Reset first so Back leaves 0, which skips the consent popup below.
		limitPayment_ = 0;
		switch(buttonType) {
		case MenuParts_ShopAge.eButtonType.Button_1:
			Sound.Instance.playSe (eSe.c_se1);
			limitPayment_ = PAY_LIMIT_1;
			break;
		case MenuParts_ShopAge.eButtonType.Button_2:
			Sound.Instance.playSe (eSe.c_se1);
			limitPayment_ = PAY_LIMIT_2;
			break;
		case MenuParts_ShopAge.eButtonType.Button_3:
			Sound.Instance.playSe (eSe.c_se1);
			// No cap goes straight to the core stone screen. The two capped choices instead open
			// the Yes/No consent popup below, and only Yes there reaches toCoreStone.
			limitPayment_ = -1;
			StartCoroutine( toCoreStone() );
			break;
		case MenuParts_ShopAge.eButtonType.Button_Back:
			Sound.Instance.playSe (eSe.c_se2);
			break;
		}
		StartCoroutine( shopAgeParts_.DisapperPopUp() );
		//同意文言の出力
		if(limitPayment_ > 0){
			// Only a positive cap reaches this point, so the consent window is shown for buttons 1
			// and 2.
			commonWindow_.SetWindowMainText(textMsg_.getMessage(5016), string.Empty);
			commonWindow_.ChangePatten_2Button();
			commonWindow_.SetButtonCB(OnButton_CommonWindow_Minor);
			commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg_.getMessage(1));
			commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg_.getMessage(2));
			StartCoroutine( commonWindow_.AppearCommonWindowPopUp() );
		}
	}

	/**
	 * 未成年同意
	 **/
	public void OnButton_CommonWindow_Minor(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine( commonWindow_.DisapperCommonWindowPopUp("out") );
		if(buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes){
			Sound.Instance.playSe (eSe.c_se1);
			StartCoroutine( toCoreStone() );
		}else{
			Sound.Instance.playSe (eSe.c_se2);
		}
	}
	
	/**
	 * コアストーンへのルーチン
	 **/
	virtual protected IEnumerator toCoreStone()
	{
		// Empty in the base, so a selection does nothing unless a subclass overrides this to show
		// the core stone panel.
		yield break;
	}
	
	/**
	 * コアストーン足りない話
	 **/
	protected bool openNotEnoughCoreStone(int need_num)
	{
		// Returns false when free plus paid stones cover need_num. Otherwise it opens a Yes/No
		// popup and returns true so the caller stops, e.g. 0 free plus 0 paid against a need of 1
		// gives true.
		Param.UserData userData = GetServer_UserDataMng.GetUserData();
		coreStoneNum_ = userData.free_corestone_now + userData.pay_corestone_now;
		
		if(coreStoneNum_ >= need_num){
			return false;
		}
		// The shared window's layout is reset first, since another flow may have left it in a
		// different layout.
		commonWindow_.SetWindowText_NormalVertion();
		commonWindow_.Set3Button_NormalVersion();
		
		commonWindow_.SetWindowMainText(textMsg_.getMessage((int)TextMessage.eID.exchange_0), string.Empty);
		commonWindow_.ChangePatten_2Button();
		commonWindow_.SetButtonCB(OnButton_CommonWindow_NotEnoughCoreStone);
		commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg_.getMessage((int)TextMessage.eID.eID_menu_common_yes));
		commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg_.getMessage((int)TextMessage.eID.eID_menu_common_no));
		StartCoroutine( commonWindow_.AppearCommonWindowPopUp() );
		return true;
	}
	public void OnButton_CommonWindow_NotEnoughCoreStone(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		StartCoroutine( commonWindow_.DisapperCommonWindowPopUp("out") );
		if(buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes){
			// Yes leads to the age popup, which starts the stone purchase flow, unless the shop
			// function is closed; in that case the closed-function window is shown instead.
			if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Shop) ) {
				Sound.Instance.playSe (eSe.c_se2);
				ClosedFuncWindow.Instance.openAndCloseWait();
				
			}else{
				Sound.Instance.playSe (eSe.c_se1);
				StartCoroutine( shopAgeParts_.AppearPopUp(true) );
			}
		}else{
			Sound.Instance.playSe (eSe.c_se2);
		}
	}
	
	//課金
	public void buyButtonCB(int index)
	{
		Sound.Instance.playSe (eSe.c_se1);
		string text = null;
		// A cap of -1 skips the first check. With a cap, total plus price above it blocks the
		// purchase, e.g. 4800 + 480 = 5280 > 5000. Otherwise the item's stones plus bonus are
		// checked against the stone maximum, and either message is shown with one OK button.
		if(limitPayment_ >= 0 && (totalPayment_ + shopBuyDatas_[index].price) > limitPayment_){
			text = textMsg_.castCtrlCode(textMsg_.getMessage(5024),1,limitPayment_.ToString("N0"));
		}else if(GetServer_UserDataMng.checkCoreStoneMaxOver(shopBuyDatas_[index].num + shopBuyDatas_[index].bonus_corestone_num)){
			text = textMsg_.castCtrlCode(textMsg_.getMessage(5023),1,GetServer_UserDataMng.GetUserData().corestone_max.ToString());
		}
		if(text != null){
			commonWindow_.SetWindowMainText(text, string.Empty);
			commonWindow_.ChangePatten_1Button("common_button_02");
			commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg_.getMessage(28));
			StartCoroutine( commonWindow_.AppearCommonWindowPopUp(true) );
		}else{
			StartCoroutine( buyRoutine(shopBuyDatas_[index]) );
		}
	}
	
	/**
	 * 課金引っこ抜いた (^@^)
	 * */
	IEnumerator buyRoutine(Param.ShopBuyData shopBuyData){
		// Billing receives the whole purchase list, the chosen product_id and the common window.
		yield return StartCoroutine(
			NetworkUtility.Billing(
				shopBuyDatas_,
				shopBuyData.product_id,
				commonWindow_
			)
		);
		
		
		// 課金成功
		if(WWWManager.Instance.getError() >= 0 && (NativePlugin.ErrorCode)NativePlugin.getErrorCode() == NativePlugin.ErrorCode.NPRS_NP_ERRORCODE_DIALOG_CANCELED){
			totalPayment_ += shopBuyData.price;

			yield return StartCoroutine( RebootParts_Corestone() );
			
			//ステータスの更新
			mainParts_.GetComponent<MenuParts_MainUITopStatus>().SetUserParameter(GetServer_UserDataMng.GetUserData());
		}
	}

	IEnumerator RebootParts_Corestone(){
		// Input stays disabled for the whole rebuild and is enabled again only after the new panel
		// is initialized.
		Input.enable = false;
		yield return StartCoroutine( shopCoreStoneParts_.slideOut() );
		
		yield return StartCoroutine(GetServer_EventInfoMng.GetServer_EventInfo());
		
		WWWManager wwwMng = WWWManager.Instance;
		
		// ショップ情報
		do {
			//画面の通信インジケータを出す
			menuManager_.EnableLoadingIcon(true);

			wwwMng.initRequest();
			wwwMng.sendRequest(URL.GET_SHOP_BUY_INFO);
			while(!wwwMng.isDone()){
				yield return null;
			}
			//画面の通信インジケータを消す
			menuManager_.EnableLoadingIcon(false);

			
			if (wwwMng.getError() < 0) {
				yield return CommErrorWindow.Instance.errorCheck(wwwMng.getError());
			}
		} while (wwwMng.getError() < 0);
		
		//ショップ情報
		JsonParamBase.parce_basic(out shopBuyDatas_, wwwMng.getResponseBody(), "shop_buy_data");
		// A fresh table carrying only the new purchase list is used, so the panel is finalized and
		// reinitialized with the server's current items.
		Hashtable args = new Hashtable();
		args["ShopBuyData"] = shopBuyDatas_;
		shopCoreStoneParts_.FinalizeParts();
		yield return StartCoroutine(shopCoreStoneParts_.InitializeParts(args));

		Input.enable = true;
		// Not awaited, and input is already enabled again; the panel slides in with the updated
		// total and the current cap.
		StartCoroutine( shopCoreStoneParts_.slideIn(totalPayment_, limitPayment_) );
	}
	
	public void webViewButtonCB(string url, string titleName)
	{
		Sound.Instance.playSe (eSe.c_se1);
		// While the page is open the sub window button closes it instead of leaving the shop.
		mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(SubWindowWebViewCloseButtonCB));
		webViewParts_.SetButtonCB_CloseButton(webViewCloseButtonCB);
		StartCoroutine(
			webViewParts_.AppearPopUp(url, titleName, false)
		);
	}
	private void webViewCloseButtonCB()
	{
		Sound.Instance.playSe (eSe.c_se2);
		mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButtonCB_SubWindowBack));
		StartCoroutine(
			webViewParts_.DisapperPopUp()
		);
	}
	
	/// <summary>
	/// Same as webViewCloseButtonCB but without the sound; used when closing through the sub window
	/// button.
	/// </summary>
	private void SubWindowWebViewCloseButtonCB()
	{
		mainParts_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButtonCB_SubWindowBack));
		StartCoroutine(
			webViewParts_.DisapperPopUp()
		);
	}


	/**
	 * noahオファー開くわよ
	 * */
	private void OnButton_OpenNoahOffer(){


		NoahHandler.Instance.NoahOpenOffer();

	}




}
