/*
 * Tests boot the start menu through the Game helper and check the scene flow, the player name,
 * money, practice, connecting and ads. They use PhotonNetwork, PlayerPrefs and GameData as the
 * shared state that the menu and SceneList read and write. Scene loads made while connected pause
 * Photon's message queue for about a second, and connecting to the lobby requires GameData
 * training first.
 */
using UnityEngine;
using Xunit;

public class StartMenuTests
{
    [Fact]
    public void Boot_loads_the_start_menu_and_a_connected_load_pauses_the_queue_for_a_second()
    {
        Game.Boot();
        Assert.Equal(SceneList.Scene.Start, SceneList.singleton.scene);
        // The start menu's own load resumes the queue a second later.
        Game.Seconds(1.2f);

        // Connecting first is what makes the practice load pause the message queue.
        PhotonNetwork.ConnectUsingSettings("v");
        Game.Frames(1);
        SceneList.singleton.LoadPracticeScene();
        Assert.False(PhotonNetwork.isMessageQueueRunning);
        Game.Frames(1);
        Assert.Equal("MapA", Application.loadedLevelName);
        Assert.Equal(SceneList.Scene.Game, SceneList.singleton.scene);
        // The pause outlasts 0.8 seconds but ends by 1.2 seconds after the load, so it is about
        // one second long.
        Game.Seconds(0.8f);
        Assert.False(PhotonNetwork.isMessageQueueRunning);
        Game.Seconds(0.4f);
        Assert.True(PhotonNetwork.isMessageQueueRunning);

        SceneList.singleton.LoadLobbyMap();
        Game.Frames(1);
        Assert.Equal(SceneList.Scene.Lobby, SceneList.singleton.scene);
    }

    [Fact]
    public void The_player_name_drops_slashes_is_saved_and_shows_the_play_button()
    {
        Game.Boot();
        StartMenu_Photon menu = Game.Find<StartMenu_Photon>();
        Assert.False(menu.playButton.gameObject.activeSelf);
        // Before a name is submitted, the play button is hidden and the hint line is visible.
        Assert.True(menu.lineComment.tweenFactor > 0f);

        // Every slash is dropped, so "A/n/n/" becomes "Ann".
        menu.playerNameInput.label.text = "A/n/n/";
        menu.PlayerNameSubmit();
        Assert.Equal("Ann", PhotonNetwork.player.name);
        float hint = menu.lineComment.tweenFactor;
        Game.Frames(1);
        // After submitting, the hint fades over the following frame while the play button appears.
        Assert.True(menu.lineComment.tweenFactor < hint);
        Assert.True(menu.playButton.gameObject.activeSelf);

        // A reboot that keeps the saved prefs refills the input with the stored name.
        Game.Boot(keepSaved: true);
        Assert.Equal("Ann", Game.Find<StartMenu_Photon>().playerNameInput.label.text);
    }

    [Fact]
    public void The_money_label_shows_saved_money_and_steps_towards_it()
    {
        Game.Boot();
        UILabel money = Game.Find<StartMenu_Photon>().moneyLabel;
        Assert.Equal(100000.ToString("n0"), money.text);

        PlayerPrefs.SetInt(GameData.MONEY, 5000);
        Game.Frames(1);
        // The first frame closes a tenth of the 95000 gap, so 100000 − 9500 = 90500. After 200
        // frames the label has reached 5000 exactly.
        Assert.Equal(90500.ToString("n0"), money.text);
        Game.Frames(200);
        Assert.Equal(5000.ToString("n0"), money.text);
    }

    [Fact]
    public void Practice_drops_the_connection_goes_offline_and_trains_the_player()
    {
        Game.Boot();
        PhotonNetwork.ConnectUsingSettings("v");
        Game.Frames(1);

        // Practice goes offline and marks the player trained at once, even while connected, and
        // the map follows one frame later.
        Game.Find<StartMenu_Photon>().LoadPracticeScene();
        Assert.True(PhotonNetwork.offlineMode);
        Assert.True(GameData.isTrained);
        Game.Frames(1);
        Assert.Equal("MapA", Application.loadedLevelName);
    }

    [Fact]
    public void Connecting_needs_training_and_uses_the_game_version()
    {
        Game.Boot();
        StartMenu_Photon menu = Game.Find<StartMenu_Photon>();
        menu.playerNameInput.label.text = "Ann";
        TweenAlpha box = menu.MessageBox.GetComponent<TweenAlpha>();
        box.tweenFactor = 0.5f;
        menu.ConnectingToLobby();
        // Without training, ConnectingToLobby restarts the message box fade from zero, replays it
        // the next frame, and never connects.
        Assert.Equal(0f, box.tweenFactor);
        Game.Frames(1);
        Assert.True(box.tweenFactor > 0f);
        Assert.Equal(ConnectionState.Disconnected, PhotonNetwork.connectionState);

        GameData.Training();
        menu.ConnectingToLobby();
        Assert.Equal("Ann", PhotonNetwork.player.name);
        Assert.True(menu.ConnectingLabel.gameObject.activeSelf);
        Assert.False(menu.ConnectionFailLabel.gameObject.activeSelf);
        Game.Frames(1);
        // Once trained, one frame is enough to reach the lobby, using the name from the input.
        Assert.True(PhotonNetwork.insideLobby);
        Assert.Equal(GameManager.singleton.latestGameVersion, PhotonNetwork.gameVersion);
        // The version used for connecting matches both GameManager's and a fresh MainMenu_Photon's
        // latestGameVersion, so the start menu and the lobby agree.
        Assert.Equal(new MainMenu_Photon().latestGameVersion, PhotonNetwork.gameVersion);
    }

    [Fact]
    public void A_lost_connection_shows_the_failure_and_plays_the_error_sound()
    {
        Game.Boot();
        StartMenu_Photon menu = Game.Find<StartMenu_Photon>();
        GameData.Training();
        menu.ConnectingToLobby();
        Game.Frames(1);

        // The log is taken after the connection is up, so the "error" text checked below comes
        // from the disconnect onward.
        System.IO.StringWriter log = Game.Log();
        PhotonNetwork.Disconnect();
        Game.Frames(1);
        Assert.True(menu.ConnectionFailLabel.gameObject.activeSelf);
        Assert.False(menu.ConnectingLabel.gameObject.activeSelf);
        Assert.Contains("error", log.ToString());
    }

    [Fact]
    public void Show_ads_marks_the_player_as_viewing_until_the_ad_ends()
    {
        Game.Boot();
        Game.Find<StartMenu_Photon>().ShowAds();
        // The flag is set as soon as the ad starts and cleared one frame later, when the ad ends.
        Assert.True(PlayerCustomProp.singleton.viewingAds);
        Game.Frames(1);
        Assert.False(PlayerCustomProp.singleton.viewingAds);
    }
}
