/*
 * Builds and runs the core stone purchase list. InitializeParts reads a ShopBuyData array from
 * args, saves it locally, and creates one tip per entry under the draggable container, each with
 * labels, a tweener and a button wrapper, kept in index-aligned lists. slideIn sets each button's
 * disabled colour by the payment cap and the holding cap, and starts a loop that refreshes each
 * entry's bonus tag every second. It then plays the staggered in tweens and shows the scroll bar.
 * Taps report the entry index through selectedCB_, and FinalizeParts stops the coroutines and
 * destroys the tips so the next InitializeParts starts empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Param;

public class MenuParts_ShopCoreStone : MenuPartsBase
{
    private Transform transform_;
    /// <summary>
    /// One tweener per tip, in creation order; slide plays them in this order.
    /// </summary>
    private List<MenuParts_Tweener> tweens_;
    private System.Action<int> selectedCB_;
    private System.Action<string,string> selectedWebViewCB_;
	private GameObject objCoreStoneListTipResource_;
	/// <summary>
	/// objCoreStoneList_, buttonCoreStoneList_ and tweens_ are filled in the same loop, so index i
	/// in each refers to shopBuyDatas_[i].
	/// </summary>
	private List<GameObject> objCoreStoneList_;
	private List<MenuParts_Button> buttonCoreStoneList_;
    private Transform draggable_;
    private UIGrid grid_;
	private UISprite[] scrollBarSprits_;
    private UIScrollView scrollView_;

	// 購入したコアストーン情報
	private ShopBuyData[] shopBuyDatas_;

	//-----------------------------
	//メッセージ取得用
	private TextMessage textMsg_;
	//-----------------------------

	//コアストーン購入画面にオファーボタン表示
	private Transform transNoahOfferButton_;
	private System.Action noahOfferButtonCB_;

    public override void Initialize()
    {
        // Setup runs once; later calls return here, so every later InitializeParts shares the
        // lookups and lists made below.
        if(isInit_)
        {
            return;
        }

        transform_ = base.transform;

        Transform transScrollView = transform_.Find("ScrollView");
        
        if (transScrollView != null) {
            scrollView_ = transScrollView.GetComponent<UIScrollView>();
        }
        
        // draggable_ is the parent of the created tips. Depending on the panel layout it is
        // ScrollView/Draggable or a plain Grid child; if neither exists, the GetComponent call
        // below throws.
        draggable_ = transform_.Find("ScrollView/Draggable");

        // ウィンドウタイプによって構造が違う
        if (draggable_ == null) { 
            draggable_ = transform_.Find("Grid");
        }
        
        // grid_ only supplies cellHeight for each tip's tween offset in InitializeParts.
        grid_ = draggable_.GetComponent<UIGrid>();

        Transform scrollBar = transform_.Find("ScrollBar");
        if(scrollBar != null)
        {
            // Kept so the bar can be hidden while the list slides and shown again at the end of
            // slideIn.
            scrollBarSprits_ = scrollBar.GetComponentsInChildren<UISprite>();
        }


        // リソースの名前
        objCoreStoneListTipResource_ = Resources.Load<GameObject>("Prefabs/GUI/Menu/Shop_Window_Tip");
        objCoreStoneList_ = new List<GameObject>();
        buttonCoreStoneList_ = new List<MenuParts_Button>();

        tweens_ = new List<MenuParts_Tweener>();

		//メッセージ取得用
		textMsg_ = TextMessage.Instance;

		//オファーボタンの表示
		transNoahOfferButton_ = transform_.FindChild("UI/NoahPass_Button");
		// The offer button is optional; when it is absent, SetNoahOfferButtonEnable does nothing.
		if( transNoahOfferButton_ != null )
		{
			Utility.setupButton(transNoahOfferButton_.gameObject, 
			                    true,
			                    eButtonTrigger.Click,
			                    this);
		}

        isInit_ = true;
    }

    public override IEnumerator InitializeParts(Hashtable args)
    {
        // Only the first call does any setup; this makes InitializeParts callable on every show.
        Initialize();

		//ScrollBarを非表示
		if (scrollBarSprits_ != null)
		{
			foreach (UISprite sprite in scrollBarSprits_)
			{
				sprite.enabled = false;
			}
		}


        // The lists are cleared without destroying anything; the previous tips are destroyed only
        // in FinalizeParts.
        tweens_.Clear();
		objCoreStoneList_.Clear();
		buttonCoreStoneList_.Clear();

		//購入したコアストーン情報取得
		shopBuyDatas_ = ((ShopBuyData[])args["ShopBuyData"]);

		//購入したコアストーン情報を保存
		LocalSaveData.Instance.saveShopItem(shopBuyDatas_);

		// args must hold a ShopBuyData[] under the key ShopBuyData; no check is made for a missing
		// entry.
		for (int i = 0; i < shopBuyDatas_.Length; i++)
		{
			GameObject objPlan = Instantiate(objCoreStoneListTipResource_) as GameObject;
			Utility.setParent(objPlan, draggable_, true);
			// The name is the entry index padded to two digits, e.g. 3 becomes 03; MyOnClick
			// parses it back to find the tapped entry.
			objPlan.name = i.ToString("D2");
			objCoreStoneList_.Add(objPlan);

			MenuParts_Tweener tween = objPlan.AddComponent<MenuParts_Tweener>();
			// Each row is offset down by its index times the cell height, e.g. with a cell height
			// of 100 the third tip (i = 2) gets -200.
			tween.setHeight(  grid_.cellHeight * -i);
			tween.reset("in");
            tweens_.Add(tween);

			//商品情報
			setProductInfo(objPlan, shopBuyDatas_[i]);
			// The tip prefab must contain BG/Button_01. Its wrapper lands at the same index that
			// slideIn uses to set the disabled colour.
			GameObject button = objPlan.transform.Find("BG/Button_01").gameObject;
			buttonCoreStoneList_.Add(button.AddComponent<MenuParts_Button>());
		}

        // Waits one frame so the new tips are in the hierarchy before the scroll view is reset.
        // The button setup on draggable_ below also comes after the loop, so it reaches each new
        // tip's button.
        yield return null;

        // NGUI3.5.6でスクロールビューの表示領域を押し出していたCropTextureが無効になる問題対策
        if (scrollView_ != null)
        {
            scrollView_.ResetPosition();
        }

        // 2016.06.25（※171） コアストーン画面で購入ボタンを押しても何も起こらない不具合対応 ->ボタンの再セットアップ追加
        Utility.setupButtonWithArgument(draggable_.gameObject,
                            true,
                            eButtonTrigger.Click,
                            this,
                            null);

        //2016.05.03 2ボタンあるので、取得してセットアップ
        Transform tACTButton = transform_.FindChild("UI/2Button");
        // UI/2Button must exist with Button1 and Button2 children; a missing child makes the
        // gameObject access throw.
        Utility.setupButton(tACTButton.FindChild("Button1").gameObject,
                            true,
                            eButtonTrigger.Click,this);

        Utility.setupButton(tACTButton.FindChild("Button2").gameObject,
                            true,
                            eButtonTrigger.Click,
                            this);
        yield break;
    }

	private void setProductInfo(GameObject obj, ShopBuyData data)
	{
		Transform transform = obj.transform.Find("BG");
		UILabel tempLabel01 = transform.Find("Label_01").GetComponent<UILabel>();
		UILabel tempLabel02 = transform.Find("Label_02").GetComponent<UILabel>();

        
		// Message 5020 gets the stone count and 5021 the price, each through castCtrlCode with
		// code 1. The price uses N0, so 12000 shows with group separators, such as 12,000 in many
		// cultures.
		tempLabel01.text = textMsg_.castCtrlCode(textMsg_.getMessage(5020), 1, data.num.ToString());
		tempLabel02.text = textMsg_.castCtrlCode(textMsg_.getMessage(5021), 1, data.price.ToString("N0"));
	}


	IEnumerator updateProductInfo()
	{
		UILabel[] bonusLabels = new UILabel[shopBuyDatas_.Length];
		GameObject[] bonusIcons = new GameObject[shopBuyDatas_.Length];
		int[] bonusStart = new int[shopBuyDatas_.Length];
		int[] bonusEnd = new int[shopBuyDatas_.Length];

		// Labels, icons and Unix stamps are looked up once. Start and end stay 0 for entries whose
		// avairable_count is not above 0, but the loop checks the count first and never relies on
		// them.
		for (int i = 0; i < shopBuyDatas_.Length; i++)
		{
			bonusLabels[i] = objCoreStoneList_[i].transform.Find("BG/Label_03").GetComponent<UILabel>();
			bonusIcons[i] = objCoreStoneList_[i].transform.Find("BG/Icon_limit").gameObject;
            if (shopBuyDatas_[i].avairable_count > 0)
			{
				// Stamps are converted to Unix time so they can be compared with WWWManager's
				// current time in the loop.
				bonusStart[i] = NetworkUtility.GetUnixTime(shopBuyDatas_[i].bonus_start_stamp);
				bonusEnd[i] = NetworkUtility.GetUnixTime(shopBuyDatas_[i].bonus_end_stamp);
			}
		}

		// Runs until stopped; FinalizeParts ends it through StopAllCoroutines.
		while (true)
		{
			int nowTime = WWWManager.Instance.getNowTime();
			
			for (int i = 0; i < shopBuyDatas_.Length; i++)
			{
				// A bonus shows only while the count is positive and now lies within start and end
				// inclusive. With start 1000 and end 2000 it shows at 1000 and at 2000 but not at
				// 2001.
				if (shopBuyDatas_[i].avairable_count > 0 && nowTime >= bonusStart[i] && nowTime <= bonusEnd[i])
				{
					bonusIcons[i].SetActive(true);				
					// bonus_type 1 and 2 each pick their own tag sprite; any other value falls to
					// the third.
					switch(shopBuyDatas_[i].bonus_type){
					        case 1:
							bonusIcons[i].GetComponent<UISprite>().spriteName = "limit_tag_02";
							break;
						case 2:
							bonusIcons[i].GetComponent<UISprite>().spriteName = "limit_tag";
							break;
						default:
							bonusIcons[i].GetComponent<UISprite>().spriteName = "limit_tag_03";
							break;
					}
					bonusLabels[i].enabled = true;
					bonusLabels[i].text = textMsg_.castCtrlCode(textMsg_.getMessage(5025), 1, shopBuyDatas_[i].bonus_corestone_num.ToString());
				}
				else
				{
					bonusIcons[i].SetActive(false);
					bonusLabels[i].enabled = false;
				}
			}
			// Rechecked every second, so a tag appears or vanishes within about a second of its
			// period bounds.
			yield return new WaitForSeconds(1.0f);
		}
	}
    
    private IEnumerator slide(string name)
    {
		Coroutine coroutine = null;
        
        // Starts each tween's play coroutine 0.0375 s after the previous one, giving a cascade;
        // with four tips the last starts at 0.1125 s.
        foreach (MenuParts_Tweener tween in tweens_)
        {
            coroutine = StartCoroutine(tween.play(name));
            yield return new WaitForSeconds(0.0375f);
        }
        
        // Only the last started coroutine is awaited. With no tips, coroutine stays null and this
        // waits a single frame.
        yield return coroutine;

    }


	public IEnumerator slideIn(int totalPayment, int limitPayment)
	{
		// Needs InitializeParts first, since buttonCoreStoneList_[i] must exist for every entry.
		for (int i = 0; i < shopBuyDatas_.Length; i++)
		{
			// An entry is flagged when buying it would push totalPayment past a positive
			// limitPayment, e.g. limit 10000, total 9500 and price 600 give 10100 and flag it. A
			// limit of 0 or less skips this check. It is also flagged when checkCoreStoneMaxOver
			// returns true for the stones plus bonus stones the entry grants.
			bool bOver = false;
			
			// 購入上限取得
			if( limitPayment > 0 &&
			    (totalPayment + shopBuyDatas_[i].price) > limitPayment )
			{
				// 上限越えてるため無効
				bOver = true;
			}
			
			// 所持上限取得
			if( GetServer_UserDataMng.checkCoreStoneMaxOver(shopBuyDatas_[i].num + shopBuyDatas_[i].bonus_corestone_num) )
			{
				bOver = true;
			}

			buttonCoreStoneList_[i].setDisabledColorAlways(bOver);
        }
		
		// The bonus updater is started without being awaited and keeps running beside the slide.
		StartCoroutine(updateProductInfo());
		yield return StartCoroutine(slide("in"));

		// Scroll bar sprites come back only after the slide has finished.
		if (scrollBarSprits_ != null)
		{
			foreach (UISprite sprite in scrollBarSprits_)
			{
				sprite.enabled = true;
			}
		}
	}

	public IEnumerator slideOut()
	{

		// ScrollBarを非表示
		if (scrollBarSprits_ != null)
		{
			foreach (UISprite sprite in scrollBarSprits_)
			{
				sprite.enabled = false;
			}
		}

		yield return StartCoroutine(slide("out"));
	}

	public override void FinalizeParts()
	{
        // Stops the bonus loop and any slide still running before the tips those coroutines use
        // are destroyed.
        StopAllCoroutines();
        
		foreach (GameObject obj in objCoreStoneList_)
		{
			// The tweeners and button wrappers were added to the tips, so they go with them;
			// clearing the lists keeps the indices aligned for the next InitializeParts.
			Destroy(obj);
		}
		
		objCoreStoneList_.Clear();
		buttonCoreStoneList_.Clear();
		tweens_.Clear();
	}

    public void setSelectedCB(System.Action<int> cb)
    {
        selectedCB_ = cb;
	}

    void MyOnClick(GameObject obj)
    {
        if (selectedCB_ == null) {
            return;
        }
        
        // obj is taken to be a tip's BG/Button_01, so parent.parent is the tip named in
        // InitializeParts; a tip named 03 passes 3. A name that is not a number makes int.Parse
        // throw.
        selectedCB_(int.Parse(obj.transform.parent.parent.name));
    }

	void OnClick_Button1(){
		// Button1 passes web view URL index 4 with message 1314, and Button2 passes index 3 with
		// message 1313; neither does anything until setSelectedWebViewCB has supplied a callback.
		if (selectedWebViewCB_ != null) {
			selectedWebViewCB_(GetServer_WebViewURLMng.GetWebViewURL(4),TextMessage.Instance.getMessage(1314));
		}
	}

	void OnClick_Button2(){
		if (selectedWebViewCB_ != null) {
			selectedWebViewCB_(GetServer_WebViewURLMng.GetWebViewURL(3),TextMessage.Instance.getMessage(1313));
		}
	}


	public void setSelectedWebViewCB(System.Action<string,string> cb)
	{
		selectedWebViewCB_ = cb;
	}

	// 2015.12.14
	// コアストーン購入ウィンドウにオファー導線を作成
	public void setNoahOfferButtonCB(System.Action cb)
	{
		noahOfferButtonCB_ = cb;
	}
	
	private void OnClick_NoahPass_Button()
	{
		// Does nothing until setNoahOfferButtonCB has supplied a callback.
		if (noahOfferButtonCB_ != null)
		{
			noahOfferButtonCB_();
		}
	}
	
	public void SetNoahOfferButtonEnable(bool draw)
	{
		if (transNoahOfferButton_ != null)
		{
			transNoahOfferButton_.gameObject.SetActive(draw);
		}
	}
}
