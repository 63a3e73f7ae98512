using System.Linq;
using Xunit;

/// <summary>Issue 23: the monster screens, from the title through the menu's monster button.</summary>
public class MonsterTests
{
    internal const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts/";
    const string List = Parts + "Panel_monster_list_camera_scroll/ScrollCameraPanel/Draggable/";

    /// <summary>Title, terms agreed, the menu; then the monster button.</summary>
    internal static GameRun ToMonsterMenu()
    {
        var run = GameRun.Start(true);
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
        var icons = run.Find(List.TrimEnd('/')).GetComponentsInChildren<MenuParts_IconUnit>();
        Assert.Equal(GameRun.Server.State.List("user_unit").Count, icons.Length);
        var icon = icons.Last();
        int id = icon.GetUserUnitdata().id;
        int before = (int)GameRun.Server.State.Find("user_unit", id)["is_lock"];
        run.Do("tap " + List + icon.name + "/BG_Grid\nwait 3\n" +
               "tap " + Parts + "Panel_monster_detail/top_UI/Lock_Button/Lock_Button\nwait 3\n" +
               "tap " + Parts + "Panel_monster_detail/top_UI/title/BackButton/BackButton\nwait 4");
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
        Assert.Equal("set_user_unit_is_lock", GameRun.Server.Calls.Last());
        Assert.Equal(1 - before, (int)GameRun.Server.State.Find("user_unit", id)["is_lock"]);
        Assert.Equal(before == 0, run.Find(List + icon.name + "/BG_Grid/Icon_Lock") != null && run.Find(List + icon.name + "/BG_Grid/Icon_Lock").activeInHierarchy);
    }

    const string Sale = Parts + "Panel_monster_parts_list_camera_scroll/";

    /// <summary>The list's icon of a unit, as a path to tap.</summary>
    static string Icon(GameRun run, string list, int uUnitId)
    {
        var icon = run.Find(list + "ScrollCameraPanel/Draggable").GetComponentsInChildren<MenuParts_IconUnit>().First(i => i.GetUserUnitdata().id == uUnitId);
        return list + "ScrollCameraPanel/Draggable/" + icon.name + "/BG_Grid";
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
        var free = GameRun.Server.State.Rows("user_unit").Select(u => (int)u["id"]).Where(id => id >= 6).Take(2).ToArray();
        int bell = GameRun.Server.State["bell_now"];
        run.Do("tap " + Icon(run, Sale, free[0]) + "\nwait 1\ntap " + Icon(run, Sale, free[1]) + "\nwait 1");
        Assert.Equal(2, sale.GetSelectedUserUnit().Length);
        int price = sale.GetSelectedUserUnit().Sum(u => GetServer_UserUnitMng.CalcUnitSalePrice(u));
        run.Do("tap " + Sale + "UI/Under/Change/OKButton/OKButton\nwait 2\n" +
               "tap " + Parts + "Panel_common_window/common_window/2Button/Button1\nwait 4");
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
        Assert.Equal("sale_user_unit", GameRun.Server.Calls.Last());
        Assert.Equal(bell + price, GameRun.Server.State["bell_now"]);
        Assert.True(free.All(id => GameRun.Server.State.Find("user_unit", id) == null));
        Assert.Equal((bell + price).ToString(), run.Find(Parts + "Menu_MainUI/panel_MainMenu/Top/Coin_Label").GetComponent<UILabel>().text);
    }
}
