/// <summary>Ways through the game that many tests take, and reading a label.</summary>
static class Route
{
    const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts/";

    /// <summary>Title, terms agreed, the menu ready for input.</summary>
    public static GameRun ToMenu(bool newUser = false)
    {
        var run = GameRun.Start(newUser);
        run.Do("wait 5\ntap UI Root/Part_Title/Panel_Title(Clone)/touch_start\nwait 2\n"
            + "tap UI Root/Part_Title/Panel_Term_window(Clone)/common_window/3Button_Triangle/Button2");
        run.WaitUntil(() => run.PartManager.currentPart == PartManager.ePart.Menu && Input.enable);
        return run;
    }

    /// <summary>The menu, the base map, then the base map's button (an icon such as Transform/Icon_02, or 01_Ranking).</summary>
    public static GameRun ToBaseMap(string button)
    {
        var run = ToMenu();
        run.Do("wait 3\ntap " + Parts + "Menu_MainUI/panel_MainMenu/Under/BaseButton\nwait 4\n"
            + "tap " + Parts + "Panel_BaseMap/" + button + "\nwait 4");
        return run;
    }

    /// <summary>Drops the crane across the box, a touch in the battle's lower band every 6 seconds, until done holds.</summary>
    public static void DropUntil(GameRun run, System.Func<bool> done, float maxSeconds)
    {
        int drop = 0;
        run.WaitUntil(() => done() || run.Do("touch " + (160 + 80 * (drop++ % 5)) + " 250\nwait 6") == null, maxSeconds);
    }

    public static string Label(GameRun run, string path) { return run.Find(path).GetComponent<UILabel>().text; }
}
