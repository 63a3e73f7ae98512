/*
 * Shows a purchase-information popup with one button. Initialize keeps only the BG_M background
 * and reads the message template for the stone counts once. It then removes the SimpleMessageDraw
 * components so that text set from code is kept. AppearPopUp fills the template with the user's
 * paid and free counts before playing the "in" tweens. The button only forwards to the callback
 * from SetButtonCB_Ok, and closing is left to DisapperPopUp.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MenuParts_BuyInfoWindow : MenuPartsBase
{
	private Transform transform_;				// キャッシュ化用.

	private ButtonCB buttonCB_Ok = null;

	private UITweener[] tweens_ = null;			// ウインドウ全体演出用.
	private UITweener[] tweenFade_ = null;		// フェード演出用

	private GameObject buttonObject_;		// ボタン実体のオブジェクト.
	private UILabel labelButtonText_;		// ボタンのテキスト.

	private UILabel labelText_;				// ウインドウテキスト説明.
	private string msgSrc_BuyNum_;			// コア石購入数表示用
	#region Callback Method
	public delegate void ButtonCB();
	#endregion

	public override void Initialize()
	{
		if (isInit_) return;

		transform_ = gameObject.transform;

		// 背景表示のオブジェクトごとにまとめて非アクティブに.
		transform_.FindChild("pos/BG_S").gameObject.SetActive( false );
		transform_.FindChild("pos/BG_M").gameObject.SetActive( true );
		transform_.FindChild("pos/BG_L").gameObject.SetActive( false );

		// ボタン関連.
		buttonObject_ = transform_.FindChild("pos/BG_M/Button_02/Button2").gameObject;
		labelButtonText_ = transform_.FindChild("pos/BG_M/Button_02/Button2/back_text").GetComponent<UILabel>();

		//tweener
		tweens_ = NGUITweenUtility.GetTweeners( this.gameObject, string.Empty );

		// コア石購入数表示
		transform_.FindChild("pos/M_StoneInfo").gameObject.SetActive(true);
		labelText_ = transform_.FindChild("pos/M_StoneInfo/Label_02").GetComponent<UILabel>();
		// The raw template is stored so AppearPopUp can rebuild the text from the unreplaced
		// original on every showing.
		msgSrc_BuyNum_ = TextMessage.Instance.getMessage( labelText_.GetComponent<SimpleMessageDraw>().MessageID );	// 取得しておく
		// メッセージ関連コンポーネントを削除して完全にハードコード
		DestroyImmediate(labelText_.GetComponent<SimpleMessageDraw>());
		DestroyImmediate(labelButtonText_.GetComponent<SimpleMessageDraw>());
		labelButtonText_.text = TextMessage.Instance.getMessage( 1337 );

		isInit_ = true;
	}

	//
	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();

		gameObject.SetActive(false);

		for (int i = 0; i < tweens_.Length; ++i)
		{
			tweens_[i].enabled = false;
		}

		// Button setup runs on every InitializeParts call, unlike the cached lookups in
		// Initialize.
		Utility.setupButton(buttonObject_, true, eButtonTrigger.Click, this);

		// 初期化が完了するまでコルーチンで待機.
		while (!Input.enable) yield return 0;
	}


	public IEnumerator AppearPopUp(Param.UserData userData)
	{
		Sound.Instance.playSe(eSe.s_se5);

		Input.enable = false;

		this.gameObject.SetActive(true);
		// コア石購入量ツールチップ
		labelText_.text = TextMessage.Instance.castCtrlCode(msgSrc_BuyNum_, 1, userData.pay_corestone_now.ToString());
		// The line above replaced control code 1 in the template with the paid count. This line
		// replaces code 2 in that result with the free count, so paid 30 and free 5 fill both
		// slots of one text.
		labelText_.text = TextMessage.Instance.castCtrlCode(labelText_.text, 2, userData.free_corestone_now.ToString());

		NGUITweenUtility.Play(tweens_, "in");

		while (NGUITweenUtility.IsPlaying( tweens_, "in" ))
		{
			yield return null;
		}
		// ラベルのサイズを再変更
		labelText_.ResizeCollider();

		Input.enable = true;
	}

	public IEnumerator DisapperPopUp()
	{
		Input.enable = false;

		NGUITweenUtility.Play( tweens_, "out" );
		while (NGUITweenUtility.IsPlaying( tweens_, "out" )) yield return null;

		this.gameObject.SetActive(false);

		Input.enable = true;
	}
	
	// 終了ボタン押下.
    void OnClick_Button2()
	{
		// Only invokes the callback when one is set; hiding the popup needs DisapperPopUp.
		if( buttonCB_Ok != null )
		{
			buttonCB_Ok();
		}
    }

	#region PublicMethod

	//===============================================
	/// <summary>
	/// ボタンを押したときのCallBackを設定する
	/// </summary>
    //===============================================
	public void SetButtonCB_Ok( ButtonCB method ) { this.buttonCB_Ok = method; }

	#endregion PublicMethod

	#region Functions

	// ----------------------------------------------------------------------
	// 終了処理.
	public override void FinalizeParts()
	{
		// Rewinds and disables every tweener before hiding, so the next "in" tween starts from its
		// beginning.
		for (int i = 0; i < tweens_.Length; ++i)
		{
			tweens_[i].ResetToBeginning();
			tweens_[i].enabled = false;
		}
		this.gameObject.SetActive(false);
	}

	#endregion Functions

}
