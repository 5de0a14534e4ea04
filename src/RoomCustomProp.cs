/*
 * Keeps a match cycle of Interval, battle and Result in step across a Photon room by storing its
 * state as room custom properties under one-letter keys. The master client drives it: Update
 * counts down from the stored start time and duration, moves to the next phase at zero and
 * publishes the remaining seconds. Each client then runs Syncronize, called from Start, from phase
 * advances and from the room-property callback, to reset kills, raise gameProgressChanged, load
 * the stored map and copy timing into local fields. Photon player callbacks also choose the master
 * client and set room visibility, counting players who left while viewing ads.
 */
using UnityEngine;
using System.Collections;

public class RoomCustomProp : MonoBehaviour
{
    /// <summary>
    /// On first access this creates a GameObject that survives scene loads, adds the component and
    /// returns it. Unity's overloaded null check also makes a new one if that object was destroyed.
    /// </summary>
    public static RoomCustomProp singleton
    {
        get
        {
            if (_singleton == null)
            {
                _singleton = new GameObject("RoomCustomProp");
                DontDestroyOnLoad(_singleton);
                _singleton.AddComponent<RoomCustomProp>();
            }
            return _singleton.GetComponent<RoomCustomProp>();
        }
    }
    static GameObject _singleton;

    public enum GameMode : byte {
         DeathMatch
        ,TeamDeathMatch
    }

    public enum GameProgress : byte {
         Interval // ゲーム終了またはインターバル用ロビー
        ,battle
        ,Result // 1位に表彰式や試合終了後のスロット演出
    }

    #region Propキーめも

    /// <summary>
    /// Every client reads and writes phase state under these keys, so they must match across
    /// clients. The values hold the types used by the properties below.
    /// </summary>
    public const string MAP_NAME = "a";
    public const string GAME_MODE = "c";
    public const string GAME_PROGRESS = "e";
    public const string START_TIME = "f";
    public const string DURATION = "g";
    public const string MAX_PLAYER_COUNT = "h";
    public const string REMAINING_TIME = "i";
    public const string MASTER_TIME = "j";

    #endregion

    #region プロパティ宣言

    /// <summary>PhotonNetwork.room</summary>
    Room pr { get { return PhotonNetwork.room; } }
    /// <summary>ExitGames.Client.Photon.Hashtable customProperties</summary>
    ExitGames.Client.Photon.Hashtable prc { get { return pr.customProperties; } }

    /// <summary>CustomPropertiesから型百変に値を取得する</summary>
    T GetProp<T>(string key ,T defaultvalue)
    {
        // A missing key returns the caller's default, as in a fresh room. A present value is cast
        // straight to T, so it must have been stored as that type; for example, maxPlayerCount
        // needs a byte, not an int.
        if (!prc.ContainsKey(key)) return defaultvalue;
        return (T)prc[key];
    }
    
    /// <summary>CustomPropertiesに値を設定する</summary>
    void SetProp(string key ,object value)
    {
        // Only this one key is sent, so the room's other properties are left as they are.
        var room = PhotonNetwork.room;
        var h = new ExitGames.Client.Photon.Hashtable();
        h.Add(key, value);
        room.SetCustomProperties(h);
    }

    #endregion

    #region プロパティ



    /// <summary>マップ名</summary>
    public string mapName
    {
        get { return GetProp(MAP_NAME, SceneList.singleton.allMaps[0].sceneName); }
        private set { Debug.Log(value);SetProp(MAP_NAME, value); }
    }
    
    /// <summary>ゲームモード</summary>
    public GameMode gameMode
    {
        get { return GetProp(GAME_MODE, GameMode.DeathMatch); }
        set { Debug.Log(value);SetProp(GAME_MODE, value); }
    }
    
    /// <summary>最大プレイヤー数</summary>
    public byte maxPlayerCount
    {
        get { return GetProp(MAX_PLAYER_COUNT, (byte)4); }
        set { Debug.Log(value); SetProp(MAX_PLAYER_COUNT, value); }
    }

    /// <summary>ゲーム進捗</summary>
    public GameProgress gameProgress
    {
        get { return GetProp(GAME_PROGRESS, GameProgress.Interval); }
        // Advancing past Result gives 3, which is not a defined GameProgress. The setter stores
        // Interval instead, so the cycle wraps.
        private set { Debug.Log(value);SetProp(GAME_PROGRESS, isDefined(value)? value : GameProgress.Interval); }
    }

    /// <summary>ゲーム開始時刻</summary>
    public float startTime
    {
        get { return GetProp(START_TIME, 0f); }
        private set { Debug.Log(value); SetProp(START_TIME, value); }
    }
    
    /// <summary>ゲーム持続時間</summary> 
    public int duration
    {
        get { return GetProp(DURATION, 0); }
        private set { Debug.Log(value); SetProp(DURATION, value); }
    }

    /// <summary>クライアント間共通の進捗残り時間</summary>
    public int clientRemainingTime
    {
        get { return GetProp(REMAINING_TIME, 0); }
        private set { Debug.Log(value); SetProp(REMAINING_TIME, value); }
    }

    /// <summary>マスター共通の残り時間（レイテンシ）</summary>
    public float masterTime
    {
        get { return GetProp(MASTER_TIME, 0f); }
        private set { Debug.Log(value); SetProp(MASTER_TIME, value); }
    }

    #endregion

    #region とりあえずStart

    /// <summary>
    /// Phase lengths in seconds: 600 for a battle, 60 for the interval and 5 for the result screen.
    /// adsShowTime is the interval countdown value at which adsTime is raised.
    /// </summary>
    public int limitTimeRound = 10 * 60, limitTimeInterval = 60 *1, limitTimeResultDisplay = 5;
    public int adsShowTime = 50;

    public event System.Action gameProgressChanged;
    public event System.Action adsTime;

    void Start()
    {
        print("start hash");
        // ハッシュＩＤ
        PlayerCustomProp.singleton.hashID = PhotonNetwork.time + PhotonNetwork.player.name;

        // KillDeath値を初期化
        PlayerCustomProp.singleton.KillDeathReset();

        // RoomCustomPropをオフラインでも保持し続けるように
        var photonViews = FindObjectsOfType<PhotonView>();
        // Every PhotonView object is kept across scene loads, so a map load started by Syncronize
        // does not destroy them.
        foreach (var item in photonViews)
            DontDestroyOnLoad(item.gameObject);

        // Pulls the room's current phase, map and timing, which matters for a client that joins
        // mid-match.
        Syncronize();
    }

    /// <summary>
    /// Holds players who left while viewing ads. They still count against maxPlayerCount until they
    /// reconnect or the shared countdown reaches zero.
    /// </summary>
    public System.Collections.Generic.List<PhotonPlayer> viewingAdsPlayerList = new System.Collections.Generic.List<PhotonPlayer>();

    #endregion

    #region ゲーム進捗管理

    void Update()
    {
        // Update stays off outside a room until OnJoinedRoom enables it again.
        if (!PhotonNetwork.inRoom)
        {
            enabled = false;
            return;
        }

        // remainingTime is the local countdown, so every client reaching zero calls
        // NextGameProgress. Only the master writes the new phase.
        if (remainingTime == 0)
            NextGameProgress();

        if (currentGameProgress == GameProgress.Interval && remainingTime == adsShowTime)
            if (adsTime != null)
                adsTime();

        if (clientRemainingTime == 0)
            viewingAdsPlayerList.Clear();


        UpdateRemaining();
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        var pcp = new PlayerCustomProp(player);
        print("Player disconnected " + pcp.viewingAds);
        // A player who leaves while viewing ads keeps a slot. With 3 connected, 1 held and
        // maxPlayerCount 4, the total of 4 reaches the limit and the master hides the room. Any
        // other departure makes the room visible.
        if (pcp.viewingAds)
        {
            viewingAdsPlayerList.Add(player);
            if(PhotonNetwork.isMasterClient)
                if (PhotonNetwork.playerList.Length + viewingAdsPlayerList.Count >= maxPlayerCount)
                    PhotonNetwork.room.visible = false;
        }else
        {
            if (PhotonNetwork.isMasterClient)
                PhotonNetwork.room.visible = true;
        }
    }

    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        print("Player connected");
        var hash_id = new PlayerCustomProp(player).hashID;
        // A returning player is matched by hashID, which Start builds from network time plus name,
        // rather than by the PhotonPlayer object.
        viewingAdsPlayerList.RemoveAll(p => hash_id == new PlayerCustomProp(p).hashID);
        if(PhotonNetwork.isMasterClient)
            if (PhotonNetwork.playerList.Length + viewingAdsPlayerList.Count >= maxPlayerCount)
                PhotonNetwork.room.visible = false;
    }

    #endregion

    #region プロパティ切り替え（外部用）

    /// <summary>次のゲーム進捗になるように値を設定</summary>
    private void NextGameProgress()
    {
        if (!PhotonNetwork.inRoom) return;

        if (PhotonNetwork.isMasterClient)
        {
            // The switch reads gameProgress again after the setter has applied its wrap. For
            // example, Result plus one becomes Interval, which also picks a random map.
            gameProgress = (GameProgress)((byte)gameProgress + 1);
            switch (gameProgress)
            {
            case GameProgress.Interval: duration = limitTimeInterval; mapName = SceneList.singleton.GetRandomMapName(); break;
            case GameProgress.battle: duration = limitTimeRound; break;
            case GameProgress.Result: duration = limitTimeResultDisplay; break;
            }
            // Restarting the clock from the current network time makes the new duration count from
            // this moment.
            ResetStartTime();
        }
        Syncronize();
    }

    #endregion

    #region プロパティ同期（外部用・レイテンシ対応）

    /// <summary>進捗状況を修正・同期し、滞りなく切り替える</summary>
    void Syncronize()
    {
        if (!PhotonNetwork.inRoom) return;

        // ゲーム進捗を再設定
        if (currentGameProgress != gameProgress)
        {
            // Kills and deaths reset when the phase being left is Result or Interval.
            if (currentGameProgress == GameProgress.Result || currentGameProgress == GameProgress.Interval)
                PlayerCustomProp.singleton.KillDeathReset();
            currentGameProgress = gameProgress;
            if (gameProgressChanged != null) gameProgressChanged();
        }

        // マップ名を再設定
        if (mapName != Application.loadedLevelName)
            SceneList.singleton.LoadRoomMap();

        // Each room-property change runs the master choice again and refreshes the local timing
        // fields.
        SwitchBestMasterClient();
        SynchTime();
    }

    /// <summary>指定した条件に従って最高のマスターバトルに切り替える</summary>
    void SwitchBestMasterClient()
    {
        // Starts from the local player and keeps the candidate with the most gameMoney, at least
        // 300000, who is neither isCheatUser nor canShowAds. A cheating current best is replaced
        // by the first candidate who qualifies. SetMasterClient is called even when the choice is
        // still the local player.
        if (PhotonNetwork.isMasterClient)
        {
            var bestMaster = PlayerCustomProp.singleton;

            // みんなと比較して一番いい人を選ぶ
            foreach (var pp in PhotonNetwork.otherPlayers)
            {
                var pcp = new PlayerCustomProp(pp);
                if (pcp.isCheatUser) continue;
                if (pcp.gameMoney < 300000) continue;
                if (pcp.canShowAds) continue;
                if(bestMaster.isCheatUser)
                {
                    bestMaster = pcp;
                    continue;
                }
                if (pcp.gameMoney > bestMaster.gameMoney)
                    bestMaster = pcp;
            }

            PhotonNetwork.SetMasterClient(bestMaster.pp);
        }
    }

    #endregion

    #region プロパティ値同期（外部用・null無）

    void OnPhotonCustomRoomPropertiesChanged()
    {
        Syncronize();
    }

    bool isDefined(GameProgress value)
    {
        return System.Enum.IsDefined(typeof(GameProgress), value);
    }

    #endregion

    #region 進行停止とスタック検知（内部プロパティ・local不可）

    int currentRemainingTime
    {
        // Returns the stored value minus the whole seconds since it was last set. Set to 60 at
        // Time.time 10.0 and read at 12.5, it gives 58, so non-master clients keep counting down
        // between synced updates.
        get { return _currentRemainingTime - elapsedTime; }
        set { _currentRemainingTime = value; updateTime = Time.time; }
    }
    int _currentRemainingTime;
    int elapsedTime { get { return (int)(Time.time - updateTime); } }
    float updateTime;

    /// <summary>局終了待ち時間遅延が起こらないように</summary>
    private void ResetStartTime()
    {
        if (PhotonNetwork.isMasterClient)
            startTime = (float)PhotonNetwork.time;
        SynchTime();
    }
    
    /// <summary>時刻同期の類（レイテンシ対応内部用）</summary>
    private void SynchTime()
    {
        currentStartTime = startTime;
        currentDuration = duration;
        currentRemainingTime = clientRemainingTime;
    }

    private float currentStartTime;
    private int currentDuration;

    /// <summary>ゲーム残り時間をRoomCustomPropに設定する</summary>
    void UpdateRemaining()
    {
        if (!PhotonNetwork.isMasterClient)
            return;

        // With startTime 100.0, duration 600 and network time 130.4, s is 30.4 and r is 569. A
        // start time ahead of network time makes s negative and r larger than the duration, so the
        // start is reset to now. Once time runs out, r is held at 0.
        var s = (float)PhotonNetwork.time - currentStartTime;
        var r = (int)(currentDuration - s);
        if (r > currentDuration)
        {
            ResetStartTime();
            r = currentDuration;
        }else if(r <= 0)
        {
            r = 0;
        }

        // The room property is written only when the whole-second value changes, about once a
        // second rather than every frame.
        if (currentRemainingTime != r)
            clientRemainingTime = r;

        // Setting the value every frame also stamps updateTime again, so on the master elapsedTime
        // stays near zero.
        currentRemainingTime = r;
    }
 
    /// <summary>ゲーム残り時間を出力</summary>
    public int remainingTime { get { return currentRemainingTime; } }

    /// <summary>ゲーム進捗</summary>
    public GameProgress currentGameProgress;
 
    void OnJoinedRoom()
    {
        // Turns Update back on after joining, since Update disables itself outside a room.
        enabled = true;    
    }

    void OnLeftRoom()
    {
        enabled = false;
    }

    void OnPhotonPlayerPropertiesChanged(object[] objs)
    {
        // objs holds the player and a hashtable of that player's changed properties. During a
        // battle, a player with 20 or more kills ends the round early through NextGameProgress.
        if (PhotonNetwork.isMasterClient)
        {
            var pcp = new PlayerCustomProp(objs[0] as PhotonPlayer);
            var value = objs[1] as ExitGames.Client.Photon.Hashtable;
            if(pcp.killCount >= 20 && gameProgress == GameProgress.battle)
            {
                NextGameProgress();
                return;
            }
            
            // A START_TIME key among that player's changed properties runs the master choice
            // again.
            if(value.ContainsKey(START_TIME))
                SwitchBestMasterClient();
        }
    }

    #endregion
}
