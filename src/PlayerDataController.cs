/*
 * Loads, repairs and persists the single PlayerData profile as a scene singleton. Awake publishes
 * Instance, and Init must be called after it: it decrypts and deserializes the "data" PlayerPrefs
 * entry or builds a default profile, then runs Validate and resets per-version counters when the
 * app version changed. Save stores encrypted JSON in PlayerPrefs and WriteToDisk flushes it
 * together with achievements. Between Start and OnDestroy it listens to IAPController events to
 * credit purchased coins and record past purchases.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Sabresaurus.PlayerPrefsExtensions;
using Facebook.Unity;
using Ixnonia;
using UnityEngine;
using UnityEngine.Networking;

public class PlayerDataController : MonoBehaviour
{
    
    /// <summary>
    /// Events raised from PlayerData methods; each is null-checked before invoking.
    /// </summary>
    public static Action<int> OnSeenBuilding;
    public static Action<bool> OnQualityChanged;
    public static Action<int> OnMPLvlUp;
    public static Action<string, int> OnCharReadyLvlUp;

    public static PlayerDataController Instance { get; private set; }
    /// <summary>
    /// The live profile; null until Init has run.
    /// </summary>
    public PlayerData data;

    
    /// <summary>
    /// Set by Init for a brand-new save and for a version change respectively.
    /// </summary>
    public bool b_newSave;
    public bool b_newVersion;

    int i_cachedCoins;

    /// <summary>
    /// Serialized JSON goes through SimpleEncryption before it is stored; nothing reaches disk
    /// until WriteToDisk.
    /// </summary>
    public void Save()
    {
        string data_string;
        data_string = JsonConvert.SerializeObject(data);
        string data_encr = SimpleEncryption.EncryptString(data_string);
        PlayerPrefs.SetString("data", data_encr);
    }
    /// <summary>
    /// Achievements are saved first so the single PlayerPrefs.Save flushes them with the profile.
    /// </summary>
    public void WriteToDisk() {
        AchievementController.Instance.Save();
        PlayerPrefs.Save();
    }
    /// <summary>
    /// d_doubleCoin is an end timestamp compared with the current time; the b_doubleGem flag, set
    /// by any bundle, makes it permanently true.
    /// </summary>
    public bool IsDoubleCoin() {
        return TimeController.Instance.d_currentTime <= data.d_doubleCoin || PlayerData.Instance.b_doubleGem;
    }
    /// <summary>
    /// Seconds are truncated to whole values and go negative once expired: end 100 with current
    /// time 130 gives minus 30 seconds.
    /// </summary>
    public TimeSpan GetDoubleCoinTimeLeft() {
        return TimeSpan.FromSeconds((int)(data.d_doubleCoin - TimeController.Instance.d_currentTime));
    }
    
    
    #region Callback

    public void addListeners()
    {
        IAPController.OnPurchaseSuccess += _OnPurchaseSuccess;
        IAPController.OnFinishedInitialization += _OnFinishedInit;
    }
    public void removeListeners()
    {
        IAPController.OnPurchaseSuccess -= _OnPurchaseSuccess;
        IAPController.OnFinishedInitialization -= _OnFinishedInit;
    }

    void _OnFinishedInit() {
        // Only ever sets the flag, never clears it.
        if (!PlayerData.Instance.b_boughtIAP && IAPController.GetInstance().HasBoughtAnyIAP()) {
            PlayerData.Instance.b_boughtIAP = true;    
        }
    }
    /// <summary>
    /// Only positive amounts credit coins, and _restore is not consulted; the balance is saved and
    /// flushed before the report call.
    /// </summary>
    void _OnPurchaseSuccess(InAppPurchaseInfo _info, bool _restore) {
        if (_info.amount > 0) {
            PlayerData.Instance.i_coins += _info.amount;
            PlayerData.SaveAndWrite();
            ClientServerController.Instance.ReportG(true, null, null);
        }
    }
    
    #endregion

    void Awake() {
        Instance = this;
    }
    
    /// <summary>
    /// FinishInit is set after data is assigned, so score values written during deserialization
    /// raise no event. A fresh or failed-to-parse save gets a creation timestamp and is written
    /// immediately.
    /// </summary>
    public void Init() {
        if (PlayerPrefs.HasKey("data")) {
            string data_encr = PlayerPrefs.GetString("data");
            
            string data_string = SimpleEncryption.DecryptString(data_encr);
            data = JsonConvert.DeserializeObject<PlayerData>(data_string);
            if (data == null) {
                data = PlayerData.Default();
                data.d_creationTime = Utils.DateTimeToUnixTimestamp(DateTime.Now);
                        
                PlayerData.SaveAndWrite();
            }
            data.FinishInit = true;
        } else {
            data = PlayerData.Default();
            data.d_creationTime = Utils.DateTimeToUnixTimestamp(DateTime.Now);
            PlayerData.SaveAndWrite();
            Debug.Log("New Save");
            b_newSave = true;
            data.FinishInit = true;
        }


        // Runs on every path, including the fresh default.
        data.Validate();

        // A new save already carries the current version from Default, so only older loaded saves
        // take this branch and have their per-version counters and rating flags cleared.
        if (PlatformSettings.currentPlatform.version != data.s_version) {
            Debug.Log("New Version: " + PlatformSettings.currentPlatform.version);
            data.s_version = PlatformSettings.currentPlatform.version;
            data.i_completedGamesThisVersion = 0;
            data.i_watchedAds = 0;
            data.b_askedRating = false;
            data.b_ratingLater = false;
            PlayerData.SaveAndWrite();
            b_newVersion = true;
        }
        

        i_cachedCoins = PlayerData.Instance.i_coins;
    }

    /// <summary>
    /// Removes seen flags for levels 0 to 16 in every theme using the same key suffix rule as
    /// PlayerData and empties per-theme levels; the profile is not saved here.
    /// </summary>
    public void ResetGallery() {
        data.l_theme.Clear();
        PlayerData.d_seenBuilding.Clear();
        for (int i = 0; i < GameSettings.themes.Count; i++) {
            string _theme           = GameSettings.themes[i];
            string a                = "_" + _theme;
            a                       = a.Replace("_US", string.Empty);
            for(int j = 0; j <= 16; j ++) {
                PlayerPrefs.DeleteKey("seen_" + j + a);
            }
        }
    }
    
    private void Start() {
        addListeners();
    }

    /// <summary>
    /// Instance is cleared so PlayerData.Instance cannot reach a destroyed controller.
    /// </summary>
    private void OnDestroy()
    {
        removeListeners();
        Instance = null;
    }
    
    [ContextMenu("Debug")]
    void d_debug() {
        PlayerPrefs.DeleteKey("data");
        PlayerPrefs.DeleteKey("Save");
        PlayerPrefs.DeleteKey("Save_Unsafe");
    }
    
    [ContextMenu("Clear All")]
    void d_c() {
        // Erases every PlayerPrefs key, including the quality setting and seen-building flags.
        PlayerPrefs.DeleteAll();
    }
}
