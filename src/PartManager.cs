/*
 * Runs the game's parts (title, battle, scenario and so on) one at a time. Start sets up plugins,
 * the version, a shared loading panel and the tutorial and error windows, then runs the first
 * transition. Each transition fades out and tears down the old part through its OnDestroyCB,
 * optionally downloads resources, frees unused assets, creates the next part by component name,
 * waits for its setup, and fades in. execPart stays null for the whole transition, and
 * requestTransition uses that to drop requests. Background music is saved on application pause and
 * replayed on resume.
 */
using System.Collections;
using UnityEngine;

public class PartManager : MonoBehaviour
{
    /// <summary>
    /// The component for a part is found by the name "Part_" + value, so each value needs a
    /// PartBase subclass of exactly that name.
    /// </summary>
    public enum ePart
    {
        Start,
        Title,
        Battle,
        Scenario,
        Menu,
        ResourceDL,
        Opening
    };

    [SerializeField]
    private ePart startPart;                   // パート開始時に最初に読み込まれるパート

    [SerializeField]
    private FadeMng.eType startFadeType;
    [SerializeField]
    private System.Collections.Generic.List<Argument> startArgs;
    /// <summary>
    /// Holds the old part while it is torn down, then the new part while it sets up. If a
    /// transition is cut off, the next one tears down whatever this still holds.
    /// </summary>
    private PartBase changePart = null;
    /// <summary>
    /// Stays true while the old part's OnDestroyCB runs. If ForceTransit stops that coroutine
    /// midway, the next transition sees true, skips the fade-out and the callback, and clears the
    /// flag before destroying the part.
    /// </summary>
    private bool atOnDestroyCB = false;

    [System.Serializable]
    struct Argument 
    {
        public string key;
        public string value;
    }

    /// <summary>
    /// eBgm.Max means no track was playing at pause, so there is nothing to resume.
    /// </summary>
    private eBgm replayBgmNum = eBgm.Max;
    private float replayBgmTime;
    private bool replayBgmLoop;

    public Transform uiParent;              // UIの親。 各パートから参照されうるので、ここで記述しています
    [SerializeField]
    private FadeMng fade;
    [SerializeField]
    private FadeMng.eType DefaultFadeType;

    private GameObject loading_;
    private GameObject connecting_msg_;
    private bool isSuspend_ = false;

    AndroidJavaObject artLtv_;

    /// <summary>
    /// Null from the start of a transition until its final step, and also before the first part
    /// exists.
    /// </summary>
    public PartBase execPart
    {
        get;
        private set;
    }

    public ePart currentPart
    {
        get;
        private set;
    }

    public ePart prevPart
    {
        get;
        private set;
    }
   
    public bool is_in_transitioning
    {
        get;
        private set;
    }

    public bool isSuspend
    {
        get { return isSuspend_; }   
    }

    /// <summary>
    /// The price travels as a string under the "_price" key of the extra data.
    /// </summary>
    public void sendArtLtv(int id, int price)
    {
        Debug.Log("sendArtLtv:" + id);
        System.Collections.Generic.Dictionary<string, string> extra_dic = new System.Collections.Generic.Dictionary<string, string>();
        extra_dic["_price"] = "" + price;
        ArtWrapper.sendLtv(id, null, null, extra_dic);
    }

    void Start()
    {
		AppStartRoutine ();
    }

	/// <summary>
	/// The loading panel and windows are created before the first transition starts, because
	/// transition can show loading_ and parts may use the windows during setup.
	/// </summary>
	private void AppStartRoutine()
	{
        // imediate updateを呼んで描画位置を再計算する
        Screen.SetResolution(Screen.width, Screen.height, false);

		ArtWrapper.sendConversionWithStartPage ("cranemon://");
		ArtWrapper.sendLtv (1351);

        // NOAH初期化
        StartCoroutine(NoahStartUp());

        UtilityPlugin.initialize();
        if (UtilityPlugin.isRogueDevice())
        {
            WWWManager.is_root = "::isRoot";
        }

        // Communication.cs の countEnabledSocket を 0に初期化
		Input.resetCount();

		// FPS30からFPS60に変更
		Application.targetFrameRate = 60;
        
        NativePlugin.initPayment(string.Empty);

        TextAsset txtVersion = Resources.Load("ParameterLocal/version", typeof(TextAsset)) as TextAsset;
        WWWManager.appVersion = txtVersion.text;

        // メッセージ表示用テキストファイルを読み込む
        TextMessage.Instance.load();

        loading_ = Instantiate(Resources.Load("Prefabs/GUI/Menu/Panel_Loading")) as GameObject;
        Utility.setParent(loading_, uiParent, true);

        // The connecting text is a child of the loading panel, so showLoadingIcon can hide the
        // text while the panel stays visible.
        connecting_msg_ = loading_.transform.FindChild("Locator/Font").gameObject;
        loading_.SetActive(false);

        // チュートリアルUI生成
        GameObject tutorial = new GameObject("Tutorial");
        Tutorial tutoraial = tutorial.AddComponent<Tutorial>();
        tutoraial.initialize(uiParent);

        // 通信エラー用EventWindow生成
        GameObject comErrorWindow = new GameObject("CommErrorWindow");
        CommErrorWindow comErrorWnd = comErrorWindow.AddComponent<CommErrorWindow>();
        comErrorWnd.initialize(uiParent, this);

        GameObject closedFuncWindow = new GameObject("ClosedFuncWindow");
        ClosedFuncWindow closedFuncWindowMng = closedFuncWindow.AddComponent<ClosedFuncWindow>();
        closedFuncWindowMng.initialize(uiParent);


        // Inspector arguments come first. FadeColor is then set to white, replacing any entry with
        // that key, so the first fade-in uses white.
        Hashtable setupArgs = new Hashtable();
        if (startArgs != null && 0 < startArgs.Count)
        {
            foreach (Argument args in startArgs)
            {
                setupArgs.Add(args.key, args.value);
            }
        }
        setupArgs["FadeColor"] = Color.white;
        // At this point execPart and changePart are null, so the first transition skips the
        // fade-out and teardown. Until it finishes, requestTransition ignores calls.
        StartCoroutine(transition(startPart, setupArgs, startFadeType, false));
	}
        
    /// <summary>
    /// Waits half a second, then polls each frame until the resume connect has ended before
    /// starting the Noah connect-and-commit.
    /// </summary>
    IEnumerator NoahStartUp()
    {
        yield return new WaitForSeconds(0.5f);

        while (!NoahHandler.Instance.IsResumeConnectAndCommitEnded) { yield return null; }
        yield return StartCoroutine(NoahHandler.Instance.NoahConnectAndCommit());
    }


    void Update()
    {
    }

    public void showLoadingIcon(bool bShow, bool bConnecting = true)
    {
        loading_.SetActive(bShow);
        connecting_msg_.SetActive(bConnecting);
    }

    /// <summary>
    /// パート遷移リクエスト
    /// </summary>
    /// <param name="nextPart">遷移先のパート</param>
    public void requestTransition(ePart nextPart, Hashtable args)
    {
        requestTransition(nextPart, args, DefaultFadeType, false);
    }

    public void requestTransition(ePart nextPart, Hashtable args, bool bLoadIcon)
    {
        requestTransition(nextPart, args, DefaultFadeType, bLoadIcon);
    }

    /// <summary>
    /// A null execPart covers both startup and any transition in progress, so overlapping requests
    /// are dropped. ForceTransit goes around this check.
    /// </summary>
    public void requestTransition(ePart nextPart, Hashtable args, FadeMng.eType fadeType, bool bLoadIcon = false)
    {
        if(execPart == null)
        {
            // パートが切り替え中ならリクエストを無視
            return;
        }
        StartCoroutine(transition(nextPart, args, fadeType, bLoadIcon));
    }

    /// <summary>
    /// Order matters: input is locked, the old part fades out and is destroyed, resources are
    /// freed, the new part is built and set up, then it fades in. execPart is set only at the end.
    /// </summary>
    private IEnumerator transition(ePart nextPart, Hashtable args, FadeMng.eType fadeType, bool bLoadIcon)
    {
        is_in_transitioning = true;
        if (args == null)
        {
            args = new Hashtable();
        }

        // When execPart is already null, as at startup or after ForceTransit cut off a transition,
        // changePart keeps its old value and that object is torn down below.
        if (execPart != null)
        {
            changePart = execPart;
        }
        execPart = null;

        // Only the presence of the NonStopBGM key counts. Its value is never read.
        if (!args.ContainsKey("NonStopBGM") && Sound.Instance != null)
            Sound.Instance.stopBgm(true, 0.5f);

        // Input stays off for the whole transition and is turned back on only at the final step.
        Input.enable = false;

        // 現パートをフェードアウト
        if (changePart != null && !atOnDestroyCB)
        {
            fade.setActive(fadeType, true);
            if (args.ContainsKey("FadeColor"))
            {
                fade.getFade(fadeType).setColor((Color)args["FadeColor"]);
            }
            yield return StartCoroutine(fade.startFadeOut(fadeType));
        }

        yield return null;

        if (bLoadIcon)
        {
            loading_.SetActive(true);
        }

        if (changePart != null)
        {
            if (!atOnDestroyCB)
            {
                atOnDestroyCB = true;
                // The old part can return a replacement table through the callback. From here on,
                // that table drives the ResourceDL check, the new part's setup and the fade
                // colour.
                yield return StartCoroutine(changePart.OnDestroyCB(args, (Hashtable ret) => { args = ret; }));
            }
            atOnDestroyCB = false;

            // チュートリアル終了時に登録しているイベントをサーバー送信
            if (LocalSaveData.Instance.GetUpdateTutorialId() >= 0)
            {
                Param_m_tutorial mTutorial = MasterData.getTutorialData(LocalSaveData.Instance.GetUpdateTutorialId());
                if (mTutorial != null)
                {
                    yield return Tutorial.Instance.StartCoroutine(NetworkUtility.PostTutorialStep(mTutorial.bit_flag, false));
                }
                LocalSaveData.Instance.UpdateTutorialPlayed(-1);
            }

            // The old part's object is destroyed only after its callback and the tutorial post
            // have finished. The extra frame lets the destruction take effect before unloading.
            Destroy(changePart.gameObject);
            changePart = null;
            yield return null;
        }

        // リソースの更新
        if (args.ContainsKey("ResourceDL"))
        {
            if (bLoadIcon)
            {
                loading_.SetActive(true);
            }
            yield return StartCoroutine(ResourceManager.Instance.downloadAll());
            yield return StartCoroutine(ResourceManager.Instance.loadParameter());
            yield return StartCoroutine(SettingData.load());
        }

        // リソースのアンロード
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();

        // 次パートの読み込み
        prevPart = currentPart;
        currentPart = nextPart;

        // A Noah GUID is set from the user's auid only while none is set yet, and only when user
        // data exists.
        if(NoahHandler.Instance != null && string.IsNullOrEmpty(NoahHandler.Instance.NoahGUID))
        {
            Param.UserData userData = GetServer_UserDataMng.GetUserData();
            if (userData != null)
            {
                NoahHandler.Instance.NoahSetGUID(userData.auid.ToString());
            }
        }

        string part_name = "Part_" + nextPart.ToString();
        GameObject part_obj = new GameObject(part_name);
        // The type is looked up by its string name. The cast yields null if the component is not a
        // PartBase.
        PartBase newPart = part_obj.AddComponent(part_name) as PartBase;
        newPart.init(this);
        // From here on, an interrupted transition will tear down this half-built part.
        changePart = newPart;

        yield return StartCoroutine(newPart.setup(args));
        yield return null;

        if (bLoadIcon)
        {
            loading_.SetActive(false);
        }

        // 次パートをフェードイン
        fade.setActive(fadeType, true);
        // The fade colour from args is used for the fade-in. Afterwards the fade is reset to black
        // and the key is removed, so a reused table does not tint later fades.
        if (args.ContainsKey("FadeColor"))
        {
            fade.getFade(fadeType).setColor((Color)args["FadeColor"]);
        }
        yield return StartCoroutine(fade.startFadeIn(fadeType));
        if (args.ContainsKey("FadeColor"))
        {
            fade.getFade(fadeType).setColor(Color.black);
            args.Remove("FadeColor");
        }
        fade.setActive(fadeType, false);

        // 切り替え完了
        execPart = newPart;
        changePart = null;
        Input.enable = true;
        is_in_transitioning = false;
    }

    /// <summary>
    /// Works from execPart being null, so it also reports true before the first part exists, when
    /// is_in_transitioning is still false.
    /// </summary>
    public bool isTransitioning()
    {
        return (execPart == null);
    }

    /// <summary>
    /// Photon is disconnected on both pause and resume whenever it is connected.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        isSuspend_ = pauseStatus;
        replayBgm(pauseStatus);

        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }
    }

    /// <summary>
    /// On pause, the current track, its play time and its loop flag are saved and the music is
    /// stopped. On resume, that track is played again from the saved time. Example: a track paused
    /// at 42.5 s restarts and seeks to 42.5 s.
    /// </summary>
    private void replayBgm(bool pauseStatus)
    {
        if(Sound.Instance == null)
            return;

        if(pauseStatus)
        {
            if(Sound.Instance.isPlayingBgm())
            {           
               replayBgmNum  = Sound.Instance.currentBgm;
               replayBgmTime = Sound.Instance.timeBgm();
               replayBgmLoop = Sound.Instance.isBgmLoop();
               Sound.Instance.stopBgm(false, 0.5f);
            }
            else
            {
               replayBgmNum = eBgm.Max;
            }
        }
        else
        {
            if(replayBgmNum != eBgm.Max)
            {
                Sound.Instance.playBgm(replayBgmNum, replayBgmLoop, 0.0f, 1.0f);
                Sound.Instance.setBGMTime(replayBgmTime);
            }
        }
    }
    /// <summary>
    /// パート遷移を強制的に行う
    /// 主に通信復帰失敗時に使用を想定
    /// </summary>
    /// <param name="nextPart">次のパート</param>
    /// <param name="args">遷移先パートへの引数</param>
    public void ForceTransit(ePart nextPart, Hashtable args = null)
    {
        StopAllCoroutines();
        var blockObj = fade.getFade(FadeMng.eType.BattleStart);
        blockObj.gameObject.SetActive(false);
        showLoadingIcon(false);
        StartCoroutine(transition(nextPart, args, FadeMng.eType.AllMask, false));
    }
}
