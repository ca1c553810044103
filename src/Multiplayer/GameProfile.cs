using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The game server's design data ("GameProfile" in a response): the characters' and skins'
/// profiles, kept as the server sends them (ClientServerController caches them and can write them
/// out as JSON).
/// </summary>
[Serializable]
public class GameProfile
{
    [JsonProperty("chars")]
    public List<CharProfile> l_charProfile = new List<CharProfile>();
    [JsonProperty("skins")]
    public List<SkinProfile> l_skinProfile = new List<SkinProfile>();

    public void DecodeJson(JObject _profile, PlayerData _target)
    {
        JsonConvert.PopulateObject(_profile.ToString(), this, new JsonSerializerSettings() { ObjectCreationHandling = ObjectCreationHandling.Replace });
    }
}

[Serializable]
public class CharProfile
{
    [JsonProperty("ID")]
    public string ID;
    [JsonProperty("lv")]
    public int i_maxLvl;
}

[Serializable]
public class SkinProfile
{
    [JsonProperty("ID")]
    public string ID;
    [JsonProperty("c")]
    public string s_cID;
}
