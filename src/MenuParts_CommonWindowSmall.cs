/*
 * Shows a single message in a common window that has no buttons of its own. Initialize caches only
 * the fade screen, the tweens and the main text label. InitializeParts is a coroutine and
 * InitializePartsNoCoroutine runs at once; both leave the window hidden with its tweens off. auto
 * shows a message, waits for a click or a timeout and then plays the "out" disappearance.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 会話テキスト用MenuParts_CommonWindow
/// </summary>
public class MenuParts_CommonWindowSmall : MenuParts_CommonWindow
{
	/// --------------------------------------------------------------------------------
	/// <summary>
	/// 初期化.
	/// </summary>
	/// --------------------------------------------------------------------------------
	public override void Initialize()
	{
		// This guard makes repeated calls from either InitializeParts variant harmless.
		if( isInit_ == true )
		{
			return;
		}

		transform_ = base.transform;
		


		objFade_ = transform_.FindChild( "Screen_Fade" ).gameObject;

		tweens_ = NGUITweenUtility.GetTweeners( gameObject );
		
		labelWindowMainText_ = transform_.FindChild( "common_window/text_label" ).GetComponent<UILabel>();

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
		// No buttons are registered here, unlike in the medium window.
		gameObject.SetActive( false );

		for( int ii = 0; ii < tweens_.Length; ++ii )
		{
			tweens_[ii].enabled = false;
		}

		// The coroutine finishes only once Input.enable is true again.
		while( Input.enable == false )
		{
			yield return 0;
		}
	}

	/// --------------------------------------------------------------------------------
	/// <summary>
	/// 初期化（コルーチンを使わない版）.
	/// </summary>
	/// <param name="args">Arguments.指定なし.</param>
	/// --------------------------------------------------------------------------------
	public void InitializePartsNoCoroutine( Hashtable args )
	{
		// Does the same steps as InitializeParts but skips the wait on Input.enable, for callers
		// that cannot yield.
		Initialize();
		gameObject.SetActive( false );

		for( int ii = 0; ii < tweens_.Length; ++ii )
		{
			tweens_[ii].enabled = false;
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
	/// ボタンが押されたときに実行する処理.
	/// </summary>
	/// <param name="arg">ボタンオブジェクト.</param>
	/// --------------------------------------------------------------------------------
	void MyOnClick( GameObject arg )
	{
		// Uses the same slot-to-type mapping as the medium window, but plays no sound and does not
		// close after the callback.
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
	}
	
	/// --------------------------------------------------------------------------------
	/// <summary>
	/// 終了処理時に実行.
	/// </summary>
	/// --------------------------------------------------------------------------------
	public override void FinalizeParts()
	{
		for( int ii = 0; ii < tweens_.Length; ++ii )
		{
			tweens_[ii].ResetToBeginning();
			tweens_[ii].enabled = false;
		}
		
		gameObject.SetActive( false );
	}
	
	/// <summary>
	/// Shows msg and waits for the appear animation. It then polls once per frame until the left
	/// mouse button is released or waitTime seconds have passed, and finally waits for the "out"
	/// disappearance. With the default waitTime of 1 at 60 fps, about 60 frames of summed deltaTime
	/// end the wait if nobody clicks.
	/// </summary>
	public IEnumerator auto(string msg,float waitTime = 1f)
	{
		gameObject.SetActive(true);
		SetWindowMainText(msg);
		yield return StartCoroutine( AppearCommonWindowPopUp() );
		float time = 0f;

		// GetMouseButtonUp is true only on the frame the button is released, so a click counts
		// only if that release happens while this loop is polling.
		while (!Input.GetMouseButtonUp(0) && time < waitTime) {
			time += Time.deltaTime;
			yield return null;
		}
		yield return StartCoroutine (DisapperCommonWindowPopUp("out"));
	}

}
