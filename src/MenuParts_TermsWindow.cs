/*
 * Shows a terms-of-use window built on the common window, using only its three-button triangle
 * layout. Initialize fills slots 3 to 5 of the inherited six-slot button and label arrays and
 * leaves slots 0 to 2 null. MyOnClick receives the clicked object and passes its slot index to the
 * inherited callback as the button type. AppearCommonWindowPopUp activates the terms text root and
 * then runs the base appear sequence.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 利用規約ウィンドウ
/// </summary>
public class MenuParts_TermsWindow : MenuParts_CommonWindow
{
	protected GameObject	objWindowLabelRoot_;

	//--------------------------------------------------------------------
	// 初期化
	//--------------------------------------------------------------------
	public override void Initialize()
	{
		if( isInit_ ) return;
		transform_ = this.transform;

		objFade_				= transform_.FindChild( "Screen_Fade" ).gameObject;
		buttonObject_			= new GameObject[ 6 ];

		tweens_			= NGUITweenUtility.GetTweeners( this.gameObject, "" );

		labelButton_			= new UILabel[ 6 ];

		// The order of the paths sets the button types: slot 3 is Button2, slot 4 is Button1 and
		// slot 5 is Button3. The empty entries are never read, because the loop starts at 3.
		string[] path =
		{
			"",
			"",
			"",
			"common_window/3Button_Triangle/Button2",
			"common_window/3Button_Triangle/Button1",
			"common_window/3Button_Triangle/Button3"
		};

		for( int t = 3; t < 6; t++ )
		{
			buttonObject_[ t ]					= transform_.Find( path[ t ] ).gameObject;
			labelButton_[ t ]					= buttonObject_[ t ].transform.Find( "back_text" ).GetComponent<UILabel>();
		}

		objRoot_3Button_						= transform_.Find( "common_window/3Button_Triangle" ).gameObject;
		objRoot_3Button_.SetActive( true );

		objWindowLabelRoot_						= transform_.Find( "common_window/Terms" ).gameObject;

		// 文字セット
		TextMessage tm = TextMessage.Instance;
		// The button texts are set after the label array is filled, since SetButtonText writes
		// into those labels.
		SetButtonText( eCommonWindowButtonType.Button_Center, tm.getMessage( 200000 ) );
		SetButtonText( eCommonWindowButtonType.Button_Left, tm.getMessage( 200001 ) );
		SetButtonText( eCommonWindowButtonType.Button_Right, tm.getMessage( 200002 ) );

		isInit_ = true;
	}

	//-----------------------------
	// 初期化(クラス時)
	//-----------------------------
	public override IEnumerator InitializeParts( Hashtable args )
	{
		Initialize();

		for( int i = 0; i < tweens_.Length; i++ )
		{
			tweens_[i].enabled = false;
		}

		// ボタンにコールバック設定
		for( int t = 0; t < 6; ++t )
		{
			// The null slots 0 to 2 are skipped, so only the three triangle buttons get click
			// handling.
			if( buttonObject_[ t ] == null ) continue;
			Utility.setupButtonWithArgument( buttonObject_[ t ], true, eButtonTrigger.Click, this );
		}
		this.gameObject.SetActive(false);

		while( !Input.enable )
		{
			yield return 0;
		}
	}


	public override IEnumerator AppearCommonWindowPopUp()
	{
		this.gameObject.SetActive(true);
		objWindowLabelRoot_.SetActive(true);

		yield return StartCoroutine( base.AppearCommonWindowPopUp() );
	}



	public void SetWindowTitleText( string text )
	{
		// タイトル必要なし
	}

	/// <summary>
	/// The title argument is ignored. The null check skips the write when no main label is
	/// assigned, and this Initialize does not assign one.
	/// </summary>
	public override void SetWindowMainText( string text, string title= "" )
	{
		if( labelWindowMainText_ != null )
		{
			labelWindowMainText_.text = text;
		}
	}

	/// <summary>
	/// Does nothing, so any cost text passed in is dropped.
	/// </summary>
	public void SetWindowCostText( string text )
	{
	}

	// ボタン
	void MyOnClick(GameObject arg)
	{
		// The clicked object is matched against each slot. For example, clicking Button1 in slot 4
		// passes (eCommonWindowButtonType)4. Nothing happens when there is no callback.
		for( int a = 0; a < 6; ++a )
		{ 
			if( buttonObject_[ a ] == arg && buttonCB != null )
			{
				Debug.Log( (eCommonWindowButtonType)a );
				buttonCB( (eCommonWindowButtonType)a );
				break;
			}
		}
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
