using System.Linq;
using Xunit;

/// <summary>The mission list: a cleared mission's reward received, then all.</summary>
public class MissionTests
{
    const string Parts = HomeTests.Parts;
    const string List = Parts + "/Panel_mission_list";
    const string Rows = List + "/ScrollView/Draggable/";
    const string WindowL = Parts + "/Panel_common_window_L/common_window";
    const string Window = Parts + "/Panel_common_window/common_window";

    /// <summary>
    /// The seed's missions: 1 rank 1 (cleared, 5 core stones), 2 clear Meadow 3 (500 bells),
    /// 3 log in 3 times (50 friend points; one login so far), 4 open the mine (cleared, 50 friend points).
    /// </summary>
    public MissionTests()
    {
        var server = GameRun.Server;
        lock (server.Lock)
        {
            server.State.List("received_missions").Clear();
            server.State["total_login_count"] = 1;
            server.State["free_corestone_now"] = 50; server.State["pay_corestone_now"] = 0;
            server.State["friend_point_now"] = 200;
        }
    }

    /// <summary>Home, its popups closed, then the menu's mission button.</summary>
    static GameRun ToMissionList()
    {
        var run = HomeTests.ToHome();
        run.Do("tap " + Parts + "/Panel_Information/OK_Button\nwait 3\ntap " + Parts + "/Panel_common_window_M/common_window/1Button/Button1\nwait 2\n" +
               "tap " + Parts + "/Menu_MainUI/panel_MainMenu/Under/MissionButton\nwait 5");
        return run;
    }

    /// <summary>A row is named by its sort key: 9999999 - order_num, then the mission id.</summary>
    static string Row(int id) { return Rows + (9999999 - id).ToString("0000000") + "_" + id.ToString("0000000"); }

    static int[] Received() { lock (GameRun.Server.Lock) return GameRun.Server.State.List("received_missions").Select(n => (int)n).ToArray(); }

    [Fact]
    public void ReceiveOneMissionThenAll()
    {
        var run = ToMissionList();
        Assert.Contains("get_mission_progress", GameRun.Server.Calls);
        Assert.Equal(4, run.Find(Rows.TrimEnd('/')).transform.childCount);
        Assert.True(run.Find(Row(1) + "/Background/Icon_clea").activeSelf);

        run.Do("tap " + Row(1) + "\nwait 2");
        Assert.Equal("Reach rank 1\n\nReward:\n5 core stones", Route.Label(run, WindowL + "/ScrollView/Draggable/text_label"));
        run.Do("tap " + WindowL + "/1Button/Button1\nwait 5");
        Assert.Equal("Mission rewards received.", Route.Label(run, Window + "/text_label"));
        Assert.Equal("55", Route.Label(run, HomeTests.Top + "/Stone_Label"));
        Assert.Equal(new[] { 1 }, Received());

        // OK rebuilds the list without the received mission; receive all takes the mine's.
        run.Do("tap " + Window + "/1Button/Button1\nwait 5");
        Assert.Null(run.Find(Row(1)));
        run.Do("tap " + List + "/Receive_Button\nwait 5");
        Assert.Equal("Mission rewards received.", Route.Label(run, Window + "/text_label"));
        Assert.Equal(new[] { 1, 4 }, Received());
        lock (GameRun.Server.Lock) Assert.Equal(270, GameRun.Server.State["friend_point_now"]);    // 200, 20 from the helpers at the login, 50
        Assert.Equal(270, GetServer_UserDataMng.GetUserData().friend_point_now);
        run.Do("tap " + Window + "/1Button/Button1\nwait 5");
        Assert.Equal(2, run.Find(Rows.TrimEnd('/')).transform.childCount);
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
    }

    [Fact]
    public void UnclearedMissionShowsItsProgressAndNothingIsReceived()
    {
        var run = ToMissionList();
        int calls = GameRun.Server.Calls.Count;
        run.Do("tap " + Row(3) + "\nwait 2");
        // One login so far, three needed: the list counts the rest.
        Assert.Equal("Log in 3 times\n50 friend points\n\nLogins so far: 1. Days to go: 2.", Route.Label(run, WindowL + "/ScrollView/Draggable/text_label"));
        Assert.Equal("OK", Route.Label(run, WindowL + "/1Button/Button1/back_text"));
        run.Do("tap " + WindowL + "/1Button/Button1\nwait 3");
        Assert.DoesNotContain("receive_mission_incentive", GameRun.Server.Calls.Skip(calls));
        Assert.Empty(Received());
    }

    [Fact]
    public void RewardOverTheLimitIsRefused()
    {
        lock (GameRun.Server.Lock) GameRun.Server.State["free_corestone_now"] = 99997;
        var run = ToMissionList();
        int calls = GameRun.Server.Calls.Count;
        run.Do("tap " + Row(1) + "\nwait 2\ntap " + WindowL + "/1Button/Button1\nwait 3");

        Assert.Equal("You cannot hold more core stones.", Route.Label(run, Window + "/text_label"));
        Assert.DoesNotContain("receive_mission_incentive", GameRun.Server.Calls.Skip(calls));
        Assert.Empty(Received());
    }
}
