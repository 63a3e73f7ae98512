/*
 * Shows a small popup with a text field for a new name and one confirm button. A caller runs
 * InitializeParts, registers the confirm action with SetButtonCB_Ok, opens and closes the popup
 * with AppearPopUp and DisapperPopUp, and reads the text with GetInputName. Both popup routines
 * block input while their tweens play. LateUpdate strips leading and trailing whitespace from the
 * field every frame.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_RenameWindow : MenuPartsBase
{
	public delegate void ButtonCB();	// ボタンを押した時のコールバック

	public delegate void NGWordCB();	// NGワードコールバック

	private Transform	transform_;

	private ButtonCB	buttonCB_Ok;

	private UITweener[] tweens_;
	private UITweener[] tweenFade_;

	private GameObject		buttonObject_;
	private UILabel			labelButtonText_;

	private UIInput			inputNameArea_;
	private UILabel			labelNameArea_;

	private BMFont			bmFont_;


	public override void Initialize()
	{
		if (isInit_)
		{ return; }

		transform_ = transform;

		transform_.FindChild("pos/BG_S").gameObject.SetActive(true);	// 編集する領域が共通なのでポップアップはSサイズで固定
		transform_.FindChild("pos/BG_M").gameObject.SetActive(false);
		transform_.FindChild("pos/BG_L").gameObject.SetActive(false);

		buttonObject_ = transform_.FindChild("pos/BG_S/Button_01/Button1").gameObject;
		labelButtonText_ = transform_.FindChild("pos/BG_S/Button_01/Button1/back_text").GetComponent<UILabel>();

		tweens_ = NGUITweenUtility.GetTweeners(gameObject, string.Empty);

		// 名前編集.
		transform_.FindChild("pos/S_Rename").gameObject.SetActive(true);
		inputNameArea_ = transform_.FindChild("pos/S_Rename/Input").GetComponent<UIInput>();

		// よくわからないけどテキストに直接ユーザーの入力情報を反映するのは任意らしい.
		// ※放置するとUpdateで入力情報が毎回消されてしまいます.
		labelNameArea_ = inputNameArea_.label;

		Component.DestroyImmediate(labelButtonText_.GetComponent<SimpleMessageDraw>());
		labelButtonText_.text = TextMessage.Instance.getMessage(1340);	// 反映
		// The button label's bitmap font is kept so IsInvalidString can check typed characters
		// against its glyphs.
		bmFont_ = labelButtonText_.bitmapFont.bmFont;

		isInit_ = true;
	}

	public override IEnumerator InitializeParts(Hashtable args)
	{
		// 初期化.
		Initialize();

		gameObject.SetActive(false);

		for (int i = 0; i < tweens_.Length; ++i)
		{
			tweens_[i].enabled = false;
		}

		Utility.setupButton(buttonObject_, true, eButtonTrigger.Click, this);

		// The routine ends only once input is enabled again.
		while (false == Input.enable)
		{
			yield return 0;
		}
	}

	// 入力された名前を取得
	public string GetInputName()
	{ return inputNameArea_.value; }

	// 入力された名前をクリア
	public void ClearInputName()
	{ inputNameArea_.value = string.Empty; }

	// よくわからないけどテキストに直接ユーザーの入力情報を反映するのは任意らしい
	// ※放置するとUpdateで入力情報が毎回消されてしまいます
	private void LateUpdate()
	{
		// Runs every frame; the value is written back only when trimming changed it, e.g. " abc "
		// becomes "abc".
		string trimmedString = inputNameArea_.value.Trim();
		if (inputNameArea_.value != trimmedString)
		{ inputNameArea_.value = trimmedString; }
	}

	// 未定義の文字が名前に入っていればtrue
	public bool IsInvalidString(string checkStr)
	{
		// Any character without a glyph in the button font makes the name invalid; an empty string
		// returns false.
		for (int i = 0; i < checkStr.Length; ++i)
		{
			if (bmFont_.GetGlyph(checkStr[i]) == null)
			{ return true; }
		}

		return false;
	}

	// ポップアップを表示する
	public IEnumerator AppearPopUp(string tweenName = "in")
	{
		Input.enable = false;

		gameObject.SetActive(true);

		inputNameArea_.value = string.Empty;	// 入力された値クリア
		labelNameArea_.text = string.Empty;		// 表示されている値クリア

		NGUITweenUtility.Play(tweens_, tweenName);

		while (NGUITweenUtility.IsPlaying(tweens_, tweenName))
		{ yield return null; }

		Input.enable = true;
	}

	// ポップアップを非表示にする
	public IEnumerator DisapperPopUp(string tweenName = "out")
	{
		Input.enable = false;

		NGUITweenUtility.Play(tweens_, tweenName);

		while (NGUITweenUtility.IsPlaying(tweens_, tweenName))
		{ yield return null; }

		// Hidden only after the out tweens end, so they stay visible while playing.
		gameObject.SetActive(false);

		Input.enable = true;
	}

	private void OnClick_Button1()
	{
		// With no callback registered, the button does nothing.
		if (buttonCB_Ok != null)
		{ buttonCB_Ok(); }
	}

	public void SetButtonCB_Ok(ButtonCB method)
	{ buttonCB_Ok = method; }

	public override void FinalizeParts()
	{
		// ポップアップを非表示にしておく
		// ※ボタンイベントなどの後片付けはまた別途行うこと

		for (int i = 0; i < tweens_.Length; ++i)
		{
			// Tweens return to their start and stay disabled, ready for the next AppearPopUp.
			tweens_[i].ResetToBeginning();
			tweens_[i].enabled = false;
		}

		gameObject.SetActive(false);
	}

}
