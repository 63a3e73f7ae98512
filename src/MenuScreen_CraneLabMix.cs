/*
 * Runs the crane mix screen on top of the shared crane lab screen. The user picks a base crane
 * from the selection list, sees the mix panel, picks materials from a separate list, and then
 * sends the mix to the server and watches the mix scene. Every change of view fades out, switches
 * which parts objects are active, resets the sub title, info text and back-button callback, and
 * then fades back in. The field baseCrane_ carries the chosen base between these steps. Holding an
 * icon in any list opens the shared detail parts and then returns to the list it came from.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuScreen_CraneLabMix : MenuScreen_CraneLabBase
{
    MenuParts_MenuBG bgParts_;
    MenuParts_CommonWindow commonWindow_;

    MenuParts_CraneMix craneMixParts_;
    MenuParts_CraneSelectMixMaterial craneMaterialParts_;
    MenuParts_CraneMixScene craneSceneParts_;

    /// <summary>
    /// Set in openMix and replaced by the updated crane after a mix. It is cleared when going back
    /// to the selection list and on finalize. openMaterial and mixRoutine read its id directly, so
    /// a base must have been chosen before either runs.
    /// </summary>
    Param.UserCrane baseCrane_ = null;

    public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
    {
        // The mix cost request is awaited before any parts are fetched or initialized.
        yield return StartCoroutine(GetServer_UserCraneMng.GetServer_CraneMixCost());

        // The material list is built and wired before the base screen initializes. Its sort button
        // reuses the same sort handler as the selection list.
        craneMaterialParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneSelectMixMaterial>(MenuManager.commonPath_ + MenuManager.menuPath_ + "Panel_CraneMix_parts_list_camera_scroll");
        yield return StartCoroutine(craneMaterialParts_.InitializeParts(args));

        craneMaterialParts_.OnButtonCB_SortButton(OnButton_CraneSelectSortButton);
        craneMaterialParts_.SetButtonCB_CraneHolding(OnSelect_MaterialCraneHold);
        craneMaterialParts_.SetButtonCB_MaterialCraneSelect(OnButtonCB_SelectedMaterial);

        // mainParts_ and craneSelectParts_ are only touched after this call returns.
        yield return StartCoroutine(base.InitializeMenu(menuManager, args));

        mainParts_.GetSubWindowLabel().text = TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_mix_1000);

        bgParts_ = menuManager.GetMenuPartsComponent<MenuParts_MenuBG>(MenuManager.commonPath_ + MenuManager.menuPath_ + "Panel_MenuBg");

        // Holding an icon on the selection list opens the detail view. Choosing a crane there
        // opens the mix panel.
        craneSelectParts_.SetButtonCB_CraneHolding(OnSelect_CraneHold);
        craneSelectParts_.SetSelectCraneCB_ChoiceCrane(OnSelect_ChoiceCrane);

        commonWindow_ = menuManager.GetMenuPartsComponent<MenuParts_CommonWindow>(MenuManager.commonPath_ + MenuManager.battlePath_ + "Panel_common_window");
        StartCoroutine(commonWindow_.InitializeParts(args));

        craneMixParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneMix>(MenuManager.commonPath_ + MenuManager.menuPath_ + "Panel_CraneMix_Base");
        yield return StartCoroutine(craneMixParts_.InitializeParts(args));

        // The mix panel's base button runs the same handler as the back button while mixing, so
        // both return to the selection list.
        craneMixParts_.SetButtonCB_BaseChoice(OnButtonCB_SubWindowBack_Mix);
        craneMixParts_.SetButtonCB_MaterialChoice(OnButtonCB_SelectMaterial);
        craneMixParts_.SetButtonCB_Hold(OnSelect_MixCraneHold);
        craneMixParts_.SetButtonCB_Mix(OnButtonCB_Mix);

        craneSceneParts_ = menuManager.GetMenuPartsComponent<MenuParts_CraneMixScene>(MenuManager.commonPath_ + MenuManager.menuPath_ + "Panel_CraneCombinScene");
        yield return StartCoroutine(craneSceneParts_.InitializeParts(args));

        mainParts_.SetScreenInfo(TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_craneSelect_info));
        mainParts_.SetSubTitleText((int)TextMessage.eID.eID_menu_craneSelect_title);

        // The tutorial check runs as a separate coroutine, so InitializeMenu ends without waiting
        // for it.
        StartCoroutine(execute());
    }

    protected override IEnumerator execute()
    {
        // The base execute finishes first. The tutorial is played only when the server data marks
        // it as unplayed and master data has an entry for it.
        yield return StartCoroutine(base.execute());
        //チュートリアルチェック
        if (GetServer_UserDataMng.CheckTutorialPlayed(18) == false)
        {
            Param_m_tutorial m_tutorial = MasterData.getTutorialData(18);

            if(m_tutorial != null)
            {
                Tutorial.Instance.execute(m_tutorial.tutorial_id, null);
                // Completion is reported through OnTutorialEndCB, which records it locally.
                Tutorial.Instance.SetTutorialOnDisable(OnTutorialEndCB);
            }
        }
    }
    private void OnTutorialEndCB(int tutorialId)
    {
        // The callback receives a tutorial_id, so the master row is looked up again to get the id
        // that the local save expects. An unknown id records nothing.
        Param_m_tutorial m_tutorial = MasterData.getTutorialDataFromTutorialId(tutorialId);
        if (m_tutorial != null)
        {
            LocalSaveData.Instance.UpdateTutorialPlayed(m_tutorial.id);
        }
    }


    public override void FinalizeMenu(bool isFading)
    {
        // Clears the base and sets the material list's target back to 0 before the parts and the
        // base screen finalize.
        baseCrane_ = null;
        craneMaterialParts_.SetTargetCrane(0);
        craneMaterialParts_.FinalizeParts();
        craneMixParts_.FinalizeParts();
        base.FinalizeMenu(isFading);
    }

    void OnSelect_CraneHold(MenuParts_IconCrane crane)
    {
        StartCoroutine(craneDetail(crane, true));
    }

    /// <summary>
    /// Shows details for a crane held on the mix panel. The screen info message id is stored before
    /// the info text is replaced, so the same text can be restored afterwards. Once the user leaves
    /// the detail view, updateLock runs and the selection list refreshes that crane's lock icon.
    /// Only then is the mix panel shown again.
    /// </summary>
    IEnumerator mixCraneDetail(MenuParts_IconCrane iconCrane, bool isHideLockIcon)
    {
        Param.UserCrane crane = iconCrane.getUserCrane();

        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        // Clears the New marker on the icon once its details are opened.
        iconCrane.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New, false);

        craneDetailParts_.gameObject.SetActive(true);

        mainParts_.GetSubWindowObject().SetActive(false);

        craneMixParts_.gameObject.SetActive(false);

        int infoID = mainParts_.GetScreenInfoMessageID();
        mainParts_.SetScreenInfo(TextMessage.Instance.getMessage((int)TextMessage.eID.eID_monster_being_skill_acquired_coment));

        yield return StartCoroutine(craneDetailParts_.setDetail(crane, isHideLockIcon, false));

        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));

        yield return StartCoroutine(craneDetailParts_.wait(false));

        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        yield return StartCoroutine(craneDetailParts_.updateLock());

        craneSelectParts_.updateLockIcon(crane.id);

        craneDetailParts_.FinalizeParts();

        mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(infoID));

        craneMixParts_.gameObject.SetActive(true);

        mainParts_.GetSubWindowObject().SetActive(true);

        craneDetailParts_.gameObject.SetActive(false);

        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
    }

    /// <summary>
    /// isHideLockIcon defaults to false, so the detail opened from the mix panel shows the lock
    /// icon unless the caller says otherwise.
    /// </summary>
    void OnSelect_MixCraneHold(MenuParts_IconCrane crane , bool isHideLockIcon = false)
    {
        Sound.Instance.playSe(eSe.c_se1, false, 1f);
        StartCoroutine(mixCraneDetail(crane, isHideLockIcon));
    }

    void OnSelect_ChoiceCrane()
    {
        StartCoroutine(openMix());
    }

    IEnumerator openMix()
    {
        // The base is the crane most recently chosen in the selection list. If every extend stat
        // already meets its calculated maximum, a yes/no popup asks before continuing. For
        // example, hp at its max with def one below the max skips the popup.
        Param.UserCrane crane = craneSelectParts_.GetMostRecentUserCrane();
        CalcedUserCraneParam calced_param = craneSelectParts_.GetMostRecentCraneIcon().getCalcedParam();
        if (crane.extend_hp >= calced_param.extend_hp_max && crane.extend_def >= calced_param.extend_def_max && crane.extend_recovery >= calced_param.extend_recovery_max && crane.extend_catch >= calced_param.extend_power_max && crane.extend_weight >= calced_param.extend_weight_max)
        {
            commonWindow_.SetWindowMainText(textMsg_.getMessage(4461), string.Empty);
            commonWindow_.ChangePatten_2Button();
            commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg_.getMessage((int)TextMessage.eID.eID_menu_common_yes));
            commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg_.getMessage((int)TextMessage.eID.eID_menu_common_no));
            yield return StartCoroutine(commonWindow_.AppearCommonWindowPopUp(true));
            // Waits one frame at a time until the popup closes. Any choice other than Yes stops
            // here, before any fade, so the selection list stays as it is.
            while (commonWindow_.isWindowPopUp_)
            {
                yield return null;
            }
            if (commonWindow_.selectedButton_ != MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
            {
                yield break;
            }
        }
        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        // The base is stored only after confirmation, so a cancelled popup leaves baseCrane_
        // unchanged.
        baseCrane_ = crane;

        craneSelectParts_.gameObject.SetActive(false);
        bgParts_.gameObject.SetActive(true);
        craneMixParts_.gameObject.SetActive(true);

        craneMixParts_.setBase(crane);

        mainParts_.SetSubTitleText((int)TextMessage.eID.eID_menu_mix_title);
        mainParts_.SetScreenInfo(TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_mix_info));

        // From now on, the back button returns to the selection list through closeMix.
        mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack_Mix);

        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
    }

    void OnButtonCB_SubWindowBack_Mix()
    {
        // Starts closing a popup that is still open, without waiting, so it does not remain over
        // the screen that follows.
        if (commonWindow_.isWindowPopUp_)
        {
            StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
        }

        StartCoroutine(closeMix());
    }

    IEnumerator closeMix()
    {
        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        craneMixParts_.gameObject.SetActive(false);
        craneSelectParts_.gameObject.SetActive(true);
        bgParts_.gameObject.SetActive(false);

        // The selection list was inactive while the mix panel was shown, so its coroutine is
        // started again.
        craneSelectParts_.requestStartCoroutine();

        mainParts_.SetScreenInfo(TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_craneSelect_info));
        mainParts_.SetSubTitleText((int)TextMessage.eID.eID_menu_craneSelect_title);

        // Discards any chosen materials, so the next base starts with none.
        craneMaterialParts_.ResetSelectedCrane();


        mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack);

        baseCrane_ = null;

        // The selection list is re-sorted while the screen is still faded out.
        yield return StartCoroutine(executeSort(true));

        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
    }


    void OnButtonCB_SelectMaterial()
    {
        Sound.Instance.playSe(eSe.c_se1, false, 1f);
        StartCoroutine(openMaterial());
    }

    IEnumerator openMaterial()
    {
        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        bgParts_.gameObject.SetActive(false);
        craneMixParts_.gameObject.SetActive(false);
        craneMaterialParts_.gameObject.SetActive(true);
        // The target is set before sorting, because executeSortMaterial passes
        // craneMaterialParts_.targetCraneUid to the sort.
        craneMaterialParts_.SetTargetCrane(baseCrane_.id);
        // Passing false keeps earlier picks, so reopening the list after confirming materials
        // shows them still selected.
        yield return StartCoroutine(executeSortMaterial(false));
        craneMaterialParts_.setCanNotSelectIconColor2();
        craneMaterialParts_.requestStartCoroutine();

        craneMaterialParts_.setBaseCrane(baseCrane_);

        mainParts_.SetSubTitleText((int)TextMessage.eID.eID_menu_material_title);
        mainParts_.SetScreenInfo(TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_material_info));

        // While the material list is open, the sort panel's apply button re-sorts the material
        // list instead of the selection list.
        craneSortParts_.SetButtonCB_ApplyButton(OnButton_MaterialSortApplyButton);
        mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack_Material);

        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
    }

    /// <summary>
    /// The back button from the material list closes a popup first and then leaves with the picks
    /// discarded.
    /// </summary>
    void OnButtonCB_SubWindowBack_Material()
    {
        if (commonWindow_.isWindowPopUp_)
        {
            StartCoroutine(commonWindow_.DisapperCommonWindowPopUp("out"));
        }
        StartCoroutine(closeMaterial(true));
    }

    /// <summary>
    /// Confirming a choice leaves the material list with the picks kept and copied to the mix
    /// panel.
    /// </summary>
    void OnButtonCB_SelectedMaterial()
    {
        Sound.Instance.playSe(eSe.c_se1, false, 1f);
        StartCoroutine(closeMaterial(false));
    }

    IEnumerator closeMaterial(bool bReset)
    {
        // If the sort panel is open, this only closes it and stays on the material list, whether
        // the action was back or confirm.
        if (craneSortParts_.isActiveAndEnabled)
        {
            yield return StartCoroutine(craneSortParts_.DisapperMonsterSortPanel());
            yield break;
        }

        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        if (bReset)
        {
            craneMaterialParts_.ResetSelectedCrane();
        }

        craneMaterialParts_.gameObject.SetActive(false);
        craneMixParts_.gameObject.SetActive(true);
        bgParts_.gameObject.SetActive(true);

        // When confirming, the selected cranes, the bonus parameters and the bell cost go to the
        // mix panel. When going back, the panel is cleared with a cost of 0.
        if (!bReset)
        {
            craneMixParts_.setMaterials(craneMaterialParts_.GetSelectedUserCrane2(), craneMaterialParts_.getPlusParam(), craneMaterialParts_.getNeedBell());
        }
        else
        {
            craneMixParts_.setMaterials(null, null, 0);
        }

        mainParts_.SetScreenInfo(TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_mix_info));
        mainParts_.SetSubTitleText((int)TextMessage.eID.eID_menu_mix_title);
        mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack_Mix);

        // The target is cleared to 0 once the material list is left. openMaterial sets it again on
        // the next visit.
        craneMaterialParts_.SetTargetCrane(0);

        setButtonCB();

        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
    }

    void OnButton_MaterialSortApplyButton()
    {
        StartCoroutine(MaterialSortApplyButton());
    }
    /// <summary>
    /// Closes the sort panel, starts the scroll tween and waits one frame. It then re-sorts the
    /// list, which clears the picks because the default is true, and ends the tween.
    /// </summary>
    IEnumerator MaterialSortApplyButton()
    {
        yield return StartCoroutine(craneSortParts_.DisapperMonsterSortPanel());
        yield return StartCoroutine(craneMaterialParts_.StartScrollTween());
        yield return null;
        yield return StartCoroutine(executeSortMaterial());
        yield return StartCoroutine(craneMaterialParts_.EndScrollTween());
    }



    /// <summary>
    /// Reorders the user cranes through the static sort panel methods, using the preset data and
    /// the target uid. It then rebuilds the icons in the resulting order and count. By default the
    /// current picks are cleared.
    /// </summary>
    protected IEnumerator executeSortMaterial(bool bResetSelectedCrane = true)
    {
        MenuParts_CraneSortPanel.ChangeCraneIconSorting(GetServer_UserCraneMng.GetUserCrane(), GetServer_UserCraneMng.GetUserPrisetCraneData(), craneMaterialParts_.targetCraneUid);
        craneMaterialParts_.ResetScrollIcon();
        yield return StartCoroutine(craneMaterialParts_.SetIconRepotison(MenuParts_CraneSortPanel.GetOrderIndex()));
        craneMaterialParts_.SetIconNum(MenuParts_CraneSortPanel.GetSortCraneNum());
        if (bResetSelectedCrane)
        {
            craneMaterialParts_.ResetSelectedCrane();
        }
    }

    /// <summary>
    /// Works like mixCraneDetail but returns to the material list. It always passes true to
    /// setDetail, and it refreshes the lock icon in the material list instead of the selection
    /// list.
    /// </summary>
    protected IEnumerator materialCraneDetail(MenuParts_IconCrane iconCrane)
    {
        Param.UserCrane crane = iconCrane.getUserCrane();

        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        //所持アイコンを取得済みにする.
        iconCrane.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New, false);

        craneDetailParts_.gameObject.SetActive(true);

        mainParts_.GetSubWindowObject().SetActive(false);

        craneMaterialParts_.gameObject.SetActive(false);

        int infoID = mainParts_.GetScreenInfoMessageID();
        mainParts_.SetScreenInfo(TextMessage.Instance.getMessage((int)TextMessage.eID.eID_monster_being_skill_acquired_coment));

        yield return StartCoroutine(craneDetailParts_.setDetail(crane, true, false));

        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));

        yield return StartCoroutine(craneDetailParts_.wait(false));

        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        yield return StartCoroutine(craneDetailParts_.updateLock());

        craneMaterialParts_.updateLockIcon(crane.id);

        craneDetailParts_.FinalizeParts();

        craneMaterialParts_.gameObject.SetActive(true);

        mainParts_.GetSubWindowObject().SetActive(true);

        craneDetailParts_.gameObject.SetActive(false);

        // The list was inactive while the details were shown, so its colouring of icons that
        // cannot be selected is applied again and its coroutine is restarted.
        craneMaterialParts_.setCanNotSelectIconColor2();
        craneMaterialParts_.requestStartCoroutine();

        mainParts_.SetScreenInfo(TextMessage.Instance.getMessage(infoID));

        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
    }

    void OnSelect_MaterialCraneHold(MenuParts_IconCrane crane)
    {
        StartCoroutine(materialCraneDetail(crane));
    }

    void OnButtonCB_Mix(int needBell)
    {
        // A cost of 0 only plays the c_se3 sound and stops, without any popup or request.
        if (needBell == 0)
        {
            Sound.Instance.playSe(eSe.c_se3, false, 1f);
            return;
        }
        // Requires bell_now to be at least the cost. For example, a cost of 1500 with 1200 bells
        // shows a one-button notice, while exactly 1500 continues. The notice is shown without
        // waiting, and the handler returns at once.
        if (GetServer_UserDataMng.GetUserData().bell_now < needBell)
        {
            Sound.Instance.playSe(eSe.c_se3, false, 1f);
            commonWindow_.SetWindowMainText(textMsg_.getMessage(4465), string.Empty);
            commonWindow_.ChangePatten_1Button("common_button_02");
            commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg_.getMessage((int)TextMessage.eID.eID_menu_common_ok));
            StartCoroutine(commonWindow_.AppearCommonWindowPopUp(true));
            return;
        }
        Sound.Instance.playSe(eSe.c_se1, false, 1f);
        StartCoroutine(mixRoutine());
    }

    private IEnumerator mixRoutine()
    {
        // If any selected crane is rare, a yes/no popup must be answered with Yes, or the routine
        // stops before any request is sent.
        if (craneMixParts_.checkRareInSelectedCrane())
        {
            commonWindow_.SetWindowMainText(textMsg_.getMessage(4464), string.Empty);
            commonWindow_.ChangePatten_2Button();
            commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg_.getMessage((int)TextMessage.eID.eID_menu_common_yes));
            commonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg_.getMessage((int)TextMessage.eID.eID_menu_common_no));
            yield return StartCoroutine(commonWindow_.AppearCommonWindowPopUp(true));
            while (commonWindow_.isWindowPopUp_)
            {
                yield return null;
            }
            if (commonWindow_.selectedButton_ != MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes)
            {
                yield break;
            }
        }
        int base_id = baseCrane_.id;
        int base_m_id = baseCrane_.m_crane_id;
        List<int> material_m_ids = new List<int>();
        string material_u_crane_ids = string.Empty;
        // Builds a comma-separated list of user crane ids for the request and a list of master ids
        // for the scene. For example, materials with ids 12, 40 and 7 give "12,40,7". With no
        // materials the string stays empty.
        foreach(Param.UserCrane crane in craneMaterialParts_.GetSelectedUserCrane2())
        {
            if (!string.IsNullOrEmpty(material_u_crane_ids))
            {
                material_u_crane_ids += ",";
            }
            material_u_crane_ids += crane.id.ToString();
            material_m_ids.Add(crane.m_crane_id);
        }

        //合成のリクエスト実行
        yield return StartCoroutine(GetServer_UserCraneMng.SetServer_MixUserCrane(base_id, material_u_crane_ids));

        // A negative error code ends the routine here. The mix panel and the back button stay as
        // they were.
        if (WWWManager.Instance.getError() < 0)
        {
            yield break;
        }

        //所持ベルを再計算
        mainParts_.GetComponent<MenuParts_MainUITopStatus>().SetUserParameter();

        //厳選の戻る動作ができないように解除
        mainParts_.SetButtonCB_SubWindowButton(null);

        //演出に備えてクロスフェードを準備
        FadeBase fade = menuManager_.GetFade(FadeMng.eType.AllMask);
        // The fade panel's depth is raised to 105 and its colour set to white for the mix scene.
        // The original depth is stored so it can be restored after the result detail fades in.
        UIPanel fadePanel = fade.GetComponent<UIPanel>();
        int fadePanelDepth = fadePanel.depth;
        fadePanel.depth = 105;
        fade.setColor(Color.white);




        //用意が完了したら暗転させる
        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        //メニュー系を消す
        mainParts_.SetEnableUI(false, false);
        bgParts_.gameObject.SetActive(false);
        craneMixParts_.gameObject.SetActive(false);
        //演出クラス起動
        craneSceneParts_.gameObject.SetActive(true);

        // The scene is built from the master ids gathered above: the base first, then the
        // materials in selection order.
        yield return StartCoroutine(craneSceneParts_.createCrane(base_m_id, material_m_ids));

        //NGUIの演出の前に一度BGMが始まっていないと消えてしまう対策のため一時停止で誤魔化す
        Sound.Instance.pauseBgm(true);

        //クロスフェードを用意しておいたので暗転を先に解除
        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));

        //解除したクロスフェードをもとに戻す
        fade.setColor(Color.black);

        //演出スタート
        yield return StartCoroutine(craneSceneParts_.executeScene());

        //大元の暗転を用意
        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

        //演出系を消して元に戻す
        craneSceneParts_.FinalizeParts();
        // The scene parts are finalized and hidden while faded out, and the background and main UI
        // come back.
        craneSceneParts_.gameObject.SetActive(false);
        bgParts_.gameObject.SetActive(true);

        mainParts_.SetEnableUI(true, true);
        mainParts_.GetSubWindowObject().SetActive(false);


        //詳細画面をもう一度設定してスライドイン
        craneDetailParts_.gameObject.SetActive(true);

        //詳細に飛ばすクレーン情報が更新されているのでDBから取得し直し
        Param.UserCrane mixCrane = GetServer_UserCraneMng.GetUserCrane(base_id);

        // The crane is read again by its user id after the mix, so the detail shows the mixed
        // values. Passing false here, unlike the material detail, leaves the lock icon shown.
        yield return StartCoroutine(craneDetailParts_.setDetail(mixCrane, false, false));

        //クロスフェードを用意しておいたので暗転を先に解除
        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
        //クロスフェードの深さをもとに戻す
        fadePanel.depth = fadePanelDepth;

        // After the user leaves the details, the lock state is applied and the selection list's
        // lock icon for the mixed crane is refreshed while faded out.
        yield return StartCoroutine(craneDetailParts_.wait(false));
        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
        yield return StartCoroutine(craneDetailParts_.updateLock());
        craneSelectParts_.updateLockIcon(mixCrane.id);
        craneDetailParts_.FinalizeParts();

        craneDetailParts_.gameObject.SetActive(false);


        mainParts_.GetSubWindowObject().SetActive(true);
        // Both crane lists are finalized and initialized again with an empty argument table. Their
        // callbacks are then attached again, as in InitializeMenu.
        craneMaterialParts_.FinalizeParts();

        craneSelectParts_.FinalizeParts();

        Hashtable args1 = new Hashtable();
        yield return StartCoroutine(craneMaterialParts_.InitializeParts(args1));
        craneMaterialParts_.OnButtonCB_SortButton(OnButton_CraneSelectSortButton);
        craneMaterialParts_.SetButtonCB_CraneHolding(OnSelect_MaterialCraneHold);
        craneMaterialParts_.SetButtonCB_MaterialCraneSelect(OnButtonCB_SelectedMaterial);

        craneSelectParts_.gameObject.SetActive(true);
        // The selection list is made active before it initializes and is hidden again afterwards,
        // because the screen returns to the mix panel.
        yield return StartCoroutine(craneSelectParts_.InitializeParts(args1));
        setButtonCB();
        

        craneSelectParts_.SetButtonCB_CraneHolding(OnSelect_CraneHold);
        craneSelectParts_.SetSelectCraneCB_ChoiceCrane(OnSelect_ChoiceCrane);


        craneSelectParts_.gameObject.SetActive(false);

        // Material picks and the mix panel's materials are cleared, with a cost of 0.
        craneMaterialParts_.ResetSelectedCrane();
        craneMixParts_.gameObject.SetActive(true);
        craneMixParts_.setMaterials(null, null, 0);
        // The mixed crane becomes the new base, so another mix can start at once without going
        // back to the selection list.
        baseCrane_ = mixCrane;
        craneMixParts_.setBase(mixCrane);

        // Restores the back button that was set to null once the mix request succeeded.
        mainParts_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack_Mix);

        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
    }
}
