/*
 * Shows a code-entry pop-up for data take-over, with two text inputs that GetCodeStr and
 * GetPassStr read. Clicks on the back and send buttons are forwarded to callbacks set by the
 * caller. Initialize finds the button and the inputs, trying a second path when the first one is
 * missing, and relabels the button with message 1358. InitializeParts then hides the window and
 * wires the button. AppearPopUp clears both inputs every time it opens, and both pop-up coroutines
 * keep Input.enable off while their tween plays.
 */
using System;
using System.Collections;
using UnityEngine;

// =============================================================================
// データ引き継ぎウィンドウ [コード入力]
// =============================================================================
public class MenuParts_TakeOverInWindow : MenuPartsBase
{
	public delegate void	ButtonCB();

	private	Transform		transform_ = null;
	
	// ボタンコールバック
	private	ButtonCB		buttonCB_Ok = null;
	private	ButtonCB		buttonCB_Back = null;

	// オブジェクトパーツ
	private	UITweener[]		tweens_;

	private	GameObject		buttonObject_;
	private	UILabel			labelButtonText_;

	private UIInput			InputPass_ = null;
	private UIInput			InputCode_ = null;

	//--------------------------------------------------------------------
	// 初期化
	//--------------------------------------------------------------------
	public override void Initialize()
	{
		if( isInit_ ) return;

		transform_ = this.transform;

		transform_.FindChild("pos/BG_M").gameObject.SetActive(true);
		// The button is looked up under Button_02/Button2 first. If that is missing, the
		// 2Button_01 root is used instead, and back_text below follows the same fallback.
		Transform buttonBase = transform_.FindChild("pos/BG_M/Button_02/Button2");
		if( buttonBase == null )
		{
			buttonBase = transform_.FindChild("pos/BG_M/2Button_01");
		}
		buttonObject_			= buttonBase.gameObject;
		
		Transform backText = transform_.FindChild("pos/BG_M/Button_02/Button2/back_text");
		if( backText == null )
		{
			backText = transform_.FindChild("pos/BG_M/2Button_01/Button2/back_text");
		}
		labelButtonText_		= backText.GetComponent<UILabel>();

		tweens_ = NGUITweenUtility.GetTweeners( this.gameObject, "" );

		transform_.FindChild("pos/M_TOCode_Input").gameObject.SetActive(true);
		// Input_02 holds the password and Input_01 the code, matching GetPassStr and GetCodeStr.
		InputPass_				= transform_.FindChild("pos/M_TOCode_Input/Code/Input_02").GetComponent<UIInput>();
		InputCode_				= transform_.FindChild("pos/M_TOCode_Input/Code/Input_01").GetComponent<UIInput>();

		// The SimpleMessageDraw component is destroyed immediately, in the same frame, before the
		// label text is set from message 1358.
		UnityEngine.Object.DestroyImmediate( labelButtonText_.GetComponent<SimpleMessageDraw>() );
		labelButtonText_.text = TextMessage.Instance.getMessage( 1358 );

		isInit_ = true;
	}

	//-----------------------------
	// 初期化(クラス時)
	//-----------------------------
	public override IEnumerator InitializeParts( Hashtable args )
	{
		Initialize();
		this.gameObject.SetActive(false);
		for( int i = 0; i < tweens_.Length; i++ )
		{
			tweens_[i].enabled = false;
		}

		// The button is wired here and not in Initialize, so calling Initialize alone leaves it
		// without click handling.
		Utility.setupButton( buttonObject_, true, eButtonTrigger.Click, this );

		while( !Input.enable )
		{
			yield return 0;
		}
	}

	public IEnumerator AppearPopUp( string tweenName = "in" )
	{
		Input.enable = false;
		this.gameObject.SetActive(true);

		// Both inputs are emptied on every appearance, so the getters return empty strings until
		// the user types something new.
		InputPass_.value = string.Empty;
		InputCode_.value = string.Empty;		// タイミングよくここでリセットする
		
		NGUITweenUtility.Play( tweens_, tweenName );

		while( NGUITweenUtility.IsPlaying( tweens_, tweenName ) )
		{
			yield return null;
		}
		Input.enable = true;
	}

	public IEnumerator DisapperPopUp( string tweenName = "out" )
	{
		Input.enable = false;
		NGUITweenUtility.Play( tweens_, tweenName );
		while( NGUITweenUtility.IsPlaying( tweens_, tweenName ) )
		{
			yield return null;
		}
		this.gameObject.SetActive(false);
		Input.enable = true;
	}

	/// <summary>
	/// パスワード文字列取得
	/// </summary>
	public string GetPassStr() 
	{
		// Returns the field's current value as typed, with no trimming or checks.
		return InputPass_.value;
	}

	/// <summary>
	/// コード文字列取得
	/// </summary>
	public string GetCodeStr()
	{
		return InputCode_.value;
	}
	

	// もどるのボタン
	void OnClick_Button1()
	{
		// Back only forwards to the callback, which is responsible for closing the window.
		if( buttonCB_Back != null ) buttonCB_Back();
	}
	
	//-----------------------------
	// ボタンコールバック
	//-----------------------------
	public void SetButtonCB_Back( ButtonCB method )			{ buttonCB_Back = method; }
	
	// おくるのボタン
	void OnClick_Button2()
	{
		// Send forwards to the callback, which typically reads GetCodeStr and GetPassStr.
		if( buttonCB_Ok != null ) buttonCB_Ok();
	}

	//-----------------------------
	// ボタンコールバック
	//-----------------------------
	public void SetButtonCB_Ok( ButtonCB method )				{ buttonCB_Ok = method; }

	//-----------------------------
	// 終了(クラス時)
	//-----------------------------
	public override void FinalizeParts()
	{
		// アニメーションは初期位置
		for( int a=0; a<tweens_.Length; a++ )
		{
			tweens_[a].ResetToBeginning();
			tweens_[a].enabled = false;
		}

		this.gameObject.SetActive(false);
	}
}
