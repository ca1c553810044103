/*
 * Rejoin snapshot holding the room state, ghost sync entries and player states. The lists start
 * empty, so Newtonsoft.Json leaves them empty rather than null when a key is missing.
 */
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[Serializable]
public class PUNMessage_SRV_REJOIN
{
	[JsonProperty("r")]
	public RoomState room;
	[JsonProperty("s")]
	public List<GhostIDSync_Serialized> l_sync = new List<GhostIDSync_Serialized>();
	[JsonProperty("p")]
	public List<PlayerState> l_players = new List<PlayerState>();

}
