/*
 * Boots the app in two stages. Awake sets the singleton and full-screen mode. The Start coroutine
 * then runs logging setup, the Facebook SDK, player data, the remote config defaults and fetch,
 * and the install report on successive frames, before loading the "start" scene and raising
 * OnFinishedLoading without waiting for the config. Init2ndStage, meant for when states are
 * available, starts the store, server, time, achievement and ads controllers, and gives up on the
 * config if it has still not arrived.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;
using System;

public class InitializationController : MonoBehaviour {

    public static Action OnFinishedLoading;

    /// <summary>
    /// 需要在delay的时机，初始化的对象，因为要初始化它们首先要拿到states
    /// </summary>
    public System.Collections.Generic.List<Transform> l_delayedInit;
    /// <summary>
    /// Set by either config callback, on success or failure, and read at the end of _Init2ndStage.
    /// </summary>
    bool b_gotRemoteConfig;
    public static InitializationController Instance
    {
        get;
        private set;
    }
    void Awake()
    {
        Instance = this;

        Screen.fullScreen = true;
    }

    IEnumerator Start()
    {
        b_gotRemoteConfig = false;
        // Listeners are attached before GetRemoteAppConfig, so a quick reply still sets the flag.
        addListeners();

        // Each yield null pushes the next step to a later frame.
        yield return null;
        initLogging();
        yield return null;
        Facebook.Unity.FB.Init();

        yield return null;
        PlayerDataController.Instance.Init();

        yield return null;
        RemoteServiceController.SetDefault();
        yield return null;
        RemoteServiceController.GetRemoteAppConfig();


        yield return null;
        reportInstallation();

        yield return null;

        // Runs right after the fetch is started, whether or not the config has arrived.
        startGame();
    }

    void initLogging()
    {
        if (Application.isEditor || Debug.isDebugBuild)
        {
            Debug.logger.logEnabled = true;
        }
        else
        {
            Debug.logger.logEnabled = false;
        }
        Debug.Log("Debug Log: " + Debug.logger.logEnabled);
    }

    void reportInstallation()
    {
        Application.RequestAdvertisingIdentifierAsync(
            (string advertisingId, bool trackingEnabled, string error) =>
            {
                Debug.Log("advertisingId " + advertisingId + " " + trackingEnabled + " " + error);
                // The callback arrives asynchronously, and the installation is reported only when
                // ad tracking is enabled.
                if (trackingEnabled)
                    ClientServerController.Instance.reportInstallation(advertisingId);
            }
        );
    }

    void addListeners()
    {
        RemoteServiceController.OnGetRemoteAppConfigCompleted += onAppConfigLoaded;
        RemoteServiceController.OnGetRemoteAppConfigFailed += onAppConfigLoadedFailed;
    }

    void removeListeners()
    {
        RemoteServiceController.OnGetRemoteAppConfigCompleted -= onAppConfigLoaded;
        RemoteServiceController.OnGetRemoteAppConfigFailed -= onAppConfigLoadedFailed;
    }

    void onAppConfigLoaded()
    {
        b_gotRemoteConfig = true;
    }

    void onAppConfigLoadedFailed(string error)
    {
        // Failure also sets the flag, so _Init2ndStage does not force the failure path a second
        // time.
        b_gotRemoteConfig = true;
        RemoteServiceController.ForceGetRemoteAppConfigFailed();
    }

    void startGame(bool failedRemoteConfig = false)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            AnalyticsController.LogEvent("offline_launch");
        }
        Application.targetFrameRate = 60;
        string _ss = JsonConvert.SerializeObject(new Progress());
        DG.Tweening.DOTween.Init(true, false, DG.Tweening.LogBehaviour.ErrorsOnly).SetCapacity(2000, 2000);

        PhotonNetwork.BackgroundTimeout = 3;


        Debug.Log("Device Model: " + SystemInfo.deviceModel);

        Debug.Log("Displayed, Load start: " + Time.realtimeSinceStartup + ", " + failedRemoteConfig);
        Application.LoadLevel("start");
        if (OnFinishedLoading != null)
        {
            OnFinishedLoading();
        }
    }

    public void Init2ndStage()
    {
        //Add whatever needs to be delayed here
        StartCoroutine("_Init2ndStage");
    }

    /// <summary>
    /// Runs once the states are available. The IAP, server, time, achievement and ads controllers
    /// start in this order on the same frame.
    /// </summary>
    public System.Collections.IEnumerator _Init2ndStage()
    {
        IAPController.GetInstance().InitIAP();
        ClientServerController.Instance.Init();
        TimeController.Instance.Init();

        AchievementController.Instance.Init();
        AdsController.Instance.CanShowIncentivizedAd(); // created here, it loads the first ads
        yield return null;
        if (!PlayerData.Instance.b_remove_ads)
        {            
            Debug.Log("@drareto 付费去广告用户！");
            AdMediationController.GetInstance().showBannerAd(AdNetworkController.BannerPosition.Top);
        }
        yield return null;
        // A config still pending at this point is abandoned: the listeners come off so a late
        // reply is ignored, and the failure path is forced.
        if (!b_gotRemoteConfig)
        {
            removeListeners();
            RemoteServiceController.ForceGetRemoteAppConfigFailed();
        }
    }
}
