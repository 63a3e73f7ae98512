/*
 * Shows the take-over password and code issued elsewhere, and forwards clicks on its two buttons
 * to an OK callback and a copy callback. Initialize enables the two-button layout, hides the
 * single-button one, and finds the two display labels. It also relabels the buttons with messages
 * 1358 and 1388. InitializeParts hides the window and wires the buttons. AppearPopUp writes the
 * given strings before the "in" tween starts, and Input.enable stays off during each tween.
 */
using System;
using System.Collections;
using UnityEngine;

// =============================================================================
// データ引き継ぎウィンドウ [コード出力]
// =============================================================================
public class MenuParts_TakeOverOutWindow : MenuPartsBase
{
	public delegate void	ButtonCB();

	private	Transform		transform_ = null;
	
	// ボタンコールバック
	private	ButtonCB		buttonCB_Ok = null;
	private	ButtonCB		buttonCB_Copy = null;

	// オブジェクトパーツ
	private	UITweener[]		tweens_;

	private	GameObject		buttonObject_;

	private UILabel			labelPass_;
	private UILabel			labelCode_;

	//--------------------------------------------------------------------
	// 初期化
	//--------------------------------------------------------------------
	public override void Initialize()
	{
		if( isInit_ ) return;

		transform_ = this.transform;

		transform_.Find( "pos/BG_M" ).gameObject.SetActive( true );
		// The 2Button_01 root is shown and Button_02 is hidden, so only the OK/copy pair is
		// visible.
		buttonObject_			= transform_.Find( "pos/BG_M/2Button_01" ).gameObject;
		buttonObject_.SetActive( true );

		transform_.Find( "pos/BG_M/Button_02" ).gameObject.SetActive( false );

		tweens_ = NGUITweenUtility.GetTweeners( this.gameObject, "" );

		transform_.Find("pos/M_TOCode_Output").gameObject.SetActive(true);
		// The label under Input_02 shows the password and the one under Input_01 shows the code,
		// matching the order of AppearPopUp's arguments.
		labelPass_				= transform_.Find( "pos/M_TOCode_Output/Code/Input_02/Label_Name" ).GetComponent<UILabel>();
		labelCode_				= transform_.Find( "pos/M_TOCode_Output/Code/Input_01/Label_Name" ).GetComponent<UILabel>();
		UILabel okText = transform_.Find( "pos/BG_M/2Button_01/Button1/back_text" ).GetComponent<UILabel>();
		// SimpleMessageDraw is removed from each button label before its text is assigned.
		UnityEngine.Object.DestroyImmediate( okText.GetComponent<SimpleMessageDraw>() );
		okText.text = TextMessage.Instance.getMessage( 1358 );
		UILabel copyText = transform_.Find( "pos/BG_M/2Button_01/Button2/back_text" ).GetComponent<UILabel>();
		UnityEngine.Object.DestroyImmediate( copyText.GetComponent<SimpleMessageDraw>() );
		copyText.text = TextMessage.Instance.getMessage( 1388 );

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

		// The buttons are wired here, after Initialize has found them.
		Utility.setupButton( buttonObject_, true, eButtonTrigger.Click, this );

		yield break;
	}


	public IEnumerator AppearPopUp( string out_pass, string out_code )
	{
		Input.enable = false;

		this.gameObject.SetActive(true);

		// The texts are set before the tween starts, so the window already shows them as it
		// animates in.
		labelPass_.text = out_pass;
		labelCode_.text = out_code;

		NGUITweenUtility.Play( tweens_, "in" );

		while (NGUITweenUtility.IsPlaying(tweens_, "in"))
		{
			yield return null;
		}

		Input.enable = true;
	}

	public IEnumerator DisapperPopUp()
	{
		Input.enable = false;

		NGUITweenUtility.Play( tweens_, "out" );
		while (NGUITweenUtility.IsPlaying(tweens_, "out"))
		{
			yield return null;
		}

		this.gameObject.SetActive(false);
		Input.enable = true;
	}

	// おくるのボタン
	void OnClick_Button1()
	{
		// Button1 is OK. Closing the window is left to the callback.
		if( buttonCB_Ok != null ) buttonCB_Ok();
	}

	//-----------------------------
	// ボタンコールバック
	//-----------------------------
	public void SetButtonCB_Ok( ButtonCB method )							{ buttonCB_Ok = method; }

	// コピーのボタン
	void OnClick_Button2()
	{
		// Button2 is copy. The copying itself is left entirely to the callback.
		if( buttonCB_Copy != null ) buttonCB_Copy();	
	}

	//-----------------------------
	// ボタンコールバック
	//-----------------------------
	public void SetButtonCB_Copy( ButtonCB method )						{ buttonCB_Copy = method; }

	//---------------------
	// 終了(クラス時)
	//---------------------
	public override void FinalizeParts()
	{
		// アニメーションは初期位置
		for( int a=0; a<tweens_.Length; a++ )
		{
			// Tweens are rewound and disabled so the next appearance starts from their first
			// frame.
			tweens_[a].ResetToBeginning();
			tweens_[a].enabled = false;
		}

		this.gameObject.SetActive(false);
	}
}
