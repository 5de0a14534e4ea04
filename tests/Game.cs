using System;
using System.IO;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the engine's part for the tests, on the example's scenes.
/// </summary>
static class Game
{
    /// <summary>A new start of the program, with nothing saved unless keepSaved.</summary>
    public static void Start(bool keepSaved = false)
    {
        if (!keepSaved)
            foreach (string file in Directory.GetFiles(Application.dataPath))
                File.Delete(file);
        Engine.Reset();
        PhotonServer.Reset();
        Scenes.Register();
    }

    /// <summary>Boot, then the start menu, running.</summary>
    public static void Boot(bool keepSaved = false)
    {
        Start(keepSaved);
        Application.LoadLevelAsync("Boot");
        Frames(3);
    }

    /// <summary>The lobby scene after the given frames: with 4, connected and in the lobby.</summary>
    public static MainMenu_Photon Lobby(int frames = 4)
    {
        Boot();
        SceneList.singleton.LoadLobbyMap();
        Frames(frames);
        return Find<MainMenu_Photon>();
    }

    /// <summary>The creator of a room, with short phases, in the room's map.</summary>
    public static RoomCustomProp InRoom()
    {
        Boot();
        RoomCustomProp room = RoomCustomProp.singleton;
        room.limitTimeRound = 5;
        room.limitTimeInterval = 3;
        room.limitTimeResultDisplay = 2;
        PhotonNetwork.player.name = "Me";
        PhotonNetwork.ConnectUsingSettings("v");
        Frames(1);
        PhotonNetwork.JoinOrCreateRoom("r", new RoomOptions { maxPlayers = 8 }, TypedLobby.Default);
        Frames(15);
        return room;
    }

    /// <summary>Another client's player joins, with the scores that its MainMenu_Photon.OnJoinedRoom shares.</summary>
    public static PhotonPlayer Join(string name, object key = null, object value = null)
    {
        Hashtable properties = new Hashtable { { "5", (short)0 }, { "6", (short)0 } };
        if (key != null)
            properties[key] = value;
        return PhotonServer.JoinCurrentRoom(name, properties);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.RunFrame(0.1f);
    }

    public static void Seconds(float seconds) { Frames((int)Math.Round(seconds / 0.1f)); }

    /// <summary>Runs frames until the condition holds and returns the seconds it took.</summary>
    public static float Until(Func<bool> condition, float limit = 15f)
    {
        float start = Time.time;
        while (!condition())
        {
            Assert.True(Time.time - start < limit, "the condition did not come about in time");
            Frames(1);
        }
        return Time.time - start;
    }

    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    public static T Find<T>(string name) where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectsOfType<T>().First(o => o.name == name);
    }

    public static StringWriter Log()
    {
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        return log;
    }
}
