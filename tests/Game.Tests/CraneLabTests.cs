using Xunit;

/// <summary>Issue 24: the crane lab, from the monster menu's crane button.</summary>
public class CraneLabTests
{
    [Fact]
    public void CraneListShowsTheUsersCranes()
    {
        var run = MonsterTests.ToMonsterMenu();
        run.Do("tap " + MonsterTests.Parts + "Panel_monster/ScrollView/Draggable/012_Crane_tip/012_Crane_tip\nwait 5\n" +
               "tap " + MonsterTests.Parts + "Panel_Crane/ScrollView/Draggable/04_List_tip\nwait 5");
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
        var icons = run.Find(MonsterTests.Parts + "Panel_monster_list_camera_scroll/ScrollCameraPanel/Draggable").GetComponentsInChildren<MenuParts_IconCrane>();
        Assert.Equal(GameRun.Server.State.List("user_crane").Count, icons.Length);
    }
}
