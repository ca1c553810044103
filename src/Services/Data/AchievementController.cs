using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// An achievement: reach i_req of its counter for i_coin gems and i_mpCoin multiplayer coins.
/// </summary>
[Serializable]
public class AchievementProfile
{
    public string s_key;
    public int i_req;
    public int i_coin;
    public int i_mpCoin;
}

/// <summary>
/// Counts the achievements' progress (kept in PlayerPrefs "ach"), tells when one is reached and
/// pays it out. Those paying multiplayer coins are claimed through the server; claiming takes
/// i_req off the counter, so each can be reached again.
/// </summary>
public class AchievementController
{
    public static Action<string> OnCompletedAchievement;

    /// <summary>Flyers tapped.</summary>
    public static string s_ufo = "a_s15";
    /// <summary>Continues used.</summary>
    public static string s_cont = "a_s16";

    /// <summary>
    /// Display order. a_s1..a_s14: merges into building level 3..16; a_s17: powers used;
    /// a1..a4: multiplayer wins, finished matches, energy refills, doubled rewards; a5..a7: ads
    /// watched.
    /// </summary>
    public static string[] l_order = {
        "a_s1", "a_s2", "a_s3", "a_s4", "a_s5", "a_s6", "a_s7", "a_s8", "a_s9", "a_s10", "a_s11", "a_s12", "a_s13", "a_s14",
        "a_s15", "a_s16", "a_s17", "a1", "a2", "a3", "a4", "a5", "a6", "a7" };

    static List<AchievementProfile> l_profiles = new List<AchievementProfile> {
        new AchievementProfile { s_key = "a_s1", i_req = 20, i_coin = 50 },
        new AchievementProfile { s_key = "a_s2", i_req = 20, i_coin = 80 },
        new AchievementProfile { s_key = "a_s3", i_req = 10, i_coin = 100 },
        new AchievementProfile { s_key = "a_s4", i_req = 10, i_coin = 150 },
        new AchievementProfile { s_key = "a_s5", i_req = 10, i_coin = 200 },
        new AchievementProfile { s_key = "a_s6", i_req = 5, i_coin = 250 },
        new AchievementProfile { s_key = "a_s7", i_req = 5, i_coin = 300 },
        new AchievementProfile { s_key = "a_s8", i_req = 3, i_coin = 400 },
        new AchievementProfile { s_key = "a_s9", i_req = 3, i_coin = 500 },
        new AchievementProfile { s_key = "a_s10", i_req = 1, i_coin = 600 },
        new AchievementProfile { s_key = "a_s11", i_req = 1, i_coin = 800 },
        new AchievementProfile { s_key = "a_s12", i_req = 1, i_coin = 1000 },
        new AchievementProfile { s_key = "a_s13", i_req = 1, i_coin = 1500 },
        new AchievementProfile { s_key = "a_s14", i_req = 1, i_coin = 2000 },
        new AchievementProfile { s_key = "a_s15", i_req = 10, i_coin = 200 },
        new AchievementProfile { s_key = "a_s16", i_req = 5, i_coin = 200 },
        new AchievementProfile { s_key = "a_s17", i_req = 20, i_coin = 200 },
        new AchievementProfile { s_key = "a1", i_req = 10, i_mpCoin = 200 },
        new AchievementProfile { s_key = "a2", i_req = 20, i_mpCoin = 200 },
        new AchievementProfile { s_key = "a3", i_req = 5, i_mpCoin = 100 },
        new AchievementProfile { s_key = "a4", i_req = 5, i_mpCoin = 100 },
        new AchievementProfile { s_key = "a5", i_req = 10, i_mpCoin = 100 },
        new AchievementProfile { s_key = "a6", i_req = 100, i_mpCoin = 500 },
        new AchievementProfile { s_key = "a7", i_req = 1000, i_mpCoin = 3000 },
    };

    static AchievementController _Instance;
    public static AchievementController Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = new AchievementController();
            return _Instance;
        }
    }

    public Dictionary<string, AchievementProfile> d_profiles = l_profiles.ToDictionary(__p => __p.s_key);
    Dictionary<string, int> d_current;
    bool b_inited;

    AchievementController()
    {
        d_current = JsonConvert.DeserializeObject<Dictionary<string, int>>(PlayerPrefs.GetString("ach", "{}"));
    }

    /// <summary>
    /// Starts counting merges and powers used in single player.
    /// </summary>
    public void Init()
    {
        if (b_inited)
            return;
        b_inited = true;
        Debug.Log("Achievements - counting, " + d_current.Count + " counters saved");
        TileViewController.OnMerge += (_t, _lvl, _b) => {
            if (GameController.Instance.m_mode != GameMode.Survival && _lvl >= 3 && _lvl <= 16)
                Add("a_s" + (_lvl - 2), 1);
        };
        GC.GC_Power.OnUsedPower += (_type) => {
            if (GameController.Instance.m_mode != GameMode.Survival)
                Add("a_s17", 1);
        };
    }

    public void Save()
    {
        PlayerPrefs.SetString("ach", JsonConvert.SerializeObject(d_current));
    }

    public AchievementProfile GetProfile(string _key)
    {
        AchievementProfile p;
        d_profiles.TryGetValue(_key, out p);
        return p;
    }

    public int GetCurrent(string _key)
    {
        int i;
        d_current.TryGetValue(_key, out i);
        return i;
    }

    /// <summary>
    /// Adds to the counter; raises OnCompletedAchievement when it reaches the requirement.
    /// _save writes the counters at once.
    /// </summary>
    public void Add(string _key, int _n, bool _save = false)
    {
        bool before = HasCompleted(_key);
        d_current[_key] = GetCurrent(_key) + _n;
        if (!before && HasCompleted(_key) && OnCompletedAchievement != null)
            OnCompletedAchievement(_key);
        if (_save)
            Save();
    }

    /// <summary>
    /// A rewarded or interstitial ad was watched in single player.
    /// </summary>
    public void WatchedAdsForSP()
    {
        PlayerData.Instance.i_watchedAds++;
        Add("a5", 1);
        Add("a6", 1);
        Add("a7", 1, true);
        ClientServerController.Instance.WatchAdSingle();
    }

    public bool HasCompleted(string _key)
    {
        AchievementProfile p = GetProfile(_key);
        return p != null && GetCurrent(_key) >= p.i_req;
    }

    /// <summary>
    /// Any achievement reached and not claimed yet.
    /// </summary>
    public bool b_available
    {
        get { return Array.Exists(l_order, HasCompleted); }
    }

    /// <summary>
    /// Multiplayer coins are kept by the server, so those achievements are claimed there.
    /// </summary>
    public bool RequiresConnection(string _key)
    {
        return GetProfile(_key).i_mpCoin > 0;
    }

    /// <summary>
    /// The gems the player will have after claiming (sent with the server claim).
    /// </summary>
    public int GetExpectedGemsAfter(string _key)
    {
        return PlayerData.Instance.i_coins + GetProfile(_key).i_coin;
    }

    /// <summary>
    /// Pays the reward (with _localOnly only the gems: the server paid the multiplayer coins) and
    /// takes the requirement off the counter.
    /// </summary>
    public void GetRewardAndReset(string _key, bool _localOnly)
    {
        AchievementProfile p = GetProfile(_key);
        PlayerData.Instance.i_coins += p.i_coin;
        if (!_localOnly)
            PlayerData.Instance.i_mpCoins += p.i_mpCoin;
        d_current[_key] = GetCurrent(_key) - p.i_req;
        PlayerData.SaveAndWrite();
    }

    public void GetLocalRewardOnly(string _key)
    {
        GetRewardAndReset(_key, true);
    }
}
