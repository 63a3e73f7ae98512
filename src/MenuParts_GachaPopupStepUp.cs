/// <summary>
/// Step-up form of the gacha popup, adding a step-number label and a step-merit label under the
/// same Gacha node; its four-argument SetLabelText fills these along with the base title and cost.
/// </summary>
public class MenuParts_GachaPopupStepUp : MenuParts_GachaPopup {
    private UILabel labelStepMerit_;
    private UILabel labelStepNum_;
    public MenuParts_GachaPopupStepUp() {
    }
    public override void Initialize() {
        if (isInit_) {
            return;
        }
        base.Initialize();
        labelStepNum_ = transform_.FindChild("common_window/Gacha/Title02_label").GetComponent<UILabel>();
        labelStepMerit_ = transform_.FindChild("common_window/Gacha/Text02_label").GetComponent<UILabel>();
    }
    public void SetLabelText(string title, string stepMerit, string stepNum, string cost) {
        base.SetLabelText(title, cost);
        labelStepMerit_.text = stepMerit;
        labelStepNum_.text = stepNum;
    }
}
