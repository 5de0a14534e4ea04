// Stand-in for the Photon (PUN) client and its cloud server, in one process, written from the calls
// of the scripts in src/. Not the maker's code. The server keeps this process's rooms; PhotonServer
// (host side) plays the other clients for the example and the tests.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
    }
}

public class PhotonView : MonoBehaviour
{
}

public enum ConnectionState { Disconnected, Connecting, Connected }

public enum PeerState { PeerCreated, Connecting, ConnectedToMaster, JoinedLobby, Joined, Disconnected }

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public bool isOpen = true, isVisible = true;
    public int maxPlayers;
    public Hashtable customRoomProperties = new Hashtable();
}

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string name;
    public readonly Hashtable customProperties = new Hashtable();

    internal PhotonPlayer(string name) { this.name = name; }

    /// <summary>Merges at once; the change reaches the scripts as OnPhotonPlayerPropertiesChanged.</summary>
    public void SetCustomProperties(Hashtable changes)
    {
        PhotonNetwork.Queue("OnPhotonPlayerPropertiesChanged", (object)new object[] { this, customProperties.Merge(changes) });
    }
}

public class Room
{
    public string name { get; internal set; }
    public int maxPlayers;
    public bool open, visible;
    // Writing it directly changes this client's copy only; the server keeps the shared one.
    public Hashtable customProperties = new Hashtable();
    internal readonly Hashtable shared = new Hashtable();
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal PhotonPlayer master;
    internal string version;
    int lastID;

    /// <summary>Merges at once; the change reaches the scripts as OnPhotonCustomRoomPropertiesChanged.</summary>
    public void SetCustomProperties(Hashtable changes)
    {
        shared.Merge(changes);
        PhotonNetwork.Queue("OnPhotonCustomRoomPropertiesChanged", customProperties.Merge(changes));
    }

    internal void Join(PhotonPlayer player)
    {
        player.ID = ++lastID;
        players.Add(player);
        if (master == null)
            master = player;
        if (PhotonNetwork.room == this && player != PhotonNetwork.player)
            PhotonNetwork.Queue("OnPhotonPlayerConnected", player);
    }

    /// <summary>The master's successor is the remaining player with the lowest ID; an empty room closes.</summary>
    internal void Leave(PhotonPlayer player)
    {
        players.Remove(player);
        if (master == player)
            master = players.OrderBy(p => p.ID).FirstOrDefault();
        if (players.Count == 0)
            PhotonNetwork.rooms.Remove(this);
        if (PhotonNetwork.room == this && player != PhotonNetwork.player)
            PhotonNetwork.Queue("OnPhotonPlayerDisconnected", player);
    }
}

public static class PhotonNetwork
{
    class Handler : MonoBehaviour
    {
        void Update() { Service(); }
    }

    public static readonly PhotonPlayer player = new PhotonPlayer(string.Empty);
    public static bool isMessageQueueRunning = true;
    internal static readonly List<Room> rooms = new List<Room>();
    static readonly Queue<System.Action> events = new Queue<System.Action>();
    static PeerState state;
    static bool offline;
    static Handler handler;

    public static Room room { get; private set; }
    public static string gameVersion { get; private set; }
    public static PeerState connectionStateDetailed { get { return state; } }
    public static bool inRoom { get { return room != null; } }
    public static bool insideLobby { get { return state == PeerState.JoinedLobby; } }
    public static bool connected { get { return connectionState == ConnectionState.Connected; } }
    public static bool isMasterClient { get { return room == null ? offline : room.master == player; } }
    // The server clock follows the frame clock.
    public static double time { get { return Time.time; } }

    public static ConnectionState connectionState
    {
        get
        {
            if (state == PeerState.PeerCreated || state == PeerState.Disconnected) return ConnectionState.Disconnected;
            return state == PeerState.Connecting ? ConnectionState.Connecting : ConnectionState.Connected;
        }
    }

    public static PhotonPlayer[] playerList { get { return room == null ? new[] { player } : room.players.ToArray(); } }
    public static PhotonPlayer[] otherPlayers { get { return playerList.Where(p => p != player).ToArray(); } }

    /// <summary>Offline is connected at once, with no server: its rooms are local.</summary>
    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline) return;
            if (value && connected)
            {
                Debug.LogError("Can't start offline mode while connected");
                return;
            }
            offline = value;
            room = null;
            state = value ? PeerState.ConnectedToMaster : PeerState.Disconnected;
        }
    }

    public static void ConnectUsingSettings(string version) { Connect(version); }
    public static void ConnectToBestCloudServer(string version) { Connect(version); }

    /// <summary>Connecting takes a frame; it ends offline mode.</summary>
    static void Connect(string version)
    {
        offline = false;
        gameVersion = version;
        state = PeerState.Connecting;
        Run();
    }

    public static void Disconnect()
    {
        if (room != null)
            room.Leave(player);
        room = null;
        state = PeerState.Disconnected;
        Queue("OnDisconnectedFromPhoton");
    }

    /// <summary>An open, visible room of this version with room left, else OnPhotonRandomJoinFailed.</summary>
    public static void JoinRandomRoom()
    {
        Later(() =>
        {
            Room found = rooms.FirstOrDefault(r => r.version == gameVersion && r.open && r.visible && r.players.Count < r.maxPlayers);
            if (found == null)
                Broadcast("OnPhotonRandomJoinFailed");
            else
                Enter(found, false);
        });
    }

    public static void JoinOrCreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
    {
        Later(() =>
        {
            Room found = offline ? null : rooms.FirstOrDefault(r => r.version == gameVersion && r.name == roomName);
            if (found == null)
            {
                found = Create(roomName, options, gameVersion);
                if (!offline)
                    rooms.Add(found);
                Enter(found, true);
            }
            else if (!found.open || found.players.Count >= found.maxPlayers)
                Broadcast("OnPhotonJoinRoomFailed");
            else
                Enter(found, false);
        });
    }

    public static void LeaveRoom()
    {
        room.Leave(player);
        room = null;
        state = offline ? PeerState.ConnectedToMaster : PeerState.JoinedLobby;
        Queue("OnLeftRoom");
    }

    /// <summary>Outside a room there is no master to hand over.</summary>
    public static void SetMasterClient(PhotonPlayer masterClient)
    {
        if (room != null)
            room.master = masterClient;
    }

    internal static Room Create(string roomName, RoomOptions options, string version)
    {
        Room created = new Room { name = roomName, maxPlayers = options.maxPlayers, open = options.isOpen, visible = options.isVisible, version = version };
        created.shared.Merge(options.customRoomProperties);
        return created;
    }

    /// <summary>The server's answer: the room is joined, then the creator gets OnCreatedRoom, then OnJoinedRoom.</summary>
    static void Enter(Room joined, bool created)
    {
        room = joined;
        room.customProperties = new Hashtable();
        room.customProperties.Merge(joined.shared);
        state = PeerState.Joined;
        joined.Join(player);
        if (created)
            Broadcast("OnCreatedRoom");
        Broadcast("OnJoinedRoom");
    }

    /// <summary>Server answers and callbacks wait in a queue that is emptied once a frame while isMessageQueueRunning.</summary>
    internal static void Queue(string method, params object[] args)
    {
        Later(() => Broadcast(method, args));
    }

    static void Later(System.Action e)
    {
        events.Enqueue(e);
        Run();
    }

    /// <summary>To every MonoBehaviour on active objects, disabled ones too.</summary>
    static void Broadcast(string method, params object[] args)
    {
        foreach (GameObject g in Engine.objects.Where(o => o.activeInHierarchy).ToArray())
            Engine.Send(g, method, args);
    }

    /// <summary>The client is serviced by an object of its own, once a frame, as a script is.</summary>
    static void Run()
    {
        if (!handler)
        {
            GameObject g = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(g);
            handler = g.AddComponent<Handler>();
        }
    }

    static void Service()
    {
        if (state == PeerState.Connecting)
        {
            state = PeerState.JoinedLobby;
            Queue("OnConnectedToPhoton");
            Queue("OnJoinedLobby");
        }
        for (int n = events.Count; n > 0 && isMessageQueueRunning; n--)
            events.Dequeue()();
    }

    internal static void Reset()
    {
        rooms.Clear();
        events.Clear();
        room = null;
        state = PeerState.PeerCreated;
        offline = false;
        isMessageQueueRunning = true;
        gameVersion = null;
        player.ID = 0;
        player.name = string.Empty;
        player.customProperties.Clear();
    }
}

/// <summary>
/// Host side, for the example and the tests: the server's part, playing the other clients.
/// </summary>
public static class PhotonServer
{
    /// <summary>Another client's player joins the room this client is in, with its properties.</summary>
    public static PhotonPlayer JoinCurrentRoom(string playerName, Hashtable properties)
    {
        PhotonPlayer other = Other(playerName, properties);
        PhotonNetwork.room.Join(other);
        return other;
    }

    /// <summary>Another client's player leaves its room; its properties stay intact.</summary>
    public static void Leave(PhotonPlayer other)
    {
        PhotonNetwork.rooms.First(r => r.players.Contains(other)).Leave(other);
    }

    /// <summary>Another client's player holds a room of its own, on the server of the given version.</summary>
    public static Room HoldRoom(string version, string roomName, RoomOptions options, string playerName, Hashtable properties)
    {
        Room held = PhotonNetwork.Create(roomName, options, version);
        PhotonNetwork.rooms.Add(held);
        held.Join(Other(playerName, properties));
        return held;
    }

    static PhotonPlayer Other(string playerName, Hashtable properties)
    {
        PhotonPlayer other = new PhotonPlayer(playerName);
        other.customProperties.Merge(properties);
        return other;
    }

    /// <summary>Forgets every room, the connection and the callbacks; the one local player object stays.</summary>
    public static void Reset()
    {
        PhotonNetwork.Reset();
    }
}
