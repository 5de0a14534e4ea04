/*
 * Runs the start menu. It restores the saved player name and shows the saved money. It hides the
 * play button while the name is blank, and fades a hint in or out. Online play goes through
 * ConnectingToLobby. That method submits the name and connects to Photon only after training is
 * done; otherwise it shows a message box. Practice switches Photon to offline mode and loads the
 * first map. Photon's disconnect callback shows the failure label and plays the error sound.
 */
using UnityEngine;

public class StartMenu_Photon : MonoBehaviour
{
    public const string PLAYER_NAME = "PlayerName";

    bool isNameBlank { get { return playerNameInput.label.text == string.Empty; } }

    public UIInput playerNameInput;
    public UILabel ConnectingLabel;

    public UILabel ConnectionFailLabel;
    public AudioClip errorSound;

    public UIButton playButton;

    public UILabel moneyLabel;
    int fromMoney;

    public TweenAlpha lineComment;

    public GameObject MessageBox;


    AsyncOperation async;

    public void PlayerNameSubmit()
    {
        // Every '/' is removed before the name is stored in PlayerPrefs and given to the Photon
        // player.
        playerNameInput.label.text = playerNameInput.label.text.Replace("/", string.Empty);

        PlayerPrefs.SetString(PLAYER_NAME, playerNameInput.label.text);
        PlayerPrefs.Save();
        PhotonNetwork.player.name = playerNameInput.label.text;

        CommentTweenAlpha();
    }

    void Start()
    {
        if (PlayerPrefs.HasKey(PLAYER_NAME))
            playerNameInput.label.text = PlayerPrefs.GetString(PLAYER_NAME);

        fromMoney = GameData.savedMoney;
        moneyLabel.text = fromMoney.ToString("n0");

        CommentTweenAlpha();
    }

    void CommentTweenAlpha()
    {
        // The hint fades in when no name is entered and fades back out once one is.
        if (playerNameInput.label.text == string.Empty)
            lineComment.PlayForward();
        else
            lineComment.PlayReverse();
    }
    public void LoadPracticeScene()
    {
        // An online connection is closed first, then offline mode is set, so the practice scene
        // runs without the server.
        if (!PhotonNetwork.offlineMode && PhotonNetwork.connected)
            PhotonNetwork.Disconnect();

        PhotonNetwork.offlineMode = true;
        SceneList.singleton.LoadPracticeScene();
        GameData.Training();
    }

    public void ShowAds()
    {
        GameManager.singleton.ShowVideoAds();
    }

    void Update()
    {
        playButton.gameObject.SetActive(!isNameBlank);

        // Called every frame so the money label can move toward its value step by step.
        GameData.SmoothChangeMoney(moneyLabel);
    }

    public void ConnectingToLobby()
    {
        if (GameData.isTrained)
        {
            PlayerNameSubmit();

            // The game version from GameManager is passed to ConnectUsingSettings.
            PhotonNetwork.ConnectUsingSettings(GameManager.singleton.latestGameVersion);
            ConnectionFailLabel.gameObject.SetActive(false);
            ConnectingLabel.gameObject.SetActive(true);
        }
        else
        {
            TweenAlpha ta = MessageBox.GetComponent<TweenAlpha>();
            // Rewinding first lets the message fade in again on every press, not only the first.
            ta.ResetToBeginning();
            ta.PlayForward();
        }
    }

    void OnDisconnectedFromPhoton()
    {
        print("We disconencted from Photon Cloud");
        ConnectionFailLabel.gameObject.SetActive(true);
        ConnectingLabel.gameObject.SetActive(false);

        NGUITools.PlaySound(errorSound);
    }
}
