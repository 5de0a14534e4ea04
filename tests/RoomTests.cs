/*
 * Tests drive the lobby screen end to end, with the Game helper building the lobby and stepping
 * frames or seconds and PhotonServer standing in for other clients' rooms. Each test reads results
 * back through PhotonNetwork room and player properties and the screen's own labels and panels.
 * Room property "2" carries the game mode, and "4" carries the interval start. Player properties
 * "5" and "6" appear as the kill and death labels.
 */
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

public class RoomTests
{
    [Fact]
    public void The_lobby_submits_the_saved_name_or_Guest_connects_and_shows_the_state()
    {
        MainMenu_Photon main = Game.Lobby();
        // With nothing saved the submitted name falls back to Guest, and by the time Lobby returns
        // the client is already in the lobby.
        Assert.Equal("Guest", PhotonNetwork.player.name);
        Assert.Equal("JoinedLobby", main.labelConnectionState.text);

        // After Lobby(1), a name saved before the next frame is still the one submitted, and the
        // label reads Connecting at that point.
        main = Game.Lobby(1);
        PlayerPrefs.SetString(MainMenu_Photon.PrefsKey.PLAYER_NAME, "Bob");
        Game.Frames(1);
        Assert.Equal("Bob", PhotonNetwork.player.name);
        Assert.Equal("Connecting", main.labelConnectionState.text);
    }

    [Fact]
    public void Filter_toggles_count_only_when_checked_and_other_filters_get_another_room()
    {
        MainMenu_Photon main = Game.Lobby();
        // Unchecking a toggle leaves the mode alone, so it stays at TeamDeathMatch until
        // DeathMatch is checked again.
        Game.Find<UIToggle>("Players4").value = false;
        Game.Find<UIToggle>("DeathMatch").value = false;
        Assert.Equal(MainMenu_Photon.GameMode.TeamDeathMatch, main.gameMode);
        Game.Find<UIToggle>("Players8").value = true;
        Game.Find<UIToggle>("DeathMatch").value = true;
        Assert.Equal(MainMenu_Photon.GameMode.DeathMatch, main.gameMode);
        main.FilterSearch();
        Game.Frames(1);
        Assert.Equal(8, PhotonNetwork.room.maxPlayers);

        // With other filters the search lands in a room of its own, not the 8-player one.
        Game.Join("Bob");
        PhotonNetwork.LeaveRoom();
        Game.Frames(1);
        Game.Find<UIToggle>("Players4").value = true;
        Game.Find<UIToggle>("TeamDeathMatch").value = true;
        main.FilterSearch();
        Game.Frames(1);
        Assert.Equal(4, PhotonNetwork.room.maxPlayers);
        Assert.Equal((byte)MainMenu_Photon.GameMode.TeamDeathMatch, PhotonNetwork.room.customProperties["2"]);

        // The filter GUI's own methods set the count and mode directly, without going through the
        // toggles.
        Common.RoomFilterGUI filter = Game.Find<Common.RoomFilterGUI>();
        filter.Player4();
        filter.GameModeDeathMatch();
        Assert.Equal(4, filter.PlayerCount);
        Assert.Equal(Common.RoomFilterGUI.GameMode.DeathMatch, filter.gameMode);
    }

    [Fact]
    public void Filter_search_creates_the_room_and_shares_its_start_and_the_scores()
    {
        MainMenu_Photon main = Game.Lobby(1);
        main.FilterSearch();
        Game.Frames(3);
        // The first search from Lobby(1) does not place the client in a room even after three
        // frames.
        Assert.False(PhotonNetwork.inRoom);

        main.FilterSearch();
        Game.Frames(1);
        Room room = PhotonNetwork.room;
        // The default filter is 12 players and TeamDeathMatch, and the name is built from both:
        // "room" + 12 + "TeamDeathMatch".
        Assert.Equal("room12TeamDeathMatch", room.name);
        Assert.True(room.open && room.visible);
        Assert.Equal(12, room.maxPlayers);
        Assert.Equal((short)600, room.customProperties["1"]);
        Assert.Equal((byte)MainMenu_Photon.GameMode.TeamDeathMatch, room.customProperties["2"]);
        // Property "0" must be a valid index into allMaps.
        Assert.InRange((byte)room.customProperties["0"], 0, main.allMaps.Count - 1);
        Assert.Equal(main.intervalStartTime, (float)room.customProperties["4"]);
        // The creating player starts with property "5" at zero.
        Assert.Equal((short)0, PhotonNetwork.player.customProperties["5"]);

        // A client that joins later reads the start from the server.
        Game.Join("Bob");
        PhotonNetwork.LeaveRoom();
        Game.Frames(1);
        main.FilterSearch();
        Game.Frames(1);
        Assert.True(PhotonNetwork.inRoom);
    }

    [Fact]
    public void All_search_joins_a_room_that_another_client_holds()
    {
        MainMenu_Photon main = Game.Lobby(1);
        main.AllSearch();
        Game.Frames(3);
        Assert.False(PhotonNetwork.inRoom);

        RoomOptions options = new RoomOptions { maxPlayers = 4 };
        options.customRoomProperties["4"] = 0.5f;
        // The held room's start value, 0.5, differs from anything the lobby would create itself,
        // which shows that AllSearch joined it and copied its start.
        PhotonServer.HoldRoom(main.latestGameVersion, "held", options, "Host", new Hashtable { { "5", (short)0 }, { "6", (short)0 } });
        main.AllSearch();
        Game.Frames(1);
        Assert.Equal("held", PhotonNetwork.room.name);
        Assert.Equal(0.5f, main.intervalStartTime);
    }

    [Fact]
    public void The_room_screen_counts_down_rebuilds_the_roster_and_loads_the_map_once()
    {
        MainMenu_Photon main = Game.Lobby();
        int loads = 0;
        Engine.AddScene("Counted", () => loads++);
        // A single map whose scene bumps the counter makes the random map choice deterministic and
        // counts every load.
        main.allMaps = new System.Collections.Generic.List<MainMenu_Photon.AllMaps> { new MainMenu_Photon.AllMaps { sceneFile = new Object { name = "Counted" } } };
        main.FilterSearch();
        Game.Frames(2);
        Assert.False(main.menuUI.gameObject.activeSelf);
        Assert.True(main.roomUI.gameObject.activeSelf);
        // Two frames after creating the room, the room panel replaces the menu and the countdown
        // reads 59.
        Assert.Equal("Interval 59", main.roomMessage.text);

        Hashtable scores = new Hashtable { { "5", (short)2 }, { "6", (short)1 } };
        PhotonServer.JoinCurrentRoom("Bob", scores);
        Game.Frames(1);
        // The roster is rebuilt from the grid's children in join order: this client first, then
        // Bob, with kills from "5" and deaths from "6".
        PlayerInfo[] rows = main.grid.GetChildList().Select(t => t.GetComponent<PlayerInfo>()).ToArray();
        Assert.Equal(new[] { "Guest", "Bob" }, rows.Select(r => r.nameLabel.text));
        Assert.Equal("2", rows[1].killLabel.text);
        Assert.Equal("1", rows[1].deathLabel.text);

        Game.Seconds(60);
        Assert.Equal("Interval 0", main.roomMessage.text);
        // When the countdown reaches 0 the map loads, and three more seconds must not load it a
        // second time.
        Assert.Equal(1, loads);
        Game.Seconds(3);
        Assert.Equal(1, loads);

        PhotonNetwork.LeaveRoom();
        Game.Frames(1);
        // Leaving the room swaps the panels back.
        Assert.True(main.menuUI.gameObject.activeSelf);
        Assert.False(main.roomUI.gameObject.activeSelf);
    }
}
