/// <summary>
/// Gacha draw confirmation popup with a title, a cost and yes/no buttons. Initialize binds the
/// labels and button texts once, and InitializeParts hides the popup with its tweens switched off.
/// AppearPopUp and DisapperPopUp play the in and out tweens while input is held off, and MyOnClick
/// turns a pressed button into an eButtonType for the callback given to SetButtonCB.
/// MenuParts_GachaPopupStepUp extends Initialize and SetLabelText.
/// </summary>
public class MenuParts_GachaPopup : MenuPartsBase {
    protected UnityEngine.Transform transform_;
    protected MenuParts_GachaPopup.ButtonCB buttonCB;
    protected UITweener[] tweens_;
    protected UnityEngine.GameObject objFade_;
    protected UILabel labelTitle_;
    protected UILabel labelCost_;
    public MenuParts_GachaPopup() {
    }
    public override void Initialize() {
        if (isInit_) {
            return;
        }
        transform_ = base.transform;
        objFade_ = transform_.Find("Screen_Fade").gameObject;
        // Collected once, so appearing, disappearing and finalizing all drive the same tweeners.
        tweens_ = NGUITweenUtility.GetTweeners(base.gameObject, string.Empty);
        UnityEngine.Transform gachaTrans = transform_.Find("common_window/Gacha");
        labelTitle_ = gachaTrans.Find("Title_label").GetComponent<UILabel>();
        labelCost_ = gachaTrans.Find("Cost_label").GetComponent<UILabel>();
        gachaTrans.gameObject.SetActive(true);
        UnityEngine.Transform buttonTrans = transform_.Find("common_window/2Button");
        buttonTrans.gameObject.SetActive(true);
        buttonTrans.Find("Button1/back_text").GetComponent<UILabel>().text = TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_yes);
        buttonTrans.Find("Button2/back_text").GetComponent<UILabel>().text = TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_no);
        Utility.setupButtonWithArgument(base.gameObject, true, eButtonTrigger.Click, this, null);
        isInit_ = true;
    }
    public override System.Collections.IEnumerator InitializeParts(System.Collections.Hashtable args) {
        Initialize();
        base.gameObject.SetActive(false);
        int i = 0;
        // The tweens are switched off so none plays on the hidden popup before AppearPopUp.
        while (i < tweens_.Length) {
            tweens_[i].enabled = false;
            i++;
        }
        yield break;
    }
    public virtual System.Collections.IEnumerator AppearPopUp() {
        Sound.Instance.playSe(eSe.s_se5, false, 1f);
        // Input stays off for the whole in-tween and comes back once it stops; the disable and the
        // enable form one pair of the counted Input.enable.
        Input.enable = false;
        base.gameObject.SetActive(true);
        NGUITweenUtility.Play(tweens_, "in");
        while (NGUITweenUtility.IsPlaying(tweens_, "in")) {
            yield return null;
        }
        Input.enable = true;
    }
    public System.Collections.IEnumerator DisapperPopUp() {
        // A popup that is already hidden returns at once, without touching input or tweens.
        if (!base.gameObject.activeSelf) {
            yield break;
        }
        Input.enable = false;
        NGUITweenUtility.Play(tweens_, "out");
        while (NGUITweenUtility.IsPlaying(tweens_, "out")) {
            yield return null;
        }
        base.gameObject.SetActive(false);
        Input.enable = true;
    }
    public virtual void SetLabelText(string title, string cost) {
        labelTitle_.text = title;
        labelCost_.text = cost;
    }
    private void MyOnClick(UnityEngine.GameObject arg) {
        // The button's name with "Button" removed is the number: Button1 gives Button_Yes and
        // Button2 gives Button_No. buttonCB is invoked without a null check, so SetButtonCB must
        // come before any click.
        buttonCB.Invoke((MenuParts_GachaPopup.eButtonType)(int.Parse(arg.name.Replace("Button", string.Empty))));
    }
    public void SetButtonCB(MenuParts_GachaPopup.ButtonCB method) {
        buttonCB = method;
    }
    public override void FinalizeParts() {
        // The tweens go back to their start and are switched off, so the next AppearPopUp plays
        // from the beginning.
        for (int i = 0; i < tweens_.Length; i++) {
            tweens_[i].ResetToBeginning();
            tweens_[i].enabled = false;
        }
        base.gameObject.SetActive(false);
    }
    public delegate void ButtonCB(MenuParts_GachaPopup.eButtonType button_type);
    public enum eButtonType : int {
        Button_Yes = 1,
        Button_No = 2,
        Max = 3,
    }
}
