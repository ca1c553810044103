// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api, outside library): no ads; they load on the next frame, show nothing and close a frame after opening, a rewarded one reporting its reward first.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);

        public AdSize(int width, int height) { Width = width; Height = height; }
        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            /// <summary>
            /// Both builder methods ignore their argument and the built request carries nothing;
            /// the plugin's builder records test devices and keywords in the request.
            /// </summary>
            public Builder AddTestDevice(string deviceId) { return this; }
            public Builder AddKeyword(string keyword) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public static class MobileAds
    {
        /// <summary>
        /// Only logs the id; the plugin initializes the ads SDK here.
        /// </summary>
        public static void Initialize(string appId) { Debug.Log("[MobileAds] Initialize " + appId); }
        public static void SetiOSAppPauseOnBackground(bool pause) { }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        bool b_destroyed;

        /// <summary>
        /// All three arguments are ignored and no view is created, whereas the plugin builds a
        /// banner of that size at that position for the unit.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request)
        {
            AdEventPump.Next(() => { if (!b_destroyed && OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty); });
        }

        public void Destroy() { b_destroyed = true; }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        bool b_loaded, b_destroyed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            AdEventPump.Next(() => {
                if (b_destroyed) return;
                b_loaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return b_loaded; }

        public void Show()
        {
            if (!b_loaded || b_destroyed) return;
            b_loaded = false;
            AdEventPump.Next(() => {
                if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
                AdEventPump.Next(() => { if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty); });
            });
        }

        public void Destroy() { b_destroyed = true; b_loaded = false; }
    }

    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd s_instance;
        public static RewardBasedVideoAd Instance
        {
            // The plugin's Instance is one object for the whole app; here a fresh one replaces it
            // after an ended run, so handlers subscribed before that run are dropped.
            get { if (AdEventPump.EndedSession() || s_instance == null) s_instance = new RewardBasedVideoAd(); return s_instance; }
        }

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdCompleted, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        bool b_loaded;

        RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            AdEventPump.Next(() => {
                b_loaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return b_loaded; }

        public void Show()
        {
            if (!b_loaded) return;
            b_loaded = false;
            AdEventPump.Next(() => {
                if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
                if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
                AdEventPump.Next(() => {
                    if (OnAdCompleted != null) OnAdCompleted(this, EventArgs.Empty);
                    // The reward is always type "Reward" with amount 1, not the values set up for
                    // the ad unit.
                    if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "Reward", Amount = 1 });
                    if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
                });
            });
        }
    }

    // The hidden driver: raises queued ad events on the main thread one frame after they were queued.
    public class AdEventPump : MonoBehaviour
    {
        static AdEventPump s_instance;
        static List<Action> l_queue = new List<Action>();

        // True once after the engine ended the previous run (its objects, this driver too, are gone); forgets that run's queue.
        internal static bool EndedSession()
        {
            if ((object)s_instance == null || s_instance != null) return false;
            s_instance = null;
            l_queue.Clear();
            return true;
        }

        internal static void Next(Action a)
        {
            if (s_instance == null) {
                EndedSession();
                GameObject go = new GameObject("MobileAdsMainThreadExecuter");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<AdEventPump>();
            }
            l_queue.Add(a);
        }

        void Update()
        {
            if (l_queue.Count == 0) return;
            List<Action> now = l_queue;
            l_queue = new List<Action>();
            foreach (Action a in now) {
                try { a(); } catch (Exception e) { Debug.LogError(e.ToString()); }
            }
        }
    }
}
