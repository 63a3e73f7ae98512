/*
 * A larger variant of the common window whose main text sits in a scroll view, with a separate
 * title label. Its Initialize caches the same six button slots and rows, plus the scroll view and
 * the label's default alignment and content pivot. It skips the title, continue and loading icon
 * parts that the base sets up. Each Appear call first resets the pivot, alignment and scroll
 * position, then runs the inherited pop-up coroutine, and finally resizes the label's collider to
 * fit the new text.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// 大きな文章を表示できる汎用ウインドウ パーツ
/// </summary>
public class MenuParts_CommonWindowLarge : MenuParts_CommonWindow
{
    private UILabel labelWindowTitleText_;
    private UIScrollView scrollWondowMainText_;

    /// <summary>
    /// Read in Initialize and restored on every plain Appear, so a centered layout does not carry
    /// over to the next message.
    /// </summary>
    private UIWidget.Pivot pivotScrollViewDef_;
    private NGUIText.Alignment mainTextDefaultAlignment_;

    /// <summary>
    /// Does not call the base Initialize, so fields only the base fills, such as the continue
    /// label, the No-button reference and the left three-row button, stay unset here.
    /// </summary>
    public override void Initialize()
    {
        // 初期化完了しているなら
        if (isInit_ == true) return;

        transform_ = transform;

        objFade_ = transform_.FindChild("Screen_Fade").gameObject;
        buttonObject_ = new GameObject[6];

        this.tweens_ = NGUITweenUtility.GetTweeners(this.gameObject, string.Empty);

        string[] path = {
			"common_window/1Button/Button1",
			"common_window/2Button/Button1",
			"common_window/2Button/Button2",
			"common_window/3Button/Button1",
			"common_window/3Button/Button2",
			"common_window/3Button/Button3"
		};

        for (int i = 0; i < 6; i++)
            this.buttonObject_[i] = transform_.FindChild(path[i]).gameObject;

        labelButton_ = new UILabel[6];

        // The main label lives inside the scroll view's Draggable child.
        labelWindowMainText_ = transform_.FindChild("common_window/ScrollView/Draggable/text_label").GetComponent<UILabel>();
        labelWindowTitleText_ = transform_.FindChild("common_window/title_label").GetComponent<UILabel>();

        for (int i = 0; i < 6; i++)
            labelButton_[i] = buttonObject_[i].transform.FindChild("back_text").GetComponent<UILabel>();

        if (labelWindowMainText_ != null)
        {
            mainTextDefaultAlignment_ = labelWindowMainText_.alignment;
        }

        scrollWondowMainText_ = transform_.FindChild("common_window/ScrollView").GetComponent<UIScrollView>();
        pivotScrollViewDef_ = scrollWondowMainText_.contentPivot;
        
        objRoot_1Button_ = transform_.FindChild("common_window/1Button").gameObject;
        objRoot_2Button_ = transform_.FindChild("common_window/2Button").gameObject;
        objRoot_3Button_ = transform_.FindChild("common_window/3Button").gameObject;

        isInit_ = true;
    }

    /// <summary>
    /// Unlike the base version, it leaves isWindowPopUp_ as it was.
    /// </summary>
    public override IEnumerator InitializeParts(Hashtable args)
    {
        Initialize();

        gameObject.SetActive(false);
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

        while (Input.enable == false)
            yield return 0;
    }

    public override IEnumerator AppearCommonWindowPopUp()
    {
        gameObject.SetActive(true);

        scrollWondowMainText_.contentPivot = pivotScrollViewDef_;
        labelWindowMainText_.alignment = mainTextDefaultAlignment_;
        // ResetPosition after restoring the pivot moves the content back to its start before the
        // tween.
        scrollWondowMainText_.ResetPosition();

        // The base coroutine plays the sound, fade and "in" tween; ResizeCollider runs only after
        // it ends.
        yield return StartCoroutine(base.AppearCommonWindowPopUp());

        labelWindowMainText_.ResizeCollider();
    }

    /// <summary>
    /// Like AppearCommonWindowPopUp, but lets the caller center the scroll content and the label
    /// alignment; each falls back to the saved default when its flag is off.
    /// </summary>
    public IEnumerator AppearCommonWindowPopUpPibotSelect(bool isScrollpibotCenter = false , bool isLabelAlignCenter = false)
    {
        gameObject.SetActive(true);
        // Text is centered only when it is shorter than the visible area. Longer text uses the
        // default pivot so it can still scroll from the top.
        if (isScrollpibotCenter)
        {
            // A label 200 high in a view 300 high gets the Center pivot; at 400 high it keeps the
            // default pivot.
            float TextH = labelWindowMainText_.height;
            Vector2 scrViewSize = scrollWondowMainText_.panel.GetViewSize();
            if (TextH < scrViewSize.y)
            {
                scrollWondowMainText_.contentPivot = UIWidget.Pivot.Center;
            }
            else
            {
                scrollWondowMainText_.contentPivot = pivotScrollViewDef_;
            }
        }
        else
        {
            scrollWondowMainText_.contentPivot = pivotScrollViewDef_;
        }

        if (isLabelAlignCenter)
        {
            labelWindowMainText_.alignment = NGUIText.Alignment.Center;
        }
        else
        {
            labelWindowMainText_.alignment = mainTextDefaultAlignment_;
        }

        scrollWondowMainText_.ResetPosition();

        yield return StartCoroutine(base.AppearCommonWindowPopUp());

        labelWindowMainText_.ResizeCollider();
    }

    public void SetWindowTitleText(string text)
    {
        if (labelWindowTitleText_ != null)
        {
            labelWindowTitleText_.text = text;
        }
    }

    /// <summary>
    /// The title argument is ignored; the title is set through SetWindowTitleText.
    /// </summary>
    public override void SetWindowMainText(string text, string title = "")
    {
        if (labelWindowMainText_ != null)
        {
            labelWindowMainText_.text = text;
        }
    }

    /// <summary>
    /// Unlike the base handler, it does not record selectedButton_ and never auto-closes; it only
    /// passes the slot to the callback.
    /// </summary>
    private void MyOnClick(GameObject arg)
    {
        for (int i = 0; i < 6; i++)
        {
            if (buttonObject_[i] == arg)
            {
                if (this.buttonCB != null)
                {
                    Debug.Log((eCommonWindowButtonType)i);
                    this.buttonCB((eCommonWindowButtonType)i);
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Same rewind as the base, but without hiding the loading icon.
    /// </summary>
    public override void FinalizeParts()
    {
        for (int i = 0; i < this.tweens_.Length; i++)
        {
            tweens_[i].ResetToBeginning();
            this.tweens_[i].enabled = false;
        }

        gameObject.SetActive(false);
    }
}
