/*
 * These tests drive the mail list and its present box with newline-separated tap and wait scripts
 * against the shared test server, and seed or adjust the server state under its lock before each
 * run. The constructor resets every mail's status and the player's currencies, and xUnit builds a
 * new instance for each test, so each one starts from that seed. ToMailList reaches the list, and
 * Status reads a mail's status back from the server. Assertions compare screen labels, server
 * statuses and the server's call log. The log is counted before an action and skipped to, so only
 * the calls after that point are checked.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>The mail list and present box: one present received, then all.</summary>
public class MailTests
{
    const string Parts = HomeTests.Parts;
    const string List = Parts + "/Panel_mail_list";
    const string Window = Parts + "/Panel_common_window_L/common_window";

    /// <summary>The seed's mails: presents 1 (5 core stones), 3 (500 bells) and 4 (50 friend points), notice 2.</summary>
    public MailTests()
    {
        var server = GameRun.Server;
        lock (server.Lock)
        {
            // Mails of type 1 start at status 3 and all others at 1, so presents 1, 3 and 4 are
            // unreceived and notice 2 is plain; the tests expect a received present at 4.
            foreach (JsonObject m in server.State.Rows("user_mail")) m["mail_status"] = (int)m["mail_type"] == 1 ? 3 : 1;
            // With paid stones at 0, receiving present 1 makes the stone label read 50 + 5 = 55.
            server.State["free_corestone_now"] = 50; server.State["pay_corestone_now"] = 0;
            // Receive-all adds present 3's 500 bells, so the coin label later reads 5000 + 500 =
            // 5500.
            server.State["bell_now"] = 5000; server.State["friend_point_now"] = 200;
        }
    }

    /// <summary>Home, its popups closed, then the mail button.</summary>
    static GameRun ToMailList()
    {
        var run = HomeTests.ToHome();
        run.Do("tap " + Parts + "/Panel_Information/OK_Button\nwait 3\ntap " + Parts + "/Panel_common_window_M/common_window/1Button/Button1\nwait 2\n" +
               "tap " + Parts + "/Panel_home/top/Buttons/Button_message\nwait 5");
        return run;
    }

    /// <summary>
    /// The lock is taken because the server state is shared with the running game.
    /// </summary>
    int Status(int mailId) { lock (GameRun.Server.Lock) return (int)GameRun.Server.State.Find("user_mail", mailId)["mail_status"]; }

    [Fact]
    public void ReceiveOnePresentThenAll()
    {
        var run = ToMailList();
        // There is one row for each of the four seeded mails.
        Assert.Equal(4, run.Find(List + "/ScrollView/Draggable").transform.childCount);
        run.Do("tap " + List + "/ScrollView/Draggable/Mail_list_tip_01\nwait 2");
        Assert.Equal("Welcome", Route.Label(run, Window + "/title_label"));
        // This is the receive window's only button; it claims present 1 alone.
        run.Do("tap " + Window + "/1Button/Button1\nwait 5");

        Assert.Equal("55", Route.Label(run, HomeTests.Top + "/Stone_Label"));
        // Only mail 1 moves to 4; present 3 is still unreceived at 3.
        Assert.Equal(4, Status(1));
        Assert.Equal(3, Status(3));

        int points;
        lock (GameRun.Server.Lock) points = GameRun.Server.State["friend_point_now"];
        run.Do("tap " + List + "/UI/Under/Receive_Button\nwait 3");
        Assert.Equal("All presents received.", Route.Label(run, Parts + "/Panel_common_window/common_window/text_label"));
        run.Do("tap " + Parts + "/Panel_common_window/common_window/1Button/Button1\nwait 5");

        Assert.Equal("5500", Route.Label(run, HomeTests.Top + "/Coin_Label"));
        // The notice stays at 1 while every present ends at 4.
        Assert.Equal(new[] { 4, 1, 4, 4 }, new[] { 1, 2, 3, 4 }.Select(Status));
        lock (GameRun.Server.Lock) Assert.Equal(points + 50, GameRun.Server.State["friend_point_now"]);
        // An empty join means the player loop recorded no exceptions during the run.
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
    }

    [Fact]
    public void PresentOverTheLimitIsRefused()
    {
        // 998 + 5 from present 1 would pass the core-stone limit that the message names.
        lock (GameRun.Server.Lock) GameRun.Server.State["free_corestone_now"] = 998;
        var run = ToMailList();
        // The snapshot is taken after the list opens, so the calls made while loading it are not
        // counted.
        int calls = GameRun.Server.Calls.Count;
        run.Do("tap " + List + "/ScrollView/Draggable/Mail_list_tip_01\nwait 2\ntap " + Window + "/1Button/Button1\nwait 3");

        Assert.Equal("You cannot hold more core stones.", Route.Label(run, Parts + "/Panel_common_window/common_window/text_label"));
        // The refused present keeps its unreceived status 3.
        Assert.Equal(3, Status(1));
        Assert.DoesNotContain("update_user_mail_status", GameRun.Server.Calls.Skip(calls));
    }

    [Fact]
    public void ReceiveAllNearTheLimitIsNotRefusedForAPresentReceivedBefore()
    {
        // Present 1's 5 core stones were received before: they would pass the limit, but are not claimed again.
        lock (GameRun.Server.Lock) { GameRun.Server.State["free_corestone_now"] = 998; GameRun.Server.State.Find("user_mail", 1)["mail_status"] = 4; }
        var run = ToMailList();
        run.Do("tap " + List + "/UI/Under/Receive_Button\nwait 3");
        Assert.Equal("All presents received.", Route.Label(run, Parts + "/Panel_common_window/common_window/text_label"));
        // Receive-all still claims presents 3 and 4 and leaves mail 1 at 4.
        Assert.Equal(new[] { 4, 1, 4, 4 }, new[] { 1, 2, 3, 4 }.Select(Status));
    }

    [Fact]
    public void AProtectedNoticeIsNotDeleted()
    {
        // Status 6 marks notice 2 as protected.
        lock (GameRun.Server.Lock) GameRun.Server.State.Find("user_mail", 2)["mail_status"] = 6;
        var run = ToMailList();
        int calls = GameRun.Server.Calls.Count;
        // The #2 suffix picks the second row with this name, here notice 2.
        run.Do("tap " + List + "/ScrollView/Draggable/Mail_list_tip_01#2\nwait 2");
        Assert.Equal("Unprotect", Route.Label(run, Window + "/3Button/Button2/back_text"));
        // Button3 of the three-button window is the delete this test expects to be refused.
        run.Do("tap " + Window + "/3Button/Button3\nwait 3");

        Assert.Equal("This mail is protected and cannot be deleted. Unprotect it first.", Route.Label(run, Parts + "/Panel_common_window/common_window/text_label"));
        Assert.Equal("OK", Route.Label(run, Parts + "/Panel_common_window/common_window/1Button/Button1/back_text"));
        Assert.Equal(6, Status(2));
        Assert.DoesNotContain("update_user_mail_status", GameRun.Server.Calls.Skip(calls));
    }

    [Fact]
    public void AReceivedPresentIsListedLastAndOpensNoReceiveWindow()
    {
        var server = GameRun.Server;
        lock (server.Lock) server.State.Find("user_mail", 1)["mail_status"] = 4;
        var run = ToMailList();
        // Mail 1, the newest, is the first row made; received, it is placed below the three not yet read or received.
        const string Row = List + "/ScrollView/Draggable/Mail_list_tip_01";
        Assert.Equal("Welcome", Route.Label(run, Row + "/Background/Line_01/Label_Title"));
        float y = run.Find(Row).transform.localPosition.y;
        // Rows with a greater local y sit higher in the list; exactly the three other mails are
        // above mail 1.
        Assert.Equal(3, run.Find(List + "/ScrollView/Draggable").transform.Cast<UnityEngine.Transform>().Count(r => r.localPosition.y > y));
        int calls = server.Calls.Count;
        run.Do("tap " + Row + "\nwait 2");
        // A received present opens no window, so the lookup finds nothing.
        Assert.Null(run.Find(Window));
        Assert.DoesNotContain("update_user_mail_status", server.Calls.Skip(calls));
    }
}
