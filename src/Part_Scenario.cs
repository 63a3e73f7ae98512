/*
 * Plays a scripted scene from a JSON list of command records. setup loads the named scenario file,
 * builds the scenario UI panel, and runs every record before the first WaitFadeIn, awaiting each
 * one. execute then continues from the shared dataIndex_. Each record's command enum name is used
 * as the name of a coroutine method in this class: commands whose name starts with "Wait" are
 * awaited, and all others are started without waiting. Every command coroutine reads the shared
 * currentData_, which the loop overwrites as it moves on. When the list ends, or the skip button
 * is pressed, TransitNextPart hands args_ on to the next part.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// シナリオパート.
/// </summary>
public class Part_Scenario : PartBase
{
    public override IEnumerator setup(Hashtable args)
    {
        args_ = args;

        // シナリオデータを取得
        string scenarioName = string.Empty;
        // When the key is missing, scenarioName stays empty and the first load path is just the
        // folder.
        if (args.ContainsKey("ScenarioName")) scenarioName = (string)args["ScenarioName"];

        textMsg_ = TextMessage.Instance;
        Param.UserData userData = GetServer_UserDataMng.GetUserData();
        if (userData != null)
            playerName_ = userData.name;
        else
            playerName_ = "Player";

        string jsonText = string.Empty;
        string path = "_Outside/Text/Parameter/Scenario/";
        yield return Loader.Instance.load<TextResource>(path + scenarioName, delegate (TextResource t) { jsonText = t.text; });
        // If the first load left the text null or empty, a fixed fallback scenario file is loaded
        // instead.
        if (string.IsNullOrEmpty(jsonText))
            yield return Loader.Instance.load<TextResource>(path + "scenario_00111", delegate (TextResource t) { jsonText = t.text; });

        // Fills scenarioData_, the ordered command records that both setup and execute step
        // through.
        JsonParamBase.parce_basic(out scenarioData_, jsonText, scenarioName);

        // UI生成
        GameObject ui = Instantiate(Resources.Load("Prefabs/GUI/Scenario/Panel_scenario_common")) as GameObject;
        // Unity appends "(Clone)" to instantiated names. Removing it leaves the prefab name, which
        // is the name the OnClick_Panel_scenario_common handler carries.
        ui.name = ui.name.Replace("(Clone)", string.Empty);
        uiTransform_ = ui.transform;
        Utility.setParent(ui, uiRoot.transform, true);
        Utility.setupButton(ui, true, eButtonTrigger.Click, this);

        // ノード位置が逆なので、ここで
        int depthOffset = 1500;
        // Inactive children are included (true), so widgets shown later also get the 1500 depth
        // offset.
        UIWidget[] widgets = ui.GetComponentsInChildren<UIWidget>(true);
        foreach (UIWidget widget in widgets)
        {
            widget.depth += depthOffset;
        }

        // 上下の枠
        frames_[ePosition.Bottom] = uiTransform_.Find("bottom").gameObject;
        frames_[ePosition.Top] = uiTransform_.Find("top").gameObject;
        // The frames stay hidden until WaitFadeIn activates them and plays their tweens.
        foreach (GameObject frame in frames_) frame.SetActive(false);

        // ふきだし
        balloons_[ePosition.Bottom] = uiTransform_.Find("balloon_bottom").gameObject.AddComponent<ScenarioBalloon>();
        balloons_[ePosition.Top] = uiTransform_.Find("balloon_top").gameObject.AddComponent<ScenarioBalloon>();
        // The balloons stay hidden until SpeakCharacter opens one. WaitTap hides them again.
        foreach (ScenarioBalloon balloon in balloons_) balloon.gameObject.SetActive(false);

        filter_ = uiTransform_.Find("filter").GetComponent<UISprite>();
        // The filter starts fully transparent. SetLayer later gives it a colour.
        filter_.color = Color.clear;

        text_ = uiTransform_.Find("message_label").GetComponent<UILabel>();
        text_.effectColor = Color.black;
        // The label stays disabled until a SetText record arrives with a message number of 0 or
        // more.
        text_.enabled = false;

        fade_ = uiTransform_.Find("fade").gameObject.AddComponent<ScenarioFade>();
        StartCoroutine(fade_.startFade(0f, 0f, 0f));

        // The skip button is kept hidden until WaitFadeIn has finished the frame tween.
        Skip_Button_ = uiTransform_.Find("Skip_Button").gameObject;
        Skip_Button_.SetActive(false);

        int i = 0;
        while (i < EFFECT_NUM)
        {
            // Loads emotional_icon_01 through emotional_icon_10 in order, so list index i holds
            // icon i+1. DisplayEffect maps effect 3 to index 2, which is emotional_icon_03.
            effectObjectList_.Add(Resources.Load("Prefabs/GUI/Scenario/emotional_icon_" + (i + 1).ToString("D2")) as Object);
            i++;
        }

        // シナリオ実行前に必用なパラメータを設置しておく
        for (dataIndex_ = 0; dataIndex_ < scenarioData_.Length; dataIndex_++)
        {
            currentData_ = scenarioData_[dataIndex_];
            // Records before the first WaitFadeIn are awaited one at a time, even those execute
            // would start without waiting. On break, dataIndex_ still points at the WaitFadeIn
            // record, so execute runs it first. With no WaitFadeIn at all, every record runs here,
            // and execute goes straight to TransitNextPart.
            if (currentData_.command != (int)eScenarioCommand.WaitFadeIn)
            {
                yield return StartCoroutine(executeCommand(true));
            }
            else
            {
                break;
            }
        }

        // シナリオ実行
        StartCoroutine(execute());
    }

    void OnClick_Panel_scenario_common()
    {
        // Polled by WaitTap, which clears the flag when it starts, so only clicks made after that
        // count.
        bClickScreen = true;
    }

    void OnClick_Skip_Button()
    {
        // Stops execute and every command coroutine started on this component, including the fades
        // it started, so no further record runs after skipping.
        StopAllCoroutines();

        Sound.Instance.stopSe();
        Sound.Instance.playSe(eSe.c_se1);
        TransitNextPart();
    }

    public override IEnumerator OnDestroyCB(Hashtable args, System.Action<Hashtable> action)
    {
        // Only characters still in the dictionary get uninitialize. Entries replaced by
        // CreateEnemy or CreateImage were destroyed when they were replaced.
        foreach (ScenarioCharacter character in characters_.Values)
        {
            character.uninitialize();
        }

        action(args);
        yield break;
    }

    /// <summary>
    /// シナリオ実行の並列化とシナリオ終了処理.
    /// </summary>
    /// <returns>The execute.</returns>
    private IEnumerator execute()
    {
        while (dataIndex_ < scenarioData_.Length)
        {
            currentData_ = scenarioData_[dataIndex_];
            // The prefix test covers WaitFadeIn, WaitTap and WaitTime. For CreateCharacter,
            // SpeakCharacter, WaitTap, the first two start in the same frame and the loop then
            // blocks until the tap.
            if (((eScenarioCommand)currentData_.command).ToString().StartsWith("Wait"))
            {
                yield return StartCoroutine(executeCommand(true));
            }
            else
            {
                // Not awaited: the index advances in the same frame. A command must read
                // currentData_ before its first yield, or it will see a later record.
                StartCoroutine(executeCommand(false));
            }

            dataIndex_++;
        }

        // Reached once the last record has been dispatched.
        TransitNextPart();

    }

    /// <summary>
    /// 1シナリオ実行.
    /// </summary>
    /// <returns>The execute.</returns>
    /// <param name="bWait">コマンド終了までウエイトさせるか</param>
    private IEnumerator executeCommand(bool bWait)
    {
        eScenarioCommand command = (eScenarioCommand)currentData_.command;

        if (bWait)
        {
            // Dispatches by method name, so each eScenarioCommand member must exactly match a
            // coroutine method here. Renaming either side breaks dispatch.
            yield return StartCoroutine(command.ToString());
        }
        else
        {
            // ウエイト無し
            StartCoroutine(command.ToString());
        }
        yield break;
    }

    private void TransitNextPart()
    {
        // Battle is the default when args_ has no NextPart.
        PartManager.ePart partNext = PartManager.ePart.Battle;
        Debug.Log(args_["NextPart"]);
        if (args_.ContainsKey("NextPart"))
        {
            partNext = (PartManager.ePart)(int)args_["NextPart"];
        }

        if (partNext == PartManager.ePart.Battle)
        {
            // Battle receives the unchanged args_ and the BattleStart fade.
            partManager.requestTransition(partNext, args_, FadeMng.eType.BattleStart);
        }
        else if (partNext == PartManager.ePart.Opening)
        {
            // Opening receives no arguments.
            partManager.requestTransition(partNext, null, FadeMng.eType.OPMask, false);
        }
        else
        {
            if (!args_.ContainsKey("NextMenu"))
            {
                // Any other part gets NextMenu set to Result, unless the caller already supplied
                // one.
                args_["NextMenu"] = MenuManager.eMenuType.Result;
            }
            partManager.requestTransition(partNext, args_, FadeMng.eType.AllMask, true);
        }
    }

    /// <summary>
    /// BGを生成する.
    /// </summary>
    /// <returns>The effect.</returns>
    private IEnumerator CreateBG()
    {
        int bgNumber = Mathf.RoundToInt(currentData_.array_args[0]);
        // Rounds the first argument and pads it to two digits, so 3.0 loads Area_03.
        string parh = string.Format("_Outside/AssetBundle/Battle_BG/Area_{0:D2}", bgNumber);
        yield return Loader.Instance.load<GameObject>(parh, delegate (GameObject obj) { bgObj_ = obj; });
        // The loaded prefab reference is replaced by its instance, which becomes the object that
        // ShakeBG and ScalingBG act on.
        bgObj_ = Instantiate(bgObj_) as GameObject;
        Utility.setParent(bgObj_, modelRoot.transform, true);
        yield return null;

        // baseFov_ is the field of view that ScalingBG treats as scale 1.0.
        baseFov_ = Camera.main.fieldOfView;
    }

    /// <summary>
    /// UIのフェードイン待ち.
    /// </summary>
    /// <returns>The fade in.</returns>
    private IEnumerator WaitFadeIn()
    {
        // Input here is the project's own class, not UnityEngine.Input, which has no enable
        // member.
        while (!Input.enable)
        {
            yield return null;
        }

        UITweener tweener = null;
        foreach (var frame in frames_)
        {
            frame.SetActive(true);
            tweener = frame.GetComponent<UITweener>();
            // After the loop, tweener holds only the last frame's tweener (Top), and only that
            // tweener is polled below.
            tweener.PlayForward();
        }

        yield return null;      // スキップボタン対策

        // UITweener disables itself when its play finishes, which ends this wait.
        while (tweener.enabled)
        {
            yield return null;
        }

        // Skip becomes available only after the frames have fully opened.
        Skip_Button_.SetActive(true);
    }

    /// <summary>
    /// タップ待ち.
    /// </summary>
    /// <returns>The tap.</returns>
    private IEnumerator WaitTap()
    {
        // Clears any click made before this wait began.
        bClickScreen = false;
        while (!bClickScreen)
        {
            yield return null;
        }

        Sound.Instance.playSe(eSe.s_se4);

        // After a tap, both balloons close, including one that was never opened.
        foreach (ScenarioBalloon balloon in balloons_)
        {
            balloon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 時間待ち.
    /// </summary>
    /// <returns>The time.</returns>
    private IEnumerator WaitTime()
    {
        // second
        yield return new WaitForSeconds(currentData_.array_args[0]);

        // One extra frame passes after the timed wait before the next record is dispatched.
        yield return null;
    }

    /// <summary>
    /// 揺らす(画面全体).
    /// </summary>
    /// <returns>The shake.</returns>
    private IEnumerator ShakeAll()
    {
        // swingWidth 0 ~ 100
        // time second

        float swingWidth = currentData_.array_args[0] * 3;
        // The UI root shakes three times wider than the background: swing 10 moves the UI by 30
        // and the background by 10.
        float time = currentData_.array_args[1];

        iTween.ShakePosition(uiRoot, iTween.Hash("x", swingWidth, "y", swingWidth, "islocal", true, "time", time));

        // ShakeBG runs synchronously up to its first yield, so it still reads this same record's
        // arguments.
        StartCoroutine(ShakeBG());
        yield break;
    }

    /// <summary>
    /// 揺らす(背景).
    /// </summary>
    /// <returns>The shake B.</returns>
    private IEnumerator ShakeBG()
    {
        // With no background created, the command does nothing.
        if (bgObj_ == null)
        {
            yield break;
        }

        // swingWidth 0 ~ 100
        // time second

        float swingWidth = currentData_.array_args[0];
        float time = currentData_.array_args[1];

        iTween.ShakePosition(bgObj_, iTween.Hash("x", swingWidth, "y", swingWidth, "islocal", true, "time", time));
        yield break;
    }

    /// <summary>
    /// BGMを再生する.
    /// </summary>
    /// <returns>The BG.</returns>
    private IEnumerator PlayBGM()
    {
        // volume factor 0.0 ~ 1.0
        // loop 0.0 or 1.0
        // fade time second

        float volumeFactor = currentData_.array_args[0];
        // Any value above 0.5 loops, so 1.0 loops and 0.0 plays once.
        bool loop = currentData_.array_args[1] > 0.5f;
        float fadeTime = currentData_.array_args[2];

        // Enum.Parse is case-sensitive here and throws ArgumentException unless args_str names an
        // eBgm member.
        eBgm bgm = (eBgm)System.Enum.Parse(typeof(eBgm), currentData_.args_str);
        Sound.Instance.playBgm(bgm, loop, fadeTime, volumeFactor);

        yield break;
    }

    /// <summary>
    /// BGMを止める.
    /// </summary>
    /// <returns>The BG.</returns>
    private IEnumerator StopBGM()
    {
        // fade time second

        float fadeTime = currentData_.array_args[0];

        Sound.Instance.stopBgm(true, fadeTime);
        yield break;
    }

    /// <summary>
    /// 効果音再生.
    /// </summary>
    /// <returns>The SE.</returns>
    private IEnumerator PlaySE()
    {
        float volumeFactor = currentData_.array_args[0];
        bool loop = currentData_.array_args[1] > 0.5f;

        // args_str must name an eSe member, as in PlayBGM.
        eSe se = (eSe)(int)System.Enum.Parse(typeof(eSe), currentData_.args_str);
        Sound.Instance.playSe(se, loop, volumeFactor);

        yield break;
    }

    /// <summary>
    /// 効果音を止める.
    /// </summary>
    /// <returns>The SE.</returns>
    private IEnumerator StopSE()
    {

        // Stops only the named effect, unlike the skip handler, which stops all effects.
        eSe se = (eSe)(int)System.Enum.Parse(typeof(eSe), currentData_.args_str);
        Sound.Instance.stopSe(se);

        yield break;
    }

    /// <summary>
    /// 画面フェード.
    /// </summary>
    /// <returns>The screen.</returns>
    private IEnumerator FadeScreen()
    {
        // alpha 0.0 ~ 1.0
        // time second
        // r, g, b 0.0 ~ 1.0

        float alpha = currentData_.array_args[0];
        float time = currentData_.array_args[1];

        float r = currentData_.array_args[2];
        float g = currentData_.array_args[3];
        float b = currentData_.array_args[4];

        fade_.setColor(r, g, b);
        // The record's alpha and time are passed as the second and third startFade arguments. The
        // fade is started, not awaited, so the script continues during it.
        StartCoroutine(fade_.startFade(0f, alpha, time));

        yield break;
    }

    /// レイヤー初期化.
    /// <returns>The layer.</returns>
    private IEnumerator SetLayer()
    {
        // r, g, b, a 0.0 ~ 1.0

        float r = currentData_.array_args[0];
        float g = currentData_.array_args[1];
        float b = currentData_.array_args[2];
        float a = currentData_.array_args[3];

        // An alpha of 0 returns the filter to the transparent state set in setup.
        filter_.color = new Color(r, g, b, a);

        yield break;
    }

    /// <summary>
    /// 画面下部にテキストを表示（初期化）.
    /// </summary>
    /// <returns>The text.</returns>
    private IEnumerator SetText()
    {
        int messageNumber = Mathf.RoundToInt(currentData_.array_args[0]);
        float r = currentData_.array_args[1];
        float g = currentData_.array_args[2];
        float b = currentData_.array_args[3];
        int textEffect = Mathf.RoundToInt(currentData_.array_args[4]);
        int fontSize = 28;      // 何も無い時はデフォルト
        if (!string.IsNullOrEmpty(currentData_.args_str))
        {
            // InvariantCulture makes "1.5" parse the same in every locale. That gives 28 × 1.5 =
            // 42.
            fontSize = Mathf.RoundToInt(28 * float.Parse(currentData_.args_str, System.Globalization.CultureInfo.InvariantCulture));
        }

        // A negative message number hides the label instead of showing text.
        if (messageNumber >= 0)
        {
            text_.enabled = true;

            string msg = textMsg_.getMessage(messageNumber);
            // Control code 1 in the message is replaced with the player name.
            if (textMsg_.isCtrlCode(msg, 1))
            {
                text_.text = textMsg_.castCtrlCode(msg, 1, playerName_);
            }
            else
            {
                text_.text = msg;
            }

            text_.color = new Color(r, g, b);
            // The rounded argument is cast directly to a UILabel.Effect value.
            text_.effectStyle = (UILabel.Effect)textEffect;
            text_.fontSize = fontSize;
        }
        else
        {
            text_.enabled = false;
        }

        yield break;
    }

    /// <summary>
    /// 背景を拡大縮小する.
    /// </summary>
    /// <returns>The bg.</returns>
    private IEnumerator ScalingBG()
    {
        if (bgObj_ == null)
        {
            yield break;
        }

        float scale = currentData_.array_args[0];
        float time = currentData_.array_args[1];

        // Stopping by name ends a zoom still in progress, so the newest ScalingBG wins. The string
        // form is needed because StopCoroutine by name only stops coroutines started by name.
        StopCoroutine("scalingBgRoutine");
        // Scale and time are packed into one Vector2 because a coroutine started by name takes a
        // single argument.
        StartCoroutine("scalingBgRoutine", new Vector2(scale, time));

        yield break;
    }

    private IEnumerator scalingBgRoutine(Vector2 vec)
    {
        float scale = vec.x;
        float time = vec.y;

        float start = Time.time;
        float from = Camera.main.fieldOfView;
        // Zoom is the inverse of field of view: a base of 60 with scale 2 eases towards 30.
        float to = baseFov_ * (1.0f / scale);
        // With a time of 0 or less, the loop is skipped and the final value is set at once.
        while (Time.time - start < time)
        {
            Camera.main.fieldOfView = easeOutQuad(from, to, (Time.time - start) / time);
            yield return null;
        }
        // Sets the exact target, because the last frame of the loop stops short of it.
        Camera.main.fieldOfView = to;
    }

    private float easeOutQuad(float start, float end, float value)
    {
        end -= start;
        // end becomes the distance to travel. At value 0 this returns start, at 1 it returns start
        // plus the distance, and at 0.5 it has covered 75% of the distance.
        return -end * value * (value - 2) + start;
    }

    /// <summary>
    /// キャラを生成する.
    /// </summary>
    /// <returns>The character.</returns>
    private IEnumerator CreateCharacter()
    {
        // Character 5 loads r_chara_05.
        string path = "_Outside/AssetBundle/Scenario/r_chara_" + currentData_.character.ToString("D2");
        // Copied before the load yield, since currentData_ will hold a later record by the time
        // the load finishes.
        Param_ScenarioData current = currentData_;
        GameObject baseObj = null;
        yield return Loader.Instance.load<GameObject>(path, delegate (GameObject obj) { baseObj = obj; });
        if (baseObj == null)
        {
            // If loading fails, nothing is registered, so later commands for this character are
            // skipped by their ContainsKey checks.
            yield break;
        }
        GameObject charaObj = Instantiate(baseObj) as GameObject;

        ScenarioCharacter chara = charaObj.AddComponent<ScenarioCharacter>();
        characters_[current.character] = chara;

        // posX(UI上の座標) posY 0f
        Vector3 pos = new Vector3(current.array_args[0], current.array_args[1], 0f);

        float scaleRate = current.array_args[2];
        Vector3 scale = new Vector3(scaleRate, scaleRate, 1f);

        // alpha (0.0 ~ 1.0)
        float alpha = current.array_args[3];

        // 優先度 0 ~
        float priority = current.array_args[4];

        // 使用する表情の列挙
        List<int> useFaceList = new List<int>();

        // Scans the whole script, not only the records after this one, for every ChangeMien record
        // for this character. Repeated face numbers are kept.
        foreach (var data in scenarioData_)
        {
            if (data.command != (int)eScenarioCommand.ChangeMien) continue;
            if (data.character != current.character) continue;

            useFaceList.Add(Mathf.RoundToInt(data.array_args[0]));
        }

        chara.initialize(uiTransform_, pos, scale, alpha, priority, useFaceList);
        yield break;
    }

    /// <summary>
    /// キャラをしゃべらせる.
    /// </summary>
    /// <returns>The character.</returns>
    private IEnumerator SpeakCharacter()
    {
        // msgIndex テキストデータのインデックス
        int msgIndex = Mathf.RoundToInt(currentData_.array_args[0]);

        // 0 = 下, 1 = 上
        int position = Mathf.RoundToInt(currentData_.array_args[1]);

        // fontScale 1.0 = 100%
        int fontSize = Mathf.RoundToInt(28 * currentData_.array_args[2]);

        string message = textMsg_.getMessage(msgIndex);
        if (textMsg_.isCtrlCode(message, 1))
        {
            message = textMsg_.castCtrlCode(message, 1, playerName_);
        }

        // The position argument indexes balloons_ with ePosition values: 0 is the bottom balloon,
        // 1 the top.
        ScenarioBalloon balloon = balloons_[position];

        // The balloon opens only for a registered character, placed at that character's current x
        // position.
        if (characters_.ContainsKey(currentData_.character))
        {
            balloon.open(message, fontSize, characters_[currentData_.character].getPosX());
        }

        yield break;
    }

    /// <summary>
    /// キャラを移動させる.
    /// </summary>
    /// <returns>The character.</returns>
    private IEnumerator MoveCharacter()
    {
        float x = currentData_.array_args[0];
        float y = currentData_.array_args[1];
        float time = currentData_.array_args[2];

        if (characters_.ContainsKey(currentData_.character))
        {
            characters_[currentData_.character].move(x, y, time);
        }

        yield break;
    }

    /// <summary>
    /// キャラを揺らす.
    /// </summary>
    /// <returns>The character.</returns>
    private IEnumerator ShakeCharacter()
    {

        float swingWidth = currentData_.array_args[0];
        float time = currentData_.array_args[1];

        if (characters_.ContainsKey(currentData_.character))
        {
            characters_[currentData_.character].shake(swingWidth, time);
        }

        yield break;
    }

    /// <summary>
    /// キャラをジャンプさせる.
    /// </summary>
    /// <returns>The character.</returns>
    private IEnumerator JumpCharacter()
    {
        float jumpHeight = currentData_.array_args[0];
        float time = currentData_.array_args[1];
        int loop = Mathf.RoundToInt(currentData_.array_args[2]);

        if (characters_.ContainsKey(currentData_.character))
        {
            characters_[currentData_.character].jump(jumpHeight, time, loop);
        }

        yield break;
    }

    /// <summary>
    /// キャラの表情を変える.
    /// </summary>
    /// <returns>The character.</returns>
    private IEnumerator ChangeMien()
    {
        if (characters_.ContainsKey(currentData_.character))
        {
            characters_[currentData_.character].changeMien(Mathf.RoundToInt(currentData_.array_args[0]));
        }

        yield break;
    }

    /// <summary>
    /// キャラを拡大縮小する.
    /// </summary>
    /// <returns>The character.</returns>
    private IEnumerator ScalingCharacter()
    {
        float scale = currentData_.array_args[0];
        float time = currentData_.array_args[1];

        if (characters_.ContainsKey(currentData_.character))
        {
            characters_[currentData_.character].scaling(scale, time);
        }

        yield break;
    }

    /// <summary>
    /// キャラのフェード.
    /// </summary>
    /// <returns>The character.</returns>
    private IEnumerator FadeCharacter()
    {
        float alpha = currentData_.array_args[0];
        float time = currentData_.array_args[1];

        if (characters_.ContainsKey(currentData_.character))
        {
            // The fade runs on this component, so the skip button's StopAllCoroutines also halts
            // it.
            StartCoroutine(characters_[currentData_.character].startFade(0f, alpha, time));
        }

        yield break;
    }

    /// <summary>
    /// 演出エフェクト.
    /// </summary>
    /// <returns>The character.</returns>
    private IEnumerator DisplayEffect()
    {
        int effect = Mathf.RoundToInt(currentData_.array_args[0]);
        float x = currentData_.array_args[1];
        float y = currentData_.array_args[2];
        bool bSize = Mathf.RoundToInt(currentData_.array_args[3]) > 0;
        bool bSub = Mathf.RoundToInt(currentData_.array_args[4]) > 0;

        if (!characters_.ContainsKey(currentData_.character)) yield break;

        // Effect numbers outside 1 to the icon count pass null: 0 or 11 gives null, and 10 gives
        // the icon at index 9.
        if (effectObjectList_.Count < effect || effect < 1)
        {
            characters_[currentData_.character].displayEffect(null, x, y, bSize, bSub);
        }
        else
        {
            characters_[currentData_.character].displayEffect(effectObjectList_[effect-1], x, y, bSize, bSub);
        }

        yield break;
    }

    /// <summary>
    /// 敵を生成する.
    /// </summary>
    /// <returns>The enemy.</returns>
    private IEnumerator CreateEnemy()
    {
        // posX(UI上の座標) posY 0f
        Vector3 pos = new Vector3(currentData_.array_args[0], currentData_.array_args[1], 0f);

        float scaleRate = currentData_.array_args[2];
        Vector3 scale = new Vector3(scaleRate, scaleRate, 1f);

        // alpha (0.0 ~ 1.0)
        float alpha = currentData_.array_args[3];

        // 優先度 0 ~
        float priority = currentData_.array_args[4];

        // All of this record's arguments are read before the first yield below, which is why later
        // loads are unaffected by currentData_ moving on.
        string imagePath = "_Outside/Texture/MonsterImage/" + currentData_.args_str;
        int character = currentData_.character;
        Loader loader = Loader.Instance;

        Texture2D texture2d = null;
        yield return loader.load<Texture2D>(imagePath, delegate (Texture2D tex) { texture2d = tex; });

        GameObject charaObj = null;
        string path = "_Outside/AssetBundle/Scenario/Scenario_Monster";
        yield return loader.load<GameObject>(path, delegate (GameObject obj) { charaObj = obj; });
        charaObj = Instantiate(charaObj) as GameObject;

        // テクスチャ切り替え
        UITexture uiTexture = charaObj.transform.Find("character/00").GetComponent<UITexture>();
        uiTexture.mainTexture = texture2d;
        // MakePixelPerfect sizes the widget to its texture, so imageSize is the monster image's
        // width.
        uiTexture.MakePixelPerfect();
        float imageSize = uiTexture.localSize.x;

        // 影切り替え
        // 使わない画像も回収したいのでアクティブチェックはしない
        float near = 0f;
        GameObject nearObj = null;
        // Every shadow ends up inactive except the one whose width is closest to the image. An
        // image of 300 with shadows of 256 and 512 keeps the 256 one. On a tie, the earlier shadow
        // stays.
        foreach (UITexture texture in charaObj.GetComponentsInChildren<UITexture>(true))
        {
            if (!texture.name.Contains("shadow")) continue;

            texture.gameObject.SetActive(false);
            float diff = Mathf.Abs(imageSize - texture.localSize.x);
            if (nearObj == null || diff < near)
            {
                near = diff;
                if (nearObj != null) nearObj.SetActive(false);
                nearObj = texture.gameObject;
                nearObj.SetActive(true);
            }
        }

        ScenarioCharacter chara = charaObj.AddComponent<ScenarioCharacter>();
        if (characters_.ContainsKey(character))
        {
            // A previous object under the same id is destroyed before the new one is registered.
            Destroy(characters_[character].gameObject);
        }
        characters_[character] = chara;

        chara.initialize(uiTransform_, pos, scale, alpha, priority);
        yield break;
    }

    /// <summary>
    /// キャラの影のオンオフを切り替える.
    /// </summary>
    /// <returns>The character.</returns>
    private IEnumerator SwitchShadow()
    {
        bool enable = Mathf.RoundToInt(currentData_.array_args[0]) > 0;

        if (!characters_.ContainsKey(currentData_.character)) yield break;

        characters_[currentData_.character].setShadow(enable);
        yield break;
    }

    /// <summary>
    /// 静止画を生成する.
    /// </summary>
    /// <returns>The character.</returns>
    private IEnumerator CreateImage()
    {
        // posX(UI上の座標) posY 0f
        Vector3 pos = new Vector3(currentData_.array_args[0], currentData_.array_args[1], 0f);

        float scaleRate = currentData_.array_args[2];
        Vector3 scale = new Vector3(scaleRate, scaleRate, 1f);

        // alpha (0.0 ~ 1.0)
        float alpha = currentData_.array_args[3];

        // 優先度 0 ~
        float priority = currentData_.array_args[4];

        string imagePath = "_Outside/Texture/Scenario_Illust/" + currentData_.args_str;
        string path = "Prefabs/GUI/Menu/Tuto_Commentary_01";
        // The prefab is instantiated and registered at once. Its texture is only applied after the
        // load below finishes.
        GameObject charaObj = Instantiate(Resources.Load(path)) as GameObject;

        ScenarioCharacter chara = charaObj.AddComponent<ScenarioCharacter>();
        if (characters_.ContainsKey(currentData_.character))
        {
            Destroy(characters_[currentData_.character].gameObject);
        }
        characters_[currentData_.character] = chara;

        chara.initialize(uiTransform_, pos, scale, alpha, priority);
        Texture2D texture2d = null;
        yield return Loader.Instance.load<Texture2D>(imagePath, delegate (Texture2D tex) { texture2d = tex; });

        // Uses the local charaObj, so the texture reaches the right object even if this id was
        // replaced during the load.
        UITexture uiTexture = charaObj.transform.Find("Texture").GetComponent<UITexture>();
        uiTexture.mainTexture = texture2d;
        uiTexture.MakePixelPerfect();
        yield break;
    }

    /// <summary>
    /// Indices into frames_ and balloons_. SpeakCharacter's position argument uses the same values.
    /// </summary>
    private class ePosition
    {
        public const int Bottom = 0;
        public const int Top = 1;

        public const int Max = 2;
    }

    /// <summary>
    /// The number of emotional icons loaded in setup, and the upper bound accepted by
    /// DisplayEffect.
    /// </summary>
    private const int EFFECT_NUM = 10;
    /// <summary>
    /// The parsed command records, in script order.
    /// </summary>
    private Param_ScenarioData[] scenarioData_;

    /// <summary>
    /// The record being dispatched. It is overwritten as dataIndex_ advances, so asynchronous
    /// commands copy what they need before yielding.
    /// </summary>
    private Param_ScenarioData currentData_;

    /// <summary>
    /// どのシナリオを実行しているか
    /// </summary>
    private int dataIndex_;

    /// <summary>
    /// フェードと次ステップの情報.
    /// </summary>
    private Hashtable args_;

    /// <summary>
    /// 背景の実態.
    /// </summary>
    private GameObject bgObj_;

    /// <summary>
    /// UI全体の親.
    /// </summary>
    private Transform uiTransform_;

    /// <summary>
    /// 框線.
    /// </summary>
    private GameObject[] frames_ = new GameObject[2];

    /// <summary>
    /// レイヤー用.
    /// </summary>
    private UISprite filter_;

    /// <summary>
    /// テキストメッセージ.
    /// </summary>
    private UILabel text_;

    /// <summary>
    /// 画面全体のフェード.
    /// </summary>
    private ScenarioFade fade_;

    /// <summary>
    /// ふきだし.
    /// </summary>
    private ScenarioBalloon[] balloons_ = new ScenarioBalloon[2];

    /// <summary>
    /// スキップボタン.
    /// </summary>
    private GameObject Skip_Button_;

    /// <summary>
    /// エフェクトオブジェクト.
    /// </summary>
    private List<Object> effectObjectList_ = new List<Object>(EFFECT_NUM);

    /// <summary>
    /// メッセージテキストデータ.
    /// </summary>
    private TextMessage textMsg_;

    /// <summary>
    /// プレイヤー名.
    /// </summary>
    private string playerName_;

    /// <summary>
    /// シナリオ操作などを行うキャラクター.
    /// </summary>
    private Dictionary<int, ScenarioCharacter> characters_ = new Dictionary<int, ScenarioCharacter>();

    /// <summary>
    /// Set by a click on the panel, and cleared by WaitTap when it begins waiting.
    /// </summary>
    private bool bClickScreen;

    /// <summary>
    /// Set by CreateBG. ScalingBG runs only when a background exists, so the value has been set by
    /// then.
    /// </summary>
    private float baseFov_;
}
