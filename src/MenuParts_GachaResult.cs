/// <summary>
/// Shows the results of a gacha draw. setup hangs one egg or capsule item for each drawn unit or
/// crane in the 03_GetItems table. execute waits for a tap, then opens the items one by one: each
/// first-seen unit or crane plays the get scene and its detail view, and every other item plays
/// only the opening animation. The item, hang and record lists are filled in the same order, so
/// index i means one item across them. FinalizeParts destroys the items and empties the lists for
/// the next draw, and InitializeParts must supply the main UI, detail and get-scene parts first.
/// </summary>
public class MenuParts_GachaResult : MenuPartsBase {
    private MenuParts_MainUI mainParts_;
    private MenuParts_MonsterDetail monsterDetailParts_;
    private MenuParts_CraneDetail craneDetailParts_;
    private MenuParts_GetScene getSceneParts_;
    private MenuParts_GetScene getSceneCraneParts_;
    private UnityEngine.GameObject objRaritySetResource_;
    /// <summary>
    /// Item objects from createObject, in creation order; hangObjList_ holds the hang object placed
    /// inside each one, at the same index.
    /// </summary>
    private System.Collections.Generic.List<UnityEngine.GameObject> itemObjList_ = new System.Collections.Generic.List<UnityEngine.GameObject>();
    private System.Collections.Generic.List<UnityEngine.GameObject> hangObjList_ = new System.Collections.Generic.List<UnityEngine.GameObject>();
    /// <summary>
    /// Drawn records with non-negative ids, in the order their items were made; units are added
    /// before cranes.
    /// </summary>
    private System.Collections.Generic.List<Param.UserUnit> unitList_ = new System.Collections.Generic.List<Param.UserUnit>();
    private System.Collections.Generic.List<Param.UserCrane> craneList_ = new System.Collections.Generic.List<Param.UserCrane>();
    public MenuParts_GachaResult() {
    }
    public override void Initialize() {
        if (isInit_) {
            return;
        }
        if (objRaritySetResource_ == null) {
            // Loaded once and kept; setDrawItem gives each item its own copy.
            objRaritySetResource_ = UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/GUI/Menu/Rarity_Set");
        }
        isInit_ = true;
    }
    public override System.Collections.IEnumerator InitializeParts(System.Collections.Hashtable args) {
        Initialize();
        // Each part is taken from args by key, and a key that is not present leaves that field
        // null.
        mainParts_ = (MenuParts_MainUI)args["MainUIParts"];
        monsterDetailParts_ = (MenuParts_MonsterDetail)args["MonsterDetailParts"];
        craneDetailParts_ = (MenuParts_CraneDetail)args["CraneDetailParts"];
        getSceneParts_ = (MenuParts_GetScene)args["GetSceneParts"];
        getSceneCraneParts_ = (MenuParts_GetScene)args["GetSceneCraneParts"];
        base.gameObject.SetActive(false);
        yield break;
    }
    public override void FinalizeParts() {
        // Destroying an item object also removes the hang object and effect parented under it, so
        // only itemObjList_ needs destroying.
        foreach (UnityEngine.GameObject itemObj in itemObjList_) {
            UnityEngine.Object.Destroy(itemObj);
        }
        // Clearing all four lists sets the indexes back to 0 for the next setup.
        itemObjList_.Clear();
        hangObjList_.Clear();
        unitList_.Clear();
        craneList_.Clear();
        base.gameObject.SetActive(false);
    }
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
                // Negative ids, such as Icon_Sort_Type.Egg, are icon-only entries and get no item.
                if (userUnit.id < 0) {
                    continue;
                }
                // createObject must come first, because setDrawItem fills in the last object it
                // appended.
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
        // The table lays out its new children during its next update; after that frame, its
        // position is set back to the one read before the items were added.
        table.GetComponent<UITable>().repositionNow = true;
        yield return null;
        table.transform.localPosition = tablePos;
    }
    private void createObject(UnityEngine.GameObject table, UnityEngine.GameObject itemObjBase, UnityEngine.GameObject hangObjBase, UnityEngine.GameObject effBase) {
        UnityEngine.GameObject itemObj = NGUITools.AddChild(table, itemObjBase);
        UnityEngine.GameObject hangObj = NGUITools.AddChild(itemObj.transform.Find("hang_item_02_root").gameObject, hangObjBase);
        itemObjList_.Add(itemObj);
        hangObjList_.Add(hangObj);
        // The Animators start off, so nothing plays until execute reaches this item.
        itemObj.GetComponent<UnityEngine.Animator>().enabled = false;
        UnityEngine.GameObject effObj = NGUITools.AddChild(itemObj, effBase);
        effObj.GetComponent<UnityEngine.Animator>().enabled = false;
        effObj.SetActive(false);
        // execute finds the effect by this name.
        effObj.name = "Eff";
    }
    private void setDrawItem(Param.UserUnit userUnit, Param.UserCrane userCrane) {
        // Takes the last item and hang object, which are the pair createObject has just added.
        UnityEngine.Transform itemTrans = itemObjList_[itemObjList_.Count - 1].transform;
        UnityEngine.Transform hangTrans = hangObjList_[hangObjList_.Count - 1].transform;
        UnityEngine.Transform monsterRoot = hangTrans.Find("Monster_Root");
        UnityEngine.Transform craneRoot = hangTrans.Find("Crane_Root");
        monsterRoot.gameObject.SetActive(userUnit != null);
        craneRoot.gameObject.SetActive(userCrane != null);
        UISprite eggSprite = itemTrans.Find("Egg").GetComponent<UISprite>();
        // The sprite name is a prefix plus MenuParts_Result.rareColorStr(rarity): "egg" for a
        // unit, "capsul" for a crane, and "egg_" with rarity 0 when both records are null.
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
            // Lv is hidden here, and setCraneIcon then turns it back on.
            hangTrans.Find("Lv").gameObject.SetActive(false);
            setCraneIcon(hangTrans, craneData, userCrane.lv);
        }
        eggSprite.spriteName = spritePrefix + MenuParts_Result.rareColorStr(rarity);
        eggSprite.MakePixelPerfect();
        UnityEngine.GameObject raritySetObj = UnityEngine.Object.Instantiate(objRaritySetResource_) as UnityEngine.GameObject;
        Utility.setParent(raritySetObj, hangTrans.Find("Rarity_Root"), true);
        MenuParts_Rarity rarityParts = raritySetObj.AddComponent<MenuParts_Rarity>();
        rarityParts.Initialize();
        rarityParts.setRarity(rarity, 4);
    }
    private void setUnitIcon(UnityEngine.Transform hangTrans, Param_m_unit unitData, int lv) {
        UnityEngine.Transform lvTrans = hangTrans.Find("Lv");
        UISprite sprite = hangTrans.Find("Monster_Root/Texture").GetComponent<UISprite>();
        MenuManager.unitAtlasManager_.SettingUnitSprite(unitData.id, sprite);
        sprite.MakePixelPerfect();
        lvTrans.gameObject.SetActive(true);
        // Only the background that matches the unit's attribute is shown, and the plain BG is
        // hidden.
        lvTrans.Find("BG_fire").gameObject.SetActive(unitData.attribute == (int)CommonDefine.Element.Element_Fire);
        lvTrans.Find("BG_wood").gameObject.SetActive(unitData.attribute == (int)CommonDefine.Element.Element_Wood);
        lvTrans.Find("BG_water").gameObject.SetActive(unitData.attribute == (int)CommonDefine.Element.Element_Water);
        lvTrans.Find("BG_light").gameObject.SetActive(unitData.attribute == (int)CommonDefine.Element.Element_Light);
        lvTrans.Find("BG_dark").gameObject.SetActive(unitData.attribute == (int)CommonDefine.Element.Element_Darkness);
        lvTrans.Find("BG").gameObject.SetActive(false);
        TextMessage textMessage = TextMessage.Instance;
        UILabel labelLv = lvTrans.Find("Label_Lv").GetComponent<UILabel>();
        int maxLv = GetServer_UserUnitMng.GetUnitMaxLv(unitData.id);
        // Below the unit's max level the label is message 4340 followed by the level, so level 12
        // appends 12; at or above the max, message 4341 is shown alone.
        if (lv < maxLv) {
            labelLv.text = textMessage.getMessage(4340) + lv;
        } else {
            labelLv.text = textMessage.getMessage(4341);
        }
        System.Collections.Generic.List<Param_m_unit_slayer> slayerList = MasterData.getUnitSlayerData(unitData.id);
        // A unit with slayer data gets the slayer icon: the first slayer's icon name starts the
        // changer with 0.2f, and each later slayer's name is added in list order.
        if (slayerList.Count > 0) {
            UnityEngine.GameObject slayerIconObj = hangTrans.FindChild("Icon_Slayer").gameObject;
            if (slayerIconObj != null) {
                slayerIconObj.gameObject.SetActive(true);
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
        // D3 pads the master id to three digits, so id 7 gives CraneIcon007.
        sprite.spriteName = "CraneIcon" + craneData.id.ToString("D3");
        sprite.MakePixelPerfect();
        lvTrans.gameObject.SetActive(true);
        lvTrans.Find("BG_fire").gameObject.SetActive(false);
        lvTrans.Find("BG_wood").gameObject.SetActive(false);
        lvTrans.Find("BG_water").gameObject.SetActive(false);
        lvTrans.Find("BG_light").gameObject.SetActive(false);
        lvTrans.Find("BG_dark").gameObject.SetActive(false);
        // Cranes use the plain BG, with every element background off.
        lvTrans.Find("BG").gameObject.SetActive(true);
        TextMessage textMessage = TextMessage.Instance;
        UILabel labelLv = lvTrans.Find("Label_Lv").GetComponent<UILabel>();
        Param_m_crane_rarity rarityData = MasterData.getCraneRarityData(craneData.crane_rarity);
        // The level text follows the same rule as for units, but takes its cap from the crane's
        // rarity data.
        if (lv < rarityData.max_lv) {
            labelLv.text = textMessage.getMessage(4340) + lv;
        } else {
            labelLv.text = textMessage.getMessage(4341);
        }
        System.Collections.Generic.List<Param_m_crane_slayer> slayerList = MasterData.getCraneSlayerData(craneData.id);
        UnityEngine.GameObject slayerIconObj = hangTrans.FindChild("Icon_Slayer").gameObject;
        if (slayerIconObj != null) {
            // With no slayer rows, the slayer icon is hidden.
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
    public System.Collections.IEnumerator execute() {
        yield return base.StartCoroutine(Utility.clickCoroutine());
        Sound.Instance.playSe(eSe.c_se1, false, 1f);
        // Master ids already handled in this run; a repeated id opens without the get scene.
        System.Collections.Generic.List<int> displayedIdList = new System.Collections.Generic.List<int>();
        int i = 0;
        for (; i < itemObjList_.Count; i++) {
            UnityEngine.Animator anim = itemObjList_[i].GetComponent<UnityEngine.Animator>();
            anim.enabled = true;
            UnityEngine.GameObject eff = null;
            UnityEngine.Animator anim2 = null;
            bool bEgg = true;
            int id;
            // The results count as units when unitList_ has any entry, and as cranes otherwise;
            // either way, the item index i picks the record.
            if (unitList_.Count > 0) {
                id = unitList_[i].m_unit_id;
            } else {
                id = craneList_[i].m_crane_id;
            }
            // For draws of unit ids 5, 5 and 8 where 5 is already recorded: item 0 finds 5
            // recorded and only opens, item 1 finds 5 in displayedIdList and only opens, and item
            // 2 finds 8 new, records it and plays the full reveal.
            if (displayedIdList.Contains(id)) {
                bEgg = false;
            } else {
                if (unitList_.Count > 0) {
                    // While a tutorial is active, a unit seen for the first time in this run gets
                    // the full reveal even if it is already recorded.
                    bEgg = !LocalSaveData.Instance.isGotUnit(id) || Tutorial.Instance.isActive();
                    if (bEgg) {
                        LocalSaveData.Instance.addGotUnitId(id, true);
                    }
                } else {
                    bEgg = !LocalSaveData.Instance.isGotCrane(id);
                    if (bEgg) {
                        LocalSaveData.Instance.addGotCraneId(id, true);
                    }
                }
                // The id is listed whether it was new or not, so later copies in the same draw
                // never reveal again.
                displayedIdList.Add(id);
            }
            if (bEgg) {
                eff = itemObjList_[i].transform.Find("Eff").gameObject;
                eff.SetActive(true);
                anim2 = eff.GetComponent<UnityEngine.Animator>();
                anim2.enabled = true;
            }
            // One frame passes so the newly enabled Animators report the length of their current
            // state.
            yield return null;
            float animLength = anim.GetCurrentAnimatorStateInfo(0).length;
            if (bEgg) {
                float anim2Length = anim2.GetCurrentAnimatorStateInfo(0).length;
                // The wait covers whichever clip is longer, the item's or the effect's.
                if (animLength < anim2Length) {
                    animLength = anim2Length;
                }
            } else {
                // Items without a reveal play only this sound.
                Sound.Instance.playSe(eSe.b_se42, false, 1f);
            }
            yield return new UnityEngine.WaitForSeconds(animLength);
            if (!bEgg) {
                continue;
            }
            // The subtitle window stays hidden through the reveal and is shown again once the
            // detail view closes.
            mainParts_.GetSubTitleWindowObject().SetActive(false);
            if (unitList_.Count > 0) {
                getSceneParts_.gameObject.SetActive(true);
                yield return base.StartCoroutine(getSceneParts_.startScene(unitList_[i].m_unit_id, true));
                mainParts_.SetEnableUI(false, false);
                eff.SetActive(false);
                yield return base.StartCoroutine(getSceneParts_.executeScene());
                monsterDetailParts_.gameObject.SetActive(true);
                System.Collections.Hashtable args = new System.Collections.Hashtable();
                args["HideLockIcon"] = 0;
                yield return base.StartCoroutine(monsterDetailParts_.InitializeParts(args, unitList_[i], true, true));
                mainParts_.SetEnableUI(true, true);
                getSceneParts_.gameObject.SetActive(false);
                // Advances the tutorial, then waits for it to end before watching for the back
                // button or key.
                Tutorial.Instance.advanceTutorial(-1);
                while (Tutorial.Instance.isActive()) {
                    yield return null;
                }
                // Checks once per frame until the detail view reports its back button or back key.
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
                // For cranes, the detail view's own wait takes the place of the back-button loop
                // used for units.
                yield return base.StartCoroutine(craneDetailParts_.wait(true));
                craneDetailParts_.FinalizeParts();
                craneDetailParts_.gameObject.SetActive(false);
            }
            // Stops whatever sound the reveal left playing before the confirm sound.
            Sound.Instance.stopSe();
            Sound.Instance.playSe(eSe.c_se1, false, 1f);
            mainParts_.GetSubTitleWindowObject().SetActive(true);
            yield return new UnityEngine.WaitForSeconds(0.2f);
        }
        // A final tap ends the sequence after the last item.
        yield return base.StartCoroutine(Utility.clickCoroutine());
        Sound.Instance.playSe(eSe.c_se1, false, 1f);
    }
}
