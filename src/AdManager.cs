using UnityEngine;
#if UIT_DEV_SETTING
using SimpleJson;
#else
#endif
using System;
using System.Collections.Generic;
using Ixnonia;
using System.Linq;

#region AdmobController.cs
public class AdmobController : AdNetworkController
{
    public enum AdType
    {
        None,
        Interstitial,
        Incentivized
    }

    private static AdmobController _Instance = null;

    private static string appId = "YOUR_ADMOB_APP_ID";
    private static string unitId_Banner = "YOUR_ADMOB_BANNER_UNIT_ID";
    private static string unitId_InterstitialId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
    private static string unitId_RewardId = "YOUR_ADMOB_REWARDED_UNIT_ID";

    private static GoogleMobileAds.Api.BannerView adBannerView = null;
    private static GoogleMobileAds.Api.InterstitialAd adInterstitial = null;
    private static GoogleMobileAds.Api.RewardBasedVideoAd adRewardBasedVideo = null;

    private bool _isIncentivizedAdAvaiCalled = false;
    private bool _cachedVideoLoaded = false;
    private BannerPosition _bannerPosition = BannerPosition.Top;

    AdmobController()
    {
        
    }

    static AdmobController()
    {
        Debug.Log("@dev AdmobController - Init");

        GoogleMobileAds.Api.MobileAds.SetiOSAppPauseOnBackground(true);

        // Initialize the Google Mobile Ads SDK.
        GoogleMobileAds.Api.MobileAds.Initialize(appId);

        // Get singleton reward based video ad reference.
        adRewardBasedVideo = GoogleMobileAds.Api.RewardBasedVideoAd.Instance;
    }

    public static AdmobController GetInstance()
    {
        if (_Instance == null)
        {
            _Instance = new AdmobController();
        }

        return _Instance;
    }

    public override int getAdNetworkType()
    {
        return (int)AdNetworkType.GoogleAdmob;
    }

    protected override void addListeners()
    {
        if (adRewardBasedVideo != null)
        {
            // Called when an ad request has successfully loaded.
            adRewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
            // Called when an ad request failed to load.
            adRewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
            // Called when an ad is shown.
            adRewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
            // Called when the ad starts to play.
            adRewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
            // Called when the user should be rewarded for interacting with the ad.
            adRewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
            // Called when the ad is closed.
            adRewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
            // Called when the ad click caused the user to leave the application.
            adRewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;
        }
    }

    protected override void removeListeners()
    {
        if (adRewardBasedVideo != null)
        {
            // Called when an ad request has successfully loaded.
            adRewardBasedVideo.OnAdLoaded -= this.HandleRewardBasedVideoLoaded;
            // Called when an ad request failed to load.
            adRewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
            // Called when an ad is shown.
            adRewardBasedVideo.OnAdOpening -= this.HandleRewardBasedVideoOpened;
            // Called when the ad starts to play.
            adRewardBasedVideo.OnAdStarted -= this.HandleRewardBasedVideoStarted;
            // Called when the user should be rewarded for interacting with the ad.
            adRewardBasedVideo.OnAdRewarded -= this.HandleRewardBasedVideoRewarded;
            // Called when the ad is closed.
            adRewardBasedVideo.OnAdClosed -= this.HandleRewardBasedVideoClosed;
            // Called when the ad click caused the user to leave the application.
            adRewardBasedVideo.OnAdLeavingApplication -= this.HandleRewardBasedVideoLeftApplication;
        }
    }

    public override void showInterstitial(string adTag = "Default")
    {
        Debug.Log("@dev Admob - showInterstitial");

        if (Application.isEditor) return;

        ShowInterstitial();
    }

    public override void loadInterstitial(string adTag = "Default")
    {
        Debug.Log("@dev Admob - loadInterstitial");

        RequestInterstitial();
    }

    public override bool isInterstitialAvailable(string adTag)
    {
        if (adInterstitial != null)
        {
            Debug.Log("@dev -AC -isInterstitialAvailable: " + adInterstitial.IsLoaded());
            return adInterstitial.IsLoaded();
        }
        else
        {
            Debug.Log("@dev -AC -isInterstitialAvailable is Null ");
        }
        return false;
    }

    public override void showIncentivizedAd(string adTag = "Default")
    {
        Debug.Log("@dev Admob - showIncentivizedAd");
        if (!Application.isEditor && isIncentivizedAdAvailable(string.Empty))
        {
            ShowRewardBasedVideo();
        }
        else
        {
            Debug.Log("@dev Admob - IncentivizedAd is not ready");
        }

        
    }

    public override void loadIncentivizedAd(string adTag = "Default")
    {
        Debug.Log("@dev Admob - loadIncentivizedAd");
        if (!isIncentivizedAdAvailable(string.Empty))
        {
            RequestRewardBasedVideo();
        }
        else if (onIncentivizedAdLoaded != null)
        {
            onIncentivizedAdLoaded(string.Empty);
        }
    }

    public override bool isIncentivizedAdAvailable(string adTag)
    {
        if(adRewardBasedVideo != null)
        {
            return adRewardBasedVideo.IsLoaded() ;
        }
        return false;
    }

    public override void showVideo(string adTag = "Default")
    {
        //Not Support
    }

    public override void loadVideo(string adTag = "Default")
    {
        //Not Support
    }

    public override bool isVideoAvailable(string adTag)
    {
        //Not Support
        return false;
    }

    public override void showBannerAd(BannerPosition position, string adTag = "Default")
    {
        _bannerPosition = position;
        RequestBanner();
    }

    public override void hideBannerAd(string adTag = "Default")
    {
        if(adBannerView != null)
        {
            adBannerView.Destroy();
        }
    }

    private GoogleMobileAds.Api.AdRequest CreateAdRequest()
    {
        return new GoogleMobileAds.Api.AdRequest.Builder().Build();
    }

    private void RequestBanner()
    {
        Debug.Log("@dev AdmobController RequestBanner()");

        // Clean up banner ad before creating a new one.
        if (adBannerView != null)
        {
            adBannerView.Destroy();
        }

        // Create a 320x50 banner at the requested edge of the screen.
        adBannerView = new GoogleMobileAds.Api.BannerView(unitId_Banner, GoogleMobileAds.Api.AdSize.Banner, _bannerPosition == BannerPosition.Bottom ? GoogleMobileAds.Api.AdPosition.Bottom : GoogleMobileAds.Api.AdPosition.Top);

        // Called when an ad request has successfully loaded.
        adBannerView.OnAdLoaded += this.HandleAdLoaded;
        // Called when an ad request failed to load.
        adBannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;
        // Called when an ad is clicked.
        adBannerView.OnAdOpening += this.HandleAdOpened;
        // Called when the user returned from the app after an ad click.
        adBannerView.OnAdClosed += this.HandleAdClosed;
        // Called when the ad click caused the user to leave the application.
        adBannerView.OnAdLeavingApplication += this.HandleAdLeftApplication;

        // Load a banner ad.
        adBannerView.LoadAd(CreateAdRequest());
    }

    private void RequestInterstitial()
    {
        // Clean up interstitial ad before creating a new one.
        if (adInterstitial != null)
        {
            adInterstitial.Destroy();
        }

        // Create an interstitial.
        adInterstitial = new GoogleMobileAds.Api.InterstitialAd(unitId_InterstitialId);

        // Called when an ad request has successfully loaded.
        adInterstitial.OnAdLoaded += this.HandleInterstitialLoaded;
        // Called when an ad request failed to load.
        adInterstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;
        // Called when an ad is shown.
        adInterstitial.OnAdOpening += this.HandleInterstitialOpened;
        // Called when the ad is closed.
        adInterstitial.OnAdClosed += this.HandleInterstitialClosed;
        // Called when the ad click caused the user to leave the application.
        adInterstitial.OnAdLeavingApplication += this.HandleInterstitialLeftApplication;

        // Load an interstitial ad.
        adInterstitial.LoadAd(CreateAdRequest());
    }

    private void RequestRewardBasedVideo()
    {
        if (adRewardBasedVideo != null)
        {
            adRewardBasedVideo.LoadAd(CreateAdRequest(), unitId_RewardId);
        }
    }

    private void ShowInterstitial()
    {
        if (adInterstitial != null)
        {
            if (adInterstitial.IsLoaded())
            {
                adInterstitial.Show();
            }
            else
            {
                Debug.Log("@dev Interstitial is not ready yet");
            }
        }
    }

    private void ShowRewardBasedVideo()
    {
        if (adRewardBasedVideo != null)
        {
            if (adRewardBasedVideo.IsLoaded())
            {
                adRewardBasedVideo.Show();
            }
            else
            {
                Debug.Log("@dev Reward based video ad is not ready yet");
            }
        }
    }

    #region Banner callback handlers

    public void HandleAdLoaded(object sender, System.EventArgs args)
    {
        Debug.Log("@dev HandleBannerAdLoaded");
        if (onBannerLoaded != null)
            onBannerLoaded(string.Empty);
    }

    public void HandleAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
    {
        Debug.Log("@dev HandleBannerFailedToReceiveAd with message: " + args.Message);
    }

    public void HandleAdOpened(object sender, System.EventArgs args)
    {
        Debug.Log("@dev HandleBannerAdOpened");
    }

    public void HandleAdClosed(object sender, System.EventArgs args)
    {
        Debug.Log("@dev HandleBannerAdClosed");
    }

    public void HandleAdLeftApplication(object sender, System.EventArgs args)
    {
        Debug.Log("@dev HandleBannerAdLeftApplication");
    }
    #endregion

    #region Interstitial callback handlers
    public void HandleInterstitialLoaded(object sender, System.EventArgs args)
    {
        Debug.Log("@dev HandleInterstitialLoaded");
        if (onInterstitialLoaded != null)
            onInterstitialLoaded(string.Empty);
    }

    public void HandleInterstitialFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
    {
        Debug.Log("@dev HandleInterstitialFailedToLoad with message: " + args.Message);
        if (onInterstitialFailedLoading != null)
            onInterstitialFailedLoading(string.Empty);
    }

    public void HandleInterstitialOpened(object sender, System.EventArgs args)
    {
        Debug.Log("@dev HandleInterstitialOpened");
        if (onInterstitialShowed != null)
            onInterstitialShowed(string.Empty);
    }

    public void HandleInterstitialClosed(object sender, System.EventArgs args)
    {
        Debug.Log("@dev HandleInterstitialClosed");
        if (onInterstitialClosed != null)
            onInterstitialClosed(string.Empty);
    }

    public void HandleInterstitialLeftApplication(object sender, System.EventArgs args)
    {
        Debug.Log("@dev HandleInterstitialLeftApplication");
    }
    #endregion

    #region RewardBasedVideo callback handlers
    public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
    {
        Debug.Log("@dev HandleRewardBasedVideoLoaded");
        _cachedVideoLoaded = true;
        if (onIncentivizedAdLoaded != null)
            onIncentivizedAdLoaded(string.Empty);
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
    {
        Debug.Log("@dev HandleRewardBasedVideoFailedToLoad with message: " + args.Message);
        _cachedVideoLoaded = false;
        if (onIncentivizedAdFailedLoading != null)
            onIncentivizedAdFailedLoading(string.Empty);
    }

    public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
    {
        Debug.Log("@dev HandleRewardBasedVideoOpened");
        _cachedVideoLoaded = false;
        if (onIncentivizedAdShowed != null)
            onIncentivizedAdShowed(string.Empty);
    }

    public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
    {
        Debug.Log("@dev HandleRewardBasedVideoStarted");
    }

    public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        Debug.Log("@dev HandleRewardBasedVideoClosed");
        if (onIncentivizedAdClosed != null)
            onIncentivizedAdClosed(string.Empty);
    }

    public void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        Debug.Log("@dev HandleRewardBasedVideoRewarded for " + amount.ToString() + " " + type);

        if (onIncentivizedAdCompleted != null)
            onIncentivizedAdCompleted(type);
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
    {
        Debug.Log("@dev HandleRewardBasedVideoLeftApplication");
        if (onIncentivizedAdClicked != null)
            onIncentivizedAdClicked(string.Empty);
    }
    #endregion
}
#endregion

#region AdMediationProfile.cs
public class AdMediationProfile
{
    public List<AdNetworkProfile> adNetworkProfiles = new List<AdNetworkProfile>();
    public AdNetworkType bannerNetworkType = AdNetworkType.Default;
    public int autoShowInterstitialInterval = -1;
    public int autoShowVideoInterval = -1;
    public int autoShowIncentivizedAdInterval = -1;
}
#endregion

#region AdNetworkController.cs
public abstract class AdNetworkController
{
    public enum BannerPosition
    {
        Top,
        Bottom
    }

    public Action<string> onInterstitialShowed;
    public Action<string> onInterstitialClosed;
    public Action<string> onInterstitialClicked;
    public Action<string> onInterstitialFailedShowing;
    public Action<string> onInterstitialLoaded;
    public Action<string> onInterstitialFailedLoading;
    public Action<string> onInterstitialAudioStarted;
    public Action<string> onInterstitialAudioFinished;

    public Action<string> onVideoShowed;
    public Action<string> onVideoClosed;
    public Action<string> onVideoClicked;
    public Action<string> onVideoFailedShowing;
    public Action<string> onVideoLoaded;
    public Action<string> onVideoFailedLoading;
    public Action<string> onVideoAudioStarted;
    public Action<string> onVideoAudioFinished;

    public Action<string> onIncentivizedAdShowed;
    public Action<string> onIncentivizedAdClosed;
    public Action<string> onIncentivizedAdClicked;
    public Action<string> onIncentivizedAdFailedShowing;
    public Action<string> onIncentivizedAdLoaded;
    public Action<string> onIncentivizedAdFailedLoading;
    public Action<string> onIncentivizedAdCompleted;
    public Action<string> onIncentivizedAdIncompleted;
    public Action<string> onIncentivizedAdAudioStarted;
    public Action<string> onIncentivizedAdAudioFinished;

    public Action<string> onBannerLoaded;
    public Action<string> onBannerFailed;
    public Action<string> onBannerClicked;

    public abstract int getAdNetworkType();

    protected abstract void addListeners();
    protected abstract void removeListeners();

    public abstract void showInterstitial(string adTag = "Default");
    public abstract void loadInterstitial(string adTag = "Default");
    public abstract bool isInterstitialAvailable(string adTag);

    public abstract void showVideo(string adTag = "Default");
    public abstract void loadVideo(string adTag = "Default");
    public abstract bool isVideoAvailable(string adTag);

    public abstract void showIncentivizedAd(string adTag = "Default");
    public abstract void loadIncentivizedAd(string adTag = "Default");
    public abstract bool isIncentivizedAdAvailable(string adTag);

    public abstract void showBannerAd(BannerPosition position, string adTag = "Default");
    public abstract void hideBannerAd(string adTag = "Default");

    protected AdNetworkController()
    {
        init();
        addListeners();
    }

    ~AdNetworkController()
    {
        removeListeners();
    }

    protected virtual void init()
    {
    }
}
#endregion

#region AdNetworkProfile.cs
[System.Serializable]
public class AdNetworkProfile
{
    [SerializeField]
    public AdNetworkType network;
    [SerializeField]
    public int networkID;
    [SerializeField]
    public int weight = 1;
}
#endregion

#region Others

[System.Serializable]
public class BannerPosition
{
    public string id;
    public GameObject go;
    public UIAnchor anchor;
}

public class BannerUpdate : MonoBehaviour
{
    public string id;
    public bool runOnce;
    bool ignoreIphoneXBorder = false;
    void Start()
    {
        BannerViewController.OnBannerUpdated += updateSetting;
        TopComponent.onAdsBtnShow += updateSetting;
        if (GetComponent<UIAnchor>() != null)
            ignoreIphoneXBorder = GetComponent<UIAnchor>().ignoreIphoneXBorder;
        updateSetting();
        IAPController.OnPurchaseSuccess += _onPurchaseSuccess;
    }

    void OnDestroy()
    {
        BannerViewController.OnBannerUpdated -= updateSetting;
        TopComponent.onAdsBtnShow -= updateSetting;
        IAPController.OnPurchaseSuccess -= _onPurchaseSuccess;
    }

    void _onPurchaseSuccess(InAppPurchaseInfo arg1, bool arg2)
    {
        if (arg1.ID.Equals("remove_ads"))
            updateSetting();
    }

    [ContextMenu("Update")]
    void updateSetting()
    {
        System.Action action = () =>
        {
            if (BannerViewController.GetInstance() != null)
            {
                GameObject parent = BannerViewController.GetInstance().GetbannerPosition(id, !ignoreIphoneXBorder);
                if (parent != null)
                {
                    UIAdaption(parent);
                }
                else
                {
                    Debug.LogError(id + " null @dev");
                }

            }
            else
            {
                Debug.LogError(id + " null @dev");
            }
        };
        Ixnonia.Utils.Callback(action);
    }

    void UIAdaption(GameObject go)
    {
        gameObject.transform.position = go.transform.position;
    }

    void Update()
    {
        if (runOnce)
            return;
        updateSetting();
    }
}
#endregion
