/*
 * Drives the monster menu end to end with GameRun scripts of taps and waits on UI paths, then
 * checks the on-screen labels together with the fake server's State rows and Calls log. Most tests
 * start from the title through ToMonsterMenu and then go to one of the menu's tips. The book test
 * instead calls GameRun.Start itself and goes through the home menu. The constructor first empties
 * party 1's slots 4 and 5 on the server, which the team-edit tests depend on. Icon turns a unit id
 * into a tappable path, and ToPowerUpOfUnit1 and ToEvoConfirmOf reach the confirm screens.
 * KeepingSortSettings puts back the static sort fields that the lists share.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>The monster screens, from the title through the menu's monster button.</summary>
public class MonsterTests
{
    /// <summary>These tests take units 4 and 5 out of the first party, so that it has free slots.</summary>
    public MonsterTests()
    {
        // The extra "party_num" argument looks up the party row by its party_num of 1. A value of
        // -1 marks a slot as empty, which is why Party1 later reads -1 in slots 4 and 5. xUnit
        // builds a new instance for each test, so this runs before every test.
        var party = GameRun.Server.State.Find("user_unit_party", 1, "party_num");
        party["u_unit_id_4"] = -1;
        party["u_unit_id_5"] = -1;
    }

    /// <summary>
    /// Ends with a slash because the paths built from it append the next segment directly. Where
    /// the object itself is wanted rather than a child, the tests call TrimEnd('/') first.
    /// </summary>
    internal const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts/";
    const string List = Parts + "Panel_monster_list_camera_scroll/ScrollCameraPanel/Draggable/";

    /// <summary>Title, terms agreed, the menu; then the monster button.</summary>
    internal static GameRun ToMonsterMenu()
    {
        var run = GameRun.Start(true);
        // Taps the title, then the terms window's Button2, then waits 15 seconds for the login
        // before the main menu's monster button is tapped.
        run.Do("wait 5\ntap UI Root/Part_Title/Panel_Title(Clone)/touch_start\nwait 3\n" +
               "tap UI Root/Part_Title/Panel_Term_window(Clone)/common_window/3Button_Triangle/Button2\nwait 15\n" +
               "tap " + Parts + "Menu_MainUI/panel_MainMenu/Under/MonsterButton/MonsterButton\nwait 3");
        return run;
    }

    [Fact]
    public void ListDetailLockSentOnBack()
    {
        var run = ToMonsterMenu();
        run.Do("tap " + Parts + "Panel_monster/ScrollView/Draggable/05_List_tip/05_List_tip\nwait 5");
        // Collects every unit icon under the list's Draggable. Their count must equal the server's
        // user_unit rows, so each held unit appears once, and it must match the "Monsters N/50"
        // label.
        var icons = run.Find(List.TrimEnd('/')).GetComponentsInChildren<MenuParts_IconUnit>();
        Assert.Equal(GameRun.Server.State.List("user_unit").Count, icons.Length);
        Assert.Equal("Monsters " + icons.Length + "/50", Route.Label(run, Parts + "Panel_monster_list_camera_scroll/UI/Under/Num/Info_Label"));
        // Takes the last icon in child order. Its lock state is read from the server before the
        // tap, so the test can check that the value flipped.
        var icon = icons.Last();
        int id = icon.GetUserUnitdata().id;
        int before = (int)GameRun.Server.State.Find("user_unit", id)["is_lock"];
        run.Do("tap " + List + icon.name + "/BG_Grid\nwait 3");
        Assert.Equal("Lv 1/10", Route.Label(run, Parts + "Panel_monster_detail/bottom_UI/status/LV_Label"));
        // Toggles the lock and then leaves the detail screen. The asserts that follow require
        // set_user_unit_is_lock to be the very last server call after Back, and is_lock to have
        // turned 0 into 1 or 1 into 0.
        run.Do("tap " + Parts + "Panel_monster_detail/top_UI/Lock_Button/Lock_Button\nwait 3\n" +
               "tap " + Parts + "Panel_monster_detail/top_UI/title/BackButton/BackButton\nwait 4");
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
        Assert.Equal("set_user_unit_is_lock", GameRun.Server.Calls.Last());
        Assert.Equal(1 - before, (int)GameRun.Server.State.Find("user_unit", id)["is_lock"]);
        // This is true only when Icon_Lock exists and is active. It must hold exactly when the
        // unit was unlocked before, that is, when it is now locked.
        Assert.Equal(before == 0, run.Find(List + icon.name + "/BG_Grid/Icon_Lock") != null && run.Find(List + icon.name + "/BG_Grid/Icon_Lock").activeInHierarchy);
    }

    /// <summary>
    /// This panel is the sale list, and it is also where the power-up materials are picked.
    /// </summary>
    const string Sale = Parts + "Panel_monster_parts_list_camera_scroll/";

    /// <summary>The list's icon of a unit, as a path to tap.</summary>
    static string Icon(GameRun run, string list, int uUnitId)
    {
        // First throws if no icon carries the unit, which fails the test. Icons of one kind share
        // a name, so when a name repeats among siblings the path gets "#n", with n 1-based in
        // child order. For example, the second of two icons named x becomes "x#2/BG_Grid". This is
        // the same "#n" form the quest list tips use.
        var icons = run.Find(list + "ScrollCameraPanel/Draggable").GetComponentsInChildren<MenuParts_IconUnit>();
        var icon = icons.First(i => i.GetUserUnitdata().id == uUnitId);
        var sameName = icons.Where(i => i.name == icon.name && i.transform.parent == icon.transform.parent).ToList();  // icons of one kind share a name
        return list + "ScrollCameraPanel/Draggable/" + icon.name + (sameName.Count > 1 ? "#" + (sameName.IndexOf(icon) + 1) : "") + "/BG_Grid";
    }

    [Fact]
    public void SaleOfTwoUnitsPaysTheirPriceAndPartyUnitIsRefused()
    {
        var run = ToMonsterMenu();
        run.Do("tap " + Parts + "Panel_monster/ScrollView/Draggable/04_Sale_tip/04_Sale_tip\nwait 5");
        var sale = run.Find(Sale).GetComponent<MenuParts_MonsterSelectSale>();
        // unit 1 is in party 1: the code refuses to select it
        run.Do("tap " + Icon(run, Sale, 1) + "\nwait 1");
        Assert.Null(sale.GetSelectedUserUnit());
        // The free units are the first two rows in server order whose id is at least 6. bell_now
        // is read before the sale so that the payout can be checked.
        var free = GameRun.Server.State.Rows("user_unit").Select(u => (int)u["id"]).Where(id => id >= 6).Take(2).ToArray();
        int bell = GameRun.Server.State["bell_now"];
        // Each tap selects one unit, so after two taps the selection holds two. Unit 1's refused
        // tap left it empty.
        run.Do("tap " + Icon(run, Sale, free[0]) + "\nwait 1\ntap " + Icon(run, Sale, free[1]) + "\nwait 1");
        Assert.Equal(2, sale.GetSelectedUserUnit().Length);
        int price = sale.GetSaleTotalBell();    // the units' sale_price, as the list and the confirm show it
        // The total that the sale panel computes must be 200. The confirm text and the bell checks
        // below reuse this value.
        Assert.Equal(200, price);
        run.Do("tap " + Sale + "UI/Under/Change/OKButton/OKButton\nwait 2");
        const string Window = Parts + "Panel_common_window/common_window/";
        Assert.Equal("Sell them for 200 bells?", run.Find(Window + "text_label").GetComponent<UILabel>().text);
        // Joins the two buttons' labels with a space, so one assert checks both the Sell and the
        // Cancel labels.
        Assert.Equal("Sell Cancel", run.Find(Window + "2Button/Button1/back_text").GetComponent<UILabel>().text + " " + run.Find(Window + "2Button/Button2/back_text").GetComponent<UILabel>().text);
        run.Do("tap " + Window + "2Button/Button1\nwait 4");
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
        Assert.Equal("sale_user_unit", GameRun.Server.Calls.Last());
        // The payout is checked in three places: on the server, by the sold rows being gone, and
        // in the main menu's Coin_Label.
        Assert.Equal(bell + price, GameRun.Server.State["bell_now"]);
        Assert.True(free.All(id => GameRun.Server.State.Find("user_unit", id) == null));
        Assert.Equal((bell + price).ToString(), run.Find(Parts + "Menu_MainUI/panel_MainMenu/Top/Coin_Label").GetComponent<UILabel>().text);
    }

    /// <summary>
    /// The power-up confirm panel, with its Confirm, Origin, Status and Result children.
    /// </summary>
    const string Confirm = Parts + "Panel_Combine_Base/";

    /// <summary>The power-up screen with unit 1 chosen as the base; gives two free units to feed it.</summary>
    static int[] ToPowerUpOfUnit1(GameRun run)
    {
        // Taps the PowerUp tip, then unit 1's icon as the base. MaterialButton then opens the
        // material list, which is the Sale panel.
        run.Do("tap " + Parts + "Panel_monster/ScrollView/Draggable/02_PowerUp_tip/02_PowerUp_tip\nwait 5");
        run.Do("tap " + Icon(run, Parts + "Panel_monster_list_camera_scroll/", 1) + "\nwait 4\n" +
               "tap " + Confirm + "Confirm/MaterialButton/MaterialButton\nwait 4");
        // Chooses the materials the game accepts: not unit 1, unlocked, and in no slot of any
        // party. The first two such rows in server order are used, and the assert that follows
        // makes sure the seed has two of them.
        var mats = GameRun.Server.State.Rows("user_unit").Select(u => (int)u["id"])
            .Where(id => id != 1 && (int)GameRun.Server.State.Find("user_unit", id)["is_lock"] == 0 &&
                         !GameRun.Server.State.Rows("user_unit_party").Any(p => Enumerable.Range(1, 5).Any(i => (int)p["u_unit_id_" + i] == id)))
            .Take(2).ToArray();
        Assert.Equal(2, mats.Length);
        run.Do("tap " + Icon(run, Sale, mats[0]) + "\nwait 1");
        // OK on the material list leads back to the confirm panel, which now shows the preview.
        run.Do("tap " + Icon(run, Sale, mats[1]) + "\nwait 1\ntap " + Sale + "UI/Under/Change/OKButton/OKButton\nwait 4");
        return mats;
    }

    /// <summary>
    /// int.Parse throws on text that is not a number, so a label that shows anything else fails the
    /// test.
    /// </summary>
    static int Label(GameRun run, string path) { return int.Parse(run.Find(path).GetComponent<UILabel>().text); }

    [Fact]
    public void PowerUpRaisesTheLevelTheGameForetoldAndSpendsMaterialsAndBells()
    {
        var run = ToMonsterMenu();
        int bell = GameRun.Server.State["bell_now"];
        var mats = ToPowerUpOfUnit1(run);
        // The preview, computed by the game from the materials' exp and the level table.
        int cost = Label(run, Confirm + "Origin/Bell/bell_number_Label"), level = Label(run, Confirm + "Status/LV_After_Label");
        int attack = Label(run, Confirm + "Status/Attack_After_Label");
        // A level above 1 shows that the two materials carry enough exp to raise the base at least
        // one level.
        Assert.True(level > 1);
        // Start the power-up, then tap the combine scene's background to go on to the result.
        run.Do("tap " + Confirm + "Confirm/StartButton/StartButton\nwait 5\ntap " + Parts + "Panel_CombineScene/bg\nwait 4");
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
        Assert.Contains("update_user_unit", GameRun.Server.Calls);
        JsonObject unit = GameRun.Server.State.Find("user_unit", 1);
        Assert.Equal(level, (int)unit["level"]);
        // The previewed attack must equal 100 plus the gauge_lvup value the server stored for unit
        // 1.
        Assert.Equal(attack, 100 + (int)unit["gauge_lvup"]);
        Assert.True(mats.All(id => GameRun.Server.State.Find("user_unit", id) == null));
        // The server charges exactly the cost shown in the preview.
        Assert.Equal(bell - cost, GameRun.Server.State["bell_now"]);
        // The result shows the base before and after, from the server's answer.
        Assert.True(run.Find(Confirm + "Result").activeInHierarchy);
        // The result shows the level before as 1 and the level after as the previewed level.
        Assert.Equal(1, Label(run, Confirm + "Status/LV_Label"));
        Assert.Equal(level, Label(run, Confirm + "Status/LV_After_Label"));
    }

    [Fact]
    public void PowerUpWithoutEnoughBellsIsRefused()
    {
        // Set before the run starts, so the login reads 100 bells, which the preview's cost
        // exceeds.
        GameRun.Server.State["bell_now"] = 100;
        var run = ToMonsterMenu();
        ToPowerUpOfUnit1(run);
        int calls = GameRun.Server.Calls.Count;
        run.Do("tap " + Confirm + "Confirm/StartButton/StartButton\nwait 3");
        Assert.Equal("You do not have enough bells for this power-up.", run.Find(Parts + "Panel_common_window/common_window/text_label").GetComponent<UILabel>().text);
        // Skip(calls) limits the check to requests made after the Start tap.
        Assert.DoesNotContain("update_user_unit", GameRun.Server.Calls.Skip(calls));
        Assert.Equal(1, (int)GameRun.Server.State.Find("user_unit", 1)["level"]);
    }

    const string Evo = Parts + "Panel_evo_Confirm/";

    /// <summary>
    /// Opens the Evo tip and taps the unit's icon, which leads to Panel_evo_Confirm.
    /// </summary>
    static GameRun ToEvoConfirmOf(int uUnitId)
    {
        var run = ToMonsterMenu();
        run.Do("tap " + Parts + "Panel_monster/ScrollView/Draggable/03_Evo_tip/03_Evo_tip\nwait 5");
        run.Do("tap " + Icon(run, Parts + "Panel_monster_list_camera_scroll/", uUnitId) + "\nwait 4");
        return run;
    }

    [Fact]
    public void EvolutionOfAMaxLevelUnitSpendsItsStonesAndBellsAndGivesTheNextForm()
    {
        // Seed unit 9 is a Flame Pup (m_unit 1) at its top level; Flame Hound (m_unit 6) evolves from it.
        var server = GameRun.Server;
        int bell = server.State["bell_now"];
        // The stock of evolution item 2, read beforehand so that the spending can be checked.
        int stones = (int)server.State.Find("u_evolution_item", 2)["num"];
        var run = ToEvoConfirmOf(9);
        Assert.Equal("500", run.Find(Evo + "Origin/Bell/bell_number_Label").GetComponent<UILabel>().text);
        Assert.Equal("Evolve", run.Find(Evo + "StartButton/Label").GetComponent<UILabel>().text);
        run.Do("tap " + Evo + "StartButton\nwait 6\ntap " + Parts + "Panel_EvoScene/bg\nwait 5");
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
        Assert.Contains("evolution_user_unit", server.Calls);
        Assert.Null(server.State.Find("user_unit", 9));
        // The new unit is taken to be the last user_unit row on the server.
        var evolved = server.State.Rows("user_unit").Last();
        Assert.Equal(6, (int)evolved["m_unit_id"]);
        Assert.Equal(1, (int)evolved["level"]);
        // The evolution spends two of item 2 and 500 bells.
        Assert.Equal(stones - 2, (int)server.State.Find("u_evolution_item", 2)["num"]);
        Assert.Equal(bell - 500, server.State["bell_now"]);
        // The client's own unit list must also hold the new unit under its new id, with m_unit 6.
        Assert.Contains(GetServer_UserUnitMng.GetUserUnit(), u => u.id == (int)evolved["id"] && u.m_unit_id == 6);
    }

    [Fact]
    public void EvolutionBelowTheTopLevelIsRefused()
    {
        // Unit 5 is below its top level. The button shows the refusal text, the tap sends no
        // evolution request, and the unit stays on the server.
        var run = ToEvoConfirmOf(5);
        int calls = GameRun.Server.Calls.Count;
        Assert.Equal("Reach the top level first", run.Find(Evo + "StartButton/Label").GetComponent<UILabel>().text);
        run.Do("tap " + Evo + "StartButton\nwait 4");
        Assert.DoesNotContain("evolution_user_unit", GameRun.Server.Calls.Skip(calls));
        Assert.NotNull(GameRun.Server.State.Find("user_unit", 5));
    }

    /// <summary>
    /// The first team page's tip, as a path prefix for its member slots.
    /// </summary>
    const string Team = Parts + "Panel_Team_Edit/ScrollView/Draggable/Team_Edit_tip_01(Clone)/";

    /// <summary>Party 1's empty fourth slot, then the given unit from the list, then OK.</summary>
    static GameRun PutInFourthSlotOfParty1(int uUnitId)
    {
        var run = ToMonsterMenu();
        // The fourth member slot is empty because the constructor cleared it, so the tap opens the
        // unit list for that slot.
        run.Do("tap " + Parts + "Panel_monster/ScrollView/Draggable/01_Team_tip/01_Team_tip\nwait 5\n" +
               "tap " + Team + "04_Member/hang_item_01(Clone)/BG_Grid\nwait 4");
        run.Do("tap " + Icon(run, Parts + "Panel_monster_list_camera_scroll/", uUnitId) + "\nwait 4\n" +
               "tap " + Parts + "Panel_monster_change/2Button/Button2\nwait 5");
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
        return run;
    }

    /// <summary>
    /// Party 1's five slots in order, read from the server row.
    /// </summary>
    static int[] Party1() { var p = GameRun.Server.State.Find("user_unit_party", 1, "party_num"); return Enumerable.Range(1, 5).Select(i => (int)p["u_unit_id_" + i]).ToArray(); }

    [Fact]
    public void TeamEditPutsTheChosenUnitInTheEmptySlot()
    {
        var run = PutInFourthSlotOfParty1(8);
        Assert.Equal("set_user_unit_party", GameRun.Server.Calls.Last());
        // Slots 1 to 3 keep units 1, 2 and 3, slot 4 now holds unit 8, and slot 5 stays empty.
        Assert.Equal(new[] { 1, 2, 3, 8, -1 }, Party1());
        Assert.Equal(8, run.Find(Team + "04_Member").GetComponentInChildren<MenuParts_IconUnit>().GetUserUnitdata().id);
        // The team page label reads 1 of 3 pages.
        Assert.Equal("1/3", Route.Label(run, Parts + "Panel_Team_Edit/UI/Front/Team_page/Page_Label"));
    }

    [Fact]
    public void TeamEditMovesAMemberAlreadyInThePartyInsteadOfCopyingIt()
    {
        // Unit 2 already sits in slot 2. Choosing it for slot 4 moves it there and leaves slot 2
        // empty rather than holding it twice.
        PutInFourthSlotOfParty1(2);
        Assert.Equal(new[] { 1, -1, 3, 2, -1 }, Party1());
    }

    [Fact]
    public void BookAfterATakeOverMarksTheKindsTheServerCountsAsGot()
    {
        // Wrapped because the book's list uses the same static sort settings as the other monster
        // lists.
        KeepingSortSettings(() =>
        {
            var run = GameRun.Start(true);
            run.Do("wait 5\ntap UI Root/Part_Title/Panel_Title(Clone)/touch_start\nwait 3\n" +
                   "tap UI Root/Part_Title/Panel_Term_window(Clone)/common_window/3Button_Triangle/Button2\nwait 15");
            // As a take-over leaves the device: the book is fetched from the server once.
            LocalSaveData.Instance.inherited_flag_unit_book = true;
            // Calls are counted here so that the fetch can be checked among the later calls only.
            int calls = GameRun.Server.Calls.Count;
            // The home button opens the menu, where the MonsBook tip opens the book.
            run.Do("tap " + Parts + "Menu_MainUI/panel_MainMenu/Top/HomeButton/HomeButton\nwait 3\n" +
                   "tap " + Parts + "Panel_Menu/ScrollView/Draggable/03_MonsBook_tip\nwait 5");
            Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
            Assert.Contains("get_unit_list_progress", GameRun.Server.Calls.Skip(calls));
            // Once the book has been fetched, the flag is cleared.
            Assert.False(LocalSaveData.Instance.inherited_flag_unit_book);
            var icons = run.Find(List.TrimEnd('/')).GetComponentsInChildren<MenuParts_IconUnit>();
            // The book shows one icon for each kind in the master data, held or not.
            Assert.Equal(MasterData.getUnitAllData().Length, icons.Length);
            var held = GameRun.Server.State.Rows("user_unit").Select(u => (int)u["m_unit_id"]).Distinct().OrderBy(i => i);
            // An icon counts as got when its button's collider is enabled. The sorted ids of these
            // icons must equal the sorted, distinct m_unit ids the server holds.
            var got = icons.Where(i => i.GetButtonObject().GetComponent<UnityEngine.Collider>().enabled).Select(i => i.GetUnitId()).OrderBy(i => i);
            Assert.Equal(held, got);
            // A kind not got stays dark and cannot be opened.
            var dark = icons.First(i => !held.Contains(i.GetUnitId()));
            run.Do("tap " + List + dark.name + "/BG_Grid\nwait 3");
            // Tapping a dark kind opens no detail panel. Tapping a held kind does open one.
            Assert.Null(run.Find(Parts + "Panel_monster_detail"));
            run.Do("tap " + List + icons.First(i => held.Contains(i.GetUnitId())).name + "/BG_Grid\nwait 3");
            Assert.NotNull(run.Find(Parts + "Panel_monster_detail"));
        });
    }

    /// <summary>
    /// The sort panel's root, opened from the list's Sort_Window button.
    /// </summary>
    const string SortPanel = Parts + "Panel_Sort/Sort/";

    /// <summary>The monster list with the sort panel open; the panel's settings are put back after the test.</summary>
    static void WithSortPanel(System.Action<GameRun> test)
    {
        KeepingSortSettings(() =>
        {
            var run = ToMonsterMenu();
            run.Do("tap " + Parts + "Panel_monster/ScrollView/Draggable/05_List_tip/05_List_tip\nwait 5\n" +
                   "tap " + Parts + "Panel_monster_list_camera_scroll/UI/Top/Sort_Window/Button_Sort\nwait 3");
            test(run);
        });
    }

    /// <summary>Runs the test, then puts back the sort settings that every monster list shares.</summary>
    static void KeepingSortSettings(System.Action test)
    {
        // The static sort, element mask and size mask are saved before the test. The finally block
        // restores them even when an assert throws, so later tests start from the same settings.
        var sort = MenuParts_MonsterSortPanel.enumSortType_;
        var element = MenuParts_MonsterSortPanel.enumMaskElement_;
        var size = MenuParts_MonsterSortPanel.enumMaskSize_;
        try { test(); }
        finally
        {
            MenuParts_MonsterSortPanel.enumSortType_ = sort;
            MenuParts_MonsterSortPanel.enumMaskElement_ = element;
            MenuParts_MonsterSortPanel.enumMaskSize_ = size;
        }
    }

    static int[] ListedUnits(GameRun run)
    {
        // Unit ids in child order, which the sort test reads as the list's order.
        return run.Find(List.TrimEnd('/')).GetComponentsInChildren<MenuParts_IconUnit>().Select(i => i.GetUserUnitdata().id).ToArray();
    }

    /// <summary>
    /// A unit's attribute comes from the master data through its m_unit_id. The fire test treats
    /// attribute 1 as fire.
    /// </summary>
    static int Attribute(JsonObject u) { return MasterData.getUnitData((int)u["m_unit_id"]).attribute; }

    [Fact]
    public void SortByLevelWithTheFireFilterListsOnlyFireUnitsHighestLevelFirst()
    {
        WithSortPanel(run =>
        {
            // Picks Level as the sort order, ticks the fire checkbox, then applies with
            // aplpy_Button.
            run.Do("tap " + SortPanel + "sort_order/pos/Table/Level\ntap " + SortPanel + "select_element/fire/checkbox\nwait 1\n" +
                   "tap " + SortPanel + "aplpy_Button\nwait 4");
            Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
            var listed = ListedUnits(run);
            var fire = GameRun.Server.State.Rows("user_unit").Where(u => Attribute(u) == 1).Select(u => (int)u["id"]);
            // Compared as sorted sets: the list must show every fire unit and nothing else.
            Assert.Equal(fire.OrderBy(i => i), listed.OrderBy(i => i));
            // Outside the parties, seed unit 9 (level 10) comes before unit 5 (level 1).
            Assert.True(System.Array.IndexOf(listed, 9) < System.Array.IndexOf(listed, 5));
            // The list's header label names the chosen sort.
            Assert.Equal("Level", run.Find(Parts + "Panel_monster_list_camera_scroll/UI/Top/Sort_Window/SortOrder_Label").GetComponent<UILabel>().text);
        });
    }

    [Fact]
    public void SortPanelsAllElementsCheckClearsTheSingleElementChecks()
    {
        WithSortPanel(run =>
        {
            // Ticks fire and then all before applying. The all check must clear the single check,
            // leaving the mask at DrawMaskAll, and the list must then show every unit.
            run.Do("tap " + SortPanel + "select_element/fire/checkbox\nwait 1\ntap " + SortPanel + "select_element/all/checkbox\nwait 1\n" +
                   "tap " + SortPanel + "aplpy_Button\nwait 4");
            Assert.Equal(MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll, MenuParts_MonsterSortPanel.enumMaskElement_);
            Assert.Equal(GameRun.Server.State.List("user_unit").Count, ListedUnits(run).Length);
        });
    }
}
