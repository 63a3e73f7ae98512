/// <summary>
/// Confirm dialog for a draw, with a title, a cost and Yes/No buttons. Callers must call
/// SetButtonCB before a click can arrive, because MyOnClick invokes buttonCB directly.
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
    /// <summary>
    /// Guarded by isInit_, so child lookups and button wiring happen once even though
    /// InitializeParts calls this on every open.
    /// </summary>
    public override void Initialize() {
        if (isInit_) {
            return;
        }
        transform_ = base.transform;
        objFade_ = transform_.Find("Screen_Fade").gameObject;
        tweens_ = NGUITweenUtility.GetTweeners(base.gameObject, string.Empty);
        UnityEngine.Transform gachaTrans = transform_.Find("common_window/Gacha");
        labelTitle_ = gachaTrans.Find("Title_label").GetComponent<UILabel>();
        labelCost_ = gachaTrans.Find("Cost_label").GetComponent<UILabel>();
        gachaTrans.gameObject.SetActive(true);
        UnityEngine.Transform buttonTrans = transform_.Find("common_window/2Button");
        buttonTrans.gameObject.SetActive(true);
        buttonTrans.Find("Button1/back_text").GetComponent<UILabel>().text = TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_yes);
        buttonTrans.Find("Button2/back_text").GetComponent<UILabel>().text = TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_no);
        // One registration on the root routes clicks from both buttons to MyOnClick, which tells
        // them apart by GameObject name.
        Utility.setupButtonWithArgument(base.gameObject, true, eButtonTrigger.Click, this, null);
        isInit_ = true;
    }
    public override System.Collections.IEnumerator InitializeParts(System.Collections.Hashtable args) {
        Initialize();
        // The popup starts hidden with its tweens disabled, so nothing animates until AppearPopUp
        // plays "in".
        base.gameObject.SetActive(false);
        int i = 0;
        while (i < tweens_.Length) {
            tweens_[i].enabled = false;
            i++;
        }
        yield break;
    }
    public virtual System.Collections.IEnumerator AppearPopUp() {
        Sound.Instance.playSe(eSe.s_se5, false, 1f);
        // Input stays off while the "in" tweens run, so a tap cannot reach the buttons
        // mid-animation.
        Input.enable = false;
        base.gameObject.SetActive(true);
        NGUITweenUtility.Play(tweens_, "in");
        while (NGUITweenUtility.IsPlaying(tweens_, "in")) {
            yield return null;
        }
        Input.enable = true;
    }
    public System.Collections.IEnumerator DisapperPopUp() {
        // If the popup is already hidden there is nothing to play. Returning here also avoids
        // turning Input off and back on for no reason.
        if (!base.gameObject.activeSelf) {
            yield break;
        }
        Input.enable = false;
        NGUITweenUtility.Play(tweens_, "out");
        while (NGUITweenUtility.IsPlaying(tweens_, "out")) {
            yield return null;
        }
        // The object is deactivated only after the "out" tweens finish, so the close animation
        // stays visible.
        base.gameObject.SetActive(false);
        Input.enable = true;
    }
    public virtual void SetLabelText(string title, string cost) {
        labelTitle_.text = title;
        labelCost_.text = cost;
    }
    /// <summary>
    /// The enum value comes from the button's name: "Button1" becomes 1 (Button_Yes) and "Button2"
    /// becomes 2 (Button_No). Renaming a button in the prefab changes the value passed, and a name
    /// that is not "Button" plus a number makes int.Parse throw.
    /// </summary>
    private void MyOnClick(UnityEngine.GameObject arg) {
        buttonCB.Invoke((MenuParts_GachaPopup.eButtonType)(int.Parse(arg.name.Replace("Button", string.Empty))));
    }
    public void SetButtonCB(MenuParts_GachaPopup.ButtonCB method) {
        buttonCB = method;
    }
    public override void FinalizeParts() {
        // Tweens are rewound as well as disabled, so the next AppearPopUp starts from the first
        // frame.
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
/// <summary>
/// Variant of the dialog that also shows a step number and a step bonus text.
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
        // The base call sets isInit_. These lookups therefore run only on the first call; later
        // calls return at the guard above.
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
/// <summary>
/// Lists the prizes from a draw. Each prize gets its own item object, plus a hang object parented
/// under it. itemObjList_ and hangObjList_ stay index-aligned with the prizes, units first and then
/// cranes.
/// </summary>
public class MenuParts_GachaResult : MenuPartsBase {
    private MenuParts_MainUI mainParts_;
    private MenuParts_MonsterDetail monsterDetailParts_;
    private MenuParts_CraneDetail craneDetailParts_;
    private MenuParts_GetScene getSceneParts_;
    private MenuParts_GetScene getSceneCraneParts_;
    private UnityEngine.GameObject objRaritySetResource_;
    private System.Collections.Generic.List<UnityEngine.GameObject> itemObjList_ = new System.Collections.Generic.List<UnityEngine.GameObject>();
    private System.Collections.Generic.List<UnityEngine.GameObject> hangObjList_ = new System.Collections.Generic.List<UnityEngine.GameObject>();
    private System.Collections.Generic.List<Param.UserUnit> unitList_ = new System.Collections.Generic.List<Param.UserUnit>();
    private System.Collections.Generic.List<Param.UserCrane> craneList_ = new System.Collections.Generic.List<Param.UserCrane>();
    public MenuParts_GachaResult() {
    }
    public override void Initialize() {
        if (isInit_) {
            return;
        }
        if (objRaritySetResource_ == null) {
            objRaritySetResource_ = UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/GUI/Menu/Rarity_Set");
        }
        isInit_ = true;
    }
    public override System.Collections.IEnumerator InitializeParts(System.Collections.Hashtable args) {
        Initialize();
        mainParts_ = (MenuParts_MainUI)args["MainUIParts"];
        monsterDetailParts_ = (MenuParts_MonsterDetail)args["MonsterDetailParts"];
        craneDetailParts_ = (MenuParts_CraneDetail)args["CraneDetailParts"];
        getSceneParts_ = (MenuParts_GetScene)args["GetSceneParts"];
        getSceneCraneParts_ = (MenuParts_GetScene)args["GetSceneCraneParts"];
        base.gameObject.SetActive(false);
        yield break;
    }
    public override void FinalizeParts() {
        // Only item objects are destroyed. Each hang object is a child of an item object, so it
        // goes with it, and clearing hangObjList_ is enough.
        foreach (UnityEngine.GameObject itemObj in itemObjList_) {
            UnityEngine.Object.Destroy(itemObj);
        }
        itemObjList_.Clear();
        hangObjList_.Clear();
        unitList_.Clear();
        craneList_.Clear();
        base.gameObject.SetActive(false);
    }
    /// <summary>
    /// Entries with a negative id are skipped, so the lists may hold fewer entries than the arrays
    /// passed in.
    /// </summary>
    public System.Collections.IEnumerator setup(Param.UserUnit[] userUnits, Param.UserCrane[] userCranes) {
        base.gameObject.SetActive(true);
        UnityEngine.GameObject obj_03_GetItems = base.transform.Find("03_GetItems").gameObject;
        NGUITweenUtility.Play(obj_03_GetItems.GetComponents<UITweener>(), "in");
        UnityEngine.GameObject effBase = UnityEngine.Resources.Load("Prefabs/GUI/Menu/hang_item_03_hatch_Eff") as UnityEngine.GameObject;
        UnityEngine.GameObject itemObjBase = UnityEngine.Resources.Load("Prefabs/GUI/Menu/hang_item_03_hatch_monster") as UnityEngine.GameObject;
        UnityEngine.GameObject hangObjBase = UnityEngine.Resources.Load("Prefabs/GUI/Menu/hang_item_02") as UnityEngine.GameObject;
        UnityEngine.GameObject table = obj_03_GetItems.transform.Find("Table").gameObject;
        UnityEngine.Vector3 tablePos = table.transform.localPosition;
        if (userUnits != null && userUnits.Length > 0) {
            foreach (Param.UserUnit userUnit in userUnits) {
                if (userUnit.id < 0) {
                    continue;
                }
                // createObject must run before setDrawItem, because setDrawItem works on the last
                // entry in each list.
                createObject(table, itemObjBase, hangObjBase, effBase);
                setDrawItem(userUnit, null);
                unitList_.Add(userUnit);
            }
        }
        if (userCranes != null && userCranes.Length > 0) {
            foreach (Param.UserCrane userCrane in userCranes) {
                if (userCrane.id < 0) {
                    continue;
                }
                createObject(table, itemObjBase, hangObjBase, effBase);
                setDrawItem(null, userCrane);
                craneList_.Add(userCrane);
            }
        }
        // UITable lays out its children on a later update. The old local position is restored one
        // frame after that, so the layout does not leave the table shifted.
        table.GetComponent<UITable>().repositionNow = true;
        yield return null;
        table.transform.localPosition = tablePos;
    }
    private void createObject(UnityEngine.GameObject table, UnityEngine.GameObject itemObjBase, UnityEngine.GameObject hangObjBase, UnityEngine.GameObject effBase) {
        UnityEngine.GameObject itemObj = NGUITools.AddChild(table, itemObjBase);
        UnityEngine.GameObject hangObj = NGUITools.AddChild(itemObj.transform.Find("hang_item_02_root").gameObject, hangObjBase);
        itemObjList_.Add(itemObj);
        hangObjList_.Add(hangObj);
        // Animators start disabled; execute enables them one prize at a time to play the open
        // sequence in order.
        itemObj.GetComponent<UnityEngine.Animator>().enabled = false;
        UnityEngine.GameObject effObj = NGUITools.AddChild(itemObj, effBase);
        effObj.GetComponent<UnityEngine.Animator>().enabled = false;
        effObj.SetActive(false);
        // Named "Eff" so execute can find it again with Find("Eff").
        effObj.name = "Eff";
    }
    private void setDrawItem(Param.UserUnit userUnit, Param.UserCrane userCrane) {
        UnityEngine.Transform itemTrans = itemObjList_[itemObjList_.Count - 1].transform;
        UnityEngine.Transform hangTrans = hangObjList_[hangObjList_.Count - 1].transform;
        UnityEngine.Transform monsterRoot = hangTrans.Find("Monster_Root");
        UnityEngine.Transform craneRoot = hangTrans.Find("Crane_Root");
        monsterRoot.gameObject.SetActive(userUnit != null);
        craneRoot.gameObject.SetActive(userCrane != null);
        UISprite eggSprite = itemTrans.Find("Egg").GetComponent<UISprite>();
        string spritePrefix = "egg_";
        int rarity = 0;
        if (userUnit != null) {
            spritePrefix = "egg";
            Param_m_unit unitData = MasterData.getUnitData(userUnit.m_unit_id);
            rarity = unitData.rarity;
            setUnitIcon(hangTrans, unitData, userUnit.level);
        } else if (userCrane != null) {
            spritePrefix = "capsul";
            Param_m_crane craneData = MasterData.getCraneData(userCrane.m_crane_id);
            rarity = craneData.crane_rarity;
            hangTrans.Find("Lv").gameObject.SetActive(false);
            setCraneIcon(hangTrans, craneData, userCrane.lv);
        }
        // The sprite name is the prefix plus the colour string for the rarity. Units use "egg" and
        // cranes use "capsul".
        eggSprite.spriteName = spritePrefix + MenuParts_Result.rareColorStr(rarity);
        eggSprite.MakePixelPerfect();
        UnityEngine.GameObject raritySetObj = UnityEngine.Object.Instantiate(objRaritySetResource_) as UnityEngine.GameObject;
        Utility.setParent(raritySetObj, hangTrans.Find("Rarity_Root"), true);
        MenuParts_Rarity rarityParts = raritySetObj.AddComponent<MenuParts_Rarity>();
        rarityParts.Initialize();
        // Each prize's rarity display is a fresh instance under its own Rarity_Root.
        rarityParts.setRarity(rarity, 4);
    }
    private void setUnitIcon(UnityEngine.Transform hangTrans, Param_m_unit unitData, int lv) {
        UnityEngine.Transform lvTrans = hangTrans.Find("Lv");
        UISprite sprite = hangTrans.Find("Monster_Root/Texture").GetComponent<UISprite>();
        MenuManager.unitAtlasManager_.SettingUnitSprite(unitData.id, sprite);
        sprite.MakePixelPerfect();
        lvTrans.gameObject.SetActive(true);
        // Only the background matching attribute 1 to 5 is shown. Any other value leaves all five
        // off, and the plain BG is hidden either way.
        lvTrans.Find("BG_fire").gameObject.SetActive(unitData.attribute == (int)CommonDefine.Element.Element_Fire);
        lvTrans.Find("BG_wood").gameObject.SetActive(unitData.attribute == (int)CommonDefine.Element.Element_Wood);
        lvTrans.Find("BG_water").gameObject.SetActive(unitData.attribute == (int)CommonDefine.Element.Element_Water);
        lvTrans.Find("BG_light").gameObject.SetActive(unitData.attribute == (int)CommonDefine.Element.Element_Light);
        lvTrans.Find("BG_dark").gameObject.SetActive(unitData.attribute == (int)CommonDefine.Element.Element_Darkness);
        lvTrans.Find("BG").gameObject.SetActive(false);
        TextMessage textMessage = TextMessage.Instance;
        UILabel labelLv = lvTrans.Find("Label_Lv").GetComponent<UILabel>();
        int maxLv = GetServer_UserUnitMng.GetUnitMaxLv(unitData.id);
        // Below the maximum level, the label is message 4340 followed by the number, e.g. 12 gives
        // the prefix then "12". At or above the maximum, message 4341 is shown alone.
        if (lv < maxLv) {
            labelLv.text = textMessage.getMessage(4340) + lv;
        } else {
            labelLv.text = textMessage.getMessage(4341);
        }
        System.Collections.Generic.List<Param_m_unit_slayer> slayerList = MasterData.getUnitSlayerData(unitData.id);
        if (slayerList.Count > 0) {
            UnityEngine.GameObject slayerIconObj = hangTrans.FindChild("Icon_Slayer").gameObject;
            if (slayerIconObj != null) {
                slayerIconObj.gameObject.SetActive(true);
                // With several slayer types, the icon cycles through them with an interval of 0.2.
                // The first type is set by initialize and the rest are appended in list order.
                NGUISpriteSyncChanger spriteChanger = slayerIconObj.AddComponent<NGUISpriteSyncChanger>();
                spriteChanger.initialize(GetServer_UserUnitMng.getSlayerIconName(slayerList[0].slayer_type, true), 0.2f);
                for (int j = 1; j < slayerList.Count; j++) {
                    spriteChanger.addSpriteName(GetServer_UserUnitMng.getSlayerIconName(slayerList[j].slayer_type, true));
                }
            }
        }
    }
    private void setCraneIcon(UnityEngine.Transform hangTrans, Param_m_crane craneData, int lv) {
        UnityEngine.Transform lvTrans = hangTrans.Find("Lv");
        UISprite sprite = hangTrans.Find("Crane_Root/Texture").GetComponent<UISprite>();
        sprite.atlas = MenuManager.craneAtlas_;
        // "D3" zero-pads the id to three digits, so id 7 gives "CraneIcon007".
        sprite.spriteName = "CraneIcon" + craneData.id.ToString("D3");
        sprite.MakePixelPerfect();
        lvTrans.gameObject.SetActive(true);
        lvTrans.Find("BG_fire").gameObject.SetActive(false);
        lvTrans.Find("BG_wood").gameObject.SetActive(false);
        lvTrans.Find("BG_water").gameObject.SetActive(false);
        lvTrans.Find("BG_light").gameObject.SetActive(false);
        lvTrans.Find("BG_dark").gameObject.SetActive(false);
        lvTrans.Find("BG").gameObject.SetActive(true);
        TextMessage textMessage = TextMessage.Instance;
        UILabel labelLv = lvTrans.Find("Label_Lv").GetComponent<UILabel>();
        Param_m_crane_rarity rarityData = MasterData.getCraneRarityData(craneData.crane_rarity);
        // For cranes the level cap comes from the rarity table, not from the crane itself.
        if (lv < rarityData.max_lv) {
            labelLv.text = textMessage.getMessage(4340) + lv;
        } else {
            labelLv.text = textMessage.getMessage(4341);
        }
        System.Collections.Generic.List<Param_m_crane_slayer> slayerList = MasterData.getCraneSlayerData(craneData.id);
        UnityEngine.GameObject slayerIconObj = hangTrans.FindChild("Icon_Slayer").gameObject;
        if (slayerIconObj != null) {
            if (slayerList.Count > 0) {
                slayerIconObj.gameObject.SetActive(true);
                NGUISpriteSyncChanger spriteChanger = slayerIconObj.AddComponent<NGUISpriteSyncChanger>();
                spriteChanger.initialize(GetServer_UserCraneMng.getSlayerIconName(slayerList[0].slayer_type, true), 0.2f);
                for (int j = 1; j < slayerList.Count; j++) {
                    spriteChanger.addSpriteName(GetServer_UserCraneMng.getSlayerIconName(slayerList[j].slayer_type, true));
                }
            } else {
                slayerIconObj.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Opens the prizes one by one after a tap. A prize is fully revealed, with the get scene and
    /// detail view, only the first time its id appears in this draw and only if it is not already
    /// recorded as obtained. A running tutorial forces the reveal for units.
    /// </summary>
    public System.Collections.IEnumerator execute() {
        yield return base.StartCoroutine(Utility.clickCoroutine());
        Sound.Instance.playSe(eSe.c_se1, false, 1f);
        System.Collections.Generic.List<int> displayedIdList = new System.Collections.Generic.List<int>();
        int i = 0;
        for (; i < itemObjList_.Count; i++) {
            UnityEngine.Animator anim = itemObjList_[i].GetComponent<UnityEngine.Animator>();
            anim.enabled = true;
            UnityEngine.GameObject eff = null;
            UnityEngine.Animator anim2 = null;
            bool bEgg = true;
            int id;
            // Index i is read from unitList_ whenever it holds anything, and from craneList_
            // otherwise. Each index must match the item object built for it in setup.
            if (unitList_.Count > 0) {
                id = unitList_[i].m_unit_id;
            } else {
                id = craneList_[i].m_crane_id;
            }
            // A repeat of an id in the same draw is never shown as new, even though it is only
            // saved as obtained once.
            if (displayedIdList.Contains(id)) {
                bEgg = false;
            } else {
                if (unitList_.Count > 0) {
                    bEgg = !LocalSaveData.Instance.isGotUnit(id) || Tutorial.Instance.isActive();
                    if (bEgg) {
                        // The id is saved as obtained before the reveal plays, so leaving partway
                        // still counts it as seen.
                        LocalSaveData.Instance.addGotUnitId(id, true);
                    }
                } else {
                    bEgg = !LocalSaveData.Instance.isGotCrane(id);
                    if (bEgg) {
                        LocalSaveData.Instance.addGotCraneId(id, true);
                    }
                }
                displayedIdList.Add(id);
            }
            if (bEgg) {
                eff = itemObjList_[i].transform.Find("Eff").gameObject;
                eff.SetActive(true);
                anim2 = eff.GetComponent<UnityEngine.Animator>();
                anim2.enabled = true;
            }
            // The animator applies its new state on the next frame. Reading the state length
            // before this yield would give the previous state.
            yield return null;
            float animLength = anim.GetCurrentAnimatorStateInfo(0).length;
            if (bEgg) {
                float anim2Length = anim2.GetCurrentAnimatorStateInfo(0).length;
                // The wait covers whichever of the item and effect animations is longer.
                if (animLength < anim2Length) {
                    animLength = anim2Length;
                }
            } else {
                Sound.Instance.playSe(eSe.b_se42, false, 1f);
            }
            yield return new UnityEngine.WaitForSeconds(animLength);
            if (!bEgg) {
                continue;
            }
            mainParts_.GetSubTitleWindowObject().SetActive(false);
            if (unitList_.Count > 0) {
                getSceneParts_.gameObject.SetActive(true);
                yield return base.StartCoroutine(getSceneParts_.startScene(unitList_[i].m_unit_id, true));
                // UI is disabled only after startScene returns, and re-enabled once the detail
                // view is initialised.
                mainParts_.SetEnableUI(false, false);
                eff.SetActive(false);
                yield return base.StartCoroutine(getSceneParts_.executeScene());
                monsterDetailParts_.gameObject.SetActive(true);
                System.Collections.Hashtable args = new System.Collections.Hashtable();
                args["HideLockIcon"] = 0;
                yield return base.StartCoroutine(monsterDetailParts_.InitializeParts(args, unitList_[i], true, true));
                mainParts_.SetEnableUI(true, true);
                getSceneParts_.gameObject.SetActive(false);
                // The tutorial is advanced and allowed to finish before the back-button wait
                // starts, so its own prompts are not cut off.
                Tutorial.Instance.advanceTutorial(-1);
                while (Tutorial.Instance.isActive()) {
                    yield return null;
                }
                // Waits for either the on-screen back button or the back key.
                while (!monsterDetailParts_.isBackButtonPressed && !monsterDetailParts_.isBackKeyPressed) {
                    yield return 0;
                }
                monsterDetailParts_.gameObject.SetActive(false);
            } else {
                getSceneCraneParts_.gameObject.SetActive(true);
                yield return base.StartCoroutine(getSceneCraneParts_.startScene(craneList_[i].m_crane_id, false));
                mainParts_.SetEnableUI(false, false);
                eff.SetActive(false);
                yield return base.StartCoroutine(getSceneCraneParts_.executeScene());
                yield return base.StartCoroutine(craneDetailParts_.setDetail(craneList_[i], true, true));
                mainParts_.SetEnableUI(true, true);
                getSceneCraneParts_.gameObject.SetActive(false);
                craneDetailParts_.gameObject.SetActive(true);
                yield return base.StartCoroutine(craneDetailParts_.wait(true));
                craneDetailParts_.FinalizeParts();
                craneDetailParts_.gameObject.SetActive(false);
            }
            // Any effect still playing from the reveal is stopped before the next prize's sound.
            Sound.Instance.stopSe();
            Sound.Instance.playSe(eSe.c_se1, false, 1f);
            mainParts_.GetSubTitleWindowObject().SetActive(true);
            yield return new UnityEngine.WaitForSeconds(0.2f);
        }
        yield return base.StartCoroutine(Utility.clickCoroutine());
        Sound.Instance.playSe(eSe.c_se1, false, 1f);
    }
}
/// <summary>
/// Claw-machine scene. setup picks sprites and the presentation type; executeScene waits for a
/// downward swipe and then plays the catch animation.
/// </summary>
public class MenuParts_GachaScene : UnityEngine.MonoBehaviour {
    private UnityEngine.Animator animator_;
    private string animStateName_;
    private bool bDraw_;
    private UISprite spriteCraneBody_;
    private UISprite[] spriteCraneArmL_;
    private UISprite[] spriteCraneArmR_;
    private UISprite spriteCraneBodyJoint_;
    private CommonDefine.Gacha_Production_Type gachaProductionType_ = CommonDefine.Gacha_Production_Type.Gacha_Production_Type_Probability;
    public MenuParts_GachaScene() {
    }
    public CommonDefine.Gacha_Production_Type getGachaProductionType {
        get {
            return gachaProductionType_;
        }
    }
    public int getItemNum {
        get;
        private set;
    }
    /// <summary>
    /// The first result is read without a length check, so the array for the draw's kind must hold
    /// at least one element.
    /// </summary>
    public void setup(Param.GachaManageData gachaData, Param.UserUnit[] userUnits, Param.UserCrane[] userCranes, Param.StepGachaSetting stepSetting = null) {
        UnityEngine.Transform allTrans = base.transform.Find("bg/All_transform");
        UnityEngine.Transform catchRoot = base.transform.Find("bg/crane/Catch_Obj");
        System.Collections.Generic.List<UISprite> eggSprites = new System.Collections.Generic.List<UISprite>(allTrans.Find("Under_Egg_transform").GetComponentsInChildren<UISprite>(true));
        eggSprites.AddRange(allTrans.Find("Egg_split_transform").GetComponentsInChildren<UISprite>(true));
        eggSprites.AddRange(allTrans.Find("Under_EggBg_transform").GetComponentsInChildren<UISprite>(true));
        animator_ = base.GetComponent<UnityEngine.Animator>();
        UnityEngine.Transform trans = base.transform;
        spriteCraneBody_ = trans.FindChild("bg/crane/body").GetComponent<UISprite>();
        spriteCraneArmL_ = trans.FindChild("bg/crane/body/arm_l1").GetComponentsInChildren<UISprite>();
        spriteCraneArmR_ = trans.FindChild("bg/crane/body/arm_r1").GetComponentsInChildren<UISprite>();
        spriteCraneBodyJoint_ = trans.FindChild("bg/crane/body/arm_top_01").GetComponent<UISprite>();
        CommonDefine.Gacha_Type gachaType = (CommonDefine.Gacha_Type)gachaData.gacha_type;
        bool isMulti = false;
        // These four types use units and eggs. Every other type is treated as a crane draw and
        // reads userCranes.
        bool isUnitGacha = gachaType == CommonDefine.Gacha_Type.Gacha_Type_Rare_Unit || gachaType == CommonDefine.Gacha_Type.Gacha_Type_Event_Unit || gachaType == CommonDefine.Gacha_Type.Gacha_Type_Group_Battle_Unit || gachaType == CommonDefine.Gacha_Type.Gacha_Type_Step_Up_Unit;
        getItemNum = 0;
        if (isUnitGacha) {
            foreach (UISprite sprite in eggSprites) {
                // The new name keeps the underscore and the one character after it. A sprite whose
                // name contains "_x" becomes "Begg_x". A name with no underscore, or with the
                // underscore last, makes Substring throw.
                sprite.spriteName = "Begg" + sprite.spriteName.Substring(sprite.spriteName.IndexOf("_"), 2);
                sprite.MakePixelPerfect();
            }
            setUnitSprite(catchRoot.Find("CatchEgg01").GetComponent<UISprite>(), userUnits[0]);
            isMulti = userUnits.Length >= 2;
            if (isMulti) {
                int index = 1;
                while (true) {
                    // Slots are numbered from 02 under scale01 upward, e.g. index 1 gives
                    // "scale_all/scale01/CatchEgg02". The loop stops at the first missing slot,
                    // and slots beyond the result count are hidden.
                    string path = "scale_all/scale" + index.ToString("D2") + "/CatchEgg" + (index + 1).ToString("D2");
                    UnityEngine.Transform catchTrans = catchRoot.Find(path);
                    if (catchTrans == null) {
                        break;
                    }
                    UISprite catchSprite = catchTrans.GetComponent<UISprite>();
                    if (index < userUnits.Length) {
                        catchSprite.enabled = true;
                        setUnitSprite(catchSprite, userUnits[index]);
                    } else {
                        catchSprite.enabled = false;
                    }
                    index++;
                }
                SetAnimationDrawChainNum(catchRoot, userUnits.Length);
            }
            getItemNum = userUnits.Length;
        } else {
            foreach (UISprite sprite in eggSprites) {
                sprite.spriteName = "capsul" + sprite.spriteName.Substring(sprite.spriteName.IndexOf("_"), 2);
                sprite.MakePixelPerfect();
            }
            setCraneSprite(catchRoot.Find("CatchEgg01").GetComponent<UISprite>(), userCranes[0]);
            isMulti = userCranes.Length >= 2;
            if (isMulti) {
                int index = 1;
                while (true) {
                    string path = "scale_all/scale" + index.ToString("D2") + "/CatchEgg" + (index + 1).ToString("D2");
                    UnityEngine.Transform catchTrans = catchRoot.Find(path);
                    if (catchTrans == null) {
                        break;
                    }
                    UISprite catchSprite = catchTrans.GetComponent<UISprite>();
                    if (index < userCranes.Length) {
                        catchSprite.enabled = true;
                        setCraneSprite(catchSprite, userCranes[index]);
                    } else {
                        catchSprite.enabled = false;
                    }
                    index++;
                }
                SetAnimationDrawChainNum(catchRoot, userCranes.Length);
            }
            getItemNum = userCranes.Length;
        }
        gachaProductionType_ = CommonDefine.Gacha_Production_Type.Gacha_Production_Type_Probability;
        // An explicit step-up setting above zero overrides the random choice below.
        if (stepSetting != null && stepSetting.production > 0) {
            gachaProductionType_ = (CommonDefine.Gacha_Production_Type)stepSetting.production;
        }
        // Probability mode means "decide from the results". It falls back to Normal unless a
        // rarity 4 or 5 result was drawn.
        if (gachaProductionType_ == CommonDefine.Gacha_Production_Type.Gacha_Production_Type_Probability) {
            gachaProductionType_ = CommonDefine.Gacha_Production_Type.Gacha_Production_Type_Normal;
            bool hasHighRarity = false;
            bool hasTopRarity = false;
            if (isUnitGacha) {
                foreach (Param.UserUnit userUnit in userUnits) {
                    Param_m_unit unitData = MasterData.getUnitData(userUnit.m_unit_id);
                    // Results missing from master data are ignored when deciding the presentation.
                    if (unitData == null) {
                        continue;
                    }
                    if (unitData.rarity >= 4) {
                        hasHighRarity = true;
                    }
                    if (unitData.rarity >= 5) {
                        hasTopRarity = true;
                    }
                }
            } else {
                foreach (Param.UserCrane userCrane in userCranes) {
                    Param_m_crane craneData = MasterData.getCraneData(userCrane.m_crane_id);
                    if (craneData == null) {
                        continue;
                    }
                    if (craneData.crane_rarity >= 4) {
                        hasHighRarity = true;
                    }
                    if (craneData.crane_rarity >= 5) {
                        hasTopRarity = true;
                    }
                }
            }
            // Range(0, 100) returns 0 to 99, so "< 70" holds 70% of the time. At best rarity 4,
            // type 3 is picked 70% of the time and type 4 the rest. With a rarity 5, the odds are
            // reversed.
            if (hasHighRarity && !hasTopRarity) {
                gachaProductionType_ = UnityEngine.Random.Range(0, 100) < 70 ? CommonDefine.Gacha_Production_Type.Gacha_Production_Type_On_The_Way_Gold : CommonDefine.Gacha_Production_Type.Gacha_Production_Type_Ab_Initio_Gold;
            }
            if (hasTopRarity) {
                gachaProductionType_ = UnityEngine.Random.Range(0, 100) < 70 ? CommonDefine.Gacha_Production_Type.Gacha_Production_Type_Ab_Initio_Gold : CommonDefine.Gacha_Production_Type.Gacha_Production_Type_On_The_Way_Gold;
            }
        }
        // The gold presentation recolours the crane and plays its sound right away, before the
        // swipe.
        if (gachaProductionType_ == CommonDefine.Gacha_Production_Type.Gacha_Production_Type_Ab_Initio_Gold) {
            Sound.Instance.playSe(eSe.g_se1, false, 1f);
            ChangeCraneSprite(true);
        }
        Debug.Log(gachaProductionType_);
        // The chained animation is used only when more than one result was drawn.
        animStateName_ = isMulti ? "panel_Gacha02" : "panel_Gacha01";
    }
    /// <summary>
    /// Chain links are numbered from 01 and shown only while index is less than the count. For
    /// example, 3 results show body01 and body02 and hide body03 onward, one link between each pair
    /// of prizes.
    /// </summary>
    private void SetAnimationDrawChainNum(UnityEngine.Transform gachaCatchRoot, int gachaRetNum) {
        int index = 1;
        while (true) {
            string path = "scale_all/body" + index.ToString("D2");
            UnityEngine.Transform bodyTrans = gachaCatchRoot.Find(path);
            if (bodyTrans == null) {
                break;
            }
            UISprite bodySprite = bodyTrans.GetComponent<UISprite>();
            if (index < gachaRetNum) {
                bodySprite.enabled = true;
            } else {
                bodySprite.enabled = false;
            }
            index++;
        }
    }
    private void setUnitSprite(UISprite sprite, Param.UserUnit userUnit) {
        string spriteName = "Begg_g";
        Param_m_unit unitData = MasterData.getUnitData(userUnit.m_unit_id);
        if (unitData != null) {
            spriteName = "Begg" + MenuParts_Result.rareColorStr(unitData.rarity);
        }
        sprite.spriteName = spriteName;
        sprite.MakePixelPerfect();
    }
    private void setCraneSprite(UISprite sprite, Param.UserCrane userCrane) {
        string spriteName = "capsul_g";
        Param_m_crane craneData = MasterData.getCraneData(userCrane.m_crane_id);
        if (craneData != null) {
            spriteName = "capsul" + MenuParts_Result.rareColorStr(craneData.crane_rarity);
        }
        sprite.spriteName = spriteName;
        sprite.MakePixelPerfect();
    }
    public System.Collections.IEnumerator executeScene() {
        bDraw_ = false;
        // The drag handler is installed only while waiting for the swipe, and removed before the
        // animation plays.
        UICamera.onDrag = new UICamera.VectorDelegate(OnDrag);
        while (!bDraw_) {
            yield return null;
        }
        Sound.Instance.playSe(eSe.b_se5, false, 1f);
        UICamera.onDrag = null;
        animator_.Play(animStateName_, 0, 0f);
        // One frame lets Play take effect before the clip length is read.
        yield return null;
        float time = UnityEngine.Time.time + UnityEngine.Time.deltaTime;
        // The wait ends 0.3 seconds before the clip ends, so the caller's next step overlaps the
        // tail of the animation.
        float waitTime = animator_.GetCurrentAnimatorStateInfo(0).length - 0.3f;
        while (UnityEngine.Time.time < time + waitTime) {
            yield return null;
        }
    }
    private void OnDrag(UnityEngine.GameObject go, UnityEngine.Vector2 delta) {
        if (UICamera.currentTouch == null) {
            return;
        }
        // Screen y grows upward, so a swipe down gives a negative total delta. The threshold is a
        // quarter of the screen height in integer pixels, e.g. 1920 gives 480.
        if (UICamera.currentTouch.totalDelta.y < -(UnityEngine.Screen.height / 4)) {
            bDraw_ = true;
        }
    }
    /// <summary>
    /// Does nothing until setup has cached the crane sprites.
    /// </summary>
    public void ChangeCraneSprite(bool isGold) {
        if (spriteCraneBody_ == null || spriteCraneArmL_ == null || spriteCraneArmR_ == null || spriteCraneBodyJoint_ == null) {
            return;
        }
        string suffix = isGold ? "G" : string.Empty;
        string bodyName = "combine_crane_body" + suffix;
        spriteCraneBody_.spriteName = bodyName;
        spriteCraneBodyJoint_.spriteName = bodyName;
        for (int i = 0; i < spriteCraneArmL_.Length; i++) {
            // Arm sprites are numbered from 1 in child order, with "G" appended for gold, e.g. the
            // first arm becomes "combine_crane_arm1G". Both arms use the same names.
            spriteCraneArmL_[i].spriteName = "combine_crane_arm" + (i + 1).ToString() + suffix;
        }
        for (int j = 0; j < spriteCraneArmR_.Length; j++) {
            spriteCraneArmR_[j].spriteName = "combine_crane_arm" + (j + 1).ToString() + suffix;
        }
    }
}
