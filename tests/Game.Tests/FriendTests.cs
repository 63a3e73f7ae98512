using System.Linq;
using Xunit;

public class FriendTests
{
    const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts/";
    const string Search = Parts + "Panel_Friend_window/common_window/";

    /// <summary>Title, terms agreed, the home's friend button, then friend search.</summary>
    static GameRun ToSearch()
    {
        var run = GameRun.Start();
        run.Do("wait 5\ntap UI Root/Part_Title/Panel_Title(Clone)/touch_start\nwait 2\n"
            + "tap UI Root/Part_Title/Panel_Term_window(Clone)/common_window/3Button_Triangle/Button2");
        run.WaitUntil(() => run.PartManager.currentPart == PartManager.ePart.Menu && Input.enable);
        run.Do("wait 3\ntap " + Parts + "Panel_home/top/Buttons/Button_Friend\nwait 3\ntap " + Parts + "Panel_Friend/ScrollView/Draggable/03_Search_tip\nwait 3");
        Assert.Equal("Your ID", Text(run, Search + "03_ID_Search/MyID_label"));
        return run;
    }

    static string Text(GameRun run, string path) { return run.Find(path).GetComponent<UILabel>().text; }

    [Fact]
    public void SearchFindsAPlayerByIdAndSendsARequest()
    {
        var server = GameRun.Server;
        var run = ToSearch();
        try
        {
            run.Do("type " + Search + "03_ID_Search/Input 200003\ntap " + Search + "2Button/Button1\nwait 3");
            Assert.Equal("Carol", Text(run, Search + "02_Approval/Root_Friend_List_Tip/Friend_List_Tip_01/Background/Line_01/Label_FriendName"));
            run.Do("tap " + Search + "2Button/Button1\nwait 3");
            Assert.Equal("Your friend request was sent.", Text(run, Parts + "Panel_common_window/common_window/text_label"));
            var row = server.State.Rows("friends").Single(f => (int)f["auid"] == 200003);
            Assert.Equal(1, (int)row["status"]);
        }
        finally { server.State.Remove("friends", 200003, "auid"); }
    }

    [Fact]
    public void SearchingForYourOwnIdIsRefusedWithoutARequest()
    {
        var server = GameRun.Server;
        var run = ToSearch();
        int calls = server.Calls.Count;
        run.Do("type " + Search + "03_ID_Search/Input " + server.State["auid"] + "\ntap " + Search + "2Button/Button1\nwait 3");
        Assert.Contains("You cannot send a friend request to yourself.", run.Do("tree UI Root"));
        Assert.DoesNotContain("friend_search", server.Calls.Skip(calls));
    }
}
