using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's scenes, built in code with the objects and fields that their scripts look up.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.AddScene("Boot", Boot);
        Engine.AddScene("StartMenu", StartMenu);
        Engine.AddScene("Lobby", Lobby);
        Engine.AddScene("MapA", Map);
        Engine.AddScene("MapB", Map);
    }

    static T Add<T>(string name, Component parent) where T : Component, new()
    {
        GameObject g = new GameObject(name);
        if (parent != null)
            g.transform.parent = parent.transform;
        return g.AddComponent<T>();
    }

    static UILabel Label(string name, Component parent, string text, bool active = true)
    {
        UILabel label = Add<UILabel>(name, parent);
        label.text = text;
        label.gameObject.SetActive(active);
        return label;
    }

    static PlayerInfo Row(string name, Component parent)
    {
        PlayerInfo row = Add<PlayerInfo>(name, parent);
        row.nameLabel = Label("Name", row, string.Empty);
        row.killLabel = Label("Kills", row, string.Empty);
        row.deathLabel = Label("Deaths", row, string.Empty);
        return row;
    }

    static void Boot()
    {
        SceneList sceneList = Add<SceneList>("SceneList", null);
        sceneList.StartMenuSceneName = "StartMenu";
        sceneList.LobbySceneName = "Lobby";
        sceneList.allMaps = new List<SceneList.AllMaps> { new SceneList.AllMaps { sceneName = "MapA" }, new SceneList.AllMaps { sceneName = "MapB" } };

        GameManager manager = Add<GameManager>("GameManager", null);
        manager.gameObject.AddComponent<CharacterSelector>();
        // GUIManager and its message box label are kept across scene loads with GameManager.
        manager.gameObject.AddComponent<GUIManager>().messageBoxLabel = Label("MessageBox", manager, string.Empty);
    }

    static void StartMenu()
    {
        StartMenu_Photon menu = Add<StartMenu_Photon>("StartMenu", null);
        menu.playerNameInput = Add<UIInput>("NameInput", menu);
        menu.playerNameInput.label = Label("PlayerName", menu.playerNameInput, string.Empty);
        menu.lineComment = Label("NameHint", menu, "Enter your name").gameObject.AddComponent<TweenAlpha>();
        menu.moneyLabel = Label("Money", menu, "0");
        menu.playButton = Add<UIButton>("PlayButton", menu);
        menu.ConnectingLabel = Label("Connecting", menu, "Connecting...", false);
        menu.ConnectionFailLabel = Label("ConnectionFail", menu, "Connection failed", false);
        menu.errorSound = new AudioClip { name = "error" };
        UILabel trainFirst = Label("TrainFirst", menu, "Play the practice map first");
        trainFirst.gameObject.AddComponent<TweenAlpha>();
        menu.MessageBox = trainFirst.gameObject;
    }

    static void Lobby()
    {
        GameObject root = new GameObject("MainMenu");
        root.SetActive(false);
        MainMenu_Photon main = root.AddComponent<MainMenu_Photon>();
        main.allMaps = new List<MainMenu_Photon.AllMaps> { new MainMenu_Photon.AllMaps { sceneFile = new Object { name = "MapA" } }, new MainMenu_Photon.AllMaps { sceneFile = new Object { name = "MapB" } } };

        main.menuUI = Add<UIRoot>("MenuUI", null);
        main.playerNameInput = Add<UIInput>("NameInput", main.menuUI);
        main.playerNameInput.label = Label("PlayerName", main.playerNameInput, string.Empty);
        main.labelConnectionState = Label("ConnectionState", main.menuUI, string.Empty);
        Toggle("Players4", main.menuUI, main.Player4);
        Toggle("Players8", main.menuUI, main.Player8);
        Toggle("Players12", main.menuUI, main.Player12);
        Toggle("DeathMatch", main.menuUI, main.GameModeDeathMatch);
        Toggle("TeamDeathMatch", main.menuUI, main.GameModeTeamDeathMatch);

        main.roomUI = Add<UIRoot>("RoomUI", null);
        main.roomMessage = Label("RoomMessage", main.roomUI, string.Empty);
        main.grid = Add<UIGrid>("Roster", main.roomUI);
        // The row prefab is kept with the menu, outside the grid.
        main.gridItem = Row("Row", main);
        root.SetActive(true);

        Add<Common.RoomFilterGUI>("RoomFilter", null);
    }

    static void Toggle(string name, Component parent, EventDelegate.Callback onChange)
    {
        EventDelegate.Add(Add<UIToggle>(name, parent).onChange, onChange);
    }

    static void Map()
    {
        PlayerInfoList list = Add<PlayerInfoList>("PlayerInfoList", null);
        list.gameMode = Label("GameMode", list, string.Empty);
        list.roomMessage = Label("RemainingTime", list, string.Empty);
        list.PlayerCount = Label("PlayerCount", list, string.Empty);
        list.RoundEnd = Label("RoundEnd", list, string.Empty);
        list.adsToggle = Add<UIToggle>("AdsToggle", list);
        list.adsToggle.value = true;
        list.grid = Add<UIGrid>("Roster", list);
        for (int i = 0; i < 4; i++)
            Row("Row" + i, list.grid);

        Parameter_Info hud = Add<Parameter_Info>("HUD", null);
        hud.moneyLabel = Label("Money", hud, string.Empty);
        hud.timeLabel = Label("Time", hud, string.Empty);
        hud.killLabel = Label("Kills", hud, string.Empty);
        hud.deathLabel = Label("Deaths", hud, string.Empty);
        hud.bonusLabel = Label("Bonus", hud, string.Empty);
        hud.bonusLabel.gameObject.AddComponent<TweenAlpha>();
        hud.bonusLabel.gameObject.AddComponent<TweenPosition>();
        hud.comboBonusLabel = Label("ComboBonus", hud, string.Empty);
        hud.comboBonusLabel.gameObject.AddComponent<TweenAlpha>();
        hud.comboBonusLabel.gameObject.AddComponent<TweenPosition>();

        SpawnPoints spawns = Add<SpawnPoints>("SpawnPoints", null);
        for (int i = 0; i < 3; i++)
        {
            Transform marker = Add<MeshRenderer>("Spawn" + i, spawns).transform;
            marker.gameObject.AddComponent<Collider>();
            marker.position = new Vector3(i * 150f, 0f, 0f);
        }

        Add<ScreenShot>("ScreenShot", null);
    }
}
