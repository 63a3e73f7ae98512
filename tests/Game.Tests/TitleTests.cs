/*
 * Runs the title screen in scripted game runs and checks the screens, saved user data and server
 * calls each step leaves. A run takes newline-separated "wait", "tap" and "key" commands, and UI
 * elements are found by hierarchy paths built from the prefix constants. To see only the server
 * calls an action caused, a test takes Calls.Count before the action and later skips that many
 * entries. NewUserToOpening carries a new device to the opening and is shared by two tests.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The first start: caution, title, terms, a new user made and loaded; a second start.</summary>
public class TitleTests
{
    const string Title = "UI Root/Part_Title/Panel_Title(Clone)/";
    const string Terms = "UI Root/Part_Title/Panel_Term_window(Clone)/common_window/3Button_Triangle/";

    /// <summary>A new device agrees to the terms, is made a user and, tutorial 1 not played, goes to the opening.</summary>
    static GameRun NewUserToOpening()
    {
        // The shared server state is changed under its lock. Step 0 means tutorial 1 has not been
        // played, so agreeing to the terms should lead to the Scenario part.
        lock (GameRun.Server.Lock) GameRun.Server.State["tutorial_step"] = 0;
        var run = GameRun.Start(newUser: true);
        run.Do("wait 5\ntap " + Title + "touch_start\nwait 2");
        Assert.Equal("Agree", Route.Label(run, Terms + "Button2/back_text"));
        // Calls made before the agree tap are ignored through Skip(from) below.
        int from = GameRun.Server.Calls.Count;
        run.Do("tap " + Terms + "Button2");
        // The loop only waits for the part to change; the asserts below check which part it
        // changed to.
        run.WaitUntil(() => run.PartManager.currentPart != PartManager.ePart.Title);
        // The opening's own scene script is another job's; only what went before it counts here.
        Assert.Empty(PlayerLoop.exceptions.Where(e => !e.ToString().Contains("Part_Scenario.setup")));
        Assert.Equal(PartManager.ePart.Scenario, run.PartManager.currentPart);
        var calls = GameRun.Server.Calls.Skip(from).ToList();
        // IndexOf gives -1 for a missing name, so the check fails if get_new_uuid is absent or
        // comes after get_user_data; a missing get_user_data (-1) also fails. The message lists
        // the calls in order.
        Assert.True(calls.IndexOf("get_new_uuid") >= 0 && calls.IndexOf("get_new_uuid") < calls.IndexOf("get_user_data"), string.Join(",", calls));
        Assert.DoesNotContain("get_access_token", calls);
        return run;
    }

    [Fact]
    public void NewUserAgreesToTermsIsMadeAndGoesToTheOpening()
    {
        NewUserToOpening();
        var save = LocalSaveData.Instance;
        // The saved uuid must equal the one held in server state, read under the same lock the
        // server uses.
        lock (GameRun.Server.Lock) Assert.Equal((string)GameRun.Server.State.Data["uuid"], save.uuid_);
        Assert.Equal("100001", save.auid_);
        Assert.Equal("Player", save.userName_);
        Assert.True(save.isTermsAgreed());
    }

    [Fact]
    public void SecondStartSkipsTheNewUserStepsAndShowsTheId()
    {
        // A user is made first, so this start finds existing save data and the test expects the
        // same uuid afterwards.
        NewUserToOpening();
        string uuid = LocalSaveData.Instance.uuid_;
        var run = GameRun.Start();
        run.Do("wait 5");
        // The title shows the saved auid once the user exists.
        Assert.Equal("ID: 100001", Route.Label(run, Title + "Label"));
        int from = GameRun.Server.Calls.Count;
        run.Do("tap " + Title + "touch_start");
        run.WaitUntil(() => run.PartManager.currentPart != PartManager.ePart.Title);
        Assert.Null(run.Find(Terms));
        var calls = GameRun.Server.Calls.Skip(from).ToList();
        Assert.Contains("get_access_token", calls);
        Assert.DoesNotContain("get_new_uuid", calls);
        Assert.Equal(uuid, LocalSaveData.Instance.uuid_);
    }

    [Fact]
    public void DecliningTheTermsMakesNoUserAndTheNextTapAsksAgain()
    {
        var run = GameRun.Start(newUser: true);
        run.Do("wait 5\ntap " + Title + "touch_start\nwait 2");
        int from = GameRun.Server.Calls.Count;
        run.Do("tap " + Terms + "Button3\nwait 2");
        Assert.Null(run.Find(Terms));
        Assert.Equal(PartManager.ePart.Title, run.PartManager.currentPart);
        // Declining must make no server calls at all.
        Assert.Empty(GameRun.Server.Calls.Skip(from));
        Assert.False(LocalSaveData.Instance.isTermsAgreed());
        // Terms stay unagreed, so the next start tap opens the terms window again.
        run.Do("tap " + Title + "touch_start\nwait 2");
        Assert.NotNull(run.Find(Terms));
    }

    [Fact]
    public void BackKeyOnTheTitleAsksToQuitAndCancelCloses()
    {
        const string window = "UI Root/Part_Title/Panel_common_window(Clone)/common_window/";
        var run = GameRun.Start(newUser: true);
        // The Escape key acts as the device back key.
        run.Do("wait 5\nkey Escape\nwait 2");
        Assert.Equal("Quit the game?", Route.Label(run, window + "text_label"));
        Assert.Equal("Cancel", Route.Label(run, window + "2Button/Button2/back_text"));
        run.Do("tap " + window + "2Button/Button2\nwait 2");
        Assert.Null(run.Find(window));
        Assert.Equal(PartManager.ePart.Title, run.PartManager.currentPart);
    }

    [Fact]
    public void SupportAndTakeoverWindowsOpenAndClose()
    {
        const string support = "UI Root/Part_Title/Panel_Menu_window(Clone)";
        const string takeover = "UI Root/Part_Title/Panel_Menu_Window_Title(Clone)";
        var run = GameRun.Start(newUser: true);
        run.Do("wait 5\ntap " + Title + "Button_ContactUs\nwait 1");
        Assert.NotNull(run.Find(support + "/pos/Title_ContactUs/M_ContactUs"));
        run.Do("tap " + support + "/pos/Title_ContactUs/Button_04/Button4/Button4\nwait 1");
        Assert.Null(run.Find(support));
        run.Do("tap " + Title + "Button_ChangeMobil\nwait 1");
        Assert.Equal("OK", Route.Label(run, takeover + "/pos/BG_M/Button_02/Button2/back_text"));
        run.Do("tap " + takeover + "/pos/BG_M/Button_02/Button2/Button1\nwait 1");
        Assert.Null(run.Find(takeover));
        // Unlike NewUserToOpening, this test excuses no exceptions, and any exception is printed
        // in the failure message.
        Assert.True(PlayerLoop.exceptions.Count == 0, string.Join("\n", PlayerLoop.exceptions));
    }
}
