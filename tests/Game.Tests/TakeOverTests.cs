/*
 * Exercises moving a user to another device with a takeover code and password, against the shared
 * test server and the local save. A code is issued in the menu and read from its labels, then used
 * on the title of a fresh device through TakeOverOnTitle, or in the menu's restore screen through
 * RestoreInTheMenu. Tests compare window messages, the server calls made after a recorded count,
 * the uuid in LocalSaveData and the server's inherited_uuids list. Refused codes leave the local
 * uuid and that list unchanged, and the device that gave its data away is offered a new game on
 * its next start.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The takeover code: made in the menu, taken on the title of another device or in the menu's restore screen.</summary>
public class TakeOverTests
{
    const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts/";
    const string Title = "UI Root/Part_Title/Panel_Title(Clone)/";
    /// <summary>
    /// Input window opened from the title; the code and password fields sit under it.
    /// </summary>
    const string In = "UI Root/Part_Title/Panel_Menu_Window_Title(Clone)/pos/";
    const string Window = "UI Root/Part_Title/Panel_common_window(Clone)/common_window/";

    /// <summary>The title's takeover window with the code and password typed in, sent.</summary>
    static void TakeOverOnTitle(GameRun run, string code, string pass)
    {
        // Waits out the start, then opens the takeover input window from the title.
        run.Do("wait 5\ntap " + Title + "Button_ChangeMobil\nwait 1");
        // Values are set on the UIInput fields directly instead of with the type command.
        run.Find(In + "M_TOCode_Input/Code/Input_01").GetComponent<UIInput>().value = code;
        run.Find(In + "M_TOCode_Input/Code/Input_02").GetComponent<UIInput>().value = pass;
        // Sends the code and password; callers then read the reply under Window.
        run.Do("tap " + In + "BG_M/Button_02/Button2/Button2\nwait 2");
    }

    [Fact]
    public void CodeMadeInTheMenuTakesTheUserOverOnAnotherDevice()
    {
        // This device: a new user reaches the menu and issues a code (menu list > takeover > issue).
        var run = Route.ToMenu(newUser: true);
        // Kept to check later that the server lists this uuid as taken over and that the new
        // device gets a different one.
        string oldUuid = LocalSaveData.Instance.uuid_;
        run.Do("wait 3\ntap " + Parts + "Menu_MainUI/panel_MainMenu/Top/HomeButton/HomeButton\nwait 3\n" +
            "tap " + Parts + "Panel_Menu/ScrollView/Draggable/09_ModelChange_tip\nwait 3\n" +
            "tap " + Parts + "Panel_Menu_2nd_Category/ScrollView/Draggable/Menu_2nd_Category_Tip(Clone)\nwait 3");
        string code = Route.Label(run, Parts + "Panel_Menu_window/pos/M_TOCode_Output/Code/Input_01/Label_Name");
        string pass = Route.Label(run, Parts + "Panel_Menu_window/pos/M_TOCode_Output/Code/Input_02/Label_Name");
        // An issued code has 16 characters and its password 4, the lengths the title later
        // demands.
        Assert.Equal(16, code.Length);
        Assert.Equal(4, pass.Length);
        // Button2 copies the pair to the clipboard as code, newline, password.
        run.Do("tap " + Parts + "Panel_Menu_window/pos/BG_M/2Button_01/Button2\nwait 0.5");
        Assert.Equal(code + "\n" + pass, UtilityPlugin.clipboard);

        // Another device: no save; the title's takeover takes the code, then the start loads that user.
        run = GameRun.Start(newUser: true);
        // Only calls from the takeover onward are checked.
        int from = GameRun.Server.Calls.Count;
        TakeOverOnTitle(run, code, pass);
        Assert.Equal("The data was taken over. The game starts again from the title.", Route.Label(run, Window + "text_label"));
        run.Do("tap " + Window + "1Button/Button1\nwait 2\ntap " + Title + "touch_start");
        run.WaitUntil(() => run.PartManager.currentPart == PartManager.ePart.Menu && Input.enable);
        Assert.Empty(PlayerLoop.exceptions);
        var calls = GameRun.Server.Calls.Skip(from).ToList();
        // The takeover must come first, then a token fetch, with no new uuid requested: the device
        // takes the server's uuid instead.
        Assert.Equal(new[] { "execute_inherit", "get_access_token" }, calls.Take(2));
        Assert.DoesNotContain("get_new_uuid", calls);
        var save = LocalSaveData.Instance;
        lock (GameRun.Server.Lock)
        {
            // The local uuid is the server's current one, and the old uuid is listed as taken
            // over.
            Assert.Equal((string)GameRun.Server.State.Data["uuid"], save.uuid_);
            Assert.Contains(GameRun.Server.State.List("inherited_uuids"), n => (string)n == oldUuid);
        }
        Assert.NotEqual(oldUuid, save.uuid_);
        Assert.Equal("100001", save.auid_);
        // Besides the agreed terms, both book flags must be set on the save after a takeover.
        Assert.True(save.isTermsAgreed() && save.inherited_flag_unit_book && save.inherited_flag_crane_book);
        Assert.Equal("Player", Route.Label(run, Parts + "Menu_MainUI/panel_MainMenu/Top/Name_Label"));

        // The device that made the code, started again: its data has moved, so it is offered a new game.
        LocalSaveData.Instance.uuid_ = oldUuid;
        // Saved so the next start reads the old uuid from the save.
        LocalSaveData.Instance.save();
        run = GameRun.Start();
        run.Do("wait 5\ntap " + Title + "touch_start\nwait 2");
        // The start fails with error -420002 and shows the taken-over message instead of entering
        // the menu.
        Assert.Equal(-420002, WWWManager.Instance.getError());
        Assert.Equal("This data was taken over by another device. Start a new game on this device?", Route.Label(run, Window + "text_label"));
    }

    [Fact]
    public void ACodeOfTheWrongLengthIsRefusedWithoutAsking()
    {
        var run = GameRun.Start(newUser: true);
        int from = GameRun.Server.Calls.Count;
        TakeOverOnTitle(run, "12345", "4321");
        Assert.Equal("Enter the 16-digit takeover code and the 4-digit password.", Route.Label(run, Window + "text_label"));
        // No server calls: the lengths are checked before anything is sent.
        Assert.Empty(GameRun.Server.Calls.Skip(from));
    }

    [Fact]
    public void AWrongCodeGetsTheCodesOwnMessageAndChangesNothing()
    {
        // A server code that differs from the one typed below.
        lock (GameRun.Server.Lock) GameRun.Server.State.Data["inherit_code"] = "1111222233334444";
        var run = GameRun.Start(newUser: true);
        TakeOverOnTitle(run, "9999888877776666", "1234");
        Assert.Equal("The takeover code or password is wrong.", Route.Label(run, Window + "text_label"));
        // The server was asked and refused; the last call is the takeover itself.
        Assert.Equal("execute_inherit", GameRun.Server.Calls.Last());
        // No uuid was written to the save.
        Assert.True(string.IsNullOrEmpty(LocalSaveData.Instance.uuid_));
    }

    [Fact]
    public void ADeviceWithDataAsksTwiceAndANoSendsNothing()
    {
        var run = GameRun.Start(newUser: true);
        // A uuid on the device makes the game ask twice before replacing its data.
        LocalSaveData.Instance.uuid_ = "this-device";
        int from = GameRun.Server.Calls.Count;
        TakeOverOnTitle(run, "1111222233334444", "1234");
        Assert.Equal("Take over the data of this code? The data on this device will be replaced.", Route.Label(run, Window + "text_label"));
        run.Do("tap " + Window + "2Button/Button1\nwait 2");
        Assert.Equal("Really take over? This cannot be undone.", Route.Label(run, Window + "text_label"));
        // Button1 answered Yes to the first ask; Button2 answers No to the second.
        run.Do("tap " + Window + "2Button/Button2\nwait 2");
        // The No comes before any request, so the server sees no call and the local uuid stays.
        Assert.Empty(GameRun.Server.Calls.Skip(from));
        Assert.Equal("this-device", LocalSaveData.Instance.uuid_);
    }

    [Fact]
    public void TheOldDeviceIsOfferedANewGame()
    {
        // The server lists old-device as taken over, and the save holds that uuid with the terms
        // agreed, as a device that gave its data away.
        lock (GameRun.Server.Lock) GameRun.Server.State.List("inherited_uuids").Add("old-device");
        LocalSaveData.Instance.uuid_ = "old-device";
        LocalSaveData.Instance.setTermsAgreed();
        LocalSaveData.Instance.save();
        var run = GameRun.Start();
        run.Do("wait 5\ntap " + Title + "touch_start\nwait 2");
        Assert.Equal(-420002, WWWManager.Instance.getError());
        Assert.Equal("This data was taken over by another device. Start a new game on this device?", Route.Label(run, Window + "text_label"));
        // The game stays on the title.
        Assert.Equal(PartManager.ePart.Title, run.PartManager.currentPart);
    }

    /// <summary>A user in the menu: menu list > model change > restore, the code and password typed, sent, both asks answered Yes.</summary>
    static void RestoreInTheMenu(GameRun run, string code, string pass)
    {
        // The terms are agreed on this first start, since callers start as a new user.
        run.Do("wait 5\ntap " + Title + "touch_start\nwait 2\ntap UI Root/Part_Title/Panel_Term_window(Clone)/common_window/3Button_Triangle/Button2");
        run.WaitUntil(() => run.PartManager.currentPart == PartManager.ePart.Menu && Input.enable);
        // w is the menu's input window and c its confirm window, where both asks are answered with
        // Button1.
        string w = Parts + "Panel_Menu_window/pos/", c = Parts + "Panel_common_window/common_window/";
        // The #2 suffix selects the second category tip, the restore entry whose label the
        // wrong-code test checks.
        run.Do("wait 3\ntap " + Parts + "Menu_MainUI/panel_MainMenu/Top/HomeButton/HomeButton\nwait 3\n" +
            "tap " + Parts + "Panel_Menu/ScrollView/Draggable/09_ModelChange_tip\nwait 3\n" +
            "tap " + Parts + "Panel_Menu_2nd_Category/ScrollView/Draggable/Menu_2nd_Category_Tip(Clone)#2\nwait 3\n" +
            "type " + w + "M_TOCode_Input/Code/Input_01 " + code + "\ntype " + w + "M_TOCode_Input/Code/Input_02 " + pass + "\n" +
            "tap " + w + "BG_M/Button_02/Button2/Button2\nwait 2\ntap " + c + "2Button/Button1\nwait 2\ntap " + c + "2Button/Button1\nwait 3");
    }

    [Fact]
    public void TheMenusRestoreTakesTheCodeAndTheGameRestartsAsThatUser()
    {
        lock (GameRun.Server.Lock)
        {
            // The code, password and the uuid of the code's maker are seeded on the server before
            // the restore is tried.
            GameRun.Server.State.Data["inherit_code"] = "2147643916023966"; GameRun.Server.State.Data["inherit_password"] = "2677";
            GameRun.Server.State.Data["inherit_uuid"] = "code-maker";    // the device that made the code
        }
        var run = GameRun.Start(newUser: true);
        int from = GameRun.Server.Calls.Count;
        RestoreInTheMenu(run, "2147643916023966", "2677");
        // The code's maker is cut off; this device, signed in before, goes on with a new uuid.
        lock (GameRun.Server.Lock) Assert.Equal("code-maker", (string)GameRun.Server.State.List("inherited_uuids").Single());
        Assert.Equal("The data was taken over. The game starts again from the title.", Route.Label(run, Parts + "Panel_common_window/common_window/text_label"));
        Assert.Contains("execute_inherit", GameRun.Server.Calls.Skip(from));
        run.Do("tap " + Parts + "Panel_common_window/common_window/1Button/Button1");
        // After the success window closes the game returns to the title, and a start from there
        // must reach the menu as the taken-over user.
        run.WaitUntil(() => run.PartManager.currentPart == PartManager.ePart.Title && Input.enable);
        run.Do("wait 3\ntap " + Title + "touch_start");
        run.WaitUntil(() => run.PartManager.currentPart == PartManager.ePart.Menu && Input.enable);
        Assert.Empty(PlayerLoop.exceptions);
        var save = LocalSaveData.Instance;
        // The local uuid is the one the server now holds.
        lock (GameRun.Server.Lock) Assert.Equal((string)GameRun.Server.State.Data["uuid"], save.uuid_);
        Assert.True(save.inherited_flag_unit_book && save.inherited_flag_crane_book);
        Assert.Equal("Player", Route.Label(run, Parts + "Menu_MainUI/panel_MainMenu/Top/Name_Label"));
    }

    [Fact]
    public void AWrongCodeInTheMenuGetsTheCodesMessageAndGoesBackToTheList()
    {
        // The server holds a code other than the one typed below.
        lock (GameRun.Server.Lock) { GameRun.Server.State.Data["inherit_code"] = "1111222233334444"; GameRun.Server.State.Data["inherit_password"] = "1234"; }
        var run = GameRun.Start(newUser: true);
        RestoreInTheMenu(run, "9999888877776666", "1234");
        // Read after the failed restore and compared again once the window is closed.
        string uuid = LocalSaveData.Instance.uuid_;
        Assert.Equal("The takeover code or password is wrong.", Route.Label(run, Parts + "Panel_common_window/common_window/text_label"));
        Assert.Equal("execute_inherit", GameRun.Server.Calls.Last());
        run.Do("tap " + Parts + "Panel_common_window/common_window/1Button/Button1\nwait 3");
        // Closing the error window returns to the second category list, with the restore entry
        // shown again.
        Assert.Equal("Restore data with a takeover code and password", Route.Label(run, Parts + "Panel_Menu_2nd_Category/ScrollView/Draggable/Menu_2nd_Category_Tip(Clone)#2/pos/Label"));
        Assert.Equal(uuid, LocalSaveData.Instance.uuid_);
        // No uuid was marked as taken over.
        lock (GameRun.Server.Lock) Assert.Empty(GameRun.Server.State.List("inherited_uuids"));
    }
}
