using System;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// The game's start: it plays the engine's part on the stand-ins in stubs/, and a user who walks
/// through the screens. Usage: dotnet run --project example -- "player name"
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string typed = args.Length > 0 ? args[0] : string.Empty;
        Scenes.Register();
        Application.LoadLevelAsync("Boot");
        Run(3);
        Show("Start menu");

        StartMenu_Photon menu = UnityEngine.Object.FindObjectOfType<StartMenu_Photon>();
        menu.playerNameInput.label.text = typed;
        Run(1);
        if (!menu.playButton.gameObject.activeSelf)
        {
            Show("The name is empty: the play button is hidden, so the game stays at the start menu");
            return;
        }
        menu.PlayerNameSubmit();
        Run(1);
        Show("Name submitted");

        bool trained = GameData.isTrained;
        menu.ConnectingToLobby();
        Run(1);
        Show(trained ? "Connect (trained in an earlier run)" : "Connect before training: the message box asks for the practice first");

        menu.LoadPracticeScene();
        Run(15);
        Show("Practice map, offline");

        SceneList.singleton.LoadStartMenuMap();
        Run(3);
        menu = UnityEngine.Object.FindObjectOfType<StartMenu_Photon>();
        menu.ConnectingToLobby();
        Run(1);
        Show("Connecting");
        Run(2);
        SceneList.singleton.LoadLobbyMap();
        Run(15);
        Show("Lobby");

        UnityEngine.Object.FindObjectsOfType<UIToggle>().First(t => t.name == "Players8").value = true;
        UnityEngine.Object.FindObjectOfType<MainMenu_Photon>().FilterSearch();
        Run(3);
        Show("Filter search for 8 players: in the room");

        // What the other client's MainMenu_Photon.OnJoinedRoom shares: its kills and deaths.
        PhotonServer.JoinCurrentRoom("Rival", new Hashtable { { "5", (short)0 }, { "6", (short)0 } });
        Run(3);
        Show("Another player joined");

        Run(600);
        Show("The interval ran out");

        Engine.Press(KeyCode.Space);
        Run(1);
        Engine.Release(KeyCode.Space);
        Console.WriteLine("Screenshot written to " + Application.dataPath + "/Screenshot.png");
    }

    static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
            Engine.RunFrame(0.1f);
    }

    /// <summary>What the screen shows: the scene, the connection and the texts of the active labels.</summary>
    static void Show(string step)
    {
        Console.WriteLine("== " + step);
        Console.WriteLine("   scene: " + Application.loadedLevelName + ", connection: " + PhotonNetwork.connectionStateDetailed
            + (PhotonNetwork.inRoom ? ", game progress: " + RoomCustomProp.singleton.currentGameProgress : string.Empty));
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
            if (label.text != string.Empty && (!label.GetComponent<TweenAlpha>() || label.GetComponent<TweenAlpha>().value > 0f))
                Console.WriteLine("   " + label.name + ": " + label.text.Replace(Environment.NewLine, " | "));
    }
}
