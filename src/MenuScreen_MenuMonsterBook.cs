/*
 * Shows the monster book: every unit whose release time has passed, listed through the monster
 * select part, with units the player has not got blacked out and unpressable. InitializeMenu first
 * runs a once-only rebuild of the saved got-unit list. When a saved flag asks for it, it then
 * reloads that list from the server, builds placeholder units for the list and wires the
 * callbacks. execute overwrites the static sort and filter settings of MenuParts_MonsterSortPanel,
 * which were backed up earlier and are restored in FinalizeMenu. It then starts an endless
 * per-frame icon colouring coroutine. Long-pressing a unit, or hitting the select limit, stops
 * that coroutine and fades to the detail part. The detail's back button restarts the coroutine and
 * fades back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MenuScreen_MenuMonsterBook : MenuScreenBase
{
    // 使用するメニューパーツ番号
    private const int USE_PARTS_MENU_MONSTER_LIST = 0;  // ユニット表示パーツ
    private const int USE_PARTS_MENU_BG = 1;            // 背景パーツ
    private const int USE_PARTS_MAIN_UI = 2;            // メインUIパーツ
    private const int USE_PARTS_MONSTER_DITAIL = 3;     // 詳細ウィンドウ

    // メニューパーツ
    private GameObject[]                    menuPartsObj_ = null;         // 準備用ゲームオブジェクト
    private MenuParts_MonsterSelect         menuParts_MenuMonsterList_;     // モンスター選択パーツ
    private MenuParts_MainUI                menuParts_MainUi_;              // メインUIパーツ
    private MenuParts_MonsterDetail         menuParts_UnitDitail_;      // 装備確認中のステータスなど

    // フィルタリングの直前引継用
    private MenuParts_MonsterSortPanel.eSortType backupType_;
    private MenuParts_MonsterSortPanel.eMaskElement backupMaskElement_;
    private MenuParts_MonsterSortPanel.eMaskSize backupMaskSize_;

    // 実行中のアイコン色更新処理
    private IEnumerator unitIconColorUpdate_;

    // 使用するメニューパーツアセットのパスリスト
    private string[] useMenuParts_ = new string[]
	{
		"Prefabs/GUI/Menu/Panel_monster_list_camera_scroll",	// ユニット表示パーツ
		"Prefabs/GUI/Menu/Panel_MenuBg",						// 背景パーツ
		"Menu_MainUI",											// メインUIパーツ
        "Prefabs/GUI/Menu/Panel_monster_detail",                // 詳細ウィンドウ
	};

    /// <summary>
    /// メニューの初期化
    /// </summary>
    /// <returns>The menu.</returns>
    /// <param name="menuManager">メニュー管理クラスのクラス参照.</param>
    public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
    {
        // MenuCommonの初期化を呼ぶ
        yield return StartCoroutine(base.InitializeMenu(menuManager, args));

        // The once-only rebuild edits the saved got-unit list before the server fetch, which, when
        // it runs, replaces that list outright.
        Ver1_4_0_RebuildBookHaveUnits();

        // サーバからモンスター図鑑一覧を取得
        yield return StartCoroutine(GetServerUnitData());
        
        // 配列が用意されていなければ、メンバのメニューパーツ数分の配列を用意しておく
        if (menuPartsObj_ == null || menuPartsObj_.Length == 0) menuPartsObj_ = new GameObject[useMenuParts_.Length];

        // 共通メニューパーツを取得しておく
        menuPartsObj_	[USE_PARTS_MENU_MONSTER_LIST]	= menuManager.GetMenuParts<MenuParts_MonsterSelect>(useMenuParts_[USE_PARTS_MENU_MONSTER_LIST]);	// ユニット表示パーツ
        menuPartsObj_	[USE_PARTS_MAIN_UI]				= menuManager.GetMenuParts(useMenuParts_[USE_PARTS_MAIN_UI]);										// メインUIパーツ
        menuPartsObj_	[USE_PARTS_MONSTER_DITAIL]	    = menuManager.GetMenuParts<MenuParts_MonsterDetail>(useMenuParts_[USE_PARTS_MONSTER_DITAIL]);   // 装備確認中のステータスなど

        // 使用項目のみ表示
        menuPartsObj_[USE_PARTS_MENU_MONSTER_LIST].SetActive(true);
        menuPartsObj_[USE_PARTS_MONSTER_DITAIL].SetActive(false);

        // コンポーネントの取得
        menuParts_MenuMonsterList_ = menuPartsObj_[USE_PARTS_MENU_MONSTER_LIST].GetComponent<MenuParts_MonsterSelect>();
        menuParts_MainUi_ = menuPartsObj_[USE_PARTS_MAIN_UI].GetComponent<MenuParts_MainUI>();
        menuParts_UnitDitail_ = menuPartsObj_[USE_PARTS_MONSTER_DITAIL].GetComponent<MenuParts_MonsterDetail>();

        // コンポーネントの初期化関数を呼ぶ
        Param_m_unit[] mUnits = MasterData.getUnitAllData();
        List<Param.UserUnit> allUnits = new List<Param.UserUnit>();
        // Server time, not device time, decides which units appear.
        DateTime serverDateTime = Utility.unixTimeToDateTime_Japan(WWWManager.lastServerTime);
        Debug.Log(serverDateTime);
        for (int i = 0; i < mUnits.Length; ++i)
        {
            Param_m_release_schedule mReleaseSchedule = MasterData.getReleaseScheduleDataFromId(mUnits[i].m_release_schedule_id);
            DateTime releaseDateTime = mReleaseSchedule.GetDateTime();
            // A unit is listed once its release time is at or before server time; an equal time
            // counts as released.
            if (releaseDateTime <= serverDateTime)
            {
                Param.UserUnit addUnit = new Param.UserUnit();
                addUnit.m_unit_id = mUnits[i].id;
                addUnit.level = 1;
                // Placeholder units get distinct negative ids from their index: i = 0 gives -2, i
                // = 1 gives -3, and so on.
                addUnit.id = (i + 2) * -1;
                allUnits.Add(addUnit);
            }
        }

        // The list is filled with these level-1 placeholders, not the player's own units. The
        // party from GetServer_UserUnitMng is passed alongside.
        yield return StartCoroutine(menuParts_MenuMonsterList_.InitializeParts(args, allUnits.ToArray(), GetServer_UserUnitMng.GetUserUnitParty()));

        // ユニット選択に移る前に、入力と画面境界以外のUIを停止する
        menuParts_MenuMonsterList_.SetEnableUI(false);

        // サブウィンドウの初期化を行い、タイトルも表示しておく
        menuParts_MainUi_.GetSubWindowObject().SetActive(true);
        menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1323);
        menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButton_SubWindowBack);

        // コールバックを設定しておく
        menuParts_MenuMonsterList_.SetSelectMaxCB_ChoiceUnits(OnSelectMaxCB_UnitChoice);
        menuParts_MenuMonsterList_.SetButtonCB_UnitHolding(OnButtonCB_UnitHolding);

        // 直前のフィルタリング退避
        backupType_ = MenuParts_MonsterSortPanel.enumSortType_;
        backupMaskElement_ = MenuParts_MonsterSortPanel.enumMaskElement_;
        backupMaskSize_ = MenuParts_MonsterSortPanel.enumMaskSize_;

        // MainUIに画面依存情報を送信する
        menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40006));
        // CO_実行関数を実行する
        StartCoroutine(execute());
    }

    /// <summary>
    /// 実行関数
    /// </summary>
    /// <returns>The execute.</returns>
    protected override IEnumerator execute()
    {
        // フィルタリングを0に戻す
        MenuParts_MonsterSortPanel.enumSortType_ = MenuParts_MonsterSortPanel.eSortType.MasterId;
        MenuParts_MonsterSortPanel.enumMaskElement_ = MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll;
        MenuParts_MonsterSortPanel.enumMaskSize_ = MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll;

        // 初期化をし、選択画面に移る
        yield return StartCoroutine(menuParts_MenuMonsterList_.StartMonsterSelect(1, 0, true, null, null, 
            MenuParts_MonsterSortPanel.eSortType.MasterId, 
            MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll,
            MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll));
        menuParts_MenuMonsterList_.isFinalizeNewCheck_ = false;
        // The enumerator is kept in a field so UnitChoice and FinalizeMenu can stop this exact
        // run.
        unitIconColorUpdate_ = UnitIconColorUpdate();
        StartCoroutine(unitIconColorUpdate_);

        yield return StartCoroutine(base.execute());

        Debug.Log("MenuScreenMonsterBook start.");
    }

    /// <summary>
    /// Never ends on its own. Each frame it styles icons from updateIconIdx up to the current icon
    /// count, then yields. The index carries over between frames, so styled icons are not revisited
    /// and icons added later are styled on a later frame. For example, 20 icons on the first frame
    /// and 30 on the next style 0–19, then 20–29. A fresh run starts from 0 again.
    /// </summary>
    private IEnumerator UnitIconColorUpdate()
    {
        int updateIconIdx = 0;
        while (true)
        {
            // Fetched again each frame because the array can be null, or grow, between frames.
            MenuParts_IconUnit[] icons = menuParts_MenuMonsterList_.GetIconUnit();
            while (icons != null && updateIconIdx < icons.Length)
            {
                // NEWは一旦削除しておく
                icons[updateIconIdx].SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New, false);

                // 所持していなければ真っ黒
                if (!LocalSaveData.Instance.isGotUnit(icons[updateIconIdx].GetUnitId()))
                {
                    // Units not got are painted black and lose their collider, so they cannot be
                    // pressed. Their NEW mark stays cleared.
                    icons[updateIconIdx].SetIconSpriteColor(Color.black);
                    icons[updateIconIdx].EnableButtonCollider(false);
                    icons[updateIconIdx].DisableSlayerIcon();
                }
                else
                {
                    // Got units are set white and pressable. NEW shows only while the book still
                    // reports the unit as unchecked.
                    icons[updateIconIdx].SetIconSpriteColor(Color.white);
                    icons[updateIconIdx].EnableButtonCollider(true);
                    // 所持していて未チェックならNEWを表示
                    if (LocalSaveData.Instance.checkMonsterBookNewUnitMasterId(icons[updateIconIdx].GetUnitId()))
                    {
                        icons[updateIconIdx].SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New, true);
                    }
                }
                ++updateIconIdx;
            }
            yield return null;
        }
    }

    // 選択可能上限数を越えた場合のコールバック
    private void OnSelectMaxCB_UnitChoice()
    {
        // Takes the unit and icon the list part recorded most recently.
        StartCoroutine(UnitChoice(menuParts_MenuMonsterList_.GetMostRecentUserUnit(), menuParts_MenuMonsterList_.GetMostRecentUnitIcon()));
    }

    // アイコンを長押しした場合のコールバック
    private void OnButtonCB_UnitHolding(Param.UserUnit unit)
    {
        StartCoroutine(UnitChoice(unit, menuParts_MenuMonsterList_.GetIconFromUserUnit(unit)));
    }

    private IEnumerator UnitChoice(Param.UserUnit unit, MenuParts_IconUnit icon)
    {
        // The colouring run stops here. MonsterDitailbackButton makes a new one that restyles
        // every icon from index 0.
        if (unitIconColorUpdate_ != null) StopCoroutine(unitIconColorUpdate_);
        Hashtable args = new Hashtable();
        args.Add("HideLockIcon", true);
        // Everything after the fade-out happens under the full mask. The NEW mark is cleared and
        // saved as checked, the detail is built and shown, and the list and sub window are hidden
        // before fading back in.
        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
        icon.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New, false);
        LocalSaveData.Instance.updateCheckedMonsterBoolMasterId(unit.m_unit_id);
        menuParts_UnitDitail_.gameObject.SetActive(true);
        yield return StartCoroutine(menuParts_UnitDitail_.InitializeParts(args, unit, false, true));
        menuParts_UnitDitail_.SetButtonCB_BackButton(OnButton_MonsterDitailbackButton);
        menuParts_MenuMonsterList_.ResetSelectedUnit();
        menuParts_MainUi_.GetSubWindowObject().SetActive(false);
        menuParts_MenuMonsterList_.gameObject.SetActive(false);
        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
        
    }

    private void OnButton_MonsterDitailbackButton()
    {
        StartCoroutine(MonsterDitailbackButton());
    }
    private IEnumerator MonsterDitailbackButton()
    {
        // The new colouring run starts before the fade, so icons are restyled as the list comes
        // back.
        unitIconColorUpdate_ = UnitIconColorUpdate();
        StartCoroutine(unitIconColorUpdate_);
        yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
        // Under the mask the detail part is finalized and hidden, and the list and sub window are
        // shown again before the fade-in.
        menuParts_UnitDitail_.FinalizeParts();
        menuParts_UnitDitail_.gameObject.SetActive(false);
        menuParts_MainUi_.GetSubWindowObject().SetActive(true);
        menuParts_MenuMonsterList_.gameObject.SetActive(true);
        yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
    }
    // サブウィンドウの戻るを押した時に、一つ前の画面に戻る
    private void OnButton_SubWindowBack()
    {
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuListSelect, null, FadeMng.eType.AllMask, false);
    }

    /// <summary>
    /// メニューを終了
    /// </summary>
    public override void FinalizeMenu(bool isFading)
    {
        base.FinalizeMenu(isFading);

        // パーツのFinalizeを実行する。
        menuParts_MenuMonsterList_.FinalizeParts();

        // フィルタリング変数を復元する
        MenuParts_MonsterSortPanel.enumSortType_ = backupType_;
        MenuParts_MonsterSortPanel.enumMaskElement_ = backupMaskElement_;
        MenuParts_MonsterSortPanel.enumMaskSize_ = backupMaskSize_;
        // The colouring coroutine never finishes by itself, so it has to be stopped when the
        // screen ends.
        if (unitIconColorUpdate_ != null) StopCoroutine(unitIconColorUpdate_);
        if (isFading)
        {
            // サブウィンドウを非表示にしておく
            menuParts_MainUi_.GetSubWindowObject().SetActive(false);
        }
    }

    /// <summary>
    /// サーバからモンスター図鑑を取得する
    /// </summary>
    /// <returns>無し.</returns>
    private IEnumerator GetServerUnitData()
    {
        // ローカルセーブデータを取得する
        LocalSaveData localSavedata = LocalSaveData.Instance;

        // サーバから取得する必要がなければ休止
        if (!localSavedata.inherited_flag_unit_book)
        {
            // Nothing is fetched unless inherited_flag_unit_book is set. It is cleared after a
            // successful parse, so the fetch happens once per setting.
            yield break;
        }

        // WWWマネージャを取得しておく
        WWWManager wwwmng = WWWManager.Instance;
        // Sends the request again until getError is no longer negative, showing the error window
        // after each failure. There is no retry limit.
        do
        {
            // ロード画像を見せておく
            menuManager_.showLoadingIcon(true);
            // リクエスト送信
            wwwmng.initRequest();
            // URLのenum定数を指定
            wwwmng.sendRequest(URL.GET_UNIT_LIST_PROGRESS);
            // リクエスト送信から返答を待つ
            while (!wwwmng.isDone())
            {
                yield return 0;
            }
            // ロードを非表示にしておく
            menuManager_.showLoadingIcon(false);
            // エラー内容に対する表示
            if (wwwmng.getError() < 0)
            {
                yield return CommErrorWindow.Instance.errorCheck(wwwmng.getError());
            }
        } while (wwwmng.getError() < 0);

        JsonDic dic = new JsonDic(wwwmng.getResponseBody());

        string m_unit_ids = dic.getString("m_unit_ids");

        // A response without m_unit_ids leaves the lists and the flag unchanged, so the fetch is
        // tried again next time.
        if (m_unit_ids == null)
        {
            yield break;
        }

        // 獲得済モンスター情報を更新する
        string[] unit_ids = m_unit_ids.Split(',');
        // Both lists are replaced, not merged. Every got id is also marked checked, so units
        // restored from the server show no NEW.
        localSavedata.gotUnitIdList_ = new List<int>();
        localSavedata.checkedUnitBookMasterIdList_ = new List<int>();
        foreach (string id in unit_ids)
        {
            try
            {
                // Entries that fail int.Parse are logged and skipped, and repeated ids are added
                // once: "3,5,3,x" yields [3, 5].
                int m_unit_id = int.Parse(id);
                if (!localSavedata.gotUnitIdList_.Contains(m_unit_id))
                {
                    localSavedata.gotUnitIdList_.Add(m_unit_id);
                    localSavedata.checkedUnitBookMasterIdList_.Add(m_unit_id);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        localSavedata.inherited_flag_unit_book = false;
        localSavedata.save();
    }

    /// <summary>
    /// Runs once, guarded by a saved flag. It drops every got id above the largest released unit
    /// id. For each dropped id, it then adds back the unit named by its egg entry. Finally it adds
    /// every unit id the player holds, skipping ids already present.
    /// </summary>
    private void Ver1_4_0_RebuildBookHaveUnits()
    {
        if (LocalSaveData.Instance.isVer1_4_0_RebuiltMonsterBook_)
        {
            return;
        }
        // リリース済みの最大IDより大きいIDを獲得済リストから外し、卵と所持ユニットから再構築する
        Param_m_unit[] released = Array.FindAll(MasterData.getUnitAllData(), (Param_m_unit a) => { return isReleased(a); });
        // FindLast gives a starting value and the loop raises it to the true maximum: released ids
        // 5, 12, 8 start at 8 and end at 12.
        int maxId = Array.FindLast(released, (Param_m_unit a) => { return (a != null); }).id;
        foreach (Param_m_unit cur in released)
        {
            if (cur.id > maxId)
            {
                maxId = cur.id;
            }
        }
        // gotIds is the saved list itself, so the removals and additions below change
        // LocalSaveData directly before save.
        List<int> gotIds = LocalSaveData.Instance.gotUnitIdList_;
        List<int> rmvIds = new List<int>();
        foreach(int unitId in gotIds)
        {
            if (unitId > maxId)
            {
                rmvIds.Add(unitId);
            }
        }
        // When no id exceeds maxId, the flag is set and saved with the list untouched.
        if (gotIds.RemoveAll( (a) => { return rmvIds.Contains(a); }) <= 0)
        {
            LocalSaveData.Instance.isVer1_4_0_RebuiltMonsterBook_ = true;
            LocalSaveData.Instance.save();
            return;
        }
        foreach(int wrk in rmvIds)
        {
            // Dropped ids with no egg entry add nothing.
            Param_m_unit_egg egg = MasterData.getUnitEgg(wrk);
            if (egg == null)
            {
                // 全てのUnitIDはEggに存在しているはず
                continue;
            }
            if (gotIds.Contains(egg.m_unit_id))
            {
                continue;
            }
            gotIds.Add(egg.m_unit_id);
        }

        Param.UserUnit[] units = GetServer_UserUnitMng.GetUserUnit();
        foreach(Param.UserUnit cur in units)
        {
            if (gotIds.Contains(cur.m_unit_id))
            {
                continue;
            }
            gotIds.Add(cur.m_unit_id);
        }
        LocalSaveData.Instance.isVer1_4_0_RebuiltMonsterBook_ = true;
        LocalSaveData.Instance.save();
    }

    /// <summary>
    /// Null counts as unreleased. Otherwise a unit is released once server time reaches its release
    /// time, the same test the list build uses.
    /// </summary>
    bool isReleased(Param_m_unit m_unit)
    {
        if (m_unit == null)
        {
            return false;
        }

        DateTime serverDateTime = Utility.unixTimeToDateTime_Japan(WWWManager.lastServerTime);

        DateTime releaseDateTime = MasterData.getReleaseScheduleDataFromId(m_unit.m_release_schedule_id).GetDateTime();

        if (serverDateTime < releaseDateTime)
        {
            return false;
        }
        return true;
    }
}
