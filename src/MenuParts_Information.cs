/*
 * Shows an information popup with an embedded web view placed over a fixed rectangle of the UI.
 * Initialize runs once: it creates the WebViewObject and turns the popup's UI-space box into
 * screen margins. AppearInformationPopUp needs those margins and objects. It plays the "in" tween
 * with input blocked, then sets up the web view, loads the URL and starts hideLoadIcon.
 * hideLoadIcon keeps the view hidden behind the loading icon until a load result arrives. The OK
 * button cancels any running coroutines, starts the disappear coroutine and calls the optional
 * back callback.
 */
using System.Collections;
using UnityEngine;

public class MenuParts_Information : MenuPartsBase
{

	public delegate void ButtonCB();

    private ButtonCB buttonCB_Back;

    private UITweener[] tweens_ = null;

    private WebViewObject webViewObject_;
    private Vector3 leftTop_;
    private Vector3 rightBottom_;

    // ロードアイコン
    private GameObject loadingIcon_;

    //-----------------------------------------------------
	//  初期化処理
	//-----------------------------------------------------
    public override void Initialize()
    {
        // Repeat calls, such as the one from InitializeParts, return here, so only one web view
        // object is ever created by this component.
        if (isInit_ == true)
        {
            return;
        }
        tweens_ = NGUITweenUtility.GetTweeners(gameObject);
        loadingIcon_ = transform.Find("Infomation/Loading_Icon").gameObject;

        // webビューの初期化など
        GameObject webView = new GameObject("webViewObject");
        // Because it is a sibling rather than a child, the web view object stays active when this
        // popup's GameObject is deactivated.
        webView.transform.parent = this.transform.parent;
        webViewObject_ = webView.AddComponent<WebViewObject>();
        webViewObject_.SetVisibility(false);

        Transform root = GameObject.Find("UI Root").transform;
        int offsetTop = NGUIUtilScalableUIRoot.offsetTop();
        Vector2 center = new Vector2(0f, 15f);
        Vector2 size = new Vector2(440, 562);

        // Worked example with offsetTop 0: left -220, right 220, top 281+15=296, bottom
        // -281+15=-266 in UI root space. A nonzero offsetTop moves the top up and the bottom down
        // by that amount.
        float left = size.x * -0.5f + center.x;
        float right = size.x * 0.5f + center.x;
        float top = size.y * 0.5f + center.y + offsetTop;
        float bottom = size.y * -0.5f + center.y - offsetTop;

        leftTop_ = root.TransformPoint(left, top, 0f);
        rightBottom_ = root.TransformPoint(right, bottom, 0f);

        Camera cam = GameObject.FindWithTag("Camera_FrontUI").GetComponent<Camera>();
        // Screen points have their origin at the bottom-left, with y growing upward.
        leftTop_ = cam.WorldToScreenPoint(leftTop_);
        rightBottom_ = cam.WorldToScreenPoint(rightBottom_);

        // Turns the two corners into margin distances: leftTop_.y becomes the distance from the
        // screen's top and rightBottom_.x the distance from its right edge. leftTop_.x and
        // rightBottom_.y already measure from the left and bottom, which gives the left, top,
        // right, bottom order passed to SetMargins.
        leftTop_.y = Screen.height - leftTop_.y;
        rightBottom_.x = Screen.width - rightBottom_.x;

        isInit_ = true;
    }

    //-----------------------------------------------------
	//  Partsの生成（起動時）
	//-----------------------------------------------------
    public override IEnumerator InitializeParts(Hashtable args)
    {
        Initialize();

        Utility.setupButton(gameObject, true, eButtonTrigger.Click, this);

        FinalizeParts();
        yield break;
    }

    //-----------------------------------------------------
	// 情報ポップアップを表示
	//-----------------------------------------------------
    public IEnumerator AppearInformationPopUp(string url = null)
    {
        Sound.Instance.playSe(eSe.s_se5, false, 1f);

        gameObject.SetActive(true);

        loadingIcon_.SetActive(true);

        NGUITweenUtility.Play(tweens_, "in");
        // Input is blocked only while the "in" tween is playing.
        Input.enable = false;
        while (NGUITweenUtility.IsPlaying(tweens_, "in"))
        {
            yield return null;
        }
        Input.enable = true;

        if (url == null)
        {
            // When no URL is passed, the popup falls back to a fixed entry of the URL manager.
            url = GetServer_WebViewURLMng.GetWebViewURL(7);
        }

        // The callback passed to Init only logs whatever message the page sends back.
        webViewObject_.Init(
            (string msg) =>
            {
                Debug.Log(string.Format("CallFromJS[{0}]", msg));
            }
        );
        // The view stays hidden until hideLoadIcon sees a load result, so only the loading icon
        // shows in the meantime.
        webViewObject_.SetVisibility(false);
        webViewObject_.SetMargins((int)leftTop_.x, (int)leftTop_.y, (int)rightBottom_.x, (int)rightBottom_.y);
        webViewObject_.LoadURL(url);
        StartCoroutine(hideLoadIcon());

        // 情報を更新表示する仕様だが、表示した直後に最新として記憶する仕様なためnewの表示をくるstart_JA
        LocalSaveData.Instance.seenInformationDay_ = Utility.unixTimeToDateTime_Japan(WWWManager.lastServerTime).Day;
        LocalSaveData.Instance.save();
    }

    /// <summary>
    /// ローダーアニメを止める
    /// </summary>
    /// <returns></returns>
    private IEnumerator hideLoadIcon()
    {
        // Polls once per frame. If the result never leaves NONE, the icon stays up and the view
        // stays hidden until StopAllCoroutines in OnClick_OK_Button ends this loop.
        while (webViewObject_.GetResult() == WebViewObject.eResult.NONE)
        {
            yield return null;
        }
        loadingIcon_.SetActive(false);
        webViewObject_.SetVisibility(true);
    }

    //-----------------------------------------------------
	// 情報ポップアップを非表示
	//-----------------------------------------------------
    public IEnumerator DisapperInformationPopUp()
    {
        webViewObject_.SetVisibility(false);

        NGUITweenUtility.Play(tweens_, "out");
        Input.enable = false;
        while (NGUITweenUtility.IsPlaying(tweens_, "out"))
        {
            yield return null;
        }
        Input.enable = true;
        // The web view gets an OnDestroy message after the "out" tween. The next appear calls Init
        // on it again before loading.
        webViewObject_.SendMessage("OnDestroy");

        gameObject.SetActive(false);
    }

    public void OnClick_OK_Button()
    {
        // Stops a pending hideLoadIcon, or an appear still waiting on its tween, so the view
        // cannot become visible after closing. The callback runs at once, before the "out" tween
        // ends.
        StopAllCoroutines();
        StartCoroutine(DisapperInformationPopUp());
        if (buttonCB_Back != null)
        {
            buttonCB_Back();
        }
    }

    public void SetButtonCB_BackButton(ButtonCB method)
    {
        buttonCB_Back = method;
    }

    //-----------------------------------------------------
	//  終了処理
	//-----------------------------------------------------
    public override void FinalizeParts()
    {
        // Resetting and disabling each tween makes the next Play start from the beginning.
        foreach (UITweener tween in tweens_)
        {
            tween.ResetToBeginning();
            tween.enabled = false;
        }
        gameObject.SetActive(false);
    }
}
