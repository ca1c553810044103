/*
 * Runs the Photon room life cycle from connect to leave and turns each incoming event code into a
 * call on the multiplayer, survival, skill and ghost controllers. Connect stores the mode and
 * callbacks and disconnects first when needed; the Photon callbacks then join a random room,
 * create a room or join one by name. OnJoinedRoom seats the host at index 1, while any other
 * client sends HELLO to the host. Only the host acts on HELLO, START_REQ and REJOIN_REQ. It
 * applies its own META and SRV_START locally, because Send reaches only the other clients. Players
 * are matched to seats through the uID carried as the Photon nick name.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's Photon client (PUN classic). It joins or makes a room of four seats and passes the
/// match messages between GC_Multiplayer and the room. The master client is the host: it seats the
/// joiners (SRV_JOIN), sends the seat list, fills the empty seats with AI players, starts the match
/// (SRV_START) and answers a rejoin (SRV_REJOIN). Every client sends its own board's passes, skills,
/// finish and ghost data to the others; the host does so for the AI seats as well.
/// Scene: one object with PUNConnection and PUNConnectionTester.
/// </summary>
public class PUNConnection : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and OnEnable. Send and SendGhost do nothing while it is unset or no room is
    /// joined.
    /// </summary>
    public static PUNConnection Instance { get; private set; }

    // event codes (PhotonNetwork.RaiseEvent)
    public const byte EV_HELLO = 1;        // joiner -> host: PlayerState (JSON)
    public const byte EV_SRV_JOIN = 2;     // host -> joiner: PUNMessage_SRV_JOIN (JSON)
    public const byte EV_META = 3;         // host -> all: List<PlayerState> (JSON)
    public const byte EV_START_REQ = 4;    // joiner -> host: force start
    public const byte EV_SRV_START = 5;    // host -> all: PUNMessage_SRV_START
    public const byte EV_PASS_STONE = 6;   // PUNMessage_SRV_PASS_STONE
    public const byte EV_PASS_BOMB = 7;    // PUNMessage_SRV_PASS_BOMB
    public const byte EV_PASS_FLASK = 8;   // PUNMessage_SRV_PASS_FLASK
    public const byte EV_SKILL = 9;        // PUNMessage_SKILL
    public const byte EV_GHOST = 10;       // byte[]: seat index + GhostData
    public const byte EV_FINISH = 11;      // PlayerState {u, p} (JSON)
    public const byte EV_VOTE = 12;        // uID
    public const byte EV_REJOIN_REQ = 13;  // uID
    public const byte EV_SRV_REJOIN = 14;  // PUNMessage_SRV_REJOIN (JSON)

    /// <summary>
    /// Public joins a random room or makes a visible one, and Host makes a hidden room. Join and
    /// Rejoin enter a room by name, and Rejoin keeps the stored character, skin and player list.
    /// </summary>
    public enum Mode { None, Public, Host, Join, Rejoin }

    public string s_gameVersion = "mp_1";
    // seconds from SRV_START to the match clock's zero
    public float f_startWait = 5f;
    // a player gone this long from a running match is out
    public float f_disconnectGrace = 10f;
    // survival boards are 4 x 4
    public int i_boardSize = 4;

    /// <summary>
    /// Set only in OnJoinedRoom. It is cleared by Connect, Disconnect and loss of the connection.
    /// </summary>
    public bool b_joinedRoom;
    public string s_cachedRoomID = string.Empty;
    public bool b_isHost;
    public bool b_public;

    public Mode m_mode = Mode.None;
    string s_cID, s_sID, s_roomID;
    Action a_ok, a_fail, a_notFound;
    /// <summary>
    /// Set when Connect finds the client still connected or disconnecting. OnDisconnectedFromPhoton
    /// then connects again instead of reporting a failure.
    /// </summary>
    bool b_reconnectPending;
    /// <summary>
    /// Set by Disconnect, so the disconnect callback it causes reports nothing.
    /// </summary>
    bool b_leaving;
    /// <summary>
    /// Keeps Disconnect from being entered again while it runs.
    /// </summary>
    bool b_inDisconnect;
    /// <summary>
    /// Host only: maps each uID to the Time.time at which that player left a started match. Update
    /// drops the player once f_disconnectGrace has passed.
    /// </summary>
    Dictionary<string, float> d_goneSince = new Dictionary<string, float>();

    static bool b_registeredTypes;
    static string s_sessionUID;
    static readonly string[] AI_NAMES = { "Ava", "Leo", "Mia", "Noah", "Zoe", "Kai", "Ivy", "Max" };

    GameController m_gc { get { return GameController.Instance; } }
    GC.GC_Multiplayer mp { get { return GameController.Instance.gc_multiplayer; } }

    public static string SelfUID
    {
        get
        {
            // The uID is read from PlayerPrefs once per session. If none is stored, the first 12
            // hex characters of a new Guid are used, and that id is kept in memory only.
            if (string.IsNullOrEmpty(s_sessionUID))
            {
                s_sessionUID = PlayerPrefs.GetString("uid", string.Empty);
                if (string.IsNullOrEmpty(s_sessionUID)) s_sessionUID = Guid.NewGuid().ToString("N").Substring(0, 12);
            }
            return s_sessionUID;
        }
    }

    /// <summary>
    /// Registers the binary serializers of the message classes under custom type codes 100 to 104.
    /// The static flag makes every call after the first return at once.
    /// </summary>
    public static void RegisterTypes()
    {
        if (b_registeredTypes) return;
        b_registeredTypes = true;
        PhotonPeer.RegisterType(typeof(PUNMessage_SRV_START), 100, PUNMessage_SRV_START.Serialize, PUNMessage_SRV_START.Deserialize);
        PhotonPeer.RegisterType(typeof(PUNMessage_SRV_PASS_STONE), 101, PUNMessage_SRV_PASS_STONE.Serialize, PUNMessage_SRV_PASS_STONE.Deserialize);
        PhotonPeer.RegisterType(typeof(PUNMessage_SRV_PASS_BOMB), 102, PUNMessage_SRV_PASS_BOMB.Serialize, PUNMessage_SRV_PASS_BOMB.Deserialize);
        PhotonPeer.RegisterType(typeof(PUNMessage_SRV_PASS_FLASK), 103, PUNMessage_SRV_PASS_FLASK.Serialize, PUNMessage_SRV_PASS_FLASK.Deserialize);
        PhotonPeer.RegisterType(typeof(PUNMessage_SKILL), 104, PUNMessage_SKILL.Serialize, PUNMessage_SKILL.Deserialize);
    }

    #region sends
    public static void Send(byte _code, object _content, bool _reliable)
    {
        if (Instance == null || !Instance.b_joinedRoom) return;
        // Reaches the other clients only, so the sender never receives its own event.
        PhotonNetwork.RaiseEvent(_code, _content, _reliable, new RaiseEventOptions() { Receivers = ReceiverGroup.Others });
    }

    static void SendTo(int _actor, byte _code, object _content)
    {
        PhotonNetwork.RaiseEvent(_code, _content, true, new RaiseEventOptions() { TargetActors = new int[] { _actor } });
    }

    static void SendToHost(byte _code, object _content)
    {
        // Reaches only the master client, which is the host.
        PhotonNetwork.RaiseEvent(_code, _content, true, new RaiseEventOptions() { Receivers = ReceiverGroup.MasterClient });
    }

    /// <summary>
    /// The ghost packet of one board: its seat index, then GhostData.
    /// </summary>
    public static void SendGhost(string _uID, GhostData _data, bool _reliable)
    {
        // Nothing is sent while fewer than two players are in the room, or for a uID that has no
        // seat.
        if (Instance == null || !Instance.b_joinedRoom || PhotonNetwork.room == null || PhotonNetwork.room.PlayerCount < 2) return;
        PlayerState _p = Instance.mp.GetPlayerByID(_uID);
        if (_p == null) return;

        // GhostData is written into a 1024-byte scratch buffer and copied in after the seat byte.
        // For example, 40 bytes of data make a 41-byte message.
        byte[] _buf = new byte[1024];
        int _len = _data.Serialize(_buf, true);
        byte[] _msg = new byte[_len + 1];
        // The seat index stands in for the uID on the wire, and receivers map it back with GetID.
        _msg[0] = (byte)_p.i_index;
        Array.Copy(_buf, 0, _msg, 1, _len);
        Send(EV_GHOST, _msg, _reliable);
    }

    void BroadcastMeta()
    {
        // The host applies the very JSON it sends, so its seat list matches what the others
        // receive.
        string _json = mp.MetaToJson();
        Send(EV_META, _json, true);
        mp.ApplyMeta(JsonConvert.DeserializeObject<List<PlayerState>>(_json));
    }
    #endregion

    #region actions (PUNConnectionTester)
    public void Connect(Mode _mode, string _roomID, string _cID, string _sID, Action _ok, Action _fail, Action _notFound)
    {
        RegisterTypes();

        m_mode = _mode;
        s_roomID = _roomID;
        // A rejoin keeps the stored character, skin and player list.
        if (_mode != Mode.Rejoin)
        {
            s_cID = _cID;
            s_sID = _sID;
            mp.Clear();
        }
        a_ok = _ok;
        a_fail = _fail;
        a_notFound = _notFound;
        b_leaving = false;
        b_joinedRoom = false;
        b_isHost = false;
        d_goneSince.Clear();

        // a client still connected (or leaving) connects again once it is out
        if (PhotonNetwork.connectionStateDetailed == ClientState.Disconnecting)
        {
            b_reconnectPending = true;
            return;
        }
        if (PhotonNetwork.connected)
        {
            b_reconnectPending = true;
            PhotonNetwork.Disconnect();
            return;
        }

        // Runs only when no connection is open or closing.
        _Connect();
    }

    void _Connect()
    {
        // With the lobby skipped, OnConnectedToMaster picks or makes the room directly.
        PhotonNetwork.autoJoinLobby = false;
        // the Photon nick name carries the player's uID, so every client maps actors to seats
        PhotonNetwork.playerName = SelfUID;
        // When the connect call cannot start, the failure callback runs at once.
        if (!PhotonNetwork.ConnectUsingSettings(s_gameVersion))
        {
            Fail(a_fail);
        }
    }

    /// <summary>
    /// Host: fills the empty seats with AI players, closes the room and starts the match on every
    /// client. A joiner asks the host to do so (force start).
    /// </summary>
    public void StartMatch()
    {
        if (!b_joinedRoom) return;
        if (!b_isHost)
        {
            // A joiner only asks here; the host starts the match when the request arrives.
            SendToHost(EV_START_REQ, s_cachedRoomID);
            return;
        }
        // A match already running is not started again, but a finished one can be restarted.
        if (mp.b_started && !mp.b_finished) return;

        // Seats of players who left are freed first, so AI players take them.
        mp.l_players.RemoveAll(__x => __x.b_disconnected);
        // Seats run from 1 to 4. Each empty seat gets an AI player with a random character, a
        // random level from 1 to 3 and a name no one in the room has yet.
        for (int i = 1; i <= 4; i++)
        {
            if (mp.HasPlayerByIndex(i)) continue;

            string _cID = Chars.ids[UnityEngine.Random.Range(0, Chars.ids.Length)];
            string[] _names = Array.FindAll(AI_NAMES, __n => !mp.l_players.Exists(__x => __x.s_name == __n)); // names not yet taken in the room
            mp.l_players.Add(new PlayerState()
            {
                s_uID = "AI_" + i,
                s_name = _names[UnityEngine.Random.Range(0, _names.Length)],
                i_index = i,
                s_cID = _cID,
                s_sID = GameUtils.DefaultSkin(_cID),
                i_cLvl = UnityEngine.Random.Range(1, 4),
                s_theme = GC.GC_Multiplayer.ThemeOfChar(_cID),
                b_AI = true,
            });
        }

        // Closing and hiding the room keeps anyone from joining during the match.
        if (PhotonNetwork.room != null)
        {
            PhotonNetwork.room.IsOpen = false;
            PhotonNetwork.room.IsVisible = false;
        }

        // The seat list goes out before SRV_START, so every client knows all four players when the
        // match begins.
        BroadcastMeta();

        PUNMessage_SRV_START _start = m_gc.gc_surv.StartAsHost(f_startWait);
        Send(EV_SRV_START, _start, true);
        // The host starts locally, because Send does not deliver to the sender.
        ReceiveStart(_start);
    }

    /// <summary>
    /// Every client: the seats and the opponents' boards are set up, then the survival game starts
    /// (again, for a rematch) with the clock _start.time seconds before zero.
    /// </summary>
    void ReceiveStart(PUNMessage_SRV_START _start)
    {
        // A match already started means a rematch, so RestartSurvival runs instead of
        // PlaySurvival.
        bool _restart = mp.b_started;
        // Stores the local time at which the match clock reaches zero.
        mp.room.f_startTime = Time.time + _start.time;
        m_gc.m_mode = GameMode.Survival;
        mp.Init();
        m_gc.gc_ghost.Init();
        if (_restart) m_gc.RestartSurvival(i_boardSize);
        else m_gc.PlaySurvival(i_boardSize);
        // The match clock starts negative and counts up to zero. For example, a start time of 5
        // gives -5.
        m_gc.gc_time.f_time = -_start.time;
        m_gc.gc_time.b_time_mp = true;
    }

    /// <summary>
    /// Leaves the room and Photon; a survival match still running is quit.
    /// </summary>
    public void Disconnect()
    {
        if (b_inDisconnect) return;
        b_inDisconnect = true;

        b_leaving = true;
        // The callbacks are dropped, so the disconnect this causes reports neither success nor
        // failure.
        a_ok = a_fail = a_notFound = null;
        m_mode = Mode.None;
        b_reconnectPending = false;
        d_goneSince.Clear();

        bool _mp = m_gc != null && m_gc.m_mode == GameMode.Survival;
        // A running survival game is quit before the player list is cleared.
        if (_mp && m_gc.IsPlaying) m_gc.Quit(true);
        if (_mp || b_joinedRoom) mp.Clear();

        b_joinedRoom = false;
        b_isHost = false;
        if (PhotonNetwork.connected) PhotonNetwork.Disconnect();

        b_inDisconnect = false;
    }
    #endregion

    #region photon callbacks
    void OnConnectedToMaster()
    {
        if (m_mode == Mode.Public)
        {
            // Joins any open room of up to four players. If none is found,
            // OnPhotonRandomJoinFailed makes a visible room.
            PhotonNetwork.JoinRandomRoom(null, 4);
        }
        else if (m_mode == Mode.Host)
        {
            // A private room is hidden, so only its name lets others join.
            CreateRoom(false);
        }
        else if (m_mode == Mode.Join || m_mode == Mode.Rejoin)
        {
            // A JoinRoom call that cannot be sent is handled like a failed join.
            if (!PhotonNetwork.JoinRoom(s_roomID)) OnPhotonJoinRoomFailed(null);
        }
    }

    void CreateRoom(bool _visible)
    {
        // Room names are random four-digit numbers from 1000 to 9999.
        string _id = UnityEngine.Random.Range(1000, 10000).ToString();
        PhotonNetwork.CreateRoom(_id, new RoomOptions() { MaxPlayers = 4, IsVisible = _visible, IsOpen = true }, null);
    }

    void OnPhotonRandomJoinFailed(object[] _codeAndMsg)
    {
        CreateRoom(true);
    }

    void OnPhotonCreateRoomFailed(object[] _codeAndMsg)
    {
        Fail(a_fail);
    }

    void OnPhotonJoinRoomFailed(object[] _codeAndMsg)
    {
        // A failed join reports not found when the caller gave that callback, otherwise a plain
        // failure.
        Fail(a_notFound != null ? a_notFound : a_fail);
    }

    void OnJoinedRoom()
    {
        b_joinedRoom = true;
        s_cachedRoomID = PhotonNetwork.room.Name;
        // The client that created the room is the master client and so acts as host.
        b_isHost = PhotonNetwork.isMasterClient;
        // A visible room counts as public, and HostSeat starts it once all four seats are taken.
        b_public = PhotonNetwork.room.IsVisible;

        if (m_mode == Mode.Rejoin)
        {
            // A rejoining player asks the host for the room state and waits for SRV_REJOIN instead
            // of sending HELLO.
            SendToHost(EV_REJOIN_REQ, SelfUID);
            return;
        }

        PlayerState _self = mp.MakeSelf(SelfUID, s_cID, s_sID);
        if (b_isHost)
        {
            // The host always takes seat 1.
            _self.i_index = 1;
            mp.l_players.Add(_self);
            BroadcastMeta();
        }
        else
        {
            SendToHost(EV_HELLO, JsonConvert.SerializeObject(_self));
        }
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer _player)
    {
        if (!b_isHost) return;

        // The nick name is the uID set in _Connect.
        PlayerState _p = mp.GetPlayerByID(_player.NickName);
        if (_p == null) return;

        // During a match the seat is kept and marked disconnected until the grace period ends.
        // Before the match starts, the seat is freed at once.
        if (mp.b_started)
        {
            _p.b_disconnected = true;
            d_goneSince[_p.s_uID] = Time.time;
        }
        else
        {
            mp.l_players.Remove(_p);
        }
        BroadcastMeta();
    }

    void OnMasterClientSwitched(PhotonPlayer _newMaster)
    {
        b_isHost = PhotonNetwork.isMasterClient;
    }

    void OnDisconnectedFromPhoton()
    {
        bool _wasInRoom = b_joinedRoom;
        b_joinedRoom = false;
        b_isHost = false;

        // A disconnect started by Connect is followed straight away by the new connection.
        if (b_reconnectPending)
        {
            b_reconnectPending = false;
            _Connect();
            return;
        }
        if (b_leaving) return;

        // If the connection is lost during a match this player has not finished, the
        // lost-connection screen is shown. Otherwise the failure callback runs.
        if (_wasInRoom && mp.b_started && mp.selfPlayer != null && !mp.selfPlayer.b_finished && UIController_MP.Instance != null)
        {
            UIController_MP.Instance.Game_Lost_Connection();
        }
        else
        {
            Fail(a_fail);
        }
    }

    void OnFailedToConnectToPhoton(DisconnectCause _cause)
    {
        b_reconnectPending = false;
        Fail(a_fail);
    }

    void Fail(Action _a)
    {
        // The callbacks are cleared before the chosen one runs, so each attempt reports at most
        // once.
        a_ok = a_fail = a_notFound = null;
        if (_a != null) _a();
    }
    #endregion

    #region events
    void OnEvent(byte _code, object _content, int _senderID)
    {
        if (m_gc == null) return;

        switch (_code)
        {
            case EV_HELLO:
                if (b_isHost) HostSeat(JsonConvert.DeserializeObject<PlayerState>((string)_content), _senderID);
                break;
            case EV_SRV_JOIN:
                // A refusal ends the join through the failure callback. An accepted seat arrives
                // later through META.
                if (!JsonConvert.DeserializeObject<PUNMessage_SRV_JOIN>((string)_content).b_valid) Fail(a_fail);
                break;
            case EV_META:
                mp.ApplyMeta(JsonConvert.DeserializeObject<List<PlayerState>>((string)_content));
                break;
            case EV_START_REQ:
                if (b_isHost) StartMatch();
                break;
            case EV_SRV_START:
                ReceiveStart((PUNMessage_SRV_START)_content);
                break;
            case EV_PASS_STONE:
                m_gc.gc_surv.ReceivePassStone((PUNMessage_SRV_PASS_STONE)_content);
                break;
            case EV_PASS_BOMB:
                m_gc.gc_surv.ReceivePassBomb((PUNMessage_SRV_PASS_BOMB)_content);
                break;
            case EV_PASS_FLASK:
                m_gc.gc_surv.ReceivePassFlask((PUNMessage_SRV_PASS_FLASK)_content);
                break;
            case EV_SKILL:
                PUNMessage_SKILL _skill = (PUNMessage_SKILL)_content;
                m_gc.gc_skill.ReceiveSkill(_skill.uID, _skill.ID, _skill.lvl, _skill.players);
                break;
            case EV_GHOST:
                byte[] _b = (byte[])_content;
                // The first byte is the sender's seat index, put there by SendGhost, and the rest
                // is GhostData.
                string _uID = mp.GetID(_b[0]);
                byte[] _rest = new byte[_b.Length - 1];
                Array.Copy(_b, 1, _rest, 0, _rest.Length);
                GhostData _data = new GhostData();
                _data.Deserialize(_rest);
                m_gc.gc_ghost.ProcessData(_uID, _data);
                break;
            case EV_FINISH:
                PlayerState _f = JsonConvert.DeserializeObject<PlayerState>((string)_content);
                mp.ReceiveFinish(_f.s_uID, _f.i_place);
                break;
            case EV_VOTE:
                mp.ReceiveVoteRestart((string)_content);
                break;
            case EV_REJOIN_REQ:
                if (b_isHost) HostRejoin((string)_content, _senderID);
                break;
            case EV_SRV_REJOIN:
                ReceiveRejoin(JsonConvert.DeserializeObject<PUNMessage_SRV_REJOIN>((string)_content));
                break;
        }
    }

    /// <summary>
    /// Host: gives a joiner the first free seat (or its old one), or refuses when the room is full or
    /// playing. A public room starts once all four seats are taken.
    /// </summary>
    void HostSeat(PlayerState _p, int _actor)
    {
        PlayerState _old = mp.GetPlayerByID(_p.s_uID);
        int _index = _old != null ? _old.i_index : 0;
        // A returning uID keeps its old seat. A new player gets the lowest free seat from 1 to 4,
        // and only before the match has started.
        if (_old == null && !mp.b_started)
        {
            for (int i = 1; i <= 4 && _index == 0; i++)
            {
                if (!mp.HasPlayerByIndex(i)) _index = i;
            }
        }

        // Index 0 means no seat, and the joiner is told either way. For example, a fifth player
        // gets b_valid false.
        SendTo(_actor, EV_SRV_JOIN, JsonConvert.SerializeObject(new PUNMessage_SRV_JOIN() { i_index = _index, b_valid = _index > 0 }));
        if (_index == 0) return;

        _p.i_index = _index;
        if (_old == null) mp.l_players.Add(_p);
        BroadcastMeta();

        // A public room starts by itself once four players are seated.
        if (b_public && mp.l_players.Count >= 4) StartMatch();
    }

    void HostRejoin(string _uID, int _actor)
    {
        PlayerState _p = mp.GetPlayerByID(_uID);
        // An unknown uID gets back the room state without the players or boards.
        PUNMessage_SRV_REJOIN _msg = new PUNMessage_SRV_REJOIN() { room = mp.room };
        if (_p != null)
        {
            _p.b_disconnected = false;
            d_goneSince.Remove(_uID);
            _msg.l_players = mp.l_players;
            for (int i = 0; i < mp.l_players.Count; i++)
            {
                string _id = mp.l_players[i].s_uID;
                // Every board, AI boards included, is sent as a JSON snapshot taken from the
                // host's ghost writer.
                _msg.l_sync.Add(new GhostIDSync_Serialized() { s_uID = _id, sync = m_gc.gc_ghostWriter.Snapshot(_id).ToString() });
            }
        }
        SendTo(_actor, EV_SRV_REJOIN, JsonConvert.SerializeObject(_msg));
        if (_p != null) BroadcastMeta();
    }

    /// <summary>
    /// Rejoin: takes the host's room state, seats and boards, and goes on with the match.
    /// </summary>
    void ReceiveRejoin(PUNMessage_SRV_REJOIN _msg)
    {
        // A reply that has no seat for this player ends the rejoin as not found.
        if (_msg.l_players.Count == 0 || _msg.l_players.Find(__x => __x.s_uID == SelfUID) == null)
        {
            Fail(a_notFound);
            return;
        }

        mp.s_selfID = SelfUID;
        mp.room = _msg.room;
        mp.ApplyMeta(_msg.l_players);
        m_gc.m_mode = GameMode.Survival;
        m_gc.gc_ghost.Init();
        for (int i = 0; i < _msg.l_sync.Count; i++)
        {
            string _id = _msg.l_sync[i].s_uID;
            GhostSync _s = new GhostSync().Deserialize(_msg.l_sync[i].sync);
            // Boards with no tile map on this client are skipped.
            if (m_gc.gc_tileMap.TileMapOf(_id) != null)
            {
                m_gc.gc_tileMap.TileMapOf(_id).Sync(_s.lvls, _s.ids, _s.bids, _s.belong, m_gc.gc_tileMap.TileInstanceOf(_id));
            }
        }
        m_gc.gc_time.f_time = Time.time - mp.room.f_startTime;
        m_gc.RejoinSurvival();

        // The success callback is taken out before all callbacks are cleared, and then run once.
        Action _ok = a_ok;
        a_ok = a_fail = a_notFound = null;
        if (_ok != null) _ok();
    }
    #endregion

    void Update()
    {
        // host: a player gone from a running match for f_disconnectGrace seconds is out
        if (!b_isHost || d_goneSince.Count == 0 || m_gc == null) return;

        foreach (KeyValuePair<string, float> _pair in d_goneSince)
        {
            // At most one player is handled per frame. The break also ends the loop right after
            // the dictionary changes.
            if (Time.time - _pair.Value < f_disconnectGrace) continue;
            d_goneSince.Remove(_pair.Key);
            // A player gone too long from a running match is finished through SendFinish.
            if (mp.b_started && !mp.b_finished) mp.SendFinish(_pair.Key, false);
            break;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        Instance = this;
        // Events are handled only while the component is enabled, and OnDisable removes the
        // handler.
        PhotonNetwork.OnEventCall += OnEvent;
    }

    void OnDisable()
    {
        PhotonNetwork.OnEventCall -= OnEvent;
    }
}
