using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>The menu's home with the user's status, the helper reward popup, closed functions and stamina.</summary>
public class HomeTests
{
    public const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts";
    public const string Top = Parts + "/Menu_MainUI/panel_MainMenu/Top";

    /// <summary>From the title (terms agreed) to the menu's home, the news panel up.</summary>
    public static GameRun ToHome()
    {
        var run = GameRun.Start(newUser: true);
        run.Do("wait 5\ntap UI Root/Part_Title/Panel_Title(Clone)/touch_start\nwait 3\n" +
               "tap UI Root/Part_Title/Panel_Term_window(Clone)/common_window/3Button_Triangle/Button2");
        run.WaitUntil(() => run.Find(Parts + "/Panel_Information/OK_Button") != null);
        return run;
    }

    [Fact]
    public void HomeShowsStatusAndHelperRewardFromServer()
    {
        lock (GameRun.Server.Lock)
        {
            var s = GameRun.Server.State;
            s["rank_now"] = 7; s["bell_now"] = 1234; s["free_corestone_now"] = 30; s["pay_corestone_now"] = 12; s["friend_point_now"] = 220;
            s.Data["helper_data"] = JsonNode.Parse("{\"helper_num\": 2, \"helper_point\": 20, \"helper_user_unit\": [{\"m_unit_id\": 1, \"lvup_before\": 3, \"lvup_after\": 5, \"exp\": 40}], \"helper_names\": \"QWxpY2U=,Qm9i\"}");
            s["total_login_count"] = 3;   // mission 3 (log in 3 times, 50 friend points) cleared
        }
        var run = ToHome();
        run.Do("tap " + Parts + "/Panel_Information/OK_Button\nwait 3");

        Assert.Equal("7", Route.Label(run, Top + "/Rank_Label"));
        Assert.Equal("42", Route.Label(run, Top + "/Stone_Label"));
        Assert.Equal("1234", Route.Label(run, Top + "/Coin_Label"));
        Assert.Equal("20/20", Route.Label(run, Top + "/Stamina_Label"));
        // Helpers' names come Base64-encoded; the home decodes them, last first, and fills in the points, added to the 220.
        Assert.Equal("\nBob\nAlice\nFriends took your monsters along: they gained exp, and you got 20 friend points (now 240).",
            Route.Label(run, Parts + "/Panel_common_window_M/common_window/Gacha/Text_label"));
        // Then the helper that levelled up, the login mission's bonus and the open ranking event, one popup each.
        const string L = Parts + "/Panel_common_window_L/common_window/";
        run.Do("tap " + Parts + "/Panel_common_window_M/common_window/1Button/Button1\nwait 3");
        Assert.Equal("Level up!", Route.Label(run, L + "title_label"));
        Assert.Equal("Flame Pup grew stronger while helping friends.\nLv 3 -> Lv 5", Route.Label(run, L + "ScrollView/Draggable/text_label"));
        run.Do("tap " + L + "1Button/Button1\nwait 3");
        Assert.Equal("Login bonus", Route.Label(run, L + "title_label"));
        Assert.Equal("Login bonus for 3 logins!\nReward: [ffff00]50[-] friend points\n\nLogins in all: 3\n\nThe reward is yours.",
            Route.Label(run, L + "ScrollView/Draggable/text_label"));
        run.Do("tap " + L + "1Button/Button1\nwait 3");
        Assert.Equal("Spring Cup is open", Route.Label(run, L + "title_label"));
        Assert.Equal("Spring Cup has begun! You play in the Rookie League.", Route.Label(run, L + "ScrollView/Draggable/text_label"));
        Assert.Equal("To the ranking", Route.Label(run, L + "2Button/Button1/back_text"));
        Assert.Equal("Close", Route.Label(run, L + "2Button/Button2/back_text"));
        lock (GameRun.Server.Lock) Assert.Equal(290, GameRun.Server.State["friend_point_now"]);
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
    }

    [Fact]
    public void MoreThanThreeHelpersPutMessage1509OnItsOwnLine()
    {
        // Four helpers, no exp gained (1508); 1509 goes in front on a line of its own.
        lock (GameRun.Server.Lock)
            GameRun.Server.State.Data["helper_data"] = JsonNode.Parse("{\"helper_num\": 4, \"helper_point\": 20, \"helper_user_unit\": [], \"helper_names\": \"QWxpY2U=,Qm9i,Q2Fyb2w=,RGF2ZQ==\"}");
        var run = ToHome();
        run.Do("tap " + Parts + "/Panel_Information/OK_Button\nwait 3");

        Assert.Equal("\nDave\nCarol\nBob\nAlice\nA crowd of friends came by!\nFriends took your monsters along: you got 20 friend points (now 220).",
            Route.Label(run, Parts + "/Panel_common_window_M/common_window/Gacha/Text_label"));
    }

    [Fact]
    public void ClosedFunctionShowsClosedFuncWindow()
    {
        lock (GameRun.Server.Lock) GameRun.Server.World["invalid_ui_ids"] = JsonNode.Parse("[{\"id\": 40000}]");
        var run = ToHome();
        run.Do("tap " + Parts + "/Panel_Information/OK_Button\nwait 3\ntap " + Parts + "/Panel_common_window_M/common_window/1Button/Button1\nwait 2");
        int calls = GameRun.Server.Calls.Count;
        run.Do("tap " + Parts + "/Panel_home/top/Buttons/Button_message\nwait 2");

        Assert.Equal("This function is not open yet.", Route.Label(run, "UI Root/Panel_common_window(Clone)/common_window/text_label"));
        Assert.Null(run.Find(Parts + "/Panel_mail_list"));
        Assert.Equal(calls, GameRun.Server.Calls.Count);
    }

    [Fact]
    public void BackKeyAtHomeAsksAndGoesBackToTheTitle()
    {
        var run = ToHome();
        run.Do("tap " + Parts + "/Panel_Information/OK_Button\nwait 3\ntap " + Parts + "/Panel_common_window_M/common_window/1Button/Button1\nwait 3\n" +
               "tap " + Parts + "/Panel_common_window_L/common_window/2Button/Button2\nwait 3");
        // The phone's back key, pressed and let go.
        run.Do("key Escape\nwait 2");
        const string W = Parts + "/Panel_common_window/common_window/";
        Assert.Equal("Leave the game and go back to the title screen?", Route.Label(run, W + "text_label"));
        Assert.Equal("Yes", Route.Label(run, W + "2Button/Button1/back_text"));
        Assert.Equal("No", Route.Label(run, W + "2Button/Button2/back_text"));
        run.Do("tap " + W + "2Button/Button1\nwait 5");
        Assert.Equal(PartManager.ePart.Title, run.PartManager.currentPart);
    }

    [Fact]
    public void BannersOpenTheirEventQuestsAndTheirGacha()
    {
        var run = ToHome();
        run.Do("tap " + Parts + "/Panel_Information/OK_Button\nwait 3\ntap " + Parts + "/Panel_common_window_M/common_window/1Button/Button1\nwait 2\n" +
               "tap " + Parts + "/Panel_home/bottom/Buttons/Button_Event_B\nwait 6");
        // world.json's second banner: type 4 with value 2, the event area's Weekend Cave opened on its quests.
        Assert.Equal("Weekend Cave", Route.Label(run, Top + "/Sub_Quest_Window/SubTitle_Label"));
        Assert.Equal("Weekend Cave 1", Route.Label(run, Parts + "/Panel_quest_list/ScrollView/Draggable/Quest_list_tip_01/Background/Label_QuestTitle"));

        // Home again, and the first: type 1 with value 1, the unit gacha 1, whose tip opens on its status.
        run.Do("tap " + Parts + "/Menu_MainUI/panel_MainMenu/Top/HomeButton\nwait 6\ntap " + Parts + "/Panel_home/bottom/Buttons/Button_Event_A\nwait 6");
        Assert.Equal("Gacha", Route.Label(run, Top + "/Sub_Window/SubTitle_Label"));
        Assert.NotNull(run.Find(Parts + "/Panel_Gacha/ScrollView/Draggable/tip_0001_9998/Tween_01/Scroll_Area/Draggable/Gacha_List_Status_Tip_01(Clone)"));
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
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
        Assert.Equal("18/20", Route.Label(run, Top + "/Stamina_Label"));
        run.Do("wait 10");
        Assert.Equal("19/20", Route.Label(run, Top + "/Stamina_Label"));
    }

    const string Rebuild = Parts + "/Panel_Rebuild";

    /// <summary>Home, its popups closed, then the menu's Base button and the base map's headquarters.</summary>
    static GameRun ToHeadquarters()
    {
        var run = ToHome();
        run.Do("tap " + Parts + "/Panel_Information/OK_Button\nwait 3\ntap " + Parts + "/Panel_common_window_M/common_window/1Button/Button1\nwait 2\n" +
               "tap " + Parts + "/Menu_MainUI/panel_MainMenu/Under/BaseButton\nwait 4\ntap " + Parts + "/Panel_BaseMap/Transform/Icon_01\nwait 4");
        return run;
    }

    [Fact]
    public void HeadquartersUpgradesTheMineAndTakesItsCost()
    {
        var run = ToHeadquarters();
        // The mine is in front: level 1, the next level costs 2000 of the 5000 bells.
        Assert.Equal("Lv 1", Route.Label(run, Rebuild + "/Rotate_List/A/Rebuild_Dig(Clone)/BG_02/Label_Potential"));
        Assert.Equal("Cost: 2000 bells", Route.Label(run, Rebuild + "/Caption/BG_01/BG_03/Label_Cost"));
        Assert.True(run.Find(Rebuild + "/Rebuild_Button").GetComponent<MenuParts_Button>().isEnabled());
        // The prefab joins Rebuild_Button to OnClick_Rebuild_Button; the console reaches that handler
        // through the child that setupButton made for it.
        run.Do("tap " + Rebuild + "/Scroll_Collider/Team_left_Button/Rebuild_Button\nwait 5");
        // LevelUp_Rebuild's clip event refreshes the panel at once: the next level's cost.
        Assert.Equal("Cost: 3000 bells", Route.Label(run, Rebuild + "/Caption/BG_01/BG_03/Label_Cost"));

        Assert.Contains("upgrade_mine", GameRun.Server.Calls);
        Assert.Equal(2, GetServer_UserBaseMng.GetUserBase().mine_lv);
        Assert.Equal(3000, GetServer_UserDataMng.GetUserData().bell_now);
        lock (GameRun.Server.Lock)
        {
            Assert.Equal(2, (int)GameRun.Server.State.Obj("user_base")["mine_lv"]);
            Assert.Equal(3000, GameRun.Server.State["bell_now"]);
        }
        // Back to the base map and in again: the mine shows its new level and the next cost.
        run.Do("tap " + Top + "/Sub_Window/BackButton\nwait 4\ntap " + Parts + "/Panel_BaseMap/Transform/Icon_01\nwait 4");
        Assert.Equal("Lv 2", Route.Label(run, Rebuild + "/Rotate_List/A/Rebuild_Dig(Clone)/BG_02/Label_Potential"));
        Assert.Equal("Cost: 3000 bells", Route.Label(run, Rebuild + "/Caption/BG_01/BG_03/Label_Cost"));
        Assert.Equal("3000", Route.Label(run, Top + "/Coin_Label"));
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
    }

    [Fact]
    public void HeadquartersUpgradeWithTooFewBellsIsOff()
    {
        lock (GameRun.Server.Lock) GameRun.Server.State["bell_now"] = 1500;
        var run = ToHeadquarters();
        int calls = GameRun.Server.Calls.Count;
        run.Do("tap " + Rebuild + "/Rebuild_Button\nwait 3");

        Assert.Equal("Cost: 2000 bells", Route.Label(run, Rebuild + "/Caption/BG_01/BG_03/Label_Cost"));
        Assert.False(run.Find(Rebuild + "/Rebuild_Button").GetComponent<MenuParts_Button>().isEnabled());
        Assert.DoesNotContain("upgrade_mine", GameRun.Server.Calls.Skip(calls));
        lock (GameRun.Server.Lock) Assert.Equal(1, (int)GameRun.Server.State.Obj("user_base")["mine_lv"]);
    }
}
