/*
 * Builds the friend request screen from five menu parts and loads the friend list and the pending
 * requests before the list and the friend window are shown. It then connects the parts' buttons to
 * the handlers here. Picking a request stores it in choiceFriendData_ and opens the friend window.
 * Accepting or refusing there sends a status update and ends in ReloadApprovalList, which the bulk
 * refusal also ends in. Both execute and each reload call NoApprovalListWindow, so an empty list
 * leads to the popup whose OK returns to FriendListSelect.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Friend request screen: loads the requests waiting for the user's answer, lists them, and opens a
/// window per request to accept or refuse it; the list's Receive button refuses them all.
/// </summary>
public class MenuScreen_FriendApprovalList : MenuScreenBase
{
    /// <summary>
    /// Indexes shared by useMenuParts_ and menuPartsObj_; each value must match the position of its
    /// path in useMenuParts_.
    /// </summary>
    private const int USE_PARTS_FRIEND_LIST = 0;
    private const int USE_PARTS_MENU_BG = 1;
    private const int USE_PARTS_MAIN_UI = 2;
    private const int USE_PARTS_FRIEND_WINDOW = 3;
    private const int USE_PARTS_COMMON_WINDOW = 4;

    /// <summary>
    /// Holds each part's GameObject at its USE_PARTS_ index; it is allocated once with
    /// useMenuParts_.Length slots and reused when the screen is initialized again.
    /// </summary>
    private GameObject[]                    menuPartsObj_ = null;
    private MenuParts_FriendList            menuParts_FriendList_;
    private MenuParts_MenuBG                menuParts_MenuBG_;
    private MenuParts_MainUI                menuParts_MainUi_;
    private MenuParts_FriendWindowTipDraw   menuParts_FriendWindow_;
    private MenuParts_CommonWindow          menuParts_CommonWindow_;
    /// <summary>
    /// The request last picked in the list; FriendWindow_Approval sends its friend_id, so
    /// FriendListChoice must set it before the window's buttons can act.
    /// </summary>
    private Param.FriendData                choiceFriendData_;

    /// <summary>
    /// The list part runs in request mode because its object name contains "Request".
    /// </summary>
    private string[] useMenuParts_ = new string[]
        {
            "Prefabs/GUI/Menu/Panel_Friend_Request_List",
            "Prefabs/GUI/Menu/Panel_MenuBg",
            "Menu_MainUI",
            "Prefabs/GUI/Menu/Panel_Friend_window",
            "Prefabs/GUI/Battle/Panel_common_window"
        };

    public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
    {
        yield return StartCoroutine(base.InitializeMenu(menuManager, args));

        if (menuPartsObj_ == null || menuPartsObj_.Length == 0)
        {
            menuPartsObj_ = new GameObject[useMenuParts_.Length];
        }

        // The main UI is fetched with the untyped overload and the others with their part class;
        // each GameObject is then searched for its component.
        menuPartsObj_[USE_PARTS_FRIEND_LIST]        = menuManager_.GetMenuParts<MenuParts_FriendList>(useMenuParts_[USE_PARTS_FRIEND_LIST]);
        menuPartsObj_[USE_PARTS_MENU_BG]            = menuManager_.GetMenuParts<MenuParts_MenuBG>(useMenuParts_[USE_PARTS_MENU_BG]);
        menuPartsObj_[USE_PARTS_MAIN_UI]            = menuManager_.GetMenuParts(useMenuParts_[USE_PARTS_MAIN_UI]);
        menuPartsObj_[USE_PARTS_FRIEND_WINDOW]      = menuManager_.GetMenuParts<MenuParts_FriendWindowTipDraw>(useMenuParts_[USE_PARTS_FRIEND_WINDOW]);
        menuPartsObj_[USE_PARTS_COMMON_WINDOW]      = menuManager_.GetMenuParts<MenuParts_CommonWindow>(useMenuParts_[USE_PARTS_COMMON_WINDOW]);

        menuParts_FriendList_  = menuPartsObj_[USE_PARTS_FRIEND_LIST].GetComponent<MenuParts_FriendList>();
        menuParts_MenuBG_      = menuPartsObj_[USE_PARTS_MENU_BG].GetComponent<MenuParts_MenuBG>();
        menuParts_MainUi_      = menuPartsObj_[USE_PARTS_MAIN_UI].GetComponent<MenuParts_MainUI>();
        menuParts_FriendWindow_= menuPartsObj_[USE_PARTS_FRIEND_WINDOW].GetComponent<MenuParts_FriendWindowTipDraw>();
        menuParts_CommonWindow_=menuPartsObj_[USE_PARTS_COMMON_WINDOW].GetComponent<MenuParts_CommonWindow>();

        // The list and the friend window stay hidden while the server data loads and are shown
        // again once it has arrived.
        menuParts_FriendList_.gameObject.SetActive(false);
        menuParts_FriendWindow_.gameObject.SetActive(false);

        // The friend list is fetched as well as the requests, for the friend count under the list.
        Input.enable = false;
        menuManager.EnableLoadingIcon(true);

        // The two fetches are awaited one after the other, so GetFriendNum and InitializeTween
        // find the data loaded.
        yield return StartCoroutine(GetServer_UserFriendMng.GetServer_UserFriendList(false));
        yield return StartCoroutine(GetServer_UserFriendMng.GetServer_UserFriendApprovalList(false));

        menuManager.EnableLoadingIcon(false);
        Input.enable = true;

        menuParts_FriendList_.gameObject.SetActive(true);
        menuParts_FriendWindow_.gameObject.SetActive(true);

        // args may be null; a new table is made so the friend count can still be passed to the
        // parts.
        if (args == null)
        {
            args = new Hashtable();
        }
        // friendNum goes to every part through InitializeParts; with no friend list loaded,
        // GetFriendNum gives 0.
        args.Add("friendNum", GetFriendNum());

        // The parts' initializations are started but not awaited, so they run alongside the rest
        // of this method.
        StartCoroutine(menuParts_FriendList_.InitializeParts(args));
        StartCoroutine(menuParts_MenuBG_.InitializeParts(args));
        StartCoroutine(menuParts_FriendWindow_.InitializeParts(args));
        StartCoroutine(menuParts_CommonWindow_.InitializeParts(args));

        // This flag stays set while the screen is open; FinalizeMenu clears it on a fade, and both
        // ways back to FriendListSelect clear it before leaving.
        menuParts_FriendList_.SetTransitionThrough(true);

        menuParts_MainUi_.GetSubWindowObject().SetActive(true);
        menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(7400);
        menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);

        // Choice, bulk refusal and the window's answer are routed to the handlers below.
        menuParts_FriendList_.SetButtonCB_ChoiceFriendList(OnButton_FriendListChoice);
        menuParts_FriendList_.SetButtonCB_BulkDeleteButton(OnButton_BulkDeleteButton);
        menuParts_FriendWindow_.SetButtonCB(OnButton_FriendWindow_Approval);
        menuParts_FriendWindow_.SetEnableScreenfade(true);

        menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40045));

        // execute is started and not awaited, so InitializeMenu returns while it runs.
        StartCoroutine(execute());
    }

    protected override IEnumerator execute()
    {
        yield return StartCoroutine(base.execute());
        // Opening this screen marks every request notification as seen.
        LocalSaveData.Instance.no_checked_approval_friend_num = 0;
        LocalSaveData.Instance.save();
        // The main UI's event icon is turned off to match the request count just set to zero.
        menuManager_.getMainUI().GetComponent<MenuParts_MainUI>().UpdateEventIcon(false);

        // When the fetched request list is empty, the popup opens as soon as the screen starts.
        yield return StartCoroutine(NoApprovalListWindow());
    }

    public override IEnumerator InitializeTween()
    {
        menuParts_FriendList_.gameObject.SetActive(true);
        // The list is built from the requests fetched in InitializeMenu or by the last reload.
        yield return StartCoroutine(menuParts_FriendList_.StartFriendList(GetServer_UserFriendMng.GetUserFriendApproval()));
    }

    public override IEnumerator FinalizeTween()
    {
        // The end animation only runs while the list is active.
        if (menuParts_FriendList_.gameObject.activeSelf)
        {
            yield return StartCoroutine(menuParts_FriendList_.EndFriendList());
        }
    }

    public override void FinalizeMenu(bool isFading)
    {
        // Transition flags and the sub window are reset only when leaving with a fade; the list's
        // FinalizeParts runs either way.
        if (isFading)
        {
            menuParts_MainUi_.GetSubWindowObject().SetActive(false);

            menuParts_FriendList_.SetTransitionThrough(false);
            menuParts_MenuBG_.SetTransitionThrough(false);
        }
        menuParts_FriendList_.FinalizeParts();
    }

    private int GetFriendNum()
    {
        Param.FriendData[] userFriend = GetServer_UserFriendMng.GetUserFriend();
        // A null friend list counts as 0 friends.
        return userFriend != null ? userFriend.Length : 0;
    }

    /// <summary>
    /// With no request left, a one-button popup says so; its OK returns to the friend hub.
    /// </summary>
    private IEnumerator NoApprovalListWindow()
    {
        Param.FriendData[] userFriendApproval = GetServer_UserFriendMng.GetUserFriendApproval();
        // With one or more requests nothing is shown and the coroutine ends at once.
        if (userFriendApproval == null || userFriendApproval.Length == 0)
        {
            menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
            menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(7409));
            menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(7408), string.Empty);
            menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindow_NoApprovalList);
            yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
        }
    }

    /// <summary>
    /// The list is taken down, the requests fetched again and the list rebuilt from them, with the
    /// friend count that the last update answered.
    /// </summary>
    private IEnumerator ReloadApprovalList()
    {
        yield return StartCoroutine(menuParts_FriendList_.EndFriendList());
        menuParts_FriendList_.FinalizeParts();

        Input.enable = false;
        menuManager_.EnableLoadingIcon(true);
        yield return StartCoroutine(GetServer_UserFriendMng.GetServer_UserFriendApprovalList(false));
        menuManager_.EnableLoadingIcon(false);
        Input.enable = true;

        // Only the requests are fetched again; the count given to the list comes from
        // GetUserFriend as it stands now.
        menuParts_FriendList_.setFriendNum(GetFriendNum());
        yield return StartCoroutine(menuParts_FriendList_.StartFriendList(GetServer_UserFriendMng.GetUserFriendApproval()));

        // A reload that leaves no requests ends in the empty-list popup.
        yield return StartCoroutine(NoApprovalListWindow());
    }

    /// <summary>
    /// 申請リストボタン
    /// </summary>
    private void OnButton_FriendListChoice(Param.FriendData userFriendData)
    {
        // The callback can't wait, so the work runs as a coroutine.
        StartCoroutine(FriendListChoice(userFriendData));
    }

    private IEnumerator FriendListChoice(Param.FriendData userFriendData)
    {
        Sound.Instance.playSe(eSe.c_se1, false, 1f);

        // Kept for FriendWindow_Approval, which runs later from the window's buttons.
        choiceFriendData_ = userFriendData;

        menuParts_FriendWindow_.SetFriendData(userFriendData, false);
        menuParts_FriendWindow_.ChangeDrawApproval();
        menuParts_FriendWindow_.SetApprovalText(TextMessage.Instance.getMessage(7401));
        // Left, center and right get texts 7402, 7403 and 7404, and FriendWindow_Approval reads
        // them as accept, refuse and close.
        menuParts_FriendWindow_.SetButtonText(MenuParts_FriendWindow.eFriendWindowButtonType.Button_Left, TextMessage.Instance.getMessage(7402));
        menuParts_FriendWindow_.SetButtonText(MenuParts_FriendWindow.eFriendWindowButtonType.Button_Center, TextMessage.Instance.getMessage(7403));
        menuParts_FriendWindow_.SetButtonText(MenuParts_FriendWindow.eFriendWindowButtonType.Button_Right, TextMessage.Instance.getMessage(7404));
        menuParts_FriendWindow_.ChangePatten_3Button();

        yield return StartCoroutine(menuParts_FriendWindow_.AppearCommonWindowPopUp());
    }

    private void OnButton_FriendWindow_Approval(MenuParts_FriendWindow.eFriendWindowButtonType buttonType)
    {
        StartCoroutine(FriendWindow_Approval(buttonType));
    }

    /// <summary>
    /// Left accepts the request (status complete), center refuses it (status cancel), right only
    /// closes the window.
    /// </summary>
    private IEnumerator FriendWindow_Approval(MenuParts_FriendWindow.eFriendWindowButtonType buttonType)
    {
        switch (buttonType)
        {
            case MenuParts_FriendWindow.eFriendWindowButtonType.Button_Left:
            case MenuParts_FriendWindow.eFriendWindowButtonType.Button_Center:
                {
                    Sound.Instance.playSe(eSe.c_se1, false, 1f);

                    // Example: Button_Left gives Frined_Status_Complete and Button_Center gives
                    // Frined_Status_Cancel; the enum is sent as an int.
                    CommonDefine.Friend_Status status = (buttonType == MenuParts_FriendWindow.eFriendWindowButtonType.Button_Left) ? CommonDefine.Friend_Status.Frined_Status_Complete : CommonDefine.Friend_Status.Frined_Status_Cancel;

                    // The window is closed before the server call, and the reload after it
                    // rebuilds the list without the answered request.
                    yield return StartCoroutine(menuParts_FriendWindow_.DisapperCommonWindowPopUp());

                    Input.enable = false;
                    menuManager_.EnableLoadingIcon(true);
                    yield return StartCoroutine(NetworkUtility.UpdateFriendStatus(choiceFriendData_.friend_id, (int)status));
                    menuManager_.EnableLoadingIcon(false);
                    Input.enable = true;

                    yield return StartCoroutine(ReloadApprovalList());
                }
                break;
            // Close only: no server call is made and the list stays as it is.
            case MenuParts_FriendWindow.eFriendWindowButtonType.Button_Right:
                {
                    Sound.Instance.playSe(eSe.c_se2, false, 1f);

                    yield return StartCoroutine(menuParts_FriendWindow_.DisapperCommonWindowPopUp());
                }
                break;
        }
    }

    /// <summary>
    /// 一括拒否ボタン: asks first in the common window.
    /// </summary>
    private void OnButton_BulkDeleteButton()
    {
        Param.FriendData[] userFriendApproval = GetServer_UserFriendMng.GetUserFriendApproval();
        // With nothing to refuse, the button does nothing, not even play its sound.
        if (userFriendApproval == null || userFriendApproval.Length == 0)
        {
            return;
        }

        Sound.Instance.playSe(eSe.c_se1, false, 1f);

        menuParts_CommonWindow_.ChangePatten_2Button();
        menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, TextMessage.Instance.getMessage(7406));
        menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, TextMessage.Instance.getMessage(7407));
        menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(7405), string.Empty);
        // The Yes and No answers both arrive in CommonWindow_BulkDelete.
        menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindow_BulkDelete);
        StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
    }

    private void OnButton_CommonWindow_BulkDelete(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        StartCoroutine(CommonWindow_BulkDelete(buttonType));
    }

    private IEnumerator CommonWindow_BulkDelete(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        // Any button other than Yes closes the window with the cancel sound and sends nothing.
        if (buttonType != MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
        {
            Sound.Instance.playSe(eSe.c_se2, false, 1f);
            yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
            yield break;
        }

        Sound.Instance.playSe(eSe.c_se1, false, 1f);
        yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));

        // Every request is refused in one call, and then the list is reloaded; with none left, the
        // reload ends in the empty-list popup.
        yield return StartCoroutine(NetworkUtility.BulkDeleteFriendApproval());

        yield return StartCoroutine(ReloadApprovalList());
    }

    /// <summary>
    /// buttonType is ignored because this popup has only an OK button.
    /// </summary>
    private void OnButton_CommonWindow_NoApprovalList(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
    {
        StartCoroutine(CommonWindow_NoApprovalList());
    }

    private IEnumerator CommonWindow_NoApprovalList()
    {
        Sound.Instance.playSe(eSe.c_se1, false, 1f);

        yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));

        // The flag set in InitializeMenu is cleared before the move to FriendListSelect is
        // requested with no fade.
        menuParts_FriendList_.SetTransitionThrough(false);
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.FriendListSelect, null, FadeMng.eType.None, false);
    }

    /// <summary>
    /// もどるボタンが選択された
    /// </summary>
    private void OnButton_SubWindowBack()
    {
        // Same step as after the empty-list popup: clear the flag, then request FriendListSelect
        // with no fade.
        menuParts_FriendList_.SetTransitionThrough(false);
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.FriendListSelect, null, FadeMng.eType.None, false);
    }
}
