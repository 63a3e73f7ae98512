/*
 * Manages a popup with one text input and an OK button. Initialize runs once: it shows only the
 * small background, caches the button, input and labels, and saves the input's own validation and
 * keyboard type. InitializeParts hides the popup, restores those saved settings, applies any
 * overrides passed in args and registers the button. AppearPopUp clears the input and plays the
 * "in" tweens, while DisapperPopUp plays "out" and then hides the object, and both block Input
 * while they run. The OK button calls the callback set by SetButtonCB_Ok, and callers read the
 * typed text through GetInputNumber.
 */
using System.Collections;
using UnityEngine;

public class MenuParts_SerialCodeWindow : MenuPartsBase
{
	public delegate void ButtonCB();		//ボタンのデリゲート関数
	public delegate void NGWordCB();		//NGワードのデリゲート関数

	//*****************************************
	// メンバ変数宣言
	//*****************************************
	private Transform transform_;

	private ButtonCB buttonCB_Ok;

	//フェード用
	private UITweener[] tweens_;
	private UITweener[] tweenFade_;

	//ボタン
	private GameObject buttonObject_;
	private UILabel labelButtonText_;

	//入力エリア
	private UIInput inputNumberArea_;

	//入力エリアの文字ラベル
	private UILabel labelNumberArea_;

	//デフォルトでオブジェクトもっている値
	private UIInput.Validation defaultValidation_;
	private UIInput.KeyboardType defaultKeyboardType_;

	//入力制限の内容
	private UILabel labelInputInfo_;

	//*****************************************
	// メンバ関数宣言
	//*****************************************
	public override void Initialize()
	{
		if (isInit_)
		{
			return;
		}

		//パーツの親オブジェクト
		transform_ = transform;

		//サイズを切り替える為、それぞれ確認
		var excS = transform_.FindChild("pos/BG_S");
		var excM = transform_.FindChild("pos/BG_M");
		var excL = transform_.FindChild("pos/BG_L");

		//最初の見た目Sそれ以外を非アクティブしてあげる
		excS.gameObject.SetActive(true);
		excM.gameObject.SetActive(false);
		excL.gameObject.SetActive(false);

		//ボタンオブジェクト取得
		buttonObject_ = transform_.FindChild("pos/BG_S/Button_01/Button1").gameObject;
		labelButtonText_ = transform_.FindChild("pos/BG_S/Button_01/Button1/back_text").GetComponent<UILabel>();

		//フェード用
		tweens_ = NGUITweenUtility.GetTweeners(gameObject, string.Empty);

		//入力エリアと入力制限の内容のラベルを取得
		inputNumberArea_ = transform_.FindChild("pos/S_SerialCode/Input").GetComponent<UIInput>();
		labelInputInfo_ = transform_.FindChild("pos/S_SerialCode/Input_Info").GetComponent<UILabel>();

		//入力エリアの文字ラベルを取得
		labelNumberArea_ = inputNumberArea_.label;
		
		//SimpleMessageDrawを取得して破棄
		GameObject.DestroyImmediate(labelButtonText_.GetComponent<SimpleMessageDraw>());

		labelButtonText_.text = TextMessage.Instance.getMessage(1340);
		
		//キーボードタイプとか
		defaultValidation_ = inputNumberArea_.validation;
		// Saved once here; InitializeParts restores these before applying args, so an override
		// from one opening does not carry into the next.
		defaultKeyboardType_ = inputNumberArea_.keyboardType;

		isInit_ = true;
	}

	//親からこれを呼び出しパーツ起動
	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();
		gameObject.SetActive(false);

		//フェードも消してあげる
		int i = 0;
		// Tweens are disabled so none of them plays until AppearPopUp starts the "in" group.
		while(i < tweens_.Length)
		{
			tweens_[i].enabled = false;
			i++;
		}

		//インプットの初期化(コレじゃないと入らないキーボードがある)
		inputNumberArea_.validation = defaultValidation_;
		inputNumberArea_.keyboardType = defaultKeyboardType_;
		
		//引数の判定をして値の変更を行う
		if(args != null && args.ContainsKey("validation"))
		{
			//入力制限の変更
			inputNumberArea_.validation = (UIInput.Validation)(int)args["validation"];
		}
		// Each key is optional and is read as a boxed int before the enum cast, so a value of any
		// other type fails the unboxing cast; a missing key keeps the default restored above.
		if(args != null && args.ContainsKey("keyboardType"))
		{
			//キーボードタイプの変更
			inputNumberArea_.keyboardType = (UIInput.KeyboardType)(int)args["keyboardType"];
		}
		
		//タップ設定
		Utility.setupButton(buttonObject_, true, eButtonTrigger.Click, this);

		// The coroutine does not finish while Input.enable is false, so the caller waits for any
		// input lock to clear.
		while (!Input.enable)
		{
			yield return 0;
		}
	}

	//入力された値を渡す処理
	public string GetInputNumber()
	{
		//サーバーに渡すデータ
		return inputNumberArea_.value;
	}

	/// <summary>
	/// 入力エリアに値をセットする
	/// </summary>
	/// <param name="str">設定したい文字列</param>
	public void SetInputArea(string str)
	{
		inputNumberArea_.value = str;
		// Sets both the input value and its label so the shown text matches at once.
		labelNumberArea_.text = str;
	}

	/// <summary>
	/// 入力制限の内容のラベルを取得
	/// </summary>
	/// <returns></returns>
	public UILabel GetInputInfoLabel()
	{
		return labelInputInfo_;
	}

	//ポップアップ表示演出
	public IEnumerator AppearPopUp()
	{
		Input.enable = false;

		gameObject.SetActive(true);

		// Each opening starts with an empty field.
		inputNumberArea_.value	= string.Empty;
		labelNumberArea_.text	= string.Empty;

		NGUITweenUtility.Play(tweens_, "in");

		while(NGUITweenUtility.IsPlaying(tweens_, "in"))
		{
			yield return null;
		}

		Input.enable = true;

		yield break;
	}

	//ポップアップ非表示演出
	public IEnumerator DisapperPopUp()
	{
		Input.enable = false;

		NGUITweenUtility.Play(tweens_, "out");

		while(NGUITweenUtility.IsPlaying(tweens_, "out"))
		{
			yield return null;
		}
		// The object is hidden only after the tweens finish, so the "out" animation stays visible.
		gameObject.SetActive(false);
		Input.enable = true;

		yield break;
	}

	//ボタンOKイベント
	private void OnClick_Button1()
	{
		// Does nothing if no callback is set.
		if(buttonCB_Ok != null)
		{
			buttonCB_Ok();
		}
	}

	//OKボタンのコールバック設定
	public void SetButtonCB_Ok(ButtonCB method)
	{
		buttonCB_Ok = method;
	}

	public override void FinalizeParts()
	{
		int i = 0;
		// Rewinds and disables every tween, then hides the popup, so the next AppearPopUp starts
		// from the first frame.
		while(i < tweens_.Length)
		{
			tweens_[i].ResetToBeginning();
			tweens_[i].enabled = false;
			i++;
		}
		gameObject.SetActive(false);
	}
}
