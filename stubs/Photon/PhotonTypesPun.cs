// Stand-in for Photon PUN classic's data types (outside library): players, rooms, options, enums, streams, views, callbacks interface and Photon.MonoBehaviour/PunBehaviour.
using System;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Imitates PUN's data types for a single local client: players, rooms and their custom properties,
/// stream and message info, and PhotonView. Its RPCs find [PunRPC] methods on the same GameObject
/// by reflection and run them at once, or on the next frame through PhotonNetwork.Later.
/// </summary>
public enum ClientState
{
    Uninitialized, PeerCreated, Queued, Authenticated, JoinedLobby, DisconnectingFromMasterserver,
    ConnectingToGameserver, ConnectedToGameserver, Joining, Joined, Leaving, DisconnectingFromGameserver,
    ConnectingToMasterserver, QueuedComingFromGameserver, Disconnecting, Disconnected, ConnectedToMaster,
    ConnectingToNameServer, ConnectedToNameServer, DisconnectingFromNameServer, Authenticating
}

public enum DisconnectCause
{
    DisconnectByServerUserLimit, ExceptionOnConnect, DisconnectByServerTimeout, DisconnectByServerLogic,
    Exception, InvalidAuthentication, MaxCcuReached, InvalidRegion, SecurityExceptionOnConnect,
    DisconnectByClientTimeout, InternalReceiveException, AuthenticationTicketExpired
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum ReceiverGroup : byte { Others = 0, All = 1, MasterClient = 2 }

public enum EventCaching : byte
{
    DoNotCache = 0, MergeCache = 1, ReplaceCache = 2, RemoveCache = 3, AddToRoomCache = 4, AddToRoomCacheGlobal = 5,
    RemoveFromRoomCache = 6, RemoveFromRoomCacheForActorsLeft = 7
}

public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, au = 5, usw = 6, sa = 7, cae = 8, kr = 9, @in = 10, ru = 11, rue = 12, none = 4 }

public enum PhotonNetworkingMessage
{
    OnConnectedToPhoton, OnLeftRoom, OnMasterClientSwitched, OnPhotonCreateRoomFailed, OnPhotonJoinRoomFailed,
    OnCreatedRoom, OnJoinedLobby, OnDisconnectedFromPhoton, OnConnectionFail, OnFailedToConnectToPhoton,
    OnReceivedRoomListUpdate, OnJoinedRoom, OnPhotonPlayerConnected, OnPhotonPlayerDisconnected, OnPhotonRandomJoinFailed,
    OnConnectedToMaster, OnPhotonCustomRoomPropertiesChanged, OnPhotonPlayerPropertiesChanged
}

public class TypedLobby
{
    public string Name;
    public static readonly TypedLobby Default = new TypedLobby();
    public TypedLobby() { Name = string.Empty; }
}

public class RoomOptions
{
    public bool IsVisible = true;
    public bool IsOpen = true;
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class RaiseEventOptions
{
    public static readonly RaiseEventOptions Default = new RaiseEventOptions();
    public EventCaching CachingOption;
    public int[] TargetActors;
    public ReceiverGroup Receivers;
}

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string NickName;
    public string UserId;
    public readonly bool IsLocal;
    public Hashtable CustomProperties { get; internal set; }

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        IsLocal = isLocal;
        ID = actorID;
        NickName = name;
        CustomProperties = new Hashtable();
    }

    public bool IsMasterClient { get { return PhotonNetwork.room != null && PhotonNetwork.masterClient == this; } }

    /// <summary>
    /// expectedValues and webForward are ignored here, unlike PUN, where the server applies the
    /// change only when the expected values match, and can forward it to web hooks.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null) return;
        Room.Merge(CustomProperties, propertiesToSet);
        if (PhotonNetwork.room != null || PhotonNetwork.offlineMode) {
            Hashtable changed = (Hashtable)propertiesToSet.Clone();
            PhotonNetwork.Later(() => PhotonNetwork.SendMonoMessage(PhotonNetworkingMessage.OnPhotonPlayerPropertiesChanged, new object[] { this, changed }));
        }
    }
}

public class RoomInfo
{
    protected string nameField;
    protected int maxPlayersField;
    protected bool openField = true, visibleField = true;
    protected Hashtable customPropertiesField = new Hashtable();

    public string Name { get { return nameField; } }
    public virtual int PlayerCount { get { return 0; } }
    public int MaxPlayers { get { return maxPlayersField; } set { maxPlayersField = value; } }
    public bool IsOpen { get { return openField; } set { openField = value; } }
    public bool IsVisible { get { return visibleField; } set { visibleField = value; } }
    public Hashtable CustomProperties { get { return customPropertiesField; } }

    public string name { get { return Name; } }
    public int playerCount { get { return PlayerCount; } }
    public int maxPlayers { get { return MaxPlayers; } set { MaxPlayers = value; } }
    public bool open { get { return IsOpen; } set { IsOpen = value; } }
    public bool visible { get { return IsVisible; } set { IsVisible = value; } }
    public Hashtable customProperties { get { return CustomProperties; } }
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> l_players = new List<PhotonPlayer>();
    internal int i_nextActor = 1;

    internal Room(string roomName, RoomOptions options)
    {
        nameField = roomName;
        if (options == null) options = new RoomOptions();
        maxPlayersField = options.MaxPlayers;
        openField = options.IsOpen;
        visibleField = options.IsVisible;
        if (options.CustomRoomProperties != null) Merge(customPropertiesField, options.CustomRoomProperties);
    }

    public override int PlayerCount { get { return l_players.Count; } }

    /// <summary>
    /// webForward is ignored here, while PUN can forward the change to web hooks; the
    /// expectedValues check runs locally, not on a server.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null) return;
        if (expectedValues != null) {
            foreach (KeyValuePair<object, object> kv in expectedValues) {
                if (!Equals(CustomProperties[kv.Key], kv.Value)) return;
            }
        }
        Merge(customPropertiesField, propertiesToSet);
        Hashtable changed = (Hashtable)propertiesToSet.Clone();
        PhotonNetwork.Later(() => PhotonNetwork.SendMonoMessage(PhotonNetworkingMessage.OnPhotonCustomRoomPropertiesChanged, changed));
    }

    internal static void Merge(Hashtable target, Hashtable add)
    {
        foreach (KeyValuePair<object, object> kv in add) {
            if (kv.Value == null) target.Remove(kv.Key); else target[kv.Key] = kv.Value;
        }
    }
}

public class PhotonStream
{
    readonly bool write;
    readonly List<object> l_data;
    int i_read;

    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        l_data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting { get { return write; } }
    public bool isReading { get { return !write; } }
    public int Count { get { return l_data.Count; } }
    public void SendNext(object obj) { if (write) l_data.Add(obj); }
    public object ReceiveNext() { return write || i_read >= l_data.Count ? null : l_data[i_read++]; }
}

public struct PhotonMessageInfo
{
    readonly int timeInt;
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, int timestamp, PhotonView view)
    {
        sender = player;
        timeInt = timestamp;
        photonView = view;
    }

    public double timestamp { get { return (uint)timeInt / 1000.0; } }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public interface IPunCallbacks
{
    void OnConnectedToPhoton();
    void OnLeftRoom();
    void OnMasterClientSwitched(PhotonPlayer newMasterClient);
    void OnPhotonCreateRoomFailed(object[] codeAndMsg);
    void OnPhotonJoinRoomFailed(object[] codeAndMsg);
    void OnCreatedRoom();
    void OnJoinedLobby();
    void OnFailedToConnectToPhoton(DisconnectCause cause);
    void OnConnectionFail(DisconnectCause cause);
    void OnDisconnectedFromPhoton();
    void OnReceivedRoomListUpdate();
    void OnJoinedRoom();
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer);
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer);
    void OnPhotonRandomJoinFailed(object[] codeAndMsg);
    void OnConnectedToMaster();
    void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged);
    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps);
}

// A networked object: here every view belongs to the local player; RPCs run the view's [PunRPC] methods.
public class PhotonView : Photon.MonoBehaviour
{
    static int s_lastViewID;
    int i_viewID;

    public int viewID
    {
        // The first read takes the next number from a process-wide counter, unlike PUN, where a
        // view ID is set in the editor or allocated and the getter only returns it.
        get { if (i_viewID == 0) i_viewID = ++s_lastViewID; return i_viewID; }
        set { i_viewID = value; }
    }

    /// <summary>
    /// Always the local player in this stub, so isMine and IsMine are always true; PUN takes the
    /// owner from the view's owner ID and compares it with the local player.
    /// </summary>
    public PhotonPlayer owner { get { return PhotonNetwork.player; } }
    public int ownerId { get { return owner.ID; } }
    public bool isMine { get { return true; } }
    public bool IsMine { get { return true; } }

    public static PhotonView Get(Component component) { return component.GetComponent<PhotonView>(); }
    public static PhotonView Get(GameObject gameObj) { return gameObj.GetComponent<PhotonView>(); }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        // Buffered targets are not kept here, unlike PUN, which stores them in the room for
        // players who join later; Others and OthersBuffered reach nobody, since no other client
        // exists.
        bool toSelf = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.AllViaServer
            || target == PhotonTargets.AllBufferedViaServer || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient);
        if (!toSelf) return;
        if (target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer || target == PhotonTargets.MasterClient) {
            object[] sent = (object[])PhotonPeer.Transport(parameters);
            PhotonNetwork.Later(() => ExecuteRpc(methodName, sent));
        } else {
            ExecuteRpc(methodName, parameters);
        }
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (targetPlayer == null || !targetPlayer.IsLocal) return;
        object[] sent = (object[])PhotonPeer.Transport(parameters);
        PhotonNetwork.Later(() => ExecuteRpc(methodName, sent));
    }

    void ExecuteRpc(string methodName, object[] parameters)
    {
        if (this == null) return;
        if (parameters == null) parameters = new object[0];
        // The sender is always the local player and the timestamp comes from the local clock,
        // unlike PUN, which reports the real sender and the server's time.
        PhotonMessageInfo info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.ServerTimestamp, this);
        bool found = false;
        foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>()) {
            for (Type t = mb.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), true)) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    object[] args = parameters;
                    if (ps.Length == parameters.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo)) {
                        args = new object[parameters.Length + 1];
                        Array.Copy(parameters, args, parameters.Length);
                        args[parameters.Length] = info;
                    } else if (ps.Length != parameters.Length) continue;
                    found = true;
                    object r = m.Invoke(mb, args);
                    if (r is System.Collections.IEnumerator) mb.StartCoroutine((System.Collections.IEnumerator)r);
                }
            }
        }
        if (!found) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute.");
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return PhotonView.Get(this); } }
    }

    public class PunBehaviour : Photon.MonoBehaviour, IPunCallbacks
    {
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
    }
}
