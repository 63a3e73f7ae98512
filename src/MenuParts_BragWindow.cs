/*
 * Drives a modal message window with one, two or three buttons. Initialize caches the child labels
 * and the six button objects in enum order, SetWindowMainText fills either the plain or the titled
 * text, and AppearWindow and DisapperWindow play the "in" and "out" tweens while Input.enable is
 * held false. A click is matched against the cached buttons to set selectedButton_ and is passed
 * to the callback from SetButtonCB; when auto-close was requested, the window also closes itself.
 * BragWindowRoutine chains these steps and then waits until isWindowPopUp_ turns false, which only
 * DisapperWindow and InitializePartsNoCoroutine do.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MenuParts_BragWindow : MenuPartsBase
{
	private Transform transform_;				// キャッシュ化用.
	private ButtonCB buttonCB;
	private UITweener[] tweens_ = null;			// ウインドウ全体演出用.
	private GameObject	objFade_ = null;		// フェード用オブジェクト.
	private UITweener[] tweenFade_ = null;	// フェード演出用

	private UILabel labelWindowMainText_;
	private UILabel titleText_;
	private UILabel titledMainText_;

	private UILabel[] labelButton_;		// ボタンのテキスト.
	private GameObject[] buttonObject_;		// ボタン実体のオブジェクト.
	private GameObject obj_root_1Btn_;		// 1ボタン切り替え用のroot
	private GameObject obj_root_2Btn_;		// 2ボタン切り替え用のroot
	private GameObject obj_root_3Btn_;		// 3ボタン切り替え用のroot

	/// <summary>
	/// Set to the caller's value only by AppearWindow(bool); the other appear paths clear it, so a
	/// click closes the window only when that overload asked for it.
	/// </summary>
	private bool bAutoClose_ = false;		// ボタンを押下したら自動で閉じるか.

	public enum eCommonWindowButtonType
	{
		Button_Ok = 0,

		Button_Yes,
		Button_No,

		Button_Left,
		Button_Center,
		Button_Right,

		Button_Max
	};

	public bool isWindowPopUp_
	{
		get; private set;
	}

	/// <summary>
	/// Button_Max means no button has been chosen; AppearWindow resets it to that value before each
	/// showing.
	/// </summary>
	public eCommonWindowButtonType selectedButton_ { get; private set; }

	// 初期化.
	public override void Initialize()
	{
		// Runs once; later calls return at once because isInit_ is set at the very end.
		if (isInit_) return;

		transform_ = gameObject.transform;

		objFade_ = transform_.FindChild("Screen_Fade").gameObject;

		buttonObject_ = new GameObject[(int)eCommonWindowButtonType.Button_Max];

		//tweener
		tweens_ = NGUITweenUtility.GetTweeners( this.gameObject, string.Empty );

		// オブジェクト.
		string[] buttonname = {
			"common_window/1Button/Button1",
			"common_window/2Button/Button1",
			"common_window/2Button/Button2",
			"common_window/3Button/Button1",
			"common_window/3Button/Button2",
			"common_window/3Button/Button3"
		};

		// The path order matches the enum: index 0 is Button_Ok on the one-button root, 1 and 2
		// are Yes and No on the two-button root, and 3 to 5 are Left, Center and Right on the
		// three-button root. MyOnClick depends on this order.
		for(int i = 0; i < (int)eCommonWindowButtonType.Button_Max; i++)
		{
			buttonObject_[i] = transform_.FindChild(buttonname[i]).gameObject;
		}

		Transform warpTextObject = transform_.FindChild("common_window/text_label/");
		labelButton_ = new UILabel[6];
		if( warpTextObject != null)
		{
			 labelWindowMainText_= transform_.FindChild("common_window/text_label/").GetComponent<UILabel>();
		}

		// The titled layout is optional; when present its container is switched on, but both of
		// its labels start disabled until SetWindowMainText chooses it.
		Transform warpTitleTextObject = transform_.FindChild("common_window/with_Title/");
		if( warpTitleTextObject != null)
		{
			warpTitleTextObject.gameObject.SetActive(true);
			titleText_= warpTitleTextObject.FindChild("Title_label").GetComponent<UILabel>();
			titledMainText_ = warpTitleTextObject.FindChild("text_label").GetComponent<UILabel>();

			titleText_.enabled = false;
			titledMainText_.enabled = false;
		}

		// Each button's caption is its child back_text label, stored at the same index as the
		// button.
		for(int i = 0; i < (int)eCommonWindowButtonType.Button_Max; i++)
		{
			labelButton_[i] = buttonObject_[i].transform.FindChild("back_text").GetComponent<UILabel>();
		}

		// ボタン切り替えオブジェクト取得
		obj_root_1Btn_ = transform_.FindChild("common_window/1Button").gameObject;
		obj_root_2Btn_ = transform_.FindChild("common_window/2Button").gameObject;
		obj_root_3Btn_ = transform_.FindChild("common_window/3Button").gameObject;

		Utility.setupButtonWithArgument(transform_.FindChild("common_window/1Button/Button1").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButtonWithArgument(transform_.FindChild("common_window/2Button/Button1").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButtonWithArgument(transform_.FindChild("common_window/2Button/Button2").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButtonWithArgument(transform_.FindChild("common_window/3Button/Button1").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButtonWithArgument(transform_.FindChild("common_window/3Button/Button2").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButtonWithArgument(transform_.FindChild("common_window/3Button/Button3").gameObject, true, eButtonTrigger.Click, this);

		// ボタン.
		SetButtonText(eCommonWindowButtonType.Button_Ok, "OK");

		isInit_ = true;
	}


	/// <summary>
	/// Synchronous reset: it makes sure Initialize has run, marks the window closed, hides it and
	/// disables every tweener so nothing plays until Play is called. args is not read.
	/// </summary>
	public void InitializePartsNoCoroutine( Hashtable args )
	{
		Initialize();

		isWindowPopUp_ = false;

		this.gameObject.SetActive( false );

		//tweener
		for (int i = 0; i < tweens_.Length; ++i)
		{
			tweens_[i].enabled = false;
		}
	}

    public IEnumerator BragWindowRoutine( string bragText)
	{
		InitializePartsNoCoroutine( null );

		gameObject.SetActive( true );

		SetWindowMainText(bragText);

		// AppearWindow(true) turns on auto-close, so the first button click starts DisapperWindow.
		// The end of that coroutine clears isWindowPopUp_, which lets the loop below finish.
		yield return StartCoroutine( AppearWindow( true ) );

		while (isWindowPopUp_)
		{
            yield return null;
		}
    }

	/// <summary>
	/// Full appearance with the fade object and the window collider on. Input stays blocked until
	/// the "in" tweens finish, and the selection and auto-close flag are reset for this showing.
	/// </summary>
	public IEnumerator AppearWindow()
	{
		Sound.Instance.playSe(eSe.s_se5);

		selectedButton_ = eCommonWindowButtonType.Button_Max;
		bAutoClose_ = false;
		isWindowPopUp_ = true;

		Input.enable = false;

		gameObject.SetActive(true);
		objFade_.SetActive( true );
		collider.enabled = true;
		NGUITweenUtility.Play( tweens_, "in" );
		while (NGUITweenUtility.IsPlaying( tweens_, "in" ))
		{
			yield return null;
		}

		Input.enable = true;
	}

	/// <summary>
	/// Works like AppearWindow but hides the fade object and lets the caller choose the tween group
	/// and collider state. It does not reset selectedButton_, so the previous choice stays readable
	/// until a click replaces it.
	/// </summary>
	public IEnumerator AppearWindowNoFade(string tweenName = "in", bool bCollider = true)
	{
		Sound.Instance.playSe(eSe.s_se5);

		bAutoClose_ = false;
		isWindowPopUp_ = true;

		Input.enable = false;

		gameObject.SetActive(true);
		objFade_.SetActive(false);
		collider.enabled = bCollider;
		NGUITweenUtility.Play(tweens_, tweenName);
		while (NGUITweenUtility.IsPlaying(tweens_, tweenName))
		{
			yield return null;
		}

		Input.enable = true;
	}

	public IEnumerator AppearWindow(bool bAutoClose)
	{
		this.gameObject.SetActive(true);
		// StartCoroutine runs AppearWindow() immediately up to its first yield, and that part
		// clears bAutoClose_. Setting the flag after this call is what lets the requested value
		// survive.
		Coroutine coroutine = StartCoroutine(AppearWindow());

		isWindowPopUp_ = true;
		bAutoClose_ = bAutoClose;
		// With auto-close, no callback is kept, so a click only records selectedButton_ and closes
		// the window.
		if (bAutoClose_)
		{
			buttonCB = null;
		}
		yield return coroutine;
	}

	// アニメーションつきでウインドウを閉じる
    public IEnumerator DisapperWindow(string tweenName = "out")
	{
		// If the window is already hidden, this returns without playing tweens and leaves
		// isWindowPopUp_ and Input.enable unchanged.
		if(gameObject.activeSelf == false)yield break;

		// 入力無効.
		Input.enable = false;
	
		NGUITweenUtility.Play( tweens_, tweenName );
		while (NGUITweenUtility.IsPlaying( tweens_, tweenName ))
		{
			yield return null;
		}

		// This is cleared only after the tweens end, so the wait in BragWindowRoutine lasts
		// through the whole close animation.
		isWindowPopUp_ = false;
		gameObject.SetActive(false);
		// 入力有効.
		Input.enable = true;
	}

	// ウインドウ上部のテキストをセットする
	public virtual void SetWindowMainText( string text , string title ="")
	{
		// All three labels are hidden first. An empty title then shows only the plain label with
		// the text, while any other title shows the titled pair. For example, title "" puts the
		// text in labelWindowMainText_, and title "Info" puts it in titledMainText_.
		if(titleText_ != null)titleText_.enabled = false;
		if( titledMainText_ != null)titledMainText_.enabled = false;
		if( labelWindowMainText_ != null)labelWindowMainText_.enabled = false;

		if(title == string.Empty)
		{
			if(titleText_ != null)titleText_.enabled = false;
			if( titledMainText_ != null)titledMainText_.enabled = false;
			labelWindowMainText_.enabled = true;
			if(labelWindowMainText_ != null)labelWindowMainText_.text = text;
		}else
		{
			labelWindowMainText_.enabled = false;
			if(titleText_ != null)
			{
				titleText_.enabled = true;
				titleText_.text = title;
			}
			if(titledMainText_ != null)
			{
				titledMainText_.enabled = true;
				titledMainText_.text = text;
			}
		}
	}

	// ボタンテキストをセットする.
	public virtual void SetButtonText( eCommonWindowButtonType button_type, string text )
	{
		// The object is activated while the label is written and deactivated afterwards, so the
		// window is always left inactive, including at the end of Initialize. button_type indexes
		// labelButton_ directly by its enum value.
		gameObject.SetActive(true);
		if (labelButton_ != null && labelButton_.Length > 0)
		{
			labelButton_[(int)button_type].text = text;
		}

		gameObject.SetActive(false);
	}

	// ボタン押下.
	private void MyOnClick( GameObject arg )
	{
		// Finds the clicked object's index in buttonObject_ and casts it to the enum; for example,
		// the second button of the two-button root gives index 2, which is Button_No. The callback
		// runs only when one is set.
		for (int i = 0; i < (int)eCommonWindowButtonType.Button_Max; i++)
		{
			if (buttonObject_[i] == arg)
			{
				selectedButton_ = (eCommonWindowButtonType)i;
				if( buttonCB != null )
				{
					Debug.Log( selectedButton_);
					buttonCB( selectedButton_ );
					break;
				}
			}
		}

		// Auto-close plays the click sound and starts the close coroutine without waiting for it
		// to finish.
		if (bAutoClose_)
		{
			// 効果音再生.
			Sound.Instance.playSe(eSe.c_se1);
			StartCoroutine(DisapperWindow());
		}
	}

	//Call back 
	public delegate void ButtonCB(eCommonWindowButtonType button_type);

	//===============================================
	/// <summary>
	/// ボタンを押したときのCallBackを設定する
	/// </summary>
    //===============================================
	public void SetButtonCB(ButtonCB method)
	{
		this.buttonCB = method;
	}

	// 1ボタンパターン差し替え
	public void ChangePatten_1Button( string spriteName = "common_button_02" )
	{
		// The given sprite name becomes the normal sprite of the single button; then the
		// one-button root is shown and the other two roots are hidden.
		obj_root_1Btn_.transform.Find("Button1").GetComponent<UIButton>().normalSprite = spriteName;

		obj_root_1Btn_.SetActive( true );
		obj_root_2Btn_.SetActive( false );
		obj_root_3Btn_.SetActive( false );
	}

	// 2ボタンパターン差し替え
	public void ChangePatten_2Button()
	{
		obj_root_1Btn_.SetActive( false );
		obj_root_2Btn_.SetActive( true );
		obj_root_3Btn_.SetActive( false );
	}

	// 3ボタンパターン差し替え
	public void ChangePatten_3Button()
	{
		obj_root_1Btn_.SetActive( false );
		obj_root_2Btn_.SetActive( false );
		obj_root_3Btn_.SetActive( true );
	}

	// ----------------------------------------------------------------------
	// 終了処理.
	public override void FinalizeParts()
	{
		// Rewinds every tweener to its start and disables it, then hides the window, so the next
		// Play begins from the first frame.
		for (int i = 0; i < tweens_.Length; ++i)
		{
			tweens_[i].ResetToBeginning();
			tweens_[i].enabled = false;
		}
		this.gameObject.SetActive(false);
	}
}
