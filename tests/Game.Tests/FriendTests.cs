/*
 * End-to-end tests of the friend screens, driven through the console by path taps and typing, with
 * each result checked in both the UI labels and the server's "friends" rows. ToHub and ToSearch
 * bring a fresh run from the menu to one of the hub's three screens; each test then acts and
 * asserts. The seed data these tests rely on has Alice (200001) as a friend, Bob (200002) and Dave
 * (200004) as incoming requests, and Carol (200003) as a searchable player. Server call names are
 * compared against a count taken before the action, so only calls made by that action are checked.
 */
using System.Linq;
using Xunit;

public class FriendTests
{
    /// <summary>
    /// Root of the menu panels; the other paths here are built by concatenating onto it.
    /// </summary>
    const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts/";
    const string Search = Parts + "Panel_Friend_window/common_window/";

    /// <summary>The friend hub's search, the player's own ID shown.</summary>
    static GameRun ToSearch()
    {
        // Asserting the player's own ID label here makes a failed navigation fail at once, not in
        // a later step.
        var run = ToHub("03_Search_tip");
        Assert.Equal("Your ID", Route.Label(run, Search + "03_ID_Search/MyID_label"));
        return run;
    }

    [Fact]
    public void SearchFindsAPlayerByIdAndSendsARequest()
    {
        var server = GameRun.Server;
        var run = ToSearch();
        // Typing the ID and pressing Button1 runs the search; the same button then sends the
        // request for the player found.
        run.Do("type " + Search + "03_ID_Search/Input 200003\ntap " + Search + "2Button/Button1\nwait 3");
        Assert.Equal("Carol", Route.Label(run, Search + "02_Approval/Root_Friend_List_Tip/Friend_List_Tip_01/Background/Line_01/Label_FriendName"));
        run.Do("tap " + Search + "2Button/Button1\nwait 3");
        Assert.Equal("Your friend request was sent.", Route.Label(run, Parts + "Panel_common_window/common_window/text_label"));
        var row = server.State.Rows("friends").Single(f => (int)f["auid"] == 200003);
        // A sent request leaves the new row with status 1.
        Assert.Equal(1, (int)row["status"]);
    }

    [Fact]
    public void SearchingForYourOwnIdIsRefusedWithoutARequest()
    {
        var server = GameRun.Server;
        var run = ToSearch();
        // Only calls made after this count are checked, so calls made while reaching the search
        // screen do not count.
        int calls = server.Calls.Count;
        run.Do("type " + Search + "03_ID_Search/Input " + server.State["auid"] + "\ntap " + Search + "2Button/Button1\nwait 3");
        // The refusal is looked for anywhere in the dumped UI tree, not at a fixed label path.
        Assert.Contains("You cannot send a friend request to yourself.", run.Do("tree UI Root"));
        Assert.DoesNotContain("friend_search", server.Calls.Skip(calls));
    }

    const string Requests = Parts + "Panel_Friend_Request_List/";
    const string List = Parts + "Panel_Friend_List/";
    const string Window = Parts + "Panel_Friend_window/common_window/";
    /// <summary>
    /// Suffix added to a list row's path (000, 001...) to reach that row's name label.
    /// </summary>
    const string Name = "/Background/Line_01/Label_FriendName";

    /// <summary>The menu, the home's friend button, then the hub's button (01_List_tip, 02_Request_tip or 03_Search_tip).</summary>
    static GameRun ToHub(string button)
    {
        var run = Route.ToMenu();
        // The waits give each panel time to open before the next tap; the button name picks which
        // hub screen opens.
        run.Do("wait 3\ntap " + Parts + "Panel_home/top/Buttons/Button_Friend\nwait 3\ntap " + Parts + "Panel_Friend/ScrollView/Draggable/" + button + "\nwait 4");
        return run;
    }

    /// <summary>
    /// Finds the "friends" row whose auid matches and returns its status field; Find must return a
    /// row, so this is only for rows that still exist.
    /// </summary>
    static int Status(int auid) { return (int)GameRun.Server.State.Find("friends", auid, "auid")["status"]; }

    [Fact]
    public void RequestsAreAcceptedOneByOneAndTheRestRefusedAllAtOnce()
    {
        var server = GameRun.Server;
        var run = ToHub("02_Request_tip");
        Assert.Equal("Bob", Route.Label(run, Requests + "ScrollView/Draggable/000" + Name));
        Assert.Equal("Dave", Route.Label(run, Requests + "ScrollView/Draggable/001" + Name));
        Assert.Equal("Friends 1/20", Route.Label(run, Requests + "UI/Under/Num/Info_Label"));

        // Tapping the first row opens the accept dialog; the 3-button window's Button1 accepts.
        run.Do("tap " + Requests + "ScrollView/Draggable/000\nwait 2");
        Assert.Equal("Accept the friend request from this player?", Route.Label(run, Window + "02_Approval/text_label"));
        run.Do("tap " + Window + "3Button/Button1\nwait 4");
        // Acceptance turns Bob's status from 1 to 2, so Dave moves up to row 000 and the count
        // goes from 1/20 to 2/20.
        Assert.Equal(2, Status(200002));
        Assert.Equal("Dave", Route.Label(run, Requests + "ScrollView/Draggable/000" + Name));
        Assert.Null(run.Find(Requests + "ScrollView/Draggable/001"));
        Assert.Equal("Friends 2/20", Route.Label(run, Requests + "UI/Under/Num/Info_Label"));

        // Receive_Button with its confirm refuses every remaining request at once; here that is
        // only Dave.
        run.Do("tap " + Requests + "UI/Top/Receive_Button/Receive_Button\nwait 2\ntap " + Parts + "Panel_common_window/common_window/2Button/Button1\nwait 4");
        Assert.Equal("You have no friend requests.", Route.Label(run, Parts + "Panel_common_window/common_window/text_label"));
        Assert.Contains("friend_wait_list_all_deny", server.Calls);
        Assert.Null(server.State.Find("friends", 200004, "auid"));
        // Only Alice and Bob remain: the refused request's row is deleted, not just given another
        // status.
        Assert.Equal(new[] { 200001, 200002 }, server.State.Rows("friends").Select(f => (int)f["auid"]).OrderBy(a => a));
    }

    [Fact]
    public void AcceptingWithAFullFriendListIsRefusedWithTheGamesMessage()
    {
        var server = GameRun.Server;
        // With a cap of 1 and Alice already a friend, accepting anyone more goes over the limit.
        server.State["friend_max"] = 1;
        var run = ToHub("02_Request_tip");
        run.Do("tap " + Requests + "ScrollView/Draggable/000\nwait 2\ntap " + Window + "3Button/Button1\nwait 4");
        Assert.Contains("Your friend list is full.", run.Do("tree UI Root"));
        Assert.Equal(1, Status(200002));
        // Both requests, Bob's and Dave's, stay pending at status 1.
        Assert.Equal(2, server.State.Rows("friends").Count(f => (int)f["status"] == 1));
    }

    [Fact]
    public void AFriendMadeFavouriteIsLockedAndCannotBeRemoved()
    {
        var server = GameRun.Server;
        var run = ToHub("01_List_tip");
        run.Do("tap " + List + "ScrollView/Draggable/000\nwait 2");
        Assert.Equal("Make favourite", Route.Label(run, Window + "4Button/Button2/back_text"));
        run.Do("tap " + Window + "4Button/Button2\nwait 5");
        // Button2 toggles favourite; the lock icon on the row shows it.
        Assert.Equal(1, (int)server.State.Find("friends", 200001, "auid")["favorite"]);
        Assert.True(run.Find(List + "ScrollView/Draggable/000/Background/Icon_Lock").GetComponent<UISprite>().enabled);

        run.Do("tap " + List + "ScrollView/Draggable/000\nwait 2");
        Assert.Equal("Drop favourite", Route.Label(run, Window + "4Button/Button2/back_text"));
        int calls = server.Calls.Count;
        // With the friend a favourite, Button3 (remove) neither sends anything nor closes the
        // window, and status stays 2.
        run.Do("tap " + Window + "4Button/Button3\nwait 2");
        Assert.NotNull(run.Find(Window + "4Button/Button3"));
        Assert.DoesNotContain("update_friend_favorite", server.Calls.Skip(calls));
        Assert.Equal(2, Status(200001));
    }

    [Fact]
    public void AFriendIsRemovedFromItsRow()
    {
        var server = GameRun.Server;
        var run = ToHub("01_List_tip");
        Assert.Equal("Alice", Route.Label(run, List + "ScrollView/Draggable/000" + Name));
        Assert.Equal("Friends 1/20", Route.Label(run, List + "UI/Under/Num/Info_Label"));
        Assert.Equal("Rank 12", Route.Label(run, List + "ScrollView/Draggable/000/Background/Line_01/Label_FriendLank"));
        // Button3 asks before removing; the 2-button window's Button1 confirms.
        run.Do("tap " + List + "ScrollView/Draggable/000\nwait 2\ntap " + Window + "4Button/Button3\nwait 1");
        Assert.Equal("Remove this friend?", Route.Label(run, Window + "02_Approval/text_label"));
        run.Do("tap " + Window + "2Button/Button1\nwait 5");
        Assert.Null(server.State.Find("friends", 200001, "auid"));
        // Alice was the only friend, so the list is now empty and says so.
        Assert.Equal("You have no friends yet.", Route.Label(run, Parts + "Panel_common_window/common_window/text_label"));
    }
}
