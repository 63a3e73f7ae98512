/*
 * Plays quests end to end. Each test climbs from the title through the quest button, the first
 * area and its dungeon to a quest tip, then on to the helper and deck when it needs them. It then
 * drives the battle with taps, screen touches and the menu key. Asserts compare the fake server's
 * Calls and State, such as stamina, core stones, exp and items, before and after, and read battle
 * objects through Part_Battle.instance. ToDeck can rewrite quest 2's enemy lot in the server's
 * World data before the start, and ToGameOver builds on that with cranes weakened on the server.
 * Most tests end by checking that PlayerLoop.exceptions is empty.
 */
using UnityEngine;
using Xunit;

/// <summary>Quest battle: area, dungeon, quest, helper and deck chosen in the menu, then the battle.</summary>
public class QuestTests
{
    /// <summary>
    /// The menu's parts root, with a trailing slash so that segments can be appended directly.
    /// </summary>
    const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts/";

    /// <summary>From the title to the deck of the quest at the list's tip (1: Meadow 3, 2: Meadow 2); with sturdy,
    /// the server's lot for quest 2 is enemy 3 in both stages (1200 HP: the units thrown do not fell it before its turn).</summary>
    static GameRun ToDeck(int tip, bool sturdy = false)
    {
        // Rewrites the server's World data for quest "2" before the run starts. Each inner array
        // lists one stage's enemy ids, here enemy 3 alone in both stages.
        if (sturdy) GameRun.Server.World["quest_data"]["2"] = System.Text.Json.Nodes.JsonNode.Parse("{\"stages\": [[3], [3]]}");
        var run = ToQuest(tip);
        // Taps the first helper in the friend list, which leads to the deck select.
        run.Do("tap " + Parts + "Panel_quest_friend_list/ScrollView/Draggable/Quest_friend_list_tip_01\nwait 5");
        return run;
    }

    /// <summary>From the title to the tap on the quest at the list's tip.</summary>
    static GameRun ToQuest(int tip)
    {
        var run = GameRun.Start(true);
        run.Do("wait 5\ntap UI Root/Part_Title/Panel_Title(Clone)/touch_start\nwait 2\n" +
            "tap UI Root/Part_Title/Panel_Term_window(Clone)/common_window/3Button_Triangle/Button2\nwait 12\n" +
            "tap " + Parts + "Menu_MainUI/panel_MainMenu/Under/QuestButton/QuestButton\nwait 5\n" +
            "tap " + Parts + "Panel_map_area_select/ScrollView/Draggable/Map_01(Clone)/Icon_01/Icon_01\nwait 5\n" +
            "tap " + Parts + "Panel_map_area_01_d02/point_01/map_icon_dungeon_01/map_icon_dungeon_01\nwait 5\n" +
            "tap " + Parts + "Panel_quest_list/ScrollView/Draggable/Quest_list_tip_01#" + tip + "\nwait 5");
        return run;
    }

    [Fact]
    public void TooLittleStaminaForTheQuestOffersARefillForACoreStone()
    {
        var server = GameRun.Server;
        // Stamina is zeroed before the start, so tapping quest 2 brings up the refill offer. Free
        // and paid stones are summed because the check only counts their total.
        server.State["stamina_now"] = 0;
        int stones = server.State["free_corestone_now"] + server.State["pay_corestone_now"];
        var run = ToQuest(2);
        const string Window = Parts + "Panel_common_window/common_window/";
        Assert.Equal("You do not have enough stamina. Refill it for a core stone?", Text(run, Window + "text_label"));
        // Button1 accepts the refill. shop_stamina_recovery must be the last call, and stamina
        // returns to stamina_max.
        run.Do("tap " + Window + "2Button/Button1\nwait 5");
        Assert.Equal("shop_stamina_recovery", server.Calls[server.Calls.Count - 1]);
        // A refill costs one core stone, as the game checks.
        Assert.Equal(stones - 1, server.State["free_corestone_now"] + server.State["pay_corestone_now"]);
        Assert.Equal(server.State["stamina_max"], server.State["stamina_now"]);
        Assert.Equal("Your stamina is full again.", Text(run, Window + "text_label"));
    }

    [Fact]
    public void ChallengeStartsTheBattleAndTakesStamina()
    {
        var server = GameRun.Server;
        var run = ToDeck(2);
        // Stamina is read at the deck, after every menu step, so the difference comes from the
        // challenge alone. Quest 2 takes 4.
        int stamina = server.State["stamina_now"];
        run.Do("tap " + Parts + "Panel_deckselect/Challenge_Button/Challenge_Button\nwait 8");
        Assert.Equal("battle_start", server.Calls[server.Calls.Count - 1]);
        Assert.Equal(stamina - 4, server.State["stamina_now"]);
        Assert.Equal(PartManager.ePart.Battle, run.PartManager.currentPart);
        Assert.NotNull(run.Find("UI Root/Part_Battle/Panel_battletop"));
    }

    [Fact]
    public void ATutorialWhoseScriptIsNotThereEndsAndTheNextQuestStillGetsItsCrane()
    {
        // Tutorial 23 (bit_flag 4194304) not yet played: the login goes straight to the first area's dungeons, which
        // start it; Resources holds the scripts of tutorials 1 and 2 only.
        GameRun.Server.State["tutorial_step"] = GameRun.Server.State["tutorial_step"] & ~4194304;
        var run = GameRun.Start(true);
        // No quest button tap: after the login the run is already on the first area's dungeon map.
        run.Do("wait 5\ntap UI Root/Part_Title/Panel_Title(Clone)/touch_start\nwait 2\n" +
            "tap UI Root/Part_Title/Panel_Term_window(Clone)/common_window/3Button_Triangle/Button2\nwait 12\n" +
            "tap " + Parts + "Panel_map_area_01_d02/point_01/map_icon_dungeon_01/map_icon_dungeon_01\nwait 5\n" +
            "tap " + Parts + "Panel_quest_list/ScrollView/Draggable/Quest_list_tip_01#2\nwait 5\n" +
            "tap " + Parts + "Panel_quest_friend_list/ScrollView/Draggable/Quest_friend_list_tip_01\nwait 5\n" +
            "tap " + Parts + "Panel_deckselect/Challenge_Button/Challenge_Button\nwait 12");
        // The crane comes through the same loader, which the tutorial's load must leave free.
        Assert.NotNull(Part_Battle.instance._selecter._controllCrane?._crane);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void QuestNotOpenIsRefusedWithTheErrorWindow()
    {
        var server = GameRun.Server;
        // Quest 1 is not open. battle_start is still the last call, but stamina is unchanged, and
        // the UI tree dumped by the script must contain "(500001)" while no battle top appears.
        var run = ToDeck(1);
        int stamina = server.State["stamina_now"];
        // Do returns the script's output, here the tree printed under UI Root.
        string tree = run.Do("tap " + Parts + "Panel_deckselect/Challenge_Button/Challenge_Button\nwait 8\ntree UI Root");
        Assert.Equal("battle_start", server.Calls[server.Calls.Count - 1]);
        Assert.Equal(stamina, server.State["stamina_now"]);
        Assert.Contains("(500001)", tree);
        Assert.Null(run.Find("UI Root/Part_Battle/Panel_battletop"));
    }

    [Fact]
    public void TapsInTheLowerBandMoveAndDropTheCraneAndTheEnemiesStrikeBack()
    {
        // Sturdy enemies survive the first two drops, so the crane is still in play for the
        // enemies' turn.
        var run = ToDeck(2, true);
        run.Do("tap " + Parts + "Panel_deckselect/Challenge_Button/Challenge_Button\nwait 12");
        var battle = Part_Battle.instance;
        var crane = battle._selecter._controllCrane._crane;
        // The crane is in its normal state before any touch, and its HP is kept for the later
        // comparison.
        Assert.Equal(CraneController.eCraneState.CraneState_NORMAL, crane.enumCraneState_);
        int hp = crane.hp_current;
        // The phone's menu key opens the pause menu, as its button does; its back button closes it and the battle goes on.
        run.Do("key Menu\nwait 2");
        Assert.NotNull(run.Find("UI Root/Part_Battle/Panel_battlemenu/Button_Back"));
        run.Do("tap UI Root/Part_Battle/Panel_battlemenu/Button_Back\nwait 2");
        Assert.Null(run.Find("UI Root/Part_Battle/Panel_battlemenu"));
        // A touch 26% up the screen at x 400 of 640: the crane goes to x 0.82 (of -2..2) and drops.
        run.Do("touch 400 250\nwait 0.5");
        Assert.Equal(CraneController.eCraneState.CraneState_DOWN, crane.enumCraneState_);
        Assert.InRange(crane.craneTransform.position.x, 0.8f, 0.84f);
        // The wait of 4 lets the first drop finish before the second touch at x 300. After both,
        // play_count is 2.
        run.Do("wait 4\ntouch 300 250\nwait 8");
        Assert.Equal(2, battle._codedData.play_count.Value);
        // The enemies' turn came after the second drop: their attack took the crane's HP.
        Assert.True(crane.hp_current < hp);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void GivingUpFromThePauseMenuAsksFirstThenEndsTheQuestOnTheServer()
    {
        var server = GameRun.Server;
        var run = ToDeck(2);
        // The battle top's menu button opens the pause menu, whose Button_Continue leads to the
        // give-up question.
        run.Do("tap " + Parts + "Panel_deckselect/Challenge_Button/Challenge_Button\nwait 12\n" +
            "tap UI Root/Part_Battle/Panel_battletop/menu\nwait 2\ntap UI Root/Part_Battle/Panel_battlemenu/Button_Continue\nwait 2");
        Assert.Equal("Give up this quest? The stamina used is not returned.", run.Find(BattleWindow + "text_label").GetComponent<UILabel>().text);
        // Nothing is sent while the question is open. Button1 agrees, a Tip window follows, and
        // only its OK sends battle_giveup and returns to the menu.
        Assert.DoesNotContain("battle_giveup", server.Calls);
        run.Do("tap " + BattleWindow + "2Button/Button1\nwait 5");
        Assert.Equal("Tip", run.Find(BattleWindow + "with_Title/Title_label").GetComponent<UILabel>().text);
        run.Do("tap " + BattleWindow + "1Button/Button1\nwait 8");
        Assert.Contains("battle_giveup", server.Calls);
        Assert.Equal(PartManager.ePart.Menu, run.PartManager.currentPart);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void DropsCatchAndThrowUnitsStageByStageUntilTheClearThenTheResultShowsExpAndDrops()
    {
        var server = GameRun.Server;
        // Exp and the stock of evolution item 1 are read before the battle, to check the clear's
        // gains.
        int exp = server.State["exp_now"], stones = (int)server.State.Find("u_evolution_item", 1)["num"];
        var run = ToDeck(2);
        run.Do("tap " + Parts + "Panel_deckselect/Challenge_Button/Challenge_Button\nwait 12");
        var battle = Part_Battle.instance;
        // Drops across the box: the units caught are thrown at the enemies until both stages are felled.
        Route.DropUntil(run, () => battle._saveData.clear_state == Part_Battle.eClearState.Clear, 900);
        // Two stages cleared leave the stage counter at 3.
        Assert.Equal(3, battle._codedData.current_stage.Value);
        // m_quest_enemy's reward_exp: stage 1 enemies 1 and 2, stage 2 enemy 2.
        Assert.Equal(10 + 15 + 15, battle._saveData.get_exp);
        // A touch and the battle window's OK end the battle and send battle_clear.
        run.Do("wait 3\ntouch 320 480\nwait 3\ntap UI Root/Part_Battle/Panel_common_window_battle/common_window/1Button/Button1\nwait 15");
        Assert.Contains("battle_clear", server.Calls);
        // The server adds the same 40 exp, and the result shows 40 exp and 80 money.
        Assert.Equal(exp + 40, server.State["exp_now"]);
        Assert.Equal("40", Text(run, Parts + "Panel_quest_result/01_Points/Value_EXP"));
        Assert.Equal("80", Text(run, Parts + "Panel_quest_result/01_Points/Value_Money"));
        // A tap counts the points over and shows the drop of the server's lot: enemy 1's evolution stone.
        run.Do("touch 320 480\nwait 5");
        // The item table holds one row, and the server's stock of item 1 grows by one.
        Assert.Equal(1, run.Find(Parts + "Panel_quest_result/03_GetItems/Table").transform.childCount);
        Assert.Equal(stones + 1, (int)server.State.Find("u_evolution_item", 1)["num"]);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void AClearThatRaisesTheRankKeepsTheNewStaminaOfTheServer()
    {
        // 70 exp and the clear's 40 cross rank 2's 100: the server raises stamina_max to 21 and fills stamina.
        var server = GameRun.Server;
        // Set before the start, so the login reads 70 exp.
        server.State["exp_now"] = 70;
        var run = ToDeck(2);
        run.Do("tap " + Parts + "Panel_deckselect/Challenge_Button/Challenge_Button\nwait 12");
        var battle = Part_Battle.instance;
        Route.DropUntil(run, () => battle._saveData.clear_state == Part_Battle.eClearState.Clear, 900);
        // Goes on past the clear window and one touch on the result before checking the rank.
        run.Do("wait 3\ntouch 320 480\nwait 3\ntap UI Root/Part_Battle/Panel_common_window_battle/common_window/1Button/Button1\nwait 15\n" +
            "touch 320 480\nwait 5");
        Assert.Equal(2, server.State["rank_now"]);
        // The client's user data must carry the stamina_max and stamina_now that the server set
        // when it raised the rank.
        Param.UserData user = GetServer_UserDataMng.GetUserData();
        Assert.Equal(server.State["stamina_max"], user.stamina_max);
        Assert.Equal(server.State["stamina_now"], user.stamina_now);
        Assert.Empty(PlayerLoop.exceptions);
    }

    /// <summary>The deck's crane with 1 HP (a negative HP extension on the server), quest 2 with sturdy enemies started, two drops: the enemies' turn fells it.</summary>
    internal static GameRun ToGameOver()
    {
        // Every user_crane row gets an extend_hp of -999 before the start, which is what leaves
        // the deck's crane at 1 HP.
        foreach (System.Text.Json.Nodes.JsonObject crane in GameRun.Server.State.Rows("user_crane")) crane["extend_hp"] = -999;
        var run = ToDeck(2, true);
        // Two drops, at x 400 and x 300, then a long wait for the enemies' turn to fell the crane.
        run.Do("tap " + Parts + "Panel_deckselect/Challenge_Button/Challenge_Button\nwait 12\n" +
            "touch 400 250\nwait 4\ntouch 300 250\nwait 12");
        // HP at 0 and Panel_quest_go shown mark the game over that the callers start from.
        Assert.Equal(0, Part_Battle.instance._selecter._controllCrane._crane.hp_current);
        Assert.NotNull(run.Find("UI Root/Part_Battle/Panel_quest_go"));
        return run;
    }

    /// <summary>
    /// The continue window, whose 3Button_Gacha holds continue as Button1 and give up as Button2.
    /// </summary>
    const string Continue = "UI Root/Part_Battle/Panel_common_window_M_battle/common_window/";
    const string BattleWindow = "UI Root/Part_Battle/Panel_common_window_battle/common_window/";

    /// <summary>
    /// Throws when the path is missing, which fails the calling test.
    /// </summary>
    static string Text(GameRun run, string path) { return run.Find(path).GetComponent<UILabel>().text; }

    [Fact]
    public void AtGameOverAContinueSpendsACoreStoneAndTheBattleGoesOn()
    {
        var server = GameRun.Server;
        var run = ToGameOver();
        var crane = Part_Battle.instance._selecter._controllCrane._crane;
        // Stones are counted after the game over, so only the continue's spending shows in the
        // difference.
        int stones = server.State["free_corestone_now"] + server.State["pay_corestone_now"];
        // A touch on the game-over screen brings up the continue window.
        run.Do("touch 320 480\nwait 3");
        Assert.Equal("Spend a core stone to continue the battle? You hold " + stones + ".", Text(run, Continue + "Continue"));
        run.Do("tap " + Continue + "3Button_Gacha/Button1\nwait 5");
        Assert.Equal("battle_continue", server.Calls[server.Calls.Count - 1]);
        Assert.Equal(stones - 1, server.State["free_corestone_now"] + server.State["pay_corestone_now"]);
        // After the continue the crane is back at its 1 HP, the game-over panel is gone, and a
        // touch drops the crane again.
        Assert.Equal(1, crane.hp_current);
        Assert.Null(run.Find("UI Root/Part_Battle/Panel_quest_go"));
        run.Do("touch 400 250\nwait 0.5");
        Assert.Equal(CraneController.eCraneState.CraneState_DOWN, crane.enumCraneState_);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void AtGameOverWithoutCoreStonesContinueOffersTheShopInstead()
    {
        var server = GameRun.Server;
        // Both stone counts are zeroed before the start, so the continue cannot be paid.
        server.State["free_corestone_now"] = 0;
        server.State["pay_corestone_now"] = 0;
        var run = ToGameOver();
        run.Do("touch 320 480\nwait 3\ntap " + Continue + "3Button_Gacha/Button1\nwait 2");
        Assert.Equal("You have no core stones to continue. Go to the shop?", Text(run, BattleWindow + "text_label_l"));
        // Button2 declines the shop, and the continue window returns showing 0 stones. Neither
        // battle_continue nor get_shop_buy_info may have been sent.
        run.Do("tap " + BattleWindow + "2Button/Button2\nwait 3");
        Assert.Equal("Spend a core stone to continue the battle? You hold 0.", Text(run, Continue + "Continue"));
        Assert.DoesNotContain("battle_continue", server.Calls);
        Assert.DoesNotContain("get_shop_buy_info", server.Calls);
    }

    [Fact]
    public void AtGameOverGivingUpAsksFirstThenEndsTheQuestAsLost()
    {
        var server = GameRun.Server;
        var run = ToGameOver();
        int stones = server.State["free_corestone_now"] + server.State["pay_corestone_now"];
        // Button2 of the continue window asks to give up. Button1 agrees, a Tip follows, and its
        // OK sends battle_gameover.
        run.Do("touch 320 480\nwait 3\ntap " + Continue + "3Button_Gacha/Button2\nwait 2");
        Assert.Equal("Give up this quest? The stamina used is not returned.", Text(run, BattleWindow + "text_label"));
        run.Do("tap " + BattleWindow + "2Button/Button1\nwait 3");
        Assert.Equal("Tip", Text(run, BattleWindow + "with_Title/Title_label"));
        run.Do("tap " + BattleWindow + "1Button/Button1\nwait 8");
        Assert.Contains("battle_gameover", server.Calls);
        // The server's battle entry is removed, and the stones stay as they were.
        Assert.Null(server.State.Data["battle"]);
        Assert.Equal(stones, server.State["free_corestone_now"] + server.State["pay_corestone_now"]);
        Assert.Equal(PartManager.ePart.Menu, run.PartManager.currentPart);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void ABattleLeftUnfinishedIsOfferedAtTheNextStartAndCancelledOnTheServer()
    {
        var server = GameRun.Server;
        // Starts a battle and leaves it, so the server keeps a battle entry.
        ToDeck(2).Do("tap " + Parts + "Panel_deckselect/Challenge_Button/Challenge_Button\nwait 12");
        Assert.NotNull(server.State.Data["battle"]);
        // The game stopped mid-battle; the next start keeps the device's save.
        var run = GameRun.Start();
        const string Window = "UI Root/Part_Title/Panel_common_window(Clone)/common_window/";
        run.Do("wait 5\ntap UI Root/Part_Title/Panel_Title(Clone)/touch_start\nwait 5");
        Assert.Equal("A battle was left unfinished. Go back to it?", Text(run, Window + "text_label"));
        // Button2 declines going back to the battle. The follow-up question's Button1 gives it up,
        // which sends battle_cancel and clears the server's entry.
        run.Do("tap " + Window + "2Button/Button2\nwait 2");
        Assert.Equal("The unfinished battle will be given up. Is that all right?", Text(run, Window + "text_label"));
        run.Do("tap " + Window + "2Button/Button1\nwait 8");
        Assert.Contains("battle_cancel", server.Calls);
        Assert.Null(server.State.Data["battle"]);
        Assert.Equal(PartManager.ePart.Menu, run.PartManager.currentPart);
        Assert.Empty(PlayerLoop.exceptions);
    }
}
