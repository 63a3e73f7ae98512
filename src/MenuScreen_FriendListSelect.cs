/*
 * Shows the friend menu hub, whose three buttons request the friend list, approval list and search
 * screens, and whose back button requests home. InitializeMenu loads the three parts by path and
 * starts the background and select list initializations without waiting. It then sets the header
 * text and wires the callbacks, while the tweens delegate to the select list part.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuScreen_FriendListSelect : MenuScreenBase
{
    /// <summary>
    /// Indices into useMenuParts_ and menuPartsObj_, matching the order of the paths there.
    /// </summary>
    private const int USE_PARTS_FRIEND_SELECT = 0;
    private const int USE_PARTS_MENU_BG = 1;
    private const int USE_PARTS_MAIN_UI = 2;

    private GameObject[]                menuPartsObj_ = null;
    private MenuParts_FriendSelectList  menuParts_FriendSelectList_;
    private MenuParts_MenuBG            menuParts_MenuBG_;
    private MenuParts_MainUI            menuParts_MainUi_;
    private string                      phraseText_;
    private string                      inviteCode_;

    private string[] useMenuParts_ = new string[]
        {
            "Prefabs/GUI/Menu/Panel_Friend",
            "Prefabs/GUI/Menu/Panel_MenuBg",
            "Menu_MainUI",
        };

    public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
    {
        yield return StartCoroutine(base.InitializeMenu(menuManager, args));

        // Allocated only when missing or empty; every slot is overwritten below.
        if (menuPartsObj_ == null || menuPartsObj_.Length == 0)
        {
            menuPartsObj_ = new GameObject[useMenuParts_.Length];
        }
        

        menuPartsObj_[USE_PARTS_FRIEND_SELECT]  = menuManager.GetMenuParts<MenuParts_FriendSelectList>(useMenuParts_[USE_PARTS_FRIEND_SELECT]);
        menuPartsObj_[USE_PARTS_MAIN_UI]        = menuManager.GetMenuParts(useMenuParts_[USE_PARTS_MAIN_UI]);
        menuPartsObj_[USE_PARTS_MENU_BG]        = menuManager.GetMenuParts<MenuParts_MenuBG>(useMenuParts_[USE_PARTS_MENU_BG]);

	    // The select part is activated before its component is read and initialized.
	    menuPartsObj_[USE_PARTS_FRIEND_SELECT].SetActive(true);

        menuParts_FriendSelectList_ = menuPartsObj_[USE_PARTS_FRIEND_SELECT].GetComponent<MenuParts_FriendSelectList>();
        menuParts_MenuBG_           = menuPartsObj_[USE_PARTS_MENU_BG].GetComponent<MenuParts_MenuBG>();
        menuParts_MainUi_           = menuPartsObj_[USE_PARTS_MAIN_UI].GetComponent<MenuParts_MainUI>();

        // Both initializations run without being awaited.
        StartCoroutine(menuParts_MenuBG_.InitializeParts(args));
        StartCoroutine(menuParts_FriendSelectList_.InitializeParts(args));

        // Transition-through is set on the background here and cleared only when leaving for home
        // or when FinalizeMenu runs with fading.
        menuParts_MenuBG_.SetTransitionThrough(true);

        menuParts_MainUi_.GetSubWindowObject().SetActive(true);
        menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(7000);
        menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);

        // Clears the main UI event icon on entry.
        menuParts_MainUi_.UpdateEventIcon(false);

        menuParts_FriendSelectList_.SetButtonCB_FriendList(OnButton_FriendList);
        menuParts_FriendSelectList_.SetButtonCB_FriendApproval(OnButton_FriendApprovalList);
        menuParts_FriendSelectList_.SetButtonCB_FriendSearch(OnButton_FriendSearch);

        menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40043));

        StartCoroutine(execute());
    }

    protected override IEnumerator execute()
    {
        yield return StartCoroutine(base.execute());
    }

    public override IEnumerator InitializeTween()
    {
        yield return StartCoroutine(menuParts_FriendSelectList_.StartFriendListSelect());
    }

    public override IEnumerator FinalizeTween()
    {
        yield return StartCoroutine(menuParts_FriendSelectList_.EndFriendListSelect());
    }

    /// <summary>
    /// Each selection button plays the same sound and requests its screen with no fade; the
    /// background's transition-through flag stays on along these paths.
    /// </summary>
    private void OnButton_FriendList()
    {
        Sound.Instance.playSe(eSe.c_se1, false, 1f);

        menuManager_.MenuRequestTransition(MenuManager.eMenuType.FriendList, null, FadeMng.eType.None, false);
    }
    
    private void OnButton_FriendApprovalList()
    {
        Sound.Instance.playSe(eSe.c_se1, false, 1f);

        menuManager_.MenuRequestTransition(MenuManager.eMenuType.FriendApprovalList, null, FadeMng.eType.None, false);
    }

    private void OnButton_FriendSearch()
    {
        Sound.Instance.playSe(eSe.c_se1, false, 1f);

        menuManager_.MenuRequestTransition(MenuManager.eMenuType.FriendSearch, null, FadeMng.eType.None, false);
    }

    private void OnButton_SubWindowBack()
    {
        menuParts_MenuBG_.SetTransitionThrough(false);
        // Unlike the selection buttons, back clears the background flag first and requests Home
        // with a full mask fade.
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask, false);
    }

    public override void FinalizeMenu(bool isFading)
    {
        // Base cleanup runs first, then, only when fading, the background flag and sub window are
        // turned off.
        base.FinalizeMenu(isFading);

        if (isFading)
        {
            menuParts_MenuBG_.SetTransitionThrough(false);
            menuParts_MainUi_.GetSubWindowObject().SetActive(false);
        }
    }
}
