using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class ColosseumTests
{
    const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts/";
    const string Window = Parts + "Panel_common_window/common_window/";

    /// <summary>The first party filled to five (the deck select lets only a full team challenge).</summary>
    internal static void FillFirstParty()
    {
        var state = GameRun.Server.State;
        var party = state.Find("user_unit_party", 1, "party_num");
        foreach (int slot in new[] { 4, 5 })
        {
            var unit = state.Add("user_unit", new JsonObject { ["m_unit_id"] = 1, ["exp"] = 0, ["level"] = 1, ["is_lock"] = 0, ["gauge_lvup"] = 0,
                ["gauge_bonus"] = 0, ["gauge_over"] = 0, ["sale_price"] = 100, ["create_reason_type"] = 1 });
            party["u_unit_id_" + slot] = (int)unit["id"];
        }
    }

    /// <summary>A random match with the first party, through the matching wait into the battle.</summary>
    static GameRun ToRandomBattle()
    {
        var run = Route.ToBaseMap("Transform/Icon_02");
        run.Do("tap " + Parts + "Panel_Colosseum_select/Grid/03_VsBattle\nwait 2\n"
            + "tap " + Parts + "Panel_Colosseum_CooperationSelect/Grid/01_Random\nwait 5\n"
            + "tap " + Parts + "Panel_deckselect/Challenge_Button\nwait 14");
        return run;
    }

    /// <summary>The player's cranes so well armoured (extend_def) that each of the opponent's hits takes only 1 HP.</summary>
    static void ArmourCranes()
    {
        foreach (JsonObject crane in GameRun.Server.State.Rows("user_crane")) crane["extend_def"] = 999;
    }

    [Fact]
    public void RandomMatchFindsNoPlayerSoTheServersOpponentIsFought()
    {
        var server = GameRun.Server;
        FillFirstParty();
        try
        {
            var run = Route.ToBaseMap("Transform/Icon_02");
            int calls = server.Calls.Count;
            run.Do("tap " + Parts + "Panel_Colosseum_select/Grid/03_VsBattle\nwait 2\n"
                + "tap " + Parts + "Panel_Colosseum_CooperationSelect/Grid/01_Random\nwait 5");
            Assert.Contains("get_matching_info", server.Calls.Skip(calls));
            run.Do("tap " + Parts + "Panel_deckselect/Challenge_Button\nwait 2");
            Assert.Equal("Looking for an opponent...", Route.Label(run, Window + "with_Title/text_label"));
            // Photon has no other player: the room made stays empty until the matching wait (10 s) ends.
            Assert.True(PhotonNetwork.inRoom);
            run.Do("wait 12");
            Assert.Contains("colosseum_start", server.Calls.Skip(calls));
            Assert.Equal(PartManager.ePart.Battle, run.PartManager.currentPart);
            // The opponent the server chose is the one the battle loaded.
            var versus = (JsonObject)server.State.Data["versus"];
            var opponent = ((JsonArray)server.World["players"]).First(p => (int)p["auid"] == (int)versus["auid"]);
            var opposite = ColosseumDataManager.instance._oppositeStational;
            Assert.Equal((string)opponent["name"], opposite._userName);
            // One u_unit_party_data entry a party slot: the leader, the team, and the leader again (Part_Battle).
            var team = ((JsonArray)opponent["team"]).Select(u => (int)u["m_unit_id"]).Prepend((int)opponent["unit"]["m_unit_id"]);
            Assert.Equal(team.Append((int)opponent["unit"]["m_unit_id"]), opposite._party.Select(u => u.m_unit_id));
            Assert.Equal((int)opponent["crane"]["m_crane_id"], opposite._craneData.m_crane_id);
            Assert.NotNull(Part_Battle.instance._colosseumEnemy.GetComponent<ColosseumOppositeUnitManager>());
        }
        finally { PhotonNetwork.Disconnect(); }     // Photon is not new with each test
    }

    [Fact]
    public void TheOpponentPlaysAloneUntilTimeUpAndTheLossIsReportedForHalfTheFriendPoints()
    {
        var server = GameRun.Server;
        int points = server.State["friend_point_now"] + UserState.Int(server.State.Obj("helper_data"), "helper_point");    // the helpers' points come at the login
        FillFirstParty();
        ArmourCranes();
        try
        {
            var run = ToRandomBattle();
            // No drop of the player's reaches the opponent; its throws wear the player's crane down for the play time (180 s).
            var data = ColosseumDataManager.instance;
            run.WaitUntil(() => run.Find("UI Root/Part_Battle/Panel_coliseum_loss") != null, 300);
            Assert.Equal(0, data._thisTraffic.time_display);
            Assert.True(data._thisTraffic.hp_real < data._oppositeTraffic.hp_real);
            Assert.DoesNotContain("get_colosseum_result", server.Calls);
            run.Do("touch 320 480\nwait 3\ntap UI Root/Part_Battle/Panel_common_window_battle/common_window/1Button/Button1\nwait 10");
            Assert.Contains("get_colosseum_result", server.Calls);
            // m_colosseum lv 1 rewards 10 friend points; a loss gets half.
            Assert.Equal(points + 5, server.State["friend_point_now"]);
            Assert.Equal("You got 5 friend points.", Route.Label(run, Parts + "Panel_friend_request_window/common_window/title_label"));
            Assert.Empty(PlayerLoop.exceptions);
        }
        finally { PhotonNetwork.Disconnect(); }
    }

    [Fact]
    public void DropsCatchAndThrowUnitsAtTheOpponentUntilTheGameDecidesAWinForTheFullFriendPoints()
    {
        var server = GameRun.Server;
        int points = server.State["friend_point_now"] + UserState.Int(server.State.Obj("helper_data"), "helper_point"), battlePoints = server.State["battle_point_now"];
        FillFirstParty();
        ArmourCranes();
        try
        {
            var run = ToRandomBattle();
            var data = ColosseumDataManager.instance;
            // The units caught fly at the opponent's crane till it falls or time is up: attack 100, 225 by the leader skills,
            // a tenth taken off by the opponent's crane skill (m_crane_skill 1), less its defence 70: 132 a hit.
            Route.DropUntil(run, () => data._isFinished, 300);
            run.WaitUntil(() => run.Find("UI Root/Part_Battle/Panel_coliseum_win") != null, 10);
            Assert.True(data._oppositeTraffic.hp_real < data._thisTraffic.hp_real);
            run.Do("touch 320 480\nwait 3\ntap UI Root/Part_Battle/Panel_common_window_battle/common_window/1Button/Button1\nwait 10");
            Assert.Contains("get_colosseum_result", server.Calls);
            // m_colosseum lv 1 rewards 10 friend points, all of them for a win, and a battle point for the streak.
            Assert.Equal(points + 10, server.State["friend_point_now"]);
            Assert.Equal(battlePoints + 1, server.State["battle_point_now"]);
            Assert.Equal("You got 10 friend points.", Route.Label(run, Parts + "Panel_friend_request_window/common_window/title_label"));
            Assert.Empty(PlayerLoop.exceptions);
        }
        finally { PhotonNetwork.Disconnect(); }
    }

    [Fact]
    public void ACraneFelledBeforeTimeUpLosesAtOnce()
    {
        FillFirstParty();
        foreach (JsonObject crane in GameRun.Server.State.Rows("user_crane")) crane["extend_hp"] = -999;
        try
        {
            var run = ToRandomBattle();
            var data = ColosseumDataManager.instance;
            run.WaitUntil(() => run.Find("UI Root/Part_Battle/Panel_coliseum_loss") != null, 60);
            // The opponent's first hit takes the one HP; the loss is marked with its time, the play time not run out.
            Assert.True(data._thisTraffic.lose_time > 0 && data._oppositeTraffic.lose_time == 0);
            Assert.True(data._thisTraffic.time_display > 100);
            Assert.Empty(PlayerLoop.exceptions);
        }
        finally { PhotonNetwork.Disconnect(); }
    }

    [Fact]
    public void AThrowOfMoreCopiesOfAUnitThanAreFlyingWaitsForAFreeCopyAndIsNotLost()
    {
        FillFirstParty();
        ArmourCranes();
        try
        {
            var run = ToRandomBattle();
            var data = ColosseumDataManager.instance;
            run.WaitUntil(() => data._thisTraffic.state == (int)ColosseumTraffic.eState.in_battle, 30);
            // The opponent's unit manager makes UnitNum(size) copies for each party entry of a unit (party[0] once more);
            // the opponent throws one more of a team unit than there are copies, as its traffic would bring them.
            var party = data._oppositeStational._party;
            int id = party[1].m_unit_id;
            int copies = (party.Count(u => u.m_unit_id == id) + (party[0].m_unit_id == id ? 1 : 0)) * UnitData.UnitNum(MasterData.getUnitData(id).size);
            var orders = Enumerable.Range(90000, copies + 1).ToArray();
            foreach (int order in orders)
                data._oppositeTraffic.threw_units.Add(new Traffic_Unit { m_unit_id = id, flying_order = order, attack = 10 });
            // The last one flies once a copy has landed (1.5 s a flight).
            run.WaitUntil(() => orders.All(o => data._oppositeTraffic.used_threw_units.Contains(o)), 10);
            Assert.Empty(PlayerLoop.exceptions);
        }
        finally { PhotonNetwork.Disconnect(); }
    }

    [Fact]
    public void ARankingBattleSpendsAFreePlayNotStaminaAndEndsInTheEventResult()
    {
        var server = GameRun.Server;
        int plays = server.State["ev_play_count"], stamina = server.State["stamina_now"];
        FillFirstParty();
        try
        {
            var run = Route.ToBaseMap("01_Ranking");
            run.Do("tap " + Parts + "Panel_Colosseum_SelectRanking/Grid/01_Competition\nwait 5\n"
                + "tap " + Parts + "Panel_deckselect/Challenge_Button\nwait 2");
            // m_colosseum_ev_group 1: three free plays a day.
            Assert.Equal("Use a free play? Free plays: " + (3 - plays) + " -> " + (2 - plays), Route.Label(run, Window + "text_label"));
            int calls = server.Calls.Count;
            run.Do("tap " + Window + "2Button/Button1\nwait 15");
            Assert.Contains("colosseum_start_ev", server.Calls.Skip(calls));
            Assert.Equal(plays + 1, server.State["ev_play_count"]);
            Assert.Equal(stamina, server.State["stamina_now"]);
            Assert.True((bool)server.State.Data["versus"]["ev"]);
            Assert.Equal(PartManager.ePart.Battle, run.PartManager.currentPart);
            // Lost: the event's result gives no score or item points, half the friend points.
            run.WaitUntil(() => run.Find("UI Root/Part_Battle/Panel_coliseum_loss") != null, 300);
            run.Do("touch 320 480\nwait 3\ntap UI Root/Part_Battle/Panel_common_window_battle/common_window/1Button/Button1\nwait 10");
            Assert.Contains("get_colosseum_result_ev", server.Calls.Skip(calls));
            Assert.Equal("You lost. Battle points: 0\nFriend points: +5", Route.Label(run, Window + "text_label"));
            Assert.Equal(0, server.State["ev_score"]);
        }
        finally { PhotonNetwork.Disconnect(); }
    }

    [Fact]
    public void ARankingBattleWonShowsTheBattlePointsWon()
    {
        FillFirstParty();
        ArmourCranes();
        try
        {
            var run = Route.ToBaseMap("01_Ranking");
            run.Do("tap " + Parts + "Panel_Colosseum_SelectRanking/Grid/01_Competition\nwait 5\n"
                + "tap " + Parts + "Panel_deckselect/Challenge_Button\nwait 2\ntap " + Window + "2Button/Button1\nwait 15");
            var data = ColosseumDataManager.instance;
            Route.DropUntil(run, () => data._isFinished, 300);
            run.WaitUntil(() => run.Find("UI Root/Part_Battle/Panel_coliseum_win") != null, 10);
            run.Do("touch 320 480\nwait 3\ntap UI Root/Part_Battle/Panel_common_window_battle/common_window/1Button/Button1\nwait 10");
            // The player, with no score, ranks below the opponent: a win over a higher rank, one battle point,
            // the event's item points and all the friend points.
            Assert.Equal("You beat a higher-ranked player! Battle points: 1\nItem points +5\nFriend points +10", Route.Label(run, Window + "text_label"));
        }
        finally { PhotonNetwork.Disconnect(); }
    }

    [Fact]
    public void ATeamWithAnEmptySlotTurnsTheChallengeButtonOff()
    {
        var server = GameRun.Server;
        server.State.Find("user_unit_party", 1, "party_num")["u_unit_id_5"] = -1;
        var run = Route.ToBaseMap("Transform/Icon_02");
        run.Do("tap " + Parts + "Panel_Colosseum_select/Grid/03_VsBattle\nwait 2\n"
            + "tap " + Parts + "Panel_Colosseum_CooperationSelect/Grid/01_Random\nwait 5");
        // The deck select turns the button off: its collider takes no touch, its glow (Eff) is gone.
        Assert.False(run.Find(Parts + "Panel_deckselect/Challenge_Button").GetComponent<BoxCollider>().enabled);
        Assert.Null(run.Find(Parts + "Panel_deckselect/Challenge_Button/Eff"));
        int calls = server.Calls.Count;
        run.Do("tap " + Parts + "Panel_deckselect/Challenge_Button\nwait 3");
        Assert.False(PhotonNetwork.connected);
        Assert.Null(run.Find(Window + "with_Title/text_label"));
        Assert.DoesNotContain("colosseum_start", server.Calls.Skip(calls));
    }

    [Fact]
    public void APrivateCodeShorterThanSixDigitsIsRefused()
    {
        var run = Route.ToBaseMap("Transform/Icon_02");
        run.Do("tap " + Parts + "Panel_Colosseum_select/Grid/03_VsBattle\nwait 2\n"
            + "tap " + Parts + "Panel_Colosseum_CooperationSelect/Grid/02_NearFriend\nwait 2\n"
            + "type " + Window + "Coliseum_02/Input 12345\n"
            + "tap " + Window + "1Button/Button1\nwait 0.3");
        Assert.Equal("Enter a code of at least six digits.", Route.Label(run, Parts + "Panel_common_window_S/common_window/text_label"));
        // The code window stays for another try; no matching screen is opened.
        Assert.NotNull(run.Find(Window + "Coliseum_02/Input"));
        Assert.Null(run.Find(Parts + "Panel_deckselect"));
    }

    [Fact]
    public void TheRankingListsEveryPlayerByScore()
    {
        var server = GameRun.Server;
        var run = Route.ToBaseMap("01_Ranking");
        int calls = server.Calls.Count;
        run.Do("tap " + Parts + "Panel_Colosseum_SelectRanking/Grid/02_Ranking\nwait 5");
        Assert.Contains("get_ranking_data", server.Calls.Skip(calls));
        // world.json scores: Carol 300, Alice 120, Bob 60; the player's event score 0. Attack: the leader's m_unit base_attack and gauges.
        var tips = run.Find(Parts + "Panel_Colosseum_Ranking_List_All/ScrollView/Draggable/Panel_Colosseum_Ranking_List(Clone)/ScrollView/Draggable").transform;
        var rows = Enumerable.Range(0, tips.childCount).Select(i => tips.GetChild(i).Find("Background"))
            .Select(b => Text(b, "Line_01/Label_UseName") + " " + Text(b, "Line_01/Conne_Icon/Label_Ranking") + " " + Text(b, "Line_02/Label_Point") + " " + Text(b, "Line_02/Label_Attack")).ToArray();
        Assert.Equal(new[] { "Carol 1 300 pt Attack 150", "Alice 2 120 pt Attack 100", "Bob 3 60 pt Attack 100", "Dave 4 40 pt Attack 150", "Player 5 0 pt Attack 100" }, rows);
    }

    [Fact]
    public void TheRewardListShowsWhatEachRankRangeGets()
    {
        var run = Route.ToBaseMap("01_Ranking");
        run.Do("tap " + Parts + "Panel_Colosseum_SelectRanking/Grid/03_Reward\nwait 5");
        // m_colosseum_ev_incentive: ranks 1-10 get incentives 1 and 3, ranks 11-100 incentive 3 (m_incentive).
        var tips = run.Find(Parts + "Panel_Colosseum_Reward_List_All/ScrollView/Draggable/Panel_Colosseum_Reward_List(Clone)/ScrollView/Draggable").transform;
        var rows = Enumerable.Range(0, tips.childCount).Select(i => tips.GetChild(i).Find("Background")).Select(b => Text(b, "Label_01") + ": "
            + string.Join(", ", Enumerable.Range(0, b.Find("Grid").childCount).Select(i => Text(b.Find("Grid").GetChild(i), "Label_01_ItemName")))).ToArray();
        Assert.Equal(new[] { "Ranks 1 to 10: 5 dynamic cards, 500 bells", "Ranks 11 to 100: 500 bells" }, rows);
    }

    [Fact]
    public void AnEventOfOneGroupOffersNoNextPageInItsRankingOrRewardList()
    {
        // m_colosseum_ev_group: the running event has one group, so each list has one page.
        var run = Route.ToBaseMap("01_Ranking");
        run.Do("tap " + Parts + "Panel_Colosseum_SelectRanking/Grid/02_Ranking\nwait 5");
        Assert.NotNull(run.Find(Parts + "Panel_Colosseum_Ranking_List_All"));
        Assert.Null(run.Find(Parts + "Panel_Colosseum_Ranking_List_All/Arrow_Next"));
        run.Do("tap " + Parts + "Menu_MainUI/panel_MainMenu/Top/Sub_Window/BackButton\nwait 4\n" +
            "tap " + Parts + "Panel_Colosseum_SelectRanking/Grid/03_Reward\nwait 5");
        Assert.NotNull(run.Find(Parts + "Panel_Colosseum_Reward_List_All"));
        Assert.Null(run.Find(Parts + "Panel_Colosseum_Reward_List_All/Arrow_Next"));
        Assert.Empty(PlayerLoop.exceptions);
    }

    static string Text(Transform t, string path) { return t.Find(path).GetComponent<UILabel>().text; }

    [Fact]
    public void PointsAreExchangedForAnItemAndTooFewAreRefused()
    {
        var server = GameRun.Server;
        int stones = (int)server.State.Find("u_evolution_item", 1)["num"];
        server.State["item_point_now"] = 25;
        var run = Route.ToBaseMap("01_Ranking");
        run.Do("tap " + Parts + "Panel_Colosseum_SelectRanking/Grid/02_Shop\nwait 5");
        const string List = Parts + "Panel_Colosseum_Exchange_List/";
        Assert.Equal("25 pt", Route.Label(run, List + "Top/BP/IP_Label"));
        // Stone 1 (10 pt) for one evolution stone 1, then the Bell pouch (20 pt) with 15 left.
        run.Do("tap " + List + "ScrollView/Draggable/order_999999/BG/Button_01\nwait 2");
        Assert.Equal("Exchange 10 points for Stone 1?", Route.Label(run, Window + "text_label"));
        run.Do("tap " + Window + "2Button/Button1\nwait 4");
        Assert.Equal("You received Stone 1.", Route.Label(run, Window + "text_label"));
        run.Do("tap " + Window + "1Button/Button1\nwait 2");
        Assert.Equal(15, server.State["item_point_now"]);
        Assert.Equal(stones + 1, (int)server.State.Find("u_evolution_item", 1)["num"]);
        Assert.Equal("15 pt", Route.Label(run, List + "Top/BP/IP_Label"));
        int calls = server.Calls.Count;
        run.Do("tap " + List + "ScrollView/Draggable/order_999998/BG/Button_01\nwait 2");
        Assert.Equal("Not enough points for this exchange.", Route.Label(run, Window + "text_label"));
        Assert.DoesNotContain("exchange_item", server.Calls.Skip(calls));
            Assert.Equal(15, server.State["item_point_now"]);
    }
}
