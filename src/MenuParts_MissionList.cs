/*
 * Builds, animates and handles taps for a scrollable list of missions. InitializeParts sets up
 * references, then StartMissionList instantiates one tip per mission. CreateMissionData fills each
 * tip from master data or rejects it, and sortMissionList orders the rows it keeps into
 * userMissionData_. That list is the state the rest of the file shares: the slide-in and slide-out
 * coroutines walk it to stagger tweens while Input.enable is held false, MyOnClick searches it to
 * build dialog text, and FinalizeParts destroys its tips. Taps on rows and on the bulk-receive
 * button are only forwarded to the callbacks stored by the two setter methods; if no callback is
 * set, nothing happens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuParts_MissionList : MenuPartsBase
{
    #region Define
    /// <summary>土台となる子オブジェクト配列</summary>
    private string[] usePartsChildName_ =
    {
        "Prefabs/GUI/Menu/Mission_list_tip_01",
    };

    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    private const int SCROLL_VIEW_ENABLE_NUM = 4;
    /// <summary>
    /// Delay in seconds between two visible rows starting their tweens; the slide-out animation
    /// uses it too. For example, five on-screen rows spread their starts over about 0.094 seconds.
    /// </summary>
    private const float LIST_SLIDE_IN_INTERVAL_TIME = 0.01875f;
    #endregion

    #region SwitchList
    /// <summary>
    /// Receives the tapped mission together with the dialog text that MyOnClick has composed for
    /// it.
    /// </summary>
    public delegate void ButtonCB(Param.MissionData mission, string window_text);
    /// <summary>
    /// Takes no arguments; OnClick_Receive_Button invokes it for the bulk-receive button.
    /// </summary>
    public delegate void ButtonCB_AllReceive();

    /// <summary>
    /// Per-row cache of one instantiated tip: the child objects CreateMissionData looks up, its
    /// tweens, and the server and master records behind it, so later code needs no second lookup.
    /// </summary>
    private class MissionData
    {
        public GameObject objTipRoot_;
        public Transform transTipRoot_;
        /// <summary>
        /// Shown only the first time a new mission id is seen on this device; see the local-save
        /// check in CreateMissionData.
        /// </summary>
        public GameObject objNewIcon_;							// NEWラベル
        /// <summary>
        /// Hidden when the mission is not cleared; any other clear state keeps the visibility the
        /// prefab gives it.
        /// </summary>
        public GameObject objClearIcon_;						// CLEAR済みラベル
        public Param.MissionData mission_;

        /// <summary>
        /// The four tween fields are picked from the tip's components by their tweenGroupName,
        /// "slide_in" or "slide_out"; position and alpha are animated together.
        /// </summary>
        public TweenPosition SlideInTweenPosition_;
        public TweenAlpha SlideInTweenAlpha_;
        public TweenPosition SlideOutTweenPosition_;
        public TweenAlpha SlideOutTweenAlpha_;

        public UIButton[] listButtons_;
        public BoxCollider buttonCollider_;
        public UILabel labelTitle_;
        
        /// <summary>
        /// Set by the reward switch to the label under the matching reward icon. MyOnClick and
        /// GetMissionRewordStr reuse its text as the reward string in dialogs, except for coin
        /// rewards.
        /// </summary>
        public UILabel labelRewardValue_;
        public GameObject objRewardStone_;
        public GameObject objRewardCoin_;
        public GameObject objRewardFrendPoint_;
        public GameObject objRewardCoreStone_;
        public GameObject objRewardScrap_;
        /// <summary>
        /// Shared icon slot for egg and crane rewards, which get a fixed sprite instead of one of
        /// the dedicated icons.
        /// </summary>
        public GameObject objRewardCommon_;

        public UIWidget widgetRoot_;
        /// <summary>
        /// Master row for the mission; its mission_type picks the dialog wording in MyOnClick.
        /// </summary>
        public Param_m_mission mMission_;
        /// <summary>
        /// Reward master row, reached through the mission-incentive link; object_type selects the
        /// icon and label, and num is the amount.
        /// </summary>
        public Param_m_incentive mIncentive_;

        // コンストラクタ
        public MissionData()
        {
        }
    }
    #endregion

    #region Variable
    /// <summary>
    /// Cached in Initialize and used for the later child lookups.
    /// </summary>
    private Transform transform_;
    /// <summary>
    /// Tip prefab loaded from Resources; StartMissionList instantiates it once per shown mission.
    /// </summary>
    private GameObject objMissionListTipResource_;// Resoursesから呼び出した上記リストウインドウ、格納場所
    private ButtonCB buttonCB_MissionChoice;
    private ButtonCB_AllReceive buttonCB_AllMissionChoice;

    /// <summary>
    /// Rows in display order after sortMissionList. Animation order and the index MyOnClick finds
    /// both depend on this order.
    /// </summary>
    private List<MissionData> userMissionData_;

    private GameObject objListDraggable_;
    private UIGrid listDraggbleGrid_;
    private UIScrollView listScrollView_;
    /// <summary>
    /// Every sprite under ScrollBar. They are hidden while a slide animation runs and shown again
    /// at the end of the slide-in.
    /// </summary>
    private UISprite[] spriteScrollBar_;
    /// <summary>
    /// Set by CreateMissionData when it records a newly seen mission id. StartMissionList then
    /// saves the local data once for the whole batch and clears the flag.
    /// </summary>
    bool isEnableLocalSave_;
    #endregion

    #region GUI
    /// <summary>子オブジェクト作成</summary>
    //==========================================================================
    private MissionData CreateMissionData(GameObject tipRoot, Param.MissionData mission)
    //==========================================================================
    {
        // Builds one list row from an instantiated tip. Returns null when master data is missing,
        // the mission is the multi-party play-days type during store review, or the reward cannot be resolved; the
        // caller then destroys the tip. Every path that continues expects the child objects looked
        // up below to exist.
        MissionData result = new MissionData();
        Transform tipTransform = tipRoot.transform;
        result.objTipRoot_ = tipRoot;
        result.objNewIcon_ = tipTransform.FindChild("Background/Icon_New").gameObject;
        result.objClearIcon_ = tipTransform.FindChild("Background/Icon_clea").gameObject;
        result.mission_ = mission;
        result.listButtons_ = tipRoot.GetComponents<UIButton>();
        result.buttonCollider_ = tipRoot.GetComponent<BoxCollider>();
        result.labelTitle_ = tipTransform.FindChild("Background/Label_MissionTitle").GetComponent<UILabel>();
        
        result.objRewardStone_ = tipTransform.FindChild("Background/Icon_stone").gameObject;
        result.objRewardCoin_ = tipTransform.FindChild("Background/Icon_coin").gameObject;
        result.objRewardFrendPoint_ = tipTransform.FindChild("Background/Icon_friend").gameObject;
        result.objRewardCoreStone_ = tipTransform.FindChild("Background/Icon_corestone").gameObject;
        result.objRewardScrap_ = tipTransform.FindChild("Background/Icon_scrap").gameObject;
        result.objRewardCommon_ = tipTransform.FindChild("Background/Icon_common").gameObject;
        result.widgetRoot_ = tipTransform.GetComponent<UIWidget>();

        result.transTipRoot_ = result.objTipRoot_.transform;
        // The master mission must exist before the title and sort key can be filled in.
        result.mMission_ = MasterData.getMissionFromId(result.mission_.m_mission_id);
        // During store review, multi-party play-days missions are rejected here as well as being
        // filtered by the caller, so none reaches the list.
        if(result.mMission_ == null || (result.mMission_.mission_type == (int)CommonDefine.Mission_Define.Mission_Type_MultiPartyPlayDays && GetServer_FunctionStatusMng.iOSReview()))
        {
            return null;
        }

        // ミッションタイトル
        result.labelTitle_.text = result.mMission_.description;

        // 表示順で並び替えるための情報格納
        result.objTipRoot_.name = (9999999 - result.mMission_.order_num).ToString("0000000") + "_" + result.mission_.m_mission_id.ToString("0000000");

        // The reward is found in two steps, mission id to mission-incentive link and then to the
        // incentive row. Either missing step rejects the row.
        Param_m_mission_incentive mission_incentive = MasterData.getMissionIncentiveFromId(result.mission_.m_mission_id);
        if (mission_incentive == null)
        {
            return null;
        }

        result.mIncentive_ = MasterData.getIncentiveFromId(mission_incentive.m_incentive_id);
        if (result.mIncentive_ == null)
        {
            return null;
        }

        UISprite sprite = null;
        TextMessage tm = TextMessage.Instance;

        // Each reward type writes its own label and turns off the other icons. The first five
        // cases leave their own icon as the prefab has it; egg and crane turn on the common icon.
        // The default case changes no icon and assigns no reward label.
        switch ((CommonDefine.Object_Type_Data)result.mIncentive_.object_type)
        {
            case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:		// 進化の石
                Param_m_evolution_stone evoStone = MasterData.getEvoStoneData(result.mIncentive_.object_id);

                if (evoStone == null)
                {
                    return null;
                }

                result.labelRewardValue_ = tipTransform.FindChild("Background/Icon_stone/stone_label").GetComponent<UILabel>();

                // Message 1565 is filled with the stone name in slot 1 and the reward count in
                // slot 2.
                result.labelRewardValue_.text = tm.getMessage(1565);
                result.labelRewardValue_.text = tm.castCtrlCode(result.labelRewardValue_.text, 1, evoStone.name);
                result.labelRewardValue_.text = tm.castCtrlCode(result.labelRewardValue_.text, 2, result.mIncentive_.num.ToString());

                result.objRewardCoin_.SetActive(false);
                result.objRewardFrendPoint_.SetActive(false);
                result.objRewardCoreStone_.SetActive(false);
                result.objRewardScrap_.SetActive(false);
                result.objRewardCommon_.SetActive(false);

                sprite = tipTransform.FindChild("Background/Icon_stone/icon").GetComponent<UISprite>();
                // The stone id is padded to at least two digits, so id 3 gives "ItemIcon_st03" and
                // id 123 gives "ItemIcon_st123".
                sprite.spriteName = "ItemIcon_st" + evoStone.id.ToString("00");
                // Resizes the sprite to its atlas size after the sprite name changes.
                sprite.MakePixelPerfect();
                break;

            // Friend points, coins, core stones and scrap show only a one-slot amount message and
            // keep the prefab's own icon sprite.
            case CommonDefine.Object_Type_Data.Object_Type_Friend_Point:		// 絆ポイント
                result.labelRewardValue_ = tipTransform.FindChild("Background/Icon_friend/friend_label").GetComponent<UILabel>();
                
                result.labelRewardValue_.text = tm.getMessage(1566);
                result.labelRewardValue_.text = tm.castCtrlCode(result.labelRewardValue_.text, 1, result.mIncentive_.num.ToString());

                result.objRewardCoin_.SetActive(false);
                result.objRewardStone_.SetActive(false);
                result.objRewardCoreStone_.SetActive(false);
                result.objRewardScrap_.SetActive(false);
                result.objRewardCommon_.SetActive(false);

                break;

            case CommonDefine.Object_Type_Data.Object_Type_Bell:			// コイン
                result.labelRewardValue_ = tipTransform.FindChild("Background/Icon_coin/coin_label").GetComponent<UILabel>();

                result.labelRewardValue_.text = tm.getMessage(1568);
                result.labelRewardValue_.text = tm.castCtrlCode(result.labelRewardValue_.text, 1, result.mIncentive_.num.ToString());

                result.objRewardFrendPoint_.SetActive(false);
                result.objRewardStone_.SetActive(false);
                result.objRewardCoreStone_.SetActive(false);
                result.objRewardScrap_.SetActive(false);
                result.objRewardCommon_.SetActive(false);

                break;

            case CommonDefine.Object_Type_Data.Object_Type_Core_Stone:			// コアストーン
                result.labelRewardValue_ = tipTransform.FindChild("Background/Icon_corestone/stone_label").GetComponent<UILabel>();

                result.labelRewardValue_.text = tm.getMessage(1567);
                result.labelRewardValue_.text = tm.castCtrlCode(result.labelRewardValue_.text, 1, result.mIncentive_.num.ToString());

                result.objRewardFrendPoint_.SetActive(false);
                result.objRewardStone_.SetActive(false);
                result.objRewardCoin_.SetActive(false);
                result.objRewardScrap_.SetActive(false);
                result.objRewardCommon_.SetActive(false);
                break;

            case CommonDefine.Object_Type_Data.Object_Type_Scrap:			// スクラップ
                result.labelRewardValue_ = tipTransform.FindChild("Background/Icon_scrap/stone_label").GetComponent<UILabel>();

                result.labelRewardValue_.text = tm.getMessage(1575);
                result.labelRewardValue_.text = tm.castCtrlCode(result.labelRewardValue_.text, 1, result.mIncentive_.num.ToString());

                result.objRewardFrendPoint_.SetActive(false);
                result.objRewardStone_.SetActive(false);
                result.objRewardCoin_.SetActive(false);
                result.objRewardCoreStone_.SetActive(false);
                result.objRewardCommon_.SetActive(false);
                break;

            // An egg reward needs the egg, its unit and that unit's release flag. Any missing
            // record, or a unit that is not released, rejects the whole row.
            case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:		            // モンスター(エッグ)

                result.labelRewardValue_ = tipTransform.FindChild("Background/Icon_common/label").GetComponent<UILabel>();
                
                Param_m_unit_egg unitEgg = MasterData.getUnitEgg(result.mIncentive_.object_id);

                if(unitEgg == null)
                {
                    return null;
                }

                if(!MasterData.getIsReleaseUnit(unitEgg.m_unit_id))
                {
                    return null;
                }
                
                Param_m_unit unitData = MasterData.getUnitData(unitEgg.m_unit_id);

                if(unitData == null)
                {
                    return null;
                }
                string text = unitData.name;

                // A positive num wraps the unit name in a message with the count; a num of 0 shows
                // the bare unit name.
                if(result.mIncentive_.num > 0)
                {
                    int addMessageID = 1578;
                    // Units of the devil race use message 1579 instead of 1578. Both take the name
                    // in slot 1 and the count in slot 2.
                    if(unitData.race == (int)CommonDefine.Race_Type.Race_Type_Devil)  
                    {
                        addMessageID = 1579;
                    }
                    text = tm.castCtrlCode(tm.getMessage(addMessageID), 1, text);
                    text = tm.castCtrlCode(text, 2, result.mIncentive_.num.ToString());
                }

                result.labelRewardValue_.text = text;

                result.objRewardFrendPoint_.SetActive(false);
                result.objRewardStone_.SetActive(false);
                result.objRewardCoin_.SetActive(false);
                result.objRewardCoreStone_.SetActive(false);
                result.objRewardScrap_.SetActive(false);
                result.objRewardCommon_.SetActive(true);
                
                sprite = tipTransform.FindChild("Background/Icon_common/icon").GetComponent<UISprite>();
                // Every egg reward gets the same generic monster icon, whatever the unit is.
                sprite.spriteName = "monster_icon_01";
                sprite.MakePixelPerfect();

                break;

                // Crane capsules follow the egg path with crane records instead.
                case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:		    // クレーン(エッグ)

                result.labelRewardValue_ = tipTransform.FindChild("Background/Icon_common/label").GetComponent<UILabel>();

                Param_m_crane_capsule craneCapsule = MasterData.getCraneCapsule(result.mIncentive_.object_id);
                if (craneCapsule == null)
                {
                    return null;
                }

                Param_m_crane craneData = MasterData.getCraneData(craneCapsule.m_crane_id);

                if (craneData == null)
                {
                    return null;
                }
                // This reuses the text local declared in the egg case. All switch sections share
                // one scope, so the variable is assigned fresh here before it is used.
                text = craneData.name;

                if (result.mIncentive_.num > 0)
                {
                    // Crane rewards always use message 1580; there is no race-based choice as for
                    // eggs.
                    int addMessageID = 1580;
                    text = tm.castCtrlCode(tm.getMessage(addMessageID), 1, text);
                    text = tm.castCtrlCode(text, 2, result.mIncentive_.num.ToString());
                }

                result.labelRewardValue_.text = text;

                result.objRewardFrendPoint_.SetActive(false);
                result.objRewardStone_.SetActive(false);
                result.objRewardCoin_.SetActive(false);
                result.objRewardCoreStone_.SetActive(false);
                result.objRewardScrap_.SetActive(false);
                result.objRewardCommon_.SetActive(true);

                sprite = tipTransform.FindChild("Background/Icon_common/icon").GetComponent<UISprite>();
                sprite.spriteName = "Crane_Icon_01";
                sprite.MakePixelPerfect();

                break;
            default:
                break;
        }

        // If the prefab has no tween in one of the two groups, the matching field stays null and
        // the disable calls below throw.
        TweenPosition[] tps = tipRoot.GetComponents<TweenPosition>();
        foreach (TweenPosition tp in tps)
        {
            if (tp.tweenGroupName == "slide_in")
            {
                result.SlideInTweenPosition_ = tp;
            }
            if (tp.tweenGroupName == "slide_out")
            {
                result.SlideOutTweenPosition_ = tp;
            }
        }

        TweenAlpha[] tas = tipRoot.GetComponents<TweenAlpha>();
        foreach (TweenAlpha ta in tas)
        {
            if (ta.tweenGroupName == "slide_in")
            {
                result.SlideInTweenAlpha_ = ta;
            }
            if (ta.tweenGroupName == "slide_out")
            {
                result.SlideOutTweenAlpha_ = ta;
            }
        }

        // The tweens are disabled so they do not run when the tip is activated; the slide
        // coroutines enable, reset and play them when needed.
        result.SlideInTweenAlpha_.enabled = false;
        result.SlideInTweenPosition_.enabled = false;
        result.SlideOutTweenAlpha_.enabled = false;
        result.SlideOutTweenPosition_.enabled = false;
        if (result.mission_.is_clear == 0)
        {
            result.objClearIcon_.SetActive(false);
        }

        // A mission marked new is badged only until its id is added to the saved checked list. On
        // later openings the badge stays hidden even if the server still marks the mission as new.
        if (result.mission_.is_new != 0 && !LocalSaveData.Instance.checkedMissionIdList_.Contains(result.mission_.m_mission_id))
        {
            result.objNewIcon_.SetActive(true);
            LocalSaveData.Instance.checkedMissionIdList_.Add(result.mission_.m_mission_id);
            isEnableLocalSave_ = true;
        }
        else
        {
            result.objNewIcon_.SetActive(false);
        }

        // Tips stay inactive until StartMissionListSlideInAnimation places them; rows left out by
        // sortMissionList are never activated.
        result.objTipRoot_.SetActive(false);

        return result;
    }
    #endregion
    
    #region Public Method

    /// <summary>
    /// 初期化
    /// </summary>
    //==========================================================================
    public override void Initialize()
	//==========================================================================
	{
        // Repeat calls return at once, so the Resources load and child lookups run only once per
        // instance.
        if(isInit_ == true)return;
		
        transform_ = transform;

        objMissionListTipResource_ = Resources.Load(usePartsChildName_[0]) as GameObject;

        listScrollView_ = transform_.FindChild("ScrollView").GetComponent<UIScrollView>();
        objListDraggable_ = transform_.FindChild("ScrollView/Draggable/").gameObject;
        listDraggbleGrid_ = objListDraggable_.GetComponent<UIGrid>();
        // Collects every sprite under the ScrollBar object so the whole bar can be hidden and
        // shown as a group.
        spriteScrollBar_ = transform_.FindChild("ScrollBar").GetComponentsInChildren<UISprite>();

        isInit_ = true;
	}
    
    /// <summary>
    /// インスタンス生成
    /// </summary>
    //==========================================================================
    public IEnumerator InitializeParts(Hashtable args, Param.MissionData[] missions)
    //==========================================================================
    {
        // Order matters: references first, then rows built and sorted, then the button wired, and
        // only then the slide-in, which needs the sorted rows.
        Initialize();
        gameObject.SetActive(true);
        yield return StartCoroutine(StartMissionList(args, missions));

        Utility.setupButton(transform_.FindChild("Receive_Button").gameObject, true, eButtonTrigger.Click, this);

        // Waits one frame at a time while another holder keeps input disabled, so the slide-in
        // does not start while input is locked elsewhere.
        while(!Input.enable)
        {
            yield return 0;
        }

        yield return StartCoroutine(StartMissionListSlideInAnimation());
    }


    /// <summary>
    /// クエスト一覧を生成
    /// </summary>
    //==========================================================================
    private IEnumerator StartMissionList(Hashtable args, Param.MissionData[] missions)
    //==========================================================================
    {
        // リストチップに記載すべき内容を格納用構造体を確保
        objMissionListTipResource_ = Resources.Load(usePartsChildName_[0]) as GameObject;
        // A new list each call. Rows are added only after CreateMissionData accepts them, then
        // replaced by the sorted list.
        userMissionData_ = new List<MissionData>();

        for (int i = 0; i < missions.Length; i++)
        {
            // マスターデータとの突合
            Param_m_mission mMission = MasterData.getMissionFromId(missions[i].m_mission_id);
            // Missions without master data are logged and skipped before any tip is instantiated.
            if (mMission == null)
            {
                Debug.Log("マスターデータに情報なし、ミッションID:" + missions[i].m_mission_id);
                continue;
            }

			// iPhoneが国内版申請用の状態時はソーシャルミッションを配信しない
			if( mMission.mission_type == (int)CommonDefine.Mission_Define.Mission_Type_MultiPartyPlayDays && GetServer_FunctionStatusMng.iOSReview() ){
				continue;
			}

            // リスト生成
            GameObject objTip = Instantiate(objMissionListTipResource_) as GameObject;

            // Tips are parented under the grid so they scroll with the draggable content.
            Utility.setParent(objTip, listDraggbleGrid_.transform, true);
            // This name is short-lived: CreateMissionData overwrites it with the sort key.
            objTip.name = objTip.name.Replace("(Clone)", string.Empty);

            MissionData newMissionData = CreateMissionData(objTip, missions[i]);
            if(newMissionData != null)
            {
                userMissionData_.Add(newMissionData);
                // Only accepted rows get a click handler; MyOnClick finds the row by comparing the
                // clicked object with each objTipRoot_.
                Utility.setupButtonWithArgument(objTip, true, eButtonTrigger.Click, this, null);
            }
            else
            {
                Debug.Log("データに不整合あり、ミッションID:" + missions[i].m_mission_id);
                // A rejected tip is destroyed at once, so only rows present in userMissionData_
                // stay under the grid.
                Destroy(objTip);
            }
        }

        // Saves once after the loop instead of once for each newly seen mission.
        if(isEnableLocalSave_ == true)
        {
            LocalSaveData.Instance.save();
            isEnableLocalSave_ = false;
        }

        // 見やすいように表示順でソート
        userMissionData_ = sortMissionList(userMissionData_.ToArray());

        // The coroutine runs to the end without yielding a frame, so the caller continues in the
        // same frame.
        yield break;
    }
    #endregion

    #region Animation
    private IEnumerator StartMissionListSlideInAnimation()
    {
        // Input stays locked for the whole slide-in and is released only after the last wait.
        Input.enable = false;

        foreach (UISprite sprite in spriteScrollBar_)
        {
            sprite.enabled = false;
        }

        // Rows are stacked by hand one cell apart, starting at zero. With a cellHeight of 120,
        // rows 0, 1 and 2 sit at y 0, -120 and -240.
        float cellHeight = listDraggbleGrid_.cellHeight;
        Vector3 reposition = new Vector3(0f, 0f, 0f);		// 位置調整用

        for (int i = 0; i < userMissionData_.Count; i++)
        {
            reposition.y = -cellHeight * i;
            userMissionData_[i].objTipRoot_.transform.localPosition = reposition;
        }
        
        // スロットの表示位置決定
        for (int i = 0; i < userMissionData_.Count; i++)
        {
            // Only the x values set in the prefab are kept; y is forced to the row's own height,
            // so each row slides sideways into its slot.
            userMissionData_[i].SlideInTweenPosition_.to = new Vector3(userMissionData_[i].SlideInTweenPosition_.to.x, userMissionData_[i].transTipRoot_.localPosition.y, 0);
            userMissionData_[i].SlideInTweenPosition_.from = new Vector3(userMissionData_[i].SlideInTweenPosition_.from.x, userMissionData_[i].transTipRoot_.localPosition.y, 0);
            // Starts each row at the tween's starting alpha so rows are not drawn at full opacity
            // before their turn.
            userMissionData_[i].widgetRoot_.alpha = userMissionData_[i].SlideInTweenAlpha_.from;
            userMissionData_[i].objTipRoot_.SetActive(true);
        }

        // ResetPosition runs after all rows are placed and active so the view scrolls back to the
        // first row.
        objListDraggable_.SetActive(true);
        // 先頭に戻す
        listScrollView_.ResetPosition();

        // Rows animate in sorted order, top to bottom.
        for (int i = 0; i < userMissionData_.Count; i++)
        {
            userMissionData_[i].objTipRoot_.SetActive(true);

            // 画面枠外なら処理しない
            if (userMissionData_[i].transTipRoot_.position.y < -1.0f || 1.0f < userMissionData_[i].transTipRoot_.position.y)
            {
                userMissionData_[i].transTipRoot_.localPosition = userMissionData_[i].SlideInTweenPosition_.to;
                userMissionData_[i].widgetRoot_.alpha = userMissionData_[i].SlideInTweenAlpha_.to;
            }
            else
            {
                // Each tween is reset before it plays forward, so a row shown a second time
                // animates again from its start.
                userMissionData_[i].SlideInTweenAlpha_.enabled = true;
                userMissionData_[i].SlideInTweenPosition_.enabled = true;
                userMissionData_[i].SlideInTweenPosition_.worldSpace = false;
                userMissionData_[i].SlideInTweenAlpha_.ResetToBeginning();
                userMissionData_[i].SlideInTweenPosition_.ResetToBeginning();
                userMissionData_[i].SlideInTweenAlpha_.PlayForward();
                userMissionData_[i].SlideInTweenPosition_.PlayForward();

                // デザイン制作の要望によるインターバル
                yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
            }
        }

        // アニメーション終了後に
        yield return new WaitForSeconds(0.2f);

        // スクロールバーを表示する
        foreach (UISprite sprite in spriteScrollBar_)
        {
            // The scroll bar comes back only after the last visible row has started plus 0.2
            // seconds.
            sprite.enabled = true;
        }

        // While the tutorial is active, dragging stays off but input is still re-enabled.
        if (Tutorial.Instance.isActive())
        {
            listScrollView_.enabled = false;
        }
        else
        {
            listScrollView_.enabled = true;
        }
        // Releases the lock taken at the start, which also ends the wait in InitializeParts.
        Input.enable = true;

        yield break;
    }

    private IEnumerator StartMissionListSlideOutAnimation()
    {
        // Input is locked for the slide-out just as for the slide-in.
        Input.enable = false;

        foreach (UISprite sprite in spriteScrollBar_)
        {
            sprite.enabled = false;
        }

        // The slide-out tweens are retargeted to each row's current y so every row leaves sideways
        // from where it stands.
        foreach (MissionData md in userMissionData_)
        {
            Transform rootTrans = md.objTipRoot_.transform;
            md.SlideOutTweenPosition_.to = new Vector3(md.SlideOutTweenPosition_.to.x, rootTrans.localPosition.y, 0);
            md.SlideOutTweenPosition_.from = new Vector3(md.SlideOutTweenPosition_.from.x, rootTrans.localPosition.y, 0);
        }

        // Walks from the last row up to the first, the reverse of the slide-in.
        for (int i = userMissionData_.Count - 1; -1 < i; i--)
        {
            // 画面枠外なら処理しない
            if (userMissionData_[i].transTipRoot_.position.y < -1.0f || 1.0f < userMissionData_[i].transTipRoot_.position.y)
            {
                // Off-screen rows jump straight to their end state without delay, as in the
                // slide-in.
                userMissionData_[i].transTipRoot_.localPosition = userMissionData_[i].SlideOutTweenPosition_.to;
                userMissionData_[i].widgetRoot_.alpha = userMissionData_[i].SlideOutTweenAlpha_.to;
            }
            else
            {
                // Local space is set before the tween is enabled and played so its from and to
                // values are read as local positions.
                userMissionData_[i].SlideOutTweenPosition_.worldSpace = false;

                userMissionData_[i].SlideOutTweenAlpha_.enabled = true;
                userMissionData_[i].SlideOutTweenAlpha_.ResetToBeginning();
                userMissionData_[i].SlideOutTweenAlpha_.PlayForward();

                userMissionData_[i].SlideOutTweenPosition_.enabled = true;
                userMissionData_[i].SlideOutTweenPosition_.ResetToBeginning();
                userMissionData_[i].SlideOutTweenPosition_.PlayForward();

                // デザイン制作の要望によるインターバル
                yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
            }
        }

        // アニメーション終了後に
        yield return new WaitForSeconds(0.2f);

        // Input is released after the slide-out, but the rows are not destroyed; FinalizeParts
        // does that.
        Input.enable = true;

        yield break;
    }

    /// <summary>
    /// Public entry for closing the list; it only plays the slide-out.
    /// </summary>
    public IEnumerator EndMissionList()
    {
        yield return StartCoroutine(StartMissionListSlideOutAnimation());
    }
    #endregion



    #region GUI Event

    /// <summary>
    /// ミッションのタップ
    /// </summary>
    //==========================================================================
    public void MyOnClick(UnityEngine.Object arg)
    //==========================================================================
    {
        // Linear search for the row whose tip was clicked; index stays -1 if no tip matches.
        int index = -1;
        for (int i = 0; i < userMissionData_.Count; i++)
        {
            if (userMissionData_[i].objTipRoot_ == arg)
            {
                index = i;
                break;
            }
        }

        string window_text = string.Empty;

        // Cleared missions open a dialog made of the title, a blank line, message 1571 and the
        // reward string.
        if (userMissionData_[index].mission_.is_clear == (int)CommonDefine.Mission_Clear_State.Is_Clear)
        {
            // クリアしてるミッションタップの場合
            string rewardStr;

            // Coin rewards are described with message 5020 and the amount; other rewards reuse the
            // reward label already shown on the tip.
            if(userMissionData_[index].mIncentive_.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Bell)
            {
                rewardStr = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(5020), 1, userMissionData_[index].mIncentive_.num.ToString());
            }
            else
            {
                rewardStr = userMissionData_[index].labelRewardValue_.text;
            }

            window_text = userMissionData_[index].labelTitle_.text + "\n" + "\n" + TextMessage.Instance.getMessage(1571) + "\n" + rewardStr;

            if (buttonCB_MissionChoice != null)
            {
                buttonCB_MissionChoice(userMissionData_[index].mission_, window_text);
            }
        }
        else
        {
            // クリアしてないミッションタップの場合

            // ユーザーデータ取得
            Param.UserData user_data = GetServer_UserDataMng.GetUserData();

            // マスターデータ側のミッション情報も取得しておく
            Param_m_mission m_mission = MasterData.getMissionFromId(userMissionData_[index].mission_.m_mission_id);

            // The type comes from the cached master row, while the text below uses the newly
            // fetched m_mission.
            switch ((CommonDefine.Mission_Define)userMissionData_[index].mMission_.mission_type)
            {
                case CommonDefine.Mission_Define.Mission_Type_Total_Login_Count:
                case CommonDefine.Mission_Define.Mission_Type_Login_Bonus:
                    // 通算ログインボーナス?連続ログイン
                    window_text = m_mission.description;
                    window_text += "\n";

                    window_text += GetMissionRewordStr(userMissionData_[index]);
                    window_text += "\n" + "\n";
                    // Message 1573 takes the current count in slot 1 and the count still needed in
                    // slot 2.
                    window_text += TextMessage.Instance.getMessage(1573);


                    // ミッション値の取得
                    if(m_mission != null)
                    {
                        if(userMissionData_[index].mMission_.mission_type == (int)CommonDefine.Mission_Define.Mission_Type_Total_Login_Count)
                        {
                            // The remaining count is mission_value minus the current count. For
                            // example, a target of 30 with 12 total logins fills in 12 and 18.
                            window_text = TextMessage.Instance.castCtrlCode(window_text, 1, user_data.total_login_count.ToString());
                            window_text = TextMessage.Instance.castCtrlCode(window_text, 2, (m_mission.mission_value - user_data.total_login_count).ToString());
                            Debug.Log("ミッション達成までの日数は通算ログイン");
                        }
                        else if(userMissionData_[index].mMission_.mission_type == (int)CommonDefine.Mission_Define.Mission_Type_Login_Bonus)
                        {
                            // Same fill as above, using the consecutive-login count instead of the
                            // total.
                            window_text = TextMessage.Instance.castCtrlCode(window_text, 1, user_data.continue_login_count.ToString());
                            window_text = TextMessage.Instance.castCtrlCode(window_text, 2, (m_mission.mission_value - user_data.continue_login_count).ToString());
                            Debug.Log("ミッション達成までの日数は連続ログイン");
                        }
                    }
                    else
                    {
                        TextMessage.Instance.castCtrlCode(window_text, 2, "0");
                    }

                    if (buttonCB_MissionChoice != null)
                    {
                        buttonCB_MissionChoice(userMissionData_[index].mission_, window_text);
                    }
                    break;
                default:

                    // Every other unfinished type shows the description, a reward prefix and the
                    // reward string.
                    window_text = m_mission.description;
                    window_text += "\n";

                    // ガチャ報酬と進化石の場合は文言をわける
                    if (userMissionData_[index].mIncentive_.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Unit_Egg || userMissionData_[index].mIncentive_.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule)
                    {
                        window_text += "\n";
                        window_text += TextMessage.Instance.getMessage(1613);
                        window_text += "\n";
                    }
                    else
                    {
                        window_text += TextMessage.Instance.getMessage(1607);
                    }

                    window_text += GetMissionRewordStr(userMissionData_[index]);

                    if (buttonCB_MissionChoice != null)
                    {
                        buttonCB_MissionChoice(userMissionData_[index].mission_, window_text);
                    }
                    break;
            }
        }
    }

    //==========================================================================
    // ミッション一括受け取り
    //==========================================================================
    public void OnClick_Receive_Button()
    {
        // Does nothing when no bulk-receive callback has been set.
        if (buttonCB_AllMissionChoice != null)
        {
            buttonCB_AllMissionChoice();
        }
    }
    #endregion

    /// <summary>
    /// Replaces any earlier handler; pass null to make row taps do nothing.
    /// </summary>
    public void SetButtonCB_MissionList(ButtonCB method)
    {
        buttonCB_MissionChoice = method;
    }

    /// <summary>
    /// Replaces any earlier bulk-receive handler.
    /// </summary>
    public void SetButtonCB_AllMissionChoice(ButtonCB_AllReceive method)
    {
        buttonCB_AllMissionChoice = method;
    }

    //==========================================================================
    // 報酬文字列の取得
    //==========================================================================
    private string GetMissionRewordStr(MissionData currentData)
    {
        // Follows the same coin rule as the cleared branch of MyOnClick, so both dialogs show
        // rewards the same way.
        string rewardStr = string.Empty;

        if (currentData.mIncentive_.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Bell)
        {
            rewardStr = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(5020), 1, currentData.mIncentive_.num.ToString());
        }
        else
        {
            rewardStr = currentData.labelRewardValue_.text;
        }
                            
        return rewardStr;
    }
    public override void FinalizeParts()
    {
        // An empty list is left as it is; after a non-empty list is handled, userMissionData_ is
        // null.
        if(userMissionData_.Count > 0)
        {
            for(int i = 0;i < userMissionData_.Count;i++)
            {
                // Destroys every tip currently in the list before the list itself is dropped.
                Destroy(userMissionData_[i].objTipRoot_);
            }

            for(int i = 0;i < userMissionData_.Count;i++)
            {
                userMissionData_.Remove(userMissionData_[i]);
            }

            // StartMissionList assigns a fresh list, so InitializeParts must run again before the
            // list or any tap is used.
            userMissionData_ = null;
        }
    }

    // MissionIDから、表示したい順でのリストに置き換える
    private List<MissionData> sortMissionList(MissionData[] missionDatas)
    {
        // 各グループと返り値の変数を初期化する
        List<MissionData> completedList = new List<MissionData>();
        // Unfinished rows of the multi-party play-days or total-login types go here and are shown
        // before ordinary unfinished rows.
        List<MissionData> event_notCompletedList = new List<MissionData>();
        List<MissionData> normal_notCompletedList = new List<MissionData>();

        // 引数のミッションを調べていく
        for (int i = 0; i < missionDatas.Length; i++)
        {
            // 0=終わってない、1=終わった、2=受け取り済み
            if (missionDatas[i].mission_.is_clear == 1)
            {
                // 終わってるグループ
                completedList.Add(missionDatas[i]);
            }
            else
            {
                // 終わってないグループ
                // まず、ミッションタイプを確認する
                Param_m_mission m_mission = MasterData.getMissionFromId(missionDatas[i].mission_.m_mission_id);

                // Rows with an is_clear value other than 0 or 1 reach this branch but are added to
                // no group, so they are missing from the returned list.
                if (missionDatas[i].mission_.is_clear == 0)
                {
                    if (m_mission.mission_type == (int)CommonDefine.Mission_Define.Mission_Type_MultiPartyPlayDays || m_mission.mission_type == (int)CommonDefine.Mission_Define.Mission_Type_Total_Login_Count)
                    {
                        event_notCompletedList.Add(missionDatas[i]);
                        continue;
                    }
                }
                
                //通常ミッションの場合
                if (missionDatas[i].mission_.is_clear == 0)
                {
                    // Unfinished rows of any other type.
                    normal_notCompletedList.Add(missionDatas[i]);
                }
            }
        }

        // それぞれ表示順にソートしておく
        // 終わってるグループ
        completedList.Sort(
            delegate(MissionData a, MissionData b)      // 並び替え用関数
        {
            // The key is the tip name set in CreateMissionData: 9999999 minus order_num, seven
            // digits, then the mission id. order_num 20 gives "9999979_…", which sorts before
            // "9999989_…" for order_num 10, so a larger order_num comes first and the mission id
            // breaks ties.
            return ( string.Compare(a.objTipRoot_.name, b.objTipRoot_.name) );  // a.name < b.name なら -1 を返す 
        }
        );
        // 期間限定ミッション
        event_notCompletedList.Sort(
            delegate(MissionData a, MissionData b)      // 並び替え用関数
        {
            return (string.Compare(a.objTipRoot_.name, b.objTipRoot_.name));  // a.name < b.name なら -1 を返す 
        }
        );
        // 通常＋（期間限定でログインが返却）
        normal_notCompletedList.Sort(
            delegate(MissionData a, MissionData b)      // 並び替え用関数
        {
            return (string.Compare(a.objTipRoot_.name, b.objTipRoot_.name));  // a.name < b.name なら -1 を返す 
        }
        );

        // Groups are joined in a fixed order: cleared first, then the event group, then normal
        // rows. Each group keeps its own key order.
        List<MissionData> result = new List<MissionData>();

        for(int i = 0; i < completedList.Count; i++)
        {
            result.Add(completedList[i]);
        }

        for (int i = 0; i < event_notCompletedList.Count; i++)
        {
            result.Add(event_notCompletedList[i]);
        }

        for (int i = 0; i < normal_notCompletedList.Count; i++)
        {
            result.Add(normal_notCompletedList[i]);
        }

        return result;
    }
}
