/// <summary>
/// Sets up and plays a crane-game draw scene for gacha results. setup must run first. It caches the
/// Animator and the crane sprites, restyles the egg or capsule sprites depending on whether the
/// draw gives units or cranes, fills one catch sprite per result, and picks the production type and
/// animation state. executeScene then takes over the global drag callback, waits until OnDrag sees
/// a long enough drag, plays the chosen state and returns shortly before that state ends.
/// ChangeCraneSprite switches the crane between normal and gold sprite names, and setup calls it
/// for the Ab_Initio_Gold production.
/// </summary>
public class MenuParts_GachaScene : UnityEngine.MonoBehaviour {
    private UnityEngine.Animator animator_;
    private string animStateName_;
    /// <summary>
    /// Set by OnDrag and polled by executeScene; reset to false at the start of each executeScene
    /// run.
    /// </summary>
    private bool bDraw_;
    private UISprite spriteCraneBody_;
    private UISprite[] spriteCraneArmL_;
    private UISprite[] spriteCraneArmR_;
    private UISprite spriteCraneBodyJoint_;
    /// <summary>
    /// Rewritten by every setup call, so the getter is only meaningful after setup has run.
    /// </summary>
    private CommonDefine.Gacha_Production_Type gachaProductionType_ = CommonDefine.Gacha_Production_Type.Gacha_Production_Type_Probability;
    public MenuParts_GachaScene() {
    }
    public CommonDefine.Gacha_Production_Type getGachaProductionType {
        get {
            return gachaProductionType_;
        }
    }
    /// <summary>
    /// Count of results passed to setup, from userUnits for unit gachas and from userCranes for all
    /// other gacha types.
    /// </summary>
    public int getItemNum {
        get;
        private set;
    }
    /// <summary>
    /// The egg sprites gathered from the three holders are renamed in place, so every call changes
    /// their current names again. Only the array that matches the gacha type is read. For that
    /// array, element 0 always goes to CatchEgg01.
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
        // Only these four gacha types use the unit array and the egg sprites; every other type
        // uses the crane array and the capsule sprites.
        bool isUnitGacha = gachaType == CommonDefine.Gacha_Type.Gacha_Type_Rare_Unit || gachaType == CommonDefine.Gacha_Type.Gacha_Type_Event_Unit || gachaType == CommonDefine.Gacha_Type.Gacha_Type_Group_Battle_Unit || gachaType == CommonDefine.Gacha_Type.Gacha_Type_Step_Up_Unit;
        getItemNum = 0;
        if (isUnitGacha) {
            foreach (UISprite sprite in eggSprites) {
                // The new name keeps two characters starting at the first underscore of the
                // current name, so only the prefix before the underscore is replaced.
                sprite.spriteName = "Begg" + sprite.spriteName.Substring(sprite.spriteName.IndexOf("_"), 2);
                sprite.MakePixelPerfect();
            }
            setUnitSprite(catchRoot.Find("CatchEgg01").GetComponent<UISprite>(), userUnits[0]);
            isMulti = userUnits.Length >= 2;
            if (isMulti) {
                int index = 1;
                // Walks the numbered catch slots until a path is not found. Index 1 maps to
                // scale01/CatchEgg02 and result [1], index 2 to scale02/CatchEgg03 and result [2],
                // and so on. Slots beyond the result count are hidden rather than cleared.
                while (true) {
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
        // Resetting here stops a production type from an earlier setup call from leaking into this
        // one. A step setting with production above zero replaces the rarity roll entirely.
        gachaProductionType_ = CommonDefine.Gacha_Production_Type.Gacha_Production_Type_Probability;
        if (stepSetting != null && stepSetting.production > 0) {
            gachaProductionType_ = (CommonDefine.Gacha_Production_Type)stepSetting.production;
        }
        // With 100 equally likely outcomes from Random.Range(0, 100), each roll has a 70 percent
        // chance. A best rarity of 4 gives 70% On_The_Way_Gold and 30% Ab_Initio_Gold. Any rarity
        // of 5 or more swaps those odds. Results missing from master data are skipped, and if
        // every result is below 4 the type stays Normal.
        if (gachaProductionType_ == CommonDefine.Gacha_Production_Type.Gacha_Production_Type_Probability) {
            gachaProductionType_ = CommonDefine.Gacha_Production_Type.Gacha_Production_Type_Normal;
            bool hasHighRarity = false;
            bool hasTopRarity = false;
            if (isUnitGacha) {
                foreach (Param.UserUnit userUnit in userUnits) {
                    Param_m_unit unitData = MasterData.getUnitData(userUnit.m_unit_id);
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
            if (hasHighRarity && !hasTopRarity) {
                gachaProductionType_ = UnityEngine.Random.Range(0, 100) < 70 ? CommonDefine.Gacha_Production_Type.Gacha_Production_Type_On_The_Way_Gold : CommonDefine.Gacha_Production_Type.Gacha_Production_Type_Ab_Initio_Gold;
            }
            if (hasTopRarity) {
                gachaProductionType_ = UnityEngine.Random.Range(0, 100) < 70 ? CommonDefine.Gacha_Production_Type.Gacha_Production_Type_Ab_Initio_Gold : CommonDefine.Gacha_Production_Type.Gacha_Production_Type_On_The_Way_Gold;
            }
        }
        // Only Ab_Initio_Gold makes the crane gold and plays the sound during setup. Other gold
        // types leave the crane's appearance to other code.
        if (gachaProductionType_ == CommonDefine.Gacha_Production_Type.Gacha_Production_Type_Ab_Initio_Gold) {
            Sound.Instance.playSe(eSe.g_se1, false, 1f);
            ChangeCraneSprite(true);
        }
        Debug.Log(gachaProductionType_);
        // Two or more results select the multi-catch animation state; a single result selects the
        // single-catch state.
        animStateName_ = isMulti ? "panel_Gacha02" : "panel_Gacha01";
    }
    /// <summary>
    /// Enables body01 up to body(n-1) and hides the rest. For example, with 3 results body01 and
    /// body02 are shown and body03 onward are hidden, which gives one body link per catch slot
    /// after CatchEgg01.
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
    /// <summary>
    /// Falls back to the "_g" name when the unit is missing from master data; otherwise the suffix
    /// comes from the rarity through MenuParts_Result.rareColorStr.
    /// </summary>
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
    /// <summary>
    /// Must run after setup, because the Animator and the state name are assigned there.
    /// </summary>
    public System.Collections.IEnumerator executeScene() {
        bDraw_ = false;
        // Replaces any existing global drag handler and then sets it to null after the draw, so an
        // earlier handler is not restored.
        UICamera.onDrag = new UICamera.VectorDelegate(OnDrag);
        while (!bDraw_) {
            yield return null;
        }
        Sound.Instance.playSe(eSe.b_se5, false, 1f);
        UICamera.onDrag = null;
        animator_.Play(animStateName_, 0, 0f);
        // Waits one frame after Play so that GetCurrentAnimatorStateInfo reports the new state's
        // length rather than the previous state's.
        yield return null;
        float time = UnityEngine.Time.time + UnityEngine.Time.deltaTime;
        // The coroutine ends 0.3 seconds before the clip length is reached, measured from the next
        // frame's time.
        float waitTime = animator_.GetCurrentAnimatorStateInfo(0).length - 0.3f;
        while (UnityEngine.Time.time < time + waitTime) {
            yield return null;
        }
    }
    private void OnDrag(UnityEngine.GameObject go, UnityEngine.Vector2 delta) {
        if (UICamera.currentTouch == null) {
            return;
        }
        // Screen.height / 4 is integer division, so on a 1080-pixel screen the total vertical drag
        // must fall below -270. The check uses the accumulated delta for the touch, not the
        // per-event delta.
        if (UICamera.currentTouch.totalDelta.y < -(UnityEngine.Screen.height / 4)) {
            bDraw_ = true;
        }
    }
    /// <summary>
    /// Does nothing unless setup has cached all four crane sprite references. Both arms get the
    /// same names, numbered from 1 by child order, and the joint reuses the body sprite name.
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
            spriteCraneArmL_[i].spriteName = "combine_crane_arm" + (i + 1).ToString() + suffix;
        }
        for (int j = 0; j < spriteCraneArmR_.Length; j++) {
            spriteCraneArmR_[j].spriteName = "combine_crane_arm" + (j + 1).ToString() + suffix;
        }
    }
}
