/*
 * Chat text plus an optional list of ghost sync entries, written as JSON under keys c and gs.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[Serializable]
public class PUNMessage_MSG
{
    [JsonProperty("c")]
    public string chat;
    [JsonProperty("gs")]
    public List<GhostIDSync_Serialized> host_ghost_syncs;
}
