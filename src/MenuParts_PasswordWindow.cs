/*
 * Shows a password entry popup with one send button. Initialize caches the button, its label and
 * the text input under fixed child paths; InitializeParts hides the panel, disables its tweens and
 * wires the button. AppearPopUp and DisapperPopUp play the "in" and "out" tween groups with global
 * input blocked until they finish. A click only runs the callback set through SetButtonCB_Ok, and
 * the caller reads the typed text with GetPassStr.
 */
using System.Collections;

public class MenuParts_PasswordWindow : MenuPartsBase
{
	public delegate void ButtonCB();

	UnityEngine.Transform transform_;

	private ButtonCB buttonCB_Ok = null;

	private UITweener[] tweens_;
	private UITweener[] tweenFade_;

	private UnityEngine.GameObject buttonObject_;
	private UILabel labelButtonText_;

	private UIInput inputPass_;
	private UILabel  labelPass_;
	
	public override void Initialize()
	{
		// Repeat calls skip all lookups and the label rewrite.
		if(isInit_) return;

		///////////////////////////////////////////
		
		this.transform_ = base.transform;
		
		// BG_Sを表示する
		this.transform_.FindChild("pos/BG_S").gameObject.SetActive(true);

		this.buttonObject_     = this.transform_.FindChild("pos/BG_S/Button_01/Button1"            ).gameObject;
		this.labelButtonText_  = this.transform_.FindChild("pos/BG_S/Button_01/Button1/back_text").GetComponent<UILabel>();

		// Tweenを取得する
		this.tweens_ = NGUITweenUtility.GetTweeners(gameObject, string.Empty);

		// パスワード画面の表示
		UnityEngine.Transform Toption = transform_.Find ("pos/S_Password");
		Toption.gameObject.SetActive (true);

		this.inputPass_ = transform_.FindChild("pos/S_Password/Input").GetComponent<UIInput>();

		// オブジェクトについてるSimpleMessageDrawを破壊。
		UnityEngine.Object.DestroyImmediate(this.labelButtonText_.GetComponent<SimpleMessageDraw>());

		this.labelButtonText_.text = TextMessage.Instance.getMessage(1353); // 送る

		this.isInit_ = true;
	}

	public override IEnumerator InitializeParts(Hashtable args)
	{
		this.Initialize();
		
		gameObject.SetActive(false);
		for(int i = 0; i < tweens_.Length; ++i)
		{
			tweens_[i].enabled = false;
		}
		
		// Wiring sits outside the isInit_ guard, so every InitializeParts call sets the button up
		// again.
		Utility.setupButton(buttonObject_    , true, eButtonTrigger.Click, this);

		while(!Input.enable)
		{
			yield return 0;
		}
	}

	public IEnumerator AppearPopUp()
	{
		Input.enable = false;

		gameObject.SetActive(true);
		NGUITweenUtility.Play(tweens_, "in");
		while(NGUITweenUtility.IsPlaying(tweens_, "in"))
		{
			yield return null;
		}
		
		Input.enable = true;
	}
	
	public IEnumerator DisapperPopUp()
	{
		// Input is blocked before the out-tween so no clicks reach the closing panel.
		Input.enable = false;

		NGUITweenUtility.Play(tweens_, "out");
		while(NGUITweenUtility.IsPlaying(tweens_, "out"))
		{
			yield return null;
		}
		
		gameObject.SetActive(false);
		
		Input.enable = true;
	}

	// 取得するのはこれだけ
	public string GetPassStr()
	{
		// Returns the input's raw value without trimming or checks.
		return inputPass_.value;
	}

	private void OnClick_Button1()
	{
		// With no callback set, the click does nothing.
		if(buttonCB_Ok != null)
		{
			buttonCB_Ok();
		}
	}

	// ボタンの挙動を変更
	public void SetButtonCB_Ok(ButtonCB method)
	{
		buttonCB_Ok = method;
	}

	public override void FinalizeParts()
	{		
		for(int i = 0; i < tweens_.Length; i++)
		{
			tweens_[i].ResetToBeginning();
			// Rewound and disabled so the next "in" play starts from its first frame.
			tweens_[i].enabled = false;
		}
		gameObject.SetActive(false);
	}

}
