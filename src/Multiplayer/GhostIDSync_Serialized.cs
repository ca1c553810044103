using System;
using Newtonsoft.Json;

/// <summary>
/// One board snapshot with its owner, in JSON messages (PUNMessage_SRV_REJOIN.l_sync,
/// PUNMessage_MSG.host_ghost_syncs). sync is GhostSync.ToString().
/// </summary>
[Serializable]
public class GhostIDSync_Serialized
{
    [JsonProperty("u")]
    public string s_uID;
    [JsonProperty("s")]
    public string sync;
}
