using System;
using UnityEngine;

/// <summary>
/// The room actions the MP screens call (public match, private room by host or by id, start,
/// leave, rejoin). They run on PUNConnection, which sits on the same object.
/// </summary>
public class PUNConnectionTester : MonoBehaviour
{
    public static PUNConnectionTester Instance { get; private set; }

    PUNConnection m_pun { get { return PUNConnection.Instance; } }

    public void PUN_Public(string _cID, string _sID, Action _onFail)
    {
        m_pun.Connect(PUNConnection.Mode.Public, string.Empty, _cID, _sID, null, _onFail, null);
    }

    public void PUN_PrivateHost(string _cID, string _sID, Action _onFail)
    {
        m_pun.Connect(PUNConnection.Mode.Host, string.Empty, _cID, _sID, null, _onFail, null);
    }

    public void PUN_PrivateJoin(string _roomID, string _cID, string _sID, Action _onFail, Action _onNotFound)
    {
        m_pun.Connect(PUNConnection.Mode.Join, _roomID, _cID, _sID, null, _onFail, _onNotFound);
    }

    // starts a room that is not full: the host fills the empty seats with AI players
    public void PUN_PsuedoStart()
    {
        m_pun.StartMatch();
    }

    public void PUN_Start()
    {
        m_pun.StartMatch();
    }

    public void PUN_Disconnect()
    {
        m_pun.Disconnect();
    }

    public void PUN_DisconnectAndRejoin(string _roomID, Action _ok, Action _fail, Action _roomNotFound)
    {
        m_pun.Connect(PUNConnection.Mode.Rejoin, _roomID, null, null, _ok, _fail, _roomNotFound);
    }

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        Instance = this;
    }
}
