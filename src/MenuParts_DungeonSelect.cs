/*
 * Places one dungeon icon on each child point of a quest area map, marks each opened dungeon with
 * a New, Clear or Complete badge, and plays a reveal for dungeons that opened since the IDs were
 * last saved. InitializeParts rebuilds the icons and pairs the i-th point with the i-th area
 * dungeon from MasterData. It merges the saved opened IDs with those of dungeons whose quests are
 * no longer all Not_Open, then waits for input before starting openNewDungeons. That coroutine
 * reveals each new dungeon in turn with input disabled and records its ID in LocalSaveData. Clicks
 * on the six icons are forwarded to per-slot callbacks with the icon's dungeon ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuParts_DungeonSelect : MenuPartsBase
{
    public delegate void ButtonCB_DungeonChoice(int dungeonIdx);

    private Transform transform_;
    private List<DungeonIcon> childDungeonIcon_;
    private Param.UserQuest param_userQuest_;
    private Hashtable args_;
    private GameObject iconObjResource_;

    private ButtonCB_DungeonChoice buttonCB_Icon01 = null;
    private ButtonCB_DungeonChoice buttonCB_Icon02 = null;
    private ButtonCB_DungeonChoice buttonCB_Icon03 = null;
    private ButtonCB_DungeonChoice buttonCB_Icon04 = null;
    private ButtonCB_DungeonChoice buttonCB_Icon05 = null;
    private ButtonCB_DungeonChoice buttonCB_Icon06 = null;

    /// <summary>
    /// Per-point view state: the point it sits on, the instantiated icon with its badges and
    /// tweens, and the status and dungeon ID that InitializeParts fills in; both default to 1.
    /// </summary>
    private class DungeonIcon
    {
        public GameObject parentObj_;
        public GameObject iconRoot_;            // 親オブジェクト
        public GameObject particleObj_;         // パーティクルオブジェクト
        public UILabel ungeonLabelNumber_;
        public GameObject iconState_New_;
        public GameObject iconState_Complete_;
        public GameObject iconState_Clear_;
        public TweenPosition iconTweenPosition_;
        public UITweener[] tweens_;

        public int iconStatus_;
        public int dungeon_id_;
    }

    private string[] usePartsChildName_ = new string[] {
        "Prefabs/GUI/Quest/map_icon_dungeon_01",    // アイコン
    };

    // アイコン作成
    private DungeonIcon CreateDungeonIcon(GameObject pointParent, GameObject iconResource, int button_number)
    {
        // Instantiates the prefab under the point at local origin with unit scale; e.g.
        // button_number 3 names it map_icon_dungeon_03, the same suffix as the
        // OnClick_map_icon_dungeon_03 handler.
        DungeonIcon icon = new DungeonIcon();

        // 部品の親オブジェクト生成
        icon.parentObj_ = pointParent;

        // 親オブジェクト作成
        icon.iconRoot_ = UnityEngine.Object.Instantiate(iconResource) as GameObject;

        icon.particleObj_ = icon.iconRoot_.transform.Find("Particle System02").gameObject;

        // 識別用に名前を変更
        icon.iconRoot_.name = "map_icon_dungeon_" + button_number.ToString("00");

        // ラベル取得
        icon.ungeonLabelNumber_ = icon.iconRoot_.GetComponentInChildren<UILabel>();

        // ステータスアイコン取得
        icon.iconState_New_ = icon.iconRoot_.transform.FindChild("Icon_Status/icon_01_New").gameObject;
        icon.iconState_Clear_ = icon.iconRoot_.transform.FindChild("Icon_Status/icon_02_Clear").gameObject;
        icon.iconState_Complete_ = icon.iconRoot_.transform.FindChild("Icon_Status/icon_03_Comp").gameObject;

        icon.iconTweenPosition_ = icon.iconRoot_.GetComponent<TweenPosition>();
        icon.tweens_ = NGUITweenUtility.GetTweeners(icon.iconRoot_, string.Empty);

        // 親を格納ポジションに変更
        icon.iconRoot_.transform.parent = pointParent.transform;
        icon.iconRoot_.transform.localPosition = Vector3.zero;
        icon.iconRoot_.transform.localScale = Vector3.one;

        icon.iconStatus_ = 1;
        icon.dungeon_id_ = 1;

        // 自動再生を無効にする
        if (icon.particleObj_ != null)
        {
            ParticleSystem particle = icon.particleObj_.GetComponent<ParticleSystem>();

            if (particle != null)
            {
                // With playOnAwake off, the particle stays idle until openNewDungeons calls Play
                // during a reveal.
                particle.playOnAwake = false;
            }
        }

        return icon;
    }

    //--------------------------------------------------------------------------------

    public override void Initialize()
    {
        if (isInit_ == true)
        {
            return;
        }

        transform_ = transform;

        // The prefab is loaded once, behind the isInit_ guard, and reused for every point.
        iconObjResource_ = Resources.Load(usePartsChildName_[0]) as GameObject;

        isInit_ = true;
    }

    public override IEnumerator InitializeParts(Hashtable args)
    {
        Initialize();

        // Icons from an earlier call are destroyed first, so re-running InitializeParts does not
        // stack duplicates.
        if (childDungeonIcon_ != null)
        {
            for (int i = 0; i < childDungeonIcon_.Count; ++i)
            {
                GameObject.Destroy(childDungeonIcon_[i].iconRoot_);
            }
            childDungeonIcon_ = null;
        }

        int childPointNum = 0;
        childDungeonIcon_ = new List<DungeonIcon>();

        
        param_userQuest_ = (Param.UserQuest)args["UserQuestData"];

       // For area 1 the coroutine ends here with an empty icon list, and openNewDungeons is not
       // started.
       if (param_userQuest_.area_id == 1) yield break ;

        Param_m_dungeon[] areaDungeons = MasterData.getDungeonDataFromAreaId(param_userQuest_.area_id);

        // Points are numbered 1, 2, ... in child order, skipping children without point_ in the
        // name; the number labels and names the icon. The point is deactivated so the icon stays
        // hidden until a dungeon is shown there.
        for (int i = 0; i < transform_.childCount; ++i)
        {
            GameObject obj = transform_.GetChild(i).gameObject;

            // 識別名に"point_"を含むオブジェクトボタン
            if (obj.name.Contains("point_"))
            {
                ++childPointNum;

                DungeonIcon icon = CreateDungeonIcon(obj, iconObjResource_, childPointNum);

                icon.ungeonLabelNumber_.text = childPointNum.ToString();

                childDungeonIcon_.Add(icon);

                Utility.setupButton(icon.iconRoot_, true, eButtonTrigger.Click, this);

                obj.SetActive(false);
            }
        }

        //表示していないダンジョンのないエリアに移動された場合に
        //新クエストが表示されないため新クエストランプの表示をMenuParts_QuestSelectから移動
        //--OPENしているダンジョンのIDを確保
        List<int> opendDungeonIds = new List<int>();
        // Duplicate IDs in the saved list are dropped before it is written back.
        foreach (int dungeonId in LocalSaveData.Instance.checkerDungeonIdList)
        {
            if (!opendDungeonIds.Contains(dungeonId))
            {
                opendDungeonIds.Add(dungeonId);
            }
        }
        // The saved list gets a copy, so the IDs added below stay local until openNewDungeons
        // records them.
        LocalSaveData.Instance.checkerDungeonIdList = new List<int>(opendDungeonIds);

        //--OPENしているダンジョンを確認
        foreach (Param.Dungeon dungeon in param_userQuest_.dungeon)
        {
            if (opendDungeonIds.Contains(dungeon.dungeon_id)) continue;
            // A dungeon not yet in the list counts as opened when at least one of its quests has a
            // status other than Not_Open.
            if (Array.Exists(dungeon.quest, a => a.status != (int)CommonDefine.Quest_Status.Quest_Status_Not_Open))
            {
                opendDungeonIds.Add(dungeon.dungeon_id);
            }
        }
        LocalSaveData.Instance.save();
        //----

        for (int i = 0; i < areaDungeons.Length; ++i )
        {
            // areaDungeons[i] is paired with childDungeonIcon_[i], so the i-th point belongs to
            // the i-th dungeon returned for the area; a dungeon absent from the user quest data
            // leaves that icon at its defaults and hidden.
            Param.Dungeon dungeon = Array.Find(param_userQuest_.dungeon, a => a.dungeon_id == areaDungeons[i].id);
            if (dungeon == null) continue;
            childDungeonIcon_[i].iconStatus_ = dungeon.status;
            childDungeonIcon_[i].dungeon_id_ = dungeon.dungeon_id;

            // A known but unopened dungeon keeps its status and ID on the icon, but its point
            // stays inactive.
            if (!opendDungeonIds.Contains(areaDungeons[i].id)) continue;
            childDungeonIcon_[i].parentObj_.SetActive(true);
            childDungeonIcon_[i].iconState_Clear_.SetActive(false);
            childDungeonIcon_[i].iconState_Complete_.SetActive(false);
            childDungeonIcon_[i].iconState_New_.SetActive(false);

            // Not_Open and New both show the New badge and start the position tween; Clear and
            // Complete show their own badge; any other status shows none.
            switch ((CommonDefine.Quest_Status)dungeon.status)
            {
                case CommonDefine.Quest_Status.Quest_Status_Not_Open:
                case CommonDefine.Quest_Status.Quest_Status_New:
                    childDungeonIcon_[i].iconState_New_.SetActive(true);
                    childDungeonIcon_[i].iconTweenPosition_.enabled = true;
                    break;
                case CommonDefine.Quest_Status.Quest_Status_Clear:
                    childDungeonIcon_[i].iconState_Clear_.SetActive(true);
                    break;
                case CommonDefine.Quest_Status.Quest_Status_Complete:
                    childDungeonIcon_[i].iconState_Complete_.SetActive(true);
                    break;
                default:
                    childDungeonIcon_[i].iconState_New_.SetActive(false);
                    childDungeonIcon_[i].iconState_Clear_.SetActive(false);
                    childDungeonIcon_[i].iconState_Complete_.SetActive(false);
                    break;
            }
        }

        // Waits one frame at a time until Input.enable is true, so the reveal starts only once
        // input is allowed.
        for (; !Input.enable; ) yield return 0;

        StartCoroutine(openNewDungeons());
    }
    //----


    /// <summary>
    /// 新着ダンジョン演出を再生するコルーチンです
    /// </summary>
    /// <returns></returns>
    public IEnumerator openNewDungeons()
    {
        Param_m_dungeon[] dungeons = MasterData.getDungeonDataFromAreaId(param_userQuest_.area_id);
        List<int> oldDungeonIds = LocalSaveData.Instance.checkerDungeonIdList;
        // Picks area dungeons missing from the saved list that have at least one quest past
        // Not_Open; since InitializeParts saved only the earlier IDs, these are the ones newly
        // opened on this visit.
        foreach (Param_m_dungeon dungeon in Array.FindAll(dungeons, 
            a => !oldDungeonIds.Contains(a.id) 
            && Array.Exists(param_userQuest_.dungeon,b => b.dungeon_id == a.id
                && Array.Exists(b.quest, q => q.status != (int)CommonDefine.Quest_Status.Quest_Status_Not_Open))))
        {
            // Input stays off during each reveal, and the wait for the "new" tweens below makes
            // the reveals play one after another.
            Input.enable = false;
            DungeonIcon icon = childDungeonIcon_.Find(a => a.dungeon_id_ == dungeon.id);
            if (icon != null)
            {
                icon.parentObj_.SetActive(true);
                icon.iconState_Clear_.SetActive(false);
                icon.iconState_Complete_.SetActive(false);
                icon.iconState_New_.SetActive(true);
                icon.iconTweenPosition_.enabled = true;

                icon.particleObj_.SetActive(true);

                ParticleSystem particle = icon.particleObj_.GetComponent<ParticleSystem>();

                if (particle != null)
                {
                    particle.Play();
                }

                NGUITweenUtility.Play(icon.tweens_, "new");
                Sound.Instance.playSe(eSe.c_jg2);

                for (;NGUITweenUtility.IsPlaying(icon.tweens_, "new");) yield return 0;

                // The ID goes into the list read from checkerDungeonIdList and is saved after each
                // reveal, before input comes back.
                oldDungeonIds.Add(dungeon.id);
                LocalSaveData.Instance.save();
                Input.enable = true;
            }
        }
    }

    //新ダンジョンの再生を外部から操作できるようにする
    public void SetEnableNewDungeonIconTween(bool flg)
    {
        if (childDungeonIcon_ != null && childDungeonIcon_.Count > 0)
        {
            for (int i = 0; i < childDungeonIcon_.Count; ++i)
            {
                // Only icons with New status change; Not_Open icons, whose tween InitializeParts
                // also enables, keep their state.
                if (childDungeonIcon_[i].iconStatus_ == (int)CommonDefine.Quest_Status.Quest_Status_New)
                {
                    childDungeonIcon_[i].iconTweenPosition_.enabled = flg;
                }
            }
        }
    }
    //--------------
    // ボタンが押された時の処理
    //--------------

    public void OnClick_map_icon_dungeon_01()
    {
        // Each handler passes the dungeon ID of the icon at the matching position, 01 mapping to
        // index 0; an icon whose dungeon was not found still passes the default 1. With no
        // callback set for the slot, nothing happens.
        if (buttonCB_Icon01 != null)
        {
            buttonCB_Icon01(childDungeonIcon_[0].dungeon_id_);
        }
    }
    public void OnClick_map_icon_dungeon_02()
    {
        if (buttonCB_Icon02 != null)
        {
            buttonCB_Icon02(childDungeonIcon_[1].dungeon_id_);
        }
    }
    public void OnClick_map_icon_dungeon_03()
    {
        if (buttonCB_Icon03 != null)
        {
            buttonCB_Icon03(childDungeonIcon_[2].dungeon_id_);
        }
    }
    public void OnClick_map_icon_dungeon_04()
    {
        if (buttonCB_Icon04 != null)
        {
            buttonCB_Icon04(childDungeonIcon_[3].dungeon_id_);
        }
    }
    public void OnClick_map_icon_dungeon_05()
    {
        if (buttonCB_Icon05 != null)
        {
            buttonCB_Icon05(childDungeonIcon_[4].dungeon_id_);
        }
    }
    public void OnClick_map_icon_dungeon_06()
    {
        if (buttonCB_Icon06 != null)
        {
            buttonCB_Icon06(childDungeonIcon_[5].dungeon_id_);
        }
    }
    /// <summary>
    /// Each setter replaces the callback for one icon slot; passing null turns that slot's clicks
    /// off.
    /// </summary>
    public void SetButtonCB_DungeonIcon01(ButtonCB_DungeonChoice method)
    {
        buttonCB_Icon01 = method;
    }
    public void SetButtonCB_DungeonIcon02(ButtonCB_DungeonChoice method)
    {
        buttonCB_Icon02 = method;
    }
    public void SetButtonCB_DungeonIcon03(ButtonCB_DungeonChoice method)
    {
        buttonCB_Icon03 = method;
    }
    public void SetButtonCB_DungeonIcon04(ButtonCB_DungeonChoice method)
    {
        buttonCB_Icon04 = method;
    }
    public void SetButtonCB_DungeonIcon05(ButtonCB_DungeonChoice method)
    {
        buttonCB_Icon05 = method;
    }
    public void SetButtonCB_DungeonIcon06(ButtonCB_DungeonChoice method)
    {
        buttonCB_Icon06 = method;
    }
}
