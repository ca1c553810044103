// Stand-in for Photon PUN classic's PhotonNetwork (outside library): no Photon server; rooms live in this process, and PUN's callbacks are raised on the next frame to every active MonoBehaviour declaring them.
using System;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Simulates PUN's PhotonNetwork inside one process, with no server. Connection, lobby and room
/// calls change the shared NetworkingPeer state at once, or queue their result through
/// PhotonHandler to run in the next Update. Callbacks reach scripts through SendMonoMessage's
/// reflection search.
/// </summary>
public class NetworkingPeer : PhotonPeer
{
    public ClientState State { get; internal set; }
}

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);
    public static EventCallback OnEventCall;

    public static string gameVersion;
    public static bool autoJoinLobby = true;
    public static bool automaticallySyncScene;
    public static bool isMessageQueueRunning = true;
    public static float BackgroundTimeout = 60f;
    public static int sendRate = 20;
    public static int sendRateOnSerialize = 10;
    public static CloudRegionCode region = CloudRegionCode.none;

    internal static readonly NetworkingPeer networkingPeerField = new NetworkingPeer { State = ClientState.PeerCreated };
    public static NetworkingPeer networkingPeer { get { return networkingPeerField; } }

    static readonly Dictionary<string, Room> d_rooms = new Dictionary<string, Room>();
    static Room s_room;
    static bool s_offline, s_insideLobby;
    static TypedLobby s_lobby = TypedLobby.Default;
    static readonly PhotonPlayer s_player = new PhotonPlayer(true, -1, "");

    public static PhotonPlayer player { get { return s_player; } }
    public static string playerName { get { return s_player.NickName; } set { s_player.NickName = value; } }
    public static Room room { get { PhotonHandler.CheckSession(); return s_room; } }
    public static bool inRoom { get { return s_room != null; } }
    public static bool insideLobby { get { return s_insideLobby; } }
    public static ClientState connectionStateDetailed { get { return networkingPeerField.State; } }

    public static bool connected
    {
        get {
            if (s_offline) return true;
            ClientState s = networkingPeerField.State;
            return s != ClientState.PeerCreated && s != ClientState.Disconnected && s != ClientState.Uninitialized
                && s != ClientState.ConnectingToNameServer && s != ClientState.Disconnecting;
        }
    }

    public static bool connecting { get { return networkingPeerField.State == ClientState.ConnectingToNameServer; } }

    public static bool connectedAndReady
    {
        get {
            if (s_offline) return true;
            ClientState s = networkingPeerField.State;
            return s == ClientState.JoinedLobby || s == ClientState.ConnectedToMaster || s == ClientState.Joined;
        }
    }

    public static bool offlineMode
    {
        get { return s_offline; }
        set {
            PhotonHandler.CheckSession();
            if (value == s_offline) return;
            if (value && connected && !s_offline) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
            if (s_room != null) LeaveRoomNow(false);
            s_offline = value;
            if (value) {
                networkingPeerField.State = ClientState.ConnectedToMaster;
                SendMonoMessage(PhotonNetworkingMessage.OnConnectedToMaster);
            } else {
                networkingPeerField.State = ClientState.PeerCreated;
            }
        }
    }

    public static PhotonPlayer masterClient
    {
        get {
            if (s_room == null) return s_offline ? s_player : null;
            PhotonPlayer m = null;
            foreach (PhotonPlayer p in s_room.l_players) if (m == null || p.ID < m.ID) m = p;
            return m;
        }
    }

    public static bool isMasterClient { get { return s_offline || (s_room != null && masterClient == s_player); } }

    public static PhotonPlayer[] playerList { get { return s_room == null ? new PhotonPlayer[0] : s_room.l_players.ToArray(); } }

    public static PhotonPlayer[] otherPlayers
    {
        get { return s_room == null ? new PhotonPlayer[0] : s_room.l_players.FindAll(p => p != s_player).ToArray(); }
    }

    /// <summary>
    /// Taken from this process's realtimeSinceStartup in milliseconds, not from a clock kept in
    /// step with the Photon server as in PUN, so no two clients share it.
    /// </summary>
    public static double time { get { return (uint)ServerTimestamp / 1000.0; } }
    public static int ServerTimestamp { get { return (int)(Time.realtimeSinceStartup * 1000f); } }
    /// <summary>
    /// Always 0 in this stub, while PUN returns the measured round-trip time to the server in
    /// milliseconds.
    /// </summary>
    public static int GetPing() { return 0; }

    // ---- connection ----

    public static bool ConnectUsingSettings(string gameVersion)
    {
        // No server settings asset is read here, unlike PUN; only the version string is used, and
        // the connection is simulated on the next frame.
        return Connect(gameVersion);
    }

    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
    {
        // The region is only stored here; PUN connects to that region's cloud servers, but this
        // stub connects nowhere.
        PhotonNetwork.region = region;
        return Connect(gameVersion);
    }

    public static bool ConnectToBestCloudServer(string gameVersion)
    {
        // No regions are pinged here, unlike PUN, which picks the region with the lowest ping; the
        // stored region is left as it is.
        return Connect(gameVersion);
    }

    static bool Connect(string version)
    {
        PhotonHandler.CheckSession();
        ClientState st = networkingPeerField.State;
        if (s_offline || (st != ClientState.PeerCreated && st != ClientState.Disconnected && st != ClientState.Uninitialized)) {
            Debug.LogWarning("Connect() only works when disconnected. Current state: " + networkingPeerField.State);
            return false;
        }
        gameVersion = version;
        networkingPeerField.State = ClientState.ConnectingToNameServer;
        Later(() => {
            if (networkingPeerField.State != ClientState.ConnectingToNameServer) return;
            networkingPeerField.State = ClientState.ConnectedToMaster;
            SendMonoMessage(PhotonNetworkingMessage.OnConnectedToPhoton);
            if (networkingPeerField.State != ClientState.ConnectedToMaster) return;
            if (autoJoinLobby) EnterLobby(s_lobby); else SendMonoMessage(PhotonNetworkingMessage.OnConnectedToMaster);
        });
        return true;
    }

    public static void Disconnect()
    {
        if (s_offline) {
            offlineMode = false;
            networkingPeerField.State = ClientState.Disconnected;
            SendMonoMessage(PhotonNetworkingMessage.OnDisconnectedFromPhoton);
            return;
        }
        if (!connected && !connecting) return;
        networkingPeerField.State = ClientState.Disconnecting;
        Later(() => {
            if (s_room != null) LeaveRoomNow(false);
            s_insideLobby = false;
            networkingPeerField.State = ClientState.Disconnected;
            SendMonoMessage(PhotonNetworkingMessage.OnDisconnectedFromPhoton);
        });
    }

    // ---- lobby ----

    public static bool JoinLobby() { return JoinLobby(null); }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (s_offline || !connectedAndReady || s_room != null) return false;
        TypedLobby l = typedLobby ?? TypedLobby.Default;
        Later(() => EnterLobby(l));
        return true;
    }

    static void EnterLobby(TypedLobby l)
    {
        s_lobby = l;
        s_insideLobby = true;
        networkingPeerField.State = ClientState.JoinedLobby;
        SendMonoMessage(PhotonNetworkingMessage.OnJoinedLobby);
        SendMonoMessage(PhotonNetworkingMessage.OnReceivedRoomListUpdate);
    }

    // ---- rooms ----

    public static bool CreateRoom(string roomName)
    {
        return CreateRoom(roomName, null, null, null);
    }

    /// <summary>
    /// The lobby and expected users are ignored in this stub, while PUN lists the room in the given
    /// lobby and reserves slots for those users.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
    {
        if (!CanEnterRoom("CreateRoom")) return false;
        string n = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
        RoomOptions o = roomOptions;
        Request(() => {
            if (d_rooms.ContainsKey(n) && !s_offline) {
                Failed(PhotonNetworkingMessage.OnPhotonCreateRoomFailed, 32766, "A game with the specified id already exist.");
                return;
            }
            Enter(NewRoom(n, o), true);
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        return JoinRoom(roomName, null);
    }

    public static bool JoinRoom(string roomName, string[] expectedUsers)
    {
        if (!CanEnterRoom("JoinRoom")) return false;
        if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinRoom failed. A roomname is required."); return false; }
        Request(() => JoinExisting(roomName, PhotonNetworkingMessage.OnPhotonJoinRoomFailed));
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
    {
        if (!CanEnterRoom("JoinOrCreateRoom")) return false;
        if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinOrCreateRoom failed. A roomname is required."); return false; }
        Request(() => {
            if (d_rooms.ContainsKey(roomName)) JoinExisting(roomName, PhotonNetworkingMessage.OnPhotonJoinRoomFailed);
            else Enter(NewRoom(roomName, roomOptions), true);
        });
        return true;
    }

    public static bool JoinRandomRoom()
    {
        return JoinRandomRoom(null, 0);
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!CanEnterRoom("JoinRandomRoom")) return false;
        Hashtable expected = expectedCustomRoomProperties;
        Request(() => {
            if (s_offline) { Enter(NewRoom("offline room", null), true); return; }
            foreach (Room r in d_rooms.Values) {
                if (!r.IsOpen || !r.IsVisible || (r.MaxPlayers > 0 && r.PlayerCount >= r.MaxPlayers)) continue;
                if (expectedMaxPlayers > 0 && r.MaxPlayers != expectedMaxPlayers) continue;
                bool match = true;
                if (expected != null) foreach (KeyValuePair<object, object> kv in expected) if (!Equals(r.CustomProperties[kv.Key], kv.Value)) match = false;
                if (match) { Enter(r, false); return; }
            }
            Failed(PhotonNetworkingMessage.OnPhotonRandomJoinFailed, 32760, "No match found");
        });
        return true;
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (s_room == null) { Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one."); return false; }
        if (s_offline) { LeaveRoomNow(true); return true; }
        networkingPeerField.State = ClientState.Leaving;
        Later(() => LeaveRoomNow(networkingPeerField.State == ClientState.Leaving));
        return true;
    }

    public static void SetPlayerCustomProperties(Hashtable customProperties)
    {
        if (customProperties == null) { s_player.CustomProperties.Clear(); return; }
        s_player.SetCustomProperties(customProperties);
    }

    // Delivers to this process's client, the room's only member here: like PUN, the sender gets
    // its own event only with ReceiverGroup.All, as master client, or when it names itself a target.
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (s_room == null || eventCode >= 200) {
            Debug.LogWarning("RaiseEvent() failed. Your event is not being sent! Check if your are in a Room and the eventCode must be less than 200 (0..199).");
            return false;
        }
        RaiseEventOptions o = options ?? RaiseEventOptions.Default;
        bool toSelf = o.TargetActors != null ? Array.IndexOf(o.TargetActors, s_player.ID) >= 0
            : o.Receivers == ReceiverGroup.All || (o.Receivers == ReceiverGroup.MasterClient && isMasterClient);
        if (toSelf) {
            object content = PhotonPeer.Transport(eventContent);
            int sender = s_player.ID;
            Later(() => { if (s_room != null && OnEventCall != null) OnEventCall(eventCode, content, sender); });
        }
        return true;
    }

    static bool CanEnterRoom(string op)
    {
        PhotonHandler.CheckSession();
        if (s_offline) {
            if (s_room != null) { Debug.LogError(op + " failed. In offline mode you still have to leave a room to enter another."); return false; }
            return true;
        }
        if (!connectedAndReady || s_room != null || networkingPeerField.State == ClientState.Joining) {
            Debug.LogError(op + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }
        return true;
    }

    static void Request(Action a)
    {
        if (s_offline) { a(); return; }
        networkingPeerField.State = ClientState.Joining;
        Later(a);
    }

    static Room NewRoom(string roomName, RoomOptions options)
    {
        Room r = new Room(roomName, options);
        if (!s_offline) d_rooms[roomName] = r;
        return r;
    }

    static void JoinExisting(string roomName, PhotonNetworkingMessage failure)
    {
        Room r;
        if (!d_rooms.TryGetValue(roomName, out r)) { Failed(failure, 32758, "Game does not exist"); return; }
        if (!r.IsOpen) { Failed(failure, 32764, "Game closed"); return; }
        if (r.MaxPlayers > 0 && r.PlayerCount >= r.MaxPlayers) { Failed(failure, 32765, "Game full"); return; }
        Enter(r, false);
    }

    static void Failed(PhotonNetworkingMessage msg, short code, string text)
    {
        networkingPeerField.State = s_insideLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
        SendMonoMessage(msg, new object[] { code, text });
    }

    static void Enter(Room r, bool created)
    {
        s_insideLobby = false;
        s_player.ID = r.i_nextActor++;
        r.l_players.Add(s_player);
        s_room = r;
        networkingPeerField.State = ClientState.Joined;
        if (created) SendMonoMessage(PhotonNetworkingMessage.OnCreatedRoom);
        SendMonoMessage(PhotonNetworkingMessage.OnJoinedRoom);
    }

    static void LeaveRoomNow(bool backToMaster)
    {
        Room r = s_room;
        if (r == null) return;
        r.l_players.Remove(s_player);
        if (r.l_players.Count == 0) d_rooms.Remove(r.Name);
        s_room = null;
        s_player.ID = -1;
        if (s_offline) networkingPeerField.State = ClientState.ConnectedToMaster;
        else if (backToMaster) networkingPeerField.State = ClientState.DisconnectingFromGameserver;
        SendMonoMessage(PhotonNetworkingMessage.OnLeftRoom);
        // Back on the master server, unless offline, disconnecting, or a handler of OnLeftRoom moved on.
        if (!backToMaster || s_offline || networkingPeerField.State != ClientState.DisconnectingFromGameserver) return;
        networkingPeerField.State = ClientState.ConnectedToMaster;
        if (autoJoinLobby) EnterLobby(s_lobby); else SendMonoMessage(PhotonNetworkingMessage.OnConnectedToMaster);
    }

    // The engine ended the previous run (its objects, this driver too, are gone): start unconnected.
    internal static void ResetSession()
    {
        d_rooms.Clear();
        s_room = null;
        s_offline = s_insideLobby = false;
        s_player.ID = -1;
        s_player.CustomProperties.Clear();
        networkingPeerField.State = ClientState.PeerCreated;
        OnEventCall = null;
    }

    // ---- callbacks ----

    internal static void Later(Action a)
    {
        PhotonHandler.Enqueue(a);
    }

    // Calls the named PUN callback on every MonoBehaviour of every active GameObject, as PUN's SendMessage does.
    internal static void SendMonoMessage(PhotonNetworkingMessage methodString, params object[] parameters)
    {
        string name = methodString.ToString();
        object[] args = parameters ?? new object[0];
        foreach (UnityEngine.MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>()) {
            if (mb == null || !mb.gameObject.activeInHierarchy) continue;
            for (Type t = mb.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType) {
                MethodInfo found = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name == name && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length == Math.Min(args.Length, 1))) found = m;
                }
                if (found == null) continue;
                ParameterInfo[] ps = found.GetParameters();
                object[] call = null;
                if (ps.Length == 1) call = new object[] { ps[0].ParameterType == typeof(object[]) ? args : (args.Length > 0 ? args[0] : null) };
                try {
                    object r = found.Invoke(mb, call);
                    if (r is System.Collections.IEnumerator) mb.StartCoroutine((System.Collections.IEnumerator)r);
                } catch (TargetInvocationException e) {
                    Debug.LogError(e.InnerException != null ? e.InnerException.ToString() : e.ToString());
                }
                break;
            }
        }
    }
}

// The hidden driver: runs queued network results and callbacks one frame after they were queued.
public class PhotonHandler : UnityEngine.MonoBehaviour
{
    static PhotonHandler s_instance;
    static List<Action> l_queue = new List<Action>();

    internal static void CheckSession()
    {
        if (s_instance != null || (object)s_instance == null) return;
        s_instance = null;
        l_queue.Clear();
        PhotonNetwork.ResetSession();
    }

    internal static void Enqueue(Action a)
    {
        if (s_instance == null) {
            if ((object)s_instance != null) l_queue.Clear();
            GameObject go = new GameObject("PhotonMono");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<PhotonHandler>();
        }
        l_queue.Add(a);
    }

    void Update()
    {
        if (l_queue.Count == 0 || !PhotonNetwork.isMessageQueueRunning) return;
        List<Action> now = l_queue;
        l_queue = new List<Action>();
        foreach (Action a in now) {
            try { a(); } catch (Exception e) { Debug.LogError(e.ToString()); }
        }
    }
}
