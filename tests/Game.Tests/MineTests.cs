using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class MineTests
{
    const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts/";
    const string Tips = Parts + "Panel_Dig_List/ScrollView/Draggable/";

    /// <summary>The menu, the base map, then the mine through its icon.</summary>
    static GameRun ToMine()
    {
        var run = Route.ToBaseMap("Transform/Icon_04");
        Assert.NotNull(run.Find(Tips + "Dig_list_tip_01"));
        return run;
    }

    [Fact]
    public void ChosenMineShowsItsItemsAndStartsTheDigWithTheCrane()
    {
        var server = GameRun.Server;
        var run = ToMine();
        // Cost shown = the mine's friend points per play times the settings' minimum play count (3);
        // the Training Ground's event (world.json mine_events "2": ev_type 3) makes a play cost its ev_value, 15.
        Assert.Equal("Copper Mine", Route.Label(run, Tips + "Dig_list_tip_01#3/Background/Label_DigTitle"));
        Assert.Equal("30", Route.Label(run, Tips + "Dig_list_tip_01#3/Background/Point/Point_Label_01"));
        Assert.Equal("Training Ground", Route.Label(run, Tips + "Dig_list_tip_01#2/Background/Label_DigTitle"));
        Assert.Equal("45", Route.Label(run, Tips + "Dig_list_tip_01#2/Background/Point/Point_Label_01"));
        Assert.Equal(TextMessage.Instance.getMessage(4113), Route.Label(run, Tips + "Dig_list_tip_01#2/Background/Event_Type"));
        Assert.Null(run.Find(Tips + "Dig_list_tip_01#3/Background/Event_Type"));
        int calls = server.Calls.Count;
        run.Do("tap " + Tips + "Dig_list_tip_01#2\nwait 3");
        Assert.Contains("get_mine_item_list", server.Calls.Skip(calls));
        // The mine's three items (world.json mine_items "2") fill three of the five slots.
        var root = run.Find(Parts + "Panel_ClaneSelect").transform.Find("Item_Preview/Item_Root");
        var shown = Enumerable.Range(1, 5).Select(i => root.Find("Item_0" + i + "/Item_01").GetComponent<UISprite>().enabled).ToArray();
        Assert.Equal(new[] { true, true, true, false, false }, shown);
        run.Do("tap " + Parts + "Panel_ClaneSelect/UI/Challenge_Button\nwait 3");
        Assert.Contains("mine_start", server.Calls.Skip(calls));
        Assert.Equal(2, (int)((JsonObject)server.State.Data["mine"])["m_mine_detail_id"]);
        Assert.Equal(PartManager.ePart.Battle, run.PartManager.currentPart);
        // What can be dug is what the list showed; the three plays (45) are paid at the start: the friend points
        // the dig shows left are the server's (200, and 20 from the helpers at the login).
        Assert.Equal(new[] { 3, 4, 10 }, Part_Battle.instance._saveData.gimmick_data.Select(g => g.m_incentive_id).OrderBy(i => i));
        Assert.Equal(175, server.State["friend_point_now"]);
        Assert.Equal(175, Part_Battle.instance._codedData.rest_friend_point.Value);
    }

    [Fact]
    public void TooFewFriendPointsIsRefusedWithTheGamesMessage()
    {
        var server = GameRun.Server;
        var run = ToMine();
        Assert.Equal("Deep Vein", Route.Label(run, Tips + "Dig_list_tip_01/Background/Label_DigTitle"));
        Assert.True(server.State["friend_point_now"] < 240);
        int calls = server.Calls.Count;
        run.Do("tap " + Tips + "Dig_list_tip_01\nwait 2");
        Assert.Equal("Not enough friend points to dig here.", Route.Label(run, Parts + "Panel_common_window/common_window/text_label"));
        Assert.DoesNotContain("get_mine_item_list", server.Calls.Skip(calls));
        Assert.DoesNotContain("mine_start", server.Calls.Skip(calls));
    }

    const string Window = "UI Root/Part_Battle/Panel_common_window_battle/common_window/";

    /// <summary>The Copper Mine (10 friend points a play) started from the list and its three free drops made with the crane:
    /// the first and second catch Gimmick_01's prizes 1 and 3 (world.json mine_items "1": 500 bells, an evolution stone).</summary>
    static GameRun ToDrawsUsedUp()
    {
        var run = ToMine();
        run.Do("tap " + Tips + "Dig_list_tip_01#3\nwait 3\ntap " + Parts + "Panel_ClaneSelect/UI/Challenge_Button\nwait 12\n" +
            "touch 400 250\nwait 6\ntouch 300 250\nwait 6\ntouch 200 250\nwait 6");
        Assert.Equal(3, Part_Battle.instance._codedData.play_count.Value);
        return run;
    }

    [Fact]
    public void WhenTheDrawsAreUsedUpTheDigEndsOnRequestAndItsResultIsShown()
    {
        var server = GameRun.Server;
        int stones = (int)server.State.Find("u_evolution_item", 1)["num"];
        var run = ToDrawsUsedUp();
        Assert.Equal(new[] { 3, 2 }, Part_Battle.instance._saveData.get_drops.Select(d => d.incentive.id));
        // 200, 20 from the helpers at the login, 30 paid at mine_start for the three plays
        Assert.Equal("Play on with friend points? One play costs 10; you have 190.", Route.Label(run, Window + "text_label"));
        run.Do("tap " + Window + "2Button/Button2\nwait 2");
        Assert.Equal("End the dig here?", Route.Label(run, Window + "text_label"));
        Assert.DoesNotContain("get_mine_result", server.Calls);
        Assert.Equal(190, server.State["friend_point_now"]);
        // Yes; the end panel waits for a touch, then the tip window with one of the mine's tips (200 on).
        run.Do("tap " + Window + "2Button/Button1\nwait 5\ntouch 320 480\nwait 3");
        Assert.Equal("Tip", Route.Label(run, Window + "with_Title/Title_label"));
        Assert.InRange(TextMessage.Instance.getMessageID(Route.Label(run, Window + "with_Title/text_label")), 200, 202);
        run.Do("tap " + Window + "1Button/Button1\nwait 10");
        Assert.Contains("get_mine_result", server.Calls);
        Assert.Equal(190, server.State["friend_point_now"]);
        Assert.Equal(5500, server.State["bell_now"]);
        Assert.Equal(stones + 1, (int)server.State.Find("u_evolution_item", 1)["num"]);
        Assert.NotNull(run.Find("UI Root/Part_Menu/Menu_Manager_UI/MenuManager_ResultMine"));
        Assert.Equal("500", Route.Label(run, Parts + "Panel_quest_result/01_Points/Value_Money"));
        Assert.Equal("5000", Route.Label(run, Parts + "Menu_MainUI/panel_MainMenu/Top/Coin_Label"));
        // A touch counts the points over and shows the stone; another goes back to the mine list.
        run.Do("touch 320 480\nwait 3");
        Assert.Equal("5500", Route.Label(run, Parts + "Menu_MainUI/panel_MainMenu/Top/Coin_Label"));
        Assert.Equal(1, run.Find(Parts + "Panel_quest_result/03_GetItems/Table").transform.childCount);
        run.Do("touch 320 480\nwait 10");
        Assert.Equal("Friend points: 190", Route.Label(run, Parts + "Panel_Dig_List/UI/Top/Point_Window/SortOrder_Label"));
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void TheEndButtonAsksFirstThenEndsTheDigWithItsResult()
    {
        var server = GameRun.Server;
        var run = ToMine();
        run.Do("tap " + Tips + "Dig_list_tip_01#3\nwait 3\ntap " + Parts + "Panel_ClaneSelect/UI/Challenge_Button\nwait 12\n" +
            "tap UI Root/Part_Battle/Panel_miningtop/End_Button\nwait 2");
        Assert.Equal("Leave the mine now? The dig ends and you keep what you have found.", Route.Label(run, Window + "text_label"));
        Assert.Equal("Yes", Route.Label(run, Window + "2Button/Button1/back_text"));
        Assert.Equal("No", Route.Label(run, Window + "2Button/Button2/back_text"));
        run.Do("tap " + Window + "2Button/Button1\nwait 5\ntouch 320 480\nwait 3\ntap " + Window + "1Button/Button1\nwait 10");
        Assert.Contains("get_mine_result", server.Calls);
        Assert.NotNull(run.Find("UI Root/Part_Menu/Menu_Manager_UI/MenuManager_ResultMine"));
    }

    [Fact]
    public void PlayingOnTakesFriendPointsForEachDrawAndTheDigEndsWhenTheyRunOut()
    {
        var server = GameRun.Server;
        server.State["friend_point_now"] = 20;    // 40 with the helpers' 20 at the login
        var run = ToDrawsUsedUp();
        Assert.Equal("Play on with friend points? One play costs 10; you have 10.", Route.Label(run, Window + "text_label"));
        run.Do("tap " + Window + "2Button/Button1\nwait 3\ntouch 400 250\nwait 8");
        Assert.Equal(0, Part_Battle.instance._codedData.rest_friend_point.Value);
        Assert.Equal("Friend points", Route.Label(run, Window + "with_Title/Title_label"));
        Assert.Equal("No friend points left for another play. The dig ends here.", Route.Label(run, Window + "with_Title/text_label"));
        run.Do("tap " + Window + "1Button/Button1\nwait 5\ntouch 320 480\nwait 3\ntap " + Window + "1Button/Button1\nwait 10");
        Assert.Contains("get_mine_result", server.Calls);
        Assert.Equal(0, server.State["friend_point_now"]);
        Assert.NotNull(run.Find("UI Root/Part_Menu/Menu_Manager_UI/MenuManager_ResultMine"));
    }

    [Fact]
    public void ADigLeftUnfinishedIsCancelledAtTheNextStartWithMineCancel()
    {
        var server = GameRun.Server;
        ToMine().Do("tap " + Tips + "Dig_list_tip_01#3\nwait 3\ntap " + Parts + "Panel_ClaneSelect/UI/Challenge_Button\nwait 12");
        Assert.NotNull(server.State.Data["mine"]);
        var run = GameRun.Start();
        const string Title = "UI Root/Part_Title/Panel_common_window(Clone)/common_window/";
        run.Do("wait 5\ntap UI Root/Part_Title/Panel_Title(Clone)/touch_start\nwait 5\ntap " + Title + "2Button/Button2\nwait 2\ntap " + Title + "2Button/Button1\nwait 8");
        Assert.Contains("mine_cancel", server.Calls);
        Assert.DoesNotContain("battle_cancel", server.Calls);
        Assert.Null(server.State.Data["mine"]);
        Assert.Equal(190, server.State["friend_point_now"]);    // 200, 20 from the helpers; the three plays paid at mine_start stay paid
        Assert.Equal(PartManager.ePart.Menu, run.PartManager.currentPart);
    }
}
