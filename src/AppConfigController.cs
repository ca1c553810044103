/*
 * Holds the app's ad type, ad mediation profile, CP data and key-value custom data in one lazily
 * created shared instance. Values pushed through updateAppConfig take precedence. When a field is
 * still null, each getter except getAutoAdType parses a JSON text asset under Resources/appConfig
 * and caches the result. A failed load logs an error and leaves the field null, so the next call
 * tries the asset again.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

public class AppConfigController
{
    public static Action OnAppConfigUpdated;
    private static AppConfigController _Instance;

    private ADType _autoAdType;
    private AdMediationProfile _adMediationProfile;
    private AppCustomData _customData;
    private CPData _cpData;

    public static AppConfigController GetInstance()
    {
        if (_Instance == null)
        {
            _Instance = new AppConfigController();
        }
        return _Instance;
    }

    /// <summary>
    /// Overwrites all four fields at once. A null argument clears its field, so the matching getter
    /// falls back to its asset on its next call.
    /// </summary>
    public void updateAppConfig(ADType adtype, AdMediationProfile adMediationProfile,CPData cpData, AppCustomData customData)
    {
         _autoAdType= adtype;
        _adMediationProfile = adMediationProfile;
        _cpData = cpData;
        _customData = customData;
    }

    /// <summary>
    /// Returns null when neither updateAppConfig nor the cpData asset has supplied a value.
    /// </summary>
    public CPData getCPData()
    {
        if (_cpData== null) {
            TextAsset cpDataAsset = Resources.Load<TextAsset>("appConfig/cpData");
            if (cpDataAsset == null || string.IsNullOrEmpty(cpDataAsset.text))
            {
                Debug.LogError("can not find appConfig/cpData");
            }
            else
            {
                _cpData = JsonConvert.DeserializeObject<CPData>(cpDataAsset.text);
            }
        }
        return _cpData;
    }
    


    /// <summary>
    /// This getter has no asset fallback, so before updateAppConfig runs it returns the enum's
    /// default value.
    /// </summary>
    public ADType getAutoAdType()
    {
        return _autoAdType;
    }

    public AdMediationProfile getAdMediationProfile()
    {
        if (_adMediationProfile == null)
        {
            TextAsset adMediationProfileAsset = Resources.Load<TextAsset>("appConfig/adMediationProfile");
            if (adMediationProfileAsset == null || string.IsNullOrEmpty(adMediationProfileAsset.text))
            {
                Debug.LogError("can not find appConfig/adMediationProfile");
            }
            else
            {
                _adMediationProfile = JsonConvert.DeserializeObject<AdMediationProfile>(adMediationProfileAsset.text);
            }
        }
        return _adMediationProfile;
    }

    /// <summary>
    /// Returns the first unit whose key matches exactly, converted to T. With no match or no data
    /// it returns default(T), for example 0 for int or null for string.
    /// </summary>
    public T getCustomData<T>(string key)
    {
        if (_customData == null) {
            TextAsset customDataAsset = Resources.Load<TextAsset>("appConfig/customData");
            if (customDataAsset == null || string.IsNullOrEmpty(customDataAsset.text))
            {
                Debug.LogError("can not find appConfig/customData");
            }
            else {
                _customData = JsonConvert.DeserializeObject<AppCustomData>(customDataAsset.text);
            }
        }
        if (_customData != null) {
            foreach (AppCustomDataUnit unit in _customData.data) {
                if (unit.key == key ) {
                    // Convert.ChangeType throws if the stored value cannot become T, such as a
                    // non-numeric string requested as int.
                    return (T)Convert.ChangeType(unit.value, typeof(T));
                }
            }
        }
        else
        {
            Debug.LogWarning("ACC -  Custom Data is null");
        }
        return default(T);
    }
}
