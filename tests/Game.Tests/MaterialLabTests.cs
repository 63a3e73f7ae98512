/*
 * These tests drive the material lab, which is reached from the base map's lab icon, and compare
 * its screens with the server's u_evolution_item counts and bells. Held counts are read before an
 * action, so later assertions check differences rather than fixed numbers. Any refusal is checked
 * by the absence of a combine_material call in the server log after the snapshot.
 */
using System.Linq;
using Xunit;

/// <summary>The material lab, from the title through the menu's base map.</summary>
public class MaterialLabTests
{
    const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts/";
    const string Levels = Parts + "Panel_Material_LvSelect/ScrollView/Draggable/";
    const string Recipes = Parts + "Panel_Material_Create_List/ScrollView/Draggable/Material_Create_List_Tip(Clone)";
    const string Window = Parts + "Panel_common_window/common_window/";

    /// <summary>The menu, the base map, then the lab through its icon.</summary>
    static GameRun ToLab() { return Route.ToBaseMap("Transform/Icon_05"); }

    /// <summary>
    /// Returns the num field of the evolution-item row with this id in the server state.
    /// </summary>
    static int Stones(int id) { return (int)GameRun.Server.State.Find("u_evolution_item", id)["num"]; }

    [Fact]
    public void CombiningSpendsTheRecipesStonesAndBellsAndGivesTheMaterial()
    {
        var server = GameRun.Server;
        // Values are taken before the run so that the cost of the Lv01 recipe (3 Stone 1 and 100
        // bells for one Stone 2) can be checked as differences afterwards.
        int bell = server.State["bell_now"], stone1 = Stones(1), stone2 = Stones(2);
        var run = ToLab();
        run.Do("tap " + Parts + "Panel_Material/01_Team_tip\nwait 4");
        // The lab's level (2) opens two level rows, each from the master data's combine list.
        Assert.Equal("Stone 1", Route.Label(run, Levels + "Lv01/BG/Label/Before"));
        Assert.Equal("300", Route.Label(run, Levels + "Lv02/BG/Label/Money"));
        // Level 3 is either not created or not active, since the lab stops at level 2.
        Assert.False(run.Find(Levels + "Lv03") != null && run.Find(Levels + "Lv03").activeInHierarchy);
        int calls = server.Calls.Count;
        run.Do("tap " + Levels + "Lv01\nwait 2");
        Assert.Equal("Make Stone 2 from Stone 1 for 100 bells?", Route.Label(run, Window + "text_label"));
        // Button1 confirms the combine, and the Result tap closes the scene that shows the new
        // material.
        run.Do("tap " + Window + "2Button/Button1\nwait 6\ntap " + Parts + "Panel_MaterialScene/Item/Result\nwait 6");
        Assert.Equal("", string.Join("\n", UnityEngine.PlayerLoop.exceptions));
        Assert.Contains("combine_material", server.Calls.Skip(calls));
        // For example, with 10 Stone 1 and 0 Stone 2 held, the lab should then hold 7 and 1.
        Assert.Equal(stone1 - 3, Stones(1));
        Assert.Equal(stone2 + 1, Stones(2));
        Assert.Equal(bell - 100, server.State["bell_now"]);
        // The coin label shows the same number as the server.
        Assert.Equal((bell - 100).ToString(), Route.Label(run, Parts + "Menu_MainUI/panel_MainMenu/Top/Coin_Label"));
        // The next level's recipes count the stone just made.
        run.Do("tap " + Levels + "Lv02\nwait 4");
        Assert.Equal((stone2 + 1).ToString(), Route.Label(run, Recipes + "/BG/Label/Before/have"));
    }

    [Fact]
    public void RecipeNeedingMoreStonesThanHeldIsRefused()
    {
        var server = GameRun.Server;
        var run = ToLab();
        run.Do("tap " + Parts + "Panel_Material/01_Team_tip\nwait 4\ntap " + Levels + "Lv02\nwait 4");
        // The second recipe of level 2 needs 4 of Stone 2; the seed holds fewer, marked in red.
        Assert.True(Stones(2) < 4);
        // The count is wrapped in red colour markup, which closes with [-].
        Assert.Equal("[ff0000]" + Stones(2) + "[-]", Route.Label(run, Recipes + "#2/BG/Label/Before/have"));
        int calls = server.Calls.Count;
        run.Do("tap " + Recipes + "#2\nwait 2");
        Assert.Equal("You do not have enough of the material needed.", Route.Label(run, Window + "text_label"));
        run.Do("tap " + Window + "1Button/Button1\nwait 2");
        Assert.DoesNotContain("combine_material", server.Calls.Skip(calls));
    }

    [Fact]
    public void TooFewBellsIsRefusedBeforeAsking()
    {
        var server = GameRun.Server;
        // 50 bells is below the 100 that the Lv01 recipe asks for.
        server.State["bell_now"] = 50;
        var run = ToLab();
        int stone1 = Stones(1), calls = server.Calls.Count;
        run.Do("tap " + Parts + "Panel_Material/01_Team_tip\nwait 4\ntap " + Levels + "Lv01\nwait 2");
        // The shortage is reported in place of the confirmation question.
        Assert.Equal("You do not have enough bells.", Route.Label(run, Window + "text_label"));
        Assert.DoesNotContain("combine_material", server.Calls.Skip(calls));
        // Nothing is spent when the combine is refused.
        Assert.Equal(stone1, Stones(1));
    }

    [Fact]
    public void MaterialListShowsTheStonesHeld()
    {
        var run = ToLab();
        run.Do("tap " + Parts + "Panel_Material/02_PowerUp_tip\nwait 4");
        // Each named row shows one stone's held count, read here from the server by id 1, 2 and 3.
        Assert.Equal("Stone 1", Route.Label(run, Parts + "Panel_Material_List/Tourmaline/BG_Grid/Item_Name"));
        Assert.Equal(Stones(1).ToString(), Route.Label(run, Parts + "Panel_Material_List/Tourmaline/BG_Grid/Lv/Label_Lv"));
        Assert.Equal(Stones(2).ToString(), Route.Label(run, Parts + "Panel_Material_List/Fluorite/BG_Grid/Lv/Label_Lv"));
        Assert.Equal(Stones(3).ToString(), Route.Label(run, Parts + "Panel_Material_List/Quartz/Grid/01/BG_Grid/Lv/Label_Lv"));
    }
}
