/*
 * Runs an invitation window with two exclusive layouts: a platform-selection form whose buttons
 * sit under Button_01, and a fixed-phrase screen whose buttons sit under Button_02. Initialize
 * runs once. It finds the children by path, registers eight button objects with
 * Utility.setupButton, and caches the code label's text and the fixed-phrase message as templates.
 * SetInviteCodeText later fills those templates with an invite code. Each OnClick_ButtonN invokes
 * the callback stored by its matching SetButtonCB_ButtonN. The appear and disappear coroutines
 * play the "in" and "out" tweens with input blocked.
 */
using System.Collections;
using UnityEngine;

public class MenuParts_InvitationWindow : MenuPartsBase
{
    /// <summary>
    /// Values index buttonObject_, and Max (8) sizes it. Button1–Button4 and Button8 are children
    /// of Button_01, while Button5–Button7 are children of Button_02.
    /// </summary>
    public enum eButtonType
    {
        Button1 = 0,
        Button2,
        Button3,
        Button4,
		Button5,
		Button6,
		Button7,
		Button8,
        Max
    }

    public delegate void ButtonCB();

	public const float FIXED_PHRASE_COPY_POPUP_DRAW_TIME = 1f;

    private Transform transform_;
    private ButtonCB buttonCB_1;
    private ButtonCB buttonCB_2;
    private ButtonCB buttonCB_3;
    private ButtonCB buttonCB_4;
	private ButtonCB buttonCB_5;
	private ButtonCB buttonCB_6;
	private ButtonCB buttonCB_7;
	private ButtonCB buttonCB_8;

    private UITweener[] tweens_;
    // 背景のマスク
    private GameObject objFade_;
    private UITweener[] tweenFade_;

    private Transform buttonObjectRootTrans01_;
    private Transform buttonObjectRootTrans02_;
    private GameObject[] buttonObject_;

    // 選択画面とurl表示
    private Transform rootTransSelectForm_;
    private Transform rootTransFixedPhrase_;
    /// <summary>
    /// Colliders of the fixed-phrase buttons, switched as a group by SetButtonEnableFixedPhrase.
    /// </summary>
    private BoxCollider[] buttonColliderFixedPhrase_;

    // ラベルのテキスト差し替え
    private UILabel label_SelectFrom_Code_;
    private UILabel label_FixedPhrase_Text_;
    /// <summary>
    /// The templates are captured once, so each SetInviteCodeText call substitutes into the
    /// original text rather than into text already filled with an earlier code.
    /// </summary>
    private string msgSrc_Code_;
    private string msgSrc_FixedPhrase_;
    //-----------------------------------------------------
    //  初期化処理
    //-----------------------------------------------------
	public override void Initialize()
	{
        // Repeat calls return here, so the lookups and the SimpleMessageDraw removal below happen
        // only once.
        if (isInit_ == true)
        {
            return;
        }

        transform_ = transform;
        objFade_ = transform_.FindChild("Screen_Fade").gameObject;
        buttonObjectRootTrans01_ = transform_.FindChild("common_window/Button_01");
        buttonObjectRootTrans02_ = transform_.FindChild("common_window/Button_02");
        buttonObject_ = new GameObject[(int)eButtonType.Max];
        
        rootTransSelectForm_ = transform_.FindChild("common_window/01_Select_Platform");
        rootTransFixedPhrase_ = transform_.FindChild("common_window/02_FixedPhrase");

        tweens_ = NGUITweenUtility.GetTweeners(gameObject);

        // The array is sized from Button_02's child count, and the loop below fills its slots
        // starting at 0.
        buttonColliderFixedPhrase_ = new BoxCollider[buttonObjectRootTrans02_.childCount];

        // Indices 0–3 receive the children "Button1" to "Button4" of Button_01.
        for (int i = 0; i < 4; i++)
        {
            buttonObject_[i] = buttonObjectRootTrans01_.FindChild(string.Format("Button{0}", i+1)).gameObject;
            Utility.setupButton(buttonObject_[i], true, eButtonTrigger.Click, this);
        }

		// どこででもＩＤ発行ボタンの生成
		int iCount = (int)eButtonType.Button8;
		// (int)eButtonType.Button8 is 7, so the child "Button8" of Button_01 goes into the last
		// slot.
		buttonObject_[iCount] = buttonObjectRootTrans01_.FindChild(string.Format("Button{0}", iCount+1)).gameObject;
		Utility.setupButton(buttonObject_[iCount], true, eButtonTrigger.Click, this);

        // URL固定文ボタン設定
        {
            // objetoIndex runs 4, 5, 6, fetching "Button5" to "Button7" from Button_02 and storing
            // their colliders at 0, 1, 2.
            int objetoIndex = 4;
            int colliderIndex = 0;
            for (; objetoIndex <= 6; ++objetoIndex)
            {
                buttonObject_[objetoIndex] = buttonObjectRootTrans02_.FindChild(string.Format("Button{0}", objetoIndex + 1)).gameObject;
                Utility.setupButton(buttonObject_[objetoIndex], true, eButtonTrigger.Click, this);
                buttonColliderFixedPhrase_[colliderIndex] = buttonObject_[objetoIndex].GetComponent<BoxCollider>();
                ++colliderIndex;
            }
        }
        
        label_SelectFrom_Code_ = transform_.FindChild("common_window/01_Select_Platform/Code/text_label").
            GetComponent<UILabel>();
        label_FixedPhrase_Text_ = transform_.FindChild("common_window/02_FixedPhrase/text_label").
            GetComponent<UILabel>();

        // The code label's text as found at startup becomes its template.
        msgSrc_Code_ =  label_SelectFrom_Code_.text;

        // The fixed-phrase template comes from the message table through the ID on the label's
        // SimpleMessageDraw. It is read before that component is destroyed just below.
        msgSrc_FixedPhrase_ = TextMessage.Instance.getMessage(
            label_FixedPhrase_Text_.GetComponent<SimpleMessageDraw>().MessageID );

        GameObject.DestroyImmediate(label_FixedPhrase_Text_.GetComponent<SimpleMessageDraw>());

        isInit_ = true;
	}

    //-----------------------------------------------------
    //  Partsの生成（起動時）
    //-----------------------------------------------------
    public override IEnumerator InitializeParts(Hashtable args)
    {
        Initialize();

        // At startup the tweens are only disabled, not reset to the beginning as FinalizeParts
        // does.
        for (int i = 0; i < tweens_.Length; ++i)
        {
            tweens_[i].enabled = false;
        }

        gameObject.SetActive(false);
        yield break;
    }

    //-----------------------------------------------------
    //  会話ウィンドウを表示（test）
    //-----------------------------------------------------
    public IEnumerator AppearCommonWindowPopUp()
    {
        Sound.Instance.playSe(eSe.s_se5, false, 1f);

        // Input is blocked before activation and restored only after the "in" tween ends. objFade_
        // is a child, so it hides again along with this object in the disappear coroutine.
        Input.enable = false;
        gameObject.SetActive(true);
        objFade_.SetActive(true);
        NGUITweenUtility.Play(tweens_, "in");
        while (NGUITweenUtility.IsPlaying(tweens_, "in"))
        {
            yield return null;
        }
        Input.enable = true;
    }

    public IEnumerator DisapperCommonWindowPopUp()
    {
        Input.enable = false;
        NGUITweenUtility.Play(tweens_, "out");
        while (NGUITweenUtility.IsPlaying(tweens_, "out"))
        {
            yield return null;
        }
        Input.enable = true;
        
        // The window is deactivated only after the "out" tween finishes.
        gameObject.SetActive(false);
    }

    //-----------------------------------------------------
    //  ボタンの挙動設定
    //-----------------------------------------------------
    void OnClick_Button1()
    {
        // Each OnClick_ButtonN is a null-checked call of the callback stored by its
        // SetButtonCB_ButtonN. With no callback set, the click does nothing, and passing null to a
        // setter clears it.
        if (buttonCB_1 != null)
        {
            buttonCB_1();
        }
    }
    public void SetButtonCB_Button1(ButtonCB method)
    {
        buttonCB_1 = method;
    }

    void OnClick_Button2()
    {
        if (buttonCB_2 != null)
        {
            buttonCB_2();
        }
    }

    public void SetButtonCB_Button2(ButtonCB method)
    {
        buttonCB_2 = method;
    }
    void OnClick_Button3()
    {
        if (buttonCB_3 != null)
        {
            buttonCB_3();
        }
    }
    public void SetButtonCB_Button3(ButtonCB method)
    {
        buttonCB_3 = method;
    }

    void OnClick_Button4()
    {
        if (buttonCB_4 != null)
        {
            buttonCB_4();
        }
    }
    public void SetButtonCB_Button4(ButtonCB method)
    {
        buttonCB_4 = method;
    }

    void OnClick_Button5()
    {
        if (buttonCB_5 != null)
        {
            buttonCB_5();
        }
    }
    public void SetButtonCB_Button5(ButtonCB method)
    {
        buttonCB_5 = method;
    }

    void OnClick_Button6()
    {
        if (buttonCB_6 != null)
        {
            buttonCB_6();
        }
    }
    public void SetButtonCB_Button6(ButtonCB method)
    {
        buttonCB_6 = method;
    }

    void OnClick_Button7()
    {
        if (buttonCB_7 != null)
        {
            buttonCB_7();
        }
    }
    public void SetButtonCB_Button7(ButtonCB method)
    {
        buttonCB_7 = method;
    }

    void OnClick_Button8()
    {
        if (buttonCB_8 != null)
        {
            buttonCB_8();
        }
    }
    public void SetButtonCB_Button8(ButtonCB method)
    {
        buttonCB_8 = method;
    }

    //-----------------------------------------------------
    //  レイアウト切り替え
    //-----------------------------------------------------
    /// <summary>
    ///  選択フォーム画面を表示
    /// </summary>
    public void ChangeLayout_SelectForm()
    {
        // The two layout methods are exact opposites: each activates one content root with its
        // button root and deactivates the other pair.
        rootTransSelectForm_.gameObject.SetActive(true);
        buttonObjectRootTrans01_.gameObject.SetActive(true);

        rootTransFixedPhrase_.gameObject.SetActive(false);
        buttonObjectRootTrans02_.gameObject.SetActive(false);
    }

    /// <summary>
    ///  URL固定文画面を表示
    /// </summary>
    public void ChangeLayout_FixedPhrase()
    {
        rootTransSelectForm_.gameObject.SetActive(false);
        buttonObjectRootTrans01_.gameObject.SetActive(false);

        rootTransFixedPhrase_.gameObject.SetActive(true);
        buttonObjectRootTrans02_.gameObject.SetActive(true);
    }

    //-----------------------------------------------------
	//	ラベルの内容を差し替え
	//-----------------------------------------------------
    public void SetInviteCodeText(string inviteCode)
    {
        // Both labels are rebuilt from their cached templates, so calling again with a new code
        // replaces the previous code.
        label_SelectFrom_Code_.text = TextMessage.Instance.castCtrlCode(
            msgSrc_Code_, 1, inviteCode);

        label_FixedPhrase_Text_.text = TextMessage.Instance.castCtrlCode(
            msgSrc_FixedPhrase_, 1, inviteCode);
    }

	//-----------------------------------------------------
	//	固定文URLボタンのコライダーの無効化切り替え
	//-----------------------------------------------------
    public void SetButtonEnableFixedPhrase(bool flg)
    {
        // Only the colliders change, so the buttons stay visible; each affected object's name is
        // logged.
        for (int i = 0; i < buttonColliderFixedPhrase_.Length; ++i)
        {
            buttonColliderFixedPhrase_[i].enabled = flg;
            Debug.Log(buttonColliderFixedPhrase_[i].gameObject.name);
        }
    }

    //-----------------------------------------------------
    //  終了処理
    //-----------------------------------------------------
    public override void FinalizeParts()
    {
        // Resets each tween to its start and disables it, then hides the window.
        for (int i = 0; i < tweens_.Length; ++i)
        {
            tweens_[i].ResetToBeginning();
            tweens_[i].enabled = false;
        }
        gameObject.SetActive(false);
    }
}
