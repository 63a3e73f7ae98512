using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class GroupBattleTests
{
    const string Parts = "UI Root/Part_Menu/Menu_Manager_UI/Menu_Parts/";
    const string Window = Parts + "Panel_common_window/common_window/";

    /// <summary>The base map's colosseum, its group battle, random partners: the deck select.</summary>
    static GameRun ToDeckSelect()
    {
        var run = Route.ToBaseMap("Transform/Icon_02");
        run.Do("tap " + Parts + "Panel_Colosseum_select/Grid/04_CooperationBattle\nwait 2\n"
            + "tap " + Parts + "Panel_Colosseum_CooperationSelect#2/Grid/01_Random\nwait 5");
        return run;
    }

    [Fact]
    public void RandomGroupBattleWaitsInItsOwnRoomThenStartsWithTheServersPartners()
    {
        var server = GameRun.Server;
        ColosseumTests.FillFirstParty();
        try
        {
            var run = ToDeckSelect();
            int calls = server.Calls.Count;
            run.Do("tap " + Parts + "Panel_deckselect/Challenge_Button\nwait 2");
            Assert.Equal("Looking for partners...", run.Find(Window + "with_Title/text_label").GetComponent<UILabel>().text);
            // No one else plays: the random join fails and the room made holds the local player alone, as its master.
            Assert.True(PhotonNetwork.inRoom);
            Assert.Equal(new[] { PhotonNetwork.player }, new[] { PhotonNetwork.masterClient }.Concat(PhotonNetwork.otherPlayers));
            Assert.Equal(1, PhotonNetwork.room.playerCount);
            Assert.Equal(server.State["auid"], (int)PhotonNetwork.player.customProperties["auid"]);
            Assert.Equal(1, (int)PhotonNetwork.player.customProperties["partyId"]);
            // After the matching wait the battle starts with those who came: the room, closed, is marked as hosting.
            run.WaitUntil(() => server.Calls.Skip(calls).Contains("group_battle_start"), 15);
            Assert.Equal((int)CommonDefine.Room_Prop_Step.Host, (int)PhotonNetwork.room.customProperties["Step"]);
            Assert.False(PhotonNetwork.room.open);
            // The battle's data manager sends this side through a networked view of its own in the room;
            // alone there, it then leaves Photon, and the partners the server filled in are played by the friends' AI.
            run.WaitUntil(() => GroupBattleDataManager.instance != null, 10);
            var data = GroupBattleDataManager.instance;
            Assert.True(data._this_side._transciever.photonView.isMine);
            Assert.Equal(server.State["auid"], data._this_side._traffic.auid);
            run.Do("wait 5");
            Assert.Equal(PartManager.ePart.Battle, run.PartManager.currentPart);
            Assert.True(data.shutdown_by_others);
            Assert.False(PhotonNetwork.connected);
            var players = ((JsonArray)server.World["players"]).ToDictionary(p => (int)p["auid"], p => (string)p["name"]);
            var friends = data._friend_stationals;
            Assert.Equal(2, friends.Count);
            Assert.All(friends, f => Assert.Equal(players[f._auid], f._userName));
            // Each partner's whole team, an entry a party slot, and its leader again (GroupBattleDataManager.initialize).
            var teams = ((JsonArray)server.World["players"]).ToDictionary(p => (int)p["auid"],
                p => ((JsonArray)p["team"]).Select(u => (int)u["m_unit_id"]).Prepend((int)p["unit"]["m_unit_id"]).Append((int)p["unit"]["m_unit_id"]));
            Assert.All(friends, f => Assert.Equal(teams[f._auid], f._party.Select(u => u.m_unit_id)));
            Assert.NotEqual(friends[0]._auid, friends[1]._auid);
            // Left in the middle of the battle, the room it played in stays saved, and the next start
            // reports that battle to the server as left over (-1): no points for it.
            Assert.Equal(47, LocalSaveData.Instance.photon_battle_result_type);
            LocalSaveData.Instance.pre_battle_ = null;
            LocalSaveData.Instance.battle_ = null;
            LocalSaveData.Instance.save();
            int friendPoints = server.State["friend_point_now"];
            calls = server.Calls.Count;
            run = GameRun.Start();
            run.Do("wait 5\ntap UI Root/Part_Title/Panel_Title(Clone)/touch_start\nwait 3");
            Assert.Contains("get_group_battle_result", server.Calls.Skip(calls));
            Assert.Null(server.State.Data["versus"]);
            Assert.Equal(friendPoints, server.State["friend_point_now"]);
            Assert.Equal(0, LocalSaveData.Instance.photon_room_id);
        }
        finally { PhotonNetwork.Disconnect(); }     // Photon is not new with each test
    }

    /// <summary>From the deck select (of the ranking event's battle if ranking): the battle played until its data manager finishes it, then its
    /// panels passed to the menu's result window; gives the battle's data.</summary>
    static GroupBattleDataManager PlayToResult(GameRun run, bool ranking = false)
    {
        // A ranking event's battle first asks to use one of the day's free plays.
        run.Do("tap " + Parts + "Panel_deckselect/Challenge_Button" + (ranking ? "\nwait 2\ntap " + Window + "2Button/Button1" : ""));
        // The screen looked at (tree) every 2 seconds, as a player watches it: looking changes nothing.
        run.WaitUntil(() => GroupBattleDataManager.instance?._isFinished == true || run.Do("tree\nwait 2") == null, 400);
        var data = GroupBattleDataManager.instance;
        run.Do("wait 5\ntouch 320 300\nwait 3\ntap UI Root/Part_Battle/Panel_common_window_battle/common_window/1Button/Button1\nwait 10");
        Assert.Contains(ranking ? "get_group_battle_result_ev" : "get_group_battle_result", GameRun.Server.Calls);
        return data;
    }

    [Fact]
    public void TheFriendsAIBeatsTheBossAndTheResultShowsThePlaceAndThePointsTheServerGave()
    {
        var server = GameRun.Server;
        ColosseumTests.FillFirstParty();
        try
        {
            var run = ToDeckSelect();
            int friendPoints = server.State["friend_point_now"];
            // The partners' AI throws at the boss until its HP is gone, within the play time.
            var data = PlayToResult(run);
            Assert.Equal(0, data._this_side._traffic.enemy.curr_hp);
            // A win's friend points: the colosseum level's reward and the boss's bonus.
            Assert.Equal(friendPoints + 10 + 10, server.State["friend_point_now"]);
            Assert.Equal("Shade Bat is beaten! You placed " + data.battle_rank + ".\nFriend points +20", Route.Label(run, Window + "text_label"));
            // Then each partner, in turn, offered as a friend.
            const string Partner = Parts + "Panel_friend_request_window/common_window/";
            run.Do("tap " + Window + "1Button/Button1\nwait 3");
            string first = Route.Label(run, Partner + "friend_root/Quest_friend_list_tip_02/Line_01/Label_FriendName");
            run.Do("tap " + Partner + "Button2\nwait 3");
            Assert.NotEqual(first, Route.Label(run, Partner + "friend_root/Quest_friend_list_tip_02/Line_01/Label_FriendName"));
            Assert.Empty(PlayerLoop.exceptions);
        }
        finally { PhotonNetwork.Disconnect(); }
    }

    [Fact]
    public void ABossLeftStandingAtTimeUpIsALossForHalfTheFriendPoints()
    {
        var server = GameRun.Server;
        ColosseumTests.FillFirstParty();
        try
        {
            var run = ToDeckSelect();
            MasterData.getGroupBattleEnemy(1).hp = 1000000;     // more than the partners' AI takes in the play time
            int friendPoints = server.State["friend_point_now"];
            var data = PlayToResult(run);
            Assert.Equal(0, data._this_side._traffic.time_display);
            // A loss: half the colosseum level's reward, no boss bonus.
            Assert.Equal(friendPoints + 5, server.State["friend_point_now"]);
            Assert.Equal("Shade Bat was not beaten. You placed " + data.battle_rank + ".\nFriend points: +5", Route.Label(run, Window + "text_label"));
        }
        finally { PhotonNetwork.Disconnect(); }
    }

    [Fact]
    public void TheRankingEventsGroupBattleAddsItsScoreAndAClosedEntryIsRefused()
    {
        var server = GameRun.Server;
        ColosseumTests.FillFirstParty();
        // The home events hold the group battle ranking event (m_colosseum_ev 2, ranking type 2) open.
        ((JsonArray)server.World["home_info_data"]["event_data"]).First(e => (int)e["event_type"] == 61)["event_target_id"] = 2;
        int plays = server.State["ev_play_count"], stamina = server.State["stamina_now"], score = server.State["ev_score"];
        try
        {
            var run = Route.ToBaseMap("01_Ranking");
            // Past its entry time, its ranking still shown, the event is not joined.
            var ev = MasterData.getColosseumEvDataFromId(2);
            string end = ev.event_end_stamp;
            ev.event_end_stamp = "2015-01-02 00:00:00";
            run.Do("tap " + Parts + "Panel_Colosseum_SelectRanking/Grid/01_Competition\nwait 3");
            Assert.Equal("Entry has closed. The ranking is still shown.", Route.Label(run, Window + "text_label"));
            ev.event_end_stamp = end;
            run.Do("tap " + Window + "1Button/Button1\nwait 2\ntap " + Parts + "Panel_Colosseum_SelectRanking/Grid/01_Competition\nwait 3\n"
                + "tap " + Parts + "Panel_Colosseum_CooperationSelect#2/Grid/01_Random\nwait 5");
            var data = PlayToResult(run, true);
            Assert.Contains("group_battle_start_ev", server.Calls);
            Assert.Equal(plays + 1, server.State["ev_play_count"]);
            Assert.Equal(stamina, server.State["stamina_now"]);
            // The win adds world.json's event score and item points; the boss's bonus adds 5 battle points to the streak's 1.
            Assert.Equal(score + 10, server.State["ev_score"]);
            Assert.Equal(score + 10, GetServer_RankingInfoMng.GetRankingInfo().score);
            Assert.Equal("Shade Bat is beaten! You placed " + data.battle_rank + ".\nBattle points +6\nItem points +5\nFriend points +20", Route.Label(run, Window + "text_label"));
        }
        finally { PhotonNetwork.Disconnect(); }
    }

    [Fact]
    public void ATeamWithAnEmptySlotTurnsTheChallengeButtonOff()
    {
        var server = GameRun.Server;
        server.State.Find("user_unit_party", 1, "party_num")["u_unit_id_5"] = -1;
        var run = ToDeckSelect();
        // The deck select turns the button off: its collider takes no touch, its glow (Eff) is gone.
        Assert.False(run.Find(Parts + "Panel_deckselect/Challenge_Button").GetComponent<BoxCollider>().enabled);
        Assert.Null(run.Find(Parts + "Panel_deckselect/Challenge_Button/Eff"));
        int calls = server.Calls.Count;
        run.Do("tap " + Parts + "Panel_deckselect/Challenge_Button\nwait 3");
        Assert.False(PhotonNetwork.inRoom);
        Assert.DoesNotContain("group_battle_start", server.Calls.Skip(calls));
    }
}
