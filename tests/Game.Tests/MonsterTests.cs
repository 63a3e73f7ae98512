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
}
