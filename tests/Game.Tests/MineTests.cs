using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class MineTests
{
    const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts/";
    const string Tips = Parts + "Panel_Dig_List/ScrollView/Draggable/";

    /// <summary>Title, terms agreed, the menu, the base map, then the mine through its icon.</summary>
    static GameRun ToMine()
    {
        var run = GameRun.Start();
        run.Do("wait 5\ntap UI Root/Part_Title/Panel_Title(Clone)/touch_start\nwait 2\n"
            + "tap UI Root/Part_Title/Panel_Term_window(Clone)/common_window/3Button_Triangle/Button2");
        run.WaitUntil(() => run.PartManager.currentPart == PartManager.ePart.Menu && Input.enable);
        run.Do("wait 3\ntap " + Parts + "Menu_MainUI/panel_MainMenu/Under/BaseButton\nwait 4\n"
            + "tap " + Parts + "Panel_BaseMap/Transform/Icon_04\nwait 4");
        Assert.NotNull(run.Find(Tips + "Dig_list_tip_01"));
        return run;
    }

    static string Text(GameRun run, string path) { return run.Find(path).GetComponent<UILabel>().text; }

    [Fact]
    public void ChosenMineShowsItsItemsAndStartsTheDigWithTheCrane()
    {
        var server = GameRun.Server;
        var run = ToMine();
        // Cost shown = the mine's friend points per play times the settings' minimum play count (3).
        Assert.Equal("Copper Mine", Text(run, Tips + "Dig_list_tip_01#3/Background/Label_DigTitle"));
        Assert.Equal("30", Text(run, Tips + "Dig_list_tip_01#3/Background/Point/Point_Label_01"));
        Assert.Equal("60", Text(run, Tips + "Dig_list_tip_01#2/Background/Point/Point_Label_01"));
        int calls = server.Calls.Count;
        run.Do("tap " + Tips + "Dig_list_tip_01#3\nwait 3");
        Assert.Contains("get_mine_item_list", server.Calls.Skip(calls));
        // The mine's three items (world.json mine_items "1") fill three of the five slots.
        var root = run.Find(Parts + "Panel_ClaneSelect").transform.Find("Item_Preview/Item_Root");
        var shown = Enumerable.Range(1, 5).Select(i => root.Find("Item_0" + i + "/Item_01").GetComponent<UISprite>().enabled).ToArray();
        Assert.Equal(new[] { true, true, true, false, false }, shown);
        run.Do("tap " + Parts + "Panel_ClaneSelect/UI/Challenge_Button\nwait 3");
        Assert.Contains("mine_start", server.Calls.Skip(calls));
        Assert.Equal(1, (int)((JsonObject)server.State.Data["mine"])["m_mine_detail_id"]);
        Assert.Equal(PartManager.ePart.Battle, run.PartManager.currentPart);
        // The dig left unfinished: the next start would offer to resume it.
        LocalSaveData.Instance.pre_battle_ = null;
        LocalSaveData.Instance.battle_ = null;
        LocalSaveData.Instance.save();
        server.State.Data.Remove("mine");
    }

    [Fact]
    public void TooFewFriendPointsIsRefusedWithTheGamesMessage()
    {
        var server = GameRun.Server;
        var run = ToMine();
        Assert.Equal("Deep Vein", Text(run, Tips + "Dig_list_tip_01/Background/Label_DigTitle"));
        Assert.True(server.State["friend_point_now"] < 240);
        int calls = server.Calls.Count;
        run.Do("tap " + Tips + "Dig_list_tip_01\nwait 2");
        Assert.Equal("Not enough friend points to dig here.", Text(run, Parts + "Panel_common_window/common_window/text_label"));
        Assert.DoesNotContain("get_mine_item_list", server.Calls.Skip(calls));
        Assert.DoesNotContain("mine_start", server.Calls.Skip(calls));
    }
}
