/*
 * Declares networking enums with fixed numeric values, plus two interfaces: one for components
 * that exchange state through a PhotonStream, and one for a pool that creates and removes objects
 * by prefab id. The explicit numbers set each member's value, including gaps such as 0 then 10 in
 * EncryptionMode and no 1 in LobbyType. Renumbering a member changes what any stored or
 * transmitted value means.
 */
using UnityEngine;

public enum AuthModeOption
{
    Auth = 0,
    AuthOnce = 1,
    AuthOnceWss = 2,
}

public enum ConnectionState
{
    Disconnected = 0,
    Connecting = 1,
    Connected = 2,
    Disconnecting = 3,
    InitializingApplication = 4,
}

public enum EncryptionMode
{
    PayloadEncryption = 0,
    DatagramEncryption = 10,
}

public enum JoinMode : byte
{
    Default = 0,
    CreateIfNotExists = 1,
    JoinOrRejoin = 2,
    RejoinOnly = 3,
}

/// <summary>
/// Internal, so only code in this assembly can use it.
/// </summary>
internal enum JoinType
{
    CreateRoom = 0,
    JoinRoom = 1,
    JoinRandomRoom = 2,
    JoinOrCreateRoom = 3,
}

public enum LobbyType : byte
{
    Default = 0,
    SqlLobby = 2,
    AsyncRandomLobby = 3,
}

public enum OnSerializeRigidBody
{
    OnlyVelocity = 0,
    OnlyAngularVelocity = 1,
    All = 2,
}

public enum OnSerializeTransform
{
    OnlyPosition = 0,
    OnlyRotation = 1,
    OnlyScale = 2,
    PositionAndRotation = 3,
    All = 4,
}

public enum OwnershipOption
{
    Fixed = 0,
    Takeover = 1,
    Request = 2,
}

public interface IPunObservable
{
    /// <summary>
    /// Receives the stream for this update and the message info that goes with it.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public interface IPunPrefabPool
{
    /// <summary>
    /// Returns the created object placed at the given position and rotation; Destroy is the
    /// matching call for objects this pool handed out.
    /// </summary>
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

    void Destroy(GameObject gameObject);
}
