/*
 * Declares a base networking component whose find, host, join, send, relay, open and disconnect
 * methods are virtual with empty bodies, so each does nothing unless a subclass overrides it. Each
 * of these methods takes an Action callback for its result. Init stores the four event delegates
 * that an override can raise when a message arrives, when a client connects or disconnects, or
 * when the server connection is lost.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class ConnectionAdaptor : MonoBehaviour
{
  public Action<string, string> OnReceive;
  public Action<string> OnClientConnected;
  public Action<string> OnClientDisconnected;
  public Action<string> OnDisconnectedFromServer;
  public bool b_isHost;
  public bool b_isDiscoverable;

  public bool b_isPrivate;
  public string s_privateRoomID;

  /// <summary>
  /// Each assignment replaces any delegate already held rather than adding to it, and passing null
  /// clears that event.
  /// </summary>
  public void Init(Action<string, string> receive, Action<string> clientConnected, Action<string> clientDisconnected, Action<string> serverDisconnected)
  {
    OnReceive = receive;
    OnClientConnected = clientConnected;
    OnClientDisconnected = clientDisconnected;
    OnDisconnectedFromServer = serverDisconnected;
  }

  public virtual void Find(Action<bool, List<string>> _a_serverIDs)
  {

  }

  public virtual void Host(Action<bool> _a)
  {

  }

  public virtual void HostPrivate(Action<bool, string> _a)
  {

  }

  public virtual void Join(string _serverID, Action<bool> _a_joined)
  {
  }

  public virtual void JoinPrivate(string _serverID, Action<bool> _a_joined)
  {
  }

  public virtual void Send(string _s, Action<bool> _a)
  {

  }

  public virtual void SendTo(string _s, string _to, Action<bool> _a)
  {
  }

  public virtual void Relay(string _s, string _from, Action<bool> _a)
  {

  }

  public virtual void SetOpen(bool _b)
  {
  }

  public virtual void Disconnect()
  {

  }

  public virtual void DisconnectClient(string _ID)
  {
  }

  /*
   * 
   * TESTING
   * 
   */
  [ContextMenu("Debug")]
  void d_debug()
  {
  }
}
