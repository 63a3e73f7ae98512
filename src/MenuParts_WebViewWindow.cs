/*
 * Shows a popup window that hosts an embedded web view. Initialize runs once, finds the window's
 * children, creates a sibling WebViewObject and converts a fixed UI rectangle into screen margins
 * for it. AppearPopUp loads the URL hidden, plays the "in" tween with input blocked, then reveals
 * the page once loading ends; DisapperPopUp hides it, plays "out" and tears the web view down. The
 * close button runs an optional callback and, in auto-close mode, closes the popup itself.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_WebViewWindow : MenuPartsBase {

	private Transform transform_;

	private ButtonCB buttonCB_CloseButton = null;
	
	UITweener[] tweens_;
	
	
	private GameObject buttonObject_;
	private UILabel labelButtonText_;
	private UILabel labelTitleText_;

	private WebViewObject webViewObject_;

	private Vector3 leftTop_;
	private Vector3 rightBottom_;

	private bool bAutoClose_ = false;

	private GameObject loadingIcon_;

	/// Initialize.
	public override void Initialize()
	{
		if (isInit_) {
			return;
		}

		transform_ = base.transform;

		buttonObject_ = transform_.FindChild ("common_window/Close_Button").gameObject;
		labelButtonText_ = transform_.FindChild("common_window/Close_Button/back_text").GetComponent<UILabel>();
		labelButtonText_.text = TextMessage.Instance.getMessage( 1330 );

		labelTitleText_  = transform_.FindChild ("common_window/Window_Title/Title_text").GetComponent<UILabel>();
		loadingIcon_ = transform_.Find("common_window/Loading_Icon").gameObject;
		tweens_ = NGUITweenUtility.GetTweeners(base.gameObject);

		DestroyImmediate (labelTitleText_.GetComponent<SimpleMessageDraw>());
		DestroyImmediate (labelButtonText_.GetComponent<SimpleMessageDraw>());
		// The button's final text is message 1366, set after the SimpleMessageDraw components are
		// removed.
		labelButtonText_.text = TextMessage.Instance.getMessage( 1366 );

		// The web view lives on a separate GameObject under this window's parent rather than under
		// the window itself.
		GameObject obj = new GameObject("webViewObject_HomeMenu");
		obj.transform.parent = base.transform.parent;

		webViewObject_ = obj.AddComponent<WebViewObject>();

		// Get表示位置
		Transform uiRoot = GameObject.Find("UI Root").transform;

		int offsetTop = NGUIUtilScalableUIRoot.offsetTop();
		float left = -220.0f;
		float right = 220.0f;
		float top = 282 + offsetTop;
		float bottom = -332 - offsetTop;
		leftTop_ = uiRoot.TransformPoint(left, top, 0.0f);
		rightBottom_ = uiRoot.TransformPoint(right, bottom, 0.0f);

		Camera cam = GameObject.FindWithTag("Camera_FrontUI").camera;
		leftTop_ = cam.WorldToScreenPoint(leftTop_);
		rightBottom_ = cam.WorldToScreenPoint(rightBottom_);
		// Screen points have a bottom-left origin; flipping y and x turns them into top and right
		// margins, e.g. Screen.width 1080 and a right edge at x 900 give a right margin of 180.
		// rightBottom_.y is kept as is, which already equals the distance from the bottom.
		leftTop_.y = Screen.height - leftTop_.y;
		rightBottom_.x = Screen.width - rightBottom_.x;

		isInit_ = true;
	}

	/// Initialize the parts.
	public override IEnumerator InitializeParts( Hashtable args )
	{

		Initialize ();

		gameObject.SetActive( false );
		
		for( int i = 0; i < tweens_.Length; ++i )
		{
			tweens_[i].enabled = false;
		}
		
		Utility.setupButton( buttonObject_, true, eButtonTrigger.Click, this );
		
		while( !Input.enable ){ yield return 0; }
	}

	public IEnumerator AppearPopUp(string url, string titleText, bool bAutoClose = false)
	{
		Sound.Instance.playSe (eSe.s_se5);

		bAutoClose_ = bAutoClose;
		// In auto-close mode any callback set earlier is dropped, so one must be set after this
		// call to run on close.
		if (bAutoClose_) {
			buttonCB_CloseButton = null;
		}

		Input.enable = false;

		if (!string.IsNullOrEmpty (url)) {
			loadingIcon_.SetActive (true);

			webViewObject_.Init (
				(msg) => {
				Debug.Log(string.Format("CallFromJS[{0}]", msg));
			}
			);
			webViewObject_.SetVisibility(false);
			webViewObject_.SetMargins((int)leftTop_.x, (int)leftTop_.y, (int)rightBottom_.x, (int)rightBottom_.y);
			webViewObject_.LoadURL(url);
		}

		labelTitleText_.text = titleText;
		gameObject.SetActive( true );
		NGUITweenUtility.Play( tweens_, "in" );

		while( NGUITweenUtility.IsPlaying( tweens_, "in" ) )
		{
			yield return null;
		}

		Input.enable = true;
		if (!string.IsNullOrEmpty (url)) {
			StartCoroutine (hideLoadIcon ());
		}
	}

	private IEnumerator hideLoadIcon()
	{
		// Polls every frame until the web view leaves the ING result state, then swaps the loading
		// icon for the page.
		while( webViewObject_.GetResult() == WebViewObject.eResult.ING)
		{
			yield return null;
		}

		loadingIcon_.SetActive (false);
		webViewObject_.SetVisibility(true);
	}
	
	public IEnumerator DisapperPopUp()
	{
		Input.enable = false;
		webViewObject_.SetVisibility(false);
		NGUITweenUtility.Play( tweens_, "out" );
		while( NGUITweenUtility.IsPlaying( tweens_, "out" ) ){ yield return null; }
		webViewObject_.SendMessage("OnDestroy");
		gameObject.SetActive( false );
		Input.enable = true;
	}

	private void OnClick_Close_Button()
	{
		// Stops pending coroutines such as hideLoadIcon so the page is not shown again once
		// closing starts.
		StopAllCoroutines();
		if (buttonCB_CloseButton != null) {
			buttonCB_CloseButton();
		}
		if( bAutoClose_ ){
			Sound.Instance.playSe( eSe.c_se1 );
			StartCoroutine( DisapperPopUp() );
		}
	}
	
	public void SetButtonCB_CloseButton( ButtonCB method )
	{
		buttonCB_CloseButton = method;
	}

	public override void FinalizeParts()
	{
		for( int i = 0; i < tweens_.Length; ++i )
		{
			tweens_[i].ResetToBeginning();
			tweens_[i].enabled = false;
		}
		gameObject.SetActive( false );
	}

	public delegate void ButtonCB();
}
