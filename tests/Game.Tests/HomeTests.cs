using System;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>Issue 18: the menu's home with the user's status, the helper reward popup, closed functions and stamina.</summary>
public class HomeTests : IDisposable
{
    public const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts";
    public const string Top = Parts + "/Menu_MainUI/panel_MainMenu/Top";

    readonly JsonObject saved_;
    readonly JsonNode savedClosed_;

    public HomeTests()
    {
        var server = GameRun.Server;
        lock (server.Lock)
        {
            saved_ = (JsonObject)server.State.Data.DeepClone();
            savedClosed_ = server.World["invalid_ui_ids"].DeepClone();
        }
    }

    /// <summary>The server's user and world as they were before the test.</summary>
    public void Dispose()
    {
        var server = GameRun.Server;
        lock (server.Lock)
        {
            server.State.Data.Clear();
            foreach (var kv in saved_) server.State.Data[kv.Key] = kv.Value?.DeepClone();
            server.World["invalid_ui_ids"] = savedClosed_.DeepClone();
        }
    }

    /// <summary>From the title (terms agreed) to the menu's home, the news panel up.</summary>
    public static GameRun ToHome()
    {
        var run = GameRun.Start(newUser: true);
        run.Do("wait 5\ntap UI Root/Part_Title/Panel_Title(Clone)/touch_start\nwait 3\n" +
               "tap UI Root/Part_Title/Panel_Term_window(Clone)/common_window/3Button_Triangle/Button2");
        run.WaitUntil(() => run.Find(Parts + "/Panel_Information/OK_Button") != null);
        return run;
    }

    public static string Label(GameRun run, string path) { return run.Find(path).GetComponent<UILabel>().text; }

    [Fact]
    public void HomeShowsStatusAndHelperRewardFromServer()
    {
        lock (GameRun.Server.Lock)
        {
            var s = GameRun.Server.State;
            s["rank_now"] = 7; s["bell_now"] = 1234; s["free_corestone_now"] = 30; s["pay_corestone_now"] = 12; s["friend_point_now"] = 220;
            s.Data["helper_data"] = JsonNode.Parse("{\"helper_num\": 2, \"helper_point\": 20, \"helper_user_unit\": [], \"helper_names\": \"QWxpY2U=,Qm9i\"}");
        }
        var run = ToHome();
        run.Do("tap " + Parts + "/Panel_Information/OK_Button\nwait 3");

        Assert.Equal("7", Label(run, Top + "/Rank_Label"));
        Assert.Equal("42", Label(run, Top + "/Stone_Label"));
        Assert.Equal("1234", Label(run, Top + "/Coin_Label"));
        Assert.Equal("20/20", Label(run, Top + "/Stamina_Label"));
        // Helpers' names come Base64-encoded; the home decodes them, last first, and fills in the points.
        Assert.Equal("\nBob\nAlice\nFriends took your monsters along: you got 20 friend points (now 220).",
            Label(run, Parts + "/Panel_common_window_M/common_window/Gacha/Text_label"));
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
    }

    [Fact]
    public void ClosedFunctionShowsClosedFuncWindow()
    {
        lock (GameRun.Server.Lock) GameRun.Server.World["invalid_ui_ids"] = JsonNode.Parse("[{\"id\": 40000}]");
        var run = ToHome();
        run.Do("tap " + Parts + "/Panel_Information/OK_Button\nwait 3\ntap " + Parts + "/Panel_common_window_M/common_window/1Button/Button1\nwait 2");
        int calls = GameRun.Server.Calls.Count;
        run.Do("tap " + Parts + "/Panel_home/top/Buttons/Button_message\nwait 2");

        Assert.Equal("This function is not open yet.", Label(run, "UI Root/Panel_common_window(Clone)/common_window/text_label"));
        Assert.Null(run.Find(Parts + "/Panel_mail_list"));
        Assert.Equal(calls, GameRun.Server.Calls.Count);
    }

    [Fact]
    public void StaminaRecoversWithGameTime()
    {
        lock (GameRun.Server.Lock)
        {
            // 18 of 20, the next point (every 300 s) due in about 5 s.
            GameRun.Server.State["stamina_now"] = 18;
            GameRun.Server.State.Data["stamina_at"] = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 295;
        }
        var run = ToHome();
        Assert.Equal("18/20", Label(run, Top + "/Stamina_Label"));
        run.Do("wait 10");
        Assert.Equal("19/20", Label(run, Top + "/Stamina_Label"));
    }
}
