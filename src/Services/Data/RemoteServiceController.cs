using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.RemoteConfig;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Gets the app config (ad type, ad mediation profile, cross promotion data and custom data) from
/// Firebase Remote Config and hands it to AppConfigController. The in-app defaults are the files
/// in Resources/appConfig, which AppConfigController also reads when the fetch failed.
/// </summary>
public static class RemoteServiceController
{
    public static Action OnGetRemoteAppConfigCompleted;
    public static Action<string> OnGetRemoteAppConfigFailed;

    const string k_adType = "adType";
    const string k_adMediationProfile = "adMediationProfile";
    const string k_cpData = "cpData";
    const string k_customData = "customData";

    static bool b_forcedFailed;

    public static void SetDefault()
    {
        Dictionary<string, object> d = new Dictionary<string, object> { { k_adType, ADType.Interstitial.ToString() } };
        foreach (string k in new[] { k_adMediationProfile, k_cpData, k_customData })
        {
            TextAsset t = Resources.Load<TextAsset>("appConfig/" + k);
            if (t != null)
                d[k] = t.text;
        }
        FirebaseRemoteConfig.SetDefaults(d);
        Debug.Log("Remote config defaults: " + string.Join(", ", d.Keys));
    }

    /// <summary>
    /// Starts the fetch; raises OnGetRemoteAppConfigCompleted or OnGetRemoteAppConfigFailed. A
    /// reply after ForceGetRemoteAppConfigFailed is dropped.
    /// </summary>
    public static void GetRemoteAppConfig()
    {
        FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero).ContinueWith(_task =>
        {
            if (b_forcedFailed)
                return;
            if (_task.IsFaulted || _task.IsCanceled || FirebaseRemoteConfig.Info.LastFetchStatus != LastFetchStatus.Success)
            {
                string error = _task.IsCanceled ? "fetch canceled" : _task.IsFaulted ? _task.Exception.GetBaseException().Message
                    : "fetch " + FirebaseRemoteConfig.Info.LastFetchStatus + " (" + FirebaseRemoteConfig.Info.LastFetchFailureReason + ")";
                Debug.Log("Remote config failed: " + error);
                Ixnonia.Utils.Callback(OnGetRemoteAppConfigFailed, error);
                return;
            }
            FirebaseRemoteConfig.ActivateFetched();
            AppConfigController.GetInstance().updateAppConfig(
                (ADType)Enum.Parse(typeof(ADType), FirebaseRemoteConfig.GetValue(k_adType).StringValue),
                Parse<AdMediationProfile>(k_adMediationProfile), Parse<CPData>(k_cpData), Parse<AppCustomData>(k_customData));
            Debug.Log("Remote config loaded");
            Ixnonia.Utils.Callback(AppConfigController.OnAppConfigUpdated);
            Ixnonia.Utils.Callback(OnGetRemoteAppConfigCompleted);
        }, TaskContinuationOptions.ExecuteSynchronously);
    }

    /// <summary>
    /// Gives up on the remote config: AppConfigController falls back to the bundled files. Raises
    /// no event (it is called from the failure event's listener).
    /// </summary>
    public static void ForceGetRemoteAppConfigFailed()
    {
        b_forcedFailed = true;
        AppConfigController.GetInstance().updateAppConfig(ADType.Interstitial, null, null, null);
    }

    static T Parse<T>(string _key) where T : class
    {
        string s = FirebaseRemoteConfig.GetValue(_key).StringValue;
        return string.IsNullOrEmpty(s) ? null : JsonConvert.DeserializeObject<T>(s);
    }
}

/// <summary>
/// Reads single Remote Config values.
/// </summary>
public class RemoteConfigController
{
    static RemoteConfigController _Instance;

    public static RemoteConfigController GetInstance()
    {
        if (_Instance == null)
            _Instance = new RemoteConfigController();
        return _Instance;
    }

    /// <summary>
    /// The value as a string; empty when neither the remote config nor the defaults have it.
    /// </summary>
    public string getConfig(string _key)
    {
        return FirebaseRemoteConfig.GetValue(_key).StringValue;
    }
}

/// <summary>
/// Free key/value settings (Resources/appConfig/customData or remote "customData").
/// </summary>
public class AppCustomData
{
    public List<AppCustomDataUnit> data = new List<AppCustomDataUnit>();
}

public class AppCustomDataUnit
{
    public string key;
    public string value;
}

/// <summary>
/// One cross-promotion entry of CPData; the game reads none of its fields.
/// </summary>
public class CPUnitData
{
}
