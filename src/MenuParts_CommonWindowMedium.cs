/*
 * Builds a medium common pop-up window on top of MenuParts_CommonWindow that adds a label group
 * (title, main text, cost) and six buttons spread over one-, two- and three-button layouts.
 * Initialize looks up and caches the child objects once. InitializeParts registers every button
 * with this component and hides the window. AppearCommonWindowPopUp shows the window and the label
 * group before running the base appear animation. MyOnClick turns the clicked button's slot index
 * into a callback value and can close the window, and FinalizeParts rewinds the tweens and hides
 * it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ウィンドウ中サイズ
/// </summary>
public class MenuParts_CommonWindowMedium : MenuParts_CommonWindow
{

	// ガチャ用
	UILabel labelWindowTitleText_;
	UILabel labelCostText_;
	protected GameObject objWindowLabelRoot_;




	/// --------------------------------------------------------------------------------
	/// <summary>
	/// 初期化.
	/// </summary>
	/// --------------------------------------------------------------------------------
	public override void Initialize()
	{
		// Initialize runs only once; InitializeParts calls it again, and this guard stops the
		// lookups and arrays from being rebuilt.
		if( isInit_ == true )
		{
			return;
		}

		transform_ = base.transform;

		objFade_ = transform_.FindChild( "Screen_Fade" ).gameObject;
		objWindowLabelRoot_ = transform_.FindChild("common_window/Gacha").gameObject;

		// ボタン一覧.
		buttonObject_ = new GameObject[6];
		tweens_ = NGUITweenUtility.GetTweeners( gameObject );
		
		// The order of this array sets each button's index: 0 is the single button, 1–2 the
		// two-button layout and 3–5 the three-button layout. MyOnClick casts that index to
		// eCommonWindowButtonType, so reordering changes the value callers receive.
		string[] buttonBases = 
		{
			"common_window/1Button/Button1",
			"common_window/2Button/Button1",
			"common_window/2Button/Button2",
			"common_window/3Button/Button1",
			"common_window/3Button/Button2",
			"common_window/3Button/Button3",
		};
		
		for( int ii = 0; ii < 6; ++ii )
		{
			buttonObject_[ii] = transform_.FindChild( buttonBases[ii] ).gameObject;
		}	
		
		labelButton_ = new UILabel[6];
		for(int i=0;i<6;i++){
			// Every button must have a "back_text" child with a UILabel; if that child is missing,
			// FindChild returns null and this line throws.
			labelButton_ [i] = buttonObject_ [i].transform.FindChild ("back_text").GetComponent<UILabel> ();
		}
		// The group is switched on for the three label lookups and switched off again, so it stays
		// hidden until AppearCommonWindowPopUp turns it on.
		objWindowLabelRoot_.SetActive( true );
		labelWindowMainText_ = transform_.FindChild( "common_window/Gacha/Text_label" ).GetComponent<UILabel>();
		labelWindowTitleText_ = transform_.FindChild( "common_window/Gacha/Title_label" ).GetComponent<UILabel>();
		labelCostText_ =  transform_.FindChild( "common_window/Gacha/Cost_label" ).GetComponent<UILabel>();
		objWindowLabelRoot_.SetActive( false );

		objRoot_1Button_ = transform_.FindChild( "common_window/1Button" ).gameObject;
		objRoot_2Button_ = transform_.FindChild( "common_window/2Button" ).gameObject;
		objRoot_3Button_ = transform_.FindChild( "common_window/3Button" ).gameObject;

		isInit_ = true;
	}


	/// --------------------------------------------------------------------------------
	/// <summary>
	/// 初期化時のOnlyCoroutine用.
	/// </summary>
	/// <returns>
	/// IEnumerator.
	/// </returns>
	/// <param name="args">Arguments.指定なし.</param>
	/// --------------------------------------------------------------------------------
	public override IEnumerator InitializeParts( Hashtable args )
	{
		Initialize();

		for( int ii = 0; ii < tweens_.Length; ++ii )
		{
			tweens_[ii].enabled = false;
		}

		for( int ii = 0; ii < 6; ++ii )
		{
			// All six buttons are registered with this component as the target; MyOnClick then
			// finds the pressed button by comparing the object with buttonObject_.
			Utility.setupButtonWithArgument( buttonObject_[ii], true, eButtonTrigger.Click, this, null );
		}

		gameObject.SetActive( false );

		// The coroutine ends only once Input.enable is true, so a caller that yields on it also
		// waits for input to come back.
		while( Input.enable == false )
		{
			yield return 0;
		}
	}

	/// --------------------------------------------------------------------------------
	/// <summary>
	/// ウィンドウ表示.
	/// </summary>
	/// <returns>
	/// IEnumerator.
	/// </returns>
	/// --------------------------------------------------------------------------------
	public override IEnumerator AppearCommonWindowPopUp()
	{
		gameObject.SetActive( true );
		// The label group is turned on for every appearance because Initialize leaves it inactive.
		objWindowLabelRoot_.SetActive( true );
		yield return StartCoroutine( base.AppearCommonWindowPopUp() );
		// The collider is resized only after the base animation has finished, with the main text
		// already showing.
		labelWindowMainText_.ResizeCollider();

		yield break;
	}

	/// --------------------------------------------------------------------------------
	/// <summary>
	/// ウィンドウのタイトルテキストを設定.
	/// ガチャ用
	/// </summary>
	/// <param name="text">テキスト.</param>
	/// --------------------------------------------------------------------------------
	public void SetWindowTitleText( string text )
	{
		if( labelWindowTitleText_ != null )
		{
			labelWindowTitleText_.text = text;
		}
	}
	/// --------------------------------------------------------------------------------
	/// <summary>
	/// ウィンドウのメインテキストを設定.
	/// </summary>
	/// <param name="text">テキスト.</param>
	/// --------------------------------------------------------------------------------
	public override void SetWindowMainText( string text ,string title = "")
	{
		if( labelWindowMainText_ != null )
		{
			labelWindowMainText_.text = text;
		}
	}

	/// --------------------------------------------------------------------------------
	/// <summary>
	/// ウィンドウのコストテキストを設定.
	/// </summary>
	/// <param name="text">テキスト.</param>
	/// --------------------------------------------------------------------------------
	public void SetWindowCostText( string text )
	{
		if( labelCostText_ != null )
		{
			labelCostText_.text = text;
		}
	}

	/// --------------------------------------------------------------------------------
	/// <summary>
	/// ボタンが押されたときに実行する処理.
	/// </summary>
	/// <param name="arg">ボタンオブジェクト.</param>
	/// --------------------------------------------------------------------------------
	void MyOnClick( GameObject arg )
	{
		// Only the first matching slot triggers the callback. If buttonCB is null, nothing is
		// reported, but the auto-close below still runs.
		for( int ii = 0; ii < 6; ++ii )
		{
			if( buttonObject_[ii] == arg )
			{
				if( buttonCB != null )
				{
					Debug.Log((eCommonWindowButtonType)ii);
					buttonCB( (eCommonWindowButtonType)ii );
					break;
				}
			}
		}

		// ボタンが押されたらSE鳴らして閉じる
		if( bAutoClose_ == true )
		{
			Sound.Instance.playSe( eSe.c_se1 );
			// The disappear coroutine is started and not awaited, so MyOnClick returns while the
			// "out" animation plays.
			StartCoroutine( DisapperCommonWindowPopUp( "out" ) );
		}
	}

	/// --------------------------------------------------------------------------------
	/// <summary>
	/// 終了処理時に実行.
	/// </summary>
	/// --------------------------------------------------------------------------------
	public override void FinalizeParts()
	{
		// Each tween is rewound to its start and disabled, so the next appearance begins from the
		// first pose.
		for( int ii = 0; ii < tweens_.Length; ++ii )
		{
			tweens_[ii].ResetToBeginning();
			tweens_[ii].enabled = false;
		}
		
		gameObject.SetActive( false );
	}
}
