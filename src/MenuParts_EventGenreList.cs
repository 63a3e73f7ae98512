/*
 * Builds and animates a scrollable list of quest genre chips, one per dungeon in the
 * "UserQuestData" argument. Initialize caches the chip prefabs in static fields shared by every
 * instance and looks up the scroll view, grid, scroll bar and fade. InitializeParts then creates a
 * chip per dungeon, fills in its title and that dungeon's longest-running event and drop-up event,
 * and sorts the chips by order number. SettingEventCategoryData starts a one-second refresh of
 * remaining times and plays the fade and a staggered slide-in; UnsettingEventCategoryData plays
 * the slide-out and hides the object. MyOnClick maps a clicked chip back to its entry and reports
 * it through the callback set by SetButtonCB_GenreList.
 */
using System.Collections;
using UnityEngine;
using System;
using Param;
using System.Collections.Generic;

/// <summary>
/// Parts are expected to be used in this order: Initialize, InitializeParts,
/// SettingEventCategoryData, UnsettingEventCategoryData and FinalizeParts. Chip data lives in
/// genreListData_ and is read by the animations, the refresh loop, Update and MyOnClick.
/// </summary>
public class MenuParts_EventGenreList : MenuPartsBase
{
    //リスト出現演出の間隔
    private const float LIST_SLIDE_IN_INTERVAL_TIME = 0.0375f;
    //パーツを使用するトランスフォーム
    private Transform transform_;
    //Initialize用
    private Hashtable args_;

    //非固定サイズリストタイプ読込パーツ(予備)
    private static GameObject objDungeonListTipDefaultResource_ = null;
    //非固定サイズリストタイプ読込パーツネーム
    private string[] usePartsChildName_ = new string[] { "Prefabs/GUI/Quest/Quest_Genre_List_Tip_01" };
    /// <summary>
    /// 非固定サイズリストタイプ読込パーツ
    /// </summary>
    private static List<GameObject> objDungeonListTipColorResource_;

    //ドラックスクロールオブジェクト
    private GameObject objListDraggable_;
    //ドラックスクロールオブジェクトの子オブジェクトのuigrid
    private UIGrid listDraggableGrid_;
    //ドラックスクロールビュー
    private UIScrollView listScrollView_;

    /// <summary>
    /// リスト化しているクエスト情報
    /// </summary>
    private List<EventGenreData> genreListData_;

    /// <summary>
    /// Number of chips the slide animations walk, indexing genreListData_ from 0. InitializeParts
    /// sets it to the list count.
    /// </summary>
    private int drawQuestListNum_ = 1;
    /// <summary>
    /// Fade tween found under the "Fade" child. Its finish callback sets isFadeFinish_, so one
    /// tween serves both the forward fade in slide-in and the reverse fade in slide-out.
    /// </summary>
    private TweenAlpha tweenListFade_;
    /// <summary>
    /// Cleared before each fade starts and set by OnFadeFinish. The slide coroutines poll it every
    /// frame.
    /// </summary>
    private bool isFadeFinish_;
    /// <summary>
    /// Set by the slide-out position tween of the last list entry.
    /// StartEventCategoryListSlideOutAnimation waits on it before it re-enables input.
    /// </summary>
    private bool isTweenSlideOutAllFinish_;

    //ジャンル選択ボタンコールバック
    private ButtonCB buttonCB_GenreChoice;

    /// <summary>
    /// スクロールバー表示用
    /// </summary>
    private UISprite[] spriteScrollBar_;

    /// <summary>
    /// 出現させるリストデータ構造体
    /// </summary>
    private class EventGenreData
    {
        public Transform tipRootTrans_;
        public UISprite backSprite_;
        public UILabel titleLabel_;
        public UILabel dropUpLabel_;
        public UILabel timeLimitLabel_;

        public int dungeonId_;  // ダンジョンＩＤ
        public int orderNum_;   // 表示順序

        public TweenPosition SlideInTweenPosition;
        public TweenAlpha SlideInTweenAlpha;
        public TweenPosition SlideOutTweenPosition;
        public TweenAlpha SlideOutTweenAlpha;

        public UIButton[] TipButtons_;

        public UIWidget widgetRoot_;

        /// <summary>
        /// Event with the longest remaining time among this dungeon's quest events. It is set only
        /// when that time is above zero, and the refresh loop reads its event_end for the
        /// countdown.
        /// </summary>
        public EventData eventDataMostLongSpan_;
        /// <summary>
        /// Drop-up event with the longest remaining time for this dungeon. It drives dropUpLabel_
        /// and is rechecked each second by updateQuestEvent.
        /// </summary>
        public EventData eventDataDropUpLongSpan_;
        /// <summary>
        /// True only while a quest event for this dungeon is running. It picks whether Update greys
        /// out the chip's buttons and is passed to the click callback.
        /// </summary>
        public bool isEventQuestEnable_;
        
    }

    /// <summary>
    /// ジャンル選択ボタンコールバック
    /// </summary>
    public delegate void ButtonCB(int dungeon_id, bool isEnable);
    /// <summary>
    /// Only one callback is kept, and a later call replaces the earlier one. Until one is set,
    /// clicks are ignored.
    /// </summary>
    public void SetButtonCB_GenreList(ButtonCB method)
    {
        buttonCB_GenreChoice = method;
    }
    /// <summary>
    /// 作成した要素にUIButtonを追加して取得
    /// </summary>
    /// <param name="qeustRootObj"></param>
    /// <returns></returns>
    private EventGenreData CreateEventGenreData(GameObject qeustRootObj)
    {
        // Collects references from a freshly created chip. Every chip prefab needs "Background",
        // "Label_QuestGenre" and "Label_Event" children, plus TweenPosition and TweenAlpha
        // components grouped "slide_in" and "slide_out"; the enabling lines below dereference all
        // four tweens.
        EventGenreData qData = new EventGenreData();

        //座標を保持しておく
        Transform rootTrans = qeustRootObj.transform;
        qData.tipRootTrans_ = rootTrans;
        qData.backSprite_ = rootTrans.FindChild("Background").GetComponent<UISprite>();
        qData.titleLabel_ = rootTrans.FindChild("Label_QuestGenre").GetComponent<UILabel>();
        qData.dropUpLabel_ = rootTrans.FindChild("Label_Event").GetComponent<UILabel>();
        qData.widgetRoot_ = qeustRootObj.GetComponent<UIWidget>();
        qData.timeLimitLabel_ = null;

        // "Label_TimeLimit" is optional. When it is missing, timeLimitLabel_ stays null and later
        // code skips the countdown for this chip.
        Transform timeTransform = rootTrans.FindChild("Label_TimeLimit");
        if (timeTransform != null)
        {
            GameObject tempObj = timeTransform.gameObject;
            tempObj.SetActive(true);
            qData.timeLimitLabel_ = tempObj.GetComponent<UILabel>();
            tempObj.SetActive(false);
        }



        // Tweens are matched by tweenGroupName. If two components share a group, the last one
        // returned wins.
        TweenPosition[] tweenPos = qeustRootObj.GetComponents<TweenPosition>();
        foreach (TweenPosition t in tweenPos)
        {
            if (t.tweenGroupName == "slide_in")
            {
                qData.SlideInTweenPosition = t;
            }
            if (t.tweenGroupName == "slide_out")
            {
                qData.SlideOutTweenPosition = t;
            }
        }
        TweenAlpha[] tweenAlp = qeustRootObj.GetComponents<TweenAlpha>();
        foreach (TweenAlpha t in tweenAlp)
        {
            if (t.tweenGroupName == "slide_in")
            {
                qData.SlideInTweenAlpha = t;
            }
            if (t.tweenGroupName == "slide_out")
            {
                qData.SlideOutTweenAlpha = t;
            }
        }

        // Disabling all four tweens keeps them from playing on spawn. The slide coroutines enable
        // and restart them when needed.
        qData.SlideInTweenAlpha.enabled = false;
        qData.SlideInTweenPosition.enabled = false;
        qData.SlideOutTweenAlpha.enabled = false;
        qData.SlideOutTweenPosition.enabled = false;

        qData.TipButtons_ = qData.tipRootTrans_.GetComponents<UIButton>();

        return qData;
    }

    /// <summary>
    /// パーツの初期化処理を行います
    /// </summary>
    public override void Initialize()
    {
        // Repeated calls return here, so the lookups and the static prefab caches are set up once
        // per instance.
        if (isInit_)
        {
            return;
        }

        //トランスフォーム保存
        transform_ = transform;

        //基本的なもの
        if (objDungeonListTipDefaultResource_ == null)
        {
            // The static cache is shared across instances. Only the first instance with an empty
            // cache loads from Resources.
            objDungeonListTipDefaultResource_ = Resources.Load(usePartsChildName_[0]) as GameObject;
        }

        // Loads the prefabs numbered 01, 02, 03 and so on, using two-digit numbers, until a load
        // returns null. With 01 to 03 present and 04 missing, three prefabs are cached, and any
        // prefab after a gap is never reached.
        if (objDungeonListTipColorResource_ == null)
        {
            //カラープレハブの読込
            int partyNum = 1;
            string partyResourcePath = "Prefabs/GUI/Quest/Quest_Genre_List_Tip_";
            objDungeonListTipColorResource_ = new List<GameObject>();
            GameObject resourceSetUp = null;
            while (true)
            {
                //まだリソースが存在した場合は保管を続ける
                resourceSetUp = Resources.Load<GameObject>(partyResourcePath + partyNum.ToString("00"));
                if (resourceSetUp != null)
                {
                    objDungeonListTipColorResource_.Add(resourceSetUp);
                    partyNum += 1;
                }
                else
                {
                    break;
                }
            }
        }

        objListDraggable_ = transform_.FindChild("ScrollView/Draggable").gameObject;
        listDraggableGrid_ = objListDraggable_.GetComponent<UIGrid>();
        
        listScrollView_ = transform_.FindChild("ScrollView").GetComponent<UIScrollView>();

        genreListData_ = new List<EventGenreData>();

        spriteScrollBar_ = transform_.FindChild("ScrollBar").GetComponentsInChildren<UISprite>();

        // The fade child is optional here, but both slide animations use tweenListFade_ without a
        // null check, so those need it present. The fade is left inactive until the slide-in turns
        // it on.
        Transform tweenFadeTransform = transform_.FindChild("Fade");
        if (tweenFadeTransform != null)
        {
            tweenFadeTransform.gameObject.SetActive(true);
            tweenListFade_ = transform_.FindChild("Fade").GetComponent<TweenAlpha>();
            tweenListFade_.AddOnFinished(OnFadeFinish);
            isFadeFinish_ = false;
            tweenFadeTransform.gameObject.SetActive(false);
        }

        isInit_ = true;
    }

    /// <summary>
    /// Calls Initialize itself, so it works with or without a prior Initialize call. It expects
    /// args to hold a Param.UserQuest under "UserQuestData".
    /// </summary>
    public override IEnumerator InitializeParts(Hashtable args)
    {
        Initialize();
        args_ = args;

        //クエストの本情報をリストで保存
        Param.UserQuest userQuest =
            (Param.UserQuest)args_["UserQuestData"];


        //パーツの生成
        objListDraggable_.SetActive(false);
        // Each dungeon gets the prefab whose name matches the master event-category prefab_name.
        // The default prefab is used when there is no category entry or no matching prefab.
        for (int i = 0; i < userQuest.dungeon.Length; i++)
        {
            Param_m_event_category_tip_select mEventCategory =
                MasterData.getEventCategoryTipDataFromDungeonId(userQuest.dungeon[i].dungeon_id);

            GameObject listObj = null;
            bool isColorPrefabLoaded = false;
            if (mEventCategory != null)
            {
                GameObject prefab = objDungeonListTipColorResource_.Find((obj) =>
                {
                    return obj.name == mEventCategory.prefab_name;
                });

                if (prefab != null)
                {
                    listObj = Instantiate(prefab) as GameObject;
                    isColorPrefabLoaded = true;
                }
            }

            if (!isColorPrefabLoaded)
            {
                //カラープレハブがなかったらデフォルトを使う
                listObj = Instantiate(
                    objDungeonListTipDefaultResource_) as GameObject;
            }


            // Removing "(Clone)" keeps the chip's object name equal to its prefab name.
            listObj.name = listObj.name.Replace("(Clone)", string.Empty);
            Utility.setParent(listObj, objListDraggable_.transform, true);
            listObj.transform.localPosition = Vector3.zero;
            listObj.transform.localScale = Vector3.one;
            // Chips are added in the same order as userQuest.dungeon, and the title loop below
            // depends on this, because it reads userQuest.dungeon[i] for genreListData_[i] before
            // the sort.
            genreListData_.Add(CreateEventGenreData(listObj));
        }



        //クエストエリアのタイトル
        for (int i = 0; i < genreListData_.Count; i++)
        {
            //仮で出してあるリストを使ってるかどうか
            if (genreListData_[i].tipRootTrans_.gameObject.activeSelf)
            {
                // Chips that are inactive skip this block and keep dungeonId_ and orderNum_ at 0.
                Param_m_dungeon mDungeon =
                    MasterData.getDungeonData(userQuest.dungeon[i].dungeon_id);
                Debug.Log(mDungeon.name);
                genreListData_[i].titleLabel_.text = mDungeon.name; //クエストエリアの名前を入れる
                genreListData_[i].dungeonId_ = mDungeon.id;
                genreListData_[i].orderNum_ = mDungeon.order_num;
                genreListData_[i].isEventQuestEnable_ = false;
                if (genreListData_[i].timeLimitLabel_ != null)
                {
                    genreListData_[i].timeLimitLabel_.gameObject.SetActive(false);
                }
                if (genreListData_[i].dropUpLabel_ != null)
                {
                    genreListData_[i].dropUpLabel_.gameObject.SetActive(false);
                }
                if (genreListData_[i].TipButtons_ != null
                    && genreListData_[i].TipButtons_.Length > 0)
                {
                    for (int j = 0; j < genreListData_[i].TipButtons_.Length; j++)
                    {
                        // Every button on an active chip starts in the Normal state with its
                        // component disabled. Update later enables and greys out the buttons of
                        // chips without an event.
                        genreListData_[i].TipButtons_[j].SetState(UIButtonColor.State.Normal, true);

                        genreListData_[i].TipButtons_[j].enabled = false;
                    }
                }

                int mostlongSpanEventTime = -1;
                Param.EventData mostlongSpanEventData = null;

                int mostlongSpanDropUpTime = -1;
                Param.EventData mostlongSpanDropUpData = null;

                // For each event that is running, the remaining time is event_end minus the
                // current time. The longest one is kept separately for quest events and for
                // drop-up events, so spans of 300 and 1200 keep the 1200 event.
                HomeInfoData homeData = GetServer_EventInfoMng.GetEventInfoData();
                if (homeData != null)
                {
                    Param.EventData[] eventData = homeData.event_data;

                    if (eventData != null)
                    {
                        foreach (EventData e in eventData)
                        {
                            Param_m_quest mQuest = MasterData.getQuestData(e.event_target_id);

                            // Four quest event types count as event quests. An event whose target
                            // quest is absent from master data is credited to dungeon id 10001.
                            if (e.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Quest_Present
                                || e.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Quest_Spaned
                                || e.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Quest_Guerrilla
                                || e.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Quest_Weekly)
                            {
                                //イベントクエスト
                                if ((mQuest != null && genreListData_[i].dungeonId_ == mQuest.m_dungeon_id)
                                    || (mQuest == null && genreListData_[i].dungeonId_ == 10001)
                                    )
                                {
                                    if (GetServer_EventInfoMng.isinEvent(e))
                                    {
                                        int span = e.event_end - WWWManager.Instance.getNowTime();
                                        //イベント最大の終了時間を検索
                                        if (span > mostlongSpanEventTime)
                                        {
                                            mostlongSpanEventTime = span;
                                            mostlongSpanEventData = e;
                                        }
                                    }
                                }
                            }

                            // Drop-up events count only when their target quest exists in master
                            // data and belongs to this dungeon.
                            if (e.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Quest_Dropup
                                && mQuest != null 
                                && genreListData_[i].dungeonId_ == mQuest.m_dungeon_id)
                            {
                                //ドロップ率UP
                                if (GetServer_EventInfoMng.isinEvent(e))
                                {
                                    int span = e.event_end - WWWManager.Instance.getNowTime();
                                    //イベント最大の終了時間を検索
                                    if (span > mostlongSpanDropUpTime)
                                    {
                                        mostlongSpanDropUpTime = span;
                                        mostlongSpanDropUpData = e;
                                    }
                                }
                            }
                        }
                    }
                }

                //イベントクエストが有効なら残り時間表示を有効にする
                if(mostlongSpanEventTime > 0)
                {
                    if(genreListData_[i].timeLimitLabel_ != null)
                    {
                        genreListData_[i].timeLimitLabel_.gameObject.SetActive(true);
                        DispRestTime(genreListData_[i].timeLimitLabel_, mostlongSpanEventTime);
                    }
                    genreListData_[i].eventDataMostLongSpan_ = mostlongSpanEventData;
                    genreListData_[i].isEventQuestEnable_ = true;
                }

                if (mostlongSpanDropUpTime > 0)
                {
                    if (genreListData_[i].dropUpLabel_ != null 
                        && mostlongSpanDropUpData != null)
                    {
                        genreListData_[i].dropUpLabel_.gameObject.SetActive(true);
                        genreListData_[i].eventDataDropUpLongSpan_ = mostlongSpanDropUpData;

                        // event_value is added to 100 and scaled by 0.01, then rounded. For
                        // example, an event_value of 100 gives 2.0 and shows "2".
                        float dropUpRate =
                            (100f + genreListData_[i].eventDataDropUpLongSpan_.event_value) * 0.01f;
                        genreListData_[i].dropUpLabel_.text =
                            TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(2800),1, Mathf.RoundToInt(dropUpRate).ToString());
                    }
                }
            }
        }


        //表示順で並び替え
        genreListData_.Sort(new Comparison<EventGenreData>((a, b) =>
        {
            // Sorts by orderNum_ in descending order, so orders 1, 3, 2 become 3, 2, 1. The
            // animations index this sorted list.
            return b.orderNum_ - a.orderNum_;
        }));

        // The slide-out starts with index 0 and starts the last index last. That last entry's
        // finish sets isTweenSlideOutAllFinish_. With an empty list no callback is added.
        if (genreListData_.Count > 0)
        {
            genreListData_[genreListData_.Count - 1].SlideOutTweenPosition.AddOnFinished(OnTweenSlideOutFinish);
        }
        foreach(EventGenreData list in genreListData_)
        {
            Utility.setupButtonWithArgument(list.tipRootTrans_.gameObject, true,
                eButtonTrigger.Click, this);
        }

        // The slide animations use this count, not the list length.
        drawQuestListNum_ = genreListData_.Count;

        //入力可能になるまで待機
        while (!Input.enable)
        {
            // Waits until input is enabled again before InitializeParts finishes.
            yield return 0;
        }
    }

    /// <summary>
    /// パーツの終了処理を行います
    /// </summary>
    public override void FinalizeParts()
    {
        // With no list, or an empty one, there is nothing to destroy.
        if (genreListData_ == null || genreListData_.Count == 0)
        {
            return;
        }

        for (int i = 0; i < genreListData_.Count; i++)
        {
            if (genreListData_[i].tipRootTrans_ != null)
            {
                Destroy(genreListData_[i].tipRootTrans_.gameObject);
            }
        }
        genreListData_.Clear();
    }

    public IEnumerator SettingEventCategoryData()
    {
        // args_ is set only by InitializeParts, so that method must run first.
        Param.UserQuest userQuest =
            (Param.UserQuest)args_["UserQuestData"];

        //クエストエリアIDが1以上の場合、クエストエリア表示ではないのでアウト
        if (userQuest == null || userQuest.area_id != 1)
        {
            yield break;
        }

        // The refresh coroutine runs on its own alongside the slide-in, and only the slide-in is
        // awaited.
        StartCoroutine(updateQuestEvent());


        //出現演出
        yield return StartCoroutine(
            StartEventCategoryListSlideInAnimation());

    }
    private void OnFadeFinish()
    {
        isFadeFinish_ = true;
    }
    private void OnTweenSlideOutFinish()
    {
        isTweenSlideOutAllFinish_ = true;
    }

    IEnumerator StartEventCategoryListSlideInAnimation()
    {
        // Input is blocked for the whole entrance. It is re-enabled only after the last chip
        // starts plus a 0.2 second pause.
        Input.enable = false;

        //スクロールバーを一旦非表示に
        for (int i = 0; i < spriteScrollBar_.Length; i++)
        {
            spriteScrollBar_[i].enabled = false;
        }

        isFadeFinish_ = false;
        tweenListFade_.gameObject.SetActive(true);
        tweenListFade_.PlayForward();
        // Resetting and playing again makes the fade start from its first frame, even if it last
        // ran in reverse.
        tweenListFade_.ResetToBeginning();
        tweenListFade_.PlayForward();

        while (!isFadeFinish_)
        {
            yield return null;
        }

        // Stacks the chips upward by grid cell height, with the last index at the top. For 3 chips
        // and cellHeight 100, indices 0, 1 and 2 get y values of -200, -100 and 0.
        float cellHeight = listDraggableGrid_.cellHeight;

        Vector3 reposition = new Vector3(0, 0, 0);
        for (int i = 0; i < drawQuestListNum_; i++)
        {
            reposition.y = -cellHeight * (drawQuestListNum_ - 1 - i);

            genreListData_[i].tipRootTrans_.transform.localPosition = reposition;
        }



        //初期位置の設定
        for (int i = 0; i < drawQuestListNum_; i++)
        {
            Transform rootTrans = genreListData_[i].tipRootTrans_.transform;

            // パーツが出現する方向のローカル座標にする
            genreListData_[i].SlideInTweenPosition.to = new Vector3(
                genreListData_[i].SlideInTweenPosition.to.x,
                rootTrans.localPosition.y, 0.0f);

            genreListData_[i].SlideInTweenPosition.from = new Vector3(
                genreListData_[i].SlideInTweenPosition.from.x,
                rootTrans.localPosition.y, 0.0f);

            // Starting at the tween's from alpha keeps a chip from showing at full opacity before
            // its turn in the stagger.
            genreListData_[i].widgetRoot_.alpha =
                genreListData_[i].SlideInTweenAlpha.from;

            genreListData_[i].tipRootTrans_.gameObject.SetActive(true);
        }

        objListDraggable_.SetActive(true);
        // Resets the scroll view after the draggable content is turned on.
        listScrollView_.ResetPosition();


        //リストの番号の大きい順にスライドアニメーション
        for (int i = drawQuestListNum_ - 1; i > -1; --i)
        {
            genreListData_[i].SlideInTweenAlpha.enabled = true;
            genreListData_[i].SlideInTweenPosition.enabled = true;

            genreListData_[i].SlideInTweenPosition.worldSpace = false;

            genreListData_[i].SlideInTweenAlpha.ResetToBeginning();
            genreListData_[i].SlideInTweenPosition.ResetToBeginning();


            genreListData_[i].SlideInTweenAlpha.PlayForward();
            genreListData_[i].SlideInTweenPosition.PlayForward();

            yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
        }

        yield return new WaitForSeconds(0.2f);
        //スクロールバーを表示
        for (int i = 0; i < spriteScrollBar_.Length; i++)
        {
            spriteScrollBar_[i].enabled = true;
        }

        Input.enable = true;
    }


    IEnumerator StartEventCategoryListSlideOutAnimation()
    {
        Input.enable = false;

        //スクロールバーを一旦非表示に
        for (int i = 0; i < spriteScrollBar_.Length; i++)
        {
            spriteScrollBar_[i].enabled = false;
        }

        // As in the slide-in, each slide-out tween keeps its prefab x values but takes the chip's
        // current y.
        for (int i = 0; i < drawQuestListNum_; i++)
        {
            Transform rootTrans = genreListData_[i].tipRootTrans_.transform;

            // パーツが出現する方向のローカル座標にする
            genreListData_[i].SlideOutTweenPosition.to = new Vector3(
                genreListData_[i].SlideOutTweenPosition.to.x,
                rootTrans.localPosition.y, 0.0f);

            genreListData_[i].SlideOutTweenPosition.from = new Vector3(
                genreListData_[i].SlideOutTweenPosition.from.x,
                rootTrans.localPosition.y, 0.0f);
        }

        // With no entries no tween sets the flag, so it starts set.
        isTweenSlideOutAllFinish_ = drawQuestListNum_ <= 0;

        //リストの番号の小さい順にスライドアニメーション
        for (int i = 0; i < drawQuestListNum_; ++i)
        {
            // Starts the chips from index 0 upward with the same 0.0375 second stagger, so the
            // last index starts last.
            genreListData_[i].SlideOutTweenPosition.worldSpace = false;
            genreListData_[i].SlideOutTweenAlpha.enabled = true;
            genreListData_[i].SlideOutTweenAlpha.ResetToBeginning();
            genreListData_[i].SlideOutTweenAlpha.PlayForward();

            genreListData_[i].SlideOutTweenPosition.enabled = true;
            genreListData_[i].SlideOutTweenPosition.ResetToBeginning();
            genreListData_[i].SlideOutTweenPosition.PlayForward();

            yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
        }

        isFadeFinish_ = false;
        // The fade plays in reverse while the chips are still sliding out. Both the fade and the
        // last chip's finish are awaited.
        tweenListFade_.PlayReverse();

        //トゥイーンが終わるまで待つ
        while (!isFadeFinish_)
        {
            yield return null;
        }

        //トゥイーンが終わるまで待つ
        while (!isTweenSlideOutAllFinish_)
        {
            yield return null;
        }

        // Input comes back only when the fade and the last chip's slide-out have both finished.
        Input.enable = true;
    }

    public IEnumerator UnsettingEventCategoryData()
    {
        yield return StartCoroutine(
            StartEventCategoryListSlideOutAnimation());

        StopCoroutine(updateQuestEvent());

        // Deactivating the GameObject also halts every coroutine running on this component,
        // including the refresh loop.
        gameObject.SetActive(false);
    }

    IEnumerator updateQuestEvent()
    {
        // Polls once a second until Initialize has run.
        while (!isInit_)
        {
            yield return new WaitForSeconds(1f);
        }

        if (args_ == null)
        {
            yield break;
        }

        //クエストの本情報をリストで保存
        Param.UserQuest quests =
            args_["UserQuestData"] as Param.UserQuest;

        //クエストエリアIDが1以上の場合、クエストエリア表示ではないのでアウト
        if (quests == null || quests.area_id != 1)
        {
            yield break;
        }
        // Runs every second until the coroutine is stopped. It handles only chips that are still
        // flagged as event quests.
        while (true)
        {
            for (int i = 0; i < genreListData_.Count; i++)
            {
                if (!genreListData_[i].isEventQuestEnable_)
                    continue;

                // When the drop-up event is missing or over, its label is hidden even while the
                // main event runs.
                if (genreListData_[i].eventDataDropUpLongSpan_ == null
                    || !GetServer_EventInfoMng.isinEvent(genreListData_[i].eventDataDropUpLongSpan_))
                {
                    if (genreListData_[i].dropUpLabel_ != null
                        && genreListData_[i].dropUpLabel_.gameObject.activeSelf)
                    {
                        //無効にする
                        genreListData_[i].dropUpLabel_.gameObject.SetActive(false);
                    }
                }
                // The chip loses its event flag only when both the main event and the drop-up
                // event have ended. Both labels are then hidden, and later passes skip the chip.
                if (genreListData_[i].eventDataMostLongSpan_ == null
                    || !GetServer_EventInfoMng.isinEvent(genreListData_[i].eventDataMostLongSpan_))
                {
                    if (genreListData_[i].eventDataDropUpLongSpan_ == null
                    || !GetServer_EventInfoMng.isinEvent(genreListData_[i].eventDataDropUpLongSpan_))
                    {
                        if (genreListData_[i].timeLimitLabel_ != null 
                            && genreListData_[i].timeLimitLabel_.gameObject.activeSelf)
                        {
                            //無効にする
                            genreListData_[i].timeLimitLabel_.gameObject.SetActive(false);
                        }
                        if (genreListData_[i].dropUpLabel_ != null
                            && genreListData_[i].dropUpLabel_.gameObject.activeSelf)
                        {
                            genreListData_[i].dropUpLabel_.gameObject.SetActive(false);
                        }

                        genreListData_[i].isEventQuestEnable_ = false;

                        continue;
                    }
                }

                // The countdown always uses the main event's end time. eventDataMostLongSpan_ is
                // set whenever the flag is true.
                int restTime =
                    genreListData_[i].eventDataMostLongSpan_.event_end - WWWManager.Instance.getNowTime();

                DispRestTime(genreListData_[i].timeLimitLabel_, restTime);
            }


            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Runs every frame. For each active chip without an event quest, it enables its buttons and
    /// puts them in the Disabled state.
    /// </summary>
    void Update()
    {
        if (!isInit_ || genreListData_ == null || genreListData_.Count < 1)
        {
            return;
        }
        foreach (EventGenreData g in genreListData_)
        {
            if (g.tipRootTrans_.gameObject.activeSelf)
            {
                if (!g.isEventQuestEnable_)
                {
                    for (int i = 0; i < g.TipButtons_.Length; i++)
                    {
                        g.TipButtons_[i].enabled = true;
                        g.TipButtons_[i].SetState(UIButtonColor.State.Disabled, false);
                    }
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// クリックされた対象物の名前を再取得して飛ばす
    /// </summary>
    /// <param name="arg"></param>
    public void MyOnClick(UnityEngine.Object arg)
    {
        // Finds the entry whose chip object is the clicked object. A null argument, or an object
        // with no matching chip, reports nothing.
        int useIndex = -1;
        if(arg != null)
        {
            for(int i = 0; i < genreListData_.Count; i++)
            {
                if(genreListData_[i].tipRootTrans_.gameObject == arg)
                {
                    useIndex = i;
                    break;
                }
            }
        }

        if (useIndex > -1 && buttonCB_GenreChoice != null)
        {
            buttonCB_GenreChoice(genreListData_[useIndex].dungeonId_, genreListData_[useIndex].isEventQuestEnable_);
        }
    }

    /// <summary>
    /// Divides restTime by 60 and, if the result is below 60, shows message 2801. Otherwise it
    /// divides by 60 again and shows message 2802 below 24, and otherwise divides by 24 and shows
    /// message 2803. Each value is rounded up. For example, 150 gives 2.5 and shows "3" with 2801;
    /// 7200 gives 120, then 2, and shows "2" with 2802; 100000 gives 1666.7, then 27.8, then 1.16,
    /// and shows "2" with 2803.
    /// </summary>
    private void DispRestTime(UILabel dispLabel,int restTime)
    {
        if (dispLabel == null)
        {
            return;
        }

        //表示時間更新
        float restMinute = restTime;

        float restHour = restMinute / 60f;
        if (restHour < 60f)
        {
            dispLabel.text =
                TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(2801),1,
                ((int)Mathf.Ceil(restHour)).ToString());
            return;
        }

        float restDay = restHour / 60f;
        if (restDay < 24f)
        {
            dispLabel.text =
                TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(2802),1,
                ((int)Mathf.Ceil(restDay)).ToString());
            return;
        }

        float restWeek = restDay / 24f;

        dispLabel.text =
            TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(2803),1,
    ((int)Mathf.Ceil(restWeek)).ToString());
    }

}
