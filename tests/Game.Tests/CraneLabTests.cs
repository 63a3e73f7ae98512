/*
 * Drives the crane lab's screens (list, power-up, mix, scrap, preset edit, sort) and the crane
 * book against the in-process server, checking both the labels shown and the server's user rows.
 * xUnit makes a new instance for each test and disposes it after, so the constructor snapshots the
 * server's user data and Dispose puts it back, and what one test does to cranes, bells or scrap
 * never reaches the next. ToLab walks from the monster menu to one lab tip, and Icon finds a
 * crane's icon by its user crane id, so taps don't depend on list order. The sort settings are
 * static and shared by every crane list, so the tests that change them run inside
 * KeepingCraneSort.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>The crane lab, from the monster menu's crane button.</summary>
public class CraneLabTests : IDisposable
{
    const string Parts = MonsterTests.Parts;
    /// <summary>
    /// The crane list panel, the picker for the list, power-up, preset and book screens alike.
    /// </summary>
    const string List = Parts + "Panel_monster_list_camera_scroll/";
    const string PowerUp = Parts + "Panel_CraneCombine_Base/";
    const string Window = Parts + "Panel_common_window/common_window/";

    /// <summary>
    /// A deep copy of the server's user data as it stood before the test; only Dispose reads it.
    /// </summary>
    readonly JsonObject saved_;

    /// <summary>
    /// Copied while holding the server's Lock, the same lock Dispose takes; a deep copy is needed
    /// because tests change rows in place, as Crane(2)["lv"] = 5 does.
    /// </summary>
    public CraneLabTests() { lock (GameRun.Server.Lock) saved_ = (JsonObject)GameRun.Server.State.Data.DeepClone(); }

    /// <summary>The server's user as it was before the test.</summary>
    public void Dispose()
    {
        lock (GameRun.Server.Lock)
        {
            // Cleared first so keys a test added are dropped, not only changed keys put back.
            GameRun.Server.State.Data.Clear();
            // Each value is cloned again: a JsonNode can have only one parent, and saved_ still
            // holds the originals; the ?. keeps a null value null.
            foreach (var kv in saved_) GameRun.Server.State.Data[kv.Key] = kv.Value?.DeepClone();
        }
    }

    /// <summary>The menu, the monster button, the crane button, then the lab's tip.</summary>
    static GameRun ToLab(string tip)
    {
        var run = MonsterTests.ToMonsterMenu();
        // The waits let each panel open before the next tap goes to it.
        run.Do("tap " + Parts + "Panel_monster/ScrollView/Draggable/012_Crane_tip/012_Crane_tip\nwait 5\n" +
               "tap " + Parts + "Panel_Crane/ScrollView/Draggable/" + tip + "\nwait 5");
        return run;
    }

    /// <summary>The list's icon of a crane, as a path to tap.</summary>
    static string Icon(GameRun run, string list, int uCraneId)
    {
        // First throws if no icon has the id, so a crane missing from the list fails the test
        // here.
        var icon = run.Find(list + "ScrollCameraPanel/Draggable").GetComponentsInChildren<MenuParts_IconCrane>().First(i => i.getUserCrane().id == uCraneId);
        // The tap goes to the icon's BG_Grid child.
        return list + "ScrollCameraPanel/Draggable/" + icon.name + "/BG_Grid";
    }

    static string Text(GameRun run, string path) { return run.Find(path).GetComponent<UILabel>().text; }

    static JsonObject Crane(int id) { return GameRun.Server.State.Find("user_crane", id); }

    [Fact]
    public void CraneListShowsTheUsersCranes()
    {
        var run = ToLab("04_List_tip");
        // Joined into one string so a failing test shows every exception at once.
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
        var icons = run.Find(List + "ScrollCameraPanel/Draggable").GetComponentsInChildren<MenuParts_IconCrane>();
        // One icon for each user_crane row.
        Assert.Equal(GameRun.Server.State.List("user_crane").Count, icons.Length);
    }

    [Fact]
    public void PowerUpToTheFormsMaxLevelMakesTheCraneItsNextForm()
    {
        var server = GameRun.Server;
        int bell = server.State["bell_now"], scrap = server.State["scrap_now"];
        var run = ToLab("02_PowerUp_tip");
        // Twin Arm (crane 2, in preset 2) from lv 1 to its rarity's max, lv 5
        run.Do("tap " + Icon(run, List, 2) + "\nwait 3\n" + string.Concat(Enumerable.Repeat("tap " + PowerUp + "UI/Under/PlusButton/PlusButton\n", 3)) + "wait 1");
        Assert.Equal("5", Text(run, PowerUp + "Crane_Detail/Param/After/Label_Lv_Num"));
        // The bell cost shown before the power-up; the same 1400 is later taken from bell_now.
        Assert.Equal("1400", Text(run, PowerUp + "UI/Under/Label_Bell_Value"));
        run.Do("tap " + PowerUp + "UI/Under/PowerUpButton/PowerUpButton\nwait 15\ntap " + Parts + "Panel_CraneScene\nwait 4");
        Assert.Equal("Twin Arm EX", Text(run, Parts + "Panel_Crane_Detail/top_UI/title/MonsterName_Label"));
        run.Do("tap " + Parts + "Panel_Crane_Detail/top_UI/title/BackButton/BackButton\nwait 5");
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
        Assert.Contains("upgrade_user_crane", server.Calls);
        // Reaching the form's max level replaces the row: id 2 is gone, and a new row of
        // m_crane_id 4 at lv 5 stands in its place.
        Assert.Null(Crane(2));
        var evolved = server.State.Rows("user_crane").Single(c => (int)c["m_crane_id"] == 4);
        Assert.Equal(5, (int)evolved["lv"]);
        // Preset 2 now points at the new row's id.
        Assert.Equal((int)evolved["id"], (int)server.State.Find("user_crane_preset", 2, "preset_num")["u_crane_id"]);
        Assert.Equal(bell - 1400, server.State["bell_now"]);
        // The power-up costs 140 scrap along with the 1400 bells.
        Assert.Equal(scrap - 140, server.State["scrap_now"]);
        // The menu's coin label shows the new balance too.
        Assert.Equal((bell - 1400).ToString(), Text(run, Parts + "Menu_MainUI/panel_MainMenu/Top/Coin_Label"));
    }

    [Fact]
    public void PowerUpBeyondTheLabsAllowedLevelIsRefused()
    {
        // crane 2 already the next form at lv 5 (rarity max 10); the lab at lv 1 allows lv 5
        Crane(2)["m_crane_id"] = 4;
        // Set on the server before ToLab, so the lab loads the crane already changed.
        Crane(2)["lv"] = 5;
        var run = ToLab("02_PowerUp_tip");
        run.Do("tap " + Icon(run, List, 2) + "\nwait 3\ntap " + PowerUp + "UI/Under/PowerUpButton/PowerUpButton\nwait 2");
        Assert.Equal("Raise the crane lab's level to power up further.", Text(run, Window + "text_label"));
        // Refused before any request: no upgrade call, and the level stays 5.
        Assert.DoesNotContain("upgrade_user_crane", GameRun.Server.Calls);
        Assert.Equal(5, (int)Crane(2)["lv"]);
    }

    [Fact]
    public void MixAddsWhatTheMaterialListComputedToTheBase()
    {
        var server = GameRun.Server;
        int bell = server.State["bell_now"];
        const string Mix = Parts + "Panel_CraneMix_Base/", Materials = Parts + "Panel_CraneMix_parts_list_camera_scroll/";
        var run = ToLab("021_Mix_tip");
        // Crane 1 as the base, then its hang slot opens the material list.
        run.Do("tap " + Icon(run, List, 1) + "\nwait 3\ntap " + Mix + "Anchor/CraneMix_parts_01/Crane_Root/hang_item_01/BG_Grid\nwait 3");
        // Cranes 3 and 4, the two Basic Arms, as materials.
        run.Do("tap " + Icon(run, Materials, 3) + "\nwait 1\ntap " + Icon(run, Materials, 4) + "\nwait 1");
        // 200 bells for the two materials, taken from bell_now after the mix.
        Assert.Equal("200", Text(run, Materials + "UI/Under/Change/Label_Money_Value"));
        run.Do("tap " + Materials + "UI/Under/Change/OKButton/OKButton\nwait 3\ntap " + Mix + "UI/Button1\nwait 5\n" +
               "tap " + Parts + "Panel_CraneCombinScene\nwait 5\ntap " + Parts + "Panel_Crane_Detail/top_UI/title/BackButton/BackButton\nwait 5");
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
        // each Basic Arm (hp 1000 at lv 1, 1050 at lv 2) adds hp x 10% x 5% x 150% = 7; def 50 x 0.375% rounds down to 0, so 1
        Assert.Equal(14, (int)Crane(1)["extend_hp"]);
        // 1 def for each of the two materials.
        Assert.Equal(2, (int)Crane(1)["extend_def"]);
        // The materials are used up: their rows are gone.
        Assert.Null(Crane(3));
        Assert.Null(Crane(4));
        Assert.Equal(bell - 200, server.State["bell_now"]);
        Assert.Equal("+14", Text(run, Mix + "Crane_Detail/Param/Before/Label_HP_Num_Plus"));
    }

    [Fact]
    public void AfterAMixTheMaterialListsSortButtonStillOpensTheSortPanel()
    {
        const string Mix = Parts + "Panel_CraneMix_Base/", Materials = Parts + "Panel_CraneMix_parts_list_camera_scroll/";
        var run = ToLab("021_Mix_tip");
        run.Do("tap " + Icon(run, List, 1) + "\nwait 3\ntap " + Mix + "Anchor/CraneMix_parts_01/Crane_Root/hang_item_01/BG_Grid\nwait 3");
        run.Do("tap " + Icon(run, Materials, 3) + "\nwait 1\ntap " + Materials + "UI/Under/Change/OKButton/OKButton\nwait 3\ntap " + Mix + "UI/Button1\nwait 5\n" +
               "tap " + Parts + "Panel_CraneCombinScene\nwait 5\ntap " + Parts + "Panel_Crane_Detail/top_UI/title/BackButton/BackButton\nwait 5");
        // The material list, built anew after the mix, and its sort button.
        run.Do("tap " + Mix + "Anchor/CraneMix_parts_01/Crane_Root/hang_item_01/BG_Grid\nwait 3\ntap " + Materials + "UI/Top/Sort_Window/Button_Sort\nwait 3");
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
        // Sort is declared further down the class; TrimEnd takes off its trailing slash, as Find
        // wants a path without one.
        Assert.True(run.Find(Sort.TrimEnd('/')) != null && run.Find(Sort.TrimEnd('/')).activeInHierarchy);
    }

    [Fact]
    public void ScrappingTwoCranesPaysScrapAndAPresetCraneIsRefused()
    {
        var server = GameRun.Server;
        int scrap = server.State["scrap_now"];
        const string Sell = Parts + "Panel_monster_parts_list_camera_scroll/";
        var run = ToLab("03_Decomposition_tip");
        // crane 1 is in preset 1: the list refuses it
        run.Do("tap " + Icon(run, Sell, 1) + "\nwait 1\ntap " + Icon(run, Sell, 3) + "\nwait 1\ntap " + Icon(run, Sell, 4) + "\nwait 1");
        // 150 for cranes 3 and 4 alone, since crane 1 was refused.
        Assert.Equal("150", Text(run, Sell + "UI/Under/Change/Crane_Decomposition/Label_GetIron_Value"));
        run.Do("tap " + Sell + "UI/Under/Change/OKButton/OKButton\nwait 2");
        Assert.Equal("Scrap them for 150 scrap?", Text(run, Window + "text_label"));
        run.Do("tap " + Window + "2Button/Button1\nwait 5");
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
        // The scrap went through sell_user_crane, the last call made.
        Assert.Equal("sell_user_crane", server.Calls.Last());
        Assert.Equal(scrap + 150, server.State["scrap_now"]);
        // The preset crane is kept.
        Assert.NotNull(Crane(1));
        Assert.Null(Crane(3));
        Assert.Null(Crane(4));
        Assert.Equal((scrap + 150).ToString(), Text(run, Sell + "UI/Under/Change/Crane_Decomposition/Label_HaveIron_Value"));
    }

    [Fact]
    public void PresetEditPutsTheChosenCraneInTheSet()
    {
        const string Set = Parts + "Panel_Crane_Edit/Select_Crane_Set_Root/Select_Crane_Set/";
        var run = ToLab("01_Preset_tip");
        // Slot 00 of the preset set, the one preset 1 holds.
        run.Do("tap " + Set + "Crane_scroll/Grid/00\nwait 4");
        // Gold Arm (crane 5) chosen, then Button2 confirms the change.
        run.Do("tap " + Icon(run, List, 5) + "\nwait 4\n" +
               "tap " + Parts + "Panel_Crane_Change/2Button/Button2\nwait 5");
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
        Assert.Equal("set_user_crane_preset", GameRun.Server.Calls.Last());
        // Preset 1 now holds crane 5.
        Assert.Equal(5, (int)GameRun.Server.State.Find("user_crane_preset", 1, "preset_num")["u_crane_id"]);
        Assert.Equal("Gold Arm", Text(run, Set + "Crane_select/Title_crane/Crane_Label"));
    }

    const string Sort = Parts + "Panel_Crane_Sort/Sort/";

    /// <summary>Runs the test, then puts back the sort settings that every crane list shares.</summary>
    static void KeepingCraneSort(Action test)
    {
        // orderIndex_ is private and static, so it is read and written by reflection, with null as
        // the instance.
        var order = typeof(MenuParts_CraneSortPanel).GetField("orderIndex_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        // Kept boxed; SetValue takes it back as it is.
        object index = order.GetValue(null);
        var type = MenuParts_CraneSortPanel.enumMaskType_;
        var arm = MenuParts_CraneSortPanel.enumMaskArm_;
        try { test(); }
        finally
        {
            order.SetValue(null, index);
            MenuParts_CraneSortPanel.enumMaskType_ = type;
            MenuParts_CraneSortPanel.enumMaskArm_ = arm;
        }
    }

    /// <summary>
    /// The list's select component, which hands out the icons in their shown order.
    /// </summary>
    static MenuParts_CraneSelect Listed(GameRun run) { return run.Find(List.TrimEnd('/')).GetComponent<MenuParts_CraneSelect>(); }

    [Fact]
    public void SortByHPPutsThePresetCranesFirstThenTheStrongest()
    {
        KeepingCraneSort(() =>
        {
            var run = ToLab("04_List_tip");
            // HP as the sort order, then the apply button.
            run.Do("tap " + List + "UI/Top/Sort_Window/Button_Sort\nwait 3\ntap " + Sort + "sort_order/pos/Table/HP\nwait 1\n" +
                   "tap " + Sort + "aplpy_Button\nwait 4");
            Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
            // cranes 1 and 2 are in presets; then Gold Arm (hp 2000), Basic Arm lv 2 (1050), lv 1 (1000)
            var icons = Listed(run).getCraneIcons();
            Assert.Equal(new[] { 1, 2, 5, 3, 4 }, icons.Select(i => i.getUserCrane().id));
            // The list's top label names the order now in use.
            Assert.Equal("HP", Text(run, List + "UI/Top/Sort_Window/SortOrder_Label"));
        });
    }

    [Fact]
    public void AnArmFilterNoCraneHasListsNone()
    {
        KeepingCraneSort(() =>
        {
            var run = ToLab("04_List_tip");
            // The L size checkbox, a size none of the user's cranes has.
            run.Do("tap " + List + "UI/Top/Sort_Window/Button_Sort\nwait 3\ntap " + Sort + "select_size/L/checkbox\nwait 1\n" +
                   "tap " + Sort + "aplpy_Button\nwait 4");
            Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
            Assert.Empty(Listed(run).getCraneIcons());
            // The count reads 0 of a 20-crane limit.
            Assert.Equal("Cranes 0/20", Text(run, List + "UI/Under/Num/Info_Label"));
        });
    }

    [Fact]
    public void ARankedPlayersCraneShowsInTheirDeckAndItsDetail()
    {
        var run = Route.ToBaseMap("01_Ranking");
        run.Do("tap " + Parts + "Panel_Colosseum_SelectRanking/Grid/02_Ranking\nwait 5\n" +
               "tap " + Parts + "Panel_Colosseum_Ranking_List_All/ScrollView/Draggable/Panel_Colosseum_Ranking_List(Clone)/ScrollView/Draggable/Ranking_List_Tip_01(Clone)\nwait 5");
        // Opening a ranked player's deck fetches their data from the server.
        Assert.Equal("get_ranking_user_data", GameRun.Server.Calls.Last());
        // Carol (first by score) uses Gold Arm at its max lv 5: hp 2000 + 4 x 50
        const string Deck = Parts + "Panel_deckselect/Select_Crane_Set_Root/Select_Crane_Set/";
        Assert.Equal("Gold Arm", Text(run, Deck + "Crane_select/Title_crane/Crane_Label"));
        Assert.Equal("2200", Text(run, Deck + "Crane_select/Crane_status/HP_param_Label"));
        // holding the crane opens its detail
        var crane = run.Find(Deck + "Crane_scroll/Grid/00");
        // Pressed, held over four seconds of game time, then let go, so the game sees a hold, not
        // a tap.
        UICamera.Press(crane, true);
        run.Do("wait 4");
        UICamera.Press(crane, false);
        run.Do("wait 1");
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
        Assert.Equal("Gold Arm", Text(run, Parts + "Panel_Crane_Detail/top_UI/title/MonsterName_Label"));
        // The detail numbers the crane by its master id, 3 for Gold Arm.
        Assert.Equal("No.0003", Text(run, Parts + "Panel_Crane_Detail/top_UI/title/Number_Label"));
        Assert.Equal("Lv 5/5", Text(run, Parts + "Panel_Crane_Detail/bottom_UI/Lv/Label_Lv_before"));
    }

    [Fact]
    public void BookAfterATakeOverMarksTheCranesTheServerCountsAsGot()
    {
        KeepingCraneSort(() =>
        {
            var run = GameRun.Start(true);
            // Through the title and the terms window to the menu.
            run.Do("wait 5\ntap UI Root/Part_Title/Panel_Title(Clone)/touch_start\nwait 3\n" +
                   "tap UI Root/Part_Title/Panel_Term_window(Clone)/common_window/3Button_Triangle/Button2\nwait 15");
            // as a take-over leaves the device: the book is fetched from the server once
            LocalSaveData.Instance.inherited_flag_crane_book = true;
            run.Do("tap " + Parts + "Menu_MainUI/panel_MainMenu/Top/HomeButton/HomeButton\nwait 3\n" +
                   "tap " + Parts + "Panel_Menu/ScrollView/Draggable/04_CraneBook_tip\nwait 5");
            Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
            Assert.Contains("get_crane_list_progress", GameRun.Server.Calls);
            // The flag is cleared once the book has been fetched, so it is fetched only once.
            Assert.False(LocalSaveData.Instance.inherited_flag_crane_book);
            var icons = Listed(run).getCraneIcons();
            // The book shows every master crane, each once; ids are sorted because the icons'
            // order isn't compared.
            Assert.Equal(MasterData.getCraneAllData().Select(c => c.id), icons.Select(i => i.getMCrane().id).OrderBy(i => i));
            var held = GameRun.Server.State.Rows("user_crane").Select(c => (int)c["m_crane_id"]).Distinct().OrderBy(i => i);
            // An icon counts as got when its button's collider takes touches; the ids got must be
            // exactly the distinct m_crane_ids the server holds.
            var got = icons.Where(i => i.GetButtonObject().GetComponent<UnityEngine.Collider>().enabled).Select(i => i.getMCrane().id).OrderBy(i => i);
            Assert.Equal(held, got);
            // The book labels an icon with its master id, not a level.
            Assert.Equal("No.4", icons.Single(i => i.getMCrane().id == 4).transform.Find("BG_Grid/Lv/Label_Lv").GetComponent<UILabel>().text);
            // a crane not got stays dark and cannot be opened; a crane got opens its detail
            run.Do("tap " + List + "ScrollCameraPanel/Draggable/" + icons.Single(i => i.getMCrane().id == 4).name + "/BG_Grid\nwait 4");
            // Crane 4 is held by no row here, so its tap opens no detail.
            Assert.Null(run.Find(Parts + "Panel_Crane_Detail"));
            run.Do("tap " + List + "ScrollCameraPanel/Draggable/" + icons.Single(i => i.getMCrane().id == 3).name + "/BG_Grid\nwait 4");
            Assert.Equal("Gold Arm", Text(run, Parts + "Panel_Crane_Detail/top_UI/title/MonsterName_Label"));
        });
    }
}
