/*
 * Runs the lobby-to-match flow on Photon: it reconnects whenever disconnected, joins either a
 * random room or a room named after the chosen player count and mode, and while in a room shows
 * the waiting list and a countdown before loading the room's map. The room creator stamps
 * INTERVAL_START with server time, and every joining client copies it into intervalStartTime, so
 * remainingIntervalTime counts down from interval against PhotonNetwork.time. Update rebuilds the
 * player grid whenever the set of player IDs changes. When the countdown reaches zero, the message
 * queue is paused during LoadLevelAsync and resumed in OnLevelWasLoaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MainMenu_Photon : Photon.MonoBehaviour
{
    //Keys for room attribute
    private const string MAP_NAME = "0"; // byte
    /// <summary>
    /// Room and player property keys. MAP_NAME holds a byte index into allMaps, ROUND_DURATION
    /// holds a short, and INTERVAL_START holds a float server time in seconds. KILL and DEATH are
    /// per-player shorts, and each read casts to exactly these types.
    /// </summary>
    private const string ROUND_DURATION = "1";
    private const string GAME_MODE = "2"; // byte
    private const string INTERVAL = "3";
    private const string INTERVAL_START = "4";
    private const string KILL = "5";
    private const string DEATH = "6";

    /// <summary>
    /// Stored in the room as a byte and appended to the room name in FilterSearch.
    /// </summary>
    public enum GameMode : byte
    {
        DeathMatch, TeamDeathMatch
    }

    public class PrefsKey
    {
        public const string PLAYER_NAME = "PlayerName";
    }

    [System.Serializable]
    public class AllMaps
    {
        /// <summary>
        /// Only this object's name is used, as the level name passed to LoadLevelAsync.
        /// </summary>
        public Object sceneFile;
        public Texture2D mapPreview;
    }

    public UIRoot menuUI;
    public UIInput playerNameInput;
    
    public UIRoot roomUI;
    public UILabel labelConnectionState;
    public UILabel labelGameMode;
    public UILabel roomMessage;
    
    public UIGrid grid;
    public PlayerInfo gridItem;
    
    private bool isMapLoaded;
    /// <summary>
    /// Server time in seconds at which the waiting interval began, copied from the room's
    /// INTERVAL_START property.
    /// </summary>
    public float intervalStartTime;
    private AsyncOperation async;
    
    /// <summary>
    /// Negative when the stored start lies ahead of the current network time.
    /// </summary>
    public float intervalElapsedTime
    {
        get
        {
            return (float)PhotonNetwork.time - this.intervalStartTime;
        }
    }

    /// <summary>
    /// Counts down from interval and clamps at 0. With interval 60: elapsed 15 gives 45, and
    /// elapsed 75 gives -15, which returns 0. Elapsed -10 gives 70, which is above 60, so the
    /// master client restamps the start to now, every client re-reads INTERVAL_START, and the value
    /// is recomputed.
    /// </summary>
    public int remainingIntervalTime
    {
        get
        {
            int remainingInterval = (int)(this.interval - this.intervalElapsedTime);
            
            if (remainingInterval > this.interval)
            {                
                if (PhotonNetwork.isMasterClient)
                {
                    PhotonNetwork.room.SetCustomProperties(CreateProp(INTERVAL_START, (float)PhotonNetwork.time));
                }
                
                this.intervalStartTime = (float)PhotonNetwork.room.customProperties[INTERVAL_START];
                
                remainingInterval = (int)(this.interval - this.intervalElapsedTime);
            }
            else if (remainingInterval < 0)
            {
                remainingInterval = 0;
            }
            
            return remainingInterval;
        }
    }

    public List<AllMaps> allMaps;
    /// <summary>
    /// IDs of the players currently drawn in the grid, compared against the room's player list each
    /// frame.
    /// </summary>
    public HashSet<int> playerIDSet = new HashSet<int>();

    /// <summary>
    /// Start replaces a value of 0 with 60.
    /// </summary>
    public short roundDuration = 600;
    public short interval = 60;
    
    public List<string> gameVersionList = new List<string>{ "v2014-09-22" };

    /// <summary>
    /// Passed as the game version when connecting; Last() requires gameVersionList to be non-empty.
    /// </summary>
    public string latestGameVersion
    {
        get
        {
            return gameVersionList.Last();
        }
    }

    /// <summary>
    /// Defaults to 12, matching the Player12 toggle, and becomes the room's maxPlayers in
    /// FilterSearch.
    /// </summary>
    private int PlayerCount = 12;
    public GameMode gameMode = GameMode.TeamDeathMatch;

    private string playerName
    {
        get
        {
            // The name is read from the input's label each time rather than cached.
            return this.playerNameInput.label.text;
        }
    }
    
    public void Player4()
    {
        // NGUI raises onChange for a toggle turning off as well as turning on, so only the toggle
        // turning on writes its value.
        if (UIToggle.current.value == true)
        {
            PlayerCount = 4;
        }
    }
    public void Player8()
    {
        if (UIToggle.current.value == true)
        {
            PlayerCount = 8;
        }
    }
    public void Player12()
    {
        if (UIToggle.current.value == true)
        {
            PlayerCount = 12;
        }
    }

    public void GameModeDeathMatch()
    {
        if (UIToggle.current.value == true)
        {
            gameMode = GameMode.DeathMatch;
        }
    }
    public void GameModeTeamDeathMatch()
    {
        if (UIToggle.current.value == true)
        {
            gameMode = GameMode.TeamDeathMatch;
        }
    }

    void Awake()
    {
        if (allMaps.Count == 0)
        {
            Debug.LogError("Scene Nothing");
        }

        // Keeps this object and both UI roots alive across the map scene load started in Update.
        DontDestroyOnLoad(this.gameObject);
        DontDestroyOnLoad(this.roomUI);
        DontDestroyOnLoad(this.menuUI);
    }

    public void PlayerNameSubmit()
    {
        // Persisted so that Start can restore the name on the next launch.
        PlayerPrefs.SetString(PrefsKey.PLAYER_NAME, this.playerName);
        PlayerPrefs.Save();

        PhotonNetwork.player.name = this.playerName;
    }

    public void AllSearch()
    {
        if (!PhotonNetwork.insideLobby)
        {
            return;
        }

        PhotonNetwork.JoinRandomRoom();
        Debug.Log("all search");
    }

    public void FilterSearch()
    {
        if (!PhotonNetwork.insideLobby)
        {
            return;
        }

        Hashtable expectedCustumProperties = new Hashtable();

        RoomOptions roomOptions = new RoomOptions();
        roomOptions.isOpen = true;
        roomOptions.isVisible = true;
        // The count also goes into the room name, so 8 players with DeathMatch join
        // "room8DeathMatch".
        roomOptions.maxPlayers = this.PlayerCount;
        
        // The short field and the byte cast match the types later unboxed from these keys; a
        // different type would make those casts throw.
        expectedCustumProperties[ROUND_DURATION] = this.roundDuration;
        expectedCustumProperties[GAME_MODE] = (byte)this.gameMode;
        // Random.Range with int arguments excludes the upper bound, so three maps give an index of
        // 0, 1 or 2, which Update later unboxes as a byte.
        expectedCustumProperties.Add(MAP_NAME, (byte)UnityEngine.Random.Range(0, allMaps.Count));

        roomOptions.customRoomProperties = expectedCustumProperties;

        // The room is named after the chosen player count and mode, so only players who chose the
        // same filters share it; these options apply only when the room is first created.
        PhotonNetwork.JoinOrCreateRoom("room" + this.PlayerCount + this.gameMode, roomOptions, TypedLobby.Default);
        Debug.Log("filter search");
    }

    void Start()
    {
        // Turns dispatch back on in case an earlier scene load left it paused.
        PhotonNetwork.isMessageQueueRunning = true;

        if (PlayerPrefs.HasKey(PrefsKey.PLAYER_NAME))
        {
            playerNameInput.label.text = PlayerPrefs.GetString(PrefsKey.PLAYER_NAME);
        }
        
        // An empty stored or typed name falls back to "Guest" before the name is pushed to Photon.
        if (this.playerName == string.Empty)
        {
            playerNameInput.label.text = "Guest";
        }

        PlayerNameSubmit();

        if (this.roundDuration == 0)
        {
            this.roundDuration = 60;
        }
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {            
            if (Input.GetKey(KeyCode.Escape))
            {
                Application.Quit();
            }
        }
                

        if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
        {
            // Retries every frame while the state is Disconnected.
            PhotonNetwork.ConnectToBestCloudServer(latestGameVersion);
        }

        if (PhotonNetwork.inRoom)
        {
            menuUI.gameObject.SetActive(false);
            roomUI.gameObject.SetActive(true);
            
            roomMessage.text = "Interval " + this.remainingIntervalTime.ToString();
            
            // Comparing counts alone would miss a swap where one player leaves and another joins;
            // TrueForAll catches that by checking each current ID against the set.
            if (this.playerIDSet.Count != PhotonNetwork.playerList.Length 
            || !PhotonNetwork.playerList.ToList().TrueForAll(p => this.playerIDSet.Contains(p.ID))) 
            {
                foreach (Transform iObject in this.grid.GetChildList())
                {
                    GameObject.Destroy(iObject.gameObject);
                }
    
                this.playerIDSet.Clear();
                
                foreach (var item in PhotonNetwork.playerList)
                {
                    this.playerIDSet.Add(item.ID);
                    
                    // Setting transform.parent below keeps world scale, so localScale is reset to
                    // 1 afterwards.
                    PlayerInfo playerInfo = (PlayerInfo)Instantiate(this.gridItem);
                    
                    playerInfo.nameLabel.text = item.name;
                    // These casts rely on each player having set KILL and DEATH as shorts in
                    // OnJoinedRoom.
                    playerInfo.killLabel.text = ((short)item.customProperties[KILL]).ToString();
                    playerInfo.deathLabel.text = ((short)item.customProperties[DEATH]).ToString();
                    
                    playerInfo.transform.parent = this.grid.transform;
                    playerInfo.transform.localScale = new Vector3(1, 1, 1);
                }
    
                this.grid.Reposition();
            }

            // isMapLoaded ensures that the level load starts only once per countdown.
            if (!isMapLoaded && this.remainingIntervalTime == 0)
            {
                isMapLoaded = true;
                int mapIndex = (byte)PhotonNetwork.room.customProperties[MAP_NAME];
                // Paused so that network messages are not dispatched during the scene change;
                // OnLevelWasLoaded resumes them.
                PhotonNetwork.isMessageQueueRunning = false;
                this.async = Application.LoadLevelAsync(this.allMaps[mapIndex].sceneFile.name);
            }
        }
        else
        {
            menuUI.gameObject.SetActive(true);
            roomUI.gameObject.SetActive(false);
            
            labelConnectionState.text = PhotonNetwork.connectionStateDetailed.ToString();
        }
    }
    
    /// <summary>
    /// Wraps one key/value pair in the Hashtable shape that SetCustomProperties takes.
    /// </summary>
    private Hashtable CreateProp(object key, object value)
    {
        Hashtable hashtable = new Hashtable();
        
        hashtable.Add(key, value);
        
        return hashtable;
    }

    void OnLevelWasLoaded(int level)
    {        
        Debug.Log("loaded");
        PhotonNetwork.isMessageQueueRunning = true;
    }
    
    private void OnJoinedRoom()
    {
        Debug.Log("onJoinedRoom id =" + PhotonNetwork.player.ID);
        
        // INTERVAL_START is shared by the room's creator in OnCreatedRoom.
        this.intervalStartTime = (float)PhotonNetwork.room.customProperties[INTERVAL_START];
        // Both counters start at 0 as shorts, the type that the grid code in Update unboxes.
        PhotonNetwork.player.SetCustomProperties(CreateProp(KILL, (short)0));
        PhotonNetwork.player.SetCustomProperties(CreateProp(DEATH, (short)0));
    }
    
    private void OnCreatedRoom()
    {
        Debug.Log("CreateRoom");
        // The room creator shares the interval start, the current server time, with every client.
        PhotonNetwork.room.SetCustomProperties(CreateProp(INTERVAL_START, (float)PhotonNetwork.time));
    }
    
    void OnJoinedLobby()
    {
        print("Joined master server");        
    }
        
    private void OnLeftRoom()
    {
        Debug.Log("onLeftRoom");
        this.menuUI.gameObject.SetActive(true);
        this.roomUI.gameObject.SetActive(false);
    }
    
    void OnPhotonJoinRoomFailed()
    {
        print("Failed on connecting to room");
    }
    
    void OnPhotonCreateRoomFailed()
    {    
        print("Failed on creating room");
    }
    
    void OnPhotonPlayerConnected()
    {
        print("Player connected");
    }
    
    void OnConnectedToPhoton()
    {
        print("We connected to Photon Cloud");
        
        // Leaves any room that is still set when a connection is made, so the client starts from
        // the lobby.
        if (PhotonNetwork.room != null)
        {
            PhotonNetwork.LeaveRoom();
        }
        
    }
    
    void OnDisconnectedFromPhoton()
    {
        print("We disconencted from Photon Cloud");
    }
}
