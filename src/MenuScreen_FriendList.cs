/*
 * Drives the friend list screen. InitializeMenu loads the parts by prefab path and hides the list,
 * sort, friend window and detail parts while the user friend list is fetched with input blocked.
 * It then shows the list, sort and friend window parts again, passes the friend count to each part
 * and wires every button callback. execute resets the saved unchecked-friend counter and, when the
 * fetch gave no friends, shows a one-button window that leads to the friend list select screen.
 * Choosing a friend stores it in choiceFriendData_ for the window handlers, which show its unit in
 * the detail part or send a friend list update and then request a transition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Param;
using UnityEngine;
using Object = UnityEngine.Object;

public class MenuScreen_FriendList : MenuScreenBase
{
    /// <summary>
    /// Indices into useMenuParts_ and menuPartsObj_; each constant must match the position of its
    /// path in useMenuParts_, so inserting a path means renumbering the constants after it.
    /// </summary>
    private const int USE_PARTS_FRIEND_LIST = 0;
    private const int USE_PARTS_MENU_BG = 1;
    private const int USE_PARTS_MAIN_UI = 2;
    private const int USE_PARTS_FRIEND_SORT_PANEL = 3;
    private const int USE_PARTS_FRIEND_WINDOW = 4;
    private const int USE_PARTS_MONSTER_DITAIL = 5;
    private const int USE_PARTS_COMMON_WINDOW = 6;

    /// <summary>
    /// Holds the GameObjects returned by GetMenuParts, one per entry of useMenuParts_; allocated in
    /// InitializeMenu only when missing and kept across re-initializations.
    /// </summary>
    private GameObject[]                    menuPartsObj_ = null;
    private MenuParts_FriendList            menuParts_FriendList_;
    private MenuParts_MenuBG                menuParts_MenuBG_;
    private MenuParts_MainUI                menuParts_MainUi_;
    private MenuParts_FriendSortPanel       menuParts_SortPanel_;
    private MenuParts_FriendWindowTipDraw   menuParts_FriendWindow_;
    private MenuParts_MonsterDetail         menuParts_MonsterDitail_;
    private MenuParts_CommonWindow          menuParts_CommonWindow_;
    /// <summary>
    /// The friend last chosen in FriendListChoice; FriendWindow_Confirmation and
    /// FriendWindow_DeleteConfirm read it, so a friend must have been chosen before either runs.
    /// </summary>
    private Param.FriendData                choiceFriendData_;

    /// <summary>
    /// Paths in USE_PARTS_* order; the main UI entry is a bare name rather than a Prefabs path and
    /// is fetched with the non-generic GetMenuParts.
    /// </summary>
    private string[] useMenuParts_ = new string[]
        {
            "Prefabs/GUI/Menu/Panel_Friend_List",
            "Prefabs/GUI/Menu/Panel_MenuBg",
            "Menu_MainUI",
            "Prefabs/GUI/Menu/Panel_Friend_Sort",
            "Prefabs/GUI/Menu/Panel_Friend_window",
            "Prefabs/GUI/Menu/Panel_monster_detail",
            "Prefabs/GUI/Battle/Panel_common_window"
        };

    public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
    {
        // Waits for the base initialization to finish before touching any parts.
        yield return StartCoroutine(base.InitializeMenu(menuManager, args));

        // Allocates only when missing or empty, so a reused instance keeps its array; every slot
        // is overwritten below either way.
        if (menuPartsObj_ == null || menuPartsObj_.Length == 0)
        {
            menuPartsObj_ = new GameObject[useMenuParts_.Length];
        }

        menuPartsObj_[USE_PARTS_FRIEND_LIST]        = menuManager_.GetMenuParts<MenuParts_FriendList>(useMenuParts_[USE_PARTS_FRIEND_LIST]);
        menuPartsObj_[USE_PARTS_MENU_BG]            = menuManager_.GetMenuParts<MenuParts_MenuBG>(useMenuParts_[USE_PARTS_MENU_BG]);
        menuPartsObj_[USE_PARTS_MAIN_UI]            = menuManager_.GetMenuParts(useMenuParts_[USE_PARTS_MAIN_UI]);
        menuPartsObj_[USE_PARTS_FRIEND_SORT_PANEL]  = menuManager_.GetMenuParts<MenuParts_FriendSortPanel>(useMenuParts_[USE_PARTS_FRIEND_SORT_PANEL]);
        menuPartsObj_[USE_PARTS_FRIEND_WINDOW]      = menuManager_.GetMenuParts<MenuParts_FriendWindowTipDraw>(useMenuParts_[USE_PARTS_FRIEND_WINDOW]);
        menuPartsObj_[USE_PARTS_MONSTER_DITAIL]     = menuManager_.GetMenuParts<MenuParts_MonsterDetail>(useMenuParts_[USE_PARTS_MONSTER_DITAIL]);
        menuPartsObj_[USE_PARTS_COMMON_WINDOW]      = menuManager_.GetMenuParts<MenuParts_CommonWindow>(useMenuParts_[USE_PARTS_COMMON_WINDOW]);

        // Each lookup assumes the matching slot above holds an object carrying that component.
        menuParts_FriendList_  = menuPartsObj_[USE_PARTS_FRIEND_LIST].GetComponent<MenuParts_FriendList>();
        menuParts_MenuBG_      = menuPartsObj_[USE_PARTS_MENU_BG].GetComponent<MenuParts_MenuBG>();
        menuParts_MainUi_      = menuPartsObj_[USE_PARTS_MAIN_UI].GetComponent<MenuParts_MainUI>();
        menuParts_SortPanel_   = menuPartsObj_[USE_PARTS_FRIEND_SORT_PANEL].GetComponent<MenuParts_FriendSortPanel>();
        menuParts_FriendWindow_= menuPartsObj_[USE_PARTS_FRIEND_WINDOW].GetComponent<MenuParts_FriendWindowTipDraw>();
        menuParts_MonsterDitail_=menuPartsObj_[USE_PARTS_MONSTER_DITAIL].GetComponent<MenuParts_MonsterDetail>();
        menuParts_CommonWindow_=menuPartsObj_[USE_PARTS_COMMON_WINDOW].GetComponent<MenuParts_CommonWindow>();

        // The list, sort, friend window and detail parts stay hidden while the server request
        // below is in flight.
        menuParts_FriendList_.gameObject.SetActive(false);
        menuParts_SortPanel_.gameObject.SetActive(false);
        menuParts_FriendWindow_.gameObject.SetActive(false);
        menuParts_MonsterDitail_.gameObject.SetActive(false);

	    // Input is blocked and the loading icon shown for the whole friend list fetch; both are
	    // restored right after it returns.
	    Input.enable = false;
	    menuManager.EnableLoadingIcon(true);

        // Waits until the user friend list has been fetched; GetUserFriend below and in later
        // methods reads its result.
        yield return StartCoroutine(GetServer_UserFriendMng.GetServer_UserFriendList(false));

	    menuManager.EnableLoadingIcon(false);
	    Input.enable = true;
	
	    menuParts_FriendList_.gameObject.SetActive(true);
        menuParts_SortPanel_.gameObject.SetActive(true);
        menuParts_FriendWindow_.gameObject.SetActive(true);
        // The detail part stays hidden; only the friend window's first button and
        // MonsterDitailbackButton switch it on and off.
        menuParts_MonsterDitail_.gameObject.SetActive(false);
	
	    // A null args is replaced so the friend count can be added; every part below then receives
	    // the same table.
	    if (args == null)
	    {
	        args = new Hashtable();
	    }
	
	    Param.FriendData[] userFriend = GetServer_UserFriendMng.GetUserFriend();
	    // Passes the friend count to the parts, 0 when the fetch left no array; for example 12
	    // friends gives friendNum = 12.
	    args.Add("friendNum", userFriend != null ? userFriend.Length : 0);
	
        // These part initializations are started without waiting, so they run alongside the rest
        // of this method and execute.
        StartCoroutine(menuParts_FriendList_.InitializeParts(args));
        StartCoroutine(menuParts_MenuBG_.InitializeParts(args));
        StartCoroutine(menuParts_SortPanel_.InitializeParts(args));
        StartCoroutine(menuParts_FriendWindow_.InitializeParts(args));
        StartCoroutine(menuParts_CommonWindow_.InitializeParts(args));

        // Transition-through stays on for the list while this screen is up; the back and
        // no-friends paths switch it off before leaving.
        menuParts_FriendList_.SetTransitionThrough(true);

        menuParts_MainUi_.GetSubWindowObject().SetActive(true);
        menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(7100);
        menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);

        // The friend window callback set here is set again on every friend choice, because the
        // delete flow swaps it for the delete-confirm handler.
        menuParts_SortPanel_.SetButtonCB_ApplyButton(OnButton_SortPanelApplyButton);
        menuParts_FriendList_.SetButtonCB_SortButton(OnButton_SortButton);
        menuParts_FriendList_.SetButtonCB_ChoiceFriendList(OnButton_FriendListChoice);
        menuParts_FriendList_.SetButtonCB_SelectingTip(OnButton_SelectingFriendTip);
        menuParts_FriendWindow_.SetButtonCB(OnButton_FriendWindow_Confirmation);
        menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindow_NoFriendList);

        menuParts_FriendWindow_.SetEnableScreenfade(true);

        menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40044));

        // execute is started without waiting, so InitializeMenu ends while it is still running.
        StartCoroutine(execute());
    }

    protected override IEnumerator execute()
    {
        yield return StartCoroutine(base.execute());
        // Each run zeroes the saved unchecked friend counter, saves it at once and turns off the
        // main UI event icon.
        LocalSaveData.Instance.no_checked_friend_num_ = 0;
        LocalSaveData.Instance.save();
        menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().UpdateEventIcon(false);

        Debug.Log("MenuScreen MaterialLabListSelect start.");

        Param.FriendData[] userFriend = GetServer_UserFriendMng.GetUserFriend();
	    // With no friends, a one-button common window is shown; its button goes through
	    // OnButton_CommonWindow_NoFriendList, which leaves for the friend list select screen.
	    if (userFriend == null || userFriend.Length == 0)
        {
            menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
            menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(7119));
            menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(7118), string.Empty);
            yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
        }
    }

    public override IEnumerator InitializeTween()
    {
        menuParts_FriendList_.gameObject.SetActive(true);
        // Starts the list with the array from the last fetch; a null result is passed on
        // unchanged.
        yield return StartCoroutine(menuParts_FriendList_.StartFriendList(GetServer_UserFriendMng.GetUserFriend()));
    }

    public override IEnumerator FinalizeTween()
    {
        // Skips the end tween when the list is hidden, for example while the detail part is shown.
        if (menuParts_FriendList_.gameObject.activeSelf)
        {
            yield return StartCoroutine(menuParts_FriendList_.EndFriendList());
        }
    }

    /// <summary>
    /// With isFading, the sub window and both transition-through flags are turned off; the list
    /// part is finalized in either case.
    /// </summary>
    public override void FinalizeMenu(bool isFading)
    {
        if (isFading)
        {
            menuParts_MainUi_.GetSubWindowObject().SetActive(false);

            menuParts_FriendList_.SetTransitionThrough(false);
            menuParts_MenuBG_.SetTransitionThrough(false);
        }
        menuParts_FriendList_.FinalizeParts();
    }

    /// <summary>
    /// フレンドリストボタン
    /// </summary>
    private void OnButton_FriendListChoice(Param.FriendData userFriendData)
    {
        // Runs the flow as a coroutine so the button callback returns at once.
        StartCoroutine(FriendListChoice(userFriendData));
    }

    private IEnumerator FriendListChoice(Param.FriendData userFriendData)
    {
        Sound.Instance.playSe(eSe.c_se1, false, 1f);

        // Stored for the window handlers, which act on this friend, not on their own argument.
        choiceFriendData_ = userFriendData;

        menuParts_FriendWindow_.ChangeDrawConfirmation();
        menuParts_FriendWindow_.SetFriendData(userFriendData, false);
        // Restores the confirmation handler in case an earlier delete flow left the delete-confirm
        // handler in place.
        menuParts_FriendWindow_.SetButtonCB(OnButton_FriendWindow_Confirmation);

        menuParts_FriendWindow_.SetButtonText(MenuParts_FriendWindow.eFriendWindowButtonType.Button_4Button1, TextMessage.Instance.getMessage(7109));

        // A flag of 1 selects the other text for the second button and disables the third button,
        // which opens the delete confirmation; any other value enables it.
        if (userFriendData.friend_favorite_flag == 1)
        {
            menuParts_FriendWindow_.SetButtonText(MenuParts_FriendWindow.eFriendWindowButtonType.Button_4Button2, TextMessage.Instance.getMessage(7111));
            menuParts_FriendWindow_.Set4Button3Enable(false);
        }
        else
        {
            menuParts_FriendWindow_.SetButtonText(MenuParts_FriendWindow.eFriendWindowButtonType.Button_4Button2, TextMessage.Instance.getMessage(7110));
            menuParts_FriendWindow_.Set4Button3Enable(true);
        }

        menuParts_FriendWindow_.SetButtonText(MenuParts_FriendWindow.eFriendWindowButtonType.Button_4Button3, TextMessage.Instance.getMessage(7112));
        menuParts_FriendWindow_.SetButtonText(MenuParts_FriendWindow.eFriendWindowButtonType.Button_4Button4, TextMessage.Instance.getMessage(7113));
        // Texts are set before switching to the four-button layout and showing the popup.
        menuParts_FriendWindow_.ChangePatten_4Button();

        yield return StartCoroutine(menuParts_FriendWindow_.AppearCommonWindowPopUp());
    }

    private void OnButton_FriendWindow_Confirmation(MenuParts_FriendWindow.eFriendWindowButtonType buttonType)
    {
        StartCoroutine(FriendWindow_Confirmation(buttonType));
    }

    private IEnumerator FriendWindow_Confirmation(MenuParts_FriendWindow.eFriendWindowButtonType buttonType)
    {
        // Handles only the four-button layout; other button types, such as Yes and No, do nothing
        // here.
        switch (buttonType)
        {
            case MenuParts_FriendWindow.eFriendWindowButtonType.Button_4Button1:
                {
                    Sound.Instance.playSe(eSe.c_se1, false, 1f);

                    // Fades out fully before hiding the list, background, sub window and friend
                    // window, so the swap to the detail part happens under the mask.
                    yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

                    menuParts_FriendList_.gameObject.SetActive(false);
                    menuParts_MenuBG_.gameObject.SetActive(false);
                    menuParts_MainUi_.GetSubWindowObject().SetActive(false);
                    menuParts_FriendWindow_.gameObject.SetActive(false);

                    Hashtable args = new Hashtable();
                    args.Add("HideLockIcon", true);

                    // Builds a UserUnit from the chosen friend's unit fields for the detail part;
                    // this assumes getUnitData returns an entry for the friend's unit id.
                    Param_m_unit m_unit = MasterData.getUnitData(choiceFriendData_.friend_m_unit_id);
                    UserUnit unit = new UserUnit();
                    unit.m_unit_id = m_unit.id;
                    unit.level = choiceFriendData_.friend_unit_level;
                    unit.gauge_lvup = choiceFriendData_.friend_unit_gauge_lvup;
                    unit.gauge_bonus = choiceFriendData_.friend_unit_gauge_bonus;
                    unit.gauge_over = choiceFriendData_.friend_unit_gauge_over;
                    unit.create_reason_type = choiceFriendData_.friend_unit_create_reason_type;

                    menuParts_MonsterDitail_.gameObject.SetActive(true);
                    // Waits for the detail part to initialize before binding its back button and
                    // fading in; MonsterDitailbackButton undoes the hiding above.
                    yield return StartCoroutine(menuParts_MonsterDitail_.InitializeParts(args, unit, false,true));
                    menuParts_MonsterDitail_.SetButtonCB_BackButton(OnButton_MonsterDitailbackButton);

                    yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
                }
                break;
            case MenuParts_FriendWindow.eFriendWindowButtonType.Button_4Button2:
                {
                    Sound.Instance.playSe(eSe.c_se1, false, 1f);

                    Input.enable = false;
                    menuManager_.EnableLoadingIcon(true);
                    // Sends the update with the value 1 for the chosen friend while input is
                    // blocked, then closes the popup and requests this screen's menu type again.
                    yield return StartCoroutine(NetworkUtility.UpdateFriendList(choiceFriendData_.friend_id, 1));
                    menuManager_.EnableLoadingIcon(false);
                    Input.enable = true;

                    yield return StartCoroutine(menuParts_FriendWindow_.DisapperCommonWindowPopUp());
                    menuManager_.MenuRequestTransition(MenuManager.eMenuType.FriendList, null, FadeMng.eType.None, false);
                }
                break;
            case MenuParts_FriendWindow.eFriendWindowButtonType.Button_4Button3:
                {
                    Sound.Instance.playSe(eSe.c_se1, false, 1f);

                    // Does not close the popup: it swaps the handler to the delete-confirm flow
                    // and redraws the same window as a Yes/No approval view.
                    menuParts_FriendWindow_.SetButtonCB(OnButton_FriendWindow_DeleteConfirm);
                    menuParts_FriendWindow_.ChangePatten_2Button();
                    menuParts_FriendWindow_.SetButtonText(MenuParts_FriendWindow.eFriendWindowButtonType.Button_Yes, TextMessage.Instance.getMessage(7115));
                    menuParts_FriendWindow_.SetButtonText(MenuParts_FriendWindow.eFriendWindowButtonType.Button_No, TextMessage.Instance.getMessage(7116));
                    menuParts_FriendWindow_.ChangeDrawApproval();
                    menuParts_FriendWindow_.SetApprovalText(TextMessage.Instance.getMessage(7114));
                }
                break;
            case MenuParts_FriendWindow.eFriendWindowButtonType.Button_4Button4:
                {
                    Sound.Instance.playSe(eSe.c_se2, false, 1f);

                    // Closes the popup only; choiceFriendData_ keeps the friend until the next
                    // choice.
                    yield return StartCoroutine(menuParts_FriendWindow_.DisapperCommonWindowPopUp());
                }
                break;
        }
    }

    private void OnButton_FriendWindow_DeleteConfirm(MenuParts_FriendWindow.eFriendWindowButtonType buttonType)
    {
        StartCoroutine(FriendWindow_DeleteConfirm(buttonType));
    }

    private IEnumerator FriendWindow_DeleteConfirm(MenuParts_FriendWindow.eFriendWindowButtonType buttonType)
    {
        switch (buttonType)
        {
            case MenuParts_FriendWindow.eFriendWindowButtonType.Button_Yes:
                {
                    Sound.Instance.playSe(eSe.c_se1, false, 1f);

                    Input.enable = false;
                    menuManager_.EnableLoadingIcon(true);
                    // Sends the update with the value 0 for the chosen friend, then refetches the
                    // battle helper list, each time with input blocked and the loading icon shown.
                    yield return StartCoroutine(NetworkUtility.UpdateFriendList(choiceFriendData_.friend_id, 0));
                    menuManager_.EnableLoadingIcon(false);
                    Input.enable = true;

                    Input.enable = false;
                    menuManager_.EnableLoadingIcon(true);
                    yield return StartCoroutine(GetServer_BattleHelperMng.GetServer_BattleHelperList(false));
                    menuManager_.EnableLoadingIcon(false);
                    Input.enable = true;

                    // ヘルパーリストの取得失敗
                    var netErr = WWWManager.Instance.getError();
                    // A negative error from WWWManager leads back to the friend list select screen
                    // instead of requesting this list again.
                    if (netErr < 0)
                    {
                        yield return StartCoroutine(menuParts_FriendWindow_.DisapperCommonWindowPopUp());
                        menuManager_.MenuRequestTransition(MenuManager.eMenuType.FriendListSelect, null, FadeMng.eType.None, false);
                        yield break;
                    }

                    // On success the popup closes and the FriendList menu is requested again.
                    yield return StartCoroutine(menuParts_FriendWindow_.DisapperCommonWindowPopUp());
                    menuManager_.MenuRequestTransition(MenuManager.eMenuType.FriendList, null, FadeMng.eType.None, false);
                }
                break;
            case MenuParts_FriendWindow.eFriendWindowButtonType.Button_No:
                {
                    Sound.Instance.playSe(eSe.c_se2, false, 1f);

                    // No closes the popup without any request; the handler stays on the
                    // delete-confirm flow until the next friend choice resets it.
                    yield return StartCoroutine(menuParts_FriendWindow_.DisapperCommonWindowPopUp());
                }
                break;
        }
    }

    // モンスター画面の戻るボタンを押した時
    private void OnButton_MonsterDitailbackButton()
    {
        StartCoroutine(MonsterDitailbackButton());
    }
    
    private IEnumerator MonsterDitailbackButton()
    {
        // Reverses the first friend window button under a full mask fade: finalize and hide the
        // detail part, then show the list, background, sub window and friend window again.
        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        menuParts_MonsterDitail_.FinalizeParts();
        menuParts_MonsterDitail_.gameObject.SetActive(false);

        menuParts_FriendList_.gameObject.SetActive(true);
        menuParts_MenuBG_.gameObject.SetActive(true);
        menuParts_MainUi_.GetSubWindowObject().SetActive(true);
        menuParts_FriendWindow_.gameObject.SetActive(true);

        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
    }
    
    /// <summary>
    /// ソートボタン
    /// </summary>
    private void OnButton_SortButton()
    {
        StartCoroutine(SortButton());
    }

    private IEnumerator SortButton()
    {
        Sound.Instance.playSe(eSe.c_se1, false, 1f);

        // Only shows the panel; the list is rebuilt in SortPanelApplyButton.
        yield return StartCoroutine(menuParts_SortPanel_.AppearMonsterSortPanel());
    }

    private void OnButton_CommonWindow_NoFriendList(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        // The pressed button type is ignored; execute sets this window up with a single button.
        StartCoroutine(CommonWindow_NoFriendList());
    }

    private IEnumerator CommonWindow_NoFriendList()
    {
        Sound.Instance.playSe(eSe.c_se1, false, 1f);

        // Waits for the window to close before leaving for the friend list select screen.
        yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));

        // Transition-through is cleared on the list before leaving, as in OnButton_SubWindowBack.
        menuParts_FriendList_.SetTransitionThrough(false);
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.FriendListSelect, null, FadeMng.eType.None, false);
    }

    private void OnButton_SortPanelApplyButton()
    {
        StartCoroutine(SortPanelApplyButton());
    }

    private IEnumerator SortPanelApplyButton()
    {
        Sound.Instance.playSe(eSe.c_se1, false, 1f);

        // Rebuilds the list to apply the sort: hide the panel, run the list's end tween, finalize
        // the list and start it again from GetUserFriend; no server request is made here.
        yield return StartCoroutine(menuParts_SortPanel_.DisapperMonsterSortPanel());
        yield return StartCoroutine(menuParts_FriendList_.EndFriendList());

        menuParts_FriendList_.SetTransitionThrough(true);

        menuParts_FriendList_.FinalizeParts();

        menuParts_FriendList_.gameObject.SetActive(true);
        yield return StartCoroutine(menuParts_FriendList_.StartFriendList(GetServer_UserFriendMng.GetUserFriend()));

    }

    /// <summary>
    /// もどるボタンが選択された
    /// </summary>
    private void OnButton_SubWindowBack()
    {
        // While the sort panel is up, back only closes it; otherwise it leaves for the friend list
        // select screen.
        if (menuParts_SortPanel_.isActiveAndEnabled)
        {
            // ソートパネル下がる
            StartCoroutine(menuParts_SortPanel_.DisapperMonsterSortPanel());

            return;
        }
        
        menuParts_FriendList_.SetTransitionThrough(false);
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.FriendListSelect, null, FadeMng.eType.None, false);
    }

    /// <summary>
    /// 表示中のモンスターチップが選択された
    /// </summary>
    private void OnButton_SelectingFriendTip(Param.FriendData userFriend)
    {
        // Ignored while this screen's object is inactive.
        if (gameObject.activeSelf)
        {
            StartCoroutine(SelectingFriendTip(userFriend));
        }
    }

    private IEnumerator SelectingFriendTip(FriendData userFriend)
    {
        // Builds the same UserUnit as the first friend window button, but from the tapped friend,
        // and leaves choiceFriendData_ unchanged.
        Param_m_unit m_unit = MasterData.getUnitData(userFriend.friend_m_unit_id);
        UserUnit unit = new UserUnit();
        unit.m_unit_id = m_unit.id;
        unit.level = userFriend.friend_unit_level;
        unit.gauge_lvup = userFriend.friend_unit_gauge_lvup;
        unit.gauge_bonus = userFriend.friend_unit_gauge_bonus;
        unit.gauge_over = userFriend.friend_unit_gauge_over;
        unit.create_reason_type = userFriend.friend_unit_create_reason_type;

        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        menuParts_FriendList_.gameObject.SetActive(false);

        // Unlike the window button path, only the list is hidden; MonsterDetailRoutine is awaited,
        // and then the list is shown and the fade reversed.
        yield return StartCoroutine(menuParts_MonsterDitail_.MonsterDetailRoutine(unit, true));
        
        menuParts_FriendList_.gameObject.SetActive(true);

        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
    }
}
