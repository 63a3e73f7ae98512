/// <summary>
/// Reuses the common window as a private word prompt: Initialize hides its text label and title,
/// shows the input block, and fills the input with the word kept from the last getPrivateWord call,
/// which carries over between instances because it is static.
/// </summary>
public class MenuParts_PrivateWord : MenuParts_CommonWindow
{
    private UIInput inputPrivateWord_;

    private static string privateWord_;

    override public void Initialize()
    {
        // The guard comes before base.Initialize so the base setup also runs only once.
        if (isInit_)
        {
            return;
        }

        base.Initialize();

        SetButtonText(eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_ok));

        UnityEngine.Transform commonWindowTransform_ = transform_.Find("common_window");
        commonWindowTransform_.Find("text_label").gameObject.SetActive(false);
        commonWindowTransform_.Find("with_Title").gameObject.SetActive(false);
        commonWindowTransform_.Find("Coliseum_02").gameObject.SetActive(true);

        this.inputPrivateWord_ = commonWindowTransform_.Find("Coliseum_02/Input").GetComponent<UIInput>();

        // A null or empty stored word leaves the input at its existing value.
        if (!string.IsNullOrEmpty(privateWord_))
        {
            this.inputPrivateWord_.value = privateWord_;
        }
    }

    public string getPrivateWord()
    {
        // Reads inputPrivateWord_.value and stores it for the next window.
        privateWord_ = this.inputPrivateWord_.value;

        return privateWord_;
    }
}
