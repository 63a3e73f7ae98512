/*
 * Checks the in-game shop against the shared test server: extending the monster box, buying core
 * stones, the age popup, and the stone shop reached from a battle's game over. Each test sets the
 * server's free and paid stone counts as it needs, reaches the shop through Route.ToMenu and the
 * shop button, taps through the confirm windows, then compares window labels and server state.
 * Purchases are expected to stop after begin_buy_corestone, so no stones are granted.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
    const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts/";
    /// <summary>
    /// The menu's shared confirm window; text_label and the 2Button buttons are read and tapped
    /// under it.
    /// </summary>
    const string Window = Parts + "Panel_common_window/common_window/";

    /// <summary>The menu, then the shop through its button.</summary>
    static GameRun ToShop()
    {
        var run = Route.ToMenu();
        run.Do("wait 3\ntap " + Parts + "Menu_MainUI/panel_MainMenu/Under/ShopButton/ShopButton\nwait 5");
        // The friend tip's presence shows the shop list has loaded before the caller taps a row.
        Assert.NotNull(run.Find(Parts + "Panel_Shop/ScrollView/Draggable/07_Friend_Set_tip"));
        return run;
    }

    [Fact]
    public void MonsterBoxExtensionSpendsAStoneAndRaisesTheLimit()
    {
        var server = GameRun.Server;
        // The game checks each exchange against one stone (MenuScreen_ShopListSelect): one is enough, and the server charges that.
        server.State["free_corestone_now"] = 1;
        server.State["pay_corestone_now"] = 0;
        // The box limit before the extension; one extension is expected to add 5, so 100 would
        // become 105.
        int box = server.State["unit_max"];
        var run = ToShop();
        run.Do("tap " + Parts + "Panel_Shop/ScrollView/Draggable/03_MonsBox_tip\nwait 2");
        Assert.Equal("Raise the monster box from " + box + " to " + (box + 5) + " for a core stone?", Route.Label(run, Window + "text_label"));
        run.Do("tap " + Window + "2Button/Button1\nwait 5");
        Assert.Equal("The monster box now holds " + (box + 5) + ".", Route.Label(run, Window + "text_label"));
        Assert.Equal(box + 5, server.State["unit_max"]);
        // Free plus paid must be 0: the one stone seeded above was spent.
        Assert.Equal(0, server.State["free_corestone_now"] + server.State["pay_corestone_now"]);
        // The menu's stone counter must reflect the spend, not only the server.
        Assert.Equal("0", Route.Label(run, Parts + "Menu_MainUI/panel_MainMenu/Top/Stone_Label"));
    }

    [Fact]
    public void CoreStonePurchaseIsUnpaidSoNothingIsGranted()
    {
        var server = GameRun.Server;
        int stones = server.State["free_corestone_now"] + server.State["pay_corestone_now"];
        var run = ToShop();
        // Counted after reaching the shop, so only calls from the purchase are checked.
        int calls = server.Calls.Count;
        run.Do("tap " + Parts + "Panel_Shop/ScrollView/Draggable/01_Buy_CoreStone_tip\nwait 2\n"
            + "tap " + Parts + "Panel_Shop_Age/Pos/Button_Set/Button3\nwait 3");
        Assert.Equal("x500", Route.Label(run, Parts + "Panel_Shop_Buy/ScrollView/Draggable/01/BG/Label_01"));
        // The long wait leaves time for the purchase to fail and its message to appear.
        run.Do("tap " + Parts + "Panel_Shop_Buy/ScrollView/Draggable/01/BG/Button_01\nwait 10");
        Assert.Equal("The purchase did not go through. No core stones were added.", Route.Label(run, Window + "text_label"));
        var after = server.Calls.Skip(calls).ToList();
        Assert.Contains("begin_buy_corestone", after);
        // The purchase began but was never finished, which is why the stone total must be
        // unchanged.
        Assert.DoesNotContain("end_buy_corestone", after);
        Assert.Equal(stones, server.State["free_corestone_now"] + server.State["pay_corestone_now"]);
    }

    [Fact]
    public void WithoutStonesAnExtensionOffersTheStoneShopInstead()
    {
        var server = GameRun.Server;
        int friends = server.State["friend_max"];
        server.State["free_corestone_now"] = 0;
        server.State["pay_corestone_now"] = 0;
        var run = ToShop();
        run.Do("tap " + Parts + "Panel_Shop/ScrollView/Draggable/07_Friend_Set_tip\nwait 2\ntap " + Window + "2Button/Button1\nwait 3");
        Assert.Equal("You do not have enough core stones. Buy some?", Route.Label(run, Window + "text_label"));
        // With no stone, the extension is not made and the friend limit is unchanged.
        Assert.Equal(friends, server.State["friend_max"]);
    }

    [Fact]
    public void AgePopupShowsTheCapsTheServerSets()
    {
        var run = ToShop();
        run.Do("tap " + Parts + "Panel_Shop/ScrollView/Draggable/01_Buy_CoreStone_tip\nwait 2");
        // Both caps are read from the age popup's labels.
        Assert.Equal("Up to 5,000 yen a month", Route.Label(run, Parts + "Panel_Shop_Age/Pos/Button_Set/label_01"));
        Assert.Equal("Up to 10,000 yen a month", Route.Label(run, Parts + "Panel_Shop_Age/Pos/Button_Set/label_02"));
    }

    [Fact]
    public void AtGameOverWithoutStonesTheBattleShopSellsStonesOnlyForPayThenTheGameOverAsksAgain()
    {
        var server = GameRun.Server;
        server.State["free_corestone_now"] = 0;
        server.State["pay_corestone_now"] = 0;
        // Game over is reached with no stones, so the continue path has to offer the shop.
        var run = QuestTests.ToGameOver();
        const string Battle = "UI Root/Part_Battle/", Window = Battle + "Panel_common_window_battle/common_window/";
        // Button1 of the battle window's 3Button_Gacha row asks to continue, which with no stones
        // brings the shop prompt.
        run.Do("touch 320 480\nwait 3\ntap " + Battle + "Panel_common_window_M_battle/common_window/3Button_Gacha/Button1\nwait 2");
        Assert.Equal("You have no core stones to continue. Go to the shop?", Route.Label(run, Window + "text_label_l"));
        run.Do("tap " + Window + "2Button/Button1\nwait 5\ntap " + Battle + "Panel_Shop_Age(Clone)/Pos/Button_Set/Button3\nwait 3");
        Assert.Equal("x500", Route.Label(run, Battle + "Panel_Shop_Buy_Battle(Clone)/ScrollView/Draggable/01/BG/Label_01"));
        run.Do("tap " + Battle + "Panel_Shop_Buy_Battle(Clone)/ScrollView/Draggable/01/BG/Button_01\nwait 10");
        Assert.Equal("The purchase did not go through. No core stones were added.", Route.Label(run, Battle + "Panel_common_window(Clone)/common_window/text_label"));
        // Checked over all recorded calls, not only those after this test began.
        Assert.Contains("begin_buy_corestone", server.Calls);
        Assert.DoesNotContain("end_buy_corestone", server.Calls);
        // Closing the failure window and backing out of the battle shop returns to the continue
        // prompt.
        run.Do("tap " + Battle + "Panel_common_window(Clone)/common_window/1Button/Button1\nwait 2\n" +
            "tap " + Battle + "Panel_Shop_Buy_Battle(Clone)/Sub_Window/BackButton/BackButton\nwait 5");
        Assert.Equal("Spend a core stone to continue the battle? You hold 0.", Route.Label(run, Battle + "Panel_common_window_M_battle/common_window/Continue"));
        Assert.Equal(0, server.State["free_corestone_now"] + server.State["pay_corestone_now"]);
        // The continue was never sent, and no exception was recorded during the run.
        Assert.DoesNotContain("battle_continue", server.Calls);
        Assert.Empty(PlayerLoop.exceptions);
    }
}
