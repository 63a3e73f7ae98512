/*
 * Drives a fresh game as a new user through the opening scenario and the first tutorial against
 * the shared test server. The constructor records the server's tutorial_step and its call count,
 * forces the step to 0, starts a new-user run and agrees the terms, so every test begins in the
 * scenario with its Skip button shown. Tests read only the server calls made after that snapshot,
 * by skipping calls_ entries, and check server state under server.Lock. The replay test puts the
 * saved step back and starts a second run as a returning user.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The opening scenario, the opening tutorial (name, first monster) and the way to the menu.</summary>
public class ScenarioTests
{
    /// <summary>
    /// Root of the scenario panel; the skip button, message label and balloons are all read under
    /// it.
    /// </summary>
    const string Scenario = "UI Root/Part_Scenario/Panel_scenario_common";
    const string TutorialTap = "UI Root/Panel_Tutorial(Clone)/Collider/Collider";
    const string NameWindow = "UI Root/Part_Opening/Panel_Menu_Window(Clone)/pos";
    const string Window = "UI Root/Part_Opening/Panel_common_window(Clone)/common_window";
    const string Monsters = "UI Root/Part_Opening/Panel_OP_MonsSelect(Clone)";

    /// <summary>
    /// The tutorial_step from before the constructor set it to 0; only the replay test writes it
    /// back.
    /// </summary>
    readonly int seedStep_;
    /// <summary>
    /// Server call count at construction, skipped so assertions see only the calls this test
    /// caused.
    /// </summary>
    readonly int calls_;
    readonly GameRun run_;

    /// <summary>A new user (no tutorial played) on a new device, the title tapped and the terms agreed.</summary>
    public ScenarioTests()
    {
        var server = GameRun.Server;
        lock (server.Lock)
        {
            seedStep_ = server.State["tutorial_step"];
            calls_ = server.Calls.Count;
            // Step 0 is the no-tutorial-played state the scenario tests start from.
            server.State["tutorial_step"] = 0;
        }
        run_ = GameRun.Start(newUser: true);
        run_.Do("wait 5\ntap UI Root/Part_Title/Panel_Title(Clone)/touch_start\nwait 3\n" +
                "tap UI Root/Part_Title/Panel_Term_window(Clone)/common_window/3Button_Triangle/Button2");
        // Blocks until the scenario's Skip button exists, so no test acts before the scenario is
        // on screen.
        run_.WaitUntil(() => run_.Find(Scenario + "/Skip_Button") != null);
    }

    string Label(string path) { return run_.Find(path).GetComponent<UILabel>().text; }

    [Fact]
    public void NewUserPlaysOpeningNamesHimselfPicksMonsterAndReachesMenu()
    {
        // One tap on the scenario panel plus a second's wait advances the dialogue by one balloon.
        string tap = "tap " + Scenario + "/Panel_scenario_common\nwait 1\n";
        run_.Do("wait 2");
        Assert.Equal("Long ago, cranes fished monsters out of the sky.", Label(Scenario + "/message_label"));
        Assert.Equal("Wake up! The crane is ready.", Label(Scenario + "/balloon_bottom/Label"));
        run_.Do(tap);
        Assert.Equal("Who goes there?", Label(Scenario + "/balloon_top/Label"));
        run_.Do(tap);
        Assert.Equal("It is me, Player. Let us begin!", Label(Scenario + "/balloon_bottom/Label"));
        run_.Do(tap);
        run_.WaitUntil(() => run_.Find(TutorialTap) != null);
        Assert.Equal(PartManager.ePart.Opening, run_.PartManager.currentPart);

        // The name is typed into the rename input, then Button1 sends it; the next balloon greets
        // that name.
        run_.Do("tap " + TutorialTap + "\nwait 2\ntype " + NameWindow + "/S_Rename/Input Alice\ntap " + NameWindow + "/BG_S/Button_01/Button1\nwait 3");
        Assert.Equal("Nice to meet you, Alice! Now pick your first monster.", Label("UI Root/Panel_Tutorial(Clone)/balloon_bottom/Label"));
        run_.Do("tap " + TutorialTap + "\nwait 2\ntap " + Monsters + "/Monster_02\nwait 1");
        Assert.Equal("Take Ripple Newt as your partner?", Label(Window + "/text_label"));
        // Button2 declines the first pick so the test can check that a second pick is offered;
        // only Monster_01 is accepted.
        run_.Do("tap " + Window + "/2Button/Button2\nwait 1\ntap " + Monsters + "/Monster_01\nwait 1");
        Assert.Equal("Take Ember Cub as your partner?", Label(Window + "/text_label"));
        run_.Do("tap " + Window + "/2Button/Button1\nwait 3");
        Assert.Equal("A fine partner! Off to the menu we go.", Label("UI Root/Panel_Tutorial(Clone)/balloon_top/Label"));
        run_.Do("tap " + TutorialTap);
        run_.WaitUntil(() => run_.PartManager.currentPart == PartManager.ePart.Menu);

        var server = GameRun.Server;
        lock (server.Lock)
        {
            Assert.Equal("Alice", (string)server.State.User["name"]);
            Assert.Equal(1, server.State["tutorial_step"]);
            // Exactly one default-party call since construction: picking, declining and picking
            // again must not set the party twice.
            Assert.Equal(1, server.Calls.Skip(calls_).Count(c => c == "select_default_unit_party"));
            // Party 1's first unit slot holds a user unit id, whose master id must be 101 after
            // the accepted Monster_01 pick.
            int leader = (int)server.State.Find("user_unit_party", 1, "party_num")["u_unit_id_1"];
            Assert.Equal(101, (int)server.State.Find("user_unit", leader)["m_unit_id"]);
        }
        // The client's own user data must carry the name too, not only the server state.
        Assert.Equal("Alice", GetServer_UserDataMng.GetUserData().name);
    }

    [Fact]
    public void EmptyNameIsRefusedWithTheGamesMessage()
    {
        run_.Do("tap " + Scenario + "/Skip_Button\nwait 1");
        run_.WaitUntil(() => run_.Find(TutorialTap) != null);
        // Button1 is tapped with the name input left empty.
        run_.Do("tap " + TutorialTap + "\nwait 2\ntap " + NameWindow + "/BG_S/Button_01/Button1\nwait 2");
        Assert.Equal("Please enter a name.", Label(Window + "/text_label"));
        // The name window stays open after the refusal, and the server name keeps its default.
        Assert.NotNull(run_.Find(NameWindow));
        lock (GameRun.Server.Lock) Assert.Equal("Player", (string)GameRun.Server.State.User["name"]);
    }

    [Fact]
    public void SkipLeavesTheScenarioForTheOpening()
    {
        run_.Do("tap " + Scenario + "/Skip_Button");
        run_.WaitUntil(() => run_.PartManager.currentPart == PartManager.ePart.Opening);
        Assert.Null(run_.Find("UI Root/Part_Scenario"));
        // Skipping does not advance the tutorial: the step stays at the 0 the constructor set.
        lock (GameRun.Server.Lock) Assert.Equal(0, GameRun.Server.State["tutorial_step"]);
    }

    [Fact]
    public void SeenScenarioIsReplayedFromTheMenuScenarioList()
    {
        const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts/";
        const string Row = Parts + "Panel_Scenario_List/ScrollView/Draggable/Scenario_List_Tip_01(Clone)";
        var server = GameRun.Server;
        lock (server.Lock)
        {
            // With the saved step back, GameRun.Start() runs as a returning user, so the title tap
            // leads to the menu with no terms window.
            server.State["tutorial_step"] = seedStep_;
            server.State.Obj("quest_status")["3"] = 3;      // Meadow 3 cleared: both its scenarios seen
        }
        var run = GameRun.Start();
        run.Do("wait 5\ntap UI Root/Part_Title/Panel_Title(Clone)/touch_start");
        run.WaitUntil(() => run.PartManager.currentPart == PartManager.ePart.Menu && Input.enable);
        run.Do("wait 3\ntap " + Parts + "Menu_MainUI/panel_MainMenu/Top/HomeButton/HomeButton\nwait 3\n"
            + "tap " + Parts + "Panel_Menu/ScrollView/Draggable/02_Scenario_tip\nwait 3");
        // Opening the scenario list fetches progress from the server.
        Assert.Contains("get_scenario_progress", server.Calls.Skip(calls_));
        // Row titles join the quest path and before/after with a full-width space; the second row
        // of the same name is reached by the #2 suffix.
        Assert.Equal("Green Hills - Meadow - Meadow 3\u3000(before)", run.Find(Row + "/Background/Label_QuestTitle").GetComponent<UILabel>().text);
        Assert.Equal("Green Hills - Meadow - Meadow 3\u3000(after)", run.Find(Row + "#2/Background/Label_QuestTitle").GetComponent<UILabel>().text);

        // Replays the after scenario; its two balloons are checked, then the last tap returns to
        // the menu with the list row still present.
        run.Do("tap " + Row + "#2");
        run.WaitUntil(() => run.Find(Scenario + "/balloon_bottom/Label") != null);
        Assert.Equal("The meadow is quiet again. Well done, Player!", run.Find(Scenario + "/balloon_bottom/Label").GetComponent<UILabel>().text);
        run.Do("tap " + Scenario + "/Panel_scenario_common\nwait 1");
        Assert.Equal("On to the hills!", run.Find(Scenario + "/balloon_bottom/Label").GetComponent<UILabel>().text);
        run.Do("tap " + Scenario + "/Panel_scenario_common");
        run.WaitUntil(() => run.PartManager.currentPart == PartManager.ePart.Menu && run.Find(Row + "#2") != null && Input.enable);
    }
}
