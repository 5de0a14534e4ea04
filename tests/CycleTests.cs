/*
 * xUnit tests drive the room's game cycle through Game, which runs frames of 0.1 s each, and
 * PhotonServer, which lets other players join and leave. Each test boots a fresh room as its
 * creator, steps frames until a RoomCustomProp or PlayerCustomProp value changes, and then checks
 * it. The tests cover the battle, result and interval phases and their lengths, a round ended by
 * kills, master handover decided by money and ads, ad viewers kept after they leave, player
 * property defaults, and the PlayerInfoList roster.
 */
using System.IO;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

public class CycleTests
{
    /// <summary>
    /// Short aliases for the phases; the enum names the battle phase in lower case.
    /// </summary>
    static readonly RoomCustomProp.GameProgress Interval = RoomCustomProp.GameProgress.Interval, Battle = RoomCustomProp.GameProgress.battle, Result = RoomCustomProp.GameProgress.Result;

    [Fact]
    public void The_master_cycles_battle_result_and_interval_and_a_client_follows_the_shared_time()
    {
        RoomCustomProp room = Game.InRoom();
        Assert.Equal(Battle, room.currentGameProgress);
        PlayerCustomProp.singleton.killCount = 3;

        Game.Until(() => room.currentGameProgress == Result);
        Assert.Equal(3, PlayerCustomProp.singleton.killCount);
        // Within 0.2 s means the start time the master wrote is at most two frames away from the
        // network time.
        Assert.Equal((float)PhotonNetwork.time, room.startTime, 0.2f);

        // Game.InRoom sets 2 s of result display, 3 s of interval and 5 s of round, so each Until
        // below is checked against a window of about that length.
        Assert.InRange(Game.Until(() => room.currentGameProgress == Interval), 1f, 2.5f);
        Assert.Equal(0, PlayerCustomProp.singleton.killCount);
        Assert.Contains(room.mapName, SceneList.singleton.allMaps.Select(m => m.sceneName));
        // Kills set during the interval must be back to 0 once battle starts, so the counts are
        // reset on entering battle as well as on entering the interval.
        PlayerCustomProp.singleton.killCount = 4;
        Assert.InRange(Game.Until(() => room.currentGameProgress == Battle), 2f, 3.5f);
        Assert.Equal(room.mapName, Application.loadedLevelName);
        Assert.Equal(0, PlayerCustomProp.singleton.killCount);
        // The client's remaining time at battle start equals the limitTimeRound of 5 that InRoom
        // set.
        Assert.Equal(5, room.clientRemainingTime);
        Assert.InRange(Game.Until(() => room.currentGameProgress == Result), 4f, 5.5f);

        // Bob becomes master and writes 42 as the remaining time; this client only follows that
        // value and then counts down by the shared time.
        PhotonPlayer bob = Game.Join("Bob");
        PhotonNetwork.SetMasterClient(bob);
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { RoomCustomProp.REMAINING_TIME, 42 } });
        Game.Frames(1);
        Assert.Equal(42, room.remainingTime);
        Game.Seconds(2);
        // Two seconds are 20 frames of 0.1 s, so 42 drops to 40.
        Assert.Equal(40, room.remainingTime);
    }

    [Fact]
    public void Twenty_kills_end_the_round_early()
    {
        RoomCustomProp room = Game.InRoom();
        // With a 600 s round, time cannot end the round during the test, so only kills can end it.
        room.limitTimeRound = 600;
        Game.Until(() => room.currentGameProgress == Interval);
        Game.Until(() => room.currentGameProgress == Battle);
        // Bob with 19 kills is one short of the limit, so battle goes on.
        new PlayerCustomProp(Game.Join("Bob")).killCount = 19;
        Game.Frames(1);
        Assert.Equal(Battle, room.currentGameProgress);

        PlayerCustomProp cy = new PlayerCustomProp(Game.Join("Cy"));
        cy.killCount = 20;
        Game.Frames(1);
        Assert.Equal(Result, room.currentGameProgress);

        // Kills stay for the result display: another change of Cy's does not end the result.
        cy.deathCount = 1;
        Game.Frames(1);
        Assert.Equal(Result, room.currentGameProgress);
    }

    [Fact]
    public void The_master_hands_over_only_to_the_richest_fair_player_without_ads()
    {
        Game.InRoom();
        // Ads is the richest but still shows ads, Poor has little money and Cheat is flagged, so
        // no one qualifies and this client stays master.
        Game.Join("Ads", PlayerCustomProp.GAME_MONEY, 900000);
        Game.Join("Poor", PlayerCustomProp.GAME_MONEY, 200000);
        new PlayerCustomProp(Game.Join("Cheat", PlayerCustomProp.GAME_MONEY, 900000)).isCheatUser = true;
        Game.Frames(1);
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { "x", 1 } });
        Game.Frames(1);
        Assert.True(PhotonNetwork.isMasterClient);

        // Ads, Poor and Cheat stop showing ads, and then two richer players without ads join, so
        // the master role is handed over.
        foreach (PhotonPlayer p in PhotonNetwork.otherPlayers)
            new PlayerCustomProp(p).canShowAds = false;
        PhotonPlayer rich = Game.Join("Rich", PlayerCustomProp.GAME_MONEY, 400000);
        PhotonPlayer richest = Game.Join("Richest", PlayerCustomProp.GAME_MONEY, 600000);
        new PlayerCustomProp(rich).canShowAds = false;
        new PlayerCustomProp(richest).canShowAds = false;
        Game.Frames(1);
        Assert.False(PhotonNetwork.isMasterClient);

        // Ads, the first to qualify, takes the most money; when it leaves, the lowest ID, this client, is master.
        PhotonServer.Leave(PhotonNetwork.otherPlayers.First(p => p.name == "Ads"));
        Assert.True(PhotonNetwork.isMasterClient);
    }

    [Fact]
    public void Ad_viewers_stay_counted_hide_the_full_room_and_ads_show_only_when_allowed()
    {
        RoomCustomProp room = Game.InRoom();
        PhotonPlayer viewer = Game.Join("Viewer", PlayerCustomProp.HASH_ID, "viewer-1");
        PhotonPlayer other = Game.Join("Other");
        Game.Join("Third");
        // Viewer leaves while viewing ads; the room keeps it in viewingAdsPlayerList and hides
        // itself.
        new PlayerCustomProp(viewer).viewingAds = true;
        PhotonServer.Leave(viewer);
        Game.Frames(1);
        Assert.Equal(new[] { viewer }, room.viewingAdsPlayerList);
        Assert.False(PhotonNetwork.room.visible);

        // With Other gone as well, the room is visible again.
        PhotonServer.Leave(other);
        Game.Frames(1);
        Assert.True(PhotonNetwork.room.visible);

        // Viewer rejoins with the same HASH_ID, which takes it off the list.
        Game.Join("Viewer", PlayerCustomProp.HASH_ID, "viewer-1");
        Game.Frames(1);
        Assert.Empty(room.viewingAdsPlayerList);

        room.viewingAdsPlayerList.Add(viewer);
        Game.Until(() => room.viewingAdsPlayerList.Count == 0);
        // Once the list is empty, the client's remaining time reads the full round duration.
        Assert.Equal(room.duration, room.clientRemainingTime);

        // Console output goes to log, so the test can see whether a video ad was shown in the
        // interval.
        room.adsShowTime = 2;
        StringWriter log = Game.Log();
        Game.Until(() => room.currentGameProgress == Interval);
        Game.Until(() => room.currentGameProgress == Battle);
        Assert.Contains("video ad", log.ToString());

        // One map: no new map load, whose PlayerInfoList would set canShowAds from its toggle again.
        SceneList.singleton.allMaps.RemoveAll(m => m.sceneName != Application.loadedLevelName);
        GameManager.singleton.canShowAds = false;
        log = Game.Log();
        Game.Until(() => room.currentGameProgress == Interval);
        Game.Until(() => room.currentGameProgress == Battle);
        Assert.DoesNotContain("video ad", log.ToString());
    }

    [Fact]
    public void Player_properties_read_defaults_and_what_is_set()
    {
        Game.Start();
        PlayerCustomProp me = PlayerCustomProp.singleton;
        // Defaults: 0 kills and deaths as short, not a cheater, 100000 money, ads allowed, not
        // viewing ads, an empty hash ID and 0 bonus.
        Assert.Equal(new object[] { (short)0, (short)0, false, 100000, true, false, string.Empty, 0 },
            new object[] { me.killCount, me.deathCount, me.isCheatUser, me.gameMoney, me.canShowAds, me.viewingAds, me.hashID, me.Bonus });

        me.killCount = 3;
        me.deathCount = 2;
        me.Bonus = 7;
        // A new wrapper on the same player reads 7, so the values live on the player rather than
        // on the PlayerCustomProp instance.
        Assert.Equal(7, new PlayerCustomProp(PhotonNetwork.player).Bonus);
        me.KillDeathReset();
        Assert.Equal(0, me.killCount);
        Assert.Equal(0, me.deathCount);
    }

    [Fact]
    public void The_roster_sorts_by_kills_with_ad_viewers_and_shows_the_room_state()
    {
        RoomCustomProp room = Game.InRoom();
        PlayerInfoList list = Game.Find<PlayerInfoList>();
        PlayerCustomProp.singleton.killCount = 1;
        // Bob has 5 kills, Cy 3 and Me 1; Cy leaves while viewing ads but is still listed.
        Game.Join("Bob", PlayerCustomProp.KILL_COUNT, (short)5);
        PhotonPlayer cy = Game.Join("Cy", PlayerCustomProp.KILL_COUNT, (short)3);
        new PlayerCustomProp(cy).viewingAds = true;
        PhotonServer.Leave(cy);
        Game.Seconds(0.5f);

        string[] names = list.grid.GetChildList().Select(t => t.GetComponent<PlayerInfo>().nameLabel.text).ToArray();
        Assert.Equal("Bob", names[0]);
        Assert.StartsWith("Cy.", names[1]);
        // Rows go by kills, Bob, Cy and Me, and the fourth row has an empty name.
        Assert.Equal(new[] { "Me", string.Empty }, names.Skip(2));
        Game.Seconds(0.4f);
        // After another 0.4 s Cy's label reads differently from the one taken before.
        Assert.NotEqual(names[1], list.grid.transform.GetChild(1).GetComponent<PlayerInfo>().nameLabel.text);

        Assert.Equal("3 / 4", list.PlayerCount.text);
        Assert.Equal(room.remainingTime.ToString(), list.roomMessage.text);
        Assert.Equal("Death Match", list.gameMode.text);
        Assert.Equal(string.Empty, list.RoundEnd.text);
        Game.Until(() => room.currentGameProgress == RoomCustomProp.GameProgress.Result);
        Game.Frames(1);
        Assert.Equal("Round End", list.RoundEnd.text);

        // Turning the roster's ads toggle off clears canShowAds both in GameManager and on this
        // player.
        list.adsToggle.value = false;
        Assert.False(GameManager.singleton.canShowAds);
        Assert.False(PlayerCustomProp.singleton.canShowAds);
    }
}
