using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the places (BannerPosition entries set in the scene) that BannerUpdate objects follow,
/// and tells them to update when the banner appears or is removed.
/// </summary>
public class BannerViewController : MonoBehaviour
{
    public static Action OnBannerUpdated;
    public static BannerViewController _Instance;

    public List<BannerPosition> l_bannerPositions = new List<BannerPosition>();

    public static BannerViewController GetInstance()
    {
        return _Instance;
    }

    public GameObject GetbannerPosition(string _id, bool _respectIphoneXBorder)
    {
        BannerPosition p = l_bannerPositions.Find((_p) => _p.id == _id);
        return p != null ? p.go : null;
    }

    /// <summary>
    /// Hides the banner for good (after the remove-ads purchase).
    /// </summary>
    public void RemoveBanner()
    {
        AdMediationController.GetInstance().hideBannerAd();
        bannerUpdated(string.Empty);
    }

    void bannerUpdated(string _s)
    {
        if (OnBannerUpdated != null)
            OnBannerUpdated();
    }

    void Awake()
    {
        _Instance = this;
        AdMediationController.GetInstance().onBannerLoaded += bannerUpdated;
    }

    void OnDestroy()
    {
        AdMediationController.GetInstance().onBannerLoaded -= bannerUpdated;
        if (_Instance == this)
            _Instance = null;
    }
}
