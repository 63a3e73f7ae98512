/*
 * Shows a share window and runs it until it closes. SocialGraphWindowRoutine stores the post text
 * and initializes the window. It then plays the in tweens, waits until isWindowActive_ is cleared,
 * plays the out tweens and finalizes. The window has two layouts, a choice of share targets and a
 * fixed-phrase view, and the two ChangeLayout methods decide which root and button set is active.
 * Share buttons open the services' post pages with the escaped text. Copy buttons put text on the
 * clipboard and show a short popup through a small common window, which is taken from the menu
 * manager or created here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シャアグラフウィンドウ.
/// </summary>
public class MenuParts_SocialGraphWindow : MenuPartsBase
{
	/// <summary>
	/// 露出ボタン
	/// </summary>
	public enum eButtonType
	{
		/// <summary>
		/// シェアボタン Button_01_Minが非表示になる
		/// </summary>
		Button1,

		/// <summary>
		/// Twitter	
		/// </summary>
		Button2,

		/// <summary>
		/// LINE
		/// </summary>
		Button3,

		/// <summary>
		/// 閉じるボタン
		/// </summary>
		Button4,

		/// <summary>
		/// クリップコピー
		/// </summary>
		Button5,

		/// <summary>
		/// facebook
		/// </summary>
		Button6,

		/// <summary>
		/// 戻るボタン
		/// </summary>
        Button7,

		/// <summary>
		/// 招待コードコピーボタン
		/// </summary>
		Button8,

		/// <summary>
		/// ボタンサイズ
		/// </summary>
        Max,
	}

	/// <summary>
	/// 定型文のコピーボタン出力時間
	/// </summary>
	public const float FIXED_PHRASE_COPY_POPUP_DRAW_TIME = 1.0f;


	/// <summary>
	/// Transformクラス
	/// </summary>
	private Transform		transform_;

	/// <summary>
	/// UITweenClass
	/// </summary>
	private UITweener[]		tweens_;

	/// <summary>
	/// ボタンルートのTransform(選択型)
	/// </summary>
	private Transform		buttonObjectRootTrans01_;
	
	/// <summary>
	/// ボタンルートのTransform(定型文型)
	/// </summary>
	private Transform		buttonObjectRootTrans02_;

	/// <summary>
	/// ボタンオブジェクト
	/// </summary>
	private GameObject[]	buttonObject_;

	/// <summary>
	/// 選択型のGameObject
	/// </summary>
	private Transform		rootTransSelectForm_;
	
	/// <summary>
	/// 定型文型のGameObject
	/// </summary>
	private Transform		rootTransFixedPhrase_;

	// 同期用（とりあえず）
	private BoxCollider[] buttonColliderFixedPhrase_;

	/// <summary>
	/// 招待コードを表示するテキスト(SelectForm)
	/// </summary>
	private UILabel			label_SelectFrom_Code_;
	
	/// <summary>
	/// 招待コードを表示するテキスト(FixedPhrase)
	/// </summary>
	private UILabel			label_FixedPhrase_Text_;

	/// <summary>
	/// Labelのもともとの言葉
	/// </summary>
	private string msgSrc_Code_;
	/// <summary>
	/// Both templates keep their control codes, so SetInviteCodeText always substitutes into the
	/// original. Calling it with one code and then another never leaves the first code behind.
	/// </summary>
	private string msgSrc_FixedPhrase_;

	/// <summary>
	/// ウィンドウが消えてよい状態か
	/// </summary>
	private bool			isWindowActive_ = false;


	/// <summary>
	/// ウィンドウタイプ
	/// </summary>
	private MenuParts_CommonWindowSmall	commonWindowSmallParts_;

	/// <summary>
	/// 投稿文
	/// </summary>
	private string snsUpText_ = string.Empty;

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Initialize()
	{
		if (isInit_)
		{
			return;
		}

		transform_ = transform;

		buttonObjectRootTrans01_ = transform_.FindChild("common_window/Button_01");
		buttonObjectRootTrans02_ = transform_.FindChild("common_window/Button_02");
        
		// Indexed by eButtonType, so slot i holds the child named Button followed by i + 1, e.g.
		// Button8 sits at index 7.
		buttonObject_ = new GameObject[(int)eButtonType.Max];

		rootTransSelectForm_ = transform_.FindChild("common_window/01_Select_Platform");
        rootTransFixedPhrase_ = transform_.FindChild("common_window/02_FixedPhrase");


		// UITweenClass
		tweens_ = NGUITweenUtility.GetTweeners(gameObject, string.Empty);

        // ButtonCollider4つある
        buttonColliderFixedPhrase_ = new BoxCollider[buttonObjectRootTrans02_.childCount];

		// Button1 - Button4
		for (int i = 0; i <= (int)eButtonType.Button4; ++i)
		{
			// Button1 to Button4 sit under the select-form root Button_01; Button8 is taken from
			// the same root just below.
			buttonObject_[i] = buttonObjectRootTrans01_.FindChild("Button" + (i + 1)).gameObject;
			Utility.setupButton(buttonObject_[i],
			                    true,
			                    eButtonTrigger.Click,
			                    this);
		}

		{
			int i = (int)eButtonType.Button8;
			buttonObject_[i] = buttonObjectRootTrans01_.FindChild("Button" + (i + 1)).gameObject;
			Utility.setupButton(buttonObject_[i],
			                    true,
			                    eButtonTrigger.Click,
			                    this);
		}

		// Button5 - Button7
		{
            // 定型文コピー型
			int i = (int)eButtonType.Button5;
			int index = 0;
			// Button5 to Button7 sit under the fixed-phrase root Button_02. Their colliders fill
			// buttonColliderFixedPhrase_ from index 0 so SetButtonEnableFixedPhrase can toggle
			// them together.
			for (; i < (int)eButtonType.Button8; ++i)
			{
				buttonObject_[i] = buttonObjectRootTrans02_.FindChild("Button" + (i + 1)).gameObject;
				Utility.setupButton(buttonObject_[i],
				                    true,
				                    eButtonTrigger.Click,
				                    this);

                // 2015.12.25(Fri) ボタン機能しないのでハマっているので、同期を取りたいのでコンポーネントを持って置くことにしてます
                buttonColliderFixedPhrase_[index] = buttonObject_[i].GetComponent<BoxCollider>();
                ++index;
			}
		}

        // ここから各ラベル
        label_SelectFrom_Code_ = transform_.FindChild("common_window/01_Select_Platform/Code/text_label").GetComponent<UILabel>();
        label_FixedPhrase_Text_ = transform_.FindChild("common_window/02_FixedPhrase/text_label").GetComponent<UILabel>();
		
		// 現在ラベルにある文字を保存
		msgSrc_Code_ = label_SelectFrom_Code_.text;
		// The template is read through the SimpleMessageDraw message ID before that component is
		// destroyed on the next line; reversing the order would lose the ID.
		msgSrc_FixedPhrase_ = TextMessage.Instance.getMessage(label_FixedPhrase_Text_.GetComponent<SimpleMessageDraw>().MessageID);
        
		// テキストの生成に邪魔なのでアラームの部分だけ削除
		DestroyImmediate(label_FixedPhrase_Text_.GetComponent<SimpleMessageDraw>());

		// ウィンドウの内容を開けれないので強制セット
		UILabel tempLabel = transform_.FindChild("common_window/01_Select_Platform/text_label").GetComponent<UILabel>();
        if (tempLabel != null)
        {
            var messageDraw = tempLabel.GetComponent<SimpleMessageDraw>();
            if (messageDraw != null)
            {
                DestroyImmediate(messageDraw);
            }
            tempLabel.text = "SNSに自慢を投稿しますか?";
        }
        
		// 小さいウィンドウ
		GameObject objCommonWindowSmall = null;
		{
			// マネージャーを字引きする
			var managerObj = GameObject.FindWithTag("MenuManager");
			if (managerObj != null)
			{
			    var menuManager = managerObj.GetComponent<MenuManager>();
                if (menuManager != null)
                {
                    // Uses the small window held by the MenuManager-tagged object when there is
                    // one; otherwise the block below creates one under this window.
                    commonWindowSmallParts_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindowSmall>("Prefabs/GUI/Menu/Panel_common_window_S");
                }
			}
			
			// 念のため見つからなかった用にスタンドアローンで生成しておく
			if (commonWindowSmallParts_ == null)
			{
				objCommonWindowSmall = Instantiate(Resources.Load("Prefabs/GUI/Menu/Panel_common_window_S")) as GameObject;
				Utility.setParent(objCommonWindowSmall, transform_, true);

				commonWindowSmallParts_ = objCommonWindowSmall.GetComponent<MenuParts_CommonWindowSmall>();
				if (commonWindowSmallParts_ == null)
				{
					// Added when the prefab lacks the component, so commonWindowSmallParts_ is set
					// once this block ends.
					commonWindowSmallParts_ = objCommonWindowSmall.AddComponent<MenuParts_CommonWindowSmall>();
				}
			}
		}
		isInit_ = true;
	}

	/// <summary>
	/// 初期化して使う
	/// </summary>
	public void InitializePartsNoCoroutine(Hashtable args)
	{
		Initialize();

		if (commonWindowSmallParts_ != null)
		{
			// パーツ初期化
			commonWindowSmallParts_.InitializePartsNoCoroutine(args);
		}

        // テキストの内容を初期化
        if (label_FixedPhrase_Text_ != null)
        {
            // The fixed-phrase label shows the post text stored by SocialGraphWindowRoutine,
            // replacing any invite code text set there before.
            label_FixedPhrase_Text_.text = snsUpText_;
        }
        
		// TweenActive
		for (int i = 0; i < tweens_.Length; ++i)
		{
			// Tweens start disabled; AppearWindow turns on the in set when it plays it.
			tweens_[i].enabled = false;
		}

        // レイアウトを元に戻しておく
        ChangeLayout_SelectForm();
	}

	/// <summary>
	/// ウィンドウを出現させる
	/// </summary>
	public IEnumerator AppearWindow()
	{
		Sound.Instance.playSe(eSe.s_se5);

		// AOUT注意項目より追加
		Input.enable = false;
		// Input stays off until the in tweens finish, and isWindowActive_ turns true only then, so
		// UpdateRoutine starts waiting with the window fully shown.
		gameObject.SetActive(true);
		NGUITweenUtility.Play(tweens_, "in");
		while (true == NGUITweenUtility.IsPlaying(tweens_, "in"))
		{
			yield return null;
		}
		Input.enable = true;
		isWindowActive_ = true;
		yield break;
	}

	/// <summary>
	/// ウィンドウを消す
	/// </summary>
	public IEnumerator DisapperWindow()
	{
		// Input is blocked during the out tweens, and the object is deactivated only after they
		// finish.
		Input.enable = false;
		NGUITweenUtility.Play(tweens_, "out");
		while (true == NGUITweenUtility.IsPlaying(tweens_, "out"))
		{
			yield return null;
		}
		Input.enable = true;
		gameObject.SetActive(false);
		isWindowActive_ = false;
		yield break;
	}

	/// <summary>
	/// シャアグラフウィンドウループルーチン
	/// </summary>
	public IEnumerator SocialGraphWindowRoutine(string snsUpText)
	{
		// The text must be stored before InitializePartsNoCoroutine, which copies it into the
		// fixed-phrase label.
		snsUpText_ = snsUpText;

		// アクティブにしておく
		gameObject.SetActive(true);
		InitializePartsNoCoroutine(null);
		yield return StartCoroutine(AppearWindow());

		// Holds here until OnClick_Button4 or DisapperWindow sets isWindowActive_ false.
		yield return StartCoroutine(UpdateRoutine());
		yield return StartCoroutine(DisapperWindow());

		FinalizeParts();

		yield break;
	}

	/// <summary>
	/// 更新
	/// </summary>
	private IEnumerator UpdateRoutine()
	{
		while (isWindowActive_)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Button1
	/// </summary>
	private void OnClick_Button1()
	{
		// 決定SEをならす
		Sound.Instance.playSe(eSe.c_se1);

        // 定型文画面へ切り替え
        ChangeLayout_FixedPhrase();
	}
	
	/// <summary>
	/// Button2
	/// </summary>
	private void OnClick_Button2()
	{
		// With no post text, sharing is skipped with a log; otherwise the escaped text is appended
		// to the Twitter post address.
		if (string.IsNullOrEmpty(snsUpText_))
		{
			Debug.Log("投稿文がありません 投稿先=>twitter");
			return;
		}
		// 決定SEをならす
		Sound.Instance.playSe(eSe.c_se1);

		// 文字列コード変換 
		Application.OpenURL("https://twitter.com/intent/tweet?text=" + GetPostText(snsUpText_));
    }

	/// <summary>
	/// Button3
	/// </summary>
	private void OnClick_Button3()
	{
		// Same guard as Button2; here the escaped text goes after the query mark of the LINE
		// message address.
		if (string.IsNullOrEmpty(snsUpText_))
		{
			Debug.Log("投稿文がありません 投稿先=>line");
			return;
		}
		// 決定SEをならす
		Sound.Instance.playSe(eSe.c_se1);

        // 変換先URL  http://line.me/R/msg/text/?LINEcom
		Application.OpenURL("http://line.me/R/msg/text/?" + GetPostText(snsUpText_));
	}

	/// <summary>
	/// Button4
	/// </summary>
	private void OnClick_Button4()
	{
		// 決定SEをならす
		Sound.Instance.playSe(eSe.c_se2);

		// ループ終わり
		isWindowActive_ = false;
	}
	
	/// <summary>
	/// Button5
	/// </summary>
	private void OnClick_Button5()
	{
		StartCoroutine(Button5Routine());
	}

	/// <summary>
	/// Button5のルーチン
	/// </summary>
	private IEnumerator Button5Routine()
	{
		// 決定SEをならす
		Sound.Instance.playSe(eSe.c_se1);

        // The post text is copied first. While the popup shows for
        // FIXED_PHRASE_COPY_POPUP_DRAW_TIME seconds, the fixed-phrase colliders are off so those
        // buttons take no taps.
        UtilityPlugin.copyClipboard(snsUpText_);

		// 2015.04.16 定型文のコピー確認ウィンドウを表示する
		if (commonWindowSmallParts_ != null)
		{
			// 操作問題修正用
            SetButtonEnableFixedPhrase(false);

            yield return StartCoroutine(commonWindowSmallParts_.auto("コピーしたテスト", FIXED_PHRASE_COPY_POPUP_DRAW_TIME));

            // 操作問題修正用
            SetButtonEnableFixedPhrase(true);
		}
		yield break;
	}

	/// <summary>
	/// Button6
	/// </summary>
	private void OnClick_Button6()
	{
		if (string.IsNullOrEmpty(snsUpText_))
		{
			Debug.Log("投稿文がありません 投稿先=>facebook");
			return;
		}
		// 決定SEをならす
		Sound.Instance.playSe(eSe.c_se1);

        // FacebookURLをウインドウで開く
		Application.OpenURL("http://www.facebook.com");
	}

    /// <summary>
    /// Button7
    /// </summary>
    private void OnClick_Button7()
    {
        // キャンセルSEをならす
        Sound.Instance.playSe(eSe.c_se2);

        // 方法選択画面に戻る
        ChangeLayout_SelectForm();
    }

	/// <summary>
	/// Button8
	/// </summary>
	private void OnClick_Button8()
	{
		StartCoroutine(Button8Routine());
	}

	/// <summary>
	/// Button8のルーチン
	/// </summary>
	private IEnumerator Button8Routine()
	{
		// 決定SEをならす
		Sound.Instance.playSe(eSe.c_se1);

		// 招待コードコピー
		UtilityPlugin.copyClipboard(GetServer_InviteCodeInfoMng.GetInviteInfoData().invite_code);

		// 2015.04.16 定型文のコピー確認ウィンドウを表示する
		if (commonWindowSmallParts_ != null)
		{
			// 操作問題修正用
			SetButtonEnableFixedPhrase(false);

			// Copies the invite code from the server data, then shows the same timed popup with
			// the fixed-phrase colliders off until it ends.
			yield return StartCoroutine(commonWindowSmallParts_.auto("クリップコピーテストテスト", MenuParts_SocialGraphWindow.FIXED_PHRASE_COPY_POPUP_DRAW_TIME));

			// 操作問題修正用
			SetButtonEnableFixedPhrase(true);
		}
	}

    public void ChangeLayout_SelectForm()
    {
        // Exactly one layout is visible: each ChangeLayout method turns one root and its button
        // set on and the other pair off.
        rootTransSelectForm_.gameObject.SetActive(true);
        buttonObjectRootTrans01_.gameObject.SetActive(true);

        rootTransFixedPhrase_.gameObject.SetActive(false);
        buttonObjectRootTrans02_.gameObject.SetActive(false);
    }

    public void ChangeLayout_FixedPhrase()
    {
        rootTransSelectForm_.gameObject.SetActive(false);
        buttonObjectRootTrans01_.gameObject.SetActive(false);

        rootTransFixedPhrase_.gameObject.SetActive(true);
        buttonObjectRootTrans02_.gameObject.SetActive(true);
    }

	/// <summary>
	/// 招待コードセット
	/// </summary>
	public void SetInviteCodeText(string inviteCode)
	{
		// Both labels are rebuilt from the saved templates with inviteCode substituted through
		// castCtrlCode code 1, so Initialize must have run first.
		label_SelectFrom_Code_.text = TextMessage.Instance.castCtrlCode(msgSrc_Code_, 1, inviteCode);

		label_FixedPhrase_Text_.text = TextMessage.Instance.castCtrlCode(msgSrc_FixedPhrase_, 1, inviteCode);
	}

	public void SetButtonEnableFixedPhrase(bool flg)
    {
        // Requires Initialize to have filled the collider array.
        for (int i = 0; i < buttonColliderFixedPhrase_.Length; ++i)
        {
            buttonColliderFixedPhrase_[i].enabled = flg;
            Debug.Log(buttonColliderFixedPhrase_[i].gameObject.name);
        }
    }

    private string GetPostText(string text)
    {
        // The result is escaped by Uri.EscapeDataString for use in a query string, e.g. a space
        // becomes %20 and # becomes %23.
        byte[] textArr = System.Text.Encoding.UTF8.GetBytes(text);
        string result = System.Text.Encoding.UTF8.GetString(textArr);
        result = System.Uri.EscapeDataString(result);
        return result;
    }

	public override void FinalizeParts()
	{
		// Rewinds and disables the tweens so the next AppearWindow plays from the start. isInit_
		// stays true, so the lookups are kept for the next show.
		for (int i = 0; i < tweens_.Length; ++i)
		{
			tweens_[i].ResetToBeginning();
			tweens_[i].enabled = false;
		}
		gameObject.SetActive(false);
	}
}
