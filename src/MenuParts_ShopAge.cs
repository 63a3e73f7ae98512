/*
 * Shows a popup with numbered buttons and two text labels. Initialize caches the fade overlay, the
 * tweens and the labels once. InitializeParts hides the popup, disables its tweens and sets up
 * clicks on it. AppearPopUp and DisapperPopUp play the "in" and "out" tweens with Input blocked
 * while they run, and a click turns the object's name into an eButtonType for the callback set by
 * SetButtonCB.
 */
using System.Collections;

public class MenuParts_ShopAge : MenuPartsBase
{
	//ボタンごとのリナンバ
	public enum eButtonType
	{
		/// <summary>
		/// Values start at 1 and rise by one, so Button_Back is 4; they must match the digits in
		/// the button object names that MyOnClick parses.
		/// </summary>
		Button_1		= 1,
		Button_2		,
		Button_3		,
		Button_Back		,
	}

	//*****************************************
	// メンバ変数宣言
	//*****************************************
	protected UnityEngine.Transform transform_;

	protected ButtonCB buttonCB;			//ボタンのデリゲート関数

	//フェード用
	protected UITweener[] tweens_;
	protected UnityEngine.GameObject objFade_;

	//ラベル取得用
	protected UILabel label01_;
	protected UILabel label02_;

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
		objFade_ = transform_.Find("Screen_Fade").gameObject;

		//フェード用
		tweens_ = NGUITweenUtility.GetTweeners(gameObject, string.Empty);

		//ラベル
		label01_ = transform_.Find("Pos/Button_Set/label_01").GetComponent<UILabel>();
		label02_ = transform_.Find("Pos/Button_Set/label_02").GetComponent<UILabel>();

		isInit_ = true;
	}

	//親からこれを呼び出しパーツ起動
	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();
		gameObject.SetActive(false);

		//フェードも消してあげる
		int i = 0;
		while(i < tweens_.Length)
		{
			tweens_[i].enabled = false;
			i++;
		}

		//タップ設定
		Utility.setupButtonWithArgument( gameObject, true, eButtonTrigger.Click, this, null );
		yield break;
	}

	//ポップアップ表示演出
	public virtual IEnumerator AppearPopUp( bool bFade = true )
	{
		Sound.Instance.playSe(eSe.s_se5, false, 1.0f);
		Input.enable = false;

		gameObject.SetActive(true);
		//フェード不要なら非表示
		if(!bFade)
		{
			// The overlay is only ever turned off in the code shown here, so after
			// AppearPopUp(false) it stays hidden on later openings.
			objFade_.SetActive(false);
		}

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
		//表示されていなければ何もしない
		if(gameObject.activeSelf == false)
		{
			yield break;
		}
		Input.enable = false;

		NGUITweenUtility.Play(tweens_, "out");

		while(NGUITweenUtility.IsPlaying(tweens_, "out"))
		{
			yield return null;
		}

		gameObject.SetActive(false);

		Input.enable = true;
		yield break;
	}

	//ラベルセット
	public virtual void SetLabel01Text( string text )
	{
		label01_.text = text;
	}
	public virtual void SetLabel02Text( string text )
	{
		label02_.text = text;
	}

	private void MyOnClick( UnityEngine.GameObject arg )
	{
		// Names must be "Button" followed by digits, so "Button4" becomes 4, which is Button_Back;
		// int.Parse throws if anything other than digits remains.
		buttonCB((MenuParts_ShopAge.eButtonType)int.Parse(arg.name.Replace("Button", string.Empty)));
	}

	/// <summary>
	/// Sets the button cb.
	/// </summary>
	/// <param name="method">The delegate method.</param>
	public void SetButtonCB(ButtonCB method)
	{
		buttonCB = method;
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

	public delegate void ButtonCB(eButtonType button_type);		//ボタンのデリゲート関数
}
