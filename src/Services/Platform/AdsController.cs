/*
 * Keeps one rewarded ad and one interstitial loading through the mediation controller and pays out
 * a reward callback once per watched rewarded ad. The singleton's constructor subscribes to the
 * mediator's events and starts both loads, and each close starts the next load.
 */
using System;
using UnityEngine;

/// <summary>
/// The game's ads: keeps a rewarded ad and an interstitial loaded through the AdMediationController,
/// shows them, and calls the reward back once a rewarded ad has been watched to the end.
/// </summary>
public class AdsController
{
    static AdsController _Instance;
    public static AdsController Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new AdsController();
            }
            return _Instance;
        }
    }

    public bool b_showingAds_inc;
    public bool b_showingAds_int;
    /// <summary>
    /// Games finished since the last interstitial.
    /// </summary>
    public int i_games;

    float f_lastAdsTime;
    bool b_loadingInc;
    bool b_rewarded;
    Action a_onRewarded;

    /// <summary>
    /// Seconds since the last ad was shown (or since start).
    /// </summary>
    public float f_lastAdsInterval
    {
        get { return Time.realtimeSinceStartup - f_lastAdsTime; }
    }

    AdMediationController med
    {
        get { return AdMediationController.GetInstance(); }
    }

    AdsController()
    {
        // b_loadingInc stops CanShowIncentivizedAd from starting a second load while one is
        // running.
        med.onIncentivizedAdLoaded += (_s) => { b_loadingInc = false; };
        med.onIncentivizedAdFailedLoading += (_s) => { b_loadingInc = false; };
        med.onIncentivizedAdShowed += (_s) => { b_showingAds_inc = true; };
        med.onIncentivizedAdCompleted += _onIncentivizedAdCompleted;
        med.onIncentivizedAdClosed += _onIncentivizedAdClosed;
        med.onInterstitialShowed += (_s) => { b_showingAds_int = true; };
        med.onInterstitialClosed += _onInterstitialClosed;

        LoadIncentivizedAd();
        med.loadInterstitial();
    }

    void LoadIncentivizedAd()
    {
        b_loadingInc = true;
        med.loadIncentivizedAd();
    }

    public bool CanShowIncentivizedAd()
    {
        // Reports whether an ad is ready and, when none is and no load is running, starts one, so
        // polling this also retries.
        if (med.isIncentivizedAdAvailable(string.Empty))
            return true;
        if (!b_loadingInc)
            LoadIncentivizedAd();
        return false;
    }

    public bool IsLoadingIncentivizedAd()
    {
        return b_loadingInc;
    }

    public void ShowIncentivizedAd(Action _onRewarded)
    {
        // With no ad ready the call returns and _onRewarded is dropped, never called.
        if (!CanShowIncentivizedAd())
            return;
        a_onRewarded = _onRewarded;
        b_rewarded = false;
        f_lastAdsTime = Time.realtimeSinceStartup;
        med.showIncentivizedAd();
    }

    public void ShowInterstitialAd()
    {
        // When no interstitial is ready, only a load starts; i_games and f_lastAdsTime change only
        // when one is shown.
        if (!med.isInterstitialAvailable(string.Empty))
        {
            med.loadInterstitial();
            return;
        }
        i_games = 0;
        f_lastAdsTime = Time.realtimeSinceStartup;
        med.showInterstitial();
    }

    void _onIncentivizedAdCompleted(string _s)
    {
        // If completion comes while the ad is still on screen, the reward waits for the close; if
        // it comes after the close, or without a show event, it is given now.
        b_rewarded = true;
        if (!b_showingAds_inc)
            GiveReward();
    }

    void _onIncentivizedAdClosed(string _s)
    {
        b_showingAds_inc = false;
        if (b_rewarded)
            GiveReward();
        LoadIncentivizedAd();
    }

    void GiveReward()
    {
        // The callback is cleared before it runs, so the completed and closed paths together pay
        // at most once per ad.
        Action a = a_onRewarded;
        a_onRewarded = null;
        if (a != null)
            a();
    }

    void _onInterstitialClosed(string _s)
    {
        b_showingAds_int = false;
        med.loadInterstitial();
    }
}
