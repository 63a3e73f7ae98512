/*
 * Shows a contact pop-up with three inquiry buttons. Each button opens the device mailer with an
 * address, subject and body taken from message IDs, and opens the official site instead when the
 * mailer does not start. Initialize picks the title-screen layout, which has its own back button,
 * when args contains "Title", and otherwise picks the normal layout. It also creates a child
 * yes/no common window. AppearPopUp stores the user id and name that later fill the mail body and
 * then shows the window. DisapperPopUp first closes the common window if it is showing.
 * Input.enable stays off while either tween runs, and each button's registered callback runs after
 * its mail attempt.
 */
using UnityEngine;
using System.Collections;

// =============================================================================
// サポートウィンドウ
// =============================================================================
public class MenuParts_SupportWindow : MenuPartsBase
{
	public delegate void	ButtonCB();

	private Transform		transform_ = null;

	// ボタンコールバック
	private	ButtonCB		buttonCB_Demand = null;
	/// <summary>
	/// All four callbacks are optional. When one is null, the matching click does nothing beyond
	/// its mail attempt or sound.
	/// </summary>
	private	ButtonCB		buttonCB_Failure = null;
	private	ButtonCB		buttonCB_OtherSupport= null;
	private	ButtonCB		buttonCB_BackButton = null;

	// オブジェクトパーツ
	private MenuParts_CommonWindow	partsWindow_ = null;
	private	UITweener[]				tweens_;
	/// <summary>
	/// The name and id are set by AppearPopUp and read by nameStr and auidStr when a mail body is
	/// built.
	/// </summary>
	private string					user_name_ = string.Empty;
	private int						user_auid_ = 0;
	private GameObject				objScreenFade_;
	//--------------------------------------------------------------------
	// 初期化
	//--------------------------------------------------------------------
	public void Initialize( Hashtable args )
	{
		if( isInit_ ) return;
		transform_ = this.transform;

		// Only whether the "Title" key is present matters, not its value. BG_M is hidden in the
		// title layout, and its Button_02 is hidden in both layouts.
		if( args != null && args.ContainsKey( "Title" ) )
		{
			transform_.FindChild("pos/BG_M").gameObject.SetActive(false);
		}
		else
		{
			transform_.FindChild("pos/BG_M").gameObject.SetActive(true);
		}
		transform_.FindChild("pos/BG_M/Button_02").gameObject.SetActive(false);

		Transform supportRoot;
		if( args != null && args.ContainsKey( "Title" ) )
		{
			transform_.FindChild("pos/Title_ContactUs").gameObject.SetActive(true);
			supportRoot = transform_.FindChild("pos/Title_ContactUs/M_ContactUs");

			// Only the title layout wires the Button_04/Button4 back button, so OnClick_Button4
			// has a button to fire it only in that layout.
			Utility.setupButton( transform_.FindChild("pos/Title_ContactUs/M_ContactUs").parent.FindChild( "Button_04/Button4" ).gameObject, true, eButtonTrigger.Click, this );
		}
		else
		{
			supportRoot = transform_.FindChild("pos/M_ContactUs");
		}
		// supportRoot is the contact panel of the chosen layout. The three inquiry buttons below
		// are looked up under it.
		supportRoot.gameObject.SetActive(true);

		objScreenFade_ = transform_.FindChild( "pos/Screen_Fade" ).gameObject;
		objScreenFade_.SetActive( true );
		tweens_ = NGUITweenUtility.GetTweeners( this.transform, string.Empty );
		objScreenFade_.SetActive( false );

		Utility.setupButton( supportRoot.FindChild( "Button1" ).gameObject, true, eButtonTrigger.Click, this );
		Utility.setupButton( supportRoot.FindChild( "Button2" ).gameObject, true, eButtonTrigger.Click, this );
		Utility.setupButton( supportRoot.FindChild( "Button3" ).gameObject, true, eButtonTrigger.Click, this );

		// A fresh common window is created on each first Initialize and parented to this window.
		// The component is added when the prefab lacks it.
		GameObject obj = GameObject.Instantiate( Resources.Load<GameObject>( "Prefabs/GUI/Battle/Panel_common_window" ) ) as GameObject;
		obj.name = "Support_Common_Window";
		Utility.setParent( obj, this.transform );
		partsWindow_ = obj.GetComponent<MenuParts_CommonWindow>();
		if( partsWindow_ == null ) partsWindow_ = obj.AddComponent<MenuParts_CommonWindow>();

		Debug.Log(partsWindow_);

		// The coroutine is not awaited. Unity runs it up to its first yield before the button and
		// text setup below.
		StartCoroutine( partsWindow_.InitializeParts( null ) );
		partsWindow_.ChangePatten_2Button();
		partsWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage( 1390 ) );
		partsWindow_.SetButtonText( MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage( 1391 ) );
		partsWindow_.SetWindowMainText( TextMessage.Instance.getMessage( 1389 ), string.Empty );

		isInit_ = true;
	}

	//-----------------------------
	// 初期化(クラス時)
	//-----------------------------
	public override IEnumerator InitializeParts( Hashtable args )
	{
		Initialize( args );
		this.gameObject.SetActive(false);
		for( int i = 0; i < tweens_.Length; i++ )
		{
			tweens_[i].enabled = false;
		}

		// The coroutine finishes only once Input.enable is true, so a caller yielding on it also
		// waits for input to come back.
		while( !Input.enable )
		{
			yield return 0;
		}

	}

	// ポップアップ表示
	public IEnumerator AppearPopUp( int auid, string userName, string tweenName = "in", bool isScreenFade = false )
	{
		Sound.Instance.playSe( eSe.s_se5 );
		Input.enable = false;

		user_auid_ = auid;
		user_name_ = userName;

		this.gameObject.SetActive(true);

		if( isScreenFade )
		{
			objScreenFade_.SetActive( true );
		}
		else
		{
			objScreenFade_.SetActive( false );
		}

		NGUITweenUtility.Play( tweens_, tweenName );
		while( NGUITweenUtility.IsPlaying( tweens_, tweenName ) )
		{
			yield return null;
		}

		Input.enable = true;
	}

	/// <summary>
	/// A negative id is replaced by message 1395. For example, -1 gives that message, 0 gives "0",
	/// and 123 gives "123".
	/// </summary>
	string auidStr()
	{
		if( user_auid_ < 0 ) return TextMessage.Instance.getMessage( 1395 );
		return user_auid_.ToString();
	}

	/// <summary>
	/// A null or empty name is replaced by message 1394.
	/// </summary>
	string nameStr()
	{
		if( string.IsNullOrEmpty( user_name_ ) ) return TextMessage.Instance.getMessage( 1394 );
		return user_name_;
	}

	// ポップアップ消去
	public IEnumerator DisapperPopUp( string tweenName = "out" )
	{
		Input.enable = false;

		// The common window is closed first, and its own "out" tween is awaited, before this
		// window starts its tween.
		if( partsWindow_.gameObject.activeSelf )
		{
			yield return StartCoroutine( partsWindow_.DisapperCommonWindowPopUp( "out" ) );
		}

		NGUITweenUtility.Play( tweens_, tweenName );
		while( NGUITweenUtility.IsPlaying( tweens_, tweenName ) )
		{
			yield return null;
		}
		this.gameObject.SetActive(false);
		objScreenFade_.SetActive( false );

		Input.enable = true;
	}

	// メンテの為・・・・・・のボタン
	void OnClick_Button1()
	{
		Debug.Log( "Button1" );
		StartCoroutine( Button1() );
	}
	/// <summary>
	/// Builds a mail from messages 1374 (address), 1376 (subject) and 1377 (body). Control code 1
	/// in the body receives the id text and code 2 the name text. If StartUpMailer returns false,
	/// the official site is opened and awaited. The Demand callback runs in either case.
	/// </summary>
	IEnumerator Button1()
	{
		Sound.Instance.playSe( eSe.c_se1 );
		string addr = string.Empty;
		string subject = TextMessage.Instance.getMessage( 1376 );
		string body = TextMessage.Instance.getMessage( 1377 );
		addr = TextMessage.Instance.getMessage( 1374 );
		body = TextMessage.Instance.castCtrlCode( body, 1, auidStr() );
		body = TextMessage.Instance.castCtrlCode( body, 2, nameStr() );
		if( !UtilityPlugin.StartUpMailer( addr, subject, body ) )
		{
			yield return StartCoroutine( NetworkUtility.openOfficialSite() );
		}
		if( buttonCB_Demand != null ) buttonCB_Demand();
	}

	// 機能不具合のお問合せ
	void OnClick_Button2()
	{
		Debug.Log( "Button2" );
		StartCoroutine( Button2() );
	}
	/// <summary>
	/// Follows the same flow as Button1 with messages 1378, 1380 and 1381, then calls the Failure
	/// callback.
	/// </summary>
	IEnumerator Button2()
	{
		Sound.Instance.playSe( eSe.c_se1 );
		string addr = string.Empty;
		string subject = TextMessage.Instance.getMessage( 1380 );
		string body = TextMessage.Instance.getMessage( 1381 );
		addr = TextMessage.Instance.getMessage( 1378 );
		body = TextMessage.Instance.castCtrlCode( body, 1, auidStr() );
		body = TextMessage.Instance.castCtrlCode( body, 2, nameStr() );
		if( !UtilityPlugin.StartUpMailer( addr, subject, body ) )
		{
			yield return StartCoroutine( NetworkUtility.openOfficialSite() );
		}
		if( buttonCB_Failure != null ) buttonCB_Failure();
	}

	// その他お問合せ
	void OnClick_Button3()
	{
		Debug.Log( "Button3" );
		StartCoroutine( Button3() );
	}
	/// <summary>
	/// Follows the same flow as Button1 with messages 1382, 1384 and 1385, then calls the
	/// OtherSupport callback.
	/// </summary>
	IEnumerator Button3()
	{
		Sound.Instance.playSe( eSe.c_se1 );
		string addr = string.Empty;
		string subject = TextMessage.Instance.getMessage( 1384 );
		string body = TextMessage.Instance.getMessage( 1385 );
		addr = TextMessage.Instance.getMessage( 1382 );
		body = TextMessage.Instance.castCtrlCode( body, 1, auidStr() );
		body = TextMessage.Instance.castCtrlCode( body, 2, nameStr() );
		if( !UtilityPlugin.StartUpMailer( addr, subject, body ) )
		{
			yield return StartCoroutine( NetworkUtility.openOfficialSite() );
		}
		if( buttonCB_OtherSupport != null ) buttonCB_OtherSupport();
	}

	// 戻るボタン
	void OnClick_Button4()
	{
		// The back click only forwards to the callback. Hiding the window is left to the caller.
		if ( buttonCB_BackButton != null )
		{
			buttonCB_BackButton();
		}
	}
	
	//-----------------------------
	// ボタンコールバック
	//-----------------------------
	public void SetButtonCB_Demand( ButtonCB method ) { buttonCB_Demand = method; }
	public void SetButtonCB_Failure( ButtonCB method ) { buttonCB_Failure = method; }
	public void SetButtonCB_OtherSupport( ButtonCB method ) { buttonCB_OtherSupport = method; }
	public void SetButtonCB_WindowBack( ButtonCB method ) { buttonCB_BackButton = method; }

	void OnButtonCB_CommonWindowButton( MenuParts_CommonWindow.eCommonWindowButtonType buttonType )
	{
		StartCoroutine( CommonWindowButton( buttonType ) );
	}
	/// <summary>
	/// Yes plays c_se1 and No plays c_se2. Any other type plays no sound, but the common window
	/// closes in every case.
	/// </summary>
	IEnumerator CommonWindowButton( MenuParts_CommonWindow.eCommonWindowButtonType buttonType )
	{
		switch( buttonType )
		{
			case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes:
				Sound.Instance.playSe( eSe.c_se1 );
				break;
			case MenuParts_CommonWindow.eCommonWindowButtonType.Button_No:
				Sound.Instance.playSe( eSe.c_se2 );
				break;
		}
		yield return StartCoroutine( partsWindow_.DisapperCommonWindowPopUp( "out" ) );
	}

	//-----------------------------
	// 終了(クラス時)
	//-----------------------------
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
