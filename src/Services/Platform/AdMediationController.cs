/*
 * Spreads ad requests over several ad networks while presenting them as one AdNetworkController.
 * init builds the network list and their weights from the app config's mediation profile, and
 * addListeners (which needs init to have run, since it reads that list and bannerNetwork) hooks
 * each network's events so they re-raise this controller's events. Loads go to every network,
 * availability means any network has an ad, and a show goes to one ready network drawn by weight.
 * Banners always use a single network.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Chooses among the ad networks of the AdMediationProfile by their weights and forwards each
/// network's callbacks as its own. Only the Admob network exists in the game.
/// </summary>
public class AdMediationController : AdNetworkController
{
    private static AdMediationController _Instance = null;

    /// <summary>
    /// Parallel lists: l_weights[i] is the weight of l_networks[i], so both must be added to
    /// together.
    /// </summary>
    List<AdNetworkController> l_networks = new List<AdNetworkController>();
    List<int> l_weights = new List<int>();
    AdNetworkController bannerNetwork;

    public static AdMediationController GetInstance()
    {
        if (_Instance == null)
        {
            _Instance = new AdMediationController();
        }
        return _Instance;
    }

    static AdNetworkController GetNetwork(AdNetworkType _type)
    {
        if (_type == AdNetworkType.GoogleAdmob)
            return AdmobController.GetInstance();
        return null;
    }

    protected override void init()
    {
        AdMediationProfile profile = AppConfigController.GetInstance().getAdMediationProfile();
        if (profile != null)
        {
            foreach (AdNetworkProfile p in profile.adNetworkProfiles)
            {
                // A profile type that GetNetwork does not know gives null and is skipped; a second
                // entry for the same network is also skipped, so its first weight is the one kept.
                AdNetworkController n = GetNetwork(p.network);
                if (n != null && !l_networks.Contains(n))
                {
                    l_networks.Add(n);
                    l_weights.Add(p.weight);
                }
            }
            bannerNetwork = GetNetwork(profile.bannerNetworkType);
        }
        // With no profile or no known network, Admob is used alone with weight 1, so the lists are
        // never empty and l_networks[0] below exists.
        if (l_networks.Count == 0)
        {
            l_networks.Add(AdmobController.GetInstance());
            l_weights.Add(1);
        }
        if (bannerNetwork == null)
            bannerNetwork = l_networks[0];
    }

    /// <summary>
    /// Subscribes to the network's event with a lambda that reads this controller's event only when
    /// the network fires. Delegates are immutable, so passing the event's value directly would
    /// freeze the listeners present now and miss any added later; a null event at firing time is
    /// skipped.
    /// </summary>
    static void forward(ref Action<string> _from, Func<Action<string>> _to)
    {
        _from += (_s) =>
        {
            Action<string> a = _to();
            if (a != null) a(_s);
        };
    }

    protected override void addListeners()
    {
        foreach (AdNetworkController n in l_networks)
        {
            forward(ref n.onInterstitialShowed, () => onInterstitialShowed);
            forward(ref n.onInterstitialClosed, () => onInterstitialClosed);
            forward(ref n.onInterstitialLoaded, () => onInterstitialLoaded);
            forward(ref n.onInterstitialFailedLoading, () => onInterstitialFailedLoading);
            forward(ref n.onIncentivizedAdShowed, () => onIncentivizedAdShowed);
            forward(ref n.onIncentivizedAdClosed, () => onIncentivizedAdClosed);
            forward(ref n.onIncentivizedAdLoaded, () => onIncentivizedAdLoaded);
            forward(ref n.onIncentivizedAdFailedLoading, () => onIncentivizedAdFailedLoading);
            forward(ref n.onIncentivizedAdCompleted, () => onIncentivizedAdCompleted);
        }
        // Banner events are taken only from bannerNetwork, the one that showBannerAd and
        // hideBannerAd use.
        forward(ref bannerNetwork.onBannerLoaded, () => onBannerLoaded);
    }

    protected override void removeListeners()
    {
    }

    public override int getAdNetworkType()
    {
        // Returns the Default type rather than a network type, because this object stands for the
        // whole mix.
        return (int)AdNetworkType.Default;
    }

    /// <summary>
    /// Picks one of the networks that pass the test, each as likely as its weight.
    /// </summary>
    AdNetworkController pick(Func<AdNetworkController, bool> _available)
    {
        // Example: weights 3 and 1, both ready, give total 4 and r in 0 to 3; r 0 to 2 picks the
        // first, r 3 becomes 0 after subtracting 3 and picks the second. When no network passes
        // the test, the second loop skips them all and null is returned.
        int total = 0;
        for (int i = 0; i < l_networks.Count; i++)
            if (_available(l_networks[i])) total += l_weights[i];
        int r = UnityEngine.Random.Range(0, total);
        for (int i = 0; i < l_networks.Count; i++)
        {
            if (!_available(l_networks[i])) continue;
            if (r < l_weights[i]) return l_networks[i];
            r -= l_weights[i];
        }
        return null;
    }

    public override void showInterstitial(string adTag = "Default")
    {
        // Nothing is shown when no network has an interstitial ready.
        AdNetworkController n = pick((_n) => _n.isInterstitialAvailable(adTag));
        if (n != null) n.showInterstitial(adTag);
    }

    public override void loadInterstitial(string adTag = "Default")
    {
        // Every network loads, so any of them can be drawn later.
        foreach (AdNetworkController n in l_networks) n.loadInterstitial(adTag);
    }

    public override bool isInterstitialAvailable(string adTag)
    {
        return l_networks.Exists((_n) => _n.isInterstitialAvailable(adTag));
    }

    public override void showVideo(string adTag = "Default")
    {
        AdNetworkController n = pick((_n) => _n.isVideoAvailable(adTag));
        if (n != null) n.showVideo(adTag);
    }

    public override void loadVideo(string adTag = "Default")
    {
        foreach (AdNetworkController n in l_networks) n.loadVideo(adTag);
    }

    public override bool isVideoAvailable(string adTag)
    {
        return l_networks.Exists((_n) => _n.isVideoAvailable(adTag));
    }

    public override void showIncentivizedAd(string adTag = "Default")
    {
        AdNetworkController n = pick((_n) => _n.isIncentivizedAdAvailable(adTag));
        if (n != null) n.showIncentivizedAd(adTag);
    }

    public override void loadIncentivizedAd(string adTag = "Default")
    {
        foreach (AdNetworkController n in l_networks) n.loadIncentivizedAd(adTag);
    }

    public override bool isIncentivizedAdAvailable(string adTag)
    {
        return l_networks.Exists((_n) => _n.isIncentivizedAdAvailable(adTag));
    }

    public override void showBannerAd(BannerPosition position, string adTag = "Default")
    {
        bannerNetwork.showBannerAd(position, adTag);
    }

    public override void hideBannerAd(string adTag = "Default")
    {
        bannerNetwork.hideBannerAd(adTag);
    }
}
