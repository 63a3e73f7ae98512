/*
 * Lets the player select several owned cranes for decomposition and shows the scrap they would
 * yield next to the player's current scrap. It reuses the base crane-select screen, hiding the
 * money, exp and level labels and showing the decomposition panel instead. Each icon click goes
 * through MyOnClick, which refuses locked, targeted or in-use cranes before the base toggles the
 * selection. The scrap total and the OK/Reset button state are then recomputed. OK passes the
 * selected cranes to the registered callback, and Reset clears the selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuParts_DecompositionCraneSelect : MenuParts_CraneSelect
{
    public delegate void ButtonCB_DecompositionCraneSelect(List<Param.UserCrane> cranes);

    private int getScrap_;
    public int deconpositePrice { get { return getScrap_; } }
    private UILabel labelGetScrap_;
    private UILabel labelHaveScrap_;

    private ButtonCB_DecompositionCraneSelect buttonCB_DecompositionCraneSelect = null;

    List<UIButton> buttons_;

    public override void Initialize()
    {
        if (isInit_ == true)
        {
            return ;
        }

        base.Initialize();

        Transform infoParent = transform_.Find("UI/Under/Change");

        //パラメータ非表示にする
        infoParent.Find("Label_Money").gameObject.SetActive(false);
        infoParent.Find("Label_Money_Value").gameObject.SetActive(false);
        infoParent.Find("Label_Exp").gameObject.SetActive(false);
        infoParent.Find("Label_Exp_Value").gameObject.SetActive(false);
        infoParent.Find("Label_Lv").gameObject.SetActive(false);
        infoParent.Find("Label_Lv_Value").gameObject.SetActive(false);

        Transform decompo = infoParent.Find("Crane_Decomposition");
        decompo.gameObject.SetActive(true);

        labelGetScrap_ = decompo.Find("Label_GetIron_Value").GetComponent<UILabel>();
        labelHaveScrap_ = decompo.Find("Label_HaveIron_Value").GetComponent<UILabel>();

        // buttons_ holds the OK button's UIButton components first, then Reset's;
        // updateButtonEnable reads buttons_[0] as the reference state.
        buttons_ = new List<UIButton>();
        buttons_.AddRange(infoParent.Find("OKButton").GetComponents<UIButton>());
        buttons_.AddRange(infoParent.Find("ResetButton").GetComponents<UIButton>());

        Utility.setupButton(infoParent.Find("OKButton").gameObject, true, eButtonTrigger.Click, this);
        Utility.setupButton(infoParent.Find("ResetButton").gameObject, true, eButtonTrigger.Click, this);

        selectCraneMaxNum_ = 10;     //選択クレーン最大数
    }

    public override IEnumerator InitializeParts(Hashtable args)
    {
        Initialize();

        yield return StartCoroutine(base.InitializeParts(args));

        // Initialize ran before the base coroutine, so the scrap labels exist here; with the
        // selection now empty, updateButtonEnable disables OK and Reset.
        ResetSelectedCrane();
        updateButtonEnable();
    }

    public override void FinalizeParts()
    {
        base.FinalizeParts();

        return ;
    }

    public int getGetScrap()
    {
        return getScrap_;
    }

    public override void ResetSelectedCrane()
    {
        base.ResetSelectedCrane();

        getScrap_ = 0;
        labelGetScrap_.text = getScrap_.ToString();

        // Current scrap is read from the user data cache on each reset.
        labelHaveScrap_.text = GetServer_UserDataMng.GetUserData().scrap_now.ToString();
    }

    void OnClick_ResetButton()
    {
        Sound.Instance.playSe(eSe.c_se2);

        ResetSelectedCrane();
        updateButtonEnable();
    }

    //分解決定
    void OnClick_OKButton()
    {
        // With no callback registered, OK does nothing; otherwise the callback gets the UserCrane
        // of each selected entry, in selection-list order.
        if( buttonCB_DecompositionCraneSelect != null )
        {
            List<Param.UserCrane> craneList = new List<Param.UserCrane>();
            foreach (SelectedCraneInfo craneInfo in craneData_SelectedCranes_)
            {
                craneList.Add(craneInfo.userCrane_);
            }
            buttonCB_DecompositionCraneSelect(craneList);
        }
    }

    public void SetButtonCB_DecompositionCraneSelect(ButtonCB_DecompositionCraneSelect method)
    {
        buttonCB_DecompositionCraneSelect = method;
    }

    protected override void MyOnClick(GameObject arg)
    {
        foreach (MenuParts_IconCrane craneIcon in craneIcons_)
        {
            // A click on a crane that is a target, is in use, or has is_lock equal to 1 only plays
            // a sound and returns, so it never enters the selection.
            if (craneIcon.GetButtonObject() == arg &&
                (craneIcon.IsStateTarget() || craneIcon.IsStateUsing() || craneIcon.getUserCrane().is_lock == 1))
                {
                    Sound.Instance.playSe(eSe.c_se3);
                    return;
                }
        }

        base.MyOnClick(arg);
        updateGetScrap();
        updateButtonEnable();
    }

    private void updateGetScrap()
    {
        // The total is rebuilt from the whole selection instead of adjusted per click, so
        // deselection is handled too; e.g. cranes priced 120 and 80 give 200.
        getScrap_ = 0;
        foreach (SelectedCraneInfo craneInfo in craneData_SelectedCranes_)
        {
            getScrap_ += MasterData.getCraneSellingPrice(craneInfo.userCrane_);
        }

        labelGetScrap_.text = getScrap_.ToString();
    }

    public void updateButtonEnable()
    {
        // Buttons are enabled only while at least one crane is selected; if the first button's
        // collider already matches, the loop is skipped.
        bool enable = craneData_SelectedCranes_.Count > 0;
        if (buttons_[0].GetComponent<Collider>().enabled == enable) return ;

        for (int i = 0; i < buttons_.Count; ++i)
        {
            buttons_[i].GetComponent<Collider>().enabled = enable;
            buttons_[i].SetState(enable ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
        }
    }

    public override void updateLockIcon(int u_crane_id)
    {
        // After the base updates the lock icon, the total and buttons are recomputed from the
        // current selection.
        base.updateLockIcon(u_crane_id);
        updateGetScrap();
        updateButtonEnable();
    }
}
