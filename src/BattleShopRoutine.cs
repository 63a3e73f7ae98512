/*
 * Runs the in-battle core stone shop: a server fetch of purchase data and payment limits, creation
 * of the shop panels, an age-selection popup, the purchase screen and a refresh after each
 * purchase. Each server fetch repeats its request while CommErrorWindow.AtBattle_NoError rejects
 * the error code. limitPayment_ is set by the age popup and later checked against totalPayment_ in
 * buyButtonCB before a purchase starts. PlayRoutine blocks until _finishFlag turns true. Three
 * paths set it: Back on the age popup, No on the confirmation window, and the shop panel's back
 * flow.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleShopRoutine : MonoBehaviour
{
	protected MenuParts_MainUI mainParts_;
	protected MenuParts_MenuBG bgParts_;
	private MenuParts_WebViewWindow webViewParts_;
	protected MenuParts_ShopCoreStone shopCoreStoneParts_;
	protected MenuParts_ShopAge shopAgeParts_;
	protected MenuParts_CommonWindow commonWindow_;
	protected TextMessage textMsg_;
	private PartManager _part_manager;
	/// <summary>
	/// Purchase entries from the server; buyButtonCB indexes this array, and RebootParts_Corestone
	/// replaces it after every successful purchase.
	/// </summary>
	protected Param.ShopBuyData[] shopBuyDatas_;
	protected Param.ShopLimitInfo shopLimitInfo_;
	/// <summary>
	/// Running payment total: seeded from the server's total_payment entry and raised locally by
	/// each successful purchase's price.
	/// </summary>
	protected int totalPayment_;
	/// <summary>
	/// Defaults, replaced in InitializeMenu by the first entry of under16_limit / under19_limit
	/// when the response contains them.
	/// </summary>
	public int PAY_LIMIT_1 = 5000;
	public int PAY_LIMIT_2 = 20000;
	/// <summary>
	/// Spending cap chosen on the age popup: 0 when none is chosen yet, -1 for no cap, otherwise
	/// PAY_LIMIT_1 or PAY_LIMIT_2.
	/// </summary>
	protected int limitPayment_;
	protected int coreStoneNum_;
	/// <summary>
	/// Polled by PlayRoutine; the routine ends once any finishing path sets it.
	/// </summary>
	private bool _finishFlag;
	private UIButton _back_button;
	/// <summary>
	/// Tweeners of the purchase panel, played with "in" and "out" to show and hide it.
	/// </summary>
	private UITweener[] _shop_tweens;

	public BattleShopRoutine()
	{
	}

	private IEnumerator InitializeMenu(Transform uiRootT)
	{
		// Handed to every panel's InitializeParts; only the "ShopBuyData" key is filled.
		Hashtable parts_data = new Hashtable();
		WWWManager www_mng = WWWManager.Instance;
		bool retry = false;
		do
		{
			this._part_manager.showLoadingIcon(true, true);
			www_mng.initRequest();
			www_mng.sendRequest(URL.GET_SHOP_BUY_INFO);
			// Polls once per frame until the request completes.
			while (!www_mng.isDone())
			{
				yield return null;
			}
			this._part_manager.showLoadingIcon(false, true);
			// A negative error code shows the error window first. The request is then sent again
			// unless AtBattle_NoError accepts the code.
			if (www_mng.getError() < 0)
			{
				yield return CommErrorWindow.Instance.errorCheck(www_mng.getError());
				retry = !CommErrorWindow.Instance.AtBattle_NoError(www_mng.getError());
			}
			else
			{
				retry = false;
			}
		}
		while (retry);
		// The response is parsed only after the loop, so it comes from the last attempt.
		JsonParamBase.parce_basic<Param.ShopBuyData>(out this.shopBuyDatas_, www_mng.getResponseBody(), "shop_buy_data");
		parts_data["ShopBuyData"] = this.shopBuyDatas_;
		Param.Under16Limit[] under16_limit;
		JsonParamBase.parce_basic<Param.Under16Limit>(out under16_limit, www_mng.getResponseBody(), "under16_limit");
		if (under16_limit != null)
		{
			// Only the first array entry is used as the limit.
			this.PAY_LIMIT_1 = under16_limit[0].total_price;
		}
		Param.Under19Limit[] under19_limit;
		JsonParamBase.parce_basic<Param.Under19Limit>(out under19_limit, www_mng.getResponseBody(), "under19_limit");
		if (under19_limit != null)
		{
			this.PAY_LIMIT_2 = under19_limit[0].total_price;
		}
		// Second fetch for the limit data, with the same retry rules as the first.
		retry = false;
		do
		{
			this._part_manager.showLoadingIcon(true, true);
			www_mng.initRequest();
			www_mng.sendRequest(URL.GET_SHOP_LIMIT_INFO);
			while (!www_mng.isDone())
			{
				yield return null;
			}
			this._part_manager.showLoadingIcon(false, true);
			if (www_mng.getError() < 0)
			{
				yield return CommErrorWindow.Instance.errorCheck(www_mng.getError());
				retry = !CommErrorWindow.Instance.AtBattle_NoError(www_mng.getError());
			}
			else
			{
				retry = false;
			}
		}
		while (retry);
		Param.ShopLimitInfo[] shop_limit_infos;
		JsonParamBase.parce_basic<Param.ShopLimitInfo>(out shop_limit_infos, www_mng.getResponseBody(), "shop_limit_info");
		// Only the first shop_limit_info and total_payment entries are kept.
		this.shopLimitInfo_ = shop_limit_infos[0];
		Param.TotalPayment[] total_payments;
		JsonParamBase.parce_basic<Param.TotalPayment>(out total_payments, www_mng.getResponseBody(), "total_payment");
		this.totalPayment_ = total_payments[0].payment_num;
		this.textMsg_ = TextMessage.Instance;
		// Each panel is built only once and reused on later PlayRoutine runs. Common window and
		// web view initialisation run without waiting, while the age and purchase panels are
		// awaited.
		if (this.commonWindow_ == null)
		{
			GameObject commonWindowObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/GUI/Battle/Panel_common_window"));
			this.commonWindow_ = commonWindowObj.AddComponent<MenuParts_CommonWindow>() as MenuParts_CommonWindow;
			Utility.setParent(this.commonWindow_.gameObject, uiRootT, true);
			base.StartCoroutine(this.commonWindow_.InitializeParts(parts_data));
		}
		if (this.webViewParts_ == null)
		{
			GameObject webViewObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/GUI/Menu/Panel_WebView"));
			this.webViewParts_ = webViewObj.AddComponent<MenuParts_WebViewWindow>();
			Utility.setParent(this.webViewParts_.gameObject, uiRootT, true);
			base.StartCoroutine(this.webViewParts_.InitializeParts(parts_data));
		}
		if (this.shopAgeParts_ == null)
		{
			GameObject shopAgeObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/GUI/Menu/Panel_Shop_Age"));
			this.shopAgeParts_ = shopAgeObj.AddComponent<MenuParts_ShopAge>();
			Utility.setParent(shopAgeObj, uiRootT, true);
			this.shopAgeParts_.SetButtonCB(new MenuParts_ShopAge.ButtonCB(this.OnButton_ShopAge));
			yield return base.StartCoroutine(this.shopAgeParts_.InitializeParts(parts_data));
		}
		// Both labels use message 5014 with control code 1 replaced by a limit. With N0
		// formatting, 20000 becomes "20,000" under a culture that uses comma grouping.
		this.shopAgeParts_.SetLabel01Text(this.textMsg_.castCtrlCode(this.textMsg_.getMessage(5014), 1, this.PAY_LIMIT_1.ToString("N0")));
		this.shopAgeParts_.SetLabel02Text(this.textMsg_.castCtrlCode(this.textMsg_.getMessage(5014), 1, this.PAY_LIMIT_2.ToString("N0")));
		if (this.shopCoreStoneParts_ == null)
		{
			GameObject corebuyObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/GUI/Menu/Panel_Shop_Buy_Battle"));
			// Tweeners are collected before the component is added, and the panel stays inactive
			// until toCoreStone.
			this._shop_tweens = NGUITweenUtility.GetTweeners(corebuyObj, string.Empty);
			this.shopCoreStoneParts_ = (corebuyObj.AddComponent<MenuParts_ShopCoreStone>() as MenuParts_ShopCoreStone);
			Utility.setParent(corebuyObj, uiRootT, true);
			yield return base.StartCoroutine(this.shopCoreStoneParts_.InitializeParts(parts_data));
			this.shopCoreStoneParts_.gameObject.SetActive(false);
			// The BackButton under Sub_Window is wired with this component as its handler target.
			Transform subWindowTrans = corebuyObj.transform.FindChild("Sub_Window");
			this._back_button = subWindowTrans.FindChild("BackButton").GetComponent<UIButton>();
			Utility.setupButton(this._back_button.gameObject, true, eButtonTrigger.Click, this);
		}
		// Callbacks are bound outside the null checks, so they are set again on every run.
		this.shopCoreStoneParts_.setSelectedCB(new Action<int>(this.buyButtonCB));
		this.shopCoreStoneParts_.setSelectedWebViewCB(new Action<string, string>(this.webViewButtonCB));
	}

	public IEnumerator PlayRoutine(GameObject uiRoot, PartManager partManager)
	{
		this._finishFlag = false;
		this._part_manager = partManager;
		yield return base.StartCoroutine(this.InitializeMenu(uiRoot.transform));
		// The age popup opens first; the shop flow then continues from its button callbacks.
		yield return base.StartCoroutine(this.shopAgeParts_.AppearPopUp(false));
		while (!this._finishFlag)
		{
			// Polls each frame until a finishing path sets _finishFlag.
			yield return 0;
		}
		yield break;
	}

	public void OnButton_ShopAge(MenuParts_ShopAge.eButtonType buttonType)
	{
		// Cleared first so Back and unknown buttons leave no cap and open no confirmation.
		this.limitPayment_ = 0;
		switch (buttonType)
		{
		case MenuParts_ShopAge.eButtonType.Button_1:
			this.limitPayment_ = this.PAY_LIMIT_1;
			break;
		case MenuParts_ShopAge.eButtonType.Button_2:
			this.limitPayment_ = this.PAY_LIMIT_2;
			break;
		case MenuParts_ShopAge.eButtonType.Button_3:
			Singleton<Sound>.Instance.playSe(eSe.c_se1, false, 1f);
			// Button_3 means no cap: it opens the shop directly and skips confirmation.
			this.limitPayment_ = -1;
			base.StartCoroutine(this.toCoreStone());
			break;
		case MenuParts_ShopAge.eButtonType.Button_Back:
			Singleton<Sound>.Instance.playSe(eSe.c_se2, false, 1f);
			break;
		}
		// The age popup closes for every button, but only Back ends the routine.
		base.StartCoroutine(this.OnButton_ShopAge_Finish(buttonType == MenuParts_ShopAge.eButtonType.Button_Back));
		// Only Button_1 and Button_2 with a positive limit reach this point. They ask for Yes/No
		// confirmation, and OnButton_CommonWindow_Minor handles the answer.
		if (this.limitPayment_ > 0)
		{
			Singleton<Sound>.Instance.playSe(eSe.c_se1, false, 1f);
			this.commonWindow_.SetWindowMainText(this.textMsg_.getMessage(5016), string.Empty);
			this.commonWindow_.ChangePatten_2Button();
			this.commonWindow_.SetButtonCB(new MenuParts_CommonWindow.ButtonCB(this.OnButton_CommonWindow_Minor));
			this.commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, this.textMsg_.getMessage(1));
			this.commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, this.textMsg_.getMessage(2));
			base.StartCoroutine(this.commonWindow_.AppearCommonWindowPopUp());
		}
	}

	private IEnumerator OnButton_ShopAge_Finish(bool isFinish = false)
	{
		yield return base.StartCoroutine(this.shopAgeParts_.DisapperPopUp());
		this._finishFlag = isFinish;
		yield break;
	}

	public void OnButton_CommonWindow_Minor(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		// Yes opens the purchase panel with the already chosen limitPayment_; any other button
		// closes the window and ends the routine.
		if (buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
		{
			base.StartCoroutine(this.commonWindow_.DisapperCommonWindowPopUp("out"));
			Singleton<Sound>.Instance.playSe(eSe.c_se1, false, 1f);
			base.StartCoroutine(this.toCoreStone());
		}
		else
		{
			base.StartCoroutine(this.OnButton_CommonWindow_Minor_Finish());
		}
	}

	private IEnumerator OnButton_CommonWindow_Minor_Finish()
	{
		Singleton<Sound>.Instance.playSe(eSe.c_se2, false, 1f);
		yield return base.StartCoroutine(this.commonWindow_.DisapperCommonWindowPopUp("out"));
		this._finishFlag = true;
		yield break;
	}

	protected IEnumerator toCoreStone()
	{
		// Input stays off until the panel has tweened in and finished sliding in.
		Input.enable = false;
		this.shopCoreStoneParts_.gameObject.SetActive(true);
		NGUITweenUtility.Play(this._shop_tweens, "in");
		while (NGUITweenUtility.IsPlaying(this._shop_tweens, string.Empty))
		{
			yield return 0;
		}
		// The panel receives the running total and the cap, where -1 means no cap.
		yield return base.StartCoroutine(this.shopCoreStoneParts_.slideIn(this.totalPayment_, this.limitPayment_));
		Input.enable = true;
		yield break;
	}

	public void OnClick_BackButton()
	{
		base.StartCoroutine(this.OnClick_BackButton_Finish());
	}

	private IEnumerator OnClick_BackButton_Finish()
	{
		Singleton<Sound>.Instance.playSe(eSe.c_se2, false, 1f);
		// Reverses toCoreStone: slide out, tween out, deactivate, then signal PlayRoutine to
		// finish.
		yield return base.StartCoroutine(this.shopCoreStoneParts_.slideOut());
		NGUITweenUtility.Play(this._shop_tweens, "out");
		while (NGUITweenUtility.IsPlaying(this._shop_tweens, string.Empty))
		{
			yield return 0;
		}
		this.shopCoreStoneParts_.gameObject.SetActive(false);
		this._finishFlag = true;
		yield break;
	}

	public void buyButtonCB(int index)
	{
		Singleton<Sound>.Instance.playSe(eSe.c_se1, false, 1f);
		string condMessage = null;
		// The cap applies only when limitPayment_ is 0 or more. Example: a cap of 5000, a total of
		// 4000 and a price of 1200 give 5200 > 5000, so message 5024 with "5,000" is shown.
		if (this.limitPayment_ >= 0 && this.totalPayment_ + this.shopBuyDatas_[index].price > this.limitPayment_)
		{
			condMessage = this.textMsg_.castCtrlCode(this.textMsg_.getMessage(5024), 1, this.limitPayment_.ToString("N0"));
		}
		else if (GetServer_UserDataMng.checkCoreStoneMaxOver(this.shopBuyDatas_[index].num + this.shopBuyDatas_[index].bonus_corestone_num))
		{
			condMessage = this.textMsg_.castCtrlCode(this.textMsg_.getMessage(5023), 1, GetServer_UserDataMng.GetUserData().corestone_max.ToString());
		}
		// Any refusal shows a one-button notice and starts no purchase.
		if (condMessage != null)
		{
			this.commonWindow_.SetWindowMainText(condMessage, string.Empty);
			this.commonWindow_.ChangePatten_1Button("common_button_02");
			this.commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, this.textMsg_.getMessage(28));
			base.StartCoroutine(this.commonWindow_.AppearCommonWindowPopUp(true));
		}
		else
		{
			base.StartCoroutine(this.buyRoutine(this.shopBuyDatas_[index]));
		}
	}

	private IEnumerator buyRoutine(Param.ShopBuyData shopBuyData)
	{
		// Billing receives the whole data array plus the chosen product id; the result is read
		// afterwards from WWWManager and NativePlugin error codes.
		yield return base.StartCoroutine(NetworkUtility.Billing(this.shopBuyDatas_, shopBuyData.product_id, this.commonWindow_));
		int errorCode = WWWManager.Instance.getError();
		// On a server or native error the routine stops and totalPayment_ is left unchanged.
		if (CommErrorWindow.Instance.purchasing_IsError(errorCode, true))
		{
			yield break;
		}
		else if ((int)NativePlugin.getErrorCode() != -1)
		{
			yield break;
		}
		else
		{
			// The price is added locally so the next cap check counts this purchase without
			// another limit fetch.
			this.totalPayment_ += shopBuyData.price;
			yield return base.StartCoroutine(this.RebootParts_Corestone());
			yield break;
		}
	}

	private IEnumerator RebootParts_Corestone()
	{
		Input.enable = false;
		yield return base.StartCoroutine(this.shopCoreStoneParts_.slideOut());
		// Event info is refreshed before the purchase list is fetched again.
		yield return base.StartCoroutine(GetServer_EventInfoMng.GetServer_EventInfo(true));
		WWWManager www_mng = WWWManager.Instance;
		bool retry = false;
		do
		{
			this._part_manager.showLoadingIcon(true, true);
			www_mng.initRequest();
			www_mng.sendRequest(URL.GET_SHOP_BUY_INFO);
			while (!www_mng.isDone())
			{
				yield return null;
			}
			this._part_manager.showLoadingIcon(false, true);
			if (www_mng.getError() < 0)
			{
				yield return CommErrorWindow.Instance.errorCheck(www_mng.getError());
				retry = !CommErrorWindow.Instance.AtBattle_NoError(www_mng.getError());
			}
			else
			{
				retry = false;
			}
		}
		while (retry);
		// Replaces shopBuyDatas_, so later buyButtonCB indexes refer to the refreshed list.
		JsonParamBase.parce_basic<Param.ShopBuyData>(out this.shopBuyDatas_, www_mng.getResponseBody(), "shop_buy_data");
		Hashtable parts_data = new Hashtable();
		parts_data["ShopBuyData"] = this.shopBuyDatas_;
		// The panel is torn down and rebuilt from the new data while input is off.
		this.shopCoreStoneParts_.FinalizeParts();
		yield return base.StartCoroutine(this.shopCoreStoneParts_.InitializeParts(parts_data));
		Input.enable = true;
		// Sliding in is not awaited; input is already enabled at this point.
		base.StartCoroutine(this.shopCoreStoneParts_.slideIn(this.totalPayment_, this.limitPayment_));
		yield break;
	}

	public void webViewButtonCB(string url, string titleName)
	{
		// The close callback is rebound on every open, and the window only hides on close.
		this.webViewParts_.SetButtonCB_CloseButton(new MenuParts_WebViewWindow.ButtonCB(this.webViewCloseButtonCB));
		base.StartCoroutine(this.webViewParts_.AppearPopUp(url, titleName, false));
	}

	private void webViewCloseButtonCB()
	{
		base.StartCoroutine(this.webViewParts_.DisapperPopUp());
	}
}
