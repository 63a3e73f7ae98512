/*
 * Drives a modal pop-up window built from a prefab hierarchy. Initialize caches the child labels,
 * the six button slots and the three button-row roots by path. InitializeParts runs Initialize,
 * hides the window and passes each of the six buttons to Utility.setupButtonWithArgument. Callers
 * then pick a row with a ChangePatten method, fill the text with one of the SetWindowMainText
 * variants and run an Appear coroutine, which plays the "in" tweens while Input.enable is held off
 * until they finish. MyOnClick turns a clicked button object back into its slot index, records it
 * in selectedButton_ and passes it to the registered callback, and when auto close is on it starts
 * the disappear coroutine.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 汎用ウインドウ パーツ
/// </summary>
public class MenuParts_CommonWindow : MenuPartsBase
{
    /// <summary>
    /// Set in Initialize; every later lookup by path goes through it, so the other methods assume
    /// Initialize has already run.
    /// </summary>
    protected Transform transform_;

    /// <summary>
    /// Receives the slot of the clicked button; the enum value is the index into buttonObject_ and
    /// labelButton_.
    /// </summary>
    public delegate void ButtonCB(eCommonWindowButtonType button_type);

    /// <summary>
    /// Order matches the six paths set up in Initialize: Ok is the single button, Yes and No are
    /// the two-button row, and Left, Center and Right are the three-button row. Button_Max is not a
    /// slot and stands for no choice yet.
    /// </summary>
    public enum eCommonWindowButtonType
    {
        Button_Ok,
        Button_Yes,
        Button_No,
        Button_Left,
        Button_Center,
        Button_Right,
        Button_Max,
    }

    /// <summary>
    /// True from the start of an Appear coroutine until the disappear tween has finished.
    /// </summary>
    public bool isWindowPopUp_ { private set; get; }
    /// <summary>
    /// Set to Button_Max when AppearCommonWindowPopUp starts and to the clicked slot on a click, so
    /// a caller polling it can wait for any value other than Button_Max.
    /// </summary>
    public eCommonWindowButtonType selectedButton_ { private set; get; }

    protected MenuParts_CommonWindow.ButtonCB buttonCB;

    /// <summary>
    /// All tweeners under this object, played by group name in the Appear and Disappear coroutines.
    /// </summary>
    protected UITweener[] tweens_;
    protected GameObject objFade_;
    protected UITweener[] tweenFade_;
    protected UILabel labelWindowMainText_;
    protected UILabel labelWindowMainText_L_;
    protected UILabel titleText_;          //タイトル付きなら変更
    protected UILabel titledMainText_;     //タイトル付きなら変更
    private GameObject continueObj_;
    private UILabel continueText_;

    protected UILabel[] labelButton_;
    /// <summary>
    /// Six button slots indexed by eCommonWindowButtonType; slots 3 to 5 are rebound by the Gacha
    /// and Normal three-button switches.
    /// </summary>
    protected GameObject[] buttonObject_ = null;
    protected GameObject objRoot_1Button_;
    protected GameObject objRoot_2Button_;
    protected GameObject objRoot_3Button_;

    private GameObject loadingIcon_;

    /// <summary>
    /// When true, MyOnClick closes the window after a click. Every Appear coroutine clears it, so
    /// it only holds when it is set after the pop-up starts.
    /// </summary>
    protected bool bAutoClose_ = false;

    /// <summary>
    /// The No button (slot 2), whose normal sprite Switch2ButtonTypeNoButtonSprite swaps.
    /// </summary>
    UIButton uiBUtton2ButtonNo_;

    public override void Initialize()
    {
        // 初期化完了しているなら
        if (isInit_ == true) return;

        transform_ = transform;

        objFade_ = transform_.FindChild("Screen_Fade").gameObject;
        buttonObject_ = new GameObject[6];

        this.tweens_ = NGUITweenUtility.GetTweeners(gameObject, string.Empty);

        string[] path = {
			"common_window/1Button/Button1",
			"common_window/2Button/Button1",
			"common_window/2Button/Button2",
			"common_window/3Button/Button1",
			"common_window/3Button/Button2",
			"common_window/3Button/Button3"
		};

        // Slot i gets path[i], which ties each enum value to its button.
        for (int i = 0; i < 6; i++)
            buttonObject_[i] = transform_.FindChild(path[i]).gameObject;

        labelButton_ = new UILabel[6];

        {
            //本文
            Transform t = transform_.FindChild("common_window/text_label/");

            if (t != null)
            {
                labelWindowMainText_ = transform_.FindChild("common_window/text_label/").GetComponent<UILabel>();
            }
        }

        {
            //本文(左寄せ)
            Transform t = transform_.FindChild("common_window/text_label_l");
            if (t != null)
            {
                labelWindowMainText_L_ = t.GetComponent<UILabel>();
            }
        }

        {
            //コンティニューがあったら
            Transform t = transform_.FindChild("common_window/Continue");

            if (t != null)
            {
                continueObj_ = t.gameObject;
                // GetComponentInChildren without arguments skips inactive objects, so the Continue
                // object is activated just long enough to find its label and then hidden again.
                continueObj_.SetActive(true);
                continueText_ = t.GetComponentInChildren<UILabel>();
                continueObj_.SetActive(false);
            }
        }

        {
            //カジノのメンテナンス用
            {
                Transform t = transform_.FindChild("common_window/with_Title/");

                if (t != null)
                {
                    // The titled layout's root is left active and its two labels are disabled
                    // instead, so SetWindowMainText can show it by enabling them.
                    t.gameObject.SetActive(true);
                    titleText_ = t.FindChild("Title_label").GetComponent<UILabel>();
                    titledMainText_ = t.FindChild("text_label").GetComponent<UILabel>();
                    titleText_.enabled = false;
                    titledMainText_.enabled = false;
                }
            }

        }

        for (int i = 0; i < 6; i++)
            labelButton_[i] = buttonObject_[i].transform.FindChild("back_text").GetComponent<UILabel>();

        objRoot_1Button_ = transform_.FindChild("common_window/1Button").gameObject;
        objRoot_2Button_ = transform_.FindChild("common_window/2Button").gameObject;
        objRoot_3Button_ = transform_.FindChild("common_window/3Button").gameObject;

        // The loading prefab is instantiated once per window. Its Fade child, UIPanel and
        // Rigidbody are removed before it is parented under Root_Panel_Loading, and it stays
        // hidden until showLoadingIcon.
        loadingIcon_ = Instantiate(Resources.Load("Prefabs/GUI/Menu/Panel_Loading")) as GameObject;
        Destroy(loadingIcon_.transform.Find("Fade").gameObject);
        Destroy(loadingIcon_.GetComponent<UIPanel>());
        Destroy(loadingIcon_.GetComponent<Rigidbody>());
        Utility.setParent(loadingIcon_, transform_.Find("Root_Panel_Loading"), true);
        loadingIcon_.SetActive(false);

        objRoot_2Button_.SetActive(true);
        uiBUtton2ButtonNo_ = buttonObject_[2].GetComponent<UIButton>();
        objRoot_2Button_.SetActive(false);

        // Left button of the three-button row, which the continue variant locks for a short time.
        _left_at_3btns = buttonObject_[3].GetComponent<UIButton>();

        isInit_ = true;
    }
    

    public override IEnumerator InitializeParts(Hashtable args = null)
    {
        // Initialize returns at once when isInit_ is already set, so a second call only repeats
        // the hiding and button setup below.
        Initialize();

        isWindowPopUp_ = false;
        gameObject.SetActive(false);
        // Tweens start disabled, so nothing animates until an Appear coroutine plays them.
        for (int i = 0; i < this.tweens_.Length; i++)
            this.tweens_[i].enabled = false;

        {
            GameObject obj = transform_.FindChild("common_window/1Button/Button1").gameObject;
            Utility.setupButtonWithArgument(obj, true, eButtonTrigger.Click, this, null);
        }

        {
            GameObject obj = transform_.FindChild("common_window/2Button/Button1").gameObject;
            Utility.setupButtonWithArgument(obj, true, eButtonTrigger.Click, this, null);
        }

        {
            GameObject obj = transform_.FindChild("common_window/2Button/Button2").gameObject;
            Utility.setupButtonWithArgument(obj, true, eButtonTrigger.Click, this, null);
        }

        {
            GameObject obj = transform_.FindChild("common_window/3Button/Button1").gameObject;
            Utility.setupButtonWithArgument(obj, true, eButtonTrigger.Click, this, null);
        }

        {
            GameObject obj = transform_.FindChild("common_window/3Button/Button2").gameObject;
            Utility.setupButtonWithArgument(obj, true, eButtonTrigger.Click, this, null);
        }

        {
            GameObject obj = transform_.FindChild("common_window/3Button/Button3").gameObject;
            Utility.setupButtonWithArgument(obj, true, eButtonTrigger.Click, this, null);
        }

        // Setup does not finish while input is held off.
        while (Input.enable == false)
            yield return 0;
    }

    public  virtual IEnumerator AppearCommonWindowPopUp()
    {
        Sound.Instance.playSe(eSe.s_se5);
        //ウィンドウが文字を打っている最中に、決定ボタンを押している場合がある
        //ウィンドウのオブジェクトを出した瞬間に消すと、コールバックのしすてむを待っている誰かが困るので、
        //選択ボタンはNoneに初期化してから出す事にする
        selectedButton_ = eCommonWindowButtonType.Button_Max;

        bAutoClose_ = false;
        isWindowPopUp_ = true;
        // Input.enable is false for the whole "in" tween and is set back to true only once
        // IsPlaying reports the tween done.
        Input.enable = false;
        gameObject.SetActive(true);

        // The fade screen and this object's collider are turned on with the window; the NoFade
        // variants leave the fade off and make the collider optional.
        objFade_.SetActive(true);
        collider.enabled = true;

        NGUITweenUtility.Play(this.tweens_, "in");
        while (NGUITweenUtility.IsPlaying(this.tweens_, "in"))
            yield return null;
        Input.enable = true;
    }

    /// <summary>
    /// Same as AppearCommonWindowPopUp but with no fade and a selectable tween group. It does not
    /// reset selectedButton_, so that value may still hold an earlier choice.
    /// </summary>
    public virtual IEnumerator AppearCommonWindowPopUpNoFade(string tweenName = "in", bool bCollider = true)
    {
        Sound.Instance.playSe(eSe.s_se5);

        bAutoClose_ = false;
        isWindowPopUp_ = true;
        Input.enable = false;
        gameObject.SetActive(true);

        objFade_.SetActive(false);
        collider.enabled = bCollider;

        NGUITweenUtility.Play(this.tweens_, tweenName);
        while (NGUITweenUtility.IsPlaying(this.tweens_, tweenName))
            yield return null;
        Input.enable = true;
    }

    /// <summary>
    /// Running instance of ResumeYesIn3BtnsRoutine, kept so that a new continue pop-up or a
    /// disappear can stop it.
    /// </summary>
    private IEnumerator _lock_yes_routine;

    /// <summary>
    /// 続けるウインドウ用
    /// </summary>
    /// <param name="tweenName"></param>
    /// <param name="bCollider"></param>
    /// <returns></returns>
    public  virtual IEnumerator AppearCommonWindowPopUpNoFade_forContinue(string tweenName = "in", bool bCollider = true)
    {
        // A lock left over from an earlier call is stopped first, so two timers never race to
        // unlock the button.
        if (_lock_yes_routine != null) StopCoroutine(_lock_yes_routine);
        _lock_yes_routine = null;

        // The left three-row button is made unclickable, and every UIButton under it is drawn
        // Disabled before the window shows.
        _left_at_3btns.collider.enabled = false;
        foreach (var btn in _left_at_3btns.GetComponentsInChildren<UIButton>())
        {
            btn.SetState(UIButtonColor.State.Disabled, true);
        }

        Sound.Instance.playSe(eSe.s_se5);

        bAutoClose_ = false;
        isWindowPopUp_ = true;
        Input.enable = false;
        gameObject.SetActive(true);

        objFade_.SetActive(false);
        collider.enabled = bCollider;

        NGUITweenUtility.Play(this.tweens_, tweenName);
        while (NGUITweenUtility.IsPlaying(this.tweens_, tweenName))
            yield return null;
        Input.enable = true;

        //3ボタンの場合は、一定時間後にまた左のボタンを押せてよい
        _lock_yes_routine = ResumeYesIn3BtnsRoutine();
        StartCoroutine(_lock_yes_routine);
    }
    private IEnumerator ResumeYesIn3BtnsRoutine()
    {
        // Counts down one second of frame time; at 0.02 s per frame the loop runs about 50 frames.
        // The unlock happens only if neither a new continue pop-up nor DisapperCommonWindowPopUp
        // stops the routine first.
        float stop_time = 1;
        while (stop_time > 0)
        {
            yield return 0;
            stop_time -= Time.deltaTime;
        }

        _left_at_3btns.collider.enabled = true;
        foreach (var btn in _left_at_3btns.GetComponentsInChildren<UIButton>())
        {
            btn.SetState(UIButtonColor.State.Normal, false);
        }
    }

    /// <summary>アクティブにしたら消す版</summary>
    public IEnumerator AppearCommonWindowPopUp(bool bAutoClose)
    {
        gameObject.SetActive(true);
        // The call is virtual, so a subclass's override runs here.
        Coroutine c = StartCoroutine(AppearCommonWindowPopUp());
        isWindowPopUp_ = true;
        // StartCoroutine runs the inner coroutine up to its first yield right away, and that part
        // sets bAutoClose_ to false. Only because the assignment comes after the call does the
        // requested value stay in place.
        bAutoClose_ = bAutoClose;

        // With auto close the callback is dropped, so a click only records selectedButton_ and
        // closes the window.
        if (bAutoClose_)
            buttonCB = null;

        yield return c;
    }

    public IEnumerator DisapperCommonWindowPopUp(string tweenName = "out")
    {
        // An inactive window returns at once without touching input or isWindowPopUp_.
        if (!gameObject.activeSelf) yield break;

        // A pending unlock is cancelled and the left button is restored now, so it is never left
        // locked after closing.
        if (_lock_yes_routine != null)
        {
            StopCoroutine(_lock_yes_routine);
            _lock_yes_routine = null;

            _left_at_3btns.collider.enabled = true;
            foreach (var btn in _left_at_3btns.GetComponentsInChildren<UIButton>())
            {
                btn.SetState(UIButtonColor.State.Normal, false);
            }
        }

        // Input is held off during the out tween, and isWindowPopUp_ turns false only after the
        // tween ends.
        Input.enable = false;
        NGUITweenUtility.Play(tweens_, tweenName);
        while (NGUITweenUtility.IsPlaying(tweens_, tweenName))
        {
            yield return null;
        }

        isWindowPopUp_ = false;
        gameObject.SetActive(false);
        Input.enable = true;
    }

    /// <summary>
    /// Hides every text layout first, then shows one. With an empty title the plain label gets the
    /// text; with a title the titled pair gets the title and the text and the plain label stays
    /// off. SetWindowMainText("msg") fills the plain label, while SetWindowMainText("msg", "T")
    /// fills the titled pair.
    /// </summary>
    public virtual void SetWindowMainText(string text, string title = "")
    {
        if (titleText_ != null)
        {
            titleText_.enabled = false;
        }
        if (titledMainText_ != null)
        {
            titledMainText_.enabled = false;
        }
        if (labelWindowMainText_ != null)
        {
            labelWindowMainText_.enabled = false;
        }

        if (continueObj_ != null)
        {
            continueObj_.SetActive(false);
        }

        if (labelWindowMainText_L_ != null)
        {
            labelWindowMainText_L_.enabled = false;
            labelWindowMainText_L_.gameObject.SetActive(false);
        }

        if (continueObj_ != null)
        {
            continueObj_.SetActive(false);
        }

        if (title == string.Empty)
        {
            if (titleText_ != null)
            {
                titleText_.enabled = false;
            }
            if (titledMainText_ != null)
            {
                titledMainText_.enabled = false;
            }
            labelWindowMainText_.enabled = true;

            if (labelWindowMainText_ != null)
                labelWindowMainText_.text = text;
        }
        else
        {
            labelWindowMainText_.enabled = false;

            if (titleText_ != null)
            {
                titleText_.enabled = true;
                titleText_.text = title;
            }
            if (titledMainText_ != null)
            {
                titledMainText_.enabled = true;
                titledMainText_.text = text;
            }
        }
    }

    /// <summary>
    /// Shows only the left-aligned label. This variant activates that label's GameObject, which
    /// SetWindowMainText and the Continue variant deactivate.
    /// </summary>
    public virtual void SetWindowMainText_l(string text)
    {
        if (titleText_ != null)
        {
            titleText_.enabled = false;
        }
        if (titledMainText_ != null)
        {
            titledMainText_.enabled = false;
        }
        if (labelWindowMainText_ != null)
        {
            labelWindowMainText_.enabled = false;
        }

        if (continueObj_ != null)
        {
            continueObj_.SetActive(false);
        }

        if (labelWindowMainText_L_ != null)
        {
            labelWindowMainText_L_.gameObject.SetActive(true);
            labelWindowMainText_L_.enabled = true;
            labelWindowMainText_L_.text = text;
        }
    }

    /// <summary>
    /// Shows only the Continue block and writes the text to its label; without a Continue child
    /// nothing is shown.
    /// </summary>
    public virtual void SetWindowMainText_BattleContinue(string text)
    {
        if (titleText_ != null)
        {
            titleText_.enabled = false;
        }
        if (titledMainText_ != null)
        {
            titledMainText_.enabled = false;
        }
        if (labelWindowMainText_ != null)
        {
            labelWindowMainText_.enabled = false;
        }
        if (labelWindowMainText_L_ != null)
        {
            labelWindowMainText_L_.gameObject.SetActive(false);
        }

        if (continueObj_ != null)
        {
            continueObj_.SetActive(true);
            continueText_.text = text;
        }
    }

    /// <summary>
    /// Leaves the window inactive afterwards whatever its state before, so call it before an Appear
    /// coroutine. button_type must be below Button_Max, since labelButton_ has six entries.
    /// </summary>
    public virtual void SetButtonText(eCommonWindowButtonType button_type, string text)
    {
        gameObject.SetActive(true);
        if (labelButton_ != null && labelButton_.Length > 0)
            labelButton_[(int)button_type].text = text;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Finds the slot whose object equals arg. An object not in buttonObject_ leaves
    /// selectedButton_ unchanged and skips the callback, but auto close still runs.
    /// </summary>
    private void MyOnClick(GameObject arg)
    {
        for (int i = 0; i < 6; i++)
        {
            if (buttonObject_[i] == arg)
            {
                selectedButton_ = (eCommonWindowButtonType)i;

                if (this.buttonCB != null)
                {
                    Debug.Log(selectedButton_);
                    this.buttonCB(selectedButton_);
                    break;
                }
            }
        }

        // With auto close, a click plays the close sound and starts the out tween.
        if (bAutoClose_ == true)
        {
            Sound.Instance.playSe(eSe.c_se1);
            StartCoroutine(DisapperCommonWindowPopUp());
        }
    }

    /// <summary>
    /// Replaces any earlier callback; AppearCommonWindowPopUp(true) clears it.
    /// </summary>
    public void SetButtonCB(ButtonCB method)
    {
        this.buttonCB = method;
    }

    /// <summary>
    /// With no row active, the window shows no buttons.
    /// </summary>
    public void ChangePatten_0Button()
    {
        objRoot_1Button_.SetActive(false);
        objRoot_2Button_.SetActive(false);
        objRoot_3Button_.SetActive(false);
    }

    /// <summary>
    /// 外部画像を設定したいときに
    /// </summary>
    /// <param name="spriteName"></param>
    public void ChangePatten_1Button(string spriteName = "common_button_02")
    {
        // Sets the sprite before showing the single-button row, so leaving out the argument puts
        // the default sprite back.
        objRoot_1Button_.transform.Find("Button1").GetComponent<UIButton>().normalSprite = spriteName;
        objRoot_1Button_.SetActive(true);
        objRoot_2Button_.SetActive(false);
        objRoot_3Button_.SetActive(false);
    }

    public void ChangePatten_2Button()
    {
        objRoot_1Button_.SetActive(false);
        objRoot_2Button_.SetActive(true);
        objRoot_3Button_.SetActive(false);
    }

    public void ChangePatten_3Button()
    {
        objRoot_1Button_.SetActive(false);
        objRoot_2Button_.SetActive(false);
        objRoot_3Button_.SetActive(true);
    }

    /// <summary>
    /// 利用するならBaseの最初に呼ぶ場合を除いて、表示する直前に呼ぶ
    /// </summary>
    public void Set3Button_GachaVersion()
    {
        // The window is made active for the rebind and then returned to its earlier active state.
        bool savedActiveself = gameObject.activeSelf;

        gameObject.SetActive(true);
        objRoot_3Button_.SetActive(false);
        // The gacha children are bound crosswise: Button2 goes to slot 5 (Button_Right) and
        // Button3 to slot 4 (Button_Center), so a callback receives them that way.
        buttonObject_[3] = transform_.FindChild("common_window/3Button_Gacha/Button1").gameObject;
        buttonObject_[5] = transform_.FindChild("common_window/3Button_Gacha/Button2").gameObject;
        buttonObject_[4] = transform_.FindChild("common_window/3Button_Gacha/Button3").gameObject;
        objRoot_3Button_ = transform_.FindChild("common_window/3Button_Gacha").gameObject;
        labelButton_[3] = buttonObject_[3].transform.FindChild("back_text").GetComponent<UILabel>();
        labelButton_[5] = buttonObject_[5].transform.FindChild("back_text").GetComponent<UILabel>();
        labelButton_[4] = buttonObject_[4].transform.FindChild("back_text").GetComponent<UILabel>();
        // Only the gacha buttons are set up here; InitializeParts set up the normal three-button
        // objects.
        Utility.setupButtonWithArgument(buttonObject_[3], true, eButtonTrigger.Click, this, null);
        Utility.setupButtonWithArgument(buttonObject_[5], true, eButtonTrigger.Click, this, null);
        Utility.setupButtonWithArgument(buttonObject_[4], true, eButtonTrigger.Click, this, null);

        // The continue lock now targets the gacha left button.
        _left_at_3btns = buttonObject_[3].GetComponent<UIButton>();

        gameObject.SetActive(savedActiveself);
    }
    /// <summary>
    ///  Set3Button_GachaVersionを呼んだあと、戻すための関数
    /// </summary>
    public void Set3Button_NormalVersion()
    {
        // Reverses Set3Button_GachaVersion by rebinding slots 3 to 5, their labels and the row
        // root to the normal three-button row in path order.
        bool savedActiveself = gameObject.activeSelf;

        gameObject.SetActive(true);
        objRoot_3Button_.SetActive(false);
        buttonObject_[3] = transform_.FindChild("common_window/3Button/Button1").gameObject;
        buttonObject_[4] = transform_.FindChild("common_window/3Button/Button2").gameObject;
        buttonObject_[5] = transform_.FindChild("common_window/3Button/Button3").gameObject;
        objRoot_3Button_ = transform_.FindChild("common_window/3Button").gameObject;
        labelButton_[3] = buttonObject_[3].transform.FindChild("back_text").GetComponent<UILabel>();
        labelButton_[5] = buttonObject_[5].transform.FindChild("back_text").GetComponent<UILabel>();
        labelButton_[4] =  buttonObject_[4].transform.FindChild("back_text").GetComponent<UILabel>();

        gameObject.SetActive(savedActiveself);
    }

    //前提は、Set3Button_GachaVersion呼んだあと
    public void SetWindowText_GachaVertion()
    {
        // labelWindowMainText_ is repointed to the gacha label, so later SetWindowMainText calls
        // write there until SetWindowText_NormalVertion.
        bool savedActiveself = gameObject.activeSelf;

        gameObject.SetActive(true);
        transform_.FindChild("common_window/text_label").gameObject.SetActive(false);
        labelWindowMainText_ = transform_.FindChild("common_window/Gacha/text_label").GetComponent<UILabel>();
        labelWindowMainText_.gameObject.SetActive(true);
        SimpleMessageDraw sm = labelWindowMainText_.GetComponent<SimpleMessageDraw>();
        // Any SimpleMessageDraw on the gacha label is removed at once with DestroyImmediate, not
        // at frame end.
        if (sm != null) DestroyImmediate(sm);
        // The label's parent, the Gacha container, is activated with it.
        labelWindowMainText_.transform.parent.gameObject.SetActive(true);

        gameObject.SetActive(savedActiveself);
    }
    
    public void SetWindowText_NormalVertion()
    {
        bool savedActiveself = gameObject.activeSelf;

        gameObject.SetActive(true);
        // Hides the gacha label and its container before pointing labelWindowMainText_ back at the
        // normal label.
        transform_.FindChild("common_window/Gacha/text_label").gameObject.SetActive(false);
        transform_.FindChild("common_window/Gacha").gameObject.SetActive(false);
        labelWindowMainText_ = transform_.FindChild("common_window/text_label").GetComponent<UILabel>();
        labelWindowMainText_.gameObject.SetActive(true);

        gameObject.SetActive(savedActiveself);
    }

    public override void FinalizeParts()
    {
        // Rewinds each tween and disables it, so the next Appear starts from the beginning.
        for (int i = 0; i < this.tweens_.Length; i++)
        {
            tweens_[i].ResetToBeginning();
            this.tweens_[i].enabled = false;
        }

        loadingIcon_.SetActive(false);

        gameObject.SetActive(false);
    }

    public void showLoadingIcon(bool bShow)
    {
        loadingIcon_.SetActive(bShow);
    }

    public void Switch2ButtonTypeNoButtonSprite(bool isSpriteBlue)
    {
        if (uiBUtton2ButtonNo_ == null)
            return;

        // true sets "common_button_01" on the No button and false sets "common_button_02"; nothing
        // happens before Initialize has found the button.
        if (isSpriteBlue)
            uiBUtton2ButtonNo_.normalSprite = "common_button_01";
        else
            uiBUtton2ButtonNo_.normalSprite = "common_button_02";


    }

    /// <summary>
    /// Left button of the active three-button row, set in Initialize and by
    /// Set3Button_GachaVersion.
    /// </summary>
    private UIButton _left_at_3btns;
}
