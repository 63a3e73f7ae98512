/*
 * Builds the menu UI tree, the shared main UI, the fade manager and the icon atlases, then
 * switches between menu screens. Each screen is a GameObject named after an eMenuType value that
 * carries a component named "MenuScreen_" plus that value. A screen is created on its first visit
 * and reactivated on later ones. MenuTransition runs as one ordered coroutine: it finalizes the
 * old screen, fades out, sends reserved lock changes, refetches stamina after a resume, hides
 * parts, then initializes the new screen and fades in. Reusable parts are cached under one
 * container object and in listMenuParts_. Initialize must run first, because it creates the
 * objects every other method uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CommonDefine;

public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Each value's name builds both the screen object's name and its component class name in
    /// MenuTransition, so a value needs a matching MenuScreen_ class. MenuMax serves as the "no
    /// screen yet" value of eNowMenu_.
    /// </summary>
    public enum eMenuType
    {
        Home,
        MenuListSelect,         // 追加メニュー一覧画面
        MenuScenarioList,       // シナリオ
        MenuMonsterBook,        // モンスター図鑑
        MenuCraneBook,          // クレーン図鑑
        MenuOption,             // オプション
        MenuHelpList,           // ヘルプ
        MenuUserInfoList,       // シリアルコードユーザー情報
        MenuSerialCode,         // シリアルコード
        MenuModelChange,        // 装備モデル変更
        MenuOutputTOCode,       // 引き継ぎコード発行
        MenuInputTOCode,        // 引き継ぎコードから引き継ぎ
        MenuSupport,            // サポート窓口
        SelectArea,
        SelectDungeon,
        MonsterListSelect,
        MonsterEditTeam,
        MonsterPowerUp,
        MonsterDetail,
        MonsterEvo,
        MonsterList,
        MonsterSale,
        SelectBaseArea,
        ShopListSelect,
        GachaListSelect,
        FriendListSelect,
        FriendList,
        FriendApprovalList,
        FriendSearch,
        FriendSerialCode,
        MissionList,
        MailList,
        Mine,
        Result,
        ResultMine,
        MaterialLabListSelect,
        MaterialLabCreate,
        MaterialLabMaterialList,
        Colosseum,              // コロシアム画面
        ColosseumSelect,        // 選択画面
        CraneLabList,
        CraneLabPresetEdit,
        CraneLabPowerUp,
        CraneLabMix,
        CraneLabDecomposition,
        CraneLabCraneList,

        Headquarters,
        GroupBattle,
        CraneAndDeckDetail,
        ColosseumItemPointExchange,
        ColosseumRanking,           //レイドランキング画面
        ColosseumReward,            //レイド報酬再獲得画面
        ColosseumEventStart,        //レイド開催期間テキスト画面
        GroupBattleEventStart,      //ｸﾞﾙｰﾌﾟﾊﾞﾄﾙ開催期間テキスト画面

        MenuMax,
    }

    // メニューパーツのプレハブパス ("Prefabs/GUI/Menu/...", "Prefabs/GUI/Battle/...")
    public const string commonPath_ = "Prefabs/GUI/";
    public const string menuPath_   = "Menu/";
    public const string battlePath_ = "Battle/";

    private PartManager partManager_;   // パーツマネージャー

    // オブジェクト関連
    private GameObject uiMenuRoot_;     // メニュー管理用UI
    private GameObject menuPartsList_;  // メニューパーツ
    private GameObject menuMainUi_;     // メインUI
    private GameObject menuFadeObj_;    // メニューフェード
    private FadeMng menuFadeManager_;   // フェード管理
    private eMenuType eNowMenu_;        // 現在の遷移
    /// <summary>
    /// True from the start of MenuTransition until its last step; OnDestroy reads it to restore
    /// input that the transition turned off.
    /// </summary>
    private bool on_transit_ = false;

    /// <summary>
    /// Null until the first transition sets it; isBeforeResult treats a non-null value as a sign
    /// that a screen has already run.
    /// </summary>
    private MenuScreenBase execMenu_ = null;    // 実行中のメニュー
    /// <summary>
    /// Searched by object name, ignoring case, and by component type; an entry is added only when a
    /// part is newly instantiated.
    /// </summary>
    private List<MenuPartsBase> listMenuParts_; // ロードしたパーツ

    /// <summary>
    /// Holds at most one pending lock change for a unit and one for a crane. A later reserve call
    /// overwrites an earlier one, and the next transition sends the change and clears it.
    /// </summary>
    private Param.UserUnit paramLockUnitReserve_ = null;        //キャラのロックを予約しておく場所
    private Param.UserCrane paramLockCraneReserve_ = null;      //クレーンのロックを予約しておく場所

    /// <summary>
    /// Static so that code without a MenuManager reference can reach it; OnDestroy clears it.
    /// </summary>
    public static UIAtlas craneAtlas_ = null;

    public static UnitAtlasManager unitAtlasManager_ = null;

    //=========================================================================
    // Initialize() 初期化
    //=========================================================================
    #region
    public IEnumerator Initialize(Hashtable args, PartManager manager, GameObject modelRoot, GameObject uiRoot)
    {
        tag = "MenuManager";

        partManager_ = manager;

        execMenu_ = null;

        // オブジェクト生成
        uiMenuRoot_  = Utility.createObject("Menu_Manager_UI", uiRoot.transform);
        // Parts live in one child of the manager root, so MenuTransition can skip the whole
        // container while it hides the screen objects beside it.
        menuPartsList_ = Utility.createObject("Menu_Parts", uiMenuRoot_.transform);

        // メインUI
        menuMainUi_ = Utility.createObject("Menu_MainUI", menuPartsList_.transform);

        // ユニットアトラス管理
        UnitAtlasManager unitAtlasMng = this.GetComponent<UnitAtlasManager>();
        // The static field takes this object's UnitAtlasManager, adding one when none exists.
        if (unitAtlasMng == null)
            unitAtlasMng = gameObject.AddComponent<UnitAtlasManager>();
        unitAtlasManager_ = unitAtlasMng;

        // The main UI part initializes at once, while the top status bar's Initialize coroutine is
        // awaited before user data is pushed into it.
        menuMainUi_.AddComponent<MenuParts_MainUI>().Initialize(this);
        yield return StartCoroutine(menuMainUi_.AddComponent<MenuParts_MainUITopStatus>().Initialize(this));
        menuMainUi_.GetComponent<MenuParts_MainUITopStatus>().SetUserParameter(GetServer_UserDataMng.GetUserData());

        //フェード管理
        menuFadeObj_ = Instantiate(Resources.Load("Prefabs/FadeMenuMng")) as GameObject;
        menuFadeObj_.name = "MenuFadeMng";
        Utility.setParent(menuFadeObj_, uiRoot.transform);
        menuFadeObj_.transform.localPosition = new Vector3(0, 0, -100);
        menuFadeManager_ = menuFadeObj_.GetComponent<FadeMng>();
        // The full mask starts inactive, so the first screen appears without a fade.
        menuFadeManager_.setActive(FadeMng.eType.AllMask, false);

        eMenuType nextMenu = eMenuType.Home;
        if(args.ContainsKey("NextMenu") == true)
        {
            // The value is unboxed straight to int, so the stored object must be a boxed int or a
            // boxed int-based enum; any other type throws here.
            nextMenu = (eMenuType)(int)args["NextMenu"];
        }

        // Recorded before the Colosseum redirect below, so isBeforeResult sees the menu the caller
        // asked for.
        firstMenu_ = nextMenu;

        if (nextMenu == eMenuType.Colosseum)
        {
            // At startup Colosseum is never opened directly; a request for it opens
            // ColosseumSelect.
            nextMenu = eMenuType.ColosseumSelect;
        }

        // With MenuMax the same-menu check at the start of the first transition cannot match.
        eNowMenu_ = eMenuType.MenuMax;

        listMenuParts_ = new List<MenuPartsBase>();

        //メニュー画面に行った場合には、フィールドBGMから切り替える
        Debug.Log(partManager_.prevPart);
        // The menu BGM starts unless the previous part was the title or the opening.
        if (partManager_.prevPart != PartManager.ePart.Title &&
            partManager_.prevPart != PartManager.ePart.Opening)
        {
            Sound.Instance.playBgm(eBgm.m_bgm1, true);
        }

        yield return Loader.Instance.load<GameObject>(
                "_Outside/AssetBundle/Atras/Crane_icon_01",
                (GameObject obj) =>
                {
                    craneAtlas_ = obj.GetComponent<UIAtlas>();
                });

        // ユニットアトラスのダウンロード処理
        if (unitAtlasManager_ != null)
        {
            // The atlas coroutine is awaited, so the unit atlas load finishes before the first
            // screen is built. Further down, isBeforeResult runs while execMenu_ is still null, so
            // there it depends only on the previous part and firstMenu_.
            yield return StartCoroutine(unitAtlasManager_.LoadAtlas("_Outside/AssetBundle/Atras/Monster_mini_", 1, true, 2));
        }
        // 戦闘から継続してこの処理が走ってしまう為に、戦闘から「レジュームなしで継続」したか「レジュームした」かで処理するか判定
        if (partManager_.prevPart == PartManager.ePart.Battle && nextMenu != eMenuType.Home)
        {
            // 起動時に一度走るのみ
            yield return StartCoroutine(GetServer_EventInfoMng.GetServer_EventInfo(isBeforeResult()));
        }

        // The first screen opens with no fade and isMainUI false. The finalize steps for an old
        // screen do nothing because execMenu_ is still null.
        yield return StartCoroutine(MenuTransition(nextMenu, args, FadeMng.eType.None, false));
    }
    #endregion

    //=========================================================================
    // OnDestroy() 念のため破棄時にもクレーンアトラスを破棄しておく
    //=========================================================================
    #region
    void OnDestroy()
    {
        craneAtlas_ = null;
        // Throws if unitAtlasManager_ was never assigned, as when Initialize has not run.
        unitAtlasManager_.DestroyAtlas();

        // 遷移中に遷移先が破棄された時
        if (on_transit_)
        {
            // Input is restored only when destruction interrupts a transition, because
            // MenuTransition turns input off and turns it back on only at its end.
            Input.enable = true;
        }
    }
    #endregion

    //=========================================================================
    // getMainUI() メインUI取得処理
    //=========================================================================
    #region
    public GameObject getMainUI()
    {
        return menuMainUi_;
    }
    #endregion

    //=========================================================================
    // MenuRequestTransition() メニュー変更
    //=========================================================================
    #region
    public void MenuRequestTransition(eMenuType nextMenu, Hashtable args = null, FadeMng.eType fadeType = FadeMng.eType.AllMask, bool isMainUI = false)
    {
        // The coroutine runs on this MonoBehaviour, so it stops if this object is destroyed or
        // deactivated partway through.
        StartCoroutine(MenuTransition(nextMenu, args, fadeType, isMainUI));
    }
    #endregion
    /// <summary>
    /// The order matters. The old screen's exit tween, its pre-fade callback, the fade-out and both
    /// finalize steps all run before any part is hidden. The new screen is initialized before the
    /// fade-in, so it is already set up when the mask lifts.
    /// </summary>
    private IEnumerator MenuTransition(eMenuType nextMenu, Hashtable args, FadeMng.eType fadeType, bool isMainUI)
    {
        // 現在表示のメニューのメインUIを残す時に遷移先が同じならスルー
        if (eNowMenu_ == nextMenu && isMainUI)
        {
            yield break;
        }
        on_transit_ = true;

        // Screens always receive a table, never null.
        if (args == null)
        {
            args = new Hashtable();
        }

        //タッチ受付OFF
        Input.enable = false;

        bool isFade = (fadeType != FadeMng.eType.None) ? true : false;

        //メニュー終了時演出待ち
        if (execMenu_ != null && isMainUI == false)
        {
            yield return StartCoroutine(execMenu_.FinalizeTween());
        }

        // フェードアウト前コールバック
        if (execMenu_ != null)
        {
            execMenu_.BeforeFadeOutCB();
        }

        // フェードがあったら演出
        if (isFade)
        {
            yield return StartCoroutine(RequestFadeOut(fadeType));
        }

        // メニュー終了処理
        if (execMenu_ != null)
        {
            execMenu_.FinalizeMenu(isFade);
        }

        // メニュー終了コルーチン
        if (execMenu_ != null)
        {
            yield return StartCoroutine(execMenu_.FinalizeMenuRoutine(isFade));
        }

        //イベントアイコン更新
        menuMainUi_.GetComponent<MenuParts_MainUI>().UpdateEventIcon(false);
        
        // Reserved lock changes are sent after the old screen is finalized, one request for each
        // reservation. Each reservation is cleared only after its request coroutine ends.
        if (paramLockUnitReserve_ != null)
        {
            yield return StartCoroutine(NetworkUtility.SetUserUnitIsLock(paramLockUnitReserve_.id, paramLockUnitReserve_.is_lock));
            paramLockUnitReserve_ = null;
        }
        if (paramLockCraneReserve_ != null)
        {
            yield return StartCoroutine(NetworkUtility.SetUserCraneIsLock(paramLockCraneReserve_.id, paramLockCraneReserve_.is_lock));
            paramLockCraneReserve_ = null;
        }

        //時間経過でスタミナが回復するので、レジューム時だけは再取得する
        if(StaminaManager.Instance.GetIsResume())
        {
            // StaminaManager sets the resume flag only when stamina is below max, and
            // SetStaminaParameter clears it. If user data comes back null the flag stays set, and
            // the refetch runs again on the next transition.
            yield return StartCoroutine(GetServer_UserDataMng.GetServer_UserData(true, false));
            var userData = GetServer_UserDataMng.GetUserData();

            if (userData != null)
            {
                StaminaManager.Instance.SetStaminaParameter(userData.stamina_now, userData.stamina_max, userData.next_recovery_sec, SettingData.getInt("stamina_recovery_interval_sec"));
                Debug.Log("レジューム後スタミナ取得");
            }
        }

        // 一旦非表示に
        for (int i = 0; i < listMenuParts_.Count; ++i)
        {
            // A part that reports GetTransitionThrough stays visible across normal transitions.
            // When the main UI is kept, every part except the main UI is hidden.
            if (!listMenuParts_[i].GetTransitionThrough() || isMainUI)
            {
                if (menuMainUi_ != listMenuParts_[i].gameObject)
                    listMenuParts_[i].gameObject.SetActive(false);
            }
        }
        // Hides every screen object under the root; the parts container is skipped because its
        // children were handled in the loop above.
        for (int i = 0; i < uiMenuRoot_.transform.childCount; ++i)
        {
            GameObject mObj = uiMenuRoot_.transform.GetChild(i).gameObject;
            if (mObj != menuPartsList_)
                mObj.SetActive(false);
        }

        // 使う機能を準備
        string menu_name = "MenuManager_" + nextMenu.ToString();
        string component_name = "MenuScreen_" + nextMenu.ToString();
        GameObject menuObj = null;
        // Screens are looked up by name and created only once, so a screen's component keeps its
        // field values between visits. The string AddComponent needs a class whose name is exactly
        // "MenuScreen_" plus the enum value.
        Transform menuTrans = uiMenuRoot_.transform.FindChild(menu_name);
        if (menuTrans == null)
        {
            menuObj = new GameObject(menu_name);
            menuObj.AddComponent(component_name);

            Utility.setParent(menuObj, uiMenuRoot_.transform);
            menuObj.name = menuObj.name.Replace("(Clone)", string.Empty);
        }
        else
        {
            menuObj = menuTrans.gameObject;
            menuObj.SetActive(true);
        }

        // 現在のメニューを更新
        eNowMenu_ = nextMenu;

        //メニュー画面に切り替える地点では、NoAH情報を切替える
        if (NoahHandler.Instance != null)
        {
            //NoAHのIDがまだ未入力だったら
            if (string.IsNullOrEmpty(NoahHandler.Instance.NoahGUID))
            {
                //プレイヤー情報が既に取得できていれば入力する
                if (GetServer_UserDataMng.GetUserData() != null)
                {
                    // The user's auid is passed on only when the handler has no GUID yet and user
                    // data has already been fetched.
                    NoahHandler.Instance.NoahSetGUID(GetServer_UserDataMng.GetUserData().auid.ToString());
                }
            }
        }

        // タイマー再起動
        SyncTimeManager.instance.restartTime(SyncTimeManager.eTime.Icon_data_update);

        // 使いまわすメインUIの制御
        yield return StartCoroutine(menuMainUi_.GetComponent<MenuParts_MainUI>().OnMenuChange());

        // 新しいメニュー処理
        execMenu_ = menuObj.GetComponent<MenuScreenBase>();
        yield return StartCoroutine(execMenu_.InitializeMenu(this, args));

        // Assets that nothing references any more are unloaded before the fade-in, and one more
        // frame passes after that.
        yield return Resources.UnloadUnusedAssets();

        yield return null;

        // フェードインの処理
        if (isFade)
        {
            yield return StartCoroutine(RequestFadeIn(fadeType));
        }

        //UI遷移演出再生
        yield return StartCoroutine(execMenu_.InitializeTween());

        // RequestFadeIn turns input back on when its fade ends, so with a fade, input is already
        // on while the entry tween plays. This line restores input on the path without a fade.
        on_transit_ = false;
        Input.enable = true;
    }

    //=========================================================================
    // PartRequestTransition アウトゲーム全体の遷移を指示
    //=========================================================================
    #region
    public void PartRequestTransition(PartManager.ePart nextPart, Hashtable args, FadeMng.eType fadeType, bool loadIcon = false)
    {
        partManager_.requestTransition(nextPart, args, fadeType, loadIcon);
    }
    #endregion
    //=========================================================================
    // RequestFadeIn() フェードインの遷移
    //=========================================================================
    #region
    public IEnumerator RequestFadeIn(FadeMng.eType fadeType = FadeMng.eType.AllMask)
    {
        // Both fade helpers turn input off for the fade and back on when it ends, whatever the
        // input state was before.
        Input.enable = false;
        menuFadeManager_.setActive(fadeType, true);
        Debug.Log(fadeType);
        yield return StartCoroutine(menuFadeManager_.startFadeIn(fadeType));
        Input.enable = true;
    }
    #endregion
    //=========================================================================
    // RequestFadeOut() フェードアウトの遷移
    //=========================================================================
    #region
    public IEnumerator RequestFadeOut(FadeMng.eType fadeType = FadeMng.eType.AllMask)
    {
        Input.enable = false;
        menuFadeManager_.setActive(fadeType, true);
        yield return StartCoroutine(menuFadeManager_.startFadeOut(fadeType));
        Input.enable = true;
    }
    #endregion

    //=========================================================================
    // GetFade() フェード取得
    //=========================================================================
    #region
    public FadeBase GetFade(FadeMng.eType fadeType)
    {
        return menuFadeManager_.getFade(fadeType);
    }
    #endregion
    //=========================================================================
    // GetParts() パーツ取得
    //=========================================================================
    #region
    private bool GetParts(out GameObject parts, string name)
    {
        // 内部で作製してあるか
        Transform trans = menuPartsList_.transform.Find(System.IO.Path.GetFileName(name));
        // Finds a direct child of the parts container by file name only, so two paths with the
        // same last segment share one object. The return value is true when the part already
        // existed.
        if (trans == null)
        {
            // "(Clone)" is removed from the name so that the next name lookup finds this instance.
            parts = Instantiate(Resources.Load(name)) as GameObject;
            Utility.setParent(parts, menuPartsList_.transform);
            parts.name = parts.name.Replace("(Clone)", string.Empty);

            return false;
        }
        else
        {
            parts = trans.gameObject;
        }

        return true;
    }
    //-------------------------------------------------------------------------
    private bool GetParts(out GameObject parts, string name, System.Type type)
    {
        // 該当のパーツを一つずつ調べる
        string partsName = System.IO.Path.GetFileName(name);
        // Matches cache entries by name, ignoring case, then needs a MenuPartsBase on that object
        // whose exact type equals the requested type; a subclass does not match.
        List<MenuPartsBase> findParts = listMenuParts_.FindAll(
            delegate (MenuPartsBase menuParts)
            {
                return (string.Compare(menuParts.gameObject.name, partsName, true) == 0);
            });
        foreach (MenuPartsBase menuParts in findParts)
        {
            MenuPartsBase[] compos = menuParts.GetComponents<MenuPartsBase>();
            foreach(MenuPartsBase compo in compos)
            {
                if (compo.GetType() != type)
                {
                    continue;
                }
                parts = menuParts.gameObject;
                return true;
            }
        }

        // When nothing matches, a new instance is made even if an object with that name already
        // sits under the container.
        parts = Instantiate(Resources.Load(name)) as GameObject;
        Utility.setParent(parts, menuPartsList_.transform);
        parts.name = parts.name.Replace("(Clone)", string.Empty);

        return false;
    }
    //-------------------------------------------------------------------------
    private IEnumerator GetPartsOutSide(
                                        string name,
                                        System.Type type,
                                        System.Action<GameObject> cb,
                                        System.Action<bool> exist)
    {
        // 該当のパーツを一つずつ調べる
        string partsName = System.IO.Path.GetFileName(name);
        // Unlike the typed GetParts, GetComponent(type) here also accepts subclasses of the type.
        // Only the first matching entry is used.
        MenuPartsBase findParts = listMenuParts_.Find(delegate (MenuPartsBase menuParts)
        {
            return (string.Compare(menuParts.gameObject.name, partsName, true) == 0)
            && menuParts.gameObject.GetComponent(type);
        });

        GameObject parts = null;

        if (findParts == null)
        {
            GameObject resource = null;
            // The prefab comes through Loader rather than Resources and is instantiated only after
            // the load yield ends. The exist callback runs before cb, so the caller knows whether
            // to register the part.
            yield return Loader.Instance.load<GameObject>(name, (GameObject obj) =>
            {
                resource = obj;
            });
            parts = Instantiate(resource) as GameObject;
            Utility.setParent(parts, menuPartsList_.transform);
            parts.name = parts.name.Replace("(Clone)", string.Empty);
            exist(false);
        }
        else
        {
            parts = findParts.gameObject;
            exist(true);
        }

        cb(parts);
    }
    #endregion
    //=========================================================================
    // EnableLoadingIcon() ロード演出表示
    //=========================================================================
    #region
    public void EnableLoadingIcon(bool isEnable)
    {
        partManager_.showLoadingIcon(isEnable, true);
    }
    #endregion
    //=========================================================================
    // GetMenuParts() メニューパーツ取得(ジェネリックなし)
    //=========================================================================
    #region
    public GameObject GetMenuParts(string name)
    {
        GameObject parts;
        if (!GetParts(out parts, name))
        {
            // Only a new instance is registered, with the MenuPartsBase that its prefab carries;
            // an existing part is returned unchanged.
            listMenuParts_.Add(parts.GetComponent<MenuPartsBase>());
        }

        return parts;
    }
    //=========================================================================
    // GetMenuParts() メニューパーツ取得(ジェネリック付き)
    //=========================================================================
    public GameObject GetMenuParts<T>(string name) where T : Component
    {
        GameObject parts;
        if (!GetParts(out parts, name, typeof(T)))
        {
            // クラスが無かったら付けてあげる（ゲットコンポーネントはマジックストリングス使われていて大変使いにくい）
            T comp = parts.GetComponent<T>();
            if (comp == null)
                comp = parts.AddComponent<T>();
            listMenuParts_.Add(comp as MenuPartsBase);
        }

        return parts;
    }
    //-------------------------------------------------------------------------
    public IEnumerator GetMenuPartsOutside<T>(string name, System.Action<GameObject> cb) where T : Component
    {
        GameObject parts = null;
        bool exist = false;
        yield return StartCoroutine(GetPartsOutSide(name,
                              typeof(T),
                              (GameObject obj) =>
                              {
                                  parts = obj;
                              },
                              (bool b) =>
                              {
                                  exist = b;
                              }));

        // Registration happens only for a new instance, so a part that was found is never added to
        // the cache twice.
        if (!exist)
        {
            T comp = parts.GetComponent<T>();
            if (comp == null)
                comp = parts.AddComponent<T>();
            listMenuParts_.Add(comp as MenuPartsBase);
        }

        cb(parts);
    }
    //-------------------------------------------------------------------------
    public GameObject GetMenuParts(string name, System.Type type)
    {
        GameObject parts;
        if (!GetParts(out parts, name, type))
        {
            // クラスが無かったら付けてあげる（ゲットコンポーネントはマジックストリングス使われていて大変使いにくい）
            Component comp = parts.GetComponent(type);
            if (comp == null)
                comp = parts.AddComponent(type);
            listMenuParts_.Add(comp as MenuPartsBase);
        }

        return parts;
    }
    //-------------------------------------------------------------------------
    // ゲットコンポーネントも一緒にやる便利な奴
    public T GetMenuPartsComponent<T>(string name) where T : Component
    {
        // GetMenuParts<T> adds T when a new part lacks it, so a newly made part always has a T to
        // return.
        return GetMenuParts<T>(name).GetComponent<T>();
    }
    //-------------------------------------------------------------------------
    // ゲットコンポーネントも一緒にやる便利な奴
    public IEnumerator GetMenuPartsComponentOutSide<T>(string name, System.Action<T> component) where T : Component
    {
        GameObject partsObj = null;
        yield return StartCoroutine(
            GetMenuPartsOutside<T>(
            name,
            (GameObject obj) =>
             {
                 partsObj = obj;
             }));

        component(partsObj.GetComponent<T>());
    }
    #endregion

    public eMenuType GetNowMenu()
    {
        return eNowMenu_;
    }

    //=========================================================================
    // OnDestoryCB() 破棄のコールバック
    //=========================================================================
    #region
    public virtual IEnumerator OnDestroyCB()
    {
        // Does nothing here; because it is virtual, a subclass can supply teardown as a coroutine.
        yield break;
    }
    #endregion

	public void showLoadingIcon(bool bShow)
	{
        partManager_.showLoadingIcon(bShow, true);
	}

    public void SetUnitLockUpdateReserve(Param.UserUnit unit)
    {
        // The reservation is only stored here; the next menu transition sends it to the server.
        paramLockUnitReserve_ = unit;
    }
    public void SetCraneLockUpdateReserve(Param.UserCrane crane)
    {
        paramLockCraneReserve_ = crane;
    }

    //=========================================================================
    // isBeforeResult() リザルトより前のｼｰﾝに居るかどうか判定	
    //=========================================================================
    #region
    public bool isBeforeResult()
    {
        //バトルから遷移してきていなかったらfalse
        if (partManager_.prevPart != PartManager.ePart.Battle)
        {
            // Returns true only after a battle, before any screen has become execMenu_, and when
            // the first requested menu was Result or ResultMine. After a battle with firstMenu_
            // set to Result and no screen run yet, it returns true.
            return false;
        }
        // 既にメニューが実行されていたらfalse
        else if (execMenu_ != null)
        {
            return false;
        }
        // 最初のメニューがリザルト or リザルトｍine以外だったらfalse
        else if (firstMenu_ != eMenuType.Result && firstMenu_ != eMenuType.ResultMine)
        {
            return false;
        }

        return true;
    }
    #endregion

    /// <summary>
    /// Set once in Initialize, from the requested menu before the Colosseum redirect.
    /// </summary>
    eMenuType firstMenu_;

    /// <summary>
    /// True only while the gacha list screen is current and its isDrawGacha_ flag is set.
    /// </summary>
    public bool isBeforeGachaResult()
    {
        //ガチャリストセレクトにいなかったらfalse
        if (eNowMenu_ != eMenuType.GachaListSelect)
        {
            return false;
        }
        MenuScreen_GachaListSelect resultPtr = (MenuScreen_GachaListSelect)execMenu_;
        if (resultPtr == null)
        {
            return false;
        }
        if (resultPtr.isDrawGacha_ == false)
        {
            return false;
        }

        return true;
    }
}
