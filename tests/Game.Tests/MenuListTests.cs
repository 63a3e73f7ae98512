/*
 * These tests drive the menu list's screens: renaming from player info, options saved to the
 * device and read back after a new start, going back without OK, help text, web pages and serial
 * codes. ToMenuList opens the list with the home button and checks that it is shown; ToRename goes
 * on to the rename window. Results are checked on the screen, in the server state, in the client's
 * user data, in LocalSaveData and in Sound. Server refusals are checked by the absence of
 * update_user_profile calls after a call-log snapshot.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The menu list and its screens (options, player info and rename, help, web pages, serial code).</summary>
public class MenuListTests
{
    const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts/";
    const string List = Parts + "Panel_Menu/ScrollView/Draggable/";
    const string Rows = Parts + "Panel_Menu_2nd_Category/ScrollView/Draggable/Menu_2nd_Category_Tip(Clone)";
    const string Window = Parts + "Panel_common_window/common_window/";
    const string Rename = Parts + "Panel_Menu_Window/pos/";
    const string Option = Parts + "Panel_Menu_window/pos/";

    /// <summary>The menu, then the menu list through the home button.</summary>
    static GameRun ToMenuList()
    {
        var run = Route.ToMenu();
        run.Do("wait 3\ntap " + Parts + "Menu_MainUI/panel_MainMenu/Top/HomeButton/HomeButton\nwait 3");
        // The title row is checked first, so callers act only on a list that is shown.
        Assert.NotNull(run.Find(List + "17_Title_tip"));
        return run;
    }

    /// <summary>The player info list, its second row (the rename window) open.</summary>
    static GameRun ToRename()
    {
        var run = ToMenuList();
        run.Do("tap " + List + "07_UserData_tip\nwait 3");
        // The label confirms that the second row is the rename row before it is tapped.
        Assert.Equal("Change your name", Route.Label(run, Rows + "#2/pos/Label"));
        run.Do("tap " + Rows + "#2\nwait 2");
        return run;
    }

    [Fact]
    public void PlayerRenamesHimselfFromThePlayerInfo()
    {
        var server = GameRun.Server;
        var run = ToRename();
        // type writes Bob into the input, and Button1 submits it.
        run.Do("type " + Rename + "S_Rename/Input Bob\ntap " + Rename + "BG_S/Button_01/Button1\nwait 3");
        // The new name must appear in all three places: the server, the client's user data and the
        // top label.
        lock (server.Lock) Assert.Equal("Bob", (string)server.State.User["name"]);
        Assert.Equal("Bob", GetServer_UserDataMng.GetUserData().name);
        Assert.Equal("Bob", Route.Label(run, Parts + "Menu_MainUI/panel_MainMenu/Top/Name_Label"));
        Assert.NotNull(run.Find(Rows + "#2"));
        // After success the rename window closes and the info list stays.
        Assert.Null(run.Find(Rename + "S_Rename"));
    }

    [Fact]
    public void EmptyNameIsRefusedBeforeTheServerIsAsked()
    {
        var run = ToRename();
        int calls = GameRun.Server.Calls.Count;
        // Submits with nothing typed.
        run.Do("tap " + Rename + "BG_S/Button_01/Button1\nwait 2");
        Assert.Equal("Please enter a name.", Route.Label(run, Window + "text_label"));
        Assert.DoesNotContain("update_user_profile", GameRun.Server.Calls.Skip(calls));
    }

    [Fact]
    public void TooLongNameIsRefusedByTheServerWithTheGamesMessage()
    {
        var server = GameRun.Server;
        string name;
        lock (server.Lock) name = (string)server.State.User["name"];
        var run = ToRename();
        // The 16-letter name reaches the server and is refused there.
        run.Do("type " + Rename + "S_Rename/Input Abcdefghijklmnop\ntap " + Rename + "BG_S/Button_01/Button1\nwait 3");
        Assert.Equal("That name cannot be used. Please choose another.", Route.Label(run, Window + "text_label"));
        lock (server.Lock) Assert.Equal(name, (string)server.State.User["name"]);
        // After a refusal the rename window stays open for another try.
        Assert.NotNull(run.Find(Rename + "S_Rename"));
    }

    [Fact]
    public void OptionsAreSavedAndReadBackAfterANewStart()
    {
        var run = ToMenuList();
        // BGM goes to 0.25 and SE to 0.5, the crane control and button placement are changed by
        // their arrows, and element relations are turned off.
        run.Do("tap " + List + "05_Option_tip\nwait 3\n"
            + "slide " + Option + "S_Option/BGM_Gauge 0.25\nslide " + Option + "S_Option/SE_Gauge 0.5\n"
            + "tap " + Option + "S_Option/CC_01/Team_right_Button_02\ntap " + Option + "S_Option/BtnOpt_01/left_Button_05\n"
            + "tap " + Option + "S_Option/Correlation_01/Button_off\nwait 1");
        Assert.Equal("Buttons", Route.Label(run, Option + "S_Option/CC_01/CraneCtrl_Text_01"));
        Assert.Equal("Normal", Route.Label(run, Option + "S_Option/BtnOpt_01/BtnOpt_Text_02"));
        // BG_M's Button2 closes the options and returns to the list.
        run.Do("tap " + Option + "BG_M/Button_02/Button2\nwait 3");
        Assert.NotNull(run.Find(List + "05_Option_tip"));

        LocalSaveData.CreateInstance();     // the app ends: only the device's save is left
        run = GameRun.Start();              // the terms agreed: the title goes on to the menu
        run.Do("wait 5\ntap UI Root/Part_Title/Panel_Title(Clone)/touch_start");
        // The test waits until the menu part is current and input is enabled.
        run.WaitUntil(() => run.PartManager.currentPart == PartManager.ePart.Menu && Input.enable);
        Assert.Equal(0.25f, Sound.Instance.getBgmMasterVolume());
        Assert.Equal(0.5f, Sound.Instance.getSeMasterVolume());
        // ButtonOnly matches the Buttons label shown before the restart.
        Assert.Equal(CraneCtrlOption.eCtrlType.ButtonOnly, LocalSaveData.Instance.craneCtrlOption_.getSideCtrlType());
        Assert.Equal(CraneCtrlOption.eBtnPlace.Normal, LocalSaveData.Instance.craneCtrlOption_.getButtonPlacement());
        // This is false because of the earlier Button_off tap.
        Assert.False(LocalSaveData.Instance.disp_element_relations_flag);
        run.Do("wait 3\ntap " + Parts + "Menu_MainUI/panel_MainMenu/Top/HomeButton/HomeButton\nwait 3\ntap " + List + "05_Option_tip\nwait 3");
        // The reopened slider shows the saved BGM value.
        Assert.Equal(0.25f, run.Find(Option + "S_Option/BGM_Gauge").GetComponent<UISlider>().value);
        Assert.Equal("Buttons", Route.Label(run, Option + "S_Option/CC_01/CraneCtrl_Text_01"));
    }

    [Fact]
    public void BackWithoutOkPutsTheVolumeBack()
    {
        var run = ToMenuList();
        // The current volume is kept as the value to be restored.
        float bgm = Sound.Instance.getBgmMasterVolume();
        run.Do("tap " + List + "05_Option_tip\nwait 3\nslide " + Option + "S_Option/BGM_Gauge 0.1\nwait 1");
        // Sliding changes the playing volume at once, before any OK.
        Assert.Equal(0.1f, Sound.Instance.getBgmMasterVolume());
        run.Do("tap " + Parts + "Menu_MainUI/panel_MainMenu/Top/Sub_Window/BackButton\nwait 3");
        Assert.Equal(bgm, Sound.Instance.getBgmMasterVolume());
        // Going back restores both the playing volume and the saved value.
        Assert.Equal(bgm, LocalSaveData.Instance.masterBgmVolume_);
    }

    [Fact]
    public void HelpTopicShowsItsText()
    {
        var run = ToMenuList();
        // The third help row is the Cranes topic.
        run.Do("tap " + List + "06_Help_tip\nwait 3\ntap " + Rows + "#3\nwait 3");
        Assert.Equal("Cranes", Route.Label(run, Parts + "Panel_Menu_Window/pos/L_Help/Title_label"));
        Assert.Equal("Cranes differ in arm, weight and skill. Change them in a crane set.",
            Route.Label(run, Parts + "Panel_Menu_Window/pos/L_Help/ScrollView/Draggable/000"));
    }

    [Fact]
    public void TermsAndSupportPagesOpenInTheWebView()
    {
        var run = ToMenuList();
        run.Do("tap " + List + "11_Terms_01_tip\nwait 3");
        var view = run.Find(Parts + "webViewObject_HomeMenu").GetComponent<WebViewObject>();
        Assert.Equal("Terms of use", Route.Label(run, Parts + "Panel_WebView/common_window/Window_Title/Title_text"));
        // Only the path is checked, not the host.
        Assert.EndsWith("/web/terms", view.url);
        Assert.True(view.visibility);
        run.Do("tap " + Parts + "Panel_WebView/common_window/Close_Button\nwait 3");
        Assert.False(view.visibility);
        // Rows without a suffix is the first support row.
        run.Do("tap " + List + "10_Support_tip\nwait 3\ntap " + Rows + "\nwait 3");
        Assert.Equal("Help pages", Route.Label(run, Parts + "Panel_WebView/common_window/Window_Title/Title_text"));
        Assert.EndsWith("/web/support", view.url);
        Assert.True(view.visibility);
    }

    [Fact]
    public void SerialCodeOfTheWrongLengthIsRefused()
    {
        var run = ToMenuList();
        string input = Parts + "Panel_Menu_window/pos/S_SerialCode/Input";
        // An 8-character code is refused by its length.
        run.Do("tap " + List + "08_Code_tip\nwait 3\ntype " + input + " ABCD1234\ntap " + Parts + "Panel_Menu_window/pos/BG_S/Button_01/Button1\nwait 2");
        Assert.Equal("A serial code has 14 or 16 characters.", Route.Label(run, Window + "text_label"));
        // A 16-character code is accepted.
        run.Do("tap " + Window + "1Button/Button1\nwait 2\ntype " + input + " ABCD1234EFGH5678\ntap " + Parts + "Panel_Menu_window/pos/BG_S/Button_01/Button1\nwait 2");
        Assert.Equal("The serial code was accepted.", Route.Label(run, Window + "text_label"));
    }
}
