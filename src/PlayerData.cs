/*
 * Holds the player's whole saved profile as one object that JSON.NET serializes, reached through
 * the static Instance that PlayerDataController owns; the static Save and Write helpers send
 * persistence back through that controller. Highest levels are kept per theme in l_theme,
 * character progress in l_charData and ad counts in l_adCount, while "seen building" flags live in
 * PlayerPrefs behind a static per-theme cache. Most mutators change memory only, so callers must
 * Save (serialize into PlayerPrefs) and Write (flush) themselves; SetCurrentHighestLevel is the
 * exception and calls Save. Validate runs after every load to fill defaults and drop sale lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixnonia;
using Newtonsoft.Json;



[System.Serializable]
public class PlayerData
{
    public static System.Action OnNewHighestLevel;
    public static System.Action OnNewHighestScore;
    /// <summary>
    /// Marked NonSerialized so it is not stored. While false, raising I_hScore fires no event, so
    /// score values written during deserialization stay silent; Init sets it only after the data is
    /// in place.
    /// </summary>
    [System.NonSerialized] public bool FinishInit;
    
    
    /// <summary>
    /// Backing field for I_hScore. JSON.NET ignores private fields without JsonProperty, so the
    /// score is stored through the public property.
    /// </summary>
    [SerializeField] private int i_hScore;

    
    public bool b_allTheme;
    public bool b_showedTutorial;
    public bool b_ufoOnce;
    public bool b_playedOnce;
    
    public double d_dailyReward;
    public double d_dailyUfoTime;
    
    public int i_completedGames;
    public int i_completedGamesThisVersion;
    public int i_watchedAds;
    
    public double d_creationTime;
    public bool b_askedRating;
    public double d_askForRatingTime;
    public bool b_ratingLater;
    
    public int i_surv_rm_stone;
    public int i_surv_rm_building;
    
    public bool b_pendingTheme;
    
    public BuildShopCellData[] cellDatas_BuildShop;
    public double d_doubleCoin;
    
    public int seed_free;
    public int pos_free;
    public int seed_free_type;
    public int pos_free_type;
    
    public int seed_AD;
    public int pos_AD;
    public int seed_AD_type;
    public int pos_AD_type;
    
    /// <summary>
    /// These short JsonProperty keys are the names in the stored JSON; a C# field can be renamed
    /// freely, but changing a key string leaves existing saves' values unread.
    /// </summary>
    [JsonProperty("iuc")] public int   i_ufo_clicked;
    [JsonProperty("icu")] public int   i_cont_used;
    [JsonProperty("fgt")] public float f_game_time;
    
    [JsonProperty("ih")]  public int   i_headstart;
    [JsonProperty("ihb")] public int   i_headstart_b;
    [JsonProperty("ihd")] public int   i_headstart_dc;
    [JsonProperty("iiu")] public int   i_item_used;
    
    [JsonProperty("brb1")]   public bool b_rec_bundle1;
    [JsonProperty("brb1eh")] public bool b_rec_bundle1_else_headstart;
    [JsonProperty("brb1ed")] public bool b_rec_bundle1_else_doublegem;
    [JsonProperty("brb2")]   public bool b_rec_bundle2;
    [JsonProperty("brb3")]   public bool b_rec_bundle3;
    [JsonProperty("brfi2")]  public bool b_rec_freeItemTwoTimes;
    [JsonProperty("brfi5")]  public bool b_rec_freeItemFiveTimes;
    [JsonProperty("brfi2u")]  public bool b_rec_freeItemTwoTimesUpgrade;
    
    [JsonProperty("bb1")]  public bool b_bundle1;
    [JsonProperty("bb2")]  public bool b_bundle2;
    [JsonProperty("bb3")]  public bool b_bundle3;
    [JsonProperty("bhb")]  public bool b_headstartBuilding;
    [JsonProperty("bdg")]  public bool b_doubleGem;
    [JsonProperty("bfi2")]  public bool b_freeItemTwoTimes;
    [JsonProperty("bfi5")]  public bool b_freeItemFiveTimes;
    [JsonProperty("bd3")]  public bool b_tripleDaily;
    
    [JsonProperty("drb1e")]   public double d_rec_bundle1_else;
    [JsonProperty("removeads")]   public bool b_remove_ads;
    
    [JsonProperty("drb2b3")]   public double d_rec_bundle2_bundle3;
    
    
    [JsonProperty("bbiap")]   public bool b_boughtIAP;
    [JsonProperty("bjbiap")]   public bool b_justBoughtIAP;
    
    public int i_mpCoins;
    public float f_mpExp;
    public double d_firstWin;
    public string s_hash;
    /// <summary>
    /// 17 is only the initial capacity and the list starts empty; Validate fills 17 zeros when it
    /// finds it empty.
    /// </summary>
    public List<int> l_mergedBuildings = new List<int>(17);
    /// <summary>
    /// Starting balance for a fresh profile; a loaded save overwrites it.
    /// </summary>
    public int i_coins = 2000;
    /// <summary>
    /// Obsolete with error set, so any reference fails to compile; per-theme levels come from
    /// GetCurrentHighestLevel.
    /// </summary>
    [System.Obsolete("use GetCurrentHighestLevel", true)]
    public int i_hLevel = 2;
    public List<ThemeData> l_theme = new List<ThemeData>();
    public bool b_notif = true;
    public bool b_music = true;
    public bool b_sfx = true;
    public string s_lang = string.Empty;
    public string s_version = string.Empty;
    /// <summary>
    /// Default replaces this with a platform-specific value.
    /// </summary>
    public float f_sen = 0.3f;
    public string s_theme = "US";
    public bool b_multiTheme = true;
    public List<string> l_purchasedThemes = new List<string>();
    [JsonProperty("new")] public bool b_new_player_free = true;
    public string s_name = string.Empty;
    public int i_mpLv = 1;
    public string s_cID = string.Empty;
    public string s_csID = string.Empty;
    public List<CharData> l_charData = new List<CharData>();
    public List<AdData> l_adCount = new List<AdData>();
    public List<SaleData> l_globalSales = new List<SaleData>();
    public List<SaleData> l_sales = new List<SaleData>();

    /// <summary>
    /// The setter only ever raises the value: with 500 stored, setting 300 keeps 500, and setting
    /// 700 stores 700 and, once FinishInit is true, fires OnNewHighestScore through Utils.Callback.
    /// </summary>
    public int I_hScore {
        get {
            return i_hScore;
        }
        set {
            if (i_hScore < value) {
                i_hScore = value;
                if (FinishInit) {
                    Utils.Callback(OnNewHighestScore);
                }
            }
        }
    }

    /// <summary>
    /// Never earlier than the creation time: with d_creationTime 1000 and d_rec_bundle1_else still
    /// 0 it returns 1000; with 1500 stored it returns 1500.
    /// </summary>
    public double d_rec_bundle1_else_real {
        get {
            if (d_creationTime > d_rec_bundle1_else) return d_creationTime;
            return d_rec_bundle1_else;
        }
    }
    public double d_rec_bundle2_bundle3_real {
        get {
            if (d_creationTime > d_rec_bundle2_bundle3) return d_creationTime;
            return d_rec_bundle2_bundle3;
        }
    }
    
    
    /// <summary>
    /// Resolves through the controller on every access, so it throws before
    /// PlayerDataController.Awake has set Instance and returns null until Init has assigned data.
    /// </summary>
    public static PlayerData Instance {
        get {
            return PlayerDataController.Instance.data;
        }
    }

    /// <summary>
    /// When true, Save, SaveAndWrite and Write all return without touching storage.
    /// </summary>
    public static bool d_disableSave;
    
    public static void Save() {
        if(d_disableSave) return;
        PlayerDataController.Instance.Save();
    }
    /// <summary>
    /// Save comes before WriteToDisk so the flush includes the freshly serialized profile.
    /// </summary>
    public static void SaveAndWrite() {
        if(d_disableSave) return;
        PlayerDataController.Instance.Save();
        PlayerDataController.Instance.WriteToDisk();
    }
    public static void Write() {
        if(d_disableSave) return;
        PlayerDataController.Instance.WriteToDisk();
    }
    
    /// <summary>
    /// Builds a fresh profile. The name is the device model cut to 16 characters, so a 20-character
    /// model keeps its first 16. b_pendingTheme is set so Validate does not auto-unlock "US".
    /// UnlockChar reads GameSettings.Instance, which must already exist.
    /// </summary>
    public static PlayerData Default() {
        PlayerData p = new PlayerData();
        if(Application.platform == RuntimePlatform.Android) p.f_sen          = 0.35f;
        else p.f_sen          = 0.3f;
        p.i_mpLv        = 1;
        p.f_mpExp       = 30f;
        p.s_version      = PlatformSettings.currentPlatform.version;
        p.s_name = SystemInfo.deviceModel.Substring(0, Mathf.Min(16, SystemInfo.deviceModel.Length));
        p.UnlockChar(Chars.wolverine);
        p.b_pendingTheme = true;
        return p;
    }
    
    /// <summary>
    /// Cache of seen flags keyed by building level. It holds one theme at a time, and both
    /// HasSeenBuilding and SetSeenBuilding clear it when called with another theme.
    /// </summary>
    public static Dictionary<int, bool> d_seenBuilding = new Dictionary<int, bool>();
    public static string s_seenBuiding_theme = string.Empty;
    
    /// <summary>
    /// Checks levels 3 to GameSettings.i_levels and counts only those at or below the theme's
    /// highest level, so buildings not yet reached never count as unseen.
    /// </summary>
    public static bool AnyUnseenBuilding(string _theme) {
        for(int i = 3; i <= GameSettings.Instance.i_levels; i++) {
            if (!HasSeenBuilding(i, _theme) && i <= Instance.GetCurrentHighestLevel(_theme)) return true;
        }
        return false;
    }
    /// <summary>
    /// Levels 1 and 2 always count as seen. The PlayerPrefs key is "seen_" plus the level plus
    /// "_"+theme with "_US" removed: theme "US" at level 5 reads "seen_5", theme "JP" reads
    /// "seen_5_JP". A false result is cached too, so a key written outside SetSeenBuilding is not
    /// noticed until the cache is cleared.
    /// </summary>
    public static bool HasSeenBuilding(int _i, string _theme) {
        if (_theme != s_seenBuiding_theme) {
            d_seenBuilding.Clear();
            s_seenBuiding_theme = _theme;
        }
        if (_i <= 2) return true;
        if (d_seenBuilding.ContainsKey(_i)) {
            return d_seenBuilding[_i];
        }
        string a = "_" + _theme;
        a = a.Replace("_US", string.Empty);
        d_seenBuilding[_i] = PlayerPrefs.HasKey("seen_" + _i + a);
        return d_seenBuilding[_i];
    }
    /// <summary>
    /// Writes the same key ResetGallery deletes and updates the cache, then raises OnSeenBuilding;
    /// PlayerPrefs is not flushed here.
    /// </summary>
    public static void SetSeenBuilding(int _i, string _theme) {
        if (_theme != s_seenBuiding_theme) {
            d_seenBuilding.Clear();
            s_seenBuiding_theme = _theme;
        }
        string a = "_" + _theme;
        a = a.Replace("_US", string.Empty);
        PlayerPrefs.SetInt("seen_" + _i + a, 1);
        d_seenBuilding[_i] = true;
        if(PlayerDataController.OnSeenBuilding != null) PlayerDataController.OnSeenBuilding(_i);
    }
    bool _quality;
    bool _quality_cached;
    /// <summary>
    /// On first read with no stored "quality" key, it picks 1 only when graphics memory is at least
    /// 1024 MB, CPU frequency at least 2300 MHz and more than 4 render targets are supported,
    /// otherwise 0, and stores that choice. After that the value is cached on this object. The
    /// setter stores, caches and raises OnQualityChanged.
    /// </summary>
    public bool b_quality {
        get {
            if(!_quality_cached) {
                if (!PlayerPrefs.HasKey("quality")) {
                    if (SystemInfo.graphicsMemorySize >= 1024 && SystemInfo.processorFrequency >= 2300 && SystemInfo.supportedRenderTargetCount > 4) {
                        PlayerPrefs.SetInt("quality", 1);
                    } else {
                        PlayerPrefs.SetInt("quality", 0);
                    }
                }
                _quality = PlayerPrefs.GetInt("quality", 0) == 1;
                _quality_cached = true;
            }
            return _quality;
        }
        set {
            Debug.Log("quality: " + value);
            PlayerPrefs.SetInt("quality", value ? 1 : 0);
             _quality = value;
             _quality_cached = true;
             if(PlayerDataController.OnQualityChanged != null) PlayerDataController.OnQualityChanged(value);
        }
    }
    
    
    /// <summary>
    /// Linear search by key; a theme with no entry reports 2, the same floor SetCurrentHighestLevel
    /// uses for its event check.
    /// </summary>
    public int GetCurrentHighestLevel(string _theme) {
        for(int i = 0; i < l_theme.Count; i ++) {
            if (l_theme[i].s_key == _theme) return l_theme[i].i_hLevel;
        }
        return 2;
    }
    
    /// <summary>
    /// Creates the theme entry if it is missing and always writes _i, so the level can also go
    /// down: with 5 stored, 4 becomes the new value with no event, while 6 fires OnNewHighestLevel
    /// after Save. Values of 2 or less never fire.
    /// </summary>
    public void SetCurrentHighestLevel(int _i, string _theme) {
        ThemeData t = l_theme.Find((__x => __x.s_key == _theme));
        if (t == null) {
            t = new ThemeData {s_key = _theme};
            l_theme.Add(t);
        }

        bool new_highest = false;
        if (_i > 2 && _i > t.i_hLevel) new_highest = true;
        
        t.i_hLevel = _i;
        Save();
        if(new_highest) {
            Utils.Callback(OnNewHighestLevel);
        }
    }
    
    /// <summary>
    /// No duplicate check: a second call adds the theme again, which IsThemeUnlocked tolerates
    /// since it only uses Contains.
    /// </summary>
    public void UnlockTheme(string _theme) {
        l_purchasedThemes.Add(_theme);
    }
    /// <summary>
    /// b_allTheme, set by UnlockBundle3, unlocks every theme regardless of the list.
    /// </summary>
    public bool IsThemeUnlocked(string _theme) {
        return b_allTheme|| l_purchasedThemes.Contains(_theme);
    }

    
    /// <summary>
    /// AddExp clamps experience to the current threshold, so f_mpExp can reach it but not pass it.
    /// </summary>
    public bool CanLvlUp() {
        return i_mpLv < GameSettings.Instance.GetMaxMPLvl() && f_mpExp >= GameSettings.Instance.GetMPExpForLvlUp(i_mpLv);
    }

    /// <summary>
    /// Checks only the level cap, not experience; callers gate it with CanLvlUp. Surplus experience
    /// is lost because the counter restarts at 0.
    /// </summary>
    public void LvlUp() {
        if (i_mpLv >= GameSettings.Instance.GetMaxMPLvl()) {
            Debug.LogError("Already at max lvl");
            return;
        }
        i_mpLv ++;
        f_mpExp = 0;
        if(PlayerDataController.OnMPLvlUp != null) PlayerDataController.OnMPLvlUp(i_mpLv);
    }
    /// <summary>
    /// Clamped to 0 through the current level's threshold: at threshold 100, 90 plus 25 gives 100;
    /// a negative amount cannot go below 0.
    /// </summary>
    public void AddExp(float _e) {
        f_mpExp += _e;
        f_mpExp = Mathf.Clamp(f_mpExp, 0f, GameSettings.Instance.GetMPExpForLvlUp(i_mpLv));
    }

    /// <summary>
    /// Also used on an owned character, which it resets to level 1, 0 experience and full energy.
    /// The default skin ID swaps every 'c' in the ID for 's' and appends "_1", so "c3" gets "s3_1";
    /// repeated calls add that skin ID again.
    /// </summary>
    public void UnlockChar(string _ID) {
        CharData d = l_charData.Find((__c => __c.ID == _ID));
        if (d == null) {
            d = new CharData {ID = _ID};
            l_charData.Add(d);
        }

        d.b_locked = false;
        d.i_lvl = 1;
        d.f_exp = 0;
        d.i_energyLeft = GameSettings.Instance.GetMaxCharEnergy();
        d.d_energyRefresh = -1;

        d.b_readyEnergyFullNotified = false;
        d.l_csIDs.Add( _ID.Replace('c', 's') + "_1");
    }
    /// <summary>
    /// Requires the character to be owned already; the skin ID is appended with no duplicate check.
    /// </summary>
    public void UnlockCharSkin(string _ID, string _sID) {
        CharData d = l_charData.Find((__c => __c.ID == _ID));
        if (d == null) {
            Debug.LogError("Cannot unlock skin before owning char");
            return;
        }
        d.l_csIDs.Add( _sID);
    }

    /// <summary>
    /// False when the character is missing, already at its cap, or below the experience needed for
    /// its current level.
    /// </summary>
    public bool CanLvlUpChar(string _ID) {
        CharData d = l_charData.Find((__c => __c.ID == _ID));
        if (d == null) {
            Debug.LogError("Cannot lvl up char before owning char");
            return false;
        }

        if (d.i_lvl >= GameSettings.Instance.GetCharMaxLvl(_ID)) return false;
        
        if (d.f_exp < GameSettings.Instance.GetCharExpForLvlUp(_ID, d.i_lvl)) return false;
        
        return true;
    }
    /// <summary>
    /// Checks the level cap but not experience, so callers use CanLvlUpChar first; experience
    /// restarts at 0.
    /// </summary>
    public void LvlUpChar(string _ID) {
        CharData d = l_charData.Find((__c => __c.ID == _ID));
        if (d == null) {
            Debug.LogError("Cannot lvl up char before owning char");
            return;
        }

        if (d.i_lvl >= GameSettings.Instance.GetCharMaxLvl(_ID)) {
            Debug.LogError("Char already at max lvl");
            return;
        }
        d.i_lvl ++;
        d.f_exp = 0;
    }
    /// <summary>
    /// Refills every owned character through the ID overload, which looks each one up again.
    /// </summary>
    public void FullyRefillCharEnergy() {
        for(int i = 0; i < l_charData.Count; i ++) {
            FullyRefillCharEnergy(l_charData[i].ID);
        }
    }
    public void FullyRefillCharEnergy(string _ID) {
        CharData d = l_charData.Find((__c => __c.ID == _ID));
        if (d == null) {
            Debug.LogError("Cannot lvl up char before owning char");
            return;
        }
        d.d_energyRefresh = -1;
        d.b_readyEnergyFullNotified = false;
        d.i_energyLeft = GameSettings.Instance.GetMaxCharEnergy();
    }

    /// <summary>
    /// A character with no entry counts as locked.
    /// </summary>
    public bool IsCharLocked(string _ID) {
        CharData d = l_charData.Find((__c => __c.ID == _ID));
        return d == null || d.b_locked;
    }
    /// <summary>
    /// The default skin from GameUtils.DefaultSkin is always reported unlocked, even for a
    /// character with no entry.
    /// </summary>
    public bool IsCharSkinLocked(string _ID, string _sID) {
        if (GameUtils.DefaultSkin(_ID) == _sID) return false;
        CharData d = l_charData.Find((__c => __c.ID == _ID));
        return d == null || !d.l_csIDs.Contains(_sID);
    }

    public CharData GetCharData(string _ID) {
        return l_charData.Find((__c => __c.ID == _ID));
    }
    
    /// <summary>
    /// Experience is clamped to the current level's threshold, and OnCharReadyLvlUp fires only on
    /// the add that reaches it from below: with threshold 50, 40 plus 20 gives 50 and fires; a
    /// later add stays at 50 and does not fire again.
    /// </summary>
    public void AddCharExp(string _ID, float _e) {
        CharData d = l_charData.Find((__c => __c.ID == _ID));
        if (d == null) {
            Debug.LogError("Cannot lvl up char before owning char");
            return;
        }
        
        float before = d.f_exp;
        d.f_exp += _e;
        d.f_exp = Mathf.Clamp(d.f_exp, 0f, GameSettings.Instance.GetCharExpForLvlUp(_ID, d.i_lvl));

        if (d.f_exp == GameSettings.Instance.GetCharExpForLvlUp(_ID, d.i_lvl) && before < GameSettings.Instance.GetCharExpForLvlUp(_ID, d.i_lvl)) {
            if(PlayerDataController.OnCharReadyLvlUp != null) PlayerDataController.OnCharReadyLvlUp(_ID, d.i_lvl);
        }
        
    } 
    
    public void AddMPCoins(int _i) {
        i_mpCoins += _i;
    }
    
    /// <summary>
    /// Applies a result's ad rewards: character experience through AddCharExp, then coins.
    /// </summary>
    public void FinishSurvAd(string _ID, ResultData _data) {
        AddCharExp(_ID, _data.f_charExp_gain_ad);
        AddMPCoins(_data.i_coin_gain_ad);
    }

    /// <summary>
    /// An ID with no entry counts as 0.
    /// </summary>
    public int GetCurrentAdCount(string _ID) {
        AdData d = l_adCount.Find((__x => __x.s_ID == _ID));
        if (d == null) {
            return 0;
        }
        return d.i_count;
    }
    /// <summary>
    /// Creates the entry on first use and replaces the count rather than adding to it.
    /// </summary>
    public void UpdateAdCount(string _ID, int _count) {
        AdData d = l_adCount.Find((__x => __x.s_ID == _ID));
        if (d == null) {
            d = new AdData{ s_ID = _ID, i_count = 0};
            l_adCount.Add(d);
        }
        d.i_count = _count;
    }

    /// <summary>
    /// Repairs a loaded or default profile. A missing or locked starter character resets MP level,
    /// experience and name and unlocks it. An empty merge list is rebuilt as 17 zeros. Sale lists
    /// are dropped on every load. "US" is unlocked only when no theme is pending and none is owned.
    /// </summary>
    public void Validate() {
        if (IsCharLocked(Chars.wolverine)) {
            i_mpLv = 1;
            f_mpExp = 0;
            s_name = SystemInfo.deviceModel.Substring(0, Mathf.Min(16, SystemInfo.deviceModel.Length));
            UnlockChar(Chars.wolverine);    
        }
        
        if (l_mergedBuildings.Count == 0) {
            l_mergedBuildings = new List<int>();
            for (int i = 0; i < 17; i++) {
                l_mergedBuildings.Add(0);
            }
        }
        
        l_sales.Clear();
        l_globalSales.Clear();

        if (!b_pendingTheme && l_purchasedThemes.Count == 0) {
            UnlockTheme("US");
        }

        // A seed of 0 means "unset": each gets a value from 1 to 255 (int Random.Range excludes
        // its maximum), and its position restarts at 0.
        if (seed_free == 0) {
            seed_free = UnityEngine.Random.Range(1, 256);
            pos_free = 0;
        }
        if (seed_AD == 0) {
            seed_AD = UnityEngine.Random.Range(1, 256);
            pos_AD = 0;
        }
        
        if (seed_free_type == 0) {
            seed_free_type = UnityEngine.Random.Range(1, 256);
            pos_free_type = 0;
        }
        if (seed_AD_type == 0) {
            seed_AD_type = UnityEngine.Random.Range(1, 256);
            pos_AD_type = 0;
        }
    }
    
    /// <summary>
    /// Any entry with the same ID is removed before appending, so each ID appears at most once and
    /// the newest copy sits last.
    /// </summary>
    public void AddGlobalSaleData(SaleData _s) {
        l_globalSales.RemoveAll(__v => (__v.ID == _s.ID));
        l_globalSales.Add(_s);
    }
    public void AddSaleData(SaleData _s) {
        l_sales.RemoveAll(__v => (__v.ID == _s.ID));
        l_sales.Add(_s);
    }

    /// <summary>
    /// Grows the list with zeros up to index _lvl before counting: with 17 entries and _lvl 20,
    /// indices 17 to 20 are appended and index 20 becomes 1. A negative _lvl throws when indexed.
    /// </summary>
    public void AddMerged(int _lvl) {
        for (int i = 0; i <= _lvl; i++) {
            if (l_mergedBuildings.Count <= i) {
                l_mergedBuildings.Add(0);
            }
        }

        l_mergedBuildings[_lvl]++;
    }
    /// <summary>
    /// Zeroes counts but keeps the list's length.
    /// </summary>
    public void ClearMerged() {
        for (int i = 0; i < l_mergedBuildings.Count; i++) {
            l_mergedBuildings[i] = 0;
        }
    }
    
    /// <summary>
    /// Each bundle sets flags on PlayerData.Instance rather than the object it is called on, and
    /// higher bundles repeat the lower bundles' flags; nothing is saved here.
    /// </summary>
    public void UnlockBundle1() {
        Instance.b_headstartBuilding = true;
        Instance.b_doubleGem = true;
        Instance.b_tripleDaily = true;
        
        Instance.b_bundle1 = true;
    }
    public void UnlockBundle2() {
        Instance.b_freeItemFiveTimes = true;
        Instance.b_headstartBuilding = true;
        Instance.b_doubleGem = true;
        Instance.b_tripleDaily = true;
        
        Instance.b_bundle1 = true;
        Instance.b_bundle2 = true;
    }
    public void UnlockBundle3() {
        Instance.b_freeItemFiveTimes = true;
        Instance.b_headstartBuilding = true;
        Instance.b_doubleGem = true;
        Instance.b_tripleDaily = true;
        // Makes IsThemeUnlocked true for every theme.
        Instance.b_allTheme = true;
        
        Instance.b_bundle1 = true;
        Instance.b_bundle2 = true;
        Instance.b_bundle3 = true;

    }
}

/// <summary>
/// Per-character progress; l_csIDs lists owned skin IDs. b_readyEnergyFullNotified starts true on a
/// new object, but UnlockChar and FullyRefillCharEnergy set it false.
/// </summary>
[System.Serializable]
public class CharData {
    public string ID;
    public bool b_locked;
    public int i_lvl;
    public float f_exp;
    public int i_energyLeft;
    public double d_energyRefresh;
    public List<string> l_csIDs = new List<string>();
    public bool b_readyEnergyFullNotified = true;
}

[System.Serializable]
public class AdData {
    public int i_count;
    public string s_ID;
}
