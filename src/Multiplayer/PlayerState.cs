using System;
using Newtonsoft.Json;

/// <summary>
/// One seat of a multiplayer match (index 1..4). Sent as JSON in the lobby metadata, in
/// PUNMessage_SRV_REJOIN and kept in ResultData.
/// </summary>
[Serializable]
public class PlayerState
{
    [JsonProperty("u")]
    public string s_uID;
    [JsonProperty("n")]
    public string s_name;
    [JsonProperty("i")]
    public int i_index;
    [JsonProperty("c")]
    public string s_cID;
    [JsonProperty("cl")]
    public int i_cLvl = 1;
    [JsonProperty("s")]
    public string s_sID;
    [JsonProperty("th")]
    public string s_theme;
    [JsonProperty("p")]
    public int i_place;
    [JsonProperty("ai")]
    public bool b_AI;
    [JsonProperty("f")]
    public bool b_finished;
    [JsonProperty("d")]
    public bool b_disconnected;
    [JsonProperty("v")]
    public bool b_votedRestart;
    [JsonProperty("cw")]
    public int i_catwoman_charge;

    // seconds since the last merge (idle rule of GC_Survival); local only
    [JsonIgnore]
    public float f_idleTimer;
}
