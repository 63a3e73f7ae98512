/*
 * End-to-end tests of the gacha: normal and step-up draws are made through the console, and the
 * stone totals, unit counts and labels are checked on both the client and the server. Free and
 * paid stones are set before the run, so each cost can be checked as a difference in the sum of
 * the two. ToGacha opens the first gacha row; the step-up tests use their own row.
 */
using System.Linq;
using Xunit;

public class GachaTests
{
    const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts/";
    /// <summary>
    /// The first row in the gacha list, which holds both the single-draw (Button1) and ten-draw
    /// (Button10) buttons.
    /// </summary>
    const string Row = Parts + "Panel_Gacha/ScrollView/Draggable/tip_0001_9998/";
    const string Window = Parts + "Panel_common_window/common_window/";

    /// <summary>The menu, the gacha list through its button, the first row opened.</summary>
    static GameRun ToGacha()
    {
        var run = Route.ToMenu();
        run.Do("wait 3\ntap " + Parts + "Menu_MainUI/panel_MainMenu/Under/GachaButton/GachaButton\nwait 5\ntap " + Row + "Gacha_Banner\nwait 2");
        // The ten-draw label shows the row is open before a test taps inside it.
        Assert.Equal("Draw 10", Route.Label(run, Row + "Tween_01/Front/Button/Button10/back_text"));
        return run;
    }

    [Fact]
    public void TenDrawsTakeFiftyStonesAndShowTheTenUnits()
    {
        var server = GameRun.Server;
        int pay = server.State["pay_corestone_now"];
        // Paid stones keep their seed value, so the total is 60 + pay; a draw of ten at 50 leaves
        // 10 + pay.
        server.State["free_corestone_now"] = 60;
        int units = server.State.List("user_unit").Count;
        var run = ToGacha();
        run.Do("tap " + Row + "Tween_01/Front/Button/Button10\nwait 2");
        Assert.Equal("Draw for 50 core stones? You have " + (60 + pay) + ".", Route.Label(run, Parts + "Panel_common_window_M/common_window/Gacha/Cost_label"));
        // After confirming, the drag on the gacha manager and the wait bring up the result panel
        // whose Table children are counted.
        run.Do("tap " + Parts + "Panel_common_window_M/common_window/2Button/Button1\nwait 3\n"
            + "drag UI Root/Part_Menu/Menu_Manager_UI/MenuManager_GachaListSelect 0 -400\nwait 5");
        var items = run.Find(Parts + "Panel_Gacha_result/03_GetItems/Table").transform.Cast<UnityEngine.Transform>().ToList();
        Assert.Equal(10, items.Count);
        Assert.Equal("What you drew", Route.Label(run, Parts + "Menu_MainUI/panel_MainMenu/Top/Sub_Title_Window/SubTitle_Label"));
        Assert.Equal(units + 10, server.State.List("user_unit").Count);
        // Only the sum is checked, not which of free or paid stones paid the 50.
        Assert.Equal(10 + pay, server.State["free_corestone_now"] + server.State["pay_corestone_now"]);
        Assert.Equal((10 + pay).ToString(), Route.Label(run, Parts + "Menu_MainUI/panel_MainMenu/Top/Stone_Label"));
    }

    [Fact]
    public void TooFewStonesGivesTheGamesOwnMessageAndDrawsNothing()
    {
        var server = GameRun.Server;
        server.State["free_corestone_now"] = 4;
        // A total of 4 is below the single draw's price, so the draw is refused before any request
        // is sent.
        server.State["pay_corestone_now"] = 0;
        var run = ToGacha();
        int calls = server.Calls.Count;
        run.Do("tap " + Row + "Tween_01/Front/Button/Button1\nwait 2");
        Assert.Equal("You do not have enough core stones. Buy some?", Route.Label(run, Window + "text_label"));
        Assert.DoesNotContain("draw_gacha_data", server.Calls.Skip(calls));
        // Free stones are unchanged, so nothing was charged.
        Assert.Equal(4, server.State["free_corestone_now"]);
    }

    [Fact]
    public void StepUpGachaShowsItsStepsDrawsTheCurrentStepAndRevealsTheNewUnit()
    {
        var server = GameRun.Server;
        // Step 1 draws from its own ids by its rate: 5 at 0, 6 (a unit the seed user never had) at 100.
        var step = server.World["step_gacha"]["3"][0];
        // With ids "5,6" and rates "0,100", unit 6 is always the one drawn.
        step["ids"] = "5,6";
        step["rate"] = "0,100";
        int units = server.State.List("user_unit").Count;
        const string Step = Parts + "Panel_Gacha/ScrollView/Draggable/tip_0003_9996/";
        var run = Route.ToMenu();
        run.Do("wait 3\ntap " + Parts + "Menu_MainUI/panel_MainMenu/Under/GachaButton/GachaButton\nwait 5\ntap " + Step + "Gacha_Banner\nwait 2\n"
            + "tap " + Step + "Tween_01/Front/Button/Button1\nwait 3");
        // The detail window lists what is after the current step, which is how step 2's price
        // shows up.
        Assert.Equal("Step 2: 3 draw(s) for 10 core stones", Route.Label(run, Parts + "Panel_SUGacha_Detail_Window/pos/L_Help/ScrollView/Draggable/0000001"));

        // Button3 closes the detail; Button10 on a step-up row draws the current step (step 1 at 5
        // stones) whatever its count.
        run.Do("tap " + Parts + "Panel_SUGacha_Detail_Window/pos/BG_L/Button_03/Button3\nwait 2\ntap " + Step + "Tween_01/Front/Button/Button10\nwait 2");
        Assert.Equal("Step 1", Route.Label(run, Parts + "Panel_SUGacha_window/common_window/Gacha/Title02_label"));
        Assert.Equal("Draw for 5 core stones? You have 50.", Route.Label(run, Parts + "Panel_SUGacha_window/common_window/Gacha/Cost_label"));
        run.Do("tap " + Parts + "Panel_SUGacha_window/common_window/2Button/Button1\nwait 3\n"
            + "drag UI Root/Part_Menu/Menu_Manager_UI/MenuManager_GachaListSelect 0 -400\nwait 5\ntap UI Root\nwait 3");
        // A unit the user never had shows the rare scene, then its detail page.
        Assert.True(run.Find(Parts + "Panel_GetRareScene").activeInHierarchy);
        run.Do("tap UI Root\nwait 3");
        Assert.Equal("Flame Hound", Route.Label(run, Parts + "Panel_monster_detail/top_UI/title/MonsterName_Label"));
        run.Do("tap " + Parts + "Panel_monster_detail/top_UI/title/BackButton\nwait 2\ntap UI Root\nwait 3");
        Assert.Equal("Step 1 is done. Next comes step 2.\n\nThree monsters at once!\nStep 2: 3 draw(s) for 10 core stones",
            Route.Label(run, Parts + "Panel_common_window_L/common_window/ScrollView/Draggable/text_label"));
        // The server moves this gacha's step from 1 to 2, adds one unit and takes 5 of the 50
        // stones, leaving 45.
        Assert.Equal(2, server.State.Obj("step_gacha")["3"].GetValue<int>());
        Assert.Equal(units + 1, server.State.List("user_unit").Count);
        Assert.Equal(45, server.State["free_corestone_now"] + server.State["pay_corestone_now"]);
    }

    [Fact]
    public void AStepUpDrawCostsItsStepsStonesNotTheSinglePrice()
    {
        var server = GameRun.Server;
        // Setting the step to 2 before the run makes the client price the draw at 10.
        server.State.Obj("step_gacha")["3"] = 2;    // step 2 costs 10
        server.State["free_corestone_now"] = 7;
        // 7 stones would pay for step 1's 5 but not step 2's 10, so a refusal shows the step's own
        // price was used.
        server.State["pay_corestone_now"] = 0;
        const string Step = Parts + "Panel_Gacha/ScrollView/Draggable/tip_0003_9996/";
        // ToGacha lands on the first row; the step-up row is then opened from the same list.
        var run = ToGacha();
        int calls = server.Calls.Count;
        run.Do("tap " + Step + "Gacha_Banner\nwait 2\ntap " + Step + "Tween_01/Front/Button/Button10\nwait 2");
        Assert.Equal("You do not have enough core stones. Buy some?", Route.Label(run, Window + "text_label"));
        Assert.DoesNotContain("draw_step_gacha_data", server.Calls.Skip(calls));
        Assert.Equal(7, server.State["free_corestone_now"]);
    }
}
