using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The game server's user record ("User" in a response) and how it is written into PlayerData:
/// MP coins, gems, name, MP level and exp, the last character, the owned characters (level, exp,
/// energy, skins) and the user's sales ("so": type -> id -> {iap, st, et, m}, kept as sale
/// "id_type"). A full reset (after login) replaces the characters; otherwise only the keys sent
/// are applied.
/// </summary>
[Serializable]
public class PlayerData_Remote
{
    [JsonProperty("c")]
    public int i_mpCoins;
    [JsonProperty("chars")]
    public Dictionary<string, CharData_Remote> d_chars = new Dictionary<string, CharData_Remote>();
    [JsonProperty("exp")]
    public int i_exp;
    [JsonProperty("g")]
    public int i_coins;
    [JsonProperty("gp")]
    public bool b_google;
    [JsonProperty("iOS")]
    public bool b_ios;
    [JsonProperty("lastC")]
    public string s_lastChar;
    [JsonProperty("lv")]
    public int i_lvl;
    [JsonProperty("n")]
    public string s_name;

    public void DecodeJson(JObject _user, PlayerData _target, bool _fullReset)
    {
        JsonConvert.PopulateObject(_user.ToString(), this, new JsonSerializerSettings() { ObjectCreationHandling = ObjectCreationHandling.Replace });

        if (_user["c"] != null) _target.i_mpCoins = i_mpCoins;
        if (_user["g"] != null) _target.i_coins = i_coins;
        if (_user["n"] != null) _target.s_name = s_name;
        if (_user["lv"] != null) _target.i_mpLv = i_lvl;
        if (_user["exp"] != null) _target.f_mpExp = i_exp;
        if (_user["lastC"] != null) _target.s_cID = s_lastChar;

        if (_fullReset) _target.l_charData.Clear();
        if (_user["chars"] is JObject _chars)
        {
            foreach (KeyValuePair<string, JToken> _pair in _chars)
            {
                CharData_Remote _r = d_chars[_pair.Key];
                JObject _j = _pair.Value as JObject;
                CharData _d = _target.GetCharData(_pair.Key);
                if (_d == null)
                {
                    _d = new CharData() { ID = _pair.Key, d_energyRefresh = -1 };
                    _target.l_charData.Add(_d);
                }
                _d.b_locked = false;
                if (_j["lv"] != null) _d.i_lvl = _r.i_lvl;
                if (_j["exp"] != null) _d.f_exp = _r.i_exp;
                if (_j["e"] != null) _d.i_energyLeft = _r.i_energy;
                if (_j["skins"] != null) _d.l_csIDs = new List<string>(_r.l_sIDs);
                if (_j["s"] != null && _pair.Key == _target.s_cID) _target.s_csID = _r.s_sID;
            }
        }

        if (_user["so"] is JObject _so)
        {
            foreach (KeyValuePair<string, JToken> _type in _so)
            {
                foreach (KeyValuePair<string, JToken> _sale in (JObject)_type.Value)
                {
                    _target.AddSaleData(new SaleData()
                    {
                        ID = _sale.Key + "_" + _type.Key,
                        type = SaleType.Discount,
                        s_IAP = (string)_sale.Value["iap"],
                        d_startTime = (double)_sale.Value["st"] / 1000.0,
                        d_endTime = (double)_sale.Value["et"] / 1000.0,
                        f_discount_off_percent = (float)_sale.Value["m"] * 100f,
                    });
                }
            }
        }
    }
}

/// <summary>
/// One owned character in the server's user record.
/// </summary>
[Serializable]
public class CharData_Remote
{
    [JsonProperty("e")]
    public int i_energy;
    [JsonProperty("exp")]
    public int i_exp;
    [JsonProperty("lv")]
    public int i_lvl;
    [JsonProperty("s")]
    public string s_sID;
    [JsonProperty("skins")]
    public List<string> l_sIDs = new List<string>();
}
